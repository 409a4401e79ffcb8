/*
 * Central state controller that survives scene loads: it adds the input and network components
 * once, then swaps menu controllers (main menu, single-player, lobby, help) and the game
 * controller as components on its own object as the program moves between states. Menu, input and
 * network code call its public methods, each of which tears down the current controller through
 * DestroyMenu, clears the reference and loads the next one, setting programState so Escape and
 * idle returns are routed correctly. A game is started by adding the game controller and loading
 * the track scene a second later; OnLevelWasLoaded then initializes it for network or single play.
 * It also owns the music and effects audio sources, whose volumes follow the saved toggles.
 */
using UnityEngine;
using System.Collections;

public class scrProgramController : MonoBehaviour {
	
	//Level names
	public const string strLVL_SPLASHSCREEN_DF = "scnSplashScreenDF";
	public const string strLVL_SPLASHSCREEN_VG = "scnSplashScreenVG";
	public const string strLVL_STARTUP = "scnStartup";
	public const string strLVL_MAINMENU = "scnMainmenu";
	public const string strLVL_GAMETRACK1 = "scnRacetrack";
	public const string strLVL_GAMETRACK2 = "scnGoldminevalley";
	private scrInputController inputController;
	private scrNetworkController networkController;
	private scrMainMenuController mainMenuController;
	private scrSingleMenuController singleMenuController;
	private scrLobbyController lobbyController;
	private scrHelpMenuController helpController;
	private scrGameController gameController;
	//Sound
	private AudioSource objAudioSource1;
	private AudioSource objAudioSource2;
	//
	public enum enuProgramState {NotSet, MainMenu, SingePlayerMenu, MultiPlayerLobby, Help, Game};
	/// <summary>
	/// Stays NotSet until LoadMainMenu runs from Start.
	/// </summary>
	private enuProgramState programState = enuProgramState.NotSet;
	//
	private string strPlayerName = scrSettings.currentLanguage.strGame_NamePlayer+" 1";
	//Menu Messages
	private string strMainMenuMessage = "";
	/// <summary>
	/// Set true in Start before the connection test reports; only a NotOK result turns it off.
	/// </summary>
	private bool bMultiplayerEnabled = false;
	
#region properties

	public scrInputController InputController_
	{
		get { return inputController; }
	}
	
	public scrNetworkController NetworkController_
	{
		get { return networkController; }
	}
	
	public scrGameController GameController_
	{
		get { return gameController; }
	}
	
	public AudioSource AudioSource1
	{
		get { return objAudioSource1; }
	}
	
	public AudioSource AudioSource2
	{
		get { return objAudioSource2; }
	}
	
	public enuProgramState ProgramState_
	{
		get { return programState; }
	}
	
	public string PlayerName_
	{
		get { return strPlayerName; }
	}
	
	public string MainMenuMessage
	{
		get { return strMainMenuMessage; }
	}
	
	public bool MultiplayerEnabled_
	{
		get { return bMultiplayerEnabled; }
	}
	
#endregion

#region init about

	void Awake ()
	{
		// Keeps this object, and the controllers added to it as components, alive across
		// Application.LoadLevel.
		DontDestroyOnLoad (this);
		Application.runInBackground = true;
		scrSettings.initialQualityLevel = QualitySettings.currentLevel;
		
		//Audio
		objAudioSource1 = (AudioSource) this.GetComponents(typeof(AudioSource))[0];
		objAudioSource2 = (AudioSource) this.GetComponents(typeof(AudioSource))[1];
		//Set values from savedgame
		objAudioSource1.volume = (scrSettings.bMusicEnabled == false) ? 0.0f : scrSettings.fMUSICVOLUME;
		objAudioSource2.volume = (scrSettings.bSoundeffectsEnabled == false) ? 0.0f : scrSettings.fSOUNDEFFECTSVOLUME;
		objAudioSource1.loop = true;
	}

	void Start ()
	{
		//Since this will always be used we can load it directly comparably to the game or help
		inputController = (scrInputController) gameObject.AddComponent(typeof(scrInputController));
		networkController = (scrNetworkController) gameObject.AddComponent(typeof(scrNetworkController));
		
		strMainMenuMessage = "Initializing...";
		bMultiplayerEnabled = true;
		// The test starts one second later; its result comes back through
		// Network_ConnectionTestFinished.
		StartCoroutine(WaitAndOrderConnectionTest());

		//More or less just for title
		Application.LoadLevel (strLVL_MAINMENU);
		LoadMainMenu();
	}

