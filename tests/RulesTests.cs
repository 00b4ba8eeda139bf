/*
 * Checks the rule code on its own: the language table and its fallbacks, tower levels and upgrade
 * links, stat scaling by a tower's more field, and the particle's angle and radius limits.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RulesTests {
	[Fact]
	public void LanguageFileGivesEachLanguageAndFallsBackToEnglish() {
		// Language reads the chosen language from PlayerPrefs, so each run gets its own temporary
		// prefs file.
		PlayerPrefs.path = Path.GetTempFileName();
		Language.osNative = string.Empty;
		// The table has a header line, then tab-separated rows of key, Chinese and English text;
		// "$#" becomes a newline. The "short" row has no English column.
		Language.Init("chinese\nhello\t你好\tHello$#there\nshort\tonly two\n");
		Assert.Equal("你好", Language.inst.GetLang("hello"));
		PlayerPrefs.SetString("language", "english");
		Assert.Equal("Hello\nthere", Language.inst.GetLang("hello"));
		PlayerPrefs.SetString("language", "klingon");
		Assert.Equal("Hello\nthere", Language.inst.GetLang("hello"));
		// With no English text the key itself is returned, and the same happens for an unknown
		// key.
		Assert.Equal("short", Language.inst.GetLang("short"));
		Assert.Equal("missing", Language.inst.GetLang("missing"));
		File.Delete(PlayerPrefs.path);
	}

	[Fact]
	public void TowerLevelsFollowTheKindAndTheTopLevelStays() {
		using Play p = Play.Game();
		Game g = Game.instance;
		// The level is the prefab's array index plus one, and the wild tower has level 0.
		Assert.Equal(3, g.laserTowerPres[2].GetComponent<TowerCell>().GetTowerLevel());
		Assert.Equal(6, g.cannonTowerPres[5].GetComponent<TowerCell>().GetTowerLevel());
		Assert.Equal(0, g.wildTowerPre.GetComponent<TowerCell>().GetTowerLevel());
		Assert.Same(g.gunTowerPres[1], g.gunTowerPres[0].GetComponent<TowerCell>().GetNextLevel());
		// The top gun level returns itself as its next level.
		Assert.Same(g.gunTowerPres[5], g.gunTowerPres[5].GetComponent<TowerCell>().GetNextLevel());
	}

	/// <summary>
	/// Clones the prefab and sets more before any stat is read.
	/// </summary>
	static T Tower<T>(GameObject prefab, float more) where T : Component {
		GameObject go = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		go.GetComponent<TowerCell>().more = more;
		return go.GetComponent<T>();
	}

	[Fact]
	public void TowerStatsScaleByOnePlusMoreAndTruncate() {
		using Play p = Play.Game();
		Game g = Game.instance;
		ForceFieldTower field = Tower<ForceFieldTower>(g.forceFieldTowerPres[1], 0.5f);
		// Each expected value is the prefab's stat times 1 + 0.5, cut to an integer.
		Assert.Equal((7, 142, 10), (field.GetDamage(), field.GetRadius(), field.GetSlowDown()));
		LaserTower laser = Tower<LaserTower>(g.laserTowerPres[0], 0.5f);
		Assert.Equal((13, 120), (laser.GetDamage(), laser.GetRadius()));
		CannonTower cannon = Tower<CannonTower>(g.cannonTowerPres[1], 0.5f);
		Assert.Equal((27, 135), (cannon.GetDamage(), cannon.GetRadius()));
		GunTower gun = Tower<GunTower>(g.gunTowerPres[0], 0.5f);
		Assert.Equal((22, 120), (gun.GetDamage(), gun.GetRadius()));
	}

	[Fact]
	public void ParticleAngleWrapsAndRadiusStaysWithinTestBounds() {
		Test.MinRadius = 1f;
		Test.MaxRadius = 1.05f;
		particleSettings particle = new particleSettings(1f);
		// 7 is more than 2π, so one rotate has to bring the angle back into range.
		particle.angle = 7f;
		particle.rotate();
		Assert.InRange(particle.angle, 0f, 2 * Mathf.PI);
		for (int i = 0; i < 200; i++) {
			particle.rotate();
			Assert.InRange(particle.radius, 1f, 1.05f);
		}
		// Test's bounds are static, so they are opened up again for the other tests.
		Test.MinRadius = float.NegativeInfinity;
		Test.MaxRadius = float.PositiveInfinity;
	}
}
