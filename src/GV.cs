/*
 * Holds the game's global and saved state. Save_c (settings, level progress, star flags) and
 * Save_Weapon_c (eyes currency, language, weapon tree) are serialised with BinaryFormatter,
 * Base64-encoded and stored in PlayerPrefs under keys built from BuildVersion and UserName. Load
 * also derives DeltaGameDiff, which enemies use to scale their fire rate, and sets GameStatus to
 * init. GameManager registers itself as GV.GM in Awake and loads the save. On init it sets up the
 * turret, spawner, UI and weapons, then moves GameStatus through run, midboss and boss as level
 * time passes. DoFinish grades the level, awards stars and eyes, and saves.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class Save_c
{
	public float VolumeSound = 0.04f;
	public float VolumeMusic = 0.2f;
		
	public int CurrLevel = 1;

	public int MaxOpenLevel = 1;	
	public int HeroLevel = 1;
	/// <summary>
	/// Indexed [CurrLevel - 1, flag] by DoFinish, with 1 meaning the star is earned.
	/// </summary>
	public int[,] mStars = new int[200,3]; // 0 - win, 1 - use less turret, 2 - don't kill enemies

}

[System.Serializable]
public class Save_Weapon_c
{
    public int CntEyesSpent = 0;
    public int CntEyesPursh = 0;
    public tLangType CurrLang = tLangType.english;
    /// <summary>
    /// GetCurrWeapon and InitWeapons scan the second index from 0 to 9 for each of the 20 tree
    /// slots.
    /// </summary>
    public WeaponSerializer[,] Weapons = new WeaponSerializer[20, 10];  // [NumberInTree, Lvl]  
    public int CntEyes = 200;
}

/// <summary>
/// Global utility for the game and handling all necessary variables.
/// </summary>  
public static class GV
{
	/// <summary>
	/// Part of every save key, so a different value reads and writes a separate set of saves.
	/// </summary>
	private static int BuildVersion = 22;
	
	public static Save_c vSave = new Save_c();	
    public static Save_Weapon_c vWeapon = new Save_Weapon_c();

	public static string UserName = "FirstUser";
	public static tGameType GameType = tGameType.easy;
	
	public static GameManager GM;
	public static LangController LG;
	public static Camera MainCamera;
	public static BillingController IAB;
	public static Vector3 TerrClick = Vector3.zero;
	public static tStatus GameStatus = tStatus.none;
	public static int CntLives = 3;
	public static tWeapons CurrWeapon = tWeapons.shoot;	
	public static float DeltarotationSpeed = 0;
	public static float DeltaRegenMPCooldown = 0;
	public static WeaponSerializer[] LevelWeapons = new WeaponSerializer[20];
	
	/// <summary>
	/// Written only by Load and read by EnemyController.Init as a cooldown multiplier.
	/// </summary>
	public static float DeltaGameDiff = 0;
	public static bool NeedUpgrade = false;
	public static int ScreenHeight = 0;
	public static int ScreenWidth = 0;
	public static bool FirstLoad = true;
	public static bool IABinit = false;
	

	public static void Save()
	{
		BinaryFormatter bFormatter = new BinaryFormatter();
		System.IO.MemoryStream mStream = new System.IO.MemoryStream();

		// Progress is saved per game type. The weapon key below uses a fixed "Easy" and "_V11", so
		// weapon data is shared across game types.
		string tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
							"_G" + GameType.ToString();
		bFormatter.Serialize(mStream, vSave);
		PlayerPrefs.SetString(tmpKeyName, System.Convert.ToBase64String(mStream.GetBuffer()));
		PlayerPrefs.Save();

		System.IO.MemoryStream mStreamW = new System.IO.MemoryStream();
		
		tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
			"_G" + "Easy" + "_V11";
		bFormatter.Serialize(mStreamW, vWeapon);
		PlayerPrefs.SetString(tmpKeyName, System.Convert.ToBase64String(mStreamW.GetBuffer()));
		PlayerPrefs.Save();

	}

	public static void ResetSave()
	{

		// Replaces the in-memory state with defaults before overwriting both stored keys.
		vSave = new Save_c();
		vWeapon = new Save_Weapon_c();

		string tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
			"_G" + GameType.ToString();
		PlayerPrefs.SetString(tmpKeyName, null);
		PlayerPrefs.Save();
		
		tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
			"_G" + "Easy" + "_V11";
		
		PlayerPrefs.SetString(tmpKeyName, null);
		PlayerPrefs.Save();
		

	}

	public static void Load()
	{

		string tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
							"_G" + GameType.ToString();
		string tmpStr = PlayerPrefs.GetString(tmpKeyName);
		// A missing or empty entry leaves the current in-memory object unchanged.
		if(!string.IsNullOrEmpty(tmpStr))
		{
			BinaryFormatter bFormatter = new BinaryFormatter();
			System.IO.MemoryStream mStream = new System.IO.MemoryStream(System.Convert.FromBase64String(tmpStr));
			vSave = (Save_c)bFormatter.Deserialize(mStream);
		}
        
		tmpKeyName = "D360_" + BuildVersion.ToString() + "_U" + UserName +
			"_G" + "Easy" + "_V11";
		tmpStr = PlayerPrefs.GetString(tmpKeyName);
		if(!string.IsNullOrEmpty(tmpStr))
		{
			BinaryFormatter bFormatter = new BinaryFormatter();
			System.IO.MemoryStream mStream = new System.IO.MemoryStream(System.Convert.FromBase64String(tmpStr));
			vWeapon = (Save_Weapon_c)bFormatter.Deserialize(mStream);
		}
        
        // The 10000f divisor forces float division. For example, 999 spent, 0 purchased and
        // (int)GameType of 1 give 2 - 0.1 = 1.9.
        DeltaGameDiff = 2  - ((vWeapon.CntEyesSpent + 1 + vWeapon.CntEyesPursh) / 10000f) / ((int)GameType);
       
		// GameManager.Update sees init on its next frame and runs InitGame.
		GameStatus = tStatus.init;
	}

	public static WeaponSerializer GetCurrWeapon(int NeededWeapon)
	{
		WeaponSerializer currWeapon = new WeaponSerializer();
		
		// The last level in the slot that is unlocked with CurLvl above 0 wins. If levels 0 and 2
		// qualify, level 2 is returned. If none qualify, a new default WeaponSerializer is
		// returned.
		for(int i = 0; i < 10; i++)
		{
			if(vWeapon.Weapons[NeededWeapon, i] != null && !vWeapon.Weapons[NeededWeapon, i].Locked && vWeapon.Weapons[NeededWeapon, i].CurLvl > 0)
			{
				currWeapon = vWeapon.Weapons[NeededWeapon, i];
			}
		}
		
		return currWeapon;
	}

	public static bool CheckNewbie()
	{
		bool Res = false;

		// True only while the player is on level 1 and no higher level is open.
		if(vSave.CurrLevel == 1 && vSave.MaxOpenLevel == 1)
		{
			Res = true;
		}

		return Res;
	}
}

/// <summary>
/// Controlling all game process
/// </summary>
public class GameManager : MonoBehaviour 
{	
	public Camera StartCam;
	public GameObject PreShockWave;
	public TurretControl TurretC;
	public SpawnController Spawner;
	public BGController BG;
	public UIManager UI1;
	public GameObject[] Explotions;
	public AudioClip[] AudioLoops;
	/// <summary>
	/// Seconds played in the current level, advanced by CheckProgress up to InitGameTime.
	/// </summary>
	public float GameTime = 0;
	public float InitGameTime;	
	public LangController LG;
	private RaycastHit hit;
	
	public GameObject ShootReload;

	public GameObject AimTr;

    public Transform ResizeGui;


	void Awake()
	{

		// On the very first load the scene is switched to Level_01 once. The flag is cleared
		// first, so this happens a single time.
		if(GV.FirstLoad)
		{
			GV.FirstLoad = false;
			Application.LoadLevel("Level_01");
		}


		GV.GameStatus = tStatus.none;
		// GV.GM is set before GV.Load, because Load leads to InitGame, which reads GM through the
		// enemies and gifts.
		GV.GM = this;
		GV.MainCamera = StartCam;
        ResizeGUI();

		GV.Load();
	}

    void ResizeGUI()
    {
        UI1.gameObject.GetComponent<UIRoot>().manualHeight = Screen.height;
        // The UI is scaled from a 440-pixel reference height. For example, an 880-pixel screen
        // doubles ResizeGui.
        float scale = Screen.height / (320f + 120f);
        ResizeGui.localScale = new Vector3(ResizeGui.localScale.x * scale, 
                                           ResizeGui.localScale.y * scale, 
                                           1);

        GV.ScreenHeight = Screen.height;
        GV.ScreenWidth = Screen.width;
    }

	void Update()
	{

		if(Application.isLoadingLevel) return;

		// Runs InitGame once and then switches to run.
		if(GV.GameStatus == tStatus.init)
		{
			InitGame();
			GV.GameStatus = tStatus.run;
		}

		CheckInput();

		CheckProgress();
	}
	
	private void CheckProgress()
	{
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.midboss)
		{
			return;
		}
		
		
		
		// Once GameTime reaches InitGameTime, progress stops and the boss check below never fires
		// again.
		if(GameTime >= InitGameTime) return;
		
		
		
		GameTime += Time.deltaTime;
		
		
		
		UI1.uiGameProgress.value = GameTime/InitGameTime;
		
		
		
		// The boss check comes first. The midboss check also needs status run, so it cannot fire
		// in the frame the boss starts, and it fires only once. With InitGameTime 120, the midboss
		// comes at 60 seconds from level 4 onward and the boss at 120.
		if(GameTime >= InitGameTime)
		{
			GV.GameStatus = tStatus.boss;
			Spawner.SpawnBoss(false);
		}




		if(GameTime >= (InitGameTime / 2) && GV.vSave.CurrLevel > 3 && GV.GameStatus == tStatus.run)
		{
			GV.GameStatus = tStatus.midboss;
			Spawner.SpawnBoss(true);
		}


	}
	
	private void CheckInput()
	{
		if(GV.GameStatus != tStatus.run && 
		   GV.GameStatus != tStatus.boss &&
		   GV.GameStatus != tStatus.midboss)
		{
			return;
		}
		
		// Responds to a mouse release or a held left button, and to a single touch. It sets the
		// click point only when the ray hits a collider and the NGUI UICamera is not hovering a
		// widget.
		if(Input.GetMouseButtonUp(0) ||
		   Input.GetMouseButtonUp(1) ||
		   Input.GetMouseButton(0))
		{
			if(Physics.Raycast(GV.MainCamera.ScreenPointToRay(Input.mousePosition), out hit))
			{
				if(UICamera.hoveredObject == null)
				{
					SetClickPoint(hit.point);
				}
			}
		}

		if(Input.touchCount == 1)
		{
			if(Physics.Raycast(GV.MainCamera.ScreenPointToRay(Input.GetTouch(0).position), out hit))
			{
				if(UICamera.hoveredObject == null)
				{
					SetClickPoint(hit.point);
				}
			}
		}		
	}

	private void SetClickPoint(Vector3 point)
	{
		GV.TerrClick = point;
		// Aiming happens on the z = 0 plane. The aim marker is drawn at z -2.
		GV.TerrClick.z = 0;

		AimTr.transform.localPosition = new Vector3(GV.TerrClick.x, GV.TerrClick.y, -2f);

		// InitGame passes Vector3.up * 3 to place the starting aim, so that point does not hide
		// the newbie hint; a real click does.
		if(UI1.uiNewBieStartGame && point != Vector3.up * 3)
		{
			UI1.uiNewBieStartGame.SetActive(false);

		}
	}

	//-------------------------------

	private void InitGame()
	{
		GameTime = 0;

		// The turret and other systems are set up before InitWeapons, which ends by calling
		// TurretC.ChangeWeapon.
		TurretC.Init();
		BG.Init();
		Spawner.Init();
		InitWeapons();
		UI1.Init();
	
		StartCam.GetComponent<AudioSource>().volume = GV.vSave.VolumeMusic;
		StartCam.GetComponent<AudioSource>().clip = AudioLoops[0];
		StartCam.GetComponent<AudioSource>().Play();

		//iab
		GV.IAB.Init();
		
		SetClickPoint(Vector3.up * 3);
	}

	public void InitWeapons()
	{


		for(int i = 0; i < 20; i++)
		{
			GV.LevelWeapons[i] = new WeaponSerializer();

			if(GV.vWeapon.Weapons[i, 0] != null)
			{
				GV.LevelWeapons[i].AutoUse = GV.vWeapon.Weapons[i, 0].AutoUse;
				// Level 0 of the slot gives base stats scaled by CurLvl. For example, BaseCostMP
				// 10, LvlCostMP 2 and CurLvl 3 give 16.
				GV.LevelWeapons[i].BaseCostMP = 
					GV.vWeapon.Weapons[i, 0].BaseCostMP + GV.vWeapon.Weapons[i, 0].LvlCostMP * GV.vWeapon.Weapons[i, 0].CurLvl;
				GV.LevelWeapons[i].CurLvl = GV.vWeapon.Weapons[i, 0].CurLvl;
 
				GV.LevelWeapons[i].DmgBase = 
					GV.vWeapon.Weapons[i, 0].DmgBase + GV.vWeapon.Weapons[i, 0].DmgPerLvl * GV.vWeapon.Weapons[i, 0].CurLvl;
				GV.LevelWeapons[i].DmgFreeze = GV.vWeapon.Weapons[i, 0].DmgFreeze;
				GV.LevelWeapons[i].Enabled = GV.vWeapon.Weapons[i, 0].Enabled;
				GV.LevelWeapons[i].NumInTree = GV.vWeapon.Weapons[i, 0].NumInTree;
				GV.LevelWeapons[i].SpriteName = GV.vWeapon.Weapons[i, 0].SpriteName;
				GV.LevelWeapons[i].TypeWeapon = GV.vWeapon.Weapons[i, 0].TypeWeapon;
				GV.LevelWeapons[i].Visible = GV.vWeapon.Weapons[i, 0].Visible;
 
				GV.LevelWeapons[i].ShowButton = GV.vWeapon.Weapons[i, 0].ShowButton;
						
				GV.LevelWeapons[i].ReloadCooldown = GV.vWeapon.Weapons[i, 0].ReloadCooldown;
                
				WeaponSerializer tmpWeapon = GV.GetCurrWeapon(i);
				
				// When GetCurrWeapon returns a different tree entry, its scaled cost, damage and
				// freeze are added to the slot, and its sprite, type and NumInTree replace the
				// slot's.
				if(tmpWeapon.CurLvl > 0 && tmpWeapon.NumInTree != GV.LevelWeapons[i].NumInTree)
				{
					GV.LevelWeapons[i].BaseCostMP += 
						tmpWeapon.BaseCostMP + tmpWeapon.LvlCostMP * tmpWeapon.CurLvl;
					GV.LevelWeapons[i].DmgBase += 
						tmpWeapon.DmgBase + tmpWeapon.DmgPerLvl * tmpWeapon.CurLvl;
					GV.LevelWeapons[i].SpriteName = tmpWeapon.SpriteName;
					GV.LevelWeapons[i].DmgFreeze += tmpWeapon.DmgFreeze;
					GV.LevelWeapons[i].NumInTree = tmpWeapon.NumInTree;
					GV.LevelWeapons[i].TypeWeapon = tmpWeapon.TypeWeapon;
					
				}
			}
		}
		
		for(int i = 0; i < 20; i++)
		{
			if( GV.LevelWeapons[i] != null)
			{
			 // Every slot ends with a 3 second reload, overriding the copied value.
			 GV.LevelWeapons[i].ReloadCooldown = 3f;
			}
		}
		
		// The turret starts with slot 0's weapon.
		TurretC.ChangeWeapon(GV.LevelWeapons[0].NumInTree);
		
	}
	
	public void DoFinish()
	{
		UI1.uiGameOver.SetActive(true);
		UI1.uiNewBie.SetActive(GV.CheckNewbie());

		UI1.uiDonateBtn.SetActive(false);
		UI1.uiDonateBtn.SetActive(true);

		// Base rewards for level L are (10 + 5L) × 10 for enemies and 50L for lives, so level 2
		// gives 200 and 100.
		int cntEyesEnemies = (10 + GV.vSave.CurrLevel * 5) * 10;
		int cntEyesLives = GV.vSave.CurrLevel * 5 * 10;
		{
			if(TurretC.currHP > 0)
			{
				GV.GameStatus = tStatus.win; // Win

				
				UI1.uiLabelComplitedText.text = "VICTORY";

				GV.vSave.mStars[GV.vSave.CurrLevel - 1, 0] = 1;
				GV.vSave.mStars[GV.vSave.CurrLevel - 1, 1] = 0;
				GV.vSave.mStars[GV.vSave.CurrLevel - 1, 2] = 0;
				int tmpStarCnt = 1;
				
				// Star 0 marks the win. A damaged turret gets star 1 only if every enemy entry is
				// null. A turret at full health gets star 1, plus star 2 if every enemy entry is
				// null.
				if(TurretC.currHP < TurretC.maxHP)
				{
					tmpStarCnt = 0;
				}
				
				if(tmpStarCnt == 0)
				{
					tmpStarCnt = 1;
					foreach(GameObject curr in Spawner.EnemiesList)
					{
						if(curr != null)
						{
							tmpStarCnt = 0;
						}
					}
					
					GV.vSave.mStars[GV.vSave.CurrLevel - 1, 1] = tmpStarCnt;
				}
				else
				{
					GV.vSave.mStars[GV.vSave.CurrLevel - 1, 1] = tmpStarCnt;
					tmpStarCnt = 1;
					foreach(GameObject curr in Spawner.EnemiesList)
					{
						if(curr != null)
						{
							tmpStarCnt = 0;
						}
					}
					
					GV.vSave.mStars[GV.vSave.CurrLevel - 1, 2] = tmpStarCnt;
				}
				
				
				
				UI1.uiStar1.value = GV.vSave.mStars[GV.vSave.CurrLevel - 1, 0] ==  1;
				UI1.uiStar2.value = GV.vSave.mStars[GV.vSave.CurrLevel - 1, 1] ==  1;
				UI1.uiStar3.value = GV.vSave.mStars[GV.vSave.CurrLevel - 1, 2] ==  1;

				GV.Save();

				// Level 9 hides the next-level button and shows the final message.
				if(GV.vSave.CurrLevel == 9)
				{
					GV.GM.UI1.uiNextLevel.SetActive(false);
					UI1.uiLabelComplitedText.text = "THE EARTH SAVED!";
				}
			}
			else
			{
				GV.GameStatus = tStatus.loose; // Loose

				UI1.uiLabelComplitedText.text = "DEFEAT";

				GV.GM.UI1.uiLabelComplited.SetActive(false);
				GV.GM.UI1.uiNextLevel.SetActive(false);

				// A defeat keeps one tenth of both rewards.
				cntEyesEnemies /= 10;
				cntEyesLives /= 10;
			}
		}

		int cnt = 0;
		{
			foreach(GameObject curr in Spawner.EnemiesList)
			{
				if(curr == null)
				{
					cnt += 1;
				}
			}

			// Replaying a level that is not the highest open one divides both rewards by 5.
			if(GV.vSave.MaxOpenLevel != GV.vSave.CurrLevel)
			{
				cntEyesEnemies /= 5;
				cntEyesLives /= 5;
			}

			// The enemy reward scales with the share of null entries, and the lives reward with
			// the turret's HP fraction. For example, level 2 won first time with 15 of 20 entries
			// null and 50 of 100 HP gives 150 + 50 = 200 eyes.
			float tmpFlEyes = cntEyesEnemies * cnt;
			tmpFlEyes = tmpFlEyes / (Spawner.EnemiesList.Count);
			cntEyesEnemies = (int)tmpFlEyes; 


			cntEyesLives = (int)(cntEyesLives * (TurretC.currHP/TurretC.maxHP));

			UI1.uiCountEnemies.text = cnt.ToString() + "/" + Spawner.EnemiesList.Count.ToString();
			UI1.uiCountEyesEnemies.text = cntEyesEnemies.ToString();

			UI1.uiCountLives.text = TurretC.currHP.ToString() + "/" + TurretC.maxHP.ToString();
			UI1.uiCountEyesLives.text = cntEyesLives.ToString();

			UI1.uiCountEyesTotal.text = (cntEyesEnemies + cntEyesLives).ToString();

			GV.vWeapon.CntEyes += cntEyesEnemies + cntEyesLives;

			GV.Save();
		}

	}

}