	void Update ()
	{
		//Added "Esc" to quit (This event is not catched by "Applcation.Quit")
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Backspace))
		{
			// There is no branch for Game, so these keys do nothing here during a race.
			if (programState == enuProgramState.MainMenu)
			{
			    MainMenu_QuitPressed();
			}
			else if (programState == enuProgramState.SingePlayerMenu)
			{
			    Single_BackPressed();
			}
			else if (programState == enuProgramState.MultiPlayerLobby)
			{
			    Lobby_BackPressed();
			}
			else if (programState == enuProgramState.Help)
			{
			    Help_Exit();			
			}
		}
	}
#endregion

#region loading menus 
	
	IEnumerator WaitAndOrderConnectionTest() {
		yield return new WaitForSeconds (1);
		strMainMenuMessage = scrSettings.currentLanguage.strMenu_TestingConnection;
		networkController.Program_OrderConnectionTest (new scrConnectionController.delTestFinished(Network_ConnectionTestFinished));
	}
	
	private void LoadMainMenu()
	{
		mainMenuController = (scrMainMenuController) gameObject.AddComponent(typeof(scrMainMenuController));
		programState = enuProgramState.MainMenu;
		// Menus run at Good quality; LoadGame and OnApplicationQuit restore the level saved in
		// Awake.
		QualitySettings.currentLevel = QualityLevel.Good;
		StartCoroutine(WaitAndStartSearchingServers());
	}
	
	IEnumerator WaitAndStartSearchingServers() {
		yield return new WaitForSeconds (1);
		//The main menu may have been left in the meantime
		if (programState != enuProgramState.MainMenu) yield break;
		networkController.Program_StartSearchingServers();
		scrHelper.DebugLog("Load MainMenu");
	}
	
	private void LoadSinglePlayer()
	{
		singleMenuController = (scrSingleMenuController) gameObject.AddComponent(typeof(scrSingleMenuController));
		programState = enuProgramState.SingePlayerMenu;
		QualitySettings.currentLevel = QualityLevel.Good;
	}
	private void LoadLobby()
	{
		scrHelper.DebugLog("LoadLobby()");
		lobbyController = (scrLobbyController) gameObject.AddComponent(typeof(scrLobbyController));
		programState = enuProgramState.MultiPlayerLobby;
		networkController.Program_EnteredLobby();
		QualitySettings.currentLevel = QualityLevel.Good;
	}
	private void LoadHelp()
	{
		helpController = (scrHelpMenuController) gameObject.AddComponent(typeof(scrHelpMenuController));
		programState = enuProgramState.Help;
		QualitySettings.currentLevel = QualityLevel.Good;
	}
	
	private void LoadGame(string strLevel, int iNumberOfLaps, bool bPowerups)
	{
		// Race options are stored in scrSettings before the game controller is added.
		scrSettings.iPreferredNumberOfLaps = iNumberOfLaps;
		scrSettings.bPreferredPowerUps = bPowerups;
		//Init Gamecontroller
		gameController = (scrGameController) gameObject.AddComponent(typeof(scrGameController));
		programState = enuProgramState.Game;
		//Set previous Quality
		QualitySettings.currentLevel = scrSettings.initialQualityLevel;
		//Load Track
		StartCoroutine(WaitAndLoadLevel(strLevel));
	}
	
	IEnumerator WaitAndLoadLevel(string strLevel) {
		// Delays the track load one second; by then gameController is set, which OnLevelWasLoaded
		// relies on.
		yield return new WaitForSeconds (1);
		Application.LoadLevel (strLevel);
	}
#endregion

#region Level was loaded

	void OnLevelWasLoaded(int iLevel)
	{
		//Once level is ready do
		if ((Application.loadedLevelName != strLVL_STARTUP) && (Application.loadedLevelName != strLVL_MAINMENU))
		{
			if ((Network.peerType == NetworkPeerType.Client) || (Network.peerType == NetworkPeerType.Server))
			{
				//Network
				gameController.Program_Initialize(true);
				networkController.Program_LoadLevelReady();
			}	
			else
			{
				//Single
				gameController.Program_Initialize(false);
				gameController.Program_StartGame(GameObject.FindGameObjectWithTag("tagStartPosition").transform.position, GameObject.FindGameObjectWithTag("tagStartPosition").transform.rotation.eulerAngles.y, 3f);
			}
		}
	}

	//Destroys menu and only if mainmenu it closes broadcasting and pinging
	private void DestroyMenu(Component objMenuController)
	{
		// A null or non-menu component fails the type test, so DestroyMenu(null) does nothing.
		if (objMenuController is scrIMenu)
		{
			((scrIMenu) objMenuController).OnDestroy();
			Destroy(objMenuController);
			// The destroyed reference is still usable for the type test; leaving the main menu
			// stops the server search started in WaitAndStartSearchingServers.
			if (objMenuController is scrMainMenuController)
			{
				networkController.Program_StopSearchingServers();
				scrHelper.DebugLog("Exit MainMenu");
			}
		}
	}

