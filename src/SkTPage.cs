/*
 * Lays out one page as two rows. The left row shows rows[0] and links it to rows[1]; the right row
 * shows rows[1] and links it to the next page's rows[0], so links cross page boundaries. Rows are
 * created on first use and reused after that, so Populate must run before buildConnections.
 */
using UnityEngine;

public class SkTPage : MonoBehaviour
{

	private SkTRow _rowLeft, _rowRight;

	public SkTPage()
	{
	}

	public void Populate(int pageIdx, TDSkillTree.Page pageData, TDSkillTree.Page nextPageData)
	{
		if (_rowLeft == null) {
			_rowLeft = createChildRow(1);
		}
		if (_rowRight == null) {
			_rowRight = createChildRow(2);
		}
		// Row indices are pageIdx * 2 and pageIdx * 2 + 1, e.g. page 2 gives rows 4 and 5. SkTRow
		// divides the index by two to get the page back.
		_rowLeft.Populate(pageIdx * 2 + 0, pageData.rows[0], pageData.rows[1]);
		_rowRight.Populate(pageIdx * 2 + 1, pageData.rows[1], nextPageData == null ? null : nextPageData.rows[0]);
	}

	public void HideBackground(bool hide)
	{
		var bg = transform.Find("Content").Find("Background");
		bg.gameObject.SetActive(!hide);
	}

	SkTRow createChildRow(int index)
	{
		var prefab = Resources.Load("SkillTree/SkT_Row") as GameObject;
		var obj = Object.Instantiate(prefab) as GameObject;
		var row = obj.GetComponent<SkTRow>();
		Utils.addChild(transform.Find("Content").Find("row" + index + "_spot").gameObject, row.gameObject, 0f, 0f, 0f);
		return row;
	}


	public void setStars(int starsCount)
	{
		int total_stars = StatisticsController.instance.TotalStars;
		GameObject label = Utils.getFirstGameObjectInChilds(gameObject, "label");

		// With 12 stars against a goal of 20 the label reads "12/20"; once the goal is reached it
		// shows just "20".
		label.GetComponent<SpriteText>().Text = (total_stars >= starsCount) ? starsCount.ToString() : string.Format("{0}/{1}", total_stars.ToString(), starsCount.ToString());
	}

	public void setSplitter(int splitterId)
	{
		// Exactly one splitter is active for ids 0, 1 and 2; any other id hides all three.
		transform.Find("Content").Find("Splitter").Find("StartSplitter").gameObject.SetActive(splitterId == 0);
		transform.Find("Content").Find("Splitter").Find("MiddleSplitter").gameObject.SetActive(splitterId == 1);
		transform.Find("Content").Find("Splitter").Find("EndSplitter").gameObject.SetActive(splitterId == 2);
	}
	public void buildConnections(TDSkillTree.Page pageData, TDSkillTree.Page nextPageData)
	{
		_rowLeft.buildConnections(pageData.rows[0], pageData.rows[1]);
		// On the last page the right row draws no arms, so its connectors stay as Populate hid
		// them.
		if (nextPageData != null) {
			_rowRight.buildConnections(pageData.rows[1], nextPageData.rows[0]);
		}
	}

}
