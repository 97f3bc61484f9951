// Stand-in for the iOS GameKit plugin bindings (peer picker and the radio session between two devices).
// The radio is a device; this is not the real plugin: the session is the loopback PeerLink.
using System;
using UnityEngine;

public static class GameKitBinding
{
	static PeerLink link;

	/// <summary>Connects to the other process; with no port set there is nothing to pick and
	/// peerPickerCancelled follows.</summary>
	public static void showPeerPicker(bool option)
	{
		invalidateSession();
		link = new PeerLink(getPeerId(), PeerLink.Pref("GameCenterAlias"), l => GameKitManager.PeerConnected(l.peerId), PeerLink.Deliver, l => GameKitManager.PeerDisconnected(l.peerId));
		if (link.Open(PeerLink.Port("PeerPort"), PeerLink.Port("PeerConnectPort")))
			Debug.Log("GameKit: peer picker looking for a peer");
		else {
			Debug.Log("GameKit: peer picker found no peer");
			PeerLink.Post(GameKitManager.PeerPickerCancelled);
		}
	}

	public static void invalidateSession()
	{
		if (link != null)
			link.Close();
	}

	public static void sendData(string obj, string method, string text, bool reliable)
	{
		if (link != null)
			link.Send(obj, method, text);
	}

	public static string getPeerId() { return PeerLink.Pref("GameCenterPlayerId"); }

	public static string displayNameForPeer(string peerId)
	{
		if (peerId == getPeerId())
			return PeerLink.Pref("GameCenterAlias");
		return link != null && peerId == link.peerId ? link.peerAlias : null;
	}
}

public static class GameKitManager
{
	public static event Action<string> peerConnected, peerDisconnected;
	public static event Action peerPickerCancelled;

	internal static void PeerConnected(string id) { peerConnected?.Invoke(id); }
	internal static void PeerDisconnected(string id) { peerDisconnected?.Invoke(id); }
	internal static void PeerPickerCancelled() { peerPickerCancelled?.Invoke(); }
}
