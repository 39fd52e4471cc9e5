/*
 * Drives a boss or midboss that moves along an ellipse, spawns minions aimed toward the turret,
 * may teleport and change direction, and takes damage until it dies. Init must run first to set
 * the orbit and animator and to sync the HP bar. LateUpdate moves the boss and calls
 * DoMinionSpawn, whose counters trigger teleports and direction changes. ChangeHP plays a hit
 * explosion, or at zero starts DestroyBoss, which ends the level unless bMidBosss is set.
 */
using UnityEngine;
using System.Collections;

public class BossController : MonoBehaviour {
	private GameObject go;
	private Transform tr;
	public GameObject HPBar;
	public SpriteRenderer HPBarSprite;
	public bool bKilled;
	public AudioClip KillBoss;
	public bool Frozen;
	public GameObject FrozenSprite;

	public GameObject[] BossMinions;				//массив префабов миньонов
	public Transform[] MinionSpawn;
	
	public float SpeedBoss=0.4f;
	public float currHP=300;
	public float maxHP=300;

	public bool bInit=true;
	private float StartAngle;
	private float StartTime;
	private float OrbitX;
	private float OrbitY;
	private float OffsetOrbitX;
	private float OffsetOrbitY;
	private int MoveDir;
	private float MinionSpawnReload;
	public Animator anim;
	public Transform BossMinionsSpawn;				//bats pivot fixed start angle
	private int EnemyCounter;						//for teleport little pause
	private int BulletCounter;						//change fly direction

	public bool Teleporter;
	public int LvlBoss=1;
	private bool Teleporting;
	public ParticleSystem TeleportPart;

	public float MinionSpawnCoolDown=1.4f;

	public Transform BossBody;

	public bool bMidBosss;

	private void Awake () {
	}

	/// <summary>
	/// ChangeHP(0) runs while bInit is still true, so it only clamps HP and scales the bar, with no
	/// hit explosion.
	/// </summary>
	public void Init () {
		ChangeHP(0);
		bInit=false;
		Frozen=false;
		go=gameObject;
		tr=transform;
		OrbitX=UnityEngine.Random.Range(9f,12f);
		OrbitY=UnityEngine.Random.Range(6f,7f);
		StartAngle=Vector3.Angle(tr.up,GV.GM.TurretC.tr.position-new Vector3(OrbitX,OrbitY,0));
		// Range(0,2) yields 0 or 1, and 0 is mapped to -1, so MoveDir ends up -1 or 1.
		MoveDir=UnityEngine.Random.Range(0,2);
		if(MoveDir==0) MoveDir=-1;
		anim=go.GetComponent<Animator>();
	}

	private void LateUpdate () {
		// A midboss keeps moving in any state except loose; a full boss moves only while the
		// status is boss.
		if(GV.GameStatus!=tStatus.boss&&!bMidBosss) return;
		if(GV.GameStatus==tStatus.loose) return;
		if(!bKilled&&!Frozen&&!Teleporting) {
			if(HPBar) HPBar.transform.localPosition=new Vector3(tr.position.x-0.7f, tr.position.y+1.5f, HPBar.transform.localPosition.z);
			// StartTime accumulates signed time, so flipping MoveDir reverses travel along the
			// ellipse from the current point.
			StartTime+=Time.deltaTime*MoveDir;
			float PivX=OrbitX*Mathf.Cos(StartTime*SpeedBoss + StartAngle);//BossMove left-right
			float PivY=OrbitY*Mathf.Sin(StartTime*SpeedBoss + StartAngle);//BossMove up-down
			// With OrbitX 10, OrbitY 6 and a phase of 0, the boss sits at (10, 0) plus the
			// offsets.
			tr.position= new Vector3(PivX+OffsetOrbitX, PivY+OffsetOrbitY, 0);
			if(MinionSpawnReload>0) MinionSpawnReload-=Time.deltaTime;
			DoMinionSpawn();
			// After more than three spawns a teleporter vanishes; Teleporting then skips this
			// whole block until the coroutine finishes.
			if(EnemyCounter>3&&Teleporter) {
				Teleporting=true;
				StartCoroutine("DoTeleport");
			}
			// && binds tighter than ||, so above level 1 a new direction is picked after 3 spawns
			// and at level 1 after 9; it may equal the old one.
			if(BulletCounter>2&&LvlBoss>1||BulletCounter>8&&LvlBoss==1) {
				MoveDir=UnityEngine.Random.Range(0,2);
				if(MoveDir==0) MoveDir=-1;
				BulletCounter=0;
			}
		}
	}

	/// <summary>
	/// Hides the boss for 0.8 seconds with its collider off, then shows it again with a random
	/// whole-degree start angle and direction.
	/// </summary>
	IEnumerator DoTeleport() {
		TeleportPart.Play();
		tr.GetComponent<BoxCollider>().enabled=false;
		yield return new WaitForSeconds(0.3f);
		if(HPBar) HPBar.SetActive(false);
		BossBody.gameObject.SetActive(false);

        StartAngle = Random.Range(0, 360);
		MoveDir=UnityEngine.Random.Range(0,2);
		if(MoveDir==0) MoveDir=-1;
		yield return new WaitForSeconds(0.5f);
		TeleportPart.Play();
		if(HPBar) HPBar.SetActive(true);
		BossBody.gameObject.SetActive(true);

		EnemyCounter=0;
		tr.GetComponent<BoxCollider>().enabled=true;
		Teleporting=false;
	}

