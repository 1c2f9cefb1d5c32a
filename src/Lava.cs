using UnityEngine;

public class Lava : MonoBehaviour {
	public float time = 1.0f;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Normalised to 0..1, e.g. time 2 at 3s gives 0.5.
		float emissive = Mathf.PingPong(Time.time, time) / time;
		
		// 0.0 and 0.75 denote range:
		renderer.material.SetFloat("_Blend", Mathf.Lerp(0.0f, 0.75f, emissive));
	}
}
