// Stand-in for the iOS Game Center multiplayer plugin bindings (matchmaking and voice chat). Matchmaking
// is a service and voice a device; this is not the real plugin: the match is the loopback PeerLink and
// voice calls only log.
using System;
using UnityEngine;

public static class GameCenterMultiplayerBinding
{
	static PeerLink link;

	public static void showMatchmakerWithMinMaxPlayers(int minPlayers, int maxPlayers)
	{
		disconnectFromMatch();
		// The match is found with one player still expected, who then connects.
		link = new PeerLink(PeerLink.Pref("GameCenterPlayerId"), PeerLink.Pref("GameCenterAlias"), l => {
			GameCenterMultiplayerManager.MatchmakerFoundMatch(1);
			GameCenterMultiplayerManager.PlayerConnected(l.peerId);
		}, PeerLink.Deliver, l => GameCenterMultiplayerManager.PlayerDisconnected(l.peerId));
		if (link.Open(PeerLink.Port("PeerPort"), PeerLink.Port("PeerConnectPort")))
			Debug.Log("Game Center: matchmaker looking for " + minPlayers + "-" + maxPlayers + " players");
		else
			Debug.Log("Game Center: matchmaker has no peer to match");
	}

	public static void disconnectFromMatch()
	{
		if (link != null)
			link.Close();
	}

	/// <summary>
	/// The reliably flag is ignored here, so every message goes over the one TCP stream, whereas
	/// Game Center sends unreliably when it is false.
	/// </summary>
	public static void sendMessageToAllPeers(string obj, string method, string text, bool reliably)
	{
		if (link != null)
			link.Send(obj, method, text);
	}

	public static void sendMessageToPeers(string[] playerIds, string obj, string method, string text, bool reliably)
	{
		if (link != null && Array.IndexOf(playerIds, link.peerId) >= 0)
			link.Send(obj, method, text);
	}

	/// <summary>
	/// Always false in this stub, whereas Game Center reports whether the device allows voice chat.
	/// </summary>
	public static bool isVOIPAllowed() { return false; }

	public static void enableVoiceChat(bool enable) { Debug.Log("Game Center voice: enable voice chat " + enable); }

	public static void addAndStartVoiceChatChannel(string channel) { Debug.Log("Game Center voice: start channel " + channel); }

	public static void receiveUpdates(string channel, bool receive) { Debug.Log("Game Center voice: updates on " + channel + " " + receive); }

	public static void enableMicrophone(string channel, bool enable) { Debug.Log("Game Center voice: microphone on " + channel + " " + enable); }

	public static void setMute(string channel, string playerId, bool mute) { Debug.Log("Game Center voice: mute " + playerId + " on " + channel + " " + mute); }

	public static void closeAllOpenVoiceChats() { Debug.Log("Game Center voice: close all channels"); }
}

public static class GameCenterMultiplayerManager
{
	public static event Action<int> matchmakerFoundMatch;
#pragma warning disable 67 // no voice: nobody speaks
	public static event Action<string> playerConnected, playerDisconnected, playerBeganSpeaking, playerStoppedSpeaking;
#pragma warning restore 67

	internal static void MatchmakerFoundMatch(int count) { matchmakerFoundMatch?.Invoke(count); }
	internal static void PlayerConnected(string id) { playerConnected?.Invoke(id); }
	internal static void PlayerDisconnected(string id) { playerDisconnected?.Invoke(id); }
}
