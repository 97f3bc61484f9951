/*
 * Runs the online flows against one local game server for the whole run. OnlineServer starts it at
 * module load and makes Networking read its address before any test starts the game. Peer
 * registers and logs in over HTTP, reading the server's XML with the game's own XMLParser, and
 * acts as the other player. The tests drive login, register, lobby tabs, joining, moves, chat,
 * draw and resign through the drawn controls, then check both the game's state and what the peer
 * reads from the server. All tests share that server, so each Peer gets a random name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One stand-in server for the whole test run, and the ServerURL setting pointing at it, set before anything
/// touches Networking (its static constructor reads the setting once per process).
/// </summary>
static class OnlineServer
{
	/// <summary>
	/// Two rows a page: the lobby test expects three games to show as 1 - 2 and then 3 - 3.
	/// </summary>
	public static readonly GameServer.Server Server = new GameServer.Server { Rows = 2 };
	public static string Url;

	/// <summary>
	/// Runs when the test assembly loads, before any test. Game's snapshot of static fields is
	/// taken later, so every start puts this address back.
	/// </summary>
	[ModuleInitializer]
	internal static void Init()
	{
		Server.Start(0);
		Url = "http://127.0.0.1:" + Server.Port + "/mobile.php?";
		// A throwaway settings file holds ServerURL only while the static constructor reads it;
		// Game.Start gives each test a file of its own.
		string file = Path.GetTempFileName();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		PlayerPrefs.SetString("ServerURL", Url);
		RuntimeHelpers.RunClassConstructor(typeof(Networking).TypeHandle);
		PlayerPrefs.Save();
		File.Delete(file);
	}
}

/// <summary>A player registered on the server who plays over plain HTTP: the other side of a game.</summary>
class Peer
{
	static readonly HttpClient http = new HttpClient();
	/// <summary>
	/// The letter p plus seven hex digits of a new GUID keeps names apart on the shared server.
	/// Pass, Sid and Id are filled in by the constructor.
	/// </summary>
	public readonly string Name = "p" + Guid.NewGuid().ToString("N").Substring(0, 7), Pass, Sid, Id;

	public Peer()
	{
		string r = Get("action=register&userid=" + Name + "&email=" + Name + "%40example.org", "REGISTER");
		// The register reply ends with the server-made password after its last space.
		Pass = r.Substring(r.LastIndexOf(' ') + 1);
		Sid = Get("action=login&user=" + Name + "&pass=" + Pass, "SID");
		// The session id is base64 text whose second |-separated field is the player id.
		Id = Encoding.UTF8.GetString(Convert.FromBase64String(Sid)).Split('|')[1];
	}

	/// <summary>
	/// An empty sid serves requests made before login.
	/// </summary>
	public static XMLNode Ask(string sid, string query) =>
		new XMLParser().Parse(http.GetStringAsync(OnlineServer.Url + "sid=" + sid + "&" + query).Result);

	public string Get(string query, string path) => Ask(Sid, query).GetValue("SERVER>0>RESPONSE>0>" + path + ">0>_text");
}

public class OnlineTests
{
	static readonly GameServer.Server Server = OnlineServer.Server;

	static bool Shown(string prefix) => Player.Drawn.Any(c => c.Text.StartsWith(prefix));

	static void Tab(string text)
	{
		// Only toolbar controls count, so a list cell with the same text is not tapped. The tap
		// lands just inside the tab's corner, and the wait lets the list request return.
		var c = Player.Drawn.First(d => d.Kind.StartsWith("Toolbar") && d.Text == text);
		Game.Run(FormattableString.Invariant($"tap {c.Rect.x + 5} {c.Rect.y + 5}"), "wait 2");
	}

	/// <summary>The login page as a person fills it in.</summary>
	static void LogIn(string name, string pass)
	{
		Game.Press("main/2player");
		Game.Press("main/login_register");
		// Each field is tapped before text is typed into it.
		Game.Run("tap 145 95", "type " + name, "tap 145 123", "type " + pass);
		Game.Press("Login!");
		Game.Run("wait 2");
	}

	/// <summary>A new player logged in through the login page, in the lobby's first tab.</summary>
	static Peer Enter()
	{
		// The account exists before the game starts, so the login page can use it.
		var me = new Peer();
		Game.Start();
		LogIn(me.Name, me.Pass);
		Tab("My Active\nGames");
		return me;
	}

	/// <summary>A game that a peer (white) opened and this player joined from the open games tab.</summary>
	static (Peer me, Peer peer, string id) Joined()
	{
		var me = Enter();
		var peer = new Peer();
		// The peer, playing white, opens a game; its CREATEGAMECODE is the game id.
		string id = peer.Get("action=creategame&oplayerid=0", "CREATEGAMECODE");
		Tab("All Open\nGames");
		// The label drawn at (4, 75) in the open-games list must show the new game's id.
		Assert.Equal(id, Player.Drawn.First(c => c.Kind == "Label" && c.Rect.x == 4 && c.Rect.y == 75).Text);
		Game.Press("Accept");
		Game.Run("wait 2");
		return (me, peer, id);
	}

	static string At(string square)
	{
		// Builds the coordinates from the square followed by a1. A FindPiece result below zero
		// means the square is empty and gives null.
		int id = Board.BoardMain.FindPiece(faile.ConvertChessNotationToCoordinateX(square + "a1", true), faile.ConvertChessNotationToCoordinateZ(square + "a1", true));
		return id < 0 ? null : Board.BoardMain.pieces[id].pname;
	}

	static void DrawResignPage()
	{
		Game.Run("tap 460 20", "frames 3");
		// If another page is open, draw_resign is not drawn, so one Back comes first.
		if (Game.Control("options/draw_resign") == null) Game.Press("main/UNDO");
		Game.Press("options/draw_resign");
	}

	[Fact]
	public void RegisterRefusesABadEmailAndTheServerMakesThePassword()
	{
		Game.Start();
		Game.Press("main/2player");
		Game.Press("main/login_register");
		string name = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
		// The address has no top-level part, so the check refuses it before .org is added below.
		Game.Run("tap 385 95", "type " + name, "tap 385 123", "type " + name + "@nowhere");
		Game.Press("Register!");
		Assert.NotNull(Game.Control("Email is invalid."));
		Game.Run("tap 385 123", "type .org");
		Game.Press("Register!");
		Game.Run("wait 2");
		string msg = Player.Drawn.Select(c => c.Text).First(t => t.StartsWith("Your account has been created. Your password is: "));
		string pass = msg.Substring(msg.LastIndexOf(' ') + 1);
		// The password read from the last word of the message logs in over plain HTTP.
		Assert.NotEmpty(Peer.Ask("", "action=login&user=" + name + "&pass=" + pass).GetValue("SERVER>0>RESPONSE>0>SID>0>_text"));
	}

	[Fact]
	public void LoginWithAWrongPasswordShowsTheErrorThenLogsIn()
	{
		var me = new Peer();
		Game.Start();
		Server.ExpireSessions();
		LogIn(me.Name, "wrong");
		// The wrong password is retried until the game shows its limit; eight seconds cover those
		// attempts.
		Game.Run("wait 8");
		Assert.NotNull(Game.Control("Login max attempts reached."));
		// Set directly: the login page takes its password from PlayerPass, so nothing is typed
		// before pressing Login.
		Networking.PlayerPass = me.Pass;
		Game.Press("main/UNDO");
		Game.Press("main/login_register");
		Game.Press("Login!");
		Game.Run("wait 2");
		Assert.Equal(me.Id, Networking.PlayerID);
		// GAME ID heads the lobby list, so the second login reached the lobby.
		Assert.NotNull(Game.Control("GAME ID"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ChangedLoginDetailsAreLoggedInAgain()
	{
		Enter();
		Game.Press("main/UNDO");
		Game.Press("main/login_register");
		// Adds x to the stored password, so the changed details force a new login, which fails.
		Game.Run("tap 145 123", "type x");
		Game.Press("Login!");
		Game.Run("wait 8");
		Assert.NotNull(Game.Control("Login max attempts reached."));
	}

	[Fact]
	public void LobbyTabsShowTheirListsAndPages()
	{
		Enter();
		// Registers one more account for the leaderboard.
		new Peer();
		for (int i = 0; i < 3; i++)
		{
			Game.Press("Add Game");
			Game.Run("wait 2");
		}
		// Three games at two rows a page: page 1 shows 1 - 2 and page 2 shows 3 - 3.
		Assert.NotNull(Game.Control("Game list retrieved (showing 1 - 2 of 3)."));
		Tab("2");
		Assert.NotNull(Game.Control("Game list retrieved (showing 3 - 3 of 3)."));
		Tab("All Open\nGames");
		Assert.True(Shown("Game list retrieved (showing 1 - 2 of "));
		// The open-games tab lists this player's own games with a Remove button on each of the two
		// rows on the page.
		Assert.Equal(2, Player.Drawn.Count(c => c.Text == "Remove"));
		Tab("Game\nHistory");
		// A new player has no finished games.
		Assert.Equal(0, Networking.LobbyListCount);
		Tab("Current\nLeaderboard");
		Assert.True(Shown("Player list retrieved (showing 1 - 2 of "));
		Tab("2");
		Assert.True(Shown("Player list retrieved (showing 3 - "));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AddGameThenRemoveIt()
	{
		Enter();
		Game.Press("Add Game");
		Game.Run("wait 2");
		Assert.Equal(1, Networking.LobbyListCount);
		Game.Press("Remove");
		Game.Run("wait 2");
		Assert.Equal(0, Networking.LobbyListCount);
		Assert.Null(Game.Control("Remove"));
	}

	[Fact]
	public void SecondPlayerJoinsAnOpenGame()
	{
		var (me, peer, id) = Joined();
		Assert.True(Board.BoardMain.networked);
		Assert.Equal(id, Board.BoardMain.networkedGameId);
		// The player who joins plays black.
		Assert.Equal(Config.PIECE_BTYPE, Board.BoardMain.colour);
		// Opponent info holds the name, the rating 1200 and Online, one per line.
		Assert.Equal(peer.Name + "\n1200\nOnline", GameObject.Find("GUIT - Opponent Info").guiText.text);
		Assert.Equal("IN PROGRESS", peer.Get("action=getnewmove&gameid=" + id, "GAMESTATUS"));
	}

	[Fact]
	public void MovesArriveOnTheOtherSideAndInAReloadedGame()
	{
		var (me, peer, id) = Joined();
		Assert.Equal("true", peer.Get("action=move&gameid=" + id + "&from=e2&to=e4", "MOVE"));
		// Six seconds cover the game's polling time before the peer's move shows on the board.
		Game.Run("wait 6");
		Assert.Equal("PawnE2", At("e4"));
		Game.Run("tap PawnE7", "tap SquareE5", "wait 3");
		// The peer reads black's reply as MOVENOCOMMA.
		Assert.Equal("e7e5", peer.Get("action=getnewmove&gameid=" + id, "NEWMOVE>0>MOVENOCOMMA"));
		// Restart keeps the settings file, so the stored login is used again, and Load rebuilds
		// both moves from the server.
		Game.Restart();
		Game.Press("main/2player");
		Game.Press("main/online");
		Game.Run("wait 2");
		Tab("My Active\nGames");
		Game.Press("Load");
		Game.Run("wait 2");
		Assert.Equal("PawnE2", At("e4"));
		Assert.Equal("PawnE7", At("e5"));
		Assert.Null(At("e2"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AMoveSentWithAPollOnAnExpiredSessionIsSentAfterTheLogin()
	{
		var (me, peer, id) = Joined();
		Assert.Equal("true", peer.Get("action=move&gameid=" + id + "&from=e2&to=e4", "MOVE"));
		Game.Run("wait 6");
		int poll = Networking.LatestMoveIntervalTime;
		while (Networking.LatestMoveIntervalTime == poll) Game.Run("frames 1");
		Game.Run("wait 4", "tap PawnE7", "tap SquareE5");
		Server.ExpireSessions(); // the move goes out on the next poll's tick
		Game.Run("wait 4");
		// The peer's session was expired too, so it logs in again for a new sid.
		string sid = Peer.Ask("", "action=login&user=" + peer.Name + "&pass=" + peer.Pass).GetValue("SERVER>0>RESPONSE>0>SID>0>_text");
		Assert.Equal("e7e5", Peer.Ask(sid, "action=getnewmove&gameid=" + id).GetValue("SERVER>0>RESPONSE>0>NEWMOVE>0>MOVENOCOMMA>0>_text"));
	}

	[Fact]
	public void ChatGoesBothWays()
	{
		var (me, peer, id) = Joined();
		// This tap opens the chat line; three frames let it appear before typing.
		Game.Run("tap 456 256", "frames 3", "type hello there", "wait 2");
		// The server's message reads name&gt; in the text the peer gets back.
		Assert.EndsWith(me.Name + "&gt; hello there", peer.Get("action=getnewmove&gameid=" + id, "MSG"));
		// EscapeDataString keeps & " < > intact in the query; the game must show them as typed.
		Assert.Equal("true", peer.Get("action=sendgamechat&gameid=" + id + "&msg=" + Uri.EscapeDataString("hi & \"<you>\""), "SENTMSG"));
		Game.Run("wait 6");
		Assert.EndsWith("<" + peer.Name + "> hi & \"<you>\"", GameObject.Find("GUIT - Chat Text").guiText.text);
	}

	[Fact]
	public void DrawOfferedDeclinedThenOfferedAgainAndAccepted()
	{
		var (me, peer, id) = Joined();
		Assert.Equal("true", peer.Get("action=move&gameid=" + id + "&from=e2&to=e4", "MOVE"));
		Assert.Equal("true", peer.Get("action=drawgame&gameid=" + id, "DRAW"));
		Game.Run("wait 6");
		Assert.Equal("A draw has been offered.\nDo you accept?", GameObject.Find("GUIT - Text").guiText.text);
		Game.Run("tap PawnE7", "tap SquareE5", "wait 1"); // the board takes no tap while the question is up
		Assert.Equal("PawnE7", At("e7"));
		// This tap declines the offer, and the peer then reads an empty DRAWCODE.
		Game.Run("tap 291 190", "wait 2");
		Assert.Equal("", peer.Get("action=getnewmove&gameid=" + id, "DRAWCODE"));
		DrawResignPage();
		Game.Press("draw_resign/offerdraw");
		Game.Run("wait 2");
		Assert.NotNull(Game.Control("Draw was successfully offered."));
		Assert.Equal("IDS_DRAW_REQUESTED", peer.Get("action=getnewmove&gameid=" + id, "DRAWCODE"));
		// The peer accepts by offering a draw of its own.
		Assert.Equal("true", peer.Get("action=drawgame&gameid=" + id, "DRAW"));
		Game.Press("main/UNDO");
		// Two presses of Back close the draw page and the options, so play and polling go on.
		Game.Press("main/UNDO");
		Game.Run("wait 6");
		// Game 10 is the drawn end, and the server agrees with DRAW.
		Assert.Equal(10, Board.BoardMain.game);
		Assert.Equal("DRAW", peer.Get("action=getnewmove&gameid=" + id, "GAMESTATUS"));
	}

	[Fact]
	public void ResignLosesTheGameAndItShowsInTheHistory()
	{
		var (me, peer, id) = Joined();
		DrawResignPage();
		Game.Press("draw_resign/resign");
		Game.Run("wait 2");
		Assert.NotNull(Game.Control("This game has been resigned."));
		// Game 2 is a white win, the same as WHITE WON on the server.
		Assert.Equal(2, Board.BoardMain.game);
		Assert.Equal("WHITE WON", peer.Get("action=getnewmove&gameid=" + id, "GAMESTATUS"));
		Game.Press("main/UNDO");
		Game.Press("options/quit");
		Game.Press("main/2player");
		Game.Press("main/online");
		Game.Run("wait 2");
		Tab("Game\nHistory");
		Game.Run("wait 2"); // the quit's logout may land after the lobby's first list: then it logs in again
		// The history row for the resigned game reads Lost.
		Assert.NotNull(Game.Control("Lost"));
	}

	[Fact]
	public void QuittingLogsOut()
	{
		Enter();
		string sid = Networking.SID;
		Assert.NotEmpty(sid);
		Player.Quit();
		// Polls up to 250 times, 20 ms apart, until the old sid gets an error, which gives the
		// logout time to reach the server.
		for (int i = 0; i < 250 && Peer.Ask(sid, "action=gamelist").GetValue("SERVER>0>RESPONSE>0>ERROR>0>_text") == null; i++) Thread.Sleep(20);
		Assert.Equal("IDS_SESSION_ID_INVALID", Peer.Ask(sid, "action=gamelist").GetValue("SERVER>0>RESPONSE>0>ERROR>0>_text"));
	}

	[Fact]
	public void XMLParserReadsAttributesTextRepeatedTagsAndEntities()
	{
		XMLNode x = new XMLParser().Parse("<?xml version=\"1.0\"?><R a=\"1\" b=\"x &amp; y\">\n <T>hi &lt;there&gt; &#x41;&quot;</T>\n"
			+ " <G><I>1</I><I k=\"2\">two</I></G><E/><C><![CDATA[<raw>]]></C></R>");
		Assert.Equal("1", x.GetValue("R>0>@a"));
		Assert.Equal("x & y", x.GetValue("R>0>@b"));
		Assert.Equal("hi <there> A\"", x.GetValue("R>0>T>0>_text"));
		// The root's own text is empty, though whitespace lies between its children.
		Assert.Equal("", x.GetValue("R>0>_text"));
		Assert.Equal(2, x.GetNodeList("R>0>G>0>I").length);
		Assert.Equal("two", x.GetValue("R>0>G>0>I>1>_text"));
		Assert.Equal("2", x.GetNode("R>0>G>0>I>1").GetValue("@k"));
		Assert.Equal("", x.GetValue("R>0>E>0>_text"));
		Assert.Equal("<raw>", x.GetValue("R>0>C>0>_text"));
		// Malformed input gives null, not an exception.
		Assert.Null(Networking.GetXmlValue(new XMLParser().Parse("not <xml"), "SERVER>0>RESPONSE>0>ERROR>0>_text"));
	}

	[Fact]
	public void AServerErrorShowsAndAnExpiredSessionIsLoggedInAgain()
	{
		Enter();
		// An id the server does not know gives the load error text.
		Networking.LoadGame("999999");
		Game.Run("wait 2");
		Assert.Equal("Could not load the game, please try again.", Networking.NetworkStatusText);
		string sid = Networking.SID;
		Server.ExpireSessions();
		Tab("All Open\nGames");
		Game.Run("wait 2");
		// After the expiry, the tab change logs in again, with a new SID and the player id kept.
		Assert.NotEqual(sid, Networking.SID);
		Assert.NotEmpty(Networking.PlayerID);
		Assert.True(Networking.LobbyListCount >= 0);
		Assert.Empty(Player.Errors);
	}
}
