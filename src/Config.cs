/*
 * Holds the game's shared settings and constants as public static fields, so other scripts read
 * them as Config.NAME without needing an instance: device and debug switches, AI options, network
 * login defaults, GUI sizes, game-mode bit flags, piece codes, sound and music ids and fade
 * values. The piece codes pack a colour bit and a type into one int, and FindUnitTest looks up a
 * scripted move list by name in GAME_MAKE_MOVES.
 */
using UnityEngine;
using System;
using System.Collections;
[Serializable]
public class Config : MonoBehaviour {
    /// <summary>
    /// Fields with no initializer, such as these, start as false or 0 until other code assigns
    /// them; none of the fields here is readonly, so any script can change them at runtime.
    /// </summary>
    public static bool IS_IPHONE3;
    public static bool IS_IPAD;
    public static bool IS_IPHONE4;
    public static bool IS_VARIABLE_RESOLUTION;
    public static int GAME_DEBUG;
    public static int GAME_DEBUG_FPS;
    public static int GAME_DEBUG_HACKS;
    public static int GAME_DEBUG_COLLISION_GRID;
    public static int GAME_DEBUG_AI;
    public static int GAME_DEBUG_GC;
    public static int GAME_DEBUG_GC_AUTH;
    public static int GAME_DEBUG_DRAW_RESIGN;
    public static int GAME_DEBUG_BLUETOOTH_MENU;
    public static int GAME_LOAD_FAKE;
    public static int LOG_ME_IN_AUTOMATICALLY;
    public static bool GameCenterIsAvailable;
    public static bool GameCenterIsAuthenticated;
    public static int SAVE_TRANSPOSITION_TABLE;
    public static int DEBUG_HARD_AI;
    public static int DEBUG_AI_STOP_AT_SELECTED_DEPTH;
    public static int UNROLLED_AB;
    public static int ASPIRATION_ENABLED;
    public static int PV_ENABLED;
    /// <summary>
    /// PIECE_EMPTY is left at 0, so it differs from PIECE_BORDER and from each piece code below,
    /// the smallest of which is 10.
    /// </summary>
    public static int PIECE_EMPTY;
    public static int PIECE_SLIDE;
    public static float HIGHLIGHT_SQUARE_OFFSET;
    public static int SOUND_SELECT;
    public static float TIMEZONE_OFFSET = -5F;
    public static int LOBBY_PAGES_TOTAL_VISIBLE = 4;
    public static int LOBBY_PAGE_ROWS = 25;
    public static int USERNAME_MAX_LENGTH = 16;
    public static int IPHONE4_X2 = 1;
    public static float GUI_MAGNIFICATION_X = 1f;
    public static float GUI_MAGNIFICATION_Y = 1f;
    public static int CHAT_CHAR_MAX = 80;
    public static int CHAT_BOX_WIDTH = 350;
    public static string NetworkLoginUN = "demo_player";
    public static string NetworkLoginPW = "PASSWORD_PLACEHOLDER";
    public static int NetworkRating = 1200;
    public static string GameCenterLastPlayerId = String.Empty;
    public static string GameCenterLastPlayerAlias = String.Empty;
    public static string GameCenterOpponentPlayerId = String.Empty;
    public static int GAME_MAKE_MOVE_TEST;
    /// <summary>
    /// Static initializers run in textual order, so this copies GAME_MAKE_MOVE_TEST's value at type
    /// setup, which is 0 here; a later change to GAME_MAKE_MOVE_TEST does not carry over to this
    /// field.
    /// </summary>
    public static int GAME_MAKE_MOVES_AGAINST_COMP = GAME_MAKE_MOVE_TEST;
    public static string ExecuteUnitTest = "Dialog Yes/No Test";
    public static int ExecuteUnitTestIndex = -1;
    /// <summary>
    /// Each element is expected to be a String[] whose first string is the entry's name, which is
    /// what FindUnitTest matches on.
    /// </summary>
    public static ArrayList GAME_MAKE_MOVES = new ArrayList();
    public static int GAME_MAKE_MOVES_INDEX = 1;
    public static int NETWORKING_ENABLED = 1;
    public static int TRANSPOSITION_TABLE = 1;
    public static int TEST_NEW_AI = 1;
    public static string GAME_SAVE_NAME = "KACHESS";
    public static float SIX_FEET_UNDER = -5;
    /// <summary>
    /// Each mode is a distinct power of two, so modes can be combined with | and tested with &amp;.
    /// </summary>
    public static int GI_GAME_ONEPLAYER = 0x1000;
    public static int GI_GAME_DEMO = 0x2000;
    public static int GI_GAME_TWOPLAYER_LOCAL = 0x4000;
    public static int GI_GAME_TWOPLAYER_TCPIP = 0x8000;
    public static int GI_GAME_TWOPLAYER_SERVER = 0x10000;
    public static int GI_GAME_TWOPLAYER_BLUETOOTH = 0x20000;
    /// <summary>
    /// PIECE_BTYPE and PIECE_WTYPE are the colour bits that are ORed into the piece codes below.
    /// </summary>
    public static int PIECE_BORDER = 1;
    public static int PIECE_BTYPE = 2;
    public static int PIECE_WTYPE = 4;
    public static int PIECE_DUMMY = 255;
    public static int PIECE_ASCEND = 1;
    public static int PIECE_DESCEND = 2;
    /// <summary>
    /// Each black code is its type code plus PIECE_BTYPE, and each white code is the same type plus
    /// PIECE_WTYPE: for example, 10 = 8 | 2 for the black rook and 12 = 8 | 4 for the white rook.
    /// </summary>
    public static int PIECE_BROOK = 10;
    public static int PIECE_BKNIGHT = 18;
    public static int PIECE_BBISHOP = 26;
    public static int PIECE_BKING = 34;
    public static int PIECE_BQUEEN = 42;
    public static int PIECE_BPAWN = 50;
    public static int PIECE_WROOK = 12;
    public static int PIECE_WKNIGHT = 20;
    public static int PIECE_WBISHOP = 28;
    public static int PIECE_WKING = 36;
    public static int PIECE_WQUEEN = 44;
    public static int PIECE_WPAWN = 52;
    /// <summary>
    /// Masking with 0xf8 clears the low three bits, which removes the colour: 12 &amp; 0xf8 gives 8
    /// for the rook, 20 gives 16 for the knight and 52 gives 48 for the pawn.
    /// </summary>
    public static int PIECE_ROOK = PIECE_WROOK & 0xf8;
    public static int PIECE_KNIGHT = PIECE_WKNIGHT & 0xf8;
    public static int PIECE_BISHOP = PIECE_WBISHOP & 0xf8;
    public static int PIECE_KING = PIECE_WKING & 0xf8;
    public static int PIECE_QUEEN = PIECE_WQUEEN & 0xf8;
    public static int PIECE_PAWN = PIECE_WPAWN & 0xf8;
    /// <summary>
    /// These flags sit well above bit 7, so they can be ORed onto a piece code, whose values all
    /// fit in one byte, without changing the code's low byte.
    /// </summary>
    public static int PIECE_FROZEN = 0x20000; // for ai
    public static int PIECE_SAFE = 0x40000; // for ai
    public static int PIECE_DJUMP = 0x80000; // for ai
    public static int PIECE_LJUMP = 0x100000; // for ai
    public static int PIECE_FOUND = 0x200000;
    public static int PIECE_PUSHED = 0x400000;
    public static int PIECE_SUICIDE = 0x800000;
    public static int PIECE_FOREIGN = 0x1000000;
    public static int PIECE_EXPLODE = 0x2000000;
    public static int PIECE_NOEXPLODE = 0x4000000;
    public static int PIECE_ALMOSTSAFE = 0x8000000;
    public static int PIECE_FAKEDYING = 1000; // how much longer after board model dies should we wait until actual model dies?
    public static float BOARD_X_OFFSET = 8.05f;
    public static float MOVE_DISTANCE = 2.3f;
    public static int TOTAL_PIECES = 32;
    /// <summary>
    /// Holds eight offsets that run from 4 down to -4 and skip 0.
    /// </summary>
    public static float[] HIGHLIGHT_ARRAY = new float[] { 4, 3, 2, 1, -1, -2, -3, -4 };
    public static int SOUND_MOVE = 1;
    public static int SOUND_BACK = 2;
    public static int SOUND_DEATH = 3;
    public static int SOUND_ATTACK = 4;
    public static int SOUND_RANDOM1 = 5;
    public static int SOUND_FORWARD = 6;
    public static int SOUND_DEATH_ROOK = 20;
    public static int SOUND_DEATH_KNIGHT = 21;
    public static int SOUND_DEATH_BISHOP = 22;
    public static int SOUND_DEATH_KING = 23;
    public static int SOUND_DEATH_QUEEN = 24;
    public static int SOUND_DEATH_PAWN = 25;
    public static int SOUND_TADA = 30;
    public static int MUSIC_CONTINUE = 100;
    public static int MUSIC_OPTIONS = 101;
    public static int MUSIC_GOTH = 102;
    public static int MUSIC_MEAN = 103;
    public static int MUSIC_STORY = 104;
    public static int MUSIC_CREDITS = 105;
    public static int MUSIC_INTRO = 106;
    public static int MUSIC_SPOOKBASS = 107;
    public static int MUSIC_TOTAL = 5;
    public static int MUSIC_GUI_TOTAL = 3;    // total gui music in game
    public static float FADE_LOW = .1f;
    public static float FADE_HIGH = .75f;
    public static float FADE_LAST_MOVE_HIGH = .60f;
    public static float FADE_MOVE_DOTS_LOW = -.15f;
    public static float FADE_MOVE_DOTS_HIGH = .301f;
    public static float FADE_MOVE_DOTS_INCREMENTALLY = .02f;
    public static float FADE_DELAY_EACH_MOVE_SQUARE = .2f;
    public static void Init() {
    }
    /// <summary>
    /// Scans GAME_MAKE_MOVES from index 0 and returns the first entry whose element 0 equals s, or
    /// null if none does. A list holding {"Mate", "e2e4"} returns that whole array for "Mate".
    /// Every element must be a String[], because any other type makes the cast throw.
    /// </summary>
    public static String[] FindUnitTest(String s) {
        int i = 0;
        while (i < Config.GAME_MAKE_MOVES.Count) {
            String[] entry = (String[])Config.GAME_MAKE_MOVES[i];
            // Null or empty entries have no name to compare, so they are skipped instead of being
            // indexed.
            if (entry == null || entry.Length == 0) {
            } else if (entry[0] == s) return entry;
            i = i+1;
        }
        return null;
    }
}
