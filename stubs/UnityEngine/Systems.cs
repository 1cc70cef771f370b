// Stand-in for the Unity engine: Time, Debug, Screen, SystemInfo, Application, PlayerPrefs, Resources, Input, Handheld, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = 0; timeScale = 1f; }
		/// <summary>
		/// The scaled step is not capped here; Unity clamps deltaTime to Time.maximumDeltaTime, a
		/// third of a second by default.
		/// </summary>
		internal static void BeginFrame(float dt) { unscaledDeltaTime = dt; deltaTime = dt * timeScale; }
		internal static void EndFrame() { time += deltaTime; unscaledTime += unscaledDeltaTime; }
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
	}

	public static class Screen {
		/// <summary>
		/// The screen size is fixed at 1920 by 1080 here; Unity reports the real size of the window
		/// or display.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo {
		public static string deviceModel => "Engine stand-in";
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10 }

	public static class Application {
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get; internal set; }
		internal static string dataPath;
		public static string persistentDataPath => dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
		public static void LoadLevel(int index) => EngineHost.pendingLoads.Add(index);
		public static void LoadLevel(string name) => EngineHost.pendingLoads.Add(name);
		public static AsyncOperation LoadLevelAdditiveAsync(int index) {
			var op = new AsyncOperation { scene = index };
			EngineHost.asyncLoads.Add(op);
			return op;
		}
	}

	public sealed class AsyncOperation : YieldInstruction {
		internal object scene;
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		internal static bool changed;
		static PlayerPrefs() { Load(); }
		static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		internal static void Load() {
			values = new Dictionary<string, object>();
			changed = false;
			if (!System.IO.File.Exists(File)) return;
			foreach (var p in JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)))
				values[p.Key] = p.Value is long l ? (object)(int)l : p.Value;
		}
		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(values));
			changed = false;
		}
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteAll() { values.Clear(); changed = true; }
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { values[key] = value; changed = true; }
		public static void SetString(string key, string value) { values[key] = value; changed = true; }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public static class Resources {
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type) {
			if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources", path), json = root + ".json", txt = root + ".txt";
			Object asset = null;
			// Loading with the ScriptableObject base type, or with a type that is neither a
			// ScriptableObject subclass nor one a TextAsset fits, gives null here; Unity returns
			// the asset at the path if it matches the type.
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && System.IO.File.Exists(json)) {
				asset = (Object)JsonConvert.DeserializeObject(System.IO.File.ReadAllText(json), type, Serializer.Json);
			} else if (type.IsAssignableFrom(typeof(TextAsset))) {
				var file = System.IO.File.Exists(txt) ? txt : System.IO.File.Exists(json) ? json : null;
				if (file != null) asset = new TextAsset { text = System.IO.File.ReadAllText(file) };
			}
			if (asset != null) asset.name = Path.GetFileName(path);
			return cache[(path, type)] = asset;
		}
	}

	public enum KeyCode { LeftControl = 306 }
	public enum TouchPhase { Began }
	public struct Touch {
		public TouchPhase phase { get; }
	}

	public static class Input {
		internal static Vector3 mouse;
		internal static bool[] buttons = new bool[3], prevButtons = new bool[3];
		internal static HashSet<string> named = new HashSet<string>(), prevNamed = new HashSet<string>();
		internal static void Reset() { mouse = Vector3.zero; buttons = new bool[3]; prevButtons = new bool[3]; named.Clear(); prevNamed.Clear(); }
		internal static void EndFrame() { prevButtons = (bool[])buttons.Clone(); prevNamed = new HashSet<string>(named); }
		public static Vector3 mousePosition => mouse;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetMouseButton(int button) => buttons[button];
		public static bool GetMouseButtonDown(int button) => buttons[button] && !prevButtons[button];
		public static bool GetMouseButtonUp(int button) => !buttons[button] && prevButtons[button];
		// The program runs as a device build: no keyboard (the game reads one in the editor only).
		public static bool GetKey(KeyCode key) => false;
		public static bool GetButtonDown(string name) => named.Contains(name) && !prevNamed.Contains(name);
		public static bool GetButtonUp(string name) => !named.Contains(name) && prevNamed.Contains(name);
		// No touchscreen on this platform (the game reads touches on phones only); the mouse stands for the finger.
		public static Touch[] touches => new Touch[0];
		public static string[] GetJoystickNames() => new string[0];
	}

	public enum FullScreenMovieControlMode { Hidden = 3 }
	public enum FullScreenMovieScalingMode { AspectFill = 2, Fill = 3 }
	public static class Handheld {
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
			// Only logs the path and returns at once; on a device Unity plays the movie full
			// screen before the game goes on.
			Debug.Log("Full-screen movie: " + path);
			return true;
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct LayerMask {
		static readonly string[] names = new string[32];
		/// <summary>
		/// Only these layers have names here, so Unity's built-in TransparentFX, Ignore Raycast and
		/// Water layers (1, 2 and 4) give -1 from NameToLayer, unlike in the engine.
		/// </summary>
		static LayerMask() { names[0] = "Default"; names[5] = "UI"; names[8] = "HitTargets"; names[9] = "GUI"; names[10] = "Tutorial"; }
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
	}
}
