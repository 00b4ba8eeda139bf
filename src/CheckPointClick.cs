/*
 * Handles left-mouse presses on grid cells through a 3D raycast and forwards each press as a click
 * to the GridCell. If the button stays held for over 0.5 s on a cell that holds a tower, it shows
 * that tower's info panel until release.
 */
using UnityEngine;

public class CheckPointClick : MonoBehaviour {
	public GameObject infoPanel;
	public GameObject lastClickGO;
	public float clickTime;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)) {
			Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit=new RaycastHit();
			if(Physics.Raycast(ray, out hit)) {
				if(hit.collider!=null && hit.collider.tag=="GRIDCELL") {
					lastClickGO = hit.collider.gameObject;
					// Only the first press since the last release sets the timer, so the hold is
					// measured from that press.
					if(clickTime<=0) {
						clickTime = Time.time;
					}
					hit.collider.GetComponent<GridCell>().OnPointerClick(null);
				}
			}
		}

		if(!Input.GetMouseButton(0)) {
			clickTime=0.0f;
			lastClickGO = null;
			infoPanel.SetActive(false);
		}

		if(lastClickGO!=null && Time.time-clickTime > 0.5f) {
			GridCell gc = lastClickGO.GetComponent<GridCell>();
			if(gc.tower!=null) {
				infoPanel.SetActive(true);
				TowerCell tc = gc.tower.GetComponent<TowerCell>();
				infoPanel.GetComponent<InfoPanel>().ShowTowerInfo(tc);
			}
		}
	}
}
