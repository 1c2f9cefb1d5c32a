/*
 * Unity component that only holds a movie name for use elsewhere.
 */
using UnityEngine;

public class IntroPlayback : MonoBehaviour
{
	public string movieName;
}
