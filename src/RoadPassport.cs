using UnityEngine;

/// <summary>
/// Marks a road area of the level: the box of its BoxCollider (the road-layer collider the tap and
/// unit code cast down onto). roadId tells apart roads that do not join.
/// </summary>
public class RoadPassport : MonoBehaviour
{
	public int roadId;

	/// <summary>
	/// The road area straight under the position, as a ray cast down would find it, or null off the
	/// road. The box is taken axis-aligned: size scaled by the object's scale around its position.
	/// </summary>
	public static RoadPassport getRoad(Vector3 position)
	{
		foreach (RoadPassport road in FindObjectsOfType(typeof(RoadPassport)))
		{
			var box = road.GetComponent<BoxCollider>();
			if (box == null || !box.enabled)
				continue;
			Vector3 centre = road.transform.position;
			Vector3 scale = road.transform.localScale;
			Vector3 half = new Vector3(box.size.x * scale.x, box.size.y * scale.y, box.size.z * scale.z) / 2;
			if (Mathf.Abs(position.x - centre.x) <= Mathf.Abs(half.x) &&
				Mathf.Abs(position.z - centre.z) <= Mathf.Abs(half.z) &&
				position.y >= centre.y - Mathf.Abs(half.y))
				return road;
		}
		return null;
	}
}
