/*
 * Drives one prefab button that holds four coloured sub-buttons, an icon, a colour ring, a cost
 * panel and an optional landmark image. Each visual setter stores its value and calls
 * updateButton. updateButton builds sprite frame names from the enum names, hides any sprite whose
 * frame doesn't exist and activates only the sub-button that matches the style. Awake fills the
 * sub-button array before any setter can safely run. Start makes each sub-button invoke
 * clickHandler, which raises onClick. saveState and loadState take a snapshot of mode, type, style
 * and circle and restore it.
 */
using UnityEngine;

public class GUI_Build_Landmark_MenuButton : MonoBehaviour
{
	#region enums
	/// <summary>
	/// Its names become ring frame names such as "GunTowerColor".
	/// </summary>
	public enum CircleType
	{	// color of circle & bar behind icon
		GunTower,
		MortarTower,
		UnitsTower,
		MagicTower,
		BuffTower
	}
	
	public enum ButtonMode
	{	// different kind of buttons in same class
		Build,
		Landmark
	}
	
	/// <summary>
	/// The order must match buttons_ in Awake, because updateButton uses the style value as an
	/// index.
	/// </summary>
	public enum ButtonStyle
	{	// button colors
		TowerButton,	// black/gray
		RedButton,
		GreenButton,
		BrownButton
	}
	
	/// <summary>
	/// Its names become icon frame names, for example "SellIcon" or "SellIconDisabled".
	/// </summary>
	public enum ButtonType
	{	// define sprites for buttons
		GunTower,
		MortarTower,
		UnitsTower,
		MagicTower,
		BuffTower,
		CorruptionTower,
		DemonessaTower,
		ShapeshifterTower,
		GrenadierTower,
		SniperTower,
		SpamerTower,
		FireMageTower,
		IceMageTower,
		PoisonMageTower,
		ArtilleryTower,
		LightningTower,
		NapalmTower,
		BansheeTower,
		ArchersTower,
		KnightsTower,
		
		Sell,
		Upgrade,
		UpgradeDis,
		LockTower,
		Accept
	}
	#endregion
	
	private UIButton[] buttons_;
    private ButtonType buttonType_;
    private ButtonStyle buttonStyle_;
    private CircleType circleType_;
    private ButtonMode buttonMode_;

    private PackedSprite iconSprite_;
    private PackedSprite ringSprite_;
    
    private PackedSprite costPanel_;
    private SpriteText costLabel_;
    
	private UIButton redButton_;
	private UIButton greenButton_;
	private UIButton towerButton_;
	private UIButton brownButton_;
    
    private int cost_;
	
	protected bool buttonEnabled_ = true;
	protected bool buttonImageEnabled_ = true;
    
	struct Memento//for input saving(sell or upgrade)
	{
		public ButtonType Type;
		public ButtonStyle Style;
		public CircleType Circle;
		public ButtonMode Mode;
	}

    Memento memState;
	
	#region properties
    
    public ButtonType buttonType {
    	get { return buttonType_; }
    	set
    	{
    		buttonType_ = value;
    		updateButton();
    	}
    }
    
	public ButtonStyle buttonStyle {
    	get { return buttonStyle_; }
    	set
    	{
    		buttonStyle_ = value;
    		updateButton();
    	}
    }
    
    public CircleType circleType {
    	get { return circleType_; }
    	set
    	{
    		circleType_ = value;
    		updateButton();
    	}
    }
    
    /// <summary>
    /// Only Landmark mode shows the "Image" child; this setter doesn't refresh the other sprites.
    /// </summary>
    public ButtonMode buttonMode {
    	get { return buttonMode_; }
    	set
    	{
    		buttonMode_ = value;
    		
    		var image = transform.FindChild("Image").gameObject;
    		if(!!image)
    			image.SetActive(value == ButtonMode.Landmark);
    	}
    }
	
