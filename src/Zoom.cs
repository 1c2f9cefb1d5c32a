/*
 * Drives an orthographic camera's zoom and scrolling inside fixed world bounds and moves parallax
 * objects with it. Start takes the bounds from the renderers under the background object, or from
 * the camera's own view, subscribes to InputController zoom and double-click events, and may fit
 * the camera to the bounds. Input methods only queue a zoom delta in newZoom or a scroll amount in
 * the static scrollTranslate. Update consumes them, clamps size and position to the bounds,
 * repositions parallax objects and fires the callbacks.
 */
using UnityEngine;

public class Zoom : MonoBehaviour {

	public bool zoomIsEnable = false;
	public bool doubleClickZoomIsEnable = false;
	public bool scrollIsEnable = false;
	public bool resizeOnStart = true;
	public int minimumSize = 150;
	public GameObject mainBackground = null;
	public Camera GUICam = null;

	public float scrollMod = 5.0f;
	public float scrollSteps = 10;
	public float zoomMod = 0.05f;

	public ScrollSides scrollSides = ScrollSides.XY;

	/// <summary>
	/// A rectangle in world space: left and right are x coordinates, top and bottom are z
	/// coordinates. The fields are nullable so the bounds merge can tell an unset edge from a real
	/// one.
	/// </summary>
	public class ViewSize {
		public float? left;
		public float? right;
		public float? top;
		public float? bottom;
		
		public ViewSize(Camera cam) {
			// With orthographicSize 5 and aspect 1.6, height is 10 and width is 16, so a camera at
			// x=0, z=0 gives left -8, right 8, top 5 and bottom -5.
			float Height = cam.orthographicSize+cam.orthographicSize;
			float Width = Height * cam.aspect;
			
			top = cam.transform.position.z + cam.orthographicSize;
			bottom = cam.transform.position.z - cam.orthographicSize;
			left = cam.transform.position.x - Width/2;
			right = cam.transform.position.x + Width/2;
		}
		
		public ViewSize(GameObject obj) {
			getObjectViewWithChild(obj);
		}
		
		/// <summary>
		/// Returns the orthographic size whose view width matches this rectangle's width: a width
		/// of 16 at aspect 1.6 gives 5.
		/// </summary>
		public float getSize(float currentCamAspect) {
			return ((float)right-(float)left)/currentCamAspect/2;
		}

		public float getAspect() {
			return ((float)right-(float)left)/((float)top-(float)bottom);
		}
		
		/// <summary>
		/// Builds the union of the renderer bounds of obj and all its descendants. If none has a
		/// renderer, the edges stay null and the later (float) casts throw
		/// InvalidOperationException.
		/// </summary>
		private void getObjectViewWithChild(GameObject obj) {
			for(int i=0; i<obj.transform.childCount; i++) {
				getObjectViewWithChild(obj.transform.GetChild(i).gameObject);
			}
			if(obj.renderer != null) {
				left = left == null ? obj.renderer.bounds.min.x : Mathf.Min((float)left, obj.renderer.bounds.min.x);
				right = right == null ? obj.renderer.bounds.max.x : Mathf.Max((float)right, obj.renderer.bounds.max.x);
				top = top == null ? obj.renderer.bounds.max.z : Mathf.Max((float)top, obj.renderer.bounds.max.z);
				bottom = bottom == null ? obj.renderer.bounds.min.z : Mathf.Min((float)bottom, obj.renderer.bounds.min.z);
			}
		}

		public float Height {
			get {
				return Mathf.Abs((float)top - (float)bottom);
			}
		}

		public float Width {
			get {
				return Mathf.Abs((float)right - (float)left);
			}
		}
	}
	
	/// <summary>
	/// Holds a parallax object's base world position and that position's screen point. paralaxMod
	/// scales how far the screen point has drifted into a world offset.
	/// </summary>
	[System.Serializable]
	public class ParalaxObject {
		public GameObject paralaxObject = null;
		[HideInInspector]
		public Vector3 defaultWorldPosition;
		[HideInInspector]
		public Vector3 defaultScreenPosition;
		public float paralaxMod = 0;
		public bool movementAlong = false;
		public ScrollSides scrollSides = ScrollSides.XY;
		
