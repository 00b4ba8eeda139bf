/*
 * Makes fission-child enemies jitter by tweening their image 10 units diagonally and back in an
 * endless loop. Each instance picks a random half-period, so the children move out of step.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EnemyFissioner : MonoBehaviour {
	public GameObject image;

	// Use this for initialization
	void Start () {
		EnemyCell ec = this.GetComponent<EnemyCell>();
		if(ec.enemyType==EnemyType.FISSIONER_CHILD1 || ec.enemyType==EnemyType.FISSIONER_CHILD2) {
			Dance();
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void Dance() {
		StartCoroutine(StartDance());
	}

	IEnumerator StartDance()
	{
		float SLEEP = Random.Range(0.2f, 0.3f);
		while(true) {
			Vector3 lop = image.transform.localPosition;
			lop.x-=10;
			lop.y-=10;
			// Each tween lasts 0.01 s less than the wait, so it finishes before the reverse move
			// starts.
			image.transform.DOLocalMove(lop, SLEEP-0.01f);
			yield return new WaitForSeconds(SLEEP);

			lop.x+=10;
			lop.y+=10;
			image.transform.DOLocalMove(lop, SLEEP-0.01f);
			yield return new WaitForSeconds(SLEEP);
		}
	}
}
