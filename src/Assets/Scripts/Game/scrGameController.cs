using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game controller: Provides functions to run a race
/// </summary>
public class scrGameController : MonoBehaviour 
{
    // Some object the script needs to link to
    public UnityEngine.Object prefabHovercraft;
    /// <summary>
    /// Both prefab fields are public, but Start overwrites them with Resources.Load, so values
    /// assigned in the Inspector are replaced.
    /// </summary>
    public UnityEngine.Object prefabExplosion;

    private scrProgramController programController;     // Controller with all program methods
    private scrStartClock startClock;                   // Lightning at the start of the race
    private scrLapTimeClock lapTimeClock;               // Clock that counts the lap time
    private scrScoreTableController scoreTable;         // The score table of the race

    private GameObject objPlayerHovercraftObject;       // Vehicle of the local player
    private scrHovercraftController objPlayerHovercraftController;

    private Texture texMenuGameBack;                    // Back textures of menus
    private Texture texMenuWarningBack;

    private GUIStyle objStyleButtonSmall;               // Various styles (fonts, position etc of text and buttons)
    private GUIStyle objStyleButtonBig;
    private GUIStyle objStyleTextTitle;
    private GUIStyle objStyleTextMessage;

    private AudioClip sndMenuButtonPush;                // Various audio clips
    private AudioClip sndScoretableLost;
    private AudioClip sndScoretableWon;

    private int iSinglePlayerPlayerNumber;              // The player number, used in singleplayer
    private int iNumberOfLaps;                          // Number of laps for this race
    private bool bPowerups;                             // Allow power ups

    private int iPosition;                              // Position of the player
    /// <summary>
    /// Kept between -1 and 1, and set to 0 when there are no opponents; negative means ahead of the
    /// opponents' average.
    /// </summary>
    private float fPositionFactor;			            // Time difference factor of the level (in average lap times) over which the position is spread, in multiplayer
    /// <summary>
    /// Grows once per second from the bike speed, and the shown code only ever adds to it.
    /// </summary>
    private float fBurnedCalories;                      // Number of calories burned for current bike speed
    private float fTimeLastCaloriesUpdate;              // Time last calories where calculated

    private int iLevelIndex;

    public enum enuRaceState                            // State the race is in
    {
        NotStarted,     // Player has until the power is yellow to start
        Racing,         // The race has started and the players are driving
        ThisFinished,   // This player has finished, but not all players
        AllFinished     // Everyone has finished
    }
    private enuRaceState currentRaceState;              // Current state of the race
    private bool bRunningMultiplayer;                   // Whether the game is running multiplayer

    public struct struFinishedPlayer                    // Information about a player that finished its race
    {
        public int iPlayernumber;                       // The playernumber
        public string strPlayerName;                    // The player's name
        public float fTime;                             // Needed time of player
        public string strTime;                          // Nicely formatted string with the time
    }
    /// <summary>
    /// Start creates it with capacity 8, and it is re-sorted by ascending fTime after every
    /// addition, so index 0 is the fastest finisher.
    /// </summary>
    private List<struFinishedPlayer> lstFinishedPlayers; // Players that have finished (only 1, if singleplayer)

    private bool bShowGameMenu;                         // Game Menu
    private bool bShowWarningMenu;                      // Warning to player that it tries to quit midrace

    private bool bShowScoreTable;                       // When true, scoreTable is displayed

    private float fTimeLastPositionCheck;               // Last time checkposition, in multiplayermode, was called

    /// <summary>
    /// Returns the lap tuimr
    /// </summary>
    public scrLapTimeClock LaptimeClock_
    {
        get { return lapTimeClock; }
    }

    /// <summary>
    /// Retruns the player's hovercraft
    /// </summary>
    public GameObject PlayerHovercraftObject
    {
        get { return objPlayerHovercraftObject; }
    }

    /// <summary>
    /// Retruns the player's hovercraft
    /// </summary>
    public scrHovercraftController PlayerHovercraftController
    {
        get { return objPlayerHovercraftController; }
    }

    /// <summary>
    /// Returns the player number (only singleplayer)
    /// </summary>
    public int SinglePlayerPlayerNumber_
    {
        get { return iSinglePlayerPlayerNumber; }
    }

    /// <summary>
    /// Returns the position of this player (1 = first, ... ).
    /// </summary>
    public int Position
    {
        get { return iPosition; }
    }

