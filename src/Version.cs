/*
 * After the first fixed update, stores a height 40 pixels below the GUI camera's pixel height and
 * builds text with the statistics version and flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Version : MonoBehaviour {
	
	float positionY;
	string outputStr = string.Empty;
		
	void Start () 
	{
		StartCoroutine (LateStart ());
	}
	
	System.Collections.IEnumerator LateStart ()
	{
		yield return new WaitForFixedUpdate();
		positionY = GameObject.FindWithTag("GUICamera").camera.pixelHeight - 40;
		
		outputStr = "Version: "  + StatisticsController.instance.Version + "\n Flags: " + Flags.instance.getFlags().ToString();
	}

}
