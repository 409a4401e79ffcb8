// The start, the main menu, help and the single-player menu.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Reads the alpha of the first GUITexture in EngineHost.Drawn, so the splash has to be the
	/// first such item drawn; First throws if no GUITexture is drawn at all.
	/// </summary>
	private static float SplashAlpha() { return EngineHost.Drawn.First(d => d.Kind == "GUITexture").Alpha; }

	[Fact]
	public void StartFadesSplashesThenMainMenuWithMusic()
	{
		EngineHost.Run(scrProgramController.strLVL_SPLASHSCREEN_DF);
		Run(1);
		Assert.True(ShowsTexture("texSplashScreenDF"));
		// One second in, the first splash is still fading, so only a range is checked; two seconds
		// later its alpha must be exactly 0.5.
		Assert.InRange(SplashAlpha(), 0.2f, 0.3f);
		Run(2);
		Assert.Equal(0.5f, SplashAlpha());
		// The second splash must be loaded by 1 + 2 + 3 = 6 seconds after the start, which is the
		// same bound StartToMainMenu uses.
		RunUntil(() => Application.loadedLevelName == scrProgramController.strLVL_SPLASHSCREEN_VG, 3);
		Run(2.2f);
		Assert.Equal(0.5f, SplashAlpha());
		// a key in the pause skips it: faded out within a second instead of seven
		Tap(KeyCode.Return);
		RunUntil(() => Application.loadedLevelName == scrProgramController.strLVL_MAINMENU, 1.2f);
		Run(0.1f);
		Assert.True(Shows("Nieuw spel"));
		Assert.Equal("sndMainMenu", ProgramController.AudioSource1.clip.name);
		Assert.True(ProgramController.AudioSource1.isPlaying);
		Assert.Equal(0.7f, ProgramController.AudioSource1.volume);
	}

	[Fact]
	public void SoundEffectsAndMusicToggles()
	{
		StartToMainMenu();
		// Fixed screen squares: the one at x 1280 toggles sound effects and the one at x 1410
		// toggles music, as the asserts after each click show. ClickAt runs two frames so that the
		// toggle has taken effect before the check.
		ClickAt(new Rect(1280, 900, 120, 120));
		Assert.False(scrSettings.bSoundeffectsEnabled);
		Assert.Equal(0f, ProgramController.AudioSource2.volume);
		Assert.True(ShowsTexture("texMainMenuButtonSoundOff"));
		ClickAt(new Rect(1410, 900, 120, 120));
		Assert.False(scrSettings.bMusicEnabled);
		Assert.Equal(0f, ProgramController.AudioSource1.volume);
		// Clicking both again in reverse order restores them, and the volumes return to 0.7 for
		// music and 1 for effects.
		ClickAt(new Rect(1410, 900, 120, 120));
		ClickAt(new Rect(1280, 900, 120, 120));
		Assert.True(scrSettings.bMusicEnabled && scrSettings.bSoundeffectsEnabled);
		Assert.Equal(0.7f, ProgramController.AudioSource1.volume);
		Assert.Equal(1f, ProgramController.AudioSource2.volume);
	}

	[Fact]
	public void LanguageSwitchChangesEveryText()
	{
		StartToMainMenu();
		// The button at y 955 switches to English and the one at y 890, clicked later, switches
		// back to Dutch; every text checked changes with the language.
		ClickAt(new Rect(1550, 955, 100, 60));
		Assert.True(Shows("New Game") && Shows("Instructions") && Shows("PLAY ALONE"));
		Assert.False(Shows("Nieuw spel"));
		Click("New Game");
		Assert.True(Shows("Single-player") && Shows("Which track?") && Shows("BACK"));
		Click("BACK");
		Run(0.1f);
		ClickAt(new Rect(1550, 890, 100, 60));
		Assert.True(Shows("Nieuw spel") && Shows("Uitleg"));
		Assert.IsType<scrLanDutch>(scrSettings.currentLanguage);
	}

	[Fact]
	public void MusicStopsAfter45SecondsIdleAndAKeyStartsIt()
	{
		StartToMainMenu();
		AudioSource objMusic = ProgramController.AudioSource1;
		// After 44 idle seconds the music is still playing; two more, 46 in all, pass the 45
		// second limit.
		Run(44);
		Assert.True(objMusic.isPlaying);
		Run(2);
		Assert.False(objMusic.isPlaying);
		Tap(KeyCode.A);
		Assert.True(objMusic.isPlaying);
	}

	[Fact]
	public void HelpScreenAndAnyKeyReturns()
	{
		StartToMainMenu();
		Click("Uitleg");
		Assert.Equal(scrProgramController.enuProgramState.Help, ProgramController.ProgramState_);
		Assert.True(ShowsTexture("texHelpBack1NL"));
		Assert.False(Shows("Nieuw spel"));
		// left within a second of the main menu: no search for servers outside it
		Run(1.1f);
		scrLANBroadcast objBroadcast = ProgramController.NetworkController_._LANBroadcast;
		Assert.Equal(scrLANBroadcast.enuState.NotActive, objBroadcast.currentState);
		Tap(KeyCode.Space);
		Run(0.1f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
		Assert.True(Shows("Nieuw spel"));
		// One second after returning to the main menu, the LAN broadcaster is searching again.
		Run(1);
		Assert.Equal(scrLANBroadcast.enuState.Searching, objBroadcast.currentState);
	}

	[Fact]
	public void EscQuitsFromMainMenu()
	{
		StartToMainMenu();
		Run(1.5f);
		scrLANBroadcast objBroadcast = ProgramController.NetworkController_._LANBroadcast;
		Assert.Equal(scrLANBroadcast.enuState.Searching, objBroadcast.currentState);
		// Escape quits within the tapped frame, and the quit also stops the LAN search and leaves
		// networking disconnected.
		Tap(KeyCode.Escape);
		Assert.True(EngineHost.HasQuit);
		Assert.Equal(scrLANBroadcast.enuState.NotActive, objBroadcast.currentState);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
	}

	[Fact]
	public void SinglePlayerBarsWrapAndBackOrEscReturn()
	{
		StartToMainMenu();
		Click("Nieuw spel");
		Assert.True(Shows("Speel alleen"));
		Assert.True(Shows("3"));
		// laps: 3 -> 2 -> 1 -> 99 -> 1
		DrawItem[] arrLeft = Buttons("").Where(d => d.Rect.x == 895).ToArray();
		DrawItem[] arrRight = Buttons("").Where(d => d.Rect.x == 1252).ToArray();
		ClickAt(arrLeft[1].Rect);
		ClickAt(arrLeft[1].Rect);
		Assert.True(Shows("1"));
		ClickAt(arrLeft[1].Rect);
		Assert.True(Shows("99"));
		ClickAt(arrRight[1].Rect);
		Assert.True(Shows("1"));
		// power-ups: Ja -> Nee -> Ja
		ClickAt(arrRight[2].Rect);
		Assert.True(Shows("Nee"));
		ClickAt(arrRight[2].Rect);
		Assert.True(Shows("Ja"));
		// track: both tracks, wrapping either way
		string strTrack = scrSettings.arrLevelNames.First(s => Shows(s));
		ClickAt(arrRight[0].Rect);
		ClickAt(arrRight[0].Rect);
		Assert.True(Shows(strTrack));
		ClickAt(arrLeft[0].Rect);
		Assert.False(Shows(strTrack));
		Click("TERUG");
		Run(0.1f);
		Assert.True(Shows("Nieuw spel"));
		Click("Nieuw spel");
		Tap(KeyCode.Escape);
		Run(0.1f);
		Assert.Equal(scrProgramController.enuProgramState.MainMenu, ProgramController.ProgramState_);
		Assert.True(Shows("Nieuw spel"));
	}

	[Fact]
	public void StartWithSecondTrackLoadsGoldmineValley()
	{
		StartToMainMenu();
		Click("Nieuw spel");
		Assert.Equal(new[] { "Race Track", "Goldmine Valley" }, scrSettings.arrLevelNames);
		// The menu may open on either track, so the track row's right arrow is clicked only when
		// Goldmine Valley is not shown; with two tracks, one click reaches it.
		if (!Shows("Goldmine Valley"))
			ClickAt(Buttons("").First(d => d.Rect.x == 1252).Rect);
		Assert.True(Shows("Goldmine Valley"));
		// The right arrows on the laps and power-ups rows raise the laps from 3 to 4 and turn
		// power-ups off, which the preferred settings checked after START confirm.
		ClickAt(Buttons("").Where(d => d.Rect.x == 1252).ElementAt(1).Rect);
		ClickAt(Buttons("").Where(d => d.Rect.x == 1252).ElementAt(2).Rect);
		// Printed captures the load failure; the program state still becomes Game even though this
		// engine cannot load the level.
		string strPrinted = Printed(() =>
		{
			Click("START");
			Run(1.1f);
		});
		Assert.Contains("Level 'scnGoldminevalley' (-1) couldn't be loaded", strPrinted);
		Assert.Equal(4, scrSettings.iPreferredNumberOfLaps);
		Assert.False(scrSettings.bPreferredPowerUps);
		Assert.Equal(scrProgramController.enuProgramState.Game, ProgramController.ProgramState_);
	}
}
