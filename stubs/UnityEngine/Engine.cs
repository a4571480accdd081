// Stand-in for the Unity engine: the player loop (life cycle, coroutines, Invoke, messages, scene loading), Time, Input, Application
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	/// <summary>The host side: the start registers scenes and drives frames.</summary>
	public static class Engine {
		/// <summary>
		/// Each frame moves time on by exactly this step, so deltaTime is constant, unlike Unity,
		/// where it follows the real time between frames.
		/// </summary>
		public static float Step = 0.05f;

		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static double now;
		internal static float delta = 0.05f;
		internal static int frames;
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static bool inFrame;
		static int pendingLevel = -1;

		class Routine {
			internal MonoBehaviour owner;
			internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal object wait;
			internal double until;
			internal int frame;
			internal bool done;
		}

		class Timer {
			internal MonoBehaviour owner;
			internal string name;
			internal double at;
		}

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		public static void PressKey(KeyCode key) { pressed.Add(key); }

		public static List<GameObject> Roots() {
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in all)
				if ((object)g.transform.par == null) r.Add(g);
			return r;
		}

		public static void Run(float seconds) {
			double end = now + seconds - 1e-6;
			while (now < end) Frame();
		}

		/// <summary>One frame: Start for new behaviours, Update, coroutines, Invoke timers, LateUpdate, deferred destroys.</summary>
		public static void Frame() {
			inFrame = true;
			frames++;
			delta = Step;
			now += Step;
			keysUp = pressed;
			pressed = new HashSet<KeyCode>();
			foreach (MonoBehaviour b in Live())
				if (b.isOn && !b.started) { b.started = true; Call(b, "Start", false, null); }
			foreach (MonoBehaviour b in Live())
				if (b.isOn && b.started) Call(b, "Update", false, null);
			RunRoutines();
			RunTimers();
			foreach (MonoBehaviour b in Live())
				if (b.isOn && b.started) Call(b, "LateUpdate", false, null);
			keysUp.Clear();
			while (doomed.Count > 0) {
				Object o = doomed[0];
				doomed.RemoveAt(0);
				DestroyNow(o);
			}
			inFrame = false;
			if (pendingLevel >= 0) {
				int i = pendingLevel;
				pendingLevel = -1;
				LoadNow(i);
			}
		}

		static List<MonoBehaviour> Live() {
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject g in all)
				foreach (Component c in g.comps) {
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.isOn) r.Add(b);
				}
			return r;
		}

		internal static void RemoveRef<T>(List<T> list, T item) where T : class {
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		// ---- life cycle ----

		/// <summary>Brings every behaviour of the object and its descendants to its active-and-enabled state.</summary>
		internal static void Refresh(GameObject g) {
			if (g.destroyed) return;
			foreach (Component c in g.comps.ToArray()) RefreshComp(c);
			foreach (Transform t in g.transform.children.ToArray()) Refresh(t.go);
		}

		internal static void RefreshComp(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b == null || b.destroyed) return;
			if (b.go.activeInHierarchy && !b.awoken) {
				b.awoken = true;
				Call(b, "Awake", false, null);
			}
			bool want = b.go.activeInHierarchy && b.on && !b.destroyed;
			if (want != b.isOn) {
				b.isOn = want;
				Call(b, want ? "OnEnable" : "OnDisable", false, null);
			}
			if (!b.go.activeInHierarchy) StopRoutines(b);
		}

		internal static void Destroy(Object o) {
			if (!Object.IsNull(o)) doomed.Add(o);
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			Component one = o as Component;
			if (one is Transform) return;
			List<Component> comps = new List<Component>();
			List<GameObject> tree = new List<GameObject>();
			if ((object)g != null) {
				Collect(g, tree);
				foreach (GameObject x in tree) comps.AddRange(x.comps);
			} else if ((object)one != null) {
				comps.Add(one);
			}
			foreach (Component c in comps)
				if (c.isOn) { c.isOn = false; Call(c, "OnDisable", false, null); }
			foreach (Component c in comps)
				if (c.awoken) Call(c, "OnDestroy", false, null);
			o.destroyed = true;
			foreach (Component c in comps) c.destroyed = true;
			foreach (GameObject x in tree) {
				x.destroyed = true;
				RemoveRef(all, x);
			}
			if ((object)g != null && (object)g.transform.par != null) RemoveRef(g.transform.par.children, g.transform);
			if ((object)one != null) RemoveRef(one.go.comps, one);
		}

		static void Collect(GameObject g, List<GameObject> tree) {
			tree.Add(g);
			foreach (Transform t in g.transform.children) Collect(t.go, tree);
		}

		// ---- messages ----

		static MethodInfo Find(Type type, string name, bool hasArg) {
			MethodInfo m;
			if (methods.TryGetValue((type, name, hasArg), out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				MethodInfo zero = null;
				foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (x.Name != name || x.IsGenericMethodDefinition) continue;
					int n = x.GetParameters().Length;
					if (hasArg && n == 1) { m = x; break; }
					if (n == 0 && zero == null) zero = x;
				}
				if (m == null) m = zero;
			}
			methods[(type, name, hasArg)] = m;
			return m;
		}

		/// <summary>Calls the named method (public or private, inherited too) on the component, if it has one.</summary>
		internal static void Call(Component c, string name, bool hasArg, object arg) {
			MethodInfo m = Find(c.GetType(), name, hasArg);
			if (m == null) return;
			try {
				IEnumerator e = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }) as IEnumerator;
				if (e != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, e);
			} catch (TargetInvocationException ex) {
				Console.WriteLine("Exception in " + c.GetType().Name + "." + name + ": " + ex.InnerException);
			}
		}

		internal static void Send(GameObject g, string name, bool hasArg, object arg) {
			foreach (Component c in g.comps.ToArray())
				if (!c.destroyed) Call(c, name, hasArg, arg);
		}

		internal static void Broadcast(GameObject g, string name, bool hasArg, object arg) {
			if (!g.activeInHierarchy) return;
			Send(g, name, hasArg, arg);
			foreach (Transform t in g.transform.children.ToArray()) Broadcast(t.go, name, hasArg, arg);
		}

		// ---- coroutines and Invoke ----

		internal static void StartCoroutine(MonoBehaviour b, IEnumerator e) {
			if (e == null) return;
			if (b.destroyed || !b.go.activeInHierarchy) {
				Console.WriteLine("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return;
			}
			Routine r = new Routine { owner = b };
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
		}

		static void StopRoutines(MonoBehaviour b) {
			foreach (Routine r in routines)
				if (ReferenceEquals(r.owner, b)) r.done = true;
			routines.RemoveAll(r => r.done);
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs as a sub-routine.
		static void Advance(Routine r) {
			while (!r.done) {
				IEnumerator top = r.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception ex) {
					Console.WriteLine("Exception in coroutine of " + r.owner.GetType().Name + ": " + ex);
					r.stack.Clear();
					more = false;
				}
				if (!more) {
					if (r.stack.Count > 0) r.stack.Pop();
					if (r.stack.Count == 0) r.done = true;
					continue;
				}
				IEnumerator sub = top.Current as IEnumerator;
				if (sub != null) { r.stack.Push(sub); continue; }
				r.wait = top.Current;
				r.frame = frames;
				WaitForSeconds w = r.wait as WaitForSeconds;
				r.until = w != null ? now + w.seconds : 0;
				return;
			}
			routines.Remove(r);
		}

		static void RunRoutines() {
			foreach (Routine r in routines.ToArray()) {
				if (r.done) continue;
				if (r.owner.destroyed || !r.owner.go.activeInHierarchy) { r.done = true; routines.Remove(r); continue; }
				if (r.frame >= frames || now < r.until - 1e-6) continue;
				WWW w = r.wait as WWW;
				AsyncOperation a = r.wait as AsyncOperation;
				if ((w != null && !w.isDone) || (a != null && !a.isDone)) continue;
				Advance(r);
			}
		}

		internal static void Invoke(MonoBehaviour b, string name, float delay) {
			timers.Add(new Timer { owner = b, name = name, at = now + delay });
		}

		static void RunTimers() {
			foreach (Timer t in timers.ToArray()) {
				if (t.at > now + 1e-6) continue;
				timers.Remove(t);
				if (!t.owner.destroyed) Call(t.owner, t.name, false, null);
			}
		}

		// ---- scenes ----

		internal static void LoadLevel(int index) {
			if (inFrame) pendingLevel = index;
			else LoadNow(index);
		}

		static void LoadNow(int index) {
			Action build;
			if (!scenes.TryGetValue(index, out build)) { Console.WriteLine("LoadLevel: no scene " + index); return; }
			foreach (GameObject g in Roots())
				if (!g.keep) DestroyNow(g);
			build();
		}

		/// <summary>
		/// Builds the scene before returning and hands back an operation that is already done,
		/// whereas Unity's LoadLevelAdditiveAsync loads over later frames and reports isDone only
		/// when finished.
		/// </summary>
		internal static AsyncOperation LoadAdditive(int index) {
			Action build;
			if (scenes.TryGetValue(index, out build)) build();
			else Console.WriteLine("LoadLevelAdditiveAsync: no scene " + index);
			return new AsyncOperation();
		}
	}

	public static class Time {
		public static float deltaTime { get { return Engine.delta; } }
		public static float time { get { return (float)Engine.now; } }
		public static int frameCount { get { return Engine.frames; } }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	public static class Input {
		/// <summary>
		/// A key given to Engine.PressKey reads as released for exactly the next frame. There is no
		/// held state, and this stub has no GetKey or GetKeyDown as Unity does.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation {
		public bool isDone { get { return true; } }
	}

	public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Spanish, Unknown }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		static string dataPath;

		/// <summary>
		/// Unlike Unity's read-only path fixed by platform, this one can be set, which also creates
		/// the folder, and it defaults to a folder under the system temp path.
		/// </summary>
		public static string persistentDataPath {
			get {
				if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
				return dataPath;
			}
			set {
				Directory.CreateDirectory(value);
				dataPath = value;
			}
		}

		/// <summary>
		/// Both can be set here and keep their value until set again; in Unity they are read-only
		/// and report the device's state.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// OpenURL and Quit only print a line: nothing opens and the program keeps running, while
		/// Unity opens the link and closes the player.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Console.WriteLine("Application.Quit"); }
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.LoadAdditive(index); }
	}
}
