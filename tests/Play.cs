using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one static world: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the host with its own PlayerPrefs file, driven by the host's commands.</summary>
public sealed class Play : IDisposable {
	public readonly string prefs = Path.GetTempFileName();
	public readonly StringWriter log = new StringWriter();
	public readonly Host host;

	public Play() {
		host = new Host(log);
		host.Start(prefs);
	}

	public static Play Menu(string language = "English") {
		return new Play().Run("wait 0.1", "press Canvas/LanguagePanel/" + language, "press Canvas/Start");
	}

	/// <summary>The Game scene in the given mode, with the first piece's countdown over.</summary>
	public static Play Game(string mode = "Endless", int seed = 1) {
		return Menu().Run("seed " + seed, "press Canvas/" + mode, "wait 1.1");
	}

	public Play Run(params string[] commands) {
		foreach (string c in commands) host.Run(c);
		return this;
	}

	public string Show() {
		return host.Show();
	}

	/// <summary>Board row as printed by show, 0 on top.</summary>
	public string Row(int row) {
		string[] lines = Show().Split('\n');
		return lines[Array.FindIndex(lines, l => l.StartsWith("panels:")) + 1 + row];
	}

	/// <summary>Whether the Audio object is playing that clip now.</summary>
	public static bool Playing(string clip) {
		foreach (AudioSource s in Audio.inst.GetComponents<AudioSource>())
			if (s.isPlaying && s.clip.name == clip) return true;
		return false;
	}

	public static T Find<T>(string path) {
		return GameObject.Find(path).GetComponent<T>();
	}

	/// <summary>Sets up the board: the next piece becomes a copy of prefab, placed by a tap after its countdown.</summary>
	public Play Place(GameObject prefab, int col, int row, string wait = "1.1") {
		global::Game g = global::Game.instance;
		UnityEngine.Object.Destroy(g.curNextTower);
		g.curNextTower = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		return Run("wait " + wait, "tap " + col + " " + row);
	}

	public void Dispose() {
		File.Delete(prefs);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
