/*
 * Shows a message that starts at local (0, -162) and rises 5 units per frame, destroying itself at
 * y 0 after about 33 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour {
	public Text text;

	public void ShowText(string txt) {
		text.text=txt;
		Vector3 pos = this.transform.localPosition;
		pos.y=-162;
		pos.x=0;
		this.transform.localPosition=pos;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = this.transform.localPosition;
		pos.y+=5;
		this.transform.localPosition=pos;
		
		if(this.transform.localPosition.y>=0) {
			Destroy(this.gameObject);
		}
	}
}
