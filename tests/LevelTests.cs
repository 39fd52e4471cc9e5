/*
 * End-to-end xUnit tests drive the game through helpers imported statically from Game and then
 * read state back through GV, Turret, Spawner and named UI objects. Each test calls New() before
 * driving the game, may open levels and buy upgrades, and starts a level with Play. Play then
 * advances with Do commands such as tap, click and wait, or with Until. Until returns whether its
 * condition was met within the given seconds, and its optional third argument supplies a vector
 * for the whole wait. The expectations hard-code figures such as 500 HP, 300 MP, costs and
 * damages, so changing game balance changes these tests.
 */
using System.Linq;
using Soomla.Store;
using System;
using UnityEngine;
using Xunit;
using static Game;

public class LevelTests
{
	[Fact]
	public void StartShowsTheTurretTheWeaponsTheLevelAndPlaysItsMusic()
	{
		New();
		Buy(5);
		Play();
		Assert.Equal("500 / 500", Text("uiHP"));
		Assert.Equal("300 / 300", Text("uiMP"));
		Assert.Equal(1f, Get<UIProgressBar>("uiHeroMP").value);
		// After Buy(5), the weapon buttons in the scene must be exactly shoot then freeze, in that
		// order.
		var weapons = Player.Objects.Select(o => o.GetComponent<WeaponButton>()).Where(w => w != null).Select(w => w.TypeWeapon);
		Assert.Equal(new[] { tWeapons.shoot, tWeapons.freeze }, weapons);
		Assert.Equal("EASY Level 1", Text("uiLVLshower"));
		Assert.True(Active("uiNewBieStartGame"));
		var music = GV.MainCamera.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("Audio/level", music.clip.name);
		// Exactly one currency pack is registered with the store when a level starts.
		Assert.Equal("danate_1d", StoreInfo.CurrencyPacks.Single().ItemId);
	}

	[Fact]
	public void ATapAimsAndTheTurretTurnsTowardItStepByStep()
	{
		New();
		Play();
		var bg = GV.GM.BG.transform.rotation;
		Do("tap 800 300");
		// The aim marker's x is placed at the clicked terrain point.
		Assert.Equal(GV.TerrClick.x, GV.GM.AimTr.transform.localPosition.x);
		float angle = Vector3.Angle(Turret.transform.up, GV.TerrClick);
		// Just after the tap the turret still points 60 to 85 degrees away from the click, so the
		// turn is gradual rather than instant.
		Assert.InRange(angle, 60, 85);
		Assert.True(Turret.anim[0].parameters["TurnLeft"]);
		Assert.False(Active("uiNewBieStartGame"));
		Do("wait 1");
		// Within one second the turret has closed the gap to under 2 degrees.
		Assert.True(Vector3.Angle(Turret.transform.up, GV.TerrClick) < 2);
		Assert.NotEqual(bg, GV.GM.BG.transform.rotation);
	}

	[Fact]
	public void TheShootersUpgradesChooseTheBarrelThatFiresWithTheirDamage()
	{
		New();
		Buy(1, 2);
		Play();
		// Buy(1, 2) selects barrel index 1 as the one that fires.
		Assert.Same(Turret.Burrels[1], Turret.CurrBurrel);
		var enemy = Spawn(6);
		Assert.True(Until(() => enemy.currHP < enemy.maxHP, 10, () => enemy.transform.position));
		// The first hit takes exactly 100 HP off the enemy.
		Assert.Equal(enemy.maxHP - 100, enemy.currHP);
		var auto = Get<WeaponButton>("PreWeaponButton(Clone)").cAuto;
		Do("click Btn");
		Assert.False(auto.activeSelf);
	}

