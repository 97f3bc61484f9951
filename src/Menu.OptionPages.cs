/*
 * Draws the options screens of the menu with Unity's immediate-mode GUI, so each Show method must
 * run inside the GUI pass and rebuilds its page on every call. Positions are design coordinates
 * multiplied by Config.GUI_MAGNIFICATION_X/Y, or raw numbers drawn between MatrixBegin and
 * MatrixEnd. Clicks either set a menu field or call SelectPage to switch pages. Settings pages
 * compare each value with a matching Last field and write PlayerPrefs only when they differ, then
 * copy the value into Last. Pages that switch GUI.skin to skin2 set it back to skin before
 * returning. The load/save and Bluetooth pages share the slot field.
 */
using UnityEngine;



public partial class Menu:MonoBehaviour {
	
	public virtual void ShowOptions (bool gameOn){
		float left = LEFT * Config.GUI_MAGNIFICATION_X;
		float top = ( TOP - 27 ) * Config.GUI_MAGNIFICATION_Y;
		float o = BUTTON_HEIGHT_SUB * Config.GUI_MAGNIFICATION_Y;
		
		// Kept in a field because ShowGraphicOptions, drawn on a later call, reads it to decide
		// whether piece colours may still be changed.
		gameIsActive = gameOn;
		
		if (GUI.Button(new Rect(left - (50 * Config.GUI_MAGNIFICATION_X), top, MenuOptionsColorsRect.width, MenuOptionsColorsRect.height),"",MenuOptionsColorsR)) SelectPage((int)Page.Colors,true);
		if (GUI.Button(new Rect(left, top+o, MenuOptionsAudioRect.width, MenuOptionsAudioRect.height),"",MenuOptionsAudioR)) SelectPage((int)Page.Audio,true);

		// Difficulty and Quit both sit at row o*4. gameOn shows exactly one of them: Difficulty
		// before a game and Quit during one.
		if (!gameOn && GUI.Button(new Rect(left, top+o*4, MenuOptionsDifficultyRect.width, MenuOptionsDifficultyRect.height),"",MenuOptionsDifficultyR)) SelectPage((int)Page.Difficulty,true);
		if (GUI.Button(new Rect(left, top+o*3, MenuOptionsCreditsRect.width, MenuOptionsCreditsRect.height),"",MenuOptionsCreditsR)) SelectPage((int)Page.Credits,true);
		
		// Load/save needs the debug flag at zero and no networked board. The message is cleared on
		// entry so text from an earlier visit to that page is not shown.
		if (Config.GAME_DEBUG_DRAW_RESIGN==0)if (Board.BoardMain==null || !Board.BoardMain.networked)if (GUI.Button(new Rect(left, top+o*2, MenuOptionsLoadSaveRect.width, MenuOptionsLoadSaveRect.height),"", MenuOptionsLoadSaveR)){
			loadSaveMessage = "";
			SelectPage((int)Page.LoadSave,true);
		}
		
		GUI.skin = skin2;
		// Drawn with skin2 and placed on the load/save row. It shows when the debug flag is set or
		// when a networked board has game 0. A networked board with any other game value shows
		// neither button.
		if (Config.GAME_DEBUG_DRAW_RESIGN!=0 || ((Board.BoardMain != null) && (Board.BoardMain.networked) && (Board.BoardMain.game==0))) if (GUI.Button(new Rect(left-(46*Config.GUI_MAGNIFICATION_X), (10*Config.GUI_MAGNIFICATION_Y)+top+o*2, MenuOptionsDrawResignRect.width, MenuOptionsDrawResignRect.height),"",MenuOptionsDrawResignR)) SelectPage((int)Page.DrawResign,true);
		GUI.skin = skin;
		
		if (gameOn) if (GUI.Button(new Rect(left, top + o*4, MenuOptionsQuitRect.width, MenuOptionsQuitRect.height),"",MenuOptionsQuitR)) QuitGame();
		ShowBackButton(); 
	}
	
	
	public virtual void ShowGraphicOptions(){
		float left = LEFT * Config.GUI_MAGNIFICATION_X;
		float top = TOP_2 * Config.GUI_MAGNIFICATION_Y;
		
		float o = BUTTON_HEIGHT_SUB * Config.GUI_MAGNIFICATION_Y;
		
		// A header image drawn as a button. Its click result is ignored.
		GUI.Button(new Rect(202*Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, MenuOptionsColorsRect.width, MenuOptionsColorsRect.height), MenuOptionsColorsR.normal.background);
		
		// Piece colour can be picked only while no game is active. The On style marks the current
		// choice, 0 or 1.
		if (!gameIsActive){
			if (GUI.Button(new Rect(120*Config.GUI_MAGNIFICATION_X, top + o*0, MenuColorsWhiteRect.width, MenuColorsWhiteRect.height),"",(pieceColours!=0? MenuColorsWhite:MenuColorsWhiteOn) ))pieceColours = 0;
			if (GUI.Button(new Rect(120*Config.GUI_MAGNIFICATION_X, top + o*1, MenuColorsWhiteRect.width, MenuColorsWhiteRect.height),"",(pieceColours!=1? MenuColorsBlack:MenuColorsBlackOn) ))pieceColours = 1;
		}
		if (GUI.Button(new Rect(82*Config.GUI_MAGNIFICATION_X, top + o*3, Menu2PlayerAutoRotateRect.width, Menu2PlayerAutoRotateRect.height),"", ( !autoRotate ? Menu2PlayerAutoRotate : Menu2PlayerAutoRotateOn) ))autoRotate = !autoRotate;
		
		// The four board colour choices are 0 to 3. The style ending in R marks the one in use.
		if (GUI.Button(new Rect(left , top, MenuColorsTBRect.width, MenuColorsTBRect.height),"", ( gameColoursInt!=0 ? MenuColorsTB : MenuColorsTBR ) ))gameColoursInt = 0;
		if (GUI.Button(new Rect(left , top + o*1, MenuColorsTGRect.width, MenuColorsTGRect.height),"", ( gameColoursInt!=1 ? MenuColorsTG : MenuColorsTGR ) ))gameColoursInt = 1;
		if (GUI.Button(new Rect(left , top + o*2, MenuColorsRBRect.width, MenuColorsRBRect.height),"", ( gameColoursInt!=2 ? MenuColorsRB : MenuColorsRBR ) ))gameColoursInt = 2;
		if (GUI.Button(new Rect(left , top + o*3, MenuColorsRGRect.width, MenuColorsRGRect.height),"", ( gameColoursInt!=3 ? MenuColorsRG : MenuColorsRGR ) ))gameColoursInt = 3;
		
		
		ShowBackButton();
		
		// autoRotate has no Last copy, so it is written every time this block runs. The two
		// compared values are written only when they actually differ, and a board colour change
		// also redraws the live board if one exists.
		if (GUI.changed || pieceColours!=pieceColoursLast || gameColoursInt!=gameColoursIntLast){
			Board.PlaySound(Config.SOUND_FORWARD);
			PlayerPrefs.SetInt(SETTING_AUTO_ROTATE, (autoRotate?1:0));
			if (pieceColours!=pieceColoursLast) PlayerPrefs.SetInt(SETTING_PIECE_COLOUR, pieceColours);
			if (gameColoursInt!=gameColoursIntLast){		
				PlayerPrefs.SetInt(SETTING_BOARD_COLOUR, gameColoursInt);
				if (Board.BoardMain != null){
					Board.BoardMain.SetBoardType();
					Board.BoardMain.SetAllPieceColour();
				}
			}
		}
		
		// Copying after the save means each change is written once. For example, picking colour 2
		// over 0 writes 2, and on the next call Last is already 2, so nothing is written.
		pieceColoursLast = pieceColours;
		gameColoursIntLast = gameColoursInt;
		
	}
	
	
	public virtual void ShowAudio(){
		float left = LEFT * Config.GUI_MAGNIFICATION_X;
		float top = TOP * Config.GUI_MAGNIFICATION_Y;
		
		GUI.Button(new Rect(252*Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, MenuOptionsAudioRect.width, MenuOptionsAudioRect.height), MenuOptionsAudioR.normal.background);
		
		// Both buttons drive the single soundOn flag, and the button style shows the current
		// state. The sound is played after the new setting has been stored.
		if (GUI.Button(new Rect(left + 130 * Config.GUI_MAGNIFICATION_X, top, MenuAudioOnRect.width, MenuAudioOnRect.height),"", ( !soundOn ? MenuAudioOnR : MenuAudioOnH ) ))soundOn = true;
		if (GUI.Button(new Rect(left + 130 * Config.GUI_MAGNIFICATION_X, top + 45 * Config.GUI_MAGNIFICATION_Y, MenuAudioOnRect.width, MenuAudioOnRect.height),"", ( !soundOn ? MenuAudioOffH : MenuAudioOffR ) ))soundOn = false;
		
		
		ShowBackButton();
		
		if (soundOn!=soundOnLast){
			PlayerPrefs.SetInt(SETTING_SOUND_ON, (soundOn?1:0));
			Board.PlaySound(Config.SOUND_FORWARD);
		}
		soundOnLast = soundOn;
		
		// No control on this page sets musicOn. It is written only when it differs from
		// musicOnLast.
		if (musicOn!=musicOnLast)PlayerPrefs.SetInt(SETTING_MUSIC_ON, (musicOn?1:0));
		musicOnLast = musicOn;
	}
	
