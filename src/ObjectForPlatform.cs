/*
 * Keeps the attached game object active on start only when its platform field is Android.
 */
using UnityEngine;

public class ObjectForPlatform : MonoBehaviour 
{
	public enum TargetPlatform
	{
		iPhonePlatform,
		AndroidPlatform,
		AmazonPlatform
	}
	
	public TargetPlatform platform;
	
	// Use this for initialization
	void Start () 
	{
		gameObject.SetActive( (platform == TargetPlatform.AndroidPlatform) );
	}
}