	[Fact]
	public void EnemiesOrbitFaceTheTurretShootHomingBulletsAndTeleport()
	{
		New();
		Play();
		// The spawner produces at least two enemies by itself within 10 seconds.
		Assert.True(Until(() => Spawner.EnemiesList.Count >= 2, 10));
		var enemy = Spawn(6).transform;
		Do("wait 0.5");
		Vector3 from = enemy.position;
		Do("wait 0.5");
		Assert.NotEqual(from, enemy.position);
		// An orbiting enemy stays at least 4 units from the origin and keeps its up axis within 5
		// degrees of pointing back at the origin.
		Assert.True(enemy.position.magnitude >= 4);
		Assert.True(Vector3.Angle(enemy.up, -enemy.position) < 5);
		Assert.True(Until(() => Enemies.Any(e => e.isBossMinion), 5));
		var bullet = Enemies.First(e => e.isBossMinion).transform;
		float distance = bullet.position.magnitude;
		// Until with a condition of false is a fixed 0.2 second wait whose result is ignored; here
		// the vector points away from the bullet, and the bullet must still get closer.
		Until(() => false, 0.2f, () => -bullet.position.normalized * 3);
		Assert.True(bullet.position.magnitude < distance);
		var teleporter = Spawn(3);
		var body = teleporter.GetComponentInChildren<SphereCollider>();
		// Teleporting hides the enemy body and disables its sphere collider, and both return
		// within 2 seconds.
		Assert.True(Until(() => !teleporter.EnemyBody.gameObject.activeSelf, 5));
		Assert.False(body.enabled);
		Assert.True(Until(() => teleporter.EnemyBody.gameObject.activeSelf, 2));
		Assert.True(body.enabled);
		Assert.True(Until(() => Enemies.Any(e => e.TypeGift != tGifts.none), 20));
	}
}

public class BossTests
{
	[Fact]
	public void TheTeleportingBossCanBeFrozenAndThenJumps()
	{
		New();
		Open(2);
		Buy(5);
		Play(2);
		// Threat is passed as the vector source while waiting up to 60 seconds for the boss.
		Assert.True(Until(() => Boss != null, 60, Threat));
		var boss = Boss;
		Func<Vector3> away = () => -boss.transform.position.normalized * 3;
		Do("click Btn 2");
		Assert.True(Until(() => boss.Frozen, 2, away));
		Vector3 at = boss.transform.position;
		Until(() => false, 2, away);
		// While frozen, the boss's position does not change at all over 2 seconds.
		Assert.Equal(at, boss.transform.position);
		Assert.True(Until(() => !boss.Frozen, 5, away));
		// The jump hides BossBody and disables the BoxCollider until the body reappears.
		Assert.True(Until(() => !boss.BossBody.gameObject.activeSelf, 10, away));
		Assert.False(boss.GetComponent<BoxCollider>().enabled);
		Assert.True(Until(() => boss.BossBody.gameObject.activeSelf, 2, away));
		Assert.True(boss.GetComponent<BoxCollider>().enabled);
	}
}

public class HitTests
{
	[Fact]
	public void BulletsDamageAndKillEnemiesWhoseGiftDrops()
	{
		New();
		Play();
		var enemy = Spawn(2);
		enemy.TypeGift = tGifts.heart;
		var shield = enemy.GetComponentsInChildren<ShieldController>().Single();
		// Unity's overloaded == makes a destroyed shield compare equal to null, so the shield must
		// be destroyed before the HP check below can pass.
		Assert.True(Until(() => shield == null, 10, () => enemy.transform.position));
		Assert.True(Until(() => enemy.currHP < enemy.maxHP, 10, () => enemy.transform.position));
		float fire = enemy.FirePart.emissionRate;
		Assert.True(fire > 0);
		Assert.True(Until(() => enemy.currHP < enemy.maxHP / 2 || enemy.bKilled, 10, () => enemy.transform.position));
		// Below half HP the fire particles emit faster than after the first hit, unless the enemy
		// has already died.
		Assert.True(enemy.bKilled || enemy.FirePart.emissionRate > fire);
		Assert.True(Until(() => enemy.bKilled, 10, () => enemy.transform.position));
		Assert.True(Active("Explotions(Clone)"));
		Assert.True(Active("goPreGift(Clone)"));
		Do("wait 0.6");
		// The killed enemy object is destroyed within 0.6 seconds.
		Assert.True(enemy == null);
	}

	[Fact]
	public void ABulletTurnedByABouncerHurtsTheTurret()
	{
		New();
		Play();
		var enemy = Spawn(4);
		var bouncer = enemy.GetComponentsInChildren<ShieldController>().Single();
		Assert.True(Until(() => bouncer == null, 10, () => enemy.transform.position));
		float hp = Turret.currHP;
		// The bouncer turns a bullet back, and the turret loses at least 50 HP within 2 seconds
		// while the vector points away from the enemy.
		Assert.True(Until(() => Turret.currHP <= hp - 50, 2, () => -enemy.transform.position));
	}

