using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

	/// <summary>Starts again on the same settings file, as a new process after quit.</summary>
	public static void Restart(params string[] prefs)
	{
		FreshStatics();
		Program.Start(prefs.SelectMany(p => new[] { "--pref", p }).ToArray());
	}

	static List<(FieldInfo field, object value)> fresh;

	/// <summary>The game's static fields as a new process has them: taken before the first start, put back at each.</summary>
	static void FreshStatics()
	{
		fresh ??= typeof(Menu).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, Copy(f.GetValue(null)))).ToList();
		foreach (var (field, value) in fresh) field.SetValue(null, Copy(value));
	}

	static object Copy(object v) => v is ICloneable c && !(v is string) && c.Clone() is var k && k.GetType() == v.GetType() ? k : v;

	public static void Run(params string[] lines)
	{
		foreach (var l in lines) Program.Run(l);
	}

	/// <summary>Taps the centre of one of MainLoop's rectangles, which are in Input's bottom-left origin.</summary>
	public static void Tap(Rect r) => Run(FormattableString.Invariant($"tap {r.x + r.width / 2} {Screen.height - r.y - r.height / 2}"));

	/// <summary>True when the last frame showed the object or control of that name.</summary>
	public static bool Shows(string name) => Player.Dump().Contains("\"" + name + "\"");

	public static DrawnControl Control(string text) => Player.Drawn.FirstOrDefault(c => c.Text == text);

	/// <summary>Taps the centre of the control drawn last frame with that text or background.</summary>
	public static void Press(string text)
	{
		var c = Control(text);
		Assert.True(c != null, "no control " + text + " in:\n" + Player.Dump());
		Run(FormattableString.Invariant($"tap {c.Rect.x + c.Rect.width / 2} {c.Rect.y + c.Rect.height / 2}"));
	}
}
