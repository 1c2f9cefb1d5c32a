using UnityEngine;

/// <summary>
/// Script of the SceneLoader scene: loads the scene TheGame.LoadLevel stored.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	void Start()
	{
		Application.LoadLevel(TheGame.sceneToLoad);
	}
}
