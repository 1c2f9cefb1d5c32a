/*
 * Shows the player's total stars and souls on labels under the Souls and Stars children and
 * refreshes both whenever the souls count changes. Its button opens the souls shop, or an error
 * dialog when no store is available.
 */
using UnityEngine;

public class StarsAndSoulsPanel : MonoBehaviour
{

	const int addSouls = 10;

	SpriteText starsLabel_;
	SpriteText soulsLabel_;

	public StarsAndSoulsPanel()
	{
		
	}

	void bindLabel(string name, ref SpriteText spriteText)
	{
		var container = transform.FindChild(name);
		// A missing container or label leaves the field null, and updateView then skips it.
		if (container != null) {
			
			var label = container.FindChild("label");
			if (label != null) {
				spriteText = label.GetComponent<SpriteText>();
			}
		}
	}

	void Start()
	{
		bindLabel("Souls", ref soulsLabel_);
		bindLabel("Stars", ref starsLabel_);
		
		StatisticsController.instance.onSoulsCountChange += (n) =>
		{
			updateView();
		};

		updateView();
	}

	public void updateView()
	{
		if (starsLabel_ != null) {
			starsLabel_.Text = StatisticsController.instance.TotalStars.ToString();
		}
		if (soulsLabel_ != null) {
			soulsLabel_.Text = StatisticsController.instance.Souls.ToString();
		}
	}

	public void addSoulsButton()
	{
		if (TheGame.store.storeIsAvailable()) {
			
			// The back button is disabled before the shop dialog opens.
			BackButton.instance.isEnable = false;
			GUI_ShopDialog_Souls.instance.Show(true);
		}
		else {
			Dialog_Message dialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]", "[Message/Android/PlayMarketError]", Dialog_Message.ButtonMode.Close);
		}
	}
}
