/*
 * Builds the enemy library grid once, in Awake, from the enemy metadata list. Avatars are placed
 * in rows of elemInRow, a count chosen by the screen aspect ratio. Each full row becomes one
 * scroll-list item. Only enemies recorded in the statistics enemy list are active: they get a
 * portrait and a click handler. The first active enemy is selected and shown in the description
 * panel. Clicks reach selectorClick through the avatar's button, and re-enabling the screen
 * scrolls to the top and reselects the first avatar if it is active.
 */
using UnityEngine;

public class GUI_EnemiesList : MonoBehaviour
{
    public GameObject smallAvatarGO;
    public GUI_TipsParser enemyDescriptionObject;

    GUI_AvatarSelector selected;
    UIScrollList enemiesScrollList;

    public int elemInRow = 3;
    public float horizOffset = 70f; 
    public float vertOffset = -65f; 

    void Awake()
    {
        var allEnemies = TheGame.objectsMeta.enemies;
        var row = 0;
        var elemNumber = 0;

        enemiesScrollList = Utils.bindObject<UIScrollList>("EnemiesListScroll", transform);

        var bottomPanel = transform.FindChild("HidePanelBottom").gameObject;
        var topPanel = transform.FindChild("HidePanelTop").gameObject;

        bottomPanel.SetActive(false);
        topPanel.SetActive(false);

        // Aspect ratios not listed keep the serialized elemInRow and offsets, and leave both hide
        // panels inactive.
        switch (AspectRatios.GetAspectRatio())
        {
            case AspectRatio.Aspect4by3:
                elemInRow = 3;
                bottomPanel.SetActive(true);
                topPanel.SetActive(true);
                break;

            case AspectRatio.Aspect3by2:
                elemInRow = 4;
                enemiesScrollList.viewableArea.x = 400f;
                enemiesScrollList.transform.Translate(85f, 0f, 0f);
                break;

            case AspectRatio.Aspect5by3:
                elemInRow = 5;
                enemiesScrollList.viewableArea.x = 400f;
                enemiesScrollList.transform.Translate(95f, 0f, 0f);
                break;

            case AspectRatio.Aspect16by10:
                elemInRow = 5;
                enemiesScrollList.viewableArea.x = 400f;
                enemiesScrollList.transform.Translate(70f, 0f, 0f);
                break;

            case AspectRatio.Aspect16by9:
                elemInRow = 5;
                // Only the 16:9 case changes the horizontal spacing between avatars.
                horizOffset = 80f;
                vertOffset = -75f;
                enemiesScrollList.viewableArea.x = 400f;
                enemiesScrollList.transform.Translate(80f, 0f, 0f);
                break;
        }

        // Row containers are plain GameObjects. They become list items only when
        // UIListItemContainer is added just before AddItem.
        var collectionRow = new GameObject("Row_" + row);

        for (int i = 0; i < allEnemies.Count; i++)
        {
            var singleEnemyClass = allEnemies[i];

            var singleEnemy = Instantiate(smallAvatarGO) as GameObject;
            singleEnemy.transform.parent = collectionRow.transform;
            // The column is elemNumber modulo elemInRow. Example: with 5 per row and a 70 offset,
            // the seventh enemy (elemNumber 6) lands in Row_1 at x = 70.
            singleEnemy.transform.localPosition = new Vector3(elemNumber % elemInRow * horizOffset, 0f, 0f);
            GUI_AvatarSelector avatarSelector = singleEnemy.GetComponent<GUI_AvatarSelector>();

            avatarSelector.selectorValue = singleEnemyClass;

            avatarSelector.isActive = StatisticsController.instance.containValueInList(StatisticsController.Lists.Enemies, singleEnemyClass.name);

            if (avatarSelector.isActive)
            {
                // Hides the placeholder's own renderer; the portrait drawn comes from the instance
                // that setAvatar parents under it.
                avatarSelector.avatar.renderer.enabled = false;
                // Small avatars use the animation named after the enemy with "_small" appended, on
                // the XY plane, at z = -1.
                setAvatar(avatarSelector.avatar, Resources.Load(singleEnemyClass.portraitPath) as GameObject, singleEnemyClass.name + "_small", -1, SpriteRoot.SPRITE_PLANE.XY);
                avatarSelector.button.scriptWithMethodToInvoke = this;

                // selected stays unset until the first active enemy is found, so only that one is
                // selected during the build.
                if (selected == false)
                {
                    selectEnemy(avatarSelector);
                }
            }

            elemNumber++;

            if (elemNumber % elemInRow == 0)
            {
                collectionRow.AddComponent<UIListItemContainer>();
                enemiesScrollList.AddItem(collectionRow);
                row++;
                collectionRow = new GameObject("Row_" + row);
            }
        }

        // The row in progress is closed and added after the loop, whether or not it was filled.
        collectionRow.AddComponent<UIListItemContainer>();
        enemiesScrollList.AddItem(collectionRow);

        if (selected == null)
        {
            enemyDescriptionObject.gameObject.SetActive(false);
        }

        enemiesScrollList.transform.Rotate(90f, 0f, 0f);
    }

