/*
 * Takes at least two keys: the first is localized into the title's SpriteText and the second is
 * passed through setParsingString into outputObject. Fewer than two keys does nothing.
 */
using UnityEngine;

public class TitleDescriptionParser : HintParser
{
    public GameObject titleObject;

    public override void setString(params string[] text)
    {
        if (text.Length < 2)
        {
            return;
        }

        if (titleObject != null)
        {
            titleObject.GetComponent<SpriteText>().Text = TheGame.localization.getLocalizedString(text[0]);
        }
        if(outputObject != null)
        {
            setParsingString(TheGame.localization.getLocalizedString(text[1]), outputObject);
        }
    }
}
