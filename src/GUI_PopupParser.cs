/*
 * A popup built as a prefab from Resources and driven through HintParser. setString localizes a
 * single string, lays it out, then sizes the attached nine-part panel around the laid-out text.
 * Show activates it with iTween animations, and Hide destroys it together with an optional effect
 * object.
 */
using UnityEngine;
using System.Collections;

public class GUI_PopupParser : HintParser
{
    private const string popupPath = @"GUI/Popup/GUI_PopUp";
    
	/// <summary>
	/// Each call instantiates a new copy of the prefab.
	/// </summary>
	public static GUI_PopupParser createNew()
	{
		return (GameObject.Instantiate(Resources.Load(popupPath)) as GameObject).GetComponent<GUI_PopupParser>();
	}

    public bool isShowed
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    GameObject effect_ = null;

    public override void setString(params string[] text)
    {
        // Does nothing unless exactly one string is passed.
        if (text.Length != 1)
        {
            return;
        }
        // width is cleared before parsing and read afterwards as the size of the laid-out text.
        width = 0;
        setParsingString(TheGame.localization.getLocalizedString(text[0]),null);
        
        
        GUI_NinePath_Panel ninePath = gameObject.GetComponent<GUI_NinePath_Panel>();
        if (ninePath)
        {
            // Negative text sizes count as 0. Example: a defaultHeight of 40 and text 30 high give
            // a height of 60, and text 100 wide gives a width of 150.
            ninePath.height = gameObject.GetComponent<GUI_NinePath_Panel>().defaultHeight+Mathf.Max(height,0)-10;
            ninePath.width = Mathf.Max(width,0)+50;
        }
    }
	
	public void Show(float z = 10, GameObject effectGO = null)
	{
        gameObject.SetActive(true);
		StartCoroutine(showCoroutine(z));
        effect_ = effectGO;
	}
	
	/// <summary>
	/// Stops any earlier tweens and starts from zero scale, waiting one frame. It then scales up
	/// over 0.5s and bobs along z in an endless ping-pong; ignoretimescale keeps both running at
	/// timeScale 0.
	/// </summary>
	private IEnumerator showCoroutine(float z = 10)
	{
        iTween.Stop(gameObject);
		gameObject.transform.localScale = Vector3.zero;
		yield return null;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one,
                                                "time", .5f,
                                                "oncomplete", "showComplete",
            "ignoretimescale", true));
        iTween.MoveAdd(this.gameObject,
                       iTween.Hash("z", z,
                        "time", 1f,
                        "looptype", iTween.LoopType.pingPong,
                        "easetype", iTween.EaseType.easeInOutQuad,
                        "ignoretimescale", true));
	}
	
	/// <summary>
	/// Destroys the popup and, if one was given to Show, the effect object.
	/// </summary>
	public void Hide()
	{
        Destroy(gameObject);
        if (effect_ != null)
        {
            Destroy(effect_);
        }
	}
	
    
}
