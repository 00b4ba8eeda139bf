/*
 * Runs a 10 by 10 tower-defence board: it builds the grid cells, draws the next tower piece,
 * places towers only where a route stays open, merges groups of three or more matching towers, and
 * spawns enemy waves. A click enters through OnClickGridCell, which tests placement with the A*
 * search in FindPath before committing the piece. CheckLink or CheckWildLink then flood-fill
 * matching neighbours and start MoveOrUpgradeTower coroutines, whose upgraded tower is checked
 * again so merges can chain. RandNextTower and StartCountDown block input through countDown.
 * GenerateEnemies moves enemies from toSpawnEnemies into inBattleEnemies, the list that blasts,
 * clicks and route checks read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Game : MonoBehaviour {
	/// <summary>
	/// Horizontal spacing in grid-local units between neighbouring cells; InitRow puts cell i at
	/// the row anchor's x plus 58 * i.
	/// </summary>
	private const int XSTEP = 58;
	/// <summary>
	/// Assigned in Awake so the board can be reached through the class.
	/// </summary>
	public static Game instance;

	//Image
	public GameObject startCell;
	public Text labelStart;
	/// <summary>
	/// Awake overwrites both this field and startCell with the instantiated corner cells at [0][0]
	/// and [9][9], so values set on them beforehand are not kept.
	/// </summary>
	public GameObject endCell;
	public Text labelEnd;
	/// <summary>
	/// Prefabs instantiated for the corner cells (0,0) and (9,9); InitRow reads GridCell from them,
	/// so they must carry that component like the ordinary cell prefabs.
	/// </summary>
	public GameObject imageStart;
	public GameObject imageEnd;
	//grid
	public GameObject gridRow1;
	/// <summary>
	/// Each row anchor's local position gives the left x and the shared y and z of one row;
	/// gridRow1 becomes row index 0 (Y = 0), gridRow10 row index 9.
	/// </summary>
	public GameObject gridRow2;
	public GameObject gridRow3;
	public GameObject gridRow4;
	public GameObject gridRow5;
	public GameObject gridRow6;
	public GameObject gridRow7;
	public GameObject gridRow8;
	public GameObject gridRow9;
	public GameObject gridRow10;
	/// <summary>
	/// Indexed [Y][X], row first. Each element is a cell GameObject carrying GridCell, whose X and
	/// Y match these indices.
	/// </summary>
	public GameObject[][] gridArray;//10 * 10 grid cells
	public GameObject grid;
	public GameObject leftPanel;

	//TowerPre
	public List<GameObject> forceFieldTowerPres;
	/// <summary>
	/// Each list is ordered by level. InitTowerType makes the index the prefabIdx and sets the type
	/// to the family's first-level value plus that index, so the enum values for each family must
	/// follow one another.
	/// </summary>
	public List<GameObject> laserTowerPres;
	public List<GameObject> cannonTowerPres;
	public List<GameObject> gunTowerPres;
	public GameObject cleanTowerPre;
	public GameObject wildTowerPre;

	//Enemy
	public GameObject enemyNormal;
	public GameObject enemyFaster;
	public GameObject enemyFissioner;
	public GameObject enemyBoss;
	public GameObject enemyFissioner1;//for generate
	public GameObject enemyFissioner2;//for generate
	/// <summary>
	/// Inactive enemy instances waiting to enter. GenerateEnemies releases the front one and moves
	/// it to inBattleEnemies, one every 0.8 seconds.
	/// </summary>
	public List<GameObject> toSpawnEnemies = new List<GameObject>();
	public List<GameObject> inBattleEnemies = new List<GameObject>();
	//Tower
	public HashSet<GameObject> allTowers = new HashSet<GameObject>();

	//pre
	public GameObject cellPre;
	public GameObject cellPre2;

	//operate
	public GridCell lastShowTowerCell = null;

	//curNextTower
	public GameObject nextTowerInfo;
	public GameObject storeTowerInfo;
	/// <summary>
	/// The piece that is drawn and shown in the left panel. OnClickGridCell places it or uses it up
	/// and then draws a new one.
	/// </summary>
	public GameObject curNextTower;
	/// <summary>
	/// ExchangeStore fills or swaps this held piece with curNextTower.
	/// </summary>
	public GameObject curStoreTower;//if this is null play normal, else play later
	/// <summary>
	/// Overlay drawn over the next-piece slot; its child "Text" shows the countdown.
	/// </summary>
	public GameObject nextTowerShadow;

	/// <summary>
	/// While this is above zero, placement and swapping are refused. StartCountDown counts it 2, 1,
	/// 0 after each draw.
	/// </summary>
	public int countDown = 3;

	/// <summary>
	/// Counts draws since GameStart (the first draw is 1). It drives both the every-tenth special
	/// draw and the fixed tutorial order.
	/// </summary>
	public int randTowers;//用于新手模式

	/// <summary>
	/// Order matters: the grid must exist before the start cell and H values are set, and the
	/// prefabs must be typed before Start draws the first piece.
	/// </summary>
	void Awake()
	{
		instance = this;
		//generate 10 * 10 Grid
		gridArray = new GameObject[10][];
		InitRow(gridRow1, out gridArray[0], 0);
		InitRow(gridRow2, out gridArray[1], 1);
		InitRow(gridRow3, out gridArray[2], 2);
		InitRow(gridRow4, out gridArray[3], 3);
		InitRow(gridRow5, out gridArray[4], 4);
		InitRow(gridRow6, out gridArray[5], 5);
		InitRow(gridRow7, out gridArray[6], 6);
		InitRow(gridRow8, out gridArray[7], 7);
		InitRow(gridRow9, out gridArray[8], 8);
		InitRow(gridRow10, out gridArray[9], 9);
		startCell = gridArray[0][0];
		endCell = gridArray[9][9];
		// FindPath never assigns G to its own start cell, because that cell goes into the closed
		// set before any neighbour is expanded. The start cell therefore keeps this zero cost. H =
		// 18 is the same distance to (9,9) that InitAllCellH writes.
		GridCell s1 = startCell.GetComponent<GridCell>();
		s1.G = 0;
		s1.H = 18;

		//init grid H
		InitAllCellH ();

		//init TowerType
		InitTowerType ();

		//init enemy type
		InitEnemyType ();

		nextTowerInfo.SetActive (false);
		storeTowerInfo.SetActive (false);

		//init lastShowTowerCell
		lastShowTowerCell = null;
	}

	/// <summary>
	/// Runs after every Awake, so the tower prefabs already carry their types when the first piece
	/// is drawn.
	/// </summary>
	void Start()
	{
		RandNextTower ();
	}
		
	/// <summary>
	/// Resetting the counter restarts both the tutorial sequence and the tenth-draw rhythm. The
	/// displayed piece is destroyed before the next one is drawn.
	/// </summary>
	public void GameStart()
	{
		randTowers = 0;
		lastShowTowerCell = null;
		Destroy (curNextTower);
		RandNextTower ();
	}

	/// <summary>
	/// Only removes the tower from the set; callers destroy the GameObject themselves.
	/// </summary>
	public void RemoveTower(GameObject go)
	{
		//while a new tower instead of an old one or merge, remove it
		allTowers.Remove (go);
	}

	public bool isInGameTower(GameObject go)
	{
		return allTowers.Contains (go);
	}

	/// <summary>
	/// Linear scan that compares references.
	/// </summary>
	public bool isEnemyInBattle(GameObject go)
	{
		for (int i = 0; i < inBattleEnemies.Count; i++)
		{
			if (inBattleEnemies [i] == go)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Every tenth draw has a 2 in 4 chance of giving a special piece, a clean or a wild one, in
	/// place of a basic tower. In tutorial mode the first six draws are fixed: the four basic types,
	/// then wild, then clean.
	/// </summary>
	public void RandNextTower()
	{
		// Incremented first, so the first draw counts as 1 and every draw where the count is a
		// multiple of 10 gets the special roll.
		randTowers++;
		curNextTower = null;

		int round = 4;
		// Random.Range with ints excludes the upper bound, so this picks 0 to 3, one value for
		// each basic tower family.
		int randNumber = Random.Range (0, round);
		//rand every 10 fire or purify
		if (randTowers % 10 == 0)
		{
			// The value falls in 4 to 7. Only 4 (clean) or 5 (wild) replaces the basic pick. For
			// example, rolling 6 on draw 10 leaves an ordinary tower.
			int rFire = Random.Range (4, 8);
			if (rFire == 4 || rFire == 5)
			{
				randNumber = rFire;
			}
		}

		// The override covers only draws 1 to 6. From draw 7 on, tutorial draws follow the random
		// rules, including the tenth-draw roll.
		if (Setting.mode == Setting.Mode.TUTORIAL) {
			switch (randTowers) {
			case 1:
				randNumber = 0;
				break;
			case 2:
				randNumber = 1;
				break;
			case 3:
				randNumber = 2;
				break;
			case 4:
				randNumber = 3;
				break;
			case 5:
				randNumber = 5;
				break;
			case 6:
				randNumber = 4;
				break;
			}
		}

		// randNumber is always between 0 and 5 here, so one case always runs and curNextTower is
		// never left null.
		switch (randNumber) {
		case 0:
			// New pieces are always the level-one prefab (index 0) of their family; higher levels
			// only come from merges.
			curNextTower = Instantiate (forceFieldTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case 1:
			curNextTower = Instantiate (laserTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case 2:
			curNextTower = Instantiate (cannonTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case 3:
			curNextTower = Instantiate (gunTowerPres [0], Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case 4:
			curNextTower = Instantiate (cleanTowerPre, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case 5:
			curNextTower = Instantiate (wildTowerPre, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		}

		// The piece is parented to the panel with its scale reset to 1. It is then placed in world
		// space on the next-piece slot.
		curNextTower.transform.SetParent (leftPanel.transform);
		curNextTower.transform.localScale = new Vector3 (1, 1, 1);
		curNextTower.transform.position = nextTowerInfo.transform.position;
		// Every draw starts its own countdown, so input stays blocked until it reaches zero.
		StartCoroutine (StartCountDown ());
	}

	/// <summary>
	/// The first assignment of 2 blocks input even while the game is stopped. The loop holds the
	/// countdown for the whole pause, including a tutorial card. After that the value runs 2 → 1 →
	/// 0 at 0.5-second steps, so the piece can be used about one second after play resumes.
	/// </summary>
	IEnumerator StartCountDown()
	{
		nextTowerShadow.SetActive (true);
		Text cd = nextTowerShadow.transform.FindChild ("Text").GetComponent<Text> ();

		countDown = 2;
		while (GameInfo.instance.state == GameState.STOP) {
			yield return null;
		}
		countDown = 2;
		cd.text = "" + countDown;
		yield return new WaitForSeconds (0.5f);

		countDown = 1;
		cd.text = "" + countDown;
		yield return new WaitForSeconds (0.5f);

		countDown = 0;
		nextTowerShadow.SetActive (false);
		// One frame passes between clearing the overlay and the tutorial stop below.
		yield return null;

		// Tutorial mode stops the game after each of the first six pieces to show its tutorial card.
		// The card order matches the fixed draw order in RandNextTower.
		if (Setting.mode == Setting.Mode.TUTORIAL) {
			// Setting STOP here also holds the next draw's StartCountDown in its wait loop until
			// the state is changed elsewhere.
			switch (randTowers) {
			case 1:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.FORCEFIELD1);
				GameInfo.instance.state = GameState.STOP;
				break;
			case 2:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.LASER1);
				GameInfo.instance.state = GameState.STOP;
				break;
			case 3:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.CANNON1);
				GameInfo.instance.state = GameState.STOP;
				break;
			case 4:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.GUN1);
				GameInfo.instance.state = GameState.STOP;
				break;
			case 5:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.WILD);
				GameInfo.instance.state = GameState.STOP;
				break;
			case 6:
				GameInfo.instance.tutorialContent.SetActive (true);
				GameInfo.instance.tutorialContent.GetComponent<TutorialContent> ().SetTowerInfo (TowerType.CLEAN);
				GameInfo.instance.state = GameState.STOP;
				break;
			}
		}
	}

	/// <summary>
	/// Writes onto the prefab assets themselves, so every clone inherits type, prefabIdx and the
	/// family list. For example, laserTowerPres[2] gets LASER1 + 2 and prefabIdx 2. Clean and wild
	/// prefabs get only a type; a wild piece takes prefabIdx and pres from a neighbour in
	/// CheckWildLink.
	/// </summary>
	private void InitTowerType()
	{
		for (int i = 0; i < forceFieldTowerPres.Count; i++)
		{
			forceFieldTowerPres [i].GetComponent<TowerCell> ().type = TowerType.FORCEFIELD1 + i;
			forceFieldTowerPres [i].GetComponent<TowerCell> ().prefabIdx = i;
			forceFieldTowerPres [i].GetComponent<TowerCell> ().pres = forceFieldTowerPres;
		}
		for (int i = 0; i < laserTowerPres.Count; i++)
		{
			laserTowerPres [i].GetComponent<TowerCell> ().type = TowerType.LASER1 + i;
			laserTowerPres [i].GetComponent<TowerCell> ().prefabIdx = i;
			laserTowerPres [i].GetComponent<TowerCell> ().pres = laserTowerPres;
		}
		for (int i = 0; i < cannonTowerPres.Count; i++)
		{
			cannonTowerPres [i].GetComponent<TowerCell> ().type = TowerType.CANNON1 + i;
			cannonTowerPres [i].GetComponent<TowerCell> ().prefabIdx = i;
			cannonTowerPres [i].GetComponent<TowerCell> ().pres = cannonTowerPres;
		}
		for (int i = 0; i < gunTowerPres.Count; i++)
		{
			gunTowerPres [i].GetComponent<TowerCell> ().type = TowerType.GUN1 + i;
			gunTowerPres [i].GetComponent<TowerCell> ().prefabIdx = i;
			gunTowerPres [i].GetComponent<TowerCell> ().pres = gunTowerPres;
		}
		cleanTowerPre.GetComponent<TowerCell> ().type = TowerType.CLEAN;
		wildTowerPre.GetComponent<TowerCell> ().type = TowerType.WILD;
	}

	/// <summary>
	/// Typing the prefabs once means every enemy cloned in GenerateEnemies already carries its
	/// type.
	/// </summary>
	private void InitEnemyType()
	{
		enemyNormal.GetComponent<EnemyCell>().enemyType = EnemyType.NORMAL;
		enemyFaster.GetComponent<EnemyCell>().enemyType = EnemyType.FASTER;
		enemyFissioner.GetComponent<EnemyCell>().enemyType = EnemyType.FISSIONER;
		enemyBoss.GetComponent<EnemyCell>().enemyType = EnemyType.BOSS;
		enemyFissioner1.GetComponent<EnemyCell>().enemyType = EnemyType.FISSIONER_CHILD1;
		enemyFissioner2.GetComponent<EnemyCell>().enemyType = EnemyType.FISSIONER_CHILD2;
	}

	/// <summary>
	/// Stores each cell's Manhattan distance to the end cell (9,9) as FindPath's heuristic. For
	/// example, row 2, column 5 gets 7 + 4 = 11. These values fit only searches that end at
	/// endCell, which is the end every FindPath call in this class uses.
	/// </summary>
	private void InitAllCellH()
	{
		for (int i = 0; i < 10; ++i)
		{
			for (int j = 0; j < 10; ++j)
			{
				GameObject go = gridArray [i] [j];
				go.GetComponent<GridCell> ().H = Mathf.Abs (i - 9) + Mathf.Abs (j - 9);
			}
		}
	}

	/// <summary>
	/// Builds one row of ten cells. (0,0) and (9,9) use the start and end images. Other cells
	/// alternate prefabs in a checkerboard: for row 1, column 0, 0 % 2 differs from 1 % 2, so
	/// cellPre is used. Each cell gets X = column and Y = row, matching its place in gridArray.
	/// </summary>
	private void InitRow(GameObject gridRow, out GameObject[] array, int y)
	{

		array = new GameObject[10];

		for (int i = 0; i < 10; ++i)
		{
			GameObject go = null;
			if (y == 0 && i == 0)
			{
				go = Instantiate (imageStart, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else if (y == 9 && i == 9)
			{
				go = Instantiate (imageEnd, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else if (i % 2 != y % 2)
			{
				go = Instantiate (cellPre, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else
			{
				go = Instantiate (cellPre2, Vector3.zero, Quaternion.identity) as GameObject;
			}
			go.transform.SetParent(grid.transform);
			go.transform.localScale = new Vector3 (1, 1, 1);
			// All cells are parented to grid, so the position is in grid-local space, offset from
			// the row anchor's local x.
			go.transform.localPosition = new Vector3 (gridRow.transform.localPosition.x + XSTEP * i, gridRow.transform.localPosition.y, gridRow.transform.localPosition.z);
			go.GetComponent<GridCell> ().X = i;
			go.GetComponent<GridCell> ().Y = y;
			array [i] = go;
		}
	}

	/// <summary>
	/// Iterates over a copy, so the loop keeps working if DeadOrRemove changes inBattleEnemies.
	/// Every in-battle enemy within 30 local units, inclusive, of the point is removed.
	/// </summary>
	public void BombBlast(Vector3 localPos)
	{
		GameObject[] arr = inBattleEnemies.ToArray ();
		for (int i = 0; i < arr.Length; i++)
		{
			Vector3 deltaPos = arr [i].transform.localPosition - localPos;
			if (deltaPos.magnitude <= 30)
			{
				arr [i].GetComponent<EnemyCell> ().DeadOrRemove ();
			}
		}
	}

	/// <summary>
	/// Cells and enemies are both parented to grid, so their local positions share one space.
	/// Returns at the first enemy within 20 units.
	/// </summary>
	public bool ClickOnEnemy(Vector3 localPos)
	{
		foreach (var enemy in inBattleEnemies) {
			Vector3 deltaPos = enemy.transform.localPosition - localPos;
			if (deltaPos.magnitude <= 20)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Same copy-then-iterate pattern as BombBlast. The integer range is compared inclusively with
	/// the distance.
	/// </summary>
	public void BlastDamage(Vector3 localPos, int dmg, int range)
	{
		GameObject[] arr = inBattleEnemies.ToArray ();
		for (int i = 0; i < arr.Length; i++)
		{
			Vector3 deltaPos = arr [i].transform.localPosition - localPos;
			if (deltaPos.magnitude <= range)
			{
				arr [i].GetComponent<EnemyCell> ().Damage (dmg);
			}
		}
	}

	/// <summary>
	/// The checks run in a fixed order. A click near an enemy is silently ignored unless the piece
	/// is a clean one. Then the countdown is checked. Then one of three branches runs: clean, wild,
	/// or a normal tower.
	/// </summary>
	public void OnClickGridCell(GridCell gc)
	{
		if (ClickOnEnemy (gc.transform.localPosition) &&
			curNextTower.GetComponent<TowerCell> ().type != TowerType.CLEAN)
			return;
		if (countDown > 0)
		{
			GameInfo.instance.ShowErrorInfo (Language.inst.GetLang ("wait_cd"));
			Audio.inst.Cannot ();
			return;
		}
		// A clean piece destroys the tower on the cell, or blasts enemies around an empty cell.
		// Either way the piece is used up and a new one drawn.
		if (curNextTower.GetComponent<TowerCell> ().type == TowerType.CLEAN)
		{
			Audio.inst.BigBomb ();
			if (gc.tower != null) {
				RemoveTower (gc.tower);
				Destroy (gc.tower);
				gc.tower = null;
			} else {
				BombBlast (gc.transform.localPosition);
			}

			Destroy (curNextTower);
			RandNextTower ();
		}
		else if (curNextTower.GetComponent<TowerCell> ().type == TowerType.WILD)
		{
			// Dropping a wild piece on an occupied cell discards it and draws a new one.
			if (gc.tower != null) {
				Destroy (curNextTower);
				RandNextTower ();
				return;
			}
			//check if place on map
			if (CheckPlaceTowerOnGrid (gc)) {
				// A successful check leaves the piece recorded on the cell. It is cleared here
				// because CheckWildLink sets it again for each neighbour type it tries, and leaves
				// it clear if no merge forms.
				gc.tower = null;
				curNextTower.transform.SetParent (grid.transform);
				curNextTower.transform.position = gc.transform.position;
				CheckWildLink (gc, curNextTower);
				// By this point the wild piece has been merged or destroyed inside CheckWildLink,
				// so a new piece can be drawn.
				RandNextTower ();
			}
			else
			{
				gc.tower = null;
				GameInfo.instance.ShowErrorInfo (Language.inst.GetLang ("route_one_enemy"));
				Audio.inst.Cannot ();
			}
		}
		else
		{
			// With a normal piece, clicking an occupied cell only selects that tower to show its
			// radius; the piece is kept.
			if (gc.tower != null) {
				if (lastShowTowerCell && lastShowTowerCell.tower)
					lastShowTowerCell.tower.GetComponent<TowerCell> ().HideRadius ();
				lastShowTowerCell = gc;
				lastShowTowerCell.tower.GetComponent<TowerCell> ().ShowRadius ();
			} else {
				// On success, CheckPlaceTowerOnGrid has already recorded curNextTower as the
				// cell's tower. CheckLink reads gc.tower, not curNextTower, so it still works
				// after RandNextTower has replaced the piece.
				if (CheckPlaceTowerOnGrid (gc)) {
					curNextTower.transform.SetParent (grid.transform);
					curNextTower.transform.position = gc.transform.position;
					curNextTower.GetComponent<TowerCell> ().enterBattle = true;
					allTowers.Add(curNextTower);
					RandNextTower ();
					CheckLink (gc);
				} else {
					// Clears the cell again; a failed check has already done so.
					gc.tower = null;
					Audio.inst.Cannot();
					GameInfo.instance.ShowErrorInfo (Language.inst.GetLang ("route_one_enemy"));
				}
			}
		}
	}

	/// <summary>
	/// Passes the newly occupied cell to every in-battle enemy so each can check its own path.
	/// </summary>
	private void CheckEnemyRouteValid(GridCell gc)
	{
		for (int i = 0; i < inBattleEnemies.Count; i++)
		{
			inBattleEnemies [i].GetComponent<EnemyCell> ().CheckPathValid (gc);
		}
	}

	/// <summary>
	/// Occupies the cell for a trial run, because SurroundGrid treats any cell with a tower as
	/// blocked. It then searches from the start cell and from every in-battle enemy's current cell
	/// to the end. If any search fails, the cell is cleared and false is returned. On success the
	/// piece stays recorded on the cell.
	/// </summary>
	private bool CheckPlaceTowerOnGrid(GridCell gc)
	{
		if (gc.tower)
			return false;
		gc.tower = curNextTower;
		List<GridCell> path = FindPath (startCell.GetComponent<GridCell> (), endCell.GetComponent<GridCell> ());
		if (path == null)
		{
			gc.tower = null;
			return false;
		}
		for (int i = 0; i < inBattleEnemies.Count; i++)
		{
			path = FindPath(inBattleEnemies[i].GetComponent<EnemyCell>().GetCurGridCell(),
				endCell.GetComponent<GridCell> ());
			if (path == null)
			{
				gc.tower = null;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each member is taken out of allTowers and off its cell at once, so searches treat the cell
	/// as free. The wait makes the deepest members move first: with maxDepth 2, depth-2 towers wait
	/// 0 s, depth-1 towers 0.09 s and the root 0.18 s. Non-root members slide to their link parent
	/// over 0.1 s and are destroyed; the root becomes the next level.
	/// </summary>
	IEnumerator MoveOrUpgradeTower (GridCell gc, int maxDepth, List<TowerInfo> moreInfo)
	{
		var tc = gc.tower.GetComponent<TowerCell> ();
		RemoveTower (tc.gameObject);
		gc.tower = null;
		yield return new WaitForSeconds ((maxDepth - tc.linkDepth) * 0.09f);
		if (tc.linkParent)
		{
			tc.transform.DOMove (tc.linkParent.transform.position, 0.1f).OnComplete (
				() => {
				// The type range from LASER1 up to, but not including, GUN1 is handled as laser
				// and removed through LaserTower.DestroyThis; every other type is destroyed
				// directly.
				if (TowerType.LASER1 <= tc.type && tc.type < TowerType.GUN1)
				{
					tc.gameObject.GetComponent<LaserTower> ().DestroyThis ();
				}
				else
				{
					Destroy (tc.gameObject);
				}
			});
		}
		else
		{
			// The root has no link parent and is replaced by the prefab from GetNextLevel. After a
			// wild merge the root is the wild piece, which still carries the neighbour's prefabIdx
			// and pres.
			var go = Instantiate (tc.GetNextLevel (), Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.SetParent (grid.transform);
			go.transform.localScale = new Vector3 (1, 1, 1);
			go.transform.position = tc.transform.position;
			go.GetComponent<TowerCell> ().enterBattle = true;
			float mores = 0;
			foreach (var mi in moreInfo)
				mores += mi.more;
			// Adds every member's bonus, plus 0.1 for each member beyond three. For example, four
			// members with no bonus give 0.1; three give 0.
			go.GetComponent<TowerCell> ().more = mores + (moreInfo.Count - 3) * 0.1f;
			allTowers.Add(go);
			Destroy (tc.gameObject);
			gc.tower = go;
			Audio.inst.LinkTogether ();
			// Checking the new tower lets a finished merge set off another merge with its new
			// neighbours.
			CheckLink (gc);
		}
	}

	/// <summary>
	/// Flood-fills from the cell with depth 0 and no parent. Three or more connected matching
	/// towers merge; every member's coroutine gets the same maxDepth and shared info list. A
	/// smaller group only selects the new tower and tells enemies about the blocked cell.
	/// </summary>
	void CheckLink(GridCell gc)
	{
		List<GameObject> links = new List<GameObject> ();
		links.Add (gc.gameObject);
		gc.tower.GetComponent<TowerCell> ().linkDepth = 0;
		gc.tower.GetComponent<TowerCell> ().linkParent = null;
		GetLinkCells (links, gc.gameObject, 0);
		if (links.Count >= 3)
		{
			List<TowerInfo> moreInfo = new List<TowerInfo> ();
			int maxDepth = 0;
			for (int i = 0; i < links.Count; ++i)
			{
				GridCell tgc = links [i].GetComponent<GridCell> ();
				TowerCell tc = tgc.tower.GetComponent<TowerCell> ();
				if (tc.linkDepth > maxDepth)
					maxDepth = tc.linkDepth;
				moreInfo.Add (tc.GetInfo ());
			}
			for (int i = 0; i < links.Count; ++i)
			{
				GridCell tgc = links [i].GetComponent<GridCell> ();
				StartCoroutine (MoveOrUpgradeTower (tgc, maxDepth, moreInfo));
			}
		}
		else
		{
			if (lastShowTowerCell && lastShowTowerCell.tower)
				lastShowTowerCell.tower.GetComponent<TowerCell> ().HideRadius ();
			lastShowTowerCell = gc;
			lastShowTowerCell.tower.GetComponent<TowerCell> ().ShowRadius ();
			CheckEnemyRouteValid (gc);
		}
	}

	/// <summary>
	/// Tries up to four orthogonal neighbours, highest level first. The wild piece briefly takes
	/// each one's type and flood-fills, and the first group of three or more merges. If none forms,
	/// the wild piece is destroyed, although the caller still draws a new piece.
	/// </summary>
	void CheckWildLink(GridCell gc, GameObject wild)
	{
		//find max around get most link around
		List<GameObject> links = new List<GameObject> ();
		GameObject go;
		if (gc.Y - 1 >= 0)
		{
			go = gridArray [gc.Y - 1] [gc.X];
			if (go.GetComponent<GridCell> ().tower)
				links.Add (go.GetComponent<GridCell> ().tower);
		}
		if (gc.Y + 1 < 10)
		{
			go = gridArray [gc.Y + 1] [gc.X];
			if (go.GetComponent<GridCell> ().tower)
				links.Add (go.GetComponent<GridCell> ().tower);
		}
		if (gc.X - 1 >= 0)
		{
			go = gridArray[gc.Y][gc.X - 1];
			if (go.GetComponent<GridCell> ().tower)
				links.Add (go.GetComponent<GridCell> ().tower);
		}
		if (gc.X + 1 < 10)
		{
			go = gridArray [gc.Y] [gc.X + 1];
			if (go.GetComponent<GridCell> ().tower)
				links.Add (go.GetComponent<GridCell> ().tower);
		}
		//sort by level, check from largest
		links.Sort ((x, y) => {
			// The comparison is negated, so the list sorts by level in descending order.
			return -(x.GetComponent<TowerCell>().GetLevel().CompareTo(y.GetComponent<TowerCell>().GetLevel())); });
		bool ok = false;
		while (links.Count > 0)
		{
			go = links[0];
			links.RemoveAt(0);

			gc.tower = wild;
			// Copying prefabIdx and pres as well lets GetNextLevel on the wild piece, as merge
			// root, pick this neighbour's family.
			wild.GetComponent<TowerCell> ().type = go.GetComponent<TowerCell> ().type;
			wild.GetComponent<TowerCell> ().prefabIdx = go.GetComponent<TowerCell> ().prefabIdx;
			wild.GetComponent<TowerCell> ().pres = go.GetComponent<TowerCell> ().pres;
			List<GameObject> canLinks = new List<GameObject> ();
			canLinks.Add (gc.gameObject);
			gc.tower.GetComponent<TowerCell> ().linkDepth = 0;
			gc.tower.GetComponent<TowerCell> ().linkParent = null;
			GetLinkCells (canLinks, gc.gameObject, 0);
			if (canLinks.Count >= 3)
			{
				ok = true;
				//test to wild
				wild.GetComponent<TowerCell> ().type = TowerType.WILD;
				List<TowerInfo> moreInfo = new List<TowerInfo> ();
				int maxDepth = 0;
				for (int i = 0; i < canLinks.Count; ++i)
				{
					GridCell tgc = canLinks [i].GetComponent<GridCell> ();
					TowerCell tc = tgc.tower.GetComponent<TowerCell> ();
					if (tc.linkDepth > maxDepth)
						maxDepth = tc.linkDepth;
					moreInfo.Add (tc.GetInfo ());
				}
				for (int i = 0; i < canLinks.Count; ++i)
				{
					GridCell tgc = canLinks [i].GetComponent<GridCell> ();
					StartCoroutine (MoveOrUpgradeTower (tgc, maxDepth, moreInfo));
				}
				break;
			}
		}
		if (!ok)
		{
			Destroy (wild);
			gc.tower = null;
		}
	}

	/// <summary>
	/// Depth-first search over orthogonal neighbours whose tower type equals the current cell's
	/// tower type. The Contains check adds each cell only once. linkParent and linkDepth build a
	/// tree rooted at the start: placing the middle of three in a row gives both ends depth 1 with
	/// the middle as parent.
	/// </summary>
	private void GetLinkCells(List<GameObject> links, GameObject beginTower, int depth)
	{
		GridCell gc = beginTower.GetComponent<GridCell>();
		//check four direction
		//left
		if (gc.X - 1 >= 0 && !links.Contains (gridArray [gc.Y] [gc.X - 1]))
		{
			GridCell cgc = gridArray [gc.Y] [gc.X - 1].GetComponent<GridCell> ();
			if (cgc.tower && cgc.tower.GetComponent<TowerCell> ().type == gc.tower.GetComponent<TowerCell>().type)
			{
				links.Add (cgc.gameObject);
				cgc.tower.GetComponent<TowerCell> ().linkParent = gc.tower;
				cgc.tower.GetComponent<TowerCell> ().linkDepth = depth + 1;
				GetLinkCells (links, cgc.gameObject, depth + 1);
			}
		}
		//right
		if (gc.X + 1 < 10 && !links.Contains (gridArray [gc.Y] [gc.X + 1]))
		{
			GridCell cgc = gridArray [gc.Y] [gc.X + 1].GetComponent<GridCell> ();
			if (cgc.tower && cgc.tower.GetComponent<TowerCell> ().type == gc.tower.GetComponent<TowerCell>().type)
			{
				links.Add (cgc.gameObject);
				cgc.tower.GetComponent<TowerCell> ().linkDepth = depth + 1;
				cgc.tower.GetComponent<TowerCell> ().linkParent = gc.tower;
				GetLinkCells (links, cgc.gameObject, depth + 1);
			}
		}
		//down
		if (gc.Y - 1 >= 0 && !links.Contains (gridArray [gc.Y - 1] [gc.X]))
		{
			GridCell cgc = gridArray [gc.Y - 1][gc.X].GetComponent<GridCell> ();
			if (cgc.tower && cgc.tower.GetComponent<TowerCell> ().type == gc.tower.GetComponent<TowerCell>().type)
			{
				links.Add (cgc.gameObject);
				cgc.tower.GetComponent<TowerCell> ().linkDepth = depth + 1;
				cgc.tower.GetComponent<TowerCell> ().linkParent = gc.tower;
				GetLinkCells (links, cgc.gameObject, depth + 1);
			}
		}
		//up
		if (gc.Y + 1 < 10 && !links.Contains (gridArray [gc.Y + 1] [gc.X]))
		{
			GridCell cgc = gridArray [gc.Y + 1][gc.X].GetComponent<GridCell> ();
			if (cgc.tower && cgc.tower.GetComponent<TowerCell> ().type == gc.tower.GetComponent<TowerCell>().type)
			{
				links.Add (cgc.gameObject);
				cgc.tower.GetComponent<TowerCell> ().linkDepth = depth + 1;
				cgc.tower.GetComponent<TowerCell> ().linkParent = gc.tower;
				GetLinkCells (links, cgc.gameObject, depth + 1);
			}
		}
	}

	/// <summary>
	/// A* search with a step cost of 1 and the stored H values. G and parentGrid are written onto
	/// the shared cells and overwritten by later calls. The path from start to end is built by
	/// following parentGrid back, or null is returned. On an empty board, (0,0) to (9,9) gives 19
	/// cells.
	/// </summary>
	public List<GridCell> FindPath(GridCell start, GridCell end)
	{
		List<GridCell> openList = new List<GridCell> ();
		HashSet<GridCell> closeList = new HashSet<GridCell> ();
		openList.Add (start);
		while (openList.Count != 0)
		{
			GridCell cur = FindMinGrid (openList);
			openList.Remove (cur);
			closeList.Add (cur);
			List<GridCell> surroundGrids = SurroundGrid (cur, closeList);
			for (int i = 0; i < surroundGrids.Count; i++)
			{
				// H is the same on both sides, so this keeps the shorter G and re-parents the
				// neighbour when the new route through cur is cheaper.
				if (openList.Contains (surroundGrids [i]))
				{
					var old = surroundGrids [i].G + surroundGrids [i].H;
					var cost = cur.G + 1 + surroundGrids [i].H;
					if (cost < old)
					{
						surroundGrids [i].G = cur.G + 1;
						surroundGrids [i].parentGrid = cur;
					}
				}
				else
				{
					surroundGrids [i].G = cur.G + 1;
					surroundGrids [i].parentGrid = cur;
					openList.Add (surroundGrids [i]);
				}
			}
			// Stops as soon as end enters the open list, without waiting for it to be expanded. A
			// non-empty open list is then what marks success below.
			if (openList.Contains (end))
			{
				break;
			}
		}
		// The loop ends with an empty open list only when the search ran out of cells, so a
		// non-empty list means end was reached.
		if (openList.Count > 0)
		{
			List<GridCell> paths = new List<GridCell> ();
			GridCell cur = end;
			while (cur != start)
			{
				paths.Insert (0, cur);
				cur = cur.parentGrid;
			}
			paths.Insert (0, start);
			return paths;
		}
		return null;
	}

	/// <summary>
	/// Returns the entry with the lowest G + H. The strict comparison keeps the earliest entry on
	/// ties, and the result is null for an empty list.
	/// </summary>
	public GridCell FindMinGrid(List<GridCell> openList)
	{
		int minCost = int.MaxValue;
		GridCell minGC = null;
		for (int i = 0; i < openList.Count; i++)
		{
			GridCell gc = openList [i];
			if (gc.G + gc.H < minCost)
			{
				minCost = gc.G + gc.H;
				minGC = gc;
			}
		}
		return minGC;
	}

	/// <summary>
	/// Returns the orthogonal neighbours that have no tower and are not closed, in the order down,
	/// up, left, right. That order decides ties through FindMinGrid.
	/// </summary>
	public List<GridCell> SurroundGrid(GridCell cur, HashSet<GridCell> closeList)
	{
		int x = cur.X;
		int y = cur.Y;
		List<GridCell> canUseGrid = new List<GridCell> ();

		//下
		if (y - 1 >= 0)
		{
			GridCell tar = gridArray [y - 1] [x].GetComponent<GridCell> ();
			if (tar.tower == null && !closeList.Contains (tar))
			{
				canUseGrid.Add (tar);
			}
		}

		//上
		if (y + 1 < 10)
		{
			GridCell tar = gridArray [y + 1] [x].GetComponent<GridCell> ();
			if (tar.tower == null && !closeList.Contains (tar))
			{
				canUseGrid.Add (tar);
			}
		}

		//左
		if (x - 1 >= 0)
		{
			GridCell tar = gridArray [y] [x - 1].GetComponent<GridCell> ();
			if (tar.tower == null && !closeList.Contains (tar))
			{
		 		canUseGrid.Add (tar);
			}
		}

		//右
		if (x + 1 < 10)
		{
			GridCell tar = gridArray [y] [x + 1].GetComponent<GridCell> ();
			if (tar.tower == null && !closeList.Contains (tar))
			{
				canUseGrid.Add (tar);
			}
		}

		return canUseGrid;
	}

	/// <summary>
	/// Resets the wave timer and plays a click before starting the next wave.
	/// </summary>
	public void ImmediateNextWave()
	{
		GameInfo.instance.ResetCountTime ();
		Audio.inst.Click ();
		NextWave ();
	}

	/// <summary>
	/// In tutorial mode the check comes before the increment, so waves 1 to 5 play and the call
	/// that would start wave 6 stops the game. Otherwise the next-wave control is set to false
	/// here; GenerateEnemies sets it back to true after its last release.
	/// </summary>
	public void NextWave()
	{
		if (Setting.mode == Setting.Mode.TUTORIAL && GameInfo.instance.wave >= 5)
		{
			TempTryPanel.instance.StopGame ();
			return;
		}
		GameInfo.instance.wave++;
		GameInfo.instance.SetNextWave (false);
		StartCoroutine (GenerateEnemies (GameInfo.instance.wave));
		GameInfo.instance.SetWave ();
	}

	/// <summary>
	/// The enemy mix is chosen by wave % 10: 0 gives one boss (waves 10, 20, …), 1, 2, 4 and 5 give
	/// normal enemies, 3 faster, 6 fissioners, 7 one randomly chosen type, 8 five faster plus five
	/// fissioners, and 9 a random mix. maxEnemies is 5 in tutorial mode and 10 otherwise, but wave
	/// 8 always makes ten.
	/// </summary>
	private IEnumerator GenerateEnemies(int wave)
	{
		int maxEnemies = 10;
		if (Setting.mode == Setting.Mode.TUTORIAL)
			maxEnemies = 5;

		switch (wave % 10)
		{
		// In C# % keeps the sign of the dividend, so this case is reached only for a negative
		// wave.
		case -1:
			{
				GameObject go = Instantiate (enemyFissioner, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent (grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 0:
			{
				GameObject go = Instantiate (enemyBoss, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent (grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 1:
		case 2:
		case 4:
		case 5:
			for (int i = 0; i < maxEnemies; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (enemyNormal, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 3:
			for (int i = 0; i < maxEnemies; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (enemyFaster, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 6:
			for (int i = 0; i < maxEnemies; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (enemyFissioner, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 7:
			GameObject pre = null;
			// One coin flip chooses the type for the whole wave, not for each enemy.
			if (Random.Range (0, 100) < 50)
			{
				pre = enemyFissioner;
			}
			else
			{
				pre = enemyFaster;
			}
			for (int i = 0; i < maxEnemies; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (pre, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 8:
			for (int i = 0; i < 5; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (enemyFaster, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			for (int i = 0; i < 5; ++i)
			{
				//先添加到toSpawnEnemies中
				GameObject go = Instantiate (enemyFissioner, Vector3.zero, Quaternion.identity) as GameObject;
				go.transform.SetParent(grid.transform);
				go.transform.localScale = new Vector3 (1, 1, 1);
				go.transform.position = startCell.transform.position;
				go.SetActive (false);
				toSpawnEnemies.Add (go);
			}
			break;
		case 9:
			GameObject[] ene = new GameObject[]{ enemyNormal, enemyFaster, enemyFissioner };
			int count = maxEnemies;
			while (count > 0)
			{
				// Each batch takes between 1 and the remaining count, inclusive, so the count ends
				// at exactly zero. For example, 10 with a batch of 4 leaves 6. Each enemy in a
				// batch draws its own type.
				int num = Random.Range (1, count + 1);
				count -= num;
				for (int i = 0; i < num; ++i)
				{
					pre = ene [Random.Range (0, ene.Length)];
					//先添加到toSpawnEnemies中
					GameObject go = Instantiate (pre, Vector3.zero, Quaternion.identity) as GameObject;
					go.transform.SetParent (grid.transform);
					go.transform.localScale = new Vector3 (1, 1, 1);
					go.transform.position = startCell.transform.position;
					go.SetActive (false);
					toSpawnEnemies.Add (go);
				}
			}
			break;
		}
		// The first queued enemy enters at once, then one more every 0.8 seconds. Each gets a
		// fresh path from the start cell at the moment it is released. The queue is shared, so
		// overlapping waves release from the same list.
		GameObject preEnemy = toSpawnEnemies[0];
		preEnemy.SetActive (true);
		var path = FindPath (startCell.GetComponent<GridCell> (), endCell.GetComponent<GridCell> ());
		preEnemy.GetComponent<EnemyCell>().path = path;
		preEnemy.GetComponent<EnemyCell>().BeginMove ();
		preEnemy.GetComponent<EnemyCell>().EnterGrid ();
		preEnemy.GetComponent<EnemyCell> ().SetHPSpeed ();
		toSpawnEnemies.RemoveAt(0);
		inBattleEnemies.Add(preEnemy);
		while (true)
		{
			yield return new WaitForSeconds (0.8f);
			if (toSpawnEnemies.Count > 0)
			{
				preEnemy = toSpawnEnemies [0];
				preEnemy.SetActive (true);
				path = FindPath (startCell.GetComponent<GridCell> (), endCell.GetComponent<GridCell> ());
				preEnemy.GetComponent<EnemyCell> ().path = path;
				preEnemy.GetComponent<EnemyCell> ().BeginMove ();
				preEnemy.GetComponent<EnemyCell> ().EnterGrid ();
				preEnemy.GetComponent<EnemyCell> ().SetHPSpeed ();
				toSpawnEnemies.RemoveAt (0);
				inBattleEnemies.Add (preEnemy);
			}
			else
				break;
		}
		// Runs only after the queue is empty, which allows the next wave to be started again.
		GameInfo.instance.SetNextWave (true);
		yield return null;
	}

	/// <summary>
	/// Blocked during the countdown. The first use stores the current piece and draws a new one,
	/// which starts a new countdown. Later uses swap the two pieces without drawing or counting
	/// down.
	/// </summary>
	public void ExchangeStore()
	{
		if (countDown > 0)
		{
			GameInfo.instance.ShowErrorInfo (Language.inst.GetLang ("wait_cd"));
			Audio.inst.Cannot ();
			return;
		}
		Audio.inst.Click ();
		if (curStoreTower == null)
		{
			curStoreTower = curNextTower;
			curStoreTower.transform.position = storeTowerInfo.transform.position;
			RandNextTower ();
		}
		else
		{
			GameObject temp = curNextTower;
			curNextTower = curStoreTower;
			curNextTower.transform.position = nextTowerInfo.transform.position;
			curStoreTower = temp;
			curStoreTower.transform.position = storeTowerInfo.transform.position;
		}
	}

	/// <summary>
	/// Calls GameOver when life has dropped to zero or below.
	/// </summary>
	public void CheckGameOver()
	{
		if (GameInfo.instance.life <= 0)
		{
			GameInfo.instance.GameOver ();
		}
	}
}
