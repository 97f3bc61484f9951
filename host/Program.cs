using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part. Sets the --pref settings, builds the start scene, runs the
/// first frames, then plays the commands read from standard input (see README).
/// </summary>
public static class Program
{
	static readonly CultureInfo CI = CultureInfo.InvariantCulture;

	public static void Main(string[] args)
	{
		Start(args);
		string line;
		while (!Player.QuitRequested && (line = Console.ReadLine()) != null) Run(line.Trim());
		Player.Quit();
		Environment.Exit(0);
	}

	/// <summary>Sets the --pref settings, builds the start scene and runs the first frames.</summary>
	public static void Start(string[] args)
	{
		Player.Reset();
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--config")
			{
				// Config's build switches (e.g. GAME_DEBUG_BLUETOOTH_MENU=1), set as the developer sets them in Config.cs.
				var kv = args[++i].Split('=', 2);
				typeof(Config).GetField(kv[0]).SetValue(null, int.Parse(kv[1], CI));
			}
			else if (args[i] == "--pref")
			{
				var kv = args[++i].Split('=', 2);
				string k = kv[0], v = kv.Length > 1 ? kv[1] : "";
				if (int.TryParse(v, NumberStyles.Integer, CI, out var n)) PlayerPrefs.SetInt(k, n);
				else if (float.TryParse(v, NumberStyles.Float, CI, out var f)) PlayerPrefs.SetFloat(k, f);
				else PlayerPrefs.SetString(k, v);
			}
		Scenes.Start();
		Frames(3);
	}

	/// <summary>One command line; tests drive the game through it as a person does.</summary>
	public static void Run(string line)
	{
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return;
		string rest = line.Substring(a[0].Length).Trim();
		float[] n = a.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CI, out var f) ? f : float.NaN).ToArray();
		float cx = Screen.width / 2f, cy = Screen.height / 2f;
		switch (a[0])
		{
			case "frames": Frames((int)n[0]); break;
			case "wait":
				float end = Time.time + n[0];
				for (int k = 0; Time.time < end - 1e-4f && k < n[0] * 6000; k++) Frames(1);
				break;
			case "tap" when n.Length == 2 && !float.IsNaN(n[0]) && !float.IsNaN(n[1]):
				Tap(n[0], n[1]);
				break;
			case "tap":
				Player.RaycastTarget = rest;
				Tap(cx, cy);
				Player.RaycastTarget = null;
				break;
			case "drag":
				Player.PointerDown(n[0], n[1]);
				Frames(1);
				for (int k = 1; k <= 10; k++) { Player.PointerMove(n[0] + (n[2] - n[0]) * k / 10, n[1] + (n[3] - n[1]) * k / 10); Frames(1); }
				Player.PointerUp(n[2], n[3]);
				Frames(2);
				break;
			case "pinch":
				for (int k = 0; k <= 5; k++)
				{
					float h = (100 + n[0] * k / 5) / 2, d = k == 0 ? 0 : n[0] / 10;
					Player.SetTouches(
						new Touch { position = new Vector2(cx - h, cy), deltaPosition = new Vector2(-d, 0) },
						new Touch { position = new Vector2(cx + h, cy), deltaPosition = new Vector2(d, 0) });
					Frames(1);
				}
				Player.SetTouches();
				Frames(1);
				break;
			case "type": Player.TypeText(rest); Frames(2); break;
			case "screen": Console.Write(Player.Dump()); break;
			case "quit": Player.QuitRequested = true; break;
			default: Console.WriteLine("Unknown command: " + line); break;
		}
	}

	/// <summary>Press, frames between, release: the game sees down, then up; one more frame shows the result.</summary>
	static void Tap(float x, float y)
	{
		Player.PointerDown(x, y);
		Frames(2);
		Player.PointerUp(x, y);
		Frames(2);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Player.QuitRequested; i++) Player.RunFrame();
	}
}
