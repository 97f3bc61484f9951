/*
 * Drives the whole game through the host's Game and Player calls: each test starts with
 * Game.Start, taps pieces and squares by name, runs frames until slides, captures and any computer
 * reply have ended, then checks Board.BoardMain's pieces, collision grid, move history and the GUI
 * textures shown. P finds a piece by name; Play turns "PawnE2 E4" strings into two taps followed
 * by Settle; At and Dead check a piece's square, world position and grid value, or its dead state.
 * Expected histories name the computer's exact replies, so the tests rely on its search answering
 * the same way each run. Every test ends by asserting Player.Errors is empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Moves played from the start program, then the rules they rest on.</summary>
public class BoardTests
{
	/// <summary>
	/// A getter, so it is read again on each use and follows Board.BoardMain after a load or
	/// restart.
	/// </summary>
	static Board B => Board.BoardMain;
	/// <summary>
	/// Names are starting squares and stay with the piece after it moves or promotes (PawnH2 is
	/// still PawnH2 as a knight); First throws if no piece has the name.
	/// </summary>
	static Piece P(string name) => B.pieces.First(p => p.pname == name);

	/// <summary>
	/// A game against the computer, which answers each of white's moves during Settle.
	/// </summary>
	static void OnePlayer()
	{
		Game.Start();
		Game.Press("main/1player");
	}

	/// <summary>
	/// Both sides are played by taps on the same board, so Play lists white's and black's moves in
	/// turn.
	/// </summary>
	static void TwoPlayer()
	{
		Game.Start();
		Game.Press("main/2player");
		Game.Press("main/2playerlocal");
	}

	/// <summary>Frames run until the move, any capture and (against the computer) its reply have ended.</summary>
	static void Settle()
	{
		// Stops after 1200 frames or once the game has ended (game not 0). The last clause is true
		// while the computer is to move: with the human on white and turn 1, (false) != (true)
		// keeps frames running.
		for (int i = 0; i < 1200 && B.game == 0 && (B.cycling != 0 || faile.Thinking || faile.StartThinking || faile.SearchRootOn
			|| B.computer && (B.turn == 0) != (B.colour == Config.PIECE_WTYPE)); i++) Game.Run("frames 1");
	}

	/// <summary>White's h-pawn takes its way to h8, where it waits for the choice.</summary>
	static readonly string[] ToPromotion = { "PawnH2 H4", "PawnG7 G5", "PawnH2 G5", "BishopF8 G7", "PawnH2 G6", "KnightG8 F6", "PawnH2 H7", "RookH8 G8", "PawnH2 H8" };

	/// <summary>Each move "PawnE2 E4": tap the piece, tap the square.</summary>
	static void Play(params string[] moves)
	{
		// Each move settles before the next, so in one-player games the listed moves are all
		// white's and black's replies fall in between.
		foreach (var m in moves)
		{
			var a = m.Split(' ');
			// The first tap selects the named piece, the second its target square.
			Game.Run("tap " + a[0], "tap Square" + a[1]);
			Settle();
		}
	}

	/// <summary>Taps the centre of one of MainLoop's tap rectangles (bottom-left origin, as the mouse).</summary>

	static string Hist() => string.Join(" ", B.historyOfMoves.Cast<Move>().Select(m => faile.convert_move_coord_to_string(m.fromX, m.fromZ, m.toX, m.toZ, m.promote, false)));

	/// <summary>Asserts the piece stands on the square, on the board and in the world (rank along world x, file along world z).</summary>
	static void At(string piece, string sq)
	{
		Piece p = P(piece);
		// Letter to cx 1..8 from A, rank to cz = 9 - rank: E4 gives cx 5, cz 5; rank 8 is cz 1.
		int cx = sq[0] - 'A' + 1, cz = 9 - (sq[1] - '0');
		Assert.True(p.isEnabled, piece + " is dead");
		Assert.Equal((cx, cz), (p.cx, p.cz));
		Vector3 v = p.go.transform.position;
		// Each square is 2.3 units, index 1 at 8.05: for E4, x = 8.05 - 4 * 2.3 = -1.15 and z the
		// same; y near zero means the piece has landed.
		Assert.True(Math.Abs(v.x - (8.05f - (cz - 1) * 2.3f)) < 0.05f && Math.Abs(v.z - (8.05f - (cx - 1) * 2.3f)) < 0.05f && Math.Abs(v.y) < 0.01f, piece + " at " + v);
		// The collision grid holds the colour of the piece standing on each square.
		Assert.Equal(Misc.COLOUR(p.type), B.GetCollisionGridValue(cx, cz));
	}

	static void Dead(string piece)
	{
		Piece p = P(piece);
		// A dead piece is off the board, flagged dead, hidden and dropped below y = -4.
		Assert.False(p.isEnabled);
		Assert.NotEqual(0, p.flags & GenericObject.FLAG_DEAD);
		Assert.False(p.go.renderer.enabled);
		Assert.True(p.go.transform.position.y < -4);
	}

	[Fact]
	public void SelectingAPieceRaisesItsMoveDots()
	{
		OnePlayer();
		Game.Run("tap PawnE2", "wait 1");
		Assert.NotEqual(0, P("PawnE2").flags & GenericObject.FLAG_SELECTED);
		Assert.True(Game.Shows("GUI Texture - P - Pawn"));
		// Sorted by x, so e3 comes first and e4 second.
		var dots = Board.MoveDotGOs.Where(g => g.renderer.enabled).Select(g => g.transform.position).OrderBy(v => v.x).ToArray();
		Assert.Equal(2, dots.Length);
		Assert.All(dots, v => Assert.Equal(Config.FADE_MOVE_DOTS_HIGH, v.y, 3));
		// By At's formula, e3 (cz 6) is 8.05 - 5 * 2.3 = -3.45 and e4 (cz 5) is -1.15; the dots
		// sit on the e-file at z -1.15.
		Assert.Equal(new[] { -3.45f, -1.15f }, dots.Select(v => (float)Math.Round(v.x, 2)));
		Assert.All(dots, v => Assert.Equal(-1.15f, v.z, 2));
		// Tapping another own piece moves the selection; the knight also has two squares, so two
		// dots stay lit.
		Game.Run("tap KnightG1", "wait 1");
		Assert.Equal(0, P("PawnE2").flags & GenericObject.FLAG_SELECTED);
		Assert.Equal(2, Board.MoveDotGOs.Count(g => g.renderer.enabled));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AMoveSlidesToItsSquareAndTheComputerAnswers()
	{
		OnePlayer();
		Game.Run("tap PawnE2", "tap SquareE4", "frames 12");
		float x = P("PawnE2").go.transform.position.x;
		// E2 lies at x = -5.75 and E4 at -1.15, so a value strictly inside -5.7..-1.2 means the
		// pawn is mid-slide after 12 frames.
		Assert.True(x > -5.7f && x < -1.2f, "half way: " + x);
		// The turn passes to black as the slide starts, not when it ends.
		Assert.Equal(1, B.turn);
		Settle();
		At("PawnE2", "E4");
		At("KnightB8", "C6");
		Assert.Equal("e2e4 b8c6", Hist());
		Assert.Equal(0, B.turn);
		Assert.True(Game.Shows("GUI Texture - Move Indicator You"));
		Assert.True(Time.time - B.timeTurnStart < 1, "the turn clock starts again");
		Assert.Equal(0, B.pieces.Count(p => (p.flags & GenericObject.FLAG_CYCLING) != 0));
		// A knight's two steps: the second starts in the same direction, without the step's height marker.
		Game.Run("tap KnightG1", "tap SquareF3");
		Piece n = P("KnightG1");
		int dir = n.dir;
		while (n.nmoves == 2) Game.Run("frames 1");
		Assert.Equal(dir, n.dir);
		Settle();
		At("KnightG1", "F3");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ACaptureKillsTheTakenPiece()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnD7 D5", "PawnE2 D5");
		At("PawnE2", "D5");
		Dead("PawnD7");
		// lastMoves[1] records the id of the piece taken in the latest move.
		Assert.Equal(P("PawnD7").id, B.lastMoves[1].killedPieceID);
		Assert.False(P("PawnE2").isKillingOnFinalMove);
		Assert.True(Game.Shows("GUI Texture - Move Indicator Black"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CastlingMovesTheRookToo()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnE7 E5", "KnightG1 F3", "KnightB8 C6", "BishopF1 C4", "KnightG8 F6", "KingE1 G1");
		At("KingE1", "G1");
		At("RookH1", "F1");
		// (8, 8) is h1, empty once the rook has gone to f1.
		Assert.Equal(0, B.GetCollisionGridValue(8, 8));
		Assert.Equal("e2e4 e7e5 g1f3 b8c6 f1c4 g8f6 e1g1", Hist());
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void EnPassantTakesThePawnBeside()
	{
		OnePlayer();
		// PawnF2 moves twice, to f4 and then f5; the engine's replies fall in between.
		Play("PawnB2 B4", "PawnF2 F4", "PawnE2 E4", "PawnC2 C3", "PawnA2 A3", "PawnF2 F5");
		Assert.EndsWith("e7e5", Hist());
		// En passant: the pawn on f5 takes toward e6 beside the black pawn that just
		// double-stepped to e5.
		Play("PawnF2 E6");
		Assert.EndsWith("f5e6 d7e6", Hist());
		Dead("PawnE7");
		Dead("PawnF2");
		At("PawnD7", "E6");
		// (5, 4) is e5: the taken pawn's square is cleared although the capturing pawn landed on
		// e6.
		Assert.Equal(0, B.GetCollisionGridValue(5, 4));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void PromotionOffersTheChoiceAndGivesThePieceTapped()
	{
		TwoPlayer();
		Play(ToPromotion);
		Assert.True(B.promotionPending);
		foreach (var s in "BG Title Rook Knight Bishop Queen".Split(' ')) Assert.True(Game.Shows("GUI Texture - Promo - " + s), s);
		// While the choice is open white is still to move.
		Assert.Equal(0, B.turn);
		// Taps on black's pieces are ignored while the choice is open: the history still holds
		// nine moves.
		Game.Run("tap PawnA7", "tap SquareA6", "wait 1");
		Assert.Equal(9, B.historyOfMoves.length);
		Game.Tap(MainLoop.PromoKnightRect);
		Settle();
		Assert.False(B.promotionPending);
		Assert.False(Game.Shows("GUI Texture - Promo - Queen"));
		Piece p = P("PawnH2");
		Assert.Equal(Config.PIECE_WKNIGHT, p.type);
		Assert.EndsWith("h7h8n", Hist());
		Assert.Equal(1, B.turn);
		Assert.True(p.go.renderer.enabled);
		// Promotion swaps in a new model; the pawn's own model is kept but hidden.
		Assert.False(p.goBeforePromotion.renderer.enabled);
		At("PawnH2", "H8");
		// The engine has a knight on h8: it may go to g6 now.
		Play("PawnA7 A6", "PawnH2 G6");
		At("PawnH2", "G6");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void TheComputerPromotesWithoutAsking()
	{
		OnePlayer();
		// Only knight moves for white; a black pawn runs down to take the rook on a1 and becomes a
		// queen without the promotion panel.
		Play("KnightG1 H3", "KnightB1 A3", "KnightB1 B1", "KnightB1 C3", "KnightG1 G1", "KnightG1 F3", "KnightG1 E5");
		Assert.EndsWith("c3b2 f3e5 b2a1q", Hist());
		Assert.False(B.promotionPending);
		Assert.False(Game.Shows("GUI Texture - Promo - Queen"));
		Assert.Equal(Config.PIECE_BQUEEN, P("PawnD7").type);
		At("PawnD7", "A1");
		Dead("RookA1");
		Assert.Equal(0, B.turn);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CheckShowsTheCheckSign()
	{
		OnePlayer();
		Play("PawnE2 E4", "PawnF2 F3", "KingE1 F2", "KingE1 E3");
		Assert.EndsWith("d5d4", Hist());
		Assert.True(Game.Shows("GUIT - Check"));
		// With the king in check this pawn move is not played, so the history still ends with
		// black's checking move.
		Play("PawnA2 A3");
		Assert.EndsWith("d5d4", Hist());
		Play("KingE1 F4");
		Assert.EndsWith("e3f4 d8d6", Hist());
		Assert.True(Game.Shows("GUIT - Check"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void MateEndsTheGameAndContinueGoesToTheMenu()
	{
		TwoPlayer();
		Play("PawnF2 F3", "PawnE7 E5", "PawnG2 G4", "QueenD8 H4");
		Game.Run("wait 1");
		// Game code 1 is a black win.
		Assert.Equal(1, B.game);
		Assert.True(Game.Shows("GUI Texture - Win Black"));
		Assert.True(Game.Shows("GUI Texture - Click to Continue"));
		Assert.False(Game.Shows("GUIT - Undo"));
		// Continue returns to the main menu; the in-game options are gone.
		Game.Tap(MainLoop.ContinueRect);
		Assert.NotNull(Game.Control("main/1player"));
		Assert.Null(Game.Control("options/loadsave"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void UndoTakesBackTheMoveAndTheComputersReply()
	{
		OnePlayer();
		Play("PawnE2 E4", "PawnD2 D4", "KnightG1 F3");
		Assert.Equal("e2e4 b8c6 d2d4 d7d5 g1f3 d5e4", Hist());
		// One tap in a one-player game takes back both the player's move and the computer's reply.
		Game.Tap(MainLoop.UndoButtonRect);
		Assert.Equal("e2e4 b8c6 d2d4 d7d5", Hist());
		At("KnightG1", "G1");
		At("PawnD7", "D5");
		At("PawnE2", "E4");
		Assert.Equal(0, B.turn);
		// The engine took both back too: the same move brings the same reply.
		Play("KnightG1 F3");
		Assert.Equal("e2e4 b8c6 d2d4 d7d5 g1f3 d5e4", Hist());
		Dead("PawnE2");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ASavedGameLoadsBackFromItsSlot()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnD7 D5", "PawnE2 D5");
		// A 10 x 10 tap 30 units in from the top-right corner, as y counts from the bottom, opens
		// the options with the load/save entry.
		Game.Tap(new Rect(Screen.width - 30, Screen.height - 30, 10, 10));
		Game.Press("options/loadsave");
		Game.Press("load_save/slot1");
		Game.Press("load_save/BOTTOM_SAVE");
		Assert.NotNull(Game.Control("Game saved to slot 1."));
		Game.Press("main/UNDO");
		Game.Press("main/UNDO");
		Play("PawnC7 C5");
		At("PawnC7", "C5");
		Game.Tap(new Rect(Screen.width - 30, Screen.height - 30, 10, 10));
		Game.Press("options/loadsave");
		Game.Press("load_save/slot1_r");
		Game.Press("load_save/BOTTOM_LOAD");
		Game.Run("wait 1");
		Assert.Null(Game.Control("load_save/BOTTOM_LOAD"));
		// The load brings back the saved position, history and black's turn, not the moves played
		// after saving.
		At("PawnC7", "C7");
		At("PawnE2", "D5");
		Dead("PawnD7");
		Assert.Equal("e2e4 d7d5 e4d5", Hist());
		Assert.Equal(1, B.turn);
		// Black's double step lets the pawn on d5 take on c6 en passant, so the loaded game keeps
		// that right.
		Play("PawnC7 C5", "PawnE2 C6");
		Dead("PawnC7");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void AnUnfinishedGameComesBackAfterQuit()
	{
		OnePlayer();
		Play("PawnE2 E4");
		Player.Quit();
		// The game resumes straight away without the main menu, against the computer as before.
		Game.Restart();
		Assert.Null(Game.Control("main/1player"));
		Assert.True(B.computer);
		Assert.Equal("e2e4 b8c6", Hist());
		At("PawnE2", "E4");
		At("KnightB8", "C6");
		Play("PawnD2 D4");
		Assert.Equal(4, B.historyOfMoves.length);
		Assert.Empty(Player.Errors);
	}

	/// <summary>
	/// Uses At's square conversion and returns whether the move is allowed; with engine true the
	/// engine is asked as well, which refuses black moves out of turn and castling after the king
	/// has moved.
	/// </summary>
	static bool Can(string piece, string sq, bool engine = false) => Pieces.MovePiece(P(piece), sq[0] - 'A' + 1, 9 - (sq[1] - '0'), true, null, engine);

	[Fact]
	public void EachKindMovesByItsOwnRules()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnE7 E5", "KnightG1 F3", "PawnD7 D5");
		var rules = new (string, string, bool)[] {
			("PawnE2", "D5", true), ("PawnE2", "E5", false), ("PawnE2", "F5", false), ("PawnE2", "E3", false), ("PawnE2", "D4", false),
			("PawnA2", "A3", true), ("PawnA2", "A4", true), ("PawnA2", "A5", false), ("PawnA2", "B3", false),
			("PawnF2", "F3", false), ("PawnF2", "F4", false),
			("PawnD7", "D4", true), ("PawnD7", "E4", true), ("PawnD7", "D6", false), ("PawnD7", "C4", false), ("PawnD7", "D3", false),
			("KnightG1", "E5", true), ("KnightG1", "G5", true), ("KnightG1", "G1", true), ("KnightG1", "E1", false), ("KnightG1", "D2", false), ("KnightG1", "F5", false),
			("KnightB1", "C3", true), ("KnightB1", "A3", true), ("KnightB1", "B3", false),
			("BishopF1", "A6", true), ("BishopF1", "E2", true), ("BishopF1", "H3", false), ("BishopF1", "F3", false), ("BishopC1", "D2", false), ("BishopC1", "E3", false),
			("RookH1", "G1", true), ("RookH1", "F1", false), ("RookH1", "H3", false),
			("QueenD1", "E2", true), ("QueenD1", "H5", false), ("QueenD1", "D3", false), ("QueenD1", "C2", false), ("QueenD1", "E3", false),
			("KingE1", "E2", true), ("KingE1", "F1", false), ("KingE1", "G1", false), ("KingE1", "E3", false), ("KingE1", "D1", false),
		};
		foreach (var (piece, sq, ok) in rules) Assert.True(Can(piece, sq) == ok, piece + " to " + sq);
		Assert.True(Can("PawnE2", "D5"));
		// A capture check records the id of the piece it would take; a move without one leaves -1.
		Assert.Equal(P("PawnD7").id, Pieces.WillEncounterEnemyPieceOnMove);
		Assert.False(Can("PawnE2", "E5"));
		Assert.Equal(-1, Pieces.WillEncounterEnemyPieceOnMove);
		// The engine has the last word: black may not move now, and a king that has moved may not castle.
		Assert.True(Can("PawnD7", "D4") && !Can("PawnD7", "D4", true));
		Assert.True(Can("KingE1", "E2", true));
		// The king steps to f1 and back, losing its castling right in the engine.
		Play("BishopF1 E2", "PawnA7 A6", "KingE1 F1", "PawnA7 A5", "KingE1 E1", "PawnA7 A4");
		Assert.EndsWith("f1e2 a7a6 e1f1 a6a5 f1e1 a5a4", Hist());
		Assert.True(Can("KingE1", "G1") && !Can("KingE1", "G1", true));
		// The engine refuses the castling, so the tap leaves king and rook where they were.
		Play("KingE1 G1");
		At("KingE1", "E1");
		At("RookH1", "H1");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ALongCaptureIsBookedOnTheSquaresAndInTheHistory()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnE7 E5", "QueenD1 H5", "KnightB8 C6");
		Game.Run("tap QueenD1", "wait 1");
		// The queen on h5 can take on e5, f7 and h7.
		Assert.Equal(3, Enumerable.Range(1, 8).Count(i => GameObject.Find("AttackDot" + i).renderer.enabled));
		// Twenty frames in, the queen is still travelling: the attack marker shows and the pawn on
		// e5 is not yet dead.
		Game.Run("tap SquareE5", "frames 20");
		Assert.True(GameObject.Find("SelectedAttack").renderer.enabled);
		Assert.True(P("PawnE7").isEnabled);
		Settle();
		At("QueenD1", "E5");
		Dead("PawnE7");
		Assert.Equal((P("QueenD1").id, P("PawnE7").id), (B.lastMoves[1].pieceID, B.lastMoves[1].killedPieceID));
		// (8, 4) is h5, left by the queen.
		Assert.Equal(0, B.GetCollisionGridValue(8, 4));
		Assert.True(Game.Shows("GUIT - Check"));
		Assert.Equal(0, Enumerable.Range(1, 8).Count(i => GameObject.Find("AttackDot" + i).renderer.enabled));
		// The knight takes the queen back: the first killer dies in its turn.
		Play("KnightB8 E5");
		Dead("QueenD1");
		At("KnightB8", "E5");
		// 32 pieces less the e7 pawn and the queen.
		Assert.Equal(30, B.pieces.Count(p => p.isEnabled));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void UndoPutsBackACaptureAndACastling()
	{
		TwoPlayer();
		Play("PawnE2 E4", "PawnD7 D5", "PawnE2 D5");
		// In a two-player game one undo takes back a single move and revives the taken pawn.
		Game.Tap(MainLoop.UndoButtonRect);
		At("PawnE2", "E4");
		At("PawnD7", "D5");
		Assert.True(P("PawnD7").go.renderer.enabled);
		Assert.Equal(0, B.turn);
		Assert.Equal("e2e4 d7d5", Hist());
		Play("KnightG1 F3", "PawnE7 E6", "BishopF1 C4", "KnightG8 F6", "KingE1 G1");
		Game.Tap(MainLoop.UndoButtonRect);
		At("KingE1", "E1");
		At("RookH1", "H1");
		// f1 and g1 are both empty again.
		Assert.Equal(0, B.GetCollisionGridValue(6, 8) | B.GetCollisionGridValue(7, 8));
		Assert.Equal(0, B.turn);
		// The engine took it back too: white may still castle, and does.
		Assert.True(Can("KingE1", "G1", true));
		Play("KingE1 G1");
		At("RookH1", "F1");
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void SaveAndLoadRoundTrip()
	{
		TwoPlayer();
		Play(ToPromotion);
		Game.Tap(MainLoop.PromoKnightRect);
		Settle();
		Play("PawnE7 E5");
		// Loading a slot that was never saved returns false.
		Assert.False(Board.LoadGameExists("T"));
		Assert.False(B.Load("T"));
		B.Save("T");
		Assert.Equal(0, B.cycling);
		var before = B.pieces.Select(p => (p.isEnabled, p.type, p.cx, p.cz, p.go.renderer.enabled)).ToArray();
		string hist = Hist();
		// Starting a one-player game first shows that the load replaces mode and board.
		Board.LoadGame(Config.GI_GAME_ONEPLAYER, 0);
		Assert.True(B.Load("T"));
		Assert.Equal(before, B.pieces.Select(p => (p.isEnabled, p.type, p.cx, p.cz, p.go.renderer.enabled)));
		foreach (var p in B.pieces.Where(p => p.isEnabled)) At(p.pname, "" + (char)('A' + p.cx - 1) + (9 - p.cz));
		Assert.Equal(hist, Hist());
		Assert.True(B.is2PlayerLocal && !B.computer);
		Assert.Equal(0, B.turn);
		// Black's last move was a double step, and en passant still applies after the load.
		Assert.True(Pieces.EnPassant);
		Assert.False(P("PawnH2").goBeforePromotion.renderer.enabled);
		// The engine replayed the moves: the knight on h8 may go to g6, the pawn on h7 is gone.
		Assert.True(Can("PawnH2", "G6", true));
		// Saved while the rook takes the knight: the board stays busy; an undo after the load brings the knight back.
		Play("PawnA2 A3");
		// The rook, moved to g8 earlier, takes the knight on h8; after two frames the capture is
		// still under way.
		Game.Run("tap RookH8", "tap SquareH8", "frames 2");
		B.Save("T");
		Assert.NotEqual(0, B.cycling & GenericObject.FLAG_CYCLING);
		Board.LoadGame(Config.GI_GAME_ONEPLAYER, 0);
		Assert.True(B.Load("T"));
		Dead("PawnH2");
		Game.Tap(MainLoop.UndoButtonRect);
		Assert.Equal(Config.PIECE_WKNIGHT, P("PawnH2").type);
		At("PawnH2", "H8");
		Assert.True(Board.DeleteSavedGame("T"));
		Assert.False(Board.LoadGameExists("T"));
		Assert.Empty(Player.Errors);
	}
}
