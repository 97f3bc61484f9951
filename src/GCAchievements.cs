/*
 * Checks the finished game held in Board.BoardMain and queues Game Center achievements, each worth
 * 100, through GameCenter.QueueAchievement. It decides whether the local player beat an opponent,
 * then tests the winning text, the number of moves, which piece types are giving check, and how
 * many pieces of each side survive.
 */
using UnityEngine;
using System;
[Serializable]
public class GCAchievements : MonoBehaviour {
    public static void IsAchievementAccomplished() {
        if (Board.BoardMain == null || Board.BoardMain.game == 0) return;
        // This method reads checkedAchievementsAfterGame but never sets it, so the caller must set
        // it to stop achievements being queued twice.
        if (Board.BoardMain.checkedAchievementsAfterGame) return;
        bool weWon = false;
        // A win counts only in a game that was not resigned or loaded to completion, played
        // against a computer, networked or Bluetooth opponent, where game 1 pairs with black or
        // game 2 with white; for example, game 2 with colour PIECE_WTYPE (4) sets weWon.
        if (!Board.BoardMain.networkedGameResigned && !Board.BoardMain.gameLoadedToCompletion) {
          if (Board.BoardMain.computer || Board.BoardMain.networked || Board.BoardMain.isBluetooth)
            if ((Board.BoardMain.game == 1 && Board.BoardMain.colour == Config.PIECE_BTYPE) || (Board.BoardMain.game == 2 && Board.BoardMain.colour == Config.PIECE_WTYPE)) weWon = true;
        }
        Board.Log("IsAchievementAccomplished: moves="+Board.BoardMain.historyOfMoves.length +", ts="+Board.BoardMain.turnString+", weWon="+weWon + ", resign=" + Board.BoardMain.networkedGameResigned + ", loadedComplete=" + Board.BoardMain.gameLoadedToCompletion);
        if (Board.BoardMain.computer && !Board.BoardMain.networked && !Board.BoardMain.gameLoadedToCompletion && Board.BoardMain.turnString == "You won!") GameCenter.QueueAchievement("First_computer_win", 100);
        /* You won! or other team wins! after 5 or 6 moves only */
        if (!Board.BoardMain.networkedGameResigned && !Board.BoardMain.gameLoadedToCompletion)
        if (Board.BoardMain.historyOfMoves.length == 5 || Board.BoardMain.historyOfMoves.length == 6)
        if (Board.BoardMain.turnString == "You won!" || Board.BoardMain.turnString == "Black wins!" || Board.BoardMain.turnString == "White wins!") GameCenter.QueueAchievement("Three_move_checkmate", 100);
        /* You won or other team wins after 4 moves only */
        if (!Board.BoardMain.networkedGameResigned && !Board.BoardMain.gameLoadedToCompletion && Board.BoardMain.historyOfMoves.length == 4)
        if (Board.BoardMain.turnString == "You won!" || Board.BoardMain.turnString == "Black wins!" || Board.BoardMain.turnString == "White wins!") GameCenter.QueueAchievement("Two_move_checkmate", 100);

        if (weWon && Board.BoardMain.historyOfMoves.length > 3) {
          Move lastMove = (Move)Board.BoardMain.historyOfMoves[Board.BoardMain.historyOfMoves.length - 1];
          if (lastMove != null) {
            // InCheck sets the Pieces.InCheck flags that are read on the lines below, so it has to
            // run before them.
            Pieces.InCheck();
            Board.Log("InCheck: b="+Pieces.InCheckBishop+", n="+Pieces.InCheckKnight+", p="+Pieces.InCheckPawn+", q="+Pieces.InCheckQueen+", r="+Pieces.InCheckRook);
            if (Pieces.InCheckBishop) GameCenter.QueueAchievement("Win_with_Bishop", 100);
            if (Pieces.InCheckKnight) GameCenter.QueueAchievement("Win_with_Knight", 100);
            if (Pieces.InCheckPawn) GameCenter.QueueAchievement("Win_with_Pawn", 100);
            if (Pieces.InCheckRook) GameCenter.QueueAchievement("Win_with_Rook", 100);
          }
        }
        if (weWon) {
          int wCnt = 0, bCnt = 0, wBackCnt = 0, bBackCnt = 0;
          // Null, disabled and dead pieces are skipped, so only pieces still on the board are
          // counted per colour.
          for (int i = 0; i < Board.BoardMain.pieces.Length; i++) {
            Piece p = Board.BoardMain.pieces[i];
            if (p == null) continue;
            if (!p.isEnabled) continue;
            if ( (p.flags & GenericObject.FLAG_DEAD) != 0) continue;
            int type = Misc.NEUTRAL(p.type);
            if (Misc.ISWHITE(p.type)) wCnt++; else bCnt++;
            // Pieces with goBeforePromotion set are left out of the back-piece counts.
            if (p.goBeforePromotion == null) if (type == Config.PIECE_BISHOP || type == Config.PIECE_KING || type == Config.PIECE_KNIGHT || type == Config.PIECE_QUEEN || type == Config.PIECE_ROOK) {
              if (Misc.ISWHITE(p.type)) wBackCnt++; else bBackCnt++;
            }
          }
          Board.Log("A cnts: wCnt="+wCnt+", bCnt="+bCnt+", wBackCnt="+wBackCnt+", bBackCnt="+bBackCnt);
          /* if we won and our team had fewer pieces than the other team */
          if ( ( (Board.BoardMain.colour == Config.PIECE_WTYPE) && wCnt < bCnt) || (Board.BoardMain.colour == Config.PIECE_BTYPE) && bCnt < wCnt) GameCenter.QueueAchievement("Outmanned_but_not_outgunned", 100);
          /* if we won and our team had all back pieces */
          if ( ( (Board.BoardMain.colour == Config.PIECE_WTYPE ) && wBackCnt == 8 ) || ( Board.BoardMain.colour == Config.PIECE_BTYPE) && bBackCnt == 8) GameCenter.QueueAchievement("The_elitists", 100);
        }
    }
}
