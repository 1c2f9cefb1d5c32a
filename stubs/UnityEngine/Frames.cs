// Stand-in for the Unity engine: the frame loop (Frames, not Unity API), Time, coroutines, Invoke, message calls, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Test code drives a simulated Unity frame loop through Run, RunFor and RunUntil, which
	/// advance Time by a fixed step per frame. Each Frame runs the queued Starts, catch-up
	/// FixedUpdates with physics, Update, Invokes, ready coroutines, navigation, LateUpdate, OnGUI,
	/// end-of-frame coroutines and due Destroys, then any level load asked for during the frame.
	/// Messages finds script methods by reflection and calls them, and Reset clears the shared
	/// state between runs.
	/// </summary>
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
		internal long made;   // the order the waits were made in
	}

	public sealed class Time
	{
		internal static float scale = 1;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// This returns deltaTime unsmoothed, unlike Unity, which smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		/// <summary>
		/// This advances by Frames.step each frame rather than by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - Frames.levelStart; } }
		public static int frameCount { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }
	}

	// Finds message methods (any access level, inherited too) by name, cached per type; calls them, logging what they throw.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo[] All(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
			return cache[(type, name)] = list.ToArray();
		}
		// The most derived method of that name that takes the value (when one is given), else one that takes no argument,
		// else one whose single parameter gets the value or its default.
		internal static MethodInfo Find(Type type, string name, object value = null)
		{
			MethodInfo[] all = All(type, name);
			Func<MethodInfo, bool> fits = m => m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			return (value != null ? all.FirstOrDefault(fits) : null) ?? all.FirstOrDefault(m => m.GetParameters().Length == 0) ?? all.FirstOrDefault(fits);
		}
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				if (args == null && m.GetParameters().Length == 1)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				}
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
			catch (Exception e) { Debug.LogException(e, target as Object); }
			return null;
		}
		internal static object Send(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name, arg);
			return m == null ? null : Call(b, m, arg == null ? null : new[] { arg });
		}
	}

	public static class Frames
	{
		public static float step = 1f / 30f;
		public static event Action<string> SceneLoading;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static long waits;
		static string pendingLevel;
		static bool inFrame;
		internal static float levelStart;

		public static void Run(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void RunFor(float seconds)
		{
			for (float passed = 0; passed < seconds - 1e-5f; passed += step) Frame();
		}
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (float passed = 0; ; passed += step)
			{
				if (done()) return true;
				if (passed >= maxSeconds - 1e-5f) return false;
				Frame();
			}
		}
		// Simulates the app going to the background and back: OnApplicationPause(bool) on every active script.
		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void Reset()
		{
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)   // OnDestroy may make new objects
				foreach (GameObject go in objects.ToArray()) if (go.t.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			Camera.registry.Clear();
			NavMeshAgent.registry.Clear();
			pendingLevel = null;
			inFrame = false;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = Time.fixedTime = 0;
			Time.frameCount = 0;
			Time.scale = 1;
			levelStart = 0;
			Application.ResetLevel();
			Resources.ResetCache();
			PlayerPrefs.Forget();
			Input.Reset();
			Physics.Reset();
		}

		static void Frame()
		{
			if (inFrame) throw new InvalidOperationException("Frames.Run called from inside a frame");
			inFrame = true;
			try
			{
				Time.frameCount++;
				// Every frame lasts exactly step, so deltaTime is step times timeScale, unlike
				// Unity, where it follows the real frame time.
				Time.unscaledDeltaTime = step;
				Time.unscaledTime += step;
				Time.realtimeSinceStartup += step;
				Time.deltaTime = step * Time.scale;
				Time.time += Time.deltaTime;
				RunStarts();
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					ForScripts("FixedUpdate");
					Physics.Step();
					Resume(c => c.wait is WaitForFixedUpdate);
				}
				ForScripts("Update");
				RunInvokes();
				Resume(Ready);
				NavMeshAgent.StepAll(Time.deltaTime);
				ForScripts("LateUpdate");
				// OnGUI runs once a frame here, unlike Unity, which calls it once for each GUI
				// event, layout and repaint included.
				ForScripts("OnGUI");     // one call a frame, with that frame's mouse event
				Resume(c => c.wait is WaitForEndOfFrame);
				RunDestroys();
			}
			finally { inFrame = false; }
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; LoadLevel(level); }
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour b in batch)
				{
					b.startQueued = false;
					if (b.destroyed || b.started) continue;
					if (!b.enabled || !b.go.activeInHierarchy) continue;   // queued again when enabled
					b.started = true;
					object r = Messages.Send(b, "Start");
					if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, "Start");
				}
			}
		}

		static void ForScripts(string message)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b == null || b.destroyed || !b.started || !b.enabled || !go.activeInHierarchy) continue;
					MethodInfo m = Messages.Find(b.GetType(), message);
					if (m != null && m.GetParameters().Length == 0) Messages.Call(b, m, null);
				}
			}
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed) Messages.Send((MonoBehaviour)c, message, arg);
		}

		// Awake/OnEnable/OnDisable after an object was added, activated, deactivated or moved in the hierarchy.
		internal static void Refresh(GameObject root)
		{
			if (root.isAsset || root.destroyed) return;
			foreach (Transform t in root.t.Tree().ToArray())
				foreach (Component c in t.go.components.ToArray())
					if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
		}
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed || b.go.isAsset) return;
			if (b.go.activeInHierarchy && !b.awoken)
			{
				b.awoken = true;
				Messages.Send(b, "Awake");
				if (b.destroyed) return;
			}
			bool on = b.awoken && b.enabled && b.go.activeInHierarchy;
			if (on && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				Messages.Send(b, "OnEnable");
				if (!b.started && !b.startQueued && !b.destroyed) { b.startQueued = true; startQueue.Add(b); }
			}
			else if (!on && b.onEnableCalled) { b.onEnableCalled = false; Messages.Send(b, "OnDisable"); }
			bool live = b.go.activeInHierarchy;
			if (b.live && !live) StopCoroutines(b, c => true);   // deactivating the object stops its coroutines
			b.live = live;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || owner.go.isAsset || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, method = method };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines)
				if ((object)c.owner == owner && which(c)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}
		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (Time.frameCount < c.frame) return false;
			if (w is WaitForSeconds) return Time.time >= c.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			return Time.frameCount >= c.frame;
		}
		// Waits that fall due together resume in the order of their due time, then in the order they were made.
		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.OrderBy(c => c.wait is WaitForSeconds ? c.until : float.MinValue).ThenBy(c => c.made).ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
				if (ready(c)) Step(c);
			}
		}
		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, c.owner); more = false; c.stack.Clear(); }
				if (c.done) return;
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
					continue;
				}
				object w = top.Current;
				if (w is IEnumerator) { c.stack.Push((IEnumerator)w); continue; }
				c.wait = w;
				c.made = ++waits;
				c.frame = Time.frameCount + 1;
				if (w is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)w).seconds;
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + Math.Max(0, time), repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.at > Time.time + 1e-5f) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				MethodInfo m = Messages.All(i.owner.GetType(), i.method).FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Messages.Call(i.owner, m, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		static void RunDestroys()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (var d in destroyQueue.ToArray())
					if (d.Value <= Time.time + 1e-5f) { destroyQueue.Remove(d); DestroyNow(d.Key); any = true; }
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			var go = obj as GameObject;
			if (go != null)
			{
				var tree = go.t.Tree().ToArray();
				foreach (Transform t in tree)
					foreach (Component c in t.go.components.ToArray()) Detach(c);
				foreach (Transform t in tree) { t.go.destroyed = true; objects.Remove(t.go); }
				Resources.Forget(go);
				if (go.t.parentT != null) go.t.parentT.children.Remove(go.t);
				go.t.parentT = null;
				return;
			}
			var comp = obj as Component;
			if (comp != null) { Detach(comp); comp.go.components.Remove(comp); return; }
			obj.destroyed = true;
			Resources.Forget(obj);
		}
		static void Detach(Component c)
		{
			if (c.destroyed) return;
			var b = c as MonoBehaviour;
			if (b != null && !c.go.isAsset)
			{
				if (b.onEnableCalled) { b.onEnableCalled = false; Messages.Send(b, "OnDisable"); }
				StopCoroutines(b, x => true);
				invokes.RemoveAll(i => (object)i.owner == b);
				if (b.awoken) Messages.Send(b, "OnDestroy");
			}
			c.destroyed = true;
			if (c is Camera) Camera.registry.Remove((Camera)c);
		}

		// Application.LoadLevel: inside a frame it waits for the end of the frame.
		internal static void LoadLevel(string name)
		{
			if (inFrame) { pendingLevel = name; return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.t.parent == null && !go.dontDestroy) DestroyNow(go);
			destroyQueue.RemoveAll(d => !Object.Alive(d.Key));
			Application.SetLevel(name);
			levelStart = Time.time;
			if (SceneLoading != null) SceneLoading(name);
			Broadcast("OnLevelWasLoaded", Application.loadedLevel);
		}
	}
}
