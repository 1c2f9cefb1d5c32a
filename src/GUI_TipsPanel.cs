/*
 * Singleton panel that slides aside and back. The position after the first frame is stored as
 * home; hide moves the panel 70 units along x and show returns it, both over half a second and
 * ignoring time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_TipsPanel : MonoBehaviour
{
    private const float HideTime = 0.5f;
    private static GUI_TipsPanel instance_;
    private Vector3 startPosition_;

    public static GUI_TipsPanel instance
    {
        get
        {
            if (instance_ == null)
            {
                // Found on first use by the GameObject named "GUI_Tips" and cached.
                GameObject go = GameObject.Find("GUI_Tips");
                if (go != null) instance_ = go.GetComponent<GUI_TipsPanel>();
            }
            return instance_;
        }
    }
	
    IEnumerator Start() {
        // Waiting one frame lets position changes made during the first frame take effect before
        // home is read; until then it is Vector3.zero.
        yield return null;
        startPosition_ = transform.position;
    }

    public void hide() {
        Hashtable ht = new Hashtable() { { "position", startPosition_ + new Vector3(70, 0, 0) }, { "time", HideTime }, { "ignoretimescale", true } };
        iTween.MoveTo(gameObject, ht);
    }

    public void show() {
        Hashtable ht = new Hashtable() { { "position", startPosition_ }, { "time", HideTime }, { "ignoretimescale", true } };
        iTween.MoveTo(gameObject, ht);
    }
}
