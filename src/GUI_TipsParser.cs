/*
 * Fills a tip panel from two or three strings: a title template for the "Title" child, a localized
 * body parsed into outputObject, and an optional localized third string parsed into
 * statOutputObject.
 */
using UnityEngine;

public class GUI_TipsParser : HintParser
{
    public GameObject statOutputObject;

	public override void setString (params string[] text) {
        // Any other argument count leaves the panel unchanged.
        if (text.Length == 2 || text.Length == 3) {
			transform.FindChild("Title").GetComponent<LocalText>().template = text[0];
            transform.FindChild("Title").GetComponent<LocalText>().Translate("");

            setParsingString(TheGame.localization.getLocalizedString(text[1]), outputObject);

            if (text.Length > 2) setParsingString(TheGame.localization.getLocalizedString(text[2]), statOutputObject);
        }
	}

    public void reset() {
        reset(outputObject);
        // Clears both outputs.
        reset(statOutputObject);
    }
}
