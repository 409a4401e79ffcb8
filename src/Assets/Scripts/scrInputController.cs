/*
 * Reads keyboard and mouse each frame and turns them into smoothed speed and brake values, the raw
 * steering axis, and one-frame fire and escape flags, all exposed through read-only properties.
 * Every input refreshes the time of last input, which drives two idle timeouts. After one timeout
 * a running race is stopped through the program controller. After the other, the program is sent
 * back toward a menu. Both apply only when this peer is not a server with two or more listed
 * players, and each fires once until new input re-arms it. OnGUI shows a countdown warning shortly
 * before the race is aborted.
 */
using UnityEngine;

public class scrInputController : MonoBehaviour
{

	//Attached scripts
	private scrProgramController programController;

	/*
	 * Command variables that get set 
	 * contain 
	 * public Properties that can be accessed
	 */	
	private float fSteerDirection;
	private float fBikeSpeed;
	private float fBrakePower;
	private bool bResetCar = false;
	private bool bFire = false;
	private bool bEscape = false;
	
	//GUI Styles
	private GUIStyle objStyleNoInputHeader;
	private GUIStyle objStyleNoInputContent;
	private float fTimeOfLastInput;
	//
	private bool bReportedAbortGame;
	private bool bReportedReturnMenu;

	/*
	 * Simulation values
	 * Factor - multiplyer (higher = faster)
	 * Gravity - per second (higher = slower)
	 */	
	private float fSpeedFactor = 1.3f;
	private float fSpeedGravity = 1.3f;
	private float fSteerFactor = 7.0f;
	private float fSteerGravity = 3.0f;
	private float fBrakeFactor = 8.0f;
	private float fBrakeGravity = 20.0f;

#region properties

	public float SteerDirection
	{
		get	{ return fSteerDirection; }
	}
	
	public float BikeSpeed
	{
		get	{ return fBikeSpeed; }
	}
	
	public float BrakePower
	{
		get	{ return fBrakePower; }
	}
	
	public bool ResetCar
	{
		get	{ return bResetCar; }
	}
	
	public bool Fire
	{
		get	{ return bFire; }
	}
	
	public bool Escape
	{
		get	{ return bEscape; }
	}
	
	public float TimeOfLastInput
	{
		get	{ return fTimeOfLastInput; }
	}

#endregion

	void Start ()
	{
		//Conect scripts and objects
		programController = (scrProgramController) GameObject.FindGameObjectWithTag("tagProgramController").
			GetComponent(typeof(scrProgramController));
		
		//Set GUI Styles
		objStyleNoInputHeader = new GUIStyle();
		objStyleNoInputHeader.font = (Font) Resources.Load("Fonts/calibrib90");
		objStyleNoInputHeader.alignment = TextAnchor.LowerRight;
		objStyleNoInputHeader.normal.textColor = Color.white;
		
		objStyleNoInputContent = new GUIStyle();
		objStyleNoInputContent.font = (Font) Resources.Load("Fonts/calibrib58");
		objStyleNoInputContent.alignment = TextAnchor.UpperCenter;
		objStyleNoInputContent.normal.textColor = Color.white;
		
		// Idle time counts from when this component starts, not from program start.
		fTimeOfLastInput = Time.time;
	}

