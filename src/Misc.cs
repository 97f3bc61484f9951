using System;
using UnityEngine;

/// <summary>
/// Small helpers: character codes, piece-type bits, integers from text, times and text layout.
/// </summary>
[System.Serializable]
public class Misc
{
	public static char CHR(int c)
	{
		return (char)c;
	}

	public static int ORD(char c)
	{
		return (int)c;
	}

	/// <summary>
	/// A piece type without its colour bits.
	/// </summary>
	public static int NEUTRAL(int type)
	{
		return type & 0xf8;
	}

	/// <summary>
	/// The colour bits of a piece type: PIECE_WTYPE, PIECE_BTYPE or 0 for an empty square.
	/// </summary>
	public static int COLOUR(int type)
	{
		return type & (Config.PIECE_WTYPE | Config.PIECE_BTYPE);
	}

	public static bool ISWHITE(int type)
	{
		return (type & Config.PIECE_WTYPE) != 0;
	}

	public static int XOR(int a, int b)
	{
		return a ^ b;
	}

	/// <summary>
	/// Modulo that stays positive for a negative a.
	/// </summary>
	public static int MOD(int a, int b)
	{
		return ((a % b) + b) % b;
	}

	/// <summary>
	/// The integer at the start of s (after spaces, with an optional sign); 0 when there is none.
	/// </summary>
	public static int GetIntFromString(string s)
	{
		if (s == null) return 0;
		s = s.Trim();
		int i = (s.Length > 0 && (s[0] == '-' || s[0] == '+')) ? 1 : 0;
		while (i < s.Length && char.IsDigit(s[i])) i++;
		int v;
		return int.TryParse(s.Substring(0, i), out v) ? v : 0;
	}

	public static string Base64Encode(string s)
	{
		return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s ?? string.Empty));
	}

	public static void InitRandomSeed()
	{
		UnityEngine.Random.seed = Environment.TickCount ^ Environment.ProcessId;
	}

	/// <summary>
	/// A Unix timestamp (seconds) as a UTC DateTime.
	/// </summary>
	public static DateTime ConvertTimestampToDateTime(int ts)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ts);
	}

	/// <summary>
	/// Wraps the text of t at spaces so that no line is wider than width, and returns the area
	/// that the wrapped text takes. Glyphs are taken as six tenths of the font height wide.
	/// </summary>
	public static Rect FormatGuiTextArea(GUIText t, int width)
	{
		float charWidth = Menu.GetFontHeight() * 0.6f;
		int perLine = Math.Max(1, (int)(width * Config.GUI_MAGNIFICATION_X / charWidth));
		string result = string.Empty;
		int lines = 0;
		foreach (string paragraph in t.text.Split('\n')) {
			string line = string.Empty;
			foreach (string word in paragraph.Split(' ')) {
				if (line.Length > 0 && line.Length + 1 + word.Length > perLine) {
					result += line + "\n";
					lines++;
					line = word;
				} else {
					line = (line.Length > 0) ? line + " " + word : word;
				}
			}
			result += line + "\n";
			lines++;
		}
		t.text = result.Substring(0, result.Length - 1);
		int longest = 0;
		foreach (string l in t.text.Split('\n')) longest = Math.Max(longest, l.Length);
		return new Rect(0, 0, longest * charWidth, lines * (Menu.GetFontHeight() + 4 * Config.GUI_MAGNIFICATION_Y));
	}
}
