using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Language, and the rich-text hints that lay out localized text.
public class LanguageTests
{
	// The machine's UI culture (what the Java locale stand-in answers) while a test runs.
	public sealed class Culture : IDisposable
	{
		readonly CultureInfo old = CultureInfo.CurrentUICulture;
		public Culture(string name) { CultureInfo.CurrentUICulture = new CultureInfo(name); }
		public void Dispose() { CultureInfo.CurrentUICulture = old; }
	}

	// The laid-out pieces of an output object, "text:size@x,z" (y for the XY plane), spaces left out.
	internal static string Layout(GameObject output, bool xy = false)
	{
		return string.Join(" ", Enumerable.Range(0, output.transform.childCount).Select(i => output.transform.GetChild(i))
			.Where(t => t.GetComponent<SpriteText>() == null || t.GetComponent<SpriteText>().Text.Trim() != "")
			.Select(t => (t.GetComponent<SpriteText>() != null ? t.GetComponent<SpriteText>().Text + ":" + t.GetComponent<SpriteText>().characterSize : t.name)
				+ "@" + Math.Round(t.localPosition.x, 2) + "," + Math.Round(xy ? t.localPosition.y : t.localPosition.z, 2)));
	}

	static T Hint<T>(float width = 0) where T : HintParser
	{
		var hint = GameTest.Make("Hint", typeof(T)).GetComponent<T>();
		hint.outputObject = new GameObject("Text");
		hint.outputObject.transform.parent = hint.transform;
		hint.width = width;
		return hint;
	}

	[Fact]
	public void KeysAreServedInTheDeviceLanguage()
	{
		foreach (var lang in new[] { "ru-RU", "en-GB" })
			using (new Culture(lang))
			{
				GameTest.Restart(typeof(TheGame));
				Assert.Equal(lang == "ru-RU" ? "Волна 3, [No/Key]" : "Wave 3, [No/Key]", TheGame.localization.getLocalizedString("[GUI/Wave] 3, [No/Key]"));
			}
	}

	[Fact]
	public void EnglishStandsInForAMissingLanguageColumnOrCell()
	{
		var res = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(res, "Localization"));
		File.WriteAllText(Path.Combine(res, "Localization", "Local.txt"),
			"// Key\tEnglish\tGerman\n[a]\tOne\tEins\n[b]\tTwo\t\n[c]\tThree\n// [d]\tFour\tVier\n");
		Func<string, string> text = lang =>
		{
			using (new Culture(lang))
			{
				GameTest.Restart(typeof(TheGame));
				return TheGame.localization.getLocalizedString("[a] [b] [c] [d]");
			}
		};
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", res);
		try
		{
			Assert.Equal("Eins Two Three [d]", text("de-DE"));          // an empty cell or a short row: English
			Assert.Equal("One Two Three [d]", text("fr-FR"));           // no French column
			File.WriteAllText(Path.Combine(res, "DefaultLanguage.txt"), "German");
			Assert.Equal("Eins Two Three [d]", text("fr-FR"));          // the DefaultLanguage resource wins
		}
		finally { Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", null); }
	}

	// The title screen's back key (GUI_MainScene.Exit) asks before quitting: the question's body in the device's
	// language (English last, as the next tests read it).
	[Fact]
	public void QuitQuestionIsLaidOutInBothShippedLanguages()
	{
		foreach (var lang in new[] { "ru-RU", "en-GB" })
		{
			var menu = MenuTests.Menu();
			GameTest.ResetStatics(typeof(Dialog_Message));
			using (new Culture(lang))
				TheGame.localization = new Localization();               // as a start in that language reads it
			menu.Exit();
			Dialog_Message dialog = null;
			MenuTests.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<Dialog_Message>()) != null);
			Assert.Equal(lang == "ru-RU" ? "Выйти:17@0,0 из:17@59.5,0 игры?:17@93.5,0" : "Quit:17@0,0 the:17@51,0 game?:17@93.5,0",
				Layout(dialog.transform.Find("Description").gameObject));
		}
	}

	[Fact]
	public void TowerHintIsLaidOutIntoLines()
	{
		using (new Culture("en-US"))
			GameTest.Restart(typeof(TheGame), typeof(GameSettings));
		var hint = Hint<GUI_TowerHintParser>();
		var name = new GameObject("Tower_Name", typeof(SpriteText));
		name.transform.parent = hint.transform;
		hint.curTextFormat.textGO = "GUI/Text/TextLine";

		hint.setString("[GunTower_lvl1/Name]", "[GunTower_lvl1/Hint]");

		Assert.Equal("Crossbowmen", name.GetComponent<SpriteText>().Text);
		// "Damage: <tower .. damage/><br/>Speed: <tower .. speed/>", the values from the objects meta
		Assert.Equal("Damage::17@0,0 4:17@76.5,0 -:17@102,0 6:17@127.5,0 Speed::17@0,-17.85 very:17@68,-17.85 fast:17@119,-17.85",
			Layout(hint.outputObject));
		Assert.Equal(153, hint.width);                                   // the widest line, as nothing wrapped it
	}

	[Fact]
	public void FontTagsCloseAndLinesBreakWhereTheyShould()
	{
		GameTest.Restart(typeof(TheGame));
		var hint = Hint<HintParser>(100);
		// base size 10; "bb" in size 20; a line break 3 units lower; a word wider than the hint; wrapping at 100
		hint.setString("<font name=\"GUI/Text/TextLine\" size=\"10\">aa <font size=\"20\">bb</font> cc<br indent=\"3\"/>  "
			+ new string('e', 26) + " dd ff <image path=\"GUI/Text/Icons\" name=\"Gold\"/></font>");
		Assert.Equal("aa:10@0,0 bb:20@20,0 cc:10@50,0 " + new string('e', 26) + ":10@0,-13.5 dd:10@0,-24 ff:10@20,-24 Icons(Clone)@40,-24",
			Layout(hint.outputObject));
		Assert.Equal("Gold", hint.outputObject.transform.Find("Icons(Clone)").GetComponent<PackedSprite>().GetCurAnim().name);

		// centred lines in the XY plane keep their own line
		var centred = Hint<HintParser>(100);
		centred.hintPlane = HintParser.Plane.XY;
		centred.setString("<font name=\"GUI/Text/TextLine\" size=\"10\" align=\"center\">aa<br/>bbbb</font>");
		Assert.Equal("aa:10@45,0 bbbb:10@40,-10.5", Layout(centred.outputObject, true));

		// right-aligned words follow each other along their line
		var right = Hint<HintParser>(100);
		right.setString("<font name=\"GUI/Text/TextLine\" size=\"10\" align=\"right\">aa bb</font>");
		Assert.Equal("aa:10@0,0 bb:10@20,0", Layout(right.outputObject));
	}
}
