/*
 * Each scene is a builder method stored in Player.Scenes under its name. Player.LoadLevel destroys
 * the old objects and runs the builder while Player.building is set, so no Awake runs until the
 * root objects are activated afterwards. Every object comes from Obj, which parents it, places it
 * and sets whether it is active. Widget and Button build on Obj, adding one component, or a
 * collider, a UIButton and a click handler. LevelSelector and Level01 fill the controllers' public
 * fields with the objects they make, and Level01 passes its GameManager, SpawnController and
 * BillingController on to LevelUI for the interface.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds the two scenes the game loads, as the editor's scene files would hold them: every object
/// and reference that the scripts read, templates inactive, no art (blank placeholders).
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// These keys are the names that Player.LoadLevel looks up, and the start program loads
		// this one first; a name with no entry throws KeyNotFoundException there.
		Player.Scenes["Level_selector"] = LevelSelector;
		Player.Scenes["Level_01"] = Level01;
	}

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// The local position is set after the parent because the parent setter keeps the world
		// position. x and y are therefore offsets from the parent: Btn at (0, 0) sits on its
		// weapon button.
		go.transform.localPosition = new Vector3(x, y, 0);
		// Active state is set last, so an object made inactive keeps its whole subtree out of
		// activeInHierarchy, and with it out of Player.Objects.
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Each widget gets an object of its own, named after the field it fills.
	/// </summary>
	static T Widget<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component =>
		Obj(name, parent, x, y).AddComponent<T>();

	/// <summary>A clickable object: a collider the size of its widget, a UIButton, and its handler.</summary>
	static GameObject Button(string name, Transform parent, float x, float y, Action onClick = null, int width = 100, int height = 40)
	{
		var go = Obj(name, parent, x, y);
		// The default size is 100 by 40, with a depth of 1, in the parent's units; under the UI
		// root one unit is one pixel.
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		go.AddComponent<UIButton>();
		// The listener's argument is discarded so that a handler taking no arguments can be used;
		// a null onClick leaves the button with only its collider and UIButton.
		if (onClick != null) UIEventListener.Get(go).onClick += _ => onClick();
		return go;
	}

	/// <summary>The UI root with its camera: one unit a pixel, far from the game world.</summary>
	static GameObject UIRoot(out Transform resizeGui, out Camera uiCamera)
	{
		// The root sits at x 10000, so its colliders and camera stay clear of the game world
		// around the origin.
		var root = Obj("UI Root", null, 10000, 0);
		root.AddComponent<UIRoot>();
		var cam = Obj("uiCamera", root.transform);
		cam.transform.localPosition = new Vector3(0, 0, -10);
		uiCamera = cam.AddComponent<Camera>();
		// With Screen.height at 600 this gives 300, a view 600 units tall shown on 600 pixels,
		// which is one unit a pixel.
		uiCamera.orthographicSize = Screen.height / 2f;
		cam.AddComponent<UICamera>();
		resizeGui = Obj("ResizeGui", root.transform).transform;
		return root;
	}

	/// <summary>An inactive weapon button template: its clickable child is Btn.</summary>
	static WeaponButton WeaponButtonTemplate(string name, Transform parent)
	{
		// The template starts inactive at (-300, -200), and its children are inactive through it;
		// Btn is made without a handler.
		var w = Obj(name, parent, -300, -200, false).AddComponent<WeaponButton>();
		w.cBG = Widget<UISprite>("cBG", w.transform);
		w.cImageWeapon = Widget<UISprite>("cImageWeapon", w.transform);
		w.Btn = Button("Btn", w.transform, 0, 0);
		return w;
	}

	static void LevelSelector()
	{
		// The level selector needs only the ResizeGui transform, so the UI camera is discarded.
		var root = UIRoot(out Transform gui, out _);
		var lc = Obj("LevelController").AddComponent<LevelController>();
		lc.uiRoot1 = root;
		lc.ResizeGui = gui;
		lc.LG = Obj("LG").AddComponent<LangController>();
		var border = Widget<UIWidget>("Border", gui, -180, 150);
		border.gameObject.tag = "Border";

		// The level button template is inactive and sits on Border. It gets a 100-by-100 collider
		// directly rather than through Button, so it has no UIButton.
		var pre = Obj("PreLvlBtn", gui, -180, 150, false);
		pre.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		var lvl = pre.AddComponent<lvlctl>();
		lvl.LvlCloser = Widget<UISprite>("LvlCloser", pre.transform);
		lvl.LvlCloser.spriteName = "lock";
		lvl.sLvlNum = Widget<UISprite>("sLvlNum", pre.transform);
		// There are three star toggles, in order Star1 to Star3.
		lvl.Stars = new[] { Widget<UIToggle>("Star1", pre.transform), Widget<UIToggle>("Star2", pre.transform), Widget<UIToggle>("Star3", pre.transform) };
		// The handler is attached as a method group, so onLvLClick takes the listener's argument
		// itself, unlike the no-argument actions that Button wraps.
		UIEventListener.Get(pre).onClick += lc.onLvLClick;
		lc.PreLvlBtn = pre;

		Button("onUpgradeClick", gui, 300, 150, lc.onUpgradeClick);
		Button("onRestart", gui, 300, 50, lc.onRestart);
		Button("onExit", gui, 300, -50, lc.onExit);

		var menu = Obj("uiUpgradeMenu", gui);
		var up = menu.AddComponent<UpgradesController>();
		lc.uiUpgradeMenu = menu;
		up.CntEyes = Widget<UILabel>("CntEyes", menu.transform, 0, 200);
		// The weapon button template is reused for upgrades, with a level label and a lock image
		// added; the lock starts hidden.
		var w = WeaponButtonTemplate("PreUpgradeButton", menu.transform);
		w.cLvl = Widget<UILabel>("cLvl", w.transform, 0, -30);
		w.cLockImg = Widget<UISprite>("cLockImg", w.transform);
		w.cLockImg.spriteName = "lock";
		w.cLockImg.gameObject.SetActive(false);
		up.PreUpgradeButton = w.gameObject;
		up.uiPreview = Obj("uiPreview", menu.transform, 250, 0);
		var preview = up.uiPreview.transform;
		up.uiPreviewSprite = Widget<UISprite>("uiPreviewSprite", preview);
		up.uiPreviewName = Widget<UILabel>("uiPreviewName", preview, 0, 60);
		up.uiPreviewComent = Widget<UILabel>("uiPreviewComent", preview, 0, -60);
		up.uiPreviewCost = Widget<UILabel>("uiPreviewCost", preview, 0, -100);
		up.uiPreviewLock = Obj("uiPreviewLock", preview);
		// The upgrade button inside the preview calls the UpgradesController rather than the
		// LevelController.
		up.uiPreviewUpgBtn = Button("uiPreviewUpgBtn", preview, 0, -150, up.OnUpgradeBtn);
		Button("onUpgradeClose", menu.transform, 400, 200, lc.onUpgradeClose);
	}

	static ParticleSystem Particle(string name, Transform parent, bool playOnAwake, float duration = 1, float speed = 5)
	{
		var p = Obj(name, parent).AddComponent<ParticleSystem>();
		p.playOnAwake = playOnAwake;
		p.duration = duration;
		p.startSpeed = speed;
		return p;
	}

	/// <summary>An inactive one-shot effect that removes itself once played.</summary>
	static GameObject Effect(string name, float duration, float speed)
	{
		// The effect has no parent and plays on awake. It is made inactive afterwards, so it only
		// plays on the copies that get activated.
		var p = Particle(name, null, true, duration, speed);
		p.gameObject.AddComponent<Renderer>();
		p.gameObject.AddComponent<DestroyParticle>();
		p.gameObject.SetActive(false);
		return p.gameObject;
	}

	static GameObject Wave(tWeapons type)
	{
		// Every area wave shares these settings (1.5 s, speed 10) and differs only in its TypeAOE.
		var go = Effect("PreAOEs", 1.5f, 10);
		go.AddComponent<PartController>().TypeAOE = type;
		return go;
	}

	static GameObject Bullet(tBulletType type)
	{
		var go = Obj("PreBullet", null, 0, 0, false);
		go.layer = LayerMask.NameToLayer("Bullet");
		go.AddComponent<BulletController>().TypeBullet = type;
		// The bullet has a very light rigidbody and a 0.2-radius trigger sphere, on the layer
		// named Bullet.
		go.AddComponent<Rigidbody>().mass = 0.002f;
		var c = go.AddComponent<SphereCollider>();
		c.radius = 0.2f;
		c.isTrigger = true;
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	/// <summary>An inactive enemy template: its collider on a child on layer Enemy.</summary>
	static EnemyController Enemy(string name, float maxHP, float speed, float radius, GameObject bullet)
	{
		var e = Obj(name, null, 0, 0, false).AddComponent<EnemyController>();
		e.maxHP = maxHP;
		e.SpeedEnemy = speed;
		e.PreEnemyBullet = bullet;
		// The sprite is on the EnemyBody child and the hit collider is on a separate Collider
		// child, so the two can be changed separately.
		e.EnemyBody = Obj("EnemyBody", e.transform).transform;
		e.CurrSpriteRen = e.EnemyBody.gameObject.AddComponent<SpriteRenderer>();
		var col = Obj("Collider", e.transform);
		col.layer = LayerMask.NameToLayer("Enemy");
		var c = col.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = true;
		e.FirePart = Particle("FirePart", e.transform, false);
		// With an emission rate of 0, the fire effect emits nothing until the rate is raised.
		e.FirePart.emissionRate = 0;
		return e;
	}

	static GameObject Shield(string layer, float radius)
	{
		// The object is named after the layer it goes on, so the names passed in must be defined
		// layers.
		var go = Obj(layer, null, 0, 0, false);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<ShieldController>();
		var c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = true;
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static BossController Boss(int lvl, GameObject minion)
	{
		var b = Obj("PreBosses", null, 0, 0, false).AddComponent<BossController>();
		b.gameObject.layer = LayerMask.NameToLayer("Boss");
		var c = b.gameObject.AddComponent<BoxCollider>();
		// The boss's own 3-by-3 trigger box is on the Boss layer, and an Animator sits beside it.
		c.size = new Vector3(3, 3, 1);
		c.isTrigger = true;
		b.gameObject.AddComponent<Animator>();
		b.LvlBoss = lvl;
		b.SpeedBoss = 0.2f;
		b.BossBody = Obj("BossBody", b.transform).transform;
		b.BossBody.gameObject.AddComponent<SpriteRenderer>();
		b.TeleportPart = Particle("TeleportPart", b.transform, false);
		b.BossMinions = new[] { minion };
		// There is a single minion and a single spawn point, 1.5 units below the boss.
		b.MinionSpawn = new[] { Obj("MinionSpawn", b.transform, 0, -1.5f).transform };
		b.BossMinionsSpawn = Obj("BossMinionsSpawn", b.transform).transform;
		return b;
	}

	static void Level01()
	{
		var gm = Obj("GameManager").AddComponent<GameManager>();
		var cam = Obj("StartCam");
		// The MainCamera tag lets Camera.main find this camera; Commands.Show uses it for sprite
		// positions.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		gm.StartCam = cam.AddComponent<Camera>();
		// An orthographic size of 8 shows 16 world units vertically.
		gm.StartCam.orthographicSize = 8;
		cam.AddComponent<AudioSource>();
		// Index 0 holds the level loop and index 1 the boss loop; a clip that does not load leaves
		// a null in its slot.
		gm.AudioLoops = new[] { Resources.Load<AudioClip>("Audio/level"), Resources.Load<AudioClip>("Audio/boss") };
		// The two explosion templates are separate objects with the same name and settings.
		gm.Explotions = new[] { Effect("Explotions", 1, 0), Effect("Explotions", 1, 0) };
		gm.AimTr = Obj("AimTr");
		gm.InitGameTime = 30;
		gm.LG = Obj("LG").AddComponent<LangController>();
		var billing = Obj("BillingController").AddComponent<BillingController>();

		var bg = Obj("BG");
		bg.transform.position = new Vector3(0, 0, 1);
		// The background collider is 80 by 60 and thin, at z 1 behind the turret.
		bg.AddComponent<BoxCollider>().size = new Vector3(80, 60, 0.1f);
		gm.BG = bg.AddComponent<BGController>();

		var turret = Obj("TurretC");
		gm.TurretC = turret.AddComponent<TurretControl>();
		var tc = turret.AddComponent<SphereCollider>();
		tc.radius = 1;
		tc.isTrigger = true;
		tc.gameObject.AddComponent<SpriteRenderer>();
		gm.TurretC.HPBar = Obj("HPBar", turret.transform, 0, -1.5f);
		GameObject shot = Bullet(tBulletType.bullet), splash = Bullet(tBulletType.splash);
		gm.TurretC.Burrels = new BurrelControl[4];
		gm.TurretC.anim = new Animator[4];
		// Four barrels are made and only the first is active. Barrels 0 to 2 shoot the plain
		// bullet from 1, 2 and 3 spawn points; barrel 3 shoots splash from 1.
		for (int n = 0; n < 4; n++)
		{
			var barrel = Obj("Burrels", turret.transform, 0, 0, n == 0).AddComponent<BurrelControl>();
			gm.TurretC.anim[n] = barrel.gameObject.AddComponent<Animator>();
			barrel.PreBullet = n < 3 ? shot : splash;
			int points = n < 3 ? n + 1 : 1;
			barrel.BulletSpawnPoints = new Transform[points];
			for (int i = 0; i < points; i++)
			{
				// Spawn points are spread 0.4 apart and centred, 1.2 units ahead. With 3 points, i
				// gives (0-1)*0.4 = -0.4, then 0, then 0.4; with 2 points, -0.2 and 0.2.
				var sp = Obj("BulletSpawnPoints", barrel.transform, (i - (points - 1) / 2f) * 0.4f, 1.2f).transform;
				sp.localRotation = Quaternion.Euler(0, 0, -90);
				barrel.BulletSpawnPoints[i] = sp;
			}
			gm.TurretC.Burrels[n] = barrel;
		}
		// The current barrel is barrel 0, the only one built active.
		gm.TurretC.CurrBurrel = gm.TurretC.Burrels[0];
		// Slot 0 is left null, so the first weapon has no wave; slot 1 is freeze and slot 2 is
		// ebabax.
		gm.TurretC.PreAOEs = new[] { null, Wave(tWeapons.freeze), Wave(tWeapons.ebabax) };

		var sc = Obj("Spawner").AddComponent<SpawnController>();
		gm.Spawner = sc;
		sc.EnemiesParent = Obj("EnemiesParent").transform;
		sc.SpawnPoinsBG = new[] { Obj("SpawnPoinsBG", null, -6, 6), Obj("SpawnPoinsBG", null, 6, 6) };
		// The two shield templates go on layers Shields and Bouncer, each with a 1.2 radius.
		sc.Shields = new[] { Shield("Shields", 1.2f), Shield("Bouncer", 1.2f) };
		// The enemy bullet is itself an enemy template: 25 HP, speed 0.5, radius 0.3, and no
		// bullet of its own.
		var enemyBullet = Enemy("PreEnemyBullet", 25, 0.5f, 0.3f, null).gameObject;
		sc.PreEnemys = new GameObject[7];
		for (int i = 0; i < 7; i++)
		{
			// maxHP rises by 50 per index, from 100 for i = 0 to 400 for i = 6.
			var e = Enemy("PreEnemys", 100 + 50 * i, 0.1f, 0.5f, enemyBullet);
			if (i == 2 || i == 4)
			{
				// Enemy 2 uses shield 0 (Shields) and enemy 4 uses shield 1 (Bouncer), each placed
				// at its own ShieldSP child.
				e.ShieldIndex = i == 2 ? 0 : 1;
				e.ShieldSP = Obj("ShieldSP", e.transform).transform;
			}
			if (i == 3)
			{
				e.Teleporter = true;
				e.TeleportPart = Particle("TeleportPart", e.transform, false);
			}
			sc.PreEnemys[i] = e.gameObject;
		}
		sc.PreBosses = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The bosses are levels 1 to 3; only the second teleports, and each one's minion is
			// the enemy bullet template.
			var b = Boss(i + 1, enemyBullet);
			b.Teleporter = i == 1;
			sc.PreBosses[i] = b.gameObject;
		}
		var bar = Obj("PreHPBossBar", null, 0, 0, false);
		Obj("Back", bar.transform).AddComponent<SpriteRenderer>();
		// The fill sprite hangs under a Pivot child, apart from the Back sprite.
		Obj("Fill", Obj("Pivot", bar.transform).transform).AddComponent<SpriteRenderer>();
		sc.PreHPBossBar = bar;
		var gift = Obj("goPreGift", null, 0, 0, false);
		gift.layer = LayerMask.NameToLayer("Gifts");
		gift.AddComponent<BoxCollider>().isTrigger = true;
		var gc = gift.AddComponent<GiftController>();
		gc.spGift = gift.AddComponent<SpriteRenderer>();
		sc.goPreGift = gift;

		LevelUI(gm, sc, billing);
	}

	static void LevelUI(GameManager gm, SpawnController sc, BillingController billing)
	{
		var root = UIRoot(out Transform gui, out Camera uiCamera);
		var ui = root.AddComponent<UIManager>();
		gm.UI1 = ui;
		gm.ResizeGui = gui;
		ui.uiCamera = uiCamera;
		// SpBoss is made under the GUI but stored on the spawner, which is why LevelUI takes the
		// SpawnController.
		sc.SpBoss = Obj("SpBoss", gui, 0, 200).transform;
		ui.uiGameProgress = Widget<UIScrollBar>("uiGameProgress", gui, 0, 210);
		ui.uiHeroHP = Widget<UIProgressBar>("uiHeroHP", gui, -300, 210);
		ui.uiHeroMP = Widget<UIProgressBar>("uiHeroMP", gui, -300, 180);
		// Each HP and MP label sits at the same position as its bar, on top of it.
		ui.uiHP = Widget<UILabel>("uiHP", gui, -300, 210);
		ui.uiMP = Widget<UILabel>("uiMP", gui, -300, 180);
		ui.uiBossFace = Widget<UISprite>("uiBossFace", gui, 300, 210);
		ui.uiLVLshower = Widget<UILabel>("uiLVLshower", gui, 0, 180);
		ui.uiNewBieStartGame = Obj("uiNewBieStartGame", gui);
		ui.PreWeaponButton = WeaponButtonTemplate("PreWeaponButton", gui).gameObject;
		var w = ui.PreWeaponButton.GetComponent<WeaponButton>();
		// The weapon button template is moved to the bottom right, from where WeaponButtonTemplate
		// put it.
		w.transform.localPosition = new Vector3(300, -180, 0);
		w.cCosts = Widget<UILabel>("cCosts", w.transform, 0, 30);
		w.cAuto = Obj("cAuto", w.transform);
		// The reloader starts inactive and shares the template's Btn object.
		var reload = Obj("cReloader", w.transform, 0, 0, false).AddComponent<ReloadController>();
		reload.Btn = w.Btn;
		reload.ReloadSprite = reload.gameObject.AddComponent<UISprite>();
		w.cReloader = reload.gameObject;
		Button("onPause", gui, 330, 150, ui.onPause);
		ui.uiDonateBtn = Button("onDonateMenu", gui, 330, 100, ui.onDonateMenu);

		ui.uiPauseMenu = Obj("uiPauseMenu", gui);
		var pause = ui.uiPauseMenu.transform;
		// The music control is a button calling onChangeMusic with a scroll bar on the same
		// object; the sound control at 440 has no handler.
		ui.uiMusic = Button("uiMusic", pause, 0, 50, ui.onChangeMusic, 200, 30).AddComponent<UIScrollBar>();
		ui.uiSound = Button("uiSound", pause, 0, 0, null, 200, 30).AddComponent<UIScrollBar>();
		Button("onUnPause", pause, 0, -60, ui.onUnPause);

		ui.uiDonateMenu = Obj("uiDonateMenu", gui);
		// The donate button calls the BillingController, the only handler here that is not on the
		// UIManager.
		Button("onDoDonate", ui.uiDonateMenu.transform, 0, 0, billing.onDoDonate);
		Button("onUnDonateMenu", ui.uiDonateMenu.transform, 0, -60, ui.onUnDonateMenu);
		ui.ThxMenu = Obj("ThxMenu", gui);
		ui.ThxMenuText1 = Widget<UILabel>("ThxMenuText1", ui.ThxMenu.transform, 0, 40);
		ui.ThxMenuText1.text = "Thank you!";
		ui.ThxMenuText2 = Widget<UILabel>("ThxMenuText2", ui.ThxMenu.transform, 0, 0);
		ui.ThxMenuText2.text = "Your support keeps the game going.";
		Button("onUnThxMenu", ui.ThxMenu.transform, 0, -60, ui.onUnThxMenu);

		ui.uiGameOver = Obj("uiGameOver", gui);
		var over = ui.uiGameOver.transform;
		ui.uiLabelComplitedText = Widget<UILabel>("uiLabelComplitedText", over, 0, 150);
		ui.uiLabelComplited = Obj("uiLabelComplited", over, 0, 120);
		ui.uiStar1 = Widget<UIToggle>("uiStar1", over, -60, 90);
		ui.uiStar2 = Widget<UIToggle>("uiStar2", over, 0, 90);
		ui.uiStar3 = Widget<UIToggle>("uiStar3", over, 60, 90);
		ui.uiCountEnemies = Widget<UILabel>("uiCountEnemies", over, -60, 40);
		ui.uiCountEyesEnemies = Widget<UILabel>("uiCountEyesEnemies", over, 60, 40);
		ui.uiCountLives = Widget<UILabel>("uiCountLives", over, -60, 0);
		ui.uiCountEyesLives = Widget<UILabel>("uiCountEyesLives", over, 60, 0);
		ui.uiCountEyesTotal = Widget<UILabel>("uiCountEyesTotal", over, 60, -40);
		ui.uiNewBie = Obj("uiNewBie", over, 0, -80);
		Button("onHome", over, -150, -120, ui.onHome);
		Button("onUpgrade", over, -50, -120, ui.onUpgrade);
		Button("onRestart", over, 50, -120, ui.onRestart);
		// Only the next-level button is stored, out of the four game-over buttons.
		ui.uiNextLevel = Button("uiNextLevel", over, 150, -120, ui.onNextLevel);
	}
}
