// Stand-in for Unity's engine API (UnityEngine), written for this game: Unity's built-in networking as a
// working replacement over TCP between running copies of the game (server in the middle, as Unity's).
// Incoming traffic is queued by background threads and handled on the main thread between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	/// <summary>
	/// RPCMode has no OthersBuffered here, although Unity's RPCMode has it next to Server, Others,
	/// All and AllBuffered.
	/// </summary>
	public enum RPCMode { Server, Others, All, AllBuffered }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum NetworkConnectionError { NoError, ConnectionFailed, TooManyConnectedPlayers, AlreadyConnectedToAnotherServer }
	public enum ConnectionTesterStatus
	{
		Error, Undetermined, PrivateIPNoNATPunchthrough, PrivateIPHasNATPunchThrough,
		PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted,
		LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone
	}

	public struct NetworkPlayer
	{
		internal int iId;	// 1 = server, 2.. = clients, 0 = nobody
		internal string strIp;
		internal int iPort;
		public string ipAddress { get { return strIp ?? ""; } }
		public int port { get { return iPort; } }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).iId == iId; }
		public override int GetHashCode() { return iId; }
		public override string ToString() { return (iId - 1).ToString(); }
	}

	public struct NetworkViewID
	{
		internal int iId;
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).iId == iId; }
		public override int GetHashCode() { return iId; }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.iId == b.iId; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.iId != b.iId; }
		public override string ToString() { return "ViewID " + iId; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
	}

	public class NetworkView : Behaviour
	{
		// a view of a level's scene gets its id when the level is built; one added at run time on first use
		private int iViewId = Network.NextSceneViewID();
		public NetworkViewID viewID
		{
			get { if (iViewId == 0) iViewId = Network.NextRuntimeViewID(); return new NetworkViewID { iId = iViewId }; }
			set { iViewId = value.iId; }
		}
		internal int RawId { get { return iViewId; } }
		public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
		public Component observed { get; set; }

		public void RPC(string strName, RPCMode mode, params object[] arrArgs) { Network.SendRPC(this, strName, (int)mode, default(NetworkPlayer), arrArgs); }
		public void RPC(string strName, NetworkPlayer target, params object[] arrArgs) { Network.SendRPC(this, strName, -1, target, arrArgs); }
	}

	// State of a view: written by its owner, read by the others
	public class BitStream
	{
		private readonly BinaryWriter objWriter;
		private readonly BinaryReader objReader;
		internal BitStream(BinaryWriter w, BinaryReader r) { objWriter = w; objReader = r; }
		public bool isReading { get { return objReader != null; } }
		public bool isWriting { get { return objWriter != null; } }
		/// <summary>
		/// Only float, Vector3 and Quaternion can be serialized in this stub; Unity's BitStream
		/// also has Serialize overloads for bool, char, short, int, NetworkPlayer and
		/// NetworkViewID.
		/// </summary>
		public void Serialize(ref float f) { if (isReading) f = objReader.ReadSingle(); else objWriter.Write(f); }
		public void Serialize(ref Vector3 v) { Serialize(ref v.x); Serialize(ref v.y); Serialize(ref v.z); }
		public void Serialize(ref Quaternion q) { Serialize(ref q.x); Serialize(ref q.y); Serialize(ref q.z); Serialize(ref q.w); }
	}

	public static class Network
	{
		private const byte MSG_WELCOME = 1, MSG_REFUSED = 2, MSG_RPC = 3, MSG_STATE = 4;
		private const int TARGET_PLAYER = -1;

		// One TCP link to a peer
		private class Link
		{
			public TcpClient objClient;
			public BinaryWriter objWriter;
			public NetworkPlayer objPlayer;
			public bool bClosed;
			public void Send(byte[] arr)
			{
				lock (this)
				{
					try { objWriter.Write(arr.Length); objWriter.Write(arr); objWriter.Flush(); }
					catch (Exception) { }
				}
			}
			public void Close() { bClosed = true; try { objClient.Close(); } catch (Exception) { } }
		}

		private class Buffered { public int iSender; public byte[] arrMessage; }

		private static ConcurrentQueue<Action> queIncoming = new ConcurrentQueue<Action>();
		private static List<Link> lstLinks = new List<Link>();	// server: its clients; client: the server
		private static List<Buffered> lstBuffered = new List<Buffered>();
		private static TcpListener objListener;
		private static NetworkPlayer objSelf;
		private static int iNextPlayerId, iNextViewId, iNextSceneViewId, iNextRuntimeViewId = 1;
		private static int iSession;	// links of older sessions are ignored
		private static float fLastStateSent;

		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		/// <summary>
		/// useNat is only stored and nothing in this stub reads it, whereas in Unity setting it
		/// makes servers and clients use NAT punchthrough.
		/// </summary>
		public static bool useNat { get; set; }
		public static int maxConnections { get; set; } = 32;
		public static NetworkPlayer player { get { NetworkPlayer p = objSelf; p.strIp = HostAddress(); return p; } }
		public static NetworkPlayer[] connections { get { return lstLinks.Select(l => l.objPlayer).ToArray(); } }
		// The same clock for all copies on one machine: seconds since midnight (UTC)
		public static double time { get { return (DateTime.UtcNow - DateTime.UtcNow.Date).TotalSeconds; } }

		internal static void Reset()
		{
			CloseAll();
			peerType = NetworkPeerType.Disconnected;
			queIncoming = new ConcurrentQueue<Action>();
			lstBuffered.Clear();
			iNextRuntimeViewId = 1;
			maxConnections = 32;
			strHostAddress = null;
		}

		// The same ids on every copy: views of a level by the level and their order in it, views added at run time by their order
		internal static int NextSceneViewID() { return EngineHost.BuildingLevel ? iNextSceneViewId++ : 0; }
		internal static int NextRuntimeViewID() { return iNextRuntimeViewId++; }
		internal static void LevelLoading(int iLevel) { iNextSceneViewId = 1000 * (iLevel + 1); }

		// This host's address: the first IPv4 address of an interface that is up, not loopback (looked up once)
		private static string strHostAddress;
		internal static string HostAddress() { return strHostAddress ?? (strHostAddress = FindHostAddress()); }
		private static string FindHostAddress()
		{
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus == OperationalStatus.Down || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
					if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address)) return ua.Address.ToString();
			}
			return "127.0.0.1";
		}

		// Judges this machine's own network interfaces
		public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
		/// <summary>
		/// bForceTest is ignored and the result comes at once from the local interfaces, whereas
		/// Unity's TestConnection returns Undetermined until its test against a connection tester
		/// server has finished.
		/// </summary>
		public static ConnectionTesterStatus TestConnection(bool bForceTest)
		{
			string strAddress = HostAddress();
			if (strAddress == "127.0.0.1") return ConnectionTesterStatus.Error;
			byte[] b = IPAddress.Parse(strAddress).GetAddressBytes();
			bool bPrivate = b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254);
			// a private address is behind a NAT, whose type can't be probed here: taken as full cone (the PrivateIP results are no longer given)
			if (bPrivate) return ConnectionTesterStatus.NATpunchthroughFullCone;
			return isServer ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.PublicIPNoServerStarted;
		}

		public static NetworkConnectionError InitializeServer(int iConnections, int iPort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			try
			{
				objListener = new TcpListener(IPAddress.Any, iPort);
				objListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				objListener.Start();
			}
			catch (Exception e)
			{
				Debug.Log("Failed to initialize network interface. Is the listen port already in use? (" + e.Message + ")");
				objListener = null;
				return NetworkConnectionError.ConnectionFailed;
			}
			iSession++;
			maxConnections = iConnections;
			peerType = NetworkPeerType.Server;
			iNextPlayerId = 2;
			iNextViewId = 1;
			objSelf = new NetworkPlayer { iId = 1, iPort = iPort };
			lstBuffered.Clear();
			TcpListener objL = objListener;
			int iMySession = iSession;
			new Thread(() => AcceptLoop(objL, iMySession)) { IsBackground = true }.Start();
			queIncoming.Enqueue(() => EngineHost.BroadcastMessage("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		private static void AcceptLoop(TcpListener objL, int iMySession)
		{
			while (true)
			{
				TcpClient objClient;
				try { objClient = objL.AcceptTcpClient(); }
				catch (Exception) { return; }
				objClient.NoDelay = true;
				queIncoming.Enqueue(() => Accept(objClient, iMySession));
			}
		}

		// Server, main thread: welcome the new player (or refuse), hand on the buffered RPCs
		private static void Accept(TcpClient objClient, int iMySession)
		{
			Link objLink = new Link { objClient = objClient, objWriter = new BinaryWriter(objClient.GetStream()) };
			if (iMySession != iSession || !isServer || lstLinks.Count >= maxConnections)
			{
				objLink.Send(new byte[] { MSG_REFUSED });
				objLink.Close();
				return;
			}
			IPEndPoint ep = (IPEndPoint)objClient.Client.RemoteEndPoint;
			objLink.objPlayer = new NetworkPlayer { iId = iNextPlayerId++, strIp = ep.Address.MapToIPv4().ToString(), iPort = ep.Port };
			lstLinks.Add(objLink);
			objLink.Send(Message(w => { w.Write(MSG_WELCOME); w.Write(objLink.objPlayer.iId); w.Write(HostAddress()); w.Write(objSelf.iPort); }));
			foreach (Buffered b in lstBuffered) objLink.Send(b.arrMessage);
			StartReader(objLink, iMySession);
			EngineHost.BroadcastMessage("OnPlayerConnected", objLink.objPlayer);
		}

		public static NetworkConnectionError Connect(string strIp, int iPort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			iSession++;
			int iMySession = iSession;
			peerType = NetworkPeerType.Connecting;
			new Thread(() =>
			{
				TcpClient objClient = new TcpClient();
				try
				{
					if (string.IsNullOrEmpty(strIp) || !objClient.ConnectAsync(strIp, iPort).Wait(3000)) throw new IOException("no answer");
					objClient.NoDelay = true;
					BinaryReader r = new BinaryReader(objClient.GetStream());
					byte[] arr = r.ReadBytes(r.ReadInt32());
					if (arr.Length == 0 || arr[0] != MSG_WELCOME) throw new IOException("refused");
					BinaryReader rw = new BinaryReader(new MemoryStream(arr, 1, arr.Length - 1));
					int iMyId = rw.ReadInt32();
					NetworkPlayer objServer = new NetworkPlayer { iId = 1, strIp = rw.ReadString(), iPort = rw.ReadInt32() };
					queIncoming.Enqueue(() => Connected(objClient, iMyId, objServer, iMySession));
				}
				catch (Exception)
				{
					try { objClient.Close(); } catch (Exception) { }
					queIncoming.Enqueue(() =>
					{
						if (iMySession != iSession) return;
						peerType = NetworkPeerType.Disconnected;
						EngineHost.BroadcastMessage("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
					});
				}
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		private static void Connected(TcpClient objClient, int iMyId, NetworkPlayer objServer, int iMySession)
		{
			if (iMySession != iSession) { objClient.Close(); return; }
			Link objLink = new Link { objClient = objClient, objWriter = new BinaryWriter(objClient.GetStream()), objPlayer = objServer };
			lstLinks.Add(objLink);
			objSelf = new NetworkPlayer { iId = iMyId, iPort = ((IPEndPoint)objClient.Client.LocalEndPoint).Port };
			iNextViewId = 1;
			peerType = NetworkPeerType.Client;
			EngineHost.BroadcastMessage("OnConnectedToServer");
			StartReader(objLink, iMySession);
		}

		private static void StartReader(Link objLink, int iMySession)
		{
			new Thread(() =>
			{
				try
				{
					BinaryReader r = new BinaryReader(objLink.objClient.GetStream());
					while (true)
					{
						byte[] arr = r.ReadBytes(r.ReadInt32());
						queIncoming.Enqueue(() => { if (iMySession == iSession && !objLink.bClosed) Receive(objLink, arr); });
					}
				}
				catch (Exception) { }
				queIncoming.Enqueue(() => LinkLost(objLink, iMySession));
			}) { IsBackground = true }.Start();
		}

		private static void LinkLost(Link objLink, int iMySession)
		{
			if (iMySession != iSession || !lstLinks.Contains(objLink)) return;
			lstLinks.Remove(objLink);
			objLink.Close();
			if (isServer)
			{
				EngineHost.BroadcastMessage("OnPlayerDisconnected", objLink.objPlayer);
			}
			else if (isClient)
			{
				EngineHost.BroadcastMessage("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
				Disconnected();
			}
		}

		/// <summary>
		/// iTimeout is ignored and the links close at once, whereas Unity waits up to that many
		/// milliseconds for the disconnection notification to go out.
		/// </summary>
		public static void Disconnect(int iTimeout)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			bool bWasConnected = peerType != NetworkPeerType.Connecting;
			CloseAll();
			if (bWasConnected) EngineHost.BroadcastMessage("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			Disconnected();
		}

		private static void Disconnected()
		{
			CloseAll();
			peerType = NetworkPeerType.Disconnected;
			lstBuffered.Clear();
		}

		private static void CloseAll()
		{
			iSession++;
			foreach (Link l in lstLinks) l.Close();
			lstLinks.Clear();
			if (objListener != null) { objListener.Stop(); objListener = null; }
		}

		/// <summary>
		/// bSendDisconnectionNotification is ignored, so no notice is sent: the closed socket ends
		/// the client's reader, and the client then reports NetworkDisconnection.LostConnection
		/// rather than Disconnected.
		/// </summary>
		public static void CloseConnection(NetworkPlayer objTarget, bool bSendDisconnectionNotification)
		{
			// the player's reader then reports it gone between frames (OnPlayerDisconnected)
			Link objLink = lstLinks.Find(l => l.objPlayer.Equals(objTarget));
			if (objLink != null) objLink.objClient.Close();
		}

		public static void RemoveRPCs(NetworkPlayer objPlayer) { lstBuffered.RemoveAll(b => b.iSender == objPlayer.iId); }

		// Ids unique across copies: the player's id in the high part
		public static NetworkViewID AllocateViewID() { return new NetworkViewID { iId = objSelf.iId * 1000000 + iNextViewId++ }; }

		// RPCs ------------------------------------------------------------------------------------
		private static byte[] Message(Action<BinaryWriter> write)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			write(w);
			w.Flush();
			return ms.ToArray();
		}

		internal static void SendRPC(NetworkView view, string strName, int iMode, NetworkPlayer objTarget, object[] arrArgs)
		{
			if (peerType != NetworkPeerType.Server && peerType != NetworkPeerType.Client)
			{
				Debug.Log("Can't send RPC function since no connection was started.");
				return;
			}
			NetworkPlayer objMe = player;
			byte[] arrMessage = Message(w =>
			{
				w.Write(MSG_RPC); w.Write(view.viewID.iId); w.Write(strName); w.Write(iMode); w.Write(objTarget.iId);
				w.Write(objMe.iId); w.Write(objMe.ipAddress); w.Write(objMe.port); w.Write(time);
				w.Write(arrArgs.Length);
				foreach (object o in arrArgs) WriteArg(w, o);
			});
			bool bToAll = iMode == (int)RPCMode.All || iMode == (int)RPCMode.AllBuffered;
			bool bLocal = bToAll || (iMode == (int)RPCMode.Server && isServer) || (iMode == TARGET_PLAYER && objTarget.iId == objSelf.iId);
			if (isServer) Route(arrMessage, iMode, objTarget.iId, objSelf.iId);
			else if (!bLocal || bToAll) lstLinks[0].Send(arrMessage);
			if (bLocal) Execute(view.viewID.iId, strName, arrArgs, new NetworkMessageInfo { sender = default(NetworkPlayer), timestamp = time });
		}

		// Server: hand an RPC on to the clients it is meant for, keep it when buffered
		private static void Route(byte[] arrMessage, int iMode, int iTarget, int iSender)
		{
			if (iMode == (int)RPCMode.AllBuffered) lstBuffered.Add(new Buffered { iSender = iSender, arrMessage = arrMessage });
			foreach (Link l in lstLinks.ToArray())
			{
				if (l.objPlayer.iId == iSender) continue;
				if (iMode == TARGET_PLAYER ? l.objPlayer.iId == iTarget : iMode != (int)RPCMode.Server) l.Send(arrMessage);
			}
		}

		private static void Receive(Link objFrom, byte[] arr)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(arr));
			byte bType = r.ReadByte();
			if (bType == MSG_RPC)
			{
				int iView = r.ReadInt32();
				string strName = r.ReadString();
				int iMode = r.ReadInt32(), iTarget = r.ReadInt32();
				NetworkPlayer objSender = new NetworkPlayer { iId = r.ReadInt32(), strIp = r.ReadString(), iPort = r.ReadInt32() };
				double dTime = r.ReadDouble();
				object[] arrArgs = new object[r.ReadInt32()];
				for (int i = 0; i < arrArgs.Length; i++) arrArgs[i] = ReadArg(r);
				bool bForMe = true;
				if (isServer)
				{
					Route(arr, iMode, iTarget, objSender.iId);
					bForMe = iMode == TARGET_PLAYER ? iTarget == objSelf.iId : true;
				}
				if (bForMe) Execute(iView, strName, arrArgs, new NetworkMessageInfo { sender = objSender, timestamp = dTime });
			}
			else if (bType == MSG_STATE)
			{
				int iView = r.ReadInt32(), iSender = r.ReadInt32();
				double dTime = r.ReadDouble();
				if (isServer)
					foreach (Link l in lstLinks.ToArray())
						if (l != objFrom) l.Send(arr);
				NetworkView view = FindView(iView);
				if (view != null && view.observed is MonoBehaviour)
				{
					NetworkPlayer objSender = lstLinks.Select(l => l.objPlayer).FirstOrDefault(p => p.iId == iSender);
					objSender.iId = iSender;
					EngineHost.Send((MonoBehaviour)view.observed, "OnSerializeNetworkView", new object[] { new BitStream(null, r), new NetworkMessageInfo { sender = objSender, timestamp = dTime } });
				}
			}
		}

		private static NetworkView FindView(int iView)
		{
			foreach (GameObject obj in EngineHost.SceneObjects())
				foreach (Component c in obj.GetComponents(typeof(NetworkView)))
					if (((NetworkView)c).viewID.iId == iView && !c.bMarkedForDestroy) return (NetworkView)c;
			return null;
		}

		// Calls the [RPC] method on every script of the view's object
		private static void Execute(int iView, string strName, object[] arrArgs, NetworkMessageInfo objInfo)
		{
			NetworkView view = FindView(iView);
			if (view == null)
			{
				Debug.Log("Could't invoke RPC function '" + strName + "' because the networkView '" + iView + "' doesn't exist");
				return;
			}
			foreach (Component c in view.gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				MethodInfo mi = EngineHost.FindMethod(c.GetType(), strName, -1);
				if (mi == null || mi.GetCustomAttribute(typeof(RPC)) == null) continue;
				ParameterInfo[] arrParams = mi.GetParameters();
				object[] arrCall = new object[arrParams.Length];
				Array.Copy(arrArgs, arrCall, Math.Min(arrArgs.Length, arrCall.Length));
				if (arrParams.Length == arrArgs.Length + 1 && arrParams[arrParams.Length - 1].ParameterType == typeof(NetworkMessageInfo)) arrCall[arrArgs.Length] = objInfo;
				EngineHost.Invoke(mi, c, arrCall);
			}
		}

		/// <summary>
		/// A NetworkPlayer argument, which Unity's RPCs can carry, reaches the throw below in this
		/// stub.
		/// </summary>
		private static void WriteArg(BinaryWriter w, object o)
		{
			if (o is int) { w.Write((byte)1); w.Write((int)o); }
			else if (o is float) { w.Write((byte)2); w.Write((float)o); }
			else if (o is bool) { w.Write((byte)3); w.Write((bool)o); }
			else if (o is string) { w.Write((byte)4); w.Write((string)o); }
			else if (o is Vector3) { Vector3 v = (Vector3)o; w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
			else if (o is Quaternion) { Quaternion q = (Quaternion)o; w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
			else if (o is NetworkViewID) { w.Write((byte)7); w.Write(((NetworkViewID)o).iId); }
			else throw new ArgumentException("RPC argument type not supported: " + o);
		}

		private static object ReadArg(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadBoolean();
				case 4: return r.ReadString();
				case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				default: return new NetworkViewID { iId = r.ReadInt32() };
			}
		}

		// Main thread, between frames: incoming traffic, then the state of the views this copy owns (15 a second)
		internal static void Pump()
		{
			// scripts added by an earlier message get their Start before the next one reaches them
			while (queIncoming.TryDequeue(out Action a))
			{
				EngineHost.CallStarts();
				a();
			}
			if ((!isServer && !isClient) || lstLinks.Count == 0 || Time.time < fLastStateSent + 1f / 15f) return;
			fLastStateSent = Time.time;
			foreach (GameObject obj in EngineHost.SceneObjects())
				foreach (Component c in obj.GetComponents(typeof(NetworkView)))
				{
					NetworkView view = (NetworkView)c;
					int iOwner = view.RawId >= 1000000 ? view.RawId / 1000000 : 1;
					// Every view that is not Off sends its full state over TCP at a fixed 15 a
					// second, with no Network.sendRate to change it, whereas Unity's
					// ReliableDeltaCompressed sends only changed state.
					if (view.RawId == 0 || view.stateSynchronization == NetworkStateSynchronization.Off || !(view.observed is MonoBehaviour) || iOwner != objSelf.iId) continue;
					MemoryStream ms = new MemoryStream();
					BinaryWriter w = new BinaryWriter(ms);
					w.Write(MSG_STATE); w.Write(view.viewID.iId); w.Write(objSelf.iId); w.Write(time);
					EngineHost.Send((MonoBehaviour)view.observed, "OnSerializeNetworkView", new object[] { new BitStream(w, null), new NetworkMessageInfo { sender = player, timestamp = time } });
					w.Flush();
					byte[] arr = ms.ToArray();
					foreach (Link l in lstLinks) l.Send(arr);
				}
		}
	}
}
