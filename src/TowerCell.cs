/*
 * Shared tower component. It holds the type, the list of level prefabs and an upgrade factor
 * called more, and passes radius and detail requests to the tower component that matches the
 * type's family. Awake creates a hidden radius indicator from radiusShowPre, which ShowRadius
 * scales to the current range. LaserTower does nothing until enterBattle is set.
 */
using System.Collections.Generic;
using UnityEngine;

public enum TowerType{
	NONE,
	CLEAN,
	WILD,

	FORCEFIELD1,
	FORCEFIELD2,
	FORCEFIELD3,
	FORCEFIELD4,
	FORCEFIELD5,
	FORCEFIELD6,

	LASER1,
	LASER2,
	LASER3,
	LASER4,
	LASER5,
	LASER6,

	GUN1,
	GUN2,
	GUN3,
	GUN4,
	GUN5,
	GUN6,

	CANNON1,
	CANNON2,
	CANNON3,
	CANNON4,
	CANNON5,
	CANNON6,
}

/// <summary>
/// Copy of a tower's more factor, built by GetInfo.
/// </summary>
public class TowerInfo{
	public float more;
}

public class TowerCell : MonoBehaviour {
	public TowerType type;
	/// <summary>
	/// Index of this tower's prefab in pres; GetLevel returns this value plus one.
	/// </summary>
	public int prefabIdx;
	public List<GameObject> pres;
	public GameObject radiusShowPre;
	public GameObject radiusShowGo;
	public GameObject linkParent;
	public int linkDepth;
	public bool enterBattle;
	/// <summary>
	/// The tower components multiply their stats by (1 + more), so 0 keeps the base values.
	/// </summary>
	public float more;

	private Game _ga;
	private Game ga{
		get{ 
			if (_ga == null) {
				_ga = GameObject.Find ("Main Camera").GetComponent<Game> ();
			}
			return _ga;
		}
	}

	public int GetLevel(){
		return prefabIdx+1;
	}

	/// <summary>
	/// Returns the next prefab in pres, or the current one at the last level. For example, with
	/// three prefabs and prefabIdx 2, it returns pres[2].
	/// </summary>
	public GameObject GetNextLevel(){
		if (prefabIdx + 1 < pres.Count) {
			return pres [prefabIdx+1];
		} else {
			return pres [prefabIdx];
		}
	}

	void Awake () {
		if (radiusShowPre != null) {
			radiusShowGo = Instantiate (radiusShowPre, Vector3.zero, Quaternion.identity) as GameObject;
			radiusShowGo.transform.parent = transform;
			radiusShowGo.transform.localPosition = Vector3.zero;
			radiusShowGo.transform.localScale = new Vector3 (1, 1, 1);
			radiusShowGo.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public TowerInfo GetInfo(){
		return new TowerInfo{ 
			more=this.more,
		};
	}

	/// <summary>
	/// Hands off to the component for the type's family. NONE, CLEAN and WILD return 0.
	/// </summary>
	int GetRadius(){
		switch (type) {
		case TowerType.FORCEFIELD1:
		case TowerType.FORCEFIELD2:
		case TowerType.FORCEFIELD3:
		case TowerType.FORCEFIELD4:
		case TowerType.FORCEFIELD5:
		case TowerType.FORCEFIELD6:
			return GetComponent<ForceFieldTower> ().GetRadius();
		case TowerType.LASER1:
		case TowerType.LASER2:
		case TowerType.LASER3:
		case TowerType.LASER4:
		case TowerType.LASER5:
		case TowerType.LASER6:
			return GetComponent<LaserTower> ().GetRadius();
		case TowerType.GUN1:
		case TowerType.GUN2:
		case TowerType.GUN3:
		case TowerType.GUN4:
		case TowerType.GUN5:
		case TowerType.GUN6:
			return GetComponent<GunTower> ().GetRadius();
		case TowerType.CANNON1:
		case TowerType.CANNON2:
		case TowerType.CANNON3:
		case TowerType.CANNON4:
		case TowerType.CANNON5:
		case TowerType.CANNON6:
			return GetComponent<CannonTower> ().GetRadius();
		}
		return 0;

	}

	/// <summary>
	/// Scales the indicator on x and y by the radius; for example, radius 100 gives scale (100,
	/// 100, 1). Does nothing when there is no indicator.
	/// </summary>
	public void ShowRadius(){
		int radius = GetRadius ();
		if (radiusShowGo != null) {
			radiusShowGo.transform.localScale = new Vector3 (radius, radius, 1);
			radiusShowGo.SetActive (true);
		}
	}

	public void HideRadius(){
		if (radiusShowGo != null) {
			radiusShowGo.SetActive (false);
		}
	}

	public int GetTowerLevel(){
		switch (type) {
		case TowerType.FORCEFIELD1:
		case TowerType.FORCEFIELD2:
		case TowerType.FORCEFIELD3:
		case TowerType.FORCEFIELD4:
		case TowerType.FORCEFIELD5:
		case TowerType.FORCEFIELD6:
			// Works out the level from the type's position in its family, which relies on each
			// family's six members being consecutive. For example, LASER3 - LASER1 + 1 = 3.
			return type - TowerType.FORCEFIELD1 + 1;
		case TowerType.LASER1:
		case TowerType.LASER2:
		case TowerType.LASER3:
		case TowerType.LASER4:
		case TowerType.LASER5:
		case TowerType.LASER6:
			return type - TowerType.LASER1 + 1;
		case TowerType.GUN1:
		case TowerType.GUN2:
		case TowerType.GUN3:
		case TowerType.GUN4:
		case TowerType.GUN5:
		case TowerType.GUN6:
			return type - TowerType.GUN1 + 1;
		case TowerType.CANNON1:
		case TowerType.CANNON2:
		case TowerType.CANNON3:
		case TowerType.CANNON4:
		case TowerType.CANNON5:
		case TowerType.CANNON6:
			return type - TowerType.CANNON1 + 1;
		}
		return 0;
	}

	/// <summary>
	/// Types outside the four families leave txt unchanged.
	/// </summary>
	public void ShowDetailInfo(UnityEngine.UI.Text txt){
		switch (type) {
		case TowerType.FORCEFIELD1:
		case TowerType.FORCEFIELD2:
		case TowerType.FORCEFIELD3:
		case TowerType.FORCEFIELD4:
		case TowerType.FORCEFIELD5:
		case TowerType.FORCEFIELD6:
			GetComponent<ForceFieldTower> ().ShowDetailInfo (txt);
			break;
		case TowerType.LASER1:
		case TowerType.LASER2:
		case TowerType.LASER3:
		case TowerType.LASER4:
		case TowerType.LASER5:
		case TowerType.LASER6:
			GetComponent<LaserTower> ().ShowDetailInfo (txt);
			break;
		case TowerType.GUN1:
		case TowerType.GUN2:
		case TowerType.GUN3:
		case TowerType.GUN4:
		case TowerType.GUN5:
		case TowerType.GUN6:
			GetComponent<GunTower> ().ShowDetailInfo (txt);
			break;
		case TowerType.CANNON1:
		case TowerType.CANNON2:
		case TowerType.CANNON3:
		case TowerType.CANNON4:
		case TowerType.CANNON5:
		case TowerType.CANNON6:
			GetComponent<CannonTower> ().ShowDetailInfo (txt);
			break;
		}
	}
}
