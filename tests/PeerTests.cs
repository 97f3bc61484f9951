/*
 * Plays Game Center matchmaking and WiFi/Bluetooth games against a PeerLink end that the test
 * holds. The nested Peer opens a link on a free loopback port, the game connects to it through
 * PeerConnectPort, and each message the game sends is kept as its method name and text until Wait
 * takes it. Until runs frames in small steps until a condition holds. The handshake theories call
 * the components on the main camera directly and read private statics by reflection to see which
 * side creates the game, while the achievement tests end games on chosen terms and compare the
 * queued keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Game Center and WiFi/Bluetooth: the game against a PeerLink end held by the test.</summary>
public class PeerTests
{
	/// <summary>The other player's end of the link, listening on a free loopback port.</summary>
	sealed class Peer : IDisposable
	{
		/// <summary>
		/// The port is handed to the game as PeerConnectPort.
		/// </summary>
		public readonly int Port = FreePort();
		public readonly PeerLink Link;
		readonly List<string> got = new List<string>();

		public Peer(string id, string alias)
		{
			// Only the message callback records anything: method, a space, then the text.
			Link = new PeerLink(id, alias, l => { }, (o, m, t) => got.Add(m + " " + t), l => { });
			Link.Open(Port, 0);
		}

		/// <summary>Runs frames until the game sends this method; its text.</summary>
		public string Wait(string method)
		{
			string r = null;
			// Wait takes the earliest matching message and removes it, so a second wait for the
			// same method needs a new message.
			Until(() => (r = got.FirstOrDefault(g => g.StartsWith(method + " "))) != null, method);
			got.Remove(r);
			return r.Substring(method.Length + 1);
		}

		/// <summary>
		/// Addressed to Main Camera, where the game's handler components sit; the send must
		/// succeed.
		/// </summary>
		public void Send(string method, string text) => Assert.True(Link.Send("Main Camera", method, text));
		public void Dispose() => Link.Close();
	}

	static int FreePort()
	{
		// Listening on port 0 lets the system pick a free port, which is read and then released.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	static void Until(Func<bool> done, string what)
	{
		// Up to 2000 rounds of two frames and 3 ms each. The final check fails with the frame
		// dump.
		for (int i = 0; i < 2000 && !done(); i++)
		{
			Game.Run("frames 2");
			Thread.Sleep(3);
		}
		Assert.True(done(), "waited in vain for " + what + "\n" + Player.Dump());
	}

	static string Text(string obj) => GameObject.Find(obj).guiText.text;
	static string Dialog => Text("GUIT - Text");
	static Board B => Board.BoardMain;
	static T OnMainCamera<T>() where T : Component => (T)GameObject.Find("Main Camera").GetComponent(typeof(T));
	/// <summary>
	/// Private static fields only.
	/// </summary>
	static FieldInfo F<T>(string name) => typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
	/// <summary>
	/// Sorted keys joined by spaces, or an empty string when nothing is queued, to compare with the
	/// expected lists.
	/// </summary>
	static string Queued => string.Join(" ", ((Hashtable)F<GameCenter>("QueuedAchievements").GetValue(null)).Keys.Cast<string>().OrderBy(k => k));

	static string Logged(Action a)
	{
		var o = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		// Console output is restored even when the action throws.
		try { a(); } finally { Console.SetOut(o); }
		return w.ToString();
	}

	/// <summary>The Bluetooth page through the two-player page, as the build switch routes it.</summary>
	static void BluetoothPage(Action a)
	{
		// Must be set after Game.Start, whose reset would clear it. It sends the online button to
		// the Bluetooth page.
		Config.GAME_DEBUG_BLUETOOTH_MENU = 1;
		Game.Press("main/2player");
		Game.Press("main/online");
		a();
	}

	[Fact]
	public void GameCenterPageWithoutAndWithSignIn()
	{
		Game.Start();
		// Set after Start for the same reason; the frame lets the game take the switches up.
		Config.GAME_DEBUG_GC = Config.GAME_DEBUG_GC_AUTH = 1;
		Game.Run("frames 1");
		Game.Press("main/GAMECENTER");
		Assert.NotNull(Game.Control("Game Center has not been authenticated yet."));
		Game.Press("main/AUTH");
		Assert.NotNull(Game.Control("Game Center Player has NOT been authenticated."));

		// A second Start with stored sign-in prefs, on a new settings file and reset statics.
		Game.Start("GameCenterPlayerId=G:ann", "GameCenterAlias=Ann");
		Assert.True(Config.GameCenterIsAuthenticated);
		Assert.Equal("G:ann", Config.GameCenterLastPlayerId);
		Game.Press("main/GAMECENTER");
		Assert.Null(Game.Control("main/AUTH"));
		// The achievement and leaderboard buttons print to the console, which Logged captures.
		string log = Logged(() => { Game.Press("main/ACH"); Game.Press("main/LEADERBD"); });
		Assert.Contains("Game Center achievements:", log);
		Assert.Contains("Game Center leaderboard (AllTime):", log);
	}

	[Fact]
	public void AOnePlayerWinIsReportedThroughTheQueueAndShownAsCompleted()
	{
		// Cleared before Start, so no achievement from another test counts as done.
		GameCenterBinding.resetAchievements();
		Game.Start("GameCenterPlayerId=G:win", "GameCenterAlias=Win");
		Game.Press("main/1player");
		B.game = 2; // the engine's verdict: black, the computer, is mated
		// Seven seconds cover the game's end and the first report.
		Game.Run("wait 7");
		Assert.EndsWith("' has been unlocked!", Text("GUIT - Achievement Text"));
		Assert.NotEqual("", Queued); // one report each 6 s: The_elitists (all back pieces left) waits its turn
		Game.Run("wait 6");
		Assert.Equal("", Queued);
		Assert.True(GameCenter.IsAchievementCompleted("First_computer_win"));
		Assert.True(GameCenter.IsAchievementCompleted("The_elitists"));
		Game.Run("tap 170 185"); // Continue
		Game.Press("main/GAMECENTER");
		Assert.Contains("First computer win 100%", Logged(() => Game.Press("main/ACH")));
	}

	[Fact]
	public void MatchmakingHandshakesLogsInJoinsTheCreatorsGameAndPlaysThroughTheServer()
	{
		string url = OnlineServer.Url;
		var http = new HttpClient();
		Func<string, string> get = q => http.GetStringAsync(url + q).Result;
		using var peer = new Peer("G:A", "Pia");
		Game.Start("GameCenterPlayerId=G:B", "GameCenterAlias=Bea", "ServerURL=" + url, "PeerConnectPort=" + peer.Port);
		Game.Press("main/GAMECENTER");
		Game.Press("main/online");
		Until(() => Game.Control("Game Center") != null, "the lobby");
		Game.Press("Game Center");
		// The handshake reads id|number. The game's number is echoed back, so only the ids decide.
		string[] hs = peer.Wait("receiveMessageHandshake").Split('|');
		Assert.Equal("G:B", hs[0]);
		peer.Send("receiveMessageHandshake", "G:A|" + hs[1]); // a tie: the lower id, the peer's, creates
		// The game sends its own server player id so the creator can open a game for it.
		string bea = peer.Wait("receiveMessageEGPlayerID");

		// The peer logs in on the same server under its Game Center id and opens a game for that
		// player. The game id goes over the link.
		string sid = Regex.Match(get("action=login&user=Pia&pass=&agcid=" + Misc.Base64Encode("G:A") + "&agcname=Pia"), "<SID>(.*?)</SID>").Groups[1].Value;
		string game = Regex.Match(get("sid=" + sid + "&action=creategame&oplayerid=" + bea), "<CREATEGAMECODE>(.*?)</CREATEGAMECODE>").Groups[1].Value;
		peer.Send("receiveMessageGameCreated", game);
		Until(() => B != null && B.networked && Text("GUIT - Opponent Info").StartsWith("Pia"), "the joined game");

		get("sid=" + sid + "&action=move&gameid=" + game + "&from=e2&to=e4");
		// The server holds the move; the link notice only tells the game to fetch it.
		peer.Send("receiveMessageMoveNotification", "");
		Until(() => B.historyOfMoves.length == 1, "the peer's move");
		Game.Run("wait 2", "tap PawnE7", "tap SquareE5");
		peer.Wait("receiveMessageMoveNotification");
		Game.Run("tap 456 256", "type hi pia");
		string news = "";
		// Polls the server until the chat arrives; the same reply must also carry black's move.
		Until(() => (news = get("sid=" + sid + "&action=getnewmove&gameid=" + game + "&lastchatid=0")).Contains("hi pia"), "the chat on the server");
		Assert.Contains("e7e5", news);

		peer.Link.Close();
		// Closing the link makes the game show the disconnect dialog.
		Until(() => Dialog == GameCenter.MSG_PLAYER_DISCONNECTED, "the disconnect");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void BluetoothPickerConnectsTheCreatorStartsAndMovesAndChatPassOverTheLink()
	{
		using var peer = new Peer("G:2", "Pia");
		Game.Start("GameCenterPlayerId=G:1", "GameCenterAlias=Ann", "PeerConnectPort=" + peer.Port);
		BluetoothPage(() => Game.Press("load_save/BOTTOM_LOAD"));
		// The first field, 0, says the game has no saved slot.
		Assert.Equal("0", peer.Wait("WiFiBluetoothReceiveHandshake").Split('|')[0]);
		peer.Send("WiFiBluetoothReceiveHandshake", "0|99"); // above every draw: the game creates
		// An empty load-game text starts a new game, and the creator plays white.
		Assert.Equal("", peer.Wait("WiFiBluetoothReceiveLoadGame"));
		Assert.True(B.isBluetooth);
		Assert.Equal(Config.PIECE_WTYPE, B.colour);

		Game.Run("tap PawnE2", "tap SquareE4", "wait 1");
		Assert.Equal("e2e4", peer.Wait("WiFiBluetoothReceiveMove"));
		peer.Send("WiFiBluetoothReceiveMove", "e7e5");
		// Both moves are in, and the game tells its player to move.
		Until(() => B.historyOfMoves.length == 2 && B.turnString == "Your move.", "the peer's move");
		Game.Run("tap 456 256", "type hi pia");
		Assert.Equal("hi pia", peer.Wait("WiFiBluetoothReceiveChatMessage"));
		peer.Send("WiFiBluetoothReceiveChatMessage", "hi ann");
		Until(() => Text("GUIT - Chat Text").EndsWith("<Pia> hi ann"), "the peer's chat");

		peer.Link.Close();
		Until(() => Dialog == GameCenter.MSG_PLAYER_DISCONNECTED, "the disconnect");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void BluetoothSavedSlotGoesToThePeerAndLoadsThere()
	{
		string xml;
		using (var peer = new Peer("G:2", "Pia"))
		{
			Game.Start("GameCenterPlayerId=G:1", "GameCenterAlias=Ann", "PeerConnectPort=" + peer.Port);
			Game.Press("main/2player");
			Game.Press("main/2playerlocal");
			Game.Run("tap PawnE2", "tap SquareE4", "wait 1");
			// Saves the local game to slot 1 and quits it, so the Bluetooth page can send that
			// slot.
			B.Save(Config.GAME_SAVE_NAME + 1);
			Menu.instance.QuitGame(false);
			Game.Run("frames 1");
			BluetoothPage(() => { Game.Press("load_save/slot1_set"); Game.Press("load_save/BOTTOM_LOAD"); });
			// The first field, 1, says the game has a slot to load.
			Assert.StartsWith("1|", peer.Wait("WiFiBluetoothReceiveHandshake"));
			peer.Send("WiFiBluetoothReceiveHandshake", "0|0"); // a lower number, but the game has the slot
			xml = peer.Wait("WiFiBluetoothReceiveLoadGame");
			Assert.Contains("<WHITE>G:1</WHITE>", xml);
			// The saved XML names the game's own alias as OPPONENT_NAME.
			Assert.Contains("<OPPONENT_NAME>Ann</OPPONENT_NAME>", xml);
			Assert.Contains("<MOVENOCOMMA>e2e4</MOVENOCOMMA>", xml);
			Assert.True(B.isBluetooth);
		}
		// Swaps roles: the game is now G:2 and the test peer sends the saved XML as Ann.
		using (var peer = new Peer("G:1", "Ann"))
		{
			Game.Start("GameCenterPlayerId=G:2", "GameCenterAlias=Pia", "PeerConnectPort=" + peer.Port);
			BluetoothPage(() => Game.Press("load_save/BOTTOM_LOAD"));
			peer.Wait("WiFiBluetoothReceiveHandshake");
			// The peer has a slot, so the game does not create and waits for the XML.
			peer.Send("WiFiBluetoothReceiveHandshake", "1|50");
			peer.Send("WiFiBluetoothReceiveLoadGame", xml);
			// The loaded game puts this side on black, with one move made and black to move.
			Until(() => B != null && B.isBluetooth && B.colour == Config.PIECE_BTYPE, "the loaded game");
			Assert.Equal(1, B.historyOfMoves.length);
			Assert.Equal("Your move.", B.turnString);
			Assert.Empty(Player.Errors);
		}
	}

	[Fact]
	public void BluetoothPickerWithNoPeerIsCancelledAndThePageReturns()
	{
		Game.Start("GameCenterPlayerId=G:1");
		BluetoothPage(() => Game.Press("load_save/BOTTOM_LOAD"));
		// With no peer to connect, the picker closes and the page stays.
		Assert.False(WiFiBluetooth.PeerPickerEnabled);
		Assert.NotNull(Game.Control("load_save/BOTTOM_LOAD"));
	}

	/// <summary>
	/// Rows are the game's slot (-1 for none), the peer's slot flag and number, the game's number,
	/// the ids, and whether the game creates. A higher peer number makes the game create, a tie
	/// goes to the lower id, a side with a slot beats one without, and two slots fall back to the
	/// numbers, as in 40 against 12.
	/// </summary>
	[Theory]
	[InlineData(-1, "0|40", 12, "G:1", "G:2", true)]
	[InlineData(-1, "0|12", 40, "G:1", "G:2", false)]
	[InlineData(-1, "0|30", 30, "G:1", "G:2", true)]
	[InlineData(-1, "0|30", 30, "G:2", "G:1", false)]
	[InlineData(2, "0|5", 90, "G:1", "G:2", true)]
	[InlineData(-1, "1|90", 5, "G:1", "G:2", false)]
	[InlineData(2, "1|40", 12, "G:1", "G:2", true)]
	public void BluetoothHandshakeCreator(int slot, string msg, int mine, string me, string other, bool creator)
	{
		Game.Start("GameCenterPlayerId=" + me);
		WiFiBluetooth.ShowPeerPicker(slot);
		// Set after ShowPeerPicker and before the handshake that compares it.
		F<WiFiBluetooth>("MyRandomCreateGameNumber").SetValue(null, mine);
		var w = OnMainCamera<WiFiBluetooth>();
		w.PeerConnected(other);
		w.WiFiBluetoothReceiveHandshake(msg);
		Assert.Equal(creator, F<WiFiBluetooth>("GameCreator").GetValue(null));
		w.WiFiBluetoothReceiveHandshake("30");
		// A message with no | fails the handshake and shows the dialog.
		Assert.Equal(GameCenter.MSG_HANDSHAKE_FAILED, Dialog);
	}

	/// <summary>
	/// A higher peer number makes the game create; at 30 against 30 the lower id, G:1 against G:2,
	/// creates, and G:0 takes it from G:1.
	/// </summary>
	[Theory]
	[InlineData(12, "G:2|40", "G:1", true)]
	[InlineData(40, "G:2|12", "G:1", false)]
	[InlineData(30, "G:2|30", "G:1", true)]
	[InlineData(30, "G:0|30", "G:1", false)]
	public void MatchmakingHandshakeCreator(int mine, string msg, string me, bool creator)
	{
		Game.Start("GameCenterPlayerId=" + me);
		var g = OnMainCamera<GameCenter>();
		GameCenter.showMatchmaker();
		g.receiveMessageHandshake("G:9|1"); // before a match: ignored
		Assert.NotEqual("G:9", Config.GameCenterOpponentPlayerId);
		// A match found opens the way for the handshake.
		g.matchmakerFoundMatch(1);
		F<GameCenter>("MyRandomCreateGameNumber").SetValue(null, mine);
		g.receiveMessageHandshake(msg);
		Assert.Equal(creator, F<GameCenter>("GameCreator").GetValue(null));
		// The opponent id is taken from the handshake's first field.
		Assert.Equal(msg.Split('|')[0], Config.GameCenterOpponentPlayerId);
		// A message with no number fails the handshake.
		g.receiveMessageHandshake("G:2");
		Assert.Equal(GameCenter.MSG_HANDSHAKE_FAILED, Dialog);
		GameCenter.StartGameCancelled();
		Networking.GetLogin = false; // no frame ran: the login the handshake asked for is not made
	}

	/// <summary>A game ended by WriteGameOver in each kind of game; what GCAchievements queues.</summary>
	[Theory]
	[InlineData("computer", 2, 10, 0, false, false, "First_computer_win The_elitists")]
	[InlineData("computer", 2, 4, 0, false, false, "First_computer_win The_elitists Two_move_checkmate")]
	[InlineData("computer", 1, 10, 0, false, false, "")]
	[InlineData("computer", 2, 10, 0, true, false, "")]
	[InlineData("networked", 2, 10, 1, false, false, "Outmanned_but_not_outgunned The_elitists")]
	[InlineData("networked", 2, 5, 0, false, true, "")]
	[InlineData("local", 1, 6, 0, false, false, "Three_move_checkmate")]
	public void AchievementConditions(string kind, int result, int moves, int lostPawns, bool loadedFinished, bool resigned, string queued)
	{
		GameCenterBinding.resetAchievements();
		Game.Start("GameCenterPlayerId=G:cond");
		// A one-player game provides the board; its kind flags are then overridden.
		Game.Press("main/1player");
		((Hashtable)F<GameCenter>("QueuedAchievements").GetValue(null)).Clear();
		B.computer = kind == "computer";
		B.networked = kind == "networked";
		B.is2PlayerLocal = kind == "local";
		// Empty moves only raise the count that the checks read.
		for (int i = 0; i < moves; i++) B.historyOfMoves.Add(new Move());
		// Marks as dead the given number of pawns whose names end in 2.
		foreach (var p in B.pieces.Where(p => p.go.name.StartsWith("Pawn") && p.go.name.EndsWith("2")).Take(lostPawns))
			p.flags |= GenericObject.FLAG_DEAD;
		B.gameLoadedToCompletion = loadedFinished;
		B.networkedGameResigned = resigned;
		B.game = result;
		B.WriteGameOver();
		Assert.Equal(queued, Queued);
		B.WriteGameOver(); // checked once a game
		// Running the check directly does not add to the queue either.
		GCAchievements.IsAchievementAccomplished();
		Assert.Equal(queued, Queued);
	}

	[Fact]
	public void AFailedAchievementReportStaysQueuedAndIsSentAfterSignIn()
	{
		GameCenterBinding.resetAchievements();
		Game.Start("GameCenterPlayerId=G:retry");
		PlayerPrefs.SetString("GameCenterPlayerId", "");
		// With the stored id cleared, sign-in fails.
		GameCenterBinding.authenticateLocalPlayer();
		Game.Run("frames 2");
		Assert.False(Config.GameCenterIsAuthenticated);
		Config.GAME_DEBUG_GC = 1; // the page then counts the player as signed in, as the plugin does not
		Game.Press("main/GAMECENTER");
		GameCenter.QueueAchievement("Win_with_Rook", 100);
		GameCenter.QueueAchievement("Win_with_Pawn", 0); // a value of 0 is never reported: it must not hold up the rest
		// Thirteen seconds give the queue more than two of its six-second report turns.
		Game.Run("wait 13");
		Assert.Contains("Win_with_Rook", Queued);
		// The report failed while signed out, so it stays queued and not completed.
		Assert.False(GameCenter.IsAchievementCompleted("Win_with_Rook"));

		Game.Restart("GameCenterPlayerId=G:retry"); // signed in again: the queue comes back from the settings
		Game.Run("wait 13");
		Assert.Equal("", Queued);
		Assert.True(GameCenter.IsAchievementCompleted("Win_with_Rook"));
		// The zero-value entry is never reported, yet the queue is empty.
		Assert.False(GameCenter.IsAchievementCompleted("Win_with_Pawn"));
	}
}
