using UnityEngine;

public class LaserBullet : MonoBehaviour {
	public GameObject laser;
	public GameObject enemy;
	void Awake () {

	}

	/// <summary>
	/// Sets the laser's width (x scale); its length is fixed at 100.
	/// </summary>
	public void FindEnemy(GameObject go, float width)
	{
		enemy = go;		
		Vector3 tmp = laser.transform.localScale;
		tmp.y = 100;
		tmp.x = width;
		laser.transform.localScale = tmp;
	}	


}
