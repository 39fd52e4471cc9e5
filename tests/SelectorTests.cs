/*
 * Tests of the level selector, the upgrade shop, save persistence and exit use the same Game
 * helpers. Restart is used to check what outlasts a run. The last test starts Play.dll as its own
 * process and feeds it commands on standard input.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class SelectorTests
{
	[Fact]
	public void OpenLevelsShowTheirNumberAndStarsAndLockedOnesCannotBeClicked()
	{
		New();
		GV.vSave.mStars[0, 0] = 1;
		// Marking stars 0 and 2 of level 1 must show the toggles as true, false, true.
		GV.vSave.mStars[0, 2] = 1;
		Open(2);
		var lvl1 = Get<lvlctl>("lvl1");
		Assert.Equal("1", lvl1.sLvlNum.spriteName);
		Assert.Equal(new[] { true, false, true }, lvl1.Stars.Select(s => s.value));
		Assert.False(Get<lvlctl>("lvl2").LvlCloser.gameObject.activeSelf);
		var lvl3 = Get<lvlctl>("lvl3");
		// Level 3 is still locked, so it shows its closer and hides its number and stars.
		Assert.True(lvl3.LvlCloser.gameObject.activeSelf);
		Assert.False(lvl3.sLvlNum.gameObject.activeSelf);
		Assert.False(lvl3.Stars[0].gameObject.activeSelf);
		Do("click lvl3", "wait 0.1");
		Assert.True(Active("LevelController"));
	}

	[Fact]
	public void TheFirstRunSeedsAndSavesTheWeaponsAndALaterRunKeepsThem()
	{
		New();
		// A fresh Save_Weapon_c followed by Load seeds the default weapons, with shoot in slot [0,
		// 0] and slot [4, 0] visible.
		GV.vWeapon = new Save_Weapon_c();
		GV.Load();
		Assert.Equal("w_shoot", GV.vWeapon.Weapons[0, 0].SpriteName);
		Assert.True(GV.vWeapon.Weapons[4, 0].Visible);
		Buy(1);
		Restart();
		Assert.Equal(1, GV.vWeapon.Weapons[0, 0].CurLvl);
	}

	[Fact]
	public void AnOpenLevelsClickSavesItAndLoadsIt_ButNotWhileTheShopIsOpen()
	{
		New();
		Open(2);
		Do("click onUpgradeClick", "click lvl2", "wait 0.1");
		// While the shop is open, the click on lvl2 loads nothing.
		Assert.True(Active("LevelController"));
		Do("click onUpgradeClose");
		// Clearing the buffer leaves only the output of the next show for the checks below.
		Out.GetStringBuilder().Clear();
		Do("click lvl2", "show");
		var shown = Out.ToString();
		Assert.Contains("uiLVLshower text \"EASY Level 2\"", shown);
		Assert.Contains("uiHeroHP value 1.00", shown);
		Assert.Contains("uiHeroMP value 1.00", shown);
		foreach (var menu in new[] { "onUnPause", "onUnDonateMenu", "onUnThxMenu", "uiLabelComplitedText" })
			Assert.DoesNotContain(menu, shown);
	}

	[Fact]
	public void TheShopPreviewsBuysAndUnlocksShortOfEyesNothing()
	{
		New();
		Do("click onUpgradeClick");
		Assert.Equal("200", Text("CntEyes"));
		Assert.Equal(10, Count("Btn"));
		Assert.True(Get<WeaponButton>("PreUpgradeButton(Clone)", 2).cLockImg.gameObject.activeSelf);
		Do("click Btn 5");
		Assert.Equal("Freezer", Text("uiPreviewName"));
		Assert.Equal("freezes enemies", Text("uiPreviewComent"));
		Assert.Equal("250", Text("uiPreviewCost"));
		// A freezer costs 250 against the starting 200 eyes, so its cost shows in red and the buy
		// below fails.
		Assert.Equal(Color.red, Get<UILabel>("uiPreviewCost").color);
		Do("click uiPreviewUpgBtn");
		Assert.Equal(0, GV.vWeapon.Weapons[1, 0].CurLvl);
		GV.vWeapon.CntEyes = 600;
		Do("click Btn 5", "click uiPreviewUpgBtn");
		Assert.Equal(1, GV.vWeapon.Weapons[1, 0].CurLvl);
		Assert.True(GV.vWeapon.Weapons[1, 0].Enabled);
		// Worked through: 600 - 250 = 350. Button 1's upgrade then also costs 250, which leaves
		// the 100 checked after Restart.
		Assert.Equal("350", Text("CntEyes"));
		Assert.False(Active("uiPreviewUpgBtn"));
		Do("click Btn 1", "click uiPreviewUpgBtn");
		Assert.False(GV.vWeapon.Weapons[0, 1].Locked);
		Do("click Btn 2");
		Assert.Equal("500", Text("uiPreviewCost"));
		Assert.Equal("1/5", Get<WeaponButton>("PreUpgradeButton(Clone)").cLvl.text);
		Assert.False(Get<WeaponButton>("PreUpgradeButton(Clone)", 2).cLockImg.gameObject.activeSelf);
		Do("click onUpgradeClose");
		Assert.False(Active("uiUpgradeMenu"));
		Restart();
		Assert.Equal(100, GV.vWeapon.CntEyes);
	}

	[Fact]
	public void ResetWipesTheSaveAndReseedsTheWeapons()
	{
		New();
		Buy(5);
		Do("click onRestart", "wait 0.1");
		// The restart button wipes the save, so the bought freezer level returns to 0 and eyes
		// return to 200.
		Assert.Equal(0, GV.vWeapon.Weapons[1, 0].CurLvl);
		Restart();
		Assert.Equal(200, GV.vWeapon.CntEyes);
		Assert.Equal(0, GV.vWeapon.Weapons[1, 0].CurLvl);
	}

	[Fact]
	public void ProgressLastsFromOneRunToTheNext_AndTheUpgradeButtonOpensTheShop()
	{
		New();
		Strong();
		Play();
		Win();
		Do("click onUpgrade", "wait 0.1");
		Assert.True(Active("uiUpgradeMenu"));
		string eyes = Text("CntEyes");
		Restart();
		Assert.True(Get<lvlctl>("lvl2").sLvlNum.gameObject.activeSelf);
		Assert.True(Get<lvlctl>("lvl1").Stars[0].value);
		Do("click onUpgradeClick");
		Assert.Equal(eyes, Text("CntEyes"));
	}

	[Fact]
	public void ExitStopsTheStoreAndEndsTheStartProgram()
	{
		New();
		Do("click onExit");
		Assert.False(Soomla.Store.SoomlaStore.IabServiceStarted);
		Assert.True(Application.quitting);
		// A random temp path is passed to the separate process so this run starts from an empty
		// save.
		var play = Process.Start(new ProcessStartInfo("dotnet", $"Play.dll {Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())}")
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false });
		play.StandardInput.Write("show\nclick onExit\nshow\n");
		// Closing standard input ends the command stream.
		play.StandardInput.Close();
		string output = play.StandardOutput.ReadToEnd();
		Assert.True(play.WaitForExit(30000));
		// Exactly one line may start with "lvl1 ", so the show after onExit must not list the
		// selector again.
		Assert.Single(output.Split('\n'), l => l.StartsWith("lvl1 "));
	}
}
