/*
 * Shows one modal message dialog, loaded from a resource prefab, with no buttons, a close button,
 * or yes and cancel buttons. OpenNewDialog creates the dialog hidden, stores the texts and mode,
 * and disables the back button. It then has the MaterialLoader call Init, which activates the
 * dialog, fills in the texts, wires the buttons, places the dialog in front of the camera and
 * fades it in. A static flag allows only one dialog at a time, and CloseDialog ends every path
 * out: it releases the back button, clears the flag, raises onClose and destroys the object.
 */
using UnityEngine;

public class Dialog_Message : MonoBehaviour 
{
	public enum ButtonMode
	{
		None,
		Close,
		YesCancel
	}
	
	private const string path = "GUI/Dialogs/Dialog_Message";
	
	/// <summary>
	/// Shared by all dialogs. It is set by OpenNewDialog and cleared only in CloseDialog, so a
	/// second open before the first closes returns null and callers must check for it.
	/// </summary>
	private static bool messageIsShowed = false;

	//MonoBehaviour references
	private Camera cam_;
	private TitleDescriptionParser parser_;
	private GUI_NinePath_Button closeButton_;
	private GUI_NinePath_Button yesButton_;
	private GUI_NinePath_Button cancelButton_;
	
	/// <summary>
	/// Looks first for the object tagged GUICamera and falls back to Camera.main if there is none
	/// or it has no camera. The lookup repeats until it finds a camera, and the result is cached
	/// after that.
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
	
	private TitleDescriptionParser parser
	{
		get 
		{ 
			if(parser_ == null)
			{
				parser_ = GetComponent<TitleDescriptionParser>();
			}
			return parser_; 
		}
	}
	
	/// <summary>
	/// Binds the child named CloseButton on first use and caches it; the yes and cancel buttons
	/// below work the same way.
	/// </summary>
	private GUI_NinePath_Button closeButton
	{
		get 
		{ 
			if(closeButton_ == null)
			{
				closeButton_ = Utils.bindObject<GUI_NinePath_Button>("CloseButton", transform);
			}
			
			return closeButton_; 
		}
	}
	
	private GUI_NinePath_Button yesButton
	{
		get 
		{ 
			if(yesButton_ == null)
			{
				yesButton_ = Utils.bindObject<GUI_NinePath_Button>("YesButton", transform);
			}
			
			return yesButton_; 
		}
	}
	
	private GUI_NinePath_Button cancelButton
	{
		get 
		{ 
			if(cancelButton_ == null)
			{
				cancelButton_ = Utils.bindObject<GUI_NinePath_Button>("CancelButton", transform);
			}
			
			return cancelButton_; 
		}
	}
	
	/// <summary>
	/// onClose fires on every exit, including after onYes or onCancel, because both answers end in
	/// CloseDialog.
	/// </summary>
	public System.Action onClose; 
	public System.Action onYes; 
	public System.Action onCancel; 
	
	private LayerMask layer = 0; 
	private string title = string.Empty;
	private string description = string.Empty;
	private ButtonMode buttonMode = ButtonMode.Close;
	
	public static Dialog_Message OpenNewDialog(string title, string description, ButtonMode buttonMode)
	{
		// Returns null when another dialog is still open, without creating anything.
		if(messageIsShowed)
			return null;
		
		messageIsShowed = true;
		
		Dialog_Message dialog = (Instantiate(Resources.Load(path)) as GameObject).GetComponent<Dialog_Message>();
		dialog.closeButton.gameObject.SetActive(false);
		
		dialog.title = title;
		dialog.description = description;
		dialog.buttonMode = buttonMode;
		
		// The back key stays off while materials load; Init turns it back on.
		BackButton.instance.isEnable = false;


		dialog.closeButton.gameObject.SetActive(buttonMode == ButtonMode.Close);
		dialog.yesButton.gameObject.SetActive(buttonMode == ButtonMode.YesCancel);
		dialog.cancelButton.gameObject.SetActive(buttonMode == ButtonMode.YesCancel);

		// The dialog stays inactive until the loader calls Init, which is the only place it is
		// activated.
		dialog.gameObject.SetActive(false);
		
		MaterialLoader loader = dialog.GetComponent<MaterialLoader>();
		if (loader != null)
		{
			// Removing Init before adding it keeps the handler from being attached twice to the
			// same loader.
			loader.onLoad -= dialog.Init;
			loader.onLoad += dialog.Init;
			loader.load();
		}
		
		return dialog;
	}
	
	private void Init()
	{
		gameObject.SetActive(true);
		
		layer = LayerMask.NameToLayer("GUI");
		
		parser.setString(title, description);
		closeButton.gameObject.SetActive(buttonMode == ButtonMode.Close);
		
		// Each button gets its handler once per Init; Init is reached only through the loader's
		// onLoad callback.
		closeButton.onClick += delegate
		{
			CloseDialog();
		};
		
		yesButton.onClick += delegate
		{
			onYesAnswer();
		};
		
		cancelButton.onClick += delegate
		{
			onCancelAnswer();
		};
		
		// Sets the close button collider's height to 0.3 and keeps its x and z sizes.
		Vector3 boxSize = closeButton.GetComponent<BoxCollider>().size;
		boxSize.y = 0.3f;
		closeButton.GetComponent<BoxCollider>().size = boxSize;
		
		// Moves to the camera's position, then 0.5 units down along the dialog's own y axis,
		// because Translate defaults to local space.
		transform.position = cam.transform.position;
		transform.Translate(0f, -0.5f, 0f);
		
		Fader fader = Utils.bindObject<Fader>("DialogFader", transform);
		fader.FadeIn(0f, 0.25f, iTween.EaseType.linear, true);

		GetComponent<PackedSprite>().RenderCamera = cam;
		
		// Moves the whole hierarchy onto the GUI layer when the chosen camera is the tagged GUI
		// camera, otherwise onto Default.
		if (cam.gameObject.tag == "GUICamera")
		{
			changeLayer(LayerMask.NameToLayer("GUI"));
		}
		else
		{
			changeLayer(LayerMask.NameToLayer("Default"));
		}
		
		BackButton.instance.isEnable = true;
		// Makes the back key close the dialog; CloseDialog removes this subscription again.
		BackButton.instance.Subscribe(CloseDialog);
	}
	
	private void onYesAnswer()
	{
		if (onYes != null)
		{
			onYes();
		}

		CloseDialog();
	}
	
	private void onCancelAnswer()
	{
		if (onCancel != null)
		{
			onCancel();
		}

		CloseDialog();
	}
	
	public void CloseDialog()
	{
		BackButton.instance.Unsubscribe();
		
		// The flag is cleared before onClose runs, so an onClose handler can open a new dialog at
		// once.
		messageIsShowed = false;
		
		if (onClose != null)
		{
			onClose();
		}
		
		Destroy(gameObject);
	}
	
	private void changeLayer(LayerMask newLayer)
	{
		// Sets the layer on every object that Utils.applyToAllObjectsRecursively visits, starting
		// from this transform.
		Utils.applyToAllObjectsRecursively(transform, 
		delegate(Transform obj)
		{
			obj.gameObject.layer = newLayer;
		});
	}
}
