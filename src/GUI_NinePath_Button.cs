/*
 * Turns the nine-part panel into a clickable button. On Start it sizes itself, shows its localized
 * label (widening the stretch pieces of the top row so the text fits), fits a BoxCollider and
 * registers with UIManager for pointer events. For each event from its camera, it raycasts at the
 * mouse position to track a press on itself. A tap or release after that press raises onClick and
 * plays a click sound. Textures switch among Default, Active and Disabled as the pressed and
 * enabled states change.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUI_NinePath_Button : GUI_NinePath
{
    public delegate void onClick_();
    
    /// <summary>
    /// Raised by a tap or release over this button's collider after a press on it.
    /// </summary>
    public event onClick_ onClick;
    
    /// <summary>
    /// A localization key; the text actually shown is the localized string.
    /// </summary>
    public string label = string.Empty;
    /// <summary>
    /// When true, the collider's y size is 0 instead of the height.
    /// </summary>
    public bool defaultYColliderIsNull = false;
    public bool isUpdateCollider = true;
    
    /// <summary>
    /// The pressed state as of the last event handled; the texture is only swapped when this
    /// changes.
    /// </summary>
    private bool buttonPress = false;
    private bool buttonEnable_ = true;
    /// <summary>
    /// Disabling shows the disabled texture on every piece and makes the pointer handler return
    /// before any hit test.
    /// </summary>
    public bool buttonEnable
    {
        get
        {
            return buttonEnable_;
        }
        set
        {
            buttonEnable_ = value;
            if (buttonEnable_)
            {
                panel.changeAllObjTexture(PanelObject.TextureType.Default);
            }
            else
            {
                panel.changeAllObjTexture(PanelObject.TextureType.Disabled);
            }
        }
    }

    /// <summary>
    /// base.Start sizes the panel first, so the label's widening adds on top of the default width.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        setLabel(label);

        UIManager.instance.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(buttonClickHandler));
    }

    /// <summary>
    /// For each stretch piece in the first row that is narrower than the text, the total width
    /// grows by the shortfall. Example: text 3 wide and a piece 2 wide add 1 to the width, which
    /// the line then shares out by percentage.
    /// </summary>
    public void setLabel(string labelTemplate)
    {
        SpriteText text = gameObject.transform.GetComponentInChildren<SpriteText>();
        label = labelTemplate;
        // Needs at least one row and a SpriteText among the children. Without them the text is
        // left alone, but the collider is still refitted.
        if (panel.lines.Length > 0 && text)
        {
            text.Text = TheGame.localization.getLocalizedString(label);
            foreach(PanelObject obj in panel.lines[0].panelObjects)
            {
                if (!obj.widthStaticPart)
                {
                    if (text.TotalWidth > obj.width)
                    {
                        width += text.TotalWidth - obj.width;
                    }
                }
            }
        }
        
        if (isUpdateCollider)
        {
            updateCollider();
        }
    }

    /// <summary>
    /// Adds a BoxCollider when there is none. The panel lies in the XZ plane, so the collider's z
    /// size is the height; this is the collider the raycast in buttonClickHandler must hit.
    /// </summary>
    private void updateCollider()
    {
        BoxCollider bColl = gameObject.GetComponent<BoxCollider>();
        if (!bColl)
            bColl = (gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider);
        bColl.size = new Vector3(width,(defaultYColliderIsNull)?0:height,height);
    }

    private void buttonClickHandler(POINTER_INFO ptr)
    {

        // A destroyed component compares equal to null in Unity. The listener then removes itself,
        // which works with a new delegate because delegates compare equal by target and method.
        if (this == null)
        {
            UIManager.instance.RemoveMouseTouchPtrListener(new UIManager.PointerInfoDelegate(buttonClickHandler));
            return;
        }
        if (!buttonEnable)
        {
            return;
        }

        // Events are ignored while this button's camera is inactive or when they come from another
        // camera.
        if (!cam.gameObject.activeSelf)
        {
            return;
        }
        
        if (ptr.camera != cam)
            return;
        
        bool wasPressed = buttonPress;

        // Uses the current mouse position rather than the pointer info's position, up to a
        // distance of 1000.
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit,1000))
        {
            if (hit.collider.gameObject == this.gameObject)
                {
                    // PRESS sets the press and MOVE_OFF clears it. A later TAP or RELEASE on this
                    // button while it is pressed clears it again and fires the click. Hitting
                    // another object, or nothing, also clears the press.
                    if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
                    {
                        wasPressed = true;
                    }
                    if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
                    {
                        wasPressed = false;
                    }

                if (wasPressed)
                {
                    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
                    {
                        wasPressed = false;
                        if (onClick != null)
                        {
                            onClick();
                        }
                        // Plays even when nobody is subscribed to onClick.
                        AudioManager.instance.playSound("uiSFX/uiButtonClick", gameObject);
                    }
                    
                }
             }
            else
            {
                wasPressed = false;
            }
        }
        else
        {
            wasPressed = false;
        }
        // Shows Active on a press, and Default on leaving the pressed state if the button is
        // enabled.
        if (buttonPress != wasPressed)
        {
            if (wasPressed)
            {
                panel.changeAllObjTexture(PanelObject.TextureType.Active);
            } 
            else if (buttonEnable)
            {
                panel.changeAllObjTexture(PanelObject.TextureType.Default);
            }
            buttonPress = wasPressed;
        }
             
    }

    [ContextMenu("Resize on default")]
    public override void defaultResize()
    {
        base.defaultResize();
    }

    /// <summary>
    /// A menu item that stores the current size as the default size.
    /// </summary>
    [ContextMenu("Set default size")]
    public virtual void setDefault()
    {
        base.setDefault();
    }

    /// <summary>
    /// Runs Start again, which reapplies the sizes, the label and the collider, and registers the
    /// pointer listener again.
    /// </summary>
    [ContextMenu("Update")]
    public virtual void updateButton()
    {
        Start();
    }
}
