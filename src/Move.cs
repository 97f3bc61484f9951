/// <summary>
/// One move of a game's history: the piece type, its squares and the piece it promoted to.
/// </summary>
[System.Serializable]
public class Move
{
	public int type;
	public int fromX;
	public int fromZ;
	public int toX;
	public int toZ;
	public int promote;
}