		public ParalaxObject(GameObject paralaxObj, float mod, bool movementAlng = false, ScrollSides currentScrlSide = ScrollSides.XY) {
			paralaxObject = paralaxObj;
			paralaxMod = mod;
			movementAlong = movementAlng;
			scrollSides = currentScrlSide;
			
			setPositions();
		}
		
		public void setPositions() {
			defaultWorldPosition = paralaxObject.transform.position;
			defaultScreenPosition = GameObject.FindGameObjectWithTag("GUICamera").camera.WorldToScreenPoint(defaultWorldPosition);
		}
	}
	
	/// <summary>
	/// These fields are static, so pending scroll is shared by every Zoom instance.
	/// </summary>
	protected struct scrollTranslate {
		public static float x = 0;
		public static float y;
		public static float z;
	}
	
	public enum ScrollSides {
		X,
		Y,
		XY
	}

	/// <summary>
	/// The bounds the camera view is kept inside.
	/// </summary>
	protected ViewSize maxViewParam;

	protected ViewSize currentViewParam;
	public float maxSize {get; private set;}
	private Camera cam;
	private bool zoomChange = false;
	private bool scrollChange = false;
	protected float newZoom = 0;
	private float pixelsInUnityPoint;
	
	public System.Action<Zoom> onChange;
	public System.Action onDefaultResize;
	public System.Action<float, float> onScroll;
	public System.Action<float, float> onZoom;
	public System.Action onStart;
	
	public ParalaxObject[] objectsForParalax;
	
	protected virtual void Start () {
		cam = gameObject.GetComponent<Camera>();

		if(mainBackground == null) {
			mainBackground = GameObject.Find("Main_Background");
		}

		InputController inputCnt = cam.GetComponent<InputController>();
		if(inputCnt) {
			inputCnt.onZoom += changeZoom;
			inputCnt.onDoubleClick += doubleClickZoom;
		}

		pixelsInUnityPoint = Utils.pixelInUnityPoint(cam);

		if(mainBackground != null) {
			maxViewParam = new ViewSize(mainBackground);
		}

		else {
			maxViewParam = new ViewSize(cam);
		}

		if(resizeOnStart) {
			// Sets the size so the view width equals the bounds' width.
			cam.orthographicSize = maxViewParam.getSize(cam.aspect);											// Изменение дефолтного зума по max ограничению
			if(onDefaultResize != null) {
				onDefaultResize();
			}
		}

		maxSize = cam.orthographicSize;
		
		// The aspect is rounded to one decimal, so aspects from about 1.75 to 1.85 lower the
		// minimum size to 120.
		string camAspect = Camera.main.aspect.ToString("0.0");
		
		if(camAspect == "1.8") {
			minimumSize = 120;
		}
		
		currentViewParam = new ViewSize(cam);
		
		if(GUICam == null) {
			GUICam = GameObject.FindGameObjectWithTag("GUICamera").camera;
		}
		
		foreach(ParalaxObject go in objectsForParalax) {
			// A parallax factor of zero is replaced by the GUI camera's pixel-per-unit value.
			if(go.paralaxMod == 0) {
				go.paralaxMod = Utils.pixelInUnityPoint(GUICam);
			}
		}

		if(objectsForParalax != null) {														// Установление изначальных позиций объектов
			foreach(ParalaxObject pls in objectsForParalax) {
				pls.setPositions();
			}
		}

		if(onStart != null) {
			onStart();
		}
	}

