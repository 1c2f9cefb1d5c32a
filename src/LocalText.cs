/*
 * Sets a SpriteText to the localized string for template, on Start when automaticTranslate is set
 * and from the Translate context menu, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LocalText : MonoBehaviour
{
	public GameObject spriteTextGO;
	
	SpriteText spriteText_;

    SpriteText spriteText
    {
        get
        {
            if (spriteText_ == null)
            {
                // Uses spriteTextGO's SpriteText when assigned, otherwise this object's own; the
                // first non-null result is cached.
                if (spriteTextGO != null)
                {
                    spriteText_ = spriteTextGO.GetComponent<SpriteText>();
                }
                else
                {
                    spriteText_ = gameObject.GetComponent<SpriteText>();
                }
            }
            return spriteText_;
        }
    }
	
	public string template = string.Empty;
	public bool automaticTranslate = true;
	

	// Use this for initialization
	void Start () 
	{
        if (automaticTranslate)
        {
            Translate();
        }
	}
	
	[ContextMenu ("Translate")] 
	public void Translate(string newTemplate = "")
	{
        if (spriteText != null)
        {
            // An empty argument keeps the stored template, so the context menu call re-translates
            // it.
            if (newTemplate != string.Empty)
            {
                template = newTemplate;
            }
            spriteText.Text = TheGame.localization.getLocalizedString(template);
        }
	}
}
