// Stand-in for the Unity engine: the player loop that the start program (host) drives frame by frame. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scene: each frame Start (once), FixedUpdate, Update, coroutines, then OnGUI with this frame's input.
	/// </summary>
	public static class Player
	{
		/// <summary>Raised at the start of every frame.</summary>
		public static event Action BeforeFrame;
		/// <summary>Builds the named scene; Application.LoadLevel calls it at the end of the frame, after the old scene is gone.</summary>
		public static Action<string> LevelLoader;
		public static bool QuitRequested;
		/// <summary>Scene object names for script fields that the loader fills (field name to object name); others are named after the field.</summary>
		public static readonly Dictionary<string, string> FieldObjects = new Dictionary<string, string>();
		/// <summary>The object the next raycasts hit (the host's "tap NAME"); null hits nothing.</summary>
		public static string RaycastTarget;
		/// <summary>The GUI controls drawn in the last frame.</summary>
		public static List<DrawnControl> Drawn { get; private set; } = new List<DrawnControl>();
		/// <summary>Exceptions thrown by game code since the last Reset (each also printed).</summary>
		public static readonly List<string> Errors = new List<string>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> scripts = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static List<DrawnControl> drawing = new List<DrawnControl>();
		internal static string pendingLevel, typed;
		internal static Vector2 pointer, pressAt;
		internal static bool held, down, up;
		internal static Touch[] touches = new Touch[0];
		internal static Rect focus;
		static double time;

		/// <summary>An empty scene at time 0 with no input and no records; settings are read again from their file.</summary>
		public static void Reset()
		{
			Clear();
			Drawn = new List<DrawnControl>();
			Errors.Clear();
			time = 0; Time.time = Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
			pointer = pressAt = default; held = down = up = false; touches = new Touch[0];
			typed = pendingLevel = RaycastTarget = null; focus = default; TouchScreenKeyboard.open = null; QuitRequested = false;
			PlayerPrefs.Save(); PlayerPrefs.Reload(); Screen.Reset();
		}

		static void Clear()
		{
			foreach (var c in scripts.ToArray()) if (Runs(c)) Call(c, "OnDisable");
			foreach (var o in objects) o.destroyed = true;
			objects.Clear(); scripts.Clear(); coroutines.Clear();
		}

		public static void PointerDown(float x, float y) { pointer = pressAt = new Vector2(x, y); held = down = true; GUI.hot.Clear(); }
		public static void PointerMove(float x, float y) => pointer = new Vector2(x, y);
		public static void PointerUp(float x, float y) { pointer = new Vector2(x, y); held = false; up = true; }
		/// <summary>The touches seen from the next frame on (none outside a pinch).</summary>
		public static void SetTouches(params Touch[] t) => touches = t ?? new Touch[0];
		/// <summary>A line typed and submitted: into the open on-screen keyboard, else in the next frame into the focused text field.</summary>
		public static void TypeText(string text)
		{
			var k = TouchScreenKeyboard.open;
			if (k == null) { typed = text; return; }
			k.text += text;
			k.done = true;
			k.active = false;
		}

		public static void RunFrame()
		{
			try { BeforeFrame?.Invoke(); }
			catch (Exception e) { Error(e); }
			Time.frameCount++;
			Time.deltaTime = Time.timeScale / 60f;
			time += Time.deltaTime;
			Time.time = (float)time;
			foreach (var c in scripts.ToArray()) if (!c.started && Runs(c)) { c.started = true; Call(c, "Start"); }
			foreach (var c in scripts.ToArray()) if (c.started && Runs(c)) Call(c, "FixedUpdate");
			foreach (var c in scripts.ToArray()) if (c.started && Runs(c)) Call(c, "Update");
			for (bool again = true; again;)
			{
				again = false;
				foreach (var co in coroutines.ToArray())
					if (!co.done && co.stepped != Time.frameCount && Ready(co)) { co.stepped = Time.frameCount; Step(co); again = true; }
			}
			drawing = new List<DrawnControl>();
			foreach (var c in scripts.ToArray()) if (c.started && Runs(c)) { GUI.Begin(); Call(c, "OnGUI"); }
			Drawn = drawing;
			down = up = false;
			typed = null;
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(c => c.IsDead);
			if (pendingLevel != null)
			{
				var n = pendingLevel;
				pendingLevel = null;
				Clear();
				LevelLoader?.Invoke(n);
			}
			PlayerPrefs.Save();
		}

		/// <summary>OnApplicationQuit, then OnDisable, on every component.</summary>
		public static void Quit()
		{
			foreach (var c in scripts.ToArray()) if (!c.IsDead) Call(c, "OnApplicationQuit");
			foreach (var c in scripts.ToArray()) if (Runs(c)) Call(c, "OnDisable");
			PlayerPrefs.Save();
		}

		/// <summary>What the last frame showed: GUI controls, enabled GUITextures and GUITexts, enabled renderers and cameras with world positions.</summary>
		public static string Dump()
		{
			var sb = new StringBuilder();
			foreach (var d in Drawn) sb.AppendLine(d.ToString());
			foreach (var c in Live().Where(c => c.gameObject.active))
				if (c is GUITexture t && t.enabled) sb.AppendLine("GUITexture \"" + c.name + "\" \"" + t.texture?.name + "\"");
				else if (c is GUIText x && x.enabled) sb.AppendLine("GUIText \"" + c.name + "\" \"" + x.text?.Replace("\n", "\\n") + "\"");
				else if (c is Renderer r && r.enabled) sb.AppendLine("Renderer \"" + c.name + "\" " + c.transform.position);
				else if (c is Camera m && m.enabled) sb.AppendLine("Camera \"" + c.name + "\" " + c.transform.position);
			return sb.ToString();
		}

		internal static IEnumerable<Component> Live() => objects.Where(o => !o.destroyed).SelectMany(o => o.comps).ToList();
		static bool Runs(Component c) => !c.IsDead && c.gameObject.active && ((Behaviour)c).enabled;

		/// <summary>A new script: its loader-filled fields were set; now Awake.</summary>
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			scripts.Add(c);
			c.awoken = true;
			Call(c, "Awake");
		}

		/// <summary>Fills null public fields as Unity's scene loader would: engine objects get blank placeholders, serializable classes new instances.</summary>
		internal static void Fill(Component c)
		{
			var engine = typeof(Object).Assembly;
			if (c.GetType().Assembly == engine) return;
			foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || f.GetValue(c) != null) continue;
				Type t = f.FieldType, e = t.IsArray ? t.GetElementType() : t;
				bool eng = typeof(Object).IsAssignableFrom(e) && e.Assembly == engine;
				bool ser = e.IsClass && !typeof(Object).IsAssignableFrom(e) && e.IsDefined(typeof(SerializableAttribute), false) && e != typeof(string)
					&& (e.Assembly == engine || e.Assembly == c.GetType().Assembly) && e.GetConstructor(Type.EmptyTypes) != null;
				object v = t == typeof(string) ? "" : t.IsArray ? (eng || ser ? Array.CreateInstance(e, 0) : null)
					: eng ? Blank(t, FieldObjects.TryGetValue(f.Name, out var n) ? n : f.Name) : ser ? Activator.CreateInstance(t) : null;
				if (v != null) f.SetValue(c, v);
			}
		}
		static object Blank(Type t, string name)
		{
			if (t == typeof(GameObject)) return GameObject.Find(name);
			if (typeof(Component).IsAssignableFrom(t)) return GameObject.Find(name).GetComponent(t);
			var o = (Object)Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t);
			o.name = name;
			return o;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = owner, stepped = Time.frameCount };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		static bool Ready(Coroutine c)
		{
			if (c.owner.IsDead || !c.owner.gameObject.active) { Finish(c); return false; }
			return c.wait is WaitForSeconds ? Time.time >= c.until : c.wait is WWW w ? w.Wait() : !(c.wait is Coroutine o) || o.done;
		}
		static void Step(Coroutine c)
		{
			try
			{
				if (c.routine.MoveNext())
				{
					c.wait = c.routine.Current;
					if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e) { Error(e); }
			Finish(c);
		}
		static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

		/// <summary>Calls the named method (public or not, no parameter or one) of a script; false when it has none.</summary>
		internal static bool Call(object target, string name, object arg = null)
		{
			var key = (target.GetType(), name, arg != null);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var k = key.Item1; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
					m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1)
						.OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
				methods[key] = m;
			}
			if (m == null) return false;
			try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Error(e.InnerException); }
			catch (Exception e) { Error(e); }
			return true;
		}

		internal static void Error(Exception e)
		{
			Errors.Add(e.ToString());
			Log(e.ToString());
		}
		internal static void Log(string s) => Console.WriteLine(s);
	}
}
