using UnityEngine;

public class MissionParser : HintParser
{
	public MissionParser ()
	{
	
	}
	
	public override void setString (params string[] text)
	{
		// Needs both a title key and a description key; fewer strings leave the object untouched.
		if (text.Length < 2) return;
		// Expects a child named Title carrying a SpriteText.
		GameObject objToChangeText = transform.FindChild("Title").gameObject; // находим объект с названием
		objToChangeText.GetComponent<SpriteText>().Text = TheGame.localization.getLocalizedString(text[0]); // локализуем и присваиваем название миссии
		setParsingString(TheGame.localization.getLocalizedString(text[1]), outputObject); // локализуем и парсим описание миссии
	}
}
