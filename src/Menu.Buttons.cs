/*
 * Static handlers for the in-game menu's on-screen buttons, dialog replies, chat and talk toggles,
 * achievement banner, opponent info and undo. Most buttons are a pair of GUITexture objects looked
 * up by name with GameObject.Find on every call: a ...Down method shows the pressed image, ...Up
 * restores the normal one, Is...Down reads the pressed state back from which image is visible, and
 * ...Clicked performs the action. Static flags (TalkEnabled, ChatEnabled, GraphicsModeIs3D) and
 * the shared Menu instance carry state between these calls. UndoButtonClicked rolls back the
 * engine, then replays the same plies backwards on the visible board.
 */
using System;
using UnityEngine;

public partial class Menu : MonoBehaviour
{
	public static bool IsDialogOnTop()
	{
		// The dialog counts as on top when an instance exists and the message box's z position is
		// not below 4.
		return Menu.instance && !(Menu.instance.MenuMessageBox.transform.position.z < 4);
	}

	public static bool MessageBoxEnabled()
	{
		return Menu.instance && Menu.instance.MenuMessageBox.enabled;
	}

	// Dialog YES/NO buttons

	public static bool YesNoButtonEnabled()
	{
		// GameObject.Find returns null for a missing name, so this and the other lookups throw if
		// the named GUI object is absent.
		return GameObject.Find("GUIT - Yes").guiTexture.enabled;
	}

	/// <summary>
	/// Only the normal (up) image is switched; the pressed image of that button is left as it was.
	/// </summary>
	public static void SetYesNoButton(bool yes, bool b)
	{
		if (yes) GameObject.Find("GUIT - Yes").guiTexture.enabled = b;
		else GameObject.Find("GUIT - No").guiTexture.enabled = b;
	}

	/// <summary>
	/// Keeps exactly one image of the pair visible: up=true shows the normal image, up=false the
	/// pressed one.
	/// </summary>
	public static void YesNoButtonUpDown(bool yes, bool up)
	{
		if (yes)
		{
			GameObject.Find("GUIT - Yes").guiTexture.enabled = up;
			GameObject.Find("GUIT - Yes Down").guiTexture.enabled = !up;
		}
		else
		{
			GameObject.Find("GUIT - No").guiTexture.enabled = up;
			GameObject.Find("GUIT - No Down").guiTexture.enabled = !up;
		}
	}

	/// <summary>
	/// There is no separate pressed flag; the visible pressed image is the state.
	/// </summary>
	public static bool IsYesNoButtonDown(bool yes)
	{
		return yes ? GameObject.Find("GUIT - Yes Down").guiTexture.enabled : GameObject.Find("GUIT - No Down").guiTexture.enabled;
	}

	/// <summary>
	/// Callbacks are method names dispatched by SendMessage to the Menu instance, so the target
	/// method must exist on that GameObject. The reply's callback runs first, then ShowDialog is
	/// called with false and null for both callbacks.
	/// </summary>
	public static void YesNoButtonClicked(bool yes)
	{
		if (yes)
		{
			if (MessageBoxYesCallback != null)
				instance.SendMessage((string)MessageBoxYesCallback);
		}
		else
		{
			if (MessageBoxNoCallback != null)
				instance.SendMessage((string)MessageBoxNoCallback);
		}
		ShowDialog(false, string.Empty, false, false, false, null, null);
	}

	public static bool OKButtonEnabled()
	{
		return GameObject.Find("GUIT - OK").guiTexture.enabled;
	}

	public static void OKButtonUpDown(bool up)
	{
		GameObject.Find("GUIT - OK").guiTexture.enabled = up;
		GameObject.Find("GUIT - OK Down").guiTexture.enabled = !up;
	}

	public static bool IsOKButtonDown()
	{
		return GameObject.Find("GUIT - OK Down").guiTexture.enabled;
	}

	/// <summary>
	/// OK has no callback of its own; it reuses the Yes callback. The button image is restored
	/// before dispatch.
	/// </summary>
	public static void OKButtonClicked()
	{
		OKButtonUpDown(true);
		if (MessageBoxYesCallback != null)
			instance.SendMessage((string)MessageBoxYesCallback);
		ShowDialog(false, string.Empty, false, false, false, null, null);
	}

	// show opponent info

