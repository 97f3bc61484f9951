using System;
using UnityEngine;

/// <summary>
/// Script on the camera: puts it at one of four views of the board at once (SetToView) or turns
/// it there over frames (RotateToView). The board is centred on the world origin, white's side at
/// -x and black's at +x (Board.SetPiece); the camera looks at the centre.
/// </summary>
[System.Serializable]
public class Camera2PlayerRotate : MonoBehaviour {
	/// <summary>The 3D views equal Board.turn (0 white, 1 black), so RotateToView(turn) faces the side to move.</summary>
	public const int WHITE_3D_VIEW = 0;
	public const int BLACK_3D_VIEW = 1;
	public const int WHITE_2D_VIEW = 2;
	public const int BLACK_2D_VIEW = 3;

	public static Camera2PlayerRotate instance;

	public float rotateSeconds = 1f;

	/// <summary>
	/// Per view: turn about the vertical axis, angle below the horizon and distance from the centre.
	/// 3D views lie inside MainLoop's tilt and zoom limits; 2D views look straight down.
	/// </summary>
	private static float[] YAW = { 90, -90, 90, -90 };
	private static float[] PITCH = { 45, 45, 90, 90 };
	private static float[] DISTANCE = { 30, 30, 30, 30 };

	private float[] from = new float[3];
	private float[] to = new float[3];
	private float t = 1f;

	public virtual void Awake() {
		instance = this;
	}

	public virtual void SetToView(int view) {
		t = 1f;
		Place(YAW[view], PITCH[view], DISTANCE[view]);
	}

	public static void RotateToView(int view) {
		if (instance != null) instance.Begin(view);
	}

	public static bool CameraIsRotating() {
		return instance != null && instance.t < 1f;
	}

	/// <summary>Starts from where the camera is now (the player may have spun or zoomed it), the short way round.</summary>
	protected virtual void Begin(int view) {
		Vector3 f = transform.forward;
		Vector3 u = transform.up;
		from[0] = (float)(Math.Atan2(f.x + u.x, f.z + u.z) * 180 / Math.PI);
		from[1] = (float)(Math.Asin(Math.Max(-1f, Math.Min(1f, -f.y))) * 180 / Math.PI);
		from[2] = transform.position.magnitude;
		float turn = (YAW[view] - from[0]) % 360;
		if (turn > 180) turn -= 360;
		if (turn < -180) turn += 360;
		to[0] = from[0] + turn;
		to[1] = PITCH[view];
		to[2] = DISTANCE[view];
		t = 0f;
	}

	public virtual void Update() {
		if (t >= 1f) return;
		t = Math.Min(1f, t + Time.deltaTime / rotateSeconds);
		float s = t * t * (3 - 2 * t);
		Place(from[0] + (to[0] - from[0]) * s, from[1] + (to[1] - from[1]) * s, from[2] + (to[2] - from[2]) * s);
	}

	protected virtual void Place(float yaw, float pitch, float distance) {
		transform.rotation = Quaternion.identity;
		transform.position = new Vector3(0, 0, -distance);
		transform.RotateAround(Vector3.zero, Vector3.right, pitch);
		transform.RotateAround(Vector3.zero, Vector3.up, yaw);
	}
}
