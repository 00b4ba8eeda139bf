/*
 * xUnit tests of the placement board, played through the Play harness. Taps, Place calls and
 * button presses put pieces on Game.instance's grid, and the tests read it back through Row, the
 * At helper and each grid cell's tower field. They cover the placement countdown, refusals that
 * would trap the enemies, merging of linked towers, the wild and clean pieces, the store swap, the
 * range and info display, FindPath and the random draw. Place and At take a column then a row,
 * while gridArray is indexed by row first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BoardTests {
	static Game G { get { return Game.instance; } }

	[Fact]
	public void APieceGoesOnAnEmptyCellAfterItsCountdown() {
		using Play p = Play.Menu().Run("seed 3", "press Canvas/Endless", "tap 4 4");
		// Right after Endless the countdown is still running, so the tap is refused with a message
		// and the cannot sound, and row 4 stays empty.
		Assert.Contains("Canvas/Message: Wait for the countdown", p.Show());
		Assert.True(Play.Playing("cannot"));
		Assert.Equal(".  .  .  .  .  .  .  .  .  .", p.Row(4));
		GameObject piece = G.curNextTower;
		// After 1.1 s the same tap puts the current piece on column 4 of row 4, marks it
		// enterBattle and draws a new piece. Each cell in Row takes three characters, so the fifth
		// slot holds the piece.
		p.Run("wait 1.1", "tap 4 4");
		Assert.Same(piece, G.gridArray[4][4].GetComponent<GridCell>().tower);
		Assert.True(piece.GetComponent<TowerCell>().enterBattle);
		Assert.NotSame(piece, G.curNextTower);
		Assert.Matches(@"^\.  \.  \.  \.  [FLCG]1 \.", p.Row(4));

		GameObject next = G.curNextTower;
		// Taps on column 0 of row 0 and on column 9 of row 9 use no piece: the next piece stays
		// the same and row 0 still begins with S.
		p.Run("wait 1.1", "tap 0 0", "tap 9 9");
		Assert.Same(next, G.curNextTower);
		Assert.StartsWith("S  .", p.Row(0));
	}

	[Fact]
	public void APlacementThatCutsTheRouteIsRefused() {
		using Play p = Play.Game();
		// Towers on both cells beside the start corner would close it off, so the second placement
		// is refused and row 1 stays empty.
		p.Place(G.laserTowerPres[0], 1, 0).Place(G.gunTowerPres[0], 0, 1);
		Assert.Contains("Canvas/Message: Leave the enemies a route", p.Show());
		Assert.Equal("S  L1 .  .  .  .  .  .  .  .", p.Row(0));
		Assert.Equal(".  .  .  .  .  .  .  .  .  .", p.Row(1));
	}

	[Fact]
	public void APlacementThatShutsInAWalkingEnemyIsRefused() {
		using Play p = Play.Game();
		p.Place(G.cannonTowerPres[0], 1, 2).Place(G.gunTowerPres[0], 1, 3);
		GameInfo.instance.wave = 9;
		// Wave 9 makes the press start wave 10, a single boss. After 7.4 s the laser at column 0
		// of row 1 is accepted, and the boss stands in row 2.
		p.Run("press Canvas/NextTime/Now", "wait 7.4").Place(G.laserTowerPres[0], 0, 1);
		Assert.StartsWith("L1", p.Row(1));
		Assert.Equal(2, G.inBattleEnemies[0].GetComponent<EnemyCell>().GetCurGridCell().Y);
		// A tower at column 0 of row 4 would join those at (0,1), (1,2) and (1,3) to close off
		// cells (0,2) and (0,3). Row 0 from the start corner would still be open, so the refusal
		// comes from the walking enemy's route.
		p.Place(G.laserTowerPres[1], 0, 4);
		Assert.Contains("Canvas/Message: Leave the enemies a route", p.Show());
		Assert.Null(G.gridArray[4][0].GetComponent<GridCell>().tower);
	}

	/// <summary>
	/// Returns the tower on column col of row row, or null when the cell has none or its tower is
	/// destroyed, through the engine's fake-null bool conversion.
	/// </summary>
	static TowerCell At(int col, int row) {
		GameObject t = G.gridArray[row][col].GetComponent<GridCell>().tower;
		return t ? t.GetComponent<TowerCell>() : null;
	}

	[Fact]
	public void ThreeLinkedTowersMergeIntoTheNextLevelWhereThePieceWent() {
		using Play p = Play.Game();
		List<GameObject> field = G.forceFieldTowerPres;
		p.Place(field[1], 3, 0).Place(field[1], 3, 1);
		// The three level-1 pieces link at (3,2) and become a level 2 there. That piece links with
		// the two level-2 towers above it and merges again into FORCEFIELD3 at (3,2), emptying
		// (3,0) and (2,2).
		p.Place(field[0], 2, 2).Place(field[0], 4, 2).Place(field[0], 3, 2).Run("wait 0.5");
		Assert.Equal(TowerType.FORCEFIELD3, At(3, 2).type);
		Assert.Null(At(3, 0));
		Assert.Null(At(2, 2));
		Assert.Equal(0f, At(3, 2).more);

		// Four linked level-1 pieces give FORCEFIELD2 with more at 0.1, where the groups of
		// exactly three above left it at 0.
		p.Place(field[0], 2, 5).Place(field[0], 4, 5).Place(field[0], 3, 6).Place(field[0], 3, 5).Run("wait 0.5");
		Assert.Equal(TowerType.FORCEFIELD2, At(3, 5).type);
		Assert.Equal(0.1f, At(3, 5).more, 4);
		Assert.True(At(3, 5).enterBattle);

		// Three pieces from index 5 merge into FORCEFIELD6 at (7,8). The row-0 check confirms that
		// the tower at (3,0) went in the first merge.
		p.Place(field[5], 6, 8).Place(field[5], 8, 8).Place(field[5], 7, 8).Run("wait 0.5");
		Assert.Equal(TowerType.FORCEFIELD6, At(7, 8).type);
		Assert.Equal("S  .  .  .  .  .  .  .  .  .", p.Row(0));
	}

	[Fact]
	public void OnlySameKindAndLevelNeighboursLink() {
		using Play p = Play.Game();
		p.Place(G.forceFieldTowerPres[0], 1, 1).Place(G.laserTowerPres[0], 2, 1).Place(G.forceFieldTowerPres[0], 3, 1);
		// Neighbours of another kind, or of the same kind at another level, don't link. F1 L1 F1
		// stay apart, and the two linked G1 are fewer than three, so nothing merges.
		p.Place(G.gunTowerPres[0], 5, 5).Place(G.gunTowerPres[1], 6, 5).Place(G.gunTowerPres[0], 5, 6).Run("wait 0.5");
		Assert.Equal(".  F1 L1 F1 .  .  .  .  .  .", p.Row(1));
		Assert.Equal(".  .  .  .  .  G1 G2 .  .  .", p.Row(5));
		Assert.Equal(".  .  .  .  .  G1 .  .  .  .", p.Row(6));
	}

	[Fact]
	public void AWildPieceTakesTheHighestLinkingKindOrIsLost() {
		using Play p = Play.Game();
		p.Place(G.forceFieldTowerPres[0], 3, 5).Place(G.forceFieldTowerPres[0], 4, 5);
		p.Place(G.laserTowerPres[1], 6, 5).Place(G.laserTowerPres[1], 7, 5).Place(G.gunTowerPres[2], 5, 4);
		// The wild piece at (5,5) touches two F1, two L2 and one G3. It takes the laser kind, the
		// highest that reaches three with it, so the three L2 merge into L3 at (5,5).
		p.Place(G.wildTowerPre, 5, 5).Run("wait 0.5");
		Assert.Equal(".  .  .  F1 F1 L3 .  .  .  .", p.Row(5));

		// At (8,0) the wild piece has no neighbour to link with and is lost, leaving row 0 empty.
		p.Place(G.wildTowerPre, 8, 0).Run("wait 0.5");
		Assert.Equal("S  .  .  .  .  .  .  .  .  .", p.Row(0));

		// A wild piece placed on the occupied F1 cell leaves row 5 unchanged, and the next piece
		// afterwards is not WILD.
		p.Place(G.wildTowerPre, 3, 5);
		Assert.Equal(".  .  .  F1 F1 L3 .  .  .  .", p.Row(5));
		Assert.NotEqual(TowerType.WILD, G.curNextTower.GetComponent<TowerCell>().type);
	}

	[Fact]
	public void ACleanPieceRemovesATowerOrBlastsEnemies() {
		using Play p = Play.Game();
		p.Place(G.gunTowerPres[0], 5, 5).Place(G.cleanTowerPre, 5, 5);
		Assert.Null(At(5, 5));

		// After the press, a clean piece on column 0 of row 1 leaves exactly one enemy on the
		// field and no enemy mark in row 1.
		p.Run("press Canvas/NextTime/Now").Place(G.cleanTowerPre, 0, 1);
		GameObject second = Assert.Single(G.inBattleEnemies);
		Assert.DoesNotContain("*", p.Row(1));

		// A tap on the fourth enemy, just out of the start corner, which takes no piece.
		p.Place(G.cleanTowerPre, 0, 0, "1.3");
		// Two enemies remain, including the earlier survivor. The start corner gets no tower, and
		// the next piece is no longer CLEAN.
		Assert.Equal(2, G.inBattleEnemies.Count);
		Assert.Contains(second, G.inBattleEnemies);
		Assert.StartsWith("S  ", p.Row(0));
		Assert.NotEqual(TowerType.CLEAN, G.curNextTower.GetComponent<TowerCell>().type);
	}

	[Fact]
	public void TheStoreKeepsAPieceAndSwapsItAfterTheCountdown() {
		using Play p = Play.Menu().Run("press Canvas/Endless", "press Canvas/Exchange");
		// Exchange during the countdown stores nothing and is refused with the cannot sound and
		// the countdown message.
		Assert.Null(G.curStoreTower);
		Assert.True(Play.Playing("cannot"));
		Assert.Contains("Canvas/Message: Wait for the countdown", p.Show());
		GameObject first = G.curNextTower;
		// After 1.1 s, the press moves the next piece into the empty store and draws another.
		p.Run("wait 1.1", "press Canvas/Exchange");
		Assert.Same(first, G.curStoreTower);
		GameObject second = G.curNextTower;
		Assert.NotSame(first, second);
		// The second press swaps the two pieces. After 0.6 s each sits at the other's display
		// position, and the Exchange button has turned by 180 degrees.
		p.Run("wait 1.1", "press Canvas/Exchange", "wait 0.6");
		Assert.Same(first, G.curNextTower);
		Assert.Same(second, G.curStoreTower);
		Assert.Equal(G.nextTowerInfo.transform.position, first.transform.position);
		Assert.Equal(G.storeTowerInfo.transform.position, second.transform.position);
		Assert.Equal(180f, GameObject.Find("Canvas/Exchange").transform.localRotation.eulerAngles.z, 3);
	}

	[Fact]
	public void ATapShowsATowersRangeAndAHoldShowsItsInfo() {
		using Play p = Play.Game();
		p.Place(G.cannonTowerPres[1], 2, 2).Place(G.gunTowerPres[0], 6, 6).Run("wait 1.1");
		TowerCell cannon = At(2, 2), gun = At(6, 6);
		// The gun, placed last, shows its range. Tapping the cannon shows the cannon's range and
		// hides the gun's, at a scale of 90 that matches the Range in the info text below.
		Assert.True(gun.radiusShowGo.activeSelf);
		p.Run("tap 2 2");
		Assert.True(cannon.radiusShowGo.activeSelf);
		Assert.False(gun.radiusShowGo.activeSelf);
		Assert.Equal(new Vector3(90, 90, 1), cannon.radiusShowGo.transform.localScale);

		// A hold brings up the info panel only after more than 0.4 s and by 0.6 s, and up closes
		// it.
		p.Run("down 2 2", "wait 0.4");
		Assert.DoesNotContain("InfoPanel", p.Show());
		p.Run("wait 0.2");
		string info = p.Show();
		Assert.Contains("panels: InfoPanel", info);
		Assert.Contains("Canvas/InfoPanel/Level: Level 2", info);
		Assert.Contains("Canvas/InfoPanel/Detail: Damage: 18 / Blast: 80 / Range: 90", info);
		Assert.DoesNotContain("InfoPanel", p.Run("up").Show());
	}

	[Fact]
	public void FindPathGivesTheShortestFreeRouteOrNull() {
		using Play p = Play.Game();
		GridCell start = G.startCell.GetComponent<GridCell>(), end = G.endCell.GetComponent<GridCell>();
		p.Place(G.forceFieldTowerPres[0], 0, 1).Place(G.laserTowerPres[0], 1, 1).Place(G.forceFieldTowerPres[0], 2, 1);
		// Towers at columns 0 to 2 of row 1 make the route go round them. 19 cells are 18 single
		// steps, each checked below to move exactly one cell, and the path ends at the end cell.
		List<GridCell> path = G.FindPath(start, end);
		Assert.Equal(19, path.Count);
		for (int i = 1; i < path.Count; i++)
			Assert.Equal(1, Mathf.Abs(path[i].X - path[i - 1].X) + Mathf.Abs(path[i].Y - path[i - 1].Y));
		Assert.DoesNotContain(G.gridArray[1][1].GetComponent<GridCell>(), path);
		Assert.Same(end, path[18]);

		// Copying the tower reference into columns 3 to 9 fills all of row 1. That walls off row
		// 0, where the start lies, from the end, so FindPath returns null.
		for (int c = 3; c < 10; c++) G.gridArray[1][c].GetComponent<GridCell>().tower = G.gridArray[1][0].GetComponent<GridCell>().tower;
		Assert.Null(G.FindPath(start, end));
	}

	[Fact]
	public void InEndlessModeOnlyATenthDrawGivesACleanOrWildPiece() {
		using Play p = Play.Game();
		bool special = false;
		for (int i = 0; i < 300; i++) {
			G.RandNextTower();
			TowerType t = G.curNextTower.GetComponent<TowerCell>().type;
			bool clean = t == TowerType.CLEAN || t == TowerType.WILD;
			// A clean or wild piece is allowed only when randTowers is a multiple of 10, and over
			// 300 draws at least one must appear.
			Assert.True(!clean || G.randTowers % 10 == 0);
			special |= clean;
		}
		Assert.True(special);
	}
}
