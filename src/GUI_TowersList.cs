/*
 * Builds the tower library at Start as a stack of tree prefabs, each with four avatar slots. The
 * tower path array is read in groups of 12 per tree, and each slot shows the first of three
 * consecutive towers. Slots for towers recorded in statistics are active and clickable, and the
 * rest show an "Unknown" icon. Selecting a slot fills the shared description object with the
 * tower's name and its three level entries. The description's text and panel widths are set first,
 * from the aspect ratio.
 */
using UnityEngine;

public class GUI_TowersList : MonoBehaviour
{
    public GameObject towersTree;
    public GameObject towerDescrGO;
    public UIScrollList scrollList;

    GUI_AvatarSelector selected;

    public float vertOffset = -130f; 

    void Start()
    {
        var Towers = TheGame.instance.objectsLibrary.towers;
        changeWidthByAspect(AspectRatios.GetAspectRatio());

        // Only whole groups of 12 paths make trees. Example: 30 paths give 2 trees, and the last 6
        // paths are not shown.
        for (int numerator = 0; numerator < Mathf.FloorToInt(Towers.Length / 12); numerator++)
        {
            var treeObject = Instantiate(towersTree) as GameObject;
            treeObject.transform.parent = transform;
            // Trees stack along z. Example: the third tree (numerator 2) sits at z = -260 with the
            // default offset.
            treeObject.transform.localPosition = new Vector3(0, 0, numerator * vertOffset);
            
            for (int i = 0; i < 4; i++)
            {
                GUI_AvatarSelector avatarSelector = treeObject.transform.FindChild("TowerAvatar" + (i + 1)).GetComponent<GUI_AvatarSelector>();

                // Example: tree 1, slot 3 (numerator 1, i 2) reads path index 12 + 6 = 18.
                var towerName = TheGame.instance.objectsLibrary.getNameByPath(Towers[numerator * 12 + i * 3]);
                var towerClasse = TheGame.objectsMeta.towers.Find(obj => obj.name == towerName);

                avatarSelector.isActive = StatisticsController.instance.containValueInList(StatisticsController.Lists.Towers, towerName);
                avatarSelector.selectorValue = towerClasse;

                // The colored circle is set for every slot, active or not; inactive slots then
                // hide its renderer.
                UVAnimation anim = avatarSelector.circle.GetAnim(towerClasse.circleType + "Color");
                
                if (anim != null)
                {
                    avatarSelector.circle.PlayAnim(anim);
                }

                if (avatarSelector.isActive)
                {
                    if (!selected)
                    {
                        // Setting selected before selectTower is harmless, because selectTower
                        // clears and then re-sets the same selector.
                        selected = avatarSelector;
                        selectTower(avatarSelector);
                    }
                    //Установка текстуры
                    anim = avatarSelector.icon.GetAnim(towerClasse.buttonIcon + "Icon");
                    if (anim != null)
                    {
                        avatarSelector.icon.PlayAnim(anim);
                    }
                    //Обработчик клика
                    avatarSelector.button.scriptWithMethodToInvoke = this;
                }
                else
                {
                    avatarSelector.circle.renderer.enabled = false;
                    avatarSelector.inner.renderer.enabled = false;
                    avatarSelector.icon.PlayAnim("Unknown");
                }
            }
            // Trees are parented to this object in any case, and are also added to the scroll list
            // when one is assigned.
            if (scrollList)
            {
                scrollList.AddItem(treeObject);
            }
        }

        if (selected == null)
        {
            towerDescrGO.SetActive(false);
        }
    }

    void OnEnable()
    {
        scrollList.ScrollListTo(0f);
        IUIListObject obj = scrollList.GetItem(0);
        if (obj != null && obj.gameObject != null)
        {
            // Only the first slot of the first tree is considered, and it is reselected only if
            // active.
            if (obj.transform.FindChild("TowerAvatar1") != null)
            {
                GUI_AvatarSelector sel = obj.transform.FindChild("TowerAvatar1").GetComponent<GUI_AvatarSelector>();
                if (sel != null && sel.isActive == true)
                {
                    selectTower(sel);
                }
            }
        }
    }

