/*
 * Runs the multiplayer lobby: it draws player slots from the network controller's player list and
 * offers track, lap and powerup setting bars. The server edits the bars and broadcasts its choices
 * through an RPC at most once per second, and clients apply them to their own bars. Only the
 * server can start the game, and only when more than one player has joined. Start must create the
 * bars before Update and OnGUI read them, and Program_ExitMenu destroys them again. Music and
 * button sounds play through the program controller's two shared audio sources.
 */
using UnityEngine;

public class scrLobbyController : MonoBehaviour, scrIMenu {
	
	// CLASS MEMBERS
	private scrProgramController programController;
	
	// RESOURCES
	private AudioClip sndMusic;
	private AudioClip sndMenuButtonPush;
	private Texture texBackground;
	private Texture texTitleBar;
	private Texture texSlotEmpty;
	/// <summary>
	/// One slot texture per player number from 0 to 7, named by the player colour; OnGUI picks one
	/// by each player's iNumber.
	/// </summary>
	private Texture[] arrTexSlotsPlayer;
	/// <summary>
	/// Preview images indexed by the track bar's current choice, so their order must match
	/// scrSettings.arrLevelNames.
	/// </summary>
	private Texture[] arrTexLevels;
	
	private GUIStyle objStyleTitle;
	private GUIStyle objStylePlayerName;
	private GUIStyle objStyleMessage;
	private GUIStyle objStyleButtonBack;
	private GUIStyle objStyleButtonStart;

	private scrMenuSettingBar objSettingbarTrack;
	private scrMenuSettingBar objSettingbarLapcount;
	private scrMenuSettingBar objSettingbarPowerups;
	
	// PRIVATE MEMBERS
	private string strNetworkMessage = "";
	private bool bStartButtonEnabled;
	/// <summary>
	/// Time.time of the last settings broadcast; because it starts at 0, the server first sends
	/// once Time.time passes fSettingsUpdateTimeout.
	/// </summary>
	private float fSettingsUpdateLastSent;
	private float fSettingsUpdateTimeout = 1.0f;
	
	void Start () {
		// Initialisatie functie voor dit script
		scrHelper.DebugLog("LobbyController: Start()");
		
		bStartButtonEnabled = true;

		// Koppel de referentie van het ProgramController-script
		programController = (scrProgramController)gameObject.GetComponent(typeof(scrProgramController));
		
		// Laad alle resources
		sndMusic = (AudioClip)Resources.Load("Audio/Music/sndSingleOrLobby");
		sndMenuButtonPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuButtonPush");
		texBackground = (Texture)Resources.Load("MenuTextures/texMenuMultiBack");
		texTitleBar = (Texture)Resources.Load("MenuTextures/texTitleBar");
		texSlotEmpty = (Texture)Resources.Load("MenuTextures/texMenuMultiSlotEmpty");
		arrTexSlotsPlayer = new Texture[8];
		for (int i=0; i < 8; ++i) {
			arrTexSlotsPlayer[i] = (Texture)Resources.Load("MenuTextures/texMenuMultiSlot" + scrGameController.GetPlayerColor(i));
		}
		
		arrTexLevels = new Texture[2];
		for (int i=0; i < 2; ++i) {
			arrTexLevels[i] = (Texture)Resources.Load("MenuTextures/texLevel" + (i + 1));
		}
		
		objStyleTitle = new GUIStyle();
		objStyleTitle.font = (Font)Resources.Load("Fonts/calibrib90");
		objStyleTitle.alignment = TextAnchor.MiddleCenter;
		objStyleTitle.normal.textColor = new Color(123.0f / 256.0f, 123.0f / 256.0f, 125.0f / 256.0f);
		
		objStylePlayerName = new GUIStyle();
		objStylePlayerName.font = (Font)Resources.Load("Fonts/calibrib25");
		objStylePlayerName.alignment = TextAnchor.MiddleCenter;
		objStylePlayerName.normal.textColor = new Color(89.0f / 256.0f, 90.0f / 256.0f, 91.0f / 256.0f);
		
		objStyleMessage = new GUIStyle();
		objStyleMessage.font = (Font)Resources.Load("Fonts/calibrib37");
		objStyleMessage.alignment = TextAnchor.MiddleCenter;
		objStyleMessage.normal.textColor = new Color(123.0f / 256.0f, 123.0f / 256.0f, 125.0f / 256.0f);
		objStyleMessage.wordWrap = true;
		
		objStyleButtonBack = new GUIStyle();
		objStyleButtonBack.font = (Font)Resources.Load("Fonts/calibrib37");
		objStyleButtonBack.alignment = TextAnchor.MiddleCenter;
		objStyleButtonBack.normal.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonBack.normal.background = (Texture2D)Resources.Load("MenuTextures/texButtonBack");
		objStyleButtonBack.active.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonBack.active.background = (Texture2D)Resources.Load("MenuTextures/texButtonBackHover");
		
		objStyleButtonStart = new GUIStyle();
		objStyleButtonStart.font = (Font)Resources.Load("Fonts/calibrib58");
		objStyleButtonStart.alignment = TextAnchor.MiddleCenter;
		objStyleButtonStart.normal.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonStart.normal.background = (Texture2D)Resources.Load("MenuTextures/texMenuMainButton");
		objStyleButtonStart.active.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonStart.active.background = (Texture2D)Resources.Load("MenuTextures/texMenuMainButtonHover");

		// Maak alle settingbars aan
		objSettingbarTrack = (scrMenuSettingBar)gameObject.AddComponent(typeof(scrMenuSettingBar));
		// The track starts at a random index. The int overload of RandomRange excludes its upper
		// bound, so the index runs from 0 to arrLevelNames.Length - 1.
		objSettingbarTrack.Initialize(new Vector2(805.0f, 590.0f), scrSettings.currentLanguage.strMenu_Track, scrSettings.arrLevelNames, Random.RandomRange(0, scrSettings.arrLevelNames.Length), programController.AudioSource2);

		objSettingbarLapcount = (scrMenuSettingBar)gameObject.AddComponent(typeof(scrMenuSettingBar));
		objSettingbarLapcount.Initialize(new Vector2(805.0f, 690.0f), scrSettings.currentLanguage.strMenu_Laps, 1, 99, 3, programController.AudioSource2);
		
		objSettingbarPowerups = (scrMenuSettingBar)gameObject.AddComponent(typeof(scrMenuSettingBar));
		// Choice 0 means Yes and 1 means No; the start call turns powerups on only when the choice
		// is 0.
		objSettingbarPowerups.Initialize(new Vector2(805.0f, 790.0f), scrSettings.currentLanguage.strMenu_Powerups, new string[2] { scrSettings.currentLanguage.strMenu_Yes, scrSettings.currentLanguage.strMenu_No }, 0, programController.AudioSource2);
		
		// Start audioclip
		programController.AudioSource1.clip = sndMusic;
		programController.AudioSource1.Play();
		
		// Zorg ervoor dat we de muis zien
        Screen.showCursor = true;
	}
	
