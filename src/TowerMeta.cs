/*
 * Holds three inspector-set arrays of sprite names and has no behaviour.
 */
using UnityEngine;

public class TowerMeta : MonoBehaviour 
{
	public string[] rotatableSprites;
	public string[] drivenSprites;
    public string[] shouldInstantinate;
}
