/*
 * Connects the game to Game Center for sign-in, score reporting, achievements and two-player
 * matches with voice chat, keeping most of its state in static fields shared by the static helpers
 * and the instance event handlers. Start subscribes the handlers and OnDisable unsubscribes them.
 * Achievements go into QueuedAchievements and PlayerPrefs, and the SendQueuedAchievements
 * coroutine reports one at a time; the report callbacks release the SendingAchievement flag. A
 * match moves GameStatus through a handshake, a server login, game creation by one side and a join
 * by the other, with peer messages sent to the "Main Camera" receiveMessage* methods. A cancel
 * returns the state to None, and while it is None the handlers ignore peer messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public partial class GameCenter : MonoBehaviour
{
	/// <summary>
	/// Set when the creator receives the opponent's EG player id and cleared by showMatchmaker.
	/// </summary>
	static string					OpponentEGPlayerID = string.Empty;
	/// <summary>
	/// Match state machine; None means no match setup is in progress, and the receiveMessage*
	/// handlers and GameCreated return early in that state.
	/// </summary>
	static GameState				GameStatus = GameState.None;
	/// <summary>
	/// Filled by achievementMetadataLoaded and read only by GetAchievementTitle.
	/// </summary>
	static List<GameCenterAchievementMetadata> achievementMetadata = new List<GameCenterAchievementMetadata>();
	/// <summary>
	/// Filled by achievementsLoaded and extended by reportAchievementFinished;
	/// IsAchievementCompleted reads it to refuse re-queuing.
	/// </summary>
	static List<GameCenterAchievement> achievements = new List<GameCenterAchievement>();
	/// <summary>
	/// Pending reports mapping achievement key to int value, mirrored to PlayerPrefs by
	/// SaveQueuedAchievements; Hashtable order is unspecified, so entries are not sent in insertion
	/// order.
	/// </summary>
	static Hashtable			QueuedAchievements = new Hashtable();
	/// <summary>
	/// True while one report is waiting for its finished or failed callback, so the coroutine never
	/// starts a second report.
	/// </summary>
	private bool				SendingAchievement = false;
	/// <summary>
	/// reportAchievementFinished removes this key from the queue, so it must stay unchanged until
	/// the callback arrives.
	/// </summary>
	private string				SendingAchievementKey = string.Empty;
	/// <summary>
	/// Caps the PlayerPrefs slots read on login and written on save.
	/// </summary>
	static int					MAX_ACHIEVEMENTS = 1000;
	/// <summary>
	/// Seconds between attempts by the send coroutine.
	/// </summary>
	static float SEND_DURATION = 6.0f;	
	static string SETTING_LAST_PLAYER_ID = "SETTING_LAST_PLAYER_ID";
	static string SETTING_LAST_PLAYER_ALIAS = "SETTING_LAST_PLAYER_ALIAS";
	
	/// <summary>
	/// An int in 0..98, because Random.Range with int arguments excludes the upper bound; it is
	/// exchanged in the handshake to choose the creator.
	/// </summary>
	static int MyRandomCreateGameNumber = 0;
	static bool GameCreator = false;
	
	/// <summary>
	/// Dialog texts for match setup; most dialogs name "GameCenterStartGameCancelled" as the action
	/// for their button.
	/// </summary>
	public static string MSG_HANDSHAKE = "Connecting...\nPlease wait or press 'OK' to cancel.";
	public static string MSG_HANDSHAKE_FAILED = "Game cancelled. Invalid response from\nopponent. Please try again.";
	static string MSG_LOGIN = "Logging into the server...\nPlease wait or press 'OK' to cancel.";
	static string MSG_LOGIN_FAILED = "Opponent did not login.\nPlease try again.";
	static string MSG_INITIALIZING = "Initializing the game...\nPlease wait or press 'OK' to cancel.";
	static string MSG_CREATE_GAME = "Creating the game...\nPlease wait or press 'OK' to cancel.";
	static string MSG_CREATE_GAME_FAILED = "Game could not be created.\nPlease try again.";
	static string MSG_LOADING = "Loading the game...\nPlease wait or press 'OK' to cancel.";
	static string MSG_CANCELLED = "Your opponent cancelled the game.";
	public static string MSG_PLAYER_DISCONNECTED = "Your opponent disconnected from the game.";
	
	/// <summary>
	/// Last score sent, used to skip duplicate reports; reset on Awake, authentication and logout.
	/// </summary>
	static int LastReportedScore = 0;
	
	/// <summary>
	/// The channel name is this text followed by SessionCnt, for example "Channel0" when SessionCnt
	/// is 0.
	/// </summary>
	static string VOICE_CHANNEL = "Channel";
	static int SessionCnt = 0;
	
	/// <summary>
	/// Restores the last player id and alias before authentication, so SaveQueuedAchievements has a
	/// player-specific key even before Game Center answers.
	/// </summary>
	public virtual void Awake() {
		
		Config.GameCenterLastPlayerId = PlayerPrefs.GetString(Config.GAME_SAVE_NAME+"_"+SETTING_LAST_PLAYER_ID,string.Empty);
		Config.GameCenterLastPlayerAlias = PlayerPrefs.GetString(Config.GAME_SAVE_NAME+"_"+SETTING_LAST_PLAYER_ALIAS,string.Empty);
		
		MyRandomCreateGameNumber = UnityEngine.Random.Range(0,99);
		
		LastReportedScore = 0;		// reset session score
	}
	
	public virtual void Start () {
		GameCenterManager.playerAuthenticated += playerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate += playerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut += playerLoggedOut;
		GameCenterManager.reportAchievementFinished += reportAchievementFinished;
		GameCenterManager.reportAchievementFailed += reportAchievementFailed;			
		GameCenterManager.achievementMetadataLoaded += achievementMetadataLoaded;
		GameCenterManager.achievementsLoaded += achievementsLoaded;
		GameCenterMultiplayerManager.matchmakerFoundMatch += matchmakerFoundMatch;
		GameCenterMultiplayerManager.playerConnected += playerConnected;
		GameCenterMultiplayerManager.playerDisconnected += playerDisconnected;
		GameCenterMultiplayerManager.playerBeganSpeaking += playerBeganSpeaking;
		GameCenterMultiplayerManager.playerStoppedSpeaking += playerStoppedSpeaking;
		
		// Authentication is asked for only when Game Center exists; otherwise both flags stay
		// false and every authenticated-only path is skipped.
		if(GameCenterBinding.isGameCenterAvailable()) {
			Board.Log("Game Center is available!");
			Config.GameCenterIsAvailable = true;
			Config.GameCenterIsAuthenticated = false;
			GameCenterBinding.authenticateLocalPlayer();		// call this before using any methods from GCeasy
			GameCenterBinding.retrieveAchievementMetadata();
			GameCenterMultiplayerBinding.enableVoiceChat(true);
		}
		else {
			Board.Log("Game Center is not available!");
			Config.GameCenterIsAvailable = false;
			Config.GameCenterIsAuthenticated = false;
		}
		
		// Without Game Center neither coroutine runs, so queued achievements stay stored and match
		// state is never polled.
		if(Config.GameCenterIsAvailable) {
			StartCoroutine(SendQueuedAchievements());
			StartCoroutine(ManageGameState());
		}
	}
	
	/// <summary>
	/// Leaves any match and removes every handler Start added, so callbacks do not reach a disabled
	/// component.
	/// </summary>
	public virtual void OnDisable () {
		GameCenterMultiplayerBinding.disconnectFromMatch();
		GameCenterManager.playerAuthenticated -= playerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate -= playerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut -= playerLoggedOut;
		GameCenterManager.reportAchievementFinished -= reportAchievementFinished;
		GameCenterManager.reportAchievementFailed -= reportAchievementFailed;		
		GameCenterManager.achievementMetadataLoaded -= achievementMetadataLoaded;
		GameCenterManager.achievementsLoaded -= achievementsLoaded;
		GameCenterMultiplayerManager.matchmakerFoundMatch -= matchmakerFoundMatch;
		GameCenterMultiplayerManager.playerConnected -= playerConnected;
		GameCenterMultiplayerManager.playerDisconnected -= playerDisconnected;
		GameCenterMultiplayerManager.playerBeganSpeaking -= playerBeganSpeaking;
		GameCenterMultiplayerManager.playerStoppedSpeaking -= playerStoppedSpeaking;
	}
	
	public virtual void Update() {
	}
	
	/// <summary>
	/// Each tick sends at most one queued entry, and it sends only while authenticated and idle;
	/// the flag stays set until a callback clears it, so entries go out one per callback and never
	/// overlap.
	/// </summary>
	public virtual IEnumerator SendQueuedAchievements() {
		int v;
		
		while(true) {
			if((Config.GameCenterIsAuthenticated)&&(!SendingAchievement)) {
				SendingAchievement = true;
				SendingAchievementKey = string.Empty;
				// Takes whichever entry the Hashtable enumerates first and stops at once.
				foreach(DictionaryEntry entry in QueuedAchievements) {
					SendingAchievementKey = entry.Key.ToString();
					break;
				}
				
				// An empty key means the queue is empty, so the flag is released and the next tick
				// checks again.
				if(SendingAchievementKey != string.Empty) {
					Board.Log("Sending achievement '" + SendingAchievementKey + "' to the Game Center.");
					// Stored values may be boxed ints, so they are read back through their string
					// form; for example 100 is reported as 100f.
					v = Misc.GetIntFromString(QueuedAchievements[SendingAchievementKey].ToString());
					Board.DLog("reportachievement: " + SendingAchievementKey + ", v=" + v);
					// A stored value of 0 is never reported; it leaves the queue and the flag is
					// released, so the entries behind it are still sent.
					if(v != 0)
						GameCenterBinding.reportAchievement(SendingAchievementKey,(float)v);
					else {
						QueuedAchievements.Remove(SendingAchievementKey);
						SaveQueuedAchievements();
						SendingAchievement = false;
					}
				}
				else
					SendingAchievement = false;
			}
			
			yield return new WaitForSeconds (SEND_DURATION);
		}
	}

	/// <summary>
	/// Rebuilds the queue from this player's PlayerPrefs slots and then asks for completed
	/// achievements, so later queue calls can skip ones already earned.
	/// </summary>
	public virtual void playerAuthenticated() 
	{
		Config.GameCenterIsAuthenticated = true;
		LastReportedScore = 0;		// reset session score
		// now that we are authenticated we can use methods like submitAchievement since we have a playerId to submit against
		GameCenterBinding.retrieveAchievementMetadata();

		// Cleared before reloading so entries and completion data from another player do not carry
		// over.
		QueuedAchievements.Clear();
		achievements.Clear();
		Config.GameCenterLastPlayerId = GameCenterBinding.playerIdentifier();
		Config.GameCenterLastPlayerAlias = GameCenterBinding.playerAlias();
		// Saved so the next Awake can restore the id before authentication finishes.
		PlayerPrefs.SetString(Config.GAME_SAVE_NAME+"_"+SETTING_LAST_PLAYER_ID,Config.GameCenterLastPlayerId);
		PlayerPrefs.SetString(Config.GAME_SAVE_NAME+"_"+SETTING_LAST_PLAYER_ALIAS,Config.GameCenterLastPlayerAlias);
		Board.Log("Game Center Player has been authenticated! " + Config.GameCenterLastPlayerId + ", " + Config.GameCenterLastPlayerAlias);
		Menu.SetGuiNetworkStatusMsg("Game Center Player has been authenticated!",true);
		
		// Reads slots 0, 1, 2 and so on until the first empty key, which SaveQueuedAchievements
		// writes as a terminator; a slot without a stored value is skipped. For example, slot 0
		// holding "A"/5, slot 1 holding "B" with no value and slot 2 holding "" give the queue
		// {A:5}.
		for(int a = 0; a < MAX_ACHIEVEMENTS; a++) {
			string k = PlayerPrefs.GetString(Config.GAME_SAVE_NAME+"_ACHIEVE_"+a+"_KEY_"+GameCenterBinding.playerIdentifier(),string.Empty);
			if(k == string.Empty)
				break;
			int v = PlayerPrefs.GetInt(Config.GAME_SAVE_NAME+"_ACHIEVE_"+a+"_VAL_"+GameCenterBinding.playerIdentifier(),-1);
			if(v == -1)
				continue;
			QueuedAchievements[k] = v;
		}
		
		Board.Log("Achievements that have to be sent: " + QueuedAchievements.Count);
		GameCenterBinding.getAchievements();		// get completed achievements for checks before assigning
	}

	public virtual void playerFailedToAuthenticate(string error) 
	{
		Board.Log("Game Center Player has NOT been authenticated!\n" + error);
		Config.GameCenterIsAuthenticated = false;
		// An authentication already under way is shown as a wait message rather than a failure.
		if(error.IndexOf("player is already authenticating") != -1)
			Menu.SetGuiNetworkStatusMsg("Please wait while Game Center is authenticating...",false);
		else
			Menu.SetGuiNetworkStatusMsg("Game Center Player has NOT been authenticated.",false);
	}

	public virtual void playerLoggedOut() 
	{
		Board.Log("Game Center Player has logged out!");
		Config.GameCenterIsAuthenticated = false;
		LastReportedScore = 0;		// reset session score
		// StopVoiceChat also disconnects from the match, so logging out ends any match.
		StopVoiceChat();
	}

	/// <summary>
	/// Reports only a nonzero score while authenticated and only when it differs from the last one
	/// sent; sending 1500 twice reports once, and the value is also stored locally as the network
	/// rating.
	/// </summary>
	public static void UpdateScore(int score) {
		if(score == 0)
				return;			// never send 0
		if(!Config.GameCenterIsAuthenticated)
				return;
		if(LastReportedScore == score)
			return;			// already reported
		
		LastReportedScore = score;
		Board.Log("UpdateScore: "+score);
		GameCenterBinding.reportScore(score, "Rating");
		Config.NetworkRating = score;
		PlayerPrefs.SetInt(Config.GAME_SAVE_NAME+"_"+Networking.PLAYER_NETWORK_RATING, Config.NetworkRating);
	}
	
	public virtual void achievementMetadataLoaded(System.Object metadata) 
	{
		achievementMetadata = (List<GameCenterAchievementMetadata>)metadata;
		Board.Log("Achievement metadata has been loaded. " + achievementMetadata.Count);
	}
	
	/// <summary>
	/// Scans all metadata, and the last entry with a matching identifier wins; if no title differs
	/// from the id, underscores become spaces, so "first_win" with no metadata gives "first win".
	/// </summary>
	public static string GetAchievementTitle(string id) {
		string title = id;
		for(int a = 0; a < achievementMetadata.Count;a++) {
			GameCenterAchievementMetadata m = achievementMetadata[a];
			if (m == null)
				continue;
	        if(m.identifier == id) 
					title = m.title;
		}
		if(title == id)
			title = title.Replace("_"," ");
		
		return title;
	}
	
	public virtual void achievementsLoaded( System.Object data ) 
	{
		achievements = (List<GameCenterAchievement>)data;
		Board.Log("Achievements have been loaded. " + achievements.Count);
	}
	
	/// <summary>
	/// Gives false when no entry matches or the list has not loaded yet; with duplicates, the last
	/// matching entry decides.
	/// </summary>
	public static bool IsAchievementCompleted(string id) {
		bool isCompleted = false;
		for(int a = 0; a < achievements.Count;a++) {
			GameCenterAchievement m = achievements[a];
			if (m == null)
				continue;
	        if(m.identifier == id)
					isCompleted = m.completed;
		}
		
		return isCompleted;
	}
	
	/// <summary>
	/// Removes the reported key and records a local completed entry, so IsAchievementCompleted
	/// blocks re-queuing without a reload; any exception is swallowed and the flag is still
	/// released below.
	/// </summary>
	public virtual void reportAchievementFinished() {
		Board.Log("Achievement was reported!");
		try {
			Menu.ShowAchievementMsg(true,"Achievement '"+GetAchievementTitle(SendingAchievementKey)+"' has been unlocked!");
			QueuedAchievements.Remove(SendingAchievementKey);
			Hashtable m = new Hashtable();
			m["identifier"] = SendingAchievementKey;
			m["hidden"] = false;
			m["completed"] = true;
			m["percentComplete"] = 100;
			m["lastReportedDate"] = 0;
			GameCenterAchievement newAchieve = new GameCenterAchievement(m);
			achievements.Add(newAchieve);
			Board.Log("count="+QueuedAchievements.Count);
			SaveQueuedAchievements();
		}
		catch(System.Exception) {
			
		}
		SendingAchievement = false;
	}
	
	/// <summary>
	/// The entry stays queued, so the coroutine retries it on a later tick.
	/// </summary>
	public virtual void reportAchievementFailed() {
		Board.Log("Achievement failed!");
		SendingAchievement = false;
	}	
	
	/// <summary>
	/// A new value for a key that is already queued replaces the old one, and the queue is saved
	/// right away.
	/// </summary>
	public static void QueueAchievement(string key, int value) {
		try {
			if(IsAchievementCompleted(key)) {
				Board.Log("QueueAchievement: this achievement has already been completed: " + key);
				return;
			}
			QueuedAchievements[key] = value;
			Board.Log("QueueAchievement: " + key + ", value="+value);
			SaveQueuedAchievements();
		}
		catch(System.Exception) {
		}
	}
	
	/// <summary>
	/// Writes entries to slots 0..n-1 and an empty key at slot n as the terminator the loader stops
	/// on. Stale slots beyond n stay in PlayerPrefs but are never read. With 2 entries, slots 0 and
	/// 1 are filled and slot 2 gets "". When the cap is reached no terminator is written, because
	/// the loader stops at the cap anyway.
	/// </summary>
	public static void SaveQueuedAchievements() {
		try {
		int cnt = 0;
		foreach(DictionaryEntry e in QueuedAchievements) {
			Board.DLog("SaveQueuedAchievements: k="+e.Key.ToString()+", v="+e.Value.ToString());
			PlayerPrefs.SetString(Config.GAME_SAVE_NAME+"_ACHIEVE_"+cnt+"_KEY_"+Config.GameCenterLastPlayerId,e.Key.ToString());
			PlayerPrefs.SetInt(Config.GAME_SAVE_NAME+"_ACHIEVE_"+cnt+"_VAL_"+Config.GameCenterLastPlayerId,Misc.GetIntFromString(e.Value.ToString()));
			cnt++;
			if(cnt >= MAX_ACHIEVEMENTS)
				break;
		}
		if(cnt != MAX_ACHIEVEMENTS)
			PlayerPrefs.SetString(Config.GAME_SAVE_NAME+"_ACHIEVE_"+cnt+"_KEY_"+Config.GameCenterLastPlayerId,string.Empty); 		// kill the list
		}
		catch(System.Exception) {
		}
	}
	
	// ********* GAMECENTER MULTIPLAYER START *********** //
	
	public static void showMatchmaker() {
		// Picks a new number and clears the match state for each search; the matchmaker asks for
		// exactly two players.
		MyRandomCreateGameNumber = UnityEngine.Random.Range(0,99);
		GameCreator = false;
		GameStatus = GameState.None;
		OpponentEGPlayerID = string.Empty;
			GameCenterMultiplayerBinding.showMatchmakerWithMinMaxPlayers(2,2);
	}
	
	/// <summary>
	/// Closes the current game and enters Handshake. When count is 0 the handshake goes out at
	/// once; otherwise playerConnected sends it when the peer connects while still in Handshake.
	/// </summary>
	public virtual void matchmakerFoundMatch(int count) {
		Board.Log("matchmakerFoundMatch: count=" + count);
		GameStatus = GameState.Handshake;
		Menu.instance.QuitGame(false);		// close current game
		Menu.ShowDialog(true,MSG_HANDSHAKE,false,false,true,"GameCenterStartGameCancelled");
		Menu.DialogOnTop(true);
		if(count == 0) 
			GameCenterMultiplayerBinding.sendMessageToAllPeers("Main Camera","receiveMessageHandshake",Config.GameCenterLastPlayerId+"|"+MyRandomCreateGameNumber,true);
	}
	
	public virtual void playerConnected(string playerId) {
		Board.Log("Player connected: " + playerId + ", gs="+GameStatus);
		if((GameStatus == GameState.Handshake))
			GameCenterMultiplayerBinding.sendMessageToAllPeers("Main Camera","receiveMessageHandshake",Config.GameCenterLastPlayerId+"|"+MyRandomCreateGameNumber,true);
	}
	
	/// <summary>
	/// The lower random number creates the game. For example, 17 against 42 makes this side the
	/// creator. On a tie, the player whose id compares lower creates. Both sides run this rule with
	/// swapped inputs, so exactly one becomes creator unless both numbers and ids are equal.
	/// </summary>
	public virtual void receiveMessageHandshake(string msg) {
		Board.Log("receiveMessageHandshake: gs="+GameStatus+", m="+msg);
		// A cancelled or idle side ignores late handshakes.
		if(GameStatus == GameState.None)
			return;
		if(!string.IsNullOrEmpty(msg)) {
			Board.Log("receiveMessageHandshake: me="+Config.GameCenterLastPlayerId+", msg="+msg);
			string[] parts = msg.Split('|');
			if(parts.Length == 2) {
				Config.GameCenterOpponentPlayerId = parts[0];
				int opponentNumber = Misc.GetIntFromString(parts[1]);
				GameCreator = false;
				if(MyRandomCreateGameNumber == opponentNumber)
					GameCreator = string.Compare(Config.GameCenterLastPlayerId,Config.GameCenterOpponentPlayerId) < 0;
				else if(MyRandomCreateGameNumber < opponentNumber)
					GameCreator = true;
				Board.Log("Creator: " + GameCreator);
				GameStatus = GameState.WaitingForPlayersToLogin;
				Menu.ShowDialog(true,MSG_LOGIN,false,false,true,"GameCenterStartGameCancelled");
				Networking.RequestLogin();	// login to the game server
			}
			else
				Menu.ShowDialog(true,MSG_HANDSHAKE_FAILED,false,false,true,"GameCenterStartGameCancelled");
		}
	}
	
	/// <summary>
	/// Polls once a second. When the non-creator is logged in, it sends its server player id to the
	/// opponent, and the switch to CreatingGame stops it from sending again.
	/// </summary>
	public virtual IEnumerator ManageGameState() {
		while(true) {
			if((GameStatus == GameState.WaitingForPlayersToLogin)&&(!GameCreator)&&(Networking.PlayerID != string.Empty)) {
				Board.Log("Logged in and now sending our EG Player ID to the creator: " + Networking.PlayerID);
				Menu.ShowDialog(true,MSG_INITIALIZING,false,false,true,"GameCenterStartGameCancelled");
				GameCenterMultiplayerBinding.sendMessageToPeers(new string[]{Config.GameCenterOpponentPlayerId},"Main Camera","receiveMessageEGPlayerID",Networking.PlayerID,true);
				GameStatus = GameState.CreatingGame;
			}
			yield return new WaitForSeconds (1f);
		}
	}
	
	/// <summary>
	/// Runs on the creator; a payload that parses to 0 is treated as invalid and stops setup with
	/// an error dialog.
	/// </summary>
	public virtual void receiveMessageEGPlayerID(string msg) {
		if(GameStatus == GameState.None)
			return;
		Board.Log("Creating game after receiving the opponent's EG Player ID: " + msg);
		int opponentEGNumber = Misc.GetIntFromString(msg);
		if(opponentEGNumber != 0) {
			OpponentEGPlayerID = msg;
			GameStatus = GameState.CreatingGame;
			Menu.ShowDialog(true,MSG_CREATE_GAME,false,false,true,"GameCenterStartGameCancelled");
			Networking.CreateGame(opponentEGNumber);
		}
		else {
			Board.Log("Opponent's EG playerid was not valid!");
			GameStatus = GameState.Error;
			Menu.ShowDialog(true,MSG_LOGIN_FAILED,false,false,true,"GameCenterStartGameCancelled");
		}
	}
	
	/// <summary>
	/// On success the creator sends the game id to the opponent, then starts voice and loads the
	/// game; on failure the state becomes Error.
	/// </summary>
	public static void GameCreated(bool created, string gameID) {
		if(GameStatus == GameState.None)
			return;
		Board.Log("GameCreated: " + created + ", gameID=" + gameID);
		if(created) {
			Menu.ShowDialog(true,MSG_LOADING,false,false,true,"GameCenterStartGameCancelled");
			GameCenterMultiplayerBinding.sendMessageToPeers(new string[]{Config.GameCenterOpponentPlayerId},"Main Camera","receiveMessageGameCreated",gameID,true);
			GameStatus = GameState.LoadingGame;
			StartVoiceChat();
			Networking.LoadGame(gameID);
		}
		else {
			Menu.ShowDialog(true,MSG_CREATE_GAME_FAILED,false,false,true,"GameCenterStartGameCancelled");
			GameStatus = GameState.Error;
		}
	}
	
	/// <summary>
	/// The non-creator joins the game the creator made and starts voice on its side.
	/// </summary>
	public virtual void receiveMessageGameCreated(string gameID) {
		if(GameStatus == GameState.None)
			return;
		Board.Log("Loading game after the opponent created the game: " + gameID);
		Menu.ShowDialog(true,MSG_LOADING,false,false,true,"GameCenterStartGameCancelled");
		GameStatus = GameState.LoadingGame;
		StartVoiceChat();
		Networking.JoinGame(gameID,false);
	}
	
	/// <summary>
	/// Voice is stopped in all cases, but the dialog appears only while a game is active.
	/// </summary>
	public virtual void playerDisconnected (string playerId) {
		Board.Log("Player disconnected: " + playerId + ", gameactive: " + Menu.instance.gameIsActive);
		StopVoiceChat();
		if(Menu.instance.gameIsActive) {
			Menu.ShowDialog(true,MSG_PLAYER_DISCONNECTED,false,false,true);
			Menu.DialogOnTop(true);
		}
	}
	
	/// <summary>
	/// Resets the state first so any late peer messages are ignored, then broadcasts this player's
	/// id so receivers can tell it is not their own cancel.
	/// </summary>
	public static void StartGameCancelled() {
		GameStatus = GameState.None;
		GameCenterMultiplayerBinding.sendMessageToAllPeers("Main Camera","receiveMessageCancel",Config.GameCenterLastPlayerId,true);
		StopVoiceChat();
	}
	
	public virtual void receiveMessageCancel(string msg) {
		Board.Log("receiveMessageCancel: " + msg);
		// A cancel carrying this player's own id, or one arriving when no setup is in progress, is
		// ignored.
		if((GameStatus != GameState.None) && (msg != Config.GameCenterLastPlayerId)) {
			GameStatus = GameState.None;
			Menu.ShowDialog(true,MSG_CANCELLED,false,false,true);
			StopVoiceChat();
		}
	}
	
	/// <summary>
	/// Opens the channel and starts muted, with the talk control shown but disabled; when VOIP is
	/// not allowed the talk control is hidden instead.
	/// </summary>
	public static void StartVoiceChat() {
		if(GameCenterMultiplayerBinding.isVOIPAllowed()) {
			Board.Log("Enabling VOIP");
			GameCenterMultiplayerBinding.addAndStartVoiceChatChannel(VOICE_CHANNEL+SessionCnt);
			if(Config.GAME_DEBUG != 0)
				GameCenterMultiplayerBinding.receiveUpdates(VOICE_CHANNEL+SessionCnt,true);
			MuteVoiceChatByDefault();
		}
		else
			Menu.ShowTalk(false);
	}
	
	/// <summary>
	/// Besides closing voice channels, this leaves the match, so every caller also ends the peer
	/// connection.
	/// </summary>
	public static void StopVoiceChat() {
		Menu.ShowTalk(false);
		GameCenterMultiplayerBinding.closeAllOpenVoiceChats();
		GameCenterMultiplayerBinding.disconnectFromMatch();
	}
	
	/// <summary>
	/// The microphone is off and the opponent is muted until EnableVoiceChat(true) is called.
	/// </summary>
	public static void MuteVoiceChatByDefault() {
		EnableVoiceChat(false);
		Menu.TalkButtonEnabled(false);
		Menu.ShowTalk(true);
	}
	
	/// <summary>
	/// One flag drives both sides: true turns the microphone on and unmutes the opponent, and false
	/// does the opposite.
	/// </summary>
	public static void EnableVoiceChat(bool enable) {
		GameCenterMultiplayerBinding.enableMicrophone(VOICE_CHANNEL+SessionCnt,enable);
		GameCenterMultiplayerBinding.setMute(VOICE_CHANNEL+SessionCnt,Config.GameCenterOpponentPlayerId,!enable);
	}
	
	public virtual void playerBeganSpeaking(string playerId) {
		Board.Log("Player began speaking: " + playerId);
	}
	
	public virtual void playerStoppedSpeaking(string playerId) {
		Board.Log("Player stopped speaking: " + playerId);
	}
	
	/// <summary>
	/// Sends an empty message to the opponent only when authenticated with a known opponent id; the
	/// receiver answers by fetching the latest move from the server.
	/// </summary>
	public static void MakeMoveNotification() {
		if((Config.GameCenterIsAuthenticated)&&(Config.GameCenterOpponentPlayerId != string.Empty))
			GameCenterMultiplayerBinding.sendMessageToPeers(new string[]{Config.GameCenterOpponentPlayerId},"Main Camera","receiveMessageMoveNotification",string.Empty,true);
	}

	public virtual void receiveMessageMoveNotification(string msg) {
		Networking.GetLatestMove(true);
	}
	
	// ********* GAMECENTER MULTIPLAYER END *********** //
}
