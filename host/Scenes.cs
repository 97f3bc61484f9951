using System;
using UnityEngine;

/// <summary>
/// The game's two scenes, built as Unity's loader builds them from the scene files: the start scene, and
/// Scene1 when the game calls Application.LoadLevel("Scene1"). Call Player.Reset() first.
/// </summary>
public static class Scenes
{
	/// <summary>The scripts on "Main Camera" (added when the game holds them as MonoBehaviours).</summary>
	static readonly string[] CameraScripts = {
		"Config", "MainLoop", "Menu", "Pieces", "Networking", "GameTextures", "Timers", "GameCenter", "GCAchievements",
		"WiFiBluetooth", "TranspositionTableSeed", "faile", "Camera2PlayerRotate", "MusicRandom", "MessageDisplayer",
		"KeyboardChatInput", "PieceSelector" };

	/// <summary>The objects that Menu eases on and off screen.</summary>
	static readonly string[] Eased = { "GUIT - Chat", "GUIT - Chat Text", "GUIT - Chat Close", "GUIT - Achievement", "GUIT - Achievement Text" };

	public static void Start()
	{
		Player.LevelLoader = n => { if (n == "Scene1") Scene1(); else Console.WriteLine("No scene " + n); };
		MenuObjects();
		Add(new GameObject("Start"), "StartEmptySceneLoadNext");
	}

	public static void Scene1()
	{
		var cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		foreach (var n in CameraScripts) Add(cam, n);
		// Each board model sits under its own holder, whose renderer SetBoardType switches.
		for (int i = 1; i <= 4; i++)
		{
			var holder = new GameObject("Board_" + i);
			holder.AddComponent<MeshRenderer>();
			GameObject.Find("board_" + i).transform.parent = holder.transform;
		}
		foreach (var n in Eased)
		{
			var go = GameObject.Find(n);
			go.GetComponent(n.EndsWith("Text") ? typeof(GUIText) : typeof(GUITexture));
			Add(go, "EaseObjectOnAndOffScreen");
		}
	}

	static void Add(GameObject go, string script)
	{
		var t = typeof(Menu).Assembly.GetType(script);
		if (t != null && typeof(MonoBehaviour).IsAssignableFrom(t)) go.AddComponent(t);
	}

	/// <summary>Menu's in-game textures are the scene objects that Menu.Start places by name.</summary>
	static void MenuObjects()
	{
		var m = Player.FieldObjects;
		foreach (var s in "Black Them White You".Split(' ')) m["MenuMove" + s] = "GUI Texture - Move Indicator " + s;
		foreach (var s in "Bishop King Knight Pawn Queen Rook".Split(' ')) m["MenuInGame" + s] = "GUI Texture - P - " + s;
		foreach (var s in "BG Bishop Knight Queen Rook Title".Split(' ')) m["MenuInGamePromo" + s] = "GUI Texture - Promo - " + s;
		foreach (var s in "Black Stalemate Them White You".Split(' ')) m["MenuWin" + s] = "GUI Texture - Win " + s;
		m["MenuContinue"] = "GUI Texture - Click to Continue";
		m["MenuThinking"] = "GUI Texture - Thinking";
		m["MenuPause"] = "GUI Texture - Pause";
		m["MenuPauseDown"] = "GUI Texture - Pause Down";
		m["MenuInGameCheck"] = "GUIT - Check";
		m["MenuInGameOpponentInfo"] = "GUIT - Opponent Info";
		m["MenuUndo"] = "GUIT - Undo";
		m["MenuUndoDown"] = "GUIT - Undo Down";
		m["MenuMessageBox"] = "GUIT - MsgBox";
	}
}
