// Stand-in for the Unity engine: time, screen, input, application, log, resources, settings file, web requests and coroutine waits. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Game time: each frame is 1/60 s times timeScale.</summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1;
	}

	/// <summary>480 x 320 unless the environment variable SCREEN_SIZE says WxH.</summary>
	public static class Screen
	{
		static int[] s;
		internal static void Reset() => s = null;
		static int[] S => s ??= (Environment.GetEnvironmentVariable("SCREEN_SIZE") ?? "").Split('x') is var p && p.Length == 2
			&& int.TryParse(p[0], out var w) && int.TryParse(p[1], out var h) ? new[] { w, h } : new[] { 480, 320 };
		public static int width => S[0];
		public static int height => S[1];
	}

	public struct Touch
	{
		public Vector2 position, deltaPosition;
	}

	/// <summary>The input the host gives through Player: one pointer (mouse button 0) and, during a pinch, touches.</summary>
	public static class Input
	{
		public static Vector3 mousePosition => new Vector3(Player.pointer.x, Screen.height - Player.pointer.y, 0);
		public static bool GetMouseButtonDown(int button) => button == 0 && Player.down;
		public static bool GetMouseButtonUp(int button) => button == 0 && Player.up;
		public static int touchCount => Player.touches.Length;
		public static Touch GetTouch(int index) => Player.touches[index];
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static int targetFrameRate;
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		/// <summary>The scene is replaced at the end of this frame through Player.LevelLoader.</summary>
		public static void LoadLevel(string name) => Player.pendingLevel = name;
		public static void Quit() => Player.QuitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Resources
	{
		/// <summary>There is no art: a blank texture named by the path.</summary>
		public static Object Load(string path) => new Texture2D { name = path };
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Settings kept in a text file (PLAYERPREFS_FILE, else PlayerPrefs.txt in the working folder).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> d;
		static bool dirty;
		static string loaded;
		static readonly CultureInfo CI = CultureInfo.InvariantCulture;
		static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p != "" ? p : "PlayerPrefs.txt";
		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });
		internal static void Reload() => d = null;

		static Dictionary<string, object> D
		{
			get
			{
				if (d != null) return d;
				d = new Dictionary<string, object>();
				loaded = Path;
				if (File.Exists(loaded))
					foreach (var l in File.ReadAllLines(loaded).Select(l => l.Split('\t')).Where(l => l.Length == 3))
					{
						string k = Unesc(l[1]), v = Unesc(l[2]);
						d[k] = l[0] == "i" ? int.Parse(v, CI) : l[0] == "f" ? float.Parse(v, CI) : v;
					}
				return d;
			}
		}
		static void Put(string key, object v) { D[key] = v; dirty = true; }

		public static void SetInt(string key, int value) => Put(key, value);
		public static void SetFloat(string key, float value) => Put(key, value);
		public static void SetString(string key, string value) => Put(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) =>
			D.TryGetValue(key, out var v) && (v is int i || v is string s && int.TryParse(s, NumberStyles.Integer, CI, out i)) ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) =>
			!D.TryGetValue(key, out var v) ? defaultValue : v is float f ? f : v is int i ? i
			: v is string s && float.TryParse(s, NumberStyles.Float, CI, out f) ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) ? Convert.ToString(v, CI) : defaultValue;
		public static void DeleteKey(string key) { if (D.Remove(key)) dirty = true; }

		/// <summary>Writes the file they were read from (the player also does so after every frame that changed a setting).</summary>
		public static void Save()
		{
			if (!dirty || d == null) return;
			dirty = false;
			File.WriteAllLines(loaded, d.Select(e => (e.Value is int ? "i" : e.Value is float ? "f" : "s") + "\t" + Esc(e.Key) + "\t"
				+ Esc(e.Value is float f ? f.ToString("R", CI) : Convert.ToString(e.Value, CI))));
		}
	}

	public class YieldInstruction { }

	/// <summary>Resumes its coroutine once this much game time has passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal System.Collections.IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal float until;
		internal int stepped;
		internal bool done;
	}

	/// <summary>A real HTTP GET in the background; a coroutine that yields it resumes when it is done.</summary>
	public sealed class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;

		public WWW(string url)
		{
			task = Task.Run(async () => {
				try
				{
					using var r = await http.GetAsync(url);
					text = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
			});
		}

		/// <summary>Blocks until done, so a run does not depend on how fast the network is.</summary>
		internal bool Wait() { task.Wait(TimeSpan.FromSeconds(35)); return isDone; }

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}
}
