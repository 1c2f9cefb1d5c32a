/*
 * Draws a green sphere of radius 2 at this waypoint in the editor scene view.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position, 2);
	}
}