    /// <summary>
    /// Returns the position vs average lap factor.
    /// </summary>
    public float PositionFactor
    {
        get { return fPositionFactor; }
    }

    /// <summary>
    /// Returns number of burned calories by the player so far.
    /// </summary>
    public float BurnedCalories
    {
        get { return fBurnedCalories; }
    }

    /// <summary>
    /// Returns the number of laps this race will be.
    /// </summary>
    public int NumberOfLaps
    {
        get { return iNumberOfLaps; }
    }

    /// <summary>
    /// Returns the index in scrSettings.arrLevelSceneNames of the current loaded level.
    /// </summary>
    public int LevelIndex
    {
        get { return iLevelIndex; }
    }

    /// <summary>
    /// Returns the state this race is currently in
    /// </summary>
    public enuRaceState CurrentRaceState_
    {
        get { return currentRaceState; }
    }

    /// <summary>
    /// Returns whether this is a multiplayer race
    /// </summary>
    public bool RunningMultiplayer
    {
        get { return bRunningMultiplayer; }
    }

    /// <summary>
    /// Returns the players that have finished this race
    /// </summary>
    public List<struFinishedPlayer> listFinishedPlayers
    {
        // Hands out the live list, so callers see later additions, re-sorting and the Clear in
        // Program_ExitRace.
        get { return lstFinishedPlayers; }
    }

    /// <summary>
    /// Returns whether the game menu should be shown.
    /// </summary>
    public bool ShowGameMenu
    {
        get { return bShowGameMenu; }
    }

    /// <summary>
    /// Retruns whether the warning menu should be shown.
    /// </summary>
    public bool ShowWarningMenu
    {
        get { return bShowWarningMenu; }
    }

    /// <summary>
    /// Returns whether or not to show the score table
    /// </summary>
    public bool ShowScoreTable
    {
        get { return bShowScoreTable; }
    }

	/// <summary>
	/// Called when the gui script is first initialized
	/// Prepares programController and variables
	/// </summary>
	void Start () 
    {
        // Load audio clips
        sndMenuButtonPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuButtonPush");
        sndScoretableLost = (AudioClip)Resources.Load("Audio/Music/sndScoretableLost");
        sndScoretableWon = (AudioClip)Resources.Load("Audio/Music/sndScoretableWon");

        // Initialize program controller
        programController = (scrProgramController)gameObject.GetComponent(typeof(scrProgramController));

        // Initialize lap time clock
        lapTimeClock = (scrLapTimeClock)gameObject.AddComponent(typeof(scrLapTimeClock));

        // Load shortly used prefabs
        prefabHovercraft = Resources.Load("Prefabs/pfbHovercraft");
        prefabExplosion = Resources.Load("Prefabs/pfbExplosion");

        // Allocate memory for finished players
        lstFinishedPlayers = new List<struFinishedPlayer>(8);

        // Menu's
        bShowGameMenu = false;
        bShowWarningMenu = false;

        // Load menu back textures
        texMenuGameBack = (Texture)Resources.Load("MenuTextures/texMenuGameBack");
        texMenuWarningBack = (Texture)Resources.Load("MenuTextures/texMenuWarningBack");

        // Specify styles
        objStyleButtonSmall = new GUIStyle();
        objStyleButtonSmall.font = (Font)Resources.Load("Fonts/calibrib37");
        objStyleButtonSmall.alignment = TextAnchor.MiddleCenter;
        objStyleButtonSmall.normal.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
        objStyleButtonSmall.normal.background = (Texture2D)Resources.Load("MenuTextures/texButtonBack");
        objStyleButtonSmall.active.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
        objStyleButtonSmall.active.background = (Texture2D)Resources.Load("MenuTextures/texButtonBackHover");

        objStyleButtonBig = new GUIStyle();
        objStyleButtonBig.normal.background = (Texture2D)Resources.Load("MenuTextures/texMenuMainButton");
        objStyleButtonBig.alignment = TextAnchor.MiddleCenter;
        objStyleButtonBig.font = (Font)Resources.Load("Fonts/calibrib58");
        objStyleButtonBig.normal.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
        objStyleButtonBig.active.background = (Texture2D)Resources.Load("MenuTextures/texMenuMainButtonHover");
        objStyleButtonBig.active.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);