#region Input handling for Esc

	/// <summary>
	/// Used by the input controller's idle timeout; main menu and help are not handled, so idling
	/// there does nothing.
	/// </summary>
	public void Input_ReturnToMenu()
	{
		//Triggers only if "escape" is pressed in lobby/single/ingame
		if (programState == enuProgramState.SingePlayerMenu)
		{
		    Single_BackPressed();
		}
		else if (programState == enuProgramState.MultiPlayerLobby)
		{
		    Lobby_BackPressed();
		}
		else if (programState == enuProgramState.Game)
		{
		    Game_StopRacing();
		}
	}
#endregion

	public void Game_StopRacing(string strErrorMessage, bool bRestartGame, bool bMultiPlayer)
	{
		// Once gameController is null, repeat calls do nothing.
		if (gameController != null)
		{
			//Used by Game_StopRacing(), Input_ReturnToMenu()
			//Destroy
			gameController.Program_ExitRace();
			Destroy (gameController);
			gameController = null;
			
			//Load Menu
			Application.LoadLevel (strLVL_MAINMENU);
			
			//Start dependent on restart
			if (bRestartGame)
			{
				//Restart Game
				if (bMultiPlayer)
				  LoadLobby();
				else
				  LoadSinglePlayer();
			}
			else
			{
				//Load Menu
				networkController.Program_ExitRace();
				LoadMainMenu();
			}
			
			//Idicate error message if there is one
			if (strErrorMessage.Length > 0)
			{
				mainMenuController.ShowPopUpMessage(strErrorMessage);
			}
		}
	}
	public void Game_StopRacing()
	{
		// Plain return to the main menu with no popup.
		Game_StopRacing("", false, false);
	}
#endregion

#region Inputs from main menu (used by mainmenucontroller)

	public void MainMenu_SingleplayerPressed()
	{
		// Each menu transition destroys the old controller, clears its reference, then loads the
		// next state.
		DestroyMenu(mainMenuController);
		mainMenuController = null;
		LoadSinglePlayer();
	}
	public void MainMenu_HelpPressed()
	{
		DestroyMenu(mainMenuController);
		mainMenuController = null;
		LoadHelp();
	}

	public void MainMenu_SwitchSoundeffects()
	{
		// Flips the saved flag and applies it to the live effects source at once.
		scrSettings.bSoundeffectsEnabled=!scrSettings.bSoundeffectsEnabled;
		if (scrSettings.bSoundeffectsEnabled)
		{
			objAudioSource2.volume = scrSettings.fSOUNDEFFECTSVOLUME;
		}
		else
		{
			objAudioSource2.volume = 0.0f;
		}
	}
	public void MainMenu_SwitchMusic()
	{
		scrSettings.bMusicEnabled=!scrSettings.bMusicEnabled;
		if (scrSettings.bMusicEnabled)
		{
			objAudioSource1.volume = scrSettings.fMUSICVOLUME;
		}
		else
		{
			objAudioSource1.volume = 0.0f;
		}
	}
	public void MainMenu_QuitPressed()
	{
		QuitGame();
	}
#endregion
	
#region inputs from single/multi menu (in both: used by singleMenuController, lobbyController, also calls loadLevel()) and from lobby Back works indirect
	
	public void Single_BackPressed()
	{
		// The menu's own Program_ExitMenu runs before DestroyMenu, which then also calls its
		// OnDestroy.
		singleMenuController.Program_ExitMenu();
		DestroyMenu(singleMenuController);
		singleMenuController = null;
		LoadMainMenu();
	}
	public void Single_StartPressed(string strLevelName, int iNumberOfLaps, bool bPowerUps)
	{
		singleMenuController.Program_ExitMenu();
		DestroyMenu(singleMenuController);
		singleMenuController = null;
		LoadGame(strLevelName, iNumberOfLaps, bPowerUps);
	}
	
	public void Lobby_BackPressed()
	{
		lobbyController.Program_ExitMenu();
		DestroyMenu(lobbyController);
		lobbyController = null;
		// Back passes true here, while Network_LoadLevel passes false when leaving the lobby for a
		// race.
		networkController.Program_ExitLobby(true);
		LoadMainMenu();
	}
	
	public void Lobby_StartGamePressed(string strLevelName, int iNumberOfLaps, bool bPowerUps)
	{
		// Does not leave the lobby itself; the lobby is torn down later in Network_LoadLevel.
		lobbyController.Program_DisableStartButton();
		networkController.Program_LoadLevel(strLevelName, iNumberOfLaps, bPowerUps);
	}
