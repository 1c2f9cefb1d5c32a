/*
 * A profile entry whose prefab holds three alternative child buttons: an existing profile, a new
 * profile and one still downloading. SetType records the type and destroys the other two children.
 * SetButtonAction then wires whichever button that type keeps. Children are found by name through
 * Utils.bindObject and cached on first use. The text fields and the delete button are looked up
 * under the ProfileButton child, so they only exist for the ProfileButton type.
 */
using UnityEngine;

public class GUI_ProfileButton: MonoBehaviour
{
    private const string PROFILE_BUTTON_PATH = @"GUI/Profiles/ProfileButton";
    
    private UIButton profileButton_ = null;
    /// <summary>
    /// Cached after the first lookup; if the lookup returns null, it is retried on the next access.
    /// </summary>
    private UIButton profileButton
    {
        get
        {
            if (profileButton_ == null)
            {
                profileButton_ = Utils.bindObject<UIButton>("ProfileButton",transform);
            }
            return profileButton_;
        }
    } 
		
		private UIButton newProfileButton_ = null;
    private UIButton newProfileButton
    {
				get {
						if (newProfileButton_ == null) {
								newProfileButton_ = Utils.bindObject<UIButton> ("NewProfileButton", transform);
						}
						return newProfileButton_;
				}
    } 
		
		private UIButton profileDownloadingButton_ = null;
    private UIButton profileDownloadingButton
    {
				get {
						if (profileDownloadingButton_ == null) {
								profileDownloadingButton_ = Utils.bindObject<UIButton> ("ProfileDownloadingButton", transform);
						}
						return profileDownloadingButton_;
				}
    } 
		
		
		
		/// <summary>
		/// Looked up under the profileButton child, so this is available only when that child was
		/// kept by SetType.
		/// </summary>
		private SpriteText soulsText_ = null;
    private SpriteText soulsText
    {
        get
        {
            if (soulsText_ == null)
            {
                soulsText_ = Utils.bindObject<SpriteText>("Text_Souls",profileButton.transform);
            }
            return soulsText_;
        }
    } 
    
    private SpriteText starsText_ = null;
    private SpriteText starsText
    {
        get
        {
            if (starsText_ == null)
            {
                starsText_ = Utils.bindObject<SpriteText>("Text_Stars",profileButton.transform);
            }
            return starsText_;
        }
    }
    
    private SpriteText lastDateText_ = null;
    private SpriteText lastDateText
    {
        get
        {
            if (lastDateText_ == null)
            {
                lastDateText_ = Utils.bindObject<SpriteText>("Text_LastDate",profileButton.transform);
            }
            return lastDateText_;
        }
    }
    
    private UIButton deleteButton_ = null;
    private UIButton deleteButton
    {
        get
        {
            if (deleteButton_ == null)
            {
                deleteButton_ = Utils.bindObject<UIButton>("DeleteButton",profileButton.transform);
            }
            return deleteButton_;
        }
    }

    private ProfileButtonType buttonType;

    /// <summary>
    /// Each call instantiates a new copy of the prefab.
    /// </summary>
    public static GUI_ProfileButton CreateNewButton()
    {
        GUI_ProfileButton button = (GameObject.Instantiate(Resources.Load(PROFILE_BUTTON_PATH)) as GameObject).GetComponent<GUI_ProfileButton>();
        return button;
    }

    /// <summary>
    /// DestroyImmediate removes the unused children at once instead of at the end of the frame, so
    /// later name lookups in the same frame no longer find them.
    /// </summary>
    public void SetType(ProfileButtonType type_)
    {
				this.buttonType = type_;
        switch (type_)
        {
            case ProfileButtonType.NewProfileButton:
                DestroyImmediate(this.profileButton.gameObject);
								DestroyImmediate(this.profileDownloadingButton.gameObject);
								
                break;
						case ProfileButtonType.ProfileButton:
						 		DestroyImmediate(this.newProfileButton.gameObject); 
								DestroyImmediate(this.profileDownloadingButton.gameObject); 
                break;
            case ProfileButtonType.ProfileDownloadingButton:
                DestroyImmediate(this.profileButton.gameObject);
								DestroyImmediate(this.newProfileButton.gameObject);
                break;
        }
    }

    /// <summary>
    /// Stars are shown against a fixed 225, so 17 appears as "17/225". Every slash in the date text
    /// becomes a dot.
    /// </summary>
    public void SetProfileButtonData(int souls ,int stars, string lastDate)
    {
        starsText.Text = stars.ToString() + "/225";
        soulsText.Text = souls.ToString();
        lastDateText.Text = lastDate.Replace("/", ".");
    }
    
    /// <summary>
    /// The default branch covers ProfileDownloadingButton and any other value. The method is stored
    /// by name as a string, not as a delegate.
    /// </summary>
    public void SetButtonAction(MonoBehaviour scriptWithMethod, string methodName)
    {
				UIButton button;
				
				switch(buttonType)
				{
					case ProfileButtonType.ProfileButton:
						button = profileButton;
						break;
					case ProfileButtonType.NewProfileButton :
					 	button = newProfileButton;
						break;
					default:
						button = profileDownloadingButton;
						break;
				}
				
        button.scriptWithMethodToInvoke = scriptWithMethod;
        button.methodToInvoke = methodName;
    }
    
    /// <summary>
    /// The delete button sits under the profileButton child, so this applies only to the
    /// ProfileButton type.
    /// </summary>
    public void SetDeleteAction(MonoBehaviour scriptWithMethod, string methodName)
    {
        deleteButton.scriptWithMethodToInvoke = scriptWithMethod;
        deleteButton.methodToInvoke = methodName;
    }
    
}
