/*
 * Fills the hints library scroll list at Start. Each tip gets a description entry with localized
 * title and description keys, plus an optional animated picture. A tip is listed when the
 * statistics record it as seen and it is marked for the library, or for every tip when openAllTips
 * is set.
 */
using UnityEngine;

public class GUI_HintsList : MonoBehaviour
{
    public Tips tipsList;
    public UIScrollList scroll;
    public GameObject tipParserObj;

    void Start()
    {
        bool allTipsIsOpen = tipsList.openAllTips;

        // && binds tighter than ||, so openAllTips alone admits every tip, including those with
        // showInLibrary false.
        var tips = System.Array.FindAll(tipsList.tips, x => StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, x.tipName) && x.showInLibrary || allTipsIsOpen);

        foreach (var tip in tips)
        {
            addTipToList(tip);
        }
		scroll.transform.Rotate(90f, 0f, 0f);              
    }

    void OnEnable()
    {
        scroll.ScrollListTo(0f);
    }

    void addTipToList(Tips.Tip tip)
    {
        GUI_TipsParser descObj = (Instantiate(tipParserObj) as GameObject).GetComponent<GUI_TipsParser>();
        descObj.setString(new string[]{
            string.Format("[{0}/Title]", tip.tipName), 
            string.Format("[{0}/Description]", tip.tipName),
        });

        if (tip.imgPref != string.Empty)
        {
            var tipAvatar = descObj.transform.FindChild("AvatarBrd");
            PackedSprite tipAnimation = ((GameObject)Instantiate(Resources.Load(tip.imgPref))).GetComponent<PackedSprite>();

            tipAnimation.plane = SpriteRoot.SPRITE_PLANE.XY;
            tipAnimation.transform.parent = tipAvatar.transform;
            // The local z is taken from the frame's world-space z minus 1.
            tipAnimation.transform.localPosition = new Vector3(0, 0, tipAvatar.transform.position.z - 1);
            tipAnimation.PlayAnim(tip.tipName);
        }

        scroll.AddItem(descObj.gameObject);
    }
}