	public virtual void ShowAI(){
		GUI.Button(new Rect(252*Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, MenuOptionsDifficultyRect.width, MenuOptionsDifficultyRect.height), MenuOptionsDifficultyR.normal.background);
		// The slider keeps aiLevel between 0 and 1. The value is saved only on the calls where it
		// moves.
		aiLevel = GUI.HorizontalSlider(new Rect(80 * Config.GUI_MAGNIFICATION_X,140 * Config.GUI_MAGNIFICATION_Y,MenuAISliderRect.width, MenuAISliderRect.height),aiLevel,0,1.0f);
		if (aiLevel != aiLevelLast) PlayerPrefs.SetFloat(SETTING_AI_LEVEL, aiLevel);
		aiLevelLast = aiLevel;
		ShowBackButton();
	}
	
	public virtual void ShowLoadSave(){
		
		
		float left = LEFT * Config.GUI_MAGNIFICATION_X;
		float top = TOP_2 * Config.GUI_MAGNIFICATION_Y;
		
		float o = BUTTON_HEIGHT_SUB * Config.GUI_MAGNIFICATION_Y;
		
		GUI.Button(new Rect(250*Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, MenuOptionsLoadSaveRect.width, MenuOptionsLoadSaveRect.height), MenuOptionsLoadSaveR.normal.background);
		
		// The message is drawn before the early return, so "Loading..." stays visible while the
		// load is queued.
		MatrixBegin();
		GUILabel(new Rect(85*Config.GUI_MAGNIFICATION_X, top + o*4 + 15 * Config.GUI_MAGNIFICATION_Y, 280*Config.GUI_MAGNIFICATION_X, 30*Config.GUI_MAGNIFICATION_Y), loadSaveMessage);
		MatrixEnd();
		
		// While any process is queued, the slot and action buttons are not drawn, so a second
		// load, save or delete cannot start.
		if (MainLoop.QueuedProcess != Process.None) return;
		
		// Snapshot taken before this call's clicks. The -1 checks below test the slot chosen on an
		// earlier call, and the final sound check compares against it.
		int savedSlot = slot;
		bool actionTaken = false;
		bool isBluetoothGame = ((Board.BoardMain!=null)&&(Board.BoardMain.isBluetooth ));
		
		// The label texture is the R variant for the selected slot, the B variant when a save
		// exists under that slot name, and the plain one otherwise.
		if (GUI.Button(new Rect(left, top,MenuSlotRect.width,MenuSlotRect.height),(slot!=1?((!Board.LoadGameExists(SlotName1))?MenuSlot1.t:MenuSlot1B.t):MenuSlot1R.t) )) slot = 1;
		if (GUI.Button(new Rect(left, top + o,MenuSlotRect.width,MenuSlotRect.height),(slot!=2?((!Board.LoadGameExists(SlotName2))?MenuSlot2.t:MenuSlot2B.t):MenuSlot2R.t) )) slot = 2;
		if (GUI.Button(new Rect(left, top + o*2 ,MenuSlotRect.width,MenuSlotRect.height),(slot!=3?((!Board.LoadGameExists(SlotName3))?MenuSlot3.t:MenuSlot3B.t):MenuSlot3R.t) )) slot = 3;
		if (GUI.Button(new Rect(left, top + o*3,MenuSlotRect.width,MenuSlotRect.height),(slot!=4?((!Board.LoadGameExists(SlotName4))?MenuSlot4.t:MenuSlot4B.t):MenuSlot4R.t) )) slot = 4;

		// Hidden in Bluetooth games. A load needs the PlayerPrefs flag "SAVE_GAME_" plus save name
		// plus slot to equal 1; for slot 2 that key ends in "2". Thinking is stopped before the
		// load is queued.
		if (!isBluetoothGame)if (GUI.Button(new Rect(70*Config.GUI_MAGNIFICATION_X, top + o*5,MenuSlotLoadRect.width, MenuSlotLoadRect.height),"",MenuSlotLoadR)) {
			actionTaken = true;
			if (savedSlot == -1){
				loadSaveMessage = "Please choose a game slot to load.";
			}else{
				
				int load = PlayerPrefs.GetInt( ("SAVE_GAME_"+Config.GAME_SAVE_NAME) + slot);
				if (load == 1){
					faile.StopThinking = true;
					MainLoop.QueueProcess(Process.LoadingGame,slot);
					loadSaveMessage = "Loading...";
				}else{
					loadSaveMessage = "No game in slot " + slot + " to load.";
				}
			}
		}
		// Saving is offered only when no promotion is pending on the board.
		if (Board.BoardMain == null||!Board.BoardMain.promotionPending){
			if (GUI.Button(new Rect(205*Config.GUI_MAGNIFICATION_X, top + o*5,MenuSlotSaveRect.width, MenuSlotSaveRect.height),"",MenuSlotSaveR)) {
				actionTaken = true;
				if (savedSlot == -1){
					loadSaveMessage = "Please choose a slot to save the game.";
				}else{
					// A board whose game value is 100 counts as having no game to save.
					if (Board.BoardMain != null && Board.BoardMain.game!=100){
						Board.BoardMain.Save(Config.GAME_SAVE_NAME + slot);
						loadSaveMessage = "Game saved to slot "+slot+".";
					}else{
						loadSaveMessage = "There is no current game to save.";
					}
				}

			}
		}
		if (GUI.Button(new Rect(335*Config.GUI_MAGNIFICATION_X, top + o*5,MenuSlotDeleteRect.width, MenuSlotDeleteRect.height),"",MenuSlotDeleteR)) {
			actionTaken = true;
			if (savedSlot == -1){
				loadSaveMessage = "Please choose a slot to delete.";
			}else{
				// The bool returned by DeleteSavedGame chooses between the deleted message and the
				// nothing-to-delete message.
				if (Board.DeleteSavedGame(Config.GAME_SAVE_NAME + slot)){
					loadSaveMessage =  "Game " +slot+ " was deleted.";
				}else{
					loadSaveMessage = "There was no game to delete in slot "+slot+".";
				}
			}
		}
		
		ShowBackButton();
		
		// Plays at most one sound per call, whether the slot changed, an action was clicked, or
		// both.
		if (savedSlot!=slot||actionTaken) Board.PlaySound(Config.SOUND_FORWARD);
	}
	
