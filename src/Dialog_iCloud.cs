/*
 * A cancel-or-delete confirmation dialog loaded from a resource prefab. Create only instantiates
 * it, and Unity runs Start afterwards. Start wires both buttons, enlarges their colliders, places
 * the dialog before the camera, fades it in and pauses the game while remembering the earlier
 * pause state. Either button raises its callback, and CloseDialog then restores that state and
 * destroys the dialog. Callbacks are read at click time, so they can be set at any point after
 * Create.
 */
using UnityEngine;

public class Dialog_iCloud : MonoBehaviour
{
	private const string path = "GUI/Dialogs/Dialog_iCloud_WTF";
	
	public System.Action OnCancelAction;
	public System.Action OnDeleteAction;

	/// <summary>
	/// Holds TheGame.pause as it was before opening, so closing restores it; a game that was
	/// already paused stays paused.
	/// </summary>
	private bool isPaused = false;
	
	//MonoBehaviour references
	private Camera cam_;

	private LayerMask layer = 0;

	/// <summary>
	/// Uses the same camera lookup as the message dialog: the tagged GUI camera first, then
	/// Camera.main.
	/// </summary>
	private Camera cam
	{
		get
		{			
			if (cam_ == null)
			{
				GameObject guiCam = GameObject.FindGameObjectWithTag("GUICamera");
				
				if (guiCam != null)
				{
					cam_ = guiCam.camera;
				}
				
				if(cam_ == null)
				{
					cam_ = Camera.main;
				}
			}
			
			return cam_;
		}
	}
	
	public static Dialog_iCloud Create()
	{
		Dialog_iCloud dialog = (Instantiate(Resources.Load(Dialog_iCloud.path)) as GameObject).GetComponent<Dialog_iCloud>();
		dialog.layer = LayerMask.NameToLayer("GUI");
		
		return dialog;
	}
	
	private void Start ()
	{
		Utils.bindObject<GUI_NinePath_Button>("CancelButton", transform).onClick += cancelClick;
		// The collider is looked up on the same named child as the button, and its height is set
		// to 0.3.
		Vector3 boxSize = Utils.bindObject<BoxCollider>("CancelButton", transform).size;
		boxSize.y = 0.3f;
		Utils.bindObject<BoxCollider>("CancelButton", transform).size = boxSize;
		
		Utils.bindObject<GUI_NinePath_Button>("DeleteButton", transform).onClick += deleteClick;
		boxSize = Utils.bindObject<BoxCollider>("DeleteButton", transform).size;
		boxSize.y = 0.3f;
		Utils.bindObject<BoxCollider>("DeleteButton", transform).size = boxSize;

		transform.position = cam.transform.position;
		transform.Translate(0f, -0.5f, 0f);
		
		Fader fader = Utils.bindObject<Fader>("DialogFader", transform);
		fader.FadeIn(0f, 0.75f, iTween.EaseType.linear, false);
		
		if (cam.gameObject.tag == "GUICamera")
		{
			changeLayer(LayerMask.NameToLayer("GUI"));
		}
		else
		{
			changeLayer(LayerMask.NameToLayer("Default"));
		}

		// The earlier state is saved before the game is paused; the reverse order would always
		// save true.
		isPaused = TheGame.pause;
		TheGame.pause = true;
	}
	
	private void cancelClick()
	{
		if (OnCancelAction != null)
		{
			OnCancelAction();
		}
		
		CloseDialog();
	}
	
	private void deleteClick()
	{
		if (OnDeleteAction != null)
		{
			OnDeleteAction();
		}
		
		CloseDialog();
	}
	
	private void CloseDialog()
	{
		TheGame.pause = isPaused;
		
		Destroy(gameObject);
	}
	
	private void changeLayer(LayerMask newLayer)
	{
		Utils.applyToAllObjectsRecursively(transform, 
		delegate(Transform obj)
		{
			obj.gameObject.layer = newLayer;
		});
	}
}
