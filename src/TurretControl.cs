/*
 * Controls the player turret: turning it toward the last terrain click, regenerating MP, and
 * keeping HP and MP clamped and shown on the UI bars. LateUpdate only works in the run, boss and
 * midboss states. Collisions with enemies, bosses and bouncing bullets go through ChangeHP.
 * ChangeHP plays a hit effect, or at zero HP ends the game through DoFinish. DoAOE spends MP
 * through ChangeMP before spawning an area effect.
 */
using UnityEngine;
using System.Collections;

public class TurretControl : MonoBehaviour {
	
	private GameObject go;
	public Transform tr;

    public Transform tBurrel;

	float rotationSpeed = 0.1f;
	
	private float rotateDirection;
	public float deadZone = 0.1f;
	
	public BurrelControl CurrBurrel;
	public BurrelControl[] Burrels;

    public GameObject[] PreAOEs;


    public GameObject HPBar;
	public float currHP = 500;
	public float maxHP = 500;


    public GameObject MPBar;
	public float currMP = 300;
	public float maxMP = 300;
	public float regenMPCooldown = 1;
	public float regenMPTimer;

	public AudioClip GameOver;
	public AudioClip aLoosLive;
    public AudioClip KillEnemy;

    public Animator[] anim;

	void LateUpdate () {
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss)
			return;
		
        // controlling(rotating..) the turret in game
        if (tr.InverseTransformPoint(GV.TerrClick).x > deadZone / 2)
        {
            // In the turret's local space, a click to the right turns it with -1 and a click to
            // the left with +1. Inside the dead band, a click behind still turns it (+1), and a
            // click ahead leaves it still.
            rotateDirection = -1;
        }
        else if (tr.InverseTransformPoint(GV.TerrClick).x < -deadZone / 2)
        {
            rotateDirection = 1;
        }
        else if (tr.InverseTransformPoint(GV.TerrClick).y < 0)
        {
            rotateDirection = 1;
        }
        else
        {
            rotateDirection = 0;
        }

        float angle = Vector3.Angle(this.tr.up, GV.TerrClick - tr.position);
        // All four animators clear both flags every frame, so a flag stays set only while the
        // turret is turning.
        anim[0].SetBool("TurnLeft", false);
        anim[1].SetBool("TurnLeft", false);
        anim[2].SetBool("TurnLeft", false);
        anim[3].SetBool("TurnLeft", false);

        anim[0].SetBool("TurnRight", false);
        anim[1].SetBool("TurnRight", false);
        anim[2].SetBool("TurnRight", false);
        anim[3].SetBool("TurnRight", false);
        // if amount of degrees is more than 1, then it starts rotating due to game dynamic
        if ( angle > 1)
        {
           // LerpAngle with 0.1 turns the turret a tenth of the remaining angle per frame. A
           // target 40 degrees off gives a 4-degree step, so the turn slows as it closes in.
           tr.RotateAround(new Vector3(0, 0, 1), Mathf.LerpAngle(0, angle * rotateDirection, rotationSpeed) * Mathf.Deg2Rad);

            if (rotateDirection == -1)
            {
                anim[0].SetBool("TurnLeft", true);
                anim[1].SetBool("TurnLeft", true);
                anim[2].SetBool("TurnLeft", true);
                anim[3].SetBool("TurnLeft", true);
            }
            else
            {
                anim[0].SetBool("TurnRight", true);
                anim[1].SetBool("TurnRight", true);
                anim[2].SetBool("TurnRight", true);
                anim[3].SetBool("TurnRight", true);
            }
        }

