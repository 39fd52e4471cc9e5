using System.Linq;
using Soomla.Store;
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
		var weapons = Player.Objects.Select(o => o.GetComponent<WeaponButton>()).Where(w => w != null).Select(w => w.TypeWeapon);
		Assert.Equal(new[] { tWeapons.shoot, tWeapons.freeze }, weapons);
		Assert.Equal("EASY Level 1", Text("uiLVLshower"));
		Assert.True(Active("uiNewBieStartGame"));
		var music = GV.MainCamera.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("Audio/level", music.clip.name);
		Assert.Equal("danate_1d", StoreInfo.CurrencyPacks.Single().ItemId);
	}

	[Fact]
	public void ATapAimsAndTheTurretTurnsTowardItStepByStep()
	{
		New();
		Play();
		var bg = GV.GM.BG.transform.rotation;
		Do("tap 800 300");
		Assert.Equal(GV.TerrClick.x, GV.GM.AimTr.transform.localPosition.x);
		float angle = Vector3.Angle(Turret.transform.up, GV.TerrClick);
		Assert.InRange(angle, 60, 85);
		Assert.True(Turret.anim[0].parameters["TurnLeft"]);
		Assert.False(Active("uiNewBieStartGame"));
		Do("wait 1");
		Assert.True(Vector3.Angle(Turret.transform.up, GV.TerrClick) < 2);
		Assert.NotEqual(bg, GV.GM.BG.transform.rotation);
	}

	[Fact]
	public void TheShootersUpgradesChooseTheBarrelThatFiresWithTheirDamage()
	{
		New();
		Buy(1, 2);
		Play();
		Assert.Same(Turret.Burrels[1], Turret.CurrBurrel);
		var enemy = Spawn(6);
		Assert.True(Until(() => enemy.currHP < enemy.maxHP, 10, () => enemy.transform.position));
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
		Assert.True(Until(() => Spawner.EnemiesList.Count >= 2, 10));
		var enemy = Spawn(6).transform;
		Do("wait 0.5");
		Vector3 from = enemy.position;
		Do("wait 0.5");
		Assert.NotEqual(from, enemy.position);
		Assert.True(enemy.position.magnitude >= 4);
		Assert.True(Vector3.Angle(enemy.up, -enemy.position) < 5);
		Assert.True(Until(() => Enemies.Any(e => e.isBossMinion), 5));
		var bullet = Enemies.First(e => e.isBossMinion).transform;
		float distance = bullet.position.magnitude;
		Do("wait 0.2");
		Assert.True(bullet.position.magnitude < distance);
		var teleporter = Spawn(3);
		Assert.True(Until(() => !teleporter.EnemyBody.gameObject.activeSelf, 5));
		Vector3 before = teleporter.transform.position;
		Assert.True(Until(() => teleporter.EnemyBody.gameObject.activeSelf, 2));
		Do("wait 0.1");
		Assert.True(Vector3.Distance(before, teleporter.transform.position) > 0.5f);
		Assert.True(Until(() => Enemies.Any(e => e.TypeGift != tGifts.none), 20));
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
		Assert.True(Until(() => shield == null, 10, () => enemy.transform.position));
		Assert.True(Until(() => enemy.currHP < enemy.maxHP, 10, () => enemy.transform.position));
		float fire = enemy.FirePart.emissionRate;
		Assert.True(fire > 0);
		Assert.True(Until(() => enemy.currHP < enemy.maxHP / 2 || enemy.bKilled, 10, () => enemy.transform.position));
		Assert.True(enemy.bKilled || enemy.FirePart.emissionRate > fire);
		Assert.True(Until(() => enemy.bKilled, 10, () => enemy.transform.position));
		Assert.True(Active("Explotions(Clone)"));
		Assert.True(Active("goPreGift(Clone)"));
		Do("wait 0.6");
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
		Assert.Equal(System.Math.Min(500, hp + 250), Turret.currHP);
		Do("click Btn 2");
		Assert.InRange(Turret.currMP, 200, 201);
		Spawner.DoGift(new Vector3(-5, 0, 0), tGifts.energy);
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
		Assert.False(Get<BoxCollider>("Btn", 2).enabled);
		float mp = Turret.currMP;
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
		Do("wait 0.1");
		float hp = enemy.currHP;
		Do("click Btn 2");
		Assert.InRange(Turret.currMP, 0, 1);
		Do("wait 1.5");
		Assert.Equal(hp - 200, enemy.currHP);
	}
}
