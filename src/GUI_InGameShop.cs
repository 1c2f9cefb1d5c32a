/*
 * Shows the in-game shop with its maps page. OpenDialog loads the materials and AsynthOpen then
 * activates the dialog, scrolls the levels to the requested level and sends the back button to
 * Play; CloseDialog reverses this. changeButtonState swaps a tab's active button for a disabled
 * panel of the same size to mark it as the selected tab.
 */
using System.Collections;
using UnityEngine;

public class GUI_InGameShop : MonoBehaviour
{
    public GameObject maps;
    public GameObject mapsButton;

    private bool firstUpdate = true;
    private string scrollToLevel = string.Empty;

    void Start()
    {
        mapsButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += mapsBtnClick;
    }

	void OnEnable()
	{
        // Waits two frames before selecting the maps page.
        StartCoroutine(setDefaultPage());
	}
    
    IEnumerator setDefaultPage()
    {
        yield return null;
        yield return null;
        
        mapsBtnClick();
    }

    /// <summary>
    /// Without a MaterialLoader the dialog doesn't open and the level is not stored.
    /// </summary>
    public void OpenDialog(string _scrollToLevel)
    {
        MaterialLoader loader = GetComponent<MaterialLoader>();
        if(loader != null)
        {
            scrollToLevel = _scrollToLevel;
        	loader.onLoad -= AsynthOpen;
        	loader.onLoad += AsynthOpen;
        	loader.load();
        }
    }
    
    void AsynthOpen()
    {
        GUI_MainScene.instance.ChangeDialog();
        gameObject.SetActive(true);
        maps.GetComponent<GUI_ShopDialog_Levels>().Show(scrollToLevel);
        BackButton.instance.Subscribe(GUI_MainScene.instance.Play);
    }

    public void CloseDialog()
    {
        MaterialLoader loader = GetComponent<MaterialLoader>();
        loader.unload();
        maps.GetComponent<GUI_ShopDialog_Levels>().Hide();
        gameObject.SetActive(false);
		BackButton.instance.Unsubscribe();
    }

    /// <summary>
    /// Disabling the maps button is what marks it as the current tab.
    /// </summary>
    void mapsBtnClick()
    {
		maps.SetActive(true);
		changeButtonState(mapsButton, false);
    }

    void Update()
    {
        if (firstUpdate)
        {
            changeButtonState(mapsButton, false);
            firstUpdate = false;
        }
    }

    /// <summary>
    /// The panel copies the button's size before the swap so the tab keeps its footprint.
    /// </summary>
    void changeButtonState(GameObject button, bool buttonEnable)
    {
        GUI_NinePath_Button btn = Utils.bindObject<GUI_NinePath_Button>("ActiveButton", button.transform);
        GUI_NinePath_Panel panel = Utils.bindObject<GUI_NinePath_Panel>("DisabledButton", button.transform);
        panel.width = btn.width;
        panel.height = btn.height;
        btn.gameObject.SetActive(buttonEnable);
        panel.gameObject.SetActive(!buttonEnable);
    }
}
