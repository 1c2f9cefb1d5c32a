// Stand-in for the Unity engine: Object (lifetime, destroyed == null, Instantiate, Destroy, Find), ScriptableObject, attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !Alive(this); }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xa = Alive(x), ya = Alive(y);
			return xa && ya ? ReferenceEquals(x, y) : xa == ya;
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return Alive(exists); }

		// Called on a fresh memberwise copy made by Instantiate (engine objects copy their own buffers here).
		internal virtual void AfterCopy() { }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

		internal Object CloneObject()
		{
			var copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			copy.destroyed = false;
			copy.name = name + "(Clone)";
			copy.AfterCopy();
			return copy;
		}

		// Destroy takes effect at the end of the frame (at once when called outside a frame, e.g. from a test).
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Frames.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { Frames.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so an asset is destroyed either way. Unity
		/// refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Frames.DestroyNow(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// The root of the object's hierarchy is marked as kept, even when a child is passed.
			// Unity's DontDestroyOnLoad only works on root GameObjects or on components of them,
			// and it warns instead of acting for a child.
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		// Components (or GameObjects) of that type on active scene objects, in an array of that type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Frames.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			var typed = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(typed);
			return typed;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// Also inactive scene objects and the loaded assets.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			IEnumerable<GameObject> all = Frames.objects.ToArray();
			foreach (Object asset in Resources.Loaded())
			{
				if (asset is GameObject) all = all.Concat(((GameObject)asset).transform.Tree().Select(t => t.gameObject));
				else if (type.IsInstanceOfType(asset)) found.Add(asset);
			}
			foreach (GameObject go in all)
			{
				if (go.destroyed) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.Defaults(o);
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
	/// <summary>
	/// min and max are dropped in this stub. Unity's RangeAttribute keeps them as public fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