	[Fact]
	public void ShootingGiftsHealsTheTurretAndAddsEnergy()
	{
		New();
		Buy(5);
		Play();
		Assert.True(Until(() => Turret.currHP < 500, 60));
		float hp = Turret.currHP;
		Spawner.DoGift(new Vector3(5, 0, 0), tGifts.heart);
		Assert.True(Until(() => Turret.currHP > hp, 5, () => new Vector3(5, 0, 0)));
		// A heart restores 250 HP, capped at 500. For example, 400 becomes 500 and 200 becomes
		// 450.
		Assert.Equal(System.Math.Min(500, hp + 250), Turret.currHP);
		Do("click Btn 2");
		// Freeze costs 100 of the 300 MP, and the 201 upper bound allows for a little
		// regeneration.
		Assert.InRange(Turret.currMP, 200, 201);
		Spawner.DoGift(new Vector3(-5, 0, 0), tGifts.energy);
		// An energy gift refills MP to exactly 300.
		Assert.True(Until(() => Turret.currMP == 300, 5, () => new Vector3(-5, 0, 0)));
	}
}

public class WeaponTests
{
	[Fact]
	public void FreezeSpendsEnergyFreezesEachEnemyAndReloads()
	{
		New();
		Buy(5, 8);
		Play();
		Assert.True(Until(() => Enemies.Count(e => !e.isBossMinion) >= 2, 10));
		Do("click Btn 2");
		Assert.InRange(Turret.currMP, 200, 201);
		Do("wait 1.6");
		Assert.All(Enemies, e => Assert.True(e.Frozen));
		// The freeze button's collider stays disabled while it reloads.
		Assert.False(Get<BoxCollider>("Btn", 2).enabled);
		float mp = Turret.currMP;
		// Clicking freeze again and button 3 during reload must spend no energy and create no AOE.
		Do("click Btn 2", "click Btn 3");
		Assert.True(Turret.currMP >= mp);
		Assert.False(Active("PreAOEs(Clone)"));
		Do("wait 2");
		Assert.True(Turret.currMP > mp);
		Assert.True(Get<BoxCollider>("Btn", 2).enabled);
	}

	[Fact]
	public void EbabaxSpendsEnergyAndEachOfItsWavesHitsAnEnemyOnce()
	{
		New();
		Buy(8);
		Play();
		var enemy = Spawn(6);
		Until(() => false, 0.5f, () => -enemy.transform.position.normalized * 3);
		float hp = enemy.currHP;
		Do("click Btn 2");
		// The weapon bought by Buy(8) spends all 300 MP at once.
		Assert.InRange(Turret.currMP, 0, 1);
		Until(() => false, 1.5f, () => -enemy.transform.position.normalized * 3);
		// Over the following 1.5 seconds the enemy loses exactly 200 HP in total.
		Assert.Equal(hp - 200, enemy.currHP);
	}
}

public class FinishTests
{
	[Fact]
	public void WhatReachesTheTurretDealsItsRemainingHpUntilDefeat()
	{
		New();
		Play();
		var bullet = Spawner.PreEnemys[0].GetComponent<EnemyController>().PreEnemyBullet;
		// The 25 bullets start at x = -6, with y running from -2 to 2.8 in steps of 0.2, and the
		// vector keeps pointing to the opposite side.
		for (int i = 0; i < 25; i++) Spawner.SpawnEnemy(new Vector3(-6, i * 0.2f - 2, 0), Quaternion.identity, bullet, true, true);
		Assert.True(Until(() => Turret.currHP < 500, 10, () => Vector3.right));
		// Each impact removes 25 HP, so the total loss is always a multiple of 25.
		Assert.Equal(0, (500 - Turret.currHP) % 25);
		Assert.True(Until(() => GV.GameStatus == tStatus.loose, 20, () => Vector3.right));
		Assert.Equal("DEFEAT", Text("uiLabelComplitedText"));
		// A defeat earns 0 eyes for lives.
		Assert.Equal("0", Text("uiCountEyesLives"));
		Assert.InRange(int.Parse(Text("uiCountEyesEnemies")), 0, 15);
		Assert.False(Active("uiNextLevel"));
		Assert.False(Active("HPBar"));
		Do("click onRestart", "wait 0.1");
		Assert.Equal(tStatus.run, GV.GameStatus);
		Assert.Equal(500, Turret.currHP);
		Assert.Equal("EASY Level 1", Text("uiLVLshower"));
	}

