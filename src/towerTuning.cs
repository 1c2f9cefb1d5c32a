/*
 * Tuning aid for placing a tower's muzzle per facing direction. A direction change stores the
 * muzzle's local pose in the current slot of muzzlePosition.positions. It then steps the 1-based
 * direction with wraparound, loops the attack animation for it and loads that slot's stored pose.
 * frameDelegate can pause the animation on the first attack event frame.
 */
using UnityEngine;

public class towerTuning : MonoBehaviour
{
    public Placeholder goalPlaceholder;
    private TowerBase currentTower = null;
    private int currentDirection = 1;
    private int frameId = -1;
    private bool pauseOnContactFrame = false;

    void ChangeTowerDirection(int dir)
    {
	 if(currentTower.animationParameters.Length == 0)
	 {
	  return;	
	 }
	 
	 SaveCurrentPosition();	
	
     // Wraps both ways: with 8 positions, 8 + 1 becomes 1 and 1 - 1 becomes 8.
     currentDirection = currentDirection + dir;
     if (currentDirection > currentTower.muzzlePosition.positions.Length)
     {
         currentDirection = 1;
     }

     if (currentDirection <= 0)
     {
         currentDirection = currentTower.muzzlePosition.positions.Length;
     }
     // The animation suffix is capped by the first parameter set's directionsCount. With 8
     // positions, 4 directions and current direction 6, the suffix is "_4".
     int directions = currentDirection > currentTower.animationParameters[0].directionsCount ? currentTower.animationParameters[0].directionsCount : currentDirection;   
	 
	 int idx = -1;
	 string animName = string.Empty;
	 for(int i = 0; i < currentTower.animationParameters.Length; i++)
	 {
	  if(currentTower.animationParameters[i].state == TBaseTower.AnimationStateType.Attack)
	  {
		idx = i;
		animName = currentTower.animationParameters[i].animationName;
		break;
	  }
	 }
	 // Without an attack state or its event frames, only the stored pose is restored and the
	 // animation is left unchanged.
	 if(idx == -1)
	 {
	  setCurrentPosition();
	  return;
	 }
	 
	 frameId = -1;
	 if (currentTower.animationParameters[idx].animationEvents.Length > 0)
	 {
	  frameId = currentTower.animationParameters[idx].animationEvents[0].frame;
	 }
	 else
	 {
		setCurrentPosition();
		return;
	 }
	 
	 currentTower.sprite.PlayAnim(animName + "_" + directions.ToString());
	 currentTower.sprite.GetCurAnim().loopCycles = -1;
	 setCurrentPosition();
	}
	
  private void frameDelegate(SpriteBase sprite, int frame)
  {
	// A frameId of -1 means no event frame is known; pausing also needs pauseOnContactFrame set.
	if(frameId == -1)
	{
	 return;
	}

	if(pauseOnContactFrame && frame == frameId)
	{
       currentTower.sprite.PauseAnim();
	}
  }

  void SaveCurrentPosition()
  {
    // currentDirection is 1-based, so the slot index is one less.
    currentTower.muzzlePosition.positions[currentDirection - 1].position = currentTower.muzzlePosition.transform.localPosition;
    currentTower.muzzlePosition.positions[currentDirection - 1].rotation = currentTower.muzzlePosition.transform.localRotation;
  }

  void setCurrentPosition()
  {
    currentTower.muzzlePosition.transform.localPosition = currentTower.muzzlePosition.positions[currentDirection - 1].position;
    currentTower.muzzlePosition.transform.localRotation = currentTower.muzzlePosition.positions[currentDirection - 1].rotation;
  }

  void SaveTower()
  {
	
  }

  void changeTowersMuzzles()
  {
	
  }
}
