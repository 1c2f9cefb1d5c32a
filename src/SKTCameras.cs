/*
 * Shows or hides this object together with its child cameras, and fits the main orthographic
 * camera to the skill tree book's width.
 */
using UnityEngine;

public class SKTCameras : MonoBehaviour
{
	bool active_;
	
	public bool Active 
	{ 
		get
		{
			return active_;
		} 
		set
		{		
			active_ = value;
			
			Camera cam = null;
			// Each child is expected to have a camera; activating also moves each one back to its
			// parent's origin.
			for (int i = 0; i < transform.childCount; i++)
			{
				cam = transform.GetChild(i).camera;
				cam.gameObject.SetActive(active_);
				if (active_)
				{				
					cam.transform.localPosition = Vector3.zero;
				}
				else
				{
				}
			}
			
			gameObject.SetActive(active_);
		}
	}
	
	public float resizeMainCamToSKT() {
		Camera.main.orthographicSize = 200f;
		float originalSize = Camera.main.orthographicSize;
		// The size is half the visible height, so width / (2 * aspect) fits the book across the
		// screen; width 470 at aspect 1.5 gives 156.67, and the method returns 156.67 - 200 =
		// -43.33.
		Camera.main.orthographicSize = SkTBook.current.getBookWidth() / (Camera.main.aspect + Camera.main.aspect);
		if (Mathf.Abs(Camera.main.orthographicSize - Camera.main.GetComponent<Zoom>().minimumSize) < 10f) {
			Camera.main.GetComponent<InputController>().enabled = false;	
		}
		return Camera.main.orthographicSize - originalSize;
	}
}