	public static void ShowOpponentInfo(bool show)
	{
		// Text is the short name on one line, then rating and "Online" or "Offline" only when a
		// rating exists, e.g. "name\n1500\nOnline". When hiding, or with no board, the text is
		// cleared.
		string msg = string.Empty;
		if (show && Board.BoardMain != null)
		{
			msg = Board.BoardMain.networkedOpponentNameShort + "\n";
			if (Board.BoardMain.networkedOpponentRating != string.Empty)
				msg += Board.BoardMain.networkedOpponentRating + "\n" + (Board.BoardMain.networkedOpponentOnline ? "Online" : "Offline");
		}
		instance.MenuInGameOpponentInfo.text = msg;
		instance.MenuInGameOpponentInfo.enabled = show;
	}

	// buzz achievement banner

	public static void ShowAchievementMsg(bool show, string msg)
	{
		GameObject banner = GameObject.Find("GUIT - Achievement");
		GameObject bannerText = GameObject.Find("GUIT - Achievement Text");
		// Returns silently if either banner object is missing.
		if (!banner || !bannerText) return;
		if (show)
		{
			// Showing only starts the ease components; hiding disables the banner and text at once
			// with no animation.
			EaseObjectOnAndOffScreen o = (EaseObjectOnAndOffScreen)banner.GetComponent(typeof(EaseObjectOnAndOffScreen));
			if (o) o.Start = true;
			o = (EaseObjectOnAndOffScreen)bannerText.GetComponent(typeof(EaseObjectOnAndOffScreen));
			if (o) o.Start = true;
			bannerText.guiText.text = msg;
		}
		else
		{
			banner.guiTexture.enabled = false;
			bannerText.guiText.text = string.Empty;
			bannerText.guiText.enabled = false;
		}
	}

	// pause/menu button

	public static void PauseButtonDown()
	{
		instance.MenuPause.enabled = false;
		instance.MenuPauseDown.enabled = true;
	}

	public static void PauseButtonUp()
	{
		instance.MenuPause.enabled = true;
		instance.MenuPauseDown.enabled = false;
	}

	public static bool IsPauseButtonDown()
	{
		return instance.MenuPauseDown.enabled;
	}

	/// <summary>
	/// Restores the normal image before pausing so the button is not left looking pressed.
	/// </summary>
	public static void PauseButtonClicked()
	{
		// actual PAUSE

		instance.MenuPause.enabled = true;
		instance.MenuPauseDown.enabled = false;
		PauseGameFromOutside();
	}

	// continue and exit

	public static void ContinueButtonClicked()
	{
		// Leaves the game: marks it inactive, hides the chat panel, returns to the main page,
		// pauses, stops voice chat and drops a Bluetooth connection if the game uses one.
		Board.PlaySound(Config.SOUND_FORWARD);
		instance.gameIsActive = false;
		ShowChatMsg(false);
		instance.currentPage = Page.Main;
		instance.PauseGame();
		GameCenter.StopVoiceChat();
		if (Board.BoardMain != null && Board.BoardMain.isBluetooth) WiFiBluetooth.Disconnect();
	}

	// undo button

	public static bool UndoButtonEnabled()
	{
		return instance.MenuUndo.enabled;
	}

	public static void SetUndoButton(bool b)
	{
		// Enabling is refused in networked and Bluetooth games; disabling always goes through.
		// Only the enable path reads Board.BoardMain.
		if (b) if (Board.BoardMain.networked || Board.BoardMain.isBluetooth) return;
		instance.MenuUndo.enabled = b;
	}

	public static void UndoButtonDown()
	{
		// Presses are ignored while the board's FLAG_CYCLING bit is set.
		if ((Board.BoardMain.cycling & GenericObject.FLAG_CYCLING) != 0) return;
		if (Board.BoardMain.computer)
		{
			int moveCount = Board.BoardMain.historyOfMoves.length;
			// && binds tighter than ||, so the press is accepted either with at least two moves,
			// turn not 0 and the PIECE_BTYPE bit in colour, or with turn 0 and the PIECE_WTYPE
			// bit, with no move-count check in that second case.
			if (!(moveCount >= 2 && Board.BoardMain.turn != 0 && (Board.BoardMain.colour & Config.PIECE_BTYPE) != 0
				|| Board.BoardMain.turn == 0 && (Board.BoardMain.colour & Config.PIECE_WTYPE) != 0)) return;
		}
		instance.MenuUndo.enabled = false;
		instance.MenuUndoDown.enabled = true;
	}

