// Races with networking (score table, in-race menu, multiplayer race, disconnects): this process is
// the server on the machine's side of the test hosts' bridge, the other copies run on a test host of their own.
using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkRaceTests : RaceTest
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test sets up fresh namespaces and removes them
	/// in Dispose.
	/// </summary>
	private readonly NetHosts objHosts = new NetHosts();
	private static scrNetworkController NetworkController { get { return ProgramController.NetworkController_; } }

	public NetworkRaceTests()
	{
		// Announcing to the bridge's broadcast lets the copies in the namespaces find this server.
		scrSettings.strLANAnnounceAddress = NetHosts.strBROADCAST;
	}

	public override void Dispose()
	{
		try
		{
			base.Dispose();
		}
		finally
		{
			scrSettings.strLANAnnounceAddress = "127.0.0.1";
			objHosts.Dispose();
		}
	}

	private static void CreateServer()
	{
		StartToMainMenu();
		// after the main menu's search has started (it would stop the announcing)
		Run(1.1f);
		// Index 1 is the multiplayer "Nieuw spel" button.
		Click("Nieuw spel", 1);
		Assert.Equal(NetworkPeerType.Server, Network.peerType);
	}

	// The server's lobby: Race Track (the fixture), 1 lap, Start
	private static void LobbyStart()
	{
		// There are two tracks, so at most one click on the track arrow is needed.
		if (!Shows("Race Track"))
			ClickAt(new Rect(1162, 625, 50, 50));
		// Two clicks on the laps arrow take the default 3 down to 1.
		ClickAt(new Rect(805, 725, 50, 50));
		ClickAt(new Rect(805, 725, 50, 50));
		Assert.True(Shows("Race Track") && Shows("1"));
		Click("START");
	}

	/// <summary>
	/// These are the sorted numbers in the server's list; 0 is this process, so {0} means the
	/// server is alone.
	/// </summary>
	private static int[] Numbers() { return NetworkController.ListPlayers_.Select(p => p.iNumber).OrderBy(i => i).ToArray(); }

	[Fact]
	public void RaceWithOpponentPositionsFinishTimesRestartAndLeaving()
	{
		CreateServer();
		// The copy joins once the join button shows and drives past and over the line. It screens
		// again after the server leaves, then joins a third game and quits in mid-race.
		System.Diagnostics.Process objPeer = PlayerProcess.Start(NetHosts.Prefix(1),
			"until texMenuMainButton2\nclick 845 574\nuntil GO!\nwait 3\ndrive 118 100\nscreen\ndrive 218 24\nuntil Speel samen\nscreen\n" +
			"until De verbinding met de andere spelers is verloren gegaan\nscreen\nclick 835 545\nuntil texMenuMainButton2\nclick 845 574\nuntil GO!\nwait 2\nquit\n", null, PlayerProcess.PeerHost);
		try
		{
			// Both players must be listed and the copy must have sent its name before the lobby
			// can start.
			RunRealTime(() => NetworkController.ListPlayers_.Count == 2 && NetworkController.ListPlayers_.All(p => p.strName != null), 40);
			LobbyStart();
			// all ready: the race starts without waiting out the 30 s, the opponent spawned by RPC
			float fStart = Time.time;
			RunRealTime(() => GameController != null && GameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing && GameObject.FindGameObjectWithTag("tagOpponent") != null, 25);
			// Under 15 s is well below the 30 s wait for players who are not ready.
			Assert.True(Time.time - fStart < 15);
			Assert.True(GameController.RunningMultiplayer);
			Assert.Equal(1, GameController.NumberOfLaps);
			// ahead: first, position factor up to 1
			Drive(118, 60);
			RunRealTime(() => GameController.Position == 1 && GameController.PositionFactor == 1, 2);
			// the opponent's state arrives through OnSerializeNetworkView: it drives past and finishes
			GameObject objOpponent = GameObject.FindGameObjectWithTag("tagOpponent");
			Vector3 vecOpponentStart = objOpponent.transform.position;
			RunRealTime(() => GameController.Position == 2, 15);
			// Moving over 20 units shows that positions arrive, not just the spawn point.
			Assert.True(Vector3.Distance(vecOpponentStart, objOpponent.transform.position) > 20);
			RunRealTime(() => GameController.listFinishedPlayers.Count == 1, 10);
			Assert.Equal("Speler 2", GameController.listFinishedPlayers[0].strPlayerName);
			// the in-race menu warns the server that the race stops for everyone
			Tap(KeyCode.Escape);
			Click("NAAR MENU");
			Assert.True(Shows("WAARSCHUWING") && Shows(scrSettings.currentLanguage.strGame_ServerWarningMessage));
			Click("NEE");
			Assert.False(Shows("WAARSCHUWING"));
			Assert.Equal(scrGameController.enuRaceState.Racing, GameController.CurrentRaceState_);
			Drive(178, 64);
			RunRealTime(() => GameController.CurrentRaceState_ == scrGameController.enuRaceState.AllFinished, 2);
			scrGameController.struFinishedPlayer objMe = GameController.listFinishedPlayers[1];
			Assert.Equal("Speler 1", objMe.strPlayerName);
			Assert.True(Shows("Speler 1      " + objMe.strTime) && Shows("Speler 2      " + GameController.listFinishedPlayers[0].strTime));
			// play again: restart for all by RPC, back in the lobby
			Click("SPEEL OPNIEUW");
			RunRealTime(() => ProgramController.ProgramState_ == scrProgramController.enuProgramState.MultiPlayerLobby, 2);
			// Back in the lobby the server announces again, so copies can find it.
			Assert.Equal(scrLANBroadcast.enuState.Announcing, NetworkController._LANBroadcast.currentState);
			// again: the server leaves with Yes on the warning, the race stops for everyone
			RunRealTime(() => Shows("START"), 5);
			LobbyStart();
			RunRealTime(() => GameObject.FindGameObjectWithTag("tagOpponent") != null, 25);
			Tap(KeyCode.Escape);
			Click("NAAR MENU");
			Click("JA");
			Run(0.1f);
			Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
			Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
			// a new game; the opponent leaves during the race: removed, with its craft
			RunRealTime(() => ProgramController.NetworkController_._LANBroadcast.currentState == scrLANBroadcast.enuState.Searching, 3);
			Click("Nieuw spel", 1);
			RunRealTime(() => NetworkController.ListPlayers_.Count == 2 && NetworkController.ListPlayers_.All(p => p.strName != null), 30);
			LobbyStart();
			RunRealTime(() => GameObject.FindGameObjectWithTag("tagOpponent") != null, 25);
			objOpponent = GameObject.FindGameObjectWithTag("tagOpponent");
			// The destroyed opponent compares equal to null through the engine's equality.
			RunRealTime(() => objOpponent == null, 15);
			Assert.Equal(new[] { 0 }, Numbers());
			string strPeer = PlayerProcess.Output(objPeer, 30);
			// Each part ends with the output of one screen command: the HUD, the multiplayer menu,
			// then the lost-connection popup.
			string[] arrScreens = strPeer.Split("done screen");
			Assert.Contains("texHUDPosition1", arrScreens[0]);
			Assert.Contains("\"Speel samen\"", arrScreens[1]);
			Assert.Contains("Window (525,300,610,360)", arrScreens[2]);
			Assert.DoesNotContain("Exception", strPeer);
		}
		finally
		{
			// The copy is ended even after a failed assert, so its namespace can be removed.
			NetHosts.End(objPeer);
		}
	}

	[Fact]
	public void NumbersReusedPlayersAddedAndRemovedNotReadyKicked()
	{
		CreateServer();
		string strJoin = "click 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\n";
		// A joins earlier than B (4 s after the key against 5.5 s) and takes number 1. It then
		// leaves with the click at 134 957 and joins again.
		System.Diagnostics.Process objA = PlayerProcess.Start(NetHosts.Prefix(1), "wait 7\nkey Space\nwait 4\n" + strJoin + "wait 3\nclick 134 957\nwait 3\n" + strJoin + "wait 48\nscreen\nquit\n", NetHosts.strBROADCAST);
		System.Diagnostics.Process objB = PlayerProcess.Start(NetHosts.Prefix(2), "wait 7\nkey Space\nwait 5.5\n" + strJoin + "wait 4\nscreen\nwait 6\nscreen\nwait 44\nquit\n", NetHosts.strBROADCAST);
		try
		{
			RunRealTime(() => Numbers().SequenceEqual(new[] { 0, 1, 2 }) && NetworkController.ListPlayers_.All(p => p.strName != null), 30);
			scrNetworkController.classPlayer objFirst = NetworkController.ListPlayers_.First(p => p.iNumber == 1);
			Assert.Equal("10.77.0.2", objFirst.objNetworkPlayer.ipAddress);
			// Names are "Speler" with the number plus one, so the server is "Speler 1".
			Assert.Equal("Speler 2", objFirst.strName);
			Assert.Equal("10.77.0.3", NetworkController.ListPlayers_.First(p => p.iNumber == 2).objNetworkPlayer.ipAddress);
			// A leaves: removed; comes back under the lowest free number
			RunRealTime(() => Numbers().SequenceEqual(new[] { 0, 2 }), 10);
			RunRealTime(() => Numbers().SequenceEqual(new[] { 0, 1, 2 }) && NetworkController.ListPlayers_.All(p => p.strName != null), 15);
			Assert.Equal("10.77.0.2", NetworkController.ListPlayers_.First(p => p.iNumber == 1).objNetworkPlayer.ipAddress);
			// the copies cannot load the track: never ready, kicked after 30 s, then the server races alone
			float fRejoined = Time.time;
			RunRealTime(() => Time.time > fRejoined + 6 && Shows("START"), 8);
			float fStart = Time.time;
			LobbyStart();
			RunRealTime(() => GameController != null && GameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing, 55);
			// Over 30 s shows the start waited out the clients that were not ready before dropping
			// them.
			Assert.True(Time.time - fStart > 30);
			Assert.Empty(Network.connections);
			Assert.Equal(new[] { 0 }, Numbers());
			string strA = PlayerProcess.Output(objA, 40), strB = PlayerProcess.Output(objB, 40);
			// B saw A removed, then back
			string[] arrB = strB.Split("-- screen at ");
			Assert.Contains("\"Speler 3\"", arrB[1]);
			Assert.DoesNotContain("\"Speler 2\"", arrB[1]);
			Assert.Contains("\"Speler 2\"", arrB[2]);
			// A was dropped as a client that was not ready, which shows this message.
			Assert.Contains("\"De verbinding met de andere spelers is verloren gegaan\"", strA);
			Assert.DoesNotContain("Exception", strA + strB);
		}
		finally
		{
			NetHosts.End(objA);
			NetHosts.End(objB);
		}
	}

	// Clients that connect and go again without a word: one before its number reached it,
	// one that is the last not ready while the track loads (the race starts without waiting out the 30 s)
	[Fact]
	public void ClientsGoneEarlyAreRemovedAndHoldUpNoStart()
	{
		CreateServer();
		// A bare TCP connection on the listen port gets a player number without ever sending a
		// name.
		System.Net.Sockets.TcpClient objClient = new System.Net.Sockets.TcpClient("127.0.0.1", scrSettings.iLISTENPORTNUMBER);
		RunRealTime(() => Network.connections.Length == 1, 5);
		Assert.Equal(new[] { 0, 1 }, Numbers());
		objClient.Close();
		RunRealTime(() => Network.connections.Length == 0, 5);
		// Frames run so the list drops the player after the connection is gone.
		Run(0.1f);
		Assert.Equal(new[] { 0 }, Numbers());
		objClient = new System.Net.Sockets.TcpClient("127.0.0.1", scrSettings.iLISTENPORTNUMBER);
		RunRealTime(() => Numbers().Length == 2 && Shows("START"), 5);
		LobbyStart();
		float fStart = Time.time;
		// The close comes 3 s after START, while the track loads and this client is the last one
		// not ready.
		RunRealTime(() => Time.time > fStart + 3, 4);
		objClient.Close();
		RunRealTime(() => GameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing, 12);
		// Under 20 s: the start did not wait out the 30 s for it.
		Assert.True(Time.time - fStart < 20);
		Assert.Equal(new[] { 0 }, Numbers());
	}

	[Fact]
	public void FailedJoinShowsPopup()
	{
		StartToMainMenu();
		Run(1.1f);
		// a server announcing from this machine's loopback address, where nothing listens
		using (System.Net.Sockets.UdpClient objAnnouncer = new System.Net.Sockets.UdpClient())
		{
			byte[] arrMessage = System.Text.Encoding.ASCII.GetBytes("iamaserver");
			// The announcement is sent every frame until the join button shows. It must arrive
			// after the search has started.
			RunRealTime(() =>
			{
				objAnnouncer.Send(arrMessage, arrMessage.Length, "127.0.0.1", scrSettings.iUDPPORTNUMBER);
				return ShowsTexture("texMenuMainButton2");
			}, 3);
		}
		Click("Doe mee");
		RunRealTime(() => ProgramController.ProgramState_ == scrProgramController.enuProgramState.MainMenu, 5);
		// The popup is drawn a few frames after the return to the main menu.
		Run(0.1f);
		Assert.True(Shows("Verbinding maken mislukt"));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
	}
}
