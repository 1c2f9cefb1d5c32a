/*
 * Holds only an array of 2D position offsets and has no behaviour.
 */
using UnityEngine;

public class GhostTower : MonoBehaviour
{
	public Vector2[] positionOffset;

}
