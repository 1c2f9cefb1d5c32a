/*
 * Standalone turret that locks onto the first object tagged Enemy to enter its trigger and turns
 * toward it on the horizontal plane. It deals fixed unresistable damage every reloadTime seconds.
 * It keeps the target until the target exits the trigger or a Damage call returns 0. Muzzle
 * effects are shown only while it attacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class DualBarrelCannon : MonoBehaviour
{
	public GameObject projectileModel;
	public List<GameObject> muzzleEffects;
	public List<Transform> muzzlePositions;
	
	private GameObject target_;
	public float reloadTime = 0.1f;
	private float nextFireTime_;

	public int damage = 10;
	
	void Start()
	{
		ShowMuzzleEffect(false);
	}
	
	void Update()
	{
		if(target_ != null)
		{
			UpdateAimPosition();
			if(Time.time > nextFireTime_)
			{
				Fire();
			}
		}
		
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Takes a new target only when it has none, so later enemies are ignored until the current
		// one is dropped.
		if(target_ == null && other.gameObject.tag == Tag.Enemy )
		{
			target_ = other.gameObject;
			OnAttackBegin();
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.gameObject == target_)
		{
			target_ = null;
			OnAttackFinished();
		}
	}
	
	protected void Fire()
	{
		nextFireTime_ = Time.time + reloadTime;
		EnemyBase em = target_.GetComponent<EnemyBase>();
		if(em.Damage(null, damage, HumanBase.DamageType.Unresistable, HumanBase.DamageTypeExt.Default, 0.0f, true) == 0)
		{
			target_ = null;
			OnAttackFinished();
		}
	}
	
	protected void UpdateAimPosition()
	{
		Vector3 aimDirection = 
			target_.transform.position - transform.position;
		// Dropping y makes the turret turn only around the vertical axis.
		Vector3 flatDirection = new Vector3(aimDirection.x, 0, aimDirection.z);
		transform.rotation = Quaternion.LookRotation(flatDirection);
	}
	
	protected void ShowMuzzleEffect(bool show = true)
	{
		if(muzzleEffects != null)
		{
			foreach(GameObject effect in muzzleEffects)
			{
				effect.active = show;
			}
		}
	}
	
	protected virtual void OnAttackBegin()
	{
		// The first shot comes after half a reload: with reloadTime 0.1, that is 0.05 seconds
		// after the lock.
		nextFireTime_ = Time.time + reloadTime*0.5f;
		ShowMuzzleEffect(true);
	}
	
	protected virtual void OnAttackFinished()
	{
		ShowMuzzleEffect(false);
	}
}
