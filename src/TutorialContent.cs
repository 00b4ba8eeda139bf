/*
 * Shows the localized description of a tower type in cnt. ClosePanel hides the panel and sets the
 * game back to PLAY.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialContent : MonoBehaviour {
	public Text cnt;
	public void SetTowerInfo(TowerType t){
		// Only CLEAN, WILD and the level-one type of each family have texts. Any other type keeps
		// the previous text.
		switch (t) {
		case TowerType.CANNON1:
			cnt.text = Language.inst.GetLang ("canon_tower_info");
			break;
		case TowerType.FORCEFIELD1:
			cnt.text = Language.inst.GetLang ("forcefield_tower_info");
			break;
		case TowerType.GUN1:
			cnt.text = Language.inst.GetLang ("gun_tower_info");
			break;
		case TowerType.LASER1:
			cnt.text = Language.inst.GetLang ("laser_tower_info");
			break;
		case TowerType.CLEAN:
			cnt.text = Language.inst.GetLang ("clean_tower_info");
			break;
		case TowerType.WILD:
			cnt.text = Language.inst.GetLang ("wild_tower_info");
			break;
		}
	}

	public void ClosePanel(){
		gameObject.SetActive (false);
		GameInfo.instance.state = GameState.PLAY;
	}
}
