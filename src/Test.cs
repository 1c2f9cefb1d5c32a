/*
 * Inspector-driven animation tester. Each frame it re-reads the HumanBase from unitObject and
 * pushes a changed unitState into the unit's State. A changed animationFrame unpauses the sprite,
 * which is paused again once it reaches animationFrame, if that value is zero or more. Direction
 * changes are only stored.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public GameObject unitObject;

    public int unitDirection = 1;
    public HumanBase.UnitState unitState;
    public int animationFrame = -1;

    private HumanBase unit_;

    public HumanBase unit
    {
        get { return unit_; }
        set { unit_ = value; }
    }

    private HumanBase.UnitState state_;
    private HumanBase.UnitState state
    {
        get { return state_; }
        set
        {
            state_ = value;
            unit_.State = state_;
        }
    }

    private int direction_;
    private int direction
    {
        get { return direction_; }
        set { direction_ = value; }
    }

    private int frame_;
    private int frame
    {
        get { return frame_; }
        set
        {
            frame_ = value;
            unit.sprite.UnpauseAnim();
        }
    }

    void Update()
    {
        if (unitObject.GetComponent<HumanBase>() != unit)
        {
            unit = unitObject.GetComponent<HumanBase>();
        }
        // state_ starts at the enum default, so a unitState equal to that default is never pushed
        // to the unit.
        if (state != unitState)
        {
            state = unitState;
        }
        if (direction != unitDirection)
        {
            direction = unitDirection;
        }
        if (frame != animationFrame)
        {
            frame = animationFrame;
        }

        if (animationFrame >= 0 && unit.sprite.GetCurrentAnimationFrame() == animationFrame)
        {
            unit.sprite.PauseAnim();
        }
    }


}
