/*
 * Holds AI tuning values in one shared component; the instance getter loads it lazily from the
 * Resources prefab "Settings/AIParameters", or falls back to a new object with these field
 * defaults.
 */
using UnityEngine;

public class AIParameters : MonoBehaviour {

	public static AIParameters instance_;
	
	public static AIParameters instance
	{
		get 
		{
			if (instance_ == null)
			{
				GameObject go = Resources.Load("Settings/AIParameters") as GameObject;
				if(go == null)
				{
					go = new GameObject("AIParameters"
						,typeof(AIParameters)
					);
				}
				instance_ = go.GetComponent<AIParameters>();
			}
			return instance_;
		}
	}
	
	
	public float dangerDistance = 0.8f;
	public float randomTarget = 0.2f;
	
	public float attackPriorityMultiplier = 1.0f;
	public float healthMultiplier = 1.0f;
	public float distanceMultiplier = 1.0f;

}
