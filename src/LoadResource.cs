/*
 * Reads lang.txt from streaming assets, through WWW when the path is a URL and from disk
 * otherwise, and passes it to Language.Init. After that it moves to the Start scene, but only if a
 * language choice is stored; if none is stored, the language panel is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class LoadResource : MonoBehaviour {
	private float startTime;
	private bool start;
	// Use this for initialization
	void Start () {
		StartCoroutine(LoadLanguage());
	}
	
	// Update is called once per frame
	void Update () {
		startTime += Time.deltaTime;
		// Once the text is loaded and more than five seconds have passed, Next is attempted on
		// every frame.
		if (start && startTime>5.0f) {
			Next ();
		}
	}

	IEnumerator LoadLanguage ()
	{
		string result= string.Empty;
		string filePath=Path.Combine(Application.streamingAssetsPath,"lang.txt");
		if (filePath.Contains("://"))
		{   
			WWW www = new WWW(filePath);
			yield return www;
			result=www.text;
		}
		else{
			result=File.ReadAllText(filePath);
		}

		Language.Init (result);
		start = true;
		if (PlayerPrefs.GetString ("language", string.Empty).Length <= 0) {
			SetLanguagePanel.inst.ShowPanel ();
		}
		yield return null;
	}

	public void StartGame(){
		if (start) {
			Next ();
		}
	}

	void Next(){
		if (PlayerPrefs.GetString ("language", string.Empty).Length <= 0) {
			SetLanguagePanel.inst.ShowPanel ();
		} else {
			SceneManager.LoadScene ("Start");
		}
	}
}
