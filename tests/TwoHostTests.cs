// LAN lobbies (create, find and join, settings, disconnects) between two copies of the start, each on
// a test host of its own.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TwoHostTests
{
	// The screens a copy printed, in order
	private static string[] Screens(string strOut) { return Regex.Split(strOut, "-- screen at ").Skip(1).Select(s => s.Substring(0, s.IndexOf("-- end of screen --"))).ToArray(); }

	// The server on one test host, the client on the other, fed their commands at the same time
	private static void RunPair(string strServerCommands, string strClientCommands, out string strServer, out string strClient)
	{
		// Both copies start before either output is read, so they run side by side; each gets 60
		// s.
		System.Diagnostics.Process objServer = PlayerProcess.Start(NetHosts.Prefix(1), strServerCommands, NetHosts.strBROADCAST);
		System.Diagnostics.Process objClient = PlayerProcess.Start(NetHosts.Prefix(2), strClientCommands, NetHosts.strBROADCAST);
		try
		{
			strServer = PlayerProcess.Output(objServer, 60);
			strClient = PlayerProcess.Output(objClient, 60);
		}
		finally
		{
			NetHosts.End(objServer);
			NetHosts.End(objClient);
		}
	}

	[Fact]
	public void CreateFindJoinSettingsAndStart()
	{
		// Disposing NetHosts takes the two test hosts down after the pair.
		using (NetHosts objHosts = new NetHosts())
		{
			string strServer, strClient;
			RunPair("wait 7\nkey Space\nwait 4\nclick 845 444\nwait 8\nscreen\nclick 1187 750\nwait 4\nclick 1015 962\nwait 4\nscreen\nquit\n",
				"wait 7\nkey Space\nwait 7\nscreen\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nscreen\nwait 4\nscreen\nwait 5\nquit\n", out strServer, out strClient);
			// Client screens: [0] main menu, [1] lobby, [2] four seconds later, after the server's
			// clicks.
			string[] arrServer = Screens(strServer), arrClient = Screens(strClient);
			// the client's main menu found the server: Join enabled (it clicks Join every second, as the copies' clocks may start apart)
			Assert.Contains("Button (600,490,490,168) \"Doe mee\" texMenuMainButton2\n", arrClient[0]);
			// both lobbies list both players; the server's own slot first
			foreach (string strLobby in new[] { arrServer[0], arrClient[1] })
			{
				Assert.Contains("\"Speel samen\"", strLobby);
				Assert.Contains("texMenuMultiSlotOrange", strLobby);
				Assert.Contains("\"Speler 1\"", strLobby);
				Assert.Contains("\"Speler 2\"", strLobby);
			}
			Assert.Contains("\"Speler 1 moet het spel starten\"", arrClient[1]);
			Assert.Contains("Button (770,895,490,135) \"START\"", arrServer[0]);
			// the server's bars can be changed, the client's follow and have no arrows
			Assert.Contains("Button (805,725,50,50) \"\"", arrServer[0]);
			// On the client the bar is a label showing 4, with no arrow button.
			Assert.Contains("Label (855,725,310,50) \"4\"", arrClient[2]);
			Assert.DoesNotContain("Button (805,725,50,50)", arrClient[2]);
			// Start: both try to load the chosen track, which is not in the build
			Assert.Matches("Level 'scn(Racetrack|Goldminevalley)' \\(-1\\) couldn't be loaded", strServer);
			Assert.Matches("Level 'scn(Racetrack|Goldminevalley)' \\(-1\\) couldn't be loaded", strClient);
			Assert.DoesNotContain("Exception", strServer + strClient);
		}
	}

	[Fact]
	public void ClientLeavesThenServerLeaves()
	{
		using (NetHosts objHosts = new NetHosts())
		{
			string strServer, strClient;
			RunPair("wait 7\nkey Space\nwait 4\nclick 845 444\nwait 9\nscreen\nwait 7\nscreen\nclick 134 957\nwait 3\nquit\n",
				"wait 7\nkey Space\nwait 6\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nscreen\nclick 134 957\nwait 3\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 1\nclick 845 574\nwait 8\nscreen\nquit\n", out strServer, out strClient);
			string[] arrServer = Screens(strServer), arrClient = Screens(strClient);
			Assert.Contains("\"Speler 2\"", arrClient[0]);
			// the client left: the server's lobby dropped it; it came back under the same number
			Assert.DoesNotContain("\"Speler 2\"", arrServer[0]);
			Assert.Contains("\"Speler 1\"", arrServer[0]);
			Assert.Contains("\"Speler 2\"", arrServer[1]);
			// the server left: the client is in the main menu with the popup
			Assert.Contains("\"SAMEN SPELEN\"", arrClient[1]);
			Assert.Contains("Window (525,300,610,360)", arrClient[1]);
			Assert.Contains("\"De verbinding met de andere spelers is verloren gegaan\"", arrClient[1]);
			Assert.DoesNotContain("Exception", strServer + strClient);
		}
	}
}
