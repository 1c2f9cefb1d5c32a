/*
 * Drives one level icon on the world map. On Awake it reads the OpenedMaps list and the
 * <name>_ShowedStars counter from StatisticsController to decide whether the icon is shown, locked
 * or unlocked, hardcore or inferno, and how many stars it shows. Visual changes are alpha fades:
 * each public Show/Hide/Set method either applies the end alpha at once or starts an iTween value
 * tween whose onupdate callback calls a private setter, which calls a setAlpha overload. Most
 * state changes are written back to OpenedMaps as name suffixes, so the next Awake restores them.
 * Static helpers act on the GUI_MapIcon objects under MissionSelect: fading them together,
 * attaching a hint to the last locked level, and loading Facebook leader photos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MapIcon : MonoBehaviour {
	#region Fields
	[HideInInspector] public bool isShowed = false;
	/// <summary>
	/// Stars shown on the label; loaded from the &lt;name&gt;_ShowedStars counter in Awake and
	/// incremented by ShowStar.
	/// </summary>
	[HideInInspector] public int starsCount = 0;
	[HideInInspector] public bool isHardcore = false;
	[HideInInspector] public bool isInferno = false;
	[HideInInspector] public bool isUnlock = false;
	/// <summary>
	/// Set to true as the last step of Awake.
	/// </summary>
	[HideInInspector] public bool isInitiate = false;
	/// <summary>
	/// Player total parsed from a leaderboard entry in updateAllPhoto; onPhotoLoad caps it at 3 to
	/// choose how many extra photo borders to show.
	/// </summary>
	[HideInInspector] public int _totalPlayers;

	public Transform hint;
	public bool isPhotoUpdated = false;

	/// <summary>
	/// Backing fields for the lazily resolved children below. Each getter finds its child by name
	/// on first use and reuses it; the `!field` test uses Unity's object comparison, so a destroyed
	/// component is looked up again.
	/// </summary>
	private PackedSprite hardcoreIcon_;
	private PackedSprite icon_;
	private PackedSprite desaturate_;
	private PackedSprite[] infernoObjects_;
	private PackedSprite lockIcon_;
	private PackedSprite starPanel_;
	private PackedSprite star_;
	private SpriteText starLabel_;

	private GameObject photo_;
	private Renderer photoImage_;
	private PackedSprite photoBorder_;
	
	/// <summary>
	/// Hint attached by ShowHint, shared by all icons so HideHint can deactivate it without knowing
	/// which icon holds it.
	/// </summary>
	private static GUI_TowerHintParser showedHint;
	/// <summary>
	/// Функция определяющая достаточно ли звезд накоплено для разблокировки MapIcon на карте.
	/// </summary>
	public int StarsToUnlock { get; set; }

	/// <summary>
	/// When false, Awake returns at once and the icon keeps the state set up in the scene.
	/// </summary>
	public bool isAwake = true;
	/// <summary>
	/// Gates the photo handling in Awake and FadeAllIcons.
	/// </summary>
	public bool isHavePhotoImage = true;

	private PackedSprite hardcoreIcon {
		get {
			if (!hardcoreIcon_) {
				hardcoreIcon_ = transform.FindChild("Hardcore").GetComponent<PackedSprite>();
			}
			return hardcoreIcon_;
		}
	}
	
	private PackedSprite icon {
		get {
			// The icon sprite sits under the Button child, not directly under this transform.
			if (!icon_) {
				icon_ = Utils.bindObject<PackedSprite>("Icon", transform.FindChild("Button"));
			}
			return icon_;
		}
	}

	private PackedSprite desaturate {
		get {
			if (!desaturate_) {
				desaturate_ = Utils.bindObject<PackedSprite>("Desaturate", transform.FindChild("Button"));
			}
			return desaturate_;
		}
	}
	
	/// <summary>
	/// Inferno sprites live in a separate InfernoMap object, under a child with the same name as
	/// this icon. If either is missing the result is an empty array; because the check is against
	/// null rather than Unity's comparison, that empty array is kept and the scene is not searched
	/// again.
	/// </summary>
	private PackedSprite[] infernoObjects {
		get {
			if (infernoObjects_ == null) {
				infernoObjects_ = new PackedSprite[0];
				GameObject infernoMap = GameObject.Find("InfernoMap");
				if (infernoMap != null) {
					Transform icon = infernoMap.transform.FindChild(name);
					if (icon != null) {
						infernoObjects_ = icon.GetComponentsInChildren<PackedSprite>(true);
					}
				}
			}
			return infernoObjects_;
		}
	}
	
	private PackedSprite lockIcon {
		get {
			if (!lockIcon_) {
				lockIcon_ = transform.FindChild("Lock").GetComponent<PackedSprite>();
			}
			return lockIcon_;
		}
	}
	
	private PackedSprite starPanel {
		get {
			if (!starPanel_) {
				starPanel_ = transform.FindChild("StarPanel").GetComponent<PackedSprite>();
			}
			return starPanel_;
		}
	}
	
	private PackedSprite star {
		get {
			if (!star_) {
				// Resolved through starPanel, so it also triggers that lookup.
				star_ = starPanel.transform.FindChild("Star").GetComponent<PackedSprite>();
			}
			return star_;
		}
	}
	
	private SpriteText starLabel {
		get {
			if (!starLabel_) {
				starLabel_ = starPanel.transform.FindChild("label").GetComponent<SpriteText>();
			}
			return starLabel_;
		}
	}

	private GameObject photo 
	{
		get
		{
			if (!photo_)
				photo_ = transform.FindChild("Photo").gameObject;
			return photo_;
		}
	}

	private Renderer photoImage
	{
		get 
		{
			if (!photoImage_)
				photoImage_ = transform.FindChild("Photo").FindChild("Image").renderer;
			return photoImage_;
		}
	}

	private PackedSprite photoBorder
	{
		get
		{
			if (!photoBorder_)
				photoBorder_ = transform.FindChild("Photo").FindChild("Border").GetComponent<PackedSprite>();
			return photoBorder_;
		}
	}

	#endregion
	
	//------------------------------------------------------
	private void Awake()
	{
		if (!isAwake)
			return;

		// Picks the icon's default animation by the GameObject's name, so each level shows its own
		// picture; if no animation has that name the default is left alone.
		UVAnimation anim = icon.GetAnim(gameObject.name);
		if (anim != null)
			icon.defaultAnim = anim.index;
		
		// && binds tighter than ||: the icon counts as opened when its plain name is in OpenedMaps
		// on a shareware build, or its name with _Unlock is there on a paid build.
		if (StatisticsController.instance.containValueInList(StatisticsController.Lists.OpenedMaps, 
			gameObject.name) && TheGame.buildConfiguration.gameType == "shareware" ||
			StatisticsController.instance.containValueInList(StatisticsController.Lists.OpenedMaps, 
				gameObject.name + "_Unlock") && TheGame.buildConfiguration.gameType == "paid")
		{
			// A shareware build also needs the level's region to be unlocked; any other build type
			// shows the icon directly.
			if (TheGame.buildConfiguration.gameType == "shareware" && 
			      TheGame.instance.RegionIsUnlock(TheGame.instance.objectsLibrary.getLevelByName(gameObject.name).regionName) ||
			      TheGame.buildConfiguration.gameType != "shareware"
			) 
			{
				Show();
			} else {
				Hide();
			}
		} else {
			Hide();
		}
		
		// Hardcore and inferno looks are restored from the suffix entries that SetHardcore and
		// SetInferno write, with a zero duration.
		if (StatisticsController.instance.containValueInList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Hardcore"))
			SetHardcore();

		if (StatisticsController.instance.containValueInList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Inferno"))
			SetInferno();

		// A zero duration makes Unlock and Lock apply their final alphas at once. Lock also sets
		// the photo alpha to 1, but the photo object is deactivated below until onPhotoLoad turns
		// it on.
		if (StatisticsController.instance.containValueInList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Unlock"))
		{
			Unlock(0f);
		}
		else
		{
			Lock(0f);
		}

		starsCount = StatisticsController.instance.getCounterValue(gameObject.name + "_ShowedStars");

		// With no stars the star sprite is switched off; setAlphaStarsPanel also leaves it alone
		// while starsCount is 0.
		if (starsCount == 0)
		{
			HideStar();
		}
		
		UpdateShowedStars(starsCount);

		if (isHavePhotoImage)
			photo.SetActive(false);

		isInitiate = true; 
	}
	
	/// <summary>
	/// Activates the icon and adds its plain name to OpenedMaps. With a positive duration the
	/// button reappears after that delay through showButtonWithDelay; otherwise it is activated at
	/// once. Both paths set the UIButton's controlIsEnabled to false. Returns the duration it was
	/// given.
	/// </summary>
	public float Show(float duration = 0, GameObject withEffect = null) {
		gameObject.SetActive(true);
		if (duration > 0) {
			StartCoroutine(showButtonWithDelay(duration));
		} else {
			gameObject.transform.FindChild("Button").gameObject.SetActive(true);
			gameObject.GetComponentInChildren<UIButton>().controlIsEnabled = false;
		}
		
		
		// The effect instance is parented to the icon and centred on it.
		if (withEffect) {
			GameObject myEffect = Instantiate(withEffect) as GameObject;
			myEffect.transform.parent = transform;
			myEffect.transform.localPosition = Vector3.zero;
		}

		StatisticsController.instance.addToList(StatisticsController.Lists.OpenedMaps, gameObject.name);

		isShowed = true;
		
		return duration;
	}
	
	/// <summary>
	/// For the delay the button and the lock are hidden, and the stars panel too if unlocked.
	/// Afterwards the button returns, then either the stars panel (unlocked) or the lock (locked),
	/// and the click target is set again from isUnlock.
	/// </summary>
	private System.Collections.IEnumerator showButtonWithDelay(float delay = 1) {
		
		gameObject.transform.FindChild("Button").gameObject.SetActive(false); ;

		if (isUnlock)
			HideStarsPanel(0f);
		
		lockIcon.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(delay);
		
		gameObject.transform.FindChild("Button").gameObject.SetActive(true); ;

		if (isUnlock)
			ShowStarsPanel(0f);
		else
			lockIcon.gameObject.SetActive(true);
		
		gameObject.GetComponentInChildren<UIButton>().controlIsEnabled = false;
		ChangeButtonClickEvent();
	}
	
	private void Hide() {
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Fades the star sprite from 0 to 1 by calling FadeObject on this GameObject with the star's
	/// SpriteRoot. Each call raises both the local count and the stored counter, so two calls
	/// starting from 0 give the label 2/15.
	/// </summary>
	public float ShowStar(float duration = 0, GameObject withEffect = null) {
		GameObject star = gameObject.transform.FindChild("StarPanel").FindChild("Star").gameObject;
		star.SetActive(true);
		
		iTween.ValueTo(star, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "FadeObject", "onupdatetarget", gameObject, "onupdateparams", star.GetComponent<SpriteRoot>()));
		
		if (withEffect) {
			GameObject myEffect = Instantiate(withEffect) as GameObject;
			myEffect.transform.parent = star.transform;
			myEffect.transform.localPosition = Vector3.zero;
		}
		
		starsCount++;
		StatisticsController.instance.addOtherCounter(gameObject.name + "_ShowedStars");
		UpdateShowedStars(starsCount);
		
		return duration;
	}
	
	private void HideStar() {
		GameObject star = gameObject.transform.FindChild("StarPanel").FindChild("Star").gameObject;
		star.SetActive(false);
	}

	private void UpdateShowedStars(int starCount) {
		// The denominator is fixed; a count of 4 reads "4/15".
		starLabel.Text = string.Format("{0}/15", starCount);
	}
	
	/// <summary>
	/// Разблокировать mapIcon на карте.
	/// </summary> 
	/// <param name="duration">Duration.</param>
	public float Unlock(float duration) {
		// Returns 0 without doing anything when already unlocked, so a second call neither fades
		// nor writes the _Unlock entry again.
		if (isUnlock)
			return 0f;

		HideLock(duration);
		ShowStarsPanel(duration);
		HideDesaturate(duration);
		
		ChangeIconShader("Sprite/Vertex Colored");

		// Must be set before ChangeButtonClickEvent, which chooses the button target from this
		// flag.
		isUnlock = true;

		StatisticsController.instance.addToList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Unlock");
		
		ChangeButtonClickEvent();
		return duration;
	}
	
	/// <summary>
	/// Заблокировать mapIcon на карте
	/// </summary>
	/// <param name="duration">Duration.</param>
	public float Lock(float duration) {
		ShowLock(duration);
		HideStarsPanel(duration);
		ShowDesaturate(duration);
		ShowPhoto(duration);
		ChangeIconShader("Desaturation");

		ChangeButtonClickEvent();
		return duration;
	}
	
	/// <summary>
	/// Sets the method name the child UIButton invokes: OpenBriefing when unlocked,
	/// LeaderboardForLevel when locked. Does nothing when no active UIButton is found under the
	/// icon.
	/// </summary>
	private void ChangeButtonClickEvent() {
		UIButton currentButton = gameObject.GetComponentInChildren<UIButton>();
		
		if (currentButton) {
			if (isUnlock) {
				currentButton.methodToInvoke = "OpenBriefing";
			} else {
				currentButton.methodToInvoke = "LeaderboardForLevel";
			}
		}
	}
	
	/// <summary>
	/// Same pattern as the other fade helpers: a positive duration tweens through the named setter,
	/// otherwise the end alpha is applied at once.
	/// </summary>
	public float ShowLock(float duration) {
		if (duration > 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setAlphaLock"));
		} else {
			setAlphaLock(1.0f);
		}
		return duration;
	}
	
	public float HideLock(float duration = 0) {
		if (duration > 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setAlphaLock"));
		} else {
			setAlphaLock(0.0f);
		}
		return duration;
	}
	
	public float ShowDesaturate(float duration) {
			if (duration > 0) {
				iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setDesaturation"));
			} else {
				setDesaturation(1.0f);
			}
			return duration;
		}
	
	public float HideDesaturate(float duration = 0) {
		if (duration > 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setDesaturation"));
		} else {
			setDesaturation(0.0f);
		}
		return duration;
	}
	
	private void ChangeIconShader(string newShaderName) {
	}
	
	/// <summary>
	/// Unlike the other helpers these two always start a tween, even for a zero duration.
	/// </summary>
	public float ShowIcon(float duration) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setIcon"));
			return duration;
		}
	
	public float HideIcon(float duration = 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setIcon"));
			return duration;
		}
	
	/// <summary>
	/// Показать фотографию выбранного друга, текущего игрока на этой местности.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public float ShowPhoto(float duration)
	{
		// Only exactly 0 applies the alpha at once; any other duration, negative included, starts
		// a tween.
		if (duration == 0)
			setPhoto(1f);
		else
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setPhoto"));

		return duration;
	}
	
	/// <summary>
	/// Спрятать фотографию.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public float HidePhoto(float duration = 0)
	{
		if (duration == 0)
			setPhoto(0f);
		else
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setPhoto"));

		return duration;
	}
	
	/// <summary>
	/// Always starts a tween, even for a zero duration, and always records the _Hardcore entry. The
	/// effect is parented to the hardcore sprite.
	/// </summary>
	public float SetHardcore(float duration = 0, GameObject withEffect = null) {
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setAlphaHardcore"));
		StatisticsController.instance.addToList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Hardcore");
		isHardcore = true;
		
		if (withEffect) {
			GameObject myEffect = Instantiate(withEffect) as GameObject;
			myEffect.transform.parent = hardcoreIcon.transform;
			myEffect.transform.localPosition = Vector3.zero;
		}
		return duration;
	}
	
	public float SetInferno(float duration = 0, GameObject withEffect = null) {
		// With no inferno sprites nothing is faded, but the flag and the _Inferno entry are still
		// written below. The effect is only created when duration is positive.
		if (infernoObjects != null && infernoObjects.Length > 0) {
			if (duration > 0) {
				iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setAlphaInferno"));
				if (withEffect) {
					GameObject myEffect = Instantiate(withEffect) as GameObject;
					myEffect.transform.parent = transform;
					myEffect.transform.localPosition = Vector3.zero;
				}
			} else {
				setAlphaInferno(1f);
			}
		}
		
		StatisticsController.instance.addToList(StatisticsController.Lists.OpenedMaps, gameObject.name + "_Inferno");
		
		isInferno = true;
		
		return duration;
	}
	
	/// <summary>
	/// Clears the flag but leaves the _Inferno entry in OpenedMaps, so the next Awake calls
	/// SetInferno again.
	/// </summary>
	public float RemoveInferno(float duration = 0) {
		if (infernoObjects != null && infernoObjects.Length > 0) {
			if (duration > 0) {
				iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setAlphaInferno"));
			} else {
				setAlphaInferno(0f);
			}
		}
		
		isInferno = false;
		
		return duration;
	}
	
	/// <summary>
	/// Показать панель звезд, которые нужно накопить, для разблокировки следующего МэпАйко.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public float ShowStarsPanel(float duration = 0) {
		if (duration > 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", duration, "onupdate", "setAlphaStarsPanel"));
		} else {
			setAlphaStarsPanel(1f);
		}
		return duration;
	}
	
	/// <summary>
	/// Спрятать панель звезд, которые нужно накопить, для разблокировки следующего МэпАйко.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public float HideStarsPanel(float duration = 0) {
		if (duration > 0) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", duration, "onupdate", "setAlphaStarsPanel"));
		} else {
			setAlphaStarsPanel(0f);
		}
		return duration;
	}
	
	
	
	private void setAlphaHardcore(float newValue) {
		setAlpha(hardcoreIcon, newValue);
	}
	
	private void setAlphaInferno(float newValue) {
		for(int i = 0; i < infernoObjects.Length; i++) {
			setAlpha(infernoObjects[i], newValue);
		}
	}
	
	private void setAlphaStarsPanel(float newValue) {
		setAlpha(starPanel, newValue);
		setAlpha(starLabel, newValue);
		// The star follows the panel's alpha only once at least one star is shown.
		if (starsCount > 0)
			setAlpha(star, newValue);
	}
	
	private void setDesaturation(float newValue) {
		setAlpha(desaturate, newValue);
	}
	
	private void setIcon(float newValue) {
		setAlpha(icon, newValue);
	}
	
	private void setAlphaLock(float newValue) {
		setAlpha(lockIcon, newValue);
	}
	
	private void setPhoto(float newValue) 
	{
		setAlpha(photoImage, newValue);
		setAlpha(photoBorder, newValue);
	}
	
	/// <summary>
	/// Each overload keeps RGB and replaces only alpha. The Renderer version edits the material's
	/// _Color; Renderer.material gives this renderer its own material instance.
	/// </summary>
	private void setAlpha(SpriteText obj, float newValue) {
		Color newColor = obj.Color;
		newColor.a = newValue;
		obj.SetColor(newColor);
	}
	
	private void setAlpha(PackedSprite obj, float newValue) {
		Color newColor = obj.Color;
		newColor.a = newValue;
		obj.SetColor(newColor);
	}
	
	private void setAlpha(Sprite obj, float newValue) {
		Color newColor = obj.Color;
		newColor.a = newValue;
		obj.SetColor(newColor);
	}
	
	private void setAlpha(Renderer obj, float newValue) {
		Color newColor = obj.material.GetColor("_Color");
		newColor.a = newValue;
		obj.material.SetColor("_Color", newColor);
	}
	
	/// <summary>
	/// Перегружаем все иконки выбора карт, по значению которое нужно выставить по прозрачности.
	/// </summary>
	/// <param name="fadeTo">Value 0f or 1f.</param>
	/// <param name="fadeTime">Fraction of second.</param>
	public static void FadeAllIcons(float fadeTo, float fadeTime = 0.5f) {
		Material iconMat = GUI_MainMapController.instance.iconMaterial;
		Material hellMat = GUI_MainMapController.instance.hellMaterial;
		if (fadeTime > 0) {
			iTween.ValueTo(
				GUI_MainMapController.instance.gameObject, 
				iTween.Hash("from", iconMat.GetColor("_Color").a, "to", fadeTo, "time", fadeTime, "onupdate", "ChangeFadeIcon"
			));
			iTween.ValueTo(
				GUI_MainMapController.instance.gameObject, 
				iTween.Hash("from", hellMat.GetColor("_Color").a, "to", fadeTo, "time", fadeTime, "onupdate", "ChangeFadeHell"
			));
		} else {
			Color col = iconMat.GetColor("_Color");
			iconMat.SetColor("_Color", new Color(col.r, col.g, col.b, fadeTo));
			col = hellMat.GetColor("_Color");
			hellMat.SetColor("_Color", new Color(col.r, col.g, col.b, fadeTo));
		}
		
		// Passing false skips inactive icons.
		GUI_MapIcon[] mapIcons = GameObject.Find("MissionSelect").GetComponentsInChildren<GUI_MapIcon>(false);
		for (int i = 0; i < mapIcons.Length; i++) {
			if (fadeTo == 0) {
				if (mapIcons[i].isUnlock)
					mapIcons[i].HideStarsPanel(fadeTime);
				
				if (mapIcons[i].isHavePhotoImage)
					mapIcons[i].HidePhoto(fadeTime);
				
				mapIcons[i].HideIcon(fadeTime);
			}
			else {
				if (mapIcons[i].isUnlock)
					mapIcons[i].ShowStarsPanel(fadeTime);

				if (mapIcons[i].isHavePhotoImage)
					mapIcons[i].ShowPhoto(fadeTime);
					
				mapIcons[i].ShowIcon(fadeTime);
			}
		}
	}
	
	/// <summary>
	/// Returns the last locked icon whose name contains "Level", in hierarchy order among active
	/// icons, or null when there is none.
	/// </summary>
	private static GUI_MapIcon GetLastMapIcon() {
		GUI_MapIcon lastMapIcon = null;
		
		GUI_MapIcon[] mapIcons = GameObject.Find("MissionSelect").GetComponentsInChildren<GUI_MapIcon>(false);
		for (int i = 0; i < mapIcons.Length; i++) {
			if(mapIcons[i].name.Contains("Level") && !mapIcons[i].isUnlock) {
				lastMapIcon = mapIcons[i];
			}
		}
		
		return lastMapIcon;
	}
	
	/// <summary>
	/// Moves the hint under the last locked icon's hint anchor, centres it, and fills it with that
	/// level's localized title and the unlock message formatted with its StarsToUnlock. The hint is
	/// stored so HideHint can deactivate it.
	/// </summary>
	public static void ShowHint(GUI_TowerHintParser hint) {
		hint.gameObject.SetActive(true);
		
		GUI_MapIcon lastMapIcon = GetLastMapIcon();
		hint.transform.parent = lastMapIcon.hint;
		hint.transform.localPosition = Vector3.zero;
		hint.reset();
		hint.setString(new string[] {
			TheGame.localization.getLocalizedString("["+lastMapIcon.name+"/Title]"),
			String.Format(TheGame.localization.getLocalizedString("[Message/UnlockLevel]"), lastMapIcon.StarsToUnlock)
		} );
		showedHint = hint;
	}
	
	public static void HideHint() {
		if (showedHint != null) {
			
			showedHint.gameObject.SetActive(false);
			showedHint = null;
		}
	}
	
	/// <summary>
	/// Обновляет аватарки для всех уровней на карте
	/// </summary>
	public static void updateAllPhoto() {
		// Runs only when the Facebook check reports true. Icons, inactive ones included, are
		// indexed by name; Dictionary.Add throws if two share a name.
		VALRORIOSocial.checkFBConnectionWithFriends( (bool obj) => {
			if(obj) {
				Dictionary<string,GUI_MapIcon> mapIcons = new Dictionary<string,GUI_MapIcon>();
				GUI_MapIcon[] temp_mapIcons = GameObject.Find("MissionSelect").GetComponentsInChildren<GUI_MapIcon>(true);
				for (int i = 0; i < temp_mapIcons.Length; i++) {
						mapIcons.Add(temp_mapIcons[i].name, temp_mapIcons[i]);
				}
				ILeaderboardModel model = TheGame.leaderboard.getLeaderboard(LeaderboardAggregator.Network.Facebook);
				model.requestLeaders( (List<LevelLeader> leaders) => {
					if (leaders != null) {
						for (int i = 0; i < leaders.Count; i++) {
							// Entries outside levels 1 to 15 are skipped.
							if(leaders[i].level <1 || leaders[i].level >15) {
								continue;
							}
							// The level index is turned into a level name, then the icon with that
							// name is taken; the indexer throws if no icon has that name.
							string levelName = TheGame.instance.objectsLibrary.GetLevelMetaByIndex(leaders[i].level).levelName;
							GUI_MapIcon mapIcon= mapIcons==null? null : mapIcons[levelName];
							if(mapIcon != null) {
								// int.Parse throws if the total is not an integer string.
								mapIcon._totalPlayers = int.Parse(leaders[i].total);
								mapIcon.updatePhotoImage(leaders[i].leader_id);
							}
						}
					}
					mapIcons.Clear();
					mapIcons = null;
					// Set even when leaders is null.
					GUI_MainMapController.instance.isPhotoUpdated = true;
				});

			}
		}, false);
	}

	public void updatePhotoImage(string userId) {
		// The flag is set when the load starts, before any photo arrives.
		isPhotoUpdated = true;
		PhotoLoader.LoadPhoto(userId, onPhotoLoad);
	}

	private void onPhotoLoad(Texture2D image) {
		// `this != null` uses Unity's comparison, so a callback that arrives after the icon is
		// destroyed does nothing.
		if (image != null && this != null && photo != null) {
			photo.SetActive(true);

			// Extra borders follow the player total: 2 players turn on Border_1 only, 3 or more
			// turn on Border_1 and Border_2, and 0 or 1 leave both off.
			int activeBorder = _totalPlayers > 3 ? 3 : _totalPlayers;
			for (int i = 2; i <= 3; i++)
				photo.transform.FindChild("Border_"+(i-1)).gameObject.SetActive(i<=activeBorder);

			// Slides the photo 43 units along x over one second with easeOutExpo through
			// movePhoto. Each load starts from the current position, so a second load slides it
			// further.
			iTween.ValueTo(photo, iTween.Hash(
				"from",		photo.transform.localPosition,
				"to",		photo.transform.localPosition + new Vector3(43f, 0f, 0f),
				"time",		1,
				"easetype",	iTween.EaseType.easeOutExpo,
				"onupdatetarget",	gameObject,
				"onupdate",	"movePhoto"
			));

			photoImage.renderer.material.mainTexture = image;
		} 
	}

	private void movePhoto(Vector3 newValue) {
		photo.transform.localPosition = newValue;
	}
}
