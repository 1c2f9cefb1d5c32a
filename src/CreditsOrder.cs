/*
 * Editor context-menu commands that lay out this object's children in sorted order. The sort key
 * is either the child's name or its LocalText template, chosen by nameOrder. applyOrder stacks the
 * children downward in local y at fixed steps. applyGlobalOrder stacks them in world z, placing
 * each child past the lowest grandchild of the one before it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsOrder : MonoBehaviour 
{
	public bool nameOrder = false;
	public float indent = 25.0f;
	public float positionInterval = 25.0f;
	
	[ContextMenu("Order")]
	public void applyOrder()
	{
		// Each child needs a LocalText component and a distinct key. A missing component throws
		// when its fields are read, and a repeated key makes Add throw ArgumentException.
		SortedDictionary<string, GameObject> objectList = new SortedDictionary<string, GameObject>();
		for(int i = 0; i < transform.childCount; i++)
		{
			LocalText text = transform.GetChild(i).GetComponent<LocalText>();
			objectList.Add(nameOrder ? text.transform.name : text.template, text.gameObject);
		}
		
		Vector3 position = Vector3.zero;
		// The first child starts one indent below zero. With indent 25 and positionInterval 25,
		// the children get y = -25, -50, -75 in key order.
		position.y -= indent;
		
		
		foreach(var pair in objectList)
		{
			pair.Value.transform.localPosition = position;
			position.y -= positionInterval;			
		}	
	}
	
	[ContextMenu("Global order")]
	public void applyGlobalOrder()
	{
		SortedDictionary<string, GameObject> objectList = new SortedDictionary<string, GameObject>();
		for(int i = 0; i < transform.childCount; i++)
		{
			LocalText text = transform.GetChild(i).GetComponent<LocalText>();
			objectList.Add(nameOrder ? text.transform.name : text.template, text.gameObject);
		}
		
		Vector3 position = Vector3.zero;
		position.z -= indent;
		
		
		foreach(var pair in objectList)
		{
			pair.Value.transform.position = position;
			// The next z is taken from the world position of the just-placed object's lowest child
			// (by local y), minus the interval. Tall groups therefore push later ones further
			// away.
			position.z = getMinPosition(pair.Value.transform).z - positionInterval;			
		}
		
	}
	
	/// <summary>
	/// Returns the world position of the child with the smallest local y; on ties the earliest
	/// child wins. With no children, retVector stays null and .Value throws
	/// InvalidOperationException.
	/// </summary>
	private Vector3 getMinPosition(Transform parentObj)
	{
		Vector3? localMinPoint = null, retVector = null;
		
		for(int i = 0; i < parentObj.transform.childCount; i ++)
		{	
			Transform objTransform = parentObj.transform.GetChild(i);
			
			if(retVector == null)
			{
				retVector = objTransform.position;
				localMinPoint = objTransform.localPosition;
				continue;		
			}
			
			if(objTransform.localPosition.y < localMinPoint.Value.y)
			{
				retVector = objTransform.position;
				localMinPoint = objTransform.localPosition;
			}
		}
		
		return retVector.Value;
	}
	
}
