// Stand-in for the Unity engine, the HOST SIDE: what the engine itself does (frame loop, scene loads, input, reset).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class EngineHost {
		public static float deltaTime = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> tickers = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		// A scene by its index and by its name.
		internal static readonly Dictionary<object, (int index, Action build)> scenes = new Dictionary<object, (int, Action)>();
		internal static readonly List<object> pendingLoads = new List<object>();
		internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static int frameCount, hold;
		static readonly List<GameObject> held = new List<GameObject>();
		// Other stand-ins clear their static state here.
		internal static event Action Resetting;

		// The program quits: every behaviour hears OnApplicationQuit, the objects go with OnDisable and OnDestroy,
		// and PlayerPrefs changed since they were last written are written.
		public static void Quit() {
			foreach (var mb in behaviours.ToArray()) if (!mb.destroyed) Messages.Send(mb, "OnApplicationQuit");
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parentT == null) DestroyNow(g);
			if (PlayerPrefs.changed) PlayerPrefs.Save();
		}

		// Quits and starts the program again, on the PlayerPrefs under dataPath.
		public static void Reset(string dataPath = null, int seed = 0) {
			Quit();
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			foreach (var a in assets) a.destroyed = true;
			objects.Clear(); assets.Clear(); behaviours.Clear(); tickers.Clear(); coroutines.Clear(); pendingDestroy.Clear();
			scenes.Clear(); pendingLoads.Clear(); asyncLoads.Clear(); registered.Clear(); held.Clear(); hold = 0; frameCount = 0;
			Time.Reset();
			deltaTime = 1f / 60f;
			Input.Reset();
			Random.rng = new System.Random(seed);
			Application.loadedLevel = 0;
			Application.dataPath = dataPath;
			PlayerPrefs.Load();
			Resources.cache.Clear();
			Resetting?.Invoke();
		}

		public static void Frame(float dt = -1) {
			if (dt < 0) dt = deltaTime;
			frameCount++;
			Time.BeginFrame(dt);
			// What the host destroyed between frames is gone before this frame's Start and Update.
			DestroyPending();
			foreach (var l in pendingLoads.ToArray()) { pendingLoads.Remove(l); Load(l, false); }
			foreach (var op in asyncLoads.ToArray()) {
				if (op.progress < 0.9f) op.progress = 0.9f;
				else if (op.allowSceneActivation) { asyncLoads.Remove(op); Load(op.scene, true); op.progress = 1f; }
			}
			foreach (var mb in behaviours.ToArray())
				if (mb.live && !mb.started && mb.Running) { mb.started = true; Messages.Send(mb, "Start"); }
			Call("Update");
			foreach (var c in coroutines.ToArray()) c.Resume();
			foreach (var t in tickers.ToArray()) if (t.Running) ((ITick)t).Tick();
			Call("LateUpdate");
			DestroyPending();
			Input.EndFrame();
			Time.EndFrame();
		}
		static void DestroyPending() {
			while (pendingDestroy.Count > 0) {
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}
		static void Call(string message) {
			foreach (var mb in behaviours.ToArray()) if (mb.started && mb.live && mb.Running) Messages.Send(mb, message);
		}

		public static void Run(float seconds) {
			for (int n = (int)Math.Ceiling(seconds / deltaTime - 1e-3); n > 0; n--) Frame();
		}
		public static bool RunUntil(Func<bool> condition, float maxSeconds) {
			for (int n = (int)Math.Ceiling(maxSeconds / deltaTime - 1e-3); n > 0; n--) { if (condition()) return true; Frame(); }
			return condition();
		}

		public static void RegisterScene(int index, string name, Action build) { scenes[index] = (index, build); if (name != null) scenes[name] = (index, build); }
		static void Load(object scene, bool additive) {
			if (!scenes.TryGetValue(scene, out var s)) { Debug.LogError("Level '" + scene + "' couldn't be loaded because it has not been added to the build settings."); return; }
			// An additive load keeps the scene there is; either way the scene loaded last gives its number.
			if (!additive) {
				foreach (var g in objects.ToArray()) if (g.transform.parentT == null && !g.dontDestroy) DestroyNow(g);
			}
			Application.loadedLevel = s.index;
			Build(s.build);
		}
		// Objects made while a scene builds wake together afterwards, as a loaded scene does.
		static void Build(Action build) {
			hold++;
			try { build(); } finally { hold--; }
			if (hold > 0) return;
			var list = held.ToArray(); held.Clear();
			foreach (var g in list) if (g && g.activeInHierarchy) Wake(g);
		}

		// A prefab or asset that the game's JSON assets name in their reference fields (the engine's asset references).
		public static void RegisterAsset(Object asset) => registered[asset.name] = asset;
		// The first live, active object of that name (the host's taps find what they touch by name).
		public static GameObject Find(string name) => objects.Find(g => g && g.activeInHierarchy && g.name == name);

		// Input set by the host, read through Input.
		public static void SetMouse(Vector3 screenPosition, bool buttonDown) { Input.mouse = screenPosition; Input.buttons[0] = buttonDown; }
		public static void SetButton(string name, bool down) { if (down) Input.named.Add(name); else Input.named.Remove(name); }

		// Activation: Awake (once) and OnEnable for the behaviours of an object and its active children.
		internal static void Wake(GameObject g) {
			if (hold > 0) { held.Add(g); return; }
			foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) WakeOne(mb);
			foreach (var ch in g.transform.children.ToArray()) if (ch.go.activeSelf && g.activeInHierarchy) Wake(ch.go);
		}
		internal static void WakeOne(MonoBehaviour mb) {
			if (hold > 0) { held.Add(mb.gameObject); return; }
			if (mb.destroyed || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake"); }
			if (mb.enabled && !mb.live && !mb.destroyed && mb.go.activeInHierarchy) { mb.live = true; Messages.Send(mb, "OnEnable"); }
		}
		internal static void Sleep(GameObject g) {
			foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
			foreach (var ch in g.transform.children.ToArray()) if (ch.go.activeSelf) Sleep(ch.go);
		}
		// An object going inactive (or away) also stops its coroutines; a behaviour merely disabled keeps them.
		static void Disable(MonoBehaviour mb) {
			mb.StopAllCoroutines();
			if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
		}

		internal static void DestroyNow(Object o) {
			if (!o) return;
			if (o is GameObject g) {
				foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.go);
				foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				g.transform.parentT?.children.Remove(g.transform);
				g.transform.parentT = null;
				g.destroyed = g.transform.destroyed = true;
				objects.Remove(g);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted.");
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) {
					Disable(mb);
					if (mb.awoken) Messages.Send(mb, "OnDestroy");
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
				tickers.Remove(c);
			} else o.destroyed = true;
		}
	}
}
