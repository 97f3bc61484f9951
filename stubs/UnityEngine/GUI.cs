// Stand-in for the Unity engine: the immediate-mode GUI. It draws nothing; each control is hit-tested against the host's pointer and recorded. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A control drawn in a frame: kind, rectangle on screen (top-left origin), and its text or background texture name.</summary>
	public sealed class DrawnControl
	{
		public string Kind, Text;
		public Rect Rect;
		public override string ToString() => Kind + " " + Rect + " \"" + Text.Replace("\n", "\\n") + "\"";
	}

	public static class GUI
	{
		static GUISkin s;
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static Vector2 offset;
		public static GUISkin skin { get => s ??= new GUISkin { name = "default" }; set => s = value; }
		public static Color color = Color.white;
		public static bool changed;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		/// <summary>Controls drawn under the pointer in the frame it went down; only these can be clicked (Unity's hot control).</summary>
		internal static readonly List<Rect> hot = new List<Rect>();

		/// <summary>Fresh state for each OnGUI call.</summary>
		internal static void Begin()
		{
			s = null; color = Color.white; changed = false; matrix = Matrix4x4.identity;
			groups.Clear(); offset = default;
		}

		static Rect Draw(string kind, Rect r, string text, GUIStyle style = null)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + offset.x, r.y + offset.y)),
				b = matrix.MultiplyPoint3x4(new Vector3(r.x + offset.x + r.width, r.y + offset.y + r.height));
			var sr = new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
			if (string.IsNullOrEmpty(text) && style?.normal.background != null) text = style.normal.background.name;
			Player.drawing.Add(new DrawnControl { Kind = kind, Rect = sr, Text = text ?? "" });
			if (Player.down && sr.Contains(Player.pressAt)) hot.Add(sr);
			return sr;
		}
		/// <summary>True on the frame the pointer is released inside r after being pressed inside it while it was drawn.</summary>
		static bool Clicked(Rect r) => Player.up && hot.Contains(r) && r.Contains(Player.pointer);

		public static bool Button(Rect position, string text) => Button(position, text, null);
		public static bool Button(Rect position, string text, GUIStyle style) => Clicked(Draw("Button", position, text, style)) && (changed = true);
		public static bool Button(Rect position, Texture image) => Button(position, image?.name ?? "", null);

		public static void Label(Rect position, string text) => Draw("Label", position, text);
		public static void Label(Rect position, string text, GUIStyle style) => Draw("Label", position, text, style);

		/// <summary>A row of equal buttons; each is recorded ("ToolbarOn" for the selected one).</summary>
		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			float w = position.width / texts.Length;
			for (int i = 0; i < texts.Length; i++)
				if (Clicked(Draw(i == selected ? "ToolbarOn" : "Toolbar", new Rect(position.x + i * w, position.y, w, position.height), texts[i])) && i != selected)
				{
					changed = true;
					selected = i;
				}
			return selected;
		}

		/// <summary>Follows the pointer while it is held after a press inside.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			var r = Draw("Slider", position, value.ToString("0.###", CultureInfo.InvariantCulture));
			if ((Player.held || Player.up) && hot.Contains(r) && r.width > 0)
			{
				float v = leftValue + Math.Clamp((Player.pointer.x - r.x) / r.width, 0, 1) * (rightValue - leftValue);
				if (v != value) { changed = true; value = v; }
			}
			return value;
		}

		public static string TextField(Rect position, string text, int maxLength) => Field("TextField", position, text, maxLength, text);
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) =>
			Field("PasswordField", position, password, maxLength, new string(maskChar, password?.Length ?? 0));

		/// <summary>A tap focuses the field; typed text goes into the focused one.</summary>
		static string Field(string kind, Rect position, string text, int maxLength, string shown)
		{
			var r = Draw(kind, position, shown);
			if (Clicked(r)) Player.focus = r;
			if (Player.typed != null && Player.focus.Equals(r))
			{
				text = (text ?? "") + Player.typed;
				if (text.Length > maxLength) text = text.Substring(0, maxLength);
				Player.typed = null;
				changed = true;
			}
			return text;
		}

		public static void BeginGroup(Rect position)
		{
			groups.Push(offset);
			offset += new Vector2(position.x, position.y);
		}
		public static void EndGroup() => offset = groups.Pop();
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			groups.Push(offset);
			offset += new Vector2(position.x, position.y) - scrollPosition;
			return scrollPosition;
		}
		public static void EndScrollView() => EndGroup();
	}
}
