// Stand-in for the EZ GUI sprite and GUI kit: SpriteRoot, SpriteBase and the static Sprite (size, colour, plane, offset, hiding; nothing is drawn).
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public enum SPRITE_PLANE { XY, XZ }

	public float width;
	public float height;
	public Color color = Color.white;
	public SPRITE_PLANE plane = SPRITE_PLANE.XY;
	public Vector2 pixelDimensions;
	public bool autoResize = true;

	protected Vector3 offset;
	protected Vector2 lowerLeftPixel;
	protected Rect uvRect = new Rect(0, 0, 1, 1);
	protected bool hidden;
	Camera renderCamera;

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

	// UVs and the camera's pixel mapping only shape the drawn mesh, and nothing is drawn.
	public void UpdateUVs() { }

	public void UpdateCamera() { }

	public virtual void Hide(bool tf)
	{
		hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	/// <summary>Back to a blank sprite: no size, white, no offset, shown.</summary>
	public virtual void Clear()
	{
		width = height = 0;
		color = Color.white;
		offset = Vector3.zero;
		pixelDimensions = lowerLeftPixel = Vector2.zero;
		uvRect = new Rect(0, 0, 1, 1);
		if (hidden)
			Hide(false);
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

	protected virtual void Start() { UpdateBounds(); }

	/// <summary>Gives the object's renderer the sprite's extent, as the sprite's mesh would.</summary>
	protected void UpdateBounds()
	{
		if (renderer == null)
			return;
		Vector3 size = plane == SPRITE_PLANE.XY ? new Vector3(width, height, 0) : new Vector3(width, 0, height);
		renderer.bounds = new Bounds(transform.position + offset, size);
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
