/*
 * Plays a sound from AudioManager by its "group/field" key, attached to this object, optionally at
 * Start.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public string sound;
    public bool loop;
    public bool playOnAwake;

    void Start()
    {
        if (playOnAwake) playSound(sound);
    }

    public void playSound(string audioClip) 
    {
        AudioManager.instance.playSound(audioClip, gameObject, loop);
    }

    public void playSound()
    {
        AudioManager.instance.playSound(sound, gameObject, loop);
    }
}