	public virtual void ShowCredits(){
		
		GUI.Button(new Rect(254*Config.GUI_MAGNIFICATION_X, 6 * Config.GUI_MAGNIFICATION_Y, MenuOptionsCreditsRect.width, MenuOptionsCreditsRect.height), MenuOptionsCreditsR.normal.background);

		ShowBackButton(); 
		
		// The credits text is shown as the content of a button. Clicks on it are ignored.
		GUI.Button(new Rect(20*Config.GUI_MAGNIFICATION_X, 120*Config.GUI_MAGNIFICATION_Y, MenuCreditsTextRect.width, MenuCreditsTextRect.height),MenuCreditsText.t);
	}
	
	public virtual void ShowTwoPlayer(){
		GUI.skin = skin2;
		float v = BUTTON_HEIGHT * Config.GUI_MAGNIFICATION_Y;
		float top = (TOP + 10) * Config.GUI_MAGNIFICATION_Y;
		float left = (LEFT + 17) * Config.GUI_MAGNIFICATION_X;
		int g =  2;
		// Starting a local two-player game first returns the menu to its Main page, then loads the
		// game, then unpauses.
		if (GUI.Button(new Rect(left - (13*Config.GUI_MAGNIFICATION_X), top, Menu2PRLocalRect.width, Menu2PRLocalRect.height),"", Menu2PRLocal)) {
			SelectPage((int)Page.Main,true);
			Board.LoadGame(Config.GI_GAME_TWOPLAYER_LOCAL, 0);
			UnPauseGame();
		}
		
		// A nonzero Bluetooth debug flag sends this button to the Bluetooth page. Otherwise it
		// starts networking directly.
		if (GUI.Button(new Rect(left + (69*Config.GUI_MAGNIFICATION_X), top+v, MenuNetworkedRect.width, MenuNetworkedRect.height),"",MenuNetworked))if (Config.GAME_DEBUG_BLUETOOTH_MENU != 0) SelectPage((int)Page.Bluetooth,true);else SelectNetworking();
		// Both buttons open the same page. An empty GameCenter player id picks the plain network
		// options button, and any other id picks the GameCenter one at a different x offset.
		if (Config.GameCenterLastPlayerId == ""){
			if (GUI.Button(new Rect(left, top+v*g, MenuNetworkOptionsRect.width, MenuNetworkOptionsRect.height),"",MenuNetworkOptions)) SelectPage((int)Page.NetworkOptions,true);
		}else{
			if (GUI.Button(new Rect(left+(73*Config.GUI_MAGNIFICATION_X), top+v*g, MenuGCOptionsRect.width, MenuGCOptionsRect.height),"",MenuGCOptions)) SelectPage((int)Page.NetworkOptions,true);
		}
		
		ShowBackButton();
		GUI.skin = skin;
	}
	
