/*
 * Switches a panel between an achievements page and a statistics page using two tab buttons. Each
 * tab has an ActiveButton child and a DisabledButton child. OpenDialog loads materials, and
 * AsynthOpen then calls GUI_MainScene.ChangeDialog, shows the panel and makes the back key call
 * GUI_MainScene.instance.Play. CloseDialog unloads materials, hides the panel and drops that
 * subscription. Every enable returns to the achievements page two frames later.
 */
using UnityEngine;
using System.Collections;

public class GUI_StatAchievController : MonoBehaviour 
{
	public GameObject statWindow;
	public GameObject achieveWindow;

	public GameObject achieveButton;
	public GameObject statisticButton;
	
	private bool firstUpdate = true;
	
	private void Start() 
	{
		achieveWindow.SetActive(true);
		statWindow.SetActive(false);
		
		achieveButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openAchievements;
		statisticButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openStatistics;
	}
	
	/// <summary>
	/// Waits two frames, then shows the achievements page.
	/// </summary>
	private IEnumerator setDefaultPage()
	{
		yield return null;
		yield return null;
		
		openAchievements();
	}
	
	private void OnEnable()
	{
		StartCoroutine(setDefaultPage());
	}
	
	public void OpenDialog()
	{
		// The back key is off while materials load and is re-enabled in AsynthOpen.
		BackButton.instance.isEnable = false;
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			loader.onLoad -= AsynthOpen;
			loader.onLoad += AsynthOpen;
			loader.load();
		}
	}
	
	private void AsynthOpen()
	{
		GUI_MainScene.instance.ChangeDialog();

		gameObject.SetActive(true);
		BackButton.instance.isEnable = true;

		BackButton.instance.Subscribe(GUI_MainScene.instance.Play);
	}
	
	public void CloseDialog()
	{
		MaterialLoader loader = GetComponent<MaterialLoader>();
		// Unlike OpenDialog, this does not check that a MaterialLoader is present.
		loader.unload();
		gameObject.SetActive(false);
		
		BackButton.instance.Unsubscribe();
	}
	
	private void openStatistics()
	{
		achieveWindow.SetActive(false);
		statWindow.SetActive(true);
		
		// The tab of the page now open is shown disabled, and the other tab stays clickable.
		changeButtonState(achieveButton, true);
		changeButtonState(statisticButton, false);
	}
	
	private void openAchievements()
	{
		statWindow.SetActive(false);
		achieveWindow.SetActive(true);
		
		changeButtonState(achieveButton, false);
		changeButtonState(statisticButton, true);
	}
	
	private void Update()
	{
		// Sets the tab states once, on the first frame, to match the achievements page that Start
		// activated.
		if(firstUpdate)
		{
			changeButtonState(achieveButton, false);
			changeButtonState(statisticButton, true);
			
			firstUpdate = false;
		}
	}
	
	private void changeButtonState(GameObject button, bool buttonEnable)
	{
		GUI_NinePath_Button active = Utils.bindObject<GUI_NinePath_Button>("ActiveButton", button.transform);
		GUI_NinePath_Panel disable = Utils.bindObject<GUI_NinePath_Panel>("DisabledButton", button.transform);
		
		// The disabled panel takes the active button's size, so swapping them keeps the tab the
		// same size.
		disable.width = active.width;
		disable.height = active.height;
		
		active.gameObject.SetActive(buttonEnable);
		disable.gameObject.SetActive(!buttonEnable);
	}
}
