// Stand-in for the iOS Game Center / GameKit plugin: the peer link. Matchmaking and the radio link are a
// service and a device; this is not the real plugin. Two game processes meet over a TCP socket on
// 127.0.0.1 (settings "PeerPort" to listen on, "PeerConnectPort" to connect to).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// One end of the loopback link. The wire carries length-prefixed UTF-8 strings (BinaryWriter): first
/// the player id and alias of each end, then (object, method, text) per message. Reading runs on a
/// background thread; every callback runs on the main thread at the start of the next frame.
/// </summary>
public class PeerLink
{
	static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

	static PeerLink() { Player.BeforeFrame += Pump; }

	static void Pump()
	{
		Action a;
		while (queue.TryDequeue(out a))
			a();
	}

	/// <summary>Runs the action on the main thread at the start of the next frame.</summary>
	public static void Post(Action a) { queue.Enqueue(a); }

	internal static string Pref(string key) { return PlayerPrefs.GetString(key, string.Empty); }

	internal static int Port(string key)
	{
		int p;
		return int.TryParse(Pref(key), out p) ? p : PlayerPrefs.GetInt(key, 0);
	}

	internal static void Deliver(string obj, string method, string text) { GameObject.Find(obj).SendMessage(method, text); }

	public readonly string id, alias;
	public string peerId, peerAlias;
	public bool connected;
	readonly Action<PeerLink> onConnected, onDisconnected;
	readonly Action<string, string, string> onMessage;
	TcpListener listener;
	TcpClient client;
	BinaryWriter writer;
	volatile bool closed;

	public PeerLink(string id, string alias, Action<PeerLink> onConnected, Action<string, string, string> onMessage, Action<PeerLink> onDisconnected)
	{
		this.id = id ?? string.Empty;
		this.alias = alias ?? string.Empty;
		this.onConnected = onConnected;
		this.onMessage = onMessage;
		this.onDisconnected = onDisconnected;
	}

	/// <summary>Listens on listenPort when set, else connects to connectPort (retrying until the other end
	/// listens). False when neither is set.</summary>
	public bool Open(int listenPort, int connectPort)
	{
		if (listenPort <= 0 && connectPort <= 0)
			return false;
		if (listenPort > 0) {
			listener = new TcpListener(IPAddress.Loopback, listenPort);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
		}
		new Thread(() => Run(connectPort)) { IsBackground = true }.Start();
		return true;
	}

	void Run(int connectPort)
	{
		try {
			TcpClient c;
			if (listener != null) {
				c = listener.AcceptTcpClient();
				listener.Stop();
			}
			else {
				while (true) {
					c = new TcpClient();
					try {
						c.Connect(IPAddress.Loopback, connectPort);
						break;
					}
					catch (SocketException) {
						c.Close();
						if (closed)
							return;
						Thread.Sleep(200);
					}
				}
			}
			BinaryReader r;
			lock (this) {
				if (closed) {
					c.Close();
					return;
				}
				client = c;
				r = new BinaryReader(c.GetStream());
				writer = new BinaryWriter(c.GetStream());
				writer.Write(id);
				writer.Write(alias);
				writer.Flush();
			}
			string pid = r.ReadString(), pal = r.ReadString();
			Post(() => {
				if (closed)
					return;
				peerId = pid;
				peerAlias = pal;
				connected = true;
				onConnected(this);
			});
			while (true) {
				string o = r.ReadString(), m = r.ReadString(), t = r.ReadString();
				Post(() => { if (!closed) onMessage(o, m, t); });
			}
		}
		catch (Exception) {
		}
		Post(() => {
			if (closed)
				return;
			bool was = connected;
			Close();
			if (was)
				onDisconnected(this);
		});
	}

	/// <summary>Sends one message to the other end; false when not connected.</summary>
	public bool Send(string obj, string method, string text)
	{
		lock (this) {
			if (!connected || closed)
				return false;
			try {
				writer.Write(obj);
				writer.Write(method);
				writer.Write(text ?? string.Empty);
				writer.Flush();
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}

	/// <summary>Closes the link; the other end sees it end. No callbacks follow on this end.</summary>
	public void Close()
	{
		lock (this) {
			closed = true;
			connected = false;
			if (listener != null)
				listener.Stop();
			if (client != null)
				client.Close();
		}
	}
}