	public virtual void ShowNetworkOptions(){
		
		// These are unscaled integers because every use falls between MatrixBegin and MatrixEnd.
		int top = TOP - 23;
		int left = LEFT-220;
		int left2 = LEFT + 20;
		int v = 28;
		
		// Snapshot used at the end to tell whether the name or password text was edited on this
		// call.
		string lastUN = Networking.PlayerName;
		string lastPW = Networking.PlayerPass;
		
		GUI.skin = skin2;
		MatrixBegin();
		
		
		// With no GameCenter id, the full login and register form is drawn. Otherwise only the
		// timezone stepper is drawn.
		if (Config.GameCenterLastPlayerId == ""){
			GUI.Label(new Rect(left,top,65,20),"LOGIN");
			GUI.Label(new Rect(left,top+v,65,20),"Username:");
			GUI.Label(new Rect(left,top+v*2,65,20),"Password:");
			
			Networking.PlayerName = GUI.TextField(new Rect(left+70,top + v,120,20), Networking.PlayerName, Config.USERNAME_MAX_LENGTH);
			Networking.PlayerPass = GUI.PasswordField(new Rect(left+70,top + v*2,120,20), Networking.PlayerPass, '*', 255);
			
			
			GUI.Label(new Rect(left,top+v*3,65,20),"Timezone:");
			GUI.Label(new Rect(left+70,top+v*3,110,20), tzList[tzListEntry]);
			// Each button steps the timezone selection by one, and the label above shows tzList at
			// tzListEntry.
			if (GUI.Button(new Rect(left+180,top+v*3,20,22), "-")) SetTimezone(-1);
			if (GUI.Button(new Rect(left+205,top+v*3,20,22), "+")) SetTimezone(1);
			
			if (GUI.Button(new Rect(left+70,top+v*4,65,22), "Login!")){
				networkOptionsRegisterMsg = "";
				networkOptionsRegisterMsgSuccess = "";
				// An empty name or password blocks the login and sets an error instead. Register
				// messages are cleared first, so only the login result is visible.
				if (Networking.PlayerName == "" || Networking.PlayerPass == "") {
					networkOptionsLoginMsg = "Username and Password is required.";
				}else{
					SelectNetworking();
				}
			}
			
			GUI.Label(new Rect(left2,top,70,20),"REGISTER");
			GUI.Label(new Rect(left2,top+v,65,20),"Username:");
			GUI.Label(new Rect(left2,top+v*2,65,20),"Email:");
			registerUN = GUI.TextField(new Rect(left2+70,top + v,120,20), registerUN, Config.USERNAME_MAX_LENGTH);
			registerEM = GUI.TextField(new Rect(left2+70,top + v*2,120,20), registerEM, 128);
			
			if (GUI.Button(new Rect(left2+70,top+v*3,65,22), "Register!")){
				networkOptionsLoginMsg = "";
				networkOptionsRegisterMsg = "";
				networkOptionsRegisterMsgSuccess = "";
				// Checks run in order: both fields present, then the reEmail pattern, and only
				// then is the register request sent.
				if (registerUN== "" || registerEM== "") {
					networkOptionsRegisterMsg = "Username and Email is required.";
				}else if (!reEmail.IsMatch(registerEM)){
					networkOptionsRegisterMsg = "Email is invalid.";
				}else{
					Networking.RequestRegister();
				}
			}
			
			GUI.Label(new Rect(left+5,top-5*Config.GUI_MAGNIFICATION_Y+v*5,420*Config.GUI_MAGNIFICATION_X,20*Config.GUI_MAGNIFICATION_Y), networkOptionsLoginMsg, skin2.GetStyle("errors"));
			// The register error and success labels share one rectangle, so the code relies on
			// only one of them holding text at a time.
			GUI.Label(new Rect(left2,(top-5)+v*4,220,40), networkOptionsRegisterMsg, skin2.GetStyle("errors"));
			GUI.Label(new Rect(left2,(top-5)+v*4,220,40), networkOptionsRegisterMsgSuccess, skin2.GetStyle("success"));
			
			GUI.Label(new Rect(left,top+21+BUTTON_HEIGHT_SUB*3,455,60), "Networking sends and receives information using your data network.  Please monitor your usage carefully if you are "+
			"not using a free WiFi connection.  Playing here is equivalent to browsing an average web page every 20 "+
			"minutes while in the lobby and less during a game.",skin2.GetStyle("dim"));
		}else{
			GUI.Label(new Rect(left2-40,top+v*3,65,20),"Timezone:");
			GUI.Label(new Rect(left2+30,top+v*3,110,20), tzList[tzListEntry]);
			if (GUI.Button(new Rect(left2+140,top+v*3,20,22), "-")) SetTimezone(-1);
			if (GUI.Button(new Rect(left2+165,top+v*3,20,22), "+")) SetTimezone(1);
			
			// In the GameCenter branch, any control change saves the details. The only controls
			// here are the timezone stepper.
			if (GUI.changed) Networking.SaveDetails();
		}
		MatrixEnd();
		
		ShowBackButton();
		if (GUI.changed) Board.PlaySound(Config.SOUND_FORWARD);
		// Outside that branch, details are saved only when the name or password text actually
		// changed this frame; the session of the old details is then dropped, so the next request
		// logs in with the new ones.
		if (GUI.changed) if (lastUN!=Networking.PlayerName ||lastPW!=Networking.PlayerPass) { Networking.SaveDetails(); Networking.SID = string.Empty; }
		GUI.skin = skin;
	}
	