	public static void UndoButtonUp()
	{
		instance.MenuUndo.enabled = true;
		instance.MenuUndoDown.enabled = false;
	}

	public static bool IsUndoButtonDown()
	{
		return instance.MenuUndoDown.enabled;
	}

	public static bool UndoButtonClicked()
	{
		// Returns false on every path. The button is disabled first, so if the engine is thinking
		// it stays disabled and nothing is undone. Against the computer two plies are taken back,
		// the engine's reply and the player's move; otherwise one.
		Piece p = null;
		instance.MenuUndoDown.enabled = false;
		SetUndoButton(false);
		if (faile.Thinking) return false;
		Board.PlaySound(Config.SOUND_FORWARD);
		int plies = (Board.BoardMain.computer) ? 2 : 1;
		faile.instance.undo(plies);
		// Entry m is always the newest stored move: after each ply the array is shifted one place
		// toward the end, e.g. [A,B,C] becomes [-1,A,B], so the next ply reads B at the same
		// index. A pieceID of -1 means no stored move and ends the loop.
		int m = Board.BoardMain.lastMoves.Length - 1;
		for (int k = 0; k < plies; k++)
		{
			if (Board.BoardMain.lastMoves[m].pieceID == -1) break;
			Board.Log("id: " + Board.BoardMain.lastMoves[m].pieceID + ", " + Board.BoardMain.lastMoves[m].cz);
			p = Board.BoardMain.pieces[Board.BoardMain.lastMoves[m].pieceID];

			// move piece

			int oldCX = p.cx;
			Board.BoardMain.SetCollisionGridValue(0, p.cx, p.cz);
			Board.BoardMain.SetPiece(Board.BoardMain.lastMoves[m].pieceID, Board.BoardMain.lastMoves[1].cx, Board.BoardMain.lastMoves[m].cz, false);
			p.cx = Board.BoardMain.lastMoves[1].cx;
			p.cz = Board.BoardMain.lastMoves[1].cz;
			// A king whose file changed by more than one undoes a castle: the rook is looked for
			// beside the king's pre-undo file, left side first. A rook on file 6 moves to 8 (6+2);
			// a rook on any other file moves back three, e.g. 4 to 1.
			if (Misc.NEUTRAL(p.type) == Config.PIECE_KING && Mathf.Abs(oldCX - Board.BoardMain.lastMoves[1].cx) > 1)
			{
				int id = Board.BoardMain.FindPiece(oldCX - 1, p.cz);
				if (id == -1) id = Board.BoardMain.FindPiece(oldCX + 1, p.cz);
				if (id != -1)
				{
					Piece r = Board.BoardMain.pieces[id];
					Board.BoardMain.SetCollisionGridValue(0, r.cx, r.cz);
					r.cx += (r.cx != 6) ? (-3) : (2);
					Board.BoardMain.SetPiece(id, r.cx, r.cz, false);
				}
			}

			// resurrect captured pieces

			if (Board.BoardMain.lastMoves[m].killedPieceID != -1)
			{
				// The captured piece is placed back on the coordinates it still holds.
				Piece dp = Board.BoardMain.pieces[Board.BoardMain.lastMoves[m].killedPieceID];
				Board.BoardMain.SetPiece(dp.id, dp.cx, dp.cz, false);
				Board.Log("resurrect dead piece: " + dp.id + ", type=" + dp.type);
			}

			// unpromote

			Move mo = (Move)Board.BoardMain.historyOfMoves[Board.BoardMain.historyOfMoves.length - 1];
			// The newest history entry is the move being undone because history is popped once per
			// ply below. A promoted piece gets its pre-promotion object and type back and the
			// promoted model is destroyed.
			if (mo.promote > 0 && p.typeBeforePromotion != 0)
			{
				UnityEngine.Object.Destroy(p.go);
				p.go = p.goBeforePromotion;
				p.goBeforePromotion = null;
				p.type = p.typeBeforePromotion;
				p.typeBeforePromotion = 0;
				Board.BoardMain.SetPiece(p.id, p.cx, p.cz, false);
			}

			// remove last move

			for (int j = m; j >= 0; j--)
			{
				// Shifts every entry one slot toward the end and empties slot 0, so the previous
				// move lands at index m.
				if (j > 0)
				{
					Board.BoardMain.lastMoves[j].pieceID = Board.BoardMain.lastMoves[j - 1].pieceID;
					Board.BoardMain.lastMoves[j].cx = Board.BoardMain.lastMoves[j - 1].cx;
					Board.BoardMain.lastMoves[j].cz = Board.BoardMain.lastMoves[j - 1].cz;
					Board.BoardMain.lastMoves[j].killedPieceID = Board.BoardMain.lastMoves[j - 1].killedPieceID;
					Board.BoardMain.lastMoves[j].lastMoveFromCX = Board.BoardMain.lastMoves[j - 1].lastMoveFromCX;
					Board.BoardMain.lastMoves[j].lastMoveFromCZ = Board.BoardMain.lastMoves[j - 1].lastMoveFromCZ;
					Board.BoardMain.lastMoves[j].lastMoveToCX = Board.BoardMain.lastMoves[j - 1].lastMoveToCX;
					Board.BoardMain.lastMoves[j].lastMoveToCZ = Board.BoardMain.lastMoves[j - 1].lastMoveToCZ;
				}
				else
				{
					Board.BoardMain.lastMoves[j].pieceID = -1;
				}
			}
			// Popping here keeps the history in step with lastMoves for the next ply and for the
			// last-move squares below.
			Board.BoardMain.historyOfMoves.RemoveAt(Board.BoardMain.historyOfMoves.length - 1);
		}

		// last move squares

		if (Board.BoardMain.historyOfMoves.length == 0)
		{
			// Only the from-x is set to -1; the other three coordinates keep their earlier values.
			Pieces.LastMoveFromCX = -1;
		}
		else
		{
			Move li = (Move)Board.BoardMain.historyOfMoves[Board.BoardMain.historyOfMoves.length - 1];
			Pieces.LastMoveFromCX = li.fromX;
			Pieces.LastMoveFromCZ = li.fromZ;
			Pieces.LastMoveToCX = li.toX;
			Pieces.LastMoveToCZ = li.toZ;
		}
		Board.Log("undo!: " + Pieces.LastMoveFromCX + ", " + Pieces.LastMoveFromCZ);

		// drop up promote panel

		if (Board.BoardMain.promotionPending)
		{
			// A pending promotion choice is cancelled and turn flipped back (1 to 0, 0 to 1).
			ShowPromotion(false);
			Board.BoardMain.promotionPending = false;
			Board.BoardMain.turn = Board.BoardMain.turn == 1 ? 0 : 1;
			Board.BoardMain.inBetweenTurns = false;
		}

		// switch to correct player

		if (plies == 1)
			Board.BoardMain.ChangeTurn();
		// After two plies the same side is to move again, so ChangeTurn runs only for one ply;
		// WriteTurn runs either way.
		Board.BoardMain.WriteTurn();

		// p is null when the loop stopped on its first check. The en passant test checks p's type
		// against the now-current last move: a pawn and a rank change of 2, e.g. z 2 to 4,
		// re-enables en passant on the destination square.
		if (p != null)
		{

			// handle en passant

			if (Misc.NEUTRAL(p.type) == Config.PIECE_PAWN && Mathf.Abs(Pieces.LastMoveToCZ - Pieces.LastMoveFromCZ) == 2)
			{
				Pieces.EnPassant = true;
				Pieces.EnPassantCX = Pieces.LastMoveToCX;
				Pieces.EnPassantCZ = Pieces.LastMoveToCZ;
			}
			else
			{
				Pieces.EnPassant = false;
			}
			Board.Log("en passant was the last move? " + Pieces.EnPassant);
		}

		// rotate camera

		if (plies == 1)
		{
			// The camera is turned toward the player to move only for a single-ply undo in a local
			// two-player 3D game with autoRotate on.
			if (Board.BoardMain.is2PlayerLocal && autoRotate && GraphicsModeIs3D)
			{
				Camera2PlayerRotate.RotateToView(Board.BoardMain.turn);
			}
		}

		// deselect

		ShowSelectedPiece(null);
		// Selection, move dots and attack highlights are cleared; last-move squares are cleared
		// and redrawn from the Pieces values set above.
		MainLoop.selectedPiece = null;
		PieceSelector.Select(null);
		Board.ClearMoveDots(true);
		Board.ClearAttackHighlight();
		Board.ClearLastMoveSquares();
		Board.SetLastMoveSquares();

		// reset in-game check and end of game messages

		instance.MenuInGameCheck.enabled = Pieces.InCheck();
		// The check indicator was recomputed from the restored position; end-of-game display is
		// cleared and game reset to 0.
		ClearEndGame();
		Board.BoardMain.game = 0;

		// print board

		Board.BoardMain.PrintCollisionGrid(false);
		// Board dumps for the log only.
		faile.display_board(0);
		return false;
	}

