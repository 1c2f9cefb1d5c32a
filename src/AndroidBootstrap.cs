/*
 * Gates startup on the main OBB expansion file: if its path exists, the next scene loads at once.
 * Otherwise a download is requested, and a coroutine polls until the file appears, loads it
 * through the WWW cache, then switches scenes.
 */
using UnityEngine;
using System.Collections;

/**
 * Обертка над GooglePlayDownloader, использовать только при сборке проекта с флагом USE_OBB
 */
public class AndroidBootstrap : MonoBehaviour
{
	public string nextScene = "IntroVideo";
	void Start ()
	{
		string expPath = GooglePlayDownloader.GetExpansionFilePath();				// check if OBB are present
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		
		if (string.IsNullOrEmpty(mainPath))
		{
			GooglePlayDownloader.FetchOBB();									// OBBs not present
			StartCoroutine(waitForDownloadDone());
		}
		else
		{
			Debug.Log("WFDD: Loading next level (now) " + nextScene);
			Application.LoadLevel(nextScene);
		}
	}

	IEnumerator waitForDownloadDone()
	{
		Debug.Log("WFDD: begin waiting...");
		
		string obbPath;
		do
		{
			// Polls every half second, with no timeout, until a non-empty path comes back.
			yield return new WaitForSeconds(0.5f);
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			obbPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		} while (string.IsNullOrEmpty(obbPath) );

		Debug.Log ("WFDD: done :)");
			
		string uri = "file://" + obbPath;
		Debug.Log(string.Format("WFDD: Loading '{0}'...", uri));
		var www = WWW.LoadFromCacheOrDownload(uri, 0);
		yield return www;
		Debug.Log ("WFDD: Loaded!");
		
		// On error only a log is written and no scene is loaded, so the app stays in this scene.
		if (www.error != null)
		{
			Debug.Log ("WFDD: WWW error " + www.error);
		}
		else
		{
			Debug.Log ("WFDD: Loading next level " + nextScene);
			Application.LoadLevel(nextScene);
		}

	}
}
