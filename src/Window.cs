/*
 * A base MonoBehaviour for GUI windows that shows and hides itself with a configurable animation
 * and reports when each transition ends. Show and Hide set isShown, run the tween chosen by the
 * matching AnimateParameters, and then ask TheGame to invoke activeMenu or disableMenu by name
 * after the delay plus the animation time; those fire onShowed or onClosed, and disableMenu also
 * deactivates the object. Awake records the starting position for TopMoveOutShow, and Start gives
 * modal windows large trigger colliders. Create loads a prefab from Resources and hides it at
 * once.
 */
using System;
using UnityEngine;

public class Window : MonoBehaviour
{
	/// <summary>
	/// Settings for one transition; withDelay feeds both the tween's delay and the wait before the
	/// end callback, sound is played only by Show, and useOriginalPosition is read only by
	/// TopMoveOutShow.
	/// </summary>
	[Serializable]
	public class AnimateParameters
	{
		public AnimateType type = AnimateType.Scale;
		public float time = 1.0f;
		public float withDelay;
		public iTween.EaseType ease = iTween.EaseType.linear;
		public string sound = string.Empty;
		public bool useOriginalPosition;
	}
	
	public enum AnimateType
	{
		TopMoveOut,
		Scale,
		Fade
	}
	
	public bool isModal = false;
	public bool isShown = false;
	public AnimateParameters ShowAnimate;
	public AnimateParameters HideAnimate;
	public Action onShowed;
	public Action onClosed;
	
	/// <summary>
	/// World position captured in Awake, before any animation has moved the window, so
	/// TopMoveOutShow can return to the designer's placement.
	/// </summary>
	private Vector3 originalPosition;
	
	BoxCollider CreateColliderWithLayer(string layerName)
	{
		// The child is named after the layer plus "collider" and placed slightly below the window
		// on the y axis.
		GameObject colliderGO = new GameObject(layerName + "collider", new Type[] { typeof(BoxCollider) });
		colliderGO.transform.parent = transform;
		colliderGO.transform.localPosition = new Vector3(0, -0.1f, 0);
		colliderGO.layer = LayerMask.NameToLayer(layerName);
		BoxCollider collider = colliderGO.GetComponent<BoxCollider>();
		// Zero height with 1500 by 1500 in x and z makes a flat sheet in the XZ plane, the plane
		// the top move animation works in, wide enough to cover the screen behind a modal window.
		collider.size = new Vector3(1500, 0, 1500);
		collider.isTrigger = true;

		return collider;
	}

	protected virtual void Awake()
	{
		originalPosition = transform.position;
	}

	protected virtual void Start()
	{
		if (isModal)
		{
			createColliders();
		}
	}
	
	void createColliders()
	{
		CreateColliderWithLayer("GUI");
		CreateColliderWithLayer("Default");
	}

	public virtual void Show(bool withAnimate = true)
	{
		// With withAnimate false the tween runs in zero time, so onShowed still waits for
		// withDelay; for example time 1 and withDelay 0.5 give 1.5 seconds when animated and 0.5
		// when not.
		float myTime = withAnimate ? ShowAnimate.time : 0.0f;
		isShown = true;
		gameObject.SetActive(true);

		switch (ShowAnimate.type)
		{
			case AnimateType.TopMoveOut: TopMoveOutShow(myTime); break;
			case AnimateType.Fade: FadeShow(myTime); break;
			case AnimateType.Scale: ScaleShow(myTime); break;
		}
		
		// The object is activated first so it is visible during the tween; onShowed is tied to the
		// end of the delay plus animation rather than to this call.
		TheGame.instance.itweenWait(gameObject, ShowAnimate.withDelay+myTime, "activeMenu");
		if (ShowAnimate.sound != string.Empty)
		{
			AudioManager.instance.playSound(ShowAnimate.sound, this.gameObject);
		}
	}

	void activeMenu()
	{
		if (onShowed != null) onShowed();
	}


	public virtual void Hide(bool withAnimate = true)
	{
		float myTime = withAnimate ? HideAnimate.time : 0.0f;
		// isShown flips at once, but the object stays active until disableMenu runs after the hide
		// delay and animation time.
		isShown = false;

		switch (HideAnimate.type)
		{
			case AnimateType.TopMoveOut: TopMoveOutHide(myTime); break;
			case AnimateType.Fade: FadeHide(myTime); break;
			case AnimateType.Scale: ScaleHide(myTime); break;
		}

		TheGame.instance.itweenWait(gameObject, HideAnimate.withDelay+myTime, "disableMenu");
	}

	protected virtual void disableMenu()
	{
		gameObject.SetActive(false);
		if (onClosed != null) onClosed();
	}

	public static Window Create(string path)
	{
		if (path == string.Empty) return null;
		
		// Hiding without animation means a fresh window starts with isShown false and is
		// deactivated, firing onClosed, once HideAnimate.withDelay has passed.
		GameObject go = Instantiate(Resources.Load(path)) as GameObject;
		Window w = go.GetComponent<Window>();
		w.Hide(false);
		
		return w;
	}

	protected void TopMoveOutShow(float resultTime)
	{
		// Needs an object tagged GUICamera and a PackedSprite on this window, whose height sets
		// how far off screen the window starts.
		Camera cam = GameObject.FindGameObjectWithTag("GUICamera").camera;
		Zoom.ViewSize viewSize = new Zoom.ViewSize(cam);
		Vector3 pos = gameObject.transform.position;
		var tpwSprites = gameObject.GetComponent<PackedSprite>();
		var height = tpwSprites.height;
		pos.x = cam.gameObject.transform.position.x;
		// Placing the centre half a height above the view's top edge puts the window just out of
		// view; with top 400 and height 200 it starts at z 500 and by default slides to 300, where
		// its top edge meets the view's top.
		pos.z = viewSize.top.Value + height/2f;
		gameObject.transform.position = pos;
		// ignoretimescale lets the slide run while game time is paused or scaled.
		iTween.MoveTo(gameObject, iTween.Hash("z", ShowAnimate.useOriginalPosition ? originalPosition.z : viewSize.top-height/2f, "time", resultTime, "delay", ShowAnimate.withDelay, "easetype", ShowAnimate.ease, "ignoretimescale", true));
	}

	protected void TopMoveOutHide(float resultTime)
	{
		Camera cam = GameObject.FindGameObjectWithTag("GUICamera").camera;
		Zoom.ViewSize viewSize = new Zoom.ViewSize(cam);
		var tpwSprites = gameObject.GetComponent<PackedSprite>();
		var height = tpwSprites.height;
		// Returns to the same off-screen z the show animation starts from; x is left where it is.
		float hideZ = viewSize.top.Value + height / 2f;
		iTween.MoveTo(gameObject, iTween.Hash("z", hideZ, "time", resultTime, "delay", HideAnimate.withDelay, "easetype", HideAnimate.ease, "ignoretimescale", true));	
	}

	protected void ScaleShow(float resultTime)
	{
	}

	protected void ScaleHide(float resultTime)
	{
	}

	protected void FadeShow(float resultTime)
	{
	}

	protected void FadeHide(float resultTime)
	{
	}
}
