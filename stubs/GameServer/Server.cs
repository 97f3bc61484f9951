// Stand-in for the game's HTTP server: answers the actions the game's Networking sends, in the XML
// it reads, from state kept in memory. Listens on 127.0.0.1 only. Not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	public class Server
	{
		const int Rating = 1200;
		const int MaxOpenGames = 50;

		class Player
		{
			public int Id, Wins;
			public string Name, Pass, Email, GcId;
			public List<string[]> Notes = new List<string[]>();
		}

		class Chat
		{
			public int Id, From;
			public string Text;
		}

		class Game
		{
			public int Id, White, Black, Invited, DrawOfferBy;
			public bool Accepted, Resigned;
			public string Result = "";
			public long Created;
			public List<string> Moves = new List<string>();
			public List<Chat> Chats = new List<Chat>();
			public int Opponent(int p) { return p == White ? Black : White; }
			public bool Has(int p) { return p != 0 && (p == White || p == Black); }
		}

		readonly List<Player> players = new List<Player>();
		readonly List<Game> games = new List<Game>();
		readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
		int nextChat = 1;
		HttpListener listener;
		Thread thread;

		/// <summary>Rows per lobby page, sent at login as LOBBY_LIST_ROW_LIMIT.</summary>
		public int Rows = 10;
		public int Port { get; private set; }
		/// <summary>Print each request to standard output.</summary>
		public bool Verbose;

		/// <summary>Listens on http://127.0.0.1:port/ (port 0: a free one, see Port).</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener t = new TcpListener(IPAddress.Loopback, 0);
				t.Start();
				port = ((IPEndPoint)t.LocalEndpoint).Port;
				t.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
			thread.Join();
		}

		/// <summary>Ends every session, as when they time out: the next request gets IDS_SESSION_ID_INVALID.</summary>
		public void ExpireSessions()
		{
			lock (this)
				sessions.Clear();
		}

		public static void Main(string[] args)
		{
			Server s = new Server { Verbose = true };
			int port = 8080;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--rows") s.Rows = int.Parse(args[i + 1]);
			}
			s.Start(port);
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + s.Port + "/mobile.php?");
			Thread.Sleep(Timeout.Infinite);
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				string raw = ctx.Request.RawUrl ?? "";
				int q = raw.IndexOf('?');
				Dictionary<string, string> args = new Dictionary<string, string>();
				foreach (string pair in (q < 0 ? "" : raw.Substring(q + 1)).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq <= 0) continue;
					string key = pair.Substring(0, eq), v = pair.Substring(eq + 1);
					// sid is base64 sent unescaped: its '+' stays a '+'.
					v = Uri.UnescapeDataString(key == "sid" ? v : v.Replace('+', ' '));
					args[key] = new string(v.Where(c => c >= ' ').ToArray());
				}
				if (Verbose) Console.WriteLine(raw);
				byte[] body = new byte[0];
				ctx.Response.StatusCode = 404;
				if (raw.StartsWith("/mobile.php"))
				{
					XElement answer;
					lock (this)
						answer = new XElement("SERVER", new XElement("RESPONSE", Answer(args)));
					body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + answer);
					ctx.Response.StatusCode = 200;
				}
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				try { ctx.Response.OutputStream.Write(body, 0, body.Length); ctx.Response.Close(); }
				catch (Exception) { }
			}
		}

		static XElement E(string name, object value) { return new XElement(name, value ?? ""); }

		static string Arg(Dictionary<string, string> a, string key)
		{
			string v;
			return a.TryGetValue(key, out v) ? v : "";
		}

		static int Int(string s)
		{
			int v;
			return int.TryParse(s, out v) ? v : 0;
		}

		Player PlayerById(int id) { return players.FirstOrDefault(p => p.Id == id); }

		string Online(int id) { return sessions.ContainsValue(id) ? "Online" : "Offline"; }

		object[] Answer(Dictionary<string, string> a)
		{
			string action = Arg(a, "action");
			if (action == "register") return Register(Arg(a, "userid"), Arg(a, "email"));
			if (action == "login") return Login(a);
			int me;
			if (!sessions.TryGetValue(Arg(a, "sid"), out me)) return Error("IDS_SESSION_ID_INVALID");
			Player player = PlayerById(me);
			int start = Math.Max(0, Int(Arg(a, "start")));
			switch (action)
			{
			case "logout":
				sessions.Remove(Arg(a, "sid"));
				return new object[] { E("LOGOUT", "true") };
			case "gamelist":
				return Lobby(player, start, g => g.Result == "" && (g.Has(me) || (!g.Accepted && g.Invited == me)));
			case "openchallenges":
				return Lobby(player, start, g => !g.Accepted && g.Invited == 0);
			case "gamelistcompleted":
				return Lobby(player, start, g => g.Result != "" && g.Has(me));
			case "topplayerlist":
				List<Player> top = players.OrderByDescending(p => p.Wins).ThenBy(p => p.Id).ToList();
				return new object[] { E("PLAYER_CNT", top.Count), ServerMsg() }
					.Concat(top.Skip(start).Take(Rows).Select(p => new XElement("PLAYER", E("USERID", p.Name), E("POINTS", Rating)))).ToArray();
			case "creategame":
				return new object[] { E("CREATEGAMECODE", CreateGame(me, Int(Arg(a, "oplayerid")))) };
			}
			Game game = games.FirstOrDefault(g => g.Id.ToString() == Arg(a, "gameid"));
			if (game == null) return Error("IDS_INVALID_GAME");
			bool open = !game.Accepted && game.White != me && (game.Invited == 0 || game.Invited == me);
			bool revocable = !game.Accepted && game.White == me;
			if (action == "revokegame")
			{
				if (revocable) games.Remove(game);
				return new object[] { E("REVOKEGAME", revocable ? "true" : "false") };
			}
			if (action == "acceptgame" || action == "acceptopenchallenge")
			{
				if (open)
				{
					game.Accepted = true;
					game.Black = me;
					PlayerById(game.White).Notes.Add(new[] { "ACCEPT", game.Id.ToString() });
				}
				return new object[] { E("ACCEPTGAME", open ? "true" : "false") };
			}
			if (!game.Has(me)) return Error("IDS_INVALID_GAME");
			int other = game.Opponent(me);
			bool playing = game.Accepted && game.Result == "";
			switch (action)
			{
			case "getallmoves":
				player.Notes.RemoveAll(n => n[1] == game.Id.ToString());
				return new object[] {
					E("WHITE", game.White), E("OPPONENT_NAME", PlayerById(other == 0 ? game.Invited : other)?.Name),
					E("OPPONENT_ONLINE", other == 0 ? "" : Online(other)), E("OPPONENT_RATING", Rating),
					E("NUMBEROFMOVES", game.Moves.Count),
					new XElement("MOVES", game.Moves.Select((m, i) => new XElement("MOVE", E("MOVENUMBER", i + 1),
						E("MOVECOMMA", m.Substring(0, 2) + "," + m.Substring(2)), E("MOVENOCOMMA", m)))),
					E("MSG", ChatText(game, 0)) };
			case "getnewmove":
				player.Notes.RemoveAll(n => n[1] == game.Id.ToString());
				bool theirs = game.Moves.Count > 0 && ((game.Moves.Count % 2 == 1) == (game.White == other));
				return new object[] {
					new XElement("NEWMOVE", E("MOVENOCOMMA", theirs ? game.Moves[game.Moves.Count - 1] : "*")),
					E("GAMESTATUS", Status(game)), E("DRAWCODE", game.Result == "D" ? "IDS_DRAW" : game.DrawOfferBy == other && other != 0 ? "IDS_DRAW_REQUESTED" : ""),
					E("RESIGNED", game.Resigned ? "true" : "false"), E("OPPONENT_RATING", Rating),
					E("OPPONENT_ONLINE", other == 0 ? "" : Online(other)), E("RATING", Rating), E("WIN", player.Wins),
					E("MSG", ChatText(game, Int(Arg(a, "lastchatid")))) };
			case "move":
				string from = Arg(a, "from").ToLowerInvariant(), to = Arg(a, "to");
				bool ok = playing && (game.Moves.Count % 2 == 0) == (game.White == me) && Square(from) && to.Length >= 2 && to.Length <= 3 && Square(to.Substring(0, 2).ToLowerInvariant());
				if (ok)
				{
					game.Moves.Add(from + to.Substring(0, 2).ToLowerInvariant() + to.Substring(2).ToUpperInvariant());
					PlayerById(other).Notes.Add(new[] { "MOVE", game.Id.ToString() });
				}
				return new object[] { E("MOVE", ok ? "true" : "false"), E("GAMESTATUS", Status(game)) };
			case "resigngame":
				if (playing)
				{
					game.Resigned = true;
					Finish(game, game.White == me ? "B" : "W");
				}
				return new object[] { E("RESIGN", playing ? "true" : "false"), E("RATING", Rating) };
			case "drawgame":
				if (playing)
				{
					if (game.DrawOfferBy == other) Finish(game, "D");
					else game.DrawOfferBy = me;
				}
				return new object[] { E("DRAW", playing ? "true" : "false"), E("RATING", Rating) };
			case "revokedrawgame":
				bool offered = playing && game.DrawOfferBy != 0;
				game.DrawOfferBy = 0;
				return new object[] { E("DRAWCODE", offered ? "true" : "false") };
			case "sendgamechat":
				string msg = Arg(a, "msg");
				if (msg == "") return new object[] { E("SENTMSG", "false") };
				Chat c = new Chat { Id = nextChat++, From = me, Text = msg };
				game.Chats.Add(c);
				return new object[] { E("SENTMSG", "true"), E("CHATID", c.Id) };
			}
			return Error("IDS_UNKNOWN_ACTION");
		}

		static object[] Error(string text) { return new object[] { E("ERROR", text) }; }

		static XElement ServerMsg() { return new XElement("SERVERMSG", E("MESSAGE", "")); }

		static bool Square(string s) { return s.Length == 2 && s[0] >= 'a' && s[0] <= 'h' && s[1] >= '1' && s[1] <= '8'; }

		static string Status(Game g)
		{
			return g.Result == "W" ? "WHITE WON" : g.Result == "B" ? "BLACK WON" : g.Result == "D" ? "DRAW" : "IN PROGRESS";
		}

		void Finish(Game g, string result)
		{
			g.Result = result;
			g.DrawOfferBy = 0;
			if (result != "D") PlayerById(result == "W" ? g.White : g.Black).Wins++;
		}

		/// <summary>Chat after lastId as the game reads it: lines "id text" joined by the text "&amp;#x10;&amp;#x10;", the text's markup characters as character references.</summary>
		string ChatText(Game g, int lastId)
		{
			return string.Join("&#x10;&#x10;", g.Chats.Where(c => c.Id > lastId).Select(c => c.Id + " " +
				("<" + PlayerById(c.From).Name + "> " + c.Text).Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&#x27;").Replace("\"", "&#x22;")));
		}

		object[] Register(string name, string email)
		{
			string text;
			if (name.Trim() == "" || !email.Contains('@'))
				text = "A username and a valid email are required.";
			else if (players.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
				text = "That username is already taken.";
			else
			{
				Player p = NewPlayer(name);
				p.Email = email;
				text = "Your account has been created. Your password is: " + p.Pass;
			}
			return new object[] { E("REGISTER", text) };
		}

		Player NewPlayer(string name)
		{
			const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
			Player p = new Player { Id = players.Count + 1, Name = name };
			p.Pass = new string(Enumerable.Range(0, 8).Select(i => chars[Random.Shared.Next(chars.Length)]).ToArray());
			players.Add(p);
			return p;
		}

		object[] Login(Dictionary<string, string> a)
		{
			string gcId = Arg(a, "agcid"), name = Arg(a, "user");
			Player p;
			if (gcId != "")
			{
				p = players.FirstOrDefault(x => x.GcId == gcId);
				if (p == null)
				{
					p = NewPlayer(Arg(a, "agcname") != "" ? Arg(a, "agcname") : name);
					p.GcId = gcId;
				}
			}
			else
				p = players.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) && x.Pass == Arg(a, "pass"));
			if (p == null) return Error("Invalid username and/or password.");
			string sid = Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N").Substring(0, 12) + "|" + p.Id));
			sessions[sid] = p.Id;
			return new object[] { E("SID", sid), E("LOBBY_LIST_ROW_LIMIT", Rows), E("LOBBY_LIST_UPDATE_FREQ", 15),
				E("LAST_MOVE_UPDATE_FREQ", 5), E("RATING", Rating), E("WIN", p.Wins) };
		}

		string CreateGame(int me, int invited)
		{
			if (invited == me || (invited != 0 && PlayerById(invited) == null)) return "";
			if (games.Count(g => g.White == me && !g.Accepted) >= MaxOpenGames) return "-1";
			Game game = new Game { Id = games.Count == 0 ? 1 : games.Max(g => g.Id) + 1, White = me, Invited = invited, Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			games.Add(game);
			return game.Id.ToString();
		}

		object[] Lobby(Player me, int start, Func<Game, bool> filter)
		{
			List<Game> list = games.Where(filter).OrderByDescending(g => g.Id).ToList();
			List<object> r = new List<object> { E("GAME_CNT", list.Count), ServerMsg(),
				new XElement("NOTIFICATIONS", me.Notes.Select(n => new XElement("NOTIFICATION", E("TYPE", n[0]), E("GAME", n[1])))) };
			me.Notes.Clear();
			foreach (Game g in list.Skip(start).Take(Rows))
			{
				int other = g.Opponent(me.Id);
				bool whiteToMove = g.Moves.Count % 2 == 0;
				string status = !g.Accepted ? "IDS_GAME_NOT_ACCEPTED" : g.Result != "" ? "" : whiteToMove == (g.White == me.Id) ? "IDS_PLAYER_TURN" : "IDS_NOT_PLAYER_TURN";
				Player black = PlayerById(g.Black != 0 ? g.Black : g.Invited);
				r.Add(new XElement("GAMES", E("GAMEID", g.Id), E("TIMECREATED", g.Created), E("STATUS", status),
					E("COMPLETIONSTATUS", g.Result == "" ? "I" : g.Result), E("NEXTMOVE", g.Accepted && g.Result == "" ? (whiteToMove ? "w" : "b") : ""),
					E("WHITE", g.White), E("INITIATOR", g.White), E("DESCRIPTION", PlayerById(g.White).Name + " vs " + (black == null ? "anyone" : black.Name)),
					E("OPPONENT_ONLINE", other == 0 ? "" : Online(other)), E("OPPONENT_RATING", other == 0 ? "" : Rating.ToString())));
			}
			return r.ToArray();
		}
	}
}
