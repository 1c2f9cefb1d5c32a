using UnityEngine;

public class PlayingSound : MonoBehaviour
{    
    private AudioSource audioSource;
    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // Returns finished, non-looping sounds to the pool; looping ones are never recycled here.
        if (audioSource != null && audioSource.clip != null && !audioSource.loop && !audioSource.isPlaying)
        {
            PoolsAggregator.instance.soundsPool.recycleGameObject(gameObject);
        }
    }
}
