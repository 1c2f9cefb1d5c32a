/*
 * Moves the object forward along its local z axis at projectileSpeed units per second and destroys
 * it once the distance travelled exceeds projectileRange.
 */
using UnityEngine;

#pragma warning disable 109

				
public class Projectile : MonoBehaviour {
	
	public float projectileSpeed = 100f;
	public float projectileRange = 100f;
	
	private float currentDistance_;
	
	void  Start () {}
	
	// Update is called once per frame
	void Update () 
	{
		float distance = Time.deltaTime * projectileSpeed;
		transform.Translate(Vector3.forward * distance);
		currentDistance_ += distance;
		
		if(currentDistance_ > projectileRange)
		{
			Destroy(gameObject);
		}
		
	}
}
