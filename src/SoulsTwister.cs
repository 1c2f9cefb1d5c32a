/*
 * Plays the first animation of an attached PackedSprite, if there is one, at Start.
 */
using UnityEngine;

public class SoulsTwister : MonoBehaviour
{
	public float angularSpeed;
	public Vector3 axis = new Vector3(0, 0, 1);

    void Start()
	{
        var animation = GetComponent<PackedSprite>();
        if (animation != null)
        {
            animation.PlayAnim(0);
        }
    }
}
