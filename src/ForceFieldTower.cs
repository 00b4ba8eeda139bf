/*
 * A Unity tower component that, while the game runs and its TowerCell is in battle, collects the
 * in-battle enemies within a tier-based radius each frame, slows each of them, and damages them
 * all every 0.8 seconds. A child bullet object made in Awake shows the field: it is shown and
 * scaled to the radius when enemies are present, and it pulses through a DOTween coroutine while
 * hasEnemy stays true. Radius, damage and slow come from the tower type and tc.more, and the same
 * getters fill the detail text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

//力场塔
public class ForceFieldTower : MonoBehaviour {
	private TowerCell tc;

	public GameObject bulletPre;
	public GameObject bullet;

	public bool hasEnemy;
	Coroutine breath;

	HashSet<GameObject> enemies = new HashSet<GameObject>();

	Game _ga;
	Game ga{
		get{
			if (_ga == null) {
				// Looked up on first use and cached; this needs an object named "Main Camera" that
				// carries a Game component.
				_ga = GameObject.Find("Main Camera").GetComponent<Game>();
			}
			return _ga;
		}
	}

	void Awake () {
		tc = GetComponent<TowerCell>();

		// Parented and reset to local origin and unit scale, then hidden until enemies are found.
		bullet = Instantiate(bulletPre,new Vector3(0,0,0),Quaternion.identity) as GameObject;
		bullet.transform.parent = transform;
		bullet.transform.localPosition = new Vector3(0,0,0);
		bullet.transform.localScale = new Vector3(1,1,1);
		bullet.SetActive(false);
	}
	/// <summary>
	/// Starting above the 0.8 threshold makes the first battle frame deal damage at once.
	/// </summary>
	private float deltaTime = 1;
	void Update () {
		if(GameInfo.instance.state == GameState.END){
			GameObject.Destroy(this.gameObject);
			return;
		}
		if(GameInfo.instance.state == GameState.STOP){
			return;
		}
		if(!tc.enterBattle){
			return;
		}

		// The enemy set and slow are refreshed every frame, but damage only comes on the timer.
		FindEnemies();

		deltaTime += Time.deltaTime;
		if(deltaTime >= 0.8f){
			deltaTime = 0;
			TriggerBullet();
		}

	}
	/// <summary>
	/// Triggers the bullet.
	/// </summary>
	void TriggerBullet(){
		// Damages the set built by the latest FindEnemies call.
		foreach (GameObject go in enemies) {
			go.GetComponent<EnemyCell>().Damage(GetDamage());
		}
	}
	//子弹呼吸
	IEnumerator BulletBreath(){
		Vector3 preScale = bullet.transform.localScale;
		Vector3 interScale = new Vector3(preScale.x,preScale.y,preScale.z);
		// The pulse shrinks x and y by 10 units; with radius 80 it swings between 80 and 70.
		interScale.x -= 10;
		interScale.y -= 10;
		// The loop ends after the current cycle once FindEnemies clears hasEnemy.
		while (hasEnemy) {
			bullet.SetActive(true);
			bullet.transform.DOScale(interScale,0.5f);
			yield return new WaitForSeconds(0.6f);
			bullet.transform.DOScale(preScale,0.3f);
			yield return new WaitForSeconds(0.5f);
		}
	}
	/// <summary>
	/// Determines whether this instance is enemy in range the specified go.
	/// </summary>
	/// <returns><c>true</c> if this instance is enemy in range the specified go; otherwise, <c>false</c>.</returns>
	/// <param name="go">Go.</param>
	public bool isEnemyInRange(GameObject go){
		int radius = GetRadius();
		Vector2 cur = transform.localPosition;
		Vector2 enemyPos = ga.grid.transform.InverseTransformPoint(go.transform.position);
		// Distance is 2D, so z is dropped; an enemy exactly on the radius counts as in range.
		if(( cur - enemyPos).magnitude > radius){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Gets the radius.
	/// </summary>
	/// <returns>The radius.</returns>
	public int GetRadius(){
		// Base radius rises by 15 per tier, is scaled by 1 + tc.more and truncated; FORCEFIELD2
		// with more 0.2 gives (int)(95 * 1.2) = 114. Unknown types fall back to 80.
		switch (tc.type) {
		case TowerType.FORCEFIELD1:
			return (int)(80 * (1 + tc.more));
		case TowerType.FORCEFIELD2:
			return (int)(95 * (1 + tc.more));
		case TowerType.FORCEFIELD3:
			return (int)(110 * (1 + tc.more));
		case TowerType.FORCEFIELD4:
			return (int)(125 * (1 + tc.more));
		case TowerType.FORCEFIELD5:
			return (int)(140 * (1 + tc.more));
		case TowerType.FORCEFIELD6:
			return (int)(155 * (1 + tc.more));
		}
		return 80;
	}
	/// <summary>
	/// Gets the damage.
	/// </summary>
	/// <returns>The damage.</returns>
	public int GetDamage(){
		// Truncation drops fractions: FORCEFIELD1 with more 0.3 gives (int)2.6 = 2.
		switch (tc.type) {
		case TowerType.FORCEFIELD1:
			return (int)(2 * (1 + tc.more));
		case TowerType.FORCEFIELD2:
			return (int)(5 * (1 + tc.more));
		case TowerType.FORCEFIELD3:
			return (int)(15 * (1 + tc.more));
		case TowerType.FORCEFIELD4:
			return (int)(40 * (1 + tc.more));
		case TowerType.FORCEFIELD5:
			return (int)(150 * (1 + tc.more));
		case TowerType.FORCEFIELD6:
			return (int)(600 * (1 + tc.more));
		}
		return 2;
	}
	/// <summary>
	/// Gets the slow down.
	/// </summary>
	/// <returns>The slow down.</returns>
	public int GetSlowDown(){
		switch (tc.type) {
		case TowerType.FORCEFIELD1:
			return 5;
		case TowerType.FORCEFIELD2:
			return 10;
		case TowerType.FORCEFIELD3:
			return 20;
		case TowerType.FORCEFIELD4:
			return 25;
		case TowerType.FORCEFIELD5:
			return 30;
		case TowerType.FORCEFIELD6:
			return 35;
		}
		return 5;
	}
	void FindEnemies(){
		enemies.Clear();
		for (int i = 0;i < ga.inBattleEnemies.Count;i ++) {
			if(isEnemyInRange(ga.inBattleEnemies[i])){
				enemies.Add(ga.inBattleEnemies[i]);
			}
		}
		if (enemies.Count > 0) {
			// Only the transition from empty to non-empty starts the breathing coroutine, and it
			// stops the one before, so coroutines never stack.
			if (!hasEnemy) {
				hasEnemy = true;
				// x and y scale equal the radius, so the field graphic's size follows the range
				// value.
				bullet.transform.localScale = new Vector3(GetRadius(),GetRadius(),1);
				if (breath != null) {
					StopCoroutine(breath);
				}
				breath = StartCoroutine(BulletBreath());
			}

			hasEnemy = true;
			bullet.SetActive(true);
		}
		else{
			hasEnemy = false;
			bullet.SetActive(false);
		}

		foreach (GameObject go in enemies) {
			// Slow is reapplied every frame while the enemy stays in range, with this tower passed
			// as the source.
			go.GetComponent<EnemyCell>().SlowDown(GetSlowDown(),this.gameObject);
		}
	}

	/// <summary>
	/// Shows the detail info.
	/// </summary>
	/// <param name="txt">Text.</param>
	public void ShowDetailInfo(Text txt){
		string info = string.Empty;
		info += Language.inst.GetLang("slow_down")+": " + GetSlowDown() + "\n";
		info += Language.inst.GetLang("damage")+": " + GetDamage() + "\n";
		info += Language.inst.GetLang("range")+": " + GetRadius();
		txt.text = info;
	}
}
