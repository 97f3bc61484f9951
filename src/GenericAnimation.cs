using UnityEngine;

/// <summary>
/// Runs one step of a piece's move: each cycle moves the piece by the next entry of the per-cycle
/// offsets, in the direction of its dir, and its GameObject with it.
/// </summary>
[System.Serializable]
public class GenericAnimation {
	/// <summary>The offsets run once, with no frame animation of the model.</summary>
	public const int ANIM_ONECYCLE_NOANIM = 1;

	/// <summary>
	/// Squares one step crosses along cx and along cz, indexed by GenericObject.DIR_ value. A wrap
	/// goes the long way round, as its offsets say; DIR_CUSTOM and DIR_DYING move only in y.
	/// </summary>
	private static float[] STEP_CX = { 0, 0, 0, -1, 1, 1, -1, 1, -1, 0.5f, 1, -0.5f, -1, 0.5f, 1, -0.5f, -1, -1, 1, 0, 0 };
	private static float[] STEP_CZ = { 0, -1, 1, 0, 0, -1, -1, 1, 1, -1, -0.5f, -1, -0.5f, 1, 0.5f, 1, 0.5f, 0, 0, 0, 0 };

	private float[] dx;
	private float[] dy;
	private float[] dz;
	private int frame = 0;

	/// <summary>
	/// Starts a step: sets FLAG_CYCLING, animTo and animCallbackTrigger, and takes x, y, z from the
	/// piece's GameObject. The offsets run once (mode and loop are the caller's form: its only mode
	/// is ANIM_ONECYCLE_NOANIM).
	/// </summary>
	public virtual void play(Piece obj, int mode, float[] dx, float[] dy, float[] dz, bool loop, int trigger) {
		this.dx = dx;
		this.dy = dy;
		this.dz = dz;
		frame = 0;
		obj.animTo = dx.Length - 1;
		obj.animCallbackTrigger = trigger;
		obj.flags |= GenericObject.FLAG_CYCLING;
		Vector3 v = obj.go.transform.position;
		obj.x = v.x;
		obj.y = v.y;
		obj.z = v.z;
	}

	/// <summary>
	/// One cycle: moves the piece (board z runs along world x and board x along world z, as in
	/// Board.SetPiece; the offsets carry the sign of Board.moveAmountX/Z), calls the piece back at
	/// the trigger cycle, and after the last entry stops, which clears FLAG_CYCLING.
	/// Returns 1 when it moved the piece.
	/// </summary>
	public virtual int cycle(Piece obj) {
		if (dx == null) return 0;
		int i = frame++;
		int d = obj.dir & 0xFF;
		obj.x += dx[i] * STEP_CZ[d];
		obj.y += dy[i];
		obj.z += dz[i] * STEP_CX[d];
		obj.go.transform.position = new Vector3(obj.x, obj.y, obj.z);
		if ((obj.animCallbackTrigger & GenericObject.ANIMCB_ATCUSTOM) != 0 && i == (obj.animCallbackTrigger & ~GenericObject.ANIMCB_ATCUSTOM)) obj.animCallbackFunction();
		// The callback may have stopped this animation or started the next one.
		if (dx != null && frame == i + 1 && frame > obj.animTo) stop(obj);
		return 1;
	}

	public virtual void stop(Piece obj) {
		dx = dy = dz = null;
		obj.flags &= ~GenericObject.FLAG_CYCLING;
	}
}