    void OnEnable()
    {
        enemiesScrollList.ScrollListTo(0f);

        // Item 0 is the first row, and its first child is the first enemy avatar.
        IUIListObject obj = enemiesScrollList.GetItem(0);
        if (obj != null && obj.gameObject != null)
        {
            if (obj.transform.childCount > 0)
            {
                GUI_AvatarSelector sel = obj.transform.GetChild(0).GetComponent<GUI_AvatarSelector>();
                if (sel != null && sel.isActive == true)
                {
                    selectEnemy(sel);
                }
            }
        }
    }

    public void selectorClick(object sender)
    {
        // The clicked UIButton sits on a child of the avatar, so the GUI_AvatarSelector is taken
        // from the button's parent.
        selectEnemy((sender as UIButton).gameObject.transform.parent.GetComponent<GUI_AvatarSelector>());
    }

    /// <summary>
    /// Clears the previous selection, then toggles the new one. Reselecting the same avatar first
    /// sets it to false, and the toggle sets it back to true, so it stays selected either way.
    /// </summary>
    void selectEnemy(GUI_AvatarSelector selector)
    {
        if (selected)
        {
            selected.isSelect = false;
        }
        selected = selector;
        selector.isSelect = !selector.isSelect;
        
        setEnemyDescription(selector.selectorValue as EnemyDescript);
    }

    void setEnemyDescription(EnemyDescript enemy)
    {
        enemyDescriptionObject.reset();

        // These are localization templates keyed by enemy name, in this order: name, description
        // and stats tip.
        enemyDescriptionObject.setString( new string[] {
            string.Format("[{0}/Name]", enemy.name),
            string.Format("[{0}/Description]", enemy.name),
            string.Format("[{0}/TipStat]", enemy.name)
        });

        // The large portrait uses setAvatar's defaults: the XZ plane, an offset of -1 on y, and
        // the animation named exactly after the enemy.
        setAvatar(enemyDescriptionObject.gameObject.transform.FindChild("AvatarBrd").gameObject, Resources.Load(enemy.portraitPath) as GameObject, enemy.name);
    }

	/// <summary>
	/// Replaces whatever hangs under avatarObject with a fresh copy of the portrait prefab and
	/// plays the named animation on it. The existing children are destroyed before the prefab and
	/// name are checked, so a missing prefab or an empty name leaves the slot empty. The y offset
	/// goes on z for the XY plane and on y otherwise, so it always points out of the sprite's
	/// plane.
	/// </summary>
	void setAvatar(GameObject avatarObject, GameObject portrait, string portraitName, int y = -1, SpriteRoot.SPRITE_PLANE plane = SpriteRoot.SPRITE_PLANE.XZ)
    {
        if (!avatarObject)
        {
            return;
        }
        
        // Iterating from the last child down keeps the remaining indices valid while children are
        // destroyed.
        for (var i = avatarObject.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(avatarObject.transform.GetChild(i).gameObject);
        }
        
        if (!portrait || portraitName == string.Empty)
        {
            return;
        }
        PackedSprite newPortrait = ((GameObject)Instantiate(portrait)).GetComponent<PackedSprite>();
        newPortrait.transform.parent = avatarObject.transform;
        if (plane == SpriteRoot.SPRITE_PLANE.XY)
        {
            newPortrait.transform.localPosition = new Vector3(0, 0, y);
        }
        else
        {
            newPortrait.transform.localPosition = new Vector3(0, y, 0);
        }
        newPortrait.SetPlane(plane);
        newPortrait.PlayAnim(portraitName);
    }
}
