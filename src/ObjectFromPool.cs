using UnityEngine;

/// <summary>
/// Put by ObjectsPool on every object it makes, so the object can go back to its own pool.
/// </summary>
public class ObjectFromPool : MonoBehaviour
{
	public ObjectsPool pool { get; set; }
	// Frame of the last recycle, for a pool with cooldown.
	public int recycledFrame { get; set; }

	public void recycle()
	{
		pool.recycleGameObject(gameObject);
	}
}
