/*
 * Plays a screen transition on the camera named Main_Camera_Prod. Up to three recent frames are
 * captured at a quarter of the screen's width and height, and each is laid on a textured plane
 * over the camera view. The planes are tweened away one after another while the image is
 * desaturated and blurred, then restored. createScreenshot can be called ahead of time to collect
 * frames. executeEffect captures one more frame, builds the planes, disables the camera's
 * InputController and starts the tweens. The iTween callbacks, found by method name, finish the
 * run, remove the planes and invoke onEndEffect. Screenshots survive a run and are freed only by
 * DestroyAllScreenshots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TimewrapEffect : MonoBehaviour
{
	//------------------------------------------------------------------------
    // Constant Variables
    //------------------------------------------------------------------------ 	
	
	private const int maxScreenshotlayers = 3;
	private const float constAnimTime = 3.0f;
	private const float constMeshDelay = 0.25f;
	private const float blurAmount = 0.9f;
	private const int textureCompress = 4; // screenSize / textureCompress
	
	//------------------------------------------------------------------------
    // Static Variables
    //------------------------------------------------------------------------ 
	
	protected static TimewrapEffect instance_;
	
	//------------------------------------------------------------------------
    // Protected Variables
    //------------------------------------------------------------------------ 
	
	public Action onEndEffect;
	
	//------------------------------------------------------------------------
    // Private Variables
    //------------------------------------------------------------------------ 
	
	private float animationTime;
	private float meshesDelay;
	
	private Camera camera;
	private int screenWidth;
	private int screenHeight;
	
	private List<Texture2D> screenshotsList = new List<Texture2D>();
	private ArrayList meshesList = new ArrayList();
	
	//------------------------------------------------------------------------
    // Getters
    //------------------------------------------------------------------------	
	
	public static TimewrapEffect instance
	{
		// Created on first access as a new GameObject carrying this component; OnDestroy clears
		// the reference so the next access creates another one.
		get
		{
			if(instance_ == null)
			{
				GameObject go = new GameObject("TimewrapEffect");
				instance_ = go.AddComponent<TimewrapEffect>();
			}
			return instance_;
		}
	}
	
	//------------------------------------------------------------------------
    // MonoBehaviour overrides
    //------------------------------------------------------------------------
	
	void Awake()
	{
		// A GameObject named Main_Camera_Prod must exist when this component wakes.
		camera = GameObject.Find("Main_Camera_Prod").GetComponent<Camera>();
		
		screenWidth  = Screen.width;
		screenHeight = Screen.height;
		
		animationTime = constAnimTime;
		animationTime = animationTime * (constAnimTime / animationTime);
		
		meshesDelay = constMeshDelay;
	}
	
	void Update()
	{
		
	}
	
	//------------------------------------------------------------------------
    // Public Methods
    //------------------------------------------------------------------------
	
	public void createScreenshot()
	{		
		if(screenshotsList.Count <= maxScreenshotlayers)
		{
			// For example, a 1024x768 screen gives a 256x192 target.
			RenderTexture renderTexture = new RenderTexture(screenWidth / textureCompress, 
														    screenHeight / textureCompress, 
															24, 
															RenderTextureFormat.ARGB32);
			
			// Rendering the camera into the target and making it active lets ReadPixels copy the
			// frame into the texture; both are reset afterwards so the camera draws to the screen
			// again.
			camera.targetTexture = renderTexture;
			camera.Render();
					
			RenderTexture.active = renderTexture;
			Texture2D screenImage = new Texture2D(screenWidth / textureCompress, screenHeight / textureCompress, TextureFormat.RGB24, false);
			screenImage.name = "timewrapeffect_texture";
			
			screenImage.ReadPixels(new Rect(0, 0, (screenWidth/textureCompress), (screenHeight/textureCompress)), 0, 0, false);
			screenImage.Apply();
			
			RenderTexture.active = null;
			camera.targetTexture = null;
			
			Destroy(renderTexture);
			
			screenshotsList.Insert(0, screenImage);
			
			// After a fourth frame is inserted, the oldest one at index 3 is destroyed, so at most
			// three are kept.
			if(screenshotsList.Count >= maxScreenshotlayers + 1)
			{			
				DestroyImmediate(screenshotsList[maxScreenshotlayers]);
				screenshotsList.RemoveAt(maxScreenshotlayers);
			}
		}	
	}
	
	//------------------------------------------------------------------------
    // Internal Methods
    //------------------------------------------------------------------------
	
	private void createMeshes()
	{
		// Planes are built only when screenshots exist and no planes are left from a running
		// effect; effectEnded clears meshesList for the next run.
		if(screenshotsList.Count > 0 && meshesList.Count == 0)
		{
			for(int i = 1; i <= screenshotsList.Count; i++)
			{
		        Material currentMaterial = new Material(Shader.Find("Sprite/Vertex Colored, NoAlpha"));
			
				GameObject renderPlane = new GameObject("TimewrapMesh" + i);
		
				// We create meshes in very strange way. We create a new empty GO, then add MeshFilter and MeshRenderer components to it, then we create mesh and assign it to MeshFilter.mesh
				MeshRenderer meshRenderer	= renderPlane.AddComponent("MeshRenderer") as MeshRenderer;
				MeshFilter meshFilter		= renderPlane.AddComponent("MeshFilter") as MeshFilter;
								
				meshRenderer.castShadows = false;
				meshRenderer.receiveShadows = false;
				renderPlane.renderer.material = currentMaterial;
				
				Mesh mesh         = new Mesh();
		        mesh.name         = "Mesh_";
		        // These are the screen corners at the near clip plane in world space; their x and
		        // z are used and y is flattened to 0.01, so the plane lies in the XZ plane and
		        // covers the view.
		        Vector3 m0     = camera.ScreenToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
		        Vector3 m1     = camera.ScreenToWorldPoint(new Vector3(0 , screenHeight , camera.nearClipPlane));
		        Vector3 m2     = camera.ScreenToWorldPoint(new Vector3(screenWidth , screenHeight ,camera.nearClipPlane));
		        Vector3 m3     = camera.ScreenToWorldPoint(new Vector3(screenWidth , 0 , camera.nearClipPlane));
		        mesh.vertices     = new Vector3[] {new Vector3(m1.x , 0.01f , m1.z),
												   new Vector3(m0.x , 0.01f , m0.z), 
		                                           new Vector3(m3.x , 0.01f , m3.z), 
												   new Vector3(m2.x , 0.01f , m2.z)};
		        
		        mesh.uv           = new Vector2[] {new Vector2(0 , 1), 
		                                           new Vector2(0 , 0), 
		                                           new Vector2(1 , 0), 
		                                           new Vector2(1 , 1)};					
					
		        mesh.triangles    = new int[] { 0, 3, 1, 
		                                        3, 2, 1};
		
		        mesh.RecalculateNormals();
		        
		        meshFilter.mesh = mesh;
				
				// This is set before parenting, so it is a world position; each plane gets its own
				// height of 480 + i.
				renderPlane.transform.localPosition = new Vector3(0, 480 + i, 0);
				renderPlane.transform.parent = transform;
				
				// Plane i shows screenshot i-1, so plane 1 carries the newest frame.
				currentMaterial.mainTexture = screenshotsList[i-1];
				
				// Inserting at the front reverses the order, so meshesList starts with the plane
				// of the oldest frame, which executeEffect moves first.
				meshesList.Insert(0, renderPlane);
			}
		}
	}
	
	//------------------------------------------------------------------------
	
	public void executeEffect()
	{
		camera.GetComponent<InputController>().enabled = false;
		
		createScreenshot();
		createMeshes();
		
		MotionBlur bl = camera.gameObject.GetComponent<MotionBlur>();
		bl.blurAmount = 0.0f;
		bl.enabled = true;
			
		ColorCorrectionCurves col = camera.GetComponent<ColorCorrectionCurves>();
		col.enabled = true;
		
		// Each plane starts after a growing delay: 0.25 s for the first, then 0.6 to 0.75 s more
		// per plane. Three planes therefore start near 0.25, 0.93 and 1.6 s, and meshesDelay ends
		// near 2.3.
		foreach(GameObject mesh in meshesList)
		{			
			moveMesh(mesh, meshesDelay);
			meshesDelay += UnityEngine.Random.Range(0.6f, 0.75f);
		}
				
		// This phase takes 30% of meshesDelay plus animationTime and the return phase in
		// desaturateBlurEnded takes the other 70%; for 2.3 plus 3, that is about 1.6 s and 3.7 s.
		iTween.ValueTo(gameObject, iTween.Hash("from" ,1.0f, 
											   "to", 0.0f, 
											   "time", (meshesDelay + animationTime) * 0.3f, 
											   "easetype", iTween.EaseType.linear, 
											   "onupdate", "setSaturation"));
		
		iTween.ValueTo(gameObject, iTween.Hash("from" ,0.0f, 
											   "to", blurAmount, 
											   "time", (meshesDelay + animationTime) * 0.3f, 
											   "easetype", iTween.EaseType.linear, 
											   "onupdate", "setBlur", 
											   "oncomplete", "desaturateBlurEnded"));
	}
	
	//------------------------------------------------------------------------

	private void moveMesh(GameObject mesh, float delay)
	{
		// Each plane slides to x 750 at its own height and turns to 10 degrees about y over
		// animationTime, after its delay.
		Vector3 desiredPos = new Vector3(750, mesh.transform.position.y, 0);
		Vector3 desiredRot = new Vector3(0, 10, 0);
		
		iTween.MoveTo(mesh.gameObject, iTween.Hash("delay", delay, "position", desiredPos, "time" , animationTime, "easetype", iTween.EaseType.easeOutCubic));

		iTween.RotateTo(mesh.gameObject, iTween.Hash("delay", delay ,"rotation", desiredRot, "time", animationTime, "easetype", iTween.EaseType.easeOutCubic));
	}
	
	//------------------------------------------------------------------------

	private void desaturateBlurEnded()
	{
		// Started when the blur tween completes; only this saturation tween calls effectEnded.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, 
										   	   "to", 1.0f, 
											   "time", (meshesDelay + animationTime) * 0.7f, 
											   "easetype", iTween.EaseType.linear,
										 	   "onupdate", "setSaturation", 
										  	   "oncomplete", "effectEnded"));
		
		iTween.ValueTo(gameObject, iTween.Hash("from", blurAmount, 
											   "to", 0.0f, 
											   "time", (meshesDelay + animationTime) * 0.7f, 
											   "easetype", iTween.EaseType.linear, 
											   "onupdate", "setBlur"));
	}
	
	//------------------------------------------------------------------------
	
	private void setSaturation(float sat)
	{
		camera.GetComponent<ColorCorrectionCurves>().saturation = sat;
	}
	
	//------------------------------------------------------------------------
	
	private void setBlur(float blur)
	{
		camera.gameObject.GetComponent<MotionBlur>().blurAmount = blur;
	}
	
	//------------------------------------------------------------------------
	
	private void effectEnded()
	{
		// Turns the camera effects off, removes the planes, restores the delay and duration for
		// the next run, notifies the caller, and only then gives input back.
		camera.GetComponent<MotionBlur>().enabled = false;
		camera.GetComponent<ColorCorrectionCurves>().enabled = false;
		
		foreach(GameObject mesh in meshesList)
			Destroy(mesh);
		
		meshesList.Clear();
		
		meshesDelay = constMeshDelay;
		animationTime = constAnimTime;
		
		if(onEndEffect != null)
				onEndEffect();
		
		camera.GetComponent<InputController>().enabled = true;
	}
	
	//------------------------------------------------------------------------
	
	public void DestroyAllScreenshots()
	{
		// The screenshots are textures and must be destroyed explicitly; clearing the list alone
		// would not free them.
		for(int i = screenshotsList.Count - 1; i >= 0; i--)
			DestroyImmediate(screenshotsList[i]);
		
		screenshotsList.Clear();
	}
	
	//------------------------------------------------------------------------ 
	
	void OnDestroy()
	{
		screenshotsList = null;
		
		// Dropping the static reference makes the next instance access create a fresh object.
		instance_ = null;
	}
}