	public virtual void ShowBluetooth(){
		// Nothing is drawn while the peer picker is open.
		if (WiFiBluetooth.PeerPickerEnabled) return;
		
		// The text position is unscaled because the text is drawn inside the matrix. The button
		// positions below are scaled.
		int textTop = TOP_2;
		int textLeft = LEFT - 220;
		float left = LEFT * Config.GUI_MAGNIFICATION_X;
		float top = TOP_2 * Config.GUI_MAGNIFICATION_Y;
		
		float o = BUTTON_HEIGHT_SUB * Config.GUI_MAGNIFICATION_Y;
		
		GUI.Button(new Rect(254*Config.GUI_MAGNIFICATION_X, 14 * Config.GUI_MAGNIFICATION_Y, MenuBluetoothRect.width, MenuBluetoothRect.height), MenuBluetooth.normal.background);
		
		int savedSlot = slot;
		bool actionTaken = false;
		
		if (GUI.Button(new Rect(left, top,MenuSlotRect.width,MenuSlotRect.height),(slot!=1?((!Board.LoadGameExists(SlotName1))?MenuSlot1.t:MenuSlot1B.t):MenuSlot1R.t) )) slot = 1;
		if (GUI.Button(new Rect(left, top + o,MenuSlotRect.width,MenuSlotRect.height),(slot!=2?((!Board.LoadGameExists(SlotName2))?MenuSlot2.t:MenuSlot2B.t):MenuSlot2R.t) )) slot = 2;
		if (GUI.Button(new Rect(left, top + o*2 ,MenuSlotRect.width,MenuSlotRect.height),(slot!=3?((!Board.LoadGameExists(SlotName3))?MenuSlot3.t:MenuSlot3B.t):MenuSlot3R.t) )) slot = 3;
		if (GUI.Button(new Rect(left, top + o*3,MenuSlotRect.width,MenuSlotRect.height),(slot!=4?((!Board.LoadGameExists(SlotName4))?MenuSlot4.t:MenuSlot4B.t):MenuSlot4R.t) )) slot = 4;
		
		// The slot is passed only if its save flag equals 1; otherwise -1 is passed, which starts
		// a new game. For example, if slot 3 is selected but holds no save, the picker gets -1.
		if (GUI.Button(new Rect(70*Config.GUI_MAGNIFICATION_X, top + o*5,MenuSlotLoadRect.width, MenuSlotLoadRect.height),"",MenuSlotLoadR)) {
			actionTaken = true;
			int gameSlot = -1;
			if (slot != -1){
				if (PlayerPrefs.GetInt( ("SAVE_GAME_"+Config.GAME_SAVE_NAME) + slot) == 1) gameSlot = slot;
			}
			WiFiBluetooth.ShowPeerPicker(gameSlot);
		}
		
		MatrixBegin();
		GUI.Label(new Rect(textLeft,textTop+10,255,200), "Click LOAD to start a new game with another player on Bluetooth.  Optionally you can select a saved game and then click LOAD.  "+
		"This will launch the saved game with your opponent.  If both players select a saved game then it will choose one or the other.",skin2.GetStyle("dim"));
		MatrixEnd();
		
		ShowBackButton();
		
		if (savedSlot!=slot||actionTaken) Board.PlaySound(Config.SOUND_FORWARD);
	}
	
