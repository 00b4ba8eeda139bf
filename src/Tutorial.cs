/*
 * Tutorial intro panel. PlayGame hides it, sets the game to PLAY and places eight level-one
 * towers, two from each family, on fixed grid cells. ShowHowToPlay hands control to the HowToPlay
 * panel instead.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public GameObject howToPlay;
	public GameObject step;

	public static Tutorial inst;
	// Use this for initialization
	void Start () {
		inst = this;
		step.SetActive (true);
	}

	public void PlayGame(){
		Audio.inst.Click ();
		gameObject.SetActive (false);
		GameInfo.instance.state = GameState.PLAY;
		PreSetTowers ();
	}

	public void ShowHowToPlay(){
		Audio.inst.Click ();
		howToPlay.SetActive (true);
		howToPlay.GetComponent<HowToPlay> ().Init (HowToPlay.From.GAME_TUTOIAL);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Takes the first prefab of each family list and fixed gridArray indices, so every list must
	/// be non-empty and the grid must reach outer index 8 and inner index 4.
	/// </summary>
	public static void PreSetTowers (){
		GameObject newGo = Instantiate (Game.instance.forceFieldTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [1] [1].GetComponent<GridCell> ());
		newGo = Instantiate (Game.instance.forceFieldTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [2] [1].GetComponent<GridCell> ());

		newGo = Instantiate (Game.instance.laserTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [4] [1].GetComponent<GridCell> ());
		newGo = Instantiate (Game.instance.laserTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [5] [1].GetComponent<GridCell> ());

		newGo = Instantiate (Game.instance.cannonTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [7] [1].GetComponent<GridCell> ());
		newGo = Instantiate (Game.instance.cannonTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [8] [1].GetComponent<GridCell> ());

		newGo = Instantiate (Game.instance.gunTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [8] [3].GetComponent<GridCell> ());
		newGo = Instantiate (Game.instance.gunTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
		SetOneTower (newGo, Game.instance.gridArray [8] [4].GetComponent<GridCell> ());
	}

	/// <summary>
	/// Parents the tower to the grid with unit scale and places it on the cell. It also sets
	/// enterBattle so the tower's behaviour runs, and records the tower on the cell and in
	/// Game.allTowers.
	/// </summary>
	static void SetOneTower(GameObject go, GridCell gc){
		go.transform.parent = Game.instance.grid.transform;
		go.transform.localScale = new Vector3 (1, 1, 1);
		go.transform.position = gc.transform.position;
		go.GetComponent<TowerCell> ().enterBattle = true;
		gc.tower = go;
		Game.instance.allTowers.Add (go);
	}
}
