/*
 * Drives the in-level HUD and menus. Init hides the menus, builds one button per usable weapon and
 * fills the level label. The pause and donate menus stop time and set the pause status, then
 * restore the saved status when closed. The home, upgrade and next-level handlers advance the
 * save, after a win in the first two cases, then save and load a scene. Weapon button clicks reach
 * OnButton, which toggles auto-fire or starts a reload, plus an area effect for freeze and ebabax.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {

	
	public UISprite			SpEbabah;
	public GameObject 		ThxMenu;
	public UILabel			ThxMenuText1;
	public UILabel			ThxMenuText2;
	public Camera uiCamera;

	public UIScrollBar uiGameProgress;

	public UIProgressBar uiHeroHP;
	public UIProgressBar uiHeroMP;
	public UIProgressBar uiBossHP;
	public UIProgressBar uiBossMP;
	public UISprite uiBossFace;
	
	public UISprite uiCntLives;
	public UISprite uiHeroLevel;

	public GameObject uiDonateMenu;
	public GameObject uiDonateBtn;
	public GameObject uiPauseMenu;
	public UIScrollBar uiMusic;
	public UIScrollBar uiSound;
	public GameObject uiGameOver;

    public GameObject uiLabelComplited;
	public GameObject uiNextLevel;

	public UILabel uiCountEnemies;
	public UILabel uiCountLives;
	
	public UILabel uiCountEyesLives;
	public UILabel uiCountEyesEnemies;
	public UILabel uiCountEyesTotal;

	public UILabel uiLabelComplitedText;
	public UIToggle uiStar1;
	public UIToggle uiStar2;
	public UIToggle uiStar3;

	public UILabel uiMP;
	public UILabel uiHP;
	public GameObject uiNewBie;
	public GameObject uiNewBieStartGame;

	public GameObject PreWeaponButton;
	public List<GameObject> WeaponButtons = new List<GameObject>();
	public UILabel uiLVLshower;
	
	/// <summary>
	/// Holds the status to return to when the pause or donate menu closes. Both menus write this
	/// one field, so a later call overwrites the earlier value.
	/// </summary>
	private tStatus statusBeforePause;

    public void Init()
	{
	    if(uiPauseMenu)
			uiPauseMenu.SetActive(false);
		if(uiGameOver)
			uiGameOver.SetActive(false);
	    if(uiDonateMenu)
			uiDonateMenu.SetActive(false);
		if(ThxMenu)
			ThxMenu.SetActive(false);
		
		InitButtons();
		
		// Shows, for example, HARD Level 4.
		uiLVLshower.text = GV.GameType.ToString().ToUpper() + " Level " + GV.vSave.CurrLevel.ToString();
		
		uiNewBieStartGame.SetActive(GV.CheckNewbie());
	}

	public void onPause()
	{
		
		statusBeforePause = GV.GameStatus;
		GV.GameStatus = tStatus.pause;
		// A time scale of 0 stops every deltaTime-based timer, including spawning and MP regen.
		Time.timeScale = 0;
	    uiMusic.value = GV.vSave.VolumeMusic;
	    uiSound.value = GV.vSave.VolumeSound;
		uiPauseMenu.SetActive(true);
	}
	
	public void onUnPause()
	{
		uiPauseMenu.SetActive(false);
		GV.GameStatus = statusBeforePause;
		// Volumes are saved from the sliders on resume.
		GV.vSave.VolumeMusic = uiMusic.value;
        GV.vSave.VolumeSound = uiSound.value;
		Time.timeScale = 1;
	}
	
	public void onDonateMenu()
	{
		statusBeforePause = GV.GameStatus;
		GV.GameStatus = tStatus.pause;
		Time.timeScale = 0;
		uiDonateMenu.SetActive(true);
	}
	
	public void onUnDonateMenu()
	{
		uiDonateMenu.SetActive(false);
		GV.GameStatus = statusBeforePause;
		Time.timeScale = 1;
	}
	
	public void onThxMenu()
	{
		ThxMenu.SetActive(true);
	}
	
	public void onUnThxMenu()
	{
		ThxMenu.SetActive(false);
	}

	public void onHome()
	{
		// After a win the save moves to the next level, and if that level was not yet open it is
		// opened and the hero gains a level. MaxOpenLevel 3 with CurrLevel 3 gives 4, 4 and
		// HeroLevel+1, while replaying level 2 only moves CurrLevel to 3.
		if(GV.GameStatus == tStatus.win)
		{
			if(GV.vSave.MaxOpenLevel < (GV.vSave.CurrLevel + 1))
			{
				GV.vSave.HeroLevel++;
			    GV.vSave.MaxOpenLevel++;
			}
		    GV.vSave.CurrLevel++;
		}
		Time.timeScale = 1;
		GV.Save();
		Application.LoadLevel("Level_selector");
	}
	/// <summary>
	/// Follows the same progression as onHome and also sets NeedUpgrade for the selector scene.
	/// </summary>
	public void onUpgrade()
	{
		if(GV.GameStatus == tStatus.win)
		{
			if(GV.vSave.MaxOpenLevel < (GV.vSave.CurrLevel + 1))
			{
				GV.vSave.HeroLevel++;
			    GV.vSave.MaxOpenLevel++;
			}
		    GV.vSave.CurrLevel++;
		}
		Time.timeScale = 1;
		GV.Save();
		GV.NeedUpgrade = true;
		Application.LoadLevel("Level_selector");
	}
	
	public void onChangeMusic()
	{
	    // Music volume follows the slider only while paused.
	    if(GV.GameStatus == tStatus.pause)
		    GV.GM.StartCam.gameObject.GetComponent<AudioSource>().volume = uiMusic.value;
	}

	public void onRestart()
	{
		GV.GameStatus = tStatus.init;
		Time.timeScale = 1;
		GV.Save();
		Application.LoadLevel("Level_01");
	}
    public void onNextLevel()
	{
		GV.GameStatus = tStatus.init;
		Time.timeScale = 1;
			// Advances the level without checking for a win.
			if(GV.vSave.MaxOpenLevel < (GV.vSave.CurrLevel + 1))
			{
				GV.vSave.HeroLevel++;
			    GV.vSave.MaxOpenLevel++;
			}
		    GV.vSave.CurrLevel++;
		GV.Save();
		Application.LoadLevel("Level_01");
	    	
	}
	
	
	
	public void InitButtons()
	{
		int II = 0;		
		
		// The prefab is enabled while cloning and hidden afterwards, leaving only the clones
		// visible.
		if(!PreWeaponButton.activeSelf)
			PreWeaponButton.SetActive(true);
		
		for(int JJ = 0; JJ < GV.LevelWeapons.Length; JJ++)
		{
			if(GV.LevelWeapons[JJ].Visible && GV.LevelWeapons[JJ].Enabled && GV.LevelWeapons[JJ].ShowButton)
			{
			
				GameObject cloneBtn = Instantiate(PreWeaponButton);
				cloneBtn.SetActive(true);
				cloneBtn.transform.parent = PreWeaponButton.transform.parent;
				cloneBtn.transform.localScale = PreWeaponButton.transform.localScale;
				cloneBtn.transform.localPosition = PreWeaponButton.transform.localPosition;
				
				WeaponButton CurWeaponBtn = cloneBtn.GetComponent<WeaponButton>();
				
				
				if(CurWeaponBtn.cReloader.activeSelf)
					CurWeaponBtn.cReloader.SetActive(false);
				
				// The array index becomes the button's TypeWeapon, so LevelWeapons must be ordered
				// like tWeapons.
				CurWeaponBtn.TypeWeapon = (tWeapons)JJ;
								
				if(JJ == 0)
				{
					GV.GM.ShootReload = CurWeaponBtn.cReloader;
				}
				
				
				CurWeaponBtn.cImageWeapon.spriteName = GV.LevelWeapons[JJ].SpriteName;
				CurWeaponBtn.cCosts.text = GV.LevelWeapons[JJ].BaseCostMP.ToString();
				if(GV.LevelWeapons[JJ].AutoUse)
					CurWeaponBtn.cAuto.SetActive(true);
				else
					CurWeaponBtn.cAuto.SetActive(false);
				
				// II counts the buttons created so far, so each one sits one width plus 8 further
				// left: a 100-wide background gives offsets 0, -108 and -216.
				cloneBtn.transform.localPosition = new Vector3(
																cloneBtn.transform.localPosition.x - ((CurWeaponBtn.cBG.width + 8) * II),
																cloneBtn.transform.localPosition.y,
																cloneBtn.transform.localPosition.z);
				
				
				
				WeaponButtons.Add(cloneBtn);
				
				// Clicks on the inner Btn object arrive at OnButton.
				UIEventListener.Get(CurWeaponBtn.Btn).onClick += OnButton;
				
				II++;
			}
		}
		
		PreWeaponButton.SetActive(false);
	}	
	
	
	
	public void OnButton(GameObject butObj)
	{
		if(GV.GameStatus != tStatus.run && GV.GameStatus != tStatus.boss && GV.GameStatus != tStatus.midboss)
			return;
		
		// Btn must be a direct child of the WeaponButton object.
		WeaponButton ConnectButton = butObj.transform.parent.GetComponent<WeaponButton>();
		
		// Если нажата кнопка автострельбы
		if(ConnectButton.TypeWeapon == tWeapons.shoot)
		{
			// Shoot toggles the auto indicator and the AutoUse flag, then fires once.
			ConnectButton.cAuto.gameObject.SetActive(!ConnectButton.cAuto.gameObject.activeSelf);
			GV.LevelWeapons[0].AutoUse = !GV.LevelWeapons[0].AutoUse;
			GV.GM.TurretC.CurrBurrel.Shoot();
		}
		else
		{
			// MP is only checked here. DoAOE deducts it for freeze and ebabax, while other weapons
			// only start their reload.
			if(GV.GM.TurretC.currMP >= GV.LevelWeapons[(int)ConnectButton.TypeWeapon].BaseCostMP)
			{
				ConnectButton.cReloader.SetActive(true);
				ConnectButton.cReloader.GetComponent<ReloadController>().StartReload();

				if(ConnectButton.TypeWeapon == tWeapons.freeze || ConnectButton.TypeWeapon == tWeapons.ebabax)
				{
					GV.GM.TurretC.DoAOE(ConnectButton.TypeWeapon);
				}
			}
		}
	}
	
	
}
