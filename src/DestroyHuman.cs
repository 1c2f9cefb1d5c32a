/*
 * Resets each unit entering the trigger to tag Enemy and unit scale, removes it through
 * UnitsLayer, then rechecks the win condition.
 */
using UnityEngine;

public class DestroyHuman : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        HumanBase obj = other.gameObject.bindObject<HumanBase>();
        if (obj == null)
            return;

        obj.tag = "Enemy";
        obj.transform.localScale = new Vector3(1, 1, 1);
        UnitsLayer.instance.DestroyUnit(obj);
        TheGame.instance.checkWinCondition();
    }
}
