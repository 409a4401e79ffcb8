/*
 * Wraps Unity's legacy Network API to run a connectivity test, host a server or join one, and
 * reports each outcome through a callback stored when the request is made. DoConnectionTest starts
 * the test and sets bDoTest, so Update polls Network.TestConnection every frame until a final
 * status arrives. CreateServer and JoinServer store their callback, and Unity answers later
 * through the OnServerInitialized, OnConnectedToServer and OnFailedToConnect messages. Players
 * joining or leaving, and loss of the server connection, are forwarded to the scrNetworkController
 * found in Start. Each callback must be stored by its request method before Unity raises the
 * matching message, because the handlers invoke the stored delegate directly.
 */
using UnityEngine;

public class scrConnectionController : MonoBehaviour
{
	public enum ConnectionStatus
	{
		NotTested,
		OK,
		NotOK
	}
	public delegate void delTestFinished(ConnectionStatus Result);
	public delegate void delVoidNoArguments();
	public delegate void delJoinedServer(bool bSuccessful, NetworkConnectionError objError);

	private scrNetworkController networkController;
	private delTestFinished delWhenTestFinished;
	private delVoidNoArguments delWhenServerInitialized;
	private delJoinedServer delWhenJoinedServer;

	private ConnectionStatus currentConnectionStatus;
	public ConnectionStatus CurrentConnectionStatus_
	{
		get { return currentConnectionStatus; }
	}

	private bool bDoTest;

	// Use this for initialization
	void Start ()
	{
		scrHelper.DebugLog("Connection: Start()");
		// The player and disconnect handlers call this component, so scrNetworkController must sit
		// on the same GameObject.
		this.networkController = (scrNetworkController) this.gameObject.GetComponent(typeof(scrNetworkController));

		// Connections are made directly to the given address and port, without NAT punchthrough.
		Network.useNat = false;
		this.currentConnectionStatus = ConnectionStatus.NotTested;
		this.bDoTest = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Polling continues each frame while the flag is set; TestConnection clears it only when a
		// final result arrives.
		if (bDoTest == true)
		{
			this.TestConnection();
		}
	}

	/********************************************************/

	void OnServerInitialized()
	{
		scrHelper.DebugLog("Connection: Server initialized");
		// Invokes the callback stored by CreateServer.
		this.delWhenServerInitialized();
	}
	
	void OnConnectedToServer()
	{
		scrHelper.DebugLog("Connection: Connected with server");
		// Success passes NoError so that one callback signature serves both this path and
		// OnFailedToConnect.
		this.delWhenJoinedServer(true, NetworkConnectionError.NoError);
	}
	
	void OnPlayerConnected(NetworkPlayer objPlayer)
	{
		scrHelper.DebugLog("Connection: Player connected");
		this.networkController.Connection_PlayerJoined(objPlayer);
	}

	void OnFailedToConnect(NetworkConnectionError objInfo)
	{
		scrHelper.DebugLog("Connection: Failed to connect to server");
		this.delWhenJoinedServer(false, objInfo);
	}
	
	void OnPlayerDisconnected(NetworkPlayer objPlayer)
	{
		scrHelper.DebugLog("Connection: Player disconnected");
		this.networkController.Connection_PlayerDisconnected(objPlayer);
	}

	void OnDisconnectedFromServer(NetworkDisconnection disconnetionType)
	{
		scrHelper.DebugLog("Connection: Disconnected from server");
		this.networkController.Connection_ConnectionLost(disconnetionType);
	}

	/********************************************************/

	private void TestConnection()
	{
		// Each call returns the current state of the running test; Undetermined means it has not
		// finished yet.
		ConnectionTesterStatus enuTestStatus = Network.TestConnection();
		switch(enuTestStatus)
		{
		case ConnectionTesterStatus.Error:
			this.currentConnectionStatus = ConnectionStatus.NotOK;
			this.bDoTest = false;
			this.delWhenTestFinished(this.currentConnectionStatus);
			break;
		case ConnectionTesterStatus.Undetermined:
			// The flag stays set, so Update calls this again next frame. A status not listed in
			// this switch also leaves the state and flag unchanged.
			this.currentConnectionStatus = ConnectionStatus.NotTested;
			break;
		// Every listed result maps to OK, including a blocked port or no started server, so the
		// callback cannot tell these cases apart.
		case ConnectionTesterStatus.PrivateIPNoNATPunchthrough:
		case ConnectionTesterStatus.PrivateIPHasNATPunchThrough:
		case ConnectionTesterStatus.PublicIPIsConnectable:
		case ConnectionTesterStatus.PublicIPPortBlocked:
		case ConnectionTesterStatus.PublicIPNoServerStarted:
		case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
		case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
		case ConnectionTesterStatus.NATpunchthroughFullCone:
		case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
			this.currentConnectionStatus = ConnectionStatus.OK;
			this.bDoTest = false;
			this.delWhenTestFinished(this.currentConnectionStatus);
			break;
		}
	}

	public void DoConnectionTest(delTestFinished delFunctionToCall)
	{
		this.delWhenTestFinished = delFunctionToCall;
		// Passing true forces a fresh test instead of a cached result; later polls call it without
		// the argument.
		Network.TestConnection(true);
		this.bDoTest = true;
	}

	public void CreateServer(int iMaxConnections, delVoidNoArguments delFunctionToCall)
	{
		scrHelper.DebugLog("Connection: Create server");
		this.delWhenServerInitialized = delFunctionToCall;
		// Hosting and JoinServer use the same port setting, so host and client must agree on it.
		Network.InitializeServer(iMaxConnections, scrSettings.iLISTENPORTNUMBER);
	}

	public void JoinServer(string strIpOfServer, delJoinedServer delFunctionToCall)
	{
		scrHelper.DebugLog("Connection: Join server");
		this.delWhenJoinedServer = delFunctionToCall;
		// The outcome arrives asynchronously through OnConnectedToServer or OnFailedToConnect.
		Network.Connect(strIpOfServer, scrSettings.iLISTENPORTNUMBER);
	}
}