	public PackedSprite iconSprite {
		get {
			if(iconSprite_ == null)
				iconSprite_ = transform.FindChild("Icon").GetComponent<PackedSprite>();
			return iconSprite_;
		}
	}
	
	public PackedSprite ringSprite {
		get {
			if(ringSprite_ == null)
				ringSprite_ = transform.FindChild("RingColor").GetComponent<PackedSprite>();
			return ringSprite_;
		}
	}
	
    public PackedSprite costPanel {
    	get {
    		if(costPanel_ == null)
    			costPanel_ = transform.FindChild("CostPanel").GetComponent<PackedSprite>();
    		return costPanel_;
    	}
    }
    
    public SpriteText costLabel {
    	get {
    		if(costLabel_ == null)
    			costLabel_ = costPanel.transform.FindChild("CostLabel").GetComponent<SpriteText>();
    		return costLabel_;
    	}
    }
	
	
	public UIButton redButton {
		get {
			if(redButton_ == null)
				redButton_ = transform.FindChild("ButtonRed").GetComponent<UIButton>();
			return redButton_;
		}
	}
	
	public UIButton greenButton {
		get {
			if(greenButton_ == null)
				greenButton_ = transform.FindChild("ButtonGreen").GetComponent<UIButton>();
			return greenButton_;
		}
	}
	
	public UIButton towerButton {
		get {
			if(towerButton_ == null)
				towerButton_ = transform.FindChild("ButtonTower").GetComponent<UIButton>();
			return towerButton_;
		}
	}
	
	public UIButton brownButton {
		get {
			if(brownButton_ == null)
				brownButton_ = transform.FindChild("ButtonBrown").GetComponent<UIButton>();
			return brownButton_;
		}
	}

	public int cost {
        get {
			return cost_;
        }
        set {
        	cost_ = value;
        	costLabel.Text = cost_.ToString();
        	updateButton();
    	}
	}
    
    /// <summary>
    /// Write-only; it changes the landmark frame only when the sprite has an animation of that
    /// name.
    /// </summary>
    public string landmarkImageName
    {
    	set
    	{
    		var image = transform.FindChild("Image").gameObject;
    		if(!!image)
    		{
    			var sprite = image.GetComponent<PackedSprite>();
    			if(sprite.GetAnim(value) != null)
    				sprite.SetFrame(value);
    		}
    	}
    }
	
	/// <summary>
	/// Stores the flag before setting buttonImageEnabled, so that setter's guard sees the new
	/// value. It then switches input on or off for all four sub-buttons.
	/// </summary>
	public bool buttonEnabled
	{	// general enable/disable button
		get { return buttonEnabled_; }
		set
		{
			buttonEnabled_ = value;
			buttonImageEnabled = value;
			applyToAllButtons( (x) => { x.GetComponent<UIButton>().controlIsEnabled = buttonEnabled_;} );
			updateButton();
		}
	}
	
	public bool buttonImageEnabled
	{	// enable/disable visible button image when in disabled state
		// While the button is disabled, the image is forced to its disabled look. An enabled
		// button can still show a disabled image.
		get { return buttonImageEnabled_; }
		set
		{
			buttonImageEnabled_ = buttonEnabled_ ? value : false;
			updateButton ();
		}
	}
	#endregion
	
