/*
 * Sets up the startup screen, then switches to the first level. Awake turns on variable resolution
 * and derives GUI scale factors from the screen size against a 480x320 baseline. It loads the
 * background texture into MenuBG, stretches it to fill the screen and sizes the loading image.
 * Start then loads Scene1.
 */
using UnityEngine;

// on start, load the first level
[System.Serializable]
public class StartEmptySceneLoadNext : MonoBehaviour
{
	public GUITexture MenuBG;

	public virtual void Awake ()
	{
		Config.IS_VARIABLE_RESOLUTION = true;
		
		// Dynamic resolution
		if (Config.IS_VARIABLE_RESOLUTION) {
			// Scale factors relative to 480x320, so a 960x640 screen gives 2 on both axes.
			Config.GUI_MAGNIFICATION_X = Screen.width/480f;
			Config.GUI_MAGNIFICATION_Y = Screen.height/320f;
			
			LoadGuiTexture (MenuBG, "board_with_pieces_960");
			var bgTexture = MenuBG.guiTexture;
			// pixelInset is a Rect struct, so it is copied, changed and assigned back, or the new
			// size would be lost.
			var inset = bgTexture.pixelInset;
			inset.width = Screen.width;
			bgTexture.pixelInset = inset;
			inset = bgTexture.pixelInset;
			inset.height = Screen.height;
			bgTexture.pixelInset = inset;
			
			// A 256x256 square offset by half its size so it centres on its position; at a scale
			// of 2 this becomes -256, -256, 512, 512.
			Menu.SetGuiTextureXYWH ("GUI Texture - Loading", (int)(-128 * Config.GUI_MAGNIFICATION_X), (int)(-128 * Config.GUI_MAGNIFICATION_Y), (int)(256 * Config.GUI_MAGNIFICATION_X), (int)(256 * Config.GUI_MAGNIFICATION_Y));
		} else if (Config.IS_IPAD) {
			LoadGuiTexture (MenuBG, "board_with_pieces_960");
			var bgTexture = MenuBG.guiTexture;
			var inset = bgTexture.pixelInset;
			inset.width = 1024f;
			bgTexture.pixelInset = inset;
			inset = bgTexture.pixelInset;
			inset.height = 768f;
			bgTexture.pixelInset = inset;
			
			Menu.SetGuiTextureXYWH ("GUI Texture - Loading", -273, -307, 546, 614);
		} else if (Config.IS_IPHONE4) {
			LoadGuiTexture (MenuBG, "board_with_pieces_960");
			
			var bgTexture = MenuBG.guiTexture;
			var inset = bgTexture.pixelInset;
			inset.width = 960f;
			bgTexture.pixelInset = inset;
			inset = bgTexture.pixelInset;
			inset.height = 640f;
			bgTexture.pixelInset = inset;
			
			Menu.SetGuiTextureXYWH ("GUI Texture - Loading", -256, -256, 512, 512);
		} else {
			var bgTexture = MenuBG.guiTexture;
			var inset = bgTexture.pixelInset;
			inset.width = 480f;
			bgTexture.pixelInset = inset;
			inset = bgTexture.pixelInset;
			inset.height = 320f;
			bgTexture.pixelInset = inset;
		}	
	}

	public virtual void Start ()
	{
		Application.LoadLevel ("Scene1");
		Board.Log ("LoadLevel: Scene1");		
	}

	/// <summary>
	/// Only the first GUITexture found on guit or its children is changed, because the loop breaks
	/// after it. Its old texture is destroyed, with asset destruction allowed, before the named
	/// resource is loaded. If no GUITexture is found, nothing happens.
	/// </summary>
	public static void LoadGuiTexture (GUITexture guit, string resource)
	{
		GUITexture tex = null;
		
		foreach (Component guiTex in guit.GetComponentsInChildren(typeof(GUITexture))) 
		{
			tex = (GUITexture)guiTex;
		
			UnityEngine.Object.DestroyImmediate (tex.texture, true);
			tex.texture = (Texture)Resources.Load (resource);
			break;
		}
	}

	public virtual void OnLevelWasLoaded (int level)
	{
	}
}
