/*
 * Aims and fires one gun tower once its TowerCell has entered battle. Each frame it either keeps
 * shooting a target that is still valid and in range, or picks the lowest-hp enemy inside its
 * radius. Damage, radius and fire interval come from the tower type and the TowerCell's more
 * value, and each shot spawns a GunBullet under the grid holding that damage and the tower's
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GunTower : MonoBehaviour {
	TowerCell tc;

    private Game _ga;
    private Game ga{
        get {
            if (_ga == null) {
                _ga = GameObject.Find ("Main Camera").GetComponent<Game>();
            }
            return _ga;
        }
    }

	public GameObject bulletPre1;
  	public GameObject targetEnemy;

	void Awake() {
		tc = GetComponent<TowerCell> ();
	}

	/// <summary>
	/// Accumulated time since the last shot. It starts at 1 so the first valid target is fired at
	/// on the first frame.
	/// </summary>
	private float deltaTime = 1f;
	
	void Update () {
		// Towers not yet in battle do nothing, not even the self-destroy on END below.
		if (!tc.enterBattle) {
			return;
		}

        if (GameInfo.instance.state == GameState.END) {
            Destroy(gameObject);
            return;
        }

		if (GameInfo.instance.state == GameState.STOP) {
			return;
		}

		if (targetEnemy) {
			if (targetEnemy.GetComponent<EnemyCell>().isValid() && isEnemyInRange (targetEnemy)) {
				//valid

                deltaTime += Time.deltaTime;

                // Slower fire at higher levels: 0.4 s for GUN1 and 0.8 s at level 5.
                float fireInterval = 0.4f + 0.08f * LevelDiff();
				
                if(deltaTime >= fireInterval){
                    deltaTime = 0;
					TriggerBullet ();
                }
				
				return ;
			} else {
				//find a new enemy
				targetEnemy = null;
				FindEnemy();
			}
		} else {
			FindEnemy();
		}

	
	}

    /// <summary>
    /// The level counts from GUN1, so it depends on the enum's ordering.
    /// </summary>
    int LevelDiff() {
        return tc.type - TowerType.GUN1;
    }
	

    void TriggerBullet(){
		GameObject go = GameObject.Instantiate(bulletPre1, Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = ga.grid.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = transform.localPosition;
		go.GetComponent<GunBullet>().SetTarget(targetEnemy);
        go.GetComponent<GunBullet>().SetDamage(GetDamage());
        go.GetComponent<GunBullet>().srcLocalPos = transform.localPosition;
        go.GetComponent<GunBullet>().srcWorldPos = transform.position;
		go.GetComponent<GunBullet> ().level = LevelDiff ();
    }

    public int GetDamage() {
		switch (tc.type) {
		case TowerType.GUN1:
			// Base damage is scaled by 1 + tc.more and truncated by the int cast; for example GUN3
			// with more 0.2 gives 75 × 1.2 = 90.
			return (int)(15f*(1+tc.more));
		case TowerType.GUN2:
			return    (int)(30*(1+tc.more));
		case TowerType.GUN3:
			return  (int)(75*(1+tc.more));
		case TowerType.GUN4:
			return  (int)(225*(1+tc.more));
		case TowerType.GUN5:
			return (int)(825*(1+tc.more));
		case TowerType.GUN6:
			return (int)(3300*(1+tc.more));
		default:
			return 10;
		}
    }

    public int GetRadius() {
        switch (tc.type)
        {
        case TowerType.GUN1:
            // Same scaling as damage; for example GUN1 with more 0.5 gives a radius of 120.
            return    (int)(80*(1+tc.more));
        case TowerType.GUN2: 
            return    (int)(100*(1+tc.more));
        case TowerType.GUN3: 
            return  (int)(120*(1+tc.more));
        case TowerType.GUN4: 
            return  (int)(140*(1+tc.more));
        case TowerType.GUN5: 
            return (int)(160*(1+tc.more));
        case TowerType.GUN6: 
            return (int)(180*(1+tc.more));
        default: 
            return 80;
        }
    }
    
    public bool isEnemyInRange(GameObject go) {
        int radius = GetRadius();

        Vector2 tPos = transform.localPosition;
        // The enemy's world position is taken into grid space so it can be compared with the
        // tower's localPosition, and the z axis is dropped. An enemy exactly on the radius counts
        // as in range.
        Vector2 ePos = ga.grid.transform.InverseTransformPoint(go.transform.position);

        if((tPos-ePos).magnitude > radius) {
            return false;
        } 

        return true;
    }
    
    void FindEnemy() {
        List<GameObject> enemiesInCircle = new List<GameObject>();

        // Every enemy in range is gathered and the lowest-hp pass below takes the weakest. If none
        // is in range, targetEnemy stays null.
        for (int i = 0; i < ga.inBattleEnemies.Count; i++) {
			if (isEnemyInRange(ga.inBattleEnemies[i])) {
                enemiesInCircle.Add(ga.inBattleEnemies[i]);
            }
        }

        int minHp = System.Int32.MaxValue;
        // The strict comparison keeps the earliest listed enemy when hp values tie.
        foreach (var item in enemiesInCircle) {
            if (item.GetComponent<EnemyCell>().hp < minHp) {
                minHp = item.GetComponent<EnemyCell>().hp;
                targetEnemy = item;
            }
        }

    }
    
    float Angle360(Vector3 from_, Vector3 to_) {
		if (Vector3.Cross(from_, to_).z > 0) {
			return Vector3.Angle(from_, to_);
		} else {
			return 360 - Vector3.Angle(from_, to_);
		}
	}

    /// <summary>
    /// Writes damage and range as two localized lines into the given Text, which InfoPanel passes
    /// in.
    /// </summary>
    public void ShowDetailInfo(Text txt) {
        string s = string.Empty;
        s += Language.inst.GetLang("damage")+": " + GetDamage() + "\n";
        s += Language.inst.GetLang("range")+": " + GetRadius();

        txt.text = s;
    }



}