	public virtual void ShowLobby(){
		// Snapshots of the tab and the page-strip index. They let the GUI.changed block below work
		// out which control moved on this call.
		var ltPrev = lobbyToolbarInt;
		var lpPrev = lobbyPageToolbar;
	GUI.skin = skin2;
		bool changed = false;
		
		MatrixBegin();
		
		// Opens the 480x320 page that EndPage closes at the end of the method.
		BeginPage(480,320);
		lobbyToolbarInt = GUI.Toolbar (RectLobbyToolbar, lobbyToolbarInt, lobbyToolbar);
		// Each paging button sets lpPrev to -1. That makes the GUI.changed block take the
		// page-strip branch, which sets lobbyPage again from the pagination start page plus
		// lobbyPageToolbar.
		if (lobbyPaginationPrev && GUI.Button(RectPagesFirst, "<<")) {
			lobbyPage[lobbyToolbarInt] = 1;
			lpPrev = -1;
			lobbyPageToolbar = 0;
			GUI.changed = true;
			changed = true;
		}
		if (lobbyPaginationPrev && GUI.Button(RectPagesPrev, "<")) {
			lobbyPage[lobbyToolbarInt] = GetLobbyPaginationStartPage() - 1;
			lpPrev = -1;
			lobbyPageToolbar = GetLobbyPageToolbarIndex(Networking.LobbyListCount);
			GUI.changed = true;
			changed = true;
		}
		// The strip is 24 pixels per page label plus 1, so five labels give a width of 121.
		if (lobbyPageStrings != null) lobbyPageToolbar = GUI.Toolbar (new Rect(325, NBOTTOMY, lobbyPageStrings.Length*24+1, 20), lobbyPageToolbar, lobbyPageStrings);
		if (lobbyPaginationNext && GUI.Button(RectPagesNext, ">")){
			lobbyPage[lobbyToolbarInt] = GetLobbyPaginationEndPage(Networking.LobbyListCount)+1;
			lpPrev = -1;
			lobbyPageToolbar = 0;
			GUI.changed = true;
			changed = true;
		}
		if (lobbyPaginationNext && GUI.Button(RectPagesLast, ">>")){
			lobbyPage[lobbyToolbarInt] = GetLobbyTotalPages(Networking.LobbyListCount);
			lpPrev = -1;
			lobbyPageToolbar = GetLobbyPaginationEndPage(Networking.LobbyListCount)-1;
			GUI.changed = true;
			changed = true;
		}
		
		GUI.Label(RectNetworkStatus, Networking.NetworkStatusText);
		
		// A tab switch returns that tab to page 1 and rebuilds the pagination. A page-strip change
		// rebuilds only if the row count moved, then sets the page. When neither moved,
		// GUI.changed is cleared so the list below is not told to refresh.
		if (GUI.changed){
			if (ltPrev != lobbyToolbarInt){
				lobbyPage[lobbyToolbarInt] = 1;
				SetLobbyPagination(Networking.LobbyListCount);
				changed = true;
			}else if (lpPrev!=lobbyPageToolbar){
				if (lastLobbyListTotalRows != Networking.LobbyListCount)SetLobbyPagination(Networking.LobbyListCount);
				lobbyPage[lobbyToolbarInt] = GetLobbyPaginationStartPage() + lobbyPageToolbar;
				changed = true;
			}else if ( (ltPrev==lobbyToolbarInt) && (lpPrev==lobbyPageToolbar) ){
				GUI.changed = false;
			}
		}else if (lastLobbyListTotalRows != Networking.LobbyListCount){
			SetLobbyPagination(Networking.LobbyListCount);
		}
		lastLobbyListTotalRows = Networking.LobbyListCount;
		
		int totalPages = GetLobbyTotalPages(Networking.LobbyListCount);
		// A count of -1 skips the clamp. Otherwise a page past the end drops to the last page, or
		// to 1 when there are no pages. For example, page 5 with 3 total pages becomes page 3, and
		// the strip index becomes the end page minus one.
		if ( (Networking.LobbyListCount!=-1) && (lobbyPage[lobbyToolbarInt]>totalPages) ){
			lobbyPage[lobbyToolbarInt] = (totalPages==0?1:totalPages);
			lobbyPageToolbar = GetLobbyPaginationEndPage(Networking.LobbyListCount)-1;
			// An index of -1 is reset to 0 without forcing a refresh. Any other index sets
			// GUI.changed, so the list reloads for the adjusted page.
			if (lobbyPageToolbar==-1){
				lobbyPageToolbar = 0;
			}else{
				GUI.changed = true;
				Board.Log("adjusted: "+lobbyPage[lobbyToolbarInt]+", "+lobbyPageToolbar);
			}
		}
		
		
		// Tab 3 shows the top players and every other tab shows the lobby list. GUI.changed is
		// passed on as the refresh flag.
		if (lobbyToolbarInt==3){
			ShowTopPlayers(GUI.changed);
		}else{
			ShowLobbyList(GUI.changed);
		}
		MatrixEnd();
		// Only the page's own changed flag plays the sound, not GUI.changed, so the page
		// adjustment above makes no sound.
		if (changed) Board.PlaySound(Config.SOUND_FORWARD);
		
		EndPage();
	GUI.skin = skin;
	}
}
