/*
 * Turns board clicks into chess moves and carries each move from the legality check through
 * animation and capture to the end of the turn. ClickedBoardOrPiece maps a clicked square or piece
 * to board coordinates and hands the selected piece to MovePiece. MovePiece asks the per-kind
 * Legal*Move check, lets faile confirm the move, writes the collision grid through MoveFinish,
 * records history and starts MoveAnimPlay. ConsequenceOfMove stops a piece's animation, removes
 * dying pieces, detects game over and handles promotion through PromotePiece, and ClearCyclingFlag
 * calls EndTurn once no piece is still animating. All state is static and shared with
 * Board.BoardMain, and columns cx count from file A while rows cz count from the highest rank
 * down.
 */
using System;
using UnityEngine;

[Serializable]
public class Pieces : MonoBehaviour
{
    /// <summary>
    /// Set when a capturing piece starts its last animation step, true when its whole move was one
    /// step long. StartPieceDestruction reads it right after through MoveAnimPlay, where it picks
    /// dyingLongDelay (18 idle entries) rather than dyingShortDelay (3) for the victim.
    /// </summary>
    public static bool PieceWasKilledInOneMove;

    /// <summary>
    /// EnPassant, EnPassantCX and EnPassantCZ mark the square of a pawn that has just advanced two
    /// rows. MovePiece sets them on such a move and clears EnPassant on every other committed move,
    /// so LegalPawnMove can accept the capture only on the very next move.
    /// </summary>
    public static bool EnPassant;

    public static int EnPassantCX;

    public static int EnPassantCZ;

    /// <summary>
    /// Id of the piece the move being checked would capture, or -1. MovePiece resets it, the
    /// Legal*Move methods set it while checking, and MovePiece stores it in lastMoves and
    /// isKillingPieceID straight after. Any other MovePiece call in between, such as those made by
    /// InCheck or ConsequenceOfMove, overwrites it.
    /// </summary>
    public static int WillEncounterEnemyPieceOnMove = -1;

    /// <summary>
    /// Set by MovePiece when the rook named RookA8 makes a committed move; the next five flags
    /// follow the same rule for their own named rook or king.
    /// </summary>
    public static bool CastlingRookA8Moved;

    public static bool CastlingRookH8Moved;

    public static bool CastlingKingE8Moved;

    public static bool CastlingRookA1Moved;

    public static bool CastlingRookH1Moved;

    public static bool CastlingKingE1Moved;

    /// <summary>
    /// Kinds of enemy piece found giving check by the latest InCheck call. All five are cleared at
    /// the start of each call, and an enemy king that can reach the king sets none of them.
    /// </summary>
    public static bool InCheckBishop;

    public static bool InCheckKnight;

    public static bool InCheckPawn;

    public static bool InCheckQueen;

    public static bool InCheckRook;

    /// <summary>
    /// From and to squares of the last committed move, -1 before the first one. MovePiece copies
    /// them into lastMoves[0] before overwriting them with the new move.
    /// </summary>
    public static int LastMoveFromCX = -1;

    public static int LastMoveFromCZ = -1;

    public static int LastMoveToCX = -1;

    public static int LastMoveToCZ = -1;

    private static int[] CollisionGridBeforeMove = new int[100];

    /// <summary>
    /// Id of the rook that MoveKing moves alongside a castling king, or -1. It is reset at the
    /// start of every MovePiece call and read after the king's animation starts, so that the rook
    /// is animated as well.
    /// </summary>
    private static int CastlingRookId = -1;

    public void Update()
    {
    }

