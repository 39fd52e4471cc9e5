/*
 * Runs one enemy from its spawn to its destruction, and Init must run first because LateUpdate
 * returns while bInit is still true. Ordinary enemies move along an ellipse, turn toward the
 * turret and fire on a cooldown. Boss minions glide toward the turret instead. Each shot adds to
 * BulletCounter, and a teleporter enemy uses it to start DoTeleport, which hides the body and
 * picks a new orbit phase and direction. ChangeHP keeps health in range, raises fire particles as
 * damage grows, and at zero starts DestroyEnemy. Freeze stops movement for a given time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Control the enemies.
/// Uniform controlling for all types of enemy. 
/// Different behavior are realised by setting fields and object references through the editor.
/// </summary>
public class EnemyController : MonoBehaviour 
{
	private GameObject go;
	private Transform tr;
	/// <summary>
	/// Kept between 0 and maxHP by ChangeHP.
	/// </summary>
	public float currHP;
	public GameObject HPBar;
	public SpriteRenderer HPBarSprite;
	public GameObject EnemySprite;
	/// <summary>
	/// Set once health reaches zero. It stops movement and makes later ChangeHP calls return at
	/// once.
	/// </summary>
	public bool bKilled = false;
	public bool isBossMinion = false;
	public bool Teleporter = false;
	/// <summary>
	/// True while DoTeleport runs, so LateUpdate skips movement, shooting and the HP bar update
	/// until the enemy reappears.
	/// </summary>
	private bool Teleporting = false;
	public ParticleSystem TeleportPart;
	public Transform EnemyBody;
	/// <summary>
	/// Shots fired since the last teleport. DoTeleport resets it.
	/// </summary>
	private int BulletCounter = 0;
	public AudioClip KillEnemy;
	public bool Frozen = false;
	public tGifts TypeGift = tGifts.none;
	public float SpeedEnemy = 0.1f;
	public SpriteRenderer CurrSpriteRen;
	public Transform ShieldSP;
	public ParticleSystem[] SmokePart;
	public ParticleSystem FirePart;
	public Transform BodySprites;
	public float maxHP = 100;
	public GameObject PreEnemyBullet;
	private float StartAngle;
	private float StartTime;
	/// <summary>
	/// Semi-axes of the elliptical path. Init always pins one of them to its maximum.
	/// </summary>
	private float OrbitX;
	private float OrbitY;
	/// <summary>
	/// Centre of the ellipse. This class never assigns these fields, so they stay at zero.
	/// </summary>
	private float OffsetOrbitX;
	private float OffsetOrbitY;
	/// <summary>
	/// Always -1 or 1. It sets the orbit direction and the sprite's quarter turn.
	/// </summary>
	private int MoveDir;
	public int lvl;

	/// <summary>
	/// Blocks LateUpdate and the hit effect in ChangeHP until Init finishes.
	/// </summary>
	private bool bInit = true;
	public int ShieldIndex = -1;

	/// <summary>
	/// Seconds between shots, multiplied once in Init by GV.DeltaGameDiff.
	/// </summary>
	private float BulletSpawnCoolDown = 6f;
	/// <summary>
	/// Countdown to the next shot, so the first shot comes 2 seconds after movement starts.
	/// </summary>
	private float BulletSpawnReload = 2f;

	void Awake()
	{

	}


	public void Init(float fSpeedEnemy = 1f)
	{

		go = gameObject;
		tr = transform;

		// Applies the health clamp and sets fire emission for the editor's currHP. bInit is still
		// true here, so no hit explosion plays.
		ChangeHP(0);
		
		Frozen = false;

		{
			StartTime = 0;
		
			// One axis keeps its random value and the other is raised to its maximum. For example,
			// 8 and 5 become an 8 by 7 ellipse, and 5 and 6 become 10 by 6.
			OrbitX = Random.Range(4f, 10f);
			OrbitY = Random.Range(4f, 7f);
			if(OrbitX > OrbitY)
			{
				OrbitY = 7;
			}
			else
			{
				OrbitX = 10;
			}

			// Measured in degrees, then used as the starting phase inside Cos and Sin in
			// LateUpdate.
			StartAngle = Vector3.Angle(tr.up, GV.GM.TurretC.tr.position - new Vector3(OrbitX, OrbitY, 0));

			// The integer Random.Range excludes 2, so this yields 0 or 1, and 0 is mapped to -1.
			MoveDir = Random.Range(0, 2);
			if(MoveDir == 0)
			{
				MoveDir = -1;
			}
		}

		if(isBossMinion)
		{
			float angle = Vector3.Angle(tr.up, GV.GM.TurretC.tr.position - tr.position);
			float dirRot = 0; 
			// Finds which side of the enemy the turret lies on in local space. The ±0.05 dead zone
			// with a negative y still forces a turn when the turret is straight behind.
			if(tr.InverseTransformPoint(GV.GM.TurretC.tr.position).x > 0.05f)
			{
				dirRot = -1;
			}
			else
			if(tr.InverseTransformPoint(GV.GM.TurretC.tr.position).x < -0.05f)
			{
				dirRot = 1;
			}
			else
			if(tr.InverseTransformPoint(GV.GM.TurretC.tr.position).y < 0)
			{
				dirRot = 1;
			}
			else
			{
				dirRot = 0;
			}
			
			if(angle > 1)
			{
				// The angle is converted to radians for this RotateAround overload.
				tr.RotateAround(tr.forward, angle * dirRot * Mathf.Deg2Rad);
			}
			
			foreach(ParticleSystem curr in SmokePart)
			{
				if(curr)
				{
					// Aligns the smoke particles with the body's new heading.
					curr.startRotation = -(tr.rotation.eulerAngles.z + 90) * Mathf.Deg2Rad;
				}
			}
		}
		else
		{
			if(BodySprites)
			{
				// A quarter turn against MoveDir. DoTeleport undoes it with the opposite turn
				// before picking a new direction.
				BodySprites.transform.Rotate(new Vector3(0f, 0f, 1f), 90 * MoveDir * -1);
			}
		}


		{
			// For example, with DeltaGameDiff 1.9 the 6 second cooldown becomes 11.4 seconds.
			BulletSpawnCoolDown *= GV.DeltaGameDiff;
		}

		bInit = false;
	}

	void LateUpdate()
	{
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss) return;
		if(bInit) return;

		if(!bKilled && !Teleporting)
		{
			if(!Frozen)
			{
				if(!isBossMinion)
				{
					StartTime += Time.deltaTime;

					// The phase moves by SpeedEnemy radians per second in the MoveDir direction.
					// With SpeedEnemy 0.1 and MoveDir -1, it drops by 1 radian every 10 seconds.
					float x = OrbitX * Mathf.Cos(StartTime * SpeedEnemy * MoveDir + StartAngle);
					float y = OrbitY * Mathf.Sin(StartTime * SpeedEnemy * MoveDir + StartAngle);
					tr.position = new Vector3 (x + OffsetOrbitX, y + OffsetOrbitY, 0);

					float angle = Vector3.Angle(tr.up, GV.GM.TurretC.tr.position - tr.position);

					// Turning is skipped within one degree of facing the turret.
					if(angle > 1)
					{
						tr.RotateAround(tr.forward, angle * MoveDir * Mathf.Deg2Rad);

						foreach(ParticleSystem curr in SmokePart)
						{
							if(curr)
							{
								curr.startRotation = -(tr.rotation.eulerAngles.z + 90) * Mathf.Deg2Rad;
							}
						}
					}

					if(BulletSpawnReload > 0)
					{
						BulletSpawnReload -= Time.deltaTime;
					}

					// Called every frame, but DoBulletSpawn returns until the reload countdown
					// reaches zero.
					DoBulletSpawn();

					if(BulletCounter >= 1 && Teleporter)
					{
						// Set before the coroutine starts, so later frames skip this block and
						// cannot start a second teleport.
						Teleporting = true;
						StartCoroutine("DoTeleport");
					}
				}
				else
				{
					if(tr.position != GV.GM.TurretC.tr.position)
					{
						// Each frame covers the fraction deltaTime × SpeedEnemy of the remaining
						// distance, so the approach slows near the turret.
						tr.position = Vector3.Lerp(tr.position, GV.GM.TurretC.tr.position, Time.deltaTime * SpeedEnemy);
					}
				}
			}

			if(HPBar)
			{
				// Keeps the bar 0.5 left of and 0.7 above the enemy.
				HPBar.transform.localPosition = new Vector3(tr.position.x - 0.5f, tr.position.y + 0.7f, HPBar.transform.localPosition.z);
			}	
			
		
			
		}
	}
	
	private IEnumerator DoTeleport()
	{
		TeleportPart.Play();
		// The collider stays off for the full 0.8 seconds, so hits cannot register during the
		// teleport.
		tr.GetComponentInChildren<SphereCollider>().enabled = false;
		
		yield return new WaitForSeconds(0.3f);

		if(HPBar)
		{
			HPBar.SetActive(false);
		}
		EnemyBody.gameObject.SetActive(false);


		// A new phase makes the enemy jump to another point on the same ellipse on its next frame.
		StartAngle = Random.Range(0, 360);
				
		if(BodySprites)
		{
			BodySprites.transform.Rotate(new Vector3(0f, 0f, 1f), 90 * MoveDir);
		}
	
		MoveDir = Random.Range(0, 2);
		if(MoveDir == 0)
		{
			MoveDir = -1;
		}
			
		if(BodySprites)
		{
			BodySprites.transform.Rotate(new Vector3(0f, 0f, 1f), 90 * MoveDir * -1);
		}
		
		yield return new WaitForSeconds(0.5f);		
				
		
		TeleportPart.Play();
		
		if(HPBar)
		{
			HPBar.SetActive(true);
		}
		EnemyBody.gameObject.SetActive(true);
				
		// Resetting the counter lets the next shot trigger the next teleport.
		BulletCounter = 0;

		tr.GetComponentInChildren<SphereCollider>().enabled = true;
		Teleporting = false;
	}

	public void DoBulletSpawn()
	{		
		if(BulletSpawnReload > 0) return;


		if(!PreEnemyBullet) return;

		BulletCounter += 1;
		
		// The bullet prefab goes through the spawner at the enemy's position and facing.
		GV.GM.Spawner.SpawnEnemy(tr.position, tr.rotation, PreEnemyBullet, true, true); 
			

		BulletSpawnReload = BulletSpawnCoolDown;
	}

	public void Freeze(float FrozeCooldown)
	{
		// The coroutine is started by name. Overlapping calls each run on their own, and the first
		// to finish unfreezes the enemy.
		StartCoroutine("DoFreeze", FrozeCooldown);
	}
	
	IEnumerator DoFreeze(float FrozeCooldown)
	{
		Frozen = true;
		
		CurrSpriteRen.color = new Color(125f/255f, 186f/255f, 223f/255f);

		yield return new WaitForSeconds(FrozeCooldown);

		Frozen = false;
		CurrSpriteRen.color = Color.white;
	}

	public void ChangeHP(float adjust)
	{		
		if(bKilled) return;

		// Healing stops at maxHP and damage stops at 0.
		if((currHP + adjust) > maxHP)
		{
			currHP = maxHP;
		}
		else
		{
			currHP = currHP + adjust;
		}
		
		if(currHP < 0)
		{
			currHP = 0;
		}


		// At full health this block is skipped and emission keeps its last value. For example,
		// with maxHP 100 and currHP 30, the rate is 40, so emission is 40 × 0.7 = 28.
		if(currHP < maxHP && currHP > 0) // break
		{
			int emissionRate = 10;
			if(currHP < maxHP / 4 * 3)
			{
				emissionRate = 20;
			}
			if(currHP < maxHP / 2)
			{
				emissionRate = 40;
			}
			if(currHP < maxHP / 4)
			{
				emissionRate = 100;
			}			
			if(FirePart)
			{
				FirePart.emissionRate = emissionRate * (1-(currHP/maxHP));
			}
		}


		if(currHP <= 0)
		{
			if(HPBar)
			{
				HPBar.SetActive(false);
			}
			
			bKilled = true;
			
			StartCoroutine("DestroyEnemy");
		}
		else if(GV.GameStatus == tStatus.run || GV.GameStatus == tStatus.boss || GV.GameStatus == tStatus.midboss)
		{
			if(!bInit)
			{
				StartCoroutine("DoExploid");
			}
		}
		
	}

	IEnumerator DoExploid()
	{
		AudioSource.PlayClipAtPoint(KillEnemy, 
		                            tr.position, GV.vSave.VolumeSound);
		
		
		// Explotions[1] is the hit effect; DestroyEnemy uses Explotions[0]. z is set to -1.5 and
		// the object is activated in case the prefab is stored inactive.
		GameObject currProtoExplotion = GV.GM.Explotions[1];
		
		Vector3 tmpV3 = tr.position;
		tmpV3.z = -1.5f;		
		GameObject Expl = Instantiate(currProtoExplotion, tmpV3, tr.rotation);
		if(!Expl.activeSelf)
		{
			Expl.SetActive(true);
		}
		
		yield return new WaitForSeconds(1f);

		Destroy(Expl);
	}
	
	IEnumerator DestroyEnemy()
	{
		AudioSource.PlayClipAtPoint(KillEnemy, 
		                            tr.position, GV.vSave.VolumeSound);
			
		
		GameObject currProtoExplotion = GV.GM.Explotions[0];
		
		Vector3 tmpV3 = tr.position;
		tmpV3.z = -1.5f;		
		GameObject Expl = Instantiate(currProtoExplotion, tmpV3, tr.rotation);
		if(!Expl.activeSelf)
		{
			Expl.SetActive(true);
		}

		// Drops the gift before the 0.5 second delay, while the enemy's position is still valid.
		if(TypeGift != tGifts.none)
		{
			GV.GM.Spawner.DoGift(tr.position, TypeGift);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// The HP bar is a separate object, so it is destroyed on its own along with the explosion.
		Destroy(HPBar);
		Destroy(Expl);
		Destroy(go);
	}

}
