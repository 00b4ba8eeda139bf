/*
 * Holds an enemy's hit points and speed and its position along a path of grid cells, moving it
 * cell by cell once curIdx is set. Damage and reaching the last cell both end in DeadOrRemove,
 * which removes the enemy from inBattleEnemies; for a fissioner, it also spawns two children that
 * continue along the same path. Force-field towers register through SlowDown and are rechecked
 * every frame to set the slowdown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class EnemyCell : MonoBehaviour, IPointerClickHandler {
	public const int BASE_MAX_HP = 1000;
	public const float NORMALSPEED = 55f;

	public int hp = EnemyCell.BASE_MAX_HP;
	public int maxHP = EnemyCell.BASE_MAX_HP;
	// 怪物移动速度，速度小于0，则往反方向移动
	public float speed = NORMALSPEED;
	public float defend = 0.1f;
	public Slider hpSlider;
	public GameObject img;
	// 是否有被摧毁，要么死亡，要么到达终点
	public bool isDestroyed;
	/** 到达过的最后的gridcell索引值 */
	public int curIdx;
	/** 下一个grid索引值 */
	public int toIdx;
	/** 路径 */
	public List<GridCell> path;
	public float slowDown=0;
	public EnemyType enemyType;

	/// <summary>
	/// Holds the force-field towers that have reached this enemy. CheckForceFieldTower prunes a
	/// tower once it leaves the game or its range.
	/// </summary>
	public HashSet<GameObject> forceFieldTowers = new HashSet<GameObject>();

	void Awake() {
		hpSlider=this.GetComponentInChildren<Slider>();
		img = this.transform.FindChild("Image").gameObject;
		hpSlider.gameObject.SetActive(false);

		path = null;
		// -1 marks an enemy that is not yet moving, and Update does nothing until curIdx is set.
		curIdx = -1;
		toIdx = -1;
	}

	private Game _ga;
	private Game ga { get { if(_ga==null) { _ga=GameObject.Find("Main Camera").GetComponent<Game>(); } return _ga; } }

	public void Damage(int dmg) {
		float df = 0;
		switch(enemyType) {
			case EnemyType.NORMAL:
				// Applies a random reduction by type; with df 0.5, 100 damage to a BOSS becomes
				// 50. Types not listed get no reduction.
				df = Random.Range(0f, 0.2f);
				break;
			case EnemyType.FASTER:
				df = Random.Range(0f, 0.1f);
				break;
			case EnemyType.FISSIONER:
				df = Random.Range(0f, 0.3f);
				break;
			case EnemyType.FISSIONER_CHILD1:
			case EnemyType.FISSIONER_CHILD2:
				df = Random.Range(0f, 0.3f);
				break;
			case EnemyType.BOSS:
				df = Random.Range(0f, 0.5f);
				break;
		}

		dmg = (int)(dmg * (1-df));
		// The score grows by the reduced damage, whatever hp was left.
		GameInfo.instance.AddScore(dmg);
		hp-=dmg;
		hpSlider.gameObject.SetActive(true);
		hpSlider.value=(float)hp/maxHP;

		if(hp<=0) {
			DeadOrRemove();
		}
	}

	public void SlowDown(int sd, GameObject go) {
		forceFieldTowers.Add(go);
	}

	public bool isValid() {
		if(hp<=0) {
			return false;
		}
		if(isDestroyed) {
			return false;
		}

		return true;
	}

	public GridCell GetCurGridCell() {
		return path[curIdx];
	}

	public bool isCellInPath(GridCell gc) {
		// Only cells after the current one count, so the cell just reached is not part of the
		// remaining path.
		for(int i=curIdx+1;i<path.Count;i++) {
			if(path[i]==gc) {
				return true;
			}
		}
		return false;
	}

	public void BeginMove() {
		curIdx = 0;
		toIdx = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(path!=null && this.curIdx!=-1 && !isDestroyed) {
			if(GameInfo.instance.state==GameState.END) {
				DeadOrRemove();
				return;
			}
			
			if(GameInfo.instance.state==GameState.STOP) {
				return;
			}

			CheckForceFieldTower();

			// Speed never drops below 10, so speed 55 with a slowdown of 60 still moves at 10
			// units per second.
			float sp = Mathf.Max(speed - slowDown, 10f);
			transform.localPosition=Vector3.MoveTowards(transform.localPosition, path[toIdx].transform.localPosition, sp * Time.deltaTime);
			// Coming within 0.1 units counts as arrival. At the last index this costs one life
			// (five for a boss) and removes the enemy; otherwise the next cell becomes the target.
			if((transform.localPosition - path[toIdx].transform.localPosition).magnitude <= 0.1f) {
				if(toIdx >= path.Count -1) {
					if(enemyType != EnemyType.BOSS) {
						GameInfo.instance.life--;
					} else {
						GameInfo.instance.life -= 5;
					}
					GameInfo.instance.SetLife();
					Audio.inst.ReachEnd();
					Game.instance.CheckGameOver();
					DeadOrRemove();
				} else {
					curIdx = toIdx;
					toIdx = toIdx + 1;
				}
			}
		}
	}

	private void CheckForceFieldTower() {
		this.slowDown = 0;
		// Iterates over a copy, because removing from the HashSet while enumerating it would
		// throw.
		GameObject[] alls = new GameObject[forceFieldTowers.Count];
		forceFieldTowers.CopyTo(alls);
		foreach(GameObject one in alls) {
			if(!Game.instance.isInGameTower(one)) {
				forceFieldTowers.Remove(one);
				continue;
			}
			if(one.GetComponent<ForceFieldTower>().isEnemyInRange(this.gameObject) == false) {
				forceFieldTowers.Remove(one);
				continue;
			}

			// Only the strongest single tower applies, so slowdowns from several towers do not add
			// up.
			if(one.GetComponent<ForceFieldTower>().GetSlowDown() > this.slowDown) {
				this.slowDown = one.GetComponent<ForceFieldTower>().GetSlowDown();
			}
		}
	}

	public void CheckPathValid(GridCell gc) {
		// The new path starts at the current cell, so it needs at least two cells for index 1 to
		// exist.
		List<GridCell> safePath = ga.FindPath(GetCurGridCell(), ga.endCell.GetComponent<GridCell>());
		// If the new path's next cell is already the current target, the enemy keeps heading
		// there; otherwise it heads back to the current cell first.
		if(safePath[1] == this.path[toIdx]) {
			this.path = safePath;
			this.curIdx = 0;
			this.toIdx = 1;
		} else {
			this.path = safePath;
			this.curIdx = 0;
			this.toIdx = 0;
		}
	}

	public void EnterGrid() {
		StartCoroutine(RotateImage());
	}

	IEnumerator RotateImage() {
		if(enemyType!=EnemyType.FISSIONER_CHILD1 && enemyType!=EnemyType.FISSIONER_CHILD2) {
			while(true) {
				// Spins the image 5 degrees about every 1/60 s. Fission children skip the loop and
				// end at once.
				img.transform.Rotate(new Vector3(0f, 0f, 5f));
				yield return new WaitForSeconds(0.0166666668f);
			}
		}
		yield return null;
	}

	public void DeadOrRemove() {
		// Deactivating the object and setting isDestroyed makes isValid false at once, while the
		// actual Destroy waits one second.
		this.gameObject.SetActive(false);
		isDestroyed=true;
		Destroy(this.gameObject, 1.0f);
		ga.inBattleEnemies.Remove(this.gameObject);

		if(enemyType==EnemyType.FISSIONER) {
			GameObject go1 = Instantiate(Game.instance.enemyFissioner1, Vector3.zero, Quaternion.identity) as GameObject;
			go1.transform.parent = this.transform.parent;
			go1.transform.localScale = new Vector3(1f, 1f, 1f);
			go1.transform.position = this.transform.position;
			// The children share the same path list and indices, so they resume from the parent's
			// position toward the same next cell.
			go1.GetComponent<EnemyCell>().path = path;
			go1.GetComponent<EnemyCell>().curIdx = curIdx;
			go1.GetComponent<EnemyCell>().toIdx = toIdx;
			go1.GetComponent<EnemyCell>().EnterGrid();
			// SetHPSpeed uses the child prefab's own enemyType and the current wave.
			go1.GetComponent<EnemyCell>().SetHPSpeed();
			Game.instance.inBattleEnemies.Add(go1);

			GameObject go2 = Instantiate(Game.instance.enemyFissioner2, Vector3.zero, Quaternion.identity) as GameObject;
			go2.transform.parent = this.transform.parent;
			go2.transform.localScale = new Vector3(1f, 1f, 1f);
			go2.transform.position = this.transform.position;
			go2.GetComponent<EnemyCell>().path = path;
			go2.GetComponent<EnemyCell>().curIdx = curIdx;
			go2.GetComponent<EnemyCell>().toIdx = toIdx;
			go2.GetComponent<EnemyCell>().EnterGrid();
			go2.GetComponent<EnemyCell>().SetHPSpeed();
			Game.instance.inBattleEnemies.Add(go2);
		}


		// Clearing curIdx and path stops Update from moving this object any further.
		this.curIdx = -1;
		path = null;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(GameInfo.instance.state != GameState.PLAY) {
			return;
		}
		
		// Clicks only act during play with no countdown running. If a CLEAN tower is queued, the
		// click blasts at this enemy and the tower is replaced by a new random one.
		if(Game.instance.countDown>0) {
			GameInfo.instance.ShowErrorInfo(Language.inst.GetLang("wait_cd"));
			return;
		}
		
		if(Game.instance.curNextTower.GetComponent<TowerCell>().type == TowerType.CLEAN) {
			Game.instance.BombBlast(this.transform.localPosition);
			
			Destroy(Game.instance.curNextTower);
			Game.instance.RandNextTower();
		}
	}

	public void SetHPSpeed() {
		switch(enemyType) {
			case EnemyType.NORMAL: {
				int BASE_MAX_HP_NEW = EnemyCell.BASE_MAX_HP/2;
				int BASE_ADD_MAX_HP_NEW = EnemyCell.BASE_MAX_HP/2;
				// The integer math multiplies before dividing, so wave 5 gives 500 + 500*5/10 =
				// 750 hp.
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED;
				break;
			}
			case EnemyType.FASTER: {
				int BASE_MAX_HP_NEW = EnemyCell.BASE_MAX_HP*35/100;
				int BASE_ADD_MAX_HP_NEW = EnemyCell.BASE_MAX_HP*35/100;
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED*1.5f;
				break;
			}
			case EnemyType.FISSIONER: {
				// Both parts are 400 after truncating 500 * 0.8.
				int BASE_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				int BASE_ADD_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED*1.2f;
				break;
			}
			case EnemyType.FISSIONER_CHILD1: {
				int BASE_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				int BASE_ADD_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED*1.2f;
				break;
			}
			case EnemyType.FISSIONER_CHILD2: {
				int BASE_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				int BASE_ADD_MAX_HP_NEW = (int)(EnemyCell.BASE_MAX_HP/2 * 0.8f);
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED*1.2f;
				break;
			}
			case EnemyType.BOSS: {
				int BASE_MAX_HP_NEW = EnemyCell.BASE_MAX_HP;
				int BASE_ADD_MAX_HP_NEW = EnemyCell.BASE_MAX_HP;
				this.hp = this.maxHP = BASE_MAX_HP_NEW+BASE_ADD_MAX_HP_NEW*GameInfo.instance.wave/10;
				this.speed = NORMALSPEED*0.8f;
				break;
			}
		}

		// Tutorial mode halves current hp only and leaves maxHP unchanged.
		if(Setting.mode==Setting.Mode.TUTORIAL) {
			hp=hp/2;
		}
	}
}
