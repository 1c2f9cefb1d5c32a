using UnityEngine;
using Xunit;

// Tips and popups.
public class TipsTests
{
	[Fact]
	public void PopupIsLaidOutUnderItsTargetAndHiddenOnTap()
	{
		GUI_MainScene menu;
		using (new LanguageTests.Culture("en-US"))
			menu = MenuTests.Menu();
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
}
