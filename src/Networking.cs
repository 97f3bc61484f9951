/*
 * Keeps a chess client in step with a game server over HTTP, covering login, registration, lobby
 * and top-player lists, creating, joining and loading games, moves, resign, draws and chat.
 * Callers use the static Request-style methods, which only set a flag and a parameter.
 * NetworkingLoop checks those flags once a second and starts the matching coroutine, which clears
 * its flag and sends the request. Every request goes through ReadData, which fills the WWWXML
 * error and XML fields. Failures reach HandleNetworkError, which either re-logs in and queues the
 * task in QueuedTask or re-runs the task through ExecuteTask.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Networking : MonoBehaviour
{
	/// <summary>
	/// Base of every request URL; it must already contain the query separator, because ServerUrl
	/// appends "sid=" straight after it.
	/// </summary>
	private static string SERVER_URL;

	/// <summary>
	/// Error text the server puts in RESPONSE&gt;ERROR for an expired session; HandleNetworkError
	/// treats it, like ERROR_CUSTOM_LOGIN, as a reason to log in again.
	/// </summary>
	private static string ERROR_SERVER_LOGIN;

	private static string ERROR_CUSTOM_LOGIN;

	private static string ERROR_STR_MAKE_MOVE;

	private static string ERROR_STR_GET_LATEST_MOVE;

	private static string ERROR_STR_LATEST_MOVE_FAILED;

	private static string ERROR_STR_DRAW_FAILED;

	private static string ERROR_STR_DECLINE_DRAW_FAILED;

	private static string MSG_DRAW_OFFERED;

	private static string ERROR_STR_SEND_CHAT;

	/// <summary>
	/// Minimum seconds between getnewmove polls, read from the server on login and raised to at
	/// least 5.
	/// </summary>
	public static int GET_LATEST_MOVE_INTERVAL;

	/// <summary>
	/// Time.time, truncated to whole seconds, of the last getnewmove poll; GetLatestMove(force)
	/// backdates it so the next check passes.
	/// </summary>
	public static int LatestMoveIntervalTime;

	/// <summary>
	/// Minimum seconds between lobby or top-player fetches; login raises any server value under 15
	/// to 15.
	/// </summary>
	public static int LobbyListDelay;

	/// <summary>
	/// How long the current success text stays before NetworkingLoop replaces it; each
	/// SetNetworkStatusText call overwrites it.
	/// </summary>
	public static float EXPIRE_SUCCESS_MSG_DURATION;

	public static float EXPIRE_SUCCESS_MSG_DURATION_CONSTANT;

	public static float EXPIRE_NOTIFICATION_MSG_DURATION;

	/// <summary>
	/// Task ids LOGIN through TOP_PLAYERS are distinct positive numbers, so QueuedTask &gt; 0 means
	/// "a task is waiting", and ExecuteTask matches on them.
	/// </summary>
	private static int LOGIN;

	private static int LOBBY;

	private static int MAKEMOVE;

	private static int CREATE_GAME;

	private static int REVOKE_GAME;

	private static int JOIN_GAME;

	private static int TOP_PLAYERS;

	private static string PLAYER_NETWORK_NAME;

	private static string PLAYER_NETWORK_PASS;

	/// <summary>
	/// Suffix of the PlayerPrefs key for the saved rating; Awake prefixes it with
	/// Config.GAME_SAVE_NAME and an underscore.
	/// </summary>
	public static string PLAYER_NETWORK_RATING;

	/// <summary>
	/// Session id returned by login and added to every URL by ServerUrl; it stays empty until a
	/// login succeeds.
	/// </summary>
	public static string SID;

	public static string PlayerID;

	public static string PlayerName;

	public static string PlayerPass;

	public static bool GetLogin;

	/// <summary>
	/// One shared parser, used by ReadData for every response and by LoadNetworkGame(string).
	/// </summary>
	private static XMLParser Parser;

	/// <summary>
	/// Set while a lobby or top-player fetch runs; both coroutines share it, so only one list fetch
	/// runs at a time.
	/// </summary>
	private bool LoadingLobby;

	private bool LoadingGame;

	/// <summary>
	/// Set when GetLobbyList is started while another list fetch runs; the running fetch then
	/// discards its result and asks for the list again.
	/// </summary>
	private bool LoadingLobbyCollision;

	private bool LoggingIn;

	/// <summary>
	/// Counts login tries since the last success or reset; Login gives up once it has passed 5.
	/// </summary>
	private int LoginAttempts;

	private int MakeMoveAttempts;

	private int GetLatestMoveAttempts;

	/// <summary>
	/// The Call* flags and *Param fields form a one-slot mailbox per request: a static Request
	/// method writes them, NetworkingLoop reads them, and the coroutine clears the flag. A second
	/// request before the next tick overwrites the parameters.
	/// </summary>
	public static bool CallRegister;

	/// <summary>
	/// Node list of the last lobby page fetched; Menu-side code reads it, and ClearLobbyList
	/// empties it.
	/// </summary>
	public static XMLNodeList LobbyGames;

	public static XMLNodeList TopPlayers;

	public static bool GetLobbyInfo;

	public static int GetLobbyInfoParam;

	public static bool CallCreateGame;

	public static bool CallRevokeGame;

	public static int CreateGameParam;

	public static string RevokeGameParam;

	public static bool CallJoinGame;

	public static XMLNode JoinGameParam1;

	public static bool JoinGameParam2;

	public static string JoinGameParam;

	public static bool CallLoadGame;

	public static XMLNode LoadGameParam2;

	public static string LoadGameParam;

	public static bool CallMakeMove;

	public static string MakeMoveParam;

	public static bool CallGetLatestMove;

	public static bool CallTopPlayers;

	public static bool CallResign;

	public static bool CallDraw;

	public static bool CallDeclineDraw;

	public static bool CallSendChatMessage;

	public static string SendChatMessageParam;

	public static string LastChatID;

	/// <summary>
	/// Time.time of the last list fetch in whole seconds; lobby and top-player fetches share it, so
	/// one throttles the other.
	/// </summary>
	public static int LobbyListTime;

	/// <summary>
	/// Total row count reported by the server for the list last fetched, lobby or top players; -1
	/// after a clear.
	/// </summary>
	public static int LobbyListCount;

	/// <summary>
	/// Task id to run once login succeeds; -1 means none.
	/// </summary>
	private int QueuedTask;

	private long LastMoveDate;

	/// <summary>
	/// Server message from the last list response; NetworkingLoop shows it again once a timed
	/// status message expires.
	/// </summary>
	private string NetworkServerMessage;

	/// <summary>
	/// Last move applied from a getnewmove poll; MakeMoveActual compares against it so that this
	/// move is not sent back to the server.
	/// </summary>
	public static string GetLatestMoveValue;

	/// <summary>
	/// Set by SetNetworkStatusText; with ExpireSuccessMsgStart it lets NetworkingLoop restore
	/// NetworkServerMessage after the set duration.
	/// </summary>
	private bool ExpireSuccessMsg;

	private float ExpireSuccessMsgStart;

	public static string NetworkStatusText;

	/// <summary>
	/// DecodedChars[i] replaces EncodedChars[i] in chat text, so both arrays must keep the same
	/// length and order.
	/// </summary>
	private static string[] DecodedChars;

	private static string[] EncodedChars;

	/// <summary>
	/// Set in Awake; static helpers such as SetNetworkStatusText and Logout reach instance members
	/// through it, so they need Awake to have run.
	/// </summary>
	public static Networking instance;

	/// <summary>
	/// QueuedTask starts at -1 so no task is run after the first login.
	/// </summary>
	public Networking()
	{
		QueuedTask = -1;
		LastMoveDate = -1L;
		NetworkServerMessage = string.Empty;
	}

	/// <summary>
	/// Loads saved credentials and rating at startup; auto-login config values then override the
	/// saved name and password.
	/// </summary>
	public virtual void Awake()
	{
		instance = this;
		PlayerName = PlayerPrefs.GetString(PLAYER_NETWORK_NAME);
		PlayerPass = PlayerPrefs.GetString(PLAYER_NETWORK_PASS);
		// The rating falls back to 1200 when nothing is saved under the key.
		Config.NetworkRating = PlayerPrefs.GetInt(Config.GAME_SAVE_NAME + "_" + PLAYER_NETWORK_RATING, 1200);
		// Any non-zero LOG_ME_IN_AUTOMATICALLY replaces the saved credentials with the configured
		// ones.
		if (Config.LOG_ME_IN_AUTOMATICALLY != 0)
		{
			PlayerName = Config.NetworkLoginUN;
			PlayerPass = Config.NetworkLoginPW;
		}
	}

	public virtual void Start()
	{
		// The loop coroutine lives as long as this component does; without it no request flag is
		// ever acted on.
		StartCoroutine_Auto(NetworkingLoop());
		Board.Log("Networking: start end");
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Runs forever, once a second. The flag checks run in a fixed order, and each starts its
	/// coroutine without waiting for it, so several requests can be in flight at once.
	/// </summary>
	public virtual IEnumerator NetworkingLoop()
	{
		// Backdates the throttle by one second more than the delay so the first list request
		// passes; e.g. Time.time 2, delay 30 gives -29, and 2 - (-29) = 31 > 30.
		LobbyListTime = (int)(Time.time - LobbyListDelay - 1f);
		while (true)
		{
			// Login clears GetLogin itself; if a login is already running, the new one returns at
			// once.
			if (GetLogin)
			{
				StartCoroutine_Auto(Login());
			}
			if (CallRegister)
			{
				StartCoroutine_Auto(RegisterActual());
			}
			if (GetLobbyInfo)
			{
				// The flag is cleared before the throttle test, so a request made within
				// LobbyListDelay of the last fetch is dropped, not deferred;
				// RequestLobbyList(forceLoad: true) avoids this.
				GetLobbyInfo = false;
				if (Time.time - LobbyListTime > LobbyListDelay)
				{
					LobbyListTime = (int)Time.time;
					StartCoroutine_Auto(GetLobbyList(GetLobbyInfoParam));
				}
			}
			if (CallCreateGame)
			{
				StartCoroutine_Auto(CreateGameActual(CreateGameParam));
			}
			if (CallRevokeGame)
			{
				StartCoroutine_Auto(RevokeGameActual(RevokeGameParam));
			}
			if (CallJoinGame)
			{
				StartCoroutine_Auto(JoinGameActual(JoinGameParam, JoinGameParam2));
			}
			if (CallLoadGame)
			{
				StartCoroutine_Auto(LoadGameActual(LoadGameParam));
			}
			if (CallMakeMove)
			{
				StartCoroutine_Auto(MakeMoveActual(MakeMoveParam));
			}
			if (CallGetLatestMove)
			{
				StartCoroutine_Auto(GetLatestMoveActual());
			}
			if (CallTopPlayers)
			{
				CallTopPlayers = false;
				if (Time.time - LobbyListTime > LobbyListDelay)
				{
					LobbyListTime = (int)Time.time;
					StartCoroutine_Auto(GetTopPlayersActual());
				}
			}
			if (CallResign)
			{
				StartCoroutine_Auto(ResignActual());
			}
			if (CallDraw)
			{
				StartCoroutine_Auto(DrawActual());
			}
			if (CallDeclineDraw)
			{
				StartCoroutine_Auto(DeclineDrawActual());
			}
			if (CallSendChatMessage)
			{
				StartCoroutine_Auto(SendChatMessageActual(SendChatMessageParam));
			}
			// Timed messages fall back to the last server message rather than to empty text.
			if (ExpireSuccessMsg && Time.time - ExpireSuccessMsgStart > EXPIRE_SUCCESS_MSG_DURATION)
			{
				ExpireSuccessMsg = false;
				NetworkStatusText = NetworkServerMessage;
			}
			// This one-second tick is the fastest any flagged request can start.
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Stores the current name and password in PlayerPrefs under the fixed keys Awake reads.
	/// </summary>
	public static void SaveDetails()
	{
		PlayerPrefs.SetString(PLAYER_NETWORK_NAME, PlayerName);
		PlayerPrefs.SetString(PLAYER_NETWORK_PASS, PlayerPass);
	}

	/// <summary>
	/// Builds the common prefix "&lt;base&gt;sid=&lt;SID&gt;&amp;"; callers append "action=..."
	/// directly after it.
	/// </summary>
	public virtual string ServerUrl()
	{
		return SERVER_URL + "sid=" + SID + "&";
	}

	/// <summary>
	/// Login errors (expired session or rejected credentials) trigger a new login; any other error,
	/// including an empty one, re-runs the task at once through ExecuteTask.
	/// </summary>
	public virtual void HandleNetworkError(int task, string error)
	{
		Board.Log("HandleNetworkError: type=" + task + ", error=" + error);
		if (error == ERROR_SERVER_LOGIN || error == ERROR_CUSTOM_LOGIN)
		{
			// A request with no task (-1, the poll) leaves a queued one in place.
			if (task > 0) QueuedTask = task;
			RequestLogin();
		}
		else
		{
			// ExecuteTask ignores -1 and unknown ids, so a failed poll with a non-login error is
			// not retried here.
			ExecuteTask(task);
		}
	}

	/// <summary>
	/// Re-issues a task from its stored parameters; most branches only set the request flag again,
	/// so the retry starts on the next loop tick. Top players start at once.
	/// </summary>
	public virtual void ExecuteTask(int task)
	{
		// LOBBY reuses the current toolbar tab and forces the throttle open.
		if (task == LOBBY)
		{
			RequestLobbyList(forceLoad: true, Menu.lobbyToolbarInt);
		}
		else if (task == MAKEMOVE)
		{
			MakeMove(MakeMoveParam);
		}
		else if (task == CREATE_GAME)
		{
			CreateGame(CreateGameParam);
		}
		else if (task == REVOKE_GAME)
		{
			RevokeGame(RevokeGameParam);
		}
		else if (task == JOIN_GAME)
		{
			JoinGame(JoinGameParam, JoinGameParam2);
		}
		else if (task == TOP_PLAYERS)
		{
			StartCoroutine_Auto(GetTopPlayersActual());
		}
	}

	/// <summary>
	/// Only sets the flag; NetworkingLoop starts Login on its next tick.
	/// </summary>
	public static void RequestLogin()
	{
		GetLogin = true;
	}

	/// <summary>
	/// Logs in with the stored name and password, then reads the session id, player id and server
	/// limits. On success it runs any QueuedTask; on failure it hands the error and QueuedTask to
	/// HandleNetworkError.
	/// </summary>
	public virtual IEnumerator Login()
	{
		GetLogin = false;
		// LoggingIn keeps a second login from starting while one waits for the server.
		if (!LoggingIn)
		{
			// Post-increment: counts 0 through 5 send a request, so six tries are made; the
			// seventh call shows the limit message, resets the count and stops asking.
			if (LoginAttempts++ > 5)
			{
				NetworkStatusText = "Login max attempts reached.";
				Board.Log(NetworkStatusText);
				LoginAttempts = 0;
			}
			else
			{
				LoggingIn = true;
				Board.Log("GetLogin started.");
				NetworkStatusText = "Logging in...";
				// Windows, macOS, iPhone and Android send one letter; any other platform sends its
				// RuntimePlatform enum name.
				string platformCode = Application.platform.ToString();
				RuntimePlatform platform = Application.platform;
				if (platform == RuntimePlatform.WindowsPlayer)
				{
					platformCode = "w";
				}
				else if (platform == RuntimePlatform.OSXPlayer)
				{
					platformCode = "m";
				}
				else if (platform == RuntimePlatform.IPhonePlayer)
				{
					platformCode = "i";
				}
				else if (platform == RuntimePlatform.Android)
				{
					platformCode = "a";
				}
				// With a Game Center id and no saved name, the Game Center alias is sent as the
				// user name.
				if (Config.GameCenterLastPlayerId != string.Empty && PlayerName == string.Empty)
				{
					PlayerName = Config.GameCenterLastPlayerAlias;
				}
				WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=login&user=" + WWW.EscapeURL(PlayerName) + "&pass=" + WWW.EscapeURL(PlayerPass) + "&agcid=" + WWW.EscapeURL(Misc.Base64Encode(Config.GameCenterLastPlayerId)) + "&agcname=" + WWW.EscapeURL(Config.GameCenterLastPlayerAlias) + "&src=" + WWW.EscapeURL(platformCode));
				// ReadData fills _wwwXml.error with the HTTP error or the server ERROR element,
				// and an empty error means success.
				yield return StartCoroutine_Auto(ReadData(_wwwXml));
				if (string.IsNullOrEmpty(_wwwXml.error))
				{
					PlayerID = string.Empty;
					// The SID is Base64 text; after decoding, the second '|' field is the player
					// id, e.g. decoded "x|42|y" gives PlayerID "42".
					SID = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>SID>0>_text");
					if (!string.IsNullOrEmpty(SID))
					{
						string decodedSid = Encoding.UTF8.GetString(Convert.FromBase64String(SID));
						string[] sidParts = decodedSid.Split('|');
						if (sidParts.Length > 1)
						{
							PlayerID = sidParts[1];
						}
					}
					Board.Log("PlayerID=" + PlayerID + ", task=" + QueuedTask);
					// An empty player id counts as a failed login even without a server error; it
					// is turned into ERROR_CUSTOM_LOGIN below.
					if (PlayerID != string.Empty)
					{
						LoginAttempts = 0;
						// Server limits are clamped: lobby rows at most 25, list delay at least 15
						// seconds, move poll interval at least 5 seconds.
						Config.LOBBY_PAGE_ROWS = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>LOBBY_LIST_ROW_LIMIT>0>_text"));
						LobbyListDelay = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>LOBBY_LIST_UPDATE_FREQ>0>_text"));
						GET_LATEST_MOVE_INTERVAL = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>LAST_MOVE_UPDATE_FREQ>0>_text"));
						if (Config.LOBBY_PAGE_ROWS > 25)
						{
							Config.LOBBY_PAGE_ROWS = 25;
						}
						if (LobbyListDelay < 15)
						{
							LobbyListDelay = 15;
						}
						if (GET_LATEST_MOVE_INTERVAL < 5)
						{
							GET_LATEST_MOVE_INTERVAL = 5;
						}
						// The login response carries the rating and win count, which update Game
						// Center and achievements.
						GameCenter.UpdateScore(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RATING>0>_text")));
						if (Config.GameCenterLastPlayerId != string.Empty)
						{
							PlayerName = Config.GameCenterLastPlayerAlias;
						}
						CheckOnlineAchievements(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>WIN>0>_text")));
						SetNetworkStatusText("Logged in.");
						// The queued task runs before QueuedTask is cleared; tasks only set flags,
						// so nothing re-queues in between.
						if (QueuedTask > 0)
						{
							ExecuteTask(QueuedTask);
							QueuedTask = -1;
						}
					}
					else
					{
						// Setting this error sends the failure down the re-login path below, which
						// retries until LoginAttempts passes its limit.
						_wwwXml.error = ERROR_CUSTOM_LOGIN;
					}
				}
				LoggingIn = false;
				if (!string.IsNullOrEmpty(_wwwXml.error))
				{
					// QueuedTask is passed on, so a login that fails again keeps the task waiting.
					HandleNetworkError(QueuedTask, _wwwXml.error);
				}
			}
		}
	}

	/// <summary>
	/// Only builds a logout request when a session exists; no response is read.
	/// </summary>
	public static void Logout()
	{
		if (SID != string.Empty)
		{
			WWWXML _wwwXml = new WWWXML(instance.ServerUrl() + "action=logout");
		}
	}

	public static void RequestRegister()
	{
		CallRegister = true;
	}

	/// <summary>
	/// Sends the registration name and e-mail; the server reply text is shown either as a success
	/// or as an error message in Menu.
	/// </summary>
	public virtual IEnumerator RegisterActual()
	{
		CallRegister = false;
		Board.Log("Register: " + Menu.registerUN + ", " + Menu.registerEM);
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=register&userid=" + WWW.EscapeURL(Menu.registerUN) + "&email=" + WWW.EscapeURL(Menu.registerEM));
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string registerMessage = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>REGISTER>0>_text");
			Board.Log("Register return status: " + registerMessage);
			// Success is recognised only by this exact phrase inside the server text; on success
			// the entry fields are cleared.
			if (registerMessage.IndexOf("Your account has been created.") != -1)
			{
				Menu.networkOptionsRegisterMsgSuccess = registerMessage;
				Menu.registerUN = string.Empty;
				Menu.registerEM = string.Empty;
			}
			else
			{
				Menu.networkOptionsRegisterMsg = registerMessage;
			}
		}
		else
		{
			Menu.networkOptionsRegisterMsg = "Network error, try again later.";
		}
	}

	/// <summary>
	/// With -200 the next throttle check passes while LobbyListDelay stays under 200 seconds.
	/// </summary>
	public static void ExpireLobbyList()
	{
		LobbyListTime = -200;
	}

	/// <summary>
	/// Empties the shown games and marks the count unknown with -1; LobbyListCount is shared with
	/// the top-player list.
	/// </summary>
	public static void ClearLobbyList()
	{
		if (LobbyGames != null)
		{
			LobbyGames.Clear();
		}
		LobbyListCount = -1;
	}

	/// <summary>
	/// Cancels any pending top-player request, since both share one display and throttle, and
	/// queues a lobby fetch for the given tab.
	/// </summary>
	public static void RequestLobbyList(bool forceLoad, int lobbyType)
	{
		CallTopPlayers = false;
		if (forceLoad)
		{
			LobbyListTime = -200;
		}
		GetLobbyInfoParam = lobbyType;
		GetLobbyInfo = true;
	}

	/// <summary>
	/// Fetches one lobby page, stores the games and count, and turns any ACCEPT or MOVE
	/// notifications into a status message with a sound.
	/// </summary>
	public virtual IEnumerator GetLobbyList(int lobbyType)
	{
		// A call while a list fetch is in progress only marks a collision; the running fetch
		// re-requests when it finishes.
		if (!LoadingLobby)
		{
			LoadingLobby = true;
			LoadingLobbyCollision = false;
			Board.Log("GetLobbyList started.");
			NetworkStatusText = "Getting game list...";
			// Tab 0 lists games, tab 1 open challenges, tab 2 completed games; any other value
			// falls back to the game list.
			string action = "gamelist";
			if (lobbyType == 1)
			{
				action = "openchallenges";
			}
			else if (lobbyType == 2)
			{
				action = "gamelistcompleted";
			}
			// Page numbers start at 1; e.g. page 3 with 25 rows gives start 50, and a full page
			// shows "51 - 75 of N".
			int start = (Menu.lobbyPage[Menu.lobbyToolbarInt] - 1) * Config.LOBBY_PAGE_ROWS;
			WWWXML _wwwXml = new WWWXML(ServerUrl() + "&action=" + action + "&start=" + start);
			yield return StartCoroutine_Auto(ReadData(_wwwXml));
			// A collision throws away this result and goes through HandleNetworkError with an
			// empty error, which runs ExecuteTask(LOBBY) and forces a fresh fetch.
			if (LoadingLobbyCollision)
			{
				ClearLobbyList();
				HandleNetworkError(LOBBY, string.Empty);
			}
			else if (string.IsNullOrEmpty(_wwwXml.error))
			{
				// Kept so NetworkingLoop can restore it after a timed message expires.
				NetworkServerMessage = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>SERVERMSG>0>MESSAGE>0>_text");
				LobbyGames = _wwwXml.xmlNode.GetNodeList("SERVER>0>RESPONSE>0>GAMES");
				LobbyListCount = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>GAME_CNT>0>_text"));
				string statusText = string.Empty;
				bool foundGameNotification = false;
				// With no games and no notifications statusText stays empty, and that empty text
				// is still shown for the usual duration.
				if (LobbyGames != null && LobbyGames.length > 0)
				{
					statusText = "Game list retrieved (showing " + (start + 1) + " - " + (start + LobbyGames.length) + " of " + LobbyListCount + ").";
				}
				// Each notification has a TYPE and a GAME id; ids are cut to six characters for
				// display.
				XMLNodeList notifications = _wwwXml.xmlNode.GetNodeList("SERVER>0>RESPONSE>0>NOTIFICATIONS>0>NOTIFICATION");
				if (notifications != null && notifications.length > 0)
				{
					string joinedGame = string.Empty;
					string movedGame = string.Empty;
					int i = 0;
					while (i < notifications.length)
					{
						XMLNode notification = (XMLNode)notifications[i];
						string notificationType = GetXmlValue(notification, "TYPE>0>_text");
						string gameId = GetXmlValue(notification, "GAME>0>_text");
						if (gameId.Length > 6)
						{
							gameId = gameId.Substring(0, 6);
						}
						if (notificationType == "ACCEPT")
						{
							// The first game of each kind stores its id; a second one turns the
							// value into "s", which selects the plural message.
							joinedGame = joinedGame != string.Empty ? "s" : gameId;
						}
						else if (notificationType == "MOVE")
						{
							movedGame = movedGame != string.Empty ? "s" : gameId;
						}
						i++;
					}
					// Joined games win over moves; only one message is shown.
					if (joinedGame == "s")
					{
						statusText = "Your games were joined.";
					}
					else if (joinedGame != string.Empty)
					{
						statusText = "Game " + joinedGame + " was joined.";
					}
					else if (movedGame == "s")
					{
						statusText = "Moves were made in your games.";
					}
					else if (movedGame != string.Empty)
					{
						statusText = "A move was made in game " + movedGame + ".";
					}
					if (statusText != string.Empty)
					{
						// Outside the main game list the message adds a pointer to the
						// active-games tab.
						if (action != "gamelist")
						{
							statusText += "  Go to 'My Active Games' to see.";
						}
						Board.PlaySound(Config.SOUND_TADA);
						foundGameNotification = true;
					}
				}
				// Notifications stay up for EXPIRE_NOTIFICATION_MSG_DURATION (15 s); other results
				// use the 5 s default.
				if (foundGameNotification)
				{
					SetNetworkStatusText(statusText, EXPIRE_NOTIFICATION_MSG_DURATION);
				}
				else
				{
					SetNetworkStatusText(statusText);
				}
			}
			LoadingLobby = false;
			if (!string.IsNullOrEmpty(_wwwXml.error))
			{
				HandleNetworkError(LOBBY, _wwwXml.error);
			}
		}
		else
		{
			// The collision is only noticed after the running fetch returns, and only GetLobbyList
			// checks it.
			LoadingLobbyCollision = true;
		}
	}

	/// <summary>
	/// Empties the player list and marks the shared count unknown.
	/// </summary>
	public static void ClearTopPlayers()
	{
		if (TopPlayers != null)
		{
			TopPlayers.Clear();
		}
		LobbyListCount = -1;
	}

	/// <summary>
	/// Cancels any pending lobby request and queues a top-player fetch; forceLoad opens the shared
	/// throttle.
	/// </summary>
	public static void GetTopPlayers(bool forceLoad)
	{
		GetLobbyInfo = false;
		if (forceLoad)
		{
			LobbyListTime = -200;
		}
		CallTopPlayers = true;
	}

	/// <summary>
	/// Fetches one page of top players with the same paging as the lobby; it also sets
	/// LoadingLobby, so it cannot overlap a lobby fetch.
	/// </summary>
	public virtual IEnumerator GetTopPlayersActual()
	{
		// Unlike GetLobbyList, a call while busy is simply dropped.
		if (!LoadingLobby)
		{
			LoadingLobby = true;
			Board.Log("GetTopPlayersActual started.");
			NetworkStatusText = "Getting player list...";
			int start = (Menu.lobbyPage[Menu.lobbyToolbarInt] - 1) * Config.LOBBY_PAGE_ROWS;
			WWWXML _wwwXml = new WWWXML(ServerUrl() + "&action=topplayerlist" + "&start=" + start);
			yield return StartCoroutine_Auto(ReadData(_wwwXml));
			if (string.IsNullOrEmpty(_wwwXml.error))
			{
				NetworkServerMessage = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>SERVERMSG>0>MESSAGE>0>_text");
				TopPlayers = _wwwXml.xmlNode.GetNodeList("SERVER>0>RESPONSE>0>PLAYER");
				LobbyListCount = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>PLAYER_CNT>0>_text"));
				string rangeText = string.Empty;
				if (TopPlayers != null && TopPlayers.length > 0)
				{
					rangeText = " (showing " + (start + 1) + " - " + (start + TopPlayers.length) + " of " + LobbyListCount + ")";
				}
				SetNetworkStatusText("Player list retrieved" + rangeText + ".");
			}
			LoadingLobby = false;
			if (!string.IsNullOrEmpty(_wwwXml.error))
			{
				HandleNetworkError(TOP_PLAYERS, _wwwXml.error);
			}
		}
	}

	public static void CreateGame()
	{
		CallCreateGame = true;
		CreateGameParam = 0;
	}

	public static void CreateGame(int optionalOpponentPlayerID)
	{
		CallCreateGame = true;
		CreateGameParam = optionalOpponentPlayerID;
	}

	/// <summary>
	/// Creates a game against a given player id, or an open game when the id is 0; direct
	/// challenges report the outcome to Game Center.
	/// </summary>
	public virtual IEnumerator CreateGameActual(int opponentPlayerID)
	{
		CallCreateGame = false;
		Board.Log("CreateGameActual: " + opponentPlayerID);
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=creategame&oplayerid=" + opponentPlayerID + "&" + "mypiececolor=w&fen=&move1=&time1=&move2=&time2=&brtGame=1&precreate=0&" + "brealtimeposs=0&ratingtype=grated&gametime=RT-Slow");
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string createGameCode = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>CREATEGAMECODE>0>_text");
			// An empty code means failure and "-1" means the open-game limit was hit; Game Center
			// is told only for direct challenges.
			if (createGameCode == string.Empty)
			{
				NetworkStatusText = "Could not create the game, please try again.";
				if (opponentPlayerID != 0)
				{
					GameCenter.GameCreated(created: false, createGameCode);
				}
			}
			else if (createGameCode == "-1")
			{
				NetworkStatusText = "You have reached the maximum number of open games allowed.";
				if (opponentPlayerID != 0)
				{
					GameCenter.GameCreated(created: false, createGameCode);
				}
			}
			else
			{
				SetNetworkStatusText("Game " + "created.");
				// An open game refreshes the lobby; a direct challenge passes the code, cut to 32
				// characters, to Game Center as the game id.
				if (opponentPlayerID == 0)
				{
					RequestLobbyList(forceLoad: true, Menu.lobbyToolbarInt);
				}
				else
				{
					string gameID = createGameCode;
					if (gameID.Length > 32)
					{
						gameID = gameID.Substring(0, 32);
					}
					GameCenter.GameCreated(created: true, gameID);
				}
			}
		}
		else
		{
			HandleNetworkError(CREATE_GAME, _wwwXml.error);
		}
	}

	public static void RevokeGame(string gameID)
	{
		CallRevokeGame = true;
		RevokeGameParam = gameID;
	}

	/// <summary>
	/// Asks the server to drop a game; the lobby is refreshed whether or not the server agreed.
	/// </summary>
	public virtual IEnumerator RevokeGameActual(string gameID)
	{
		CallRevokeGame = false;
		Board.Log("RevokeGame: " + gameID);
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=revokegame&gameid=" + gameID);
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string revokeStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>REVOKEGAME>0>_text");
			if (revokeStatus == "true")
			{
				SetNetworkStatusText("Game " + "was abandoned.");
			}
			else
			{
				NetworkStatusText = "Could not leave the game, please try again.";
			}
			// A network or login error skips this refresh and goes to HandleNetworkError instead.
			RequestLobbyList(forceLoad: true, Menu.lobbyToolbarInt);
		}
		else
		{
			HandleNetworkError(REVOKE_GAME, _wwwXml.error);
		}
	}

	public static void JoinGame(string gameID, bool openChallenge)
	{
		CallJoinGame = true;
		JoinGameParam = gameID;
		JoinGameParam2 = openChallenge;
	}

	/// <summary>
	/// Accepts a specific invite or an open challenge; on success the game is queued for loading,
	/// otherwise the lobby is refreshed.
	/// </summary>
	public virtual IEnumerator JoinGameActual(string gameID, bool openChallenge)
	{
		CallJoinGame = false;
		Board.Log("AcceptGame: " + gameID + ", openChallenge=" + openChallenge);
		string action = "acceptgame";
		if (openChallenge)
		{
			action = "acceptopenchallenge";
		}
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=" + action + "&gameid=" + gameID);
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string acceptStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>ACCEPTGAME>0>_text");
			if (acceptStatus == "true")
			{
				SetNetworkStatusText("Game " + "was accepted.");
				// LoadGame only sets the flag, so the load starts on a later loop tick, not within
				// this coroutine.
				LoadGame(gameID);
			}
			else
			{
				NetworkStatusText = "Could not accept the game, please try again.";
				RequestLobbyList(forceLoad: true, Menu.lobbyToolbarInt);
			}
		}
		else
		{
			HandleNetworkError(JOIN_GAME, _wwwXml.error);
		}
	}

	public static void LoadGame(string gameID)
	{
		CallLoadGame = true;
		LoadGameParam = gameID;
	}

	/// <summary>
	/// Downloads every move of a game and hands them to LoadNetworkGame to rebuild the board.
	/// </summary>
	public virtual IEnumerator LoadGameActual(string gameID)
	{
		CallLoadGame = false;
		// CallLoadGame is cleared first, so a load requested while another runs is lost.
		if (!LoadingGame)
		{
			LoadingGame = true;
			Board.Log("LoadGame: " + gameID);
			NetworkStatusText = "Loading game...";
			WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=getallmoves&gameid=" + gameID);
			yield return StartCoroutine_Auto(ReadData(_wwwXml));
			if (string.IsNullOrEmpty(_wwwXml.error))
			{
				SetNetworkStatusText("Game loaded.");
				LoadNetworkGame(_wwwXml, gameID);
				Menu.ShowDialog(show: false, string.Empty, yes: false, no: false, ok: false, null, null);
				Board.Log("-------- this should be after loadnetworkgame finishes.");
			}
			else
			{
				NetworkStatusText = "Could not load the game, please try again.";
			}
			LoadingGame = false;
		}
	}

	/// <summary>
	/// Builds a board from XML text without a request; the game id is left empty, so later moves
	/// have no game id.
	/// </summary>
	public static void LoadNetworkGame(string xml)
	{
		WWWXML wwwXml = new WWWXML();
		wwwXml.xmlNode = Parser.Parse(xml);
		instance.LoadNetworkGame(wwwXml, string.Empty);
	}

	/// <summary>
	/// Rebuilds a networked game from an all-moves response: board reset, players and colour set,
	/// every move replayed, then the UI. Any failure throws, the message goes to the status text,
	/// and replay mode is always turned off afterwards.
	/// </summary>
	public virtual void LoadNetworkGame(WWWXML wwwXml, string gameID)
	{
		int moveIndex = 0;
		try
		{
			string whitePlayerId = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>WHITE>0>_text");
			string opponentName = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>OPPONENT_NAME>0>_text");
			string opponentOnline = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>OPPONENT_ONLINE>0>_text");
			string opponentRating = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>OPPONENT_RATING>0>_text");
			string numberOfMovesText = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>NUMBEROFMOVES>0>_text");
			int numberOfMoves = Misc.GetIntFromString(numberOfMovesText);
			XMLNodeList nodeList = wwwXml.xmlNode.GetNodeList("SERVER>0>RESPONSE>0>MOVES>0>MOVE");
			LastChatID = string.Empty;
			Board.Log("numberOfMoves=" + numberOfMoves);
			// A missing NUMBEROFMOVES element means the response is not a game, and the load is
			// aborted.
			if (!string.IsNullOrEmpty(numberOfMovesText))
			{
				// The board is reset before the game fields are set; game 0 means the game is
				// still in progress.
				Board.LoadGame(0, 0);
				GetLatestMoveValue = string.Empty;
				Board.BoardMain.game = 0;
				Board.BoardMain.networked = true;
				Board.BoardMain.networkedGameId = gameID;
				Board.BoardMain.networkedOpponentName = opponentName;
				Board.BoardMain.networkedOpponentNameShort = opponentName;
				// The short name is the first eight characters, e.g. an eleven-letter name keeps
				// eight.
				if (!string.IsNullOrEmpty(opponentName) && opponentName.Length > 8)
				{
					Board.BoardMain.networkedOpponentNameShort = opponentName.Substring(0, 8);
				}
				Board.BoardMain.networkedOpponentRating = opponentRating;
				Board.BoardMain.networkedOpponentOnline = opponentOnline == "Online";
				Board.BoardMain.computer = true;
				Board.BoardMain.comptype = 0;
				Board.BoardMain.computerLevel = 0;
				// The player takes white only when their PlayerID equals the WHITE id; otherwise
				// black.
				Board.BoardMain.colour = PlayerID != whitePlayerId ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
				Board.BoardMain.is2PlayerLocal = false;
				Board.BoardMain.isBluetooth = false;
				Board.BoardMain.gameLoadedToCompletion = Board.BoardMain.game != 0;
				if (nodeList != null && nodeList.length > 0)
				{
					Board.Log("moves=" + nodeList.length);
					// Replay mode makes MoveFromNetwork place pieces, captures and promotions
					// directly.
					Board.BoardMain.networkedLoadingGame = true;
					moveIndex = 0;
					while (moveIndex < nodeList.length)
					{
						XMLNode moveNode = (XMLNode)nodeList[moveIndex];
						string move = GetXmlValue(moveNode, "MOVENOCOMMA>0>_text");
						if (!string.IsNullOrEmpty(move))
						{
							// During loading every move must apply; a missing MOVENOCOMMA or a
							// rejected move aborts the whole load.
							if (!MoveFromNetwork(move, moveMustBeValid: true))
							{
								throw new Exception("Unable to move.  Load game aborted.");
							}
							moveIndex++;
							continue;
						}
						throw new Exception("Invalid move.  Load game aborted.");
					}
				}
				Menu.ChatButtonEnabled();
				Menu.ShowChat(show: true);
				ProcessChatMessages(wwwXml.xmlNode);
				Board.BoardMain.cycling = 0;
				Board.BoardMain.PrintCollisionGrid(toScreen: false);
				faile.display_board(0);
				SetNetworkStatusText("Launching game...");
				Board.BoardMain.SetCameraView();
				Board.BoardMain.WriteTurn();
				Menu.ShowOpponentInfo(show: true);
				Menu.ShowPromotion(b: false);
				Board.BoardMain.promotionPending = false;
				Board.ClearMoveDots(clearDots: true);
				Board.ClearAttackHighlight();
				PieceSelector.Select(null);
				Board.SetLastMoveSquares();
				Menu.instance.MenuInGameCheck.enabled = Pieces.InCheck();
				// End-game UI is cleared only while the game is still in progress.
				if (Board.BoardMain.game == 0)
				{
					Menu.ClearEndGame();
				}
				Menu.SetUndoButton(b: false);
				Menu.instance.UnPauseGame();
			}
			else
			{
				throw new Exception("Load game is not valid.");
			}
		}
		catch (Exception ex)
		{
			// Any exception, from this method or from the board calls it makes, becomes the status
			// text instead of stopping the coroutine.
			NetworkStatusText = ex.Message;
			Board.Log(NetworkStatusText);
		}
		// Reached after success and after an exception, so replay mode never stays on.
		if (Board.BoardMain != null)
		{
			Board.BoardMain.networkedLoadingGame = false;
		}
		Board.Log("--- loadnetworkgame finished!");
	}

	public static void MakeMove(string move)
	{
		CallMakeMove = true;
		MakeMoveParam = move;
	}

	/// <summary>
	/// Sends one move as from- and to-squares, unless it repeats the last move received from the
	/// server; it retries through HandleNetworkError and gives up after repeated failures.
	/// </summary>
	public virtual IEnumerator MakeMoveActual(string move)
	{
		CallMakeMove = false;
		Board.Log("MakeMove: " + move + ", " + GetLatestMoveValue);
		// IndexOf with count 4 or 5 only searches the first 4 or 5 characters; e.g. last move
		// "e7e8Q" and move "e7e8Q" match in the second test, and "e2e4" against "e2e4" matches in
		// the first, so nothing is sent.
		if (!string.IsNullOrEmpty(GetLatestMoveValue) && ((GetLatestMoveValue.Length > 3 && move.Length > 3 && GetLatestMoveValue.IndexOf(move, 0, 4) != -1) || (GetLatestMoveValue.Length > 4 && move.Length > 4 && GetLatestMoveValue.IndexOf(move, 0, 5) != -1)))
		{
			yield break;
		}
		else
		{
			Board.Log("MakeMove: is through: " + move);
			// Counts 0, 1 and 2 send a request; the fourth call without a success shows the quit
			// dialog and resets the count.
			if (MakeMoveAttempts++ > 2)
			{
				Menu.DialogOnTop(top: true);
				Menu.ShowDialog(show: true, ERROR_STR_MAKE_MOVE, yes: false, no: false, ok: true, "QuitGame", null);
				MakeMoveAttempts = 0;
			}
			else
			{
				bool movedOkay = false;
				// The first two characters are the source square and the rest is the target, so
				// "e7e8Q" sends from=e7 and to=e8Q.
				WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=move&gameid=" + Board.BoardMain.networkedGameId + "&from=" + move.Substring(0, 2) + "&to=" + move.Substring(2, move.Length - 2));
				yield return StartCoroutine_Auto(ReadData(_wwwXml));
				if (string.IsNullOrEmpty(_wwwXml.error))
				{
					string moveResult = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>MOVE>0>_text");
					string gameStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>GAMESTATUS>0>_text");
					Board.Log("MakeMove return status: " + moveResult + ", " + gameStatus);
					// The game status is applied even when the move itself was refused.
					HandleGameStatus(gameStatus, string.Empty);
					if (moveResult == "true")
					{
						movedOkay = true;
						MakeMoveAttempts = 0;
						GameCenter.MakeMoveNotification();
					}
				}
				if (!movedOkay)
				{
					// A refused move has an empty error, so HandleNetworkError re-queues it
					// through ExecuteTask(MAKEMOVE) and MakeMoveAttempts limits the loop.
					HandleNetworkError(MAKEMOVE, _wwwXml.error);
				}
			}
		}
	}

	public static void GetLatestMove()
	{
		GetLatestMove(force: false);
	}

	/// <summary>
	/// force backdates the poll time by interval + 1 seconds so the next check passes; e.g.
	/// Time.time 100, interval 15 gives 84, and 100 - 84 = 16 &gt;= 15.
	/// </summary>
	public static void GetLatestMove(bool force)
	{
		if (force)
		{
			LatestMoveIntervalTime = (int)(Time.time - GET_LATEST_MOVE_INTERVAL - 1f);
		}
		CallGetLatestMove = true;
	}

	/// <summary>
	/// Polls for the opponent's move, game status, draw offer, rating and chat, at most once per
	/// GET_LATEST_MOVE_INTERVAL.
	/// </summary>
	public virtual IEnumerator GetLatestMoveActual()
	{
		// Until the interval has passed, or while no networked board exists, the flag stays set
		// and the loop retries each second.
		if (Board.BoardMain != null && Board.BoardMain.networked && Time.time - LatestMoveIntervalTime >= GET_LATEST_MOVE_INTERVAL)
		{
			CallGetLatestMove = false;
			LatestMoveIntervalTime = (int)Time.time;
			Board.DLog("GetLatestMove: " + Board.BoardMain.networkedGameId);
			// Counts 0 through 5 send a poll; the seventh poll without a reset shows the quit
			// dialog and resets the count.
			if (GetLatestMoveAttempts++ > 5)
			{
				Menu.ShowDialog(show: true, ERROR_STR_GET_LATEST_MOVE, yes: false, no: false, ok: true, "QuitGame", null);
				GetLatestMoveAttempts = 0;
			}
			else
			{
				WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=getnewmove&gameid=" + Board.BoardMain.networkedGameId + "&lastchatid=" + WWW.EscapeURL(LastChatID));
				yield return StartCoroutine_Auto(ReadData(_wwwXml));
				if (string.IsNullOrEmpty(_wwwXml.error))
				{
					string newMove = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>NEWMOVE>0>MOVENOCOMMA>0>_text");
					string gameStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>GAMESTATUS>0>_text");
					string drawCode = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>DRAWCODE>0>_text");
					Board.Log("GetLatestMove return status: " + newMove + ", " + gameStatus + ", " + drawCode);
					string resigned = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RESIGNED>0>_text");
					Board.BoardMain.networkedGameResigned = resigned == "true";
					HandleGameStatus(gameStatus, drawCode);
					Board.BoardMain.networkedOpponentRating = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>OPPONENT_RATING>0>_text");
					string opponentOnline = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>OPPONENT_ONLINE>0>_text");
					Board.BoardMain.networkedOpponentOnline = opponentOnline == "Online";
					Menu.ShowOpponentInfo(show: true);
					GameCenter.UpdateScore(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RATING>0>_text")));
					CheckOnlineAchievements(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>WIN>0>_text")));
					ProcessChatMessages(_wwwXml.xmlNode);
					// "*" and a usable move reset the attempt count; any other reply, such as an
					// empty move, counts toward the limit.
					if (newMove == "*")
					{
						GetLatestMoveAttempts = 0;
					}
					else if (!string.IsNullOrEmpty(newMove) && newMove.Length >= 4 && !Board.BoardMain.promotionPending)
					{
						// Moves shorter than four characters are ignored, and so is every move
						// while a promotion is pending.
						GetLatestMoveAttempts = 0;
						GetLatestMoveValue = newMove;
						// Outside replay, a move whose source square has no piece of the side to
						// move still counts as applied, so only a rejected move shows the error.
						bool moved = MoveFromNetwork(newMove, moveMustBeValid: false);
						if (!moved)
						{
							Menu.ShowDialog(show: true, ERROR_STR_LATEST_MOVE_FAILED, yes: false, no: false, ok: true, "QuitGame", null);
						}
					}
					// A draw offer asks the player; the dialog calls AcceptDraw or DeclineDraw.
					if (!string.IsNullOrEmpty(drawCode) && drawCode == "IDS_DRAW_REQUESTED")
					{
						Menu.ShowDialog(show: true, MSG_DRAW_OFFERED, yes: true, no: true, ok: false, "AcceptDraw", "DeclineDraw");
					}
				}
				else
				{
					// With task -1 only a login error has an effect: it starts a login without
					// queuing anything.
					HandleNetworkError(-1, _wwwXml.error);
				}
			}
		}
	}

	public static void RequestResign()
	{
		CallResign = true;
	}

	/// <summary>
	/// Resigns the current game; on success the local result is set to a loss for the player's
	/// colour.
	/// </summary>
	public virtual IEnumerator ResignActual()
	{
		CallResign = false;
		Board.Log("Resign Game: ");
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=resigngame&gameid=" + Board.BoardMain.networkedGameId);
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string resignStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RESIGN>0>_text");
			Board.Log("Resign return status: " + resignStatus);
			if (!string.IsNullOrEmpty(resignStatus) && resignStatus == "true")
			{
				GameCenter.UpdateScore(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RATING>0>_text")));
				Menu.networkOptionsRegisterMsgSuccess = "This game has been resigned.";
				if (Board.BoardMain != null)
				{
					// Same codes as HandleGameStatus: 1 is BLACK WON and 2 is WHITE WON, so white
					// resigning gives 1.
					Board.BoardMain.game = ((Board.BoardMain.colour != Config.PIECE_WTYPE) ? 2 : 1);
				}
			}
			else
			{
				Menu.networkOptionsRegisterMsg = "Resign game failed, please try again.";
			}
		}
		else
		{
			Menu.networkOptionsRegisterMsg = "Network error, try again later.";
		}
	}

	public static void RequestDraw()
	{
		CallDraw = true;
	}

	/// <summary>
	/// Sends a draw request for the current game and reports the result through the Menu message
	/// fields.
	/// </summary>
	public virtual IEnumerator DrawActual()
	{
		CallDraw = false;
		Board.Log("Offer Draw: ");
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=drawgame&gameid=" + Board.BoardMain.networkedGameId);
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string drawStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>DRAW>0>_text");
			Board.Log("Offer Draw return status: " + drawStatus);
			if (!string.IsNullOrEmpty(drawStatus) && drawStatus == "true")
			{
				GameCenter.UpdateScore(Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>RATING>0>_text")));
				Menu.networkOptionsRegisterMsgSuccess = "Draw was successfully offered.";
			}
			else
			{
				Menu.networkOptionsRegisterMsg = "Draw offer failed, please try again.";
				// Game 10 is the draw state from HandleGameStatus; a failure in that state shows
				// the accept-draw error with a quit option.
				if (Board.BoardMain.game == 10)
				{
					Menu.ShowDialog(show: true, ERROR_STR_DRAW_FAILED, yes: false, no: false, ok: true, "QuitGame", null);
				}
			}
		}
		else
		{
			Menu.networkOptionsRegisterMsg = "Network error, try again later.";
		}
	}

	public static void RequestDeclineDraw()
	{
		CallDeclineDraw = true;
	}

	/// <summary>
	/// Withdraws a draw for the current game; any result other than DRAWCODE "true", including a
	/// network error, shows the quit dialog.
	/// </summary>
	public virtual IEnumerator DeclineDrawActual()
	{
		CallDeclineDraw = false;
		Board.Log("Decline Draw: ");
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=revokedrawgame&gameid=" + Board.BoardMain.networkedGameId);
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string drawCode = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>DRAWCODE>0>_text");
			Board.Log("Decline Draw return status: " + drawCode);
			if (!string.IsNullOrEmpty(drawCode) && drawCode == "true")
			{
				yield break;
			}
			Menu.ShowDialog(show: true, ERROR_STR_DECLINE_DRAW_FAILED, yes: false, no: false, ok: true, "QuitGame", null);
			yield break;
		}
		Menu.ShowDialog(show: true, ERROR_STR_DECLINE_DRAW_FAILED, yes: false, no: false, ok: true, "QuitGame", null);
	}

	public static void SendChatMessage(string msg)
	{
		CallSendChatMessage = true;
		SendChatMessageParam = msg;
	}

	/// <summary>
	/// Sends a chat line; on success it records the server chat id and echoes the line locally as
	/// "&lt;name&gt; message".
	/// </summary>
	public virtual IEnumerator SendChatMessageActual(string msg)
	{
		CallSendChatMessage = false;
		Board.Log("SendChatMessageActual: " + msg);
		bool sent = false;
		WWWXML _wwwXml = new WWWXML(ServerUrl() + "action=sendgamechat&gameid=" + Board.BoardMain.networkedGameId + "&msg=" + WWW.EscapeURL(msg));
		yield return StartCoroutine_Auto(ReadData(_wwwXml));
		if (string.IsNullOrEmpty(_wwwXml.error))
		{
			string sentStatus = GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>SENTMSG>0>_text");
			Board.Log("SendChatMessage return status: " + sentStatus);
			if (sentStatus == "true")
			{
				sent = true;
				int chatId = Misc.GetIntFromString(GetXmlValue(_wwwXml.xmlNode, "SERVER>0>RESPONSE>0>CHATID>0>_text"));
				// A zero id leaves LastChatID as it was.
				if (chatId != 0)
				{
					LastChatID = chatId.ToString();
				}
				Menu.SetKeyboardText("<" + PlayerName + "> " + msg);
			}
		}
		if (!sent)
		{
			Menu.DialogOnTop(top: false);
			Menu.ShowDialog(show: true, ERROR_STR_SEND_CHAT, yes: false, no: false, ok: true, null, null);
		}
	}

	/// <summary>
	/// Maps the server status to Board.game: BLACK WON 1, WHITE WON 2, DRAW 10, and IN CHECK with
	/// draw code IDS_DRAW also 10. Other states leave game unchanged.
	/// </summary>
	public virtual void HandleGameStatus(string gameState, string drawState)
	{
		if (gameState == "BLACK WON")
		{
			Board.BoardMain.game = 1;
		}
		else if (gameState == "WHITE WON")
		{
			Board.BoardMain.game = 2;
		}
		else if (gameState == "DRAW")
		{
			Board.BoardMain.game = 10;
		}
		else if (gameState == "IN CHECK" && drawState == "IDS_DRAW")
		{
			Board.BoardMain.game = 10;
		}
	}

	/// <summary>
	/// Uses the fixed 5 second default duration.
	/// </summary>
	public static void SetNetworkStatusText(string s)
	{
		SetNetworkStatusText(s, EXPIRE_SUCCESS_MSG_DURATION_CONSTANT);
	}

	/// <summary>
	/// Shows a status message and starts its expiry timer; needs instance to be set.
	/// </summary>
	public static void SetNetworkStatusText(string s, float duration)
	{
		NetworkStatusText = s;
		instance.ExpireSuccessMsg = true;
		instance.ExpireSuccessMsgStart = Time.time;
		// Duration is one shared field, so a later call resets the timeout of the text it
		// replaces.
		EXPIRE_SUCCESS_MSG_DURATION = duration;
	}

	/// <summary>
	/// Waits for the request, then sets error to the HTTP error or, on HTTP success, to the
	/// server's ERROR element. xmlNode is set only on HTTP success.
	/// </summary>
	public virtual IEnumerator ReadData(WWWXML wwwXml)
	{
		// WWWXML is expected to start its download when constructed; yielding the WWW object waits
		// for it to finish.
		yield return wwwXml.www;
		if (string.IsNullOrEmpty(wwwXml.www.error))
		{
			wwwXml.xmlNode = Parser.Parse(wwwXml.www.text);
			// Null or empty here means the server reported no error.
			wwwXml.error = GetXmlValue(wwwXml.xmlNode, "SERVER>0>RESPONSE>0>ERROR>0>_text");
		}
		else
		{
			wwwXml.error = wwwXml.www.error;
		}
		if (!string.IsNullOrEmpty(wwwXml.error))
		{
			Board.DLog("Error downloading or parsing: " + wwwXml.error);
		}
		else
		{
			Board.DLog(wwwXml.www.text);
		}
	}

	/// <summary>
	/// Applies a coordinate move from the server to the board. It returns false when a piece of the
	/// side to move cannot make the move, or when the promotion letter is unknown. With no such
	/// piece it returns false only when moveMustBeValid is set.
	/// </summary>
	public virtual bool MoveFromNetwork(string move, bool moveMustBeValid)
	{
		int cx = faile.ConvertChessNotationToCoordinateX(move, sourceSquare: true);
		int cz = faile.ConvertChessNotationToCoordinateZ(move, sourceSquare: true);
		int dcx = faile.ConvertChessNotationToCoordinateX(move, sourceSquare: false);
		int dcz = faile.ConvertChessNotationToCoordinateZ(move, sourceSquare: false);
		// -1 means no piece on the source square.
		int id = Board.BoardMain.FindPiece(cx, cz);
		Board.Log("id=" + id + ", move=" + move + ", cx=" + cx + ", cz=" + cz + ", dcx=" + dcx + ", dcz=" + dcz);
		if (id != -1)
		{
			Piece piece = Board.BoardMain.pieces[id];
			// Turn 0 moves white pieces and any other turn black ones; a piece of the wrong side
			// falls through to the moveMustBeValid check.
			if ((Board.BoardMain.turn != 0 && !Misc.ISWHITE(piece.type)) || (Board.BoardMain.turn == 0 && Misc.ISWHITE(piece.type)))
			{
				if (Pieces.MovePiece(piece, dcx, dcz, testMoveOnly: false, null, aiCheck: true))
				{
					// During a game load the capture, placement and promotion are applied here at
					// once instead of waiting on the board.
					if (Board.BoardMain.networkedLoadingGame)
					{
						if (piece.isKillingOnFinalMove)
						{
							Pieces.StartPieceDestruction(Board.BoardMain.pieces[piece.isKillingPieceID], piece);
							Board.BoardMain.RemovePiece(piece.isKillingPieceID);
						}
						Board.BoardMain.SetPiece(piece.id, dcx, dcz, init: false);
						// A fifth character names the promotion piece, e.g. "e7e8Q" becomes a
						// queen.
						if (move.Length == 5)
						{
							int makeType = 0;
							switch (move[4])
							{
							case 'Q':
								makeType = Config.PIECE_QUEEN;
								break;
							case 'R':
								makeType = Config.PIECE_ROOK;
								break;
							case 'N':
								makeType = Config.PIECE_KNIGHT;
								break;
							case 'B':
								makeType = Config.PIECE_BISHOP;
								break;
							// An unknown promotion letter rejects the move after the piece has
							// already been placed.
							default:
								return false;
							}
							Board board = Board.BoardMain;
							int turn;
							// Turn 1 becomes 0 and anything else becomes 1 before PromotePiece
							// runs.
							if (Board.BoardMain.turn == 1)
							{
								turn = 0;
							}
							else
							{
								turn = 1;
							}
							board.turn = turn;
							Board.BoardMain.promotionPending = true;
							Pieces.PromotePiece(piece, makeType);
						}
					}
					return true;
				}
				return false;
			}
		}
		if (moveMustBeValid)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Queues the five-win online achievement with value 100 once wins reach 5; it is queued again
	/// on every later call.
	/// </summary>
	public static void CheckOnlineAchievements(int wins)
	{
		if (wins >= 5)
		{
			GameCenter.QueueAchievement("Win_five_games_online", 100);
		}
	}

	/// <summary>
	/// Decodes the chat block of a response and appends new lines to the chat display. Each line is
	/// "id text", and a line is skipped when its id equals LastChatID.
	/// </summary>
	public static void ProcessChatMessages(XMLNode node)
	{
		string text = GetXmlValue(node, "SERVER>0>RESPONSE>0>MSG>0>_text");
		int i = 0;
		if (!string.IsNullOrEmpty(text))
		{
			i = 0;
			// Entities are replaced in array order before the newline marker is handled.
			while (i < DecodedChars.Length)
			{
				text = text.Replace(EncodedChars[i], DecodedChars[i]);
				i++;
			}
			// The doubled marker separates chat lines.
			text = text.Replace("&#x10;&#x10;", "\n");
			string[] lines = text.Split('\n');
			if (lines != null)
			{
				text = string.Empty;
				for (i = 0; i < lines.Length; i++)
				{
					// Lines without a space have no id and are skipped.
					int space = lines[i].IndexOf(" ");
					if (space == -1)
					{
						continue;
					}
					string chatId = lines[i].Substring(0, space);
					Board.Log("Processingchatmsg: " + chatId + ", lastchatid=" + LastChatID);
					// Only an id equal to the current LastChatID is skipped; e.g. "12 hi" then "13
					// yo" with LastChatID "12" keeps "yo" and leaves LastChatID at "13".
					if (LastChatID != chatId)
					{
						LastChatID = chatId;
						if (text != string.Empty)
						{
							text += "\n";
						}
						text += lines[i].Substring(space + 1);
					}
				}
			}
			// The display is left alone when nothing new arrived.
			if (text.Length > 0)
			{
				Menu.SetKeyboardText(text);
			}
		}
	}

	/// <summary>
	/// Reads a value by a path of tag names and indexes ending in _text; returns null when the node
	/// is null or the lookup throws.
	/// </summary>
	public static string GetXmlValue(XMLNode node, string s)
	{
		string result = null;
		try
		{
			if (node != null)
			{
				result = node.GetValue(s);
			}
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Builds a readable dump of nested Hashtable and UnityScript Array values, indented by d
	/// spaces per level; other types produce only the indentation.
	/// </summary>
	public static string print_r(object val, int d)
	{
		string text = string.Empty;
		for (int i = 0; i < d; i++)
		{
			text += " ";
		}
		// Strings are quoted after one extra space; e.g. print_r("a", 1) gives "  'a'".
		if (val is string)
		{
			text += " '";
			text += val + "'";
		}
		else if (val is Hashtable)
		{
			text += "{\n";
			foreach (DictionaryEntry dictionaryEntry in (Hashtable)val)
			{
				text += dictionaryEntry.Key + " => " + print_r(dictionaryEntry.Value, d + 1) + ", ";
			}
			text += " }";
		}
		else if (val is UnityScript.Lang.Array)
		{
			text += "[\n";
			foreach (object current in (UnityScript.Lang.Array)val)
			{
				text += print_r(current, d + 1) + ", ";
			}
			text += " ]";
		}
		return text;
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// Sets every static default before any instance runs; Login later replaces the throttle and
	/// interval values with clamped server limits.
	/// </summary>
	static Networking()
	{
		// A ServerURL entry in PlayerPrefs overrides the built-in server base.
		SERVER_URL = PlayerPrefs.GetString("ServerURL", "http://chess.example/mobile.php?");
		ERROR_SERVER_LOGIN = "IDS_SESSION_ID_INVALID";
		ERROR_CUSTOM_LOGIN = "Invalid username and/or password.";
		ERROR_STR_MAKE_MOVE = "Could not make the last move.\nThe network may be down.\nPlease load the game and try again.";
		ERROR_STR_GET_LATEST_MOVE = "Could not contact the server.\nThe network may be down.\nPlease load the game and try again.";
		ERROR_STR_LATEST_MOVE_FAILED = "Illegal move from the server.\nThe network may be down.\nPlease load the game and try again.";
		ERROR_STR_DRAW_FAILED = "Accept draw failed.\nThe network may be down.\nPlease load the game and try again.";
		ERROR_STR_DECLINE_DRAW_FAILED = "Decline draw failed.\nThe network may be down.\nPlease load the game and try again.";
		MSG_DRAW_OFFERED = "A draw has been offered.\nDo you accept?";
		ERROR_STR_SEND_CHAT = "Your message was not sent.\nThe network may be down.";
		GET_LATEST_MOVE_INTERVAL = 15;
		LobbyListDelay = 30;
		EXPIRE_SUCCESS_MSG_DURATION = 5f;
		EXPIRE_SUCCESS_MSG_DURATION_CONSTANT = 5f;
		EXPIRE_NOTIFICATION_MSG_DURATION = 15f;
		// These ids are what HandleNetworkError and ExecuteTask pass around; any new task needs a
		// positive id and a branch in ExecuteTask.
		LOGIN = 1;
		LOBBY = 5;
		MAKEMOVE = 10;
		CREATE_GAME = 15;
		REVOKE_GAME = 20;
		JOIN_GAME = 25;
		TOP_PLAYERS = 30;
		PLAYER_NETWORK_NAME = "PlayerNetworkName";
		PLAYER_NETWORK_PASS = "PlayerNetworkPass";
		PLAYER_NETWORK_RATING = "PlayerNetworkRating";
		SID = string.Empty;
		PlayerID = string.Empty;
		PlayerName = string.Empty;
		PlayerPass = string.Empty;
		Parser = new XMLParser();
		LobbyGames = new XMLNodeList();
		TopPlayers = new XMLNodeList();
		RevokeGameParam = string.Empty;
		JoinGameParam = string.Empty;
		LoadGameParam = string.Empty;
		MakeMoveParam = string.Empty;
		SendChatMessageParam = string.Empty;
		LastChatID = string.Empty;
		GetLatestMoveValue = string.Empty;
		NetworkStatusText = string.Empty;
		// Pairs by index with EncodedChars; several encodings map to the same plain character.
		DecodedChars = new string[10]
		{
			"<",
			">",
			"'",
			"\"",
			"\"",
			"\"",
			",",
			"'",
			"'",
			","
		};
		EncodedChars = new string[10]
		{
			"&lt;",
			"&gt;",
			"&#x27;",
			"&#x22;",
			"&#x201C;",
			"&#x201D;",
			"&#x201E;",
			"&#x2018;",
			"&#x2019;",
			"&#x201A;"
		};
	}
}
