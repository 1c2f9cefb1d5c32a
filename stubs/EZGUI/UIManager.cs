// Stand-in for the EZ GUI sprite and GUI kit: UIManager, which keeps the UI cameras and tells its pointer listeners of every pointer event.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask = -1;
	public float rayDepth = float.PositiveInfinity;
}

public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

	static UIManager current;
	PointerInfoDelegate pointerListeners;

	/// <summary>The scene's UIManager; a scene without one gets one, as the kit's manager object.</summary>
	public static UIManager instance
	{
		get
		{
			if (current == null)
				current = FindObjectOfType(typeof(UIManager)) as UIManager;
			if (current == null)
				current = new GameObject("UIManager").AddComponent<UIManager>();
			return current;
		}
	}

	void Awake()
	{
		if (current == null)
			current = this;
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del) { pointerListeners += del; }

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del) { pointerListeners -= del; }

	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
		List<EZCameraSettings> list = new List<EZCameraSettings>(uiCameras);
		list.Insert(Mathf.Clamp(index, 0, list.Count), new EZCameraSettings { camera = cam, mask = mask, rayDepth = depth });
		uiCameras = list.ToArray();
	}

	public void RemoveCamera(int index)
	{
		if (index < 0 || index >= uiCameras.Length)
			return;
		List<EZCameraSettings> list = new List<EZCameraSettings>(uiCameras);
		list.RemoveAt(index);
		uiCameras = list.ToArray();
	}

	// The kit polls the mouse and touches here; there is no input device, pointer events come from
	// SimulatePointer and the controls' SimulateInput.
	public void Update() { }

	/// <summary>
	/// Stand-in only: a pointer event on target (null: on no control), seen through the first UI
	/// camera; the pointer listeners hear it. Returns the event.
	/// </summary>
	public POINTER_INFO SimulatePointer(POINTER_INFO.INPUT_EVENT evt, IUIObject target)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = target;
		ptr.camera = uiCameras.Length > 0 ? uiCameras[0].camera : null;
		if (pointerListeners != null)
			pointerListeners(ptr);
		return ptr;
	}
}