	[Fact]
	public void MidBossAtHalfTimeThenTheBossWhoseDeathWinsTheLevel()
	{
		New();
		Open(4);
		Buy(1, 1, 1, 1);
		Play(4);
		Assert.True(Until(() => GV.GameStatus == tStatus.midboss, 20, Threat));
		// The mid-boss phase begins when the progress bar reads 0.5, to two decimals.
		Assert.Equal(0.5f, Get<UIScrollBar>("uiGameProgress").value, 2);
		Assert.True(Until(() => Active("PreBosses(Clone)"), 3, Threat));
		Assert.Equal("Boss_face_01", Get<UISprite>("uiBossFace").spriteName);
		var mid = Player.Objects.Select(o => o.GetComponent<BossController>()).First(b => b != null);
		Func<Vector3> atMid = () => mid.transform.position.normalized * 3;
		Assert.True(Until(() => mid.bKilled, 30, atMid));
		Vector3 died = mid.transform.position;
		var blasts = Player.Objects.Where(o => o.name == "Explotions(Clone)").ToHashSet();
		int before = blasts.Count;
		// The set gathers distinct explosions within 3 units of where the mid-boss died, until its
		// object is destroyed.
		Assert.True(Until(() => { blasts.UnionWith(Player.Objects.Where(o => o.name == "Explotions(Clone)" && (o.transform.position - died).magnitude < 3)); return mid == null; }, 3, atMid));
		Assert.InRange(blasts.Count - before, 0, 7);
		Assert.True(Until(() => Boss != null, 60, Threat));
		var boss = Boss;
		Assert.Equal("Boss_face_03", Get<UISprite>("uiBossFace").spriteName);
		Assert.Equal("Audio/boss", GV.MainCamera.GetComponent<AudioSource>().clip.name);
		// The boss's HPBar must be the grandparent of its HP sprite.
		Assert.Same(boss.HPBar, boss.HPBarSprite.transform.parent.parent.gameObject);
		Vector3 from = boss.transform.position;
		int listed = Spawner.EnemiesList.Count;
		// The boss adds enemies to the spawner's list and moves while doing so.
		Assert.True(Until(() => Spawner.EnemiesList.Count > listed, 3, () => -boss.transform.position.normalized * 3));
		Assert.NotEqual(from, boss.transform.position);
		Win();
		Assert.Equal("VICTORY", Text("uiLabelComplitedText"));
	}
}

public class AfterTests
{
	[Fact]
	public void TheLastLevelsWinShowsTheEarthSavedWithStarsAndEyesThatAreSaved()
	{
		New();
		Open(9);
		Strong();
		Play(9);
		int eyes = GV.vWeapon.CntEyes;
		Win();
		Assert.Equal("THE EARTH SAVED!", Text("uiLabelComplitedText"));
		Assert.False(Active("uiNextLevel"));
		Assert.True(Get<UIToggle>("uiStar1").value);
		Assert.EndsWith("/" + Spawner.EnemiesList.Count, Text("uiCountEnemies"));
		Assert.Equal($"{Turret.currHP}/{Turret.maxHP}", Text("uiCountLives"));
		// Eyes for lives are 450 times the HP fraction, truncated. For example, 500/500 gives 450
		// and 250/500 gives 225.
		Assert.Equal((int)(450 * Turret.currHP / Turret.maxHP), int.Parse(Text("uiCountEyesLives")));
		int total = int.Parse(Text("uiCountEyesEnemies")) + int.Parse(Text("uiCountEyesLives"));
		Assert.Equal(total.ToString(), Text("uiCountEyesTotal"));
		// The earned total is added to CntEyes and is still there after Restart.
		Assert.Equal(eyes + total, GV.vWeapon.CntEyes);
		Do("click onDonateMenu", "click onHome");
		// Leaving through home after opening the donate menu restores Time.timeScale to 1.
		Assert.Equal(1, Time.timeScale);
		Restart();
		Assert.Equal(eyes + total, GV.vWeapon.CntEyes);
	}

