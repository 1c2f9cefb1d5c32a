/*
 * Builds and drives the skill tree book view. On its first Update it creates one chapter object
 * for each chapter in the skill tree data, shows only the current chapter, and lays the background
 * tiles side by side. The static current field points to the most recently started instance, which
 * SKTCameras reads for the book width. Changes to the soul count, purchases and chapter switches
 * all re-populate the current chapter and refresh the tab effects. Start and zoom events from the
 * skill tree camera set the view limits and the depth of the book.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkTBook : MonoBehaviour {
	public static SkTBook current;

	public GUI_SKTTabs chaptersPanel;
	private List<SkTChapter> chapters;
	private GameObject chaptersParent;
	private GameObject backgroundParent;
	private int currentChapterId;

	public Action onSkillPurchase;

	private bool isFirstUpdate = true;
	private GUI_SkillTreeHintParser skillTreeHint_;

	public GUI_SkillTreeHintParser skillTreeHint 
	{
		get
		{
			// The hint is created from a prefab on first access and reused after that; Populate
			// places it under the chapters object.
			if (skillTreeHint_ == null)
			{
				GameObject hint = Instantiate(Resources.Load("SkillTree/Hint_SkillTree")) as GameObject;
				skillTreeHint_ = Utils.bindObject<GUI_SkillTreeHintParser>(hint);
			}
			return skillTreeHint_;
		}
	}
	
	#region MonoBehaviour Callbacks
	
	void Start () {
		current = this;
		StatisticsController.instance.onSoulsCountChange += onSoulsChange;
		GUI_SKTDialog.instance.gameObject.transform.FindChild("Cameras").FindChild("SKT_Main_Camera_Prod").GetComponent<SkillTreeCam>().onStart += setupCamera;
		GUI_SKTDialog.instance.gameObject.transform.FindChild("Cameras").FindChild("SKT_Main_Camera_Prod").GetComponent<SkillTreeCam>().onZoom += onZoom;
	}

	void Update() {
		if (isFirstUpdate) {
			// This runs once, on the first Update, using the skill tree data as it is at that
			// time.
			Populate(SkillTreeController.instance.bookData);
			isFirstUpdate = false;
		}
	}

	#endregion
	#region Populating

	private void Populate(TDSkillTree.Book bookData) {
		chapters = new List<SkTChapter>();
		chaptersParent = new GameObject("Chapters");
		chaptersParent.transform.parent = transform;
		chaptersParent.transform.localPosition = Vector3.zero;
		for (int i = 0; i < bookData.chapters.Count; i++) {
			GameObject GO = Instantiate(Resources.Load("SkillTree/SkT_Chapter")) as GameObject;
			SkTChapter chapter = GO.GetComponent<SkTChapter>();
			chapter.Populate(bookData.chapters[i], i);
			chapters.Add(chapter);
			chapter.transform.parent = chaptersParent.transform;
			chapter.transform.localPosition = Vector3.zero;
			// Each chapter starts hidden, and only the chapter at currentChapterId (0 unless
			// changed) is shown again.
			chapter.Hide();
			if (i == currentChapterId) {
				chapters[i].Show();
			} else {
				chapters[i].Hide();
			}
		}		
		createBackground(bookData);
		skillTreeHint.transform.parent = chaptersParent.transform;
	}
	
	private void createBackground(TDSkillTree.Book bookData) {
		SkTBackground item = null;
		backgroundParent = new GameObject("Background");
		backgroundParent.transform.parent = transform;
		backgroundParent.transform.localPosition = Vector3.zero;
		for (int i = 0; i < bookData.tresholds.Count; i++) {
			// Each threshold becomes one tile placed 150 units to the right of the one before it,
			// so tile 2 sits at x 300. The last index gets the end splitter.
			item = SkTBackground.CreateBackground(i, bookData.tresholds[i], i + 1 == bookData.tresholds.Count);
			item.transform.parent = backgroundParent.transform;
			item.transform.localPosition = new Vector3(i * 150, 0, 0);
		}		
	}

	#endregion
	#region Updating/Event callbacks
	
	public void onPurchase(TDSkillTree.Skill skill) {
		updateCurrentChapter();
		GUI_SKTDialog.instance.updateResetButton();
	}

	private void onSoulsChange(int newValue) {
		// Unity's overloaded equality treats a destroyed component as null, so a destroyed book
		// unsubscribes itself here instead of updating.
		if (this == null) {			
			StatisticsController.instance.onSoulsCountChange -= onSoulsChange;
			return;
		}
		updateCurrentChapter();
	}

	public void updateCurrentChapter() {				
		if (chapters.Count > 0) {
			// Only the visible chapter is rebuilt from the current data; the tab effects are
			// refreshed even when there are no chapters.
			chapters[currentChapterId].Populate(SkillTreeController.instance.bookData.chapters[currentChapterId], currentChapterId);			
		}		
		chaptersPanel.updateEffects();
	}

	public void changeChapter(int chapterId) {   
		// The old chapter is hidden before the index changes; chapterId must be a valid index into
		// chapters.
		chapters[currentChapterId].Hide();
		currentChapterId = chapterId;
		chapters[currentChapterId].Show();		
		updateCurrentChapter();
	}

	private void setupCamera() {
		SkillTreeCam realCamera = Utils.bindObject<SkillTreeCam>(Camera.mainCamera.gameObject);
		Zoom.ViewSize firstChapterSize = new Zoom.ViewSize(realCamera.camera);
		SkTChapter first = chapters[0];
		float ViewLeft = firstChapterSize.left.Value;
		// The limit is the view's left edge moved right by the book width.
		float limitLeft = ViewLeft + getBookWidth();
		float ViewRight = firstChapterSize.left.Value;
		realCamera.horizontalNotchs.Add(ViewLeft);
		realCamera.horizontalNotchs.Add(ViewLeft);
		Camera.mainCamera.GetComponent<Zoom>().changeMaxViewParam(ViewRight, limitLeft, firstChapterSize.top.Value, firstChapterSize.bottom.Value);		
	}
	
	public float getBookWidth() {
		// The width is 150 units for each page of the first chapter plus 20, so 3 pages give 470.
		return 150f * chapters[0].pageCount() + 20;
	}
	#endregion
	
	public void setDefaultPosition(float sizeDiff) {
		transform.localPosition = new Vector3(-225f, 1, 0);
		// Sets the depth from the main camera, so a camera at z -100 with size 150 puts the book
		// at z -32.
		transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z + Camera.main.orthographicSize - 82f);
		chaptersParent.transform.localPosition = Vector3.zero;
		onZoom(sizeDiff, 0);
	}
	
	private void onZoom(float sizeDiff, float currentZoom) {
		// Half the size change, with the sign flipped, moves the chapters along z, and a quarter
		// of it moves the book. A sizeDiff of -40 moves the chapters by 20 and the book by 10.
		float deltaz = (sizeDiff / 2f) * -1;
		chaptersParent.transform.Translate(0f, 0f, deltaz);
		transform.Translate(0f, 0f, deltaz/2);
	}		
		
	public void hideSelections() {
		// Clears the selected symbol and hides the hint, then rebuilds the current chapter.
		SkTSymbol.removeSelection();
		skillTreeHint.hideHint();
		updateCurrentChapter();
	}
}
