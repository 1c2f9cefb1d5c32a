/*
 * Shows one achievement in a window that slides in from past the top of the GUI camera view, stays
 * for a while, slides back, and then invokes onAchieveShowed. showAchieve has the MaterialLoader
 * load the window's material and runs asynthShow from its onLoad event, or calls asynthShow at
 * once when the material is already loaded. asynthShow fills in the name, souls count and icon,
 * then starts a chain of iTween moves whose completion callbacks are found by method name.
 * CloseAchieve unloads the material, so the next showAchieve loads it again.
 */
using System;
using UnityEngine;

public class GUI_AchieveWindow : MonoBehaviour
{	
	//------------------------------------------------------------------------
    // Protected Variables
    //------------------------------------------------------------------------	
	
	public float createTime = 1.0f;
	public float showTime = 5.0f;
	public float removeTime = 0.5f;
	
	public Action onAchieveShowed;
	
	//------------------------------------------------------------------------
    // Private Variables
    //------------------------------------------------------------------------
	
	private float windowHeight_ = 0.0f;
	private bool isSetDefPosition = false;
	private Achievements.Achievement achieve = null;
	
	private bool materialIsLoaded = false;
		
	//------------------------------------------------------------------------
    // Getters
    //------------------------------------------------------------------------
	
	private float windowHeight
	{
		get
		{
			// Zero marks the height as not yet read; it is taken from the PackedSprite on first
			// use and cached.
			if(windowHeight_ == 0.0f)
			{ 
				windowHeight_ = GetComponent<PackedSprite>().height;
			}
			return windowHeight_;
		}
	}
	
	//------------------------------------------------------------------------
    // Internal Methods
    //------------------------------------------------------------------------
	
	private void SetDefaultPosition()
	{
		Camera guiCamera = GameObject.FindGameObjectWithTag("GUICamera").camera;
		// Falls back to the main camera when the tagged object has no camera component.
		if(guiCamera == null)
			guiCamera = Camera.main	;
		Zoom.ViewSize viewSize = new Zoom.ViewSize(guiCamera);
		
		float cameraTop = viewSize.top.Value;
		float cameraX = guiCamera.transform.position.x;
		
		// Centres the window horizontally on the camera and places it half a window height past
		// cameraTop along z, so the later move of one height along negative z brings it into view.
		transform.position = new Vector3(cameraX, transform.position.y, cameraTop + windowHeight*0.5f);
	}
	
	//------------------------------------------------------------------------
    // Public Methods
    //------------------------------------------------------------------------
					
	public void showAchieve(Achievements.Achievement currentAchieve)
	{	
		this.achieve = currentAchieve;
		if(!materialIsLoaded)
		{
			MaterialLoader matLoader = GetComponent<MaterialLoader>();
			if(matLoader!=null)
			{
				// Removing before adding keeps a single subscription when showAchieve is called
				// again before loading finishes.
				matLoader.onLoad -= asynthShow;
				matLoader.onLoad += asynthShow;
				matLoader.load();
			}
		}
		else
		{
			asynthShow();
		}
	}
	
	//------------------------------------------------------------------------	
	
	public void CloseAchieve()
	{
		MaterialLoader matLoader = GetComponent<MaterialLoader>();
		if(matLoader!=null)
		{
			matLoader.unload();
		}
		materialIsLoaded = false;
	}
	
	//------------------------------------------------------------------------
	
	public void asynthShow()
	{
		materialIsLoaded = true;
		// Only the first show computes the start position; later shows rely on the slide-out
		// returning the window to that spot, since it moves by minus one height and then plus one
		// height.
		if(!isSetDefPosition)
		{
			SetDefaultPosition();
			isSetDefPosition = true;
		}
		
		LocalText txtLable = GetComponent<LocalText>();
		if(txtLable)
		{
			txtLable.template = achieve.getName();
			txtLable.Translate(string.Empty);
		}
		
		GameObject SoulsCount = Utils.getFirstGameObjectInChilds(gameObject, "SoulsCount");
		if(SoulsCount != null)
		{
			SoulsCount.GetComponent<SpriteText>().Text = achieve.award_souls.ToString();
		}
		
		Achievements.instance.setAchievementIcon(achieve.ident
			                                    , Utils.getFirstGameObjectInChilds(gameObject, "Icon")
			                                    , Achievements.instance.achieveIcon, null);
		
		iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, windowHeight*(-1.0f)),
		                                      "time", createTime,
		                                      "oncomplete", "onCreateComplete",
		                                      "ignoretimescale", true));
	}
	
	private void onCreateComplete()
	{
		// A zero move over showTime serves only as a timer that keeps the window in view until
		// onShowComplete runs.
		iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, 0),
		                                      "time", showTime,
		                                      "oncomplete", "onShowComplete",
		                                      "ignoretimescale", true));
	}
	
	private void onShowComplete()
	{
		iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, windowHeight),
		                                      "time", removeTime,
		                                      "oncomplete", "onRemoveComplete",
		                                      "ignoretimescale", true));
	}
	
	private void onRemoveComplete()
	{
		// Fires after the window has moved back by its full height.
		if(onAchieveShowed != null) onAchieveShowed();
	}
}