	[Fact]
	public void AWinsHomeOpensTheNextLevelAndNextLevelPlaysIt()
	{
		New();
		Strong();
		Play();
		Win();
		Do("click onHome", "wait 0.1");
		Assert.True(Active("LevelController"));
		Assert.True(Get<lvlctl>("lvl2").sLvlNum.gameObject.activeSelf);
		Play(2);
		Win();
		Do("click uiNextLevel", "wait 0.1");
		Assert.Equal("EASY Level 3", Text("uiLVLshower"));
		// Winning level 2 raises MaxOpenLevel to 3.
		Assert.Equal(3, GV.vSave.MaxOpenLevel);
	}

	[Fact]
	public void PauseStopsTimeAndTheMusicSliderSetsTheVolumeAtOnce()
	{
		New();
		Play();
		Do("click onPause");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0.2f, Get<UIScrollBar>("uiMusic").value);
		float progress = Get<UIScrollBar>("uiGameProgress").value;
		Do("wait 1");
		Assert.Equal(progress, Get<UIScrollBar>("uiGameProgress").value);
		var at = GV.GM.UI1.uiCamera.WorldToScreenPoint(Find("uiMusic").transform.position);
		// Invariant formatting writes a dot decimal whatever the culture. The offset of 50 ×
		// Screen.height / 440 pixels right of the slider centre must move it from its 0.2 default
		// to 0.75.
		Do(FormattableString.Invariant($"tap {at.x + 50 * Screen.height / 440f} {at.y}"));
		Assert.Equal(0.75f, Get<UIScrollBar>("uiMusic").value, 3);
		Assert.Equal(0.75f, GV.MainCamera.GetComponent<AudioSource>().volume, 3);
		Do("click onUnPause");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(tStatus.run, GV.GameStatus);
		Do("click onPause");
		Assert.Equal(0.75f, Get<UIScrollBar>("uiMusic").value, 3);
	}

	[Fact]
	public void DonatingReachesTheStoreWhichAnswersUnpaid()
	{
		New();
		Play();
		Do("click onDonateMenu");
		Assert.Equal(tStatus.pause, GV.GameStatus);
		Do("click onUnDonateMenu");
		Assert.Equal(tStatus.run, GV.GameStatus);
		Assert.False(Active("uiDonateMenu"));
		Do("click onDonateMenu", "click onDoDonate");
		Assert.False(Active("uiDonateMenu"));
		Assert.Equal("Sorry, error!", Text("ThxMenuText1"));
		// With the default market answer the store reports BillingUnavailable, and that code
		// appears in the text.
		Assert.Equal("error with code: " + SoomlaStore.BillingUnavailable, Text("ThxMenuText2"));
		Do("click onUnThxMenu");
		Assert.False(Active("ThxMenu"));
	}

	[Fact]
	public void APaidDonationShowsTheThanksAsTheyAre()
	{
		SoomlaStore.SetMarketAnswersPaid(true);
		try
		{
			New();
			Play();
			Do("click onDonateMenu", "click onDoDonate");
			Assert.Equal("Thank you!", Text("ThxMenuText1"));
		}
		finally { SoomlaStore.SetMarketAnswersPaid(false); }
	}

	[Fact]
	public void AFrozenEnemyStandsStillThenThaws()
	{
		New();
		Buy(5);
		Play();
		var enemy = Spawn(6);
		Func<Vector3> away = () => -enemy.transform.position.normalized * 3;
		Until(() => false, 0.5f, away);
		Do("click Btn 2");
		Until(() => false, 1, away);
		Assert.True(enemy.Frozen);
		Vector3 at = enemy.transform.position;
		Until(() => false, 3, away);
		// A frozen enemy does not move at all for 3 seconds.
		Assert.Equal(at, enemy.transform.position);
		Until(() => false, 2.5f, away);
		Assert.False(enemy.Frozen);
		// Thawing restores the sprite's white tint and lets the enemy move again.
		Assert.Equal(Color.white, enemy.CurrSpriteRen.color);
		Assert.NotEqual(at, enemy.transform.position);
	}
}
