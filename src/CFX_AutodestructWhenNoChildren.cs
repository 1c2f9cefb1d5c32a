using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour 
{
    void Update()
    {
        // Destroys this object once its last child is gone. Any PlayingSound on it is handed to
        // the sound pool first.
        if (transform.GetChildCount() == 0)
        {
            var sound = transform.GetComponent<PlayingSound>();
            if (sound != null)
            {
                PoolsAggregator.instance.soundsPool.recycleGameObject(sound.gameObject);
            }
            Destroy(gameObject);
        }
    }
}
