/*
 * Switches the library dialog between its enemies, towers and hints pages. Each tab button holds
 * an "ActiveButton" child and a "DisabledButton" child, and the tab of the current page shows its
 * disabled look. Opening goes through the MaterialLoader: the dialog is activated and the back
 * button re-enabled only when the loader's onLoad fires. Closing unloads the materials and
 * unsubscribes the back button.
 */
using System.Collections;
using UnityEngine;

public class LibraryController : MonoBehaviour
{
    public GameObject enemies;
    public GameObject towers;
    public GameObject hints;

    public GameObject enemiesButton;
    public GameObject towersButton;
    public GameObject hintsButton;

    bool firstUpdate = true;

    void Start()
    {
        enemies.SetActive(true);
        towers.SetActive(false);
        hints.SetActive(false);

        // Start subscribes the tab handlers; switching to the enemies page on each enable is left
        // to the coroutine in OnEnable.
        enemiesButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += new GUI_NinePath_Button.onClick_(enemiesBtnClick);
        towersButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += new GUI_NinePath_Button.onClick_(towersBtnClick);
        hintsButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += new GUI_NinePath_Button.onClick_(hintsBtnClick);
    }

    void OnEnable()
    {
        StartCoroutine(setDefaultPage());
    }

    IEnumerator setDefaultPage()
    {
        // Waits two frames before resetting to the enemies page.
        yield return null;
        yield return null;
        enemiesBtnClick();
    }

    public void OpenDialog()
    {
        BackButton.instance.isEnable = false;
        // Without a MaterialLoader on this object, the dialog is never opened and the back button
        // stays disabled.
        var loader = GetComponent<MaterialLoader>();
        
        if (loader != null)
        {
            // Removing the handler before adding it keeps repeated opens from registering
            // AsynthOpen more than once.
            loader.onLoad -= AsynthOpen;
            loader.onLoad += AsynthOpen;
            loader.load();
        }
    }

    void AsynthOpen()
    {
        GUI_MainScene.instance.ChangeDialog();
        gameObject.SetActive(true);
        BackButton.instance.isEnable = true;
        BackButton.instance.Subscribe(GUI_MainScene.instance.Play);
    }

    public void CloseDialog()
    {
        MaterialLoader ms = GetComponent<MaterialLoader>();
        ms.unload();
        gameObject.SetActive(false);
        BackButton.instance.Unsubscribe();
    }

    void enemiesBtnClick()
    {
        enemies.SetActive(true);
        towers.SetActive(false);
        hints.SetActive(false);

        changeButtonState(enemiesButton, false);
        changeButtonState(towersButton, true);
        changeButtonState(hintsButton, true);
    }

    void towersBtnClick()
    {
        enemies.SetActive(false);
        towers.SetActive(true);
        hints.SetActive(false);

        changeButtonState(enemiesButton, true);
        changeButtonState(towersButton, false);
        changeButtonState(hintsButton, true);
    }

    void hintsBtnClick()
    {
        enemies.SetActive(false);
        towers.SetActive(false);
        hints.SetActive(true);

        changeButtonState(enemiesButton, true);
        changeButtonState(towersButton, true);
        changeButtonState(hintsButton, false);
    }

    void Update()
    {
        // The tab states are set once, on the first frame this component updates.
        if (firstUpdate)
        {
            changeButtonState(enemiesButton, false);
            changeButtonState(towersButton, true);
            changeButtonState(hintsButton, true);
            firstUpdate = false;
        }
    }

    /// <summary>
    /// Passing false shows the disabled look, which marks the current page. The disabled panel
    /// first copies the active button's size, so swapping between the two does not change the tab's
    /// size.
    /// </summary>
    void changeButtonState(GameObject button, bool buttonEnable)
    {
        var activeButton = Utils.bindObject<GUI_NinePath_Button>("ActiveButton", button.transform);
        var disableButton = Utils.bindObject<GUI_NinePath_Panel>("DisabledButton", button.transform);

        disableButton.width = activeButton.width;
        disableButton.height = activeButton.height;

        activeButton.gameObject.SetActive(buttonEnable);
        disableButton.gameObject.SetActive(!buttonEnable);
    }
}
