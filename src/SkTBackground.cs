/*
 * Builds one background tile of the skill tree strip from a prefab. Each tile has a background
 * panel that alternates between shown and hidden, a star threshold label and one of three splitter
 * variants.
 */
using UnityEngine;

public class SkTBackground : MonoBehaviour {
	private const string backgroundPath = "SkillTree/SkT_Background";
	public const float backWidth = 150;
	
	Transform back;
	Transform splitter;
	Transform star;
	
	public static SkTBackground CreateBackground(int id, int starCount, bool isLast) {
		GameObject go = Instantiate(Resources.Load(backgroundPath)) as GameObject;
		SkTBackground sktb = go.GetComponent<SkTBackground>();
		// Even ids hide the panel, so tiles 0, 2, 4 have no panel and tiles 1, 3 show one.
		sktb.HideBackground(id % 2 == 0);
		sktb.setStars(starCount);
		// The first tile gets splitter 0, the last gets 2, and all others get 1; a single tile is
		// both first and last and gets 0.
		sktb.setSplitter(id == 0 ? 0 : isLast ? 2 : 1);
				
		return sktb;
	}
	
	void Start () {
		back = transform.FindChild("Background");
		splitter = transform.FindChild("Splitter");
		star = transform.FindChild("Star");
	}
	
	public void HideBackground(bool hide) {
		transform.Find("Background").gameObject.SetActive(!hide);
	}
	
	public void setStars(int starsCount) {
		int currentStarsCount = StatisticsController.instance.TotalStars;
		GameObject label = Utils.getFirstGameObjectInChilds(this.gameObject, "label");
		// Once the threshold is reached only the threshold is shown; before that the label shows
		// progress, so 7 stars against a threshold of 10 reads 7/10.
		label.GetComponent<SpriteText>().Text = currentStarsCount >= starsCount ? starsCount.ToString() : string.Format("{0}/{1}", currentStarsCount.ToString(), starsCount.ToString());
	}
	
	public void setSplitter(int splitterId) {
		// Exactly one of the three splitters is active for ids 0 to 2; any other id hides all
		// three.
		transform.Find("Splitter").Find("StartSplitter").gameObject.SetActive(splitterId == 0);
		transform.Find("Splitter").Find("MiddleSplitter").gameObject.SetActive(splitterId == 1);
		transform.Find("Splitter").Find("EndSplitter").gameObject.SetActive(splitterId == 2);
	}
}