	// chat and talk buttons

	public static void ShowTalk(bool show)
	{
		// Hiding also turns talk off, so the button comes back in the off state. When shown,
		// exactly one of On and Off is visible; when hidden, neither is.
		if (!show) TalkEnabled = false;
		GameObject.Find("GUIT - Talk On").guiTexture.enabled = (show && TalkEnabled);
		GameObject.Find("GUIT - Talk Off").guiTexture.enabled = (show && !TalkEnabled);
	}

	public static void TalkButtonEnabled(bool enabled)
	{
		TalkEnabled = enabled;
	}

	public static bool TalkButtonIsEnabled()
	{
		// The button counts as enabled if either image is visible.
		bool b = GameObject.Find("GUIT - Talk On").guiTexture.enabled;
		if (!b) { b = GameObject.Find("GUIT - Talk Off").guiTexture.enabled; }
		return b;
	}

	public static void TalkButtonDown()
	{
		// Pressing previews the state a click would produce by swapping the images.
		GameObject.Find("GUIT - Talk On").guiTexture.enabled = !TalkEnabled;
		GameObject.Find("GUIT - Talk Off").guiTexture.enabled = TalkEnabled;
	}

	public static void TalkButtonUp()
	{
		GameObject.Find("GUIT - Talk On").guiTexture.enabled = TalkEnabled;
		GameObject.Find("GUIT - Talk Off").guiTexture.enabled = !TalkEnabled;
	}