	void Update() {

		// The old size is kept so the zoom delta reported later includes the clamping.
		float oldSize = cam.orthographicSize;

		if(zoomIsEnable && newZoom != 0) {
			cam.orthographicSize += newZoom;
			newZoom = 0;
			zoomChange = true;
		}

		if(scrollIsEnable) {
			// Each frame moves 1/scrollSteps of the remaining scroll. With scrollSteps 10 and 100
			// pending, the steps are 10, then 9, then 8.1, and so on. Each step is then scaled by
			// scrollMod*pixelsInUnityPoint, or by 1 when scrollMod is 0.
			if(scrollTranslate.x != 0 || scrollTranslate.y != 0) {
				float scrollPosX = scrollTranslate.x / scrollSteps;
				float scrollPosY = scrollTranslate.y / scrollSteps;

				scrollTranslate.x -= scrollPosX;
				scrollTranslate.y -= scrollPosY;

				scrollPosX *= scrollMod == 0 ? 1 : scrollMod * pixelsInUnityPoint;
				scrollPosY *= scrollMod == 0 ? 1 : scrollMod * pixelsInUnityPoint;

				translateCam(scrollPosX, scrollPosY);

				// Once both scaled steps fall below 0.001, the remaining scroll is dropped so the
				// easing ends.
				if(Mathf.Abs(scrollPosX) < 0.001 && Mathf.Abs(scrollPosY) < 0.001) {
					scrollTranslate.x = 0;
					scrollTranslate.y = 0;
				}

				scrollChange = true;
			}
		}

		if(zoomChange || scrollChange) {

			// The minimum size is clamped first, then the maximum, so the bounds win when the two
			// conflict.
			if(cam.orthographicSize < minimumSize) {
				cam.orthographicSize = minimumSize;
			}
			currentViewParam = new ViewSize(cam);

			if(currentViewParam.getSize(cam.aspect) > maxViewParam.getSize(cam.aspect)) {
				cam.orthographicSize = maxViewParam.getSize(cam.aspect);
				currentViewParam = new ViewSize(cam);
			}

			float leftCT = 0;
			
			// These are the offsets that push the view back inside the bounds. If both opposite
			// edges overflow, the second test's value replaces the first.
			if((float)currentViewParam.left < (float)maxViewParam.left) {
				leftCT = (float)maxViewParam.left - (float)currentViewParam.left;
			}
			
			if((float)currentViewParam.right > (float)maxViewParam.right) {
				leftCT = (float)maxViewParam.right - (float)currentViewParam.right;
			}
			
			float topCT = 0;
			
			if((float)currentViewParam.bottom < (float)maxViewParam.bottom) {
				topCT = (float)maxViewParam.bottom - (float)currentViewParam.bottom;
			}
			
			if((float)currentViewParam.top > (float)maxViewParam.top) {
				topCT = (float)maxViewParam.top - (float)currentViewParam.top;
			}

			if(leftCT != 0 || topCT != 0) {

				translateCam(leftCT, topCT);
			}

			CamChange();

			// The net size change this frame, after the clamps. onZoom receives it together with
			// the new size.
			float zoomPosT = cam.orthographicSize - oldSize;

			if(zoomPosT != 0 && onZoom != null) {
				onZoom(zoomPosT, cam.orthographicSize);
			}
			
			zoomChange = false;
			scrollChange = false;
		}
	}

	private void doubleClickZoom() {
		if(zoomIsEnable && doubleClickZoomIsEnable) {
			// Tweens the size to minimumSize over 0.5s, ignoring time scale. Each update calls
			// changeZoomAbsolute, which queues the delta for Update.
			iTween.ValueTo(gameObject, iTween.Hash("from", cam.orthographicSize, "to", minimumSize, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuart, "onupdate", "changeZoomAbsolute", "ignoretimescale", true));
		}
	}

	private void translateCam(float x, float y) {
		if(onScroll != null) {
			onScroll(x, y);
		}
		cam.transform.Translate(x, y, 0);
	}

	/// <summary>
	/// The input is subtracted, so queued scroll runs opposite to the input deltas. scrollSides
	/// limits which axes are queued.
	/// </summary>
	public void addScroll(float x = 0, float y = 0) {
		if(scrollSides == ScrollSides.X || scrollSides == ScrollSides.XY) {
			scrollTranslate.x -= x;
		}

		if(scrollSides == ScrollSides.Y || scrollSides == ScrollSides.XY) {
			scrollTranslate.y -= y;
		}
	}

	public virtual void changeZoom(float zoom) {
		newZoom = zoom * zoomMod;
	}

