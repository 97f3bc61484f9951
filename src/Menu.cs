/*
 * A Unity MonoBehaviour holding the serialized skins, styles, textures and pixel layout constants
 * for a chess game's menus, along with static state for message boxes, settings, lobby paging and
 * chat. Awake stores the component in the static instance field, which Instance() returns. It then
 * turns off the GUILayout pass and compiles the email regex. Finally it reads one saved lobby page
 * number for each lobby tab from PlayerPrefs and calls SetLobbyPagination(0).
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityScript.Lang;
using Random = UnityEngine.Random;

[Serializable]
public partial class Menu : MonoBehaviour
{
    public GUISkin skin;
    public GUISkin skin2;
    public GUISkin skinX2;
    private float startTime = 0.1f;
    
	/// <summary>
	/// Static, so every Menu shares one result; it holds -1 until something assigns another value.
	/// </summary>
	public static int MessageBoxResult = -1;
	/// <summary>
	/// Typed as object, so a callback of any kind can be stored here; static like the result field.
	/// </summary>
	public static object MessageBoxYesCallback;
	public static object MessageBoxNoCallback;
	
	public GUITexture MenuBG;
	public GUITexture MenuBGOptions;
	public GUITexture MenuBGOther;
	
	public GUIStyle Menu1PR;
	private Rect Menu1PRRect;
	public GUIStyle Menu2PR;
	private Rect Menu2PRRect;
	public GUIStyle MenuGameCenterR;
	private Rect MenuGameCenterRect;
	public Texture2D MenuOptions;
	public GUIStyle MenuOptionsR;
	private Rect MenuOptionsRect;
	public GUIStyle MenuNetworked;
	private Rect MenuNetworkedRect;
	public GUIStyle Menu2PRLocal;
	private Rect Menu2PRLocalRect;
	public GUIStyle MenuBluetooth;
	private Rect MenuBluetoothRect;
	
	public GUIStyle MenuNetworkOptions;
	private Rect MenuNetworkOptionsRect;
	
    public GUIStyle MenuBackR;
	private Rect MenuBackRect;
	public GUIStyle MenuForwardR;
	public GUIStyle MenuGCAuthenticateR;
	private Rect MenuGCAuthenticateRect;
	public GUIStyle MenuGCShowAchievementsR;
	private Rect MenuGCShowAchievementsRect;
	public GUIStyle MenuGCLeaderboardR;
	private Rect MenuGCLeaderboardRect;
	public GUIStyle MenuGCOptions;
	private Rect MenuGCOptionsRect;
	
	private static string ResolutionDir = string.Empty;
	
	private static EaseObjectOnAndOffScreen ChatScriptEase;
	private float savedTimeScale;
	
	private static bool TalkEnabled;
	private static bool ChatEnabled;
	private static bool GlobalChatEnabled;
	
	public static bool GraphicsModeIs3D = true;
	/// <summary>
	/// PlayerPrefs key names for the stored settings.
	/// </summary>
	private string SETTING_BOARD_COLOUR = "SETTING_BOARD_COLOUR";
	private string SETTING_PIECE_COLOUR = "SETTING_PIECE_COLOUR";
	private string SETTING_AUTO_ROTATE = "SETTING_AUTO_ROTATE";
	private string SETTING_AI_LEVEL = "SETTING_AI_LEVEL";
	private string SETTING_SOUND_ON = "SETTING_SOUND_ON";
	private string SETTING_MUSIC_ON = "SETTING_MUSIC_ON";
	private string SETTING_CHESS_TIME = "SETTING_CHESS_TIME";
	/// <summary>
	/// Static so Awake can append a tab index to it, making one key per lobby tab; index 2 gives
	/// "SETTING_LOBBY_PAGE2".
	/// </summary>
	private static string SETTING_LOBBY_PAGE = "SETTING_LOBBY_PAGE";
	private string SETTING_TIMEZONE = "SETTING_TIMEZONE";
	private static string SETTING_GRAPHICS_MODE = "SETTING_GRAPHICS_MODE";
	private static string SETTING_CHAT_MODE = "SETTING_CHAT_MODE";
	
	/// <summary>
	/// Shared layout measurements in GUI pixels for placing menu buttons.
	/// </summary>
	private static int TOP = 80;
	private static int TOP_2 = 52;
	private static int LEFT = 235;
	private static int BUTTON_HEIGHT = 60;
	private static int BUTTON_HEIGHT_SUB = 44;

	/// <summary>
	/// NRTH is NRY plus 25, so with NRY at 50 it is 75.
	/// </summary>
	int NRY = 50;   
	int NRTH = 50+25;
	int NETWORK_ROW_HEIGHT = 35;
	int NRH = 35;
	int NSVW = 480;
	int NSVH = 188;
	/// <summary>
	/// 35 / 1.2 gives a button height of about 29.17, a little under the row height of 35.
	/// </summary>
	float NRBUTH = 35/1.2f;
  int NBOTTOMY = 275;
	int NETWORK_COL1_WIDTH = 56;
	int NETWORK_COL2_WIDTH = 100;
	int NETWORK_COL2B_WIDTH = 40;
  int NETWORK_COL3_WIDTH = 48;
  int NETWORK_COL3B_WIDTH = 49;
	int NETWORK_COL4_WIDTH = 55;
	int NETWORK_COL5_WIDTH = 74;
	int NC_SPACE = 5;
	/// <summary>
	/// Each column start is the previous start plus a 5-pixel gap plus the previous column's width.
	/// For example, NC2 = 4 + 5 + 56 = 65, NC3 = 170 + 5 + 40 = 215, and NC5 = 382. The sums repeat
	/// the widths as literals, so changing a width field alone does not move the later columns. The
	/// last column then ends at 382 + 74 = 456, inside the 480-pixel NSVW.
	/// </summary>
	int NC1 = 4;
	int NC2 = 4 +5+56;
	int NC2B = 4 +5+56+5+100;
	int NC3 = 4 +5+56+5+100+5+40;
	int NC3B = 4 +5+56+5+100+5+40+5+48;
	int NC4 = 4 +5+56+5+100+5+40+5+48+5+49;
	int NC5 = 4 +5+56+5+100+5+40+5+48+5+49+5+55;

  int NRH_TOP_PLAYERS = 20;
     
	private Rect RectLobbyToolbar = new Rect(100, 10, 350, 33);
	/// <summary>
	/// The pagination controls share y = 275, matching NBOTTOMY, and the status rect sits 15 pixels
	/// below them.
	/// </summary>
	private Rect RectPagesLabel = new Rect(205, 275, 43, 22);
	private Rect RectPagesFirst = new Rect(271, 275, 22, 20);
	private Rect RectPagesPrev = new Rect(298, 275, 22, 20);
	private Rect RectPagesNext = new Rect(426, 275, 22, 20);
	private Rect RectPagesLast = new Rect(452, 275, 22, 20);
	private Rect RectNetworkStatus = new Rect(60, 275+15, 418, 30);
	
	public static int lobbyToolbarInt;
    /// <summary>
    /// Must be declared before lobbyPage, because static initializers run in textual order and
    /// lobbyPage reads this array's Length (4).
    /// </summary>
    public static string[] lobbyToolbar = {"My Active\nGames", "All Open\nGames", "Game\nHistory", "Current\nLeaderboard"};
    /// <summary>
    /// One saved page number per lobby tab, filled from PlayerPrefs in Awake.
    /// </summary>
    public static int[] lobbyPage = new int[lobbyToolbar.Length];
    public static int lobbyPageToolbar;
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public static string[] lobbyPageStrings = new string[0];

    public static bool lobbyPaginationPrev;
    public static bool lobbyPaginationNext;
    public static int lastLobbyListTotalRows;

    public string url = "unity.html";
    public Color statColor = Color.white;
    
    private string[] credits = { "E.G. Chess", "Bluefield Studio", "by Sam Porter and Lee Walsh", "http://bluefield.example/", "Copyright (c) 2010 Sam Porter" };
    public Texture[] crediticons;
    private Vector2 scrollPosition;
    
    
    
    
    Hashtable MenuMainHash = new Hashtable();
    Hashtable Menu2PRHash = new Hashtable();
    Hashtable MenuOptionsHash = new Hashtable();
    Hashtable MenuGCHash = new Hashtable();
    Hashtable MenuBoardsHash = new Hashtable();
    Hashtable MenuAudioHash = new Hashtable();
    Hashtable MenuAIHash = new Hashtable();
    Hashtable MenuCreditsHash = new Hashtable();
    Hashtable MenuLoadSaveHash = new Hashtable();
    Hashtable MenuResignHash = new Hashtable();
    Hashtable MenuBluetoothHash = new Hashtable();

    public Texture2DContainer MenuOptionsAudio;
    public GUIStyle MenuOptionsAudioR;
    private Rect MenuOptionsAudioRect;

    public GUIStyle MenuOptionsColorsR;
    private Rect MenuOptionsColorsRect;
    public GUIStyle MenuOptionsCreditsR;
    private Rect MenuOptionsCreditsRect;
    public GUIStyle MenuOptionsDifficultyR;
    private Rect MenuOptionsDifficultyRect;
    public Texture2D MenuOptionsHelp;
    public GUIStyle MenuOptionsHelpR;
    public GUIStyle MenuOptionsTimerR;
    public GUIStyle MenuOptionsLoadSaveR;
    private Rect MenuOptionsLoadSaveRect;
    public GUIStyle MenuOptionsDrawResignR;
    private Rect MenuOptionsDrawResignRect;
    public Texture2D MenuOptionsTime;
    public GUIStyle MenuOptionsQuitR;
    private Rect MenuOptionsQuitRect;
    public GUIStyle MenuColorsTB;
    public GUIStyle MenuColorsTBR;
    private Rect MenuColorsTBRect;
    public GUIStyle MenuColorsTG;
    public GUIStyle MenuColorsTGR;
    private Rect MenuColorsTGRect;
    public GUIStyle MenuColorsRB;
    public GUIStyle MenuColorsRBR;
    private Rect MenuColorsRBRect;
    public GUIStyle MenuColorsRG;
    public GUIStyle MenuColorsRGR;
    private Rect MenuColorsRGRect;
    public GUIStyle MenuColorsWhite;
    public GUIStyle MenuColorsWhiteOn;
    private Rect MenuColorsWhiteRect;
    public GUIStyle MenuColorsBlack;
    public GUIStyle MenuColorsBlackOn;
    private Rect MenuColorsBlackRect;
    public GUIStyle Menu2PlayerAutoRotate;
    public GUIStyle Menu2PlayerAutoRotateOn;
    private Rect Menu2PlayerAutoRotateRect;
    
    public Texture2D MenuSound;
    public Texture2D MenuMusic;
    public GUIStyle MenuAudioOnR;
    public GUIStyle MenuAudioOnH;
    private Rect MenuAudioOnRect;
    public GUIStyle MenuAudioOffR;
    public GUIStyle MenuAudioOffH;

    public Texture2D MenuAIEasy;
    public Texture2D MenuAIHard;
    public Texture2D MenuAISlider;
    private Rect MenuAISliderRect;
    
    public Texture2DContainer MenuCreditsText;
    private Rect MenuCreditsTextRect;
    public Texture2D MenuCreditsCopy;

    public Texture2DContainer MenuSlot1;
    public Texture2DContainer MenuSlot1B;
    public Texture2DContainer MenuSlot1R;
    public Texture2DContainer MenuSlot2;
    public Texture2DContainer MenuSlot2B;
    public Texture2DContainer MenuSlot2R;
    public Texture2DContainer MenuSlot3;
    public Texture2DContainer MenuSlot3B;
    public Texture2DContainer MenuSlot3R;
    public Texture2DContainer MenuSlot4;
    public Texture2DContainer MenuSlot4B;
    public Texture2DContainer MenuSlot4R;
    private Rect MenuSlotRect;
    public GUIStyle MenuSlotDeleteR;
    private Rect MenuSlotDeleteRect;
    public GUIStyle MenuSlotLoadR;
    private Rect MenuSlotLoadRect;
    public GUIStyle MenuSlotSaveR;
    private Rect MenuSlotSaveRect;
    public GUIStyle MenuOfferDrawR;
    private Rect MenuOfferDrawRect;
    public GUIStyle MenuResignR;
    private Rect MenuResignRect;

    public GUITexture MenuMessageBox;
    
    public GUITexture MenuMoveYou;
    public GUITexture MenuMoveThem;
    public GUITexture MenuMoveBlack;
    public GUITexture MenuMoveWhite;
    public GUITexture MenuThinking;

    public GUITexture MenuWinYou;
    public GUITexture MenuWinThem;
    public GUITexture MenuWinBlack;
    public GUITexture MenuWinWhite;
    public GUITexture MenuWinStalemate;

    public GUITexture MenuInGameQueen;
    public GUITexture MenuInGameRook;
    public GUITexture MenuInGameKnight;
    public GUITexture MenuInGameBishop;
    public GUITexture MenuInGamePawn;
    public GUITexture MenuInGameKing;
    public GUITexture MenuInGamePromoBG;
    public GUITexture MenuInGamePromoTitle;
    public GUITexture MenuInGamePromoRook;
    public GUITexture MenuInGamePromoKnight;
    public GUITexture MenuInGamePromoBishop;
    public GUITexture MenuInGamePromoQueen;
    public GUITexture MenuInGameCheck;
    public GUIText MenuInGameOpponentInfo;
    public GUITexture MenuPause;
    public GUITexture MenuPauseDown;
    public GUITexture MenuUndo;
    public GUITexture MenuUndoDown;
    public GUITexture MenuContinue;
    

    void Awake()
    {
    	// Set before anything else, so Instance() has a value by the time the rest of Awake runs.
    	instance = this;
    	
        // Skips Unity's GUILayout pass for this component's OnGUI calls, so drawing here must use
        // explicit Rects.
        useGUILayout = false;

        reEmail = new Regex( patternEmail );
        
    	// A missing key gives page 1, so a fresh install opens each tab on its first page.
    	for( int a = 0; a < lobbyPage.Length; a++ )
    	   lobbyPage[a] = PlayerPrefs.GetInt( SETTING_LOBBY_PAGE + a, 1 );
    	
    	// Called only after every lobbyPage entry has been read.
    	SetLobbyPagination( 0 );
    }
    
    /// <summary>
    /// Returns whichever Menu ran Awake last, or null if no Menu has run Awake yet.
    /// </summary>
    public static Menu Instance()
    {
    	return instance;
    }

    /// <summary>
    /// Eight colour pairings, each followed by its reverse.
    /// </summary>
    private String[] gameColours = { 
                          "Red vs Blue", 
                          "Blue vs Red", 
                          "Red vs Green",
                          "Green vs Red",
                          "Tan vs Blue", 
                          "Blue vs Tan", 
                          "Tan vs Green", 
                          "Green vs Tan"
                          };
    
    public static int gameColoursInt;
    /// <summary>
    /// The literal 00 is simply 0.
    /// </summary>
    private int gameColoursIntLast = 00;
    
    public static int pieceColours;
    private int pieceColoursLast;
    
    public static bool autoRotate;
    /// <summary>
    /// Starts at -1, outside the numbers 1 to 4 appended to the slot names below.
    /// </summary>
    private int slot = -1;
    /// <summary>
    /// Appends the digit to the save name, giving four distinct names for the slots.
    /// </summary>
    private string SlotName1 = Config.GAME_SAVE_NAME +1;
    private string SlotName2 = Config.GAME_SAVE_NAME +2;
    private string SlotName3 = Config.GAME_SAVE_NAME +3;
    private string SlotName4 = Config.GAME_SAVE_NAME +4;
    private string loadSaveMessage = string.Empty;

    
    public static bool soundOn = true;
    private bool soundOnLast = true;
    
    public static bool musicOn = true;
    private bool musicOnLast = true;
    
    public string iPhoneText = string.Empty;
    
    public static UnityScript.Lang.Array debugLog = new UnityScript.Lang.Array();
    
    /// <summary>
    /// Static because the instance initializer of tzList cannot refer to instance fields. The
    /// default sits at index 10 of that list.
    /// </summary>
    static string TIMEZONE_DEFAULT = "UTC-05:00 (EST)";
    
    
    
    
    
    private bool tzShowList;
    private int tzListEntry;
    /// <summary>
    /// 45 entries ordered by increasing UTC offset, with some offsets listed twice under different
    /// labels.
    /// </summary>
    private string[] tzList = 
    		{
    		"UTC-12:00",
    		"UTC-11:00 (MIT)",
    		"UTC-10:00 (HST)",
    		"UTC-09:30",
    		"UTC-09:00 (AKT)",
    		"UTC-08:00 (PST)",
    		"UTC-07:00 (MST)",
    		"UTC-07:00 (PDT)",
    		"UTC-06:00 (CST)",
    		"UTC-06:00 (MDT)",
    		TIMEZONE_DEFAULT,
    		"UTC-05:00 (CDT)",
    		"UTC-04:30",
    		"UTC-04:00 (ECT)",
    		"UTC-04:00 (EDT)",
    		"UTC-03:30 (NST)",
    		"UTC-03:00 (AGT)",
    		"UTC-02:30 (NDT)",
    		"UTC-02:00",
    		"UTC-01:00 (CAT)",
    		"UTC 0",
    		"UTC+01:00 (CET)",
    		"UTC+02:00 (EET)",
    		"UTC+03:00 (EAT)",
    		"UTC+03:30 (MET)",
    		"UTC+04:00 (NET)",
    		"UTC+04:30",
    		"UTC+05:00 (PLT)",
    		"UTC+05:30 (IST)",
    		"UTC+05:45",
    		"UTC+06:00 (BST)",
    		"UTC+06:30",
    		"UTC+07:00 (VST)",
    		"UTC+08:00 (CTT)",
    		"UTC+08:45",
    		"UTC+09:00 (JST)",
    		"UTC+09:30 (ACT)",
    		"UTC+10:00 (AET)",
    		"UTC+10:30",
    		"UTC+11:00 (SST)",
    		"UTC+11:30",
    		"UTC+12:00 (NST)",
    		"UTC+12:45",
    		"UTC+13:00",
    		"UTC+14:00"
    		};
    
    
    /// <summary>
    /// Starts false, before any time zone has been picked from the list.
    /// </summary>
    private bool tzPicked = false;

    
    private GUIStyle tzListStyle;
    
    private int chessTime = -1;
    
    
    
    private Page currentPage;
    
    public static float aiLevel;
    private float aiLevelLast;
    
    public bool gamePaused;
    public bool gameIsActive;

	public static string registerUN = string.Empty;
	public static string registerEM = string.Empty;
	
	private string networkOptionsLoginMsg = string.Empty;
	public static string networkOptionsRegisterMsg = string.Empty;
	public static string networkOptionsRegisterMsgSuccess = string.Empty;
    
	/// <summary>
	/// The pattern matches word characters optionally joined by '-', '+' or '.', then '@', then a
	/// domain with '-' or '.' parts, then a dot and a further word. For example, "a.b@x-y.com"
	/// matches. It has no ^ or $ anchors, so a match can cover only part of the input.
	/// </summary>
	public static string patternEmail = "\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
	/// <summary>
	/// Null until Awake compiles patternEmail into it.
	/// </summary>
	public static Regex reEmail;
    
	/// <summary>
	/// Starts false.
	/// </summary>
	private bool GuiStylesInitialized = false;
	
	/// <summary>
	/// Assigned in Awake and returned by Instance().
	/// </summary>
	public static Menu instance;
}
