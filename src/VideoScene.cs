/*
 * Plays the trailer video on start and loads the main menu when playback ends.
 */
using UnityEngine;

public class VideoScene : MonoBehaviour {
	
	void  Start () 
	{
		VideoPlayer.instance.onPlayEnd += onStopIntro;
		
		VideoPlayer.instance.PlayVideo("VALRORIO_Trailer.mp4");
	}

    void onStopIntro()
    {
        TheGame.LoadLevel("MainMenu");
    }
}