	/// <summary>
	/// Queues scroll that moves the camera toward world point (x, y on z) and adds to any scroll
	/// already pending. The amount is divided by mod because Update multiplies by it. With the
	/// camera at x=10, a target of 4 and mod 2, the queued x is -3, and it is applied as -0.6,
	/// -0.54, and so on, close to -6 in total. This method does not check scrollSides.
	/// </summary>
	public void addScrollAbsolute(float x = 0, float y = 0) {
		float mod = scrollMod == 0 ? 1 : scrollMod * pixelsInUnityPoint;
		scrollTranslate.x -= (cam.transform.position.x - x) / mod;
		scrollTranslate.y -= (cam.transform.position.z - y) / mod;
	}

	public void changeZoomAbsolute(float zoom) {
		// The delta to the target size only takes effect if zoomIsEnable.
		newZoom = zoom - cam.orthographicSize;
	}
	
	private void CamChange() {
		
		// Each object is offset by how far its base world point has moved on this camera's screen,
		// times paralaxMod, on world x and z only. The sign is flipped unless movementAlong is
		// set. A screen x of 380 against 400 with mod 0.5 gives -10, flipped to +10.
		foreach(ParalaxObject pp in objectsForParalax) {
			if(pp.paralaxObject != null) {									// Если объект в списке не существует будет выкидывать ошибку
				pp.paralaxObject.transform.position = pp.defaultWorldPosition + new Vector3(
					pp.scrollSides == ScrollSides.X || pp.scrollSides == ScrollSides.XY ? (cam.WorldToScreenPoint(pp.defaultWorldPosition).x - pp.defaultScreenPosition.x) * pp.paralaxMod : 0,
					0,
					pp.scrollSides == ScrollSides.Y || pp.scrollSides == ScrollSides.XY ? (cam.WorldToScreenPoint(pp.defaultWorldPosition).y - pp.defaultScreenPosition.y) * pp.paralaxMod : 0) * (float)(pp.movementAlong ? 1 : -1);
			}
		}
		
		if(onChange != null) {
			onChange(this);
		}
	}
	
	public void addNewParalaxObject(ParalaxObject paralaxObject) {
		
		// After the array grows, CamChange places the new object at once.
		System.Array.Resize(ref objectsForParalax, objectsForParalax.Length + 1);
		
		objectsForParalax[objectsForParalax.Length - 1] = paralaxObject;
		
		CamChange();
	}
	
	public void delParalaxObject(GameObject objInParalax) {
		
		int? selectedObj = null;
		
		for(int i=0; i<objectsForParalax.Length; i++) {
			if(objectsForParalax[i].paralaxObject == objInParalax) {
				selectedObj = i;
				break;
			}
		}
		
		if(selectedObj != null)  {
			// The match is swapped with the last entry and the array shrinks, so order is not
			// kept. Only the first match is removed, and nothing changes if there is no match.
			ParalaxObject temp = objectsForParalax[objectsForParalax.Length - 1];
			
			objectsForParalax[objectsForParalax.Length - 1] = objectsForParalax[(int)selectedObj];
			objectsForParalax[(int)selectedObj] = temp;
			
			System.Array.Resize(ref objectsForParalax, objectsForParalax.Length - 1);
		}
	}
	
	/// <summary>
	/// A null argument keeps that edge. The camera is only re-clamped on the next zoom or scroll
	/// change in Update.
	/// </summary>
	public void changeMaxViewParam(float? left, float? right, float? top, float? bottom) {
		if(left != null) {
			maxViewParam.left = left;
		}
		if(right != null) {
			maxViewParam.right = right;
		}
		if(top != null) {
			maxViewParam.top = top;
		}
		if(bottom != null) {
			maxViewParam.bottom = bottom;
		}
	}
	
	/// <summary>
	/// Update replaces this object on each change, so a reference kept by the caller does not
	/// update.
	/// </summary>
	public ViewSize getCurrentSize() {
		return currentViewParam;
	}

	/// <summary>
	/// The Rect's y is the bottom edge in world z.
	/// </summary>
	public Rect getMaxCamRect() {
		return new Rect((float)maxViewParam.left, (float)maxViewParam.bottom, maxViewParam.Width, maxViewParam.Height);
	}

	public float getSizeDiff() {
		// Half the size difference between the GUI camera and this camera.
		return (GUICam.orthographicSize - cam.orthographicSize)/2;
	}
}
