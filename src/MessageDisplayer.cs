using UnityEngine;

/// <summary>
/// Shows the last logged message on a line at the foot of the screen.
/// </summary>
[System.Serializable]
public class MessageDisplayer : MonoBehaviour
{
	public static string message = string.Empty;

	public static void Log(System.Object msg)
	{
		message = "" + msg;
	}

	public virtual void OnGUI()
	{
		if (message != string.Empty) GUI.Label(new Rect(0, Screen.height - 20, Screen.width, 20), message);
	}
}
