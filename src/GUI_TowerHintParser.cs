/*
 * Fills a tower hint. The first string, localized, goes to the "Tower_Name" child and the second
 * is parsed, after which every descendant's scale is reset to one. With updateHeight set, the
 * nine-path panel grows by the parsed height above 15.
 */
using UnityEngine;
using System.Linq;

public class GUI_TowerHintParser : HintParser
{
    public bool updateHeight = true;

    public override void setString(params string[] text) {
        // Fewer than two strings leave the hint unchanged.
        if (text.Length < 2) return;

        GameObject towerName = Utils.getFirstGameObjectInChilds(gameObject, "Tower_Name");
        if (towerName != null) towerName.GetComponent<SpriteText>().Text = TheGame.localization.getLocalizedString(text[0]);

        setParsingString(TheGame.localization.getLocalizedString(text[1]), null);
        Utils.applyToAllObjectsRecursively(gameObject.transform, obj => obj.localScale = Vector3.one);

        if (updateHeight) {
            GUI_NinePath_Panel panel = gameObject.GetComponent<GUI_NinePath_Panel>();
            // For example, a parsed height of 40 adds 25 to defaultHeight, while 10 adds nothing.
            if (panel) panel.height = gameObject.GetComponent<GUI_NinePath_Panel>().defaultHeight + Mathf.Max(height - 15, 0);
        }
    }
}
