/*
 * Helpers for the Menu UI: they switch between 2D and 3D board views and turn the camera to suit
 * the local player's colour, end a game on quit, and place and texture GUITexture and GUIText
 * objects found by name. Texture names are first rewritten into a resolution folder by
 * ChangeResourceDir and registered in a Hashtable against a GUIStyle or Texture2DContainer.
 * SetGuiStyleResources then loads them all, and ClearGuiStyleResources releases them. The chosen
 * timezone sets Config.TIMEZONE_OFFSET, which ConvertTimestampToDateTime adds to timestamps.
 * MatrixBegin and MatrixEnd wrap immediate-mode drawing in a magnification scale that GUILabel
 * offsets.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;

public partial class Menu : MonoBehaviour
{
	public static bool GraphicsModeButtonIsDown()
	{
		// Reads the enabled flag of the button texture named for the mode not currently active, so
		// when in 3D it checks "GUIT - 2D".
		return GameObject.Find("GUIT - " + (GraphicsModeIs3D ? ("2D") : ("3D"))).guiTexture.enabled;
	}
	
	public static void GraphicsModeButtonClicked()
	{
		GraphicsModeIs3D = !GraphicsModeIs3D;
		// The two mode textures are kept opposite, so exactly one of them is shown after the
		// toggle.
		GameObject.Find("GUIT - 3D").guiTexture.enabled = GraphicsModeIs3D;
		GameObject.Find("GUIT - 2D").guiTexture.enabled = !GraphicsModeIs3D;
		PlayerPrefs.SetInt(SETTING_GRAPHICS_MODE, GraphicsModeIs3D ? (1) : (0));
		int viewCode = (0);
		if (Board.BoardMain != null)
		{
			if (GraphicsModeIs3D)
			{
				// A zero result of colour masked with PIECE_WTYPE picks the black-side view; any
				// other result picks the white-side view.
				viewCode = (((Board.BoardMain.colour & Config.PIECE_WTYPE) == 0) ? (Camera2PlayerRotate.BLACK_3D_VIEW) : (Camera2PlayerRotate.WHITE_3D_VIEW));
			}
			else
			{
				viewCode = (((Board.BoardMain.colour & Config.PIECE_WTYPE) == 0) ? (Camera2PlayerRotate.BLACK_2D_VIEW) : (Camera2PlayerRotate.WHITE_2D_VIEW));
			}
		}
		else
		{
			// With no board, the view defaults to the white side in the new mode.
			viewCode = (GraphicsModeIs3D ? (Camera2PlayerRotate.WHITE_3D_VIEW) : (Camera2PlayerRotate.WHITE_2D_VIEW));
		}
		Camera2PlayerRotate.RotateToView(viewCode);
	}
	
	public virtual void QuitGame()
	{
		QuitGame(true);
	}
	
	public virtual void QuitGame(bool logout)
	{
		if (Board.BoardMain != null)
		{
			// The Bluetooth link is dropped before isBluetooth is cleared below; clearing it first
			// would skip the disconnect.
			if (Board.BoardMain.isBluetooth) WiFiBluetooth.Disconnect();
			Board.BoardMain.game = (100);
			Board.BoardMain.networked = (false);
			Board.BoardMain.is2PlayerLocal = (false);
			Board.BoardMain.isBluetooth = (false);
			// Only sets a stop flag for the engine's running search rather than waiting for it to
			// end.
			if (faile.Thinking) faile.StopThinking = (true);
		}
		gameIsActive = (false);
		// Pauses only when no menu page is open, i.e. the game view was showing.
		if (currentPage == Page.None) instance.PauseGame();
		ShowChatMsg(false);
		// The networking page is left in place; every other page goes back to Main.
		if (currentPage != Page.Networking)
		{
			SelectPage((int)Page.Main, true);
			LoadGuiResources(true);
		}
		if (logout)
		{
			GameCenter.StopVoiceChat();
			Networking.Logout();
		}
	}
	
	public virtual void AcceptDraw()
	{
		Board.BoardMain.game = 10;
		Networking.RequestDraw();
	}
	
	public virtual void DeclineDraw()
	{
		Networking.RequestDeclineDraw();
	}
	
	public virtual void GameCenterStartGameCancelled()
	{
		GameCenter.StartGameCancelled();
	}
	
	public virtual void WiFiBluetoothStartGameCancelled()
	{
		WiFiBluetooth.Disconnect();
	}
	
	public static void MatrixBegin()
	{
		if (Config.IS_IPHONE4 || Config.IS_IPAD || Config.IS_VARIABLE_RESOLUTION)
		{
			// Scales GUI drawing by the magnification factors on these device configs; MatrixEnd
			// must follow to reset the scale to 1.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(Config.GUI_MAGNIFICATION_X, Config.GUI_MAGNIFICATION_Y, 1));
		}
	}
	
	public static void MatrixEnd()
	{
		if (Config.IS_IPHONE4 || Config.IS_IPAD || Config.IS_VARIABLE_RESOLUTION)
		{
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(1, 1, 1));
		}
	}
	
	public static void EnableGuiTexture(GUITexture guit, bool enable, bool enableTitle)
	{
        GUITexture result = null;
		// GetComponentsInChildren includes guit's own GUITexture as well as those of its
		// descendants, and each one is set to the same enabled state.
		foreach (Component component in guit.GetComponentsInChildren(typeof(GUITexture)))
		{
            result = (GUITexture) component;
            result.transform.guiTexture.enabled = enable;
		}
    }
	
	public static void LoadGuiTexture(GUITexture guit, string resource)
	{
		GUITexture gt = null;
		// Only the first GUITexture found gets the texture, because the loop breaks after one
		// pass.
		foreach (Component component in guit.GetComponentsInChildren(typeof(GUITexture)))
		{
			gt = (GUITexture) component;
			gt.texture = (Texture) Resources.Load(resource);
			break;
		}
    }
	
	public static bool SetGuiTextureXY(string name, int x, int y)
	{
		GameObject go = GameObject.Find(name);
		bool ret = false;
		if (go != null)
		{
			// pixelInset returns a Rect copy, so each change is written back to the component.
			Rect insetX = go.guiTexture.pixelInset;
			insetX.x = x;
			go.guiTexture.pixelInset = insetX;
			Rect insetY = go.guiTexture.pixelInset;
			insetY.y = y;
			go.guiTexture.pixelInset = insetY;
			ret = (true);
		}
		return ret;
	}
	
	public static bool SetGuiTextureXYWH(string name, int x, int y, int w, int h)
	{
		// Sets position first; the returned flag comes only from the second lookup.
		SetGuiTextureXY(name, x, y);
		GameObject go = GameObject.Find(name);
		bool ret = false;
		if (go != null)
		{
			Rect insetW = go.guiTexture.pixelInset;
			insetW.width = w;
			go.guiTexture.pixelInset = insetW;
			Rect insetH = go.guiTexture.pixelInset;
			insetH.height = h;
			go.guiTexture.pixelInset = insetH;
			ret = (true);
		}
		return ret;
	}
	
	public static bool SetGuiTextXY(string name, int x, int y)
	{
		GameObject go = GameObject.Find(name);
		bool ret = false;
		if (go != null)
		{
			Vector2 offsetX = go.guiText.pixelOffset;
			offsetX.x = x;
			go.guiText.pixelOffset = offsetX;
			Vector2 offsetY = go.guiText.pixelOffset;
			offsetY.y = y;
			go.guiText.pixelOffset = offsetY;
			ret = (true);
		}
		return ret;
	}
	
	public static Rect SetGuiStyle(GUIStyle gs, Rect srcRect)
	{
		if (gs != null)
		{
			gs.fixedWidth = srcRect.width;
    		gs.fixedHeight = srcRect.height;
		}
		return srcRect;
	}
	
	public static Rect SetGuiStyle(GUIStyle gs, string textureName, Rect srcRect)
	{
		if (gs != null)
		{
			gs.fixedWidth = srcRect.width;
    		gs.fixedHeight = srcRect.height;
			gs.normal.background = (Texture2D) Resources.Load(ChangeResourceDir(textureName));
			gs.active.background = (Texture2D) Resources.Load(ChangeResourceDir(textureName) + "_r");
		}
		return srcRect;
	}
	
	public static Rect SetGuiStyle(GUIStyle gs, string textureName, Rect srcRect, Hashtable ht)
	{
		if (gs != null)
		{
			gs.fixedWidth = srcRect.width;
    		gs.fixedHeight = srcRect.height;
			// Hashtable.Add throws on a repeated key, so each rewritten texture name can be
			// registered only once per table.
			ht.Add(ChangeResourceDir(textureName), gs);
		}
		return srcRect;
	}
	
	public static Rect SetTexture2D(Texture2DContainer t, string textureName, Rect srcRect, Hashtable ht)
	{
		if (t != null)
		{
			ht.Add(ChangeResourceDir(textureName), t);
		}
		return srcRect;
	}
	
	public static string ChangeResourceDir(string texturePath)
	{
		// "menu/button" becomes "menu" + ResolutionDir + "/button"; only the first two segments
		// are kept.
		string[] a = texturePath.Split('/');
		if (a.Length > 0)
		{
			texturePath = a[0] + ResolutionDir + "/" + a[1];
		}
		return texturePath;
	}
	
	public static void SetGuiStyleResources(Hashtable hs)
	{
		if (hs != null)
		{
            foreach (DictionaryEntry entry in hs)
			{
          		var resourcePath = entry.Key.ToString();
				Texture2D t = null;
				
				Board.Log("sgsr: " + resourcePath);
				if (entry.Value is GUIStyle)
				{
          			var s = (GUIStyle) entry.Value;
					if (s != null)
					{
          				GUIStyle j = s;
					j.normal.background = (Texture2D) Resources.Load(resourcePath);
					// The pressed (active) state loads the same path with an "_r" suffix.
					j.active.background = (Texture2D) Resources.Load(resourcePath + "_r");
					}
				}
				else if (entry.Value is Texture2DContainer)
				{
					var c = (Texture2DContainer) entry.Value;
					if (c != null)
					{
						c.t = (Texture2D) Resources.Load(resourcePath);
					}
				}
			}
		}
	}
	
	public static void ClearGuiStyleResources(Hashtable hs)
	{
		// On these device configs the textures stay loaded and nothing is cleared.
		if (Config.IS_IPHONE3 || Config.IS_IPHONE4 || Config.IS_IPAD) return;
		if (hs != null)
		{
            foreach (DictionaryEntry entry in hs)
			{
               	if (entry.Value is GUIStyle)
				{
         			var s = (GUIStyle) entry.Value;
					if (s != null)
					{
         				GUIStyle j = s;
						j.normal.background = null;
						j.active.background = null;
					}
				}
				else if (entry.Value is Texture2DContainer)
				{
					Texture2DContainer c = (Texture2DContainer) entry.Value;
					c.t = null;
				}
			}
			// Unloads the textures that the nulled references no longer hold.
			Resources.UnloadUnusedAssets();
		}
	}
	
	public virtual void GUILabel(Rect r, string s)
	{
		GUILabel(r, s, null);
	}
		
	public virtual void GUILabel(Rect r, string s, GUIStyle gs)
	{
		// Divides by the magnification so that, under MatrixBegin's scale, the label lands at the
		// given pixels: with factor 2, x=100 becomes 50 and draws at 100.
		r.x /= Config.GUI_MAGNIFICATION_X;
		r.y /= Config.GUI_MAGNIFICATION_Y;
		r.width /= Config.GUI_MAGNIFICATION_X;
		r.height /= Config.GUI_MAGNIFICATION_Y;
		if (gs == null)
		{
			GUI.Label(r, s);
		}
		else
		{
			GUI.Label(r, s, gs);
		}
	}
	
	public virtual void GetTimezone(string tz)
	{
		tzListEntry = (0);
		for (int a=0; a<tzList.Length; a++)
		{
			// An unknown tz leaves index 0; SetTimezone(0) then applies and saves that entry.
			if (tzList[a] == tz)
			{
				tzListEntry = (a);
				break;
			}
		}
		SetTimezone(0);
	}
	
	public virtual void SetTimezone(int increment)
	{
		tzListEntry += increment;
		// Clamps rather than wraps: -1 becomes 0, and Length becomes Length-1.
		if (tzListEntry < 0)
		{
			tzListEntry = (0);
		}
		if (tzListEntry >= tzList.Length)
		{
			tzListEntry = tzList.Length - 1;
		}
		var match = Regex.Match(tzList[tzListEntry], @"UTC(.)([0-9]{2}):([0-9]{2})");
		Board.Log(tzList[tzListEntry] + ": " + (!match.Success ? (string.Empty) : (match.Groups[1].Value)));
		float offset = (0);
		if (match.Success)
		{
			offset = (Misc.GetIntFromString(match.Groups[2].Value));
			float f = (Misc.GetIntFromString(match.Groups[3].Value));
			// "UTC+05:30" gives 5 + 30/60 = 5.5; "UTC-03:00" gives -3. An entry that does not
			// match gives 0.
			offset += (f/60);
			if (match.Groups[1].Value == "-") offset *= -1;
		}
		Board.Log("Timezone offset: " + offset);
		Config.TIMEZONE_OFFSET = (offset);
		
		PlayerPrefs.SetString(SETTING_TIMEZONE, tzList[tzListEntry]);
	}
	
	public static DateTime ConvertTimestampToDateTime(int ts)
	{
		return Misc.ConvertTimestampToDateTime(ts).AddHours((double)Config.TIMEZONE_OFFSET);
	}
	
	public virtual Font GetFont()
	{
		// Screens 960 pixels wide or more use the double-size skin, matching the 24-point height
		// in GetFontHeight.
		return (Screen.width < 960) ? skin.font : skinX2.font;
	}
	
	public static int GetFontHeight()
	{
		return (Screen.width < 960) ? 12 : 24;
	}
	
	public virtual void Main()
	{
	}
}
