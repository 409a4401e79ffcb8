/*
 * Runs the main menu with Unity's immediate-mode GUI. Start loads the clips, textures and fonts
 * from Resources, builds the GUIStyles, and starts the menu music on the controller's first audio
 * source. Update stops that music after a stretch with no key presses and resumes it on the next
 * key. OnGUI draws everything on a fixed virtual canvas scaled to the screen and passes button
 * presses on to scrProgramController. While a popup set through ShowPopUpMessage is showing, OnGUI
 * draws only the popup window in place of the buttons.
 */
using UnityEngine;

/// <summary>
/// Must sit on the same GameObject as scrProgramController, because Start finds the controller with
/// GetComponent on this gameObject.
/// </summary>
public class scrMainMenuController : MonoBehaviour, scrIMenu
{
	/// <summary>
	/// Set first in Start. The music check at the end of Start, and every sound, network query and
	/// menu action later on, goes through it.
	/// </summary>
	private scrProgramController programController;

	//Audio
	private AudioClip sndMusic;
	private AudioClip sndMenuButtonPush;
	/// <summary>
	/// The small-push sound loads the select-bar clip. It is played only by the sound, music and
	/// language buttons.
	/// </summary>
	private AudioClip sndMenuButtonSmallPush;
	
	//Textures
	private Texture texBackgroundGame, texBackgroundMenu, texLogoVG;

	//Styles
	private GUIStyle 
		objStyleText,
		objStyleButton, 
		objStyleButtonDisabled, 
		objStyleButtonGreen, 
		objStyleButtonGreenDisabled,
		objStyleButtonGrey,
		
		objStyleButtonMusicOn,
		objStyleButtonMusicOff,
		objStyleButtonSoundOn,
		objStyleButtonSoundOff,
		objStyleButtonLanENOn,
		objStyleButtonLanENOff,
		objStyleButtonLanNLOn,
		objStyleButtonLanNLOff,
		
		objStylePopup,
		objStylePopupText,
		objStylePopupButton;
	
	//Vars
	private string strPopupMessage = "";
	private string strMessage = "";
	/// <summary>
	/// Holds the rect returned by GUI.Window. OnGUI passes a fresh fixed rect each frame instead of
	/// this one, so the popup always opens at 525,300.
	/// </summary>
	private Rect recPopupWindow;
	/// <summary>
	/// While true, OnGUI draws the popup window in place of every button. ShowPopUpMessage sets it
	/// and the popup's OK button clears it.
	/// </summary>
	private bool bShowPopupMessage;
	/// <summary>
	/// The Time.time of the most recent key press. Start sets it too, so the idle countdown begins
	/// when the menu opens.
	/// </summary>
	private float fTimeOfLastInput;
	/// <summary>
	/// Tracks only whether Update has paused the music for idleness. It is separate from
	/// scrSettings.bMusicEnabled, which the music toggle button switches.
	/// </summary>
	private bool bMusicIsOn;

