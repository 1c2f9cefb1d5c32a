/*
 * Snaps this object to an edge corner of a camera's view. getPosition takes the left or right and
 * top or bottom bounds from Zoom.ViewSize, puts the vertical bound on z and adds offsetPosition.
 * updatePosition applies the result on Awake, which also runs in edit mode, or from the context
 * menu.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ScreenPlacement : MonoBehaviour
{
	public enum Horizontal_Align
	{
		LEFT,
		RIGHT
	}
	
	public enum Vertical_Align
	{
		TOP,
		BOTTOM
	}
	
	public Horizontal_Align horizontalAlign;
	public Vertical_Align verticalAlign;
	
	public string cameraName = string.Empty;
	
	private Camera cam_;
	/// <summary>
	/// Searches for cameraName once. If it is not found, falls back to Camera.main and logs a
	/// warning.
	/// </summary>
	private Camera cam
	{
		get
		{
			if (cam_ == null)
			{
				GameObject camGO = GameObject.Find(cameraName);
				if (camGO != null)
				{
					cam_ = camGO.camera;
				}else{
					cam_ = Camera.main;
					Debug.LogWarning(String.Format("Camera {0} not fount. Screen placement component cam set to main camera. Object name: {1}",cameraName, gameObject.name));
				}
			}
			return cam_;
		}
	}

	public Vector3 offsetPosition = Vector3.one;
	
	public bool changeYPosition = true;
	
	private void Awake()
	{
		updatePosition();
	}
	
	public Vector3 getPosition()
	{
		Vector3 pos = Vector3.zero;
		Zoom.ViewSize view = new Zoom.ViewSize(cam);
		
		switch(horizontalAlign)
		{
		case Horizontal_Align.LEFT:
			pos.x = (float)view.left;
			break;
		case Horizontal_Align.RIGHT:
			pos.x = (float)view.right;
			break;
		}
		
		switch(verticalAlign)
		{
		case Vertical_Align.BOTTOM:
			pos.z = (float)view.bottom;
			break;
		case Vertical_Align.TOP:
			pos.z = (float)view.top;
			break;
		}

		return pos + offsetPosition;
	}
	
	[ContextMenu("Update position")]
	public void updatePosition()
	{
		
		Vector3 pos = getPosition();
		
		// When this is false, the current y is kept and offsetPosition.y is ignored.
		pos.y = changeYPosition ? pos.y : transform.position.y;
		
		transform.position = pos;
	}
}