	public void DoMinionSpawn () {
		// The spawn counters below advance only on calls that pass this cooldown.
		if(MinionSpawnReload>0) return;				//you can't spawn minions so often
		EnemyCounter++;								//bats enemy counter
		BulletCounter++;
		float angle=Vector3.Angle(BossMinionsSpawn.up,GV.GM.TurretC.tr.position-BossMinionsSpawn.position); //up vector (2d forward) and Enemy spawn angle position
		float dirRot=0;
		// The turret's local x in the pivot's space picks the turn side; within ±0.05 on x, a
		// turret below turns one way, otherwise there is no turn.
		if(BossMinionsSpawn.InverseTransformPoint(GV.GM.TurretC.tr.position).x>0.05f) dirRot=-1;			//1 retn left 2 retn right
		else if(BossMinionsSpawn.InverseTransformPoint(GV.GM.TurretC.tr.position).x<-0.05f) dirRot=1;		//1 retn left 2 retn right
		else if(BossMinionsSpawn.InverseTransformPoint(GV.GM.TurretC.tr.position).y<0) dirRot=1;			//up left-down
		else dirRot=0;
		if(angle>1) BossMinionsSpawn.RotateAround(BossMinionsSpawn.forward, angle*dirRot*Mathf.Deg2Rad);	//fixed bats spawn angle
		int MinKey=UnityEngine.Random.Range(0,BossMinions.Length);
		// With an empty BossMinions array, Range returns 0 and this test fails, so nothing spawns,
		// yet the cooldown below is still set.
		if(MinKey<BossMinions.Length) {
			anim.SetTrigger("BossFire");
			GV.GM.Spawner.SpawnEnemy(MinionSpawn[0].position, BossMinions[MinKey].transform.rotation, BossMinions[MinKey], true, false);
		}
		MinionSpawnReload=MinionSpawnCoolDown;
	}

	/// <summary>
	/// Clamps HP to 0..maxHP and scales the bar's parent in x by the ratio; 300 with -50 gives 250
	/// and a scale of about 0.83.
	/// </summary>
	public void ChangeHP (float adjust) {
		if(bKilled) return;
		if(currHP+adjust>maxHP) {				//if nough reloaded
			currHP=maxHP;
		}
		else {
			currHP+=adjust;
		}
		if(currHP<0) {
			currHP=0;
		}
		if(HPBarSprite&&HPBar) HPBarSprite.transform.parent.localScale=new Vector3(currHP/maxHP,1,1);
		// bKilled set here makes later calls return at once, so DestroyBoss starts only once.
		if(currHP<=0) {
			if(HPBar) HPBar.SetActive(false);
			bKilled=true;
			StartCoroutine("DestroyBoss");
		}
		else if(GV.GameStatus==tStatus.run||GV.GameStatus==tStatus.boss||GV.GameStatus==tStatus.midboss) {	//gizmo start fire:)
			if(!bInit) StartCoroutine("DoExploid");					//not Visible while Edit
		}
	}

	/// <summary>
	/// Overlapping freezes each run their own timer, and the first to end clears Frozen.
	/// </summary>
	public void Freeze (float FrozeCooldown) {
		StartCoroutine("DoFreeze", FrozeCooldown);
	}

	IEnumerator DoFreeze (float FrozeCooldown) {
		Frozen=true;
		yield return new WaitForSeconds(FrozeCooldown);
		Frozen=false;
	}

	IEnumerator DoExploid () {
        AudioSource.PlayClipAtPoint(KillBoss, tr.position, GV.vSave.VolumeSound);
        GameObject currProtoExplotion=GV.GM.Explotions[1];
		Vector3 V3=tr.position;
		V3.z=-1.5f;
		GameObject Expl=Instantiate(currProtoExplotion, V3, tr.rotation);
		if(!Expl.activeSelf) Expl.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		Destroy(Expl);
	}

	/// <summary>
	/// Spawns eight explosions, one centred and seven within two units, that this coroutine does
	/// not destroy; after 2 seconds a full boss calls DoFinish, then the bar and boss are
	/// destroyed.
	/// </summary>
	IEnumerator DestroyBoss () {
		BossBody.gameObject.SetActive(false);
		if(!bMidBosss) GV.GameStatus=tStatus.end;
        AudioSource.PlayClipAtPoint(KillBoss, tr.position, GV.vSave.VolumeSound);
		GameObject currProtoExplotion=GV.GM.Explotions[0];
		Vector3 V3=tr.position;
		V3.z=-1.5f;
		GameObject Expl=Instantiate(currProtoExplotion, V3, tr.rotation);
		if(!Expl.activeSelf) Expl.SetActive(true);
		for(int i=0; i<7; i++) {
			V3=tr.position;
			V3.z=-1.5f;
			V3.x+=Random.Range(-2f,2f);
			V3.y+=Random.Range(-2f,2f);
			AudioSource.PlayClipAtPoint(KillBoss, V3, GV.vSave.VolumeSound);
			Expl=Instantiate(currProtoExplotion, V3, tr.rotation);
			if(!Expl.activeSelf) Expl.SetActive(true);
		}
		yield return new WaitForSeconds(2.0f);
		if(!bMidBosss) GV.GM.DoFinish();
		Destroy(HPBar);
		Destroy(go);
	}
}
