// Stand-in for the Unity engine's data and platform services: PlayerPrefs (a plain text file),
// Application, Resources, WWW, SceneManager; and plain stand-ins for Game Center (Social) and the
// Android player (AndroidJavaClass/AndroidJavaObject), which are not here.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	/// <summary>Kept in a text file, one "key\tvalue" a line, so a second start remembers it.</summary>
	public static class PlayerPrefs {
		static string _path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, string> values;

		public static string path {
			get { return _path; }
			set { _path = value; values = null; }
		}

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(_path))
						foreach (string line in File.ReadAllLines(_path)) {
							string[] kv = line.Split('\t');
							if (kv.Length == 2) values[kv[0]] = kv[1];
						}
				}
				return values;
			}
		}

		public static string GetString(string key, string defaultValue) {
			return Values.TryGetValue(key, out string v) ? v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(_path, lines);
		}
	}

	public static class Application {
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	public static class Resources {
		/// <summary>A Sprite of that name when Resources/name.* lies beside the program, else null.</summary>
		public static Object Load(string name, Type type) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (type != typeof(Sprite) || !Directory.Exists(dir) || Directory.GetFiles(dir, name + ".*").Length == 0) return null;
			return new Sprite { name = name };
		}
	}

	/// <summary>Loads a file:// address at once.</summary>
	public class WWW : YieldInstruction {
		public string text { get; private set; }
		public WWW(string url) {
			string file = url.StartsWith("file://") ? url.Substring(7) : url;
			text = File.Exists(file) ? File.ReadAllText(file) : "";
		}
	}

	/// <summary>Game Center stand-in: a local player signs in a second after asking; scores stay in memory.</summary>
	public static class Social {
		/// <summary>Set by a test to make the next sign-ins fail.</summary>
		public static bool failSignIn;
		public static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();
		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) {
			if (!scores.ContainsKey(board)) scores[board] = new List<long>();
			scores[board].Add(score);
			callback(true);
		}

		public static void ShowLeaderboardUI() {
			foreach (KeyValuePair<string, List<long>> board in scores)
				Debug.Log("leaderboard " + board.Key + ": " + string.Join(", ", board.Value));
		}

		class LocalUser : ILocalUser {
			public string userName { get; private set; } = "";
			public string id { get; private set; } = "";
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) {
				double at = Engine.now + 1;
				Engine.OnFrame(() => {
					if (Engine.now < at - 1e-6) return true;
					if (!failSignIn) { userName = "Local Player"; id = "local"; }
					callback(!failSignIn);
					return false;
				});
			}
		}
	}

	/// <summary>Android stand-in: there is no Android player here, so calls do nothing and a purchase gets no answer.</summary>
	public class AndroidJavaObject {
		public AndroidJavaObject(string className) { }
		public T GetStatic<T>(string fieldName) {
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
		}
		public void Call(string methodName, params object[] args) { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		string userName { get; }
		string id { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>Loads at the end of the frame, through the builder the host registered.</summary>
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
	}
}
