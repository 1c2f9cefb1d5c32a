// Stand-in for the EZ GUI sprite and GUI kit: SpriteRoot, SpriteBase and the static Sprite (size, colour, plane, offset, hiding; nothing is drawn).
using UnityEngine;

/// <summary>
/// A quad of width x height on its plane, centred on its offset; its mesh carries that extent so
/// the renderer's bounds are the sprite's.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public abstract class SpriteRoot : MonoBehaviour
{
	public enum SPRITE_PLANE { XY, XZ }

	public float width;
	public float height;
	public Color color = Color.white;
	public SPRITE_PLANE plane = SPRITE_PLANE.XY;
	public Vector2 pixelDimensions;
	public bool autoResize = true;

	[SerializeField] protected Vector3 offset;
	[SerializeField] protected Vector2 lowerLeftPixel;
	[SerializeField] protected Rect uvRect = new Rect(0, 0, 1, 1);
	[SerializeField] Camera renderCamera;

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; UpdateCamera(); }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	/// <summary>The sprite's size in texture pixels.</summary>
	public Vector2 PixelSize { get { return pixelDimensions; } }

	public virtual void SetColor(Color c) { color = c; }

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
		UpdateBounds();
	}

	public void Setup(float w, float h) { SetSize(w, h); }

	public void SetPlane(SPRITE_PLANE p) { plane = p; UpdateBounds(); }

	public void SetOffset(Vector3 o) { offset = o; UpdateBounds(); }

	/// <summary>The centre of the sprite in local space: its offset from the object's origin.</summary>
	public Vector3 GetCenterPoint() { return offset; }

	public void SetPixelDimensions(int w, int h) { pixelDimensions = new Vector2(w, h); }

	public void SetPixelDimensions(Vector2 size) { pixelDimensions = size; }

	public void SetUVs(Rect uv) { uvRect = uv; }

	// UVs only map the texture, and nothing is drawn.
	public void UpdateUVs() { }

	/// <summary>Rebuilds the sprite's mesh from its fields (width, height set directly too).</summary>
	public void UpdateCamera() { UpdateBounds(); }

	public virtual void Hide(bool tf) { renderer.enabled = !tf; }

	/// <summary>Back to a blank sprite: no size, white, no offset.</summary>
	public virtual void Clear()
	{
		width = height = 0;
		color = Color.white;
		offset = Vector3.zero;
		pixelDimensions = lowerLeftPixel = Vector2.zero;
		uvRect = new Rect(0, 0, 1, 1);
		UpdateBounds();
	}

	public virtual void Copy(SpriteRoot s)
	{
		width = s.width;
		height = s.height;
		color = s.color;
		plane = s.plane;
		offset = s.offset;
		pixelDimensions = s.pixelDimensions;
		lowerLeftPixel = s.lowerLeftPixel;
		uvRect = s.uvRect;
		autoResize = s.autoResize;
		renderCamera = s.renderCamera;
		UpdateBounds();
	}

	protected virtual void Awake() { UpdateBounds(); }

	protected void UpdateBounds()
	{
		float w = width / 2, h = height / 2;
		Vector3 right = new Vector3(w, 0, 0), up = plane == SPRITE_PLANE.XY ? new Vector3(0, h, 0) : new Vector3(0, 0, h);
		GetComponent<MeshFilter>().mesh.vertices = new[] { offset - right - up, offset - right + up, offset + right + up, offset + right - up };
	}
}

public abstract class SpriteBase : SpriteRoot
{
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);
}

public class Sprite : SpriteBase
{
	public void SetLowerLeftPixel(Vector2 lowerLeft) { lowerLeftPixel = lowerLeft; }

	public void SetLowerLeftPixel(float x, float y) { lowerLeftPixel = new Vector2(x, y); }
}
