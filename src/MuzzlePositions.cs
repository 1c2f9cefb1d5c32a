/*
 * Holds a serializable array of local muzzle positions and rotations.
 */
using System;
using UnityEngine;

public class MuzzlePositions : MonoBehaviour {
	
	[Serializable]
	public class MuzzlePosition
	{
		public Vector3 position;
		public Quaternion rotation;
		
	}
	
	public MuzzlePosition[] positions;
}
