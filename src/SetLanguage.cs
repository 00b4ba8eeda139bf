/*
 * At Awake, sets its Text to the localized string for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetLanguage : MonoBehaviour {
	public string key;

	void Awake () {
		Debug.Log ("set language "+key);
		GetComponent<Text> ().text = Language.inst.GetLang (key);
	}
}
