/*
 * Finds game servers on the local network over UDP. In announce mode, Update sends a fixed ASCII
 * marker to the configured announce address and port every 0.3 seconds. In search mode, an
 * asynchronous receive loop records the sender of any packet matching that marker.
 * StartSearchBroadCasting and StartAnnounceBroadCasting first open a new UdpClient on the shared
 * port, closing any earlier session, and switch mode only if that succeeded. A found server IP
 * stays readable for one second after its last announcement and is then cleared, and
 * StopBroadCasting closes the socket and returns to NotActive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class scrLANBroadcast : MonoBehaviour
{
	public enum enuState { NotActive, Error, Searching, Announcing };
		/// <summary>
		/// Seconds a found server IP stays set after its last received announcement before Update
		/// clears it.
		/// </summary>
		private const float fTimeMessageLasts = 1;
	
	private scrNetworkController networkController;		
	
	public enuState currentState = enuState.NotActive;
		  
	private UdpClient objUDPClient;
	
	/// <summary>
	/// An empty string means no server is currently known; the receive callback sets it.
	/// </summary>
	private string strIPOfLastFoundServer ="";
	private float fTimeFoundLastServer;
	public string strMessage = "";
	
	/// <summary>
	/// Marker payload: received packets are ASCII-decoded and compared with this exact string.
	/// </summary>
	private string strServerReady = "iamaserver";	
	private float fTimeLastMessageSent;
	private float fIntervalMessageSending = 0.3f;
				
	public string _IPOfLastFoundServer
	{
		get { return strIPOfLastFoundServer; }
	}
	
	void Start()
	{
		scrHelper.DebugLog("BroadCast Start()");
		
		networkController = (scrNetworkController)gameObject.GetComponent(typeof(scrNetworkController));	
	}	
	
	void Update()
	{
		if(currentState == enuState.Announcing)
		{	
			// With the interval at 0.3, a send at time 10.0 allows the next send once Time.time
			// passes 10.3, so at most about three announcements per second, fewer at low frame
			// rates.
			if(Time.time > fTimeLastMessageSent + fIntervalMessageSending)
			{
				try
				{
					byte[] objMessage = Encoding.ASCII.GetBytes(strServerReady);
					objUDPClient.Send(objMessage, objMessage.Length, new IPEndPoint(IPAddress.Parse(scrSettings.strLANAnnounceAddress), scrSettings.iUDPPORTNUMBER));
					fTimeLastMessageSent = Time.time;
				}
				catch(Exception)
				{
					// Any send failure ends announcing, and the Error state stays until a new
					// session is started.
					currentState = enuState.Error;
				}
			}
		}
		else if(currentState == enuState.Searching)
		{			
			if(strIPOfLastFoundServer.Length > 0)
			{
				// Example: a server found at 5.0 is cleared on the first frame after 6.0 unless
				// another announcement refreshes the timestamp.
				if(Time.time > (fTimeFoundLastServer + fTimeMessageLasts))
				{
					strIPOfLastFoundServer = "";
					fTimeFoundLastServer = 0;
				}
			}
		}
	}
	
	void BeginAsyncReceive()
	{
		scrHelper.DebugLog("Broadcast: Begin receive");
		
		// The client itself is passed as the async state so the callback can tell whether the
		// result belongs to the socket that is current now.
		objUDPClient.BeginReceive(new AsyncCallback(EndAsyncReceive), objUDPClient);
	}
	
	void EndAsyncReceive(IAsyncResult objResult)
	{
		// Results that arrive after searching stopped, or that belong to a client since replaced,
		// are dropped, and the receive loop ends there.
		if(currentState == enuState.Searching && objResult.AsyncState == objUDPClient)
		{
			scrHelper.DebugLog("Broadcast: End receive");
		
			IPEndPoint IPOrigin =  new IPEndPoint(IPAddress.Any, 0);			
			byte[] objMessage = objUDPClient.EndReceive(objResult, ref IPOrigin);
			if(objMessage.Length > 0)
			{
				// Packets from this machine's own address are skipped so a local announcer is not
				// reported as a found server.
				if(IPOrigin.Address.ToString().Equals(Network.player.ipAddress) == false)
				{
					string strMessage = Encoding.ASCII.GetString(objMessage);
					
					if(strMessage == strServerReady)
					{					
						strIPOfLastFoundServer = IPOrigin.Address.ToString();
						fTimeFoundLastServer = Time.time;
					}
				}				
			}
							
			// Rearming only while still searching keeps a single pending receive per session.
			if(currentState == enuState.Searching)
			{
				BeginAsyncReceive();				
			}
		}
	}	
			
	void StartAnnouncing()
	{
		scrHelper.DebugLog("Broadcast: Start announcing");
		
		currentState = enuState.Announcing;
		strMessage = scrSettings.currentLanguage.strMenuLobby_WaitForPlayers;
	}

	void StopAnnouncing()
	{
		scrHelper.DebugLog ("Broadcast: Stop Announcing");
		
		currentState = enuState.NotActive;
		fTimeLastMessageSent = Time.time;
	}

	void StartSearching()
	{
		scrHelper.DebugLog("Broadcast: Start Searching");

		strIPOfLastFoundServer = "";
		fTimeFoundLastServer = 0;
		
		currentState = enuState.Searching;
		strMessage = scrSettings.currentLanguage.strMenuLobby_Waiting;
		BeginAsyncReceive();        
	}

	void StopSearching()
	{
		scrHelper.DebugLog("Broadcast: Stop Searching");
		
		strIPOfLastFoundServer = "";
		fTimeFoundLastServer = 0;
		
		currentState = enuState.NotActive;    
	}

	public void StartSearchBroadCasting()
	{
		scrHelper.DebugLog("Broadcast: Start Broadcast Searching");			
		
		StartBroadcastingSession();		
		
		if(currentState != enuState.Error)
		{
			StartSearching();
		}
	}

	public void StartAnnounceBroadCasting()
	{
		scrHelper.DebugLog("Broadcast: Start Broadcast Announcing");
		
		StartBroadcastingSession();
		
		if(currentState != enuState.Error)
		{
			StartAnnouncing();
		}	
	}

	void StartBroadcastingSession()
	{					
		scrHelper.DebugLog("Broadcast: Start session");
		
		// Ends any running session first so the port is released before it is bound again.
		if(currentState != enuState.NotActive)
		{
			StopBroadCasting();
		}	
				
		strMessage = scrSettings.currentLanguage.strMenuLobby_Waiting;
		try
		{
			// Binding fails and throws if another socket already holds this port.
			objUDPClient = new UdpClient(scrSettings.iUDPPORTNUMBER);
			objUDPClient.EnableBroadcast = true;
		}
		catch(Exception)
		{		        
			scrHelper.DebugLog("Broadcast: Error creating UDP Client");	
			strMessage = scrSettings.currentLanguage.strMenuLobby_Error;	
			currentState = enuState.Error;
			scrHelper.DebugLog("Multi-player not possible: Could not create UDP Client (portnumber: [" + scrSettings.iUDPPORTNUMBER + "])", true);
		}
	}

	public void StopBroadCasting()
	{
		scrHelper.DebugLog("Broadcast: Stop session");
		
		if(currentState == enuState.Searching)
		{
			StopSearching();
		}
		else if(currentState == enuState.Announcing)
		{
			StopAnnouncing();
		}
		if(objUDPClient != null)
		{
			objUDPClient.Close ();
			objUDPClient = null;
		    GC.Collect();
		}
		currentState = enuState.NotActive;
	}   
}
