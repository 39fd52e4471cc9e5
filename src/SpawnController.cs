/*
 * Spawns enemies, gifts and bosses during a level. LateUpdate ticks the enemy and gift timers in
 * the run and midboss states and calls Spawn, which waits out SpawnReload, picks a spawn point and
 * a level-based prefab, and hands them to SpawnEnemy. When the gift timer has run out, that enemy
 * is tagged with a gift from its level's pool, and DoGift later places the gift object. SpawnBoss
 * runs a coroutine that places the boss and its HP bar. Init fills the pools and scales the
 * cooldown before play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnController : MonoBehaviour {
	
	public GameObject[] PreEnemys;					// Прототипы врагов
	public GameObject[] PreEnemysSprites;					// Прототипы врагов
	public GameObject PreHPBar;					// Прототип полоски жизни

	public GameObject PreHPBossBar;					// Полоска HP Босса
	public GameObject[] SpawnPoins;					// Точки спавна врагов по координатам
	public GameObject[] SpawnPoinsBG;					// Точки спавна врагов ближе к середине
	public GameObject[] Shields;					// Щиты врагов

	public Transform EnemiesParent;					// Родитель

	public List<GameObject> EnemiesList = new List<GameObject>();			// Список созданных врагов
	
	public float SpawnReload;			// Таймер респавна

	public float SpawnCoolDown = 2.0f;
	
	public Transform SP;					// Выбранная точка ресапвна

	public GameObject uiPreGift;			// Виджет отображения движения подарка
	public GameObject goPreGift;
	public AudioClip GiftDrop;
	public float GiftSpawnCDFrom = 5.0f;
	public float GiftSpawnCDTo = 10.0f;
	public float GiftSpawnReload = 15.0f;
	public List<GameObject> GiftsList = new List<GameObject>();
	/// <summary>
	/// There is one gift pool per level, indexed by CurrLevel-1, so the twelve lists cover levels 1
	/// to 12.
	/// </summary>
	public List<tGifts>[] ListGifts = new List<tGifts>[] {
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>(),
		new List<tGifts>()
	};

	public GameObject[] PreBosses;
	public Transform SpBoss;
	public AudioClip aBossUrr;
	
	public void Init()
	{
		// Each call appends the same five entries, so a draw gives energy 3 times in 5 and heart 2
		// times in 5.
		for(int i=0; i<ListGifts.Length; i++)
		{
			ListGifts[i].Add(tGifts.heart);
			ListGifts[i].Add(tGifts.energy);
			ListGifts[i].Add(tGifts.heart);
			ListGifts[i].Add(tGifts.energy);
			ListGifts[i].Add(tGifts.energy);
		}
		// Scales the base cooldown by GV.DeltaGameDiff, so a second Init would scale it again.
		SpawnCoolDown = SpawnCoolDown * GV.DeltaGameDiff;
	}
	
	private void LateUpdate () 
	{
		// Neither timer runs in the boss state, so regular spawning pauses while that status
		// holds.
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.midboss)
			return;
		if (SpawnReload > 0)
			SpawnReload -= Time.deltaTime;
		if (GiftSpawnReload > 0)
			GiftSpawnReload -= Time.deltaTime;
		
		Spawn();
	}
	
	public void Spawn()
	{
		if(SpawnReload>0)
			return;
		SpawnReload = SpawnCoolDown;
		
		// Random.Range with ints excludes the upper bound, so Length picks any background spawn point.
		SP = SpawnPoinsBG[Random.Range(0, SpawnPoinsBG.Length)].transform;
		Vector3 CurrPos = SP.position;
		CurrPos.z = GV.GM.TurretC.transform.position.z;

		// Picks among at most the three newest prefabs for the level. At level 5 with 8 prefabs
		// this is Random.Range(2, 5), which gives 2, 3 or 4. At level 1 it always gives 0.
		int EnemyIndex = Random.Range(Mathf.Min(PreEnemys.Length, Mathf.Max(GV.vSave.CurrLevel-3, 0)), Mathf.Min(GV.vSave.CurrLevel, PreEnemys.Length));
		GameObject EnemyProto = PreEnemys[EnemyIndex];
		
		GameObject go = SpawnEnemy(CurrPos, Quaternion.identity, EnemyProto, false, false);

		if(GiftSpawnReload <= 0)
		{
			// Upper bound is exclusive, so Count lets any entry of the level's pool be chosen.
			int GiftIndex = Random.Range(0, ListGifts[GV.vSave.CurrLevel-1].Count);
			go.GetComponent<EnemyController>().TypeGift = ListGifts[GV.vSave.CurrLevel-1][GiftIndex];
			// The next gift delay is scaled by difficulty: with the default 5 to 10 seconds, easy
			// gives 5 to 10 seconds and hard gives 30 to 60.
			GiftSpawnReload = Random.Range(GiftSpawnCDFrom, GiftSpawnCDTo) * (int)GV.GameType;
		}
	}

	/// <summary>
	/// Clones the prefab under EnemiesParent using the parent's scale and records it in EnemiesList
	/// unless IsBullet is set. It then passes maxHP to ChangeHP before Init(1.0f). A ShieldIndex of
	/// -1 means no shield; any other value clones that entry of Shields at ShieldSP.
	/// </summary>
	public GameObject SpawnEnemy(Vector3 SpawnPos, Quaternion SpawnRot, GameObject SpawnProto, bool IsBossMin, bool IsBullet = false)
	{
		GameObject go = Instantiate(SpawnProto, SpawnPos, SpawnRot);
		go.transform.parent = EnemiesParent;
		go.transform.localScale = EnemiesParent.transform.localScale; 
		
		if(!IsBullet)
			EnemiesList.Add (go);
		if(!go.activeSelf)
			go.SetActive(true);

		EnemyController SpawnedEnemy = go.GetComponent<EnemyController>();
        SpawnedEnemy.ChangeHP(SpawnedEnemy.maxHP);
		
		if(SpawnedEnemy.ShieldIndex!=-1)
		{
			GameObject shield = Instantiate(Shields[SpawnedEnemy.ShieldIndex], SpawnedEnemy.ShieldSP.position, Quaternion.identity);
	        shield.transform.parent = SpawnedEnemy.ShieldSP.parent;
			shield.SetActive(true);
		}
		SpawnedEnemy.isBossMinion = IsBossMin;
		SpawnedEnemy.Init(1.0f);
		
		
		return go;
	}
	
	public void DoGift(Vector3 GiftPos, tGifts TypeGift)
	{
		// Clones the gift next to its prefab. The sprite path comes from the enum name, so
		// tGifts.heart loads gift_heart under GameStuff/Gifts.
		GameObject cloneGift = Instantiate(goPreGift, GiftPos, goPreGift.transform.rotation);
		cloneGift.transform.parent = goPreGift.transform.parent;
		
		GiftsList.Add (cloneGift);
		if(!cloneGift.activeSelf)
			cloneGift.SetActive(true);
		
		cloneGift.GetComponent<GiftController>().spGift.sprite =  Resources.Load<Sprite>("GameStuff/Gifts/gift_" + TypeGift.ToString());
		cloneGift.GetComponent<GiftController>().TypeGift = TypeGift;
		AudioSource.PlayClipAtPoint(GiftDrop, GiftPos, GV.vSave.VolumeSound);
	}
	
	public void SpawnBoss(bool bMidBoss = false)
	{
		StartCoroutine(DoBoss(bMidBoss));
		
	}
	
	/// <summary>
	/// The two-second wait lets the roar play before the boss appears. Only a full boss switches
	/// the main camera's music to the second loop.
	/// </summary>
	IEnumerator DoBoss(bool bMidBoss = false)
	{
		AudioSource.PlayClipAtPoint(aBossUrr, GV.GM.TurretC.transform.position, GV.vSave.VolumeSound + 0.2f);
		yield return new WaitForSeconds(2.0f);
		if(!bMidBoss)
		{
			GV.MainCamera.gameObject.GetComponent<AudioSource>().Stop();
			GV.MainCamera.gameObject.GetComponent<AudioSource>().clip = GV.GM.AudioLoops[1];
			GV.MainCamera.gameObject.GetComponent<AudioSource>().Play();
		}
        // spawn boss
		Vector3 BossPos = GV.GM.UI1.uiCamera.WorldToScreenPoint(SpBoss.position);
		// The marker's UI-camera screen point is turned back into StartCam world space, so the
		// boss appears where SpBoss shows on screen. It is then moved to the turret's depth.
		BossPos = GV.GM.StartCam.ScreenToWorldPoint(BossPos);
		BossPos.z = GV.GM.TurretC.transform.position.z;
		
		// The boss index follows the level and is capped at the last prefab. A midboss uses the
		// entry two below: level 5 with 6 bosses gives index 4, and index 2 for the midboss.
		int CurBossIndex = Mathf.Min(GV.vSave.CurrLevel-1, PreBosses.Length-1);
		if(bMidBoss)
		{
			CurBossIndex = Mathf.Min(GV.vSave.CurrLevel-1 - 2, PreBosses.Length-1 - 2);
		}
		
		GameObject CurrBoss = Instantiate(PreBosses[CurBossIndex], BossPos, PreBosses[CurBossIndex].transform.rotation);
		if(!CurrBoss.activeSelf)
			CurrBoss.SetActive(true);
		
		BossController BossBody = CurrBoss.GetComponent<BossController>();
		BossBody.bMidBosss = bMidBoss;

        // spawn new hp bar for boss
		GameObject NewHPBossBar = Instantiate( PreHPBossBar );
		NewHPBossBar.transform.parent = PreHPBossBar.transform.parent;
		NewHPBossBar.transform.localScale = PreHPBossBar.transform.localScale;
		NewHPBossBar.transform.localPosition = PreHPBossBar.transform.localPosition;
		NewHPBossBar.SetActive( true );
		BossBody.HPBar = NewHPBossBar;

        // set current boss health 
		BossBody.maxHP = BossBody.maxHP * (int)GV.GameType;
		// The second SpriteRenderer under the bar is used as the fill.
		BossBody.HPBarSprite = NewHPBossBar.GetComponentsInChildren<SpriteRenderer>()[1];
		
		GV.GM.UI1.uiBossFace.spriteName = "Boss_face_" + (CurBossIndex + 1).ToString("D2");
		BossBody.Init();
	}
	
}
