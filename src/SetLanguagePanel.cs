/*
 * Language picker panel, hidden at Awake and reached through inst. Each button stores the choice
 * in PlayerPrefs, refreshes the menu labels if a Setting exists, and closes the panel.
 */
using UnityEngine;

public class SetLanguagePanel : MonoBehaviour {

	public static SetLanguagePanel inst;

	void Awake () {
		inst = this;
		gameObject.SetActive (false);
	}

	public void SetChinese(){
		Audio.inst.Click ();
		PlayerPrefs.SetString ("language", "chinese");
		if (Setting.inst) {
			Setting.inst.RefreshLang ();
		}
		Close ();
	}

	public void SetEnglish(){
		Audio.inst.Click ();
		PlayerPrefs.SetString ("language", "english");
		if (Setting.inst) {
			Setting.inst.RefreshLang ();
		}
		Close ();
	}

	public void ShowPanel(){
		gameObject.SetActive (true);
	}

	public void Close(){
		gameObject.SetActive (false);
	}
}
