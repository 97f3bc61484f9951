using UnityEngine;
using System.Collections;

[System.Serializable]
public class Timers : MonoBehaviour
{
	public virtual void Awake ()
	{	
	}

	// Use this for initialization
	public virtual void Start ()
	{
		StartCoroutine (UpdateTimers ());
		Board.Log ("Timers: start end");
	}

	// This function is called every second by coroutine
	public virtual IEnumerator UpdateTimers ()
	{
		int turnTime = 0;
		int wTurnTime = 0;
		int bTurnTime = 0;
		
		while (true) { 
			/* Basic scenario, controlling white/black time and checking for the clock zero time */
			if (Board.BoardMain != null && Board.BoardMain.game == 0 && Board.BoardMain.chessTime != 6 && Board.BoardMain.inBetweenTurns == false) {
				// Whole seconds of the current turn are charged only to the side to move: 0 is
				// white, 1 is black.
				turnTime = (int)(Time.time - Board.BoardMain.timeTurnStart);
				wTurnTime = (Board.BoardMain.turn == 0) ? turnTime : 0;
				bTurnTime = (Board.BoardMain.turn == 1) ? turnTime : 0;
			
				// White is checked first. Game 1 means white ran out of time, 2 means black did.
				if (Board.BoardMain.whiteTime - wTurnTime <= 0) {
					Board.BoardMain.game = 1;
				} else if (Board.BoardMain.blackTime - bTurnTime <= 0) {
					Board.BoardMain.game = 2;
				}
			
				if (Board.BoardMain.game != 0) {
					faile.StopThinking = true;
				}
			}
			
			yield return new WaitForSeconds(1);			
		}
	}
}
