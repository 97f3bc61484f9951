/// <summary>
/// A thing on the board: its id, type, flags and direction, its board square (cx, cy, cz), its
/// world position (x, y, z), its per-cycle velocity and the counters GenericAnimation runs on.
/// </summary>
[System.Serializable]
public class GenericObject {
	/// <summary>
	/// Flag bits sit below Config's PIECE_ flags (0x20000 and up), which share the same field.
	/// FLAG_CYCLING is set while an animation runs; Board.cycling uses the same bit.
	/// </summary>
	public const int FLAG_CYCLING = 0x1;
	public const int FLAG_DEAD = 0x2;
	public const int FLAG_SELECTED = 0x4;

	/// <summary>
	/// Directions of one step, an index into GenericAnimation's step tables; all fit in the low
	/// byte of a queued move (Piece.cycle masks with 0xFF). North is decreasing cz, east increasing
	/// cx. A knight variant goes one square along its doubled letter and half a square along the
	/// other, so its two steps land on the knight's square.
	/// </summary>
	public const int DIR_UP = 1;
	public const int DIR_DN = 2;
	public const int DIR_LT = 3;
	public const int DIR_RT = 4;
	public const int DIR_NE = 5;
	public const int DIR_NW = 6;
	public const int DIR_SE = 7;
	public const int DIR_SW = 8;
	public const int DIR_NNE = 9;
	public const int DIR_NEE = 10;
	public const int DIR_NNW = 11;
	public const int DIR_NWW = 12;
	public const int DIR_SSE = 13;
	public const int DIR_SEE = 14;
	public const int DIR_SSW = 15;
	public const int DIR_SWW = 16;
	public const int DIR_HORIZONTAL_WRAP_W = 17;
	public const int DIR_HORIZONTAL_WRAP_E = 18;
	public const int DIR_CUSTOM = 19;
	public const int DIR_DYING = 20;

	/// <summary>Marks animCallbackTrigger as "call back at cycle (trigger &amp; ~ANIMCB_ATCUSTOM)".</summary>
	public const int ANIMCB_ATCUSTOM = 0x10000;

	public int id = 0;
	public int type = 0;
	public int flags = 0;
	public int dir = 0;
	public int cx = 0;
	public float cy = 0;
	public int cz = 0;
	public float x = 0;
	public float y = 0;
	public float z = 0;
	public float velocityX = 0;
	public float velocityY = 0;
	public float velocityZ = 0;
	/// <summary>Index of the last cycle of the running animation.</summary>
	public int animTo = 0;
	public int animCallbackTrigger = 0;
}
