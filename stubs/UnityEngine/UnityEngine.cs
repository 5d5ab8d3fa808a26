// Stand-in for the Unity engine (UnityEngine): only the members the game calls.
// MonoBehaviour lifecycle is driven by the host (host/), which plays Unity's part.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
	}

	public class MonoBehaviour : Object
	{
	}

	// A scene object: found by name, shown or hidden.
	public class GameObject : Object
	{
		private static readonly List<GameObject> scene_ = new List<GameObject>();
		private bool active_ = true;
		public readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

		public GameObject(string name)
		{
			this.name = name;
			scene_.Add(this);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject o in scene_) {
				if (o.name == name && o.active_) return o;
			}
			return null;
		}

		public static GameObject FindAny(string name)
		{
			return scene_.Find(o => o.name == name);
		}

		public static void ClearScene()
		{
			scene_.Clear();
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T c = new T();
			c.name = name;
			components.Add(c);
			return c;
		}

		// Calls the method on each component that has it, as Unity's messages do.
		public void SendMessage(string method, params object[] args)
		{
			foreach (MonoBehaviour c in components.ToArray()) {
				var m = c.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (m != null && m.GetParameters().Length == args.Length) m.Invoke(c, args);
			}
		}

		public void SetActive(bool value)
		{
			active_ = value;
		}

		public bool activeSelf
		{
			get { return active_; }
		}
	}

	public static class Debug
	{
		public static readonly List<string> lines = new List<string>();
		public static System.IO.TextWriter output;

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		private static void Write(string level, object message)
		{
			string line = level + ": " + message;
			lock (lines) {
				lines.Add(line);
				if (lines.Count > 2000) lines.RemoveAt(0);
			}
			if (output != null) output.WriteLine(line);
		}
	}

	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public static class Application
	{
		// The game's platform; never WindowsEditor, which would hand out the remove-ads purchase for free.
		public static RuntimePlatform platform
		{
			// This stub always gives Android, unlike Unity, which reports the platform the player
			// actually runs on.
			get { return RuntimePlatform.Android; }
		}

		public static bool isQuitting;

		public static void Quit()
		{
			// This stub only sets a flag, unlike Unity, where Quit closes the running player.
			isQuitting = true;
		}
	}

	// Kept in a file beside the saves, as a phone keeps its preferences.
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> ints_;

		public static string FilePath()
		{
			string dir = Environment.GetEnvironmentVariable("NINJA_SAVE_DIR");
			if (string.IsNullOrEmpty(dir)) dir = "save";
			return System.IO.Path.Combine(dir, "prefs.txt");
		}

		private static Dictionary<string, int> Ints()
		{
			if (ints_ == null) {
				ints_ = new Dictionary<string, int>();
				string path = FilePath();
				if (System.IO.File.Exists(path)) {
					foreach (string line in System.IO.File.ReadAllLines(path)) {
						string[] kv = line.Split('=');
						if (kv.Length == 2) ints_[kv[0]] = int.Parse(kv[1]);
					}
				}
			}
			return ints_;
		}

		public static void Reload()
		{
			ints_ = null;
		}

		public static void SetInt(string key, int value)
		{
			// This stub rewrites the whole file on every call, unlike Unity, which keeps changes
			// in memory until Save is called or the app quits.
			Ints()[key] = value;
			string path = FilePath();
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			var text = new System.Text.StringBuilder();
			foreach (var kv in Ints()) text.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
			System.IO.File.WriteAllText(path, text.ToString());
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return Ints().TryGetValue(key, out v) ? v : defaultValue;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
