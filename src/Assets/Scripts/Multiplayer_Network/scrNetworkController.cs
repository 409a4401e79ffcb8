/*
 * Coordinates a multiplayer race on the legacy Unity networking API: at start it adds the
 * connection, LAN broadcast and NetworkView components, then keeps the player roster and passes
 * lifecycle events between the program controller and the network. The server takes number 0 and
 * gives each joiner the lowest free number above 0, and every peer announces its own number and
 * name with a buffered RPC so later joiners receive it too. Loading a level sends an RPC to every
 * peer, and the server waits until each peer reports it has finished loading, or until a 30 second
 * timeout kicks the stragglers, before sending each player a start position. Losing the connection
 * clears the roster and, for a client in lobby, loading or race, calls the program controller
 * after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class scrNetworkController : MonoBehaviour
{
	private scrProgramController programController;
	private scrConnectionController connectionController;
	private scrLANBroadcast LANBroadcast;	
	
	public enum enuNetworkGameStatus {Waiting, InLobby, LoadingLevel, RunningGame}
	private enuNetworkGameStatus currentNetworkGameStatus = enuNetworkGameStatus.Waiting;	
	
	/// <summary>
	/// One roster entry: objNetworkPlayer identifies the peer, and iNumber is the player number
	/// handed out by the server.
	/// </summary>
	public class classPlayer
	{
		public NetworkPlayer objNetworkPlayer;
		public GameObject objVehicle = null;
		public scrHovercraftController objHovercraftController = null;
		public int iNumber;
		public string strName;
	}
	
	private List<classPlayer> lstPlayers;
	/// <summary>
	/// Stays -1 until this peer becomes the server (0) or receives a number through
	/// RPC_SetPlayerNumber.
	/// </summary>
	private int iPlayerNumber;
	private string strPlayerName;
	
	/// <summary>
	/// Peers that have not yet reported a finished level load; Program_LoadLevel fills it and
	/// PlayerReadyLoadingLevel empties it.
	/// </summary>
	private List<NetworkPlayer> lstPlayersNotReady;	
	/// <summary>
	/// Zero means no load wait is running; otherwise it holds the Time.time when the wait began.
	/// </summary>
	private float fTimeWaitingOnPlayersStarted;
	private float fTimeToWaitOnPlayers = 30;
	
	void Start()
	{
		scrHelper.DebugLog("networkController: Start()");
		
		programController = (scrProgramController)gameObject.GetComponent(typeof(scrProgramController));		

		connectionController = (scrConnectionController)gameObject.AddComponent(typeof(scrConnectionController));
		LANBroadcast = (scrLANBroadcast)gameObject.AddComponent(typeof(scrLANBroadcast));
		
		gameObject.AddComponent(typeof(NetworkView));
		// This NetworkView carries only RPCs, so state synchronisation is switched off and no
		// component is observed.
		networkView.stateSynchronization = NetworkStateSynchronization.Off;
		networkView.observed = null;
				
		lstPlayers = new List<classPlayer>();
		iPlayerNumber = -1;	
	}

	public scrLANBroadcast _LANBroadcast
	{
		get { return LANBroadcast; }
	}
	
	public scrConnectionController ConnectionController_
	{
		get { return connectionController; }
	}
	
	public enuNetworkGameStatus CurrentNetworkGameStatus_
	{
		get { return currentNetworkGameStatus; }
	}
	
	public int PlayerNumber_
	{
		get { return iPlayerNumber; }
	}
	
	public string PlayerName_
	{
		get { return strPlayerName; }
	}
	
	public List<classPlayer> ListPlayers_
	{
		get { return lstPlayers; }
    }

    void Update()
    {
        if (fTimeWaitingOnPlayersStarted > 0)
        {
            // Example: a wait started at 100 with a 30 second limit is checked on the first frame
            // after 130.
            if (Time.time > fTimeWaitingOnPlayersStarted + fTimeToWaitOnPlayers)
            {
                bool bIDied = false;
                foreach (NetworkPlayer p in lstPlayersNotReady)
                {
                    // If this peer is itself still loading, nobody is kicked; the timer restarts
                    // and the wait runs another full period.
                    if (p.Equals(Network.player))
                    {
                        bIDied = true;
                        break;
                    }
                }

                if (bIDied == false)
                {
                    scrHelper.DebugLog("networkController: Done waiting for players to join");

                    foreach (NetworkPlayer p2 in lstPlayersNotReady)
                    {
                        scrHelper.DebugLog("networkController: Kicked player " + p2.ipAddress);
                        // Every peer that has not reported in is disconnected, and the game starts
                        // with the rest.
                        Network.CloseConnection(p2, true);
                    }

                    fTimeWaitingOnPlayersStarted = 0;
                    lstPlayersNotReady.Clear();
                    StartGame();
                }
                else
                {
                    fTimeWaitingOnPlayersStarted = Time.time; 
                }
            }
        }
    }
	
	void DisconnectFromServer()
	{
		scrHelper.DebugLog("networkController: Disconnect from server");
		
		Network.Disconnect(3);
	}

	void TerminateServer()
	{
		scrHelper.DebugLog("networkController: Stop server");
		
		Network.Disconnect(3);
    }
	
	void StartGame()
	{		
		scrHelper.DebugLog("networkController: StartGame1()");
		
		StartCoroutine(WaitAndStartGame());	
	}
	
	IEnumerator WaitAndStartGame()
	{
        scrHelper.DebugLog("networkController: StartGame2()");		
        // Waits two seconds after the last ready report before sending start positions.
        yield return new WaitForSeconds(2);

        Transform objStartPosition = GameObject.FindGameObjectWithTag("tagStartPosition").transform;
        Vector3 vecStartPositionOriginal = objStartPosition.position;

        // Each player receives the start marker's current pose, and then the marker is moved
        // before the next player.
        for (int iPlayer = 0; iPlayer < lstPlayers.Count; iPlayer++)
        {
            scrHelper.DebugLog("networkController: Send RPC to player " + iPlayer + " we're starting the game");
            classPlayer objPlayer = lstPlayers[iPlayer];
          
			if(objPlayer.objNetworkPlayer.Equals(Network.player) == false)
			{
				networkView.RPC("RPC_StartGame", objPlayer.objNetworkPlayer, objStartPosition.position, objStartPosition.rotation.eulerAngles.y);
			}
			else
			{
				// The server calls the handler directly, with an empty NetworkMessageInfo, instead
				// of sending an RPC to itself.
				RPC_StartGame(objStartPosition.position, objStartPosition.rotation.eulerAngles.y, new NetworkMessageInfo());
			}
			
            // Example: after player 0 the marker moves by -fSTARTPOS_XDIST, after player 1 by
            // +fSTARTPOS_XDIST, and each step also moves it back by fSTARTPOS_ZDIST, giving a
            // staggered grid.
            objStartPosition.Translate(scrSettings.fSTARTPOS_XDIST * (iPlayer % 2 != 0 ? 1 : -1), 0, -scrSettings.fSTARTPOS_ZDIST);
        }
        // Restores the marker so a later race starts from the same place.
        objStartPosition.position = vecStartPositionOriginal;
    }

	// Program ---------------------------------------------------------------------------------------------
	public void Program_OrderConnectionTest(scrConnectionController.delTestFinished delFunctionToCall)
	{	
		connectionController.DoConnectionTest(delFunctionToCall);
	}
		
	public void Program_EnteredLobby()
	{
		scrHelper.DebugLog("networkController: Entered Lobby");
		currentNetworkGameStatus = enuNetworkGameStatus.InLobby;
	}

	public void Program_ExitLobby(bool bCancelMultiPlayer)
	{
		scrHelper.DebugLog("networkController: Exit Lobby");

		LANBroadcast.StopBroadCasting();
		
		// When false, only broadcasting stops and the network connection stays open.
		if(bCancelMultiPlayer == true)
		{
			currentNetworkGameStatus = enuNetworkGameStatus.Waiting;
			 
			if(Network.peerType == NetworkPeerType.Client)
			{
				DisconnectFromServer();
			}
			else if(Network.peerType == NetworkPeerType.Server)
			{
				TerminateServer();
			}
		}           
    }

	public void Program_ExitRace()
	{
		scrHelper.DebugLog("networkController: Exit Race");
	
		currentNetworkGameStatus = enuNetworkGameStatus.Waiting;
                
		if(Network.peerType == NetworkPeerType.Client && Network.connections.Length > 0)
		{
			DisconnectFromServer();
		}
		else if(Network.peerType == NetworkPeerType.Server && Network.peerType != NetworkPeerType.Disconnected)
		{
			TerminateServer();
		}
	}
	
	public void Program_LoadLevel(string strLevelName, int iNumberOfLaps, bool bPowerUps)
	{
		scrHelper.DebugLog("networkController: Prepare to load level");
		currentNetworkGameStatus = enuNetworkGameStatus.LoadingLevel;
	
		//make a list of players, we need to make sure that every player acknowledges that they've loaded the level before we start the game
		lstPlayersNotReady = new List<NetworkPlayer>(Network.connections);
		// The server adds itself, so its own load also gates the start.
		lstPlayersNotReady.Add(Network.player);
		
		fTimeWaitingOnPlayersStarted = Time.time;
		// New connections are refused from here on.
		Network.maxConnections = 0;
		
		StartCoroutine(WaitAndStartLoadLevel(strLevelName, iNumberOfLaps, bPowerUps));
    }
	
	IEnumerator WaitAndStartLoadLevel(string strLevelName, int iNumberOfLaps, bool bPowerUps)
	{
		yield return new WaitForSeconds(0.5f);
		// RPCMode.All includes the server, so it loads the level through the same RPC handler as
		// the clients.
		networkView.RPC("RPC_StartLoadingLevel", RPCMode.All, strLevelName, iNumberOfLaps, bPowerUps);
	}
	
	public void Program_LoadLevelReady()
	{
		scrHelper.DebugLog("networkController: Ready loading level");
	
		// The server counts itself directly, while a client reports to the server by RPC.
		if(Network.peerType == NetworkPeerType.Server)
		{
			PlayerReadyLoadingLevel(Network.player);
		}
		else if(Network.peerType == NetworkPeerType.Client)
		{
			networkView.RPC("RPC_PlayerReadyLoadingLevel", RPCMode.Server);
		}
	}		
	
	public void Game_AddPlayerVehicle(int iPlayerNr, GameObject objPlayerVehicle)
	{
		for(int iPlayer = 0; iPlayer < lstPlayers.Count; iPlayer++)
		{
			// Matched by player number; an unknown number leaves the roster unchanged.
			if(lstPlayers[iPlayer].iNumber == iPlayerNr)
			{
				lstPlayers[iPlayer].objVehicle = objPlayerVehicle;
				lstPlayers[iPlayer].objHovercraftController = (scrHovercraftController)objPlayerVehicle.GetComponent(typeof(scrHovercraftController));
				break;
			}
		}
	}
	
	// Broadcast ---------------------------------------------------------------------------------------------
	void Broadcast_FoundServer(string strIP)
	{
		scrHelper.DebugLog("networkController: Broadcast found server");
		
		connectionController.JoinServer(strIP, Connection_JoinedServer);
	}
	
	void Broadcast_CreateServer()
	{
		scrHelper.DebugLog("networkController: Broadcast orders to start server");
		
		connectionController.CreateServer(scrSettings.iMAXCONNECTIONS, Connection_ServerInitialized);
	}
	
	// Connection --------------------------------------------------------------------------------------------
	void Connection_ServerInitialized()
	{
		scrHelper.DebugLog("networkController: Server initialized");
	
		// The server entry gets its NetworkPlayer and name later, when the server's own buffered
		// RPC_AddPlayer runs.
		iPlayerNumber = 0;
		// Names are 1-based: player 0 gets the suffix 1.
		strPlayerName = scrSettings.currentLanguage.strGame_NamePlayer + (iPlayerNumber + 1);					

		classPlayer objPlayer = new classPlayer();
		objPlayer.iNumber = iPlayerNumber;
		lstPlayers.Add(objPlayer);
		                		
		// AllBuffered stores the call so clients that connect later still receive the server's
		// entry.
		networkView.RPC("RPC_AddPlayer", RPCMode.AllBuffered, iPlayerNumber, strPlayerName);
		
		LANBroadcast.StartAnnounceBroadCasting();
	}
	
	void Connection_JoinedServer(bool bSuccessful, NetworkConnectionError objError)
	{
		if(bSuccessful == true)
		{
			scrHelper.DebugLog("networkController: Connected with server");
		}
		else
		{
			scrHelper.DebugLog("networkController: Connecting with server failed " + objError.ToString());

            // Passing true tells the program controller that the failure happened while
            // connecting.
            StartCoroutine(WaitAndCallLostConnectionWithServer(1, true));    
		}
	}
	
	public void Connection_PlayerJoined(NetworkPlayer objPlayer)
	{
		scrHelper.DebugLog("networkController: Player joined");
		
		// Counts up from 1 to the lowest number no roster entry uses; with 0, 1 and 3 taken, the
		// joiner gets 2.
		int iNewPlayer = 0;
		bool bNumberAvailible = false;
		while(bNumberAvailible == false)
		{
			iNewPlayer++;
			bNumberAvailible = true;
			
			foreach(classPlayer p in lstPlayers)
			{
				if(p.iNumber == iNewPlayer)
				{
					bNumberAvailible = false;
					break;
				}
			}
		}
		
		classPlayer objP = new classPlayer();
		objP.iNumber = iNewPlayer;
		objP.objNetworkPlayer = objPlayer;
		lstPlayers.Add(objP);
		
		// Only the joining peer is told its number, and it then announces its own entry through
		// RPC_AddPlayer.
		networkView.RPC("RPC_SetPlayerNumber", objPlayer, iNewPlayer);
	}
	
	public void Connection_PlayerDisconnected(NetworkPlayer objDisconnectedPlayer)
	{
		scrHelper.DebugLog("networkController: Player disconnected");
		
		int iPlayerNumberDisconnected = -1;
		foreach(classPlayer objPlayer in lstPlayers)
		{
			if(objPlayer.objNetworkPlayer.Equals(objDisconnectedPlayer))
			{
				scrHelper.DebugLog("Found player. Nr = " + objPlayer.iNumber);
				iPlayerNumberDisconnected = objPlayer.iNumber;
				break;
			}
		}
		// The server's own number 0, and an unknown peer (-1), lead to no removal.
		if(iPlayerNumberDisconnected > 0)
		{
			networkView.RPC("RPC_RemovePlayer", RPCMode.All, iPlayerNumberDisconnected);
			// Removes the departed peer's buffered RPCs so later joiners do not receive its old
			// RPC_AddPlayer.
			Network.RemoveRPCs(objDisconnectedPlayer);
		}
		else
		{
			scrHelper.DebugLog("Unknown player disconnected");
		}
	}
	
	public void Connection_ConnectionLost(NetworkDisconnection enuDisconnection)
	{
		scrHelper.DebugLog("networkController: Lost connection, networkState = " + currentNetworkGameStatus.ToString());
		
		lstPlayers.Clear();

        // Cancels any pending load wait so Update does not later kick peers or start a game.
        if(fTimeWaitingOnPlayersStarted > 0)
        {
            fTimeWaitingOnPlayersStarted = 0;
            lstPlayersNotReady.Clear();
        }

        if (currentNetworkGameStatus == enuNetworkGameStatus.LoadingLevel || currentNetworkGameStatus == enuNetworkGameStatus.RunningGame || currentNetworkGameStatus == enuNetworkGameStatus.InLobby)
        {
            // Only a client goes back through the program controller, one second later, with false
            // for a lost connection rather than a failed connect.
            if(Network.isClient)
            {                
                StartCoroutine(WaitAndCallLostConnectionWithServer(1, false));                    
            }            
        }	        
    }

    IEnumerator WaitAndCallLostConnectionWithServer(float fSeconds, bool bOnConnection)
    {
        yield return new WaitForSeconds(fSeconds); 
        programController.Network_LostConnectionWithServer(bOnConnection);
    }	
	// RPC ---------------------------------------------------------------------------------------------------
		
	[RPC]
	void RPC_AddPlayer(int iNewPlayerNumber, string strNewPlayerName, NetworkMessageInfo objInfo)
	{
		scrHelper.DebugLog("networkController: RPC Add player: " + strNewPlayerName);
		
		classPlayer objNewPlayer = new classPlayer();
						
		NetworkPlayer objSender = objInfo.sender;
		// A call made locally has an empty sender, so the local player is used in its place.
		if(objSender.ipAddress == "" && objSender.port == 0)
		{
			objSender = Network.player;
		}
		
		// On the server, the entry made in Connection_PlayerJoined or Connection_ServerInitialized
		// is taken out and re-added with name and sender, so the number is not listed twice. If
		// none matches, removing the fresh object does nothing and it is simply added.
		if(Network.peerType == NetworkPeerType.Server)
		{
			foreach(classPlayer objP in lstPlayers)
			{
				if(objP.iNumber == iNewPlayerNumber)
				{
					objNewPlayer = objP;
					break;
				}
			}
			lstPlayers.Remove(objNewPlayer);
		}
		else
		{
			objNewPlayer = new classPlayer();
		}
				
		objNewPlayer.objNetworkPlayer = objSender;
		objNewPlayer.iNumber = iNewPlayerNumber;
		objNewPlayer.strName = strNewPlayerName;		
		
		lstPlayers.Add(objNewPlayer);
	}
	
	[RPC]
	void RPC_RemovePlayer(int iDisconnectedPlayerNumber)
	{
		scrHelper.DebugLog("networkController: RPC Remove player: " + iDisconnectedPlayerNumber);
		
		// Fallback when the number is not in the roster: removing it then does nothing, and it has
		// no vehicle.
		classPlayer objDisconnectedPlayer = new classPlayer();
					
		foreach(classPlayer objPlayer in lstPlayers)
		{
			if(objPlayer.iNumber == iDisconnectedPlayerNumber)
			{
				objDisconnectedPlayer = objPlayer;
				break;
			}
		}
		lstPlayers.Remove(objDisconnectedPlayer);
        
		// Only the server tracks load readiness.
		if(Network.isServer && currentNetworkGameStatus == enuNetworkGameStatus.LoadingLevel)
		{
			if(lstPlayersNotReady.Count > 0)
			{
				//A leaving player holds up no start
				PlayerReadyLoadingLevel(objDisconnectedPlayer.objNetworkPlayer);
			}
		}	
		
		if(currentNetworkGameStatus == enuNetworkGameStatus.RunningGame)
		{
			if(objDisconnectedPlayer.objVehicle != null)
			{			
				programController.GameController_.Network_RemovePlayer(objDisconnectedPlayer.objVehicle);
			}
		}
	}
	
	[RPC]
	void RPC_SetPlayerNumber(int iNewPlayerNumber, NetworkMessageInfo objInfo)
	{
		scrHelper.DebugLog("networkController: RPC Set player number: " + iNewPlayerNumber);
		
		iPlayerNumber = iNewPlayerNumber;
		strPlayerName = scrSettings.currentLanguage.strGame_NamePlayer + (iNewPlayerNumber + 1);
       
		// Buffered, so peers that join later also learn this player's number and name.
		networkView.RPC("RPC_AddPlayer", RPCMode.AllBuffered, iNewPlayerNumber, strPlayerName);					
	}
	
	[RPC]
	void RPC_StartLoadingLevel(string strLevelName, int iNumberOfLaps, bool bPowerUps)
	{	
		scrHelper.DebugLog("networkController: RPC Start Loading Level");
        currentNetworkGameStatus = enuNetworkGameStatus.LoadingLevel;
		programController.Network_LoadLevel(strLevelName, iNumberOfLaps, bPowerUps);
	}
	
	[RPC]
	void RPC_PlayerReadyLoadingLevel(NetworkMessageInfo objInfo)
	{
		scrHelper.DebugLog("networkController: RPC Player ready loading level");
	
		PlayerReadyLoadingLevel(objInfo.sender);
	}
	
	void PlayerReadyLoadingLevel(NetworkPlayer objPlayer)
	{		
		scrHelper.DebugLog("networkController: PlayerReadyLoadingLevel()");
	
		// Removing a peer that is not in the list does nothing, so a repeated report cannot start
		// the game twice.
		lstPlayersNotReady.Remove(objPlayer);
		if(lstPlayersNotReady.Count == 0)
		{
			fTimeWaitingOnPlayersStarted = 0;
			lstPlayersNotReady.Clear();
			StartGame();
		}		
	}
	
	[RPC]
	void RPC_StartGame(Vector3 vecSpawnpoint, float fYRotation, NetworkMessageInfo objMessageInfo)
	{			
		//more info http://unity3d.com/support/documentation/ScriptReference/NetworkMessageInfo.html
		scrHelper.DebugLog("networkController: RPC Start Game");
	
		// The server passes zero delay; a client passes how long the RPC was in transit, from the
		// sender's timestamp to the local network time.
		if(Network.peerType == NetworkPeerType.Server)
		{
			programController.Network_StartRace(vecSpawnpoint, fYRotation, 0);
		}
		else
		{			
			programController.Network_StartRace(vecSpawnpoint, fYRotation, (float)(Network.time - objMessageInfo.timestamp));
		}
		
		currentNetworkGameStatus = enuNetworkGameStatus.RunningGame;									
	}
	
	public void Program_StartSearchingServers()
	{
		LANBroadcast.StartSearchBroadCasting();
	}
	
	public void Program_StopSearchingServers()
	{
		LANBroadcast.StopBroadCasting();
	}
	
	public void Program_JoinServer(string strIpOfServer)
	{
		connectionController.JoinServer(strIpOfServer, Connection_JoinedServer);
	}
	
	public void Program_CreateServer()
	{
		connectionController.CreateServer(scrSettings.iMAXCONNECTIONS, Connection_ServerInitialized);
	}

	public void program_StartAnnouncing()
	{
		LANBroadcast.StartAnnounceBroadCasting();
    }

    public void program_StopAnnouncing()
    {
        
    }
}
