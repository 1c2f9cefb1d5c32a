/*
 * Plays an assigned clip directly through AudioManager, attached to this object, optionally at
 * Start.
 */
using UnityEngine;

public class SoundPlayerCustom : MonoBehaviour
{
    public AudioClip sound;
    public bool loop;
    public bool playOnAwake;

    void Start()
    {
        if (playOnAwake) playSound(sound);
    }

    public void playSound(AudioClip audioClip) 
    {
        AudioManager.instance.playSound(audioClip, gameObject, loop);
    }
}
