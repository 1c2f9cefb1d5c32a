using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour 
{
    void Update()
    {
        // Destroys this object once its last child is gone. If it carries a PlayingSound, it is
        // handed to the sound pool instead.
        if (transform.GetChildCount() == 0)
        {
            var sound = transform.GetComponent<PlayingSound>();
            if (sound != null)
            {
                PoolsAggregator.instance.soundsPool.recycleGameObject(sound.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
