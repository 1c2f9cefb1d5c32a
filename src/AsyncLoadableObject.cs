using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the shared-material references of the PackedSprite children of a unit and raises
/// onMaterialsReady once every non-mock child has reported its texture loaded.
/// </summary>
public class AsyncLoadableObject : MonoBehaviour
{
	public event Action<AsyncLoadableObject> onMaterialsReady;
	public bool materialsReady { get; set; }

	List<Material> loadedMaterials_ = new List<Material>();

	void OnDestroy()
	{
		unloadAllLoadedMaterials();
	}

	int loadCounter_;
	
	/// <summary>
	/// Counts only direct non-mock PackedSprite children, the same set applyToAllSprites works on,
	/// so the countdown in materialHasLoaded reaches zero exactly once.
	/// </summary>
	void initLoadCounter()
	{
        List<PackedSprite> sprites = new List<PackedSprite>();

		loadCounter_ = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			PackedSprite sprite = transform.GetChild(i).GetComponent<PackedSprite>();
			if (sprite != null)
			{
				if (sprite.tag != Tag.Mock) 
					loadCounter_++;
			}
		}
	}

	/// <summary>
	/// Preloads textures for this units and returns texture count.
	/// </summary>
	public int preload(string[] order = null)
	{
		initLoadCounter();
		unloaded_ = false;
		return applyToAllSprites(preloadSprite, order);
	}

	private bool unloaded_;

	/// <summary>
	/// Unloads textures for this units and returns texture count.
	/// </summary>
	public int unload(string[] order = null)
	{
		// A second unload would release the same references again and drive the shared counts
		// below their true value.
		if (unloaded_)
		{
			Debug.LogError("Already unloaded!");
			return 0;
		}

		unloaded_ = true;
		loadedMaterials_.Clear();
		return applyToAllSprites(unloadSprite, order);
	}

	public int unloadAllLoadedMaterials()
	{
		int count = loadedMaterials_.Count;
		
		foreach(Material material in loadedMaterials_)
		{
			AsyncLoader.instance.unloadTexture(material);
		}
		
		loadedMaterials_.Clear();
		
		return count;
	}
	
	private void preloadSprite(PackedSprite sprite)
	{
		// The shared material is the one keyed in AsyncLoader's reference counts; a per-renderer
		// copy would be counted and replaced separately.
		Material material = sprite.renderer.sharedMaterial; // shared material - important!
		AsyncLoader.instance.loadTexture(material, materialHasLoaded);
	}
	
	void unloadSprite(PackedSprite sprite)
	{
		Material material = sprite.renderer.sharedMaterial; // shared material - important!
		AsyncLoader.instance.unloadTexture(material);
	}

	void materialHasLoaded(Material material)
	{
		loadedMaterials_.Add(material);
		// Sprites sharing one material still each call back, so the count drops once per sprite,
		// not once per material.
		loadCounter_--;
		
		if (loadCounter_ == 0)
		{
			materialsReady = true;
			
			if (onMaterialsReady != null)
				onMaterialsReady(this);
		}
	}

	/// <summary>
	/// Returns sprite's priority.
	/// </summary>
	int priority(PackedSprite sprite, string[] order)
	{
		// Sprites not named in order get 100, so they go after the listed ones; OrderBy is stable,
		// so they keep child order among themselves.
		int index = Array.FindIndex(order, x => x == sprite.name);
		
		if (index == -1)
			index = 100;
			
		return index;
	}

	/// <summary>
	/// Apply function to all PackedSprites. If order is defined, apply it in defined order. Returns count of processed sprites (excludes mock sprites).
	/// </summary>
	int applyToAllSprites(Action<PackedSprite> method, string[] order = null)
	{
		List<PackedSprite> sprites = new List<PackedSprite>();
		
		for (int i = 0; i < transform.childCount; i++)
		{
			PackedSprite sprite = transform.GetChild(i).GetComponent<PackedSprite>();
			if (sprite != null)
				sprites.Add(sprite);
		}
		
		// With no order, sprites are processed in child index order.
		if (order != null) sprites = sprites.OrderBy(x => priority(x, order)).ToList();

		int count = 0;
		
		foreach (PackedSprite sprite in sprites)
		{
			if (sprite.tag != Tag.Mock)
			{
				method(sprite);
				count++;
			}
		}

		return count;
	}
}
