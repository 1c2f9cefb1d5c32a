/*
 * Builds one tab button per skill-tree chapter after a short delay, lays them out evenly across
 * the panel, and switches the book's chapter when a tab is clicked. LateStart waits 0.1 s and then
 * creates the buttons, but only when a book is current. Each button gets this component as the
 * script its UIButton invokes, and changeTab moves the active state and scrolls the book.
 * currentTab, firstTab and buttons are filled only in LateStart, so setFirstTab and updateEffects
 * have nothing to act on before it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_SKTTabs : MonoBehaviour {
	private const float iconWidth = 50;

	private GUI_TabButton currentTab;
	private GUI_TabButton firstTab;
	private List<GUI_TabButton> buttons = new List<GUI_TabButton>();

	private void Start(){
		StartCoroutine ("LateStart");
	}

	private IEnumerator LateStart () {
		// The delay lets SkTBook.current and the bookData chapter list be set by other objects'
		// Start before the tabs are built.
		yield return new WaitForSeconds (0.1f);

		// do some stuff if book is set
		if(SkTBook.current != null){
			float generalWidth = this.gameObject.GetComponent<GUI_NinePath_Panel>().width;
			// Starts at the panel's left edge plus half an icon width, so each position is an icon
			// centre.
			float iconHorizPosition = (generalWidth / 2f) * -1f + 25;
		
			List<TDSkillTree.Chapter> chapterList = SkillTreeController.instance.bookData.chapters;
		
			// The free width is split into equal gaps, one more gap than there are icons. For
			// width 400 and 3 chapters, the gap is (400 - 150) / 4 = 62.5, and the icons land at
			// -112.5, 0 and 112.5.
			float iconsOffset = (generalWidth - iconWidth * chapterList.Count) / (chapterList.Count + 1);
			
			for(int i = 0; i < chapterList.Count; i++){
				iconHorizPosition += iconsOffset;
				
				GUI_TabButton tabButton = GUI_TabButton.CreateNewButton(i);
				tabButton.transform.parent = this.transform;
				// The y offset grows by one per index, and z -7 places the buttons in front of the
				// panel.
				tabButton.transform.localPosition = new Vector3(iconHorizPosition, 5 + i, -7f);
				tabButton.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
				
				iconHorizPosition += (iconWidth);
			
				// Only the first tab starts active. Its effect argument is false here, while
				// clicks pass true.
				tabButton.setActive(i == 0, false);
				if(i == 0){
					currentTab = tabButton;
					firstTab = tabButton;
				}
				
				buttons.Add(tabButton);
			}
		}
	}

	private void changeTab(object button){
		
		GUI_TabButton activeButton = (button as UIButton).gameObject.GetComponent<GUI_TabButton>();

		// Clicking the tab that is already current changes nothing.
		if(activeButton != currentTab){
			currentTab.setActive(false, true);
			currentTab = activeButton;
			currentTab.setActive(true, true);
			
			// if book is set scroll it
			SkTBook.current.changeChapter(currentTab.id);
			SkTBook.current.hideSelections();
		}
	}

	public void setFirstTab(){
		if(firstTab != null){
			changeTab((firstTab.GetComponent<UIButton>() as object));
		}
	}

	public void updateEffects(){
		for(int i = 0; i < buttons.Count; i++){
			// The effect plays only on inactive tabs whose chapter passes the recommendation
			// check. Every other tab has its effect stopped.
			if(RecommendationSkillChecker.checkChapter(i) && !buttons[i].isActive){
				buttons[i].playEffect();
			}else{
				buttons[i].stopEffect();
			}
		}
	}
}
