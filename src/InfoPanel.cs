/*
 * Fills the tower info panel with the selected tower's sprite, its localized level, and its detail
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour {
    public Text lvl;
    public GameObject towerImg;
    public Text detail;


    public void ShowTowerInfo(TowerCell tc) {
        towerImg.GetComponent<Image>().sprite = tc.GetComponent<Image>().sprite;

        lvl.text = string.Format(Language.inst.GetLang("level") , tc.GetTowerLevel());

        tc.ShowDetailInfo(detail);
    }
}
