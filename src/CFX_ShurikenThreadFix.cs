/*
 * Collects the particle systems under the object in Awake and turns their emission off. One frame
 * later it turns emission back on and plays each system with its children.
 */
using System.Collections;
using UnityEngine;

public class CFX_ShurikenThreadFix : MonoBehaviour 
{
    private ParticleSystem[] systems;

    void Awake()
    {
        systems = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem curSystem in systems)
            curSystem.enableEmission = false;

        StartCoroutine("WaitFrame");
    }

    IEnumerator WaitFrame()
    {
        yield return null;
        foreach (ParticleSystem ps in systems)
        {
            ps.enableEmission = true;
            ps.Play(true);
        }
    }
}
