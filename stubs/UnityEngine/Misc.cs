// Stand-in for the Unity engine: audio, particles, physics, navigation, input, video, Android bridge, WWW. They hold their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 2;
		public int samples { get { return (int)(length * frequency); } }
	}

	// Plays nothing: isPlaying holds from Play until Stop, or for the clip's length (unscaled time) unless it loops.
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return isPlaying ? Time.unscaledTime - startedAt : 0; } set { startedAt = Time.unscaledTime - value; } }
		public bool isPlaying { get { return playing && (loop || (clip != null && Time.unscaledTime - startedAt < clip.length)); } }
		public void Play() { playing = true; startedAt = Time.unscaledTime; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public bool playAutomatically { get; set; } = true;
		public bool isPlaying { get; private set; }
		public bool Play() { return isPlaying = true; }
		public bool Play(string animation) { return isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public bool IsPlaying(string name) { return isPlaying; }
		public IEnumerator GetEnumerator() { yield break; }
	}

	// Emits nothing: it plays (from creation when playOnAwake) until Stop, or for duration + startLifetime unless it loops.
	public class ParticleSystem : Component
	{
		bool? playing;
		[NonSerialized] float startedAt = Time.time;
		public float duration { get; set; } = 5;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startSize { get; set; } = 1;
		public float startSpeed { get; set; } = 5;
		public float startLifetime { get; set; } = 5;
		public float startDelay { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10;
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get; set; } = 1;
		public int particleCount { get { return 0; } }
		public float time { get { float t = Time.time - startedAt; return loop && duration > 0 ? t % duration : Math.Min(t, duration); } set { startedAt = Time.time - value; } }
		public bool isPlaying { get { return (playing ?? playOnAwake) && (loop || Time.time - startedAt < duration + startLifetime); } }
		public bool isStopped { get { return !isPlaying; } }
		public bool isPaused { get { return false; } }
		IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = true; p.startedAt = Time.time; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.playing = false; }
		public void Pause() { Stop(true); }
		public void Pause(bool withChildren) { Stop(withChildren); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(p => p.isPlaying); }
	}
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public int particleCount { get { return 0; } }
		public void Emit() { }
		public void ClearParticles() { }
	}
	public class ParticleAnimator : Component { public bool autodestruct { get; set; } }

	// Rays hit the enabled colliders of active scene objects (a box as its world box, a sphere as its sphere, others
	// as their bounds); triggers see them by their bounds (Physics.Step); overlap queries find nothing.
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			float t;
			hitInfo = new RaycastHit();
			if (!enabled || !Hit(ray, out t) || t > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this };
			return true;
		}
		// Distance along the ray to where it enters (a ray starting inside hits nothing).
		internal virtual bool Hit(Ray ray, out float t)
		{
			Bounds b = bounds;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) { t = 0; return false; } continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && near >= 0;
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return transform.position; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
			}
		}
		internal override bool Hit(Ray ray, out float t)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center) - ray.origin;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			float along = Vector3.Dot(c, ray.direction), off = c.sqrMagnitude - along * along;
			t = along - (float)Math.Sqrt(Math.Max(0, r * r - off));
			return off <= r * r && c.sqrMagnitude > r * r && along >= 0;
		}
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2;
	}
	public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1;
		public void AddForce(Vector3 force) { }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, ~(1 << 2)); }
		// The nearest hit of a collider on a layer of the mask ("Ignore Raycast", layer 2, is left out by default).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction)); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(new Ray(origin, direction), distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Raycast(new Ray(origin, direction), distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }

		// The trigger messages of a physics step (Frames runs one after each FixedUpdate): while an enabled trigger
		// collider and another enabled collider of active objects (not of the same object) overlap by their bounds,
		// OnTriggerEnter on the first step, OnTriggerStay on each, OnTriggerExit when they part while both are still enabled
		// on active objects (a contact that ends as one goes inactive, is disabled or destroyed ends without a message);
		// the scripts of both objects get them with the other collider. No Rigidbody is needed.
		static readonly List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
		internal static void Reset() { touching.Clear(); }
		internal static void Step()
		{
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			if (touching.Count == 0 && !all.Any(c => c.isTrigger)) return;
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			var now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = 0; j < all.Length && all[i].isTrigger; j++)
					if ((!all[j].isTrigger || j > i) && all[i].gameObject != all[j].gameObject && bounds[i].Intersects(bounds[j]))
						now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
			var before = touching.ToArray();
			touching.Clear();
			touching.AddRange(now);
			foreach (var pair in before.Where(p => !now.Any(n => Same(n, p)) && Live(p.Key) && Live(p.Value))) Send("OnTriggerExit", pair);
			foreach (var pair in now)
			{
				if (!before.Any(p => Same(p, pair))) Send("OnTriggerEnter", pair);
				Send("OnTriggerStay", pair);
			}
		}
		static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }
		static bool Same(KeyValuePair<Collider, Collider> a, KeyValuePair<Collider, Collider> b)
		{
			return ReferenceEquals(a.Key, b.Key) && ReferenceEquals(a.Value, b.Value);
		}
		static void Send(string message, KeyValuePair<Collider, Collider> pair)
		{
			pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
		}
	}

	// No navigation mesh: the agent walks straight to its destination on the ground plane (x/z) at its speed.
	public class NavMeshAgent : Behaviour
	{
		internal static readonly List<NavMeshAgent> registry = new List<NavMeshAgent>();
		public NavMeshAgent() { registry.Add(this); }
		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8;
		public float angularSpeed { get; set; } = 120;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2;
		public float baseOffset { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public bool updateRotation { get; set; } = true;
		public bool updatePosition { get; set; } = true;
		public bool autoBraking { get; set; } = true;
		public Vector3 velocity { get; set; }
		public Vector3 destination { get; set; }
		public bool hasPath { get; private set; }
		public bool isStopped { get; private set; }
		public bool pathPending { get { return false; } }
		public float remainingDistance { get { if (!hasPath) return 0; Vector3 d = destination - transform.position; d.y = 0; return d.magnitude; } }
		public bool SetDestination(Vector3 target) { destination = target; hasPath = true; return true; }
		public void Stop() { Stop(false); }
		public void Stop(bool stopUpdates) { isStopped = true; velocity = Vector3.zero; }
		public void Resume() { isStopped = false; }
		public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }

		internal static void StepAll(float dt)
		{
			registry.RemoveAll(a => a.destroyed);
			foreach (NavMeshAgent a in registry.ToArray())
				if (a.go != null && !a.go.isAsset && a.enabled && a.go.activeInHierarchy && !a.destroyed) a.Step(dt);
		}
		void Step(float dt)
		{
			if (!hasPath || isStopped) { velocity = Vector3.zero; return; }
			Vector3 pos = transform.position, to = destination - pos;
			to.y = 0;
			float left = to.magnitude - stoppingDistance;
			if (left <= 1e-4f) { velocity = Vector3.zero; hasPath = false; return; }
			velocity = to / to.magnitude * speed;
			if (dt <= 0) return;
			float move = Math.Min(speed * dt, left);
			if (updatePosition) transform.position = pos + to / to.magnitude * move;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}
	// Nothing moves but at a test's call: the mouse stands where a test put it (SimulateMousePosition), else at 0; its left
	// button, a key and fingers go down, move and up on the frame after the call.
	public sealed class Input
	{
		// A finger a test placed: the frames it begins, was last placed and lifts on; where it is and was before that placement.
		sealed class Finger { public int id, began, placed, lifted = int.MaxValue; public Vector2 position, from; }
		static readonly List<Finger> fingers = new List<Finger>();
		static Vector3 mouse;
		static int pressFrame = -1, releaseFrame = -1, keyFrame = -1, wheelFrame = -1;
		static float wheel;
		static KeyCode key;
		/// <summary>Stand-in only: puts the mouse at that screen point (pixels); Frames.Reset puts it back at 0 and releases everything.</summary>
		public static void SimulateMousePosition(Vector3 position) { mouse = position; }
		/// <summary>Stand-in only: the left button goes down where the mouse is on the next frame and up on the one after.</summary>
		public static void SimulateMouseButtonPress() { pressFrame = Time.frameCount + 1; releaseFrame = pressFrame + 1; }
		/// <summary>Stand-in only: the left button goes down where the mouse is on the next frame and stays down, the mouse moved by SimulateMousePosition, until SimulateMouseButtonUp.</summary>
		public static void SimulateMouseButtonDown() { pressFrame = Time.frameCount + 1; releaseFrame = int.MaxValue; }
		/// <summary>Stand-in only: the left button, if down, goes up on the next frame (at the earliest the one after it went down).</summary>
		public static void SimulateMouseButtonUp() { if (releaseFrame > Time.frameCount) releaseFrame = Math.Max(Time.frameCount, pressFrame) + 1; }
		/// <summary>Stand-in only: that key goes down on the next frame.</summary>
		public static void SimulateKeyDown(KeyCode code) { key = code; keyFrame = Time.frameCount + 1; }
		/// <summary>Stand-in only: the mouse wheel turns by that much (up is positive) on the next frame, its "Mouse ScrollWheel" axis.</summary>
		public static void SimulateMouseWheel(float amount) { wheel = amount; wheelFrame = Time.frameCount + 1; }
		/// <summary>Stand-in only: that finger touches the screen point (pixels) on the next frame (Began), or moves there (Moved, deltaPosition from its last placement); on frames without a placement it is Stationary.</summary>
		public static void SimulateTouch(int fingerId, Vector2 position)
		{
			fingers.RemoveAll(f => f.lifted < Time.frameCount);
			Finger finger = fingers.Find(f => f.id == fingerId && f.lifted == int.MaxValue);
			if (finger == null)
				fingers.Add(finger = new Finger { id = fingerId, began = Time.frameCount + 1, from = position });
			else if (finger.placed <= Time.frameCount)
				finger.from = finger.position;     // else moved again before the last placement showed
			finger.position = position;
			finger.placed = Time.frameCount + 1;
		}
		/// <summary>Stand-in only: that finger lifts on the next frame (at the earliest the one after its last placement): Ended there, gone after.</summary>
		public static void SimulateTouchEnd(int fingerId)
		{
			foreach (Finger f in fingers)
				if (f.id == fingerId && f.lifted == int.MaxValue) f.lifted = Math.Max(Time.frameCount, f.placed) + 1;
		}
		internal static void Reset() { mouse = Vector3.zero; pressFrame = releaseFrame = keyFrame = wheelFrame = -1; fingers.Clear(); }
		static Touch Shown(Finger f)
		{
			int now = Time.frameCount;
			TouchPhase phase = now == f.lifted ? TouchPhase.Ended : now == f.began ? TouchPhase.Began
				: now == f.placed && f.position != f.from ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { fingerId = f.id, position = f.position, deltaPosition = phase == TouchPhase.Moved ? f.position - f.from : Vector2.zero, phase = phase };
		}
		public static Touch[] touches { get { return fingers.Where(f => f.began <= Time.frameCount && Time.frameCount <= f.lifted).Select(Shown).ToArray(); } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index)
		{
			Touch[] all = touches;
			if (index < 0 || index >= all.Length) throw new ArgumentException("Index out of bounds.");
			return all[index];
		}
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static bool GetMouseButton(int button) { return button == 0 && pressFrame <= Time.frameCount && Time.frameCount < releaseFrame; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == pressFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == releaseFrame; }
		public static bool GetKey(KeyCode code) { return GetKeyDown(code); }
		public static bool GetKeyDown(KeyCode code) { return code == key && Time.frameCount == keyFrame; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" && Time.frameCount == wheelFrame ? wheel : 0; }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	// The movie "plays" and returns at once; the activity indicator shows nothing.
	public sealed class Handheld
	{
		public static bool PlayFullScreenMovie(string path) { return true; }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return true; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
		public static void Vibrate() { }
	}

	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen, iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen, iPhone5C, iPhone5S }
	public sealed class iPhoneSettings
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	// There is no Java VM here: calls do nothing and answer default values (null objects, null strings, zeros), but for
	// java/util/Locale: getDefault() and US stand for the machine's UI culture and en-US, and a locale's
	// getDisplayLanguage names its language in English (the name Java gives in Locale.US; "" for the root locale).
	public class AndroidJavaObject : IDisposable
	{
		readonly CultureInfo locale;
		public AndroidJavaObject(string className, params object[] args) { if (className == "java/util/Locale") locale = CultureInfo.InvariantCulture; }
		AndroidJavaObject(CultureInfo culture) { locale = culture; }
		object Locale(string member)
		{
			if (locale == null) return null;
			if (member == "getDefault") return new AndroidJavaObject(CultureInfo.CurrentUICulture);
			if (member == "US") return new AndroidJavaObject(new CultureInfo("en-US"));
			if (member != "getDisplayLanguage") return null;
			return locale.Equals(CultureInfo.InvariantCulture) ? "" : new CultureInfo(locale.TwoLetterISOLanguageName).EnglishName;
		}
		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Locale(methodName) is ReturnType r ? r : default(ReturnType); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Locale(methodName) is ReturnType r ? r : default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Locale(fieldName) is FieldType r ? r : default(FieldType); }
		public void Set<FieldType>(string fieldName, FieldType val) { }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

	// Reads file:// URLs at once and fetches others over HTTP in the background; isDone tells when it is there.
	public sealed class WWW : IDisposable
	{
		Task<byte[]> task;
		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				string path = url.Substring(7);
				task = File.Exists(path) ? Task.FromResult(File.ReadAllBytes(path)) : Task.FromException<byte[]>(new FileNotFoundException("Couldn't open file " + path));
			}
			else task = new HttpClient().GetByteArrayAsync(url);
		}
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public byte[] bytes { get { return isDone && task.Status == TaskStatus.RanToCompletion ? task.Result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public string error { get { return task.IsFaulted ? task.Exception.GetBaseException().Message : null; } }
		public void Dispose() { }
	}
}

// Unity 5's assertion namespace: one script imports it and calls nothing from it.
namespace UnityEngine.Assertions { internal static class Assert { } }
