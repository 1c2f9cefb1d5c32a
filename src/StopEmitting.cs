/*
 * Turns off this object's particle emitter six seconds after Start.
 */
using UnityEngine;

public class StopEmitting : MonoBehaviour
{
	void Start ()
	{
		Invoke ("StopEmitter", 6.0f);
	}
	
	private void StopEmitter ()
	{
		gameObject.GetComponent<ParticleEmitter> ().emit = false;
	}
}