	void Update ()
	{

		if (Input.GetKey (KeyCode.UpArrow) || Input.GetKey (KeyCode.W))
		{
			fBikeSpeed += fSpeedFactor * Time.deltaTime;
			if (fBikeSpeed > 1.0f)
				fBikeSpeed = 1.0f;
			ReceivedIput();
		}
		else if (fBikeSpeed > 0.0f)
		{
			fBikeSpeed -= fSpeedGravity * Time.deltaTime;
			if (fBikeSpeed < 0.0f)
				fBikeSpeed = 0.0f;
		}
		
		if (Input.GetKey (KeyCode.DownArrow) || Input.GetKey (KeyCode.S))
		{
			fBrakePower += fBrakeFactor * Time.deltaTime;
			if (fBrakePower > 1.0f)
				fBrakePower = 1.0f;
			ReceivedIput();
		}
		else if (fBrakePower > 0.0f)
		{
			fBrakePower -= fBrakeGravity * Time.deltaTime;
			if (fBrakePower < 0.0f)
				fBrakePower = 0.0f;
		}

		// Steering is taken straight from the axis without the factor/gravity smoothing used
		// above; any nonzero value counts as input.
		fSteerDirection = Input.GetAxis ("Horizontal");
		if (Input.GetAxis ("Horizontal") != 0)
			ReceivedIput();
		
		if (Input.GetKeyDown (KeyCode.LeftShift) || Input.GetKeyDown (KeyCode.RightShift))
		{
			// GetKeyDown is true only on the press frame, so Fire (and Escape below) stays true
			// for exactly one frame.
			bFire = true;
			ReceivedIput();
		}
		else
		{
			bFire = false;
		}
		
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.Backspace))
		{
			bEscape = true;
			ReceivedIput();
		}
		else
		{
			bEscape = false;
		}
		
		if (Input.GetMouseButtonDown(0)) //Click with left mouse button
			ReceivedIput();
		
		//Abort game if nobody has played for 50 seconds (and singleplayer) and display message
		if (programController.GameController_ != null)
		 if (programController.GameController_.CurrentRaceState_ == scrGameController.enuRaceState.Racing)
		  if (Time.time > fTimeOfLastInput + scrSettings.fTIMETOWAITABORTGAME)
		   if(Network.peerType != NetworkPeerType.Server || programController.NetworkController_.ListPlayers_.Count < 2)
		    if (!bReportedAbortGame)
		    {
		    	// Reached only if a game controller exists, the race is Racing, the abort idle
		    	// time has passed, and this peer is not a server with two or more players; the
		    	// flag is set before stopping so later frames skip this.
		    	bReportedAbortGame = true;
				programController.Game_StopRacing();
		    }
		
		//Return to menu if nobody has played for long time
		if (Time.time > fTimeOfLastInput + scrSettings.fTIMETOWAITRETURNMENU)
		 if (Network.peerType != NetworkPeerType.Server || programController.NetworkController_.ListPlayers_.Count < 2)
		  if (!bReportedReturnMenu)
		  {
		  	// Unlike the abort check this does not need a running race; what happens depends on
		  	// the program state handled in Input_ReturnToMenu.
		  	bReportedReturnMenu = true;
			programController.Input_ReturnToMenu();
		  }
	}
	
	/// <summary>
	/// Public so other code can count its own events as activity; resets the idle clock and re-arms
	/// both timeouts.
	/// </summary>
	public void ReceivedIput()
	{
		fTimeOfLastInput = Time.time;
		bReportedAbortGame = false;
		bReportedReturnMenu = false;
	}
	
	void OnGUI()
	{
		//Display message at the end of the race for restart information (single/server)
		if (programController.GameController_ != null)
		 if (programController.GameController_.CurrentRaceState_ == scrGameController.enuRaceState.Racing)
		  if (Time.time > fTimeOfLastInput + scrSettings.fTIMETOWAITABORTGAME - scrSettings.fTIMETOWAITMESSAGEABORTGAME)
		   if(Network.peerType != NetworkPeerType.Server || programController.NetworkController_.ListPlayers_.Count < 2)
		   {
				// The warning appears fTIMETOWAITMESSAGEABORTGAME seconds before the abort, under
				// the same conditions; the GUI is scaled from the reference menu size so the rects
				// below are in reference coordinates.
				Vector2 vecScale, vecPivot;
				vecScale = new Vector2(Screen.width / (float)scrSettings.iMENUWIDTH, Screen.height / (float)scrSettings.iMENUHEIGHT);
				vecPivot = new Vector2(0, 0);
				GUIUtility.ScaleAroundPivot(vecScale, vecPivot);
				
				Rect rectHeader = new Rect (540.0f, 350.0f, 600.0f, 100.0f);
				GUI.Label(rectHeader, scrSettings.currentLanguage.strGame_StillPlaying, objStyleNoInputHeader);
				Rect rectContent = new Rect (540.0f, 450.0f, 600.0f, 500.0f);
				// Remaining seconds are rounded up, e.g. with a 50 s abort wait and 47.2 s idle it
				// shows ceil(2.8) = 3.
				GUI.Label(rectContent, scrSettings.currentLanguage.strGame_AbortingP1+"\n"+Mathf.Ceil(scrSettings.fTIMETOWAITABORTGAME - (Time.time - fTimeOfLastInput))+"\n"+scrSettings.currentLanguage.strGame_AbortingP2, objStyleNoInputContent);
		   }
	}
	
}