    /// <summary>
    /// Handles a click on a square or a piece object, with selectedPiece the object already chosen
    /// or null. It returns 0 when nothing happens or a move fails, 1 when the clicked piece is
    /// already selected, and 2 after trying to select one of the mover's pieces. A successful move
    /// also falls through to 0. Clicks on occupied squares and on enemy pieces are redirected by
    /// recursion, so that one path handles both kinds of object.
    /// </summary>
    public static int ClickedBoardOrPiece(GameObject clickedGO, GameObject selectedPiece)
    {
        // While a promotion choice is open, every click is ignored.
        if (Board.BoardMain.promotionPending)
        {
            return 0;
        }
        else
        {
            Board.Log("CBOP: selectedgo=" + clickedGO.name);
            // Square objects are told apart from piece objects only by the substring Square in
            // their name.
            if (clickedGO.name.IndexOf("Square") != -1)
            {
                // Characters 6 and 7 of a name such as SquareE2 are the file and the rank, and 65
                // and 48 are the character codes of A and 0. SquareE2 gives cx 4 + 1 = 5 and, on a
                // board 8 long, cz 8 - 2 + 1 = 7. Rank 1 is therefore row 8, and only one-digit
                // ranks can be read.
                int cx = Misc.ORD(clickedGO.name[6]) - 65;
                int cz = Misc.ORD(clickedGO.name[7]) - 48;
                cx = cx + 1;
                cz = Board.BoardMain.boardLength - cz + 1;
                int squarePieceId = Board.BoardMain.FindPiece(cx, cz);
                // With no piece selected, a click on an empty square does nothing, and a click on
                // an occupied square is handled as a click on the piece standing there.
                if (!selectedPiece)
                {
                    if (squarePieceId == -1)
                    {
                        return 0;
                    }
                    Board.Log("CBOP: no piece selected and clicked square below a piece (" + squarePieceId + ").");
                    return Pieces.ClickedBoardOrPiece(Board.BoardMain.pieces[squarePieceId].go, null);
                }
                Piece selected = Board.BoardMain.GetPiece(selectedPiece.name);
                if (selected == null)
                {
                    return 0;
                }
                // A square holding another piece of the selected piece's colour switches the
                // selection instead of moving. An empty square or one held by an enemy becomes a
                // move attempt.
                if (squarePieceId != -1 && selected.id != squarePieceId && Misc.ISWHITE(selected.type) == Misc.ISWHITE(Board.BoardMain.pieces[squarePieceId].type))
                {
                    Board.Log("CBOP: clicked square with a friendly piece.  Switching to this new piece (" + squarePieceId + ").");
                    return Pieces.ClickedBoardOrPiece(Board.BoardMain.pieces[squarePieceId].go, null);
                }
                Board.Log("Move piece from " + selected.cx + "," + selected.cz + " to " + cx + "," + cz + "\n");
                // This is a real move with aiCheck true, so faile must agree as well. On failure
                // the selection is left as it is and 0 is returned.
                if (!Pieces.MovePiece(selected, cx, cz, false, null, true))
                {
                    return 0;
                }
            }
            else
            {
                // The clicked object is a piece. GetPiece is given the GameObject name, which is
                // why PromotePiece gives the new model the pawn's name.
                Piece clicked = Board.BoardMain.GetPiece(clickedGO.name);
                if (clicked == null)
                {
                    return 0;
                }
                Board.Log("Piece object " + clicked.id.ToString() + " found at " + clicked.cx.ToString() + "," + clicked.cz.ToString());
                // turn 0 is white's turn, as the king search in InCheck also shows. A piece of the
                // side not on turn is a capture target, so the click is redirected to the square
                // under it, which only works while a piece is selected.
                if ((Board.BoardMain.turn == 0 && (clicked.type & Config.PIECE_BTYPE) != 0) || (Board.BoardMain.turn != 0 && (clicked.type & Config.PIECE_WTYPE) != 0))
                {
                    char fileLetter = Misc.CHR(clicked.cx - 1 + 65);
                    // This is the inverse of the name parsing above: cx 5 and cz 7 on a board 8
                    // long give SquareE2.
                    GameObject square = (GameObject)Board.GOLookup["Square" + fileLetter + (Board.BoardMain.boardLength + 1 - clicked.cz)];
                    Board.Log("attack! " + "Square" + fileLetter + (Board.BoardMain.boardLength + 1 - clicked.cz));
                    if (!selectedPiece)
                    {
                        return 0;
                    }
                    return Pieces.ClickedBoardOrPiece(square, selectedPiece);
                }
                else
                {
                    // Against the computer or a remote player, only pieces of the local colour can
                    // be picked.
                    if (Board.BoardMain.computer || Board.BoardMain.networked || Board.BoardMain.isBluetooth)
                    {
                        if ((clicked.type & Board.BoardMain.colour) == 0)
                        {
                            return 0;
                        }
                    }
                    if ((clicked.flags & Config.PIECE_FROZEN) != 0)
                    {
                        return 0;
                    }
                    Board.Log("flag is..." + clicked.flags.ToString());
                    // Clicking the piece that is already selected returns 1 without selecting it
                    // again, so no sound plays and the move dots are not redrawn.
                    if ((clicked.flags & GenericObject.FLAG_SELECTED) != 0)
                    {
                        Board.Log("flag is selected.");
                        return 1;
                    }
                    Board.BoardMain.WriteTurn();
                    // Move dots are cleared before the selection changes and are drawn again only
                    // if PieceSelector.Select found the object. 2 is returned either way.
                    bool found = PieceSelector.Select(clickedGO);
                    Board.ClearMoveDots(false);
                    if (found)
                    {
                        // The select sound plays only when the selection moves to a different
                        // object.
                        if (MainLoop.selectedPiece != clickedGO)
                        {
                            clicked.PlaySound(Config.SOUND_SELECT);
                        }
                        MainLoop.selectedPiece = clickedGO;
                        Board.ShowMoveDots(clickedGO);
                        Menu.ShowSelectedPiece(clicked);
                    }
                    return 2;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Checks and, unless testMoveOnly is set, carries out a move of p to (destx, destz).
    /// testWithThisBoard swaps in the board that the legality checks read, with null meaning
    /// Board.BoardMain, and aiCheck adds faile's verdict to the piece rules. A test only returns
    /// the verdict, because the per-kind Move* methods then leave p and the grid alone. A committed
    /// move updates en passant and castling state, lastMoves, historyOfMoves and p's square, flips
    /// the turn and starts the animations. InCheck and ConsequenceOfMove call this with
    /// testMoveOnly true and aiCheck false, so the piece rules alone decide.
    /// </summary>
    public static bool MovePiece(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard, bool aiCheck)
    {
        bool pieceRulesAllow = false;
        int kind = Misc.NEUTRAL(p.type);
        int i = 0;
        // Both statics are cleared first because the Legal*Move checks and MoveKing only set them
        // when they find a capture or a castling. A value left over from an earlier call would
        // turn a plain move into a capture or into a castling.
        WillEncounterEnemyPieceOnMove = -1;
        CastlingRookId = -1;
        // MoveFinish writes the collision grid before faile.manual_move has judged the move. This
        // snapshot lets a move that faile rejects be undone. Only as many entries as
        // CollisionGridBeforeMove holds (100) are saved, so collisionGrid must be at least that
        // long.
        if (!testMoveOnly && aiCheck)
        {
            for (i = 0; i < CollisionGridBeforeMove.Length; i++)
            {
                CollisionGridBeforeMove[i] = Board.BoardMain.collisionGrid[i];
            }
        }
        // A type matching none of these leaves pieceRulesAllow false, so the move is refused.
        if (kind == Config.PIECE_PAWN)
        {
            // Each Move* method runs its Legal*Move check. When not testing, it also fills p.moves
            // with the animation steps and updates the grid through MoveFinish.
            pieceRulesAllow = Pieces.MovePawn(p, destx, destz, testMoveOnly, testWithThisBoard);
        }
        else
        {
            if (kind == Config.PIECE_KNIGHT)
            {
                pieceRulesAllow = Pieces.MoveKnight(p, destx, destz, testMoveOnly, testWithThisBoard);
            }
            else
            {
                if (kind == Config.PIECE_QUEEN)
                {
                    pieceRulesAllow = Pieces.MoveQueen(p, destx, destz, testMoveOnly, testWithThisBoard);
                }
                else
                {
                    if (kind == Config.PIECE_BISHOP)
                    {
                        pieceRulesAllow = Pieces.MoveBishop(p, destx, destz, testMoveOnly, testWithThisBoard);
                    }
                    else
                    {
                        if (kind == Config.PIECE_KING)
                        {
                            pieceRulesAllow = Pieces.MoveKing(p, destx, destz, testMoveOnly, testWithThisBoard);
                        }
                        else
                        {
                            if (kind == Config.PIECE_ROOK)
                            {
                                pieceRulesAllow = Pieces.MoveRook(p, destx, destz, testMoveOnly, testWithThisBoard);
                            }
                        }
                    }
                }
            }
        }
        // faileAgrees stays true when aiCheck is false or the piece rules refuse the move, so it
        // never changes the outcome in those cases.
        bool faileAgrees = true;
        if (pieceRulesAllow)
        {
            if (aiCheck)
            {
                // A pawn reaching row 1 or row 8 is sent to faile as a queen promotion.
                // PromotePiece later undoes that move in faile and replays it with the piece
                // actually chosen.
                int promote = ((kind == Config.PIECE_PAWN && (destz == 1 || destz == 8)) ? Config.PIECE_QUEEN : 0);
                faileAgrees = faile.manual_move(p.cx, p.cz, destx, destz, promote, testMoveOnly, promote != 0);
                // A committed move that faile rejects has already been written to the grid by
                // MoveFinish, so the snapshot is copied back over collisionGrid.
                if (!faileAgrees && !testMoveOnly)
                {
                    for (i = 0; i < CollisionGridBeforeMove.Length; i++)
                    {
                        Board.BoardMain.collisionGrid[i] = CollisionGridBeforeMove[i];
                    }
                }
            }
        }
        // A test returns true only when the piece rules allow the move and, when aiCheck is set,
        // faile agrees too.
        if (testMoveOnly)
        {
            bool testResult = pieceRulesAllow;
            if (pieceRulesAllow)
            {
                testResult = faileAgrees;
            }
            return testResult;
        }
        else
        {
            if (pieceRulesAllow && faileAgrees)
            {
                if (Config.GAME_DEBUG != 0)
                {
                    Board.BoardMain.PrintCollisionGrid(false);
                }
                // Computed while p still stands on its start square. Its deltaX tells the castling
                // branch below which way the rook moves.
                DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
                // Only a pawn moving two rows opens en passant, recorded at that pawn's
                // destination; every other committed move closes it.
                if (kind == Config.PIECE_PAWN && Mathf.Abs(destz - p.cz) == 2)
                {
                    Pieces.EnPassant = true;
                    Pieces.EnPassantCX = destx;
                    Pieces.EnPassantCZ = destz;
                }
                else
                {
                    Pieces.EnPassant = false;
                }
                // A rook move sets the flag matching the rook's pname, and any rook named neither
                // RookA8, RookH8 nor RookA1 sets CastlingRookH1Moved. Kings follow the same
                // pattern: any king not named KingE8 sets CastlingKingE1Moved.
                if (kind == Config.PIECE_ROOK)
                {
                    if (p.pname == "RookA8")
                    {
                        Pieces.CastlingRookA8Moved = true;
                    }
                    else
                    {
                        if (p.pname == "RookH8")
                        {
                            Pieces.CastlingRookH8Moved = true;
                        }
                        else
                        {
                            if (p.pname == "RookA1")
                            {
                                Pieces.CastlingRookA1Moved = true;
                            }
                            else
                            {
                                Pieces.CastlingRookH1Moved = true;
                            }
                        }
                    }
                }
                else
                {
                    if (kind == Config.PIECE_KING)
                    {
                        if (p.pname == "KingE8")
                        {
                            Pieces.CastlingKingE8Moved = true;
                        }
                        else
                        {
                            Pieces.CastlingKingE1Moved = true;
                        }
                    }
                }
                // lastMoves holds two entries. Entry 1 is copied down into entry 0, then entry 1
                // takes this move's piece id, start square and captured id. Entry 0's last-move
                // coordinates are then replaced by the statics, which at that point still hold the
                // previous move. Only after that do the statics take this move.
                Board.BoardMain.lastMoves[0].pieceID = Board.BoardMain.lastMoves[1].pieceID;
                Board.BoardMain.lastMoves[0].cx = Board.BoardMain.lastMoves[1].cx;
                Board.BoardMain.lastMoves[0].cz = Board.BoardMain.lastMoves[1].cz;
                Board.BoardMain.lastMoves[0].killedPieceID = Board.BoardMain.lastMoves[1].killedPieceID;
                Board.BoardMain.lastMoves[0].lastMoveFromCX = Board.BoardMain.lastMoves[1].lastMoveFromCX;
                Board.BoardMain.lastMoves[0].lastMoveFromCZ = Board.BoardMain.lastMoves[1].lastMoveFromCZ;
                Board.BoardMain.lastMoves[0].lastMoveToCX = Board.BoardMain.lastMoves[1].lastMoveToCX;
                Board.BoardMain.lastMoves[0].lastMoveToCZ = Board.BoardMain.lastMoves[1].lastMoveToCZ;
                Board.BoardMain.lastMoves[1].pieceID = p.id;
                Board.BoardMain.lastMoves[1].cx = p.cx;
                Board.BoardMain.lastMoves[1].cz = p.cz;
                Board.BoardMain.lastMoves[1].killedPieceID = Pieces.WillEncounterEnemyPieceOnMove;
                Board.BoardMain.lastMoves[0].lastMoveFromCX = Pieces.LastMoveFromCX;
                Board.BoardMain.lastMoves[0].lastMoveFromCZ = Pieces.LastMoveFromCZ;
                Board.BoardMain.lastMoves[0].lastMoveToCX = Pieces.LastMoveToCX;
                Board.BoardMain.lastMoves[0].lastMoveToCZ = Pieces.LastMoveToCZ;
                Pieces.LastMoveFromCX = p.cx;
                Pieces.LastMoveFromCZ = p.cz;
                Pieces.LastMoveToCX = destx;
                Pieces.LastMoveToCZ = destz;
                // The history entry is built before p.cx and p.cz change, so fromX and fromZ hold
                // the start square. promote stays 0 until PromotePiece sets it on the last entry.
                Move move = new Move();
                move.type = p.type;
                move.fromX = p.cx;
                move.fromZ = p.cz;
                move.toX = destx;
                move.toZ = destz;
                move.promote = 0;
                Board.BoardMain.historyOfMoves.Add(move);
                Menu.SetUndoButton(true);
                // From here on p holds its destination. MoveAnimPlay and StartPieceDestruction
                // read the new cx and cz, and the capture target's id is kept on p for its last
                // animation step.
                p.cx = destx;
                p.cz = destz;
                p.isKillingOnFinalMove = (Pieces.WillEncounterEnemyPieceOnMove != -1);
                if (p.isKillingOnFinalMove)
                {
                    p.isKillingPieceID = Pieces.WillEncounterEnemyPieceOnMove;
                }
                if ((p.flags & GenericObject.FLAG_SELECTED) != 0)
                {
                    p.flags = Misc.XOR(p.flags, GenericObject.FLAG_SELECTED);
                }
                // The board's cycling bit stays set until ClearCyclingFlag finds no piece still
                // animating, and that is also the point where EndTurn runs.
                Board.BoardMain.cycling = (Board.BoardMain.cycling | GenericObject.FLAG_CYCLING);
                // The turn flips before any animation plays, so ConsequenceOfMove and PromotePiece
                // already see the other side on turn.
                Board.BoardMain.ChangeTurn();
                // While a networked game is being loaded no animation plays, and MoveKing updates
                // the castling rook's square itself.
                if (!Board.BoardMain.networkedLoadingGame)
                {
                    Pieces.MoveAnimPlay(p);
                    if (Pieces.CastlingRookId != -1)
                    {
                        Piece rook = Board.BoardMain.pieces[Pieces.CastlingRookId];
                        // The rook's square is set here, after MoveKing queued its steps. On the
                        // queen side (deltaX <= 0) it moves 3 columns right, and on the king side
                        // 2 columns left, so a rook on column 1 ends on 4 and one on column 8 ends
                        // on 6.
                        rook.cx += ((directionAndMagnitude.deltaX <= 0) ? 3 : -2);
                        Pieces.MoveAnimPlay(rook);
                    }
                }
                // The selection UI, the last-move squares and the move dots are reset once the
                // move is under way. A capture also highlights the destination square.
                Menu.ShowSelectedPiece(null);
                Board.ClearLastMoveSquares();
                MainLoop.selectedPiece = null;
                PieceSelector.Select(null);
                Board.ClearMoveDots(true);
                if (p.isKillingOnFinalMove)
                {
                    Board.SetAttackHighlight(destx, destz);
                }
                Board.Log("PIECE::move : moved successfully.");
                return true;
            }
            else
            {
                Board.LogAI("PIECE::move : can not move.");
                return false;
            }
        }
    }

    /// <summary>
    /// Starts the animation for p's current step, moves[nmoves - 1]. The low 16 bits of that entry
    /// are a direction, and the bits from 16 up can mark a knight's ascend or descend step.
    /// velocityX and velocityZ are divided by cyclesPerMove and velocityY is derived from them.
    /// Each entry of the chosen speed profile then scales all three into per-cycle offsets. nmoves
    /// must be at least 1 by the time the profile is chosen. A killer starting its last step also
    /// starts its victim's destruction from here.
    /// </summary>
    public static void MoveAnimPlay(Piece p)
    {
        // usePredefinedMoveAmount replaces the piece's velocity with the board's fixed amounts
        // before the division; otherwise p's own velocity is divided.
        if (Board.BoardMain.usePredefinedMoveAmount)
        {
            p.velocityX = Board.BoardMain.moveAmountX;
            p.velocityZ = Board.BoardMain.moveAmountZ;
        }
        p.velocityX = p.velocityX / Board.BoardMain.cyclesPerMove;
        p.velocityZ = p.velocityZ / Board.BoardMain.cyclesPerMove;
        // A knight's ascend step rises and its descend step falls at the horizontal speed: with
        // velocityX 0.5, the ascend step gets velocityY -0.5. velocityZ is used instead when
        // velocityX is not positive. A dying piece moves vertically at twice velocityX, and any
        // other step stays level. With nmoves 0, velocityY keeps its previous value.
        if (p.nmoves != 0)
        {
            if ((p.moves[p.nmoves - 1] >> 16) == Config.PIECE_ASCEND)
            {
                p.velocityY = ((p.velocityX <= 0) ? -p.velocityZ : -p.velocityX);
            }
            else
            {
                if ((p.moves[p.nmoves - 1] >> 16) == Config.PIECE_DESCEND)
                {
                    p.velocityY = ((p.velocityX <= 0) ? p.velocityZ : p.velocityX);
                }
                else
                {
                    if (p.dir == GenericObject.DIR_DYING)
                    {
                        p.velocityY = p.velocityX * 2;
                    }
                    else
                    {
                        p.velocityY = 0;
                    }
                }
            }
        }
        // Each travelling profile sums to 10: each ramp sums to 2.0 and the flat middle adds 1 per
        // entry. That makes every step cover 10 × velocity / cyclesPerMove whichever profile is
        // chosen. Keep that sum when changing a profile, or pieces will stop short of or overshoot
        // their squares. dyingShortDelay and dyingLongDelay also sum to 10 after their leading
        // zeros, which only delay the dying piece.
        float[] easeInOut = new float[]
        {
            0.005f,
            0.005f,
            0.01f,
            0.01f,
            0.02f,
            0.02f,
            0.04f,
            0.04f,
            0.08f,
            0.16f,
            0.32f,
            0.56f,
            0.729999983f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            0.729999983f,
            0.56f,
            0.32f,
            0.16f,
            0.08f,
            0.04f,
            0.04f,
            0.02f,
            0.02f,
            0.01f,
            0.01f,
            0.005f,
            0.005f
        };
        float[] easeIn = new float[]
        {
            0.005f,
            0.005f,
            0.01f,
            0.01f,
            0.02f,
            0.02f,
            0.04f,
            0.04f,
            0.08f,
            0.16f,
            0.32f,
            0.56f,
            0.729999983f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f
        };
        float[] easeOut = new float[]
        {
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            0.729999983f,
            0.56f,
            0.32f,
            0.16f,
            0.08f,
            0.04f,
            0.04f,
            0.02f,
            0.02f,
            0.01f,
            0.01f,
            0.005f,
            0.005f
        };
        float[] constantSpeed = new float[]
        {
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f
        };
        float[] killerEaseInOut = new float[]
        {
            0.005f,
            0.005f,
            0.01f,
            0.01f,
            0.02f,
            0.02f,
            0.04f,
            0.04f,
            0.08f,
            0.16f,
            0.32f,
            0.56f,
            0.729999983f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            0.729999983f,
            0.56f,
            0.32f,
            0.16f,
            0.08f,
            0.04f,
            0.04f,
            0.02f,
            0.02f,
            0.01f,
            0.01f,
            0.005f,
            0.005f
        };
        float[] killerEaseOut = new float[]
        {
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            0.729999983f,
            0.56f,
            0.32f,
            0.16f,
            0.08f,
            0.04f,
            0.04f,
            0.02f,
            0.02f,
            0.01f,
            0.01f,
            0.005f,
            0.005f
        };
        float[] dyingShortDelay = new float[]
        {
            0f,
            0f,
            0f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f
        };
        float[] dyingLongDelay = new float[]
        {
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            0f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f,
            1f
        };
        float[] wrap = new float[]
        {
            1f,
            2f,
            3f,
            4f,
            5f,
            -100f,
            5f,
            4f,
            3f,
            2f,
            1f
        };
        // stepDir drops the ascend and descend bits so that the wrap directions can be matched.
        int stepDir = p.moves[p.nmoves - 1] & 0xffff;
        int profileLength;
        float[] profile;
        // A capturing piece starting its last step uses a killer profile: killerEaseInOut for a
        // one-step move, killerEaseOut for the final step of a longer one. PieceWasKilledInOneMove
        // has to be set before StartPieceDestruction, because that call plays the victim's dying
        // animation, which reads it.
        if (p.nmoves == 1 && p.isKillingOnFinalMove)
        {
            if (stepDir == GenericObject.DIR_HORIZONTAL_WRAP_W || stepDir == GenericObject.DIR_HORIZONTAL_WRAP_E)
            {
                profileLength = wrap.Length;
                profile = wrap;
            }
            else
            {
                if (p.movesTotal == 1)
                {
                    profileLength = killerEaseInOut.Length;
                    profile = killerEaseInOut;
                }
                else
                {
                    profileLength = killerEaseOut.Length;
                    profile = killerEaseOut;
                }
            }
            Pieces.PieceWasKilledInOneMove = (p.movesTotal == 1);
            Pieces.StartPieceDestruction(Board.BoardMain.pieces[p.isKillingPieceID], p);
        }
        else
        {
            // Wrap directions use the wrap profile whether or not the step captures.
            if (stepDir == GenericObject.DIR_HORIZONTAL_WRAP_W || stepDir == GenericObject.DIR_HORIZONTAL_WRAP_E)
            {
                profileLength = wrap.Length;
                profile = wrap;
            }
            else
            {
                // A dying piece idles through the leading zeros of its profile before it moves: 18
                // entries after a one-step kill and 3 otherwise.
                if (p.dir == GenericObject.DIR_DYING)
                {
                    if (Pieces.PieceWasKilledInOneMove)
                    {
                        profileLength = dyingLongDelay.Length;
                        profile = dyingLongDelay;
                    }
                    else
                    {
                        profileLength = dyingShortDelay.Length;
                        profile = dyingShortDelay;
                    }
                }
                else
                {
                    // A one-step move eases in and out. In a longer move the first step (nmoves ==
                    // movesTotal) eases in, the last (nmoves == 1) eases out, and any middle step
                    // runs at constant speed. A rook moving three squares therefore plays easeIn,
                    // constantSpeed and easeOut.
                    if (p.movesTotal == 1)
                    {
                        profileLength = easeInOut.Length;
                        profile = easeInOut;
                    }
                    else
                    {
                        if (p.movesTotal > 1 && p.nmoves == p.movesTotal)
                        {
                            profileLength = easeIn.Length;
                            profile = easeIn;
                        }
                        else
                        {
                            if (p.movesTotal > 1 && p.nmoves == 1)
                            {
                                profileLength = easeOut.Length;
                                profile = easeOut;
                            }
                            else
                            {
                                profileLength = constantSpeed.Length;
                                profile = constantSpeed;
                            }
                        }
                    }
                }
            }
        }
        // The profile is expanded into per-cycle x, y and z offsets, one entry for each animation
        // cycle.
        float[] dx = new float[profileLength];
        float[] dy = new float[profileLength];
        float[] dz = new float[profileLength];
        for (int i = 0; i < profileLength; i++)
        {
            dx[i] = profile[i] * p.velocityX;
            dy[i] = profile[i] * p.velocityY;
            dz[i] = profile[i] * p.velocityZ;
        }
        // Operator precedence makes the last argument
        // ANIMCB_ATCUSTOM | (profileLength * p.nmoves - 1). Example: a 21-entry profile with 3
        // steps left gives 62.
        p.anim.play(p, GenericAnimation.ANIM_ONECYCLE_NOANIM, dx, dy, dz, true, GenericObject.ANIMCB_ATCUSTOM | profileLength * p.nmoves - 1);
        Board.Log("***************play move sound");
        p.PlaySound(Config.SOUND_MOVE);
    }

    /// <summary>
    /// Pawn wrapper around LegalPawnMove. A test returns whether the check passed, and a real move
    /// queues mag steps in the pawn's direction and updates the grid. A white double step from row
    /// 7 to row 5 queues two DIR_UP steps.
    /// </summary>
    public static bool MovePawn(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalPawnMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir == -1)
            {
                result = false;
            }
            else
            {
                p.nmoves = (p.movesTotal = directionMagnitude.mag);
                p.moves = new int[p.nmoves];
                for (int i = 0; i < p.nmoves; i++)
                {
                    p.moves[i] = directionMagnitude.dir;
                }
                p.dir = directionMagnitude.dir;
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the move's DirMagnitude, with dir set to -1 when the pawn may not make the move. The
    /// real dir is put aside and dir set to -1 first, so every early return below is a refusal and
    /// only the final branch restores it. White pawns move toward row 1 and black pawns toward row
    /// 8.
    /// </summary>
    public static DirMagnitude LegalPawnMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            // A move of more than two squares is refused.
            if (directionAndMagnitude.mag > 2)
            {
                result = directionAndMagnitude;
            }
            else
            {
                // A move that keeps the row, or changes column by more than one, is refused.
                if (directionAndMagnitude.deltaZAbs == 0 || directionAndMagnitude.deltaXAbs > 1)
                {
                    result = directionAndMagnitude;
                }
                else
                {
                    // White pawns may only decrease cz and black pawns only increase it; a move
                    // the wrong way is refused.
                    if ((Pieces.IsWhite(p.id) != 0 && directionAndMagnitude.deltaZ > 0) || (Pieces.IsWhite(p.id) == 0 && directionAndMagnitude.deltaZ < 0))
                    {
                        result = directionAndMagnitude;
                    }
                    else
                    {
                        // A two-row move is allowed only from the starting row, 7 for white and 2
                        // for black. A two-row move that also shifts a column gets through here,
                        // but the diagonal check below refuses it.
                        if (directionAndMagnitude.mag == 2 && ((Pieces.IsWhite(p.id) != 0 && p.cz != 7) || (Pieces.IsWhite(p.id) == 0 && p.cz != 2)))
                        {
                            result = directionAndMagnitude;
                        }
                        else
                        {
                            // An empty diagonal target on the en passant column, on row 3 for
                            // white or row 6 for black, is an en passant capture. The captured
                            // pawn is the one on the stored EnPassant square, not on the
                            // destination. For example, after a black pawn moved from (4,2) to
                            // (4,4), a white pawn on (5,4) moving to (4,3) captures the piece at
                            // (4,4).
                            int gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                            bool enPassantCapture = false;
                            if (gridValue == 0 && directionAndMagnitude.deltaXAbs > 0 && Pieces.EnPassant && Pieces.EnPassantCX == destx)
                            {
                                if ((Pieces.IsWhite(p.id) != 0 && destz == 3) || (Pieces.IsWhite(p.id) == 0 && destz == 6))
                                {
                                    Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(Pieces.EnPassantCX, Pieces.EnPassantCZ, testWithThisBoard);
                                    enPassantCapture = true;
                                }
                            }
                            // A diagonal move that is not en passant must cover exactly one row
                            // and land on an occupied square not of the pawn's colour. A straight
                            // move must land on an empty square.
                            if (!enPassantCapture && directionAndMagnitude.deltaXAbs > 0 && directionAndMagnitude.deltaZAbs != 1)
                            {
                                result = directionAndMagnitude;
                            }
                            else
                            {
                                if (!enPassantCapture && directionAndMagnitude.deltaXAbs > 0 && (gridValue == 0 || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type)))
                                {
                                    result = directionAndMagnitude;
                                }
                                else
                                {
                                    if (!enPassantCapture && directionAndMagnitude.deltaXAbs == 0 && gridValue != 0)
                                    {
                                        result = directionAndMagnitude;
                                    }
                                    else
                                    {
                                        // For a two-row move the square passed over must be empty;
                                        // with mag 1 the loop does nothing. Any piece on the
                                        // destination is recorded as the capture target.
                                        gridValue = 0;
                                        for (int i = 1; i < directionAndMagnitude.mag; i++)
                                        {
                                            gridValue = Pieces.GetCollisionGridValue(p.cx + directionAndMagnitude.deltaXNormalized * i, p.cz + directionAndMagnitude.deltaZNormalized * i, testWithThisBoard);
                                            if (gridValue != 0)
                                            {
                                                result = directionAndMagnitude;
                                                return result;
                                            }
                                        }
                                        gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                                        if (gridValue != 0)
                                        {
                                            Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                                        }
                                        directionAndMagnitude.dir = dir;
                                        result = directionAndMagnitude;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Bishop wrapper around LegalBishopMove. A real move queues mag identical diagonal steps, so
    /// (3,8) to (6,5) gives three DIR_NE steps.
    /// </summary>
    public static bool MoveBishop(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalBishopMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir == -1)
            {
                result = false;
            }
            else
            {
                if (directionMagnitude.dir >= 0)
                {
                    p.nmoves = (p.movesTotal = directionMagnitude.mag);
                    p.moves = new int[p.nmoves];
                    for (int i = 0; i < p.nmoves; i++)
                    {
                        p.moves[i] = directionMagnitude.dir;
                    }
                }
                else
                {
                    result = false;
                    return result;
                }
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Refuses any move that is not an exact diagonal, with both deltas nonzero and equal. It also
    /// refuses a move with any occupied square strictly between start and destination, and a
    /// destination holding the border marker or a piece of p's colour. An enemy on the destination
    /// becomes WillEncounterEnemyPieceOnMove. As in LegalPawnMove, dir is -1 on every refusal.
    /// </summary>
    public static DirMagnitude LegalBishopMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            if (directionAndMagnitude.deltaXAbs == 0 || directionAndMagnitude.deltaZAbs == 0)
            {
                result = directionAndMagnitude;
            }
            else
            {
                if (directionAndMagnitude.deltaXAbs != directionAndMagnitude.deltaZAbs)
                {
                    result = directionAndMagnitude;
                }
                else
                {
                    int gridValue = 0;
                    // The loop visits the mag - 1 squares between start and destination using the
                    // normalized step. For (3,8) to (6,5) it checks (4,7) and (5,6).
                    for (int i = 1; i < directionAndMagnitude.mag; i++)
                    {
                        gridValue = Pieces.GetCollisionGridValue(p.cx + directionAndMagnitude.deltaXNormalized * i, p.cz + directionAndMagnitude.deltaZNormalized * i, testWithThisBoard);
                        if (gridValue != 0)
                        {
                            result = directionAndMagnitude;
                            return result;
                        }
                    }
                    gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                    if (gridValue != 0)
                    {
                        // MoveFinish writes colour values into the collision grid, so an occupied
                        // destination is compared by colour with p. The border marker is refused
                        // in the same test.
                        if (gridValue == Config.PIECE_BORDER || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type))
                        {
                            result = directionAndMagnitude;
                            return result;
                        }
                    }
                    if (gridValue != 0)
                    {
                        Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                    }
                    directionAndMagnitude.dir = dir;
                    result = directionAndMagnitude;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Knight wrapper. The jump is always two animation steps in the direction LegalKnightMove
    /// gave, using a steep variant (such as NNE) or a flat one (such as NEE) depending on which
    /// delta is larger. moves[1] carries the ascend bit and moves[0] the descend bit in the upper
    /// 16 bits, while p.dir keeps the plain direction.
    /// </summary>
    public static bool MoveKnight(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalKnightMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                int deltaXAbs = directionMagnitude.deltaXAbs;
                int deltaZAbs = directionMagnitude.deltaZAbs;
                p.nmoves = (p.movesTotal = 2);
                p.moves = new int[p.nmoves];
                // Both deltas of a knight move are nonzero, so GetDirectionAndMagnitude returns
                // one of the four diagonals and one branch here sets moves[1]. For example, (2,8)
                // to (3,6) has dx 1 and dz -2, which gives DIR_NE and, since deltaXAbs 1 <= 2,
                // DIR_NNE.
                if (directionMagnitude.dir == GenericObject.DIR_NE)
                {
                    p.moves[1] = ((deltaXAbs <= deltaZAbs) ? GenericObject.DIR_NNE : GenericObject.DIR_NEE);
                }
                else
                {
                    if (directionMagnitude.dir == GenericObject.DIR_NW)
                    {
                        p.moves[1] = ((deltaXAbs <= deltaZAbs) ? GenericObject.DIR_NNW : GenericObject.DIR_NWW);
                    }
                    else
                    {
                        if (directionMagnitude.dir == GenericObject.DIR_SE)
                        {
                            p.moves[1] = ((deltaXAbs <= deltaZAbs) ? GenericObject.DIR_SSE : GenericObject.DIR_SEE);
                        }
                        else
                        {
                            if (directionMagnitude.dir == GenericObject.DIR_SW)
                            {
                                p.moves[1] = ((deltaXAbs <= deltaZAbs) ? GenericObject.DIR_SSW : GenericObject.DIR_SWW);
                            }
                        }
                    }
                }
                // p.dir is copied before the flag bits are ORed in. MoveAnimPlay reads those flags
                // from bit 16 up and masks them off with 0xffff.
                p.moves[0] = (p.dir = p.moves[1]);
                p.moves[0] |= Config.PIECE_DESCEND << 16;
                p.moves[1] |= Config.PIECE_ASCEND << 16;
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts only an L shape: |dx| + |dz| must be 3 and neither may be above 2, which leaves
    /// (1,2) and (2,1). (0,3) and (3,0) fail the second test. No squares in between are checked, so
    /// knights jump over pieces, and the destination rules match those of the other pieces.
    /// </summary>
    public static DirMagnitude LegalKnightMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            if (directionAndMagnitude.deltaXAbs + directionAndMagnitude.deltaZAbs != 3)
            {
                result = directionAndMagnitude;
            }
            else
            {
                if (directionAndMagnitude.deltaXAbs > 2 || directionAndMagnitude.deltaZAbs > 2)
                {
                    result = directionAndMagnitude;
                }
                else
                {
                    int gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                    if (gridValue != 0)
                    {
                        if (gridValue == Config.PIECE_BORDER || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type))
                        {
                            result = directionAndMagnitude;
                            return result;
                        }
                    }
                    if (gridValue != 0)
                    {
                        Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                    }
                    directionAndMagnitude.dir = dir;
                    result = directionAndMagnitude;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// King wrapper. A two-column move is castling: the king gets two DIR_LT or DIR_RT steps. The
    /// rook standing four columns left or three right on the same row gets its own step list and
    /// grid update here, before the king's own MoveFinish. A one-square move queues a single step.
    /// </summary>
    public static bool MoveKing(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalKingMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir == -1)
            {
                result = false;
            }
            else
            {
                if (directionMagnitude.dir >= 0)
                {
                    if (directionMagnitude.mag == 2)
                    {
                        p.nmoves = (p.movesTotal = 2);
                        p.moves = new int[p.nmoves];
                        for (int i = 0; i < p.nmoves; i++)
                        {
                            p.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_LT : GenericObject.DIR_RT);
                        }
                        // On the queen side (deltaX <= 0) the rook sits four columns left of the
                        // king and travels 3 steps. On the king side it sits three columns right
                        // and travels 2. If no piece is found there, the king still moves.
                        int rookId = Pieces.FindPiece((directionMagnitude.deltaX <= 0) ? (p.cx - 4) : (p.cx + 3), p.cz, null);
                        if (rookId != -1)
                        {
                            Piece rook = Board.BoardMain.pieces[rookId];
                            rook.nmoves = (rook.movesTotal = ((directionMagnitude.deltaX <= 0) ? 3 : 2));
                            rook.moves = new int[rook.nmoves];
                            // On row 8 or row 1, the rook's first and last steps are diagonals in
                            // opposite row directions and the middle steps are horizontal, so it
                            // leaves its row and returns to it. On the queen side on row 8 the
                            // steps are NE, RT, SE: a net 3 columns right and no row change. On
                            // any other row, every step is horizontal.
                            for (int i = 0; i < rook.nmoves; i++)
                            {
                                if (i == 0 && destz == 8)
                                {
                                    rook.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_NE : GenericObject.DIR_NW);
                                }
                                else
                                {
                                    if (i == 0 && destz == 1)
                                    {
                                        rook.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_SE : GenericObject.DIR_SW);
                                    }
                                    else
                                    {
                                        if (i + 1 == rook.nmoves && destz == 8)
                                        {
                                            rook.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_SE : GenericObject.DIR_SW);
                                        }
                                        else
                                        {
                                            if (i + 1 == rook.nmoves && destz == 1)
                                            {
                                                rook.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_NE : GenericObject.DIR_NW);
                                            }
                                            else
                                            {
                                                rook.moves[i] = ((directionMagnitude.deltaX <= 0) ? GenericObject.DIR_RT : GenericObject.DIR_LT);
                                            }
                                        }
                                    }
                                }
                            }
                            rook.dir = directionMagnitude.dir;
                            // The rook's grid cells move now. Its cx changes later, in MovePiece
                            // after the king's animation starts, or right here when a networked
                            // game is being loaded, where SetPiece places it at once.
                            Pieces.MoveFinish(rook, rook.cx + ((directionMagnitude.deltaX <= 0) ? 3 : -2), rook.cz);
                            if (!Board.BoardMain.networkedLoadingGame)
                            {
                                Pieces.CastlingRookId = rook.id;
                            }
                            else
                            {
                                rook.cx += ((directionMagnitude.deltaX <= 0) ? 3 : -2);
                                Board.BoardMain.SetPiece(rook.id, rook.cx, rook.cz, false);
                            }
                        }
                    }
                    else
                    {
                        p.nmoves = (p.movesTotal = 1);
                        p.moves = new int[p.nmoves];
                        p.moves[0] = directionMagnitude.dir;
                    }
                }
                p.dir = directionMagnitude.dir;
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Allows any one-square move, or a move of exactly two columns along the row. For the
    /// two-column case the square passed over and the destination must both be empty, so that move
    /// never captures.
    /// </summary>
    public static DirMagnitude LegalKingMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            // The move is refused unless mag is 1 or the deltas are exactly 2 columns and 0 rows.
            if ((directionAndMagnitude.deltaXAbs != 2 || directionAndMagnitude.deltaZAbs != 0) && directionAndMagnitude.mag != 1)
            {
                result = directionAndMagnitude;
                return result;
            }
            int gridValue = 0;
            for (int i = 1; i < directionAndMagnitude.mag; i++)
            {
                gridValue = Pieces.GetCollisionGridValue(p.cx + directionAndMagnitude.deltaXNormalized * i, p.cz + directionAndMagnitude.deltaZNormalized * i, testWithThisBoard);
                if (gridValue != 0)
                {
                    result = directionAndMagnitude;
                    return result;
                }
            }
            gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
            if (gridValue != 0)
            {
                if (gridValue == Config.PIECE_BORDER || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type))
                {
                    result = directionAndMagnitude;
                    return result;
                }
            }
            // A two-column move onto any piece is refused, even an enemy one.
            if (directionAndMagnitude.mag == 2 && gridValue != 0)
            {
                result = directionAndMagnitude;
            }
            else
            {
                if (gridValue != 0)
                {
                    Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                }
                directionAndMagnitude.dir = dir;
                result = directionAndMagnitude;
            }
        }
        return result;
    }

    /// <summary>
    /// Rook wrapper around LegalRookMove. A real move queues mag steps in one of the four straight
    /// directions.
    /// </summary>
    public static bool MoveRook(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalRookMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                if (directionMagnitude.dir >= 0)
                {
                    p.nmoves = (p.movesTotal = directionMagnitude.mag);
                    p.moves = new int[p.nmoves];
                    for (int i = 0; i < p.nmoves; i++)
                    {
                        p.moves[i] = directionMagnitude.dir;
                    }
                }
                p.dir = directionMagnitude.dir;
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Refuses any move that changes both row and column, then applies the same path and
    /// destination rules as the bishop.
    /// </summary>
    public static DirMagnitude LegalRookMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            if (directionAndMagnitude.deltaXAbs > 0 && directionAndMagnitude.deltaZAbs > 0)
            {
                result = directionAndMagnitude;
            }
            else
            {
                int gridValue = 0;
                for (int i = 1; i < directionAndMagnitude.mag; i++)
                {
                    gridValue = Pieces.GetCollisionGridValue(p.cx + directionAndMagnitude.deltaXNormalized * i, p.cz + directionAndMagnitude.deltaZNormalized * i, testWithThisBoard);
                    if (gridValue != 0)
                    {
                        result = directionAndMagnitude;
                        return result;
                    }
                }
                gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                if (gridValue != 0)
                {
                    if (gridValue == Config.PIECE_BORDER || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type))
                    {
                        result = directionAndMagnitude;
                        return result;
                    }
                }
                if (gridValue != 0)
                {
                    Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                }
                directionAndMagnitude.dir = dir;
                result = directionAndMagnitude;
            }
        }
        return result;
    }

    /// <summary>
    /// Queen wrapper around LegalQueenMove; like the bishop and the rook, a real move queues mag
    /// identical steps.
    /// </summary>
    public static bool MoveQueen(Piece p, int destx, int destz, bool testMoveOnly, Board testWithThisBoard)
    {
        DirMagnitude directionMagnitude = Pieces.LegalQueenMove(p, destx, destz, testWithThisBoard);
        bool result;
        if (testMoveOnly)
        {
            if (directionMagnitude.dir < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            if (directionMagnitude.dir == -1)
            {
                result = false;
            }
            else
            {
                if (directionMagnitude.dir >= 0)
                {
                    p.nmoves = (p.movesTotal = directionMagnitude.mag);
                    p.moves = new int[p.nmoves];
                    for (int i = 0; i < p.nmoves; i++)
                    {
                        p.moves[i] = directionMagnitude.dir;
                    }
                }
                else
                {
                    result = false;
                    return result;
                }
                result = Pieces.MoveFinish(p, destx, destz);
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts straight or exact diagonal moves and refuses only when both deltas are nonzero and
    /// unequal. (4,8) to (6,7) has deltas 2 and 1 and is refused, while (4,8) to (6,6) goes on to
    /// the path check.
    /// </summary>
    public static DirMagnitude LegalQueenMove(Piece p, int destx, int destz, Board testWithThisBoard)
    {
        DirMagnitude directionAndMagnitude = Pieces.GetDirectionAndMagnitude(p, destx, destz);
        DirMagnitude result;
        if (directionAndMagnitude.dir == -1)
        {
            result = directionAndMagnitude;
        }
        else
        {
            int dir = directionAndMagnitude.dir;
            directionAndMagnitude.dir = -1;
            if (directionAndMagnitude.deltaXAbs != directionAndMagnitude.deltaZAbs && directionAndMagnitude.deltaXAbs != 0 && directionAndMagnitude.deltaZAbs != 0)
            {
                result = directionAndMagnitude;
            }
            else
            {
                int gridValue = 0;
                for (int i = 1; i < directionAndMagnitude.mag; i++)
                {
                    gridValue = Pieces.GetCollisionGridValue(p.cx + directionAndMagnitude.deltaXNormalized * i, p.cz + directionAndMagnitude.deltaZNormalized * i, testWithThisBoard);
                    if (gridValue != 0)
                    {
                        result = directionAndMagnitude;
                        return result;
                    }
                }
                gridValue = Pieces.GetCollisionGridValue(destx, destz, testWithThisBoard);
                if (gridValue != 0)
                {
                    if (gridValue == Config.PIECE_BORDER || Misc.COLOUR(gridValue) == Misc.COLOUR(p.type))
                    {
                        result = directionAndMagnitude;
                        return result;
                    }
                }
                if (gridValue != 0)
                {
                    Pieces.WillEncounterEnemyPieceOnMove = Pieces.FindPiece(destx, destz, testWithThisBoard);
                }
                directionAndMagnitude.dir = dir;
                result = directionAndMagnitude;
            }
        }
        return result;
    }

    /// <summary>
    /// Moves p's colour value in the collision grid from (p.cx, p.cz) to the destination, leaving
    /// p.cx and p.cz for MovePiece to update. When SetAndClearCollisionGridValue returns nonzero,
    /// both cells are written again one at a time. It returns true in every case, so a Move* call
    /// that reaches it succeeds.
    /// </summary>
    public static bool MoveFinish(Piece p, int destx, int destz)
    {
        int blocker;
        blocker = Board.BoardMain.SetAndClearCollisionGridValue(Misc.COLOUR(p.type), destx, destz, p.cx, p.cz);
        if (blocker != 0)
        {
            Board.BoardMain.SetCollisionGridValue(Config.PIECE_EMPTY, p.cx, p.cz);
            Board.BoardMain.SetCollisionGridValue(Misc.COLOUR(p.type), destx, destz);
        }
        if (Config.GAME_DEBUG_COLLISION_GRID == 1)
        {
            Board.BoardMain.PrintCollisionGrid(false);
        }
        return true;
    }

    /// <summary>
    /// Returns whether any enabled, living enemy piece could, by piece rules alone, move onto the
    /// square of the king of the side on turn. It returns false when that side has no king on the
    /// board. As a side effect it overwrites WillEncounterEnemyPieceOnMove and CastlingRookId
    /// through MovePiece.
    /// </summary>
    public static bool InCheck()
    {
        bool result = false;
        Piece piece = null;
        Pieces.InCheckBishop = false;
        Pieces.InCheckKnight = false;
        Pieces.InCheckPawn = false;
        Pieces.InCheckQueen = false;
        Pieces.InCheckRook = false;
        int i = 0;
        while (i < Board.BoardMain.pieces.Length)
        {
            piece = Board.BoardMain.pieces[i];
            // Keeps white pieces when turn is 0 and black pieces otherwise. The first king of that
            // colour stops the scan, and i equal to pieces.Length afterwards means none was found.
            if ((Board.BoardMain.turn == 0 || !Misc.ISWHITE(piece.type)) && (Board.BoardMain.turn != 0 || Misc.ISWHITE(piece.type)))
            {
                if (Misc.NEUTRAL(piece.type) == Config.PIECE_KING)
                {
                    break;
                }
            }
            i++;
        }
        if (i != Board.BoardMain.pieces.Length)
        {
            Piece king = piece;
            for (i = 0; i < Board.BoardMain.pieces.Length; i++)
            {
                piece = Board.BoardMain.pieces[i];
                if (Misc.ISWHITE(king.type) != Misc.ISWHITE(piece.type))
                {
                    if (piece.isEnabled)
                    {
                        if ((piece.flags & GenericObject.FLAG_DEAD) == 0)
                        {
                            // A piece that could move onto the king's square gives check. The loop
                            // carries on, so several attacker flags can be set in one call.
                            if (Pieces.MovePiece(piece, king.cx, king.cz, true, null, false))
                            {
                                result = true;
                                int kind = Misc.NEUTRAL(piece.type);
                                if (kind == Config.PIECE_BISHOP)
                                {
                                    Pieces.InCheckBishop = true;
                                }
                                else
                                {
                                    if (kind == Config.PIECE_KNIGHT)
                                    {
                                        Pieces.InCheckKnight = true;
                                    }
                                    else
                                    {
                                        if (kind == Config.PIECE_PAWN)
                                        {
                                            Pieces.InCheckPawn = true;
                                        }
                                        else
                                        {
                                            if (kind == Config.PIECE_QUEEN)
                                            {
                                                Pieces.InCheckQueen = true;
                                            }
                                            else
                                            {
                                                if (kind == Config.PIECE_ROOK)
                                                {
                                                    Pieces.InCheckRook = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Stops p's animation and settles what its move caused. A dying piece is removed, and game is
    /// set if that leaves its side without pieces. Otherwise the opponent is checked for any move,
    /// a pawn on its last row is promoted, and the turn is written. It returns 1, or 0 in a
    /// networked game when the remote side is now on turn. ClearCyclingFlag passes that value
    /// through and ends the turn once no piece is animating.
    /// </summary>
    public static int ConsequenceOfMove(Piece p)
    {
        int enemyMask;
        // enemyMask is the opposite colour's mask. Example: for a white piece it is PIECE_BTYPE.
        enemyMask = ((p.type & Config.PIECE_WTYPE) == 0) ? Config.PIECE_WTYPE : Config.PIECE_BTYPE;
        p.anim.stop(p);
        p.isKillingOnFinalMove = false;
        int result;
        if (p.dir == GenericObject.DIR_DYING)
        {
            Board.Log("consequence_of_move: piece (" + p.pname + ") is dying...killing it.");
            p.flags |= GenericObject.FLAG_DEAD;
            Board.BoardMain.RemovePiece(p.id);
            int i;
            // Looks for any enabled, living piece of p's own side (type & enemyMask == 0) without
            // the PIECE_SAFE bit. p itself was flagged dead just above, so it is skipped.
            for (i = 0; i < Board.BoardMain.pieces.Length; i++)
            {
                if (Board.BoardMain.pieces[i].isEnabled)
                {
                    if ((Board.BoardMain.pieces[i].type & enemyMask) == 0)
                    {
                        if ((Board.BoardMain.pieces[i].flags & GenericObject.FLAG_DEAD) == 0)
                        {
                            if ((Board.BoardMain.pieces[i].flags & Config.PIECE_SAFE) == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Only the first game-over result is kept, since game must still be 0. It becomes 1
            // when the side that ran out is not black and 2 when it is.
            if (Board.BoardMain.game == 0 && i == Board.BoardMain.pieces.Length)
            {
                Board.BoardMain.game = (((p.type & Config.PIECE_BTYPE) == 0) ? 1 : 2);
                Board.Log("GAME OVER: triggered by no pieces.");
            }
            result = Pieces.ClearCyclingFlag(p, 1);
        }
        else
        {
            bool moveFound = false;
            // Each enabled piece of the other colour is tried on every square, columns 1 to
            // boardWidth and rows 1 to boardLength, with piece rules only. The first legal move
            // ends all three loops. On an 8 by 8 board that is at most 64 test calls per piece.
            for (int i = 0; i < Board.BoardMain.pieces.Length; i++)
            {
                if (Board.BoardMain.pieces[i].isEnabled)
                {
                    if (Pieces.IsWhite(p.id) != Pieces.IsWhite(Board.BoardMain.pieces[i].id))
                    {
                        for (int j = 1; j < Board.BoardMain.boardLength + 1; j++)
                        {
                            for (int k = 1; k < Board.BoardMain.boardWidth + 1; k++)
                            {
                                if (Pieces.MovePiece(Board.BoardMain.pieces[i], k, j, true, null, false))
                                {
                                    moveFound = true;
                                    break;
                                }
                            }
                            if (moveFound)
                            {
                                break;
                            }
                        }
                        if (moveFound)
                        {
                            break;
                        }
                    }
                }
            }
            // When the opponent has no move and the game is still on, game becomes 10, which is
            // logged as triggered by no moves.
            if (Board.BoardMain.game == 0 && !moveFound)
            {
                Board.Log("GAME OVER: triggered by no moves.\n");
                Board.BoardMain.game = 10;
                result = Pieces.ClearCyclingFlag(p, 1);
            }
            else
            {
                if (Misc.NEUTRAL(p.type) == Config.PIECE_PAWN)
                {
                    // A white pawn promotes on row 1 and a black pawn on row 8, matching the rows
                    // MovePiece reports to faile.
                    if (((p.type & Config.PIECE_WTYPE) != 0 && p.cz == 1) || ((p.type & Config.PIECE_BTYPE) != 0 && p.cz == 8))
                    {
                        Board.BoardMain.promotionPiece = p.id;
                        Board.Log("Promoting piece 0: n=" + Board.BoardMain.networked + ", t=" + Board.BoardMain.turn + ", c=" + Board.BoardMain.colour + ", cmp=" + Board.BoardMain.computer);
                        // The choice menu opens when the local player made this move. Against the
                        // computer or a remote player, MovePiece has already flipped the turn, so
                        // turn 0 with local colour black means black just moved. In a local game
                        // the menu always opens. ChangeTurn gives the turn back to the promoting
                        // side until PromotePiece flips it again.
                        if (((Board.BoardMain.networked || Board.BoardMain.isBluetooth || Board.BoardMain.computer) && ((Board.BoardMain.turn == 0 && Board.BoardMain.colour == Config.PIECE_BTYPE) || (Board.BoardMain.turn != 0 && Board.BoardMain.colour == Config.PIECE_WTYPE))) || (!Board.BoardMain.computer && !Board.BoardMain.networked && !Board.BoardMain.isBluetooth))
                        {
                            Board.Log("Promoting piece 1!");
                            Board.BoardMain.promotionPending = true;
                            Board.BoardMain.ChangeTurn();
                            Menu.ShowPromotion(true);
                        }
                        else
                        {
                            // A remote move string carries the chosen piece as its fifth
                            // character: N, B or R. Any other letter, or a string of four
                            // characters or fewer, gives a queen.
                            if (Board.BoardMain.networked || Board.BoardMain.isBluetooth)
                            {
                                if (Networking.GetLatestMoveValue.Length > 4)
                                {
                                    char promoteLetter = Networking.GetLatestMoveValue[4];
                                    if (promoteLetter == 'N')
                                    {
                                        Pieces.PromotePiece(p, Config.PIECE_KNIGHT);
                                    }
                                    else
                                    {
                                        if (promoteLetter == 'B')
                                        {
                                            Pieces.PromotePiece(p, Config.PIECE_BISHOP);
                                        }
                                        else
                                        {
                                            if (promoteLetter == 'R')
                                            {
                                                Pieces.PromotePiece(p, Config.PIECE_ROOK);
                                            }
                                            else
                                            {
                                                Pieces.PromotePiece(p, Config.PIECE_QUEEN);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Pieces.PromotePiece(p, Config.PIECE_QUEEN);
                                }
                            }
                            else
                            {
                                if (Board.BoardMain.computer)
                                {
                                    // The computer's choice is taken from
                                    // faile.BoardScorePromoteType.
                                    Pieces.PromotePiece(p, faile.BoardScorePromoteType);
                                }
                                else
                                {
                                    Board.BoardMain.promotionPending = true;
                                    Board.BoardMain.ChangeTurn();
                                    result = Pieces.ClearCyclingFlag(p, 1);
                                    return result;
                                }
                            }
                        }
                    }
                }
                // Pieces flagged PIECE_FOREIGN skip WriteTurn here.
                if ((p.flags & Config.PIECE_FOREIGN) == 0)
                {
                    Board.BoardMain.WriteTurn();
                }
                // In a networked or Bluetooth game, when the remote side is now on turn, the
                // result is 0 instead of 1.
                if (Board.BoardMain.networked || Board.BoardMain.isBluetooth)
                {
                    if ((Board.BoardMain.turn == 0 && Board.BoardMain.colour == Config.PIECE_BTYPE) || (Board.BoardMain.turn != 0 && Board.BoardMain.colour == Config.PIECE_WTYPE))
                    {
                        result = Pieces.ClearCyclingFlag(p, 0);
                        return result;
                    }
                }
                result = Pieces.ClearCyclingFlag(p, 1);
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces pawn p by a new object of the given kind, keeping p's id, colour bits and
    /// GameObject name. The pawn object is hidden below the board with its renderer off and kept in
    /// goBeforePromotion, and typeBeforePromotion keeps the old type. The last history entry gets
    /// the promote kind, and faile's last move is undone and replayed with it. When the local
    /// player chose (promotionPending), this call also closes the menu, flips the turn and runs
    /// EndTurn, which ClearCyclingFlag skipped.
    /// </summary>
    public static void PromotePiece(Piece p, int type)
    {
        type = Misc.NEUTRAL(type);
        Board.Log("PromotePiece: id=" + p.id + ", p.type=" + p.type + ", promotetype=" + type);
        p.typeBeforePromotion = p.type;
        // p's WTYPE and BTYPE bits are kept and ORed with the neutral kind.
        p.type = (type | (p.type & (Config.PIECE_WTYPE | Config.PIECE_BTYPE)));
        p.goBeforePromotion = p.go;
        string cloneName;
        // Any kind other than rook, knight or bishop gets the queen template.
        if (type == Config.PIECE_ROOK)
        {
            cloneName = Board.ROOK_CLONE_NAME;
        }
        else
        {
            if (type == Config.PIECE_KNIGHT)
            {
                cloneName = Board.KNIGHT_CLONE_NAME;
            }
            else
            {
                if (type == Config.PIECE_BISHOP)
                {
                    cloneName = Board.BISHOP_CLONE_NAME;
                }
                else
                {
                    cloneName = Board.QUEEN_CLONE_NAME;
                }
            }
        }
        // The template is found by name in the scene and cloned at the pawn's pose, then dropped
        // to y = 0. GameObject.Find returns only active objects, so the template must be active.
        p.go = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find(cloneName), p.go.transform.position, p.go.transform.rotation);
        Vector3 position = p.go.transform.position;
        position.y = 0;
        p.go.transform.position = position;
        Board.BoardMain.EnableMeshRenderer(p.go, true);
        Vector3 pawnPosition = p.goBeforePromotion.transform.position;
        pawnPosition.y = Config.SIX_FEET_UNDER;
        p.goBeforePromotion.transform.position = pawnPosition;
        Board.BoardMain.EnableMeshRenderer(p.goBeforePromotion, false);
        // The rotation comes from OrigPieceRotation at the index FindPiece returns for the new
        // type, and the scale is reset to 1 on every axis.
        int id = Board.BoardMain.FindPiece(p.type, true);
        p.go.transform.rotation = Board.OrigPieceRotation[id];
        Vector3 localScale = p.go.transform.localScale;
        localScale.x = 1f;
        p.go.transform.localScale = localScale;
        localScale = p.go.transform.localScale;
        localScale.y = 1f;
        p.go.transform.localScale = localScale;
        localScale = p.go.transform.localScale;
        localScale.z = 1f;
        p.go.transform.localScale = localScale;
        // The clone takes the pawn object's name, since ClickedBoardOrPiece looks pieces up
        // through GetPiece by GameObject name.
        p.go.name = p.goBeforePromotion.name;
        Board.BoardMain.SetPieceColour(p.go, p.type);
        Move move = null;
        // Only the newest history entry gets the promote kind, and GetLastMoveString reads that
        // same entry when EndTurn sends the move.
        if (Board.BoardMain.historyOfMoves.length > 0)
        {
            move = (Move)Board.BoardMain.historyOfMoves[Board.BoardMain.historyOfMoves.length - 1];
            move.promote = type;
        }
        Board.Log("PromotePiece: " + Board.BoardMain.promotionPending);
        // faile.instance.undo(1) followed by manual_move swaps the queen promotion that MovePiece
        // gave faile for the chosen kind.
        if (Board.BoardMain.promotionPending)
        {
            if (move != null)
            {
                faile.instance.undo(1);
                faile.manual_move(move.fromX, move.fromZ, move.toX, move.toZ, move.promote, false, true);
            }
            Menu.ShowPromotion(false);
            Board.BoardMain.promotionPending = false;
            Board.BoardMain.promotionPiece = -1;
            Menu.SetUndoButton(Board.BoardMain.historyOfMoves.length != 0);
            Board.BoardMain.ChangeTurn();
            Menu.instance.MenuInGameCheck.enabled = Pieces.InCheck();
            faile.SearchRootStart = (faile.SearchRootOn = true);
            Pieces.EndTurn();
        }
        else
        {
            // For a remote player's promotion faile gets the same undo and replay, and a Bluetooth
            // game also sets SearchRootStart and SearchRootOn.
            if (Board.BoardMain.networked || Board.BoardMain.isBluetooth)
            {
                if (move != null)
                {
                    faile.instance.undo(1);
                    faile.manual_move(move.fromX, move.fromZ, move.toX, move.toZ, move.promote, false, true);
                }
                if (Board.BoardMain.isBluetooth)
                {
                    faile.SearchRootStart = (faile.SearchRootOn = true);
                }
            }
        }
    }

    /// <summary>
    /// Begins the death of p, captured by killer. Once p is dead or already dying, further calls
    /// return at once. When a networked game is being loaded, only the grid may change and no
    /// animation plays. Otherwise p gets a single DIR_DYING step, the board's cycling bit,
    /// particles, two sounds and its animation.
    /// </summary>
    public static void StartPieceDestruction(Piece p, Piece killer)
    {
        if ((p.flags & GenericObject.FLAG_DEAD) != 0)
        {
            return;
        }
        if (p.dir == GenericObject.DIR_DYING)
        {
            return;
        }
        // killer's cx and cz already hold its destination. After en passant the victim is on
        // another row, so its cell is cleared. After a normal capture the killer now occupies the
        // victim's cell, so that cell keeps the killer's value.
        if (killer.cz != p.cz)
        {
            Board.BoardMain.SetCollisionGridValue(0, p.cx, p.cz);
        }
        if (!Board.BoardMain.networkedLoadingGame)
        {
            p.dir = GenericObject.DIR_DYING;
            p.nmoves = 1;
            p.moves = new int[p.nmoves];
            p.moves[0] = p.dir;
            Board.BoardMain.cycling = (Board.BoardMain.cycling | GenericObject.FLAG_CYCLING);
            Pieces.DisplayCollisionParticles(p, killer);
            p.PlaySound(Config.SOUND_ATTACK);
            p.PlaySound(Config.SOUND_DEATH);
            Pieces.MoveAnimPlay(p);
        }
    }

    /// <summary>
    /// Writes a fixed log line and does nothing else.
    /// </summary>
    public static void test()
    {
        Board.Log("1.1");
    }

    /// <summary>
    /// Returns returnVal unchanged. If any piece still has FLAG_CYCLING and a direction other than
    /// DIR_CUSTOM, the board stays in its cycling state. Otherwise the board bit is cleared, the
    /// attack highlight starts fading and EndTurn runs, unless a promotion choice is pending, in
    /// which case PromotePiece calls EndTurn later.
    /// </summary>
    public static int ClearCyclingFlag(Piece p, int returnVal)
    {
        int i = 0;
        while (i < Board.BoardMain.pieces.Length)
        {
            if ((Board.BoardMain.pieces[i].flags & GenericObject.FLAG_CYCLING) != 0 && Board.BoardMain.pieces[i].dir != GenericObject.DIR_CUSTOM)
            {
                Board.Log("**** Piece " + Board.BoardMain.pieces[i].id.ToString() + " is the culprit. " + Board.BoardMain.pieces[i].flags.ToString());
                break;
            }
            i++;
        }
        if (i == Board.BoardMain.pieces.Length)
        {
            Board.Log("****** Unsetting the flag_cycling flag.");
            // The XOR runs only after the bit is tested, so it can only clear the bit and never
            // sets it.
            if ((Board.BoardMain.cycling & GenericObject.FLAG_CYCLING) != 0)
            {
                Board.BoardMain.cycling = Misc.XOR(Board.BoardMain.cycling, GenericObject.FLAG_CYCLING);
            }
            Board.StartFadeAttackHighlight();
            if (!Board.BoardMain.promotionPending)
            {
                Pieces.EndTurn();
            }
        }
        Board.Log("******* p.flags=" + p.flags.ToString());
        return returnVal;
    }

    /// <summary>
    /// Closes the turn. It records the turn's start time and sends the last move to a networked or
    /// Bluetooth opponent unless a game is being loaded. It also turns the camera for local
    /// two-player 3D play with auto-rotate, checks achievements and writes the turn. historyOfMoves
    /// must hold at least one entry whenever a move is sent.
    /// </summary>
    public static void EndTurn()
    {
        Board.BoardMain.inBetweenTurns = false;
        Board.BoardMain.timeTurnStart = Time.time;
        if (Board.BoardMain.networked && !Board.BoardMain.networkedLoadingGame)
        {
            Networking.MakeMove(Pieces.GetLastMoveString());
        }
        else
        {
            if (Board.BoardMain.isBluetooth && !Board.BoardMain.networkedLoadingGame)
            {
                WiFiBluetooth.SendMove(Pieces.GetLastMoveString());
            }
        }
        if (Board.BoardMain.is2PlayerLocal && Menu.autoRotate && Menu.GraphicsModeIs3D)
        {
            Camera2PlayerRotate.RotateToView(Board.BoardMain.turn);
        }
        GCAchievements.IsAchievementAccomplished();
        Board.BoardMain.WriteTurn();
    }

    /// <summary>
    /// Formats the newest history entry with faile.convert_move_coord_to_string, passing the
    /// entry's promote kind so a promotion is included in the string.
    /// </summary>
    public static string GetLastMoveString()
    {
        Move move = (Move)Board.BoardMain.historyOfMoves[Board.BoardMain.historyOfMoves.length - 1];
        return faile.convert_move_coord_to_string(move.fromX, move.fromZ, move.toX, move.toZ, move.promote, true);
    }

    /// <summary>
    /// Builds a DirMagnitude: signed deltas, their signs (-1, 0 or 1), absolute values, mag as the
    /// larger absolute delta, and one of eight directions, with smaller cz counting as north. (2,8)
    /// to (3,6) gives deltas 1 and -2, signs 1 and -1, mag 2 and DIR_NE. The sign step traces a
    /// real path only for straight or exact diagonal moves, which is why the Legal*Move checks
    /// refuse other shapes before walking it. A destination equal to the start gives dir -1 and mag
    /// 1.
    /// </summary>
    public static DirMagnitude GetDirectionAndMagnitude(Piece p, int destx, int destz)
    {
        DirMagnitude dirMagnitude = new DirMagnitude();
        dirMagnitude.dir = GenericObject.DIR_CUSTOM;
        int dx = destx - p.cx;
        int dz = destz - p.cz;
        dirMagnitude.deltaX = dx;
        dirMagnitude.deltaZ = dz;
        dirMagnitude.deltaXNormalized = 0;
        dirMagnitude.deltaZNormalized = 0;
        if (dx > 0)
        {
            dirMagnitude.deltaXNormalized = 1;
        }
        else
        {
            if (dx < 0)
            {
                dirMagnitude.deltaXNormalized = -1;
            }
        }
        if (dz > 0)
        {
            dirMagnitude.deltaZNormalized = 1;
        }
        else
        {
            if (dz < 0)
            {
                dirMagnitude.deltaZNormalized = -1;
            }
        }
        dirMagnitude.deltaXAbs = Mathf.Abs(dx);
        dirMagnitude.deltaZAbs = Mathf.Abs(dz);
        dirMagnitude.mag = ((dirMagnitude.deltaXAbs <= dirMagnitude.deltaZAbs) ? dirMagnitude.deltaZAbs : dirMagnitude.deltaXAbs);
        DirMagnitude result;
        if (dz < 0)
        {
            if (dx < 0)
            {
                dirMagnitude.dir = GenericObject.DIR_NW;
            }
            else
            {
                if (dx > 0)
                {
                    dirMagnitude.dir = GenericObject.DIR_NE;
                }
                else
                {
                    dirMagnitude.dir = GenericObject.DIR_UP;
                }
            }
        }
        else
        {
            if (dz > 0)
            {
                if (dx < 0)
                {
                    dirMagnitude.dir = GenericObject.DIR_SW;
                }
                else
                {
                    if (dx > 0)
                    {
                        dirMagnitude.dir = GenericObject.DIR_SE;
                    }
                    else
                    {
                        dirMagnitude.dir = GenericObject.DIR_DN;
                    }
                }
            }
            else
            {
                if (dx < 0)
                {
                    dirMagnitude.dir = GenericObject.DIR_LT;
                }
                else
                {
                    if (dx > 0)
                    {
                        dirMagnitude.dir = GenericObject.DIR_RT;
                    }
                    else
                    {
                        dirMagnitude.mag = 1;
                        dirMagnitude.dir = -1;
                        result = dirMagnitude;
                        return result;
                    }
                }
            }
        }
        result = dirMagnitude;
        return result;
    }

    /// <summary>
    /// Returns the WTYPE bit of the piece with that id, not a 0 or 1 flag. Callers compare it with
    /// 0 or with another IsWhite result.
    /// </summary>
    public static int IsWhite(int id)
    {
        return Board.BoardMain.pieces[id].type & Config.PIECE_WTYPE;
    }

    /// <summary>
    /// Reads the collision grid of testWithThisBoard, or of Board.BoardMain when it is null. Every
    /// Legal*Move check reads squares through this method, and looks up capture targets through
    /// FindPiece below.
    /// </summary>
    public static int GetCollisionGridValue(int destx, int destz, Board testWithThisBoard)
    {
        int result;
        if (testWithThisBoard != null)
        {
            result = testWithThisBoard.GetCollisionGridValue(destx, destz);
        }
        else
        {
            result = Board.BoardMain.GetCollisionGridValue(destx, destz);
        }
        return result;
    }

    public static int FindPiece(int destx, int destz, Board testWithThisBoard)
    {
        int result;
        if (testWithThisBoard != null)
        {
            result = testWithThisBoard.FindPiece(destx, destz);
        }
        else
        {
            result = Board.BoardMain.FindPiece(destx, destz);
        }
        return result;
    }

    /// <summary>
    /// Clones the exploding-chunk effect in the victim's colour, Black when p is null, and starts
    /// its emitter at the victim's x and z; a null p puts the effect at y -5 instead. The loop body
    /// runs once, for i = 1. When several ParticleEmitter components sit under the clone, only the
    /// last one found is started. With none, nothing is emitted.
    /// </summary>
    public static void DisplayCollisionParticles(Piece p, Piece killer)
    {
        ParticleEmitter particleEmitter = null;
        for (int i = 1; i <= 1; i++)
        {
            string effectName;
            if (i == 1)
            {
                effectName = "ParticleChunkExplode";
            }
            else
            {
                effectName = string.Empty;
            }
            effectName = effectName + ((p == null || !Misc.ISWHITE(p.type)) ? "Black" : "White");
            GameObject template = (GameObject)Board.GOLookup[effectName];
            GameObject effect = (GameObject)UnityEngine.Object.Instantiate(template, template.transform.position, template.transform.rotation);
            foreach (ParticleEmitter emitter in effect.GetComponentsInChildren(typeof(ParticleEmitter)))
            {
                particleEmitter = emitter;
            }
            if (particleEmitter != null)
            {
                if (p != null)
                {
                    Vector3 position = effect.transform.position;
                    position.x = p.go.transform.position.x;
                    effect.transform.position = position;
                    position = effect.transform.position;
                    position.z = p.go.transform.position.z;
                    effect.transform.position = position;
                }
                else
                {
                    Vector3 position = effect.transform.position;
                    position.y = -5f;
                    effect.transform.position = position;
                }
                particleEmitter.emit = true;
            }
        }
    }

    /// <summary>
    /// Clones go at its own position and rotation.
    /// </summary>
    public static GameObject CopyObject(GameObject go)
    {
        return (GameObject)UnityEngine.Object.Instantiate(go, go.transform.position, go.transform.rotation);
    }
}
