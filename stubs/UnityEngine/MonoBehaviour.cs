// Stand-in for the Unity engine: MonoBehaviour (messages called by reflection) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, live, started;
		internal override void EnabledChanged() {
			if (enabled && awoken && !live && go.activeInHierarchy) { live = true; Messages.Send(this, "OnEnable"); }
			else if (!enabled && live) { live = false; Messages.Send(this, "OnDisable"); }
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);
		public Coroutine StartCoroutine(string methodName) {
			var m = Messages.Find(GetType(), methodName, typeof(MonoBehaviour));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Start((IEnumerator)m.Invoke(this, null), methodName);
		}
		Coroutine Start(IEnumerator routine, string method) {
			if (routine == null) return null;
			if (!go.activeInHierarchy || destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, method = method };
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == (object)this && c.routine == routine) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == (object)this && c.method == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == (object)this) c.Stop(); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { Frame, Seconds, Child }
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal Wait wait;
		internal float resumeAt;
		internal int frame;
		internal readonly List<Coroutine> parents = new List<Coroutine>();

		internal void Stop() { done = true; EngineHost.coroutines.Remove(this); }
		internal void Step() {
			bool more;
			try { more = routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
			if (done) return;
			if (!more) { Finish(); return; }
			frame = EngineHost.frameCount;
			switch (routine.Current) {
				case WaitForSeconds w: wait = Wait.Seconds; resumeAt = Time.time + w.seconds; return;
				case Coroutine child: Await(child); return;
				case IEnumerator e: Await(owner.StartCoroutine(e)); return;
				// Any other yielded value waits one frame here, so a yielded AsyncOperation is not
				// waited on until it is done, as it is in Unity.
				default: wait = Wait.Frame; return;
			}
		}
		void Await(Coroutine child) {
			if (child == null || child.done) { wait = Wait.Frame; return; }
			wait = Wait.Child; child.parents.Add(this);
		}
		void Finish() {
			done = true;
			EngineHost.coroutines.Remove(this);
			foreach (var p in parents) if (!p.done) p.Step();
		}
		// Called by the frame loop after Update: a coroutine resumes no earlier than the frame after it yielded.
		internal void Resume() {
			if (!done && frame < EngineHost.frameCount && (wait == Wait.Frame || wait == Wait.Seconds && Time.time >= resumeAt - 1e-4f)) Step();
		}
	}

	// Finds and calls the engine messages (Awake, Start, Update, ...) on private methods too.
	internal static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Find(Type type, string name, Type stop) {
			if (cache.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType) {
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			return cache[(type, name)] = m;
		}
		internal static void Send(Object o, string name) {
			var m = Find(o.GetType(), name, o is MonoBehaviour ? typeof(MonoBehaviour) : typeof(ScriptableObject));
			if (m == null) return;
			try {
				var r = m.Invoke(o, null);
				// Any message that returns an IEnumerator is run as a coroutine here, while Unity
				// does that only for some messages, such as Start, and not for Awake or Update.
				if (r is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
