/*
 * Builds one chapter of the skill-tree book. SkTPage objects are created from a prefab on the
 * first Populate, reused on later calls, and filled in two passes so that every lock flag is
 * settled before any connector is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkTChapter : MonoBehaviour
{

	public const float pageWidth = 150f;
	List<SkTPage> _pages;

	public SkTChapter()
	{
	}

	public void Populate(TDSkillTree.Chapter chapterData, int chapterIdx)
	{
		var pagesRoot = transform.FindChild("Pages");
		bool needInit = false;
		if (_pages == null) {
			_pages = new List<SkTPage>();
			needInit = true;
		}

		for (int i = 0; i < chapterData.pages.Count; i++) {
			SkTPage page;
			if (needInit) {
				var prefab = (GameObject)Instantiate(Resources.Load("SkillTree/SkT_Page"));
				page = prefab.GetComponent<SkTPage>();
				_pages.Add(page);
				page.transform.parent = pagesRoot;
				// Pages sit pageWidth apart along x, e.g. the third page (i = 2) at x = 300.
				page.transform.localPosition = new Vector3(i * pageWidth, 0f, 0f);
				page.transform.localRotation = Quaternion.identity;
			} else {
				page = _pages[i];
			}

			var isLast = (i + 1) == chapterData.pages.Count;
			var isFirst = i == 0;
			var nextPage = isLast ? null : chapterData.pages[i + 1];
			page.Populate(i, chapterData.pages[i], nextPage);
		}

		// This second pass runs after all pages are populated because population writes each data
		// Symbol's locked flag, and buildConnections reads those flags. The last page gets no
		// following page.
		for (int i = 0; i < pageCount(); i++) {
			_pages[i].buildConnections(chapterData.pages[i], i == _pages.Count - 1 ? null : chapterData.pages[i + 1]);
		}
	}

	public void Hide()
	{
		transform.localPosition = new Vector3(0, 0, -400);
	}

	public void Show()
	{
		transform.localPosition = new Vector3(0, 0, 0);
		gameObject.SetActive(true);
	}

	public int pageCount()
	{
		return _pages.Count;
	}
}
