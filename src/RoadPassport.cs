using UnityEngine;

/// <summary>
/// Marks a road area of the level by its collider (the road-layer collider that taps and units
/// cast down onto). roadId tells apart roads that do not join.
/// </summary>
public class RoadPassport : MonoBehaviour
{
	public int roadId;

	/// <summary>
	/// The road area straight under the position, as a ray cast down finds it: the position lies
	/// within the collider's bounds on the ground plane and not below them. Null off the road.
	/// </summary>
	public static RoadPassport getRoad(Vector3 position)
	{
		foreach (RoadPassport road in FindObjectsOfType(typeof(RoadPassport)))
		{
			var area = road.collider;
			if (area == null || !area.enabled)
				continue;
			Bounds bounds = area.bounds;
			if (position.x >= bounds.min.x && position.x <= bounds.max.x &&
				position.z >= bounds.min.z && position.z <= bounds.max.z &&
				position.y >= bounds.min.y)
				return road;
		}
		return null;
	}
}
