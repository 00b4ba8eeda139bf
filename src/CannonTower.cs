/*
 * Drives a cannon tower that, once its TowerCell has entered battle, keeps one target enemy and
 * fires bullets at it on a timer. Each frame Update checks the game state, drops the target when
 * it is no longer valid or in range, and picks a new one through FindEnemy. Damage, blast and
 * range come from per-type tables scaled by the cell's more value, and the fire interval grows
 * with LevelDiff.
 */
using UnityEngine;
using System.Collections.Generic;

public class CannonTower : MonoBehaviour {
	TowerCell tc;
	public GameObject bulletPre1;
	public GameObject targetEnemy;
	private Game _ga;
	private Game ga { get { if(_ga==null) { _ga=GameObject.Find("Main Camera").GetComponent<Game>(); } return _ga; } }

	/** 开火时间 */
	private float deltaTime=1.0f;

	void Awake() {
		tc = this.GetComponent<TowerCell>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!tc.enterBattle) {
			return;
		}

		// Ending the game removes the tower itself, while STOP only pauses it and leaves the timer
		// untouched.
		if(GameInfo.instance.state==GameState.END) {
			Destroy(this.gameObject);
			return;
		}

		if(GameInfo.instance.state==GameState.STOP) {
			return;
		}

		if(targetEnemy) {
			if(targetEnemy.GetComponent<EnemyCell>().isValid()
			   && isEnemyInRange(targetEnemy)) {
				deltaTime+=Time.deltaTime;
				// The interval is 0.8 s plus 0.08 s per level above CANNON1, so a LevelDiff of 2
				// waits 0.96 s between shots.
				if(deltaTime >= 0.8f + 0.08f*LevelDiff()) {
					deltaTime=0;
					TriggerBullet();
				}
			} else {
				// The target is cleared first, so targetEnemy stays null when FindEnemy finds
				// nothing in range.
				targetEnemy=null;
				FindEnemy();
			}
		} else {
			FindEnemy();
		}
	}

	/// <summary>
	/// Level relative to CANNON1; the interval and bullet level depend on this offset.
	/// </summary>
	public int LevelDiff() {
		return tc.type - TowerType.CANNON1;
	}

	void TriggerBullet() {
		GameObject go = Instantiate(bulletPre1, Vector3.zero, Quaternion.identity) as GameObject;
		// The bullet is parented to the grid but placed at the tower's world position, and it
		// receives both the local and the world source positions.
		go.transform.parent = ga.grid.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = this.transform.position;
		go.GetComponent<Bullet>().SetTarget(targetEnemy);
		go.GetComponent<Bullet>().SetDamage(GetDamage());
		go.GetComponent<Bullet>().SetBlast(GetBlast());
		go.GetComponent<Bullet>().srcLocalPos = this.transform.localPosition;
		go.GetComponent<Bullet>().srcWorldPos = this.transform.position;
		go.GetComponent<Bullet>().level = LevelDiff();
	}

	public int GetDamage() {
		switch(tc.type)
		{
		case TowerType.CANNON1:
			// Each value is the base times (1 + more), truncated to int; for CANNON1 with more 1
			// this gives 24.
			return (int)(12*(1+tc.more));
		case TowerType.CANNON2:
			return (int)(18*(1+tc.more));
		case TowerType.CANNON3:
			return (int)(42*(1+tc.more));
		case TowerType.CANNON4:
			return (int)(120*(1+tc.more));
		case TowerType.CANNON5:
			return (int)(420*(1+tc.more));
		case TowerType.CANNON6:
			return (int)(1800*(1+tc.more));
		default:
			return 10;
		}
	}

	public int GetRadius() {
		switch(tc.type)
		{
		case TowerType.CANNON1:
			return (int)(80*(1+tc.more));
		case TowerType.CANNON2:
			return (int)(90*(1+tc.more));
		case TowerType.CANNON3:
			return (int)(100*(1+tc.more));
		case TowerType.CANNON4:
			return (int)(110*(1+tc.more));
		case TowerType.CANNON5:
			return (int)(120*(1+tc.more));
		case TowerType.CANNON6:
			return (int)(140*(1+tc.more));
		default:
			return 80;
		}
	}

	int GetBlast() {
		switch(tc.type)
		{
		case TowerType.CANNON1:
			return (int)(60*(1+tc.more));
		case TowerType.CANNON2:
			return (int)(80*(1+tc.more));
		case TowerType.CANNON3:
			return (int)(100*(1+tc.more));
		case TowerType.CANNON4:
			return (int)(130*(1+tc.more));
		case TowerType.CANNON5:
			return (int)(160*(1+tc.more));
		case TowerType.CANNON6:
			return (int)(190*(1+tc.more));
		default:
			return 0;
		}
	}

	public bool isEnemyInRange(GameObject go) {
		int radius = GetRadius();
		Vector2 v2 = this.transform.localPosition;
		// The tower's localPosition is compared with the enemy's position converted into
		// grid-local space, as a 2D distance that ignores z.
		Vector2 v21 = ga.grid.transform.InverseTransformPoint(go.transform.position);
		if((v2-v21).magnitude > radius) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Gathers every in-range enemy in matched and targets the one with the lowest HP.
	/// </summary>
	void FindEnemy() {
		List<GameObject> matched = new List<GameObject>();
		for(int i=0;i<ga.inBattleEnemies.Count;i++) {
			if(isEnemyInRange(ga.inBattleEnemies[i])) {
				matched.Add(ga.inBattleEnemies[i]);
			}
		}
		int minHP=int.MaxValue;
		foreach(var one in matched) {
			// The strict less-than keeps the first enemy in list order among those tied for the
			// lowest HP.
			if(one.GetComponent<EnemyCell>().hp < minHP) {
				minHP = one.GetComponent<EnemyCell>().hp;
				targetEnemy = one;
			}
		}
	}

	float Angle360(Vector3 from_, Vector3 to_)
	{
		if(Vector3.Cross(from_, to_).z>0) {
			return Vector3.Angle(from_, to_);
		} else {
			return 360-Vector3.Angle(from_, to_);
		}
    }

	public void ShowDetailInfo(UnityEngine.UI.Text txt) {
		string str = string.Empty;
		str += Language.inst.GetLang("damage")+": " + GetDamage() + "\n";
		str += Language.inst.GetLang("blast")+": " + GetBlast() + "\n";
		str += Language.inst.GetLang("range")+": " + GetRadius();
		txt.text = str;
	}
}
