// Stand-in for the Unity host: the frame loop (Engine, not a Unity name), coroutines, time, screen,
// application state, logging, PlayerPrefs and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>The host's frame loop: what the Unity player does between the game's scripts.</summary>
	public static class Engine
	{
		/// <summary>
		/// Time here moves only when Engine.Update or Run is called, always by FRAME_TIME (1/30 s).
		/// Time.time and Time.deltaTime are therefore fixed steps rather than Unity's real-clock
		/// values, and Run(1) gives exactly 30 frames.
		/// </summary>
		public const float FRAME_TIME = 1f / 30;

		private static IEnumerable<Component> Running()
		{
			return GameObject.All().SelectMany(g => g._components).Where(c => c.on).ToList();
		}

		/// <summary>One frame: Start where due, Update, then the coroutines.</summary>
		public static void Update()
		{
			Time.deltaTime = FRAME_TIME;
			Time.time += FRAME_TIME;
			Time.frame++;
			var running = Running();
			foreach (Component c in running.Where(c => !c._started))
			{
				c._started = true;
				c.Send("Start");
			}
			foreach (Component c in running.Where(c => c.on)) c.Send("Update");
			foreach (MonoBehaviour m in running.OfType<MonoBehaviour>())
				foreach (Coroutine routine in m._coroutines.ToList())
				{
					if (routine.steppedFrame != Time.frame) routine.Step();
					if (routine.done) m._coroutines.Remove(routine);
				}
		}

		public static void Run(float seconds)
		{
			for (float end = Time.time + seconds - FRAME_TIME / 2; Time.time < end;) Update();
		}

		public static void Pause(bool pause)
		{
			foreach (Component c in Running()) c.Send("OnApplicationPause", pause);
		}

		/// <summary>Closes the app: OnApplicationQuit, PlayerPrefs saved, every object destroyed.</summary>
		public static void Quit()
		{
			foreach (Component c in Running()) c.Send("OnApplicationQuit");
			PlayerPrefs.Save();
			foreach (GameObject root in GameObject.roots.ToList()) root.Destroy();
			GameObject.roots.Clear();
		}
	}

	public sealed class Coroutine
	{
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private Func<bool> _wait;
		internal bool done;
		internal int steppedFrame;

		internal Coroutine(IEnumerator routine)
		{
			_stack.Push(routine);
		}

		internal void Step()
		{
			steppedFrame = Time.frame;
			try
			{
				while (!done)
				{
					if (_wait != null && !_wait()) return;
					_wait = null;
					IEnumerator top = _stack.Peek();
					if (!top.MoveNext())
					{
						_stack.Pop();
						done = _stack.Count == 0;
						continue;
					}
					switch (top.Current)
					{
						case IEnumerator nested:
							_stack.Push(nested);
							continue;
						case WaitForSeconds wait:
							float until = Time.time + wait.seconds;
							_wait = () => Time.time >= until - 0.0001f;
							return;
						case Coroutine other:
							_wait = () => other.done;
							return;
						default:
							_wait = () => true;
							return;
					}
				}
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogException(e);
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		internal static int frame;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920 whatever the display, unlike Unity, which reports the real screen
		/// size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>Where saves go; the host and tests may point it elsewhere.</summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FarmGame");
		/// <summary>Set to NotReachable to play a device without network.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Application.Log(message + "", "", LogType.Log); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Application.Log(message + "", "", LogType.Warning); }
		public static void LogError(object message) { Application.Log(message + "", "", LogType.Error); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
	}

	/// <summary>Key/value settings kept in a file in the persistent data path.</summary>
	public static class PlayerPrefs
	{
		private class Data
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Data _data;
		private static string _path;

		private static Data data
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (path != _path)
				{
					_path = path;
					_data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path)) : new Data();
				}
				return _data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { data.ints[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { data.strings[key] = value; }
		public static bool HasKey(string key) { return data.ints.ContainsKey(key) || data.strings.ContainsKey(key); }
		public static void DeleteAll() { _data = new Data(); }

		public static void Save()
		{
			Data saved = data;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(_path, JsonSerializer.Serialize(saved));
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>Art is not modelled: a sprite is a blank placeholder named by its path.</summary>
	public class Sprite : Object
	{
	}

	/// <summary>Sound is not modelled: a clip is a silent placeholder of one second.</summary>
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}

	/// <summary>Loads from the Resources folder beside the game assembly.</summary>
	public static class Resources
	{
		private static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(root, path);
			// A sprite or clip comes back for any path, even one with no file, unlike Unity, which
			// returns null when no asset is found.
			if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(AudioClip))
			{
				var placeholder = (T) Activator.CreateInstance(typeof(T));
				placeholder.name = path;
				return placeholder;
			}
			if (typeof(T) == typeof(GameObject))
			{
				if (!File.Exists(file + ".prefab")) return null;
				GameObject template = Build(path);
				GameObject.roots.Remove(template);
				return (T) (Object) template;
			}
			string dir = Path.GetDirectoryName(file);
			string found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
			return found == null ? null : (T) (Object) new TextAsset { name = path, text = File.ReadAllText(found) };
		}

		/// <summary>
		/// Builds a prefab's tree, inactive: one object a line, two spaces of indent a level,
		/// "Name (Layer): Component Component".
		/// </summary>
		internal static GameObject Build(string path)
		{
			var parents = new List<Transform>();
			foreach (string line in File.ReadAllLines(Path.Combine(root, path + ".prefab")).Where(l => l.Trim() != ""))
			{
				int depth = (line.Length - line.TrimStart().Length) / 2;
				string[] parts = line.Trim().Split(':');
				string[] head = parts[0].Split('(');
				Type[] types = (parts.Length > 1 ? parts[1] : "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
					.Select(n => typeof(Resources).Assembly.GetTypes().First(t => t.Name == n && typeof(Component).IsAssignableFrom(t))).ToArray();
				var go = new GameObject(head[0].Trim(), types.Where(t => t == typeof(RectTransform)).ToArray());
				if (head.Length > 1) go.layer = LayerMask.NameToLayer(head[1].Trim(' ', ')'));
				if (depth == 0)
				{
					go.SetActive(false);
					go._prefab = path;
				}
				else
				{
					go.transform.SetParent(parents[depth - 1], false);
				}
				parents.RemoveRange(depth, parents.Count - depth);
				parents.Add(go.transform);
				foreach (Type type in types.Where(t => t != typeof(RectTransform))) go.AddComponent(type);
			}
			return parents[0].gameObject;
		}
	}

	/// <summary>Java calls of an Android build; only the system clock's elapsedRealtime is answered.</summary>
	public class AndroidJavaObject
	{
		private readonly string _className;

		/// <summary>
		/// Only the class name is kept: no Java object is made and the arguments are ignored,
		/// unlike Unity, which constructs the Java instance.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public T CallStatic<T>(string method, params object[] args)
		{
			if (_className == "android.os.SystemClock" && method == "elapsedRealtime")
				return (T) (object) Environment.TickCount64;
			throw new NotSupportedException(_className + "." + method);
		}
	}
}
