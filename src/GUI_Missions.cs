/*
 * Sets up the mission map. On Start it shows each level's earned stars and enables a level only if
 * the previous level found under this transform has at least one star; the first found is always
 * enabled. On the first Update it subscribes to the main camera's Zoom, so all child icons rescale
 * with the orthographic size.
 */
using Hashtable=System.Collections.Hashtable;

using UnityEngine;
using JsonFx.Json;
using System.Collections;


public class GUI_Missions : MonoBehaviour
{
	
	const string library = "ObjectLibrary";
	private bool firstUpdate = true;
	
	public float iconScaleMod = 0.5f;
	
	void Start()
	{
		Transform levelTransform = null;
		int? stars = null;
		bool enable = true;
		foreach (GameObjectsLibrary.LevelMeta meta in TheGame.instance.objectsLibrary.levels)
		{
			levelTransform = transform.FindChild(meta.levelName);
			if (levelTransform != null) 
			{
					stars = StatisticsController.instance.levelStars(meta.levelName, 0);
					for (int i = 1; i <= 3; i++)
						levelTransform.FindChild("Icons").FindChild("Star_"+i).gameObject.SetActive(stars.HasValue && i <= stars.Value);

					levelTransform.gameObject.SetActive(enable);
					// A null or zero star count disables the next level found; levels missing from
					// this transform leave the flag unchanged.
					enable = stars.HasValue && stars.Value > 0 ;
				
			}
		}
	}
	
	void Update()
	{
		if (firstUpdate)
		{
			Camera.main.GetComponent<Zoom>().onZoom += zoomChange;
			// Applies the current size once at subscription.
			zoomChange(0, Camera.main.orthographicSize);
			firstUpdate = false;
		}
	}
	
	void zoomChange(float diff, float newSize)
	{
		// Size 200 gives scale 1; with iconScaleMod 0.5, size 400 gives 1.5 and size 0 gives 0.5.
		// Y stays 1.
		float newScale = (newSize - 200f) * iconScaleMod / 200f + 1f;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).localScale = new Vector3(newScale, 1f, newScale);
		}
	}
	
}
