using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, each time on a settings file of its own, and drives it with the
/// host's commands.
/// </summary>
public static class Game
{
	public static void Start(params string[] prefs)
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
		Restart(prefs);
	}

	/// <summary>Starts again on the same settings file, as after quit.</summary>
	public static void Restart(params string[] prefs)
	{
		Program.Start(prefs.SelectMany(p => new[] { "--pref", p }).ToArray());
	}

	public static void Run(params string[] lines)
	{
		foreach (var l in lines) Program.Run(l);
	}

	public static DrawnControl Control(string text) => Player.Drawn.FirstOrDefault(c => c.Text == text);

	/// <summary>Taps the centre of the control drawn last frame with that text or background.</summary>
	public static void Press(string text)
	{
		var c = Control(text);
		Assert.True(c != null, "no control " + text + " in:\n" + Player.Dump());
		Run(FormattableString.Invariant($"tap {c.Rect.x + c.Rect.width / 2} {c.Rect.y + c.Rect.height / 2}"));
	}
}
