/*
 * Empty component whose Awake and Update do nothing.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour {

	void Awake () {
	}
	
	void Update () {
	}
}
