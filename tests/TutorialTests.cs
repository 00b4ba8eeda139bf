/*
 * Plays the tutorial mode from the menu. It opens stopped behind a Tutorial panel, and both Play
 * and the HowToPlay guide resume the game with the same eight starter towers. The first six pieces
 * are fixed, and each one shows its info card, which must be closed before that piece can be
 * placed. Waves are smaller, and the trial ends at wave 5 with a TryPanel.
 */
using UnityEngine;
using Xunit;

public class TutorialTests {
	static Game G { get { return Game.instance; } }
	static GameInfo Info { get { return GameInfo.instance; } }

	static Play Tutorial() {
		return Play.Menu().Run("press Canvas/Tutorial");
	}

	/// <summary>
	/// Expects eight towers: F1 in rows 1 and 2, L1 in rows 4 and 5, C1 in rows 7 and 8, and two G1
	/// in row 8.
	/// </summary>
	static void AssertStarterTowers(Play p) {
		Assert.Equal(8, G.allTowers.Count);
		Assert.StartsWith(".  F1", p.Row(1));
		Assert.StartsWith(".  F1", p.Row(2));
		Assert.StartsWith(".  L1", p.Row(4));
		Assert.StartsWith(".  L1", p.Row(5));
		Assert.StartsWith(".  C1", p.Row(7));
		Assert.StartsWith(".  C1 .  G1 G1", p.Row(8));
	}

	[Fact]
	public void TheTutorialOpensStoppedAndPlayPlacesTheStarterTowers() {
		using Play p = Tutorial();
		Assert.Equal(GameState.STOP, Info.state);
		Assert.Contains("panels: Tutorial", p.Run("wait 2").Show());
		Assert.Equal(2, G.countDown);
		p.Run("press Canvas/Tutorial/Play");
		Assert.Equal(GameState.PLAY, Info.state);
		Assert.DoesNotContain("Tutorial", p.Show());
		AssertStarterTowers(p);
	}

	[Fact]
	public void TheTutorialsGuideResumesAndPlacesTheStarterTowers() {
		using Play p = Tutorial().Run("press Canvas/Tutorial/HowTo");
		Assert.Contains("panels: HowToPlay", p.Show());
		// While the guide is open no tower has been placed.
		Assert.Empty(G.allTowers);
		p.Run("press Canvas/HowToPlay/Exit");
		Assert.Equal(GameState.PLAY, Info.state);
		AssertStarterTowers(p);
	}

	[Fact]
	public void TheFirstSixPiecesAreFixedAndEachShowsItsCard() {
		using Play p = Tutorial().Run("press Canvas/Tutorial/Play");
		TowerType[] pieces = { TowerType.FORCEFIELD1, TowerType.LASER1, TowerType.CANNON1, TowerType.GUN1, TowerType.WILD, TowerType.CLEAN };
		string[] cards = { "forcefield_tower_info", "laser_tower_info", "canon_tower_info", "gun_tower_info", "wild_tower_info", "clean_tower_info" };
		// For each piece, the countdown opens its card and stops the game. A tap while stopped
		// leaves the piece unplaced, and after Close the same tap at column i + 3, row 5 places
		// it.
		for (int i = 0; i < 6; i++) {
			Assert.Equal(pieces[i], G.curNextTower.GetComponent<TowerCell>().type);
			string shown = p.Run("wait 1.1").Show();
			Assert.Contains("panels: TutorialContent", shown);
			// Show prints the card's newlines as " / ".
			Assert.Contains("Canvas/TutorialContent/Text: " + Language.inst.GetLang(cards[i]).Replace("\n", " / "), shown);
			Assert.Equal(GameState.STOP, Info.state);
			p.Run("tap " + (i + 3) + " 5");
			Assert.Equal(pieces[i], G.curNextTower.GetComponent<TowerCell>().type);
			p.Run("press Canvas/TutorialContent/Close", "tap " + (i + 3) + " 5");
			Assert.Equal(GameState.PLAY, Info.state);
		}
		Assert.Contains("Force field tower", Language.inst.GetLang(cards[0]));
	}

	[Fact]
	public void TutorialWavesHaveFiveEnemiesAtHalfHp() {
		using Play p = Tutorial().Run("press Canvas/Tutorial/Play", "press Canvas/NextTime/Now");
		// Enemies are counted in both lists, because some may not have spawned yet.
		Assert.Equal(5, G.inBattleEnemies.Count + G.toSpawnEnemies.Count);
		EnemyCell first = G.inBattleEnemies[0].GetComponent<EnemyCell>();
		// 275 is half of maxHP 550.
		Assert.Equal((275, 550), (first.hp, first.maxHP));
	}

	[Fact]
	public void TheTrialEndsWhenTheSixthWaveWouldBegin() {
		using Play p = Tutorial().Run("press Canvas/Tutorial/Play", "wait 1.1", "press Canvas/TutorialContent/Close");
		// Starting at wave 4 means one Now press reaches wave 5, and the next would start wave 6.
		Info.wave = 4;
		p.Run("press Canvas/NextTime/Now", "wait 4.1");
		Assert.Contains("Canvas/Wave: Wave: 5", p.Show());
		p.Run("press Canvas/NextTime/Now");
		Assert.Contains("TryPanel", p.Show());
		Assert.Equal(GameState.STOP, Info.state);
		Assert.Empty(G.toSpawnEnemies);
		// Even after Continue, another Now press and 30 seconds, the game stays stopped at wave 5.
		p.Run("press Canvas/StopPanel/Continue", "press Canvas/NextTime/Now", "press Canvas/Pause", "wait 30");
		Assert.Equal(GameState.STOP, Info.state);
		Assert.Contains("Canvas/Wave: Wave: 5", p.Show());
		Assert.Contains("scene: Start", p.Run("press Canvas/TryPanel/Menu").Show());
	}
}
