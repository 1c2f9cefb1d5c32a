/*
 * On Start, localizes textId and passes the result to setParsingString with outputObject.
 */
using UnityEngine;

public class TextParser : HintParser
{
	public string textId = string.Empty;
	
	void Start()
	{
	
		setParsingString( TheGame.localization.getLocalizedString(textId), outputObject);
	}
}
