/*
 * Main menu controller. It starts tutorial or endless games by setting the static mode and then
 * loading the Game scene, opens the about and language panels, and relabels its buttons through
 * Language. On Android, UnityToAndroid calls FromUnity on the current activity, and FromAndroid
 * receives replies that unlock endless mode or switch the text to Chinese.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Setting : MonoBehaviour {
	public enum Mode
	{
		TUTORIAL,
		ENDLESS,
	}

	public enum GameVersion
	{
		APPLE_IOS,
		GOOGLEPLAY,
		OWN,
	}

	public const GameVersion versionMode=GameVersion.APPLE_IOS;

	public static Setting inst;
	public GameObject floatingPre;
	public GameObject aboutInfo;
	public GameObject lockImg;
	public GameObject buyInfo;
	/// <summary>
	/// Static, so the chosen mode survives the scene load in TutorialMode and EndlessMode.
	/// </summary>
	public static Mode mode=Mode.ENDLESS;

	/// <summary>
	/// Setting inst in Awake lets SetLanguagePanel call RefreshLang whenever this menu exists.
	/// </summary>
	void Awake () {
		inst = this;
	}

	// Use this for initialization
	void Start () {
		RefreshLang ();
		aboutInfo.SetActive (false);
		lockImg.SetActive (false);
	}

	public void SetLanguage(){
		Audio.inst.Click ();
		SetLanguagePanel.inst.ShowPanel ();
		aboutInfo.SetActive (false);
	}

	public void About(){
		Audio.inst.Click ();
		aboutInfo.SetActive (true);
	}

	public void CloseAbout(){
		Audio.inst.Click ();
		aboutInfo.SetActive (false);
	}

	public void TutorialMode(){
		mode = Mode.TUTORIAL;
		Audio.inst.Click ();
		SceneManager.LoadScene ("Game");
	}

	void UnityToAndroid(string buykey){
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("FromUnity", buykey);
	}

	// Endless model buyed
	void FromAndroid(string str){
		Debug.Log ("FromAndroid "+str);
		if (str.CompareTo ("unlock_endless") == 0) {
			// The unlock is saved in PlayerPrefs, and the lock image is hidden right away.
			PlayerPrefs.SetInt ("unlock_endless", 1);
			lockImg.SetActive (false);
		} else if (str.Contains ("get_language")) {
			// Expects a message of the form "get_language <code>". Only zh has an effect: it sets
			// osNative to chinese and relabels the menu.
			string[] strs = str.Split (new char[]{ ' ' });
			string lang = strs [1];
			if (lang.CompareTo ("zh") == 0) {
				Language.osNative = "chinese";
				RefreshLang ();
			}
		}
	}

	public void EndlessMode(){
		Audio.inst.Click ();
		mode=Mode.ENDLESS;
		SceneManager.LoadScene ("Game");
	}
		
	public void RestorePurchase(){
	}

	public void Rank(){
		Audio.inst.Click ();
		ShowFloating (Language.inst.GetLang ("not_implemented"));
	}

	/// <summary>
	/// Finds labels by fixed paths under Canvas, so renaming those objects breaks the relabeling.
	/// </summary>
	public void RefreshLang(){
		GameObject.Find ("Canvas/Tutorial/Text").GetComponent<Text> ().text = Language.inst.GetLang ("tutorial_mode");
		GameObject.Find ("Canvas/Endless/Text").GetComponent<Text> ().text = Language.inst.GetLang ("endless_mode");
		GameObject.Find ("Canvas/About/Text").GetComponent<Text> ().text = Language.inst.GetLang ("about");
		GameObject.Find ("Canvas/Rank/Text").GetComponent<Text> ().text = Language.inst.GetLang ("rank");
		Language.inst.SetLogo (GameObject.Find ("Canvas/Logo").GetComponent<Image>());
	}

	/// <summary>
	/// Creates a FloatingText prefab under Canvas with unit scale and shows txt on it.
	/// </summary>
	public void ShowFloating(string txt){
		GameObject newGo = Instantiate (floatingPre, Vector3.zero, Quaternion.identity) as GameObject;
		newGo.transform.SetParent (GameObject.Find ("Canvas").transform);
		newGo.transform.localScale = Vector3.one;
		newGo.GetComponent<FloatingText> ().ShowText (txt);
	}
}
