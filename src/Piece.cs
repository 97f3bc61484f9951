using System;

using UnityEngine;

[System.Serializable]
public class DirMagnitude {
	public int dir = 0;
	public int mag = 0;
	public int deltaX = 0;
	public int deltaZ = 0;
	public int deltaXAbs = 0;
	public int deltaZAbs = 0;
	public int deltaXNormalized = 0;
	public int deltaZNormalized = 0;
}

[System.Serializable]
public class Piece : GenericObject {
	public string pname = string.Empty;
	public bool isEnabled = true;
	
	public int movesTotal = 0;
	public int nmoves = 0;
	public int[] moves;
	public bool isKillingOnFinalMove = false;
	public int isKillingPieceID = -1;
	public GenericAnimation anim = new GenericAnimation();
	public GameObject go = null;
	
	/* Revert promotion field */
	public int typeBeforePromotion = 0;
	public GameObject goBeforePromotion;
	
	/* Revert promotion rotation, model rotation before promotion 
	is stored in originalRotation which is then used to set
	model rotation after revert */
	public Quaternion originalRotation = Quaternion.identity;
	
	/// <summary>
	/// Runs only while FLAG_CYCLING is set; anim.cycle is expected to clear it when the current
	/// move's animation ends, which triggers the next step.
	/// </summary>
	public virtual int cycle() {
		if((flags & FLAG_CYCLING) != 0) {
			if (nmoves != 0) 
				dir = moves[nmoves-1] & 0xFF;//this should be where pieces move to a new square
			
			if(anim.cycle(this) == 1) {
			} 
			
			if((flags & FLAG_CYCLING) == 0) {
				// moves is consumed from the end, so nmoves counts remaining moves. At zero the
				// queue is dropped, last-move squares marked and the check warning refreshed.
				if(--nmoves <= 0) {
					moves = null;
					Board.SetLastMoveSquares();
					Menu.instance.MenuInGameCheck.enabled = Pieces.InCheck();
				} else {
					dir = moves[nmoves-1] & 0xFF;
					// Rewinds the callback trigger by one animation length so the callback fires
					// again for the next queued move.
					animCallbackTrigger -= (animTo + 1);
					Pieces.MoveAnimPlay(this);
				}
			}
		}
		
		return 1;
	}
	
	public virtual void animCallbackFunction() {
		Pieces.ConsequenceOfMove(this);
	}
	
	public virtual void PlaySound(int sound) {
		Board.PlaySound(sound);
	}
}