	/// <summary>
	/// Upgrade and UpgradeDis follow the image flag: enabled gives Upgrade on green, disabled gives
	/// UpgradeDis on brown, replacing any style set before. A frame without an animation hides its
	/// renderer instead of failing. Example: circle MagicTower with the image disabled asks for
	/// "MagicTowerColorDisabled".
	/// </summary>
	protected void updateButton()
	{
		if(buttonType_ == ButtonType.Upgrade || buttonType_ == ButtonType.UpgradeDis)
		{
			buttonType_ = buttonImageEnabled_ ? ButtonType.Upgrade :
				ButtonType.UpgradeDis;
			
			buttonStyle_ = buttonImageEnabled_ ? ButtonStyle.GreenButton :
				ButtonStyle.BrownButton;
		}
		
		string circleStr = circleType_.ToString() + "Color" + (buttonImageEnabled_ ? string.Empty : "Disabled");
		string iconStr = buttonType_.ToString() + "Icon" + (buttonImageEnabled_ ? string.Empty : "Disabled");
		if (iconSprite.GetAnim(iconStr) != null)
		{
			iconSprite.renderer.enabled = true;
			iconSprite.SetFrame(iconStr);
		}
		else
		{
			iconSprite.renderer.enabled = false;
		}

		if(ringSprite.GetAnim(circleStr) != null)
		{
			ringSprite.renderer.enabled = true;
			ringSprite.SetFrame(circleStr);
		}
		else
		{
			ringSprite.renderer.enabled = false;
		}
		
		// buttons_ is null until Awake runs, so calls that reach here earlier throw.
		for(int i = 0; i < buttons_.Length; ++i)
		{	// enable single button
			bool buttonActive = i == (int)buttonStyle_;
			buttons_[i].gameObject.SetActive(buttonActive);
		}
		
		// cost panel
		costPanel.renderer.enabled = costLabel.renderer.enabled = cost > 0;
	}

    /// <summary>
    /// Receives the button that was clicked.
    /// </summary>
    public delegate void ClickHandler(GUI_Build_Landmark_MenuButton button);
    
    public event ClickHandler onClick;

	public GUI_ArcProgressBar progBar { get; set; }
    
    /// <summary>
    /// UIButton calls the method by its name string, so renaming clickHandler breaks clicks.
    /// </summary>
    private void bindSubButton(UIButton button)
    {
    	button.scriptWithMethodToInvoke = this;
    	button.methodToInvoke = "clickHandler";
    }
    
    private void applyToAllButtons(System.Action<UIButton> action)
    {
		foreach(var button in buttons_)
			action(button);
    }
    
    void Awake()
    {
		// Keep this order in line with the ButtonStyle enum (tower, red, green, brown).
		buttons_ = new[] {
			towerButton,
			redButton,
			greenButton,
			brownButton
		};
    }
    
    void Start()
    {
		applyToAllButtons(bindSubButton);
		
		updateButton();
    }
    
    void clickHandler()
    {
    	if(onClick != null)
    		onClick(this);
    }

    /// <summary>
    /// Removes every subscriber, not just one.
    /// </summary>
    public void clickCleaner()
    {
        onClick = null;
    }
    
    private const string prefabPath = "GUI/BuildMenu/GUI_Build_Landmark_MenuButton";
	[HideInInspector]
	public Object userData;
	/// <summary>
	/// Setting the cost first fills the label. Style comes after type, but for upgrade types
	/// updateButton replaces it again. The position defaults to the world origin, and the parent
	/// changes only when one is given.
	/// </summary>
	public static void setButtonOptions(
		ref GUI_Build_Landmark_MenuButton button,
		ButtonMode mode,
		ButtonType buttonType,
		ButtonStyle style,
		CircleType circle,
		int cost,
		Vector3 position = new Vector3(),
		Transform parent = null
		)
	{
		button.cost = cost;
		button.buttonMode = mode;
		button.buttonType = buttonType;
		button.buttonStyle = style;
		button.circleType = circle;
		button.transform.position = position;
		if(parent != null)
		{
			button.transform.parent = parent;
		}
	}
    
    /// <summary>
    /// Cost and enabled state are not part of the snapshot.
    /// </summary>
    public void saveState()
	{
		memState.Mode = buttonMode;
		memState.Type = buttonType;
		memState.Style = buttonStyle;
		memState.Circle = circleType;
	}

	/// <summary>
	/// Restores through the setters so the visuals refresh; upgrade types still have their style
	/// decided by updateButton.
	/// </summary>
	public void loadState()
	{
		buttonMode = memState.Mode;
		buttonType = memState.Type;
		buttonStyle = memState.Style;
		circleType = memState.Circle;
	}
}
