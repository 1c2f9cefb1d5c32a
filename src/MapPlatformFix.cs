/*
 * Resets each Sprite reached from this transform to clamped wrapping and a full 1024 by 1024 pixel
 * area, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class MapPlatformFix : MonoBehaviour {
	static System.Action<Transform> fixSprite = delegate(Transform obj) {
				Sprite	sprite	= obj.GetComponent<Sprite>();
				if (sprite != null) {
					// Reached through sharedMaterial, so the wrap change affects every object
					// using this texture.
					Texture	texture	= sprite.renderer.sharedMaterial.mainTexture;
					
					texture.wrapMode	= TextureWrapMode.Clamp;
					
					sprite.autoResize	= false;
					sprite.SetLowerLeftPixel(Vector2.zero);
					sprite.SetPixelDimensions(1024, 1024);
					sprite.UpdateUVs();
					sprite.SetUVs(new Rect(0, 0, 1, 1));
					sprite.UpdateCamera();
				}
			};

	public void FixSprites ()
	{
		Utils.applyToAllObjectsRecursively (this.transform, fixSprite);
	}
}
