using UnityEngine;

/// <summary>Keeps which piece is selected, as FLAG_SELECTED on the board's pieces.</summary>
public class PieceSelector {
	/// <summary>
	/// Marks the piece whose object is go as selected and clears the mark on every other piece;
	/// null clears the selection. Returns false only when go is no piece's object.
	/// </summary>
	public static bool Select(GameObject go) {
		bool found = go == null;
		foreach (Piece p in Board.BoardMain.pieces) {
			if (p == null) continue;
			if (go != null && p.go == go) {
				p.flags |= GenericObject.FLAG_SELECTED;
				found = true;
			} else {
				p.flags &= ~GenericObject.FLAG_SELECTED;
			}
		}
		return found;
	}
}
