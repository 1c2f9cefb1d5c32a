using UnityEngine;
using Xunit;
using static LevelScene;

// Tips and popups.
public class TipsTests
{
	[Fact]
	public void PopupIsLaidOutUnderItsTargetAndHiddenOnTap()
	{
		MenuTests.Menu();
		var target = GameTest.Make("ButtonLibrary", typeof(UIButton)).GetComponent<UIButton>();
		target.SetSize(60, 20);
		target.SetPlane(SpriteRoot.SPRITE_PLANE.XZ);
		// The scene's popup list: where each popup goes and how its text looks.
		var list = GameTest.Make("PopupList", typeof(PopupList)).GetComponent<PopupList>();
		list.popups = new[] { new PopupList.PopupDescription { popupId = "Training_12", objectiveGO = target.gameObject,
			popupPos = PopupList.PopupPosition.Bottom, textFormat = new HintParser.TextFormat { textGO = "GUI/Text/TextLine" },
			additionalEffectSetting = new PopupList.EffectSetting() } };

		var popup = PopupList.instance.showPopup("Training_12");

		Assert.Equal(target.transform, popup.transform.parent);
		Assert.Equal("New:17@0,0 modes:17@42.5,0 are:17@102,0 open:17@144.5,0 for:17@195.5,0 this:17@238,0 mission!:17@289,0",
			LanguageTests.Layout(popup.transform.Find("Text").gameObject));
		var panel = popup.GetComponent<GUI_NinePath_Panel>();
		Assert.Equal(new Vector2(357 + 50, 40 + 17 - 10), new Vector2(panel.width, panel.height));        // text 357 x 17 on the 40 high panel
		Assert.Equal(-(10 + 4 + 47 / 2f), popup.transform.localPosition.z, 3);             // below the target and the arrow
		Assert.True(popup.transform.Find("PopupArrowTop").gameObject.activeSelf);
		Assert.False(popup.transform.Find("PopupArrowBottom").gameObject.activeSelf);
		MenuTests.RunUntil(() => popup.transform.localScale == Vector3.one);

		target.SimulateInput(POINTER_INFO.INPUT_EVENT.TAP);
		Frames.Run(1);
		Assert.True(popup == null);
	}

	// A new tip dialog is active on its first frame only, until its Start hides it while its art loads: an
	// opened tip is active after that.
	internal static GUI_Tips OpenedTip()
	{
		GUI_Tips tip = null;
		MenuTests.RunUntil(() => (tip = Object.FindObjectOfType<GUI_Tips>()) != null);
		Frames.Run(1);
		MenuTests.RunUntil(() => tip.gameObject.activeSelf);
		return tip;
	}

	[Fact]
	public void TipIsShownOnceAndANewEnemyGetsItsTip()
	{
		var errors = Errors(() =>
		{
			// This level's scene has no "Tips" object: the tips of every scene come from the Tips/Tips prefab.
			using (new LanguageTests.Culture("en-US"))
				Open("Level_1_2", 20, () => Object.DestroyImmediate(GameObject.Find("Tips")), new WaveSpec(5, 10, Peasant));
			GameTest.ResetStatics(typeof(GUI_TipIcon));            // the time of the last tap on a tip icon
			var tip = OpenedTip();                                  // Level_1_2's wave 0 tip, after its 2 s
			Assert.True(TheGame.pause);
			Assert.Equal("Gold", tip.transform.Find("Title").GetComponent<SpriteText>().Text);
			// "Every enemy killed brings <font size="20">gold</font> <image .. name="Gold"/><br/>Spend it on towers." in 200 wide
			Assert.Equal("Every:17@0,0 enemy:17@59.5,0 killed:17@119,0 brings:17@0,-17.85 gold:20@68,-17.85 Icons(Clone)@125,-17.85 Spend:17@0,-35.7 it:17@59.5,-35.7 on:17@93.5,-35.7 towers.:17@127.5,-35.7",
				LanguageTests.Layout(tip.transform.Find("Description").gameObject));
			Assert.True(StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, "Tip_Gold"));
			GameTest.Click(tip.transform.Find("TipButton"));
			Assert.False(TheGame.pause);

			// the first Peasant of the level: a tip icon, and its tip when tapped
			MenuTests.RunUntil(() => GameObject.Find("GUI_Tips").GetComponentInChildren<GUI_TipIcon>() != null, 10);
			GameObject.Find("GUI_Tips").GetComponentInChildren<UIButton>().SimulateClick();
			tip = OpenedTip();
			Assert.Equal("New enemy: Peasant", tip.transform.Find("Title").GetComponent<SpriteText>().Text);
			Assert.Equal("Health::17@0,0 30:17@76.5,0 Armour::17@0,-17.85 none:17@76.5,-17.85", LanguageTests.Layout(tip.transform.Find("Stat").gameObject));
			GameTest.Click(tip.transform.Find("TipButton"));

			Load("Level_1_2");                                      // the level again: its tip was shown
			Frames.RunFor(3);
			Assert.Null(Object.FindObjectOfType<GUI_Tips>());
		});
		Assert.Empty(errors);
	}
}
