/*
 * Plays the engine both through taps on the board and directly through faile.manual_move. Try
 * turns a four-character move such as e2e4 into from/to coordinates and calls manual_move, either
 * only testing it or playing it; Play restarts the engine with faile_init and plays a line,
 * asserting each move. Tap works through the screen and runs frames until board and engine are
 * idle, counting frames spent thinking in the shared thinking field.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The chess engine faile: the computer's answer, the difficulty slider, undo, promotion and the end of
/// the game on the board, then the rules its callers rest on through faile's own members.
/// </summary>
public class EngineTests
{
	/// <summary>
	/// Static and kept across tests, so the slider test sets it to zero before counting.
	/// </summary>
	static int thinking;

	/// <summary>
	/// The last argument is true only when a promotion piece is given.
	/// </summary>
	static bool Try(string m, bool testOnly, int promote = 0) => faile.manual_move(faile.ConvertChessNotationToCoordinateX(m, true), faile.ConvertChessNotationToCoordinateZ(m, true), faile.ConvertChessNotationToCoordinateX(m, false), faile.ConvertChessNotationToCoordinateZ(m, false), promote, testOnly, promote != 0);
	static bool Legal(string m) => Try(m, true);

	static void Play(string moves)
	{
		// Each call starts from the opening position, so successive Play lines in one test are
		// independent.
		faile.faile_init();
		foreach (var m in moves.Split(' ')) Assert.True(Try(m, false), m);
	}

	/// <summary>Taps each move's squares on the board and runs frames until it is played and examined.</summary>
	static void Tap(string moves)
	{
		foreach (var m in moves.Split(' '))
		{
			Game.Run("tap Square" + m.Substring(0, 2).ToUpper(), "tap Square" + m.Substring(2, 2).ToUpper());
			// Runs at least two and at most 600 frames, longer while pieces cycle, the engine
			// searches or the computer still has a move to make.
			for (int f = 0; f < 600 && (f < 2 || Board.BoardMain.cycling != 0 || faile.SearchRootOn || faile.Thinking || (Board.BoardMain.computer && Board.BoardMain.turn != 0 && Board.BoardMain.game == 0)); f++)
			{
				Game.Run("frames 1");
				if (faile.Thinking) thinking++;
			}
		}
	}

	/// <summary>A one-player game with the difficulty slider tapped at its left or right end.</summary>
	static void OnePlayerAt(bool top)
	{
		Game.Start();
		Game.Press("main/options");
		Game.Press("options/difficulty");
		var s = Player.Drawn.First(c => c.Kind == "Slider").Rect;
		// Taps one pixel inside the slider's left or right end at mid height; invariant formatting
		// keeps the decimal point a dot.
		Game.Run(FormattableString.Invariant($"tap {(top ? s.x + s.width - 1 : s.x + 1)} {s.y + s.height / 2}"));
		Assert.True(top ? Menu.aiLevel > 0.99f : Menu.aiLevel < 0.01f);
		Game.Press("main/UNDO");
		Game.Press("main/UNDO");
		Game.Press("main/1player");
	}

	/// <summary>
	/// Uses BoardTests' squares: (6, 3) is f6, (4, 4) is d5, (6, 8) is f1.
	/// </summary>
	static string At(int cx, int cz) => Board.BoardMain.pieces[Board.BoardMain.FindPiece(cx, cz)].pname;

	[Fact]
	public void TheDifficultySliderDeepensTheSearch()
	{
		OnePlayerAt(false);
		Tap("e2e4 d2d4");
		// At the lowest setting black answers with the knight to f6; at the highest with the pawn
		// to d5.
		Assert.Equal("KnightG8", At(6, 3));
		OnePlayerAt(true);
		thinking = 0;
		Tap("e2e4 d2d4");
		Assert.Equal("PawnD7", At(4, 4));
		// Deeper, it takes e4, then f3, g2 and the rook on f1 with a pawn that becomes a queen, over frames.
		Tap("g1f3 f1d3 e1g1 c2c4");
		Assert.Equal(Config.PIECE_QUEEN | Config.PIECE_BTYPE, Board.BoardMain.pieces[Board.BoardMain.FindPiece(6, 8)].type);
		// With the black queen on f1, a2a3 is refused and the king may take it.
		Assert.False(Legal("a2a3"));
		Assert.True(Legal("g1f1"));
		Assert.True(thinking > 0);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void APromotedPawnMovesAsThePieceChosen()
	{
		Game.Start();
		Game.Press("main/2player");
		Game.Press("main/2playerlocal");
		Tap("a2a4 b7b5 a4b5 a7a6 b5a6 c8b7 a6b7 b8c6 b7a8");
		Assert.True(Board.BoardMain.promotionPending);
		Game.Tap(MainLoop.PromoKnightRect);
		Tap("e7e6 a8b6");
		Piece n = Board.BoardMain.pieces[Board.BoardMain.FindPiece(2, 3)];
		Assert.Equal(Config.PIECE_KNIGHT | Config.PIECE_WTYPE, n.type);
		// Index 8 is the ninth move, b7a8, which records the knight.
		Assert.Equal(Config.PIECE_KNIGHT, ((Move)Board.BoardMain.historyOfMoves[8]).promote);
		Assert.Empty(Player.Errors);
	}

	[Theory]
	[InlineData("f2f3 e7e5 g2g4 d8h4", 1, "Win Black")]
	[InlineData("e2e4 e7e5 f1c4 b8c6 d1h5 g8f6 h5f7", 2, "Win White")]
	[InlineData("e2e3 a7a5 d1h5 a8a6 h5a5 h7h5 h2h4 a6h6 a5c7 f7f6 c7d7 e8f7 d7b7 d8d3 b7b8 d3h7 b8c8 f7g6 c8e6", 10, "Win Stalemate")]
	[InlineData("e2e4 f7f5 d1h5", 0, null)]
	public void MateAndStalemateEndATwoPlayerGame(string moves, int game, string shown)
	{
		Game.Start();
		Game.Press("main/2player");
		Game.Press("main/2playerlocal");
		Tap(moves);
		Game.Run("frames 2");
		// Game codes as the data gives them: 1 black wins, 2 white wins, 10 stalemate, 0 still
		// playing.
		Assert.Equal(game, Board.BoardMain.game);
		if (shown != null) Assert.Contains("\"GUI Texture - " + shown + "\"", Player.Dump());
		else Assert.DoesNotContain("GUI Texture - Win", Player.Dump());
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void MovesThatLeaveTheKingInCheckAreRefused()
	{
		Play("e2e4 f7f5 d1h5");
		Assert.False(Legal("a7a6"));
		Assert.False(Legal("e8f7"));
		Assert.True(Legal("g7g6"));
		Play("e2e4 f7f5 d1h5 g7g6 a2a3");
		Assert.False(Legal("g6g5"));
		Assert.True(Legal("g6h5"));
	}

	[Fact]
	public void CastlingIsRefusedOutOfAndThroughCheckAndAfterTheKingMoved()
	{
		Play("e2e4 e7e6 g1f3 b8c6 f1c4 g8f6 d2d3 f8b4");
		Assert.False(Legal("e1g1"));
		Play("e2e4 e7e6 g1f3 b8c6 f1c4 g8f6 d2d3 f8b4 c2c3 a7a6 e1g1 a6a5");
		Assert.True(Legal("f1e1"));
		Play("g2g3 b7b6 f1g2 c8a6 g1f3 b8c6 e2e4 g8f6");
		Assert.False(Legal("e1g1"));
		Play("e2e4 e7e5 g1f3 b8c6 f1c4 g8f6 e1e2 a7a6 e2e1 a6a5");
		Assert.False(Legal("e1g1"));
	}

	[Fact]
	public void EnPassantOnlyRightAfterTheDoubleStepAndItTakesThePawn()
	{
		Play("e2e4 a7a6 e4e5 d7d5 a2a3 a6a5");
		Assert.False(Legal("e5d6"));
		Play("e2e4 a7a6 e4e5 d7d5 e5d6");
		Assert.False(Legal("d5d4"));
		Assert.True(Legal("e7d6"));
	}

	[Fact]
	public void PromotionTakesThePieceChosenAndIsReplayedAfterUndo()
	{
		Game.Start();
		Play("a2a4 b7b5 a4b5 a7a6 b5a6 c8b7 a6b7 b8c6");
		Assert.True(Try("b7a8", false, Config.PIECE_QUEEN));
		// Undoing the queen promotion lets the same move be played again as a knight.
		faile.instance.undo(1);
		Assert.True(Try("b7a8", false, Config.PIECE_KNIGHT));
		Assert.True(Try("e7e6", false));
		Assert.True(Legal("a8b6"));
		Assert.False(Legal("a8a7"));
		// (2, 2) to (1, 1) is b7 to a8; true gives the piece letter in upper case.
		Assert.Equal("b7a8N", faile.convert_move_coord_to_string(2, 2, 1, 1, Config.PIECE_KNIGHT, true));
	}

	[Fact]
	public void UndoRestoresCapturesEnPassantCastlingAndTheSideToMove()
	{
		Game.Start();
		Play("e2e4 d7d5 e4d5");
		faile.instance.undo(1);
		Assert.True(Legal("e4d5"));
		Play("e2e4 a7a6 e4e5 d7d5 e5d6");
		faile.instance.undo(1);
		Assert.True(Legal("e5d6"));
		Play("e2e4 e7e5 g1f3 b8c6 f1c4 g8f6 e1g1");
		faile.instance.undo(1);
		Assert.True(Legal("e1g1"));
		// Undoing more moves than were played returns to the start, with white to move.
		faile.instance.undo(20);
		Assert.True(Legal("e2e4"));
		Assert.False(Legal("e7e5"));
	}
}
