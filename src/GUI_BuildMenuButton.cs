/*
 * Lays out the round build-menu buttons on a circle around the menu centre and, when the menu
 * rectangle reaches past the camera's allowed area, packs them into the arc that stays visible.
 * MenuReposition gets the overflow and free arc from GetAvailArc and fills the shared static
 * newPositions table with one candidate slot per button. It then hands each button a slot: buttons
 * with a priority go through getPriorityPosition, the others take the free slot nearest their
 * current spot. Each slot is flagged as taken when handed out, so the getters only work on a table
 * MenuReposition has just rebuilt. Angles are degrees measured from +z towards +x.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUI_BuildMenuButton : MonoBehaviour
{
	private float currentAngle;
	private GUI_BuildMenu buildMenu;
	[HideInInspector]
	public float priority = 0;
	
	private SphereCollider buttonCollider_;
	
	void Start()
	{
		buildMenu = GUI_BuildMenu.instance;
	}
	
	/// <summary>
	/// Reads the SphereCollider on first use and caches it.
	/// </summary>
	public float buttonRadius {
		get {
			if(buttonCollider_ == null)
			{
				buttonCollider_ = gameObject.GetComponent<SphereCollider>();
			}
			return buttonCollider_.radius;
		}
	}
	
	/// <summary>
	/// One row per candidate slot: column 0 holds the Vector3 position and column 1 a bool that is
	/// true once a button has claimed the slot.
	/// </summary>
	private static object[,] newPositions = null;
 	/// <summary>
 	/// Returns the overflow per axis and outputs the visible arc. x is positive when the right edge
 	/// overflows and negative for the left; y likewise for the top and bottom. When both sides of
 	/// an axis overflow, the later check wins. With no overflow the angle list stays empty, and
 	/// availArc stays 360, which tells MenuReposition to do nothing.
 	/// </summary>
 	private static Vector2 GetAvailArc(out float availArc, out float arcStart)
	{
		availArc = 360;
		arcStart = 0;
		float arcEnd = 360;
		
		Vector2 pie = Vector2.zero;
		
		float sizeDiff = Camera.main.GetComponent<Zoom>().getSizeDiff();
		Rect maxCamRect = Camera.main.GetComponent<Zoom>().getMaxCamRect();	
		Rect menuRect = GUI_BuildMenu.instance.getMenuRect();
		
		float Xdiff = menuRect.xMax - (maxCamRect.xMax + sizeDiff);
		if(Xdiff > 0) pie.x = Xdiff;
		
		Xdiff = menuRect.xMin - (maxCamRect.xMin - sizeDiff);
		if(Xdiff < 0) pie.x = Xdiff;
		
		float Ydiff = menuRect.yMax - (maxCamRect.yMax + sizeDiff);
		if(Ydiff > 0) pie.y = Ydiff;
		
		Ydiff = menuRect.yMin - (maxCamRect.yMin - sizeDiff);
		if(Ydiff < 0) pie.y = Ydiff;
		
		{
			List<float> angles = new List<float>();
			
			// Finds where the cut edge crosses the circle. Example: radius 100 and pie.y 30 give
			// Ydiff 70 and X = sqrt(10000 - 4900) ≈ 71.4, so both crossings lie about 45.6 degrees
			// either side of +z before normalizing.
			if(pie.y != 0)
			{
				Ydiff = GUI_BuildMenu.instance.menuRadius - Mathf.Abs(pie.y);
				if(pie.y < 0)
					Ydiff *= -1;
				float X = getSecondCoord(Ydiff, GUI_BuildMenu.instance.menuRadius);
				angles.Add(getPointOnCircle(X, Ydiff));
				angles.Add(getPointOnCircle(X * -1, Ydiff));
			}
			
			if(pie.x != 0)
			{
				Xdiff = GUI_BuildMenu.instance.menuRadius - Mathf.Abs(pie.x);
				if(pie.x < 0)
					Xdiff *= -1;
				float Y = getSecondCoord(Xdiff, GUI_BuildMenu.instance.menuRadius);
				angles.Add(getPointOnCircle(Xdiff, Y));
				angles.Add(getPointOnCircle(Xdiff, Y * -1));
			}
			
			angles.Sort();
					
			if(angles.Count == 0)
				return pie;
			
			// The indexes assume the sorted list holds four angles when both axes overflow and two
			// when only one does.
			if(pie.y > 0)
			{
				if(pie.x < 0 || pie.x == 0)
				{
					arcStart = angles[0];
					arcEnd = angles[1];
				}
				else
				{
					arcStart = angles[2];
					arcEnd = angles[3];
				}
			}
			
			if(pie.y < 0)
			{
				if(pie.x < 0 || pie.x == 0)
				{
					arcStart = angles[angles.Count - 1];
					arcEnd = angles[0];
				}
				else
				{
					arcStart = angles[3];
					arcEnd = angles[0];
				}
			}
			
			if(pie.y == 0)
			{
				arcStart = angles[1];
				arcEnd = angles[0];
			}
			
			// If the chosen pair is less than 72 degrees apart, both ends move inward by half the
			// shortfall. Example: start 50 and end 10 wrap around; offset 16 gives 66 and -6, so
			// availArc = 360 - 72 = 288.
			float offsetCell = (72 - Mathf.Abs(arcStart - arcEnd)) / 2;
				
			if(offsetCell > 0)
			{
				arcStart += offsetCell;
				arcEnd -= offsetCell;
			}
			
			if(pie.y > 0)
				availArc = arcEnd - arcStart;
			else
				availArc = 360 - Mathf.Abs(arcStart - arcEnd);
		}
			
		return pie;
	}
	
	/// <summary>
	/// Other coordinate of a point on a circle of radius r, by Pythagoras; taken as positive.
	/// </summary>
	private static float getSecondCoord(float firstCoord, float r)
	{
		return Mathf.Sqrt(r*r - firstCoord*firstCoord);
	}
	
	/// <summary>
	/// Atan2 takes x first, so 0 degrees lies on +z and 90 degrees on +x.
	/// </summary>
	private static float getPointOnCircle(float x, float y)
	{
		return Utils.NormalizeDegrees(Mathf.Atan2(x, y) * Mathf.Rad2Deg);
	}

	private void getCurrentAngle()
	{
		currentAngle = getPointOnCircle(transform.localPosition.x, transform.localPosition.z);
	}
	
	/// <summary>
	/// Splits arc into piesCount equal steps and places slot pie at pie * step + pieShift, rotated
	/// about y from forward. Example: 4 slots over 360, slot 1 gives 90 degrees, or (radius, 0, 0)
	/// from the centre. The centre is raised 5 units on y.
	/// </summary>
	public static Vector3 calculateButtonPosition(int piesCount, int pie, float pieShift = 0, float arc = 360)
	{
		float angle		= arc/piesCount;
		float radius	= GUI_BuildMenu.instance.menuRadius;
		Vector3 offset = GUI_BuildMenu.instance.menuPosition;
		offset.y += 5;
		
		float newAngle  = pie * angle + pieShift;
		Quaternion rotation = Quaternion.Euler(0, newAngle, 0);
		Vector3 resultPosition = rotation*Vector3.forward*radius;

		return resultPosition + offset;
	}
	
	/// <summary>
	/// Widens the arc by 3 * maxButtonRadius, moves its start back by half of that and adds one
	/// step. With the caller's 1-based slots, no button sits on either end. Example: arc 200 and 3
	/// buttons give arc 281, shift -10.5, step 70.25.
	/// </summary>
	public static Vector3 calculateButtonPosition_test(int piesCount, int pie, float pieShift = 0, float arc = 360, float maxButtonRadius = 27)
	{
		arc			+= maxButtonRadius*3;
		pieShift	-= maxButtonRadius*3/2;
		piesCount++;
		
		return calculateButtonPosition(piesCount, pie, pieShift, arc);
	}
	
	private static int CompareButtons(GUI_BuildMenuButton x, GUI_BuildMenuButton y) {
      return x.priority.CompareTo(y.priority);
   }
	
	/// <summary>
	/// Does nothing unless GetAvailArc reports a cut arc. Priority swaps are written back onto the
	/// buttons, so they carry into later calls. Ascending sorting lets lower priorities claim slots
	/// first.
	/// </summary>
	public static void MenuReposition()
	{
		GUI_BuildMenuButton[] buttons;
		float buttonR = buttonR = 27;
		
		buttons					= GUI_BuildMenu.instance.getButtons();
		float[] currentAngle	= new float[buttons.Length];
		float[] delta			= new float[buttons.Length];
		Vector3[] currPositions	= new Vector3[buttons.Length];
		newPositions = new object[buttons.Length, 2];
		float arc;
		float pieShift;
		Vector2 pie = GetAvailArc(out arc, out pieShift);
		Vector2 SidePie = pie;
		
		if(arc == 360) return;
		
		for(int i = 0; i < buttons.Length; i++)
		{
			currPositions[i] = new Vector3(buttons[i].transform.position.x, buttons[i].transform.position.y, buttons[i].transform.position.z);
			newPositions[i, 0] = calculateButtonPosition_test(buttons.Length, i + 1, pieShift, arc, buttonR);
			newPositions[i, 1] = false;
		}
		
		// Array.Find returns null when no button has a priority, and the Unity object's bool
		// conversion turns that into false.
		if(Array.Find(buttons, delegate(GUI_BuildMenuButton obj) { return obj.priority != 0; }))
		{
			for(int i = 0; i < buttons.Length; i++)
			{
				// Swaps the upgrade and sell priorities when the menu overflows at the top, and
				// rotates upgrade, sell and special when it overflows on the left, so those buttons
				// keep their place beside the cut.
				if(SidePie.y > 0)
				{
					if(buttons[i].priority == GUI_BuildMenu.upgradeButtonPriority)
						buttons[i].priority = GUI_BuildMenu.sellButtonPriority;
					else if(buttons[i].priority == GUI_BuildMenu.sellButtonPriority)
						buttons[i].priority = GUI_BuildMenu.upgradeButtonPriority;
				}
				
				if(SidePie.x < 0)
				{
					if(buttons[i].priority == GUI_BuildMenu.upgradeButtonPriority)
						buttons[i].priority = GUI_BuildMenu.initialButtonPriority;
					else if(buttons[i].priority == GUI_BuildMenu.sellButtonPriority)
						buttons[i].priority = GUI_BuildMenu.specialButtonPriority;
					else if(buttons[i].priority == GUI_BuildMenu.specialButtonPriority)
						buttons[i].priority = GUI_BuildMenu.sellButtonPriority;
				}
			}
			
			Array.Sort(buttons, CompareButtons);
		}
		
		for(int i = 0; i < buttons.Length; i++){
			if(buttons[i].priority == 0) buttons[i].transform.position = getNearestPosition(buttons[i].transform.position);
			else buttons[i].transform.position = getPriorityPosition(buttons[i].priority);
		}
	}
	
	/// <summary>
	/// Even priorities look for the free slot with the largest z among slots with x &gt; 0; odd
	/// priorities do the same for x &lt; 0. These are world positions, which include the menu
	/// offset. A priority whose remainder is neither 0 nor 1 keeps the first free slot. With no
	/// free slot, minZID stays null and the cast throws.
	/// </summary>
	private static Vector3 getPriorityPosition(float priority = 0)
	{
		int? minZID = null;
		float? minZ  = null;
		
		// Length counts every cell of the two-column array, so halving it gives the number of
		// rows.
		for(int i = 0; i < newPositions.Length/2; i++)
		{
			if((bool)newPositions[i, 1]) continue;
			
			if(minZID == null)
			{
				minZID = i;
				minZ = ((Vector3)newPositions[i, 0]).z;
			}
			else
			{
				if(priority%2 == 0) //right
				{
					if(((Vector3)newPositions[i, 0]).x > 0)
					{
						if((minZ != null && ((Vector3)newPositions[i, 0]).z > minZ) || ((Vector3)newPositions[(int)minZID, 0]).x <= 0)
						{
							minZID = i;
							minZ = ((Vector3)newPositions[i, 0]).z;
						}
					}
				}
				if(priority%2 == 1) //left
				{
					if(((Vector3)newPositions[i, 0]).x < 0)
					{
						if((minZ != null && ((Vector3)newPositions[i, 0]).z > minZ) || ((Vector3)newPositions[(int)minZID, 0]).x >= 0)
						{
							minZID = i;
							minZ = ((Vector3)newPositions[i, 0]).z;
						}
					}
				}
			}
		}
		
		newPositions[(int)minZID, 1] = true;
		
		return (Vector3)newPositions[(int)minZID, 0];
	}
	
	/// <summary>
	/// Claims the free slot closest to the given position; on a tie the earlier row wins. It needs
	/// a free slot, like getPriorityPosition.
	/// </summary>
	private static Vector3 getNearestPosition(Vector3 position)
	{
		int? nearestID = null;
		float? nearest = null;
		for(int i = 0; i < newPositions.Length/2; i++)
		{
			if((bool)newPositions[i, 1]) continue;
			
			if(nearestID == null)
			{
				nearestID = i;
				nearest = Vector3.Distance(position, (Vector3)newPositions[i, 0]);
			}
			else
			{
				if(Vector3.Distance(position, (Vector3)newPositions[i, 0]) < nearest)
				{
					nearestID = i;
					nearest = Vector3.Distance(position, (Vector3)newPositions[i, 0]);
				}
			}
		}
		
		newPositions[(int)nearestID, 1] = true;
		
		return (Vector3)newPositions[(int)nearestID, 0];
	}
}
