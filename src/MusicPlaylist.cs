/*
 * Cycles this object's AudioSource through the musics array. The first track repeats a random
 * number of extra times before the rest play once each in order, and the cycle then starts over.
 * Each track fades in over 2 seconds. Near its end a fade-out is scheduled, and that fade-out
 * schedules the next call to playNextMusic.
 */
using UnityEngine;
using System.Collections;

public class MusicPlaylist : MonoBehaviour 
{
	public AudioClip[] musics;
	public int mainMusicRepeatMax = 3;
	
	private int currentMusicId = -1;
	private int currentMusicRepeat;

	private AudioSource source_;
	private AudioSource source {
		get {
			if (source_ == null) source_ = GetComponent<AudioSource>();
			return source_;
		}
	}

	void Awake()
	{
	}
	
	void Start () 
	{		
		source.volume = AudioManager.instance.musicVolume;
		StartCoroutine("playWithPause");
	}

	/// <summary>
	/// Waits one fixed update before the first track starts.
	/// </summary>
	IEnumerator playWithPause() {
		yield return new WaitForFixedUpdate();
		playNextMusic();
	}

	float nextSoundTime = 0;
	bool isStartPlayingNext = false;

	void playNextMusic()
	{
		if (musics.Length == 0) return;

		AudioClip nextMusic = null;
		float delay = 0;
		
		// With three tracks and mainMusicRepeatMax 3, Random.Range gives 1 or 2. If it gives 2,
		// track 0 plays three times, then tracks 1 and 2 play, then the cycle resets.
		if (currentMusicId == -1 || currentMusicId == (musics.Length - 1))
		{
			currentMusicRepeat = Random.Range(1, mainMusicRepeatMax);
			currentMusicId = 0; 
		} else if (currentMusicRepeat > 0) {
            currentMusicRepeat--;
		} else {
			currentMusicId++;
		}

        nextMusic = musics[currentMusicId];
		// A null entry stops the cycle, because no fade-out gets scheduled.
		if (nextMusic == null) return;
		
		source.clip = nextMusic;
		source.Play();
        musicFadeIn();

		if (musics.Length != 1)
		{
			// The delay passed is 2 seconds before the clip ends, matching the 2-second fade.
			// Repeats of track 0 follow with no gap, while other tracks wait 4 more seconds.
			if (currentMusicRepeat > 0 && currentMusicId == 0) {
                TheGame.instance.itweenWait(gameObject, nextMusic.length - 2, "musicFadeOutWithoutDelay");
			} else {
                TheGame.instance.itweenWait(gameObject, nextMusic.length - 2, "musicFadeOutWithDelay");
			}
		}
	}

    /// <summary>
    /// Pauses and resumes this object's tweens together with the application.
    /// </summary>
    void OnApplicationPause( bool pause)
    {
        if (pause)
        {
            iTween.Pause(gameObject);
        } else {
            iTween.Resume(gameObject);
        }
    }

	void musicFadeOutWithDelay()
	{
		musicFadeOut(2,4);
	}

    void musicFadeOutWithoutDelay()
    {
        musicFadeOut(2,0);
    }

    void musicFadeOut(float time = 2, float delay = 0)
    {		
        iTween.AudioTo(gameObject, iTween.Hash("volume", 0,
                                               "pitch", 1,
                                               "time", time, 
                                               "ignoretimescale", true
                                              ));
        TheGame.instance.itweenWait(gameObject,time + delay ,"playNextMusic");
	}

    void musicFadeIn()
    {
        iTween.AudioTo(gameObject, iTween.Hash("volume", AudioManager.instance.musicVolume,
                                                "pitch", 1,
                                                "time", 2,
                                                "ignoretimescale", true
                                                ));
    }
}
