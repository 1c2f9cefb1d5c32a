/*
 * Snow patch that only non-flying, non-allied enemies trigger. Setting currentExitUnit from zero
 * to a positive value raises the drift and fades it in. Going back to zero lowers it and fades it
 * out. Each qualifying exit decrements the backing counter, and the drift is removed when the
 * counter reaches zero.
 */
using UnityEngine;

public class SnowDrift : Waterwalk 
{
    public int exitUnit = 10;

    private int currentExitUnit_;
    public int currentExitUnit
    {
        get { return currentExitUnit_; }
        set {
            if (value < 0) value = 0;
            // showSnowDrift resets the counter to exitUnit, but the assignment below then
            // overwrites it. Setting 3 from 0 therefore leaves 3, not 10.
            if (value > 0 && currentExitUnit_ <= 0) showSnowDrift();
            else if (value == 0 && currentExitUnit_ > 0) removeSnowDrift();
            currentExitUnit_ = value;
        }
    }

    private float defaultY;

    private void Start()
    {
        defaultY = transform.position.y;
        setAlpha(0);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemyBase = other.GetComponent<EnemyBase>();
        if (enemyBase && !enemyBase.isFlying && !enemyBase.isAllied) base.OnTriggerEnter(other);
    }

    protected override void OnTriggerExit(Collider other)
    {
        EnemyBase enemyBase = other.GetComponent<EnemyBase>();
        if (enemyBase && !enemyBase.isFlying && !enemyBase.isAllied)
        {
            base.OnTriggerExit(other);
            // Decrements the backing field directly, bypassing the setter's clamp. Removal fires
            // only when the count lands exactly on 0.
            currentExitUnit_--;
            if (currentExitUnit_ == 0) removeSnowDrift();
        }
    }

    public void showSnowDrift()
    {
        // Shown at default height plus 1 and faded from alpha 0 to 1 over one second.
        // removeSnowDrift does the reverse, dropping to default height minus 1.
        transform.position = new Vector3(transform.position.x, defaultY + 1, transform.position.z);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
                                             "to", 1f,
                                             "time", 1f,
                                             "easetype", "linear",
                                             "onupdate", "setAlpha"
                                            ));
        currentExitUnit_ = exitUnit;
    }
    public void removeSnowDrift()
    {
        transform.position = new Vector3(transform.position.x, defaultY - 1, transform.position.z);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
                                     "to", 0f,
                                     "time", 1f,
                                     "easetype", "linear",
                                     "onupdate", "setAlpha"
                                    ));
    }

    /// <summary>
    /// Expects the first child to carry the PackedSprite whose alpha is tweened.
    /// </summary>
    private void setAlpha(float newalpha)
    {
        Color col = transform.GetChild(0).gameObject.GetComponent<PackedSprite>().Color;
        col.a = newalpha;
        transform.GetChild(0).gameObject.GetComponent<PackedSprite>().SetColor(col);
    }
}
