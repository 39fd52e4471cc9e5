using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start program: plays the engine's part. It registers the scene builders, loads
/// Level_selector, and runs frames for one typed command a line until the input ends or the game
/// quits. An optional argument names the file that keeps the progress.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0) PlayerPrefs.FilePath = args[0];
		Start();
		string line;
		while (!Application.quitting && (line = Console.ReadLine()) != null) Commands.Run(line, Console.Out);
	}

	/// <summary>Loads the first scene and runs its first frame.</summary>
	public static void Start()
	{
		Scenes.Register();
		Player.LoadLevel("Level_selector");
		Player.Frame();
	}
}

public static class Commands
{
	const string Usage = "commands: click NAME [N] | tap X Y | wait S | show";

	/// <summary>click NAME [N], tap X Y, wait S, show; a number that does not read answers with the usage line.</summary>
	public static void Run(string line, TextWriter output)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		try { Run(words, output); }
		catch (Exception e) when (e is FormatException || e is OverflowException) { output.WriteLine(Usage); }
	}

	static void Run(string[] words, TextWriter output)
	{
		switch (words[0])
		{
			case "click" when words.Length > 1:
				int n = words.Length > 2 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 1;
				var target = Player.Objects.Where(o => o.name == words[1]).Skip(n - 1).FirstOrDefault();
				if (target == null) { output.WriteLine($"no active object {words[1]} {n}"); return; }
				UICamera.hoveredObject = target;
				UICamera.Click(target);
				Frame();
				break;
			case "tap" when words.Length > 2:
				Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
				Input.mouseHeld = Input.mouseUp = true;
				UICamera.Tap(Input.mousePosition);
				Frame();
				break;
			case "wait" when words.Length > 1:
				Player.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				Show(output);
				break;
			default:
				output.WriteLine(Usage);
				break;
		}
	}

	/// <summary>The command's frame; while a frame loads a scene, one more runs, so the scene has started before it is shown.</summary>
	static void Frame()
	{
		bool loaded = Player.Frame();
		UICamera.hoveredObject = null;
		Input.mouseHeld = Input.mouseUp = false;
		while (loaded) loaded = Player.Frame();
	}

	/// <summary>Every active widget with its text, sprite, toggle or bar value; every active sprite with its screen position.</summary>
	public static void Show(TextWriter output)
	{
		var uiCamera = Player.Objects.Select(o => o.GetComponent<UICamera>()).FirstOrDefault(c => c != null)?.GetComponent<Camera>();
		foreach (var go in Player.Objects.ToList())
		{
			var parts = go.Describe();
			if (parts == "") continue;
			string at = go.GetComponent<Collider>() != null && uiCamera != null ? " at " + Pixel(uiCamera, go.transform.position) : "";
			output.WriteLine(go.name + parts + at);
		}
		var cam = Camera.main;
		if (cam == null) return;
		foreach (var go in Player.Objects.ToList())
			if (go.GetComponent<SpriteRenderer>() is SpriteRenderer r && r.enabled)
				output.WriteLine("sprite " + go.name + " at " + Pixel(cam, go.transform.position));
	}

	static string Describe(this GameObject go)
	{
		string s = "";
		if (go.GetComponent<UILabel>() is UILabel l && l.enabled) s += $" text \"{l.text}\"";
		if (go.GetComponent<UISprite>() is UISprite sp && sp.enabled) s += $" sprite {sp.spriteName}" + (sp.fillAmount < 1 ? $" fill {sp.fillAmount:0.00}" : "");
		if (go.GetComponent<UIWidget>() is UIWidget w && w.enabled && !w.color.Equals(Color.white))
			s += " color " + (w.color.Equals(Color.red) ? "red" : w.color.Equals(Color.green) ? "green" : w.color.ToString());
		if (go.GetComponent<UIToggle>() is UIToggle t) s += t.value ? " on" : " off";
		if (go.GetComponent<UIProgressBar>() is UIProgressBar b) s += $" value {b.value:0.00}";
		if (s == "" && go.GetComponent<UIEventListener>() != null) s = " button";
		return s;
	}

	static string Pixel(Camera cam, Vector3 p)
	{
		var s = cam.WorldToScreenPoint(p);
		return $"{s.x:0} {s.y:0}";
	}
}
