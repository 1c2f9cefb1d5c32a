using UnityEngine;

[ExecuteInEditMode]
public class CameraSetup : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		// Fixed 4:3 aspect; ExecuteInEditMode applies it in the editor as well.
		camera.aspect = 1.333f;
	}

	// Update is called once per frame
	void Update()
	{
	}
}
