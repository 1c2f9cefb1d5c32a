/*
 * A plain nine-part panel. It adds inspector menu items to measure the pieces from their textures,
 * to store the current size as the default, and to reapply the default size.
 */
using UnityEngine;

public class GUI_NinePath_Panel : GUI_NinePath
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    [ContextMenu("Resize on default")]
    public override void defaultResize()
    {
        base.defaultResize();
    }

    [ContextMenu("Set default size")]
    public virtual void setDefault()
    {
        base.setDefault();
    }

    [ContextMenu("Update")]
    public virtual void updatePanel()
    {
        resizeOnDefault();
    }
}