        objStyleTextTitle = new GUIStyle();
        objStyleTextTitle.font = (Font)Resources.Load("Fonts/calibrib40");
        objStyleTextTitle.alignment = TextAnchor.MiddleCenter;
        objStyleTextTitle.normal.textColor = new Color(0.99609375f, 0.58203125f, 0);

        objStyleTextMessage = new GUIStyle();
        objStyleTextMessage.font = (Font)Resources.Load("Fonts/calibrib25");
        objStyleTextMessage.alignment = TextAnchor.MiddleCenter;
        objStyleTextMessage.normal.textColor = new Color(0, 0, 0);
        objStyleTextMessage.wordWrap = true;

        // Score table
        bShowScoreTable = false;
        // The score table and lap clock are components on this same object, added once here and
        // destroyed in Program_ExitRace.
        scoreTable = (scrScoreTableController)gameObject.AddComponent(typeof(scrScoreTableController));
	}

    /// <summary>
    /// Called when clock finished starting
    /// Player may now enter race
    /// </summary>
    private void StartClockFinished()
    {
        // Enter race
        currentRaceState = enuRaceState.Racing;

        // Restart lap clock
        lapTimeClock.StartClock();
    }

    /// <summary>
    /// Called when program is initializing the race.
    /// Spawns start clock
    /// </summary>
    public void Program_Initialize(bool bMultiplayer)
    {
        // Must run before Program_StartGame, which uses the startClock located at the end of this
        // method.
        bRunningMultiplayer = bMultiplayer;

        // Player has until clock stops to enter race
        currentRaceState = enuRaceState.NotStarted;

        // Read settings
        iNumberOfLaps = scrSettings.iPreferredNumberOfLaps;
        bPowerups = scrSettings.bPreferredPowerUps;

        // Locate start clock
        startClock = (scrStartClock)GameObject.FindGameObjectWithTag("tagVisuals").GetComponentInChildren(typeof(scrStartClock));
    }

    /// <summary>
    /// Called when program is exiting race.
    /// cleans up race stuff
    /// </summary>
    public void Program_ExitRace()
    {
        lstFinishedPlayers.Clear();

        // Destroy is deferred to the end of the frame, so the clock component still exists for the
        // rest of this frame.
        Destroy(lapTimeClock);

        if (scoreTable != null)
        {
            Destroy(scoreTable);
        }
    }

    /// <summary>
    /// Called when program is starting the game
    /// Spawns player and starts start clock
    /// </summary>
    /// <param name="vecSpawnPlace">Place on which player must spawn</param>
    /// <param name="fYRotation">Y rotation the craft must spawn in</param>
    /// <param name="fSendingTime">Time, for lag test</param>
    public void Program_StartGame(Vector3 vecSpawnPlace, float fYRotation, float fSendingTime)
    {
        // Mark player as first (may be change later on if a tad slower then bot)
        iPosition = 1;

        // Find level that is loaded
        for (int i = 0; i < scrSettings.arrLevelSceneNames.Length; i++)
        {
            // If no scene name matches, iLevelIndex keeps its previous value, which is 0 on the
            // first race.
            if (Application.loadedLevelName == scrSettings.arrLevelSceneNames[i])
            {
                iLevelIndex = i;
                break;
            }
        }

        // Start clock, player can start actually driving when clock is finished
        startClock.StartClock(StartClockFinished, scrSettings.fWAITFORSTARTCLOCK - fSendingTime);   // 5 seconds time to start

        // Spawn this player's hovercraft
        if (bRunningMultiplayer)
        {
            // In multiplayer the craft appears only after the coroutine's delay, so
            // objPlayerHovercraftObject stays null for the first part of the countdown and
            // FixedUpdate checks for that.
            StartCoroutine(WaitAndSpawnHovercraft(vecSpawnPlace, fYRotation));
        }
        else
        {
            objPlayerHovercraftObject = (GameObject)Instantiate(prefabHovercraft, vecSpawnPlace, Quaternion.Euler(new Vector3(0, fYRotation, 0)));

            objPlayerHovercraftController = (scrHovercraftController)objPlayerHovercraftObject.GetComponent(typeof(scrHovercraftController));
            
            // The integer overload excludes the upper bound, so this gives 0 to 7, the same range
            // GetPlayerColor maps to colours.
            iSinglePlayerPlayerNumber = Random.RandomRange(0, 8);
            objPlayerHovercraftController.Initialize(iSinglePlayerPlayerNumber);
        }
    }

    /// <summary>
    /// Some delay to give Network time to spawn network opponents
    /// </summary>
    private IEnumerator WaitAndSpawnHovercraft(Vector3 vecSpawnPlace, float fYRotation)
    {
        // The start clock is already running, so this delay comes out of the countdown the player
        // sees.
        yield return new WaitForSeconds(2);

        objPlayerHovercraftObject = (GameObject)Instantiate(prefabHovercraft, vecSpawnPlace, Quaternion.Euler(new Vector3(0, fYRotation, 0)));

        objPlayerHovercraftController = (scrHovercraftController)objPlayerHovercraftObject.GetComponent(typeof(scrHovercraftController));

        // Create new viewID locally (rpc then spawns this hovercraft on all other clients)
        NetworkViewID playerViewID = Network.AllocateViewID();

        // true marks this craft as the locally owned one; remote copies get false in
        // RPC_SpawnOpponent with the same view ID.
        objPlayerHovercraftController.Initialize(true, playerViewID, programController.NetworkController_.PlayerNumber_);

        // Registers the local craft here, because the RPC below goes to Others and never reaches
        // this peer.
        programController.NetworkController_.Game_AddPlayerVehicle(programController.NetworkController_.PlayerNumber_, objPlayerHovercraftObject);

        // Only the position and view ID are sent; remote copies are spawned with a fixed Y
        // rotation of 240, not fYRotation.
        networkView.RPC("RPC_SpawnOpponent", RPCMode.Others, programController.NetworkController_.PlayerNumber_, objPlayerHovercraftObject.transform.position, playerViewID);
    }

    /// <summary>
    /// Called in every frame
    /// if required receive inputs
    /// </summary>
    void Update()
    {
        // Receive inputs from player while the race has not started yet
        if (currentRaceState == enuRaceState.NotStarted)
        {
            programController.InputController_.ReceivedIput();
        }

         // Check for excape press
        if (programController.InputController_.Escape)
        {
            // One Escape press closes one layer at a time: warning first, then the game menu.
            // After everyone has finished it leaves the race, and otherwise it opens the menu.
            if (bShowWarningMenu)
            {
                bShowWarningMenu = false;
            }
            else if (bShowGameMenu)
            {
                bShowGameMenu = false;
            }
            else if (currentRaceState == enuRaceState.AllFinished)
            {
                // Race is over, leave it
                programController.Game_StopRacing();
            }
            else
            {
                bShowGameMenu = true;
            }
        }

         // Check to see if multiplayer game has ended (all players are finished)
         if (bRunningMultiplayer)
         {
             // In multiplayer, AllFinished is set only here, when the number of finish entries
             // equals the number of listed players.
             if (lstFinishedPlayers.Count == programController.NetworkController_.ListPlayers_.Count)
             {
                 currentRaceState = enuRaceState.AllFinished;
             }
         }

        // Calculate burned calories
        if (Time.time > (fTimeLastCaloriesUpdate + 1.0f)) // Every second
        {
            // Adds one second's worth, MET times weight divided by 3600, scaled by BikeSpeed. For
            // example, MET 8 and weight 75 give 0.1667 per tick at speed 1, about 10 per minute. A
            // long frame still adds only one second's worth.
            fBurnedCalories += (scrSettings.fCALS_MET * scrSettings.fCALS_WEIGHT / 3600.0f) * programController.InputController_.BikeSpeed;
            // Uses the current time rather than last plus one, so late ticks shift later instead
            // of catching up.
            fTimeLastCaloriesUpdate = Time.time;
        }
    }

    /// <summary>
    /// Called at regular intervals (ignoring fps)
    /// Determines the position of the player in a multiplayer race.
    /// </summary>
    void FixedUpdate()
    {
        if (bRunningMultiplayer)
        {
            if (Time.time > (fTimeLastPositionCheck + scrSettings.fINTERVALPOSITIONCHECK))    // 5 times a second
        {
                // Position is frozen once this player finishes. The win or lose sound in
                // HovercraftController_ReportEndOfLap reads this last value, which can be up to
                // one check interval old.
                if (currentRaceState == enuRaceState.Racing || currentRaceState == enuRaceState.NotStarted)
        {
            // Null until the delayed spawn finishes. Because the timestamp below is set only
            // inside this check, checks run every fixed step until the craft exists.
            if (objPlayerHovercraftObject != null)
            {
                        fTimeLastPositionCheck = Time.time;

                // Start as first, every opponent further ahead moves the player one position back
                int iCurrentPosition = 1;
                        // These totals feed only the position factor; the rank is computed
                        // separately from laps and track points.
                        int iTotalTrackPointsFromOpponents = 0;
                        int iNumberOfOpponents = 0;

                // Find out, by checking other players, what the position is
                foreach (scrNetworkController.classPlayer objPlayer in programController.NetworkController_.ListPlayers_)
                {
                    if (objPlayer.objHovercraftController != null)
                    {
                                // Skips this player's own controller so it is not counted as an
                                // opponent.
                                if (objPlayer.objHovercraftController.Equals(objPlayerHovercraftController) == false)    // Skip player controller
                    {
                                    iTotalTrackPointsFromOpponents += scrTractionControl.GetTotalNumberTrackPoints(objPlayer.objHovercraftController.CurrentTrackPoint_, objPlayer.objHovercraftController.CurrentLap_);   // Total number of trackpoints from oppenent till finish
                                    iNumberOfOpponents++;

                                    // Check which own player has driven further, trackpoints or laps
                                    // Case lap is more progressed, also means other player is faster
                                    if (objPlayer.objHovercraftController.CurrentLap_ > objPlayerHovercraftController.CurrentLap_)
                                    {
                                        iCurrentPosition++;
                        }
                                    // Case on equal laps, check trackpoints
                                    else if (objPlayer.objHovercraftController.CurrentLap_ == objPlayerHovercraftController.CurrentLap_)
                                    {
                                        if (objPlayer.objHovercraftController.CurrentTrackPoint_ > objPlayerHovercraftController.CurrentTrackPoint_)
                        {
                                            iCurrentPosition++;
                                        }
                                    }
                                }
                            }
                        }

                        // Update
                        iPosition = iCurrentPosition;

                        if (iNumberOfOpponents < 1)
                        {
                            fPositionFactor = 0; // Solo
                        }
                        else
                        {
                            // Negative = faster then average, positive is gap from average
                            int iAverageTrackPoints = (iTotalTrackPointsFromOpponents / iNumberOfOpponents);
                            // The sign of the factor follows GetTotalNumberTrackPoints: own value
                            // minus the opponents' average.
                            int iOwnPlayerTrackPoints = scrTractionControl.GetTotalNumberTrackPoints(objPlayerHovercraftController.CurrentTrackPoint_, objPlayerHovercraftController.CurrentLap_);   // Total number of trackpoints from player till finish

                            // The average above uses integer division and truncates. For example,
                            // opponents at 100 and 103 average 101.
                            int iTrackPointsFrom50pcent = (iOwnPlayerTrackPoints - iAverageTrackPoints);
                            // each 12% of laplength is equal to a position difference of 1
                            int iRange12pcent = (int)Mathf.Round(scrTractionControl.NumberOfVertices * scrSettings.fHOVER_SB_MAXDISTANCE);

                            // Example: if the range rounds to 24, a difference of 12 gives 0.5 and
                            // 36 gives 1.5, which the next line clamps to 1. A zero range with a
                            // nonzero difference gives infinity, which clamps to -1 or 1.
                            fPositionFactor = (float)iTrackPointsFrom50pcent / iRange12pcent;
                            fPositionFactor = Mathf.Min(Mathf.Max(fPositionFactor, -1), 1); // Limit to -1 .. 1
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called at regular intervals, drawing GUI objects 
    /// Shows the game menu and the warning menu
    /// </summary>
    void OnGUI()
    {
        // Cursor
        if (bShowScoreTable || bShowGameMenu || bShowWarningMenu)
        {
            // The cursor is visible whenever any overlay is shown and hidden while racing.
            Screen.showCursor = true;
        }
        else
        {
            Screen.showCursor = false;
        }

        // Scaling according to screen resolution
        Vector2 resizeMatrix = new Vector2(Screen.width / (float)scrSettings.iMENUWIDTH, Screen.height / (float)scrSettings.iMENUHEIGHT);
        // All rectangles below are in iMENUWIDTH by iMENUHEIGHT reference units, scaled from the
        // top-left corner. Width and height scale independently, so other aspect ratios stretch
        // the menus.
        GUIUtility.ScaleAroundPivot(resizeMatrix, new Vector2(0, 0));

         // Show game menu
         if (bShowGameMenu)
         {
             // Back
             Rect rectMenu = new Rect(465, 305, 720, 415);
             // Drawn before the buttons so the buttons render on top of the background.
             GUI.DrawTexture(rectMenu, texMenuGameBack, ScaleMode.StretchToFill, true);

             // To menu button
             Rect rectToMenu = new Rect(595, 370, 460, 150);
             if (GUI.Button(rectToMenu, scrSettings.currentLanguage.strGame_ToMenu, objStyleButtonBig))
             {
                 // Sound
                 programController.AudioSource2.clip = sndMenuButtonPush;
                 programController.AudioSource2.Play();

                 // Close menu
                 bShowGameMenu = false;

                 // In multiplayer mode give warning if player tries to quit prematurely
                 if (bRunningMultiplayer && Network.peerType == NetworkPeerType.Server && programController.NetworkController_.ListPlayers_.Count > 1)
                 {
                     // Only the server with other players connected is asked to confirm; clients
                     // and a lone host leave at once. The warning block below runs later in the
                     // same OnGUI, so it shows in this frame.
                     bShowWarningMenu = true;
                 }
                 else
                 {
                     programController.Game_StopRacing();
                 }
             }

             // Continue button
             Rect rectContinue = new Rect(595, 500, 460, 150);
             if (GUI.Button(rectContinue, scrSettings.currentLanguage.strGame_Continue, objStyleButtonBig))
             {
                 // Sound
                 programController.AudioSource2.clip = sndMenuButtonPush;
                 programController.AudioSource2.Play();

                 bShowGameMenu = false;
             }
         }

         // Show warning menu
         if (bShowWarningMenu)
         {
             // Back
                 Rect rectWarning = new Rect(575, 285, 500, 515);
             GUI.DrawTexture(rectWarning, texMenuWarningBack, ScaleMode.ScaleToFit, true);

             // Title
             Rect rectWarningTitle = new Rect(635, 295, 385, 200);
             GUI.Label(rectWarningTitle, scrSettings.currentLanguage.strGame_ServerWarningTitle, objStyleTextTitle);

             // Message
             Rect rectWarningMessage = new Rect(655, 380, 345, 280);
             GUI.Label(rectWarningMessage, scrSettings.currentLanguage.strGame_ServerWarningMessage, objStyleTextMessage);

             // Yes
             Rect rectYes = new Rect(680, 620, 140, 90);
             if (GUI.Button(rectYes, scrSettings.currentLanguage.strMenu_YesButton, objStyleButtonSmall))
             {
                 // Sound
                 programController.AudioSource2.clip = sndMenuButtonPush;
                 programController.AudioSource2.Play();

                 programController.Game_StopRacing();
             }

             // No
             Rect rectNo = new Rect(845, 620, 140, 90);
             if (GUI.Button(rectNo, scrSettings.currentLanguage.strMenu_NoButton, objStyleButtonSmall))
             {
                 // Sound
                 programController.AudioSource2.clip = sndMenuButtonPush;
                 programController.AudioSource2.Play();

                 // Declining returns to the race without reopening the game menu.
                 bShowWarningMenu = false;
             }
         }
    }

    /// <summary>
    /// Called by network controller to remove a disconnected player
    /// </summary>
    /// <param name="objVehiclePlayer">This player's hovercraft</param>
    public void Network_RemovePlayer(GameObject objVehiclePlayer)
    {
        // Only the vehicle is destroyed; finish entries for that player stay in
        // lstFinishedPlayers.
        Destroy(objVehiclePlayer);
    }

    /// <summary>
    /// Called when player enters finish of last lap of a game.
    /// Marks player as finished.
    /// </summary>
    /// <param name="iLapNr">Lap player entered finish with</param>
    public int HovercraftController_ReportEndOfLap(int iLapNr)
    {
        // Returns the lap number to show next. With 3 laps, lap 1 returns 2, and lap 3 returns 3
        // unchanged, which marks the end of the race.
        if (iLapNr == iNumberOfLaps)
        {
            // Stop clock
            lapTimeClock.StopClock();

            // Stop player
            currentRaceState = enuRaceState.ThisFinished;

            // Show score table
            bShowScoreTable = true;

            // Play sound
            if (bRunningMultiplayer)
            {
                // Position is the value from the last FixedUpdate check, not recomputed at the
                // finish line.
                programController.AudioSource1.clip = (Position == 1 ? sndScoretableWon : sndScoretableLost);
                programController.AudioSource1.Play();

                // Add to score table
                AddFinishedPlayerToList(programController.NetworkController_.PlayerNumber_, programController.NetworkController_.PlayerName_, lapTimeClock.LapTime, lapTimeClock.getTimeAsString());

                // Send report to other players of time
                networkView.RPC("RPC_PlayerFinished", RPCMode.Others, programController.NetworkController_.PlayerNumber_, lapTimeClock.LapTime);
            }
            else
            {
                // Singleplayer always plays the winning clip, since there is no one to lose to.
                programController.AudioSource1.clip = sndScoretableWon;
                programController.AudioSource1.Play();

                // Add to score table
                AddFinishedPlayerToList(iSinglePlayerPlayerNumber, programController.PlayerName_, lapTimeClock.LapTime, lapTimeClock.getTimeAsString());
            }

            return iLapNr; // This signals nr and name to be displayed as end of race string
        }
        else
        {
            return (iLapNr + 1);
        }
    }

    /// <summary>
    /// Called when a players hovercraft exploded.
    /// Creates an the explosion locally, on other network peers using an RPC
    /// </summary>
    /// <param name="vecWorldLocation">World position where explosion is triggered</param>
    /// <param name="fExplosionStrength">Strength of the explosion (same effect currently)</param>
    public void ReportExplosion(Vector3 vecWorldLocation, float fExplosionStrength)
    {
        // Locally
        CreateExplosion(vecWorldLocation, fExplosionStrength);

        // Do the same on the other players
        if (bRunningMultiplayer)
        {
            // RPCMode.Others excludes this peer, which already created its explosion above.
            networkView.RPC("RPC_CreateExplosion", RPCMode.Others, vecWorldLocation, fExplosionStrength);
        }
    }

    /// <summary>
    /// Actually creates an explosion object locally
    /// </summary>
    /// <param name="vecWorldLocation">World position where explosion is triggered</param>
    /// <param name="fExplosionStrength">Strength of the explosion (same effect currently)</param>
    private void CreateExplosion(Vector3 vecWorldLocation, float fExplosionStrength)
    {
        // Spawn and initialize explosion object
        GameObject objExplosion = (GameObject)Instantiate(prefabExplosion, vecWorldLocation, Quaternion.Euler(Vector3.zero));  // Use zero value to disable rotation randomization
        // Assumes the explosion prefab carries an scrExplosion component.
        scrExplosion objExplosionController = (scrExplosion)objExplosion.GetComponent(typeof(scrExplosion));

        // Initialize. Model used to show explosion depends on its strength
        objExplosionController.Initialize(fExplosionStrength);
    }

    /// <summary>
    /// Returns the color the vehicle used by this number of player should have
    /// </summary>
    /// <param name="iPlayerNumber">Player num to read color of</param>
    public static string GetPlayerColor(int iPlayerNumber)
    {
        // Player number 0 and any number outside 1 to 7 get Orange.
        string strColor = "Orange"; // Default vehicle

        if (iPlayerNumber == 1)
        {
            strColor = "Green";
        }
        else if (iPlayerNumber == 2)
        {
            strColor = "Red";
        }
        else if (iPlayerNumber == 3)
        {
            strColor = "Purple";
        }
        else if (iPlayerNumber == 4)
        {
            strColor = "Yellow";
        }
        else if (iPlayerNumber == 5)
        {
            strColor = "Darkblue";
        }
        else if (iPlayerNumber == 6)
        {
            strColor = "Pink";
        }
        else if (iPlayerNumber == 7)
        {
            strColor = "Blue";
        }

        return strColor;
    }

    /// <summary>
    /// Add a finished player to the list of finished players.
    /// Sorts list after every addition.
    /// </summary>
    /// <param name="iPlayerNumber">The player number</param>
    /// <param name="strPlayerName">The name of this player</param>
    /// <param name="fTime">The needed time in seconds of this player</param>
    /// <param name="strTime">The needed time in string format of this player</param>
    private void AddFinishedPlayerToList(int iPlayerNumber, string strPlayerName, float fTime, string strTime)
    {
        struFinishedPlayer objFinishedPlayer = new struFinishedPlayer();
        objFinishedPlayer.iPlayernumber = iPlayerNumber;
        objFinishedPlayer.strPlayerName = strPlayerName;
        objFinishedPlayer.fTime = fTime;
        objFinishedPlayer.strTime = strTime;
        // The struct is copied into the list, so changing objFinishedPlayer afterwards would not
        // affect the stored entry.
        lstFinishedPlayers.Add(objFinishedPlayer);

        // Sort finished players
        lstFinishedPlayers.Sort(SortFinishedPlayerHelper.GetInstance());
        
        // In singleplayer the first and only finish ends the race. Multiplayer waits for the count
        // check in Update.
        if (!bRunningMultiplayer)
        {
            // If single player, game is finished
            currentRaceState = enuRaceState.AllFinished;
        }
    }

    /// <summary>
    /// Instantiate new opponent vehicle on this game's client
    /// </summary>
    /// <param name="iPlayerNr">New opponent's playernumber</param>
    /// <param name="vecLocation">New opponents position</param>
    /// <param name="playerViewID">New opponents viewID</param>
    [RPC]
    private void RPC_SpawnOpponent(int iPlayerNr, Vector3 vecLocation, NetworkViewID playerViewID, NetworkMessageInfo objInfo)
    {
        // Remote craft always spawn facing a Y rotation of 240, whatever rotation the owner
        // spawned with.
        GameObject objPlayerHovercraftObject = (GameObject)Instantiate(prefabHovercraft, vecLocation, Quaternion.Euler(new Vector3(0, 240, 0)));
        scrHovercraftController objPlayerHovercraftController = (scrHovercraftController)objPlayerHovercraftObject.GetComponent(typeof(scrHovercraftController));

        // false marks this copy as controlled by the peer that allocated playerViewID.
        objPlayerHovercraftController.Initialize(false, playerViewID, iPlayerNr);
        programController.NetworkController_.Game_AddPlayerVehicle(iPlayerNr, objPlayerHovercraftObject);
    }

    /// <summary>
    /// Called when its player has finished
    /// Add iPlayerNr to our gamecontroller, we now know who finished and when
    /// </summary>
    /// <param name="iPlayerNr">Number of other player</param>
    /// <param name="fTime">Time needed to finish</param>
    [RPC]
    private void RPC_PlayerFinished(int iPlayerNr, float fTime)
    {
        // Get name associated with player
        string strPlayerName = "";
        // If the number is not in the player list, the name stays empty and the entry is still
        // added.
        foreach (scrNetworkController.classPlayer objPlayer in programController.NetworkController_.ListPlayers_)
        {
            if (objPlayer.iNumber == iPlayerNr)
            {
                strPlayerName = objPlayer.strName;
                break;
            }
        }

        // Add
        AddFinishedPlayerToList(iPlayerNr, strPlayerName, fTime, scrLapTimeClock.ConvertTimeToString(fTime));
    }

    /// <summary>
    /// Creates an explosion timed by a player
    /// </summary>
    /// <param name="vecWorldLocation">Where it occured</param>
    /// <param name="fExplosionStrength">Explosion strength (more or less same effect now)</param>
    [RPC]
    private void RPC_CreateExplosion(Vector3 vecWorldLocation, float fExplosionStrength)
    {
        CreateExplosion(vecWorldLocation, fExplosionStrength);
    }

    /// <summary>
    /// Helper class required to sort the struFinishedPlayer list
    /// Sorts players by time ascending
    /// </summary>
    private class SortFinishedPlayerHelper : IComparer<struFinishedPlayer>
    {
        // singleton
        private static SortFinishedPlayerHelper singleInstance;
        /// <summary>
        /// Created on first use and reused for every sort.
        /// </summary>
        public static SortFinishedPlayerHelper GetInstance()
        {
            if (singleInstance == null)
            {
                singleInstance = new SortFinishedPlayerHelper();
            }
            return singleInstance;
        }

        // Private constructor only required to get qualified access from the static method
        private SortFinishedPlayerHelper()
        {
        }

        /// <summary>
        /// Compares player2 to player1. Sorting ascending time.
        /// </summary>
        /// <param name="a">Player 1</param>
        /// <param name="b">Player 2</param>
        int IComparer<struFinishedPlayer>.Compare(struFinishedPlayer a, struFinishedPlayer b)
        {
            // List.Sort is not stable, so players with equal times may swap order between sorts. A
            // NaN time compares equal to everything.
            if (a.fTime > b.fTime)
			    return (1);
			if (a.fTime < b.fTime)
			    return (-1);
			return (0);
        }
    }
}
