/*
 * Drives one laser tower. Each frame, once its TowerCell has entered battle and the game is
 * playing, it keeps its target or picks a new one, turns toward it, shows the beam, and adds every
 * ENEMY collider on the ray to the target. Every 0.8 seconds of accumulated frame time it damages
 * the collected enemies that are still in battle, valid and in range, then clears the set. Damage
 * and range grow with the TowerCell's type and its more factor. A game END destroys the tower and
 * its beam.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LaserTower : MonoBehaviour {
	private TowerCell tc;
	public GameObject bulletPre1;
	public GameObject bulletGo;
	public GameObject targetEnemy;
	private Game _ga;

	/// <summary>
	/// Enemies hit by the ray since the last shot. The ray is cast every frame, and the HashSet
	/// keeps only one entry per object.
	/// </summary>
	public HashSet<GameObject> enemies = new HashSet<GameObject>();

	/// <summary>
	/// Starts at 1.0, so the first frame with a valid target already reaches the 0.8 threshold and
	/// fires at once.
	/// </summary>
	private float deltaTime = 1.0f;

	private Game ga{
		get{ 
			if (_ga == null) {
				_ga = GameObject.Find ("Main Camera").GetComponent<Game> ();
			}
			return _ga;
		}
	}

	void Awake () {
		tc = GetComponent<TowerCell> ();

	}

	// Use this for initialization
	void Start () {
		bulletGo = Instantiate (bulletPre1, Vector3.zero, Quaternion.identity) as GameObject;
		bulletGo.transform.parent = transform;
		bulletGo.transform.position = transform.position;
		bulletGo.transform.localScale = Vector3.one;
		bulletGo.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		if (!tc.enterBattle) {
			return;
		}

		// END removes the tower, while STOP freezes it and leaves its rotation and beam as they
		// were.
		if (GameInfo.instance.state == GameState.END) {
			DestroyThis ();
			return;
		} else if(GameInfo.instance.state == GameState.STOP){
			return;
		}

		if (targetEnemy) {
			if (Game.instance.isEnemyInBattle (targetEnemy) && targetEnemy.GetComponent<EnemyCell> ().isValid () && isEnemyInRange(targetEnemy)) {
				
				Vector3 from = targetEnemy.transform.position - transform.position;
				// Gives the signed angle from the up axis to the target, in the range 0 to 360,
				// and applies it as the z rotation so the tower faces the enemy.
				float angle= Angle360(Vector3.up, from);
				Quaternion qua = transform.localRotation;
				qua.eulerAngles = new Vector3 (0, 0, angle);
				transform.localRotation = qua;
				bulletGo.SetActive (true);
				bulletGo.GetComponent<LaserBullet> ().FindEnemy (targetEnemy, GetLaserWidth ());
				RaycastHit2D[] hits=Physics2D.RaycastAll(transform.position,targetEnemy.transform.position-transform.position);
				for(int i=0;i<hits.Length;i++){
					if (hits[i].collider.tag=="ENEMY") {
						enemies.Add (hits[i].collider.gameObject);
					}
				}
				deltaTime += Time.deltaTime;
				if (deltaTime>=0.8f) {
					deltaTime = 0.0f;
					TriggerBullet ();
				}
			} else {
				FindEnemy ();
			}
		} else {
			FindEnemy ();
		}
		// With no target in range, the tower goes back to its rest rotation.
		if (targetEnemy == null) {
			Quaternion qua = transform.localRotation;
			qua.eulerAngles = Vector3.zero;
			transform.localRotation = qua;
		}
	}

	/// <summary>
	/// Measures distance in the grid's local space: the tower's localPosition against the enemy's
	/// world position converted into the grid's space. This holds only while the tower is a direct
	/// child of the grid, as Tutorial.SetOneTower arranges.
	/// </summary>
	public bool isEnemyInRange(GameObject go){
		int radius = GetRadius ();
		Vector2 pos1 = transform.localPosition;
		Vector2 pos2 = ga.grid.transform.InverseTransformPoint (go.transform.position);
		if ((pos1 - pos2).magnitude > radius) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears the target and hides the beam, then picks the in-range enemy with the lowest hp. On a
	/// tie the earlier enemy in inBattleEnemies wins, and with nothing in range the target stays
	/// null.
	/// </summary>
	void FindEnemy(){
		targetEnemy = null;
		bulletGo.SetActive (false);
		List<GameObject> _targets = new List<GameObject> ();
		for (int i = 0; i < ga.inBattleEnemies.Count; i++) {
			if (isEnemyInRange (ga.inBattleEnemies [i])) {
				_targets.Add (ga.inBattleEnemies [i]);
			}
		}
		int weakHp = int.MaxValue;
		foreach (var go in _targets) {
			if (go.GetComponent<EnemyCell> ().hp < weakHp) {
				weakHp = go.GetComponent<EnemyCell> ().hp;
				targetEnemy = go;
			}
		}
	}

	/// <summary>
	/// Example: a target straight to the right gives a negative cross z, so the result is 360 - 90
	/// = 270. A target straight to the left gives 90.
	/// </summary>
	float Angle360(Vector3 from_, Vector3 to_) {
		if (Vector3.Cross (from_, to_).z > 0)
			return Vector3.Angle (from_, to_);
		else
			return 360 - Vector3.Angle (from_, to_);
	}

	void TriggerBullet(){
		Audio.inst.Laser ();
		// Each enemy is checked again because it may have left battle or range since it was
		// collected.
		foreach (var eachGo in enemies) {
			if (Game.instance.isEnemyInBattle (eachGo) && eachGo.GetComponent<EnemyCell> ().isValid () && isEnemyInRange (eachGo)) {
				eachGo.GetComponent<EnemyCell> ().Damage (GetDamage());
			}
		}
		enemies.Clear ();
	}

	/// <summary>
	/// Base damage for the level times (1 + more), cut to an int. For example, LASER2 with more 0.5
	/// gives (int)(18 * 1.5) = 27. Any type outside LASER1–6 gets 9.
	/// </summary>
	public int GetDamage(){
		switch (tc.type) {
		case TowerType.LASER1:
			return (int)(9 * (1.0f+tc.more));
		case TowerType.LASER2:
			return (int)(18 * (1.0f+tc.more));
		case TowerType.LASER3:
			return (int)(45 * (1.0f+tc.more));
		case TowerType.LASER4:
			return (int)(142 * (1.0f+tc.more));
		case TowerType.LASER5:
			return (int)(510 * (1.0f+tc.more));
		case TowerType.LASER6:
			return (int)(2100 * (1.0f+tc.more));
		}
		return 9;
	}

	/// <summary>
	/// Uses the same scaling as GetDamage. For example, LASER1 with more 0.25 gives (int)(80 *
	/// 1.25) = 100.
	/// </summary>
	public int GetRadius(){
		switch (tc.type) {
		case TowerType.LASER1:
			return (int)(80 * (1.0f+tc.more));
		case TowerType.LASER2:
			return (int)(90 * (1.0f+tc.more));
		case TowerType.LASER3:
			return (int)(100 * (1.0f+tc.more));
		case TowerType.LASER4:
			return (int)(110 * (1.0f+tc.more));
		case TowerType.LASER5:
			return (int)(120 * (1.0f+tc.more));
		case TowerType.LASER6:
			return (int)(140 * (1.0f+tc.more));
		}
		return 80;
	}

	/// <summary>
	/// The width is fixed for each level and ignores more.
	/// </summary>
	float GetLaserWidth(){
		switch (tc.type) {
		case TowerType.LASER1:
			return 1.0f;
		case TowerType.LASER2:
			return 1.3f;
		case TowerType.LASER3:
			return 1.6f;
		case TowerType.LASER4:
			return 1.9f;
		case TowerType.LASER5:
			return 2.1f;
		case TowerType.LASER6:
			return 2.4f;
		}
		return 1.0f;
	}

	public void DestroyThis(){
		Destroy (gameObject);
		Destroy (bulletGo);
	}

	/// <summary>
	/// Fills txt with localized damage, width and range lines, using the current more factor.
	/// </summary>
	public void ShowDetailInfo(Text txt){
		string newStr = string.Empty;
		newStr += Language.inst.GetLang ("damage") + ": " + GetDamage() + "\n";
		newStr += Language.inst.GetLang ("laser_width") + ": " + GetLaserWidth () + "\n";
		newStr += Language.inst.GetLang ("range") + ": " + GetRadius ();
		txt.text = newStr;
	}
}
