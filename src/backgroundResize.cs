/*
 * Stretches every nine-patch panel under this object, and the OverColor sprite if present, to the
 * camera's visible width and height. It waits 0.1 seconds after Start before measuring, then moves
 * the Ribbon child if there is one.
 */
using UnityEngine;
using System.Collections;

public class backgroundResize : MonoBehaviour {
    public Camera cam;

    void Start() {
        StartCoroutine("LateStart");
    }

    IEnumerator LateStart() {
        yield return new WaitForSeconds(0.1f);
        if(cam == null)
            cam = GameObject.FindGameObjectWithTag("GUICamera").camera;
        Zoom.ViewSize camView = new Zoom.ViewSize(cam);

        GUI_NinePath_Panel[] panels = gameObject.transform.GetComponentsInChildren<GUI_NinePath_Panel>();
        SpriteRoot upperPanel = Utils.bindObject<SpriteRoot>("OverColor", transform);
        Transform ribbon = transform.FindChild("Ribbon");

        float width = Mathf.Abs(camView.right.Value - camView.left.Value);
        // When a Ribbon child exists, 37 units are taken off the height and the ribbon's placement
        // is refreshed after resizing.
        float height = Mathf.Abs(camView.top.Value - camView.bottom.Value) - (ribbon != null ? 37 : 0);

        foreach(GUI_NinePath_Panel panel in panels) {
            panel.defaultWidth = width;
            panel.width = width;
            panel.defaultHeight = height;
            panel.height = height;
        }

        if(upperPanel != null) {
            upperPanel.SetSize(width, height);
        }

        if(ribbon != null) {
            ribbon.GetComponent<ScreenPlacement>().updatePosition();
        }
    }
}
