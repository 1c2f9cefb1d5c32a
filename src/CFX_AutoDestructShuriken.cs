/*
 * Once enabled, polls the particle system and its children every half second. When none is alive,
 * it hands any child PlayingSound back to the sound pool and destroys the object, or, with
 * OnlyDeactivate set, just stops polling.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!particleSystem.IsAlive(true))
            {
                if (!OnlyDeactivate)
                {
                    var sound = transform.GetComponentInChildren<PlayingSound>();
                    if (sound != null)
                    {
                        PoolsAggregator.instance.soundsPool.recycleGameObject(sound.gameObject);
                    }
                    Destroy(gameObject);
                }
                break;
            }
        }
    }
}
