/*
 * Holds the state of one chess game (a flat collision grid of occupied squares, the piece table,
 * whose turn it is, the result, the clocks and the mode flags) and drives the 3D scene that shows
 * it. The static Init must run first: it fills GOLookup with scene objects and clones the 64 move
 * dots, and later static helpers read both. LoadGame then replaces the shared BoardMain, places
 * the 32 pieces from named scene objects, resets the castling, en passant and last-move state, and
 * picks the game mode. Each tick, Cycle runs the highlight fades and every live piece's cycle.
 * Save and Load store a game in PlayerPrefs under keys prefixed with the save name, and Load
 * rebuilds the scene and replays the stored moves into the faile engine.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class Board
{
    /// <summary>
    /// Flat collisionWidth by collisionLength array read as z * collisionWidth + x; a cell holds 0
    /// when empty, otherwise a colour value written by SetPiece or LoadPiece. With a width of 10
    /// and board coordinates running 1 to 8, cell (5, 8) is index 85.
    /// </summary>
    public int[] collisionGrid;
    /// <summary>
    /// Save ORs GenericObject.FLAG_CYCLING into this for the length of the save and restores it
    /// afterwards; Load and LoadFake reset it to 0.
    /// </summary>
    public int cycling;
    /// <summary>
    /// 0 while it is white's move and 1 while it is black's, as WriteTurn reads it; ChangeTurn
    /// toggles it and Save and Load persist it.
    /// </summary>
    public int turn;
    /// <summary>
    /// Status text for the player, set by WriteTurn and WriteGameOver and kept across Save and
    /// Load.
    /// </summary>
    public String turnString="";

    /// <summary>
    /// Result code: WriteGameOver reads 1 as a black win, 2 as a white win and 10 as a stalemate,
    /// and Load treats 0 as a game still in progress.
    /// </summary>
    public int game;
    public bool demo;

    /// <summary>
    /// Set by LoadGame for TCP/IP or server game types and by StartAfterLoad for type 0; WriteTurn
    /// and WriteGameOver handle it the same way as isBluetooth.
    /// </summary>
    public bool networked;
    public String networkedGameId="";
    public String networkedOpponentName="";
    public String networkedOpponentNameShort="";
    public String networkedOpponentRating="";
    public bool networkedOpponentOnline;
    public bool networkedLoadingGame;
    public bool networkedGameResigned;
    /// <summary>
    /// Rebuilt by Load as an XML string that lists every replayed move, with the opponent fields
    /// left empty.
    /// </summary>
    public String networkedLoadGameXML="";
    public bool computer;
    /// <summary>
    /// Colour type of the side the computer plays; LoadGame and StartAfterLoad always set it to the
    /// opposite of colour.
    /// </summary>
    public int comptype;
    public int computerLevel;
    public bool is2PlayerLocal;
    public bool isBluetooth;
    /// <summary>
    /// Colour type of the local player, either Config.PIECE_WTYPE or Config.PIECE_BTYPE; WriteTurn,
    /// WriteGameOver and SetCameraView all compare against it.
    /// </summary>
    public int colour;
    public int boardWidth = 8;
    public int boardLength = 8;
    /// <summary>
    /// The grid is two cells wider and longer than the 8 by 8 board, so coordinates 1 to 8 index
    /// rows and columns 1 to 8 of the grid.
    /// </summary>
    public int collisionWidth = 10;
    public int collisionLength = 10;
    /// <summary>
    /// While true, WriteTurn shows the waiting-for-promotion text instead of any turn message; Load
    /// restores it and shows the promotion menu to match.
    /// </summary>
    public bool promotionPending;
    public int promotionPiece = -1;

    public int firstBoardObjectID;
    /// <summary>
    /// AddPieces records here the ids returned by the first and last AddPiece call of each colour:
    /// black is 0 to 15 and white is 16 to 31.
    /// </summary>
    public int firstWhiteObjectID;
    public int firstBlackObjectID;
    public int lastBoardObjectID;
    public int lastWhiteObjectID;
    public int lastBlackObjectID;
    public int cyclesPerMove = 10;
    public bool usePredefinedMoveAmount=true;
    public float moveAmountX = - Config.MOVE_DISTANCE;
    public float moveAmountZ = - Config.MOVE_DISTANCE;

    /// <summary>
    /// Indexed by piece id; AddPieces fills slots 0 to 31 in a fixed order, and Save and Load walk
    /// the whole array by index.
    /// </summary>
    public Piece[] pieces;
    /// <summary>
    /// Next free slot for AddPiece, which is also the id the next piece receives; it starts at 0 on
    /// each new Board.
    /// </summary>
    public int pieceCnt;

	/// <summary>
	/// Two undo records; LoadGame sets each pieceID to -1 to mean empty, and Load turns the undo
	/// button on only when the second record holds a piece.
	/// </summary>
	public LastMove[] lastMoves = new LastMove[2];
	/// <summary>
	/// Move objects in play order; Save writes them out and Load replays them into faile to rebuild
	/// the engine position.
	/// </summary>
	public UnityScript.Lang.Array historyOfMoves = new UnityScript.Lang.Array();
	/// <summary>
	/// Comma-separated move text, kept only when Config.GAME_DEBUG_HACKS is 1, with each promotion
	/// adding its own extra entry.
	/// </summary>
	public String debugMoveHistory = "";

    /// <summary>
    /// Saved and loaded along with whiteTime and blackTime.
    /// </summary>
    public int chessTime = 6;
    public int whiteTime;
    public int blackTime;
    /// <summary>
    /// Time.time when the current turn began; Save stores the seconds used since then, and Load
    /// moves this value back by that many seconds so the turn clock carries on.
    /// </summary>
    public float timeTurnStart;

    /// <summary>
    /// Visual state flags: Cycle advances the attack and last-move fades each tick while their
    /// flags are set.
    /// </summary>
    public bool inBetweenTurns;
    public bool fadeAttackHighlight;
    public bool fadeInLastMoveSquares;

    /// <summary>
    /// Load sets this to true when the saved game already has a result; it is never set to true for
    /// a game still in progress.
    /// </summary>
    public bool gameLoadedToCompletion;
    /// <summary>
    /// Lets WriteGameOver run the achievement check only once per board; a new Board and Load both
    /// clear it.
    /// </summary>
    public bool checkedAchievementsAfterGame;

	/// <summary>
	/// The one live board: LoadGame replaces it, and many instance methods (AddPiece, SetPiece,
	/// RemovePiece, FindPiece) read and write BoardMain rather than this, so they should be called
	/// on BoardMain.
	/// </summary>
	public static Board BoardMain;
    public static float AttackHighlightFadeAmount = 2.0f;
    public static float LastMoveSquaresFadeAmount = 0.6f;
    /// <summary>
    /// Per-square animation order for the move dots: 0 is idle, Config.PIECE_ASCEND rises and
    /// Config.PIECE_DESCEND sinks. The index is (row - 1) * 8 + (column - 1), matching MoveDotGOs.
    /// </summary>
    public static int[] MoveDotInstructions = new int[64];
    public static float MoveDotFadeAmount = 0.08f;
    /// <summary>
    /// The 64 dot clones made by InitMoveDots, stored at the same indices as MoveDotInstructions.
    /// </summary>
    public static GameObject[] MoveDotGOs = new GameObject[64];
    /// <summary>
    /// Name-to-GameObject table filled by Init; square, dot, highlight, particle and sound lookups
    /// all go through it.
    /// </summary>
    public static Hashtable GOLookup = new Hashtable();
    public static String ROOK_CLONE_NAME = "RookA8";
    public static String KNIGHT_CLONE_NAME = "KnightB8";
    public static String BISHOP_CLONE_NAME = "BishopC8";
    public static String QUEEN_CLONE_NAME = "QueenD8";

    /// <summary>
    /// Captured from the scene only the first time AddPieces runs, so every later game places
    /// pieces with these first rotations.
    /// </summary>
    public static Quaternion[] OrigPieceRotation;
    /// <summary>
    /// True while FadeMoveDots still has dots to move; ShowMoveDots sets it and the fade clears it
    /// once all 64 dots are idle.
    /// </summary>
    public static bool MoveDotFading;
    /// <summary>
    /// Counts calls to FadeMoveDots so that the dots only move on every third call.
    /// </summary>
    public static int MoveDotFadeRegulateCount;

    public Board ()
    {
        // Sets the per-game defaults again; every other field starts at its type default, so a new
        // Board begins with turn 0, game 0, colour 0 and no pieces or grid until LoadGame fills
        // them.
        turnString = "";
        boardWidth = 8;
        boardLength = 8;
        collisionWidth = 10;
        collisionLength = 10;
        promotionPiece = -1;
        cyclesPerMove = 10;
        usePredefinedMoveAmount=true;
        moveAmountX = - Config.MOVE_DISTANCE;
        moveAmountZ = - Config.MOVE_DISTANCE;
        lastMoves = new LastMove[2];
        historyOfMoves = new UnityScript.Lang.Array();
        debugMoveHistory = "";
        chessTime = 6;
    }

    //
    // Collision Grid functions
    //    
    public virtual int GetCollisionGridValue (int x, int z) 
    {
        // No bounds check: x must lie in 0 to collisionWidth - 1 and z must fall inside the grid,
        // or the array access throws.
        return collisionGrid[(z * collisionWidth + x)];
    }

    public virtual void SetCollisionGridValue (int type, int x, int z)
    {
        collisionGrid[(z * collisionWidth + x )] = type;
    }

    /// <summary>
    /// Moves a marker from (oldx, oldz) to (newx, newz) only when the destination is empty. It
    /// returns 0 on success and otherwise returns the destination's value without changing
    /// anything, so callers can read a nonzero return as the occupant blocking the move.
    /// </summary>
    public virtual int SetAndClearCollisionGridValue (int type, int newx, int newz, int oldx, int oldz)
    {
        // Here destIndex holds the flat index of the destination cell, not a coordinate.
        int destIndex = (newz * collisionWidth + newx);
        // The old cell is cleared only inside this branch, so a blocked move leaves both cells
        // exactly as they were.
        if (collisionGrid[destIndex] == 0)
        {
            collisionGrid[(oldz * collisionWidth + oldx)] = 0;
            collisionGrid[destIndex] = type;
            return 0;
        }
        return collisionGrid[destIndex];
    }

    /// <summary>
    /// Writes the grid one row per line, using Log (screen as well) when toScreen is set and DLog
    /// otherwise.
    /// </summary>
    public virtual void PrintCollisionGrid (bool toScreen)
    {
        // Skips the string building entirely when debugging is off.
        if (Config.GAME_DEBUG == 0) return;
        String str = String.Empty;

        for (int i = 0; i < collisionGrid.Length; i++)
        {
            // A new row starts every collisionWidth cells, so the 100-cell grid prints as 10
            // lines; the last row is flushed after the loop.
            if (i != 0 && i % collisionWidth == 0)
            {
                if (toScreen) Log(str); else DLog(str);
                str = String.Empty;
            }
            str += String.Format("{0:0}", collisionGrid[i]) + "  ";
        }
        if (toScreen) Log(str); else DLog(str);
    }

    /// <summary>
    /// Appends the move as a quoted entry made of the first two and the next two characters of
    /// faile.comp_to_coord, upper-cased and joined by "|". A string such as e2e4 would become
    /// "E2|E4".
    /// </summary>
    public virtual void DebugMoveHistoryAdd (move_s m)
    {
        if (Config.GAME_DEBUG_HACKS == 1)
        {
            String move_string = faile.comp_to_coord(m);
            if (debugMoveHistory.Length > 0) debugMoveHistory += ","; 
            // Needs a coordinate string of at least four characters; Substring throws on a shorter
            // one.
            debugMoveHistory += "\"" + move_string.Substring(0,2).ToUpper () + "|" + move_string.Substring(2, 2).ToUpper () + "\"";
            // A promotion adds a second entry, PROMOTE plus the fifth character, which
            // DebugMoveHistoryRemove has to account for when it trims moves.
            if (m.promoted != 0) debugMoveHistory += ",\"PROMOTE"+move_string.Substring(4, 1).ToUpper () + "\"";
        }
    }

    /// <summary>
    /// Drops the last num_moves moves from debugMoveHistory, treating a PROMOTE entry and the move
    /// before it as one move.
    /// </summary>
    public virtual void DebugMoveHistoryRemove (int num_moves)
    {
        if (Config.GAME_DEBUG_HACKS == 1)
        {
            String[] moves = debugMoveHistory.Split(',');
            // Despite its name, num_to_remove holds how many leading entries to keep. It starts as
            // the entry count minus num_moves and then shrinks.
            int num_to_remove = moves.Length - num_moves;
            int i = moves.Length - 1;
            // Walks back over the entries being dropped; each PROMOTE among them lowers the keep
            // count by one, so its move goes too. For [A, B, PROMOTEQ, C] with num_moves 2, the
            // keep count goes from 2 to 1 and only A survives.
            for (; i >= num_to_remove; i--) if (moves[i].IndexOf ("PROMOTE") != -1) num_to_remove--;
            debugMoveHistory = "";
            // Rebuilds the string from the first num_to_remove entries; a count of zero or less
            // leaves it empty.
            i = 0;
            for (; i < num_to_remove; i++)
            {
                if (debugMoveHistory.Length > 0) debugMoveHistory += ","; 
                debugMoveHistory += moves[i];
            }
        }
    }



    public virtual void Awake()
    {
    }



    /// <summary>
    /// Must run before any game starts: it creates the move dots and caches the scene objects that
    /// the static helpers fetch from GOLookup by key.
    /// </summary>
    public static void Init()
    {
        int i = 0;
        String str = String.Empty;

        // Clones the 64 move dots before anything can show or clear them.
        InitMoveDots();

        // Find each square on the board and store in hash and array
        for (int j = 1; j <= 8; j++)
        {
            for (int k = 1; k <= 8; k++)
            {
                // The key is "Square" plus a character built from 'A' + (k - 1) and the number 9 -
                // j, so j = 1 gives number 8 and j = 8 gives number 1.
                char c = Misc.CHR((k - 1) + 'A');
                str = "Square" + c + (9 - j);
                GOLookup[str] = GameObject.Find(str);
            }
        }

        i = 1;
        // Caches AttackDot1 to AttackDot8, the pool ShowMoveDots draws from in order.
        for (; i <= 8; i++) GOLookup["AttackDot" + i] = GameObject.Find("AttackDot" + i);
        i = 1;
        for (; i <= 2; i++) GOLookup["lastmove_square" + i] = GameObject.Find("lastmove_square" + i);
        GOLookup["SelectedAttack"] = GameObject.Find("SelectedAttack");

        i = 0;
        for (; i < 2; i++)
        {
            // i = 0 caches the White explosion and i = 1 the Black one.
            str = "ParticleChunkExplode" + (i != 0 ? "Black" : "White");
            GOLookup[str] = GameObject.Find(str);
        }
        GOLookup["SoundSelect"] = GameObject.Find("SoundSelect");
        GOLookup["SoundMove"] = GameObject.Find("SoundMove");
        GOLookup["SoundBack"] = GameObject.Find("SoundBack");
        GOLookup["SoundDeath"] = GameObject.Find("SoundDeath");
        GOLookup["SoundAttack"] = GameObject.Find("SoundAttack");
        GOLookup["SoundRandom1"] = GameObject.Find("SoundRandom1");
        GOLookup["SoundForward"] = GameObject.Find("SoundForward");
        GOLookup["SoundTada"] = GameObject.Find("SoundTada");

        // Called with two nulls once the lookup table is full.
        Pieces.DisplayCollisionParticles(null, null);
    }

    /// <summary>
    /// Starts a new game. myColour 0 means the local player is white and nonzero means black,
    /// except in local two-player games, which always start from white's side.
    /// </summary>
    public static void LoadGame(int gameType, int myColour)
    {
        int i;

        // The old board's promoted clones are destroyed before the board is replaced, so AddPieces
        // can find the original piece objects by name.
        if (BoardMain != null) BoardMain.RemovePromotedClones();
        BoardMain = new Board();

        // Setup collision grid
        BoardMain.collisionGrid = new int[(BoardMain.collisionWidth * BoardMain.collisionLength)];
        // The undo button starts off because no move has been made yet.
        Menu.SetUndoButton(false);
        Config.GAME_MAKE_MOVES_INDEX = 1;

        // Pieces must exist before the rest of the setup because later steps such as WriteTurn and
        // the faile setup read the board.
        BoardMain.AddPieces();
        BoardMain.SetBoardType();
        // -1 marks that there is no last move, which makes SetLastMoveSquares show nothing.
        Pieces.LastMoveFromCX = -1;
        Pieces.LastMoveFromCZ = -1;
        Pieces.LastMoveToCX = -1;
        Pieces.LastMoveToCZ = -1;

        i = 0;
        // Both undo records start with pieceID -1, meaning empty.
        for (; i < 2; i++)
        {
            BoardMain.lastMoves[i] = new LastMove();
            BoardMain.lastMoves[i].pieceID = -1;
        }

        // Resets the en passant and castling state to that of a fresh game.
        Pieces.EnPassant = false;
        Pieces.CastlingRookA8Moved = false;
        Pieces.CastlingRookH8Moved = false;
        Pieces.CastlingKingE8Moved = false;
        Pieces.CastlingRookA1Moved = false;
        Pieces.CastlingRookH1Moved = false;
        Pieces.CastlingKingE1Moved = false;

        Menu.ShowPromotion(false);

        // The engine is reset to match the new piece layout.
        faile.faile_init();

        // gameType is a bit set; the branches are tried in this order and the first matching flag
        // decides the mode. If none matches, colour keeps its default of 0.
        if ((gameType & (Config.GI_GAME_TWOPLAYER_TCPIP | Config.GI_GAME_TWOPLAYER_SERVER)) != 0)
        {
            BoardMain.networked = true;
            // Example: myColour 1 in a server game makes the local player black.
            BoardMain.colour = (myColour != 0) ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
        }
        else if ((gameType & (Config.GI_GAME_ONEPLAYER | Config.GI_GAME_DEMO)) != 0)
        {
            BoardMain.networked = false;
            BoardMain.computer = true;
            // The computer always takes the colour opposite to the player's.
            BoardMain.comptype = (myColour != 0) ? Config.PIECE_WTYPE : Config.PIECE_BTYPE;
            BoardMain.colour = (myColour != 0) ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
        }
        else if ((gameType & Config.GI_GAME_TWOPLAYER_LOCAL) != 0)
        {
            // Only the local copy of myColour is reset; the colour field set below is what decides
            // the view and the turn text.
            myColour = 0;
            BoardMain.is2PlayerLocal = true;
            BoardMain.colour = Config.PIECE_WTYPE;
        }
        else if ((gameType & Config.GI_GAME_TWOPLAYER_BLUETOOTH) != 0)
        {
            BoardMain.isBluetooth = true;
            BoardMain.colour = (myColour != 0) ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
        }
        // The camera and turn text both depend on the colour chosen above, so they come after the
        // mode branches.
        BoardMain.SetCameraView();
        BoardMain.WriteTurn();
        faile.StopThinking = false;
        // Passing true clears the move dots and their animations as well as the attack dots.
        ClearMoveDots(true);
        ClearAttackHighlight();
        ClearLastMoveSquares();
        PieceSelector.Select(null);
        Menu.ShowSelectedPiece(null);
        Menu.ShowOpponentInfo(false);
        Menu.ShowChat(false);
        Menu.instance.MenuInGameCheck.enabled = false;

        // A debug setting can replace the start position with a test layout.
        if (Config.GAME_LOAD_FAKE != 0) BoardMain.LoadFake();

        Menu.instance.gameIsActive = true;
        // Starts the clock for the first turn, which Save later measures against.
        BoardMain.timeTurnStart = Time.time;
    }

    //
    // Main update loop
    //
    public virtual void Update ()
    {
    }

    // Adds all the pieces to the board
    public virtual void AddPieces ()
    {
        // A fresh piece array for this board; slots past the 32 that AddPieces fills stay null.
        BoardMain.pieces = new Piece[Config.TOTAL_PIECES];
        bool initRotation = false;
        // The original rotations are captured only on the first game, when the scene pieces are
        // still untouched.
        if (OrigPieceRotation == null)
        {
            initRotation = true;
            OrigPieceRotation = new Quaternion[Config.TOTAL_PIECES];
        }
        // 1
		BoardMain.firstBlackObjectID = AddPiece("RookA8", Config.PIECE_BROOK, 1, 1, initRotation);
		// Row cz = 1 holds black's back rank and row 2 black's pawns; white's pawns are on row 7
		// and its back rank on row 8. The call order fixes the ids, for example 4 for the black
		// king and 28 for the white king.
		AddPiece("KnightB8", Config.PIECE_BKNIGHT, 2, 1, initRotation);
		AddPiece("BishopC8", Config.PIECE_BBISHOP, 3, 1, initRotation);
		AddPiece("QueenD8", Config.PIECE_BQUEEN, 4, 1, initRotation);
		AddPiece("KingE8", Config.PIECE_BKING, 5, 1, initRotation);
		AddPiece("BishopF8", Config.PIECE_BBISHOP, 6, 1, initRotation);
		AddPiece("KnightG8", Config.PIECE_BKNIGHT, 7, 1, initRotation);
		AddPiece("RookH8", Config.PIECE_BROOK, 8, 1, initRotation);

        // 2
		AddPiece("PawnA7", Config.PIECE_BPAWN, 1, 2, initRotation);
		AddPiece("PawnB7", Config.PIECE_BPAWN, 2, 2, initRotation);
		AddPiece("PawnC7", Config.PIECE_BPAWN, 3, 2, initRotation);
		AddPiece("PawnD7", Config.PIECE_BPAWN, 4, 2, initRotation);
		AddPiece("PawnE7", Config.PIECE_BPAWN, 5, 2, initRotation);
		AddPiece("PawnF7", Config.PIECE_BPAWN, 6, 2, initRotation);
		AddPiece("PawnG7", Config.PIECE_BPAWN, 7, 2, initRotation);
		BoardMain.lastBlackObjectID = AddPiece("PawnH7", Config.PIECE_BPAWN, 8, 2, initRotation);

        // 7
		BoardMain.firstWhiteObjectID = AddPiece("PawnA2", Config.PIECE_WPAWN, 1, 7, initRotation);
		AddPiece("PawnB2", Config.PIECE_WPAWN, 2, 7, initRotation);
		AddPiece("PawnC2", Config.PIECE_WPAWN, 3, 7, initRotation);
		AddPiece("PawnD2", Config.PIECE_WPAWN, 4, 7, initRotation);
		AddPiece("PawnE2", Config.PIECE_WPAWN, 5, 7, initRotation);
		AddPiece("PawnF2", Config.PIECE_WPAWN, 6, 7, initRotation);
		AddPiece("PawnG2", Config.PIECE_WPAWN, 7, 7, initRotation);
		AddPiece("PawnH2", Config.PIECE_WPAWN, 8, 7, initRotation);

        // 8
		AddPiece("RookA1", Config.PIECE_WROOK, 1, 8, initRotation);
		AddPiece("KnightB1", Config.PIECE_WKNIGHT, 2, 8, initRotation);
		AddPiece("BishopC1", Config.PIECE_WBISHOP, 3, 8, initRotation);
		AddPiece("QueenD1", Config.PIECE_WQUEEN, 4, 8, initRotation);
		AddPiece("KingE1", Config.PIECE_WKING, 5, 8, initRotation);
		AddPiece("BishopF1", Config.PIECE_WBISHOP, 6, 8, initRotation);
		AddPiece("KnightG1", Config.PIECE_WKNIGHT, 7, 8, initRotation);
        // After this call pieceCnt is 32.
        BoardMain.lastWhiteObjectID = AddPiece("RookH1", Config.PIECE_WROOK, 8, 8, initRotation);
    }

    /// <summary>
    /// Builds the Piece record in the next free slot, ties it to the scene object with the given
    /// name and snaps that object onto square (cx, cz). It returns the slot's id and advances
    /// pieceCnt.
    /// </summary>
    public virtual int AddPiece (String name, int type, int cx, int cz, bool initRotation)
    {
        BoardMain.pieces[BoardMain.pieceCnt] = new Piece();
        BoardMain.pieces[BoardMain.pieceCnt].id = BoardMain.pieceCnt;
        BoardMain.pieces[BoardMain.pieceCnt].pname = name;
        BoardMain.pieces[BoardMain.pieceCnt].isEnabled = true;
        BoardMain.pieces[BoardMain.pieceCnt].type = type;
        BoardMain.pieces[BoardMain.pieceCnt].cx = cx;
        BoardMain.pieces[BoardMain.pieceCnt].cz = cz;
        BoardMain.pieces[BoardMain.pieceCnt].dir = GenericObject.DIR_UP;
        // The scene must hold an object with exactly this name; Init and RemovePromotedClones
        // depend on names staying unique.
        BoardMain.pieces[BoardMain.pieceCnt].go = GameObject.Find(name);
        // The world position is read before SetPiece moves the object, so x, y, z hold where the
        // object was in the scene.
        BoardMain.pieces[BoardMain.pieceCnt].x = BoardMain.pieces[BoardMain.pieceCnt].go.renderer.transform.position.x;
        BoardMain.pieces[BoardMain.pieceCnt].y = BoardMain.pieces[BoardMain.pieceCnt].go.renderer.transform.position.y;
        BoardMain.pieces[BoardMain.pieceCnt].z = BoardMain.pieces[BoardMain.pieceCnt].go.renderer.transform.position.z;
        // Has to happen before SetPiece, because SetPiece reads OrigPieceRotation[id] for pieces
        // that have not been promoted.
        if (initRotation) OrigPieceRotation[BoardMain.pieceCnt] = BoardMain.pieces[BoardMain.pieceCnt].go.renderer.transform.rotation;
        SetPiece(BoardMain.pieceCnt, cx, cz, true);
        // Recorded after SetPiece, so Load and LoadPiece restore the rotation as placed on the
        // board.
        BoardMain.pieces[BoardMain.pieceCnt].originalRotation = BoardMain.pieces[BoardMain.pieceCnt].go.renderer.transform.rotation;
        SetPieceColour(BoardMain.pieces[BoardMain.pieceCnt].go, type);
        // The post-increment returns this piece's id and leaves pieceCnt pointing at the next
        // slot.
        return BoardMain.pieceCnt++;
    }

    /// <summary>
    /// Marks the destination cell with the piece's colour and places the object at the world point
    /// for (destX, destZ). Only the destination is written here, so the grid must already be clear
    /// of the old cell where that matters.
    /// </summary>
    public virtual void SetPiece (int id, int destX, int destZ, bool init)
    {
        int destIndex = destZ * BoardMain.collisionWidth + destX;
        // The stored value is the colour type, not the piece type, so the grid only tells which
        // side occupies a cell.
        BoardMain.collisionGrid[destIndex] = Pieces.IsWhite(id) == 0 ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
        // World x comes from the row destZ and world z from the column destX. For destZ = 1 the x
        // is BOARD_X_OFFSET, and each later row steps one MOVE_DISTANCE lower.
        float worldX = Config.BOARD_X_OFFSET - ((destZ - 1) * Config.MOVE_DISTANCE);
        // Vector3 is a struct, so the position is copied, one component changed, and the copy
        // written back.
        Vector3 v1 = BoardMain.pieces[id].go.renderer.transform.position;
        v1.x = worldX;
        BoardMain.pieces[id].go.renderer.transform.position = v1;

        v1 = BoardMain.pieces[id].go.renderer.transform.position;
        v1.y = 0.0f;
        BoardMain.pieces[id].go.renderer.transform.position = v1;

        float worldZ = Config.BOARD_X_OFFSET - ((destX - 1) * Config.MOVE_DISTANCE);
        Vector3 v2 = BoardMain.pieces[id].go.renderer.transform.position;
        v2.z = worldZ;
        BoardMain.pieces[id].go.renderer.transform.position = v2;

        // Resets the scale to 1 on all axes.
        Vector3 scale1 = BoardMain.pieces[id].go.transform.localScale;
        scale1.x = 1;
        BoardMain.pieces[id].go.transform.localScale = scale1;
        Vector3 scale2 = BoardMain.pieces[id].go.transform.localScale;
        scale2.y = 1;
        BoardMain.pieces[id].go.transform.localScale = scale2;
        Vector3 scale3 = BoardMain.pieces[id].go.transform.localScale;
        scale3.z = 1;
        BoardMain.pieces[id].go.transform.localScale = scale3;
      
        // Promoted bodies keep their own rotation; any other piece ends with the rotation captured
        // in OrigPieceRotation.
        if (BoardMain.pieces[id].goBeforePromotion == null)
        {
            if (Pieces.IsWhite(id) != 0)BoardMain.pieces[id].go.transform.rotation = new Quaternion(0, 0.7f, 0, -0.7f);
            else BoardMain.pieces[id].go.transform.rotation = new Quaternion(0, 0.7f, 0, 0.7f);

            BoardMain.pieces[id].go.transform.rotation = OrigPieceRotation[id];
        }
        
        // The piece is revived in full: enabled, no flags and facing up.
        BoardMain.pieces[id].isEnabled = true;
        BoardMain.pieces[id].flags = 0;
        BoardMain.pieces[id].dir = GenericObject.DIR_UP;
        EnableMeshRenderer(BoardMain.pieces[id].go, true);
    }

    /// <summary>
    /// Textures every material on the last MeshRenderer under go, choosing the texture from the
    /// piece type and the player's colour choice for that side. A type outside the ten listed
    /// leaves the materials unchanged.
    /// </summary>
    public virtual void SetPieceColour (GameObject go, int type)
    {
        MeshRenderer mr = null;
        // The loop keeps overwriting mr, so it ends holding the last renderer found.
        foreach (MeshRenderer rr in go.GetComponentsInChildren(typeof(MeshRenderer)))
        {
            mr = rr;
        }
        // The colour choices come from the menu, one index for white pieces and one for black.
        int white = Menu.GetWhiteColour();
        int black = Menu.GetBlackColour();
        Texture2D t = null;
        // Each branch below maps indices 0 to 6 to a texture and sends any other index to the _8
        // texture.
        if (type == Config.PIECE_BBISHOP)
        {
            if (black == 0) t = GameTextures.instance.bishop_1;
            else if (black == 1) t = GameTextures.instance.bishop_2;
            else if (black == 2) t = GameTextures.instance.bishop_3;
            else if (black == 3) t = GameTextures.instance.bishop_4;
            else if (black == 4) t = GameTextures.instance.bishop_1;
            else if (black == 5) t = GameTextures.instance.bishop_2;
            else if (black == 6) t = GameTextures.instance.bishop_7;
            else t = GameTextures.instance.bishop_8;
        }
        else if (type == Config.PIECE_WBISHOP)
        {
            if (white == 0) t = GameTextures.instance.bishop_1;
            else if (white == 1) t = GameTextures.instance.bishop_2;
            else if (white == 2) t = GameTextures.instance.bishop_3;
            else if (white == 3) t = GameTextures.instance.bishop_4;
            else if (white == 4) t = GameTextures.instance.bishop_1;
            else if (white == 5) t = GameTextures.instance.bishop_2;
            else if (white == 6) t = GameTextures.instance.bishop_7;
            else t = GameTextures.instance.bishop_8;
        }
        else if (type == Config.PIECE_BKING)
        {
            if (black == 0) t = GameTextures.instance.king_1;
            else if (black == 1) t = GameTextures.instance.king_2;
            else if (black == 2) t = GameTextures.instance.king_3;
            else if (black == 3) t = GameTextures.instance.king_4;
            else if (black == 4) t = GameTextures.instance.king_1;
            else if (black == 5) t = GameTextures.instance.king_2;
            else if (black == 6) t = GameTextures.instance.king_7;
            else t = GameTextures.instance.king_8;
        }
        else if (type == Config.PIECE_WKING)
        {
            if (white == 0) t = GameTextures.instance.king_1;
            else if (white == 1) t = GameTextures.instance.king_2;
            else if (white == 2) t = GameTextures.instance.king_3;
            else if (white == 3) t = GameTextures.instance.king_4;
            else if (white == 4) t = GameTextures.instance.king_1;
            else if (white == 5) t = GameTextures.instance.king_2;
            else if (white == 6) t = GameTextures.instance.king_7;
            else t = GameTextures.instance.king_8;
        }
        else if (type == Config.PIECE_BKNIGHT)
        {
            if (black == 0) t = GameTextures.instance.knight_1;
            else if (black == 1) t = GameTextures.instance.knight_2;
            else if (black == 2) t = GameTextures.instance.knight_3;
            else if (black == 3) t = GameTextures.instance.knight_4;
            else if (black == 4) t = GameTextures.instance.knight_1;
            else if (black == 5) t = GameTextures.instance.knight_2;
            else if (black == 6) t = GameTextures.instance.knight_7;
            else t = GameTextures.instance.knight_8;
        }
        else if (type == Config.PIECE_WKNIGHT)
        {
            if (white == 0) t = GameTextures.instance.knight_1;
            else if (white == 1) t = GameTextures.instance.knight_2;
            else if (white == 2) t = GameTextures.instance.knight_3;
            else if (white == 3) t = GameTextures.instance.knight_4;
            else if (white == 4) t = GameTextures.instance.knight_1;
            else if (white == 5) t = GameTextures.instance.knight_2;
            else if (white == 6) t = GameTextures.instance.knight_7;
            else t = GameTextures.instance.knight_8;
        }
        else if (type == Config.PIECE_BPAWN)
        {
            if (black == 0) t = GameTextures.instance.pawn_1;
            else if (black == 1) t = GameTextures.instance.pawn_2;
            else if (black == 2) t = GameTextures.instance.pawn_3;
            else if (black == 3) t = GameTextures.instance.pawn_4;
            else if (black == 4) t = GameTextures.instance.pawn_1;
            else if (black == 5) t = GameTextures.instance.pawn_2;
            else if (black == 6) t = GameTextures.instance.pawn_7;
            else t = GameTextures.instance.pawn_8;
        }
        else if (type == Config.PIECE_WPAWN)
        {
            if (white == 0) t = GameTextures.instance.pawn_1;
            else if (white == 1) t = GameTextures.instance.pawn_2;
            else if (white == 2) t = GameTextures.instance.pawn_3;
            else if (white == 3) t = GameTextures.instance.pawn_4;
            else if (white == 4) t = GameTextures.instance.pawn_1;
            else if (white == 5) t = GameTextures.instance.pawn_2;
            else if (white == 6) t = GameTextures.instance.pawn_7;
            else t = GameTextures.instance.pawn_8;
        }
        else if (type == Config.PIECE_BROOK)
        {
            if (black == 0) t = GameTextures.instance.rook_1;
            else if (black == 1) t = GameTextures.instance.rook_2;
            else if (black == 2) t = GameTextures.instance.rook_3;
            else if (black == 3) t = GameTextures.instance.rook_4;
            else if (black == 4) t = GameTextures.instance.rook_1;
            else if (black == 5) t = GameTextures.instance.rook_2;
            else if (black == 6) t = GameTextures.instance.rook_7;
            else t = GameTextures.instance.rook_8;
        }
        else if (type == Config.PIECE_WROOK)
        {
            if (white == 0) t = GameTextures.instance.rook_1;
            else if (white == 1) t = GameTextures.instance.rook_2;
            else if (white == 2) t = GameTextures.instance.rook_3;
            else if (white == 3) t = GameTextures.instance.rook_4;
            else if (white == 4) t = GameTextures.instance.rook_1;
            else if (white == 5) t = GameTextures.instance.rook_2;
            else if (white == 6) t = GameTextures.instance.rook_7;
            else t = GameTextures.instance.rook_8;
        }
        else if (type == Config.PIECE_BQUEEN)
        {
            if (black == 0) t = GameTextures.instance.queen_1;
            else if (black == 1) t = GameTextures.instance.queen_2;
            else if (black == 2) t = GameTextures.instance.queen_3;
            else if (black == 3) t = GameTextures.instance.queen_4;
            else if (black == 4) t = GameTextures.instance.queen_1;
            else if (black == 5) t = GameTextures.instance.queen_2;
            else if (black == 6) t = GameTextures.instance.queen_7;
            else t = GameTextures.instance.queen_8;
        }
        else if (type == Config.PIECE_WQUEEN)
        {
            if (white == 0) t = GameTextures.instance.queen_1;
            else if (white == 1) t = GameTextures.instance.queen_2;
            else if (white == 2) t = GameTextures.instance.queen_3;
            else if (white == 3) t = GameTextures.instance.queen_4;
            else if (white == 4) t = GameTextures.instance.queen_1;
            else if (white == 5) t = GameTextures.instance.queen_2;
            else if (white == 6) t = GameTextures.instance.queen_7;
            else t = GameTextures.instance.queen_8;
        }
        // t stays null only when the type matched none of the branches.
        if (t != null)
        {
            for (int i = 0; i < mr.renderer.materials.Length; i++) mr.renderer.materials[i].mainTexture = t;
        }
    }

    /// <summary>
    /// Shows exactly one of the four board models, chosen by Menu.gameColoursInt: 0, 1 and 2 pick
    /// boards 1 to 3 and any other value picks board 4.
    /// </summary>
    public virtual void SetBoardType ()
    {
        GameObject which_board = null;
        if (Menu.gameColoursInt == 0) which_board = GameTextures.instance.board_1;
        else if (Menu.gameColoursInt == 1) which_board = GameTextures.instance.board_2;
        else if (Menu.gameColoursInt == 2) which_board = GameTextures.instance.board_3;
        else which_board = GameTextures.instance.board_4;
        // Visits all four boards so that the ones not chosen are hidden, not just the chosen one
        // shown.
        for (int i = 0; i < 4; i++)
        {
            GameObject board = null;
            if (i == 0) board = GameTextures.instance.board_1;
            else if (i == 1) board = GameTextures.instance.board_2;
            else if (i == 2) board = GameTextures.instance.board_3;
            else board = GameTextures.instance.board_4;
            // Searches from each board's parent object, so sibling renderers under the same parent
            // are affected as well.
            foreach (Component c in board.transform.parent.gameObject.GetComponentsInChildren(typeof(MeshRenderer)))
            {
                // Only renderers with these names change; other renderers under the parent keep
                // their current state.
                if (c.name == "Black_Squares" || c.name == "White_Squares" || c.name == "Plane" || c.name.IndexOf("Board_") != -1)
                {
                    c.renderer.enabled = which_board == board;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the promoted body of every promoted piece on this board. LoadGame calls it on the
    /// outgoing board just before replacing it.
    /// </summary>
    public virtual void RemovePromotedClones ()
    {
        for (int i = 0; i < pieces.Length; i++) if (pieces[i] != null && pieces[i].goBeforePromotion != null) {
            // The object is moved below the board, hidden and renamed first, because Destroy does
            // not take effect until the end of the frame and the new game finds pieces by name.
            float y = Config.SIX_FEET_UNDER;
            Vector3 v = pieces[i].go.transform.position;
            v.y = y;
            pieces[i].go.transform.position = v;
            EnableMeshRenderer(pieces[i].go, false);
            pieces[i].go.name = string.Empty;
            GameObject.Destroy(pieces[i].go);
            // Clearing the promotion link makes later checks treat the slot as unpromoted.
            pieces[i].goBeforePromotion = null;
            pieces[i].typeBeforePromotion = 0;
        }
    }

    /// <summary>
    /// Captures a piece: it is disabled, flagged dead, dropped to Config.SIX_FEET_UNDER and hidden.
    /// The collision grid is not touched here.
    /// </summary>
    public virtual void RemovePiece (int id)
    {
        BoardMain.pieces[id].isEnabled = false;
        // Load and LoadPiece check this flag to decide whether a piece stays off the board.
        BoardMain.pieces[id].flags = GenericObject.FLAG_DEAD;
        float y = Config.SIX_FEET_UNDER;
        Vector3 v = BoardMain.pieces[id].go.transform.position;
        v.y = y;
        BoardMain.pieces[id].go.transform.position = v;
        EnableMeshRenderer(BoardMain.pieces[id].go, false);
    }
    
    /// <summary>
    /// Returns the id of the first enabled piece with this name, or -1. Captured pieces are
    /// skipped, so their names are not found.
    /// </summary>
    public virtual int FindPiece (String name)
    {
        int i = 0;
        for (; i < BoardMain.pieces.Length; i++)
        {
            if (BoardMain.pieces[i].isEnabled && BoardMain.pieces[i].pname == name) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Returns the first piece whose base type matches: a promoted piece is matched by its type
    /// before promotion. With all set, disabled pieces count too; otherwise only enabled ones.
    /// </summary>
    public virtual int FindPiece (int type, bool all)
    {
        int i = 0;
        for (; i < BoardMain.pieces.Length; i++)
        {
            if (!all && !BoardMain.pieces[i].isEnabled) continue;
            if (BoardMain.pieces[i].goBeforePromotion != null && BoardMain.pieces[i].typeBeforePromotion == type) return i;
            if (BoardMain.pieces[i].goBeforePromotion == null && BoardMain.pieces[i].type == type) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Returns the id of the enabled piece on square (x, z), or -1 if none stands there.
    /// </summary>
    public virtual int FindPiece (int x, int z)
    {
        int i = 0;
        for (; i < BoardMain.pieces.Length; i++)
        {
            if (BoardMain.pieces[i].isEnabled && BoardMain.pieces[i].cx == x && BoardMain.pieces[i].cz == z) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Like the square lookup but also checks the colour through Misc.ISWHITE. It logs every piece
    /// it visits, so a call can produce many log lines when debugging is on.
    /// </summary>
    public virtual int FindPiece (int x, int z, bool isWhite)
    {
        Log("xz="+x+"|"+z+", w="+isWhite);
        for (int i = 0; i < BoardMain.pieces.Length; i++)
        {
            Log("id="+i+", xz="+BoardMain.pieces[i].cx+"|"+BoardMain.pieces[i].cz+", w="+Misc.ISWHITE(BoardMain.pieces[i].type));
            if (BoardMain.pieces[i].isEnabled && BoardMain.pieces[i].cx == x && BoardMain.pieces[i].cz == z)
            {
                if (isWhite && Misc.ISWHITE(BoardMain.pieces[i].type) || !isWhite && !Misc.ISWHITE(BoardMain.pieces[i].type)) return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Looks the name up on BoardMain but reads this board's array, so it is only consistent when
    /// called on BoardMain.
    /// </summary>
    public virtual Piece GetPiece (String name)
    {
        int i = FindPiece(name);
        // A null result means no enabled piece has this name.
        return i != -1 ? pieces[i] : null;        
    }

    /// <summary>
    /// Returns the first disabled piece of the given base type, using the same promotion matching
    /// as FindPiece(type, all), or -1.
    /// </summary>
    public virtual int FindDisabledPiece (int type)
    {
        int i = 0;
        for (; i < BoardMain.pieces.Length; i++)
        {
            if (BoardMain.pieces[i].isEnabled) continue;
            if (BoardMain.pieces[i].goBeforePromotion != null && BoardMain.pieces[i].typeBeforePromotion == type) return i;
            if (BoardMain.pieces[i].goBeforePromotion == null && BoardMain.pieces[i].type == type) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Re-textures every piece, for example after the colour choice changes; it needs every slot
    /// filled.
    /// </summary>
    public virtual void SetAllPieceColour ()
    {
        for (int i = 0; i < BoardMain.pieces.Length; i++) SetPieceColour(BoardMain.pieces[i].go, BoardMain.pieces[i].type);
    }

    /// <summary>
    /// Returns the last MeshRenderer among go and its children, or null if it has none;
    /// SetPieceColour picks its renderer the same way.
    /// </summary>
    public virtual MeshRenderer FindMeshRenderer (GameObject go)
    {
        MeshRenderer mr = null;
        foreach (MeshRenderer rr in go.GetComponentsInChildren(typeof(MeshRenderer))) mr = rr;
        return mr;
    }

    /// <summary>
    /// Does nothing when the object has no MeshRenderer.
    /// </summary>
    public virtual void EnableMeshRenderer (GameObject go, bool enable)
    {
        MeshRenderer mr = FindMeshRenderer(go);
        if (mr != null) mr.renderer.enabled = enable;
    }
    






    //
    // Clock cycle executed by all GenericObjects
	public static void Cycle ()
	{
        // The highlight fades run before the pieces cycle, each one only while its own flag or
        // fade state is on.
        FadeOutAttackHighlight();
        FadeInLastMoveSquares();
        FadeMoveDots();
		// Null slots and captured pieces are skipped, so only live pieces animate.
		for (int i = 0; i < BoardMain.pieces.Length; i++) if (BoardMain.pieces[i] != null && BoardMain.pieces[i].isEnabled) BoardMain.pieces[i].cycle();
	}

    /// <summary>
    /// Makes 64 copies of the scene's "MoveSphere", one for each square, placed at the low height
    /// and marked idle. Each call creates a fresh set of copies.
    /// </summary>
    public static void InitMoveDots()
    {
        MoveDotFading = false;
        GameObject source = GameObject.Find("MoveSphere");
        for (int i = 1; i <= 8; i++)
        {
            for (int j = 1; j <= 8; j++)
            {
                // Copies start at the source's position and rotation before being moved onto their
                // square.
                GameObject go = (GameObject)GameObject.Instantiate(source, source.transform.position, source.transform.rotation);
                // The name puts the column j first and the row i second, for example MoveSphere35
                // for column 3, row 5.
                go.name = "MoveSphere" + j + "" + i;

                // set starting position
                float xpos = Config.BOARD_X_OFFSET - ((i - 1) * Config.MOVE_DISTANCE);
                // Row i sets world x and column j sets world z, the same mapping SetPiece uses for
                // pieces.
                Vector3 v1 = go.renderer.transform.position;
                v1.x = xpos;
                go.renderer.transform.position = v1;
                // Dots start at the low height, which FadeMoveDots and ShowMoveDots treat as
                // hidden and at rest.
                float height = Config.FADE_MOVE_DOTS_LOW;
                v1 = go.renderer.transform.position;
                v1.y = height;
                go.renderer.transform.position = v1;
                float zpos = Config.BOARD_X_OFFSET - ((j - 1) * Config.MOVE_DISTANCE);
                v1 = go.renderer.transform.position;
                v1.z = zpos;
                go.renderer.transform.position = v1;

                // Example: row 2, column 3 is stored at index (2 - 1) * 8 + (3 - 1) = 10.
                MoveDotGOs[(i - 1) * 8 + (j - 1)] = go;
                MoveDotInstructions[(i - 1) * 8 + (j - 1)] = 0;
            }
        }
    }

    /// <summary>
    /// Tests every square for the named piece and queues the dot animations. It does not wait for
    /// them: FadeMoveDots plays them over the following ticks. It always returns false.
    /// </summary>
    public static bool ShowMoveDots (GameObject piece)
    {
        // Only an enabled board piece with the same object name gets dots; any other object gets
        // none and the method returns at once.
        Piece boardPiece = BoardMain.GetPiece(piece.name);
        if (boardPiece == null) return false;
        GameObject go = null;
        int attackDotIndex = 1;
        for (int y = 1; y <= BoardMain.boardLength; y++)
        {
            for (int x = 1; x <= BoardMain.boardWidth; x++)
            {
                // Each square (x, y) is offered to Pieces.MovePiece, and a true result counts that
                // square as a place the piece can go.
                if (Pieces.MovePiece(boardPiece, x, y, true, null, true))
                {
                    // When the move would meet an enemy piece, an attack dot marks the square
                    // instead of a move dot.
                    if (Pieces.WillEncounterEnemyPieceOnMove != -1)
                    {
                        // Attack dots are handed out in order, AttackDot1, then AttackDot2 and so
                        // on, one for each such square.
                        go = (GameObject)Board.GOLookup["AttackDot"+attackDotIndex];
                        attackDotIndex++;
                        // HIGHLIGHT_ARRAY scales a small per-row and per-column offset that is
                        // subtracted from the square's world position.
                        float zShift = Config.HIGHLIGHT_ARRAY[x - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
                        float xShift = Config.HIGHLIGHT_ARRAY[y - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
                        float xpos = Config.BOARD_X_OFFSET - xShift - ((y - 1) * Config.MOVE_DISTANCE);
                        Vector3 v = go.transform.position;
                        v.x = xpos;
                        go.transform.position = v;
                        float zpos = Config.BOARD_X_OFFSET - zShift - ((x - 1) * Config.MOVE_DISTANCE);
                        v = go.transform.position;
                        v.z = zpos;
                        go.transform.position = v;
                    }
                    else
                    {
                        // A move dot goes to the same index InitMoveDots used: row y, column x.
                        go = MoveDotGOs[(y - 1) * 8 + (x - 1)];
                        int dx = boardPiece.cx - x;
                        dx *= dx;
                        int dy = boardPiece.cz - y;
                        dy *= dy;
                        // The straight-line distance in whole squares, minus one and floored at 0.
                        // A dot three squares straight ahead gives sqrt(9) - 1 = 2; a diagonal
                        // neighbour gives (int)1.41 - 1 = 0.
                        int length = (int)Mathf.Sqrt(dx + dy);
                        length--;
                        if (length < 0) length = 0;
                        // Only a dot resting at the low height is pushed down. A dot still visible
                        // from an earlier call keeps its height and does not jump.
                        if (Mathf.Approximately(go.transform.position.y, Config.FADE_MOVE_DOTS_LOW))
                        {
                            float height = Config.FADE_MOVE_DOTS_LOW - ((float)length * Config.FADE_MOVE_DOTS_INCREMENTALLY);
                            Vector3 v = go.transform.position;
                            v.y = height;
                            go.transform.position = v;
                        }
                        // Farther dots start lower by length steps of
                        // Config.FADE_MOVE_DOTS_INCREMENTALLY, so they take longer to rise and
                        // appear one after another.
                        MoveDotInstructions[(y - 1) * 8 + (x - 1)] = Config.PIECE_ASCEND;
                    }
                    if (go != null) go.renderer.enabled = true;
                }
                else
                {                
                    go = MoveDotGOs[(y - 1) * 8 + (x - 1)];
                    // Only dots now showing are told to sink; dots already hidden are left idle.
                    if (go.renderer.enabled) MoveDotInstructions[(y - 1) * 8 + (x - 1)] = Config.PIECE_DESCEND;
                }
            }
        }

        // Turns on FadeMoveDots, which plays the queued rises and sinks.
        MoveDotFading = true;
        return false;
    }

    /// <summary>
    /// Hides the attack dots every time. With clearDots it also resets every move dot to hidden,
    /// low and idle and stops the fade, so nothing keeps animating.
    /// </summary>
    public static void ClearMoveDots (bool clearDots)
    {
        GameObject go = null;
        // Skip a dot that has not been created yet, which lets this run safely even before
        // InitMoveDots.
        if (clearDots)
        {
            MoveDotFading = false;
            for (int i = 1; i <= 8; i++)
            {
                for (int j = 1; j <= 8; j++)
                {
                    go = MoveDotGOs[(i - 1) * 8 + (j - 1)];
                    if (go == null) continue;
                    go.renderer.enabled = false;
                    Vector3 v = go.renderer.transform.position;
                    float height = Config.FADE_MOVE_DOTS_LOW;
                    v.y = height;
                    go.renderer.transform.position = v;
                    MoveDotInstructions[(i - 1) * 8 + (j - 1)] = 0;
                }
            }
        }

        // The attack dots come from GOLookup, so Init must have run before this loop.
        for (int i = 1; i <= 8; i++)
        {
            go = (GameObject)GOLookup["AttackDot"+i];
            go.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Moves each dot one step toward its target on every third call and stops the fade once every
    /// dot is idle.
    /// </summary>
    public static void FadeMoveDots()
    {
        if (MoveDotFading)
        {
            // The counter goes 1, 2, 3; on the third call it resets to 0 and runs a step, so the
            // dots move on one call in three.
            if (++MoveDotFadeRegulateCount > 2)
            {
                MoveDotFadeRegulateCount = 0;
                int fadeFinished = 0;
                for (int i = 1; i <= 8; i++)
                {
                    for (int j = 1; j <= 8; j++)
                    {
                        int index = (i - 1) * 8 + (j - 1);
                        GameObject go = MoveDotGOs[(i - 1) * 8 + (j - 1)];
                        if (go == null) continue;
                        // A dot counts as done when its order is idle.
                        if (MoveDotInstructions[index] <= 0)
                        {
                            fadeFinished++;
                        }
                        else if (MoveDotInstructions[index] == Config.PIECE_ASCEND)
                        {
                            Vector3 v = go.transform.position;                        
                            // Each rising step adds MoveDotFadeAmount (0.08) to the height, and
                            // the dot stops once it passes Config.FADE_MOVE_DOTS_HIGH.
                            float height = go.transform.position.y + MoveDotFadeAmount;
                            v.y = height;
                            go.transform.position = v;
                            // Overshoot is clamped to the high height and the order cleared, so
                            // the dot rests exactly at the top.
                            if (go.transform.position.y > Config.FADE_MOVE_DOTS_HIGH)
                            {
                                height = Config.FADE_MOVE_DOTS_HIGH;
                                v = go.transform.position;
                                v.y = height;
                                go.transform.position = v;
                                MoveDotInstructions[index] = 0;
                                fadeFinished++;
                            }
                        }
                        else if (MoveDotInstructions[index] == Config.PIECE_DESCEND)
                        {
                            Vector3 v = go.transform.position;               
                            // Sinking is 1.5 times faster than rising: 0.12 a step.
                            float height = go.transform.position.y - MoveDotFadeAmount * 1.5f;
                            v.y = height;
                            go.transform.position = v;
                            
                            // Once the dot drops below the low height it is clamped back, hidden
                            // and marked idle, ready for the next ShowMoveDots.
                            if (go.transform.position.y < Config.FADE_MOVE_DOTS_LOW)
                            {
                                height = Config.FADE_MOVE_DOTS_LOW;
                                v = go.transform.position;
                                v.y = height;
                                go.transform.position = v;
                                go.renderer.enabled = false;
                                MoveDotInstructions[index] = 0;
                                fadeFinished++;
                            }
                        }
                    }
                }
                // The fade stops only when all 64 dots count as done in the same pass.
                if (fadeFinished == 64) MoveDotFading = false;
            }
        }
    }

    /// <summary>
    /// Places the two last-move markers on the from and to squares held in Pieces and starts their
    /// fade-in. Nothing happens while LastMoveFromCX is -1.
    /// </summary>
    public static void SetLastMoveSquares()
    {
        // LoadGame sets -1 to mean there is no last move yet.
        if (Pieces.LastMoveFromCX != -1)
        {
            for (int i = 1; i <= 2; i++)
            {
                // Marker 1 takes the from square and marker 2 the to square.
                int z = (i == 1 ? Pieces.LastMoveFromCZ : Pieces.LastMoveToCZ);
                int x = (i == 1 ? Pieces.LastMoveFromCX : Pieces.LastMoveToCX);
                GameObject go = (GameObject)GOLookup["lastmove_square" + i];
                if (go != null)
                {
                    // The row z sets world x and the column x sets world z, shifted by the same
                    // kind of per-square offset ShowMoveDots uses.
                    float xShift = Config.HIGHLIGHT_ARRAY[z - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
                    float zShift = Config.HIGHLIGHT_ARRAY[x - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
                    float xpos = Config.BOARD_X_OFFSET - xShift - ((z - 1) * Config.MOVE_DISTANCE);
                    Vector3 v = go.transform.position;
                    v.x = xpos;
                    go.transform.position = v;
                    float zpos = Config.BOARD_X_OFFSET - zShift - ((x - 1) * Config.MOVE_DISTANCE);
                    v = go.transform.position;
                    v.z = zpos;
                    go.transform.position = v;
                    go.renderer.enabled = true;
                    Color c = go.renderer.material.color;
                    // The first marker starts at alpha 0 and the second at
                    // -FADE_DELAY_EACH_MOVE_SQUARE. Both gain alpha at the same rate, so the to
                    // square becomes visible after the from square.
                    c.a = 0.0f - ((i - 1) * Config.FADE_DELAY_EACH_MOVE_SQUARE);
                    go.renderer.material.color = c;
                }
            }
            // Starts FadeInLastMoveSquares, which Cycle runs on each tick.
            BoardMain.fadeInLastMoveSquares = true;
        }
    }
    
    /// <summary>
    /// Hides both markers and stops any fade-in still running.
    /// </summary>
    public static void ClearLastMoveSquares()
    {
        for (int i = 1; i <= 2; i++)
        {
            GameObject go = (GameObject)GOLookup["lastmove_square" + i];
            if (go != null) go.renderer.enabled = false;
        }
        BoardMain.fadeInLastMoveSquares = false;
    }
    
    /// <summary>
    /// Raises both markers' alpha by LastMoveSquaresFadeAmount per second (0.6) until each reaches
    /// Config.FADE_LAST_MOVE_HIGH, then stops.
    /// </summary>
    public static void FadeInLastMoveSquares ()
    {
        if (BoardMain.fadeInLastMoveSquares)
        {
            bool finished = true;
            for (int i = 1; i <= 2; i++)
            {
                GameObject go = (GameObject)GOLookup["lastmove_square" + i];
                if (go != null)
                {
                    Color c = go.renderer.material.color;
                    // The change scales with Time.deltaTime, so the fade takes the same time at
                    // any frame rate; from 0, an alpha of 0.6 is reached after one second.
                    c.a = c.a + LastMoveSquaresFadeAmount * Time.deltaTime;
                    // A marker not yet at the top holds the fade open; once clamped, it stops
                    // counting.
                    if (c.a > Config.FADE_LAST_MOVE_HIGH) c.a = Config.FADE_LAST_MOVE_HIGH; else finished = false;
                    go.renderer.material.color = c;
                }
            }
            // The fade ends only after every marker found has reached the top, which includes the
            // delayed second one.
            if (finished) BoardMain.fadeInLastMoveSquares = false;
        }
    }

    /// <summary>
    /// Shows the selected-attack marker on square (x, z). Unlike the move dots and last-move
    /// markers, the per-square offset is added here, not subtracted.
    /// </summary>
    public static void SetAttackHighlight (int x, int z)
    {
        GameObject go = (GameObject)GOLookup["SelectedAttack"];
        if (go != null)
        {
            // The column x sets world z and the row z sets world x.
            float zShift = Config.HIGHLIGHT_ARRAY[x - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
            float xShift = Config.HIGHLIGHT_ARRAY[z - 1] * Config.HIGHLIGHT_SQUARE_OFFSET;
            float xpos = Config.BOARD_X_OFFSET + xShift - ((z - 1) * Config.MOVE_DISTANCE);
            Vector3 v = go.transform.position;
            v.x = xpos;
            go.transform.position = v;
            float zpos = Config.BOARD_X_OFFSET + zShift - ((x - 1) * Config.MOVE_DISTANCE);
            v = go.transform.position;
            v.z = zpos;
            go.transform.position = v;
            go.renderer.enabled = true;
        }
    }
    
    /// <summary>
    /// Hides the marker at once without fading it.
    /// </summary>
    public static void ClearAttackHighlight()
    {
        GameObject go = (GameObject)GOLookup["SelectedAttack"];
        if (go != null) go.renderer.enabled = false;
    }

    /// <summary>
    /// Starts a fade-out that FadeOutAttackHighlight carries out on each tick.
    /// </summary>
    public static void StartFadeAttackHighlight()
    {
        BoardMain.fadeAttackHighlight = true;
    }


    /// <summary>
    /// Lowers the marker's alpha by AttackHighlightFadeAmount per second (2.0); from an alpha of 1,
    /// the fade takes half a second.
    /// </summary>
    public static void FadeOutAttackHighlight()
    {
        if (BoardMain.fadeAttackHighlight)
        {
            GameObject go = (GameObject)GOLookup["SelectedAttack"];
            if (go != null)
            {
                Color c = go.renderer.material.color;
                c.a = c.a - AttackHighlightFadeAmount * Time.deltaTime;
                // Once the alpha drops below 0 the marker is hidden and the fade ends.
                if (c.a < 0)
                {
                    // The alpha is reset to Config.FADE_HIGH, so the next time the marker is shown
                    // it starts fully visible, not faded.
                    c.a = Config.FADE_HIGH;
                    go.renderer.enabled = false;
                    BoardMain.fadeAttackHighlight = false;
                }
                go.renderer.material.color = c;
            }
        }
    }
    
    /// <summary>
    /// Flips whose move it is: 0 becomes 1, and any other value becomes 0.
    /// </summary>
    public virtual void ChangeTurn ()
    {
        Log("ChangeTurn: before=" + turn);
        // Only the number changes; WriteTurn has to be called to update the text and the menu.
        turn = (turn != 0 ? 0 : 1);
    }
    
    /// <summary>
    /// Sets turnString and tells the menu whose move it is. Checks run in this order: a pending
    /// promotion, then network or Bluetooth games, then local two-player games, then games against
    /// the computer.
    /// </summary>
    public virtual void WriteTurn ()
    {
        Log("WriteTurn: " + turn + ", col=" + colour + ", comp=" + computer + ", net=" + networked + ", game=" + game + ", cyc=" + cycling + ", think=" + faile.Thinking + ", search=" + faile.SearchRootOn);
        // A pending promotion overrides every other message, and in this case the menu is not
        // updated.
        if (promotionPending) turnString = "Waiting for opponent's promotion."; 
        else if (networked || isBluetooth)
        {
            // It is the player's move when turn is 1 and they are black, or turn is 0 and they are
            // white.
            if ((turn != 0 && colour == Config.PIECE_BTYPE) || (turn == 0 && colour == Config.PIECE_WTYPE))
            {
                turnString = "Your move.";
                Menu.ChangeTurn(true, false, false);
            }
            else
            {
                turnString = "Opponent's move.";
                Menu.ChangeTurn(false, false, false);
            }
        }
        else if (is2PlayerLocal)
        {
            // A local two-player game names the side to move instead of saying your move or the
            // opponent's move.
            if (turn != 0)
            {
                turnString = "Black's move.";
                Menu.ChangeTurn(false, true, false);
            }
            else
            {
                turnString = "White's move.";
                Menu.ChangeTurn(true, true, true);
            }
        }
        else if ((turn != 0 && colour == Config.PIECE_BTYPE) || (turn == 0 && colour == Config.PIECE_WTYPE))
        {
            // The same turn test as the networked branch, used for games against the computer.
            turnString ="Your move.";
            Menu.ChangeTurn(true, false, false);                
        }
        else
        {
            turnString = "Opponent's move.";
            Menu.ChangeTurn(false, false, false);
        }
    }



    //
    // Write End Game message
    //
    public virtual void WriteGameOver ()
    {
        // Once a result exists, a move can no longer be undone.
        if (game != 0 && Menu.UndoButtonEnabled()) Menu.SetUndoButton(false);
        if (networked || isBluetooth)
        {
            // The player has won when the result matches their colour: game 1 for black, game 2
            // for white. Game 10 is a stalemate, and any other value counts as a loss.
            if ((game == 1 && colour == Config.PIECE_BTYPE) || (game == 2 && colour == Config.PIECE_WTYPE))
            {
                Menu.ShowEndGame(true, false, false, false);
                turnString = "You won!";
            } else if (game == 10)
            {
                turnString = "Stalemate!";
                Menu.ShowEndGame(false, true, false, false);
            }
            else
            {
                turnString = "You lost.";
                Menu.ShowEndGame(false, false, false, false);
            }
        }
        else if (is2PlayerLocal)
        {
            // Results 1 and 2 name the winning side; a result other than 1, 2 or 10 leaves
            // turnString unchanged.
            if (game == 1)
            {
                turnString ="Black wins!";
                Menu.ShowEndGame(false, false, true, false);
            }
            else if (game == 2)
            {
                turnString ="White wins!";
                Menu.ShowEndGame(true, false, true, true);
            }
            else if (game == 10)
            {
                turnString = "Stalemate!";
                Menu.ShowEndGame(false, true, false, false);
            }
        }
        else
        {
            // Against the computer, a win is tested first; any other result up to 2 counts as a
            // loss, and 10 as a stalemate.
            if ((game == 1 && colour == Config.PIECE_BTYPE) || (game == 2 && colour == Config.PIECE_WTYPE))
            {
                turnString ="You won!";
                Menu.ShowEndGame(true, false, false, false);
            }
            else if (game <= 2)
            {
                // With game at 0, 1 or 2 and no win, this branch runs.
                turnString = "You lost.";
                Menu.ShowEndGame(false, false, false, false);
            }
            else if (game == 10)
            {
                turnString = "Stalemate!";
                Menu.ShowEndGame(false, true, false, false);
            }
        }
        // The achievement check runs only once per board, however many times the game-over text is
        // written.
        if (!checkedAchievementsAfterGame)
        {
            GCAchievements.IsAchievementAccomplished();
            checkedAchievementsAfterGame = true;
        }
    }








    /// <summary>
    /// Logs, as UnityScript source, a table of every square each piece type can reach from every
    /// square on an empty board. It reads types from BoardMain.pieces, so a game must be loaded
    /// first.
    /// </summary>
    public static void GeneratePreProcessedGameMoves ()
    {
        Hashtable lookups = new Hashtable();
        // A scratch board with an empty collision grid, so MovePiece sees no blocking pieces.
        Board emptyBoard = new Board();
        String pMoves = "static var PreProcessedMoveLocations : Hashtable = new Hashtable();\n";
        emptyBoard.collisionWidth = 10;
        emptyBoard.collisionLength = 10;
        emptyBoard.collisionGrid = new int[(emptyBoard.collisionWidth * emptyBoard.collisionLength)];
        emptyBoard.pieces = new Piece[Config.TOTAL_PIECES];
        int i = 0;
        int hash = 0;
        for (; i < emptyBoard.pieces.Length; i++) {
            emptyBoard.pieces[i] = new Piece();
            // Only the type, enabled state and id are copied; the position is set by the loops
            // below.
            emptyBoard.pieces[i].type = BoardMain.pieces[i].type;
            emptyBoard.pieces[i].isEnabled = BoardMain.pieces[i].isEnabled;
            emptyBoard.pieces[i].id = BoardMain.pieces[i].id;
            Piece piece = emptyBoard.pieces[i];
            
            int neutral = Misc.NEUTRAL(piece.type);
            for (int cz = 1; cz <= BoardMain.boardLength; cz++) {
                piece.cz = cz;
                for (int cx = 1; cx <= BoardMain.boardWidth; cx++) {
                    piece.cx = cx;
                    // The key packs the type and square into one int; see GetMoveHash.
                    hash = GetMoveHash(piece);
                    // Pieces of the same type share keys, so for example only the first black pawn
                    // produces rows and the other seven are skipped.
                    if (lookups[hash] != null) continue;
                    UnityScript.Lang.Array newMovesArray = new UnityScript.Lang.Array();
                    pMoves += "PreProcessedMoveLocations[" + hash + "] = new Array (";
                    for (int destZ = 1; destZ <= BoardMain.boardLength; destZ++)
                    {
                        for (int destX = 1; destX <= BoardMain.boardWidth; destX++)
                        {
                            // Pawn diagonal captures are added by hand, since an empty board has
                            // nothing to capture. Black pawns capture toward cz + 1 and white
                            // toward cz - 1, matching the rows AddPieces starts them on.
                            if (Pieces.MovePiece(piece, destX, destZ, true, emptyBoard, false) || 
                                (piece.type == Config.PIECE_BPAWN && cz + 1 == destZ && Mathf.Abs(cx - destX) == 1) ||
                                (piece.type == Config.PIECE_WPAWN && cz - 1 == destZ && Mathf.Abs(cx - destX) == 1))
                            {
                                if (newMovesArray.length != 0) pMoves += ", ";
                                pMoves += destX + "," + destZ;
                                newMovesArray.Add(destX);
                                newMovesArray.Add(destZ);
                            }
                        }
                    }
                    // Remembers the key so that later pieces of the same type skip this square.
                    lookups[hash] = newMovesArray;
                    pMoves += ");\n";
                }
            }
            // One log entry per piece slot; slots that added nothing log an empty string.
            Log(pMoves);
            pMoves = "";
        }
    }

    /// <summary>
    /// Packs the type into bits 16 and up, cx into bits 8 to 15 and cz into bits 0 to 7. A type of
    /// 3 at cx 2, cz 5 gives 196608 + 512 + 5 = 197125. Board coordinates up to 8 fit in 8 bits, so
    /// keys do not collide.
    /// </summary>
    public static int GetMoveHash (Piece p)
    {
        int cx = p.cx;
        int cz = p.cz;
        return ((p.type << 16) | (cx << 8) | cz);
    }

    /// <summary>
    /// A save exists only when its marker key "SAVE_GAME_" plus the name holds 1; a missing key
    /// reads as -1 and gives false.
    /// </summary>
    public static bool LoadGameExists (String saveName)
    {
        int loadGameExists = PlayerPrefs.GetInt("SAVE_GAME_" + saveName, -1);
        return (loadGameExists == 1);
    }

    // This performs the same function as LoadGameExists but also removes it from the playerprefs
    public static bool DeleteSavedGame (String saveName)
    {
        // A missing key reads as 0 here, so it returns false as well, and nothing is deleted. Only
        // the marker key is removed; the save's other keys stay in PlayerPrefs.
        int loadGameExists = PlayerPrefs.GetInt("SAVE_GAME_" + saveName);
        if (loadGameExists == 1) PlayerPrefs.DeleteKey("SAVE_GAME_" + saveName);
        return (loadGameExists == 1);
    }

    /// <summary>
    /// Writes the whole game to PlayerPrefs under keys that begin with saveName. Load reads the
    /// same keys, so both lists must change together.
    /// </summary>
    public virtual void Save (String saveName)
    {
        int i = 0;

        // The cycling flag is set for the length of the save and put back to its earlier value at
        // the end.
        int wasCycling = cycling;
        cycling |= GenericObject.FLAG_CYCLING;
        // The marker is written first; Load and LoadGameExists check it before reading anything
        // else.
        PlayerPrefs.SetInt("SAVE_GAME_" + saveName, (1));
        
        i = 0;
        // One key per grid cell, _collisionGrid_0 up to _collisionGrid_99 for the 10 by 10 grid.
        for (; i < collisionGrid.Length; i++) PlayerPrefs.SetInt(saveName + "_collisionGrid_" + i, collisionGrid[i]);
        PlayerPrefs.SetInt(saveName + "_turn", turn);
        PlayerPrefs.SetString(saveName + "_turnString", turnString);
        PlayerPrefs.SetInt(saveName + "_game", game);
        PlayerPrefs.SetInt(saveName + "_demo", (demo ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_networked", (networked ? 1 : 0));
        PlayerPrefs.SetString(saveName + "_networkedGameId", networkedGameId);
        PlayerPrefs.SetInt(saveName + "_computer", (computer ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_comptype", comptype);
        PlayerPrefs.SetInt(saveName + "_computerLevel", computerLevel);
        PlayerPrefs.SetInt(saveName + "_colour", colour);
        PlayerPrefs.SetInt(saveName + "_promotionPending", (promotionPending ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_promotionPiece", promotionPiece);
        PlayerPrefs.SetInt(saveName + "_lastMoveFromCX", Pieces.LastMoveFromCX);
        PlayerPrefs.SetInt(saveName + "_lastMoveFromCZ", Pieces.LastMoveFromCZ);
        PlayerPrefs.SetInt(saveName + "_lastMoveToCX", Pieces.LastMoveToCX);
        PlayerPrefs.SetInt(saveName + "_lastMoveToCZ", Pieces.LastMoveToCZ);

        i = 0;
        for (; i < lastMoves.Length; i++)
        {
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_pieceID", lastMoves[i].pieceID);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_cx", lastMoves[i].cx);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_cz", lastMoves[i].cz);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_killedPieceID", lastMoves[i].killedPieceID);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_lastMoveFromCX", lastMoves[i].lastMoveFromCX);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_lastMoveFromCZ", lastMoves[i].lastMoveFromCZ);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_lastMoveToCX", lastMoves[i].lastMoveToCX);
            PlayerPrefs.SetInt(saveName + "_lastMoves_" + i + "_lastMoveToCZ", lastMoves[i].lastMoveToCZ);
        }

        PlayerPrefs.SetInt(saveName + "_enPassant", (Pieces.EnPassant ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_enPassantCX", Pieces.EnPassantCX);
        PlayerPrefs.SetInt(saveName + "_enPassantCZ", Pieces.EnPassantCZ);
        PlayerPrefs.SetInt(saveName + "_castlingRookA8Moved", (Pieces.CastlingRookA8Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_castlingRookH8Moved", (Pieces.CastlingRookH8Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_castlingKingE8Moved", (Pieces.CastlingKingE8Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_castlingRookA1Moved", (Pieces.CastlingRookA1Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_castlingRookH1Moved", (Pieces.CastlingRookH1Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_castlingKingE1Moved", (Pieces.CastlingKingE1Moved ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_chessTime", chessTime);
        PlayerPrefs.SetInt(saveName + "_whiteTime", whiteTime);
        PlayerPrefs.SetInt(saveName + "_blackTime", blackTime);
        // Stores only the whole seconds used so far in this turn, not the absolute time, so Load
        // can resume the clock in a later session.
        PlayerPrefs.SetInt(saveName + "_timeUsedForThisTurn", (int) (Time.time - timeTurnStart));

        PlayerPrefs.SetInt(saveName + "_fadeAttackHighlight", (fadeAttackHighlight ? 1 : 0));
        PlayerPrefs.SetInt(saveName + "_fadeInLastMoveSquares", (fadeInLastMoveSquares ? 1 : 0));

        i = 0;
        for (; i < pieces.Length; i++)
        {
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_isEnabled", (pieces[i].isEnabled ? 1 : 0));
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_type", pieces[i].type);
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_flags", pieces[i].flags);
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_x", pieces[i].x);
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_y", pieces[i].y);
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_z", pieces[i].z);
            // The grid coordinates are stored as floats; Load reads them back with GetFloat and
            // casts them to int.
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_cx", pieces[i].cx);
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_cy", pieces[i].cy);
            PlayerPrefs.SetFloat(saveName + "_piece" + i + "_cz", pieces[i].cz);
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_dir", pieces[i].dir);
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_isKillingOnFinalMove", (pieces[i].isKillingOnFinalMove ? 1 : 0));
            PlayerPrefs.SetInt(saveName + "_piece" + i + "_isKillingPieceID", pieces[i].isKillingPieceID);
        }
        
        // The move count is stored first so that Load knows how many _move entries to read.
        PlayerPrefs.SetInt(saveName + "_moves", historyOfMoves.length);
        i = 0;
        for (; i < historyOfMoves.length; i++)
        {
            Move mv = (Move)historyOfMoves[i];
            PlayerPrefs.SetInt(saveName + "_move" + i + "_type", mv.type);
            PlayerPrefs.SetInt(saveName + "_move" + i + "_fx", mv.fromX);
            PlayerPrefs.SetInt(saveName + "_move" + i + "_fz", mv.fromZ);
            PlayerPrefs.SetInt(saveName + "_move" + i + "_tx", mv.toX);
            PlayerPrefs.SetInt(saveName + "_move" + i + "_tz", mv.toZ);
            PlayerPrefs.SetInt(saveName + "_move" + i + "_promote", mv.promote);
        }
        // Restores the cycling value captured at the start.
        cycling = wasCycling;
    }
    
    /// <summary>
    /// Loads without the Bluetooth option.
    /// </summary>
    public virtual bool Load (String saveName)
    {
        return Load(saveName, false);
    }
    
    /// <summary>
    /// Restores a saved game into this board, which must already have its grid, undo records and
    /// pieces, as after LoadGame. It returns false when no save exists. On success it rebuilds the
    /// piece visuals and replays the moves into faile.
    /// </summary>
    public virtual bool Load (String saveName, bool loadForBluetooth)
    {
        int i = 0;
        int loadGameExists = 0;
        
        // A missing marker reads as 0 and stops the load before any state changes.
        loadGameExists = PlayerPrefs.GetInt("SAVE_GAME_" + saveName);
        if (loadGameExists != 1) return false;

        i = 0;
        // Reads back exactly as many cells as this grid has, so the grid size must match the one
        // used when saving.
        for (; i < collisionGrid.Length; i++) collisionGrid[i] = PlayerPrefs.GetInt(saveName + "_collisionGrid_" + i);
        cycling = 0;
        turn = PlayerPrefs.GetInt(saveName + "_turn");
        turnString = PlayerPrefs.GetString(saveName + "_turnString");
        game = PlayerPrefs.GetInt(saveName + "_game");
        demo = (PlayerPrefs.GetInt(saveName + "_demo") == 1);
        networked = (PlayerPrefs.GetInt(saveName + "_networked") == 1);
        networkedGameId = PlayerPrefs.GetString(saveName + "_networkedGameId");
        networkedGameResigned = false;
        computer = (PlayerPrefs.GetInt(saveName + "_computer") == 1);
        comptype = PlayerPrefs.GetInt(saveName + "_comptype");
        computerLevel = PlayerPrefs.GetInt(saveName + "_computerLevel");
        colour = PlayerPrefs.GetInt(saveName + "_colour");
        // The mode is derived from the saved flags: neither networked nor against the computer
        // means local two-player. Bluetooth is always off after a load.
        is2PlayerLocal = !networked && !computer;
        isBluetooth = false;
        // A saved game that already has a result counts as loaded to completion.
        gameLoadedToCompletion = game != 0;
        checkedAchievementsAfterGame = false;
        Pieces.LastMoveFromCX = PlayerPrefs.GetInt(saveName + "_lastMoveFromCX");
        Pieces.LastMoveFromCZ = PlayerPrefs.GetInt(saveName + "_lastMoveFromCZ");
        Pieces.LastMoveToCX = PlayerPrefs.GetInt(saveName + "_lastMoveToCX");
        Pieces.LastMoveToCZ = PlayerPrefs.GetInt(saveName + "_lastMoveToCZ");

        i = 0;
        for (; i < lastMoves.Length; i++)
        {
            lastMoves[i].pieceID = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_pieceID");
            lastMoves[i].cx = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_cx");
            lastMoves[i].cz = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_cz");
            lastMoves[i].killedPieceID = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_killedPieceID");
            lastMoves[i].lastMoveFromCX = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_lastMoveFromCX");
            lastMoves[i].lastMoveFromCZ = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_lastMoveFromCZ");
            lastMoves[i].lastMoveToCX = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_lastMoveToCX");
            lastMoves[i].lastMoveToCZ = PlayerPrefs.GetInt(saveName + "_lastMoves_" + i + "_lastMoveToCZ");
        }

        // After the loop i equals lastMoves.Length, so this reads lastMoves[1]: undo is offered
        // only when that record holds a piece.
        Menu.SetUndoButton(lastMoves[(i - 1)].pieceID != -1);
        promotionPending = (PlayerPrefs.GetInt(saveName + "_promotionPending") == 1);
        promotionPiece = PlayerPrefs.GetInt(saveName + "_promotionPiece");

        Pieces.EnPassant = (PlayerPrefs.GetInt(saveName + "_enPassant") == 1);
        Pieces.EnPassantCX = PlayerPrefs.GetInt(saveName + "_enPassantCX");
        Pieces.EnPassantCZ = PlayerPrefs.GetInt(saveName + "_enPassantCZ");
        Menu.ShowPromotion(promotionPending);
        Pieces.CastlingRookA8Moved = (PlayerPrefs.GetInt(saveName + "_castlingRookA8Moved") == 1);
        Pieces.CastlingRookH8Moved = (PlayerPrefs.GetInt(saveName + "_castlingRookH8Moved") == 1);
        Pieces.CastlingKingE8Moved = (PlayerPrefs.GetInt(saveName + "_castlingKingE8Moved") == 1);
		Pieces.CastlingRookA1Moved = (PlayerPrefs.GetInt(saveName + "_castlingRookA1Moved") == 1);
        Pieces.CastlingRookH1Moved = (PlayerPrefs.GetInt(saveName + "_castlingRookH1Moved") == 1);
        Pieces.CastlingKingE1Moved = (PlayerPrefs.GetInt(saveName + "_castlingKingE1Moved") == 1);
        chessTime = PlayerPrefs.GetInt(saveName + "_chessTime");
        whiteTime = PlayerPrefs.GetInt(saveName + "_whiteTime");
        blackTime = PlayerPrefs.GetInt(saveName + "_blackTime");

        fadeAttackHighlight = (PlayerPrefs.GetInt(saveName + "_fadeAttackHighlight") == 1);
        fadeInLastMoveSquares = (PlayerPrefs.GetInt(saveName + "_fadeInLastMoveSquares") == 1);

        i = 0;
        for (; i < pieces.Length; i++)
        {
            pieces[i].isEnabled = (PlayerPrefs.GetInt(saveName + "_piece" + i + "_isEnabled") == 1);
            pieces[i].flags = PlayerPrefs.GetInt(saveName + "_piece" + i + "_flags");
            pieces[i].x = PlayerPrefs.GetFloat(saveName + "_piece" + i + "_x");
            pieces[i].y = PlayerPrefs.GetFloat(saveName + "_piece" + i + "_y");
            pieces[i].z = PlayerPrefs.GetFloat(saveName + "_piece" + i + "_z");
            // Saved as floats and cast back, so a stored 5.0 becomes 5.
            pieces[i].cx = (int)(PlayerPrefs.GetFloat(saveName + "_piece" + i + "_cx"));
            pieces[i].cy = PlayerPrefs.GetFloat(saveName + "_piece" + i + "_cy");
            pieces[i].cz = (int)(PlayerPrefs.GetFloat(saveName + "_piece" + i + "_cz"));
            pieces[i].dir = PlayerPrefs.GetInt(saveName + "_piece" + i + "_dir");
            pieces[i].isKillingOnFinalMove = (PlayerPrefs.GetInt(saveName + "_piece" + i + "_isKillingOnFinalMove") == 1);
            pieces[i].isKillingPieceID = PlayerPrefs.GetInt(saveName + "_piece" + i + "_isKillingPieceID");
            // Clears FLAG_CYCLING if it was saved set; the XOR only runs when the bit is on, so it
            // always clears and never sets it.
            if ((pieces[i].flags & GenericObject.FLAG_CYCLING) != 0) pieces[i].flags = Misc.XOR(pieces[i].flags, GenericObject.FLAG_CYCLING);
        }

        // Passes 1 for a computer game and 2 otherwise, and 0 for a white player and 1 for black.
        if (!StartAfterLoad(computer ? 1 : 2, (colour == Config.PIECE_WTYPE) ? 0 : 1)) return false;
        SetCameraView();
        WriteTurn();

        // update the pieces body
        bool  keepPromoting = promotionPending;
        // The flag is held off while the piece bodies are rebuilt and restored afterwards, so
        // WriteTurn and the promotion menu still reflect the saved value.
        promotionPending = false;
        i = 0;
        for (; i < pieces.Length; i++)
        {
            // Any promoted body from before the load is destroyed and the original object and type
            // are put back, so every piece starts from its base form.
            if (pieces[i].typeBeforePromotion != 0) {
                GameObject.Destroy (pieces[i].go);
                pieces[i].go = pieces[i].goBeforePromotion;
                pieces[i].goBeforePromotion = null;
                pieces[i].type = pieces[i].typeBeforePromotion;
                pieces[i].typeBeforePromotion = 0;
            }
            // A piece saved halfway through a capture has its victim removed now.
            if (pieces[i].isKillingOnFinalMove) RemovePiece(pieces[i].isKillingPieceID);
            // The saved type may differ from the base type when the piece had been promoted.
            int savedType = PlayerPrefs.GetInt(saveName + "_piece" + i + "_type");
            // Dead pieces are kept off the board but still take on their saved type.
            if ((pieces[i].flags & GenericObject.FLAG_DEAD) != 0) {
                // A taken piece keeps its promoted kind too, for an undo that brings it back.
                if (pieces[i].type != savedType) Pieces.PromotePiece(pieces[i], savedType);
                RemovePiece(pieces[i].id);
            } else {
                EnableMeshRenderer(pieces[i].go, true);
                // Rebuilds the world position from the saved square: row cz sets x and column cx
                // sets z. cz = 8 gives -BOARD_X_OFFSET, and each lower row adds one MOVE_DISTANCE.
                float xpos = (-Config.BOARD_X_OFFSET) + ((boardWidth - pieces[i].cz) * Config.MOVE_DISTANCE);
                Vector3 v = pieces[i].go.renderer.transform.position;
                v.x = xpos;
                pieces[i].go.renderer.transform.position = v;
                v = pieces[i].go.renderer.transform.position;
                v.y = 0.0f;
                pieces[i].go.renderer.transform.position = v;
                float zpos = (-Config.BOARD_X_OFFSET) + ((boardWidth - pieces[i].cx) * Config.MOVE_DISTANCE);
                v = pieces[i].go.renderer.transform.position;
                v.z = zpos;
                pieces[i].go.renderer.transform.position = v;
                Vector3 scale = pieces[i].go.transform.localScale;
                scale.x = 1.0f;
                pieces[i].go.transform.localScale = scale;
                scale = pieces[i].go.transform.localScale;
                scale.y = 1.0f;
                pieces[i].go.transform.localScale = scale;
                scale = pieces[i].go.transform.localScale;
                scale.z = 1.0f;
                pieces[i].go.transform.localScale = scale;
                pieces[i].go.renderer.transform.rotation = pieces[i].originalRotation;
                // Re-promotes the piece so its body matches the saved type.
                if (pieces[i].type != savedType) Pieces.PromotePiece(pieces[i], savedType);
            }
        }
        // Restores the saved promotion flag now that the pieces are rebuilt.
        promotionPending = keepPromoting;

        // The engine is reset before the moves are replayed, so it ends in the same position as
        // the board.
        faile.faile_init ();

        // The XML is built alongside the replay: a fixed header, the move count, one MOVE element
        // per move, then the closing tags.
        networkedLoadGameXML =
        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
        "<SERVER>\n" +
        "<RESPONSE>\n" +
        "<WHITE></WHITE>\n" +
        "<OPPONENT_NAME></OPPONENT_NAME>\n" +
        "<OPPONENT_ONLINE></OPPONENT_ONLINE>\n" +
        "<OPPONENT_RATING></OPPONENT_RATING>\n";

        historyOfMoves.Clear ();
        int moveCount = PlayerPrefs.GetInt(saveName + "_moves", 0);
        networkedLoadGameXML += "<NUMBEROFMOVES>" + moveCount + "</NUMBEROFMOVES>\n" + 
        "<MOVES>\n";
        i = 0;
        for (; i < moveCount; i++)
        {
            Move mv = new Move();
            mv.type = PlayerPrefs.GetInt(saveName + "_move" + i + "_type");
            mv.fromX = PlayerPrefs.GetInt(saveName + "_move" + i + "_fx");
            mv.fromZ = PlayerPrefs.GetInt(saveName + "_move" + i + "_fz");
            mv.toX = PlayerPrefs.GetInt(saveName + "_move" + i + "_tx");
            mv.toZ = PlayerPrefs.GetInt(saveName + "_move" + i + "_tz");
            mv.promote = PlayerPrefs.GetInt(saveName + "_move" + i + "_promote");
            historyOfMoves.Add(mv);

            // Each saved move is played into faile in order, which rebuilds the engine's position
            // move by move.
            faile.manual_move(mv.fromX, mv.fromZ, mv.toX, mv.toZ, mv.promote, false, true);
            String move = faile.convert_move_coord_to_string(mv.fromX, mv.fromZ, mv.toX, mv.toZ, mv.promote, true);
            // Splits the move text after its first two characters. The second part takes two
            // characters for a four-character move and three otherwise, so e2e4 becomes e2,e4 and
            // e7e8q becomes e7,e8q.
            String moveWithComma = move.Substring (0, 2) + "," + move.Substring (2, (move.Length == 4 ? 2 : 3));
            networkedLoadGameXML += 
            "<MOVE>\n" +
            "<MOVENUMBER>" + (i + 1) + "</MOVENUMBER>\n" +
            "<MOVECOMMA>" + moveWithComma + "</MOVECOMMA>\n" +
            "<MOVENOCOMMA>" + move + "</MOVENOCOMMA>\n" +
            "</MOVE>\n";
        }
        networkedLoadGameXML += "</MOVES>\n" +
        "</RESPONSE>\n" +
        "</SERVER>";

        Log("Load game is finishing");
        PrintCollisionGrid(false);
        faile.display_board(0);
        DLog("movehistory:\n" + debugMoveHistory);
        Menu.ShowChat(false);
        ClearMoveDots(true);
        ClearAttackHighlight();
        PieceSelector.Select(null);
        SetLastMoveSquares();
        // The check indicator is set from the restored position after the replay, not from saved
        // data.
        Menu.instance.MenuInGameCheck.enabled = Pieces.InCheck();
        if (game == 0) Menu.ClearEndGame();
        // Moves the turn start back by the saved seconds; with Time.time at 100 and 12 seconds
        // saved, the turn counts as starting at 88.
        timeTurnStart = Time.time - PlayerPrefs.GetInt(saveName + "_timeUsedForThisTurn");

        return true;
    }

    /// <summary>
    /// Sets up the mode after a load: type 0 is networked, type 1 against the computer with
    /// pieceColour 0 for white, and type 2 local. It always returns true.
    /// </summary>
    public virtual bool StartAfterLoad (int gameType, int pieceColour)
    {
        // For type 0 only networked and colour are set; the other mode flags keep their values.
        if (gameType == 0)        {   
            networked = true;
            colour = (pieceColour != 0) ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
        }
        else if (gameType == 1)
        {
            networked = false;
            computer = true;
            comptype = (pieceColour != 0) ? Config.PIECE_WTYPE : Config.PIECE_BTYPE;
            colour = (pieceColour != 0) ? Config.PIECE_BTYPE : Config.PIECE_WTYPE;
            faile.faile_init ();
        }
        else if (gameType == 2) pieceColour = 0;
        // Every type ends by refreshing the turn text, and for type 2 this is the only step.
        WriteTurn();
        
        return true;
    }
    
    /// <summary>
    /// Debug setup: clears the grid, kills every piece, brings back the few TestingStalemate picks,
    /// then runs the usual load steps on them. It always returns false.
    /// </summary>
    public virtual bool LoadFake()
    {
        int i = 0;

        i = 0;
        // The grid starts empty, and LoadPiece marks the cells of the pieces brought back.
        for (; i < collisionGrid.Length; i++) collisionGrid[i] = 0;
        cycling = 0;
        turn = 0;
        game = 0;
        demo = false;
        colour = 0;
        fadeAttackHighlight = false;
        fadeInLastMoveSquares = false;
        i = 0;
        // Every piece starts dead, so only the pieces TestingStalemate revives stay on the board.
        for (; i < pieces.Length; i++)
        {
            pieces[i].isEnabled = false;
            pieces[i].flags = GenericObject.FLAG_DEAD;
        }

		// Places the test pieces before the board is rebuilt from the piece table.
		TestingStalemate ();
        int gameType = computer ? 1 : 2;
        int pieceColour = (colour == Config.PIECE_WTYPE) ? 0 : 1;
        if (!StartAfterLoad(gameType, pieceColour)) return false;
        WriteTurn();
        i = 0;
        // Each piece keeps its current type, so LoadPiece only undoes earlier promotions.
        for (; i < pieces.Length; i++) LoadPiece(i, pieces[i].type);
        return false;
    }

    /// <summary>
    /// Puts piece i back to its base object, then either removes it (if it is dead) or marks its
    /// grid cell, shows it and places it on its square, promoting it when newType differs.
    /// </summary>
    public virtual void LoadPiece (int i, int newType)
    {
        // A promoted body is destroyed and the original object and type restored before anything
        // else.
        if (pieces[i].typeBeforePromotion != 0) {
            GameObject.Destroy(pieces[i].go);
            pieces[i].go = pieces[i].goBeforePromotion;
            pieces[i].goBeforePromotion = null;
            pieces[i].type = pieces[i].typeBeforePromotion;
            pieces[i].typeBeforePromotion = 0;
        }
        // Dead pieces are removed, and their grid cell is not written.
        if ((pieces[i].flags & GenericObject.FLAG_DEAD) != 0) {
            RemovePiece(pieces[i].id);
        } else {
            // Live pieces mark their cell with Misc.COLOUR of their type, which is the only grid
            // update in the fake load.
            SetCollisionGridValue(Misc.COLOUR(pieces[i].type), pieces[i].cx, pieces[i].cz);
            EnableMeshRenderer(pieces[i].go, true);
            float xpos = (-Config.BOARD_X_OFFSET) + ((boardWidth - pieces[i].cz) * Config.MOVE_DISTANCE);
            Vector3 v = pieces[i].go.renderer.transform.position;
            v.x = xpos;
            pieces[i].go.renderer.transform.position = v;
            v = pieces[i].go.renderer.transform.position;
            v.y = 0.0f;
            pieces[i].go.renderer.transform.position = v;
            float zpos = (-Config.BOARD_X_OFFSET) + ((boardWidth - pieces[i].cx) * Config.MOVE_DISTANCE);
            v = pieces[i].go.renderer.transform.position;
            v.z = zpos;
            pieces[i].go.renderer.transform.position = v;
            Vector3 scale = pieces[i].go.transform.localScale;
            scale.x = 1.0f;
            pieces[i].go.transform.localScale = scale;
            scale = pieces[i].go.transform.localScale;
            scale.y = 1.0f;
            pieces[i].go.transform.localScale = scale;
            scale = pieces[i].go.transform.localScale;
            scale.z = 1.0f;
            pieces[i].go.transform.localScale = scale;
            pieces[i].go.renderer.transform.rotation = pieces[i].originalRotation;
            // Re-promotes to newType when it differs from the base type just restored.
            if (pieces[i].type != newType) Pieces.PromotePiece(pieces[i], newType);
        }
    }

    /// <summary>
    /// Only sets the record: enabled, no flags, on (x, z). The object is placed later by LoadPiece.
    /// </summary>
    public virtual void QuickFakeLoadPiece (int id, int x, int z)
    {
        pieces[id].flags = 0;
        pieces[id].isEnabled = true;
        pieces[id].cx = x;
        pieces[id].cz = z;
    }

    /// <summary>
    /// Debug position with black to move (turn 1). By the order AddPieces uses, the pieces are the
    /// black king (id 4) on (1, 1), a white rook (id 24) on (2, 8), the white queen (id 27) on (5,
    /// 2) and the white king (id 28) on (5, 8).
    /// </summary>
    public virtual void TestingStalemate ()
    {
        turn = 1;
        QuickFakeLoadPiece(4, 1, 1);
        QuickFakeLoadPiece(24, 2, 8);
        QuickFakeLoadPiece(27, 5, 2);
        QuickFakeLoadPiece(28, 5, 8);
    }

    /// <summary>
    /// Turns the camera to white's or black's side by testing the PIECE_WTYPE bit of colour, and
    /// picks the 3D or 2D view from the graphics mode.
    /// </summary>
    public virtual void SetCameraView()
    {
        if (Menu.GraphicsModeIs3D) Camera2PlayerRotate.instance.SetToView((colour & Config.PIECE_WTYPE) == 0 ? Camera2PlayerRotate.BLACK_3D_VIEW : Camera2PlayerRotate.WHITE_3D_VIEW);
        else Camera2PlayerRotate.instance.SetToView((colour & Config.PIECE_WTYPE) == 0 ? Camera2PlayerRotate.BLACK_2D_VIEW : Camera2PlayerRotate.WHITE_2D_VIEW);
    }
    
	/// <summary>
	/// Writes to the Unity console only, and only when Config.GAME_DEBUG is 1.
	/// </summary>
	public static void DLog (System.Object message)
	{
		if (Config.GAME_DEBUG == 1) Debug.Log(message);
	}
	
	/// <summary>
	/// Like DLog, but also sends the message to MessageDisplayer.
	/// </summary>
	public static void Log (System.Object message)
	{
        if (Config.GAME_DEBUG == 1)
        {
            Debug.Log(message);
            MessageDisplayer.Log(message);
        }
	}

    /// <summary>
    /// Gated by its own switch, Config.GAME_DEBUG_AI, so AI logging can be turned on by itself.
    /// </summary>
    public static void LogAI (System.Object message)
    {
        if (Config.GAME_DEBUG_AI == 1)
        {
            Debug.Log(message);
            MessageDisplayer.Log(message);
        }
    }

    /// <summary>
    /// Maps a sound id to its object. Effects come from GOLookup, so Init must have run; music is
    /// looked up with GameObject.Find on each call. An id not listed returns null.
    /// </summary>
    public static GameObject GetSound (int sound)
    {
		GameObject go = null;
        if (sound == Config.SOUND_SELECT) go = (GameObject)Board.GOLookup["SoundSelect"];
        else if (sound == Config.SOUND_MOVE) go = (GameObject)Board.GOLookup["SoundMove"];
        else if (sound == Config.SOUND_BACK) go = (GameObject)Board.GOLookup["SoundBack"];
        else if (sound == Config.SOUND_DEATH) go = (GameObject)Board.GOLookup["SoundDeath"];
        else if (sound == Config.SOUND_ATTACK) go = (GameObject)Board.GOLookup["SoundAttack"];
        else if (sound == Config.SOUND_RANDOM1) go = (GameObject)Board.GOLookup["SoundRandom1"];
        else if (sound == Config.SOUND_FORWARD) go = (GameObject)Board.GOLookup["SoundForward"];
        else if (sound == Config.SOUND_TADA) go = (GameObject)Board.GOLookup["SoundTada"];
        else if (sound == Config.MUSIC_CONTINUE) go = GameObject.Find("MusicContinue");
        else if (sound == Config.MUSIC_OPTIONS) go = GameObject.Find("MusicOptions");
        else if (sound == Config.MUSIC_GOTH) go = GameObject.Find("MusicGoth");
        else if (sound == Config.MUSIC_MEAN) go = GameObject.Find("MusicMean");
        else if (sound == Config.MUSIC_STORY) go = GameObject.Find("MusicStory");
        return go;
    }

    /// <summary>
    /// Plays a sound and returns the object that plays it. It returns null when sound is off or the
    /// id is unknown.
    /// </summary>
    public static GameObject PlaySound (int sound)
    {
		// With sound off, nothing is looked up or cleaned up.
		if (!Menu.soundOn) return null;
		GameObject go = GetSound(sound);
        if (go != null)
        {
            // Clears up to 10 finished copies of the move sound per call, stopping early once no
            // copy is found.
            for (int i = 0; i < 10; i++)
            {
                GameObject copy = GameObject.Find("SoundMove(Clone)");
                if (copy == null) break;
                // Destroy takes effect at the frame's end: the copy is renamed so that Find moves on.
                if (!copy.audio.isPlaying) { copy.name = string.Empty; GameObject.Destroy(copy); }
            }
            // If the move sound is still playing, a copy plays the new one, so quick moves overlap
            // instead of cutting each other off.
            if (sound == Config.SOUND_MOVE && go.audio.isPlaying) go = Pieces.CopyObject(go);
            go.audio.Play();
        }
        return go;
    }
    
    /// <summary>
    /// Turns off looping and stops the sound; an unknown id does nothing.
    /// </summary>
    public static void StopSound (int sound)
    {
        GameObject go = GetSound(sound);
        if (go != null)
        {
            // Looping is turned off first, so a looping track does not start again.
            go.audio.loop = false;
            go.audio.Stop();
        }
    }
    
    /// <summary>
    /// The random sound waits between RandomSoundLimit and RandomSoundLimit + RandomSoundRange
    /// seconds, that is from 5 to 45 seconds.
    /// </summary>
    private static float RandomSoundLimit = 5;
    private static float RandomSoundRange = 40;
    /// <summary>
    /// The first wait is drawn once, when the class is initialised.
    /// </summary>
    private static float RandomSoundInterval = RandomSoundLimit + UnityEngine.Random.value * RandomSoundRange;
    /// <summary>
    /// Counts down the wait on each call and plays the random sound when it runs out. It needs a
    /// menu instance, and the count stops while the game is paused.
    /// </summary>
    public static void PlayRandomSound ()
    {
        if (Menu.instance && !Menu.instance.gamePaused)
        {
            // Subtracts the frame time, so the wait is measured in seconds whatever the frame
            // rate.
            RandomSoundInterval -= Time.deltaTime;
            if (RandomSoundInterval <= 0)
            {
                // A new random wait is drawn each time before the sound is played.
                RandomSoundInterval = RandomSoundLimit + UnityEngine.Random.value * RandomSoundRange;
                PlaySound(Config.SOUND_RANDOM1);
            }
        }
    }



}
