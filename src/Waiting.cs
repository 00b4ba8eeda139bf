/*
 * Modal waiting panel. StartCircle shows it with a spinner, ShowInfo replaces the spinner with a
 * message and a button, and OK or CloseWaiting hides it. Awake sets inst and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Waiting : MonoBehaviour {

	public static Waiting inst;
	public GameObject circle;
	public Text text;
	public GameObject textObj;
	public GameObject btn;
	float time;
	// Use this for initialization
	void Awake () {
		inst = this;
		gameObject.SetActive (false);
		circle.SetActive (true);
		textObj.gameObject.SetActive (false);
		btn.SetActive (false);
	}

	public void StartCircle(){
		gameObject.SetActive (true);
		circle.SetActive (true);
		textObj.gameObject.SetActive (false);
		btn.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		if (circle.activeSelf) {
			time += Time.deltaTime;
			// Turns the circle by 5 degrees every 0.1 seconds while it is shown, about 50 degrees
			// per second.
			if (time >= 0.1f) {
				time = 0.0f;
				circle.transform.Rotate (new Vector3 (0, 0, 5));
			}
		}
	}

	public void OK(){
		this.gameObject.SetActive (false);
	}

	public void ShowInfo(string txt){
		text.text = txt;
		circle.SetActive (false);
		textObj.gameObject.SetActive (true);
		btn.SetActive (true);
	}

	public void CloseWaiting(){
		this.gameObject.SetActive (false);
	}
}