	public static bool IsTalkButtonDown()
	{
		// Checks the image opposite the current state, which is the one TalkButtonDown made
		// visible.
		return GameObject.Find("GUIT - Talk " + (TalkEnabled ? "Off" : "On")).guiTexture.enabled;
	}

	public static void TalkButtonClicked()
	{
		TalkEnabled = !TalkEnabled;
		GameObject.Find("GUIT - Talk On").guiTexture.enabled = TalkEnabled;
		GameObject.Find("GUIT - Talk Off").guiTexture.enabled = !TalkEnabled;
		// The new state is passed straight to voice chat.
		GameCenter.EnableVoiceChat(TalkEnabled);
	}

	public static void ShowChat(bool show)
	{
		// Like ShowTalk, plus the keyboard button, panel and text are reset and chat input
		// disabled. The text is cleared before SetKeyboardText, so it ends holding only that
		// notice, with show false so the panel is not opened.
		if (!show) ChatEnabled = false;
		GameObject.Find("GUIT - Chat On").guiTexture.enabled = (show && ChatEnabled);
		GameObject.Find("GUIT - Chat Off").guiTexture.enabled = (show && !ChatEnabled);
		GameObject.Find("GUIT - Chat Keyboard").guiTexture.enabled = (show && ChatEnabled);
		GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled = false;
		GameObject.Find("GUIT - Chat").guiTexture.enabled = false;
		GameObject.Find("GUIT - Chat Text").guiText.enabled = false;
		GameObject.Find("GUIT - Chat Text").guiText.text = string.Empty;
		SetKeyboardText("Your opponent's chat may be turned off or their app might not support chat.", false);
		GameObject.Find("GUIT - Chat Close").guiTexture.enabled = false;
		GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled = false;
		KeyboardChatInput.Enable(false);
	}

	public static void ChatButtonEnabled()
	{
		// The parameterless overload restores the saved preference.
		ChatButtonEnabled(GlobalChatEnabled);
	}

	public static void ChatButtonEnabled(bool enabled)
	{
		ChatEnabled = enabled;
	}

	public static bool ChatButtonIsEnabled()
	{
		bool b = GameObject.Find("GUIT - Chat On").guiTexture.enabled;
		if (!b) { b = GameObject.Find("GUIT - Chat Off").guiTexture.enabled; }
		return b;
	}