        // Adds 1 MP every regenMPCooldown plus DeltaRegenMPCooldown seconds. While MP is full the
        // timer keeps counting down, so the first point after spending MP comes at once.
        if (regenMPTimer <= 0 && currMP != maxMP)
        {
            regenMPTimer = regenMPCooldown + GV.DeltaRegenMPCooldown;
            ChangeMP(1);
        }
        else
        {
            regenMPTimer -= Time.deltaTime;
        }

		
		
	}
     
	
	/// <summary>
	/// Caches the object and the transform used by rotation and effects. The zero adjustments only
	/// clamp the values and refresh the bars and labels.
	/// </summary>
	public void Init()
	{
		this.go = this.gameObject;
		this.tr = this.transform;
		ChangeHP(0);
		ChangeMP(0);
	}
	
	/// <summary>
	/// Clamps HP to the range 0 to maxHP: 50 HP taking -80 ends at 0. Reaching 0 costs a life,
	/// hides HPBar and calls DoFinish. Other damage during play starts the hit explosion, while
	/// healing only updates the bar.
	/// </summary>
	public void ChangeHP(float adjust)
	{
		if(this.currHP + adjust > this.maxHP)
		{
			this.currHP = this.maxHP;
		}
		else
		{
			this.currHP = this.currHP + adjust;
		}
		if(this.currHP < 0)
		{
			this.currHP = 0;
		}
		
	    GV.GM.UI1.uiHeroHP.value = currHP/maxHP;
		GV.GM.UI1.uiHP.text = currHP.ToString() + " / " + maxHP.ToString();
		
		if(this.currHP <= 0)
		{
			GV.CntLives--;
            if(HPBar)
			    HPBar.SetActive(false);
			GV.GM.DoFinish();

		}
		else
		{
            if (GV.GameStatus == tStatus.run || GV.GameStatus == tStatus.boss || GV.GameStatus == tStatus.midboss)
            {
                if (adjust < 0)
                {
                    StartCoroutine("DoExploid");
                }
            }
		}
        GV.GM.UI1.uiHeroHP.value = currHP / maxHP;
	}
	
	/// <summary>
	/// Plays the hit sound and spawns an explosion from Explotions[1] at z -1.5, which is destroyed
	/// after one second.
	/// </summary>
	IEnumerator DoExploid()
	{
		AudioSource.PlayClipAtPoint(this.KillEnemy, this.tr.position, GV.vSave.VolumeSound);
        GameObject currProtoExplotion = GV.GM.Explotions[1];

        Vector3 tmpV3 = this.tr.position;
        tmpV3.z = -1.5f;
		GameObject Expl = Instantiate(currProtoExplotion, tmpV3, tr.rotation);
		if(!Expl.activeSelf)
			Expl.SetActive(true);	
		yield return new WaitForSeconds(1.0f);
		Destroy(Expl);
	}
	
	IEnumerator DoGameOver()
	{
		AudioSource.PlayClipAtPoint(this.GameOver, this.tr.position, GV.vSave.VolumeSound);
		yield return new WaitForSeconds(1.0f);
	}
	
	IEnumerator LoosLive()
	{
		AudioSource.PlayClipAtPoint(this.aLoosLive, this.tr.position, GV.vSave.VolumeSound);
		yield return new WaitForSeconds(1.0f);
	}
	
	void OnTriggerEnter(Collider TargetCol)
	{
		if(TargetCol.gameObject.layer == LayerMask.NameToLayer("Enemy"))
		{
			// Ramming costs both sides the enemy's remaining HP: an enemy with 30 HP left takes
			// -30 and the turret loses 30. The controller is read from the collider's parent.
			float damage = TargetCol.transform.parent.GetComponent<EnemyController>().currHP;

            TargetCol.transform.parent.GetComponent<EnemyController>().ChangeHP(-damage);
			ChangeHP(-damage);
		}
		
		if(TargetCol.gameObject.layer == LayerMask.NameToLayer("Boss"))
		{
			// Boss colliders carry BossController directly.
			float damage = TargetCol.GetComponent<BossController>().currHP;
			TargetCol.GetComponent<BossController>().ChangeHP(-damage);
			ChangeHP(-damage);
		}
		
		if(TargetCol.gameObject.layer == LayerMask.NameToLayer("Bullet"))
		{
			BulletController bulletController = TargetCol.gameObject.GetComponent<BulletController>();
			// Only EnemyBounce bullets hurt the turret. Damage is BulletDamage times the bullet
			// type, so splash hits twice as hard as bullet and none deals 0.
			if(bulletController.EnemyBounce)
			{
				float damage = CurrBurrel.BulletDamage*(int)(bulletController.TypeBullet);
				ChangeHP(-damage);
				Destroy(TargetCol.gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Swaps the active barrel for Burrels[NeedWeapon]. Its damage is taken from
	/// LevelWeapons[0].DmgBase.
	/// </summary>
	public void ChangeWeapon(int NeedWeapon)
	{
		if(CurrBurrel.gameObject.activeSelf)
		   CurrBurrel.gameObject.SetActive(false);
		CurrBurrel = Burrels[NeedWeapon];
		
		if(!CurrBurrel.gameObject.activeSelf)
			CurrBurrel.gameObject.SetActive(true);
		CurrBurrel.BulletDamage = GV.LevelWeapons[0].DmgBase;
		
	}
	
	
	public void DoAOE(tWeapons TypeWeapon)
	{
		
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss)
			return;
		// The cost is paid up front; without enough MP nothing is spawned.
		if(currMP >= GV.LevelWeapons[(int)TypeWeapon].BaseCostMP)
				ChangeMP(-GV.LevelWeapons[(int)TypeWeapon].BaseCostMP);
			else
				return;

		Vector3 posAOE = new Vector3(tr.position.x, tr.position.y, tr.position.z + 0.5f);
		
		// Prefab 0 is the default area effect, 1 is freeze, and 2 is used by the ebabax waves.
		int protoIndex = 0;
		
		if(TypeWeapon == tWeapons.freeze)
			protoIndex = 1;
		
		if(TypeWeapon == tWeapons.ebabax)
		{
			StartCoroutine("DoEbabax");
		}
		else
		{
			GameObject AOE = Instantiate(PreAOEs[protoIndex], posAOE, tr.rotation);
			AudioSource.PlayClipAtPoint(AOE.GetComponent<PartController>().aAOE, this.tr.position, GV.vSave.VolumeSound + 0.2f);
			if(!AOE.activeSelf)
				AOE.SetActive(true);
		}
		
	}
	
	IEnumerator DoEbabax()
	{
		Vector3 posAOE = new Vector3(tr.position.x, tr.position.y, tr.position.z + 0.5f);
		// Fires two waves plus one per NumInTree of the ebabax weapon, 0.1 seconds apart.
		for (int i = 0; i < (2 + GV.GetCurrWeapon((int)tWeapons.ebabax).NumInTree); i++)
		{
			GameObject AOE = Instantiate(PreAOEs[2], posAOE, tr.rotation);
			AudioSource.PlayClipAtPoint(AOE.GetComponent<PartController>().aAOE, this.tr.position, GV.vSave.VolumeSound + 0.2f);
			if(!AOE.activeSelf)
				AOE.SetActive(true);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	
	/// <summary>
	/// Clamps MP to the range 0 to maxMP and refreshes the bar and label, so 290 plus 20 with maxMP
	/// 300 gives 300.
	/// </summary>
	public void ChangeMP(float adjust)
	{
		if(this.currMP + adjust > this.maxMP)
		{
			this.currMP = this.maxMP;
		}
		else
		{
			this.currMP = this.currMP + adjust;
		}
		if(this.currMP < 0)
		{
			this.currMP = 0;
		}
		
	    GV.GM.UI1.uiHeroMP.value = currMP/maxMP;
		GV.GM.UI1.uiMP.text = currMP.ToString() + " / " + maxMP.ToString();
		
	}
	
	
}