	/// <summary>
	/// Stops the lobby music that Start began on AudioSource1.
	/// </summary>
	public void OnDestroy() {
		// Opruimen voordat dit object verwijderd zal worden
		
		// Stop de muziek
		programController.AudioSource1.Stop();
	}
	
	void OnGUI () {
		GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / (float)scrSettings.iMENUWIDTH, Screen.height / (float)scrSettings.iMENUHEIGHT), new Vector2(0, 0));

		// The level preview is drawn before the background, so the background is layered over it.
		Rect rectLevelImage = new Rect(0, 0, 850, 850);
		GUI.DrawTexture(rectLevelImage, arrTexLevels[objSettingbarTrack.currentChoice], ScaleMode.ScaleToFit);
		
		// Draw background
		Rect rectMenuBackground = new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT);
		GUI.DrawTexture(rectMenuBackground, texBackground, ScaleMode.ScaleToFit);
		
		// Titelbalk
		Rect rectTitleBar = new Rect(850, 25, 800, 140);
		GUI.DrawTexture(rectTitleBar, texTitleBar, ScaleMode.ScaleToFit);

		Rect rectMenuTitle = new Rect(850, 20, 800, 140);
		GUI.Label(rectMenuTitle, scrSettings.currentLanguage.strMenuLobby_MultiPlayer, objStyleTitle);
		
		// Back button
		Rect rectButtonBack = new Rect(55, 905, 159, 105);
		if (GUI.Button(rectButtonBack, scrSettings.currentLanguage.strMenu_Back, objStyleButtonBack)) {
			programController.AudioSource2.clip = sndMenuButtonPush;
			programController.AudioSource2.Play();
			
			programController.Lobby_BackPressed();
		}

		// Start button (if master client)
		if (Network.peerType == NetworkPeerType.Server && programController.NetworkController_.ListPlayers_.Count > 1) {
			// After Program_ExitMenu or Program_DisableStartButton clears this flag, the button is
			// no longer drawn and can't be pressed again; the message label is not drawn in its
			// place either.
			if (bStartButtonEnabled == true) {
				Rect rectButtonStart = new Rect(770, 895, 490, 135);
				if (GUI.Button(rectButtonStart, scrSettings.currentLanguage.strMenu_Start, objStyleButtonStart)) {
					scrHelper.DebugLog("Lobby Controller: Start pressed");
					
					programController.AudioSource2.clip = sndMenuButtonPush;
					programController.AudioSource2.Play();

					// Passes the scene name for the chosen track index, the lap bar's current
					// choice, and true for powerups only while Yes (choice 0) is selected.
					programController.Lobby_StartGamePressed(scrSettings.arrLevelSceneNames[objSettingbarTrack.currentChoice], objSettingbarLapcount.currentChoice, objSettingbarPowerups.currentChoice == 0);
				}
			}
		} else {
			Rect rectNetworkMessage = new Rect(865, 895, 300, 135);
			GUI.Label(rectNetworkMessage, strNetworkMessage, objStyleMessage);
		}
		
		// Draw players in lobby
		for (int iPlayerIndex = 0; iPlayerIndex < 8; ++iPlayerIndex) {
			// Lays out the eight slots in two rows of four, 200 units apart: indices 0 to 3 at y
			// 185 and 4 to 7 at y 380; for example, index 5 lands at x 1055, y 380.
			int x = 855 + 200 * (iPlayerIndex >= 4 ? iPlayerIndex - 4 : iPlayerIndex);
			int y = 185 + 195 * (iPlayerIndex <= 3 ? 0 : 1);
			// Slots beyond the current player count are drawn with the empty texture.
			if (programController.NetworkController_.ListPlayers_.Count > iPlayerIndex) {
				// Speler slot
				Rect rectPlayerSlot = new Rect(x, y, 185, 185);
				GUI.DrawTexture(rectPlayerSlot, arrTexSlotsPlayer[programController.NetworkController_.ListPlayers_[iPlayerIndex].iNumber], ScaleMode.ScaleToFit);
					
				// Speler naam
				Rect rectPlayerName = new Rect(x+2, y+145, 183, 30);
				GUI.Label(rectPlayerName, programController.NetworkController_.ListPlayers_[iPlayerIndex].strName, objStylePlayerName);
			} else {
				// Lege speler slot
				Rect rectPlayerSlot = new Rect(x, y, 185, 185);
				GUI.DrawTexture(rectPlayerSlot, texSlotEmpty, ScaleMode.ScaleToFit);
			}
		}
	}
	
	void Update () {
	
		// Set network message
		if (Network.peerType == NetworkPeerType.Disconnected || Network.peerType == NetworkPeerType.Connecting) {
			strNetworkMessage = "Bezig met verbinden...";
		} else if (Network.peerType == NetworkPeerType.Client) {
			strNetworkMessage = scrSettings.currentLanguage.strMenuLobby_Waiting;

			string strPlayerName = "";
			// Looks for the player whose iNumber is 0; if none is listed, the generic waiting text
			// set above stays.
			foreach (scrNetworkController.classPlayer player in programController.NetworkController_.ListPlayers_) {
				if (player.iNumber == 0) {
					strPlayerName = player.strName;
				}
			}
			
			if (strPlayerName.Length > 0) {
				strNetworkMessage = strPlayerName + scrSettings.currentLanguage.strMenuLobby_PlayerXWillStart;
			}
		} else if (Network.peerType == NetworkPeerType.Server) {
			strNetworkMessage = scrSettings.currentLanguage.strMenuLobby_WaitForPlayers;
		}
		
		// Set setting bar state
		scrMenuSettingBar.enuSettingBarState state = scrMenuSettingBar.enuSettingBarState.Invisible;
		if (Network.peerType == NetworkPeerType.Client) {
			state = scrMenuSettingBar.enuSettingBarState.Disabled;
		} else if (Network.peerType == NetworkPeerType.Server) {
			state = scrMenuSettingBar.enuSettingBarState.Enabled;
		}
		objSettingbarTrack.currentState = state;
		objSettingbarLapcount.currentState = state;
		objSettingbarPowerups.currentState = state;
		
		// Send setting update if master client
		if (Network.peerType == NetworkPeerType.Server) {
			// Send the update to the client
			if (Time.time > fSettingsUpdateLastSent + fSettingsUpdateTimeout) {
				scrHelper.DebugLog("Lobby Controller: Send update settingsbars");
				networkView.RPC("RPC_UpdateLobbySettingBars", RPCMode.Others, objSettingbarTrack.currentChoice, objSettingbarLapcount.currentChoice, objSettingbarPowerups.currentChoice);
				fSettingsUpdateLastSent = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Turns off the start button and removes the three setting bar components that Start added.
	/// </summary>
	public void Program_ExitMenu() {
		// Wordt aangeroepen als dit menu verlaten moet worden
		scrHelper.DebugLog("Lobby Controller: Exit menu");
		
		bStartButtonEnabled = false;
		
		Destroy(objSettingbarTrack);
		Destroy(objSettingbarLapcount);
		Destroy(objSettingbarPowerups);
	}
	
	public void Program_DisableStartButton() {
		bStartButtonEnabled = false;
	}
	
	/// <summary>
	/// Runs on clients when the server broadcasts, and copies the server's three choices into the
	/// local bars so both sides show the same settings.
	/// </summary>
	[RPC] void RPC_UpdateLobbySettingBars(int iTrackChoice, int iNumberOfLapsChoice, int iPowerUpsChoice) {
		scrHelper.DebugLog("Lobby Controller: RPC Receive Update settingsbars");
		objSettingbarTrack.SetCurrentChoice(iTrackChoice);
		objSettingbarLapcount.SetCurrentChoice(iNumberOfLapsChoice);
		objSettingbarPowerups.SetCurrentChoice(iPowerUpsChoice);
	}
}
