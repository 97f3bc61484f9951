/*
 * Start prepares the menu scene for play. It clears the in-game overlays, restores saved settings
 * from PlayerPrefs and chooses a resolution branch. On larger screens that branch sets the GUI
 * magnification factors and sizes the background. It then repositions every named GUI texture and
 * text by scaling base offsets, and sets their ease positions. After the branch, it scales the
 * chat width and stores touch rectangles on MainLoop from the same factors, then pauses and loads
 * any preempted game. Every position reads Config.GUI_MAGNIFICATION_X/Y, so those factors must be
 * set before any layout line runs.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class Menu : MonoBehaviour
{
	/// <summary>
	/// Runs once when Unity starts this component. Everything below runs in one frame, so no
	/// overlay is drawn before the layout is finished.
	/// </summary>
	public virtual void Start()
	{
		// The start, middle and end of Start are logged with timestamps, which shows how long the
		// layout and the preempted-game load take.
		Board.Log("menu: start: " + DateTime.Now);
		// One local is reused for each EaseObjectOnAndOffScreen lookup below. Each lookup replaces
		// the value before it is tested.
		EaseObjectOnAndOffScreen ease = null;

		// The menu always opens on the main page. A time scale of 1 makes time-driven updates run
		// at normal speed, whatever value it held before.
		currentPage = Page.Main;
		Time.timeScale = 1;
		// The FPS label is active when any of the three debug flags is nonzero. The object must
		// exist in the scene, because GameObject.Find returns null for a missing name.
		GameObject.Find("GUI Text - FPS").active = Config.GAME_DEBUG != 0 || Config.GAME_DEBUG_AI != 0 || Config.GAME_DEBUG_FPS != 0;

		// Every move, thinking, pause/undo-down, continue, win, check and opponent-info element
		// starts disabled, so the menu opens with no in-game overlay on screen.
		MenuMoveYou.enabled = false;
		MenuMoveThem.enabled = false;

		MenuMoveBlack.enabled = false;
		MenuMoveWhite.enabled = false;

		MenuThinking.enabled = false;

		MenuPauseDown.enabled = false;
		MenuUndoDown.enabled = false;

		MenuContinue.enabled = false;

		MenuWinYou.enabled = false;
		MenuWinThem.enabled = false;

		MenuWinBlack.enabled = false;
		MenuWinWhite.enabled = false;

		MenuWinStalemate.enabled = false;

		MenuInGameCheck.enabled = false;

		MenuInGameOpponentInfo.enabled = false;

		// The talk overlay is hidden here. The chat preference is read before ShowChat(false), so
		// a missing key counts as chat enabled, since its default is 1.
		ShowTalk(false);
		GlobalChatEnabled = PlayerPrefs.GetInt(SETTING_CHAT_MODE, 1) == 1;
		ShowChat(false);

		// No piece is selected, and the promotion, dialog and achievement overlays are closed, so
		// no game-time UI survives into the menu.
		ShowSelectedPiece(null);
		ShowPromotion(false);
		ShowDialog(false, string.Empty, false, false, false, null, null);
		
		ShowAchievementMsg(false, string.Empty);

		// Each setting is loaded into both its current field and its ...Last field, so the two
		// start out equal.
		gameColoursInt = gameColoursIntLast = PlayerPrefs.GetInt(SETTING_BOARD_COLOUR, 0);
		pieceColours = pieceColoursLast = PlayerPrefs.GetInt(SETTING_PIECE_COLOUR, 0);

		// An AI level that was never saved defaults to 0.2.
		aiLevel = aiLevelLast = PlayerPrefs.GetFloat(SETTING_AI_LEVEL, 0.2f);

		// Booleans are stored as the ints 1 or 0. A missing key defaults to 1, so sound and music
		// start on.
		soundOn = this.soundOnLast = PlayerPrefs.GetInt(SETTING_SOUND_ON, 1) == 1;
		musicOn = this.musicOnLast = PlayerPrefs.GetInt(SETTING_MUSIC_ON, 1) == 1;

		chessTime = PlayerPrefs.GetInt(SETTING_CHESS_TIME, 6);

		// The saved timezone string, or TIMEZONE_DEFAULT when none is stored, is handed to
		// GetTimezone.
		string pbsTimezoneCurrent = PlayerPrefs.GetString(SETTING_TIMEZONE, TIMEZONE_DEFAULT);
		GetTimezone(pbsTimezoneCurrent);

		// Graphics mode 1 means 3D and is the default. ShowGraphicsMode applies the loaded choice
		// at once.
		GraphicsModeIs3D = PlayerPrefs.GetInt(SETTING_GRAPHICS_MODE, 1) == 1;
		ShowGraphicsMode(GraphicsModeIs3D);

		Board.Log("ipad=" + Config.IS_IPAD + ", iph4=" + Config.IS_IPHONE4 + ", var=" + Config.IS_VARIABLE_RESOLUTION + ", width: " + Screen.width + ", height: " + Screen.height);
		// "_66" is kept for iPad and iPhone 4. It becomes empty for variable resolution and "_33"
		// for the small-screen branch.
		ResolutionDir = "_66";

		// The variable-resolution test comes first, so a device flagged as both variable and iPad
		// takes the variable branch.
		if (Config.IS_IPAD || Config.IS_IPHONE4 || Config.IS_VARIABLE_RESOLUTION)
		{
			if (Config.IS_VARIABLE_RESOLUTION)
			{
				ResolutionDir = string.Empty;
				// The layout is authored for 480x320, and the factors map it to the real screen.
				// For example, 1920x1080 gives X = 4 and Y = 3.375.
				Config.GUI_MAGNIFICATION_X = Screen.width / 480f;
				Config.GUI_MAGNIFICATION_Y = Screen.height / 320f;
				autoRotate = PlayerPrefs.GetInt(SETTING_AUTO_ROTATE, 0) != 0;
				// pixelInset is a Rect struct, so each edit copies it, changes one field and
				// assigns it back. Without that assignment the background keeps its old size.
				LoadGuiTexture(MenuBG, "board_with_pieces_960");
				Rect inset = MenuBG.guiTexture.pixelInset;
				inset.width = Screen.width;
				MenuBG.guiTexture.pixelInset = inset;
				inset = MenuBG.guiTexture.pixelInset;
				inset.height = Screen.height;
				MenuBG.guiTexture.pixelInset = inset;
			}
			else if (Config.IS_IPAD)
			{
				// These factors equal 1024/480 and 768/320, matching the 1024x768 background size
				// set below.
				Config.GUI_MAGNIFICATION_X = 2.1333334f;
				Config.GUI_MAGNIFICATION_Y = 2.4f;
				// Only this branch defaults auto-rotate to on when no preference is saved.
				autoRotate = PlayerPrefs.GetInt(SETTING_AUTO_ROTATE, 1) != 0;
				LoadGuiTexture(MenuBG, "board_with_pieces_960");
				Rect inset = MenuBG.guiTexture.pixelInset;
				inset.width = 1024;
				MenuBG.guiTexture.pixelInset = inset;
				inset = MenuBG.guiTexture.pixelInset;
				inset.height = 768;
				MenuBG.guiTexture.pixelInset = inset;
			}
			else
			{
				// Both factors are 2, which maps 480x320 onto the 960x640 background set below.
				Config.IPHONE4_X2 = 2;
				Config.GUI_MAGNIFICATION_X = Config.GUI_MAGNIFICATION_Y = 2;
				autoRotate = PlayerPrefs.GetInt(SETTING_AUTO_ROTATE, 0) != 0;
				LoadGuiTexture(MenuBG, "board_with_pieces_960");
				Rect inset = MenuBG.guiTexture.pixelInset;
				inset.width = 960;
				MenuBG.guiTexture.pixelInset = inset;
				inset = MenuBG.guiTexture.pixelInset;
				inset.height = 640;
				MenuBG.guiTexture.pixelInset = inset;
			}

			// Each rectangle is a base offset and size times the factor. Screen.width / 2 is
			// integer division, and the float total is then truncated. For a 960x640 screen with
			// factor 2, this gives x = 480 - 320 = 160, y = 320 - 64 = 256, width 606 and height
			// 88.
			SetGuiTextureXYWH("GUI Texture - Click to Continue", (int)(Screen.width / 2 - 160 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 32 * Config.GUI_MAGNIFICATION_Y), (int)(303 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			// All four move indicators share the same y and height. Only their x offset, and the
			// width of "You", differ.
			SetGuiTextureXYWH("GUI Texture - Move Indicator Black", (int)(-75 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 32 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Move Indicator Them", (int)(-96 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 32 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Move Indicator White", (int)(-71 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 32 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Move Indicator You", (int)(-85 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 32 * Config.GUI_MAGNIFICATION_Y), (int)(303 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			// The six piece labels sit 50 base units below the top edge. Only their x offsets
			// differ.
			SetGuiTextureXYWH("GUI Texture - P - Bishop", (int)(-135 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - P - King", (int)(-155 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - P - Knight", (int)(-129 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - P - Pawn", (int)(-152 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - P - Queen", (int)(-139 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - P - Rook", (int)(-149 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextureXYWH("GUI Texture - Thinking", (int)(-95 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			// The up and down pause images share one rectangle, so toggling them swaps the image
			// in place.
			SetGuiTextureXYWH("GUI Texture - Pause", (int)(Screen.width - 48 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(50 * Config.GUI_MAGNIFICATION_X), (int)(50 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Pause Down", (int)(Screen.width - 48 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y), (int)(50 * Config.GUI_MAGNIFICATION_X), (int)(50 * Config.GUI_MAGNIFICATION_Y));

			// The promotion background and piece images are placed relative to the screen's
			// horizontal centre.
			SetGuiTextureXYWH("GUI Texture - Promo - BG", (int)(Screen.width / 2 - 149 * Config.GUI_MAGNIFICATION_X), (int)(-32 * Config.GUI_MAGNIFICATION_Y), (int)(512 * Config.GUI_MAGNIFICATION_X), (int)(128 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextureXYWH("GUI Texture - Promo - Bishop", (int)(Screen.width / 2 + 18 * Config.GUI_MAGNIFICATION_X), (int)(7 * Config.GUI_MAGNIFICATION_Y), (int)(32 * Config.GUI_MAGNIFICATION_X), (int)(64 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Promo - Knight", (int)(Screen.width / 2 - 44 * Config.GUI_MAGNIFICATION_X), (int)(4 * Config.GUI_MAGNIFICATION_Y), (int)(40 * Config.GUI_MAGNIFICATION_X), (int)(64 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Promo - Queen", (int)(Screen.width / 2 + 68 * Config.GUI_MAGNIFICATION_X), (int)(6 * Config.GUI_MAGNIFICATION_Y), (int)(32 * Config.GUI_MAGNIFICATION_X), (int)(76 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Promo - Rook", (int)(Screen.width / 2 - 100 * Config.GUI_MAGNIFICATION_X), (int)(0 * Config.GUI_MAGNIFICATION_Y), (int)(32 * Config.GUI_MAGNIFICATION_X), (int)(64 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Promo - Title", (int)(Screen.width / 2 - 225 * Config.GUI_MAGNIFICATION_X), (int)(80 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			// All five result banners share the same y, 8 base units below the vertical centre.
			// Only their x offsets differ.
			SetGuiTextureXYWH("GUI Texture - Win Black", (int)(Screen.width / 2 - 146 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 8 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Win Stalemate", (int)(Screen.width / 2 - 153 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 8 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Win Them", (int)(Screen.width / 2 - 157 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 8 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Win White", (int)(Screen.width / 2 - 144 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 8 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUI Texture - Win You", (int)(Screen.width / 2 - 161 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height / 2 - 8 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextureXYWH("GUIT - Check", (int)(-134 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 70 * Config.GUI_MAGNIFICATION_Y), (int)(252 * Config.GUI_MAGNIFICATION_X), (int)(44 * Config.GUI_MAGNIFICATION_Y));

			// Text objects are only moved, not resized. Their font comes from GetFont so it
			// matches the chosen resolution set.
			SetGuiTextXY("GUIT - Opponent Info", (int)(4 * Config.GUI_MAGNIFICATION_X), (int)(Screen.height - 60 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Opponent Info").guiText.font = GetFont();
			

			// The Undo images use the same numbers as MainLoop.UndoButtonRect below. If one is
			// changed, the other must be changed too, or the touch area and the picture drift
			// apart.
			SetGuiTextureXYWH("GUIT - Undo", (int)(2 * Config.GUI_MAGNIFICATION_X), (int)(2 * Config.GUI_MAGNIFICATION_Y), (int)(39 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - Undo Down", (int)(2 * Config.GUI_MAGNIFICATION_X), (int)(2 * Config.GUI_MAGNIFICATION_Y), (int)(39 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));

			// These match MainLoop.TalkButtonRect, with 5 base units of top offset and a 38x31
			// size.
			SetGuiTextureXYWH("GUIT - Talk On", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(5 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(31 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - Talk Off", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(5 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(31 * Config.GUI_MAGNIFICATION_Y));

			// The chat toggle is at base y 85 and the keyboard button at 45, the same values as
			// MainLoop.ChatButtonRect and ChatKeyboardButtonRect.
			SetGuiTextureXYWH("GUIT - Chat On", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(85 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - Chat Off", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(85 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextureXYWH("GUIT - Chat Keyboard", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(45 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - Chat Keyboard Down", (int)(Screen.width - 43 * Config.GUI_MAGNIFICATION_X), (int)(45 * Config.GUI_MAGNIFICATION_Y), (int)(38 * Config.GUI_MAGNIFICATION_X), (int)(38 * Config.GUI_MAGNIFICATION_Y));

			// The chat panel is placed at its shown position but starts disabled. Its base y of
			// -20 is the second y passed to its ease after the branch.
			SetGuiTextureXYWH("GUIT - Chat", (int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(-20 * Config.GUI_MAGNIFICATION_Y), (int)(697 * Config.GUI_MAGNIFICATION_X), (int)(140 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Chat").guiTexture.enabled = false;

			// The chat text starts hidden at base y 108, the same as the second y given to its
			// ease below.
			SetGuiTextXY("GUIT - Chat Text", (int)(-173 * Config.GUI_MAGNIFICATION_X), (int)(108 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Chat Text").guiText.enabled = false;
			GameObject.Find("GUIT - Chat Text").guiText.font = GetFont();

			// Both chat-close images start hidden at base y 94, which matches the second y of the
			// chat-close ease below.
			SetGuiTextureXYWH("GUIT - Chat Close", (int)(-190 * Config.GUI_MAGNIFICATION_X), (int)(94 * Config.GUI_MAGNIFICATION_Y), (int)(16 * Config.GUI_MAGNIFICATION_X), (int)(16 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Chat Close").guiTexture.enabled = false;
			SetGuiTextureXYWH("GUIT - Chat Close Down", (int)(-190 * Config.GUI_MAGNIFICATION_X), (int)(94 * Config.GUI_MAGNIFICATION_Y), (int)(16 * Config.GUI_MAGNIFICATION_X), (int)(16 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled = false;

			// The 2D and 3D toggles overlap, and their rectangle matches
			// MainLoop.GraphicsModeButtonRect.
			SetGuiTextureXYWH("GUIT - 2D", (int)(Screen.width - 38 * Config.GUI_MAGNIFICATION_X), (int)(222 * Config.GUI_MAGNIFICATION_Y), (int)(35 * Config.GUI_MAGNIFICATION_X), (int)(35 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - 3D", (int)(Screen.width - 38 * Config.GUI_MAGNIFICATION_X), (int)(222 * Config.GUI_MAGNIFICATION_Y), (int)(35 * Config.GUI_MAGNIFICATION_X), (int)(35 * Config.GUI_MAGNIFICATION_Y));

			// The message-box background and its Yes, No and OK images, each with its down state
			// sharing the same rectangle, are laid out together with the dialog text font.
			SetGuiTextureXYWH("GUIT - MsgBox", (int)(-145 * Config.GUI_MAGNIFICATION_X), (int)(-96 * Config.GUI_MAGNIFICATION_Y), (int)(512 * Config.GUI_MAGNIFICATION_X), (int)(150 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextureXYWH("GUIT - Yes", (int)(-100 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(32 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - Yes Down", (int)(-100 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(32 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - No", (int)(22 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(32 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - No Down", (int)(22 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(32 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - OK", (int)(-39 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(40 * Config.GUI_MAGNIFICATION_Y));
			SetGuiTextureXYWH("GUIT - OK Down", (int)(-39 * Config.GUI_MAGNIFICATION_X), (int)(-45 * Config.GUI_MAGNIFICATION_Y), (int)(64 * Config.GUI_MAGNIFICATION_X), (int)(40 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Text").guiText.font = GetFont();

			// The achievement banner is 697 base units wide like the chat panel. Its text sits 27
			// base units up.
			SetGuiTextureXYWH("GUIT - Achievement", (int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(0 * Config.GUI_MAGNIFICATION_Y), (int)(697 * Config.GUI_MAGNIFICATION_X), (int)(58 * Config.GUI_MAGNIFICATION_Y));

			SetGuiTextXY("GUIT - Achievement Text", (int)(0 * Config.GUI_MAGNIFICATION_X), (int)(27 * Config.GUI_MAGNIFICATION_Y));
			GameObject.Find("GUIT - Achievement Text").guiText.font = GetFont();

			// For this banner, SetOnOff receives -200,-60 and then -200,0 in base units. The
			// second pair equals the position just set above.
			ease = (EaseObjectOnAndOffScreen)(GameObject.Find("GUIT - Achievement").GetComponent(typeof(EaseObjectOnAndOffScreen)));
			// The truth test on the component is Unity's overloaded one, which is false
			// for a missing or destroyed component. SetOnOff is then skipped instead of failing.
			if (ease)
			{
				ease.SetOnOff((int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(-60 * Config.GUI_MAGNIFICATION_Y), (int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(0 * Config.GUI_MAGNIFICATION_Y));
			}

			// For the achievement text, SetOnOff receives 0,-47 and then 0,27. The second pair
			// matches the text position set above.
			ease = (EaseObjectOnAndOffScreen)(GameObject.Find("GUIT - Achievement Text").GetComponent(typeof(EaseObjectOnAndOffScreen)));
			if (ease)
			{
				ease.SetOnOff((int)(0 * Config.GUI_MAGNIFICATION_X), (int)(-47 * Config.GUI_MAGNIFICATION_Y), (int)(0 * Config.GUI_MAGNIFICATION_X), (int)(27 * Config.GUI_MAGNIFICATION_Y));
			}
		}
		else
		{
			// Screens matching none of the flags take this branch. No magnification is assigned
			// and nothing is repositioned, so the scene's own positions stay. Every rectangle
			// below uses whatever factors Config already holds.
			Config.IS_IPHONE3 = true;
			ResolutionDir = "_33";
			autoRotate = PlayerPrefs.GetInt(SETTING_AUTO_ROTATE, 0) != 0;
			Rect inset = MenuBG.guiTexture.pixelInset;
			inset.width = 480;
			MenuBG.guiTexture.pixelInset = inset;
			inset = MenuBG.guiTexture.pixelInset;
			inset.height = 320;
			MenuBG.guiTexture.pixelInset = inset;
		}

		// The width is multiplied in place, so each call scales the stored value again.
		Config.CHAT_BOX_WIDTH = (int)(Config.CHAT_BOX_WIDTH * Config.GUI_MAGNIFICATION_X);

		KeyboardChatInput.Init();

		// Everything from here runs for every screen type. MainLoop receives its touch positions
		// in the same scaled units as the textures.
		MainLoop.PauseButtonX = (int)(Screen.width - 42 * Config.GUI_MAGNIFICATION_X);
		MainLoop.PauseButtonY = (int)(Screen.height - 50 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.UndoButtonRect = new Rect(2 * Config.GUI_MAGNIFICATION_X, 2 * Config.GUI_MAGNIFICATION_Y, 39 * Config.GUI_MAGNIFICATION_X, 38 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.TalkButtonRect = new Rect(Screen.width - 43 * Config.GUI_MAGNIFICATION_X, 5 * Config.GUI_MAGNIFICATION_Y, 38 * Config.GUI_MAGNIFICATION_X, 31 * Config.GUI_MAGNIFICATION_Y);
		
		MainLoop.ChatButtonRect = new Rect(Screen.width - 43 * Config.GUI_MAGNIFICATION_X, 85 * Config.GUI_MAGNIFICATION_Y, 38 * Config.GUI_MAGNIFICATION_X, 38 * Config.GUI_MAGNIFICATION_Y);
		MainLoop.ChatKeyboardButtonRect = new Rect(Screen.width - 43 * Config.GUI_MAGNIFICATION_X, 45 * Config.GUI_MAGNIFICATION_Y, 38 * Config.GUI_MAGNIFICATION_X, 38 * Config.GUI_MAGNIFICATION_Y);
		MainLoop.ChatCloseButtonRect = new Rect(Screen.width / 2 - 198 * Config.GUI_MAGNIFICATION_X, 86 * Config.GUI_MAGNIFICATION_Y, 32 * Config.GUI_MAGNIFICATION_X, 32 * Config.GUI_MAGNIFICATION_Y);

		// The chat ease is kept in ChatScriptEase even when lookup yields nothing. Its positions
		// are set in every branch, unlike the achievement eases. Base y moves from -140 to -20.
		ease = (EaseObjectOnAndOffScreen)GameObject.Find("GUIT - Chat").GetComponent(typeof(EaseObjectOnAndOffScreen));
		ChatScriptEase = ease;
		
		
		if (ease)
		{
			ease.SetOnOff((int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(-140 * Config.GUI_MAGNIFICATION_Y), (int)(-200 * Config.GUI_MAGNIFICATION_X), (int)(-20 * Config.GUI_MAGNIFICATION_Y));
		}
		
		// The chat text ease pairs base y 0 with 108, matching the hidden text position set on
		// larger screens.
		ease = (EaseObjectOnAndOffScreen)(GameObject.Find("GUIT - Chat Text").GetComponent(typeof(EaseObjectOnAndOffScreen)));
		if (ease)
		{
			ease.SetOnOff((int)(-173 * Config.GUI_MAGNIFICATION_X), (int)(0 * Config.GUI_MAGNIFICATION_Y), (int)(-173 * Config.GUI_MAGNIFICATION_X), (int)(108 * Config.GUI_MAGNIFICATION_Y));
		}

		// The chat close ease pairs base y -20 with 94.
		ease = (EaseObjectOnAndOffScreen)GameObject.Find("GUIT - Chat Close").GetComponent(typeof(EaseObjectOnAndOffScreen));
		if (ease)
		{
			ease.SetOnOff((int)(-190 * Config.GUI_MAGNIFICATION_X), (int)(-20 * Config.GUI_MAGNIFICATION_Y), (int)(-190 * Config.GUI_MAGNIFICATION_X), (int)(94 * Config.GUI_MAGNIFICATION_Y));
		}

		MainLoop.GraphicsModeButtonRect = new Rect(Screen.width - 38 * Config.GUI_MAGNIFICATION_X, 222 * Config.GUI_MAGNIFICATION_Y, 35 * Config.GUI_MAGNIFICATION_X, 35 * Config.GUI_MAGNIFICATION_Y);

		// For a 960x640 screen with factor 2, this is x = 480 - 160 = 320, y = 320 - 64 = 256,
		// width 472 and height 64.
		MainLoop.ContinueRect = new Rect(Screen.width / 2 - 80 * Config.GUI_MAGNIFICATION_X, Screen.height / 2 - 32 * Config.GUI_MAGNIFICATION_Y, 236 * Config.GUI_MAGNIFICATION_X, 32 * Config.GUI_MAGNIFICATION_Y);

		// The Yes, No and OK touch areas are each 78x40 base units. They are offset from the
		// screen centre, Yes to the left, No to the right and OK centred.
		MainLoop.YesButtonRect = new Rect(Screen.width / 2 - 100 * Config.GUI_MAGNIFICATION_X, Screen.height / 2 - 45 * Config.GUI_MAGNIFICATION_Y, 78 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.NoButtonRect = new Rect(Screen.width / 2 + 22 * Config.GUI_MAGNIFICATION_X, Screen.height / 2 - 45 * Config.GUI_MAGNIFICATION_Y, 78 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.OKButtonRect = new Rect(Screen.width / 2 - 39 * Config.GUI_MAGNIFICATION_X, Screen.height / 2 - 45 * Config.GUI_MAGNIFICATION_Y, 78 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y);

		// The promotion touch areas reuse the x and y offsets of the promotion images above, so
		// taps land on the pictured pieces.
		MainLoop.PromoBishopRect = new Rect(Screen.width / 2 + 18 * Config.GUI_MAGNIFICATION_X, 7 * Config.GUI_MAGNIFICATION_Y, 32 * Config.GUI_MAGNIFICATION_X, 64 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.PromoKnightRect = new Rect(Screen.width / 2 - 44 * Config.GUI_MAGNIFICATION_X, 4 * Config.GUI_MAGNIFICATION_Y, 32 * Config.GUI_MAGNIFICATION_X, 64 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.PromoQueenRect = new Rect(Screen.width / 2 + 68 * Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, 40 * Config.GUI_MAGNIFICATION_X, 76 * Config.GUI_MAGNIFICATION_Y);

		MainLoop.PromoRookRect = new Rect(Screen.width / 2 - 100 * Config.GUI_MAGNIFICATION_X, 0 * Config.GUI_MAGNIFICATION_Y, 32 * Config.GUI_MAGNIFICATION_X, 64 * Config.GUI_MAGNIFICATION_Y);

		// Pause comes only after every rectangle and ease is set, so any UI it shows is already
		// laid out.
		PauseGame();

		Board.Log("menu: start m: " + DateTime.Now);
		// The final log records currentPage as it stands after the preempted-game load.
		MainLoop.LoadPreemptedGame();
		Board.Log("menu: start e: " + DateTime.Now + ", page=" + currentPage);
	}
}