	public static void ChatButtonDown()
	{
		GameObject.Find("GUIT - Chat On").guiTexture.enabled = !ChatEnabled;
		GameObject.Find("GUIT - Chat Off").guiTexture.enabled = ChatEnabled;
	}

	public static void ChatButtonUp()
	{
		GameObject.Find("GUIT - Chat On").guiTexture.enabled = ChatEnabled;
		GameObject.Find("GUIT - Chat Off").guiTexture.enabled = !ChatEnabled;
	}

	public static bool IsChatButtonDown()
	{
		return GameObject.Find("GUIT - Chat " + (ChatEnabled ? "Off" : "On")).guiTexture.enabled;
	}

	public static void ChatButtonClicked()
	{
		ChatEnabled = !ChatEnabled;
		GameObject.Find("GUIT - Chat On").guiTexture.enabled = ChatEnabled;
		GameObject.Find("GUIT - Chat Off").guiTexture.enabled = !ChatEnabled;
		GameObject.Find("GUIT - Chat Keyboard").guiTexture.enabled = ChatEnabled;
		GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled = false;
		// Turning chat off also closes the message panel. The choice is kept in GlobalChatEnabled
		// and saved to PlayerPrefs as 1 or 0.
		if (!ChatEnabled) ShowChatMsg(ChatEnabled);
		GlobalChatEnabled = ChatEnabled;
		PlayerPrefs.SetInt(SETTING_CHAT_MODE, ChatEnabled ? 1 : 0);
	}

	public static bool ChatKeyboardButtonIsEnabled()
	{
		bool b = GameObject.Find("GUIT - Chat Keyboard").guiTexture.enabled;
		if (!b) { b = GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled; }
		return b;
	}

	public static void ChatKeyboardButtonDown()
	{
		GameObject.Find("GUIT - Chat Keyboard").guiTexture.enabled = false;
		GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled = true;
	}

	public static void ChatKeyboardButtonUp()
	{
		GameObject.Find("GUIT - Chat Keyboard").guiTexture.enabled = true;
		GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled = false;
	}

	public static bool IsChatKeyboardButtonDown()
	{
		return GameObject.Find("GUIT - Chat Keyboard Down").guiTexture.enabled;
	}

	public static void ChatKeyboardButtonClicked()
	{
		ChatKeyboardButtonUp();
		// Toggles the panel from whether the chat panel image is currently enabled.
		ShowChatMsg(!GameObject.Find("GUIT - Chat").guiTexture.enabled);
	}

	public static void GetKeyboardText()
	{
	}

	public static void SendChatMessage(string msg)
	{
		// Ignored without a board or with an empty message; local games send nothing.
		if (Board.BoardMain == null) return;
		if (msg == string.Empty) return;
		if (Board.BoardMain.networked)
			Networking.SendChatMessage(msg);
		else if (Board.BoardMain.isBluetooth)
			WiFiBluetooth.SendChatMessage(msg);
	}

	public static void SetKeyboardText(string msg)
	{
		SetKeyboardText(msg, true);
	}

	public static void SetKeyboardText(string msg, bool show)
	{
		GameObject go = GameObject.Find("GUIT - Chat Text");
		if (go)
		{
			// The new message is wrapped alone to CHAT_BOX_WIDTH by temporarily making it the
			// whole text, then the old text, with a newline if it was non-empty, is put back in
			// front.
			if (go.guiText.text != string.Empty)
				go.guiText.text += "\n";
			string s = go.guiText.text;
			go.guiText.text = msg;
			Rect r = Misc.FormatGuiTextArea(go.guiText, Config.CHAT_BOX_WIDTH);
			go.guiText.text = s + go.guiText.text;
			EaseObjectOnAndOffScreen o = (EaseObjectOnAndOffScreen)go.GetComponent(typeof(EaseObjectOnAndOffScreen));
			float y = o.GetOnY() - 15 * Config.GUI_MAGNIFICATION_Y;
			y /= GetFontHeight() + 4 * Config.GUI_MAGNIFICATION_Y;
			int max = (int)Mathf.Round(y);
			Board.Log("y: " + o.GetOnY() + ", max: " + y + ", ml: " + max + ", top: " + go.guiText.pixelOffset.y);
			string[] lines = go.guiText.text.Split('\n');
			if (lines.Length > max)
			{
				go.guiText.text = string.Empty;
				int from = lines.Length - max;
				for (int i = from; i < lines.Length; i++)
				{
					if (i != from) go.guiText.text += "\n";
					go.guiText.text += lines[i];
				}
			}
			// The panel opens only when asked to and chat is on.
			if (show && ChatEnabled) ShowChatMsg(true);
		}
	}

