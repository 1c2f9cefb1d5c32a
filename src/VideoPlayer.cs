/*
 * Plays a full-screen movie through a lazily created singleton. The first access to instance
 * builds a "VideoPlayer" object. PlayVideo runs a coroutine that fires onPlayStart, fades in,
 * waits fadeTime, plays the movie, fires onPlayEnd, fades out and waits again.
 */
using UnityEngine;
using System.Collections;

public class VideoPlayer : MonoBehaviour {
	private static VideoPlayer instance_;
	
	public static VideoPlayer instance {
		get {
			if(instance_ == null) {
				GameObject temp = new UnityEngine.GameObject("VideoPlayer", new System.Type[]{typeof(VideoPlayer)});
				instance_ = temp.GetComponent<VideoPlayer>();
			}
			return instance_;
		}
	}

	public System.Action onPlayStart;
	public System.Action onPlayEnd;

	public void PlayVideo(string movieName, float fadeTime = 1.5f) {
		StartCoroutine(CoroutinePlayMovie(movieName, fadeTime));
	}
	
	IEnumerator CoroutinePlayMovie(string movieName, float fadeTime = 1.5f) {
		if(onPlayStart != null) {
			onPlayStart();
		}

		if(fadeTime >= 0) {
			Fader.instance.FadeIn(fadeTime, 1, iTween.EaseType.linear, false);
		}
		yield return new WaitForSeconds(fadeTime);

		// On an iPod Touch 4 no movie plays, but onPlayEnd and the fade-out still run.
		if(iPhoneSettings.generation != iPhoneGeneration.iPodTouch4Gen) {
            Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput);
		}

		if(onPlayEnd != null) {
			onPlayEnd();
		}

		if(fadeTime >= 0) {
			Fader.instance.FadeOut(fadeTime);
		}
		yield return new WaitForSeconds(fadeTime);
	}
}
