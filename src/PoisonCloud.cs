/*
 * Empty component; its Start and Update hooks do nothing.
 */
using UnityEngine;

public class PoisonCloud : MonoBehaviour {
	void Start () {
        
	}
	
	void Update () {
	
	}
}
