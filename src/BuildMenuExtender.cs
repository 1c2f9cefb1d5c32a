using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tower or landmark that adds its own buttons to the build menu.
/// </summary>
public interface BuildMenuExtender
{
	List<GuiBuildMenuButton> getExtraButtons(GUI_BuildMenu menu, Transform parent);
	void resetExtraButtons();
}