#endregion

#region Input from help controller
	
	public void Help_Exit()
	{
		helpController.Program_ExitMenu();
		DestroyMenu(helpController);
		helpController = null;
		LoadMainMenu();
	}
#endregion

#region gameplay (all used by 2 or 3 parties)

	public void Network_LoadLevel(string strLevel, int iNumberOfLaps, bool bPowerUps)
	{
		lobbyController.Program_ExitMenu();
		DestroyMenu(lobbyController);
		lobbyController = null;
		networkController.Program_ExitLobby(false);
		LoadGame(strLevel, iNumberOfLaps, bPowerUps);
	}

	public void Network_StartRace(Vector3 vecSpawnPoint, float fYRotation, float fSendingTime)
	{
		gameController.Program_StartGame(vecSpawnPoint, fYRotation, fSendingTime);
	}
#endregion

#region Callbacks

	public void Network_ConnectionTestFinished(scrConnectionController.ConnectionStatus testResult)
	{
		// Any other status leaves both the message and the multiplayer flag unchanged.
		if (testResult == scrConnectionController.ConnectionStatus.OK)
		{
			strMainMenuMessage = "Connection OK";
			bMultiplayerEnabled = true;
		}
		else if (testResult == scrConnectionController.ConnectionStatus.NotOK)
		{
			strMainMenuMessage = "An error occurd while testing your connection. Make sure you are connected to a network.";
			bMultiplayerEnabled = false;
		}
	}
	
	/*
	 * Called from networkController when Server is disconnected
	 * Clients: end back to lobby -> or goto main menu
	 * Server: end back to lobby -> or goto main menu
	 */
	public void Network_LostConnectionWithServer(bool bOnConnection)
	{
		scrHelper.DebugLog("In connectionLost, state = "+programState);
		// In a race this returns to the main menu with a connection-lost popup. In the lobby it
		// goes back first, so the popup lands on the freshly created main menu controller;
		// bOnConnection picks the failed-to-connect text over the connection-lost one.
		if (programState == enuProgramState.Game)
		{
			Game_StopRacing(scrSettings.currentLanguage.strMenu_ConnectionLost, false, true);
		}
		else if (programState == enuProgramState.MultiPlayerLobby)
		{
		    Lobby_BackPressed();
		    if (bOnConnection)
		    {
		    	mainMenuController.ShowPopUpMessage(scrSettings.currentLanguage.strMenu_FailedToConnect);
		    }
		    else
		    {
		    	mainMenuController.ShowPopUpMessage(scrSettings.currentLanguage.strMenu_ConnectionLost);	
		    }
		}
	}
	
	public void MainMenu_CreateServerPressed()
	{
		DestroyMenu(mainMenuController);
		mainMenuController = null;
		// The lobby is loaded before the server is created.
		LoadLobby();
		networkController.Program_CreateServer();
	}
	
	public void MainMenu_JoinServerPressed()
	{
		// Read before the main menu is destroyed, which stops the server search.
		string strIPOfServer = networkController._LANBroadcast._IPOfLastFoundServer;
		DestroyMenu(mainMenuController);
		mainMenuController = null;
		LoadLobby();
		networkController.Program_JoinServer(strIPOfServer);
	}
#endregion 

#region Quit

	private void QuitGame()
	{
	    Application.Quit();
	}
	
	void OnApplicationQuit()
	{
		// Stops broadcasting, leaves any race and restores the quality level saved in Awake.
		networkController._LANBroadcast.StopBroadCasting();
		networkController.Program_ExitRace();
		QualitySettings.currentLevel = scrSettings.initialQualityLevel;
	}
#endregion 

#region RPC

	[RPC] //Called from Host to server when restart is pressed
	void RPC_RestartGame()
	{
		scrHelper.DebugLog("------- Restart Game");
		//Destroy Stuff if in game
	  	if (Network.peerType != NetworkPeerType.Disconnected)
	  	{
		  	Game_StopRacing("", true, true);
	  	}
		//Restart broadcast
		if (Network.peerType == NetworkPeerType.Server)
	  	{
			networkController.program_StartAnnouncing();
	  	}
	}
#endregion
}
