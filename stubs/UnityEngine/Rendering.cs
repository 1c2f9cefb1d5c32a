// Stand-in for the Unity engine: cameras (orthographic screen/world math), renderers, materials, textures, meshes, GUI, Gizmos. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	// An orthographic camera over Screen.width x Screen.height: orthographicSize is half the view's height in world units.
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> registry = new List<Camera>();
		float aspectSet = -1;

		public float orthographicSize { get; set; } = 5;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return aspectSet > 0 ? aspectSet : pixelHeight > 0 ? pixelWidth / pixelHeight : 1; } set { aspectSet = value; } }
		public void ResetAspect() { aspectSet = -1; }
		public void Render() { }

		static IEnumerable<Camera> Live { get { return registry.Where(c => !c.destroyed && !c.go.isAsset && c.enabled && c.go.activeInHierarchy); } }
		public static Camera main { get { return Live.FirstOrDefault(c => c.go.CompareTag("MainCamera")); } }
		public static Camera mainCamera { get { return main; } }
		public static Camera current { get { return null; } }
		public static Camera[] allCameras { get { return Live.ToArray(); } }
		public static int allCamerasCount { get { return Live.Count(); } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// The orthographic mapping is always used, even when orthographic is false. Unity
			// projects through fieldOfView for a perspective camera.
			Vector3 local = new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		/// <summary>
		/// Rays start on the near plane and all run along forward, as for an orthographic camera. A
		/// perspective camera in Unity gives rays that spread out from its position.
		/// </summary>
		public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool instanced;
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// This is true whenever the renderer is enabled and its object is active. In Unity it is
		/// true only while some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && go.activeInHierarchy; } }
		// material gives this renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (!instanced && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>
		/// Only one material is kept. Setting an array keeps its first entry, and the getter gives
		/// at most one. Unity holds one material per submesh.
		/// </summary>
		public Material[] materials { get { return material == null ? new Material[0] : new[] { material }; } set { material = value.FirstOrDefault(); } }
		public Material[] sharedMaterials { get { return shared == null ? new Material[0] : new[] { shared }; } set { sharedMaterial = value.FirstOrDefault(); } }
		// The world box of the object's mesh (a point at the object's position without one).
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds m = f.sharedMesh.bounds;
				var b = new Bounds(transform.TransformPoint(m.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? m.min.x : m.max.x, (i & 2) == 0 ? m.min.y : m.max.y, (i & 4) == 0 ? m.min.z : m.max.z)));
				return b;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale { get; set; } = 2;
		public float velocityScale { get; set; }
	}
	public class ParticleRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// An unknown name creates and caches a new shader, so this never gives null. Unity's
			// Shader.Find returns null for a shader it cannot find.
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
		public int renderQueue { get; set; } = 2000;
	}

	// Holds the shader and the property values it is given.
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }
		/// <summary>
		/// The contents are ignored, which leaves shader null and no properties set. In Unity this
		/// constructor builds a shader from the source text.
		/// </summary>
		public Material(string contents) { }
		internal override void AfterCopy() { props = new Dictionary<string, object>(props); }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { props["_MainTex_ST_offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { props["_MainTex_ST_scale"] = value; } }
		T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

		/// <summary>
		/// This answers from the stored values plus _Color and _MainTex, not from the shader. Unity
		/// checks whether the shader declares the property.
		/// </summary>
		public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public Color GetColor(string propertyName) { return Get(propertyName, propertyName == "_Color" ? Color.white : new Color(0, 0, 0, 0)); }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetInt(string propertyName, int value) { props[propertyName] = (float)value; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetVector(string propertyName, Vector4 vector) { props[propertyName] = vector; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<string, object>(mat.props); }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGBA8 = 36 }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, RGB565 = 4, ARGB4444 = 5, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public int GetNativeTextureID() { return id; }
	}

	// Holds its pixels; LoadImage reads the size of a PNG or JPEG (the pixels stay blank); EncodeToPNG writes a real PNG.
	public class Texture2D : Texture
	{
		Color[] pixels;
		internal Texture2D() : this(0, 0) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); this.format = format; }
		internal override void AfterCopy() { if (pixels != null) pixels = (Color[])pixels.Clone(); }
		public TextureFormat format { get; private set; }
		/// <summary>
		/// This is always 1, and the constructor ignores its mipmap argument. Unity counts the mip
		/// levels of a texture made with mipmaps.
		/// </summary>
		public int mipmapCount { get { return 1; } }
		public bool Resize(int w, int h) { base.width = w; base.height = h; pixels = new Color[Math.Max(0, w * h)]; return true; }
		public bool Resize(int w, int h, TextureFormat f, bool mipmap) { format = f; return Resize(w, h); }
		/// <summary>
		/// Coordinates outside the texture give transparent black here. Unity clamps or repeats
		/// them according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return In(x, y) ? pixels[y * width + x] : new Color(); }
		public void SetPixel(int x, int y, Color color) { if (In(x, y)) pixels[y * width + x] = color; }
		bool In(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// The rectangle is filled with black instead of being copied from the active render
			// target, as Unity does.
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				Resize(BigEndian(data, 16), BigEndian(data, 20));
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
				if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
				{
					Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
					return true;
				}
			return false;
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Put(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			Put(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			Put(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		public void DiscardContents() { }
	}

	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Mesh() { }
		internal override void AfterCopy()
		{
			verts = (Vector3[])verts.Clone(); uv = (Vector2[])uv.Clone(); uv2 = (Vector2[])uv2.Clone(); normals = (Vector3[])normals.Clone();
			colors = (Color[])colors.Clone(); triangles = (int[])triangles.Clone();
		}
		// Setting the vertices recalculates the bounds, as in Unity.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return verts.Length; } }
		public void Clear() { verts = new Vector3[0]; uv = uv2 = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; triangles = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>
		/// Every normal is set to Vector3.back without looking at the triangles. Unity computes the
		/// normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = verts.Select(v => Vector3.back).ToArray(); }
		public void MarkDynamic() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool instanced;
		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
		// mesh gives this filter's own copy (a new mesh when there is none).
		public Mesh mesh
		{
			get
			{
				if (shared == null) { shared = new Mesh(); instanced = true; }
				else if (!instanced) { shared = Instantiate(shared); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public sealed class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		// Clicked on the frame the left button comes up with the mouse inside the rect (y down from the top).
		public static bool Button(Rect position, string text) { return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)); }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text) { return text; }
		/// <summary>
		/// value comes back unchanged even when the toggle is clicked. Unity's Toggle flips it on a
		/// click.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
