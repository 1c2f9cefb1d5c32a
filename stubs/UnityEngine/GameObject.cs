// Stand-in for the Unity engine: GameObject (components, active state, tags, layers, scene look-ups, messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A GameObject keeps its components with its Transform first, and it registers with
	/// Frames.objects unless it is a prefab asset. Activation and AddComponent go through
	/// Frames.Refresh for Awake, OnEnable and OnDisable, and the message methods call scripts
	/// through Messages.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform t;
		internal bool self = true;      // activeSelf
		internal bool isAsset;          // part of a loaded prefab: in no scene, its scripts do not run
		internal bool dontDestroy;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components) AddComponent(type);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			t = new Transform();
			t.go = this;
			this.components.Add(t);
			if (!asset) Frames.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return t; } }
		/// <summary>
		/// Any non-empty tag is accepted and null or empty becomes Untagged, unlike Unity, which
		/// rejects a tag not defined in the project; CompareTag and the tag searches likewise only
		/// compare strings.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		public bool CompareTag(string tag) { return tagName == tag; }
		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (self == value || destroyed) return;
			self = value;
			Frames.Refresh(this);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform c in t.Tree()) c.gameObject.self = state;
			Frames.Refresh(this);
		}

		// Component shortcuts of Unity 4.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Component AddComponent(Type componentType)
		{
			if (destroyed || componentType == null) return null;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + componentType.Name + " to " + name);
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = Attach(componentType);
			Serializer.Defaults(c);
			if (!isAsset) Frames.Refresh(this);
			return c;
		}
		public Component AddComponent(string className)
		{
			Type type = Serializer.FindType(className);
			if (type == null) { Debug.LogError("AddComponent: no script class named " + className); return null; }
			return AddComponent(type);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Creates the component and attaches it without any message.
		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Camera) Camera.registry.Add((Camera)c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => Serializer.IsNamed(c.GetType(), type)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (Transform c in t.Tree())
				if (c.gameObject.activeInHierarchy) { Component found = c.gameObject.GetComponent(type); if (found != null) return found; }
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return t.Tree().Where(c => includeInactive || c.gameObject.activeInHierarchy).SelectMany(c => c.gameObject.GetComponents(type)).ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform p = t; p != null; p = p.parent)
				if (p.gameObject.activeInHierarchy) { Component c = p.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
			return default(T);
		}

		// Messages go to every script of an active object, enabled or not.
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform c in t.Tree().ToArray()) any |= c.gameObject.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform p = t; p != null; p = p.parent) any |= p.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value)
		{
			if (destroyed || isAsset || !activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				Messages.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return any;
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Frames.objects.ToArray())
			{
				if (go.destroyed || go.name != parts[0] || (rooted && go.t.parent != null)) continue;
				GameObject found = parts.Length == 1 ? go : go.t.Find(parts[1]) != null ? go.t.Find(parts[1]).gameObject : null;
				if (found != null && found.activeInHierarchy) return found;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Frames.objects.Where(go => !go.destroyed && go.tagName == tag && go.activeInHierarchy).ToArray();
		}
		/// <summary>
		/// Only a MeshFilter and a MeshRenderer are added, with no mesh and no collider, unlike
		/// Unity, which also gives the primitive its mesh and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
