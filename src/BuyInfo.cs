/*
 * Hides the panel this component sits on when CloseThis is invoked.
 */
using UnityEngine;

public class BuyInfo : MonoBehaviour {

	public void CloseThis() {
		this.gameObject.SetActive(false);
	}
}
