using UnityEngine;
using System;

/// <summary>

/// This script is applied to the Fader prefab, and it will fade the screen in (to black) or out (from black)

/// by calling a public method. It will execute

/// the callback when the fade is completed.

/// </summary>

public class Fader : MonoBehaviour
{
	// Path to the fader prefab.

	private const string pathToFader = "Fader";


	// Name of the camera controlling this object.

	private const string camName = "GUI_Camera";


	// Time it takes in seconds for screen to fade out.

	private const float fadeOutTime = 2.5f;
	
	public System.Action<object> onComplete;
	public object onCompleteParameter;


	private BoxCollider collider_;
	
	private BoxCollider collider
	{
		get
		{
			// Created lazily and disabled at once, so an idle fader does not block input until
			// FadeIn asks for it.
			if (collider_ == null)
			{
				collider_ = gameObject.AddComponent<BoxCollider>();
				collider.enabled = false;
			}

			return collider_;
		}
	}
	
	Color currentColor_ = Color.black;
	
	private static Fader instance_;
	public static Fader instance
	{
		get
		{
			// search for an object that already has the script attached
			if (instance_ == null)
			{
				// find object
				GameObject obj = GameObject.Find(pathToFader);

				if (obj == null)
				{
					// need to instantiate the GUI
					instance_ = ((GameObject)Instantiate(Resources.Load(pathToFader) as GameObject)).GetComponent<Fader>();
				}
				else
				{
					instance_ = obj.GetComponent<Fader>();
				}
			}
			return instance_;
		}
	}
	
	Camera cam
	{
		get
		{
			GameObject guiCamera = GameObject.FindGameObjectWithTag("GUICamera");
			// Falls back to Camera.main without the GUICamera tag; if both are missing, Awake
			// builds no mesh.
			return (guiCamera == null) ? Camera.main : guiCamera.camera;
		}
	}
	/// <summary>

	/// Awake.

	/// Initializes the mesh and fills it with a mesh to cover the screen of the camera as well as some data.

	/// Also sizes the collider to the mesh.

	/// </summary>

	void Awake()
	{
		if (cam == null)
		{
			return;
		}

		Zoom.ViewSize viewSize = new Zoom.ViewSize(cam);

		// Half-extents of the view, e.g. left -8 and right 8 give 8, so the quad spans -8..8.
		float screenWidth = Mathf.Abs((viewSize.right.Value - viewSize.left.Value) / 2.0f);
        float screenHeight = Mathf.Abs((viewSize.top.Value - viewSize.bottom.Value) / 2.0f);

		
		Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		// The quad lies in the XZ plane; setPosition puts it one unit below the camera on Y.
		mesh.vertices = new Vector3[] 
		{
			new Vector3(screenWidth * -1.0f, 0.0f, screenHeight * -1.0f),
			new Vector3(screenWidth * -1.0f, 0.0f, screenHeight),
			new Vector3(screenWidth, 0.0f, screenHeight),
			new Vector3(screenWidth, 0.0f, screenHeight * -1.0f),
		};
		mesh.uv = new Vector2[] 
		{
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(1, 0),
		};
		mesh.colors = new Color[] 
		{
			Color.black,
			Color.black,
			Color.black,
			Color.black,
		};
		// Two triangles, 0-1-2 and 0-2-3, cover the quad.
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3};
		
		// Flat on Y to match the quad, sized to the mesh so it covers the view.
		collider.size = new Vector3(mesh.bounds.size.x, 0.0f, mesh.bounds.size.z);
	}

	/// <summary>

	/// Start this instance.

	/// </summary>

	void Start() 
	{
	}

	public void UpdateCamPosition()
	{
		setPosition(cam);
	}


	/// <summary>

	/// Fades the in.

	/// Updates position before fading from the current alpha to the given intensity within

	/// a specified time and using a specific easing algorithm.
	/// activateCollider - use this to toggle the collider off and on. Default Preset to off. It's an important value
	///     to get right if you are using FadeIn/FadeOut to put things up or down.
	/// </summary>

	/// <param name='fadePeriod'>

	/// Fade period.

	/// </param>

	public void FadeIn(float fadePeriod, float fadeIntensity = 1.0f, iTween.EaseType ease = iTween.EaseType.linear, bool activateCollider = false)
	{
		UpdateCamPosition(); // update position

		// Stops any running fade so its oncomplete cannot fire late.
		iTween.Stop (this.gameObject);
		
		if (fadePeriod > 0.0f)
		{
			// The onupdate and oncomplete targets are looked up by method name, so renaming those
			// methods breaks the fade. The fade ignores timescale, so it still runs while the game
			// is paused.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", currentColor_.a, 
			                                            "to", fadeIntensity, 
			                                            "time", fadePeriod, 
			                                            "easetype", ease,
                                                        "onupdate", "setAlpha",
                                                        "oncomplete", "onCompleteInternal",
                                                        "ignoretimescale", true));
		}
		else
		{
			// A zero or negative period applies at once and calls the callback right away, before
			// the collider is updated.
			setAlpha(fadeIntensity);
			onCompleteInternal();
		}

		// enabled or disable the collider.
		collider.enabled = activateCollider;
	}

	/// <summary>

	/// Fades the out.

	/// Updates position before fading from the current alpha to transparent within

	/// a specific time using a linear easing animation.

	/// </summary>

	/// <param name='fadePeriod'>

	/// Fade period.

	/// </param>

	public void FadeOut(float fadePeriod = 1.0f)
	{
		UpdateCamPosition(); // update position

		iTween.Stop (this.gameObject);
		
		if (fadePeriod > 0.0f)
		{
			iTween.ValueTo(this.gameObject, iTween.Hash("from", currentColor_.a, 
			                                            "to", 0.0f, 
			                                            "time", fadePeriod, 
			                                            "easetype", "linear",
                                                        "onupdate", "setAlpha",
                                                        "oncomplete", "onCompleteInternal",
                                                        "ignoretimescale", true));
		}
		else
		{
			setAlpha(0.0f);
			onCompleteInternal();
		}

		// disable the collider.
		collider.enabled = false; 
	}

	private void setAlpha(float newAlpha)
	{
		currentColor_.a = newAlpha;
		// Only alpha changes; RGB stays black.
		renderer.material.SetColor("_Color", currentColor_);
	}

	protected void onCompleteInternal()
	{
		if(onComplete != null)
			onComplete(onCompleteParameter);
	}
	
	/// <summary>

	/// Sets the position.

	/// </summary>

	/// <param name='cam'>

	/// Cam.

	/// </param>

	private void setPosition(Camera cam)
	{
		if (cam != null)
		{
			transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y - 1, cam.transform.position.z);
		}
	}

	#region HasInstance mapping

	/// <summary>

	/// Create this instance.

	/// </summary>

	public void Create()
	{
	}

	#endregion

}
