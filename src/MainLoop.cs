/*
 * Runs the per-frame loop of a chess game. Update first handles any queued process, then reads
 * input, spins the board, advances the board, and decides whether the engine should think or a
 * networked move should be fetched. GetInput turns mouse presses into button press, release and
 * click calls on Menu by hit-testing the static rectangles, turns drags into rotation of
 * myTransform about the world origin, and turns two-finger pinches into zoom. A horizontal-drag
 * sample buffer and boardVelocityYAxis are shared between GetInput, StopBoardSpin and
 * UpdateBoardSpin. Awake must run first, because it sets myTransform and allocates the sample
 * buffer.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class MainLoop : MonoBehaviour
{
	/// <summary>
	/// Input is read only while this equals 1 or a dialog is on top.
	/// </summary>
	public static int touchActive;

	public static int IgnoreTouch;

	/// <summary>
	/// Set in Awake to this component's transform; drag rotation, spin and pinch zoom all move it.
	/// </summary>
	public static Transform myTransform;

	/// <summary>
	/// The game object of the last collider hit by a tap raycast.
	/// </summary>
	public static GameObject selectedObject;

	public static GameObject selectedPiece;

	/// <summary>
	/// Amount taken off the spin velocity each frame, moving it toward zero.
	/// </summary>
	public float BoardVelocityYAxisFriction;

	public float BoardSpinRotationMultiplier;

	/// <summary>
	/// Length of the swipe sample buffer; Awake reads it once, so a later larger value would index
	/// past the end of the buffer.
	/// </summary>
	public int SwipeInXSamplingCount;

	public float ZoomAmplifier;

	private float MaximumYAngle;

	private float MinimumYAngle;

	private float MaximumYAngleDegrees;

	private float MinimumYAngleDegrees;

	private float ZoomLevelMagnitudeMinimum;

	private float ZoomLevelMagnitudeMaximum;

	/// <summary>
	/// Each promotion flag is set by a press inside its rectangle and cleared when a drag leaves
	/// it; a release inside the rectangle while the flag is set performs the promotion.
	/// </summary>
	public static bool PromoBishopDown;

	public static bool PromoKnightDown;

	public static bool PromoQueenDown;

	public static bool PromoRookDown;

	/// <summary>
	/// Set once from the screen size when the class is initialised; a press counts as the pause
	/// button only when x and y both exceed these values, which is a 55-pixel corner region.
	/// </summary>
	public static int PauseButtonX = Screen.width - 55;

	public static int PauseButtonY = Screen.height - 55;

	public static Rect UndoButtonRect = new Rect(2f, 2f, 39f, 38f);

	/// <summary>
	/// These rectangles are compared directly with Input.mousePosition, in the same pixel
	/// coordinates.
	/// </summary>
	public static Rect ContinueRect = new Rect(Screen.width / 2 - 80, Screen.height / 2 - 32, 236f, 32f);

	public static Rect YesButtonRect = new Rect(Screen.width / 2 - 110, Screen.height / 2 - 50, 78f, 40f);

	public static Rect NoButtonRect = new Rect(Screen.width / 2 + 12, Screen.height / 2 - 50, 78f, 40f);

	public static Rect OKButtonRect = new Rect(Screen.width / 2 - 49, Screen.height / 2 - 50, 78f, 40f);

	public static Rect PromoBishopRect = new Rect((float)(Screen.width / 2 + 20), 5f, 50f, 77f);

	public static Rect PromoKnightRect = new Rect((float)(Screen.width / 2 - 45), 5f, 55f, 77f);

	public static Rect PromoQueenRect = new Rect((float)(Screen.width / 2 + 80), 5f, 50f, 77f);

	public static Rect PromoRookRect = new Rect((float)(Screen.width / 2 - 108), 5f, 48f, 77f);

	/// <summary>
	/// While a rectangle stays zero-sized, Contains never matches, so its button cannot be pressed.
	/// </summary>
	public static Rect TalkButtonRect = new Rect(0f, 0f, 0f, 0f);

	public static Rect ChatButtonRect = new Rect(0f, 0f, 0f, 0f);

	public static Rect ChatKeyboardButtonRect = new Rect(0f, 0f, 0f, 0f);
	
	public static Rect ChatCloseButtonRect = new Rect(0f, 0f, 0f, 0f);

	public static Rect GraphicsModeButtonRect = new Rect(0f, 0f, 0f, 0f);

	/// <summary>
	/// Ring buffer of recent horizontal mouse deltas, indexed by swipeXCount.
	/// </summary>
	private float[] touchLastAverageDiffForX;

	private int swipeXCount;

	private float boardVelocityYAxis;

	private Vector2 LastMousePosition = default(Vector2);

	private bool mouseButtonDown;

	/// <summary>
	/// Time.time of the press, used on release to tell a tap from a drag.
	/// </summary>
	private float MBInitialTimeClicked;

	private static int UnitTestDelayStart;

	private static int UnitTestDelayAmount;

	private static string STATIC_SAVE_NAME = "STATIC_SAVE_CHESS";

	/// <summary>
	/// While this is not None, Update does nothing else.
	/// </summary>
	public static Process QueuedProcess = Process.None;

	private static int QueuedProcessParamInt1 = -1;

	/// <summary>
	/// The angle limits are compared with components of unit vectors, myTransform.up.y and
	/// forward.y; the degree forms are those values times 90, for example 0.1 gives 9 and -0.36
	/// gives -32.4.
	/// </summary>
	public MainLoop()
	{
		BoardVelocityYAxisFriction = 0.3f;
		BoardSpinRotationMultiplier = 5f;
		SwipeInXSamplingCount = 5;
		ZoomAmplifier = 5f;
		MaximumYAngle = 0.1f;
		MinimumYAngle = -0.36f;
		MaximumYAngleDegrees = MaximumYAngle * 90f;
		MinimumYAngleDegrees = MinimumYAngle * 90f;
		ZoomLevelMagnitudeMinimum = 20f;
		ZoomLevelMagnitudeMaximum = 40f;
	}

	public virtual void Awake()
	{
		Board.Log("Mainloop: Awake");
		useGUILayout = false;
		myTransform = base.transform;
		Config.IS_VARIABLE_RESOLUTION = true;
		Application.targetFrameRate = 60;
		// The buffer length is fixed here from SwipeInXSamplingCount.
		touchLastAverageDiffForX = (float[])new UnityScript.Lang.Array(SwipeInXSamplingCount).ToBuiltin(typeof(float));
		Board.Init();
		Misc.InitRandomSeed();
	}

	public virtual void Start()
	{
		Board.Log("MainLoop: start");
	}

	public virtual void OnApplicationQuit()
	{
		Networking.Logout();
		Menu.SaveLobbySettings();
		// Only an unfinished local game is saved. In every other case the save under the fixed
		// name is deleted, so an old game is not restored later.
		if (Board.BoardMain != null && Board.BoardMain.game == 0 && !Board.BoardMain.networked && !Board.BoardMain.isBluetooth)
		{
			Board.BoardMain.Save(STATIC_SAVE_NAME);
		}
		else
		{
			Board.DeleteSavedGame(STATIC_SAVE_NAME);
		}
	}

	/// <summary>
	/// Restores the game saved on quit; when no board exists, one is created with LoadGame(0, 0)
	/// first, and the game is unpaused only if the load succeeds.
	/// </summary>
	public static void LoadPreemptedGame()
	{
		if (Config.GAME_MAKE_MOVE_TEST == 1)
		{
			return;
		}
		if (Board.LoadGameExists(STATIC_SAVE_NAME))
		{
			if (Board.BoardMain == null)
			{
				Board.LoadGame(0, 0);
			}
			if (Board.BoardMain.Load(STATIC_SAVE_NAME))
			{
				Menu.instance.UnPauseGame();
			}
		}
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void Update()
	{
		// A full collection every 30 frames, which is twice a second at the 60 fps target set in
		// Awake.
		if (Time.frameCount % 30 == 0)
		{
			GC.Collect();
		}
		if (QueuedProcess != Process.None)
		{
			// A queued load waits until the engine stops thinking; until then, and for any other
			// queued value, Update returns here each frame.
			if (QueuedProcess == Process.LoadingGame && !faile.Thinking)
			{
				Menu.instance.LoadQueuedGame(QueuedProcessParamInt1);
				QueuedProcess = Process.None;
			}
			return;
		}
		GetInput();
		if (Board.BoardMain == null)
		{
			return;
		}
		UpdateBoardSpin();
		Board.Cycle();
		Menu.GetKeyboardText();
		// Move decisions happen only while the game is running, the board is not cycling and no
		// engine root search is active.
		if (Board.BoardMain.game == 0 && Board.BoardMain.cycling == 0 && !faile.SearchRootOn)
		{
			if (Board.BoardMain.computer && !Board.BoardMain.networked)
			{
				if (Board.BoardMain.demo)
				{
					StartCoroutine_Auto(DemoModeCoroutineMove());
				}
				else if ((Board.BoardMain.turn != 0 && (Board.BoardMain.comptype & Config.PIECE_BTYPE) != 0) || (Board.BoardMain.turn == 0 && (Board.BoardMain.comptype & Config.PIECE_WTYPE) != 0))
				{
					// The flag is raised only while the engine is idle, so an ongoing search is
					// not restarted.
					if (!faile.Thinking)
					{
						faile.StartThinking = true;
					}
				}
				else if (Config.GAME_MAKE_MOVES_AGAINST_COMP != 0)
				{
					UnitTestMove();
				}
			}
			else if (Board.BoardMain.networked)
			{
				Networking.GetLatestMove();
				if ((Board.BoardMain.turn != 0 && (Board.BoardMain.colour & Config.PIECE_WTYPE) != 0) || (Board.BoardMain.turn == 0 && (Board.BoardMain.colour & Config.PIECE_BTYPE) != 0))
				{
				}
				else if (Config.GAME_MAKE_MOVES_AGAINST_COMP != 0)
				{
					UnitTestMove();
				}
			}
			else if (Config.GAME_MAKE_MOVES_AGAINST_COMP != 0)
			{
				UnitTestMove();
			}
		}
		else if (Board.BoardMain.game != 0)
		{
			// Called on every frame while the game is over.
			Board.BoardMain.WriteGameOver();
		}
	}

	/// <summary>
	/// Update starts one of these each frame while in demo mode; each one waits a second and ends.
	/// </summary>
	public virtual System.Collections.IEnumerator DemoModeCoroutineMove()
	{
		yield return new WaitForSeconds(1f);
	}

	public virtual void GetInput()
	{
		RaycastHit hit = default(RaycastHit);
		int angle = default(int);
		Touch touchZero = default(Touch);
		Touch touchOne = default(Touch);
		Vector2 mousePosition = default(Vector2);
		Vector2 mouseDelta = default(Vector2);
		// The guard order means touch gating is checked first, then camera rotation, then a
		// three-finger touch, each ending input for this frame.
		if (touchActive != 1 && !Menu.IsDialogOnTop())
		{
			return;
		}
		if (Camera2PlayerRotate.CameraIsRotating())
		{
			return;
		}
		if (Input.touchCount == 3)
		{
			return;
		}
		// This branch runs on the press frame and on every later frame while mouseButtonDown is
		// set, so release handling happens inside it.
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || mouseButtonDown)
		{
			mousePosition.x = Input.mousePosition.x;
			mousePosition.y = Input.mousePosition.y;
			// On the press frame LastMousePosition still holds the previous gesture's position, so
			// the delta is forced to zero.
			if (mouseButtonDown)
			{
				mouseDelta.x = mousePosition.x - LastMousePosition.x;
				mouseDelta.y = mousePosition.y - LastMousePosition.y;
			}
			else
			{
				mouseDelta.x = 0f;
				mouseDelta.y = 0f;
			}

			if (!mouseButtonDown)
			{
				mouseButtonDown = true;
				MBInitialTimeClicked = Time.time;
				// Only the first matching target in this chain takes the press; a press that hits
				// no button or promotion choice stops the board spin.
				if (Menu.MessageBoxEnabled())
				{
					if (Menu.YesNoButtonEnabled() && YesButtonRect.Contains(mousePosition))
					{
						Menu.YesNoButtonUpDown(true, false);
					}
					else if (Menu.YesNoButtonEnabled() && NoButtonRect.Contains(mousePosition))
					{
						Menu.YesNoButtonUpDown(false, false);
					}
					else if (Menu.OKButtonEnabled() && OKButtonRect.Contains(mousePosition))
					{
						Menu.OKButtonUpDown(false);
					}
				}
				else if (mousePosition.x > (float)PauseButtonX && mousePosition.y > (float)PauseButtonY)
				{
					Menu.PauseButtonDown();
				}
				else if (Menu.UndoButtonEnabled() && UndoButtonRect.Contains(mousePosition))
				{
					Menu.UndoButtonDown();
				}
				else if (Menu.TalkButtonIsEnabled() && TalkButtonRect.Contains(mousePosition))
				{
					Menu.TalkButtonDown();
				}
				else if (Menu.ChatButtonIsEnabled() && ChatButtonRect.Contains(mousePosition))
				{
					Menu.ChatButtonDown();
				}
				else if (Menu.ChatKeyboardButtonIsEnabled() && ChatKeyboardButtonRect.Contains(mousePosition))
				{
					Menu.ChatKeyboardButtonDown();
				}
				else if (Menu.ChatCloseButtonIsEnabled() && ChatCloseButtonRect.Contains(mousePosition))
				{
					Menu.ChatCloseButtonDown();
				}
				else if (GraphicsModeButtonRect.Contains(mousePosition))
				{
					Menu.GraphicsModeButtonDown();
				}
				else if (Board.BoardMain != null && Board.BoardMain.promotionPending)
				{
					if (PromoRookRect.Contains(mousePosition))
					{
						PromoRookDown = true;
					}
					else if (PromoKnightRect.Contains(mousePosition))
					{
						PromoKnightDown = true;
					}
					else if (PromoBishopRect.Contains(mousePosition))
					{
						PromoBishopDown = true;
					}
					else if (PromoQueenRect.Contains(mousePosition))
					{
						PromoQueenDown = true;
					}
				}
				else
				{
					StopBoardSpin();
				}
			}
			// During a drag, any pressed button whose rectangle the pointer has left is released,
			// so lifting the button later away from it does not click it.
			if (mouseButtonDown && (mouseDelta.x != 0f || mouseDelta.y != 0f))
			{
				if (Menu.IsYesNoButtonDown(true) && !YesButtonRect.Contains(mousePosition))
				{
					Menu.YesNoButtonUpDown(true, true);
				}
				if (Menu.IsYesNoButtonDown(false) && !NoButtonRect.Contains(mousePosition))
				{
					Menu.YesNoButtonUpDown(false, true);
				}
				if (Menu.IsOKButtonDown() && !OKButtonRect.Contains(mousePosition))
				{
					Menu.OKButtonUpDown(true);
				}
				if (Menu.IsPauseButtonDown() && (mousePosition.x <= (float)PauseButtonX || mousePosition.y <= (float)PauseButtonY))
				{
					Menu.PauseButtonUp();
				}
				if (Menu.IsUndoButtonDown() && !UndoButtonRect.Contains(mousePosition))
				{
					Menu.UndoButtonUp();
				}
				if (Menu.IsTalkButtonDown() && !TalkButtonRect.Contains(mousePosition))
				{
					Menu.TalkButtonUp();
				}
				if (Menu.IsChatButtonDown() && !ChatButtonRect.Contains(mousePosition))
				{
					Menu.ChatButtonUp();
				}
				if (Menu.IsChatKeyboardButtonDown() && !ChatKeyboardButtonRect.Contains(mousePosition))
				{
					Menu.ChatKeyboardButtonUp();
				}
				if (Menu.IsChatCloseButtonDown() && !ChatCloseButtonRect.Contains(mousePosition))
				{
					Menu.ChatCloseButtonUp();
				}
				if (Menu.GraphicsModeButtonIsDown() && !GraphicsModeButtonRect.Contains(mousePosition))
				{
					Menu.GraphicsModeButtonUp();
				}
				if (Board.BoardMain != null && Board.BoardMain.promotionPending)
				{
					// Because this is an else-if chain, only one promotion flag is checked per
					// frame.
					if (PromoRookDown && !PromoRookRect.Contains(mousePosition))
					{
						PromoRookDown = false;
					}
					else if (PromoKnightDown && !PromoKnightRect.Contains(mousePosition))
					{
						PromoKnightDown = false;
					}
					else if (PromoBishopDown && !PromoBishopRect.Contains(mousePosition))
					{
						PromoBishopDown = false;
					}
					else if (PromoQueenDown && !PromoQueenRect.Contains(mousePosition))
					{
						PromoQueenDown = false;
					}
				}
				if (Menu.GraphicsModeIs3D)
				{
					// Horizontal drag rotates about the world up axis by delta.x degrees.
					myTransform.RotateAround(Vector3.zero, Vector3.up, mouseDelta.x);
					// Tilt is the negated vertical delta truncated to int; a delta.y of -12 gives
					// an angle of 12.
					angle = checked((int)(0f - mouseDelta.y));
					// Tilting up happens only while up.y is at least 0.1; the step is capped so
					// the tilt stops near 9 degrees. With up.y 0.15 and angle 12, 13.5 - 24 is
					// below 9, so angle becomes (13.5 - 9) / 2, truncated to 2.
					if (angle > 0 && myTransform.up.y >= MaximumYAngle)
					{
						if (myTransform.up.y * 90f - angle * 2f < MaximumYAngleDegrees)
						{
							angle = checked((int)((myTransform.up.y * 90f - MaximumYAngleDegrees) / 2f));
						}
						myTransform.RotateAround(Vector3.zero, myTransform.right, angle);
					}
					// Tilting the other way happens only while forward.y is at most -0.36. With
					// forward.y -0.4 and angle -10, -36 + 10 is above -32.4, so angle becomes -36
					// + 32.4, truncated to -3.
					if (angle < 0 && myTransform.forward.y <= MinimumYAngle)
					{
						if (myTransform.forward.y * 90f - (float)angle > MinimumYAngleDegrees)
						{
							angle = checked((int)(myTransform.forward.y * 90f - MinimumYAngleDegrees));
						}
						myTransform.RotateAround(Vector3.zero, myTransform.right, angle);
					}
				}
			}
			// The last SwipeInXSamplingCount (5 by default) horizontal deltas are kept in a ring;
			// the spin average below divides by the same count, so five samples of 10 give a
			// velocity of 10.
			touchLastAverageDiffForX[swipeXCount] = mouseDelta.x;
			swipeXCount++;
			if (swipeXCount >= SwipeInXSamplingCount)
			{
				swipeXCount = 0;
			}
			if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
			{
				// The message box state is read before anything else runs, so a click that closes
				// the box cannot also count as a board tap.
				bool messageBoxWasUp = Menu.MessageBoxEnabled();
				mouseButtonDown = false;
				if (messageBoxWasUp)
				{
					// A click needs both a press on the same button and a release inside its
					// rectangle.
					if (Menu.IsYesNoButtonDown(true) && YesButtonRect.Contains(mousePosition))
					{
						Menu.YesNoButtonClicked(true);
					}
					else if (Menu.IsYesNoButtonDown(false) && NoButtonRect.Contains(mousePosition))
					{
						Menu.YesNoButtonClicked(false);
					}
					else if (Menu.IsOKButtonDown() && OKButtonRect.Contains(mousePosition))
					{
						Menu.OKButtonClicked();
					}
				}
				else if (Menu.IsPauseButtonDown() && mousePosition.x > (float)PauseButtonX && mousePosition.y > (float)PauseButtonY)
				{
					Menu.PauseButtonClicked();
				}
				else if (Menu.IsUndoButtonDown() && UndoButtonRect.Contains(mousePosition))
				{
					Menu.UndoButtonClicked();
				}
				else if (Menu.IsTalkButtonDown() && TalkButtonRect.Contains(mousePosition))
				{
					Menu.TalkButtonClicked();
				}
				else if (Menu.IsChatButtonDown() && ChatButtonRect.Contains(mousePosition))
				{
					Menu.ChatButtonClicked();
				}
				else if (Menu.IsChatKeyboardButtonDown() && ChatKeyboardButtonRect.Contains(mousePosition))
				{
					Menu.ChatKeyboardButtonClicked();
				}
				else if (Menu.IsChatCloseButtonDown() && ChatCloseButtonRect.Contains(mousePosition))
				{
					Menu.ChatCloseButtonClicked();
				}
				else if (Menu.GraphicsModeButtonIsDown() && GraphicsModeButtonRect.Contains(mousePosition))
				{
					// The spin is stopped before the graphics mode switch.
					StopBoardSpin();
					Menu.GraphicsModeButtonClicked();
				}
				else if (Board.BoardMain != null && Board.BoardMain.promotionPending)
				{
					if (PromoRookDown && PromoRookRect.Contains(mousePosition))
					{
						Pieces.PromotePiece(Board.BoardMain.pieces[Board.BoardMain.promotionPiece], Config.PIECE_ROOK);
					}
					else if (PromoKnightDown && PromoKnightRect.Contains(mousePosition))
					{
						Pieces.PromotePiece(Board.BoardMain.pieces[Board.BoardMain.promotionPiece], Config.PIECE_KNIGHT);
					}
					else if (PromoBishopDown && PromoBishopRect.Contains(mousePosition))
					{
						Pieces.PromotePiece(Board.BoardMain.pieces[Board.BoardMain.promotionPiece], Config.PIECE_BISHOP);
					}
					else if (PromoQueenDown && PromoQueenRect.Contains(mousePosition))
					{
						Pieces.PromotePiece(Board.BoardMain.pieces[Board.BoardMain.promotionPiece], Config.PIECE_QUEEN);
					}
				}
				// A release within 0.25 seconds of the press counts as a tap. Only a tap picks a
				// square or presses Continue, so a longer drag that rotates the board never
				// selects anything; nor does a tap while a message box was up.
				if (!messageBoxWasUp && !(Time.time - MBInitialTimeClicked >= 0.25f))
				{
					// A tap selects something only while the game is running, the cycling flag is
					// clear and no root search is active.
					if (Board.BoardMain != null && Board.BoardMain.game == 0 && (Board.BoardMain.cycling & GenericObject.FLAG_CYCLING) == 0 && !faile.SearchRootOn)
					{
						Ray ray = Camera.main.ScreenPointToRay(mousePosition);
						// The ray reaches 200 units; the hit object and selectedPiece go to Pieces
						// together.
						if (Physics.Raycast(ray, out hit, 200f))
						{
							selectedObject = hit.collider.gameObject;
							Pieces.ClickedBoardOrPiece(selectedObject, selectedPiece);
						}
					}
					else if (Board.BoardMain != null && Board.BoardMain.game != 0 && Menu.instance.MenuContinue.enabled && ContinueRect.Contains(mousePosition))
					{
						Menu.ContinueButtonClicked();
					}
				}
				// The release velocity is zero in 2D mode. Samples left from an earlier drag stay
				// in the buffer unless StopBoardSpin cleared them when the press landed on the
				// board.
				boardVelocityYAxis = 0f;
				if (Menu.GraphicsModeIs3D)
				{
					for (int i = 0; i < SwipeInXSamplingCount; i++)
					{
						boardVelocityYAxis += touchLastAverageDiffForX[i];
					}
					boardVelocityYAxis /= (float)SwipeInXSamplingCount;
				}
			}
			// Stored so the next frame's delta is measured from here.
			LastMousePosition.x = mousePosition.x;
			LastMousePosition.y = mousePosition.y;
		}
		else if (Input.touchCount == 2 && Menu.GraphicsModeIs3D)
		{
			touchZero = Input.GetTouch(0);
			touchOne = Input.GetTouch(1);
			Vector2 touchDistance = touchZero.position - touchOne.position;
			// The previous finger separation is rebuilt by subtracting each touch's deltaPosition;
			// pinchDelta is positive when the fingers spread apart.
			Vector2 previousTouchDistance = touchZero.position - touchZero.deltaPosition - (touchOne.position - touchOne.deltaPosition);
			float pinchDelta = touchDistance.magnitude - previousTouchDistance.magnitude;
			float currentMagnitude = myTransform.position.magnitude;
			Vector3 nextPosition = myTransform.position + myTransform.forward * Time.deltaTime * pinchDelta * ZoomAmplifier;
			float nextMagnitude = nextPosition.magnitude;
			// Distance counts as negative below y = 0, so a position under the board always falls
			// past the minimum check.
			if (!(nextPosition.y >= 0f))
			{
				nextMagnitude *= -1f;
			}
			// When moving back would pass 40, the step is scaled to end at the limit. With current
			// 38 and next 42, the factor is (40 - 38) / (42 - 38) = 0.5.
			if (!(pinchDelta >= 0f) && !(nextMagnitude <= ZoomLevelMagnitudeMaximum))
			{
				pinchDelta *= (ZoomLevelMagnitudeMaximum - currentMagnitude) / (nextMagnitude - currentMagnitude);
			}
			else if (!(pinchDelta <= 0f) && !(nextMagnitude >= ZoomLevelMagnitudeMinimum))
			{
				pinchDelta *= (currentMagnitude - ZoomLevelMagnitudeMinimum) / (currentMagnitude - nextMagnitude);
			}
			// Translate uses local space by default, so local z is the same forward direction the
			// clamp measured along.
			myTransform.Translate(new Vector3(0f, 0f, 1f) * Time.deltaTime * pinchDelta * ZoomAmplifier);
		}
	}

	/// <summary>
	/// Clearing the samples keeps old drag deltas out of the next release average.
	/// </summary>
	public virtual void StopBoardSpin()
	{
		boardVelocityYAxis = 0f;
		for (int i = 0; i < SwipeInXSamplingCount; i++)
		{
			touchLastAverageDiffForX[i] = 0f;
		}
	}

	/// <summary>
	/// Each frame the board turns by velocity × 5 × deltaTime degrees, and friction then moves the
	/// velocity 0.3 toward zero without passing it. A velocity of 3 stops after 10 frames, turning
	/// about 0.25 degrees in the first frame at 60 fps.
	/// </summary>
	public virtual void UpdateBoardSpin()
	{
		if (boardVelocityYAxis != 0f)
		{
			myTransform.RotateAround(Vector3.zero, Vector3.up, boardVelocityYAxis * BoardSpinRotationMultiplier * Time.deltaTime);
			if (boardVelocityYAxis > 0f)
			{
				boardVelocityYAxis -= BoardVelocityYAxisFriction;
				if (boardVelocityYAxis < 0f)
				{
					boardVelocityYAxis = 0f;
				}
			}
			else
			{
				boardVelocityYAxis += BoardVelocityYAxisFriction;
				if (boardVelocityYAxis > 0f)
				{
					boardVelocityYAxis = 0f;
				}
			}
		}
	}

	/// <summary>
	/// The process runs later in Update. Only LoadingGame is acted on there, with intParam passed
	/// to LoadQueuedGame.
	/// </summary>
	public static void QueueProcess(Process process, int intParam)
	{
		QueuedProcess = process;
		QueuedProcessParamInt1 = intParam;
	}

	public static void UnitTestMove()
	{
	}

	public virtual void Main()
	{
	}
}