	private void Start ()
	{
		//Getting main controller
		programController = (scrProgramController)gameObject.GetComponent(typeof(scrProgramController));
		
		//Loading audio
		sndMusic = (AudioClip)Resources.Load("Audio/Music/sndMainMenu");
		sndMenuButtonPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuButtonPush");
		sndMenuButtonSmallPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuSelectbarPush");
		
		//Loading textures
		texBackgroundGame = (Texture)Resources.Load("MenuTextures/texMenuMainBackGame");
		texBackgroundMenu = (Texture)Resources.Load("MenuTextures/texMenuMainBack");
		texLogoVG = (Texture)Resources.Load("MenuTextures/texMenuMainLogoVG");
		
		//Loading styles
		objStyleText = new GUIStyle();
		objStyleText.font = (Font)Resources.Load("Fonts/calibrib30");
		objStyleText.alignment = TextAnchor.MiddleLeft;
		// Channels are written as 0-255 values divided by 256, so 101 becomes about 0.39 in
		// Unity's 0-1 colour range.
		objStyleText.normal.textColor = new Color(101f/256f, 100f/256f, 100f/256f);
		
		objStyleButton = new GUIStyle();
		objStyleButton.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton"));
		objStyleButton.alignment = TextAnchor.MiddleCenter; 
		objStyleButton.font = (Font)Resources.Load("Fonts/calibrib58");
		objStyleButton.normal.textColor = new Color(101f/256f, 100f/256f, 100f/256f);
		// In IMGUI the active state applies while the mouse button is held on the control, so the
		// hover texture shows during a press.
		objStyleButton.active.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButtonHover"));
		objStyleButton.active.textColor = new Color(101f/256f, 100f/256f, 100f/256f);
        
		objStyleButtonGreen = new GUIStyle();
		objStyleButtonGreen.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton2"));
		objStyleButtonGreen.alignment = TextAnchor.MiddleCenter;
		objStyleButtonGreen.font = (Font)Resources.Load("Fonts/calibrib58");
		objStyleButtonGreen.normal.textColor = new Color(54f/256f,116f/256f,55f/256f);
		objStyleButtonGreen.active.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton2Hover"));
		objStyleButtonGreen.active.textColor = new Color(54f/256f,116f/256f,55f/256f);
        
		objStyleButtonGreenDisabled = new GUIStyle();
		objStyleButtonGreenDisabled.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton2Inactive"));
		objStyleButtonGreenDisabled.alignment = TextAnchor.MiddleCenter;
		objStyleButtonGreenDisabled.font = (Font)Resources.Load("Fonts/calibrib58");
		objStyleButtonGreenDisabled.normal.textColor = new Color(208f/256f,208f/256f,208f/256f);
		objStyleButtonGreenDisabled.active.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton2Inactive"));
		objStyleButtonGreenDisabled.active.textColor = new Color(208f/256f,208f/256f,208f/256f);
        
		objStyleButtonGrey = new GUIStyle();
		objStyleButtonGrey.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton3"));
		objStyleButtonGrey.alignment = TextAnchor.MiddleCenter;
		objStyleButtonGrey.font = (Font)Resources.Load("Fonts/calibrib58");
		objStyleButtonGrey.normal.textColor = new Color(88f/256f,88f/256f,88f/256f);
		objStyleButtonGrey.active.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton3Hover"));
		objStyleButtonGrey.active.textColor = new Color(88f/256f,88f/256f,88f/256f);
        
		objStyleButtonDisabled = new GUIStyle();
		objStyleButtonDisabled.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMenuMainButton"));
		objStyleButtonDisabled.alignment = TextAnchor.MiddleCenter;
		objStyleButtonDisabled.font = (Font)Resources.Load("Fonts/calibrib58");
		// This style sets no active state, so pressing a button drawn with it changes nothing
		// visually.
		objStyleButtonDisabled.normal.textColor =  new Color(151f/256f,150f/256f,150f/256f);
		
		// The toggle and language styles have only a normal background and no text or active
		// state. OnGUI picks the On or Off variant from the current setting.
		objStyleButtonMusicOn = new GUIStyle();
		objStyleButtonMusicOn.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonMusicOn"));
		objStyleButtonMusicOff = new GUIStyle();
		objStyleButtonMusicOff.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonMusicOff"));
		
		objStyleButtonSoundOn = new GUIStyle();
		objStyleButtonSoundOn.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonSoundOn"));
		objStyleButtonSoundOff = new GUIStyle();
		objStyleButtonSoundOff.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonSoundOff"));
		
		objStyleButtonLanENOn = new GUIStyle();
		objStyleButtonLanENOn.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonLanENOn"));
		objStyleButtonLanENOff = new GUIStyle();
		objStyleButtonLanENOff.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonLanENOff"));
		
		objStyleButtonLanNLOn = new GUIStyle();
		objStyleButtonLanNLOn.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonLanNLOn"));
		objStyleButtonLanNLOff = new GUIStyle();
		objStyleButtonLanNLOff.normal.background = ((Texture2D)Resources.Load("MenuTextures/texMainMenuButtonLanNLOff"));
		
		objStylePopup = new GUIStyle();
		objStylePopup.normal.background = (Texture2D)Resources.Load("MenuTextures/texPopupBack");
		
		objStylePopupText = new GUIStyle();
		objStylePopupText.alignment = TextAnchor.MiddleCenter;
		// Word wrap keeps long popup messages inside the 490-wide message label.
		objStylePopupText.wordWrap = true;
		objStylePopupText.font = (Font)Resources.Load("Fonts/calibrib37");
		objStylePopupText.normal.textColor = new Color(50f/256f, 50f/256f, 50f/256f);
        
		objStylePopupButton = new GUIStyle();
		objStylePopupButton.font = (Font)Resources.Load("Fonts/calibrib37");
		objStylePopupButton.alignment = TextAnchor.MiddleCenter;
		objStylePopupButton.normal.textColor = new Color(101f/256f, 100f/256f, 100f/256f);
		objStylePopupButton.normal.background = (Texture2D)Resources.Load("MenuTextures/texButtonBack");
		objStylePopupButton.active.textColor = new Color(101f/256f, 100f/256f, 100f/256f);
		objStylePopupButton.active.background = (Texture2D)Resources.Load("MenuTextures/texButtonBackHover");
		
		//Music
		if(programController.AudioSource1.clip == null || !programController.AudioSource1.clip.name.Equals(sndMusic.name))
		{
			// The clip is replaced and restarted only when the source has no clip or one with a
			// different name. Re-entering the menu while its music is already set therefore does
			// not restart it.
			programController.AudioSource1.clip = sndMusic;
			programController.AudioSource1.Play();
		}
		
		fTimeOfLastInput = Time.time;
		// Music is assumed to be playing from here on, so the first idle timeout in Update will
		// stop it.
		bMusicIsOn = true;
		
		//Cursor visible
		Screen.showCursor = true;
	}

