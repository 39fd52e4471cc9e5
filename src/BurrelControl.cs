/*
 * Fires a barrel automatically: during run, boss or midboss, LateUpdate counts reloadTimer down
 * and calls Shoot when it runs out, and Shoot starts a volley coroutine and restarts the timer.
 */
using UnityEngine;
using System.Collections;

public class BurrelControl : MonoBehaviour {
	private GameObject go;
	private Transform tr;

	public Transform[] BulletSpawnPoints;
	public AudioClip TurretShoot;
	public GameObject PreBullet;
	public float reloadCooldown=0.5f;	//deley burrel fire
	public float reloadTimer;
	public int BulletDamage;
	public Animator anim;
	public bool OneTrigger;
	private float BulletStartSpeed=2;	//bullet start speed
	public float BulletDelay=0.4f;

	private RaycastHit hit;

	private void Awake () {
		go=gameObject;
		tr=transform;
		anim=go.GetComponent<Animator>();
	}

	public void Shoot () {
		if(GV.GameStatus!=tStatus.run&&GV.GameStatus!=tStatus.boss&&GV.GameStatus!=tStatus.midboss) return;
		if(reloadTimer>0) return;
		StartCoroutine("SpawnBullet");
		// The timer restarts when the volley starts, so a volley longer than reloadCooldown
		// overlaps the next; three points with a 0.4 delay take 1.2 seconds against a cooldown of
		// 0.5.
		reloadTimer=reloadCooldown;
	}

	IEnumerator SpawnBullet () {
		if(OneTrigger) anim.SetTrigger("Shoot");
		foreach (Transform CurrSpawnPoint in BulletSpawnPoints) {
		        AudioSource.PlayClipAtPoint(TurretShoot, tr.position, GV.vSave.VolumeSound);
			if(!OneTrigger) anim.SetTrigger("Shoot");
		        // Each bullet takes the prefab's parent and is pushed along its spawn point's
		        // negative right axis.
		        GameObject bullet = Instantiate(PreBullet, CurrSpawnPoint.position, CurrSpawnPoint.rotation);
			bullet.transform.parent=PreBullet.transform.parent;
			if(!bullet.activeSelf) bullet.SetActive(true);
		        bullet.GetComponent<Rigidbody>().AddForce(-CurrSpawnPoint.right * BulletStartSpeed);
			if(BulletDelay!=0) yield return new WaitForSeconds(BulletDelay);
		}
	}

	private void LateUpdate () {
		if(GV.GameStatus!=tStatus.run&&GV.GameStatus!=tStatus.boss&&GV.GameStatus!=tStatus.midboss) return;
		if(reloadTimer>0) reloadTimer-=Time.deltaTime;
		else Shoot();					//for repeated shoot
	}
}
