/*
 * Animates a rally marker on its first child. It fades in, drops from firstHeight onto its rest
 * position, and then bobs by height until Remove lets the loop end, after which it fades out and
 * destroys itself. Every tween reports back by name to setPositionRPValue or setVisibleRPValue.
 * ChangePosition moves the whole marker with a fade out and back in while the bobbing carries on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RallyPointer : MonoBehaviour {
	private Vector3 currentPosition; 
	
	public float fadeIn = 0.25f;
	public float fadeOut = 0.25f;
	
	public float firstJumpTime = 0.25f;
	public float jumpTime = 0.25f;
	
	public float firstHeight = 15;
	public float height = 5;
	
	/// <summary>
	/// With both counters at -1 the loop test is -1 &lt;= -1 and nothing increments, so the marker
	/// bobs until Remove is called.
	/// </summary>
	private int currentJump = -1;
	private int jumpCount = -1;
	
	
	public void Start(){
		// Rest position of the first child; every jump height is added on z from it.
		currentPosition = gameObject.transform.GetChild(0).transform.localPosition;
		
		setVisibleRPValue(0);
		StartCoroutine("Jumps");
	}
	
	IEnumerator Jumps(){
		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from",  0,
		            "to",    1,
		            "time",  fadeIn,
		            "onupdate", "setVisibleRPValue"));
		
		iTween.ValueTo(this.gameObject,
		            iTween.Hash("from",  new Vector3(currentPosition.x,currentPosition.y,currentPosition.z+firstHeight) , // from 
		            "to",    currentPosition, // to
		            "time",  firstJumpTime,
		            "onupdate", "setPositionRPValue"));
		
		yield return new WaitForSeconds(firstJumpTime);
		
		while(currentJump <= jumpCount){
			iTween.ValueTo(this.gameObject,
			            iTween.Hash("from",  currentPosition , // from 
			            "to",    new Vector3(currentPosition.x,currentPosition.y,currentPosition.z+height), // to
			            "time",  jumpTime,
			            "onupdate", "setPositionRPValue"));
			
			yield return new WaitForSeconds(jumpTime);
			
			iTween.ValueTo(this.gameObject,
			            iTween.Hash("from",  new Vector3(currentPosition.x,currentPosition.y,currentPosition.z+height), // from 
			            "to",    currentPosition, // to
			            "time",  jumpTime,
			            "onupdate", "setPositionRPValue"));
			
			yield return new WaitForSeconds(jumpTime);
			
			// Remove(0) sets currentJump to 0, this step raises it to 1 and the loop ends after
			// the current bob. Remove(2) allows two further bobs before the exit.
			if(jumpCount!=-1) currentJump++;
		}
		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from",  1,
		            "to",    0,
		            "time",  fadeOut,
		            "onupdate", "setVisibleRPValue"));
		
		// The exit lift runs over firstJumpTime while the fade runs over fadeOut, and the object
		// is destroyed once fadeOut has passed.
		iTween.ValueTo(this.gameObject,
		            iTween.Hash("from",  currentPosition , // from 
		            "to",    new Vector3(currentPosition.x,currentPosition.y,currentPosition.z+height), // to
		            "time",  firstJumpTime,
		            "onupdate", "setPositionRPValue"));
		
		yield return new WaitForSeconds(fadeOut);
		
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// The marker is not removed at once: the current bob finishes, then jumpCount_ more, then the
	/// fade-out.
	/// </summary>
	public void Remove(int jumpCount_=0){
		jumpCount = jumpCount_;
		currentJump = 0;
	}
	
	public void ChangePosition(Vector3 newPosition){
		StartCoroutine(changePositionCoroutine(newPosition));
	}
	
	/// <summary>
	/// Waits 0.3 s, longer than the 0.25 s fade, so the marker is invisible when it jumps. The new
	/// position keeps the current y.
	/// </summary>
	IEnumerator changePositionCoroutine(Vector3 newPos)
	{
		newPos.y = this.transform.position.y;
		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from",  1,
		            "to",    0,
		            "time",  0.25f,
		            "onupdate", "setVisibleRPValue"));
		
		yield return new WaitForSeconds(0.3f);
		
		this.transform.position = newPos;

		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from",  0,
		            "to",    1,
		            "time",  0.25f,
		            "onupdate", "setVisibleRPValue"));
	}
	
	/// <summary>
	/// Only the first child moves; the root stays where it is.
	/// </summary>
	void setPositionRPValue(Vector3 newValue){
		gameObject.transform.GetChild(0).localPosition = newValue;
	}
	
	/// <summary>
	/// Alpha is applied to every PackedSprite below this object, found again on each tween update.
	/// </summary>
	void setVisibleRPValue(float newValue){
		
		foreach(PackedSprite ps in gameObject.GetComponentsInChildren<PackedSprite>()){
			Color tmpColor = ps.Color;
			tmpColor.a = newValue;
			ps.SetColor(tmpColor);
		}
	}
}
