/*
 * Fades a lock overlay over a region button by changing the alpha of the lock sprite, the button's
 * inner sprite and the button together. Show and Hide fade to 1 or 0, and Hide also switches off
 * the button's collider. Unlock spawns an effect on the button, waits a second and then fades
 * everything out over one second. The isHide flag is shared: it stops Unlock from running twice
 * and keeps the collider off.
 */
using UnityEngine;
using System.Collections;

public class GUI_RegionLock : MonoBehaviour {

    private UIButton button_ = null;
    private UIButton button
    {
        get 
        {
            if (button_ == null)
            {
                button_ = transform.FindChild("Button").GetComponent<UIButton>();
            }
            return button_;
        }
    }
    /// <summary>
    /// A child of the button, not of this object. lockSprite is the PackedSprite on this object
    /// itself.
    /// </summary>
    private PackedSprite inner_ = null;
    private PackedSprite inner
    {
        get
        {
            if(inner_ == null)
                inner_ = button.transform.FindChild("Inner").GetComponent<PackedSprite>();
            return inner_;
        }
    }
    private PackedSprite lockSprite_ = null;
    private PackedSprite lockSprite
    {
        get 
        {
            if (lockSprite_ == null)
            {
                lockSprite_ = GetComponent<PackedSprite>();
            }
            return lockSprite_;
        }
    }

    /// <summary>
    /// Set by Unlock and by ChangeVisible. While it is true, setButtonEnabled always turns the
    /// collider off.
    /// </summary>
    bool isHide = false;

    public GameObject unlockEffect;

    public void Show(float duration)
    {
        StartCoroutine(ChangeVisible(1, duration));
    }

    /// <summary>
    /// Runs only while the lock is not hidden; after Hide or an earlier Unlock it does nothing.
    /// </summary>
    public void Unlock(float duration)
    {
        if (isHide == false)
        {
            isHide = true;
            StartCoroutine(UnlockCoroutine(duration));
        }
    }

    IEnumerator UnlockCoroutine(float duration)
    {
        GameObject effect = (Instantiate(unlockEffect) as GameObject);
        effect.transform.parent = button.transform;
        effect.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(1f);
        // iTween calls SetFadeColorButton by name on each update with the current alpha, fading
        // from the present alpha to 0 over a fixed second.
        iTween.ValueTo(gameObject, iTween.Hash("from", lockSprite.color.a, "to", 0, "time", 1f, "onupdate", "SetFadeColorButton"));
    }

    public void Hide(float duration)
    {
        StartCoroutine(ChangeVisible(0, duration));
    }

    /// <summary>
    /// Stops any running tween first. Fading to 0 disables the collider right away. Fading to 1
    /// clears isHide but leaves the collider as it was, until setButtonEnabled(true) is called.
    /// </summary>
    IEnumerator ChangeVisible(float fadeTo, float duration)
    {
        iTween.Stop(gameObject);
        isHide =  fadeTo == 0;
        if(fadeTo == 0)
            setButtonEnabled(false);
        yield return null;
        yield return null;
        // A duration of zero or less applies the alpha at once, without a tween.
        if (duration > 0)
        {
            
            iTween.ValueTo(gameObject, iTween.Hash("from", lockSprite.color.a, "to", fadeTo, "time", duration, "onupdate", "SetFadeColor"));
        }
        else
        {
            SetFadeColor(fadeTo);
        }
    }

    /// <summary>
    /// Changes only the alpha of the three parts and keeps their RGB.
    /// </summary>
    void SetFadeColor(float newAlpha)
    {
        Color c = lockSprite.Color;
        c.a = newAlpha;
        lockSprite.SetColor(c);
        c = inner.Color;
        c.a = newAlpha;
        inner.SetColor(c);
        c = button.Color;
        c.a = newAlpha;
        button.SetColor(c);
    }

    void SetFadeColorButton(float newAlpha)
    {
        Color c = lockSprite.Color;
        c.a = newAlpha;
        lockSprite.SetColor(c);
        c = inner.Color;
        c.a = newAlpha;
        inner.SetColor(c);
        c = button.Color;
        c.a = newAlpha;
        button.SetColor(c);
    }
    
    public void setButtonEnabled(bool isEnable)
    {
        button.collider.enabled = isHide ? false : isEnable;
    }
}