	public void OnDestroy()
	{
	}

	/// <summary>
	/// A key press resets the timer before the idle check runs, so the music is never stopped in
	/// the same frame a key arrives. For example, with fTIMEAFTERSTOPMUSIC at 60 and the last key
	/// at 10 s, the music stops on the first frame after 70 s.
	/// </summary>
	private void Update ()
	{
		//Get new message from main game controller
		strMessage = programController.MainMenuMessage;
		
		//If any key is pressed:
		if(Input.anyKeyDown)
		{
			//Renew last input time
			fTimeOfLastInput = Time.time;
			
			//If music is off:
			if(!bMusicIsOn)
			{
				//Turn music on
				TurnMusicOn();
			}
		}
		
		//If music is on and last input was too long ago:
		if(bMusicIsOn && Time.time > fTimeOfLastInput + scrSettings.fTIMEAFTERSTOPMUSIC)
		{
			//Turn music off
			TurnMusicOff();
		}
	}

	/// <summary>
	/// Every rect below is in virtual canvas units. For example, with iMENUWIDTH at 1920 and a
	/// screen 960 pixels wide, the x scale is 0.5, so x 840 lands at pixel 420. The pivot at 0,0
	/// keeps the top-left corner fixed.
	/// </summary>
	private void OnGUI()
	{
		//Scale everything to supported resolution
		GUIUtility.ScaleAroundPivot(new Vector2((Screen.width / (float)scrSettings.iMENUWIDTH), (Screen.height / (float)scrSettings.iMENUHEIGHT)), new Vector2(0, 0));
		
		//Draw background
        GUI.DrawTexture(new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT), texBackgroundGame, ScaleMode.ScaleToFit, false);
		// This call uses the default alpha blending, unlike the opaque game background above it,
		// so the menu art overlays that background.
		GUI.DrawTexture(new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT), texBackgroundMenu, ScaleMode.ScaleToFit);
        // The logo is drawn at its own pixel size at a fixed canvas position.
        GUI.DrawTexture(new Rect(30, 910, texLogoVG.width, texLogoVG.height), texLogoVG, ScaleMode.ScaleToFit);
		
		// The two labels are drawn in both branches, so they stay visible behind the popup.
		GUI.Label(new Rect(890, 190, 350, 35), scrSettings.currentLanguage.strMenuMain_TextSinglePlayer, objStyleText);
		GUI.Label(new Rect(620, 350, 350, 35), scrSettings.currentLanguage.strMenuMain_TextMultiPlayer, objStyleText);
		
		//If popup messages are off:
		if(!bShowPopupMessage)
		{
			//Single player button
			if(GUI.Button(new Rect(840, 200, 490, 168), scrSettings.currentLanguage.strMenuMain_SinglePlayer, objStyleButton))
			{
				//Play sound
				programController.AudioSource2.clip = sndMenuButtonPush;
			    // Assigning a clip to the shared second source and calling Play restarts it, which
			    // cuts off any click sound still playing.
			    programController.AudioSource2.Play();
				
				//Single player button has been pressed
				programController.MainMenu_SingleplayerPressed();
			}
			
			// When multiplayer is disabled, neither the create nor the join button is drawn.
			if(programController.MultiplayerEnabled_)
			{
				//Create server button
				if(GUI.Button(new Rect(600, 360, 490, 168), scrSettings.currentLanguage.strMenuMain_MultiPlayerCreate, objStyleButton))
				{
					//Play sound
					programController.AudioSource2.clip = sndMenuButtonPush;
			    	programController.AudioSource2.Play();
					
					//Create server button has been pressed
					programController.MainMenu_CreateServerPressed();
				}
				
				//Join server button
				if(programController.NetworkController_._LANBroadcast._IPOfLastFoundServer.Length > 0)
				{
					// Join is clickable only once the LAN broadcast has stored a non-empty server
					// address.
					if(GUI.Button(new Rect(600, 490, 490, 168), scrSettings.currentLanguage.strMenuMain_MultiPlayerJoin, objStyleButtonGreen))
					{
						//Play sound
						programController.AudioSource2.clip = sndMenuButtonPush;
					    programController.AudioSource2.Play();
						
						//Join server button has been pressed
						programController.MainMenu_JoinServerPressed();
					}
				}
				else
				{
					// With no server address, the same button is drawn in the disabled style and
					// its result is ignored. The layout stays the same but clicks do nothing.
					GUI.Button(new Rect(600, 490, 490, 168), scrSettings.currentLanguage.strMenuMain_MultiPlayerJoin, objStyleButtonGreenDisabled);
				}
			}
			
			//Help button
			if(GUI.Button(new Rect(525, 680, 490, 168), scrSettings.currentLanguage.strMenuMain_Help, objStyleButtonGrey))
			{
				//Play sound
				programController.AudioSource2.clip = sndMenuButtonPush;
			    programController.AudioSource2.Play();
				
				//Help button has been pressed
				programController.MainMenu_HelpPressed();
			}
			
			//Sound effects toggle
			if(GUI.Button(new Rect(1280, 900, 120, 120), "", scrSettings.bSoundeffectsEnabled ? objStyleButtonSoundOn : objStyleButtonSoundOff))
			{
				//Play sound
				programController.AudioSource2.clip = sndMenuButtonSmallPush;
			    // The click sound plays before the controller switches the setting, so it is heard
			    // even when sound effects are being turned off.
			    programController.AudioSource2.Play();
				
				//Sound effects toggle has been pressed
				programController.MainMenu_SwitchSoundeffects();
			}
			
			//Music toggle
			if(GUI.Button(new Rect(1410, 900, 120, 120), "", scrSettings.bMusicEnabled ? objStyleButtonMusicOn : objStyleButtonMusicOff))
			{
				//Play sound
				programController.AudioSource2.clip = sndMenuButtonSmallPush;
			    // The icon follows scrSettings.bMusicEnabled, not the idle flag bMusicIsOn.
			    programController.AudioSource2.Play();
				
				//Music toggle has been pressed
				programController.MainMenu_SwitchMusic();
			}
			
			//Language settings
			if(GUI.Button(new Rect(1550, 890, 100, 60), "", (scrSettings.currentLanguage is scrLanDutch) ? objStyleButtonLanNLOn : objStyleButtonLanNLOff))
			{
				//Check if the language wasn't already set at this language
				if(!(scrSettings.currentLanguage is scrLanDutch))
				{
					//Play sound
					programController.AudioSource2.clip = sndMenuButtonSmallPush;
				    // Pressing the already active language plays no sound and changes nothing. A
				    // switch takes effect for every label on the next OnGUI pass.
				    programController.AudioSource2.Play();
					
					//Set language
					scrSettings.currentLanguage = scrLanDutch.GetInstance();
				}
			}
			
			//Language settings
			if(GUI.Button(new Rect(1550, 955, 100, 60), "", (scrSettings.currentLanguage is scrLanEnglish) ? objStyleButtonLanENOn : objStyleButtonLanENOff))
			{
				//Check if the language wasn't already set at this language
				if(!(scrSettings.currentLanguage is scrLanEnglish))
				{
					//Play sound
					programController.AudioSource2.clip = sndMenuButtonSmallPush;
				    // Same rule as the Dutch button: only a real change to English plays the sound
				    // and swaps the language instance.
				    programController.AudioSource2.Play();
					
					//Set language
					scrSettings.currentLanguage = scrLanEnglish.GetInstance();
				}
			}
		}
		//If popup message is on:
		else
		{
			//Create container window for the popup message
			recPopupWindow = GUI.Window(0, new Rect(525, 300, 610, 360), GUI_PopUpWindow, "", objStylePopup);
		}
	}

	//Function used to create a window container with the required UI elements
	private void GUI_PopUpWindow(int iWindowID)
	{
		//Message text
		GUI.Label(new Rect(60,20,490,200), strPopupMessage, objStylePopupText);
		//Close popup button
		if(GUI.Button(new Rect(240,200,140,90), scrSettings.currentLanguage.strMenu_OK, objStylePopupButton))
		{
			//Play sound
			programController.AudioSource2.clip = sndMenuButtonPush;
		    // Rects in the window callback are relative to the popup, so OK sits at 765,500 on the
		    // canvas (525+240, 300+200). Clearing the flag below brings the buttons back on the
		    // next OnGUI.
		    programController.AudioSource2.Play();
			
			//Clear message
			strPopupMessage = "";
			//Close popup
			bShowPopupMessage = false;
		}
	}

	//Public function to initiate the popup message
	public void ShowPopUpMessage(string popupMessage)
	{
		// There is no queue, so a second call before OK is pressed replaces the message shown.
		strPopupMessage = popupMessage;
		bShowPopupMessage = true;
	}
	
	/// <summary>
	/// Stops the first source but keeps its clip, so TurnMusicOn can play the same music again.
	/// </summary>
	private void TurnMusicOff()
	{
		//Stop music
		programController.AudioSource1.Stop();
		
		//Music is off
		bMusicIsOn = false;
	}
	
	/// <summary>
	/// Called only from Update on a key press. Play on a stopped source starts the clip from its
	/// beginning.
	/// </summary>
	private void TurnMusicOn()
	{
		//Start music
		programController.AudioSource1.Play();
		
		//Music is on
		bMusicIsOn = true;
	}
}
