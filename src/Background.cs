/*
 * Spawns a decorative object every second from a random prefab in pres. A separate coroutine for
 * each object drifts it upward while it spins, and destroys it once it rises past world y 700.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Background : MonoBehaviour {
	public List<GameObject> pres;
	public List<GameObject> insts;

	// Use this for initialization
	void Start () {
		StartCoroutine(GenerateBgs());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator GenerateBgs() {
		while(true) {
			yield return new WaitForSeconds(1);
			// pres must be non-empty. The int Random.Range excludes its max, so the prefab index
			// stays in range and the x offset runs from -400 to 399.
			GameObject go = Instantiate(pres[Random.Range(0,pres.Count)], Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = this.transform;
			Vector3 tmp = Vector3.zero;
			tmp.x = Random.Range(-400, 400);
			go.transform.localPosition = tmp;
			go.transform.localScale = Vector3.one;
			go.SetActive(true);
			StartCoroutine(MoveOneBG(go));
		}
	}

	IEnumerator MoveOneBG(GameObject go) {
		while(go.transform.position.y < 700) {
			yield return new WaitForSeconds(0.3f);
			Vector3 tmp = go.transform.position;
			tmp.y++;
			go.transform.position = tmp;

			Quaternion qua = go.transform.localRotation;
			tmp = qua.eulerAngles;
			tmp.z = tmp.z+5;
			qua.eulerAngles = tmp;
			go.transform.localRotation = qua;
		}
		Destroy(go);
		yield return null;
	}
}
