/*
 * A single skill-tree dialog, found in the scene by name or loaded from Resources. OpenDialog
 * loads materials and, once they have loaded, asyncOpen takes over the view. It deactivates every
 * active camera and swaps UIManager's cameras for the dialog's settings, keeping both originals.
 * It then turns on the dialog's cameras, resets the tree view, fades and routes the back button to
 * the exit button. CloseDialog unloads the materials, restores the saved cameras and UI settings,
 * turns the dialog's cameras off and raises OnDialogClosed. Whether the dialog is open is read
 * from Cameras.Active.
 */
using System;
using UnityEngine;

public class GUI_SKTDialog : MonoBehaviour
{
    public enum SKTDialogState { Open, Close, Transitioning };

    /// <summary>
    /// Raised at the end of asyncOpen and of CloseDialog respectively.
    /// </summary>
    public System.Action OnDialogOpened;
    public System.Action OnDialogClosed;

    
    private SKTCameras Cameras_;
    private SKTCameras Cameras
    {
        get
        {
            if (Cameras_ == null)
            {
                Cameras_ = transform.FindChild("Cameras").GetComponent<SKTCameras>();
            }
            return Cameras_;
        }
    }

    
    private void Start()
    {
        transform.position = dialogPosition;
        materialLoader_ = GetComponent<MaterialLoader>();
    }

    static GUI_SKTDialog instance_ = null;
    /// <summary>
    /// Created lazily on first access. It looks for an object named SkillTreeDialog and
    /// instantiates the prefab only when none is found.
    /// </summary>
    public static GUI_SKTDialog instance
    {
        get
        {
            if (instance_ == null)
            {
                GameObject skTree = GameObject.Find("SkillTreeDialog");
                if (skTree == null)
                {
                    skTree = Instantiate(Resources.Load(DialogPath)) as GameObject;
                }
                instance_ = skTree.GetComponent<GUI_SKTDialog>();
            }
            return instance_;
        }
    }

    private const float fadeTime = .75f;
    private const string DialogPath = "SkillTree/SkillTreeDialog";
    private Camera[] sceneCam = null;

    public EZCameraSettings[] SKTCamSettings;
    private EZCameraSettings[] UICamSettings;
    public Vector3 dialogPosition;
    
    private MaterialLoader materialLoader_;
    
    /// <summary>
    /// Only switches the dialog's cameras off, which puts it in the closed state.
    /// </summary>
    public void CreateDialog()
	{
				Cameras.Active = false;
	}
		
	public bool isDialogOpened
	{
		get
		{
			return Cameras.Active;	
		}
	}

    /// <summary>
    /// The back button stays disabled until the load callback runs. Removing the handler before
    /// adding it keeps repeated calls from stacking subscriptions. Without a MaterialLoader nothing
    /// opens, and the back button stays disabled.
    /// </summary>
    public void OpenDialog()
    {
		BackButton.instance.isEnable = false;
		if(materialLoader_ == null)
		{
			materialLoader_ = GetComponent<MaterialLoader>();
		}
		if(materialLoader_ != null)
		{
			materialLoader_.onLoad -= asyncOpen;
				materialLoader_.onLoad += asyncOpen;
						materialLoader_.load();
		}
    }
		
		void asyncOpen ()
		{
			BackButton.instance.isEnable = true;
				// The back button is enabled again even when the dialog is already open and
				// nothing else changes.
				if (isDialogOpened)
				return;
				
				// Camera.allCameras holds only enabled cameras. Copying them lets CloseDialog
				// reactivate exactly this set.
				sceneCam = new Camera[Camera.allCameras.Length];
        Array.Copy(Camera.allCameras, sceneCam, Camera.allCameras.Length);
        Array.ForEach<Camera>(sceneCam, x => { x.gameObject.SetActive(false); });
              
        UICamSettings = new EZCameraSettings[UIManager.instance.uiCameras.Length];
        Array.Copy(UIManager.instance.uiCameras, UICamSettings, UIManager.instance.uiCameras.Length);
        changeUICamSetting(SKTCamSettings);
                
				GUI_SKTTabs bottom = transform.FindChild("Background").FindChild("BottomPanel").GetComponent<GUI_SKTTabs>();
        bottom.setFirstTab();
                
        SkTBook.current.hideSelections();
        
        Cameras.Active = true;
        
       float final = Cameras.resizeMainCamToSKT();
        SkTBook.current.setDefaultPosition(final);
        
       	Camera.main.GetComponent<SkillTreeCam>().resetNotchs();
               	
				
				updateResetButton();
				
        if (OnDialogOpened != null)
        {
            OnDialogOpened();
        }
        
        if (GUI_MainScene.instance != null)
            GUI_MainScene.instance.ChangeDialog();

        Fader.instance.FadeOut(1);
		
		// The back button runs the exit button's configured method by name, with no delay.
		BackButton.instance.Subscribe(()=>{
			UIButton exitButton = transform.FindChild("GUI").FindChild("ExitSceneButton").GetComponent<UIButton>();
			exitButton.scriptWithMethodToInvoke.Invoke(exitButton.methodToInvoke, 0);
		});
		}
		
		
		/// <summary>
		/// Shows the reset button only when at least one skill is recorded.
		/// </summary>
		public void updateResetButton()
		{
            transform.FindChild("GUI").FindChild("ResetButton").gameObject.SetActive( StatisticsController.instance.skills.Count >0 );
		}

    public void CloseDialog()
    {
		BackButton.instance.Unsubscribe();
		if(materialLoader_ != null)
		{
			materialLoader_.unload();
		}
        // The saved arrays are cleared after they are restored, so a second close does not apply
        // them again.
        if (sceneCam != null)
        {
            Array.ForEach<Camera>(sceneCam, x => { x.gameObject.SetActive(true); });
            sceneCam = null;
        }

        if (UICamSettings != null)
        {
            changeUICamSetting(UICamSettings);
            UICamSettings = null;
        }
                
				Cameras.Active = false;
                 
				if (OnDialogClosed != null)
				{
					OnDialogClosed();
				}

    }
    
    /// <summary>
    /// Removes UIManager's cameras from the last index to the first, so that if removal compacts
    /// the array, the lower indices still in use do not shift. It then adds the given settings at
    /// indices 0 to n-1 and calls Update so they take effect right away.
    /// </summary>
    void changeUICamSetting(EZCameraSettings[] camSettingsArray)
    {
        for (int i = UIManager.instance.uiCameras.Length - 1; i >= 0; i--)
        {
            UIManager.instance.RemoveCamera(i);
        }
        int index = 0;
        foreach (EZCameraSettings settings in camSettingsArray)
        {
            UIManager.instance.AddCamera(settings.camera, settings.mask, settings.rayDepth, index++);
        }
        UIManager.instance.Update();

    }
}
