using UnityEngine;

/// <summary>
/// Boss stats: speed 15, defend 0.5, HP 10000 plus 1000 per wave after the first (wave 11 gives
/// 11000).
/// </summary>
public class EnemyBoss : MonoBehaviour {
	// Use this for initialization
	void Start () {
		this.GetComponent<EnemyCell>().speed = 15;
		this.GetComponent<EnemyCell>().defend = 0.5f;

		float bonus = ((float)GameInfo.instance.wave-1)/10;
		int BASE_MAX_HP_NEW = EnemyCell.BASE_MAX_HP*10;
		int BASE_ADD_MAX_HP_NEW = EnemyCell.BASE_MAX_HP*1;
		this.GetComponent<EnemyCell>().hp = this.GetComponent<EnemyCell>().maxHP = BASE_MAX_HP_NEW+(int)(BASE_ADD_MAX_HP_NEW*bonus);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
