/*
 * Holds one build choice: the tower prefabs it offers and the look of its menu button.
 * initWithTemplate copies these from a template.
 */
using UnityEngine;
using System;

public class BuildOrder : MonoBehaviour
{
	public event Action<BuildOrder> onRecycle;
	public bool isActive {get; set;}
	
	public bool isPlaceholder;
	public void initWithTemplate (BuildOrder template)
	{
		isPlaceholder = template.isPlaceholder;
		// The array reference is copied, so this order and its template share one towersToBuild
		// array.
		towersToBuild = template.towersToBuild;	
		buttonIcon = template.buttonIcon;
		buttonStyle = template.buttonStyle;
	}
	
	
	public GameObject[] towersToBuild;
	public GUI_Build_Landmark_MenuButton.ButtonType buttonIcon;
	public GUI_Build_Landmark_MenuButton.ButtonStyle buttonStyle;
	public GUI_Build_Landmark_MenuButton.CircleType circleType;
	private PackedSprite sprite;
	public float menuCircleRadius = 120*1.2f;
	private float fadeTime = 1.5f;
}
