using UnityEngine;

/// <summary>
/// Chat through the on-screen keyboard: while enabled the keyboard is open, and each line the
/// player submits goes to Menu.SendChatMessage. A script on a scene object, so that Update can
/// read the keyboard each frame.
/// </summary>
[System.Serializable]
public class KeyboardChatInput : MonoBehaviour {
	private static TouchScreenKeyboard keyboard;

	public static void Init() {
		Enable(false);
	}

	public static void Enable(bool enable) {
		if (enable && keyboard == null) {
			keyboard = TouchScreenKeyboard.Open(string.Empty);
		} else if (!enable && keyboard != null) {
			keyboard.active = false;
			keyboard = null;
		}
	}

	/// <summary>A submitted line is sent and the keyboard opens again for the next one.</summary>
	public virtual void Update() {
		if (keyboard == null || !keyboard.done) return;
		string msg = keyboard.text;
		keyboard = TouchScreenKeyboard.Open(string.Empty);
		Menu.SendChatMessage(msg);
	}
}
