/*
 * Declares a continuous landmark that returns its class name and adds no behavior of its own; its
 * stop-cast handler only calls the base class.
 */
using UnityEngine;

public class Landmark_Volcano_4_3 : Landmark
{
	#region Variables
	#region Private
	#endregion

	#region Public
	#endregion
	#endregion

	public override string landmarkName
	{
		get
		{
			return "Landmark_Volcano_4_3";
		}
	}

	public override bool isContinuous
	{
		get
		{
			return true;
		}
	}
	#region Methods
	#region Public
	#endregion

	#region UnityMethods
	#endregion

	protected override void onAbilityStopCast(LandmarkAbility abil)
	{
		base.onAbilityStopCast(abil);
	}
	#endregion
}
