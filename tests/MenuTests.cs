/*
 * Starts the game through Game on a fresh settings file, presses drawn controls by their text and
 * checks the controls, scene objects and camera positions the next frame shows. Tests that quit
 * and restart call Player.Quit and then Game.Restart, so values written in the first run must be
 * read back by the second. The networked tests start a local GameServer.Server, point the game at
 * it and play the opponent with plain HTTP requests; Dispose stops that server. The last tests
 * call Menu and Board members directly to check the pagination, time zone and clock arithmetic
 * that the pages rest on.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The menu pages, the kept options, the in-game buttons, clocks and camera views.</summary>
public class MenuTests : IDisposable
{
	/// <summary>
	/// Text of the back control. Each press leaves one page, so a page two levels deep needs two
	/// presses to reach the main menu.
	/// </summary>
	const string Back = "main/UNDO";
	/// <summary>
	/// Set only by StartServer; tests without a server leave it null, hence the null check in
	/// Dispose.
	/// </summary>
	GameServer.Server server;

	public void Dispose() { server?.Stop(); }

	/// <summary>Networking's static constructor reads the address once per process: set it as a new process would read it.</summary>
	static void UseServer(string url) =>
		typeof(Networking).GetField("SERVER_URL", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, url);

	/// <summary>
	/// Looked up again on every read, so a copy kept in a local is a snapshot that later frames do
	/// not move.
	/// </summary>
	static Vector3 Camera => GameObject.Find("Main Camera").transform.position;
	/// <summary>
	/// Passes the coordinates as they are, with none of the conversion Game.Tap applies to a Rect.
	/// </summary>
	static void Tap(int x, int y) => Game.Run("tap " + x + " " + y);
	/// <summary>
	/// Presses in order. Game.Press asserts that the control was drawn in the last frame, so a path
	/// fails at the first page that does not show its next button.
	/// </summary>
	static void Press(params string[] texts) { foreach (var t in texts) Game.Press(t); }
	/// <summary>
	/// The name of the main texture on the last MeshRenderer under the piece; the colour tests
	/// compare this name.
	/// </summary>
	static string Texture(string piece) =>
		((MeshRenderer)GameObject.Find(piece).GetComponentsInChildren(typeof(MeshRenderer)).Last()).material.mainTexture.name;

	/// <summary>
	/// Each row gives a start setting, a comma-separated path of presses, a control the page must
	/// show, and the control that must show after one Back. Rows with GameCenterPlayerId reach
	/// pages that appear only with that setting.
	/// </summary>
	[Theory]
	[InlineData("", "main/options", "options/boards", "main/1player")]
	[InlineData("", "main/options,options/boards", "colours/board_type_1_r", "options/sound")]
	[InlineData("", "main/options,options/sound", "audio/on_r", "options/boards")]
	[InlineData("", "main/options,options/difficulty", "0.2", "options/boards")]
	[InlineData("", "main/options,options/credits", "credits/credits-50", "options/boards")]
	[InlineData("", "main/options,options/loadsave", "load_save/slot1", "options/boards")]
	[InlineData("", "main/2player", "main/2playerlocal", "main/1player")]
	[InlineData("", "main/2player,main/login_register", "LOGIN", "main/2playerlocal")]
	[InlineData("", "main/2player,main/online", "Login!", "main/2playerlocal")]
	[InlineData("GameCenterPlayerId=G:1", "main/GAMECENTER", "main/ACH", "main/1player")]
	[InlineData("GameCenterPlayerId=G:1", "main/GAMECENTER,main/options-small", "Timezone:", "main/ACH")]
	[InlineData("GameCenterPlayerId=G:1", "main/2player,main/options-small", "Timezone:", "main/2playerlocal")]
	public void EachPageOpensFromItsButtonAndBackLeavesIt(string pref, string path, string shows, string backTo)
	{
		// An empty pref starts with no --pref arguments at all, rather than with one empty pref.
		Game.Start(pref == "" ? new string[0] : new[] { pref });
		Press(path.Split(','));
		Assert.NotNull(Game.Control(shows));
		Press(Back);
		Assert.NotNull(Game.Control(backTo));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ColoursChangeTheBoardAndThePiecesAndAreKept()
	{
		Game.Start();
		// Picks board 2 and the black pieces, backs out twice to the main menu and starts a
		// one-player game on those choices.
		Press("main/options", "options/boards", "colours/board_type_2", "colours/black", Back, Back, "main/1player");
		Assert.True(Game.Shows("Board_2") && !Game.Shows("Board_1"));
		Assert.Equal("pawn_4", Texture("PawnE2"));
		Assert.True(Camera.x > 0, "the player of black looks from black's side");
		// This tap position opens the in-game options, as the pause test shows.
		Tap(460, 20);
		Press("options/boards");
		// On the boards page opened during play, the selected-colour control is not drawn, while
		// board choices stay available.
		Assert.Null(Game.Control("colours/black_r"));
		// A board change during play also changes the pawn texture and swaps the board object at
		// once.
		Press("colours/board_type_4");
		Assert.Equal("pawn_8", Texture("PawnE2"));
		Assert.True(Game.Shows("Board_4") && !Game.Shows("Board_2"));
		Press(Back, "options/quit");
		Player.Quit();
		// Restart resets the static fields on the same settings file. The _r controls, drawn for
		// the current choice, prove that both board 4 and black were stored.
		Game.Restart();
		Press("main/options");
		Press("options/boards");
		Assert.NotNull(Game.Control("colours/board_type_4_r"));
		Assert.NotNull(Game.Control("colours/black_r"));
	}

	[Fact]
	public void SettingsAreKeptAfterQuitAndRestart()
	{
		Game.Start();
		Press("main/options", "options/boards", "colours/2pl_autorotate", Back, "options/sound", "audio/off", Back, "options/difficulty");
		// Moves the difficulty slider; after the restart the slider's value reads 0.8 and more
		// digits.
		Game.Run("drag 110 168 400 168");
		// The + press on the login page changes the time zone setting; after the restart that page
		// shows UTC-05:00 (CDT).
		Press(Back, Back, "main/2player", "main/login_register", "+", Back, Back, "main/1player");
		// Switches to 2D, as in the graphics-mode test; the two-second wait lets the camera turn
		// finish before quitting.
		Tap(460, 80);
		Game.Run("wait 2");
		Tap(460, 20);
		Press("options/quit");
		Player.Quit();
		Game.Restart();
		// The 2D mode is already showing before any press after the restart.
		Assert.True(Game.Shows("GUIT - 2D") && !Game.Shows("GUIT - 3D"));
		Press("main/options", "options/boards");
		Assert.NotNull(Game.Control("colours/2pl_autorotate_r"));
		Press(Back, "options/sound");
		Assert.NotNull(Game.Control("audio/off_r"));
		Press(Back, "options/difficulty");
		// Single requires exactly one drawn control whose text matches, and that control must be
		// the slider.
		Assert.Equal("Slider", Player.Drawn.Single(c => Regex.IsMatch(c.Text, @"^0\.8\d*$")).Kind);
		Press(Back, Back, "main/2player", "main/login_register");
		Assert.NotNull(Game.Control("UTC-05:00 (CDT)"));
	}

	[Fact]
	public void PauseOpensTheInGameOptionsAndBackContinues()
	{
		Game.Start();
		Press("main/1player");
		// During play no menu controls are drawn at all.
		Assert.Empty(Player.Drawn);
		Tap(460, 20);
		Assert.NotNull(Game.Control("options/quit"));
		// The in-game options offer quit but not difficulty.
		Assert.Null(Game.Control("options/difficulty"));
		Press("options/sound", Back);
		Assert.NotNull(Game.Control("options/quit"));
		Press(Back);
		Assert.Empty(Player.Drawn);
		// After Back, touchActive is 1 and the board takes taps again; the move on the next line
		// proves it.
		Assert.Equal(1, MainLoop.touchActive);
		Game.Run("tap PawnE2", "tap SquareE4", "wait 1");
		// At least one entry, because the computer may also have answered within the wait.
		Assert.True(Board.BoardMain.historyOfMoves.length >= 1);
	}

	[Fact]
	public void TheGraphicsModeButtonTurnsTheCameraBetween3DAnd2D()
	{
		Game.Start();
		Press("main/1player");
		// The 3D view starts at height 21.2, compared to one decimal place.
		Assert.Equal(21.2f, Camera.y, 1);
		Tap(460, 80);
		// The turn runs over several frames, so the two-second wait lets it end before the 2D
		// checks.
		Assert.True(Camera2PlayerRotate.CameraIsRotating());
		Game.Run("wait 2");
		Assert.True(Game.Shows("GUIT - 2D"));
		// The 2D view looks from straight above the centre: height 30, x 0.
		Assert.Equal(30, Camera.y, 1);
		Assert.Equal(0, Camera.x, 1);
		Tap(460, 80);
		Game.Run("wait 2");
		Assert.True(Game.Shows("GUIT - 3D"));
		// Back in 3D the camera sits at x -21.2, the side opposite to the positive x a black
		// player looks from.
		Assert.Equal(-21.2f, Camera.x, 1);
	}

	[Fact]
	public void ADragSpinsTheBoardAndAPinchZooms()
	{
		Game.Start();
		Press("main/1player");
		// Vector3 is a struct, so this keeps the position from before the drag.
		var before = Camera;
		Game.Run("drag 100 200 200 200");
		// A sideways drag spins the view about the vertical axis: it moves more than 5 units while
		// the height stays the same.
		Assert.True((before - Camera).magnitude > 5);
		Assert.Equal(before.y, Camera.y, 1);
		float far = Camera.magnitude;
		Game.Run("pinch 60");
		// The pinch brings the camera more than one unit closer to the origin.
		Assert.True(Camera.magnitude < far - 1);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void TheTurnIndicatorShowsWhoMovesAndAutoRotateTurnsTheBoard()
	{
		// Starts with auto-rotate already stored, so the options pages are not visited.
		Game.Start("SETTING_AUTO_ROTATE=1");
		Press("main/2player", "main/2playerlocal");
		Assert.True(Game.Shows("GUI Texture - Move Indicator White"));
		Game.Run("tap PawnE2", "tap SquareE4", "wait 3");
		Assert.True(Game.Shows("GUI Texture - Move Indicator Black") && !Game.Shows("GUI Texture - Move Indicator White"));
		// After white's move, auto-rotate has turned the camera to x 21.2 for black.
		Assert.Equal(21.2f, Camera.x, 1);
		Tap(460, 20);
		// Quitting and starting a one-player game swaps the two-player indicators for the You
		// indicator.
		Press("options/quit", "main/1player");
		Assert.True(Game.Shows("GUI Texture - Move Indicator You"));
	}

	[Fact]
	public void TheClockRunningOutEndsTheGameAndContinueLeadsToTheMenu()
	{
		Game.Start();
		Press("main/2player", "main/2playerlocal");
		// One move is made before the quit, so black is to move when the saved game comes back.
		Game.Run("tap PawnE2", "tap SquareE4", "wait 2");
		Player.Quit();
		// These STATIC_SAVE_CHESS_ prefs give the restarted game its clock values: white 60, black
		// 5.
		Game.Restart("STATIC_SAVE_CHESS_chessTime=0", "STATIC_SAVE_CHESS_whiteTime=60", "STATIC_SAVE_CHESS_blackTime=5");
		Assert.True(Game.Shows("GUI Texture - Move Indicator Black"));
		Game.Run("wait 3");
		// Three seconds in, black still has time and game stays 0 while play goes on.
		Assert.Equal(0, Board.BoardMain.game);
		Game.Run("wait 3");
		// By six seconds black's 5 have run out, and white wins.
		Assert.True(Game.Shows("GUI Texture - Win White") && Game.Shows("GUI Texture - Click to Continue"));
		// Taps Continue, which leads back to the main menu.
		Tap(240, 180);
		Assert.NotNull(Game.Control("main/1player"));
	}

	[Fact]
	public void QuitFromTheOptionsEndsTheGameAndQuitOnTheMainMenuQuits()
	{
		Game.Start();
		Press("main/1player");
		Tap(460, 20);
		Press("options/quit");
		// Quitting from the in-game options sets game to 100.
		Assert.Equal(100, Board.BoardMain.game);
		Player.Quit();
		Game.Restart();
		Assert.NotNull(Game.Control("main/1player"));
		// On the main menu the same quit control asks the host to end the app instead of ending a
		// game.
		Press("options/quit");
		Assert.True(Player.QuitRequested);
	}

	[Fact]
	public void LoadWithoutAGameInTheSlotSaysSo()
	{
		Game.Start();
		Press("main/options", "options/loadsave", "load_save/BOTTOM_LOAD");
		// Load with no slot chosen asks for a slot before it looks at any slot.
		Assert.NotNull(Game.Control("Please choose a game slot to load."));
		Press("load_save/slot3", "load_save/BOTTOM_LOAD");
		Assert.NotNull(Game.Control("No game in slot 3 to load."));
		// No board is created when the load fails.
		Assert.Null(Board.BoardMain);
	}

	// A networked game against an opponent who plays through the game server's own requests.

	string Opponent(string query) =>
		new HttpClient().GetStringAsync("http://127.0.0.1:" + server.Port + "/mobile.php?" + query).Result;

	/// <summary>
	/// The text of the first SID element, or an empty string when there is none.
	/// </summary>
	static string Sid(string xml) => Regex.Match(xml, "<SID>(.*)</SID>").Groups[1].Value;

	/// <summary>
	/// The rows value goes to the server's Rows; the lobby paging test passes 2.
	/// </summary>
	void StartServer(int rows = 10)
	{
		server = new GameServer.Server { Rows = rows };
		// Starts on port 0 and reads the port back, so the URL is built after the start.
		server.Start(0);
		string url = "http://127.0.0.1:" + server.Port + "/mobile.php?";
		Game.Start("GameCenterPlayerId=G:1", "ServerURL=" + url);
		// Must follow Game.Start: its reset of static fields would put the address taken before
		// the first start back into SERVER_URL.
		UseServer(url);
	}

	string JoinNetworkedGame()
	{
		StartServer();
		// The opponent logs in with its own Game Center id, base64-encoded. The result is a sid=
		// prefix ending in & for the opponent's later queries.
		string sid = "sid=" + Sid(Opponent("action=login&agcname=Bob&agcid=" + Misc.Base64Encode("G:2"))) + "&";
		// The open game that the lobby's open-games tab lists and this test accepts.
		Opponent(sid + "action=creategame&oplayerid=0");
		Press("main/GAMECENTER", "main/online");
		// Each wait lets the game's request to the server come back before the next press.
		Game.Run("wait 3");
		Press("All Open\nGames");
		Game.Run("wait 3");
		Press("Accept");
		Game.Run("wait 3");
		Assert.True(Board.BoardMain.networked);
		return sid;
	}

	[Fact]
	public void DrawAndResignShowInTheOptionsOfANetworkedGame()
	{
		JoinNetworkedGame();
		Tap(460, 20);
		// A networked game's options leave out load and save and offer draw or resign instead.
		Assert.Null(Game.Control("options/loadsave"));
		Press("options/draw_resign");
		Assert.NotNull(Game.Control("draw_resign/offerdraw"));
		Assert.NotNull(Game.Control("draw_resign/resign"));
		Press(Back);
		Assert.NotNull(Game.Control("options/draw_resign"));
	}

	[Fact]
	public void TheDialogAnswersNoYesAndOK()
	{
		string sid = JoinNetworkedGame();
		Opponent(sid + "action=drawgame&gameid=1");
		// Sixteen seconds give the game's polling time to fetch the offer and raise the Yes/No
		// dialog.
		Game.Run("wait 16");
		Assert.True(Game.Shows("GUIT - Yes") && Game.Shows("GUIT - No"));
		// This tap declines: the dialog closes, and two seconds later the game still runs.
		Tap(300, 185);
		Assert.False(Game.Shows("GUIT - MsgBox"));
		Game.Run("wait 2");
		Assert.Equal(0, Board.BoardMain.game);
		Opponent(sid + "action=drawgame&gameid=1");
		Game.Run("wait 16");
		// This tap accepts the second offer; the drawn game is shown with the stalemate texture.
		Tap(179, 185);
		Assert.True(Game.Shows("GUI Texture - Win Stalemate"));
		// With the server stopped, the chat line cannot be sent, and the game shows a box with OK.
		server.Stop();
		Game.Run("tap 456 256", "type hi", "wait 1");
		Assert.True(Game.Shows("GUIT - OK"));
		Tap(240, 185);
		Assert.False(Game.Shows("GUIT - MsgBox"));
	}

	[Fact]
	public void AnEmptyChatLineIsNotSent()
	{
		JoinNetworkedGame();
		Tap(456, 256);
		// Nothing follows the space, so the chat line is empty and no message box comes up.
		Game.Run("type ", "wait 1");
		Assert.False(Game.Shows("GUIT - MsgBox"));
		Game.Run("type hello", "wait 1");
		Assert.Contains("> hello", GameObject.Find("GUIT - Chat Text").guiText.text);
	}

	[Fact]
	public void LobbyPreviousGoesToTheLastPageOfTheStripBefore()
	{
		StartServer(2);
		// Logs in over HTTP with the Game Center id the game itself uses, then opens 20 games, ten
		// pages at two rows each.
		string sid = "sid=" + Sid(Opponent("action=login&agcid=" + Misc.Base64Encode("G:1"))) + "&";
		for (int i = 0; i < 20; i++) Opponent(sid + "action=creategame&oplayerid=0");
		Press("main/GAMECENTER", "main/online");
		Game.Run("wait 3");
		Press(">");
		Game.Run("wait 2");
		Press(">");
		Game.Run("wait 2");
		// After two presses of >, page 9 is the selected toolbar entry.
		Assert.Equal("ToolbarOn", Game.Control("9").Kind);
		Press("<");
		Game.Run("wait 2");
		// < from page 9 selects page 8, the last page of the strip before. At two rows a page,
		// page 8 holds games 15 and 16.
		Assert.Equal("ToolbarOn", Game.Control("8").Kind);
		Assert.NotNull(Game.Control("Game list retrieved (showing 15 - 16 of 20)."));
	}

	// The rules the pages rest on.

	[Fact]
	public void LobbyPaginationSums()
	{
		Game.Start();
		var m = Menu.instance;
		// Put back in finally whatever the asserts do.
		int rows = Config.LOBBY_PAGE_ROWS, visible = Config.LOBBY_PAGES_TOTAL_VISIBLE;
		try
		{
			Config.LOBBY_PAGE_ROWS = 10;
			Config.LOBBY_PAGES_TOTAL_VISIBLE = 4;
			Menu.lobbyToolbarInt = 0;
			// With 10 rows a page: -1 and 0 games give 0 pages, 10 give 1, 11 give 2, and 95 give
			// 10.
			Assert.Equal(new[] { 0, 0, 1, 2, 10 }, new[] { -1, 0, 10, 11, 95 }.Select(m.GetLobbyTotalPages));
			Menu.lobbyPage[0] = 7;
			// With four pages visible, page 7 falls in the strip 5 to 8, so the strip starts at 5.
			Assert.Equal(5, m.GetLobbyPaginationStartPage());
			Assert.Equal(8, m.GetLobbyPaginationEndPage(95));
			// With 55 games there are only 6 pages, so the strip ends at 6 rather than 8.
			Assert.Equal(6, m.GetLobbyPaginationEndPage(55));
			Assert.True(m.SetLobbyPagination(95));
			Assert.Equal(new[] { "5", "6", "7", "8" }, Menu.lobbyPageStrings);
			Assert.True(Menu.lobbyPaginationPrev && Menu.lobbyPaginationNext);
			// The toolbar index is page 7's place in its strip: 7 - 5 = 2.
			Assert.Equal(2, Menu.lobbyPageToolbar);
			Menu.lobbyPage[0] = 10;
			Assert.True(m.SetLobbyPagination(95));
			// Page 10 falls in the strip 9 to 12, cut at the tenth and last page, so Next is off.
			Assert.Equal(new[] { "9", "10" }, Menu.lobbyPageStrings);
			Assert.False(Menu.lobbyPaginationNext);
			Menu.lobbyPage[0] = 1;
			// With no games there are no pages: it returns false and leaves no page strings.
			Assert.False(m.SetLobbyPagination(0));
			Assert.Null(Menu.lobbyPageStrings);
		}
		finally
		{
			Config.LOBBY_PAGE_ROWS = rows;
			Config.LOBBY_PAGES_TOTAL_VISIBLE = visible;
		}
	}

	[Fact]
	public void SetTimezoneStaysInsideTheListAndSetsTheOffset()
	{
		Game.Start();
		var m = Menu.instance;
		m.GetTimezone("UTC-12:00");
		// A step back from the first entry stays on it, so the offset is -12 and the setting is
		// stored.
		m.SetTimezone(-1);
		Assert.Equal(-12f, Config.TIMEZONE_OFFSET);
		Assert.Equal("UTC-12:00", PlayerPrefs.GetString("SETTING_TIMEZONE"));
		m.GetTimezone("UTC+14:00");
		// A step forward from the last entry stays on UTC+14:00.
		m.SetTimezone(+1);
		Assert.Equal(14f, Config.TIMEZONE_OFFSET);
		m.GetTimezone("UTC+05:45");
		// Minutes become a fraction: 05:45 gives 5.75.
		Assert.Equal(5.75f, Config.TIMEZONE_OFFSET);
		m.SetTimezone(-26);
		// Twenty-six entries back from UTC+05:45 is an offset of -9.5.
		Assert.Equal(-9.5f, Config.TIMEZONE_OFFSET, 3);
		m.GetTimezone("UTC 0");
		Assert.Equal(0f, Config.TIMEZONE_OFFSET);
		m.GetTimezone("nowhere");
		// After the unknown name, the stored setting reads UTC-12:00 again, though the steps since
		// moved to other entries.
		Assert.Equal("UTC-12:00", PlayerPrefs.GetString("SETTING_TIMEZONE"));
	}

	[Fact]
	public void TheClockChargesOnlyTheSideToMove()
	{
		Game.Start();
		Press("main/2player", "main/2playerlocal");
		var b = Board.BoardMain;
		// With chessTime 6 and both clocks at 1, three seconds pass and the game does not end.
		b.chessTime = 6;
		b.whiteTime = b.blackTime = 1;
		Game.Run("wait 3");
		Assert.Equal(0, b.game);
		b.chessTime = 0;
		b.whiteTime = 60;
		b.blackTime = 3;
		// Every hand-made change of clock or turn resets timeTurnStart, so the charge counts from
		// now.
		b.timeTurnStart = Time.time;
		Game.Run("wait 5");
		// White is to move, so five seconds take nothing from black's 3.
		Assert.Equal(0, b.game);
		b.turn = 1;
		b.timeTurnStart = Time.time;
		Game.Run("wait 2");
		Assert.Equal(0, b.game);
		Game.Run("wait 2");
		// Black to move: still running after 2 s, over after 4 s, which exceeds black's 3. Game 2
		// is a white win.
		Assert.Equal(2, b.game);
		b.game = 0;
		b.turn = 0;
		b.whiteTime = 2;
		b.timeTurnStart = Time.time;
		Game.Run("wait 3");
		// White's 2 seconds run out in three, so game 1, a black win.
		Assert.Equal(1, b.game);
		Assert.True(Game.Shows("GUI Texture - Win Black"));
	}
}
