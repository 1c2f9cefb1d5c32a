// Stand-in for the Unity engine: Resources (assets of the Resources folder), TextAsset, and the prefab placeholder loader.
//
// Resources.Load(path) reads the folder named by GAME_RESOURCES_PATH, else <AppContext.BaseDirectory>/Resources
// (src/Resources, copied there by src/Game.csproj). Paths are case-insensitive and have no extension:
//   <path>.prefab   a prefab placeholder (below)                      -> GameObject: an asset, in no scene, its scripts
//                                                                        do not run; Instantiate puts a copy in the scene
//   <path>.asset    {"class": "X", "<member>": <value>, ...}         -> a ScriptableObject or engine object (AudioClip...)
//   <path>, <path>.txt .json .bytes .csv .xml .html .htm .yaml .fnt  -> TextAsset (text and bytes)
// A missing asset loads as null. Loaded assets are cached per file until UnloadAsset or Frames.Reset.
//
// Prefab placeholder (JSON): one object tree; every key but "components" values is optional.
//   { "name": "Dialog",                      the root defaults to the file name
//     "active": false, "tag": "MainCamera", "layer": "GUI" (or 8),
//     "position": [x, y, z], "rotation": [x, y, z] (euler degrees), "scale": [x, y, z]      (all local)
//     "components": [ { "class": "UIButton", "enabled": false, "<member>": <value>, ... }, ... ],
//     "children": [ <object>, ... ] }
// "class" names a script or engine class, searched in every loaded assembly (the game's, the stand-ins'); components a
// class requires ([RequireComponent]) are added when missing. The other keys are what the Inspector would set: the
// serialized fields of scripts (public or [SerializeField]) and the properties of engine objects
// (Camera.orthographicSize, BoxCollider.size, AudioClip.length...). Values are converted to the member's type:
//   numbers, strings, bools; enums by name ("A, B" for flags) or number; Vector2/3/4 [x, y(, z, w)];
//   Quaternion [x, y, z] (euler) or [x, y, z, w]; Color [r, g, b(, a)]; Rect [x, y, w, h]; LayerMask 5 or ["GUI"];
//   arrays and lists as JSON arrays; [Serializable] objects (and engine structs) as {"<field>": <value>, ...};
//   an object or component of this tree: {"ref": "Child/Sub"} ("" = the root): the member's type picks the
//     GameObject, the Transform or the first component of that type; or name it: {"ref": "Child/Sub", "component": "UIButton"};
//   another asset: {"asset": "GUI/Foo"} (a member of a component type gets that component of the prefab's root);
//   a blank engine object: {"blank": true} (of the member's type) or {"blank": "Texture2D", "width": 64}.
// What a placeholder leaves out is filled as Unity's serializer fills it: "" strings, empty arrays and lists,
// [Serializable] instances.
// Example, GUI/Dialogs/Menu_Notification.prefab:
//   { "components": [ { "class": "Menu_Notification", "okButton": { "ref": "OK", "component": "UIButton" } } ],
//     "children": [ { "name": "OK", "position": [0, -40, 0],
//                     "components": [ { "class": "UIButton", "methodToInvoke": "Close" } ] } ] }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { using (var r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string indexedRoot;
		static Dictionary<string, List<string>> index;
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		static string Root
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
				return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "Resources") : p;
			}
		}
		// Files by lower-case path without extension, prefabs first, then .asset, then data files.
		static List<string> Files(string path)
		{
			string root = Root;
			if (index == null || indexedRoot != root)
			{
				indexedRoot = root;
				index = new Dictionary<string, List<string>>();
				if (Directory.Exists(root))
					foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(Rank))
					{
						string ext = Path.GetExtension(f).ToLowerInvariant();
						if (ext != ".prefab" && ext != ".asset" && ext != "" && !textExtensions.Contains(ext)) continue;
						string key = Path.GetRelativePath(root, f).Replace('\\', '/');
						key = key.Substring(0, key.Length - ext.Length).ToLowerInvariant();
						if (!index.ContainsKey(key)) index[key] = new List<string>();
						index[key].Add(f);
					}
			}
			List<string> files;
			return index.TryGetValue((path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant(), out files) ? files : new List<string>();
		}
		static int Rank(string f) { string e = Path.GetExtension(f).ToLowerInvariant(); return e == ".prefab" ? 0 : e == ".asset" ? 1 : 2; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in Files(path))
			{
				Object o = LoadFile(file);
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
				if (o is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					Component c = ((GameObject)o).GetComponent(systemTypeInstance);
					if (c != null) return c;
				}
			}
			return null;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = (path ?? "").Trim('/').ToLowerInvariant();
			Files("");
			return index.Keys.Where(k => dir == "" || k.StartsWith(dir + "/")).OrderBy(k => k)
				.Select(k => Load(k, systemTypeInstance)).Where(o => o != null).ToArray();
		}
		public static void UnloadAsset(Object assetToUnload) { Forget(assetToUnload); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object LoadFile(string file)
		{
			Object o;
			if (cache.TryGetValue(file, out o) && Object.Alive(o)) return o;
			string name = Path.GetFileNameWithoutExtension(file), ext = Path.GetExtension(file).ToLowerInvariant();
			try
			{
				if (ext == ".prefab")
				{
					return Prefabs.Build(JObject.Parse(File.ReadAllText(file)), name, go => cache[file] = go);
				}
				if (ext == ".asset")
				{
					var j = JObject.Parse(File.ReadAllText(file));
					Type t = Serializer.FindType((string)j["class"]);
					if (t == null || !typeof(Object).IsAssignableFrom(t)) throw new InvalidDataException("no class " + j["class"]);
					o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
					o.name = name;
					cache[file] = o;
					Prefabs.Apply(o, j, null, file);
					return o;
				}
				return cache[file] = new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
				cache.Remove(file);
				return null;
			}
		}

		internal static IEnumerable<Object> Loaded() { return cache.Values.Where(Object.Alive).ToArray(); }
		internal static void Forget(Object o)
		{
			foreach (var key in cache.Where(p => ReferenceEquals(p.Value, o)).Select(p => p.Key).ToArray()) cache.Remove(key);
		}
		internal static void ResetCache() { cache.Clear(); index = null; }
	}

	// Builds GameObjects (assets) from prefab placeholders and fills members from JSON (format at the top of this file).
	internal static class Prefabs
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Build(JObject json, string name, Action<GameObject> register)
		{
			var fills = new List<KeyValuePair<object, JObject>>();
			GameObject root = Node(json, name, fills);
			register(root);
			foreach (var f in fills) Apply(f.Key, f.Value, root, name);
			return root;
		}

		static GameObject Node(JObject j, string name, List<KeyValuePair<object, JObject>> fills)
		{
			var go = new GameObject((string)j["name"] ?? name, true);
			if (j["active"] != null) go.self = (bool)j["active"];
			if (j["tag"] != null) go.tag = (string)j["tag"];
			if (j["layer"] != null) go.layer = j["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)j["layer"]) : (int)j["layer"];
			if (j["position"] != null) go.t.lp = (Vector3)Convert(j["position"], typeof(Vector3), null, name);
			if (j["rotation"] != null) go.t.lr = Quaternion.Euler((Vector3)Convert(j["rotation"], typeof(Vector3), null, name));
			if (j["scale"] != null) go.t.ls = (Vector3)Convert(j["scale"], typeof(Vector3), null, name);
			foreach (JObject cj in (j["components"] as JArray ?? new JArray()).OfType<JObject>())
			{
				Type t = Serializer.FindType((string)cj["class"] ?? "");
				if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogWarning("prefab " + name + ": no component class " + cj["class"]); continue; }
				Component c = t == typeof(Transform) ? go.t : go.Attach(t);
				foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
						if (need != null && go.GetComponent(need) == null) Serializer.Defaults(go.Attach(need));
				if (!Serializer.IsEngine(t)) Serializer.Defaults(c);
				if (c is Behaviour && cj["enabled"] != null) { ((Behaviour)c).SetEnabledQuietly((bool)cj["enabled"]); cj.Remove("enabled"); }
				fills.Add(new KeyValuePair<object, JObject>(c, cj));
			}
			foreach (JObject child in (j["children"] as JArray ?? new JArray()).OfType<JObject>())
			{
				GameObject c = Node(child, "GameObject", fills);
				c.t.parentT = go.t;
				go.t.children.Add(c.t);
			}
			return go;
		}

		// Sets the members named in the JSON object on target.
		internal static void Apply(object target, JObject j, GameObject root, string where)
		{
			foreach (JProperty p in j.Properties())
			{
				if (p.Name == "class" || p.Name == "blank") continue;
				Type type = target.GetType();
				FieldInfo f = Serializer.Fields(type).FirstOrDefault(x => x.Name == p.Name);
				PropertyInfo prop = null;
				if (f == null && (Serializer.IsEngine(type) || type.IsValueType))
				{
					for (Type t = type; t != null && f == null && prop == null; t = t.BaseType)
					{
						prop = t.GetProperty(p.Name, Any | BindingFlags.DeclaredOnly);
						if (prop != null && prop.GetSetMethod(true) == null) prop = null;
						if (prop == null && type.IsValueType) f = t.GetField(p.Name, Any | BindingFlags.DeclaredOnly);
					}
				}
				if (f == null && prop == null) { Debug.LogWarning("prefab " + where + ": " + type.Name + " has no member " + p.Name); continue; }
				object v = Convert(p.Value, f != null ? f.FieldType : prop.PropertyType, root, where);
				if (f != null) f.SetValue(target, v); else prop.SetValue(target, v);
			}
		}

		static float[] Floats(JToken t) { return t.Select(x => (float)x).ToArray(); }

		internal static object Convert(JToken tok, Type t, GameObject root, string where)
		{
			if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			var o = tok as JObject;
			if (o != null && o["ref"] != null)
			{
				Transform found = root == null ? null : root.t.Find((string)o["ref"]);
				if (found == null) { Debug.LogWarning("prefab " + where + ": no object " + o["ref"]); return null; }
				if (o["component"] != null) return found.go.GetComponent((string)o["component"]);
				return t == typeof(GameObject) || t == typeof(Object) ? found.go : (object)found.go.GetComponent(t);
			}
			if (o != null && o["asset"] != null)
			{
				Object a = Resources.Load((string)o["asset"], typeof(Component).IsAssignableFrom(t) || t.IsInterface ? typeof(GameObject) : t);
				return a is GameObject && t != typeof(GameObject) && t != typeof(Object) ? ((GameObject)a).GetComponent(t) : a;
			}
			if (o != null && o["blank"] != null)
			{
				Type bt = o["blank"].Type == JTokenType.String ? Serializer.FindType((string)o["blank"]) : t;
				var blank = (Object)Activator.CreateInstance(bt, true);
				Apply(blank, o, root, where);
				return blank;
			}
			if (t == typeof(string)) return (string)tok;
			if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
			if (t.IsPrimitive) return System.Convert.ChangeType(((JValue)tok).Value, t, CultureInfo.InvariantCulture);
			if (tok is JArray)
			{
				float[] v = t == typeof(LayerMask) || Serializer.ElementType(t) != null ? null : Floats(tok);
				if (t == typeof(Vector2)) return new Vector2(v[0], v[1]);
				if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
				if (t == typeof(Vector4)) return new Vector4(v[0], v[1], v.Length > 2 ? v[2] : 0, v.Length > 3 ? v[3] : 0);
				if (t == typeof(Quaternion)) return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]);
				if (t == typeof(Color)) return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1);
				if (t == typeof(Rect)) return new Rect(v[0], v[1], v[2], v[3]);
				if (t == typeof(LayerMask)) return (LayerMask)LayerMask.GetMask(tok.Select(x => (string)x).ToArray());
				Type e = Serializer.ElementType(t);
				if (e != null)
				{
					var items = tok.Select(x => Convert(x, e, root, where)).ToList();
					IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Serializer.New(t);
					for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
					return list;
				}
			}
			if (t == typeof(LayerMask)) return (LayerMask)(int)tok;
			if (o != null)
			{
				object v = Serializer.New(t);
				Serializer.Defaults(v);
				Apply(v, o, root, where);
				return v;
			}
			throw new InvalidDataException(where + ": cannot read " + tok + " as " + t.Name);
		}
	}
}
