/*
 * Camera for the skill tree that snaps its left edge to horizontal notch positions. When a scroll
 * ends, the notch nearest to the projected left edge is chosen, and scrollTranslate.x is rewritten
 * to land exactly on it. scrollMod is zeroed between scrolls and restored when the next scroll
 * starts. Zooming shifts the notches and pulls the camera back onto the current notch.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillTreeCam : Zoom {
	
	private List<float> horizontalNotchs_ = new List<float>();	
	public List<float> horizontalNotchs { 
		get { return horizontalNotchs_; }
	}

    private float tempScrollMod;
    private int nearLeftNotchIdx;

    protected override void Start()
    {		
		base.Start();

        GetComponent<InputController>().onStartScroll += onScrollStarted;
        GetComponent<InputController>().onEndScroll += onScrollEnded;
        onZoom += Zoom;

        // Remember the scroll modifier before the snap zeroes it, then run the snap once at start
        // so the camera begins on a notch.
        tempScrollMod = scrollMod;
        onScrollEnded();
	}

    private void onScrollStarted() 
    {
        scrollMod = tempScrollMod;
    }

    private void onScrollEnded()
    {
        float currentCamLeft = currentViewParam.left.Value;
        if (horizontalNotchs.Count > 0)
        {
            // When movement is mostly horizontal, the search direction follows the sign of x.
            // Otherwise the plain nearest notch is used.
            nearLeftNotchIdx = Utils.getNearestIdx(horizontalNotchs.ToArray(), currentCamLeft + scrollTranslate.x,
                Mathf.Abs(scrollTranslate.x) > Mathf.Abs(scrollTranslate.y) ? (scrollTranslate.x > 0 ? Utils.AttachMod.NearDesc : Utils.AttachMod.NearAsc) : Utils.AttachMod.Near, true);

            scrollTranslate.x = horizontalNotchs[nearLeftNotchIdx] - currentCamLeft;
        }
        scrollMod = 0;
    }

    public void resetNotchs() 
    {        
		for(int i = 1; i < horizontalNotchs.Count; i++) 
		{
			horizontalNotchs[i] = horizontalNotchs[0];
		}
        nearLeftNotchIdx = 0;
	}
	
	/// <summary>
	/// For diff 0.5 and aspect 2, dx is 1, so every notch after the first moves left by 2. A
	/// negative diff also moves the camera horizontally onto the current notch.
	/// </summary>
	public void Zoom(float diff, float zoom) 
	{
		float dx = diff * camera.aspect;
		for(int i = 1; i < horizontalNotchs.Count; i++) 
		{
			horizontalNotchs[i] -= dx*2; 
		}

        transform.Translate(diff < 0 ? horizontalNotchs[nearLeftNotchIdx] - currentViewParam.left.Value : 0, diff *-1, 0);
	}
}
