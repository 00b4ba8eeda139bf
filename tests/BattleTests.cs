/*
 * xUnit tests that play the tower-defence battle through the Play harness. Each test starts a
 * session at the menu or already in a game and feeds it commands such as pressing a UI path,
 * waiting some seconds or tapping a grid cell. It then checks the text dump from Show, the grid
 * rows from Row, the log and the shared singletons Game.instance and GameInfo.instance. Some tests
 * write GameInfo fields directly, such as wave, life or nextTimeCount, to skip ahead. Each session
 * is disposed by its using declaration when its test ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests {
	static Game G { get { return Game.instance; } }
	static GameInfo Info { get { return GameInfo.instance; } }

	/// <summary>
	/// Reads index 0 of inBattleEnemies, so tests use it only after a wave has put an enemy there.
	/// </summary>
	static EnemyCell First { get { return G.inBattleEnemies[0].GetComponent<EnemyCell>(); } }

	[Fact]
	public void TheCountdownTicksFromThirtyAndStartsTheNextWave() {
		using Play p = Play.Menu().Run("press Canvas/Endless");
		Assert.Contains("Canvas/NextTime/Count: Next wave: 30", p.Show());
		Assert.Contains("Canvas/NextTime/Count: Next wave: 29", p.Run("wait 0.8").Show());
		// 0.8 s plus 23.85 s is 24.65 s after the start, when the count reads 0 but wave 0 still
		// shows. At 24.85 s wave 1 begins, the count shows 29 again and exactly one enemy is out.
		string last = p.Run("wait 23.85").Show();
		Assert.Contains("Canvas/NextTime/Count: Next wave: 0", last);
		Assert.Contains("Canvas/Wave: Wave: 0", last);
		string next = p.Run("wait 0.2").Show();
		Assert.Contains("Canvas/Wave: Wave: 1", next);
		Assert.Contains("Canvas/NextTime/Count: Next wave: 29", next);
		Assert.Single(G.inBattleEnemies);
	}

	[Fact]
	public void NextWaveNowStartsAWaveAndWaitsUntilItHasSpawned() {
		using Play p = Play.Game().Run("wait 3", "press Canvas/NextTime/Now");
		Assert.Contains("Canvas/NextTime/Count: Next wave: 30", p.Show());
		Assert.Contains("Canvas/Wave: Wave: 1", p.Show());
		Assert.Equal("S* .  .  .  .  .  .  .  .  .", p.Row(0));
		// A second press during the spawning is refused, and the harness records it in the log.
		p.Run("press Canvas/NextTime/Now");
		Assert.Contains("cannot press Canvas/NextTime/Now", p.log.ToString());
		// Counted from the press, nine enemies are out at 7.1 s and the tenth by 7.3 s. The button
		// is still off at 7.3 s and usable again by 8.1 s.
		p.Run("wait 7.1");
		Assert.Equal(9, G.inBattleEnemies.Count);
		p.Run("wait 0.2");
		Assert.Equal(10, G.inBattleEnemies.Count);
		Assert.False(Info.nextWave.interactable);
		p.Run("wait 0.8");
		Assert.True(Info.nextWave.interactable);
	}

	[Theory]
	[InlineData(1, "NORMAL", 10, 550, 55f)]
	[InlineData(3, "FASTER", 10, 455, 82.5f)]
	[InlineData(6, "FISSIONER", 10, 640, 66f)]
	[InlineData(8, "FASTER FISSIONER", 10, 630, 82.5f)]
	[InlineData(10, "BOSS", 1, 10900, 15f)]
	public void TheWaveNumberChoosesTheEnemiesAndTheirHpAndSpeed(int wave, string kinds, int count, int hp, float speed) {
		using Play p = Play.Game();
		// Setting wave one lower makes the press start the wave under test. For example, 10 gives
		// wave 10: a single BOSS of 10900 hp and speed 15.
		Info.wave = wave - 1;
		p.Run("press Canvas/NextTime/Now");
		List<GameObject> all = new List<GameObject>(G.inBattleEnemies);
		// Enemies still queued to spawn are counted too, so the total covers the whole wave.
		all.AddRange(G.toSpawnEnemies);
		Assert.Equal(count, all.Count);
		Assert.All(all, e => Assert.Contains(e.GetComponent<EnemyCell>().enemyType.ToString(), kinds.Split(' ')));
		p.Run("wait 0.1");
		Assert.Equal((hp, hp, speed), (First.hp, First.maxHP, First.speed));
	}

	[Fact]
	public void DamageIsReducedByKindAndScored() {
		using Play p = Play.Game().Run("press Canvas/NextTime/Now");
		EnemyCell normal = First;
		// A wave-1 NORMAL enemy has 550 hp, per the theory above. Five hits that take at most 100
		// each remove at most 500, so it lives through the loop, and the 1000 hit after it kills
		// it.
		for (int i = 0; i < 5; i++) {
			int hp = normal.hp;
			long score = Info.score;
			normal.Damage(100);
			Assert.InRange(hp - normal.hp, 81, 100);
			Assert.Equal(hp - normal.hp, Info.score - score);
		}
		Assert.Contains("Canvas/Score/Value: " + Info.score, p.Show());
		Assert.True(Info.scoreText.transform.localScale.x > 1);
		normal.Damage(1000);
		Assert.DoesNotContain(normal.gameObject, G.inBattleEnemies);
	}

	[Fact]
	public void AFissionerSplitsIntoTwoChildrenOnDeath() {
		using Play p = Play.Game();
		// Wave 5 makes the press start wave 6, whose enemies are all FISSIONER with 640 hp, per
		// the theory above.
		Info.wave = 5;
		p.Run("press Canvas/NextTime/Now", "wait 1");
		EnemyCell parent = First;
		Vector3 at = parent.transform.position;
		parent.Damage(10000);
		// Filtering out FISSIONER leaves only what the death produced, since every other wave-6
		// enemy is a fissioner. Both children start at the parent's position with its toIdx and
		// 640 hp, and a second later both are lower than that spot.
		List<EnemyCell> children = G.inBattleEnemies.ConvertAll(e => e.GetComponent<EnemyCell>()).FindAll(e => e.enemyType != EnemyType.FISSIONER);
		Assert.Equal(new[] { EnemyType.FISSIONER_CHILD1, EnemyType.FISSIONER_CHILD2 }, children.ConvertAll(c => c.enemyType));
		Assert.All(children, c => Assert.Equal((at, parent.toIdx, 640), (c.transform.position, c.toIdx, c.hp)));
		p.Run("wait 1");
		Assert.All(children, c => Assert.True(c.transform.position.y < at.y));
	}

	[Fact]
	public void AnEnemyAtTheEndCostsALifeAndABossFive() {
		using Play p = Play.Game().Run("press Canvas/NextTime/Now");
		// A count of 1000 keeps the countdown from starting another wave during the long waits.
		Info.nextTimeCount = 1000;
		Assert.Contains("Canvas/Life: Life: 19", p.Run("wait 19.5").Show());
		Assert.True(Play.Playing("reachend"));
		Info.wave = 9;
		p.Run("wait 10", "press Canvas/NextTime/Now");
		Info.nextTimeCount = 1000;
		// By now all ten wave-1 enemies have reached the end, so 20 − 10 leaves 10 lives while the
		// wave-10 boss still walks. It arrives within 1.5 s more and takes five, leaving 5.
		p.Run("wait 69");
		Assert.Equal(10, Info.life);
		p.Run("wait 1.5");
		Assert.Equal(5, Info.life);
	}

	[Fact]
	public void AtNoLifeTheRoundEndsAndCanStartAgain() {
		using Play p = Play.Game();
		p.Place(G.gunTowerPres[0], 9, 0);
		// With one life left, the first enemy to reach the end finishes the round within the 20 s
		// wait.
		Info.life = 1;
		string end = p.Run("press Canvas/NextTime/Now", "wait 20").Show();
		Assert.Contains("panels: EndPanel", end);
		Assert.Contains("Canvas/EndPanel/Score: Score: 0", end);
		Assert.Contains("Canvas/EndPanel/Wave: Wave: 1", end);
		// The end clears the board: the gun at column 9 of row 0 is gone, no next piece is shown,
		// and no enemy is on the field or waiting.
		Assert.Equal("S  .  .  .  .  .  .  .  .  .", p.Row(0));
		Assert.Contains("next: -", end);
		Assert.Empty(G.inBattleEnemies);
		Assert.Empty(G.toSpawnEnemies);

		Assert.Contains("Canvas/Floating(Clone): Not implemented", p.Run("press Canvas/EndPanel/Submit").Show());
		// Restart resets wave, life and score, deals a level-1 piece and returns to PLAY. A second
		// round then ends the same way, and Menu loads the Start scene.
		string again = p.Run("press Canvas/EndPanel/Restart", "wait 0.1").Show();
		Assert.DoesNotContain("EndPanel", again);
		Assert.Contains("Canvas/Wave: Wave: 0", again);
		Assert.Contains("Canvas/Life: Life: 20", again);
		Assert.Contains("Canvas/Score/Value: 0", again);
		Assert.Matches("next: [FLCG]1", again);
		Assert.Equal(GameState.PLAY, Info.state);

		Info.life = 1;
		p.Run("press Canvas/NextTime/Now", "wait 20", "press Canvas/EndPanel/Menu");
		Assert.Contains("scene: Start", p.Show());
	}

	[Fact]
	public void ATowerPlacedInTheWayMakesWalkingEnemiesReroute() {
		using Play p = Play.Game().Run("press Canvas/NextTime/Now", "wait 1");
		GridCell blocked = G.gridArray[5][0].GetComponent<GridCell>();
		Assert.Contains(blocked, First.path);
		// Column 0 of row 5 lies on the first enemy's route, and a gun there makes every walking
		// enemy drop that cell from its path.
		p.Place(G.gunTowerPres[0], 0, 5);
		Assert.All(G.inBattleEnemies, e => Assert.DoesNotContain(blocked, e.GetComponent<EnemyCell>().path));
		// Over 20 waits of 0.9 s, 18 s in all, the gun keeps its place and enemies still get
		// through, costing at least one life.
		for (int i = 0; i < 20; i++)
			Assert.StartsWith("G1 ", p.Run("wait 0.9").Row(5));
		Assert.True(Info.life < 20);
	}

	[Theory]
	[InlineData("ForceField")]
	[InlineData("Laser")]
	[InlineData("Cannon")]
	[InlineData("Gun")]
	public void EachTowerKindHurtsEnemiesInRangeAndScores(string kind) {
		using Play p = Play.Game();
		// The kind picks the prefab list, and its index-0 prefab goes to column 1 of row 2. 3.5 s
		// after the press, the score must equal all the damage dealt.
		List<GameObject> pres = kind == "ForceField" ? G.forceFieldTowerPres : kind == "Laser" ? G.laserTowerPres : kind == "Cannon" ? G.cannonTowerPres : G.gunTowerPres;
		p.Place(pres[0], 1, 2).Run("press Canvas/NextTime/Now", "wait 3.5");
		List<EnemyCell> enemies = G.inBattleEnemies.ConvertAll(e => e.GetComponent<EnemyCell>());
		List<EnemyCell> hurt = enemies.FindAll(e => e.hp < e.maxHP);
		int damage = 0;
		enemies.ForEach(e => damage += e.maxHP - e.hp);
		Assert.Equal(Info.score, damage);
		Assert.NotEmpty(hurt);
		Assert.All(hurt, e => Assert.True(e.hpSlider.gameObject.activeSelf));
		// Each kind then shows its own sign: force field and cannon hurt at least two enemies, the
		// force field also leaves a slowDown of 5, the laser's bullet object is active and the gun
		// plays gunDamage.
		switch (kind) {
		case "ForceField":
			Assert.True(hurt.Count >= 2);
			Assert.Contains(enemies, e => e.slowDown == 5);
			break;
		case "Laser":
			Assert.True(GameObject.Find("Canvas/Grid/Laser1(Clone)/LaserBullet(Clone)").activeSelf);
			break;
		case "Cannon":
			Assert.True(hurt.Count >= 2);
			break;
		case "Gun":
			Assert.True(Play.Playing("gunDamage"));
			break;
		}
	}

	[Fact]
	public void PauseStopsTheBattleAndContinueResumesIt() {
		using Play p = Play.Game();
		p.Place(G.gunTowerPres[0], 1, 1).Run("press Canvas/NextTime/Now", "wait 1.5", "press Canvas/Pause");
		Assert.Contains("panels: StopPanel", p.Show());
		Assert.Contains("Canvas/StopPanel/HowTo/Text: How to play", p.Show());
		Vector3 at = First.transform.position;
		long score = Info.score;
		string count = Info.nextTime.text;
		// Three seconds on the stop panel leave the first enemy's position, the score and the
		// countdown text unchanged. A second after Continue, all three have changed.
		p.Run("wait 3");
		Assert.Equal((at, score, count), (First.transform.position, Info.score, Info.nextTime.text));
		p.Run("press Canvas/StopPanel/Continue", "wait 1");
		Assert.DoesNotContain("StopPanel", p.Show());
		Assert.NotEqual(at, First.transform.position);
		Assert.NotEqual(count, Info.nextTime.text);
		Assert.True(Info.score > score);
	}

	[Fact]
	public void HowToPlayWalksSevenStepsAndLeavesPlayAsItFoundIt() {
		using Play p = Play.Game().Run("press Canvas/HowTo");
		Assert.Equal(GameState.STOP, Info.state);
		Assert.Contains("panels: HowToPlay", p.Show());
		// Steps 1 to 6 each close on Next. Pressing Prev on step 7 brings step 6 back and hides
		// step 7.
		for (int i = 1; i < 7; i++) {
			Assert.NotNull(GameObject.Find("Canvas/HowToPlay/Step" + i));
			p.Run("press Canvas/HowToPlay/Step" + i + "/Next");
			Assert.Null(GameObject.Find("Canvas/HowToPlay/Step" + i));
		}
		p.Run("press Canvas/HowToPlay/Step7/Prev");
		Assert.NotNull(GameObject.Find("Canvas/HowToPlay/Step6"));
		Assert.Null(GameObject.Find("Canvas/HowToPlay/Step7"));
		p.Run("press Canvas/HowToPlay/Exit");
		Assert.Equal(GameState.PLAY, Info.state);

		// Opened from the stop panel, the guide leaves Continue unpressable, as the log shows.
		// Exit then returns to STOP with the stop panel showing, not to PLAY.
		p.Run("press Canvas/Pause", "press Canvas/StopPanel/HowTo");
		Assert.NotNull(GameObject.Find("Canvas/HowToPlay/Step1"));
		p.Run("press Canvas/StopPanel/Continue", "press Canvas/HowToPlay/Exit");
		Assert.Contains("cannot press Canvas/StopPanel/Continue", p.log.ToString());
		Assert.Equal(GameState.STOP, Info.state);
		Assert.Contains("panels: StopPanel", p.Show());
	}

	[Fact]
	public void AnErrorMessageGoesThreeSecondsAfterTheLastOne() {
		using Play p = Play.Menu().Run("press Canvas/Endless", "tap 4 4", "wait 1.1");
		// The refused placement replaces the earlier countdown message. 2.9 s later the route
		// message still shows, and by 3.1 s it has given way to Welcome!.
		p.Place(G.forceFieldTowerPres[0], 1, 0).Place(G.laserTowerPres[0], 0, 1, "2");
		Assert.Contains("Canvas/Message: Leave the enemies a route", p.Run("wait 2.9").Show());
		Assert.Contains("Canvas/Message: Welcome!", p.Run("wait 0.2").Show());
	}

	[Fact]
	public void SoundsTakeAFreeSourceAndAddOneOnlyWhenAllAreBusy() {
		using Play p = Play.Menu().Run("wait 0.6");
		// Click and Bomb at the same moment need two sources. 0.6 s later, Laser is set on the
		// first source with a volume of 0.4, and no third source is added.
		Audio.inst.Click();
		Audio.inst.Bomb();
		Assert.Equal(2, Audio.inst.GetComponents<AudioSource>().Length);
		p.Run("wait 0.6");
		Audio.inst.Laser();
		AudioSource[] sources = Audio.inst.GetComponents<AudioSource>();
		Assert.Equal(2, sources.Length);
		Assert.Equal("laser", sources[0].clip.name);
		Assert.Equal(0.4f, sources[0].volume);
	}
}
