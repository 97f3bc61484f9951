/*
 * Runs a two-player game between nearby devices over a GameKit peer session: it opens the peer
 * picker, exchanges a handshake on connection to pick which side creates the game, then starts a
 * new game or sends a saved one, and afterwards relays moves and chat. Each outgoing message is a
 * sendData call naming "Main Camera" and one of this class's Receive methods, whose string
 * argument is the payload. The per-session state is static and is reset by ShowPeerPicker, so that
 * call must come before a connection. Start subscribes to the GameKit events, and OnDisable
 * unsubscribes them and ends the session.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class WiFiBluetooth : MonoBehaviour
{
	/// <summary>
	/// Handshake tie-breaker from Random.Range(0, 99), so 0 to 98; when neither side or both sides
	/// load a saved game, the lower number creates the game.
	/// </summary>
	private static int MyRandomCreateGameNumber;

	private static string OpponentPeerId = string.Empty;

	public static string MSG_LOAD_GAME_FAILED = "Loading the saved game failed.\nPlease try again.";

	public static string MSG_INVALID_DATA = "Data from the network was invalid.\nPlease save and then reload the game.";

	private static bool GameCreator;

	private static bool WeDisconnected;

	public static bool PeerPickerEnabled;

	/// <summary>
	/// Save slot to load for this session; -1 means a new game.
	/// </summary>
	private static int LoadGameSlot = -1;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		GameKitManager.peerConnected += this.PeerConnected;
		GameKitManager.peerDisconnected += this.PeerDisconnected;
		GameKitManager.peerPickerCancelled += this.PeerPickerCancelled;
	}

	public virtual void OnDisable()
	{
		GameKitManager.peerConnected -= this.PeerConnected;
		GameKitManager.peerDisconnected -= this.PeerDisconnected;
		GameKitManager.peerPickerCancelled -= this.PeerPickerCancelled;
		// Sets WeDisconnected, so a peerDisconnected event that follows only closes the dialog.
		Disconnect();
	}

	public virtual void Update()
	{
	}

	public static void ShowPeerPicker(int loadGameSlot)
	{
		MyRandomCreateGameNumber = UnityEngine.Random.Range(0, 99);
		GameCreator = false;
		OpponentPeerId = string.Empty;
		WeDisconnected = false;
		LoadGameSlot = loadGameSlot;
		PeerPickerEnabled = true;
		GameKitBinding.showPeerPicker(false);
	}

	public virtual void PeerConnected(string peerId)
	{
		Board.Log("WiFiBluetooth peerConnected: " + peerId);
		PeerPickerEnabled = false;
		OpponentPeerId = peerId;
		Menu.ShowDialog(true, GameCenter.MSG_HANDSHAKE, false, false, true, "WiFiBluetoothGameCancelled", null);
		Menu.DialogOnTop(true);
		// Payload is "<load flag>|<random number>", e.g. "1|37" when loading a slot; the peer gets
		// it in WiFiBluetoothReceiveHandshake.
		GameKitBinding.sendData("Main Camera", "WiFiBluetoothReceiveHandshake", ((LoadGameSlot == -1 ? "0" : "1") + "|") + MyRandomCreateGameNumber, true);
	}

	public virtual void PeerDisconnected(string peerId)
	{
		Board.Log("WiFiBluetooth peerDisconnected: " + peerId);
		GameKitBinding.invalidateSession();
		Menu.ShowOpponentInfo(false);
		if (!WeDisconnected)
		{
			// Evaluates as (board exists and game == 0) or a dialog is on top. Only then, and only
			// if the disconnect came from the peer, is the disconnected message shown.
			if (Board.BoardMain != null && Board.BoardMain.game == 0 || Menu.IsDialogOnTop())
			{
				Menu.ShowDialog(true, GameCenter.MSG_PLAYER_DISCONNECTED, false, false, true, null, null);
				Menu.DialogOnTop(true);
				return;
			}
		}
		Menu.ShowDialog(false, string.Empty, false, false, false, null, null);
	}

	public virtual void PeerPickerCancelled()
	{
		Board.DLog("PeerPickerCancelled");
		GameKitBinding.invalidateSession();
		PeerPickerEnabled = false;
	}

	public virtual void WiFiBluetoothReceiveHandshake(string msg)
	{
		Board.Log("WiFiBluetoothReceiveHandshake: " + msg);
		string[] arr = null;
		// A null or empty message leaves arr null and falls to the handshake-failed dialog, as
		// does any split that does not give exactly two parts.
		if (!string.IsNullOrEmpty(msg))
		{
			arr = msg.Split('|');
		}
		if (arr != null && arr.Length == 2)
		{
			int opponentRandomCreateGameNumber = Misc.GetIntFromString(arr[1]);
			bool oppLoad = arr[0] == "1";
			GameCreator = false;
			// The side holding a saved game always creates. Otherwise the numbers decide: mine 12
			// and theirs 40 make me creator; a tie goes to the side whose own peer id sorts lower
			// under string.Compare.
			if (oppLoad && LoadGameSlot == -1)
			{
				GameCreator = false;
			}
			else if (!oppLoad && LoadGameSlot != -1)
			{
				GameCreator = true;
			}
			else if (MyRandomCreateGameNumber == opponentRandomCreateGameNumber)
			{
				GameCreator = string.Compare(GameKitBinding.getPeerId(), OpponentPeerId) < 0;
			}
			else if (MyRandomCreateGameNumber < opponentRandomCreateGameNumber)
			{
				GameCreator = true;
			}
			Board.Log("Creator: " + GameCreator + ", oppLoad=" + oppLoad + ", slot=" + LoadGameSlot);
			// Only the creator continues; the other side waits for WiFiBluetoothReceiveLoadGame
			// from the creator.
			if (!GameCreator)
			{
				return;
			}
			if (LoadGameSlot == -1)
			{
				Board.Log("WiFiBluetoothReceiveHandshake: Loading regular game.");
				// An empty payload means a new game; the creator starts its own copy and sends the
				// same empty payload, so both sides take the new-game branch with opposite
				// colours.
				this.WiFiBluetoothReceiveLoadGame(string.Empty);
				GameKitBinding.sendData("Main Camera", "WiFiBluetoothReceiveLoadGame", string.Empty, true);
			}
			else
			{
				Board.Log("WiFiBluetoothReceiveHandshake: Loading game from slot " + LoadGameSlot);
				if (Board.BoardMain == null)
				{
					// Creates a board first, because Load is then called on Board.BoardMain.
					Board.LoadGame(0, 0);
				}
				if (Board.BoardMain.Load(Config.GAME_SAVE_NAME + LoadGameSlot))
				{
					Board.Log("WiFiBluetoothReceiveHandshake: Load is valid");
					Board.BoardMain.isBluetooth = true;
					Board.BoardMain.computer = false;
					Board.BoardMain.networked = false;
					Board.BoardMain.is2PlayerLocal = false;
					Board.BoardMain.WriteTurn();
					Board.BoardMain.networkedOpponentNameShort = GameKitBinding.displayNameForPeer(OpponentPeerId);
					// Display names are cut to 8 characters.
					if (!string.IsNullOrEmpty(Board.BoardMain.networkedOpponentNameShort) && Board.BoardMain.networkedOpponentNameShort.Length > 8)
					{
						Board.BoardMain.networkedOpponentNameShort = Board.BoardMain.networkedOpponentNameShort.Substring(0, 8);
					}
					Menu.SetUndoButton(false);
					Board.Log("WiFiBluetoothReceiveHandshake: dismiss dialog");
					Menu.ShowDialog(false, string.Empty, false, false, false, null, null);
					Menu.ShowOpponentInfo(true);
					Menu.ChatButtonEnabled();
					Menu.ShowChat(true);
					Menu.instance.UnPauseGame();
					// Fills the empty WHITE tag with the opponent's peer id when our colour lacks
					// the PIECE_WTYPE bit, otherwise with our own id.
					Board.BoardMain.networkedLoadGameXML = Board.BoardMain.networkedLoadGameXML.Replace("<WHITE></WHITE>", "<WHITE>" + ((Board.BoardMain.colour & Config.PIECE_WTYPE) == 0 ? OpponentPeerId : GameKitBinding.getPeerId()) + "</WHITE>");
					string myName = GameKitBinding.displayNameForPeer(GameKitBinding.getPeerId());
					if (!string.IsNullOrEmpty(myName) && myName.Length > 8)
					{
						myName = myName.Substring(0, 8);
					}
					// Our name goes in OPPONENT_NAME because on the receiving device we are the
					// opponent.
					Board.BoardMain.networkedLoadGameXML = Board.BoardMain.networkedLoadGameXML.Replace("<OPPONENT_NAME></OPPONENT_NAME>", "<OPPONENT_NAME>" + myName + "</OPPONENT_NAME>");
					Board.Log("WiFiBluetoothReceiveHandshake: sending load game to opponent");
					GameKitBinding.sendData("Main Camera", "WiFiBluetoothReceiveLoadGame", Board.BoardMain.networkedLoadGameXML, true);
				}
				else
				{
					Board.Log("WiFiBluetoothReceiveHandshake: load game failed");
					Menu.ShowDialog(true, MSG_LOAD_GAME_FAILED, false, false, true, "WiFiBluetoothGameCancelled", null);
				}
			}
		}
		else
		{
			Menu.ShowDialog(true, GameCenter.MSG_HANDSHAKE_FAILED, false, false, true, "WiFiBluetoothGameCancelled", null);
		}
	}

	public virtual void WiFiBluetoothReceiveLoadGame(string msg)
	{
		// An empty string is the new-game signal; any other non-empty text is saved-game data.
		if (msg == string.Empty)
		{
			int gameType = Config.GI_GAME_TWOPLAYER_BLUETOOTH;
			int myColour;
			// The creator takes myColour = 0 and the joiner myColour = 1, so each side gets the opposite
			// value.
			if (GameCreator)
			{
				myColour = 0;
			}
			else
			{
				myColour = 1;
			}
			Board.LoadGame(gameType, myColour);
			Networking.GetLatestMoveValue = string.Empty;
			Board.BoardMain.networkedOpponentNameShort = GameKitBinding.displayNameForPeer(OpponentPeerId);
			Menu.ShowDialog(false, string.Empty, false, false, false, null, null);
			Menu.ShowOpponentInfo(true);
			Menu.ChatButtonEnabled();
			Menu.ShowChat(true);
			Menu.instance.UnPauseGame();
		}
		else if (!string.IsNullOrEmpty(msg))
		{
			string cachedPlayerId = Networking.PlayerID;
			// Networking.PlayerID is swapped to the local peer id only for the LoadNetworkGame
			// call and then restored.
			Networking.PlayerID = GameKitBinding.getPeerId();
			Networking.LoadNetworkGame(msg);
			Networking.PlayerID = cachedPlayerId;
			// Reapplies the same mode flags the creator set after its own load.
			Board.BoardMain.isBluetooth = true;
			Board.BoardMain.computer = false;
			Board.BoardMain.networked = false;
			Board.BoardMain.is2PlayerLocal = false;
			Board.BoardMain.WriteTurn();
			Menu.ShowDialog(false, string.Empty, false, false, false, null, null);
		}
		else
		{
			// Reached only when msg is null, since both empty and non-empty text are handled
			// above.
			Menu.ShowDialog(true, GameCenter.MSG_HANDSHAKE_FAILED, false, false, true, "WiFiBluetoothGameCancelled", null);
		}
	}

	public static void Disconnect()
	{
		Board.Log("WiFiBluetooth Disconnect");
		PeerPickerEnabled = false;
		// Marks the drop as ours, so PeerDisconnected does not report that the opponent left.
		WeDisconnected = true;
		if (Board.BoardMain != null)
		{
			Board.BoardMain.networkedOpponentNameShort = string.Empty;
		}
		GameKitBinding.invalidateSession();
		Board.Log("WiFiBluetooth Disconnect End");
	}

	public virtual void WiFiBluetoothGameCancelled()
	{
		Board.Log("WiFiBluetooth Game Cancelled");
		WiFiBluetooth.Disconnect();
	}

	public static void SendMove(string move)
	{
		GameKitBinding.sendData("Main Camera", "WiFiBluetoothReceiveMove", move, true);
	}

	public virtual void WiFiBluetoothReceiveMove(string move)
	{
		Networking.GetLatestMoveValue = move;
		// A move that MoveFromNetwork rejects shows the invalid-data dialog, whose callback
		// cancels the game.
		if (!Networking.instance.MoveFromNetwork(move, false))
		{
			Menu.ShowDialog(true, MSG_INVALID_DATA, false, false, true, "WiFiBluetoothGameCancelled", null);
		}
	}

	public static void SendChatMessage(string msg)
	{
		GameKitBinding.sendData("Main Camera", "WiFiBluetoothReceiveChatMessage", msg, true);
		// The sender's own chat line is echoed locally, labelled with its own display name; the
		// peer shows it under the opponent's name.
		Menu.SetKeyboardText("<" + GameKitBinding.displayNameForPeer(GameKitBinding.getPeerId()) + "> " + msg);
	}

	public virtual void WiFiBluetoothReceiveChatMessage(string msg)
	{
		Menu.SetKeyboardText("<" + GameKitBinding.displayNameForPeer(OpponentPeerId) + "> " + msg);
	}

	public virtual void Main()
	{
	}
}
