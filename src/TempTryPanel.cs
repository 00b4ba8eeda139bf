/*
 * StopGame pauses play through GameInfo and shows the try panel, and BackMainMenu loads the Start
 * scene. instance is set in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TempTryPanel : MonoBehaviour {
	public GameObject tryPanel;

	public static TempTryPanel instance;

	// Use this for initialization
	void Start () {
		instance = this;
		tryPanel.SetActive (false);
	}

	public void BackMainMenu(){
		Audio.inst.Click ();
		SceneManager.LoadScene ("Start");
	}

	public void StopGame(){
		GameInfo.instance.StopGame ();
		tryPanel.SetActive (true);
	}
}
