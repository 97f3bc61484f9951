/// <summary>
/// One move of the engine: from and target squares on faile's board and the piece kind promoted
/// to (0 for none).
/// </summary>
[System.Serializable]
public class move_s
{
	public int from;
	public int target;
	public int promoted;
}
