using UnityEngine;

/// <summary>
/// Placeholder component for the faster enemy type.
/// </summary>
public class EnemyFaster : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