    void iconClick(object button)
    {
        // As in the enemy list, the clicked button is a child of the slot that holds the
        // GUI_AvatarSelector.
        selectTower((button as UIButton).gameObject.transform.parent.GetComponent<GUI_AvatarSelector>());
    }

    /// <summary>
    /// Widths per aspect ratio. An aspect not listed keeps the 4:3 values of 220 and 160. The
    /// description is found as the sibling "TowersDescription" under this object's parent. Each
    /// child except "Title" must carry a GUI_TowerHintParser and a GUI_NinePath_Panel below it.
    /// </summary>
    void changeWidthByAspect(AspectRatio aspect)
    {
        float panelLength = 220;
        float textBoxWidth = 160;
        
        switch (aspect)
        {
            case AspectRatio.Aspect16by9:
                panelLength = 380;
                textBoxWidth = 300;
                break;
            case AspectRatio.Aspect16by10:
                panelLength = 320;
                textBoxWidth = 240;
                break;
            case AspectRatio.Aspect5by3:
                panelLength = 320;
                textBoxWidth = 240;
                break;
            case AspectRatio.Aspect3by2:
                panelLength = 275;
                textBoxWidth = 200;
                break;
            case AspectRatio.Aspect4by3:
                panelLength = 220;
                textBoxWidth = 160;
                break;
        }

        var towerDescrTransform = transform.transform.parent.FindChild("TowersDescription");
        for (int i = 0; i < towerDescrTransform.childCount; i++)
        {
            if (towerDescrTransform.GetChild(i).name == "Title")
            {
                continue;
            }
            towerDescrTransform.GetChild(i).GetComponent<GUI_TowerHintParser>().width = textBoxWidth;
            towerDescrTransform.GetChild(i).GetComponentInChildren<GUI_NinePath_Panel>().width = panelLength;
        }
    }

    void selectTower(GUI_AvatarSelector selector)
    {
        if (selected)
        {
            selected.isSelect = false;
        }
        selected = selector;
        selected.isSelect = true;

        var towerClasse = selector.selectorValue as TowerDescript;
        // Drops the last five characters, which is the length of "_lvl" plus one digit. So
        // "X_lvl1" becomes "X", and the three level entries are rebuilt from that base name.
        var shortTowerName = towerClasse.name.Substring(0, towerClasse.name.Length - 5);
        towerDescrGO.transform.FindChild("Title").GetComponent<LocalText>().template  = string.Format("[{0}/Name]", shortTowerName);

        towerDescrGO.transform.FindChild("Title").GetComponent<LocalText>().Translate();

        int curLvl = 0;
        while (curLvl < 3)
        {
            // Each level's metadata is found as base name + "_lvl" + n, and goes into the matching
            // "TowerDescription_lvl" + n child.
            showTowerInfo(TheGame.objectsMeta.towers.Find(obj => obj.name == shortTowerName + "_lvl" + (curLvl + 1)),
                towerDescrGO.transform.FindChild("TowerDescription_lvl" + (curLvl + 1)).GetComponent<GUI_TowerHintParser>());

            curLvl++;
        }
    }

    /// <summary>
    /// Resets the hint and loads its name and hint keys. If the hint contains a "GhostTower"
    /// sprite, it plays the animation named after the tower and applies the tower's ghost offsets.
    /// When no animation has that name, the sprite is hidden.
    /// </summary>
    void showTowerInfo(TowerDescript tower, GUI_TowerHintParser hint)
    {
        hint.reset();
        hint.setString(new string[] { "[" + tower.name + "/Name]", "[" + tower.name + "/Hint]" });

        var ghost = Utils.getFirstGameObjectInChilds(hint.gameObject, "GhostTower");

        if (ghost != null)
        {
            PackedSprite ani = ghost.GetComponent<PackedSprite>();
            var animationIndex = System.Array.FindIndex(ani.animations, obj => obj.name == tower.name);

            if (animationIndex != -1)
            {
                ani.renderer.enabled = true;
                ani.PlayAnim(animationIndex);
                ghost.transform.localPosition = new Vector3(tower.ghostOffsetX, 0, tower.ghostOffsetZ);
            }
            else
            {
                ani.renderer.enabled = false;
            }
        }
    }
}
