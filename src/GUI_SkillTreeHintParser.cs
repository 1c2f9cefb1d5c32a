/*
 * Places a skill hint beside a target transform and keeps it inside the camera's view. showHint
 * fills the text, tries the Left side and falls back to Right if the hint does not fit. Update
 * re-checks every frame while shown, flips the side once and hides the hint if neither side fits.
 * setString sets the name, parses the description and grows the panel to fit the text.
 */
using UnityEngine;

public class GUI_SkillTreeHintParser:HintParser {
	public Material leftMaterial;
	public Material leftMaterialArrow;
	public Material rightMaterial;
	public Material rightMaterialArrow;
	
	private HintSide side_;
	private Transform baseTransform;
	private float leftSideCoord;
	private float rightSideCoord;
	private Zoom cam;
	
	/// <summary>
	/// There is no getter; side_ holds the value. The setter gives the arrow material only to the
	/// chosen side's arrow. setPosition reads side_, so the side must be set before positioning.
	/// </summary>
	private HintSide side {
		set {
			side_ = value;
			var leftArrow = Utils.getFirstGameObjectInChilds(gameObject, "Image31");
			var rightArrow = Utils.getFirstGameObjectInChilds(gameObject, "Image33");
			leftArrow.renderer.material = value == HintSide.Left ? leftMaterialArrow : leftMaterial;
			rightArrow.renderer.material = value == HintSide.Right ? rightMaterialArrow : rightMaterial;
		}
	}
	
	/// <summary>
	/// The hint counts as shown exactly when its GameObject is active.
	/// </summary>
	public bool isShow {
		get {
			return gameObject.activeSelf;
		}
	}

	void Start () {
		gameObject.SetActive(false);
	}

	void Update () {
		if (isShow) {
			
			if (!isPlacedOnWindow()) {
				
				// Flips to the opposite side and re-places the hint at the stored target. If it
				// still does not fit, the hint is hidden.
				if(side_ == HintSide.Left){
					side = HintSide.Right;
				}else{
					side = HintSide.Left;
				}

				setPosition(baseTransform);
				if (!isPlacedOnWindow()) {
					hideHint();
				}
			}
		}
	}

	public override void setString (params string[] text) {

		// Needs both caption and description. With fewer entries nothing changes.
		if(text.Length < 2){
			return;
		}
		var Name = Utils.getFirstGameObjectInChilds(gameObject, "Skill_Name");
		if (Name != null) {
			Name.GetComponent<SpriteText>().Text = TheGame.localization.getLocalizedString(text[0]);
		}
		
		setParsingString(TheGame.localization.getLocalizedString(text[1]));

		var panel = gameObject.GetComponent<GUI_NinePath_Panel>();
		if(panel){
			// The panel grows by the parsed text height beyond 15. A height of 40 adds 25, and a
			// height of 10 adds nothing.
			panel.height = gameObject.GetComponent<GUI_NinePath_Panel>().defaultHeight + Mathf.Max(height - 15, 0f);
		}
	}
	
	public void showHint(string caption, string description, Transform transformForPosition){
		
		// isPlacedOnWindow reads cam, which only showHint assigns.
		cam = Camera.main.GetComponent<Zoom>();
		reset();
		setString(new string[] {caption, description});
		side = HintSide.Left;
		setPosition(transformForPosition);
		
		if (!isPlacedOnWindow()) {
			side = HintSide.Right;
			setPosition(transformForPosition);
		}
		
		gameObject.SetActive(true);
	}
	
	public void hideHint(){
		gameObject.SetActive(false);
	}
	
	private void setPosition(Transform transformForPosition){
		baseTransform = transformForPosition;
		// Side Left places the centre at target x + width/2 + 48, and Right at target x - (width/2
		// + 35). For width 200 and target x 0, that gives 148 and -135.
		var xCoord = transformForPosition.position.x + (side_ == HintSide.Left ? width / 2f + 48 : (width / 2f + 35) * -1);
		// The fit bounds use the panel's width, which can differ from the parser width used just
		// above.
		var halfWidth = GetComponent<GUI_NinePath_Panel>().width / 2f;
		transform.position = new Vector3(xCoord, transformForPosition.position.y + 20, transformForPosition.position.z);
		leftSideCoord = transform.position.x - halfWidth;
		rightSideCoord = transform.position.x + halfWidth;
	}
	
	private bool isPlacedOnWindow(){
		// Both edges must lie strictly inside the camera's current left and right limits.
		return cam.getCurrentSize().left.Value < leftSideCoord && cam.getCurrentSize().right.Value > rightSideCoord;
	}

	/// <summary>
	/// Changes only the arrow materials, not the position.
	/// </summary>
	public void changeSide(HintSide side){
		this.side = side;
	}

	public enum HintSide {
		None = 0,
		Left,
		Right,
	}
}
