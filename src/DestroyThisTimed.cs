/*
 * Destroys its GameObject once lifetime seconds have passed since Start, first recycling any child
 * PlayingSound into the sounds pool.
 */
using UnityEngine;

public class DestroyThisTimed : MonoBehaviour {
	public float lifetime = 5.0f;
	
	float startTime;
	void Start () {
		startTime = Time.time;
	}
	
	void Update () {
		if(Time.time > startTime + lifetime){
			PlayingSound playSound=transform.GetComponentInChildren<PlayingSound>();
			if(playSound!=null)PoolsAggregator.instance.soundsPool.recycleGameObject(playSound.gameObject);
			Destroy(gameObject);
		}
	}
}
