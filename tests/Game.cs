using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the start program does: its scenes, its typed commands, a save of its own.</summary>
static class Game
{
	public static readonly StringWriter Out = new StringWriter();

	/// <summary>A first run: an empty save, the selector loaded.</summary>
	public static void New()
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Restart();
	}

	/// <summary>The program started again: nothing kept in memory, the save file read anew.</summary>
	public static void Restart()
	{
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
		Player.OnError = e => ExceptionDispatchInfo.Throw(e);
		GV.vSave = new Save_c();
		GV.vWeapon = new Save_Weapon_c();
		GV.NeedUpgrade = false;
		Time.timeScale = 1;
		Program.Start();
	}

	/// <summary>A save with the levels up to max open, then a restart.</summary>
	public static void Open(int max)
	{
		GV.vSave.MaxOpenLevel = max;
		GV.Save();
		Restart();
	}

	public static void Do(params string[] lines)
	{
		foreach (var line in lines) Commands.Run(line, Out);
	}

	public static GameObject Find(string name, int n = 1) => Player.Objects.Where(o => o.name == name).Skip(n - 1).FirstOrDefault();
	public static T Get<T>(string name, int n = 1) where T : class => Find(name, n)?.GetComponent<T>();
	public static string Text(string name) => Get<UILabel>(name).text;
	public static bool Active(string name) => Find(name) != null;
	public static int Count(string name) => Player.Objects.Count(o => o.name == name);

	/// <summary>Eyes to spend, then the shop's Nth buttons bought in turn.</summary>
	public static void Buy(params int[] buttons)
	{
		GV.vWeapon.CntEyes = 10000;
		Do("click onUpgradeClick");
		foreach (int b in buttons) Do($"click Btn {b}", "click uiPreviewUpgBtn");
		Do("click onUpgradeClose");
	}

	/// <summary>The shooter bought up to its top level: a bullet kills a boss.</summary>
	public static void Strong() => Buy(1, 1, 1, 1, 1);

	/// <summary>Clicks an open level and waits for its first frames.</summary>
	public static void Play(int level = 1)
	{
		Do($"click lvl{level}", "wait 0.1");
		Assert.Equal(tStatus.run, GV.GameStatus);
	}

	public static TurretControl Turret => GV.GM.TurretC;
	public static SpawnController Spawner => GV.GM.Spawner;
	public static EnemyController[] Enemies => Player.Objects.Select(o => o.GetComponent<EnemyController>()).Where(e => e != null && !e.bKilled).ToArray();
	public static BossController Boss => Player.Objects.Select(o => o.GetComponent<BossController>()).FirstOrDefault(b => b != null && !b.bMidBosss && !b.bKilled);

	public static EnemyController Spawn(int prototype) =>
		Spawner.SpawnEnemy(Spawner.SpawnPoinsBG[0].transform.position, Quaternion.identity, Spawner.PreEnemys[prototype], false).GetComponent<EnemyController>();

	/// <summary>Taps where a point of the world is on the screen.</summary>
	public static void TapAt(Vector3 world)
	{
		var s = GV.MainCamera.WorldToScreenPoint(world);
		Do(FormattableString.Invariant($"tap {s.x} {s.y}"));
	}

	/// <summary>Frames until the condition holds, at most the given seconds of game time; each frame taps where aim says.</summary>
	public static bool Until(Func<bool> done, float seconds = 60, Func<Vector3> aim = null)
	{
		for (float t = 0; t < seconds && !done(); t += Time.fixedDeltaTime)
		{
			if (aim == null) Player.Frame(); else TapAt(aim());
		}
		return done();
	}

	static Vector3 lastBoss;

	/// <summary>The nearest enemy coming close, else where the boss will be when a bullet gets there, else the nearest enemy; as a tap near the turret, clear of the UI.</summary>
	public static Vector3 Threat()
	{
		var near = Enemies.OrderBy(e => e.transform.position.magnitude).FirstOrDefault();
		Vector3 aim = near != null ? near.transform.position : Vector3.up;
		Vector3 at = Boss != null ? Boss.transform.position : Vector3.zero, lead = (at - lastBoss) / Time.fixedDeltaTime;
		lastBoss = at;
		if (Boss != null && (near == null || near.transform.position.magnitude > 4)) aim = at + lead * (at.magnitude / 20 + 0.1f);
		return aim.normalized * 3;
	}

	/// <summary>Plays the level out, defending the turret, until the main boss dies.</summary>
	public static void Win()
	{
		Assert.True(Until(() => GV.GameStatus == tStatus.win, 300, Threat), $"status {GV.GameStatus} at {Time.time}, boss HP {Boss?.currHP}");
	}
}
