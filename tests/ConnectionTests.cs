// The connection test after the start decides the multiplayer buttons.
using UnityEngine;
using Xunit;

public class ConnectionTests : GameTest
{
	[Theory]
	[InlineData(null)]
	[InlineData("192.168.1.20")]	// a private address: the tester reports a NAT type
	public void ConnectionOkShowsMultiplayerButtons(string strHostAddress)
	{
		// Null keeps the default host address. Otherwise the private address is written into the
		// static field before the start, which reads it for the connection test.
		if (strHostAddress != null)
			typeof(Network).GetField("strHostAddress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, strHostAddress);
		StartToMainMenu();
		Assert.Equal("Initializing...", ProgramController.MainMenuMessage);
		// The test gets two seconds of frames to report. Until then the menu shows
		// "Initializing...".
		RunUntil(() => ProgramController.MainMenuMessage == "Connection OK", 2);
		Assert.True(ProgramController.MultiplayerEnabled_);
		// With a connection there are two "Nieuw spel" buttons; the second is the multiplayer one
		// used by the network tests.
		Assert.Equal(2, Buttons("Nieuw spel").Length);
		Assert.Single(Buttons("Doe mee"));
	}

	[Fact]
	public void NoNetworkHidesCreateAndJoin()
	{
		// a network namespace of its own with no interface up: the test ends in an error
		System.Diagnostics.Process objGame = PlayerProcess.Start("unshare -n", "wait 7\nkey Space\nwait 3.5\nscreen\nquit\n");
		string strOut = PlayerProcess.Output(objGame, 60);
		Assert.Contains("\"Uitleg\"", strOut);
		// Exactly one match means only the single-player button is left.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(strOut, "Button [^\n]*\"Nieuw spel\""));
		Assert.DoesNotContain("\"Doe mee\"", strOut);
	}
}
