// Stand-in for the Unity engine: the serializer's rules (which fields it keeps, its defaults) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		/// <summary>
		/// Nested [Serializable] objects are filled and copied only 7 levels deep in this stub;
		/// Unity's serializer goes 10 levels deep before it stops.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine"; }

		// The fields Unity's serializer keeps: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fieldCache.TryGetValue(type, out found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsEngine(t); t = t.BaseType)
				list.InsertRange(0, t.GetFields(Declared).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					&& !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral && IsSerializable(f.FieldType)));
			return fieldCache[type] = list.ToArray();
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}
		static bool IsCustomClass(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsAbstract && !t.IsGenericType && !t.IsArray
				&& !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable && !IsEngine(t)
				&& !(t.Namespace ?? "").StartsWith("System") && !typeof(Object).IsAssignableFrom(t);
		}
		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && IsEngine(t)) return true;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSerializable(e);
			return IsCustomClass(t);
		}

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// What deserialization leaves in the serialized fields: "" for null strings, empty arrays and lists,
		// an instance of every [Serializable] class (to a depth of 7).
		internal static void Defaults(object target) { Defaults(target, 0); }
		static void Defaults(object target, int depth)
		{
			if (target == null || depth > MaxDepth) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object v = f.GetValue(target), nv = Fill(v, f.FieldType, depth);
				if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
			}
		}
		static object Fill(object v, Type t, int depth)
		{
			if (t == typeof(string)) return v ?? "";
			Type e = ElementType(t);
			if (e != null)
			{
				var list = (IList)(v ?? (t.IsArray ? Array.CreateInstance(e, 0) : New(t)));
				if (e == typeof(string) || IsCustomClass(e))
					for (int i = 0; i < list.Count; i++) list[i] = Fill(list[i], e, depth + 1);
				return list;
			}
			if (!IsCustomClass(t) || depth >= MaxDepth) return v;
			if (v == null) v = New(t);
			Defaults(v, depth + 1);
			return v;
		}

		// A copy of a serialized value: containers and [Serializable] objects anew, engine objects through remap.
		internal static object Copy(object v, Type t, Func<Object, Object> remap, int depth)
		{
			if (v == null) return null;
			if (v is Object) return remap((Object)v);
			// A [Serializable] struct is returned as it is, so an array, list or class object held
			// in one of its fields stays shared between the original and the copy. Unity's
			// Instantiate gives the copy its own.
			if (t.IsValueType || t == typeof(string)) return v;
			Type e = ElementType(t);
			if (e != null)
			{
				var src = (IList)v;
				IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)New(t);
				for (int i = 0; i < src.Count; i++)
				{
					object c = Copy(src[i], e, remap, depth + 1);
					if (t.IsArray) dst[i] = c; else dst.Add(c);
				}
				return dst;
			}
			if (depth >= MaxDepth) return null;
			object n = New(t);
			CopyFields(v, n, t, remap, depth + 1);
			return n;
		}
		internal static void CopyFields(object src, object dst, Type t, Func<Object, Object> remap, int depth)
		{
			foreach (FieldInfo f in Fields(t)) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, remap, depth));
		}

		// Engine components keep all their own state (Transform: its local pose; not the hierarchy).
		internal static void CopyEngine(Component src, Component dst, Func<Object, Object> remap)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Object) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (!IsEngine(t)) continue;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					object v = f.GetValue(src);
					f.SetValue(dst, v is Object ? remap((Object)v) : v);
				}
			}
		}

		// A script or engine class by name, searched in every loaded assembly (global namespace first).
		internal static Type FindType(string name)
		{
			Type t;
			if (typeCache.TryGetValue(name, out t) && t != null) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
			{
				try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
			});
			t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && x.Namespace == "UnityEngine")
				?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
			return typeCache[name] = t;
		}
		internal static bool IsNamed(Type t, string name) { return t.Name == name || t.FullName == name; }
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null)
			{
				Object copy = original.CloneObject();
				if (!Serializer.IsEngine(original.GetType()))
				{
					Serializer.CopyFields(original, copy, original.GetType(), o => o, 0);
					Serializer.Defaults(copy);
				}
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(srcGo, map);
			Func<Object, Object> remap = o => { Object m; return o != null && map.TryGetValue(o, out m) ? m : o; };
			foreach (var pair in map.ToArray())
			{
				var src = pair.Key as Component;
				if (src == null) continue;
				var dst = (Component)pair.Value;
				if (Serializer.IsEngine(src.GetType())) Serializer.CopyEngine(src, dst, remap);
				else
				{
					Serializer.CopyFields(src, dst, src.GetType(), remap, 0);
					Serializer.Defaults(dst);
				}
				if (src is Behaviour) ((Behaviour)dst).SetEnabledQuietly(((Behaviour)src).enabled);
			}
			root.name = srcGo.name + "(Clone)";
			if (position.HasValue) { root.t.lp = position.Value; root.t.lr = rotation.Value; }
			Frames.Refresh(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
			go.self = src.self;
			go.t.lp = src.t.lp; go.t.lr = src.t.lr; go.t.ls = src.t.ls;
			map[src] = go;
			map[src.t] = go.t;
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed) map[c] = go.Attach(c.GetType());
			foreach (Transform child in src.t.children)
			{
				if (child.go.destroyed) continue;
				GameObject cc = CopyTree(child.go, map);
				cc.t.parentT = go.t;
				go.t.children.Add(cc.t);
			}
			return go;
		}
	}
}