	public static void ShowChatMsg(bool show)
	{
		GameObject chatPanel = GameObject.Find("GUIT - Chat");
		GameObject chatText = GameObject.Find("GUIT - Chat Text");
		GameObject chatClose = GameObject.Find("GUIT - Chat Close");
		EaseObjectOnAndOffScreen o;
		// Returns if panel or text is missing.
		if (!chatPanel || !chatText) return;
		if (show)
		{
			o = (EaseObjectOnAndOffScreen)chatPanel.GetComponent(typeof(EaseObjectOnAndOffScreen));
			// Easing starts only when the panel's ease is not already enabled, so an open panel is
			// not restarted; input is enabled each time.
			if (o && !o.IsEnabled())
			{
				o.Start = true;
				o = (EaseObjectOnAndOffScreen)chatText.GetComponent(typeof(EaseObjectOnAndOffScreen));
				if (o) o.Start = true;
				o = (EaseObjectOnAndOffScreen)chatClose.GetComponent(typeof(EaseObjectOnAndOffScreen));
				if (o) o.Start = true;
			}
			KeyboardChatInput.Enable(true);
		}
		else
		{
			// Hiding moves all three objects off screen and disables chat input.
			o = (EaseObjectOnAndOffScreen)chatPanel.GetComponent(typeof(EaseObjectOnAndOffScreen));
			o.MoveOffScreen();
			o = (EaseObjectOnAndOffScreen)chatText.GetComponent(typeof(EaseObjectOnAndOffScreen));
			o.MoveOffScreen();
			o = (EaseObjectOnAndOffScreen)chatClose.GetComponent(typeof(EaseObjectOnAndOffScreen));
			o.MoveOffScreen();
			KeyboardChatInput.Enable(false);
		}
	}

	public static bool ChatCloseButtonIsEnabled()
	{
		// The close button counts as enabled only while ChatScriptEase reports the chat as
		// displayed and one of its two images is visible.
		bool b = ChatScriptEase.IsDisplayed();
		if (b)
		{
			b = GameObject.Find("GUIT - Chat Close").guiTexture.enabled;
			if (!b) { b = GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled; }
		}
		return b;
	}

	public static void ChatCloseButtonDown()
	{
		GameObject.Find("GUIT - Chat Close").guiTexture.enabled = false;
		GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled = true;
	}

	public static void ChatCloseButtonUp()
	{
		GameObject.Find("GUIT - Chat Close").guiTexture.enabled = true;
		GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled = false;
	}

	public static bool IsChatCloseButtonDown()
	{
		return GameObject.Find("GUIT - Chat Close Down").guiTexture.enabled;
	}

	public static void ChatCloseButtonClicked()
	{
		// Restores the normal image before closing the panel.
		ChatCloseButtonUp();
		ShowChatMsg(false);
	}

	// 3D/2D mode

	public static void ShowGraphicsMode(bool threeD)
	{
		// GraphicsModeIs3D is also read by undo to decide on camera rotation.
		GraphicsModeIs3D = threeD;
		GameObject.Find("GUIT - 3D").guiTexture.enabled = GraphicsModeIs3D;
		GameObject.Find("GUIT - 2D").guiTexture.enabled = !GraphicsModeIs3D;
	}

	public static void GraphicsModeButtonDown()
	{
		// Pressing previews the other mode's image; Up restores the current one.
		GameObject.Find("GUIT - 3D").guiTexture.enabled = !GraphicsModeIs3D;
		GameObject.Find("GUIT - 2D").guiTexture.enabled = GraphicsModeIs3D;
	}

	public static void GraphicsModeButtonUp()
	{
		GameObject.Find("GUIT - 3D").guiTexture.enabled = GraphicsModeIs3D;
		GameObject.Find("GUIT - 2D").guiTexture.enabled = !GraphicsModeIs3D;
	}
}
