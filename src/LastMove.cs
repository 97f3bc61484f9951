/// <summary>
/// An undo slot: the piece moved, the square it came from, the piece it took and the last-move
/// markers before it.
/// </summary>
[System.Serializable]
public class LastMove
{
	public int pieceID = -1;
	public int cx;
	public int cz;
	public int killedPieceID = -1;
	public int lastMoveFromCX = -1;
	public int lastMoveFromCZ = -1;
	public int lastMoveToCX = -1;
	public int lastMoveToCZ = -1;
}
