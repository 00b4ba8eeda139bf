/*
 * Declares the game's run states and the kinds of enemies.
 */
using UnityEngine;

public enum GameState{
	PLAY,
	STOP,
	END,
}

public enum EnemyType
{
	NORMAL,
	FASTER,
	FISSIONER,
	BOSS,
	FISSIONER_CHILD1,
	FISSIONER_CHILD2,
}
