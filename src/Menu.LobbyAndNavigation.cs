/*
 * Draws the lobby and top-players tables and the draw/resign page with Unity's immediate-mode GUI,
 * moves between menu pages, computes lobby pagination, and toggles the in-game GUITexture
 * indicators through the shared static instance. Page changes go through SelectPage: it clears
 * every page's style resources, stores currentPage, then calls LoadGuiResources, which reads
 * currentPage, so that order must hold. The lobby and top-players views share scrollPosition. The
 * two register-message strings are written by SelectPage, SetGuiNetworkStatusMsg and the
 * draw/resign buttons, and are drawn by ShowDrawOrResign. The turn, end-game, promotion and dialog
 * helpers only flip enabled flags and positions on existing objects.
 */
using UnityEngine;
using System;

public partial class Menu : MonoBehaviour {
/// <summary>
/// Runs each GUI pass: requests the lobby list for the selected toolbar tab, draws a header row and
/// one scrolled row per game, and plays a single forward sound if any button in it was clicked.
/// </summary>
public virtual void ShowLobbyList(bool force) {
	// Set by any row button, Game Center or Add Game click, so the sound plays once after drawing
	// even if several actions fire.
	bool refresh = false;

	if (force) {
		// A forced refresh empties the held list before requesting again with the force flag set.
		Networking.ClearLobbyList();
		Networking.RequestLobbyList(true, lobbyToolbarInt);
	} else {
		Networking.RequestLobbyList(false, lobbyToolbarInt);
	}

	// header
	GUI.Label(new Rect((float)NC1, (float)NRY, (float)NETWORK_COL1_WIDTH, (float)(NRTH)),	"GAME ID",	skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect((float)NC2, (float)NRY, (float)NETWORK_COL2_WIDTH, (float)(NRTH)),	"DESCRIPTION",skin2.GetStyle("LobbyHeader"));
	// Header cells sit at the same column x positions as the cells of each row, but at y NRY
	// outside the scroll view.
	GUI.Label(new Rect(NC2B,	NRY, NETWORK_COL2B_WIDTH, NRTH),	"TURN", 			skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect(NC3,		NRY, NETWORK_COL3_WIDTH, NRTH),	"ONLINE", 			skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect(NC3B,	NRY, NETWORK_COL3B_WIDTH, NRTH),"RATING", 			skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect(NC4,		NRY, NETWORK_COL4_WIDTH, NRTH),	"STATUS", 			skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect(NC5,		NRY, NETWORK_COL5_WIDTH, NRTH),	"CREATED", 			skin2.GetStyle("LobbyHeader"));

	// list
	int numRows = (Networking.LobbyGames == null) ? 0 : Networking.LobbyGames.length;
	// The content rect is NRH times the row count tall, so with NRH of 30 and 5 games the scrolled
	// area is 150 high; with a null list it is 0 and nothing is drawn.
	scrollPosition = GUI.BeginScrollView(
		new Rect(0, (float)NRTH, (float)NSVW, (float)NSVH),
		scrollPosition,
		new Rect(0, 0, 445, (float)(NRH*numRows)));

	int rowTop = 0;
	int cellTop = 0;

	string gameDesc;
	string gameOnline;
	string gameRating;
	string gameTimeCreated;
	string gameStatus;
	string gameStatus2;
	string gameID;
	string gameNextMove;
	string gameInitiator;
	string gameWhite;

	for (int i = 0; i < numRows; i++) {
		// Each field is read from the game's XML node by path, taking the text of the first child
		// element with that tag.
		var node = Networking.LobbyGames[i] as XMLNode;
		gameTimeCreated = ConvertTimestampToDateTime(Misc.GetIntFromString(Networking.GetXmlValue(node, "TIMECREATED>0>_text"))).ToString();
		gameStatus = Networking.GetXmlValue(node, "STATUS>0>_text");
		gameStatus2 = Networking.GetXmlValue(node, "COMPLETIONSTATUS>0>_text");
		gameID = Networking.GetXmlValue(node, "GAMEID>0>_text");
		gameNextMove = Networking.GetXmlValue(node, "NEXTMOVE>0>_text");
		gameWhite = Networking.GetXmlValue(node, "WHITE>0>_text");
		gameInitiator = Networking.GetXmlValue(node, "INITIATOR>0>_text");

		gameOnline = Networking.GetXmlValue(node, "OPPONENT_ONLINE>0>_text");
		gameRating = Networking.GetXmlValue(node, "OPPONENT_RATING>0>_text");

		// The ID column shows at most the first 6 characters, so a 10-character ID is cut to its
		// first 6.
		gameDesc = gameID;
		if (gameDesc.Length > 6) {
			gameDesc = gameDesc.Substring(0,6);
		}

		// A rating of "0" is blanked so that unrated opponents show an empty cell.
		if (!String.IsNullOrEmpty(gameRating) && gameRating == "0") {
			gameRating = ""; // hide if not ranked
		}
		
		// When the server sends a next-move colour it is turned into You or Them from the player's
		// side: "w" with the player as WHITE, or "b" with someone else as WHITE, gives You. &&
		// binds tighter than ||, so each colour pairs with its own test.
		if (!String.IsNullOrEmpty(gameNextMove) && gameNextMove.Length > 0) {
			// Tab index 2 blanks the turn column whatever the next-move value is.
			if (lobbyToolbarInt == 2) {
				gameNextMove = ""; // hide for open games
			} else {
				if (gameNextMove == "w" && gameWhite == Networking.PlayerID || gameNextMove == "b" && gameWhite != Networking.PlayerID) {
					gameNextMove = "You";
				} else {
					gameNextMove = "Them";
				}
			}
		} else if (gameStatus2 == "I" && gameStatus == "IDS_NOT_PLAYER_TURN") {
			gameNextMove = (gameInitiator == Networking.PlayerID) ? "Them" : "You";
		} else {
			gameNextMove = ""; // hide for active games or games the player didn't start
		}

		// Row y is relative to the scroll view content, so row 3 with NRH of 30 sits at 90.
		rowTop = i * NRH;

		GUI.Label(new Rect(NC1, (float)rowTop, (float)NETWORK_COL1_WIDTH, (float)NRH), gameDesc);
		GUI.Label(new Rect(NC2, (float)rowTop, (float)NETWORK_COL2_WIDTH, (float)NRH), Networking.GetXmlValue(node, "DESCRIPTION>0>_text"));
		GUI.Label(new Rect(NC2B, rowTop, NETWORK_COL2B_WIDTH, NRH), gameNextMove, skin2.GetStyle("CellCentered"));
		GUI.Label(new Rect(NC3, rowTop, NETWORK_COL3_WIDTH, NRH), gameOnline, skin2.GetStyle("CellCentered"));
		GUI.Label(new Rect(NC3B, rowTop, NETWORK_COL3B_WIDTH, NRH), gameRating, skin2.GetStyle("CellCentered"));

		// Buttons and status labels are pushed 4 down so they sit inside the row, and they are
		// NRBUTH tall instead of NRH.
		cellTop = rowTop + 4;

		// An unaccepted game gives its initiator a Remove button and everyone else an Accept
		// button; the join passes true only when the toolbar is on tab 1.
		if (gameStatus == "IDS_GAME_NOT_ACCEPTED") {
			if (gameInitiator == Networking.PlayerID) {
				if (GUI.Button(new Rect(NC4, cellTop, NETWORK_COL4_WIDTH, NRBUTH), "Remove")) {
					Networking.RevokeGame(gameID);
					refresh = true;
				}
			} else {
				if (GUI.Button(new Rect(NC4, cellTop, NETWORK_COL4_WIDTH, NRBUTH), "Accept")) {
					Networking.JoinGame(gameID, lobbyToolbarInt == 1);
					refresh = true;
				}
			}
		} else if (gameStatus == "" || gameStatus == "IDS_PLAYER_TURN" || gameStatus == "IDS_NOT_PLAYER_TURN") {
			if ((gameStatus2 == "B" && gameWhite != Networking.PlayerID) || (gameStatus2 == "W" && gameWhite == Networking.PlayerID)) {
				GUI.Label(new Rect(NC4, cellTop, NETWORK_COL4_WIDTH, NRBUTH), "Won!", skin2.GetStyle("CellCentered"));
			} else if ((gameStatus2 == "B" && gameWhite == Networking.PlayerID) || (gameStatus2 == "W" && gameWhite != Networking.PlayerID)) {
				GUI.Label(new Rect(NC4, cellTop, NETWORK_COL4_WIDTH, NRBUTH), "Lost", skin2.GetStyle("CellCentered"));
			} else if (gameStatus2 == "D") {
				GUI.Label(new Rect(NC4, cellTop, NETWORK_COL4_WIDTH, NRBUTH), "Draw", skin2.GetStyle("CellCentered"));
			} else if (gameStatus != "") {
				if (GUI.Button(new Rect(NC4, (float)cellTop, (float)NETWORK_COL4_WIDTH, (float)NRBUTH), "Load")) {
					Networking.LoadGame(gameID);
					refresh = true;
				}
			}
		}
		GUI.Label(new Rect(NC5, rowTop, NETWORK_COL5_WIDTH, NRH), gameTimeCreated);
	}
	// EndScrollView must pair with the BeginScrollView above, or later GUI calls would still be
	// clipped to the list area.
	GUI.EndScrollView();

	// The Game Center button is drawn only while Game Center reports an authenticated player.
	if (Config.GameCenterIsAuthenticated) {
		if (GUI.Button(new Rect(150.0f, (float)(NBOTTOMY-3), 100.0f, 25.0f), "Game Center")) {
			GameCenter.showMatchmaker();
			refresh = true;
		}
	}

	//  add game
	if (GUI.Button(new Rect(60.0f, (float)(NBOTTOMY-3), 80.0f, 25.0f), "Add Game")) {
		Networking.CreateGame();
		refresh = true;
	}

	
	// play click sound
	if (refresh) {
		Board.PlaySound(Config.SOUND_FORWARD);
	}
} // lobby

/// <summary>
/// Same pattern as the lobby list but with two columns, PLAYER and POINTS, and row height
/// NRH_TOP_PLAYERS; it reuses scrollPosition, so switching views keeps the previous offset.
/// </summary>
public virtual void ShowTopPlayers(bool force) {

	if (force) {
		Networking.ClearTopPlayers();
		Networking.GetTopPlayers(true);
	} else {
		Networking.GetTopPlayers(false);
	}

	// header
	GUI.Label(new Rect(NC2-10, (float)NRY, (float)NETWORK_COL2_WIDTH, (float)NRTH),	"PLAYER",	skin2.GetStyle("LobbyHeader"));
	GUI.Label(new Rect(NC3B, (float)NRY, (float)NETWORK_COL3B_WIDTH + 5, (float)NRTH),	"RATING",	skin2.GetStyle("LobbyHeader"));

	// list
	int numRows = (Networking.TopPlayers == null) ? 0 : Networking.TopPlayers.length; 
	scrollPosition = GUI.BeginScrollView(
		new Rect(0, (float)NRTH, (float)NSVW, (float)NSVH),
		scrollPosition,
		new Rect(0, 0, 445, (float)(NRH_TOP_PLAYERS*numRows)));

	string userId;
	string rating;

	int top = 0;
	for (int i = 0; i < numRows; i++) {
		var node = Networking.TopPlayers[i] as XMLNode;

		userId = Networking.GetXmlValue(node, "USERID>0>_text");
		rating = Networking.GetXmlValue(node, "POINTS>0>_text");

		// Player IDs longer than 16 characters are cut to 16 so they fit the widened column
		// (NETWORK_COL2_WIDTH plus 115).
		if (!String.IsNullOrEmpty(userId) && userId.Length > 16) {
			userId = userId.Substring(0,16);
		}

		top = i * NRH_TOP_PLAYERS;

		GUI.Label(new Rect(NC2-10, (float)top, (float)NETWORK_COL2_WIDTH+115, (float)NRH_TOP_PLAYERS), userId);
		GUI.Label(new Rect(NC3B, (float)top, (float)NETWORK_COL3B_WIDTH, (float)NRH_TOP_PLAYERS), rating);
	}
	GUI.EndScrollView();

	if (Config.GameCenterIsAuthenticated) {
		if (GUI.Button(new Rect(60.0f, (float)(NBOTTOMY-3), 110.0f, 25.0f), "Game Center")) {
			GameCenter.showMatchmaker();
		}
	}

} // top players

/// <summary>
/// Draws the resign and offer-draw buttons under skin2, shows whichever register message is set
/// below them, then the back button, and restores the default skin before returning.
/// </summary>
public virtual void ShowDrawOrResign() {
	bool refresh = false;

	float offerLeft = LEFT * Config.GUI_MAGNIFICATION_X;
	float menusTop = TOP * Config.GUI_MAGNIFICATION_Y;
	float menuSpacing = BUTTON_HEIGHT_SUB * Config.GUI_MAGNIFICATION_Y;
	// msgLeft must be taken before offerLeft is moved, so messages sit 20 scaled units right of
	// LEFT and buttons 53.
	float msgLeft = offerLeft + (20 * Config.GUI_MAGNIFICATION_X);
	offerLeft += (53 * Config.GUI_MAGNIFICATION_X);
	float menuMsgLocY = 30 * Config.GUI_MAGNIFICATION_Y;

	
	// skin2
	GUI.skin = skin2;

	// buttons
	if (GUI.Button(new Rect(offerLeft, menusTop, MenuResignRect.width, MenuResignRect.height), "", MenuResignR)) {
		// Both messages are cleared before each request so that an old result does not stay on
		// screen beside the new one.
		networkOptionsRegisterMsg = "";
		networkOptionsRegisterMsgSuccess = "";
		Networking.RequestResign();
		refresh = true;
	}
	// The second button is one scaled BUTTON_HEIGHT_SUB below the first.
	if (GUI.Button(new Rect(offerLeft, menusTop + (menuSpacing*1), MenuOfferDrawRect.width, MenuOfferDrawRect.height), "", MenuOfferDrawR)) {
		networkOptionsRegisterMsg = "";
		networkOptionsRegisterMsgSuccess = "";
		Networking.RequestDraw();
		refresh = true;
	}

	MatrixBegin();

	// After moving up 23, the message y works out to TOP plus 92, all scaled: minus 23, minus 5,
	// plus 4 times 30.
	menusTop -= 23 * Config.GUI_MAGNIFICATION_Y;

	// Both labels share one rect; SetGuiNetworkStatusMsg fills only one of them, so the error and
	// success styles do not overlap.
	GUILabel(new Rect(msgLeft, menusTop-(5 * Config.GUI_MAGNIFICATION_Y) + (menuMsgLocY * 4), 220 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y), networkOptionsRegisterMsg, skin2.GetStyle("errors"));
	GUILabel(new Rect(msgLeft, menusTop-(5 * Config.GUI_MAGNIFICATION_Y) + (menuMsgLocY * 4), 220 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y), networkOptionsRegisterMsgSuccess, skin2.GetStyle("success"));

	MatrixEnd();

	ShowBackButton();

	// play click sound
	if (GUI.changed || refresh) {
		Board.PlaySound(Config.SOUND_FORWARD);
	}

	// Any early return above this line would leave skin2 as the active skin for later GUI code.
	GUI.skin = skin;
}

/// <summary>
/// Draws the back button and, when clicked, plays the back sound and picks the parent page;
/// SelectPage gets false because the sound has already played.
/// </summary>
public virtual void ShowBackButton() {
	// if clicked
	if (GUI.Button(MenuBackRect, "", MenuBackR)) {
		
		// play sound
		Board.PlaySound(Config.SOUND_BACK);
		
		// change page back
		if (currentPage == Page.Options || currentPage == Page.TwoPlayer || currentPage == Page.GameCenter) {
			// These pages return through ShowMainPage, which sets Main directly without clearing
			// other pages' resources.
			ShowMainPage();
		} else if (currentPage == Page.GameCenterOptions) {
			SelectPage((int)Page.GameCenter, false); // game center
		} else if (currentPage == Page.Networking) {
			SelectPage((int)Page.TwoPlayer, false); // network options
		} else if (currentPage == Page.Bluetooth) {
			SelectPage((int)Page.TwoPlayer, false); // network options
		} else if (currentPage == Page.NetworkOptions) {
			SelectPage((int)Page.TwoPlayer, false); // network options
		} else if (currentPage == Page.HelpPieces) {
			SelectPage((int)Page.Help, false); // 2nd help page
		} else if (currentPage == Page.Witch || currentPage == Page.Cyclops || currentPage == Page.Wyvern || currentPage == Page.Assassin || currentPage == Page.Shade || currentPage == Page.Dwarf || currentPage == Page.Skeleton || currentPage == Page.Troll) {
			SelectPage((int)Page.HelpPieces, false); // characters page
		} else if (currentPage == Page.OptionsFromInGame) {
			// The in-game options page resumes play instead of changing page.
			UnPauseGame();
		} else {
			// Any other page goes to page 2 when no game is active and to page 19 when one is.
			SelectPage(gameIsActive == false ? 2 : 19, false);
		}
	}
} // ButtonBack

/// <summary>
/// The forward button sits at a fixed position, sized from its normal background texture, and acts
/// only on the Help page.
/// </summary>
public virtual void ShowForwardButton() {
	// if clicked
	if (GUI.Button(new Rect(397, 238, MenuForwardR.normal.background.width, MenuForwardR.normal.background.height), "", MenuForwardR)) {

		// change page forward
		if (currentPage == Page.Help) {
			SelectPage((int)Page.HelpPieces, true); // characters page
		}
	}
} // ButtonForward

public virtual void BeginPage(int width, int height) {
	
}

/// <summary>
/// Every page except Main gets a back button when its drawing ends.
/// </summary>
public virtual void EndPage() {
	
	// show back button unless on main
	if (currentPage != Page.Main) {
		ShowBackButton();
	}
}

public virtual void ShowMainPage() {
	
	// show bg
	EnableGuiTexture(MenuBG, true, true);
	
	// set page style resource
	SetGuiStyleResources(MenuMainHash);
	
	// set page
	currentPage = Page.Main;
}

/// <summary>
/// Clears all eleven pages' style resources, picks the background, clears messages, stores the new
/// page and loads its resources.
/// </summary>
public virtual void SelectPage(int page, bool playSound) {
	
	if (playSound) {
		Board.PlaySound(Config.SOUND_FORWARD);
	}
	
	// clear resources
	ClearGuiStyleResources(MenuMainHash);
	ClearGuiStyleResources(Menu2PRHash);
	ClearGuiStyleResources(MenuGCHash);
	ClearGuiStyleResources(MenuOptionsHash);
	ClearGuiStyleResources(MenuBoardsHash);
	ClearGuiStyleResources(MenuAudioHash);
	ClearGuiStyleResources(MenuAIHash);
	ClearGuiStyleResources(MenuCreditsHash);
	ClearGuiStyleResources(MenuLoadSaveHash);	
	ClearGuiStyleResources(MenuBluetoothHash);
	ClearGuiStyleResources(MenuResignHash);
	
	// show bg
	if (currentPage == Page.Options) {
		EnableGuiTexture(MenuBG, true, false);
	} else if (page == 2 || page == 19) {
		EnableGuiTexture(MenuBG, true, false);
	} else if (page == 0) {
		// Page 0 turns the background off; page 22 only clears the login and register messages and
		// leaves the background as it was.
		EnableGuiTexture(MenuBG, false, false);
	} else if (page == 22) {
		networkOptionsLoginMsg = "";
		networkOptionsRegisterMsg = "";
		networkOptionsRegisterMsgSuccess = "";
	} else {
		EnableGuiTexture(MenuBG, true, false);
	}
	
	// clear user msgs
	networkOptionsRegisterMsg = "";
	networkOptionsRegisterMsgSuccess = "";
	
	// set page
	currentPage = (Page)page;
	
	// load page
	LoadGuiResources(false);
} // select page

/// <summary>
/// Sends a player to the login page only when the name or password is empty and no Game Center
/// player ID is stored; otherwise the status text is reset and the lobby list emptied and expired
/// before the networking page opens.
/// </summary>
public virtual void SelectNetworking() {
	if (Networking.PlayerName == "" || Networking.PlayerPass == "") {
		if (Config.GameCenterLastPlayerId == "") {
			SelectPage((int)Page.NetworkOptions, true); // login page
			return;
		}
	}

	Networking.SetNetworkStatusText("");
	
	Networking.ClearLobbyList();
	Networking.ExpireLobbyList();
	
	SelectPage((int)Page.Networking, true); // networking page
}

/// <summary>
/// The device branch sets all eleven resource sets, but only while GuiStylesInitialized is false, a
/// flag this method does not set. The other branch sets just the current page's set, and Main only
/// when setMain is true.
/// </summary>
public virtual void LoadGuiResources(bool setMain) {
	
	Board.Log("LoadGuiResources: " + currentPage);
	
	// set page style resources manually on simulator
	if (Config.IS_IPHONE3 || Config.IS_IPHONE4 || Config.IS_IPAD) {
		if (GuiStylesInitialized == false) {
			SetGuiStyleResources(MenuMainHash);
			SetGuiStyleResources(Menu2PRHash);
			SetGuiStyleResources(MenuGCHash);
			SetGuiStyleResources(MenuOptionsHash);
			SetGuiStyleResources(MenuBoardsHash);
			SetGuiStyleResources(MenuAudioHash);
			SetGuiStyleResources(MenuCreditsHash);
			SetGuiStyleResources(MenuAIHash);
			SetGuiStyleResources(MenuLoadSaveHash);
			SetGuiStyleResources(MenuResignHash);
			SetGuiStyleResources(MenuBluetoothHash);
		}
	} else {
		if (setMain && currentPage == Page.Main) {
			SetGuiStyleResources(MenuMainHash);
		} else if (currentPage == Page.TwoPlayer) {
			SetGuiStyleResources(Menu2PRHash);
		} else if (currentPage == Page.GameCenter) {
			SetGuiStyleResources(MenuGCHash);
		} else if (currentPage == Page.Options || currentPage == Page.OptionsFromInGame) {
			SetGuiStyleResources(MenuOptionsHash);
		} else if (currentPage == Page.Colors) {
			SetGuiStyleResources(MenuBoardsHash);
		} else if (currentPage == Page.Audio) {
			SetGuiStyleResources(MenuAudioHash);
		} else if (currentPage == Page.Credits) {
			SetGuiStyleResources(MenuCreditsHash);
		} else if (currentPage == Page.Difficulty) {
			SetGuiStyleResources(MenuAIHash);
		} else if (currentPage == Page.LoadSave) {
			SetGuiStyleResources(MenuLoadSaveHash);
		} else if (currentPage == Page.DrawResign) {
			SetGuiStyleResources(MenuResignHash);
		} else if (currentPage == Page.Bluetooth) {
			SetGuiStyleResources(MenuBluetoothHash);
		}
	}
	
} // load gui resources

/// <summary>
/// totalRows is unused; the zero-based selected page for the current tab and the visible page count
/// go to Misc.MOD to pick the highlighted toolbar button.
/// </summary>
public virtual int GetLobbyPageToolbarIndex(int totalRows) {
	return Misc.MOD(lobbyPage[lobbyToolbarInt]-1, Config.LOBBY_PAGES_TOTAL_VISIBLE);
} // GetLobbyPageToolbarIndex

/// <summary>
/// Builds the page-number labels for the visible window and the prev/next flags. Example with 5
/// visible pages and 10 rows per page: 73 rows on page 7 gives 8 pages, labels "6","7","8", prev
/// true and next false.
/// </summary>
public virtual bool SetLobbyPagination(int totalRows) {
	int totalPages  = GetLobbyTotalPages(totalRows);
	int pageStart = GetLobbyPaginationStartPage();
	int pageEnd	  = GetLobbyPaginationEndPage(totalRows);

	Board.Log("pagination: s=" + pageStart + ", e=" + pageEnd + ", rows=" + totalRows + ", pages=" + totalPages);

	// hide if < 1 pages
	if (pageEnd < pageStart) {
		lobbyPageStrings = null;
		lobbyPaginationPrev = lobbyPaginationNext = false;
		return false;
	}

	// enable pagination elements
	int k = 0;
	int i = 0; 
	// The label array is reallocated only when the window's size changes.
	if (lobbyPageStrings == null || pageEnd - pageStart + 1 != lobbyPageStrings.Length) {
		lobbyPageStrings = new String[pageEnd - pageStart + 1];
	}
	for (i = pageStart; i <= pageEnd; i++) {
		lobbyPageStrings[k++] = "" + i;
	}
	lobbyPaginationPrev = pageStart != 1;
	lobbyPaginationNext = pageEnd != totalPages;
	if (totalRows != 0) {
		lobbyPageToolbar = GetLobbyPageToolbarIndex(totalRows);
	}

	return true; // displaying pages
} // set pagination

public virtual int GetLobbyPaginationStartPage() {
	// Integer division snaps the page down to its window, so page 7 with 5 visible gives (6/5)*5+1
	// = 6; C# division truncates toward zero, so page 0 also yields 1.
	return (lobbyPage[lobbyToolbarInt]-1) / Config.LOBBY_PAGES_TOTAL_VISIBLE * Config.LOBBY_PAGES_TOTAL_VISIBLE + 1;
} // GetLobbyPaginationStartPage

public virtual int GetLobbyPaginationEndPage(int totalRows) {
	// The window ends 4 pages after its start for 5 visible pages, capped at the last real page.
	return Mathf.Min(GetLobbyPaginationStartPage() + Config.LOBBY_PAGES_TOTAL_VISIBLE - 1, GetLobbyTotalPages(totalRows));
}

public virtual int GetLobbyTotalPages(int totalRows) {
	if (totalRows < 0) {
		totalRows = 0;
	}
	// Ceiling division: 23 rows at 10 per page gives 3 pages, and 0 or negative rows give 0.
	return Mathf.CeilToInt((float)totalRows/Config.LOBBY_PAGE_ROWS);
}

/// <summary>
/// Creates a board first when none exists, because the load goes through Board.BoardMain. The save
/// name is GAME_SAVE_NAME followed by the slot number.
/// </summary>
public virtual void LoadQueuedGame(int slot) {
	
	if (Board.BoardMain == null) {
		Board.LoadGame(0, 0);
	}
	
	// load game
	if (Board.BoardMain.Load(Config.GAME_SAVE_NAME + slot)) {
		//game started
		UnPauseGame();
	} else {
		loadSaveMessage = "Game failed to load from slot " + slot + ".";
	}
} // LoadQueuedGame

/// <summary>
/// True until a board exists.
/// </summary>
public virtual bool IsBeginning() {
	return Board.BoardMain == null;
}

/// <summary>
/// Maps gameColoursInt 0 to 3 onto 1, 3, 5 and 7, and any other value onto 2; GetBlackColour maps
/// the same inputs to 0, 2, 4 and 6, and others to 3.
/// </summary>
public static int GetWhiteColour() {
	return (gameColoursInt == 0) ? 1 : (gameColoursInt == 1) ? 3 : (gameColoursInt == 2) ? 5 : (gameColoursInt == 3) ? 7 : 2;
} // GetWhiteColour

public static int GetBlackColour() {
	return (gameColoursInt == 0) ? 0 : (gameColoursInt == 1) ? 2 : (gameColoursInt == 2) ? 4 : (gameColoursInt == 3) ? 6 : 3;
} // GetBlackColour

/// <summary>
/// Hides the end-game labels and all five turn indicators, then shows one: You or Them when colour
/// is false, White or Black when it is true. Board.BoardMain must already exist.
/// </summary>
public static void ChangeTurn(bool you, bool colour, bool white) {

	ClearEndGame();

	// hide all
	instance.MenuMoveYou.enabled = false;
	instance.MenuMoveThem.enabled = false;
	instance.MenuMoveBlack.enabled = false;
	instance.MenuMoveWhite.enabled = false;
	instance.MenuThinking.enabled = false;

	// thinking label
	if (Board.BoardMain.computer && !Board.BoardMain.networked && !you) {
		instance.MenuThinking.enabled = true;
	}

	// player
	if (colour == false) {
		if (you == true) {
			instance.MenuMoveYou.enabled = true;
		} else {
			instance.MenuMoveThem.enabled = true;
		}
	// colour
	} else {
		if (white == true) {
			instance.MenuMoveWhite.enabled = true;
		} else {
			instance.MenuMoveBlack.enabled = true;
		}
	}

} // ChangeTurn

/// <summary>
/// Both strings are cleared first so that exactly one holds the message and the other is empty.
/// </summary>
public static void SetGuiNetworkStatusMsg(string s, bool success) {
	networkOptionsRegisterMsg = "";
	networkOptionsRegisterMsgSuccess = "";

	if (success == true) {
		networkOptionsRegisterMsgSuccess = s;
	} else {
		networkOptionsRegisterMsg = s;
	}
}

/// <summary>
/// All six piece icons are hidden first; a null piece, or a type matching no constant, leaves them
/// all hidden.
/// </summary>
public static void ShowSelectedPiece(Piece p) {
	// hide selections
	instance.MenuInGameQueen.enabled = false;
	instance.MenuInGameRook.enabled = false;
	instance.MenuInGameKnight.enabled = false;
	instance.MenuInGameBishop.enabled = false;
	instance.MenuInGamePawn.enabled = false;
	instance.MenuInGameKing.enabled = false;
	// if no piece return
	if (p == null) {
		return;
	}
	// Misc.NEUTRAL turns the piece type into the value compared with the Config piece constants
	// below.
	int type = Misc.NEUTRAL(p.type);
	// show correct set
	if (type == Config.PIECE_QUEEN) {
		instance.MenuInGameQueen.enabled = true;
	} else if (type == Config.PIECE_BISHOP) {
		instance.MenuInGameBishop.enabled = true;
	} else if (type == Config.PIECE_PAWN) {
		instance.MenuInGamePawn.enabled = true;
	} else if (type == Config.PIECE_KING) {
		instance.MenuInGameKing.enabled = true;
	} else if (type == Config.PIECE_KNIGHT) {
		instance.MenuInGameKnight.enabled = true;
	} else if (type == Config.PIECE_ROOK) {
		instance.MenuInGameRook.enabled = true;

	}
} // ShowSelectedPiece

/// <summary>
/// Toggles the promotion background, title and four choices together. Showing them disables undo,
/// but hiding them does not turn it back on.
/// </summary>
public static void ShowPromotion(bool b) {
	instance.MenuInGamePromoBG.enabled = b;
	instance.MenuInGamePromoTitle.enabled = b;
	instance.MenuInGamePromoRook.enabled = b;
	instance.MenuInGamePromoKnight.enabled = b;
	instance.MenuInGamePromoBishop.enabled = b;
	instance.MenuInGamePromoQueen.enabled = b;
	if (b)
		SetUndoButton(false);
}

public static void ClearEndGame() {
	// hide labels
	instance.MenuWinYou.enabled = false;
	instance.MenuWinThem.enabled = false;
	instance.MenuWinBlack.enabled = false;
	instance.MenuWinWhite.enabled = false;
	instance.MenuWinStalemate.enabled = false;
	instance.MenuContinue.enabled = false;
}

/// <summary>
/// Hides every turn indicator, the check marker and earlier end labels, then shows one result.
/// Stalemate wins over the colour and you flags, and Continue is always shown.
/// </summary>
public static void ShowEndGame(bool you, bool stalemate, bool colour, bool white) {
	
	// hide moving & thinking
	instance.MenuMoveYou.enabled = false;
	instance.MenuMoveThem.enabled = false;
	instance.MenuMoveBlack.enabled = false;
	instance.MenuMoveWhite.enabled = false;
	instance.MenuThinking.enabled = false;
	instance.MenuInGameCheck.enabled = false;
	
	// hide ending labels
	instance.MenuWinYou.enabled = false;
	instance.MenuWinThem.enabled = false;
	instance.MenuWinBlack.enabled = false;
	instance.MenuWinWhite.enabled = false;
	instance.MenuWinStalemate.enabled = false;
	
	// show ending label
	if (stalemate) {
		instance.MenuWinStalemate.enabled = true;
	} else if (colour == false) {
		if (you == true) {
			instance.MenuWinYou.enabled = true;
		} else {
			instance.MenuWinThem.enabled = true;
		}
	} else {
		if (white == true) {
			instance.MenuWinWhite.enabled = true;
		} else {
			instance.MenuWinBlack.enabled = true;
		}
	}

	// continue
	instance.MenuContinue.enabled = true;
} // ShowEndGame

/// <summary>
/// Each Yes, No or OK texture shows only when both its flag and show are true, and the Down
/// textures always start hidden. The callback names are stored for later use, and pause, undo and
/// the promotion pressed flags are reset so no button stays held under the dialog.
/// </summary>
public static void ShowDialog(bool show, string msg, bool yes, bool no, bool ok, string yesCallback = null, string noCallback = null) {
	instance.MenuMessageBox.enabled = show;
	// Every element is looked up by name on each call, so the scene must contain objects with
	// exactly these names.
	GameObject.Find("GUIT - Text").guiText.text = msg;
	GameObject.Find("GUIT - Text").guiText.enabled = show;
	GameObject.Find("GUIT - Yes").guiTexture.enabled = (yes) ? show : false;
	GameObject.Find("GUIT - Yes Down").guiTexture.enabled = false;
	GameObject.Find("GUIT - No").guiTexture.enabled = (no) ? show : false;
	GameObject.Find("GUIT - No Down").guiTexture.enabled = false;
	GameObject.Find("GUIT - OK").guiTexture.enabled = (ok) ? show : false;
	GameObject.Find("GUIT - OK Down").guiTexture.enabled = false;
	MessageBoxYesCallback = yesCallback;
	MessageBoxNoCallback = noCallback;

	PauseButtonUp();
	UndoButtonUp();
	SetUndoButton(false);

	MainLoop.PromoRookDown = false;
	MainLoop.PromoKnightDown = false;
	MainLoop.PromoBishopDown = false;
	MainLoop.PromoQueenDown = false;

	// Hiding sends the dialog back to its low z, but showing does not raise it; callers needing it
	// in front call DialogOnTop(true).
	if (!show) {
		DialogOnTop(false);
	}
}

/// <summary>
/// Legacy GUI elements are layered by z, so the box goes to 5.0 on top or -0.5 behind, and every
/// content element sits 0.1 above it (5.1 or -0.4) to stay in front of the box.
/// </summary>
public static void DialogOnTop(bool top) {
	float boxZ = (top ? 5.0f : -0.5f);
	float contentZ = boxZ + 0.1f;
	Vector3 pos;
	Transform t;
	pos = instance.MenuMessageBox.transform.position;
	pos.z = boxZ;
	instance.MenuMessageBox.transform.position = pos;
	t = GameObject.Find("GUIT - Text").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - Yes").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - Yes Down").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - No").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - No Down").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - OK").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
	t = GameObject.Find("GUIT - OK Down").transform;
	pos = t.position;
	pos.z = contentZ;
	t.position = pos;
}
}
