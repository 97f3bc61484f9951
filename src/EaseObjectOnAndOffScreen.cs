using System;
using UnityEngine;

/// <summary>
/// Script on a GUITexture or GUIText object: eases it between its off-screen and on-screen pixel
/// positions (pixelInset of a texture, pixelOffset of a text). Setting Start shows it and eases it
/// on; MoveOffScreen eases it off and then hides it.
/// </summary>
[System.Serializable]
public class EaseObjectOnAndOffScreen : MonoBehaviour {
	/// <summary>Set true to show the object and ease it on screen; cleared when the ease begins.</summary>
	public bool Start;
	public float easeSeconds = 0.4f;

	private float offX;
	private float offY;
	private float onX;
	private float onY;
	/// <summary>0 off screen, 1 on screen.</summary>
	private float t = 0f;
	/// <summary>1 easing on, -1 easing off, 0 at rest.</summary>
	private int dir = 0;
	private GUIElement element;

	public virtual void SetOnOff(int offX, int offY, int onX, int onY) {
		this.offX = offX;
		this.offY = offY;
		this.onX = onX;
		this.onY = onY;
		element = (GUIElement)GetComponent(typeof(GUIElement));
	}

	public virtual void Update() {
		if (element == null) return;
		if (Start) {
			Start = false;
			// A hidden or resting object comes in from off screen; one on its way off turns back.
			if (dir == 0 || !element.enabled) t = 0f;
			dir = 1;
			element.enabled = true;
		}
		if (dir == 0) return;
		t = Math.Max(0f, Math.Min(1f, t + dir * Time.deltaTime / easeSeconds));
		float s = t * t * (3 - 2 * t);
		float x = offX + (onX - offX) * s;
		float y = offY + (onY - offY) * s;
		if (element is GUIText) {
			((GUIText)element).pixelOffset = new Vector2(x, y);
		} else {
			GUITexture g = (GUITexture)element;
			Rect r = g.pixelInset;
			r.x = x;
			r.y = y;
			g.pixelInset = r;
		}
		if (t == 0f || t == 1f) {
			if (dir < 0) element.enabled = false;
			dir = 0;
		}
	}

	public virtual void MoveOffScreen() {
		if (element != null && element.enabled) dir = -1;
	}

	/// <summary>Shown and at rest on screen.</summary>
	public virtual bool IsDisplayed() {
		return element != null && element.enabled && dir == 0 && t == 1f;
	}

	/// <summary>Shown and on screen or on its way there.</summary>
	public virtual bool IsEnabled() {
		return element != null && element.enabled && dir >= 0;
	}

	public virtual float GetOnY() {
		return onY;
	}
}
