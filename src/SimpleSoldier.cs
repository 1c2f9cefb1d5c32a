/*
 * An enemy whose item hooks, InitItem and UpdateItem, do nothing.
 */
using UnityEngine;

public class SimpleSoldier : EnemyBase {

    public override void InitItem()
    {        
    }

    public override void UpdateItem()
    {
    }

}
