// The host: does what Unity does for the game's scripts. It builds the scenes Boot, Start and Game
// in code (the objects that the scripts look up or are handed, prefabs under an inactive holder),
// runs frames at 60 a second, hands on presses, taps and buttons, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Host {
	/// <summary>
	/// Each Frame advances the engine by this fixed step, so waiting one second runs 60 frames.
	/// </summary>
	const float FRAME = 1f / 60;
	readonly TextWriter output;
	/// <summary>
	/// Every object made by Panel in the current scene, read by Covered and Show; Begin empties it
	/// when a scene is built, and entries destroyed since then test false and are skipped.
	/// </summary>
	readonly List<GameObject> panels = new List<GameObject>();
	/// <summary>
	/// Inactive root that holds the current scene's prefab templates, so the engine never wakes,
	/// starts or updates them; Begin makes a fresh one for each scene.
	/// </summary>
	GameObject prefabs;

	public Host(TextWriter output) {
		this.output = output;
	}

	/// <summary>Commands on standard input, one a line; an optional argument names the PlayerPrefs file.</summary>
	public static void Main(string[] args) {
		Host host = new Host(Console.Out);
		host.Start(args.Length > 0 ? args[0] : null);
		string line;
		while ((line = Console.ReadLine()) != null) host.Run(line);
	}

	/// <summary>Starts afresh, as a new process would, and loads the first scene, Boot.</summary>
	public void Start(string prefsPath) {
		Engine.Reset();
		Debug.output = output.WriteLine;
		// A null path keeps whatever PlayerPrefs.path already holds.
		PlayerPrefs.path = prefsPath ?? PlayerPrefs.path;
		Setting.mode = Setting.Mode.ENDLESS;
		Language.osNative = string.Empty;
		Engine.RegisterScene("Boot", BuildBoot);
		Engine.RegisterScene("Start", BuildStart);
		Engine.RegisterScene("Game", BuildGame);
		Engine.LoadScene("Boot");
		// One frame so that Boot's behaviours, woken by LoadScene, get Start before the first
		// command.
		Frame();
	}

	public void Run(string line) {
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w.Length == 0 ? "" : w[0]) {
		case "":
			break;
		case "wait":
			// Seconds times 60, rounded: wait 0.5 runs 30 frames, wait 0.01 rounds 0.6 up to one
			// frame, and zero or less runs none.
			for (int i = (int)Math.Round(double.Parse(w[1], CultureInfo.InvariantCulture) * 60); i > 0; i--) Frame();
			break;
		case "press":
			// Cut after the word press and the character that follows it, then trimmed, so a path
			// with spaces in its names, such as one through Main Camera, stays whole.
			Press(line.Trim().Substring(6).Trim());
			break;
		case "tap":
			// Input.Press only counts from the next frame, so this frame sees the button go down;
			// the release then clicks any 2D collider still under the point, and one more frame
			// runs.
			Input.Press(Cell(w));
			Frame();
			Input.Release();
			Frame();
			break;
		case "down":
			// The press stays held across later commands, such as wait, until up.
			Input.Press(Cell(w));
			Frame();
			break;
		case "up":
			Input.Release();
			Frame();
			break;
		case "show":
			output.Write(Show());
			break;
		case "seed":
			// Reseeding makes later random rolls repeat from run to run.
			UnityEngine.Random.InitState(int.Parse(w[1]));
			break;
		default:
			output.WriteLine("unknown command: " + line);
			break;
		}
		// One frame after each scene load, so the new scene has started before the next command.
		while (Engine.loadPending || Engine.sceneLoaded) Frame();
	}

	void Frame() {
		Engine.Frame(FRAME);
	}

	static Vector3 Cell(string[] w) {
		// The first argument is the column and the second the row: tap 3 5 uses gridArray[5][3].
		// The cell's world position serves as the screen point, since the camera maps one to the
		// other unchanged.
		return Game.instance.gridArray[int.Parse(w[2])][int.Parse(w[1])].transform.position;
	}

	void Press(string path) {
		GameObject go = GameObject.Find(path);
		Button b = go == null ? null : go.GetComponent<Button>();
		// A missing object, an object without a Button, a Button that is not interactable and one
		// under an open panel all give the same message and no click.
		if (b == null || !b.interactable || Covered(go)) {
			output.WriteLine("cannot press " + path);
			return;
		}
		// Listeners run at once, in the order they were added, without a frame.
		b.onClick.Invoke();
	}

	/// <summary>As in Unity, an open panel drawn after the button's branch of the canvas takes the click.</summary>
	bool Covered(GameObject go) {
		// Climbs to the ancestor that sits directly under a root, usually the canvas: for
		// Canvas/StopPanel/Continue that is StopPanel.
		Transform branch = go.transform;
		while (branch.parent != null && branch.parent.parent != null) branch = branch.parent;
		foreach (GameObject p in panels)
			if (p && p.activeInHierarchy && p.transform.parent == branch.parent && Index(p.transform) > Index(branch)) return true;
		return false;
	}

	/// <summary>
	/// Position of t among its parent's children, which is its drawing order.
	/// </summary>
	static int Index(Transform t) {
		for (int i = 0; i < t.parent.childCount; i++)
			if (t.parent.GetChild(i) == t) return i;
		return -1;
	}

	/// <summary>The scene, each active Text, the open panels, and in the Game scene the board, pieces and enemies.</summary>
	public string Show() {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene: " + Engine.sceneName);
		foreach (GameObject go in Engine.Objects) {
			Text t = go.GetComponent<Text>();
			// Line breaks in a Text become " / " so each Text prints on one line.
			if (t != null && go.activeInHierarchy) sb.AppendLine(PathOf(go.transform) + ": " + t.text.Replace("\n", " / "));
		}
		sb.AppendLine("panels: " + string.Join(", ", panels.FindAll(p => p && p.activeInHierarchy).ConvertAll(p => p.name)));
		if (Engine.sceneName != "Game") return sb.ToString();
		Game g = Game.instance;
		for (int r = 0; r < 10; r++) {
			string[] row = new string[10];
			for (int c = 0; c < 10; c++) {
				GridCell gc = g.gridArray[r][c].GetComponent<GridCell>();
				// The top-left start is S and the bottom-right end is E; other cells show their
				// tower's code or a dot.
				string s = r == 0 && c == 0 ? "S" : r == 9 && c == 9 ? "E" : gc.tower ? Piece(gc.tower) : ".";
				// An enemy within 29 units of a cell's local position, half the 58-unit cell size,
				// marks the cell: an empty cell becomes *, and a tower code gets * appended.
				if (g.inBattleEnemies.Exists(e => (e.transform.localPosition - gc.transform.localPosition).magnitude < 29)) s = s == "." ? "*" : s + "*";
				// Padding to two characters keeps one- and two-character marks in columns; a
				// three-character mark, such as a tower code with *, pushes the rest of the row
				// along.
				row[c] = s.PadRight(2);
			}
			sb.AppendLine(string.Join(" ", row).TrimEnd());
		}
		sb.AppendLine("next: " + Piece(g.curNextTower) + "  store: " + Piece(g.curStoreTower));
		Vector3 start = g.startCell.transform.localPosition;
		foreach (GameObject e in g.inBattleEnemies) {
			EnemyCell ec = e.GetComponent<EnemyCell>();
			Vector3 p = e.transform.localPosition - start;
			// Offset from the start cell in cells of 58 units, with y negated so that rows count
			// downward: an offset of (116, -29) prints 2,0.5.
			sb.AppendLine("enemy " + ec.enemyType + " hp " + ec.hp + "/" + ec.maxHP + " at " + Math.Round(p.x / 58, 1) + "," + Math.Round(-p.y / 58, 1));
		}
		return sb.ToString();
	}

	static string PathOf(Transform t) {
		// Root-first names joined by slashes, the same form that press takes.
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static string Piece(GameObject go) {
		if (!go) return "-";
		TowerCell tc = go.GetComponent<TowerCell>();
		// No tower gives -, wild gives W and clean gives X; any other type prints the first letter
		// of its enum name and its level, so a type starting with G at level 2 gives G2.
		return tc.type == TowerType.WILD ? "W" : tc.type == TowerType.CLEAN ? "X" : tc.type.ToString().Substring(0, 1) + tc.GetTowerLevel();
	}

	// Scene building.

	GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, bool active = true) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform);
		// The position is set after parenting, so x and y are relative to the parent.
		go.transform.localPosition = new Vector3(x, y, 0);
		// Objects made inactive here, such as the prefab holder and some panels, are skipped when
		// the loaded scene is woken.
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent<T>();
	}

	Text Label(GameObject parent, string name) {
		return Add<Text>(Obj(name, parent));
	}

	/// <summary>A button; a label Text child where the scripts look one up.</summary>
	Button Btn(GameObject parent, string name, bool label, params UnityAction[] actions) {
		Button b = Add<Button>(Obj(name, parent));
		// Listeners run in the order given here.
		foreach (UnityAction a in actions) b.onClick.AddListener(a);
		// The label child is named Text, which HowToLabel and the scripts look up.
		if (label) Label(b.gameObject, "Text");
		return b;
	}

	/// <summary>The fixed "How to play" label, set from the language file as a scene's SetLanguage does.</summary>
	static void HowToLabel(Button b) {
		// Needs a Button built with a label, since it looks up the Text child.
		Add<SetLanguage>(b.transform.FindChild("Text").gameObject).key = "show_howtoplay";
	}

	GameObject Panel(GameObject parent, string name, bool active = true) {
		GameObject p = Obj(name, parent, 0, 0, active);
		panels.Add(p);
		return p;
	}

	GameObject Prefab(string name) {
		// Templates are active themselves under the inactive holder, and a clone has no parent, so
		// a clone is active and Instantiate wakes it at once.
		return Obj(name, prefabs);
	}

	/// <summary>A blank placeholder image.</summary>
	static Sprite Art(string name) {
		return new Sprite { name = name };
	}

	void Begin() {
		// Each scene builder calls this first, since Panel and Prefab use the list and the holder
		// that it resets.
		panels.Clear();
		prefabs = Obj("Prefabs", null, 0, 0, false);
	}

	void BuildBoot() {
		Begin();
		Audio audio = Add<Audio>(Obj("Audio", null));
		// Every public AudioClip field of Audio gets a half-second clip named after the field.
		foreach (FieldInfo f in typeof(Audio).GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip { name = f.Name, length = 0.5f });
		LoadResource loader = Add<LoadResource>(Obj("LoadResource", null));
		GameObject canvas = Obj("Canvas", null);
		Btn(canvas, "Start", false, loader.StartGame);
		LanguagePanel(canvas);
	}

	void LanguagePanel(GameObject canvas) {
		SetLanguagePanel p = Add<SetLanguagePanel>(Panel(canvas, "LanguagePanel"));
		Btn(p.gameObject, "Chinese", false, p.SetChinese);
		Btn(p.gameObject, "English", false, p.SetEnglish);
	}

	GameObject Floating() {
		GameObject f = Prefab("Floating");
		// The Text sits on the prefab itself, so a clone's FloatingText points at the clone's own
		// Text.
		Add<FloatingText>(f).text = Add<Text>(f);
		return f;
	}

	void BuildStart() {
		Begin();
		GameObject canvas = Obj("Canvas", null);
		Setting s = Add<Setting>(canvas);
		Background bg = Add<Background>(Obj("Background", canvas, 0, -400));
		bg.pres = new List<GameObject>();
		for (int i = 1; i <= 3; i++) {
			GameObject p = Prefab("Bg" + i);
			Add<Image>(p).sprite = Art("bg" + i);
			bg.pres.Add(p);
		}
		Btn(canvas, "Tutorial", true, s.TutorialMode);
		// The Lock panel is a child of the Endless button, not of the canvas.
		s.lockImg = Panel(Btn(canvas, "Endless", true, s.EndlessMode).gameObject, "Lock");
		Btn(canvas, "About", true, s.About);
		Btn(canvas, "Rank", true, s.Rank);
		Btn(canvas, "Language", false, s.SetLanguage);
		Add<Image>(Obj("Logo", canvas));
		s.aboutInfo = Panel(canvas, "AboutInfo");
		Btn(s.aboutInfo, "Close", false, s.CloseAbout);
		// BuyInfo starts closed.
		BuyInfo buy = Add<BuyInfo>(Panel(canvas, "BuyInfo", false));
		Btn(buy.gameObject, "Close", false, buy.CloseThis);
		s.buyInfo = buy.gameObject;
		LanguagePanel(canvas);
		s.floatingPre = Floating();
	}

	void BuildGame() {
		Begin();
		GameObject cam = Obj("Main Camera", null);
		// Tagged so that Camera.main finds it.
		cam.tag = "MainCamera";
		Add<Camera>(cam);
		Game g = Add<Game>(cam);
		CheckPointClick click = Add<CheckPointClick>(cam);
		GameObject canvas = Obj("Canvas", null);
		GameInfo info = Add<GameInfo>(canvas);
		TempTryPanel trial = Add<TempTryPanel>(canvas);

		// Row1 on top, so the start cell is top left.
		g.grid = Obj("Grid", canvas);
		// Rows are set through the fields gridRow1 to gridRow10, 58 units apart from y 261 down to
		// -261, all at x -261.
		for (int r = 0; r < 10; r++) typeof(Game).GetField("gridRow" + (r + 1)).SetValue(g, Obj("Row" + (r + 1), g.grid, -261, 261 - 58 * r));
		g.leftPanel = Obj("LeftPanel", canvas, -450, 0);
		g.nextTowerInfo = Obj("Next", g.leftPanel, 0, 100);
		g.storeTowerInfo = Obj("Store", g.leftPanel, 0, -100);
		g.nextTowerShadow = Obj("Shadow", g.leftPanel, 0, 100);
		Label(g.nextTowerShadow, "Text");

		GameObject score = Obj("Score", canvas);
		Label(score, "Score_Text");
		info.scoreText = Label(score, "Value");
		GameObject nextTime = Obj("NextTime", canvas);
		info.nextTime = Label(nextTime, "Count");
		info.nextWave = Btn(nextTime, "Now", true, g.ImmediateNextWave);
		Btn(canvas, "HowTo", true, info.ShowHowToPlay2);
		info.waveText = Label(canvas, "Wave");
		info.lifeText = Label(canvas, "Life");
		info.errorInfo = Label(canvas, "Message");
		Button exchange = Btn(canvas, "Exchange", false, g.ExchangeStore);
		// The button runs ExchangeStore first and then Exchange.Rotate, in listener order.
		exchange.onClick.AddListener(Add<Exchange>(exchange.gameObject).Rotate);
		Btn(canvas, "Pause", false, info.StopGame);

		info.stopPanel = Panel(canvas, "StopPanel");
		Btn(info.stopPanel, "Continue", false, info.ContinueGame);
		Btn(info.stopPanel, "Restart", false, info.RestartGame);
		Btn(info.stopPanel, "Menu", false, info.BackMenu);
		HowToLabel(Btn(info.stopPanel, "HowTo", true, info.ShowHowToPlay));

		info.endPanel = Panel(canvas, "EndPanel");
		info.endPanelScore = Label(info.endPanel, "Score");
		info.endPanelWave = Label(info.endPanel, "Wave");
		Btn(info.endPanel, "Restart", false, info.RestartGame);
		Btn(info.endPanel, "Submit", false, info.SubmitScore);
		Btn(info.endPanel, "Menu", false, info.BackMenu);

		HowToPlay how = Add<HowToPlay>(Panel(canvas, "HowToPlay"));
		info.howToPlay = how.gameObject;
		for (int i = 1; i <= 7; i++) {
			GameObject step = Obj("Step" + i, how.gameObject);
			typeof(HowToPlay).GetField("step" + i).SetValue(how, step);
			// Binds HowToPlay's methods by name, Step2Prev to Step7Prev and Step1Next to
			// Step7Next; Step1 has no Prev button.
			if (i > 1) Btn(step, "Prev", false, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), how, "Step" + i + "Prev"));
			Btn(step, "Next", false, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), how, "Step" + i + "Next"));
		}
		Btn(how.gameObject, "Exit", false, how.ExitHowToPlay);

		Tutorial tutorial = Add<Tutorial>(Panel(canvas, "Tutorial"));
		info.tutorialPanel = tutorial.gameObject;
		tutorial.howToPlay = how.gameObject;
		tutorial.step = Obj("Step", tutorial.gameObject);
		Btn(tutorial.gameObject, "Play", false, tutorial.PlayGame);
		HowToLabel(Btn(tutorial.gameObject, "HowTo", true, tutorial.ShowHowToPlay));

		TutorialContent card = Add<TutorialContent>(Panel(canvas, "TutorialContent"));
		info.tutorialContent = card.gameObject;
		card.cnt = Label(card.gameObject, "Text");
		Btn(card.gameObject, "Close", false, card.ClosePanel);

		InfoPanel infoPanel = Add<InfoPanel>(Panel(canvas, "InfoPanel", false));
		// One InfoPanel, closed at first, is shared by GameInfo and CheckPointClick.
		info.infoPanel = click.infoPanel = infoPanel.gameObject;
		infoPanel.lvl = Label(infoPanel.gameObject, "Level");
		infoPanel.towerImg = Obj("Tower", infoPanel.gameObject);
		Add<Image>(infoPanel.towerImg);
		infoPanel.detail = Label(infoPanel.gameObject, "Detail");

		trial.tryPanel = Panel(canvas, "TryPanel", false);
		Btn(trial.tryPanel, "Menu", false, trial.BackMainMenu);

		Waiting waiting = Add<Waiting>(Panel(canvas, "Waiting"));
		waiting.circle = Obj("Circle", waiting.gameObject);
		waiting.textObj = Obj("Text", waiting.gameObject);
		waiting.text = Add<Text>(waiting.textObj);
		waiting.btn = Btn(waiting.gameObject, "OK", false, waiting.OK).gameObject;

		// Prefabs.
		info.floatingPre = Floating();
		g.cellPre = Cell("Cell");
		g.cellPre2 = Cell("Cell2");
		g.imageStart = Cell("Start");
		g.imageEnd = Cell("End");
		GameObject radius = Prefab("Radius");
		Add<Image>(radius);
		GameObject field = Prefab("Field");
		Add<Image>(field);
		GameObject laser = Prefab("LaserBullet");
		Add<LaserBullet>(laser).laser = Obj("Laser", laser);
		GameObject shell = Prefab("Bullet");
		Bullet bullet = Add<Bullet>(shell);
		bullet.tail = Obj("Tail", shell);
		bullet.blastPre = Prefab("Blast");
		Add<Image>(bullet.blastPre);
		GameObject gunBullet = Prefab("GunBullet");
		Add<GunBullet>(gunBullet).tail = Obj("Tail", gunBullet);
		g.forceFieldTowerPres = new List<GameObject>();
		g.laserTowerPres = new List<GameObject>();
		g.cannonTowerPres = new List<GameObject>();
		g.gunTowerPres = new List<GameObject>();
		// Six levels of each of the four tower kinds; list index l-1 holds level l.
		for (int l = 1; l <= 6; l++) {
			Add<ForceFieldTower>(Tower(g.forceFieldTowerPres, "ForceField" + l, radius)).bulletPre = field;
			Add<LaserTower>(Tower(g.laserTowerPres, "Laser" + l, radius)).bulletPre1 = laser;
			Add<CannonTower>(Tower(g.cannonTowerPres, "Cannon" + l, radius)).bulletPre1 = shell;
			Add<GunTower>(Tower(g.gunTowerPres, "Gun" + l, radius)).bulletPre1 = gunBullet;
		}
		// Clean and wild pieces have one template each and no list.
		g.cleanTowerPre = Tower(null, "Clean", radius);
		g.wildTowerPre = Tower(null, "Wild", radius);
		g.enemyNormal = Enemy("Normal");
		g.enemyFaster = Enemy("Faster");
		// Faster keeps the EnemyCell from Enemy and adds EnemyFaster, as Boss does below.
		Add<EnemyFaster>(g.enemyFaster);
		g.enemyFissioner = Fissioner("Fissioner");
		g.enemyFissioner1 = Fissioner("Fissioner1");
		g.enemyFissioner2 = Fissioner("Fissioner2");
		g.enemyBoss = Enemy("Boss");
		Add<EnemyBoss>(g.enemyBoss);
	}

	GameObject Cell(string name) {
		GameObject c = Prefab(name);
		c.tag = "GRIDCELL";
		// A 58 by 58 box matching the cell spacing, which Physics.Raycast tests at the tapped
		// point.
		Add<BoxCollider>(c).size = new Vector3(58, 58, 1);
		GridCell gc = Add<GridCell>(c);
		gc.touchImage = Obj("Touch", c);
		Add<Image>(gc.touchImage);
		return c;
	}

	GameObject Tower(List<GameObject> list, string name, GameObject radius) {
		GameObject t = Prefab(name);
		Add<TowerCell>(t).radiusShowPre = radius;
		Add<Image>(t).sprite = Art(name);
		if (list != null) list.Add(t);
		return t;
	}

	GameObject Enemy(string name) {
		GameObject e = Prefab(name);
		e.tag = "ENEMY";
		// A 20-unit circle that Physics2D rays and clicks test against.
		Add<CircleCollider2D>(e).radius = 20;
		Add<EnemyCell>(e);
		Add<Slider>(Obj("Slider", e));
		Add<Image>(Obj("Image", e)).sprite = Art(name);
		return e;
	}

	GameObject Fissioner(string name) {
		GameObject e = Enemy(name);
		// Reuses the Image child that Enemy made.
		Add<EnemyFissioner>(e).image = e.transform.FindChild("Image").gameObject;
		return e;
	}
}
