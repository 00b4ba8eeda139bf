/*
 * Flips an object between 359 and 180 degrees about z with a DOTween rotation each time Rotate is
 * called.
 */
using UnityEngine;
using DG.Tweening;

public class Exchange : MonoBehaviour {
	public float targetRotation;

	// Use this for initialization
	void Start () {
		targetRotation=359;
		transform.DORotate(new Vector3(0, 0, targetRotation), 0.1f);
	}

	public void Rotate() {
		if(targetRotation==359) {
			targetRotation=180;
		} else {
			targetRotation=359;
		}
		transform.DORotate(new Vector3(0, 0, targetRotation), 0.5f);
	}
}
