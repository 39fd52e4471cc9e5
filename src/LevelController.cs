/*
 * Builds a 3 by 3 level-select grid and handles the menu buttons. Awake scales the GUI to the
 * screen height. Start calls Init, which loads the save through GV.Load before reading GV.vSave.
 * Init clones the template button once per level, shows stars and locks from saved progress, and
 * hides the template. It then seeds a default weapon table if none exists and saves. Update turns
 * GameStatus from init into run, opening the upgrade menu if GV.NeedUpgrade is set. Level clicks
 * do nothing unless the status is run. Opening and closing the upgrade menu switches the status
 * between pause and run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;




public class LevelController : MonoBehaviour
{
    public GameObject PreLvlBtn;
    public GameObject uiUpgradeMenu;
    public LangController LG;
    public GameObject uiRoot1;
    public UILabel uiGameType;
    public Transform ResizeGui;

    /// <summary>
    /// Rows times columns gives the number of level buttons Init creates, here 9.
    /// </summary>
    private int
      CntRows = 3,
      CntCols = 3;

    /// <summary>
    /// Gap in GUI units added between neighbouring buttons, on top of the Border widget's width.
    /// </summary>
    private float
      OffsetX = 20,
      OffsetY = 20;

    private int MaxPanels = 3;

    /// <summary>
    /// Every level button clone created by Init, in level order.
    /// </summary>
    public List<GameObject> buttonList = new List<GameObject>();

    void Awake()
    {
        // Ties the UI root's virtual height to the real screen height.
        uiRoot1.GetComponent<UIRoot>().manualHeight = Screen.height;
        // A 500-pixel-high screen is the reference: on a 1000-pixel screen ExScale is 2 and the
        // GUI doubles in size, while z is pinned to 1.
        float ExScale = Screen.height / 500f;


        ResizeGui.localScale = new Vector3
        (
            ResizeGui.localScale.x * ExScale,
            ResizeGui.localScale.y * ExScale,
            1
        );
    }

    void Start()
    {

        Init();

    }
    void Init()
    {
        int LevelCounter = 0;

        uiUpgradeMenu.SetActive(false);
        // Sets GV.FirstLoad before GV.Load, then reads GV.vSave, so the grid reflects the freshly
        // loaded progress.
        GV.FirstLoad = true;
        GV.Load();
        // Grid spacing is read from the widget tagged Border; a scene without that tag makes this
        // line throw.
        UIWidget widget = GameObject.FindGameObjectWithTag("Border").GetComponent<UIWidget>();

        for (int y = 0; y < CntRows; y++)
        {
            for (int x = 0; x < CntCols; x++)
            {
                // Counting in row-major order numbers the levels 1 to 9: row y, column x is level
                // y*3+x+1, so y=1, x=2 is level 6.
                LevelCounter++;
                GameObject newButton = Instantiate(PreLvlBtn);
                lvlctl LevelButton = newButton.GetComponent<lvlctl>();
                LevelButton.lvl = LevelCounter;
                // The name encodes the level number ("lvl6"), which onLvLClick parses back.
                newButton.name = "lvl" + LevelCounter.ToString();

                newButton.SetActive(true);
                // Copying parent, scale and position from the template makes each clone start
                // exactly where the template sits before the grid offset is added.
                newButton.transform.parent = PreLvlBtn.transform.parent;
                newButton.transform.localScale = PreLvlBtn.transform.localScale;
                newButton.transform.localPosition = PreLvlBtn.transform.localPosition;

                for (int l = 0; l < 3; l++)
                {
                    // Star slot l of level n comes from save row n-1; a stored 1 turns the toggle
                    // on and anything else turns it off.
                    if (GV.vSave.mStars[LevelCounter - 1, l] == 1)
                    {
                        LevelButton.Stars[l].value = true;
                    }
                    else
                    {
                        LevelButton.Stars[l].value = false;
                    }

                    // Levels above MaxOpenLevel show no stars at all; with MaxOpenLevel 3, levels
                    // 4 to 9 lose their stars.
                    if (GV.vSave.MaxOpenLevel < LevelCounter)
                    {
                        LevelButton.Stars[l].gameObject.SetActive(false);
                    }
                }

                LevelButton.sLvlNum.spriteName = LevelCounter.ToString();

                // A locked level hides its number and loses its collider, so it cannot be clicked.
                // An open level instead hides the LvlCloser overlay.
                if (GV.vSave.MaxOpenLevel < LevelCounter)
                {
                    LevelButton.sLvlNum.gameObject.SetActive(false);
                    newButton.GetComponent<BoxCollider>().enabled=false;
                }
                else
                {
                    LevelButton.LvlCloser.gameObject.SetActive(false);
                }


                
                // Offsets grow by widget.width plus the gap on both axes, with rows going
                // downward. With width 100, level 6 (x=2, y=1) sits 240 right of and 120 below the
                // template.
                newButton.transform.localPosition = new Vector3(
                  newButton.transform.localPosition.x + (widget.width + OffsetX) * x,
                  newButton.transform.localPosition.y - (widget.width + OffsetY) * y,
                  newButton.transform.localPosition.z
                );

                buttonList.Add(newButton);

            }
        }

        // The template is hidden only after all clones are made, so it stays out of the grid.
        PreLvlBtn.SetActive(false);

        InitWeapons();

        // Saves after InitWeapons so a freshly seeded weapon table is written out.
        GV.Save();

    }
    void InitWeapons()
    {
        // A null first cell means no weapon table exists yet, so the defaults below are written
        // only once and a loaded table is left untouched.
        if (GV.vWeapon.Weapons[0, 0] == null)
        {
            // All 20 by 10 cells get an object first, so the field assignments below and the
            // unlock step in UpgradesController never hit null.
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    GV.vWeapon.Weapons[i, j] = new WeaponSerializer();                    
                }
            }
            // Cell [0,0] is the starter weapon: free, enabled, unlocked and auto-used. Its
            // Lvl4Next of 1 means its first upgrade unlocks [0,1] in UpgradesController.
            GV.vWeapon.Weapons[0, 0].AutoUse = true;
            GV.vWeapon.Weapons[0, 0].BaseCostMP = 0;
            GV.vWeapon.Weapons[0, 0].Enabled = true;
            GV.vWeapon.Weapons[0, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[0, 0].MaxLvlUp = 5;
            GV.vWeapon.Weapons[0, 0].SpriteName = "w_shoot";
            GV.vWeapon.Weapons[0, 0].TypeWeapon = tWeapons.shoot;
            GV.vWeapon.Weapons[0, 0].Visible = true;
            GV.vWeapon.Weapons[0, 0].DmgBase = 50;
            GV.vWeapon.Weapons[0, 0].DmgPerLvl = 50;
            GV.vWeapon.Weapons[0, 0].Locked = false;
            GV.vWeapon.Weapons[0, 0].WeaponName = LG.GetInLang("Shooter", tLangType.english);
            GV.vWeapon.Weapons[0, 0].WeaponComment = LG.GetInLang("firing a single bullet, +50 damage per level", tLangType.english);
            GV.vWeapon.Weapons[0, 0].ReloadCooldown = 1.5f;


            // Cells [0,1] to [0,3] continue row 0 as a chain. Their NumInTree values 1 to 3 fix
            // their upgrade price in UpgradesController at (NumInTree+1)*250, so 500, 750 and
            // 1000.
            GV.vWeapon.Weapons[0, 1].SpriteName = "w_shoot2";
            GV.vWeapon.Weapons[0, 1].TypeWeapon = tWeapons.shoot2;
            GV.vWeapon.Weapons[0, 1].Visible = true;
            GV.vWeapon.Weapons[0, 1].NumInTree = 1;
            GV.vWeapon.Weapons[0, 1].WeaponName = LG.GetInLang("Shooter 2", tLangType.english);
            GV.vWeapon.Weapons[0, 1].WeaponComment = LG.GetInLang("shoots 2 bullets", tLangType.english);


            GV.vWeapon.Weapons[0, 2].SpriteName = "w_shoot3";
            GV.vWeapon.Weapons[0, 2].TypeWeapon = tWeapons.shoot3;
            GV.vWeapon.Weapons[0, 2].Visible = true;
            GV.vWeapon.Weapons[0, 2].NumInTree = 2;
            GV.vWeapon.Weapons[0, 2].WeaponName = LG.GetInLang("Shooter 3", tLangType.english);
            GV.vWeapon.Weapons[0, 2].WeaponComment = LG.GetInLang("shoots 3 bullets", tLangType.english);

            GV.vWeapon.Weapons[0, 3].SpriteName = "w_slash";
            GV.vWeapon.Weapons[0, 3].TypeWeapon = tWeapons.slash;
            GV.vWeapon.Weapons[0, 3].Visible = true;
            GV.vWeapon.Weapons[0, 3].NumInTree = 3;
            GV.vWeapon.Weapons[0, 3].WeaponName = LG.GetInLang("Globator", tLangType.english);
            GV.vWeapon.Weapons[0, 3].WeaponComment = LG.GetInLang("wave weapons of mass destruction", tLangType.english);


            // Each row of the table becomes one column of upgrade buttons, so row 1 starts a
            // separate unlocked branch.
            GV.vWeapon.Weapons[1, 0].BaseCostMP = 50;
            GV.vWeapon.Weapons[1, 0].LvlCostMP = 50;
            GV.vWeapon.Weapons[1, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[1, 0].MaxLvlUp = 1;
            GV.vWeapon.Weapons[1, 0].SpriteName = "w_freeze";
            GV.vWeapon.Weapons[1, 0].TypeWeapon = tWeapons.freeze;
            GV.vWeapon.Weapons[1, 0].Visible = true;
            GV.vWeapon.Weapons[1, 0].DmgBase = 0;
            GV.vWeapon.Weapons[1, 0].DmgPerLvl = 0;
            GV.vWeapon.Weapons[1, 0].ReloadCooldown = 3;
            GV.vWeapon.Weapons[1, 0].Locked = false;
            GV.vWeapon.Weapons[1, 0].WeaponName = LG.GetInLang("Freezer", tLangType.english);
            GV.vWeapon.Weapons[1, 0].WeaponComment = LG.GetInLang("freezes enemies", tLangType.english);


            GV.vWeapon.Weapons[4, 0].BaseCostMP = 300;
            GV.vWeapon.Weapons[4, 0].LvlCostMP = 0;
            GV.vWeapon.Weapons[4, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[4, 0].MaxLvlUp = 1;
            GV.vWeapon.Weapons[4, 0].SpriteName = "w_ebabax";
            GV.vWeapon.Weapons[4, 0].TypeWeapon = tWeapons.ebabax;
            GV.vWeapon.Weapons[4, 0].Visible = true;
            GV.vWeapon.Weapons[4, 0].DmgBase = 100;
            GV.vWeapon.Weapons[4, 0].DmgPerLvl = 100;
            GV.vWeapon.Weapons[4, 0].ReloadCooldown = 3;
            GV.vWeapon.Weapons[4, 0].Locked = false;
            GV.vWeapon.Weapons[4, 0].WeaponName = LG.GetInLang("Yebabah", tLangType.english);
            GV.vWeapon.Weapons[4, 0].WeaponComment = LG.GetInLang("massive wave 2 weapons", tLangType.english);

            // Row 5 holds two energy cells; both have ShowButton false, and the first is locked.
            GV.vWeapon.Weapons[5, 0].BaseCostMP = 300;
            GV.vWeapon.Weapons[5, 0].Enabled = true;
            GV.vWeapon.Weapons[5, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[5, 0].MaxLvlUp = 4;
            GV.vWeapon.Weapons[5, 0].SpriteName = "w_energy";
            GV.vWeapon.Weapons[5, 0].TypeWeapon = tWeapons.energy;
            GV.vWeapon.Weapons[5, 0].Visible = true;
            GV.vWeapon.Weapons[5, 0].ShowButton = false;
            GV.vWeapon.Weapons[5, 0].Locked = true;
            GV.vWeapon.Weapons[5, 0].WeaponName = LG.GetInLang("Energy", tLangType.english);
            GV.vWeapon.Weapons[5, 0].WeaponComment = LG.GetInLang("increases energy recovery. +0.5 energy in second per lvl. coming soon ...", tLangType.english);
            //energy contoller
            GV.vWeapon.Weapons[5, 1].BaseCostMP = 300;
            GV.vWeapon.Weapons[5, 1].LvlCostMP = 100;
            GV.vWeapon.Weapons[5, 1].Lvl4Next = 1;
            GV.vWeapon.Weapons[5, 1].MaxLvlUp = 6;
            GV.vWeapon.Weapons[5, 1].SpriteName = "w_energy";
            GV.vWeapon.Weapons[5, 1].TypeWeapon = tWeapons.energy;
            GV.vWeapon.Weapons[5, 1].Visible = true;
            GV.vWeapon.Weapons[5, 1].ShowButton = false;
            GV.vWeapon.Weapons[5, 1].WeaponName = LG.GetInLang("Energy", tLangType.english);
            GV.vWeapon.Weapons[5, 1].WeaponComment = LG.GetInLang("increases the amount of energy. +100 energy per lvl. coming soon ...", tLangType.english);


            // Rows 2 and 3 are configured but locked, so their preview shows no upgrade button.
            GV.vWeapon.Weapons[3, 0].BaseCostMP = 200;
            GV.vWeapon.Weapons[3, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[3, 0].MaxLvlUp = 1;
            GV.vWeapon.Weapons[3, 0].SpriteName = "w_mines";
            GV.vWeapon.Weapons[3, 0].TypeWeapon = tWeapons.mines;
            GV.vWeapon.Weapons[3, 0].Visible = true;
            GV.vWeapon.Weapons[3, 0].DmgBase = 50;
            GV.vWeapon.Weapons[3, 0].DmgPerLvl = 50;
            GV.vWeapon.Weapons[3, 0].Locked = true;
            GV.vWeapon.Weapons[3, 0].WeaponName = LG.GetInLang("Mines", tLangType.english);
            GV.vWeapon.Weapons[3, 0].WeaponComment = LG.GetInLang("drops 4 mines. coming soon ...", tLangType.english);
            GV.vWeapon.Weapons[3, 0].ReloadCooldown = 3;


            GV.vWeapon.Weapons[2, 0].BaseCostMP = 300;
            GV.vWeapon.Weapons[2, 0].Lvl4Next = 1;
            GV.vWeapon.Weapons[2, 0].MaxLvlUp = 1;
            GV.vWeapon.Weapons[2, 0].SpriteName = "w_rocket";
            GV.vWeapon.Weapons[2, 0].TypeWeapon = tWeapons.rocket;
            GV.vWeapon.Weapons[2, 0].Visible = true;
            GV.vWeapon.Weapons[2, 0].DmgBase = 2000;
            GV.vWeapon.Weapons[2, 0].DmgPerLvl = 0;
            GV.vWeapon.Weapons[2, 0].Locked = true;
            GV.vWeapon.Weapons[2, 0].WeaponName = LG.GetInLang("Rocket", tLangType.english);
            GV.vWeapon.Weapons[2, 0].WeaponComment = LG.GetInLang("launches two missiles. coming soon ...", tLangType.english);
            GV.vWeapon.Weapons[2, 0].ReloadCooldown = 3;

        }
    }

    void Update()
    {
        // This block runs once after the game enters init and makes level clicks possible. A
        // pending upgrade request opens the menu, which moves the status on to pause.
        if (GV.GameStatus == tStatus.init)
        {
            GV.GameStatus = tStatus.run;
            if (GV.NeedUpgrade)
            {
                onUpgradeClick();
                GV.NeedUpgrade = false;
            }
        }
    }
    public void onLvLClick(UnityEngine.Object CurrLvl)
    {
        if (GV.GameStatus != tStatus.run)
        {
            return;
        }
        // Strips the three-character "lvl" prefix set in Init, so "lvl6" gives 6; any object with
        // a differently formatted name makes int.Parse throw.
        int id = int.Parse(CurrLvl.name.Substring(3));
        GV.vSave.CurrLevel = id;
        // Restores normal time before the scene change and saves first, so the chosen CurLevel is
        // persisted for the loaded scene.
        Time.timeScale = 1;
        GV.Save();
        Application.LoadLevel("Level_01");
    }
    public void onUpgradeClick()
    {
        // Pausing blocks onLvLClick while the menu is open; the menu's buttons are rebuilt on
        // every opening.
        GV.GameStatus = tStatus.pause;
        uiUpgradeMenu.SetActive(true);
        uiUpgradeMenu.GetComponent<UpgradesController>().InitButtons();
    }
    public void onUpgradeClose()
    {
        GV.GameStatus = tStatus.run;
        uiUpgradeMenu.SetActive(false);
    }
    public void onExit()
    {
        // Any exception from stopping the store service is swallowed, so the application still
        // quits.
        try
        {
            SoomlaStore.StopIabServiceInBg();
        }
        catch (Exception) { }
        Application.Quit();   
    }
    public void onRestart()
    {
        // Clears saved progress, then reloads the Level_selector scene.
        GV.ResetSave();
        Application.LoadLevel("Level_selector");
    }
}
