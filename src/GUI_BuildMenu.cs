/*
 * Shows a radial menu around the placeholder, tower or landmark the player taps in the world. The
 * menu fills it with pooled buttons for building, selling or casting a landmark ability. Most
 * actions take two taps. The first tap previews the action (ghost, range circle, hint) and arms
 * the button through currentButton. updateMenu then redraws that button as a green Accept. The
 * second tap carries the action out through buildTower, sellTower or castLandmarkAbility.
 * hitObject, buttonsList, currentButton and menuShown are shared by every path and are cleared
 * together in closeMenu. Start must run before any tap is handled, because it creates the circle,
 * range and hint objects that the other methods move around.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_BuildMenu : GUI_InGame {
    /// <summary>
    /// These values are written into each button's priority field before
    /// GUI_BuildMenuButton.MenuReposition runs. Upgrade options get 8, sell gets 7, extra buttons
    /// from a BuildMenuExtender get 5, and options on an empty placeholder get 0.
    /// </summary>
    public const float initialButtonPriority = 0f;
    public const float upgradeButtonPriority = 8f;
    public const float sellButtonPriority = 7f;
    public const float specialButtonPriority = 5f;

    /// <summary>
    /// Duration in seconds of the iTween slide used by hideAbilities and showAbilities.
    /// </summary>
    private const float showTime = 0.3f;

    /// <summary>
    /// Backing field for the instance property, filled on first access.
    /// </summary>
    private static GUI_BuildMenu instance_;

    /// <summary>
    /// Side of the menu bounds next to which PlaceHint puts the hint panel.
    /// </summary>
    private enum HintPositionType {
        Bottom,
        Top,
        Left,
        Right
    }

    /// <summary>
    /// Chosen in clickHandler from the tapped object's components. createMenu reads it to pick
    /// createMenuBuildOrder or createMenuLandmark.
    /// </summary>
    public enum BuildMenuType {
        Build,
        Landmark
    };

    public BuildMenuType menuType;

    /// <summary>
    /// Tested first by clickHandler against the GUI camera ray. A hit here means the tap landed on
    /// GUI and is left to that GUI.
    /// </summary>
    public LayerMask uiLayerMask;
    /// <summary>
    /// The placeholder, tower and landmark masks are OR-ed into one mask for the world-camera
    /// raycast.
    /// </summary>
    public LayerMask placeholderLayerMask;
    public LayerMask towerLayerMask;
    public LayerMask landmarkLayerMask;

    /// <summary>
    /// Prefab instantiated once in Start as buildMenu, the parent of all menu buttons while the
    /// menu is open.
    /// </summary>
    public GameObject menuCircle;
    public GameObject priceLabel;
    public GameObject buildEffect;
    public GameObject sellEffect;
    public GameObject upgradeEffect;

    /// <summary>
    /// Prefab instantiated once in Start as rangeCircle, which is scaled to a tower's range and
    /// parked at the origin when hidden.
    /// </summary>
    public GameObject towerRangeCircle;

    public GameObject ghostTower;

    /// <summary>
    /// Prefab instantiated once in Start as towerHintObject. It must carry GUI_TowerHintParser and
    /// GUI_NinePath_Panel, because createHint and PlaceHint read both.
    /// </summary>
    public GameObject towersHintWindow;

    /// <summary>
    /// Raised after a tap opens a menu.
    /// </summary>
    public Action onOpen;
    /// <summary>
    /// Raised after an accepted build has charged the money and recorded statistics.
    /// </summary>
    public Action onBuildTower;
    /// <summary>
    /// Raised at the end of every closeMenu. The argument tells whether the menu was captured at
    /// that moment.
    /// </summary>
    public Action<bool> onClose;

    private PackedSprite circle_;

    /// <summary>
    /// While true, closeMenu leaves the placeholder's ghost visible. buildTower sets it after an
    /// accepted build, and createMenuBuildOrder and onMaterialsReady clear it.
    /// </summary>
    private bool dontResetGhostImmediately_ = false;

    /// <summary>
    /// Looks up the scene object named "GUI_BuildMenu" on first use and caches its component.
    /// </summary>
    public static GUI_BuildMenu instance {
        get {
            if (instance_ == null) {
                instance_ = GameObject.Find("GUI_BuildMenu").GetComponent<GUI_BuildMenu>();
            }
            return instance_;
        }
    }

    /// <summary>
    /// Instance of menuCircle. It is moved to the tapped object when a menu opens and back to the
    /// origin with unit scale when it closes.
    /// </summary>
    private GameObject buildMenu;

    /// <summary>
    /// The button armed by a first tap. updateMenu draws it as a green Accept button instead of
    /// restoring its saved state, and closeMenu sets it back to null.
    /// </summary>
    private GUI_Build_Landmark_MenuButton currentButton;

    private GameObject rangeCircle;
    private GameObject towerHintObject;

    /// <summary>
    /// menuEnable_ is an external on/off switch for taps. menuCaptured_ is set by CaptureMenu and
    /// cleared 0.25 s after ReleaseMenu. While it is set, taps are ignored and closeMenu keeps
    /// hitObject.
    /// </summary>
    private bool menuEnable_ = true;
    private bool menuCaptured_ = false;

    /// <summary>
    /// Buttons currently shown, all taken from buttonPool or from extenders. closeMenu recycles the
    /// pool and empties this list, and getMenuRect measures the menu from it.
    /// </summary>
    List<GUI_BuildMenuButton> buttonsList = new List<GUI_BuildMenuButton>();

    ObjectsPool buttonPool;

    private Camera guiCam_;

    private GameObject guiAbilities_;

    /// <summary>
    /// Resting position of GUI_Abilities, captured the first time the guiAbilities property finds
    /// it. The slide tweens are offset from here.
    /// </summary>
    private Vector3 guiAbilitiesPosition = Vector3.zero;
    /// <summary>
    /// Side used for the last hint. createHint tries it first but turns Left or Right back into
    /// Bottom.
    /// </summary>
    HintPositionType currentPosType;

    public float sellMdf = 0.5f;

    public bool menuEnable {
        get {
            return menuEnable_;
        }
        set {
            menuEnable_ = value;
        }
    }
    /// <summary>
    /// Lazily fetched sprite of buildMenu, so it needs Start to have created buildMenu.
    /// </summary>
    private PackedSprite circle {
        get {
            if (circle_ == null) {
                circle_ = buildMenu.GetComponent<PackedSprite>();
            }
            return circle_;
        }
    }

    /// <summary>
    /// Half the circle sprite's width, so a circle sized 200 wide gives 100.
    /// </summary>
    public float menuRadius {
        get {
            return circle.width / 2;
        }
    }

    /// <summary>
    /// Returns the origin when no object is selected, because the circle is parked there while
    /// closed.
    /// </summary>
    public Vector3 menuPosition {
        get {
            if (hitObject) {
                return circle.transform.position;
            }
            else {
                return Vector3.zero;
            }
        }
    }

    /// <summary>
    /// True from the end of createMenu until closeMenu. onMoneyChanged uses it to refresh buttons
    /// only while visible.
    /// </summary>
    public bool menuShown
    { get; private set; }

    /// <summary>
    /// Transform of the selected placeholder or landmark. For a tower collider it is the tower's
    /// parent. Sell, build and range code read their Placeholder from it.
    /// </summary>
    public Transform hitObject
    { get; private set; }

    /// <summary>
    /// Camera found by the "GUICamera" tag. PlaceHint uses it to turn viewport corners into world
    /// bounds.
    /// </summary>
    private Camera guiCam {
        get {
            if (guiCam_ == null) {
                guiCam_ = GameObject.FindGameObjectWithTag("GUICamera").camera;
            }
            return guiCam_;
        }
    }

    /// <summary>
    /// Resolves GUI_Abilities by name once and remembers its starting position for the slide
    /// tweens.
    /// </summary>
    private GameObject guiAbilities {
        get {
            if (guiAbilities_ == null) {
                guiAbilities_ = GameObject.Find("GUI_Abilities");
                if (guiAbilities_ != null) {
                    guiAbilitiesPosition = guiAbilities_.transform.position;
                }
            }
            return guiAbilities_;
        }
    }

    /// <summary>
    /// Registers the tap listener and fetches the button pool. It then creates the circle, range
    /// and hint objects as children of this object and subscribes to money changes so affordability
    /// stays current.
    /// </summary>
    private void Start () {
        UIManager.instance.AddMouseTouchPtrListener(clickHandler);

        buttonPool = PoolsAggregator.instance.getPool(PoolsAggregator.PoolNames.BuildButtonsPool);

        //create menu object;
        buildMenu = Instantiate(menuCircle, Vector3.zero, Quaternion.identity) as GameObject;
        buildMenu.transform.parent = transform;

        //create range circle object;
        rangeCircle = Instantiate(towerRangeCircle, Vector3.zero, Quaternion.identity) as GameObject;
        rangeCircle.transform.parent = transform;

        //create hint object
        towerHintObject = Instantiate(towersHintWindow, Vector3.zero, Quaternion.identity) as GameObject;
        towerHintObject.transform.parent = transform;

        GameSettings.instance.onMoneyChanged += onMoneyChanged;
    }

    /// <summary>
    /// Ignores taps while the game is paused, while an ability cast is being targeted, while the
    /// menu is disabled, or while it is captured. Only TAP events go on to the raycasts.
    /// </summary>
    public void clickHandler(POINTER_INFO ptr) {
        if (TheGame.pause || GUI_Abilities.castSelected != null || !menuEnable || menuCaptured_) {
            return;
        }

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            Ray guiRay = GameObject.FindGameObjectWithTag("GUICamera").camera.ScreenPointToRay(Input.mousePosition);
            Ray worldRay = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(guiRay, out hit, 1000, uiLayerMask)) {
                //do nothing
            }
            else if (Physics.Raycast(worldRay, out hit, 1000, placeholderLayerMask|towerLayerMask|landmarkLayerMask)) {

                //where we clicked?
                Transform prevtHitObject = hitObject;
                bool hasPrevMenu = menuShown;
                closeMenuWithCheck();

                hitObject = hit.collider.transform;
                TowerBase tB = hitObject.GetComponent<TowerBase>();
                // A tower's collider is a child of its placeholder, so selection moves up to the
                // parent that holds the Placeholder.
                if (tB != null) {
                    hitObject = tB.transform.parent;
                }


                if ((prevtHitObject != hitObject) || !hasPrevMenu) {
                    Landmark landmark = hitObject.GetComponent<Landmark>();
                    Placeholder placeholder = hitObject.GetComponent<Placeholder>();

                    // If the object has neither component, menuType keeps its previous value.
                    if (placeholder != null) {
                        menuType = BuildMenuType.Build;
                    }
                    else if (landmark) {
                        menuType = BuildMenuType.Landmark;
                    }

                    // A busy placeholder gets no menu, though hitObject now points to it.
                    // Landmarks always open.
                    if ((placeholder == null) || ((placeholder != null) && !placeholder.busy)) {
                        createMenu();
                        onMenuShow();
                    }
                }
            }
            else {
                // A tap that hits neither GUI nor a selectable object just closes any open menu.
                closeMenuWithCheck();
            }

        }
    }

    /// <summary>
    /// Handler that removes itself from the sender's event and lets closeMenu hide ghosts again.
    /// </summary>
    private void onMaterialsReady(AsyncLoadableObject sender) {
        sender.onMaterialsReady -= onMaterialsReady;
        dontResetGhostImmediately_ = false;
        Debug.Log("ResetGhost ()");
    }

    /// <summary>
    /// Accept buttons build. Any other button type only previews: it shows range, ghost and hint
    /// for the prefab in userData and arms the button, so the next tap arrives as Accept.
    /// placeholder is read before closeMenu because closeMenu may null hitObject.
    /// </summary>
    private void buildTower(GUI_Build_Landmark_MenuButton button) {
        GameObject towerToCreate = button.userData as GameObject;
        Placeholder placeholder = null;
        if (hitObject != null) {
            placeholder = hitObject.GetComponent<Placeholder>();
        }


        if (button.buttonType == GUI_Build_Landmark_MenuButton.ButtonType.Accept) {
            if (button.buttonEnabled) {
                // closeMenu runs while the flag is still false, since createMenuBuildOrder cleared
                // it, so the ghost is hidden here. The flag set next only affects later closeMenu
                // calls until a new build menu opens.
                closeMenu();
                dontResetGhostImmediately_ = true;

                TowerBase tower = placeholder.buildTower(towerToCreate);
                // Money is charged after the build, using the new tower's upgradedCost. updateMenu
                // enables Accept only when money is at least the button's cost.
                GameSettings.instance.money -= tower.upgradedCost;
                GameSettings.instance.towerIsBuilded = true;

                stat_GoldSpent(tower.upgradedCost);
                stat_BuildTower(tower.name);
                OnlineStat_TowerBuild(tower, placeholder.name);

                if (onBuildTower != null) {
                    onBuildTower();
                }
            }
        }
        else {
            // The preview draws the range circle from the prefab's upgradedRange and a ghost of
            // the prefab on the placeholder, then rebuilds the hint for the prefab's name.
            createRange(towerToCreate);
            createGhost(towerToCreate);
            resetHint();
            createHint(towerToCreate.name);
            currentButton = button;
            updateMenu();
        }
    }

    /// <summary>
    /// Does nothing unless the landmark is Ready. Ability buttons are created in Landmark mode, so
    /// the first tap takes the else branch and arms the button. updateMenu then switches it to
    /// Build mode, and the second tap either opens the ability's own menu (the build menu stays
    /// open) or casts and closes.
    /// </summary>
    private void castLandmarkAbility(GUI_Build_Landmark_MenuButton button) {
        LandmarkAbility ability = button.userData as LandmarkAbility;
        Landmark landmark = ability.landmark;
        if (landmark.state != Landmark.State.Ready) {
            return;
        }

        if (button.buttonMode == GUI_Build_Landmark_MenuButton.ButtonMode.Build) {

            if (ability.getMenu) {
                ability.abilitySelected();
            }
            else {
                landmark.castAbility(ability);
                closeMenu();
            }
        }
        else {
            currentButton = button;
            createHint(ability.name);
            updateMenu();
        }
    }

    /// <summary>
    /// The sale value is the floor of the tower's upgradedSellPrice, so 37.8 pays 37. The sell
    /// button is created with type Sell, so the first tap only arms it and shows the sell hint with
    /// that amount. On Accept, money and statistics are updated before closeMenu and destroyTower.
    /// The local placeholder keeps the reference after closeMenu clears hitObject.
    /// </summary>
    private void sellTower(GUI_Build_Landmark_MenuButton button) {
        Placeholder placeholder = null;
        if (hitObject != null) {
            placeholder = hitObject.GetComponent<Placeholder>();
        }
        int moneyForSell = Mathf.FloorToInt((placeholder.tower.upgradedSellPrice * 1));

        if (button.buttonType == GUI_Build_Landmark_MenuButton.ButtonType.Accept) {
            GameSettings.instance.money += moneyForSell;

            stat_SellTower(moneyForSell);
            OnlineStat_TowerSell(placeholder.tower, placeholder.name);

            closeMenu();
            placeholder.destroyTower();
        }
        else {
            resetGhost();
            currentButton = button;
            createHint(placeholder.tower.name, true, moneyForSell);
            updateMenu();
        }
    }

    private void onMenuShow() {
        if (onOpen != null) {
            onOpen();
        }
    }

    private void onMenuDestroy() {
    }

    /// <summary>
    /// Any money change re-evaluates which buttons are affordable while the menu is open.
    /// </summary>
    private void onMoneyChanged(int diff, int current) {
        if (menuShown) {
            updateMenu();
        }
    }

    /// <summary>
    /// Blocks taps and keeps hitObject through closeMenu until ReleaseMenu's delay ends.
    /// </summary>
    public void CaptureMenu() {
        menuCaptured_ = true;
    }

    public void ReleaseMenu() {
        StartCoroutine(enabledMenuWithDelay());
    }

    /// <summary>
    /// The 0.25 s wait keeps the releasing tap itself from reaching clickHandler as a new
    /// selection.
    /// </summary>
    IEnumerator enabledMenuWithDelay() {
        yield return new WaitForSeconds(0.25f);
        menuCaptured_ = false;
    }

    /// <summary>
    /// Lets callers close without running closeMenu's side effects, such as onClose and ability
    /// reshow, when nothing is open.
    /// </summary>
    public void closeMenuWithCheck() {
        if (menuShown) {
            closeMenu();
        }
    }

    /// <summary>
    /// Undoes createMenu. It drops the parallax entry, parks and recycles all pooled buttons, and
    /// lets tower and landmark extenders reset their extra buttons. It then hides range, ghost
    /// (unless dontResetGhostImmediately_) and hint, and parks the circle. quick skips reshowing
    /// GUI_Abilities, and onClose is always raised last.
    /// </summary>
    public void closeMenu (bool quick = false) {
        (FindObjectOfType(typeof(Zoom)) as Zoom).delParalaxObject(buildMenu);

        // Buttons are moved to the origin before the pool takes them back, so recycled buttons do
        // not linger at their old menu slots.
        if (buttonsList != null) {
            for (int i = 0; i < buttonsList.Count; i++) {
                buttonsList[i].transform.position = Vector3.zero;
            }
        }

        if (buttonPool != null) {
            buttonPool.recycleAllGameObject();
        }
        buttonsList.Clear();

        Placeholder placeholder = null;
        if (hitObject != null) {
            placeholder = hitObject.GetComponent<Placeholder>();
        }

        // Both the placeholder's tower and any landmark bound to hitObject may have added their
        // own buttons, so each gets a chance to reset them.
        if (placeholder != null) {
            BuildMenuExtender btn = placeholder.tower as BuildMenuExtender;
            if (btn != null) {
                btn.resetExtraButtons();
            }
        }


        BuildMenuExtender lBtn = Utils.bindObject<Landmark>(hitObject) as BuildMenuExtender;
        if (lBtn != null) {
            lBtn.resetExtraButtons();
        }
        

        //destroy range circle
        resetRange();

        if (!dontResetGhostImmediately_) {
            resetGhost();
        }
            

        resetHint();

        buildMenu.transform.position = Vector3.zero;
        buildMenu.transform.localScale = Vector3.one;
        menuShown = false;

        currentButton = null;
        // While the menu is captured, the selection survives closing so later code can still act
        // on the same object.
        if (!menuCaptured_) {
            hitObject = null;
        }

        if (!quick) {
            GUI_Abilities.instance.showAbilities();
        }
        if (onClose != null) {
            onClose(menuCaptured_);
        }
        onMenuDestroy();
    }

    /// <summary>
    /// For every Build_Landmark button, LockTower buttons are disabled, and the image is dimmed
    /// when money is below cost. The armed button becomes Build/Accept/Green and is enabled only if
    /// affordable. Every other button is restored with loadState to what saveState stored at
    /// creation. For example, with 90 money and an armed 100-cost button, buttonEnabled is false
    /// and buildTower ignores the tap.
    /// </summary>
    public void updateMenu() {
        GUI_Build_Landmark_MenuButton castButton = null;
        foreach (GUI_BuildMenuButton button in buttonsList) {
            castButton = button.GetComponent<GUI_Build_Landmark_MenuButton>();
            if (castButton == null) {
                continue;
            }

            castButton.buttonEnabled = castButton.buttonType != GUI_Build_Landmark_MenuButton.ButtonType.LockTower;
            castButton.buttonImageEnabled = GameSettings.instance.money >= castButton.cost;

            if (currentButton == castButton) {
                castButton.buttonMode = GUI_Build_Landmark_MenuButton.ButtonMode.Build;
                castButton.buttonType = GUI_Build_Landmark_MenuButton.ButtonType.Accept;
                castButton.buttonStyle = GUI_Build_Landmark_MenuButton.ButtonStyle.GreenButton;
                castButton.buttonEnabled = castButton.buttonImageEnabled;
            }
            else {
                castButton.loadState();
            }
        }
    }

    /// <summary>
    /// Fills the menu for menuType, registers the circle with the camera's Zoom for parallax, and
    /// hides the ability bar. It optionally plays the scale-in tween, then marks the menu shown and
    /// plays the open sound.
    /// </summary>
    private void createMenu(bool showEffect = true) {
        switch (menuType) {
            case BuildMenuType.Build:
                createMenuBuildOrder();
                break;

            case BuildMenuType.Landmark:
                createMenuLandmark();
                break;
        }

        // The parallax entry is scaled by the GUI camera's pixel-to-unit factor so the menu
        // follows the world on both axes while zooming or scrolling.
        Zoom.ParalaxObject tmpObject = new Zoom.ParalaxObject(buildMenu, Utils.pixelInUnityPoint(GameObject.FindGameObjectWithTag("GUICamera").camera), true, Zoom.ScrollSides.XY);
        (Camera.main.GetComponent<Zoom>()).addNewParalaxObject(tmpObject);


        GUI_Abilities.instance.hideAbilities();

        if (showEffect) {
            StartCoroutine(menuScale());
        }

        menuShown = true;

        AudioManager.instance.playSound("uiSFX/uiBuildMenuOpen", gameObject, false, true, Vector3.zero);
    }

    /// <summary>
    /// Stops any running tween, sets scale to zero, waits one frame and zeroes it again, then
    /// tweens to full size over 0.5 s. The tween ignores time scale, so it also animates when the
    /// game's time scale is zero.
    /// </summary>
    private IEnumerator menuScale() {
        iTween.Stop(buildMenu);
        buildMenu.transform.localScale = Vector3.zero;
        yield return null;
        buildMenu.transform.localScale = Vector3.zero;

        iTween.ScaleTo(buildMenu, iTween.Hash(
            "scale", Vector3.one,
            "time", .5f,
            "oncomplete", "onCompleteScale",
            "ignoretimescale", true));
    }

    /// <summary>
    /// Positions the circle over the placeholder at this object's height and sizes it from the
    /// BuildOrder. With a tower present, it adds a sell button, the current range circle and
    /// extender buttons. It then adds one button per entry in towersToBuild, locking those not yet
    /// available, and repositions all buttons. Nothing but updateMenu runs when the placeholder has
    /// no BuildOrder.
    /// </summary>
    private void createMenuBuildOrder() {
        dontResetGhostImmediately_ = false;

        Placeholder placeholder = hitObject.GetComponent<Placeholder>();
        BuildOrder buildInfo = null;
        if (placeholder != null) {
            buildInfo = placeholder.buildOrder;
        }

        if (buildInfo != null) {
            Vector3 menuPosition = new Vector3(hitObject.position.x, transform.position.y, hitObject.position.z);
            buildMenu.transform.position = menuPosition;
            circle.SetSize(buildInfo.menuCircleRadius, buildInfo.menuCircleRadius);

            if (placeholder.hasTower) {
                GUI_Build_Landmark_MenuButton upgradeButton = buttonPool.getGameObject().GetComponent<GUI_Build_Landmark_MenuButton>();
                // The sell button takes slot 3 of a 4-slot layout over the full 360 degrees.
                GUI_Build_Landmark_MenuButton.setButtonOptions(ref upgradeButton, GUI_Build_Landmark_MenuButton.ButtonMode.Build, GUI_Build_Landmark_MenuButton.ButtonType.Sell, GUI_Build_Landmark_MenuButton.ButtonStyle.RedButton, GUI_Build_Landmark_MenuButton.CircleType.GunTower, 0, GUI_BuildMenuButton.calculateButtonPosition(4, 3, 0, 360), buildMenu.transform);
                upgradeButton.onClick += sellTower;
                upgradeButton.GetComponent<GUI_BuildMenuButton>().priority = GUI_BuildMenu.sellButtonPriority;
                upgradeButton.saveState();
                buttonsList.Add(upgradeButton.GetComponent<GUI_BuildMenuButton>());

                //make gui effect from tower option
                createRange(buildInfo.gameObject);

                // buildOrder here belongs to the built tower, so its TowerBase may also act as a
                // BuildMenuExtender that supplies extra buttons.
                BuildMenuExtender btn = (buildInfo.GetComponent<TowerBase>() as BuildMenuExtender);
                if (btn != null) {
                    List<GuiBuildMenuButton> buttonList = btn.getExtraButtons(this, buildMenu.transform);
                    if (buttonList != null) {
                        for (int i = 0; i < buttonList.Count; i++) {
                            buttonList[i].GetComponent<GUI_BuildMenuButton>().priority = GUI_BuildMenu.specialButtonPriority;
                            buttonsList.Add(buttonList[i].GetComponent<GUI_BuildMenuButton>());
                        }
                    }
                }
            }



            if (buildInfo.towersToBuild != null) {
                for (int i = 0; i < buildInfo.towersToBuild.Length; i++) {
                    BuildOrder tmpInfo = buildInfo.towersToBuild[i].GetComponent<BuildOrder>();
                    // The cost shown and charged for an option is the prefab TowerBase's
                    // upgradedCost.
                    int towerCost = tmpInfo.GetComponent<TowerBase>().upgradedCost;

                    GUI_Build_Landmark_MenuButton towerButton = buttonPool.getGameObject().GetComponent<GUI_Build_Landmark_MenuButton>();

                    // Slot layout depends on the option count. One option uses offset 90 over 360
                    // degrees, three options spread over 160 degrees starting at 35, and any other
                    // count uses offset -144 over 360 degrees.
                    float cicleValue = 360;
                    float cicleOffset = -144;

                    if (buildInfo.towersToBuild.Length == 1) {
                        cicleValue = 360;
                        cicleOffset = 90;
                    }

                    if (buildInfo.towersToBuild.Length == 3) {
                        cicleValue = 160;
                        cicleOffset = 35;
                    }
                    GUI_Build_Landmark_MenuButton.setButtonOptions(ref towerButton, GUI_Build_Landmark_MenuButton.ButtonMode.Build, tmpInfo.buttonIcon, tmpInfo.buttonStyle, tmpInfo.circleType, towerCost, GUI_BuildMenuButton.calculateButtonPosition(buildInfo.towersToBuild.Length, i, cicleOffset, cicleValue), buildMenu.transform);

                    if (placeholder.hasTower) {
                        towerButton.GetComponent<GUI_BuildMenuButton>().priority = GUI_BuildMenu.upgradeButtonPriority;
                    }
                    else {
                        towerButton.GetComponent<GUI_BuildMenuButton>().priority = GUI_BuildMenu.initialButtonPriority;
                    }

                    towerButton.userData = (buildInfo.towersToBuild[i] as GameObject);
                    towerButton.onClick += buildTower;

                    // An unavailable tower gets the lock style and type and cost 0. updateMenu
                    // then keeps it disabled, and buildTower neither builds nor previews from it
                    // while armed.
                    if (!(GameSettings.instance.towerIsAvailable(tmpInfo))) {
                        towerButton.buttonStyle = GUI_Build_Landmark_MenuButton.ButtonStyle.TowerButton;
                        towerButton.buttonType = GUI_Build_Landmark_MenuButton.ButtonType.LockTower;
                        towerButton.cost = 0;
                    }

                    // saveState comes after every option is set, so later loadState calls in
                    // updateMenu restore the locked or normal look.
                    towerButton.saveState();
                    buttonsList.Add(towerButton.GetComponent<GUI_BuildMenuButton>());
                }
            }
            
            GUI_BuildMenuButton.MenuReposition();

            if (placeholder.hasTower) {
                createHint(buildInfo.name);
            }
        }

        updateMenu();
    }

    /// <summary>
    /// Places the circle over the landmark and adds one button per ability, each costed by
    /// landmarkAbilityCost and showing a cooldown bar. Extra extender buttons follow before
    /// repositioning. The angle offset is -90 for two abilities, 0 for three and 360 for any other
    /// count, always over a full circle.
    /// </summary>
    private void createMenuLandmark() {
        Landmark landmark = hitObject.GetComponent<Landmark>();

        if (landmark != null) {
            Vector3 menuPosition = new Vector3(hitObject.position.x, transform.position.y, hitObject.position.z);
            buildMenu.transform.position = menuPosition;

            if (landmark.abilitiesList != null) {
                float circle = 360;

                int circleOffset = 0;

                switch (landmark.abilitiesList.Length) {
                    case 2:
                        circleOffset = -90;
                        break;
                    case 3:
                        circleOffset = 0;
                        break;
                    default:
                        circleOffset = 360;
                        break;
                }
                
                for (int i = 0; i < landmark.abilitiesList.Length; i++) {
                    LandmarkAbility ability = landmark.abilitiesList[i].GetComponent<LandmarkAbility>();

                    GUI_Build_Landmark_MenuButton abilityButton = buttonPool.getGameObject().GetComponent<GUI_Build_Landmark_MenuButton>();
                    GUI_Build_Landmark_MenuButton.setButtonOptions(ref abilityButton, GUI_Build_Landmark_MenuButton.ButtonMode.Landmark, GUI_Build_Landmark_MenuButton.ButtonType.Accept, GUI_Build_Landmark_MenuButton.ButtonStyle.TowerButton, GUI_Build_Landmark_MenuButton.CircleType.GunTower, ability.landmarkAbilityCost, (GUI_BuildMenuButton.calculateButtonPosition(landmark.abilitiesList.Length, i, circleOffset, circle)), buildMenu.transform);
                    abilityButton.landmarkImageName = ability.name;
                    abilityButton.userData = ability;

                    // The progress bar is fetched from the button's children only when not already
                    // assigned, then given the landmark's cooldown as its maximum.
                    if (!abilityButton.progBar) {
                        abilityButton.progBar = abilityButton.GetComponentInChildren<GUI_ArcProgressBar>();
                    }
                    abilityButton.progBar.maxCooldownValue = landmark.cooldown;

                    abilityButton.onClick += castLandmarkAbility;
                    buttonsList.Add(abilityButton.GetComponent<GUI_BuildMenuButton>());
                    abilityButton.saveState();

                }

                BuildMenuExtender btn = (landmark.GetComponent<Landmark>() as BuildMenuExtender);
                if (btn != null) {
                    List<GuiBuildMenuButton> buttonList = btn.getExtraButtons(this, buildMenu.transform);
                    if (buttonList != null) {
                        for (int i = 0; i < buttonList.Count; i++) {
                            buttonList[i].GetComponent<GUI_BuildMenuButton>().priority = GUI_BuildMenu.specialButtonPriority;
                            buttonsList.Add(buttonList[i].GetComponent<GUI_BuildMenuButton>());
                        }
                    }
                }
            }
            GUI_BuildMenuButton.MenuReposition();
        }

        updateMenu();

    }

    /// <summary>
    /// Requires hitObject to be a landmark and every Build_Landmark button to hold a
    /// LandmarkAbility in userData. The countdown is shown unless the landmark is Casting. While it
    /// is Ready but money is below that ability's cost, newValue is replaced by the full cooldown
    /// and the timer is hidden.
    /// </summary>
    public void setProgBarValue(float newValue) {
        Landmark landmark = hitObject.GetComponent<Landmark>();

        GUI_Build_Landmark_MenuButton castButton = null;
        foreach (GUI_BuildMenuButton button in buttonsList) {
            castButton = button.GetComponent<GUI_Build_Landmark_MenuButton>();
            if (castButton == null) {
                continue;
            }

            bool showCooldown = landmark.state != Landmark.State.Casting;
            if ((GameSettings.instance.money < ((LandmarkAbility)castButton.userData).landmarkAbilityCost) && (landmark.state == Landmark.State.Ready)) {
                newValue = landmark.cooldown;
                showCooldown = false;
            }

            castButton.progBar.currentValue = newValue;
            castButton.progBar.showTimer = showCooldown;
        }


    }

    /// <summary>
    /// Uses the tower prefab's upgradedRange and places the circle at height 300 over the selected
    /// object.
    /// </summary>
    public void createRange(GameObject tower) {
        Vector3 position = new Vector3(hitObject.position.x, 300, hitObject.position.z);
        int range = tower.GetComponent<TowerBase>().upgradedRange;

        createRange(position, range);
    }

    public void createRange(Vector3 position, float range) {
        // Range is a radius, so sprite size is its double. Height is squashed by
        // perspectiveFactor: range 120 gives width 240 and height 240 × perspectiveFactor.
        range = range*2;

        rangeCircle.transform.position = position;
        rangeCircle.GetComponent<PackedSprite>().width = range;
        rangeCircle.GetComponent<PackedSprite>().height = range * GameSettings.instance.perspectiveFactor;
        rangeCircle.GetComponent<PackedSprite>().UpdateCamera();
    }

    /// <summary>
    /// Hiding means parking at the origin. The null check covers calls before Start has created the
    /// circle.
    /// </summary>
    public void resetRange() {
        if (rangeCircle != null) {
            rangeCircle.transform.position = Vector3.zero;
        }
    }

    /// <summary>
    /// Ghosts exist only on placeholders, so selected landmarks are skipped silently.
    /// </summary>
    private void createGhost(GameObject tower) {
        if (hitObject != null) {
            Placeholder placeholder = hitObject.GetComponent<Placeholder>();
            if (placeholder != null) {
                placeholder.showGhost(tower);
            }
        }
    }

    private void resetGhost() {
        if (hitObject != null) {
            Placeholder placeholder = hitObject.GetComponent<Placeholder>();
            if (placeholder != null) {
                placeholder.hideGhost();
            }
        }
    }

    /// <summary>
    /// Computes the hint centre beside menuRect on the given side, with fixed offsets. Rect y is
    /// world z. The method then measures the gaps between the hint and the GUI camera's screen
    /// edges. It returns Vector3.zero when the hint would cross the edge on that side, otherwise it
    /// moves the hint there. currentPosType is updated even when the side is rejected.
    /// </summary>
    private Vector3 PlaceHint (HintPositionType posType, Rect menuRect, Vector3 buildMenuPosition) {

        float hintWidth = towerHintObject.GetComponent<GUI_NinePath_Panel>().width;
        float hintHeight = towerHintObject.GetComponent<GUI_NinePath_Panel>().height;

        Vector3 hintPosition = Vector3.zero;

        switch (posType) {
            case HintPositionType.Top:
                hintPosition = new Vector3(buildMenuPosition.x, buildMenuPosition.y, menuRect.yMax + hintHeight / 2 - 14);
                break;
            case HintPositionType.Bottom:
                hintPosition = new Vector3(buildMenuPosition.x, buildMenuPosition.y, menuRect.yMin - hintHeight / 2);
                break;
            case HintPositionType.Left:
                hintPosition = new Vector3(menuRect.xMin - hintWidth / 2 + 24, buildMenuPosition.y, buildMenuPosition.z);
                break;
       
            case HintPositionType.Right:
                hintPosition = new Vector3(menuRect.xMax + hintWidth / 2 - 11, buildMenuPosition.y, buildMenuPosition.z);
                break;
        }

        currentPosType = posType;

        //check borders of screen
        float dL = (hintPosition - new Vector3(hintWidth / 2, 0, 0) - guiCam.ViewportToWorldPoint(new Vector3(0, 0, 0))).x;
        float dR = (guiCam.ViewportToWorldPoint(new Vector3(1, 0, 0)) - (hintPosition + new Vector3(hintWidth / 2, 0, 0))).x;
        float dU = (guiCam.ViewportToWorldPoint(new Vector3(0, 1, 0)) - (hintPosition + new Vector3(0, 0, hintHeight / 2))).z;
        float dD = (hintPosition - new Vector3(0, 0, hintHeight / 2) - guiCam.ViewportToWorldPoint(new Vector3(0, 0, 0))).z;

        // Top and Bottom hints slide horizontally when they come within 12 of the left edge or 23
        // of the right edge, rather than being rejected.
        if ((posType == HintPositionType.Top) || (posType == HintPositionType.Bottom)) {
            if (dL < 12) {
                hintPosition.x -= (dL + 12);
            }
            if (dR < 23) {
                hintPosition.x += (dR + 23);
            }
        }

        if (posType == HintPositionType.Bottom && dD < 0) {
            hintPosition = Vector3.zero;
            return hintPosition;
        }

        if (posType == HintPositionType.Top && dU < 0) {
            hintPosition = Vector3.zero;
            return hintPosition;
        }

        if (posType == HintPositionType.Left && dL < 0) {
            hintPosition = Vector3.zero;
            return hintPosition;
        }

        if (posType == HintPositionType.Right && dR < 0) {
            hintPosition = Vector3.zero;
            return hintPosition;
        }

        // A placement that fits always has a non-zero position here, so this only guards against
        // moving the hint to the origin.
        if (hintPosition != Vector3.zero) {
            towerHintObject.transform.position = hintPosition;
        }
        
        return hintPosition;
    }

    /// <summary>
    /// Loads the hint with localization keys "[name/Name]" and either "[name/Hint]" or the
    /// "[Tower/Sell]" text with %n replaced by the sale amount. It then parents the hint under the
    /// menu and tries sides in turn. The order is the last Top/Bottom side, then Bottom, Top, Left
    /// and Right. If none fits, the hint stays where it was.
    /// </summary>
    private void createHint (string towerName, bool isSell = false, int moneyFromSell = 0) {

        //set string
        GUI_TowerHintParser hintLabel = towerHintObject.GetComponent<GUI_TowerHintParser>();
        hintLabel.reset();
        if (isSell) {
            hintLabel.setString(new string[] {
                                            string.Format("[{0}/Name]", towerName),
                                            TheGame.localization.getLocalizedString("[Tower/Sell]").Replace("%n", moneyFromSell.ToString())
                                        });
        }
        else {
            hintLabel.setString(new string[] {
                                            string.Format("[{0}/Name]", towerName), 
                                            string.Format("[{0}/Hint]", towerName)
                                        });
        }

        towerHintObject.transform.parent = buildMenu.transform;
        towerHintObject.transform.localScale = Vector3.one;

        Rect menuRect = getMenuRect();

        if ((currentPosType == HintPositionType.Left) || (currentPosType == HintPositionType.Right)) {
            currentPosType = HintPositionType.Bottom;
        }
        
        if (PlaceHint(currentPosType, menuRect, buildMenu.transform.position) == Vector3.zero) {
            if (PlaceHint(HintPositionType.Bottom, menuRect, buildMenu.transform.position) == Vector3.zero) {
                if (PlaceHint(HintPositionType.Top, menuRect, buildMenu.transform.position) == Vector3.zero) {
                    if (PlaceHint(HintPositionType.Left, menuRect, buildMenu.transform.position) == Vector3.zero) {
                        PlaceHint(HintPositionType.Right, menuRect, buildMenu.transform.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bounding box of all buttons, each widened by its buttonRadius, in world x/z. The circle is
    /// added as an extra entry when considerCircle is true, so the arrays hold one more slot than
    /// there are buttons.
    /// </summary>
    public Rect getMenuRect(bool considerCircle = true) {
        float[] top = new float[buttonsList.Count + (considerCircle ? 1 : 0)];
        float[] bottom = new float[buttonsList.Count + (considerCircle ? 1 : 0)];
        float[] left = new float[buttonsList.Count + (considerCircle ? 1 : 0)];
        float[] right = new float[buttonsList.Count + (considerCircle ? 1 : 0)];

        int i = 0;
        for (i = 0; i < buttonsList.Count; i++) {
            right[i] = (buttonsList[i].transform.position.x + buttonsList[i].buttonRadius);
            left[i] = (buttonsList[i].transform.position.x - buttonsList[i].buttonRadius);
            top[i] = (buttonsList[i].transform.position.z + buttonsList[i].buttonRadius);
            bottom[i] = (buttonsList[i].transform.position.z - buttonsList[i].buttonRadius);
        }

        if (considerCircle) {
            // The circle's width is used for both axes, so it is measured as round.
            right[i] = (circle.transform.position.x + circle.width / 2);
            left[i] = (circle.transform.position.x - circle.width / 2);
            top[i] = (circle.transform.position.z + circle.width / 2);
            bottom[i] = (circle.transform.position.z - circle.width / 2);
        }

        return new Rect {
            xMin = Mathf.Min(left),
            xMax = Mathf.Max(right),
            yMin = Mathf.Min(bottom),
            yMax = Mathf.Max(top)
        };
    }

    /// <summary>
    /// Moves the hint back under this object at the origin so it leaves the screen and no longer
    /// follows buildMenu.
    /// </summary>
    private void resetHint() {
        if (towerHintObject == null)
            return;

        towerHintObject.transform.parent = transform;
        towerHintObject.transform.position = Vector3.zero;
        towerHintObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Slides the GUI_Abilities bar 70 units down along z from its resting position. showAbilities
    /// returns it.
    /// </summary>
    private void hideAbilities() {
        iTween.MoveTo(guiAbilities, guiAbilitiesPosition + new Vector3(0, 0, -70), showTime);
    }

    private void showAbilities() {
        iTween.MoveTo(guiAbilities, guiAbilitiesPosition, showTime);
    }

    /// <summary>
    /// Returns a new array, so callers can iterate while the menu rebuilds buttonsList.
    /// </summary>
    public GUI_BuildMenuButton[] getButtons() {
        return buttonsList.ToArray();
    }

    #region stat
    /// <summary>
    /// Statistics hooks are virtual so subclasses can replace what is recorded.
    /// </summary>
    protected virtual void stat_GoldSpent(int amount) {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldSpent, amount);
    }

    protected virtual void stat_SellTower(int goldAmount) {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SellTowerCount);
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGain, goldAmount);
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGainFromSell, goldAmount);
    }

    /// <summary>
    /// Counts the build and records the tower name. It completes "BuildAllTypeTowers" once all five
    /// listed level-1 names have been recorded. Building a level-3 tower of those five bases
    /// completes "MaxBuildTower", and one of the other listed level-3 towers completes
    /// "MaxUpgradeTower".
    /// </summary>
    protected virtual void stat_BuildTower(string towerName) {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.BuildTowerCount);

        StatisticsController.instance.addBuildedTower(towerName);
        if (StatisticsController.instance.containsBuildedTower("GunTower_lvl1") && StatisticsController.instance.containsBuildedTower("MagicTower_lvl1") && StatisticsController.instance.containsBuildedTower("MortarTower_lvl1")
           && StatisticsController.instance.containsBuildedTower("UnitsTower_lvl1") && StatisticsController.instance.containsBuildedTower("SlowTower_lvl1")) {
            Achievements.instance.completeAchieve("BuildAllTypeTowers");
        }

        if (towerName == "SlowTower_lvl3" || towerName == "GunTower_lvl3" ||
            towerName == "MagicTower_lvl3" || towerName == "MortarTower_lvl3" || towerName == "UnitsTower_lvl3") {
            Achievements.instance.completeAchieve("MaxBuildTower");
        }

        if (towerName == "CorruptionTower_lvl3" || towerName == "DemonessaTower_lvl3" || towerName == "ShapeshifterTower_lvl3" || towerName == "GrenadierTower_lvl3" ||
            towerName == "SniperTower_lvl3" || towerName == "SpamerTower_lvl3" || towerName == "FireMageTower_lvl3" || towerName == "IceMageTower_lvl3" ||
            towerName == "PoisonMageTower_lvl3" || towerName == "ArtilleryTower_lvl3" || towerName == "LightningTower_lvl3" || towerName == "NapalmTower_lvl3" ||
            towerName == "BansheeTower_lvl3" || towerName == "ArchersTower_lvl3" || towerName == "KnightsTower_lvl3") {
            Achievements.instance.completeAchieve("MaxUpgradeTower");
        }
    }

    /// <summary>
    /// Sends a delayed "tower.build" event with level index, tower name, placeholder name,
    /// displayed wave and tower.Cost. The money deducted in buildTower used upgradedCost instead.
    /// </summary>
    protected virtual void OnlineStat_TowerBuild(TowerBase tower, string placeholderName) {
        Stat.instance.sendEventWithDelay(new StatEvent("tower.build", 
                                                       GameSettings.instance.levelIndex, 
                                                       tower.name,
                                                       placeholderName, 
                                                       null, 
                                                       WavesManager.instance.waveToShow,
                                                       tower.Cost,
                                                       true));
    }

    /// <summary>
    /// Sends the matching "tower.sell" event. Its amount is tower.Cost, not the floored sell price
    /// credited in sellTower.
    /// </summary>
    protected virtual void OnlineStat_TowerSell(TowerBase tower, string placeholderName) {
        Stat.instance.sendEventWithDelay(new StatEvent("tower.sell",
                                                       GameSettings.instance.levelIndex,
                                                       tower.name,
                                                       placeholderName,
                                                       null,
                                                       WavesManager.instance.waveToShow,
                                                       tower.Cost,
                                                       true));
    }
    #endregion
}
