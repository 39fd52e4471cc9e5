/*
 * Handles a turret bullet's hits by layer: enemies and bosses take damage, gifts are picked up,
 * shields are destroyed, and a bouncer is destroyed and sends the bullet back as an enemy bullet
 * that then reacts only to player bullets. Each bullet lives at most 10 seconds, or until it
 * leaves view.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletController : MonoBehaviour {
	private GameObject go;
	private Transform tr;
	public ParticleSystem SmokePart;
	public tBulletType TypeBullet;
	public bool EnemyBounce;
	private List<EnemyController> DamagedEnemy=new List<EnemyController>();
	public int Level=1;

	private void Awake () {
		Init();
	}

	void Update () {
	}

	public void Init () {
		go=gameObject;
		tr=transform;
		if(SmokePart) SmokePart.startRotation=-tr.rotation.eulerAngles.z*Mathf.Deg2Rad;
		Destroy(gameObject, 10);
	}

	private void OnBecameInvisible () {
		Destroy(gameObject);
	}

	private void OnTriggerEnter (Collider TargetCol) {
		// Damage is the current barrel's BulletDamage times the integer value of TypeBullet.
		int BulDamage=GV.GM.TurretC.CurrBurrel.BulletDamage*(int)TypeBullet;
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Enemy")&&!EnemyBounce) {
			EnemyController EC=TargetCol.transform.parent.GetComponent<EnemyController>();
			// DamagedEnemy stops a bullet that survives a hit from damaging the same enemy twice;
			// only the bullet type is destroyed on hit.
			if(!DamagedEnemy.Contains(EC)) {
				DamagedEnemy.Add(EC);
				EC.ChangeHP(-BulDamage);
				if(TypeBullet==tBulletType.bullet) Destroy(go);
			}
		}
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Boss")&&!EnemyBounce) {
			TargetCol.GetComponent<BossController>().ChangeHP(-BulDamage);
			if(TypeBullet==tBulletType.bullet) Destroy(go);
		}
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Gifts")&&!EnemyBounce) {			//bullet collide gifts
			TargetCol.GetComponent<GiftController>().PickUpGift();
		}
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Shields")&&!EnemyBounce) {		//bullet collide shield
			Destroy(TargetCol.gameObject);
			if(TypeBullet==tBulletType.bullet) Destroy(go);
		}
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Bouncer")&&!EnemyBounce) {		//bullet collide bouncer
			Destroy(TargetCol.gameObject);
			EnemyBounce=true;
			// EnemyBounce disables every player-hit branch above, so the reversed bullet now
			// reacts only to the Bullet layer.
			tr.RotateAround(tr.forward, Mathf.PI);
			go.GetComponent<Rigidbody>().velocity=-go.GetComponent<Rigidbody>().velocity;
		}
		if(TargetCol.gameObject.layer==LayerMask.NameToLayer("Bullet")&&EnemyBounce) {			//enemy bullet collide us bullet
			Destroy(TargetCol.gameObject);
			Destroy(go);
		}
	}
}
