/*
 * Single-player setup menu that lets the player pick a track, lap count and power-ups and hands
 * the choice to scrProgramController. Start loads the assets, adds three scrMenuSettingBar
 * components to this GameObject and starts the menu music on AudioSource1. OnGUI redraws the menu
 * every GUI pass, showing the preview for the track bar's current choice. Program_ExitMenu
 * destroys the setting bars and OnDestroy stops the music, so everything Start added is removed
 * when the menu goes away.
 */
using UnityEngine;

public class scrSingleMenuController : MonoBehaviour, scrIMenu
{
	private AudioClip sndMusic;
	private AudioClip sndMenuButtonPush;
    private scrProgramController programController;

	private Texture       texBackground;
	private Texture       texTitleBar;
	/// <summary>
	/// Indexed by the track bar's currentChoice, as is arrLevelSceneNames, so both must be at least
	/// as long as arrLevelNames.
	/// </summary>
	private Texture[]     arrTexLevels;
    private GUIStyle objStyleTitle;
    private GUIStyle objStyleButtonBack;
    private GUIStyle objStyleButtonStart;
	private scrMenuSettingBar objSettingbarTrack;
	private scrMenuSettingBar objSettingbarLapcount;
	private scrMenuSettingBar objSettingbarPowerups;

	// Use this for initialization
	void Start () {
        this.programController = (scrProgramController)this.gameObject.GetComponent(typeof(scrProgramController));
		sndMusic = (AudioClip)Resources.Load ("Audio/Music/sndSingleOrLobby");
		sndMenuButtonPush = (AudioClip)Resources.Load ("Audio/Sound/sndMenuButtonPush");

        texBackground = (Texture)Resources.Load("MenuTextures/texMenuSingleBack");
		texTitleBar = (Texture)Resources.Load ("MenuTextures/texTitleBar");
		arrTexLevels = new Texture[2];
		// Loads texLevel1 and texLevel2; only two previews exist, so arrLevelNames must have at
		// most two entries.
		for(int iCounter = 0; iCounter < 2; iCounter++)
		{
			arrTexLevels[iCounter] = (Texture)Resources.Load ("MenuTextures/texLevel" + (iCounter+1));
		}

        objStyleTitle = new GUIStyle();
        objStyleTitle.font = (Font)Resources.Load("Fonts/calibrib90");
        objStyleTitle.alignment = TextAnchor.MiddleCenter;
        objStyleTitle.normal.textColor = new Color(0.48046875f, 0.48046875f, 0.48828125f);

        objStyleButtonBack = new GUIStyle();
        objStyleButtonBack.font = (Font)Resources.Load("Fonts/calibrib37");
        objStyleButtonBack.alignment = TextAnchor.MiddleCenter;
        objStyleButtonBack.normal.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonBack.normal.background = (Texture2D) Resources.Load ("MenuTextures/texButtonBack");
		objStyleButtonBack.active.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonBack.active.background = (Texture2D) Resources.Load ("MenuTextures/texButtonBackHover");

        objStyleButtonStart = new GUIStyle();
        objStyleButtonStart.font = (Font)Resources.Load("Fonts/calibrib58");
        objStyleButtonStart.alignment = TextAnchor.MiddleCenter;
        objStyleButtonStart.normal.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonStart.normal.background = (Texture2D) Resources.Load ("MenuTextures/texMenuMainButton");
		objStyleButtonStart.active.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonStart.active.background = (Texture2D) Resources.Load ("MenuTextures/texMenuMainButtonHover");

		// Each bar is a separate component on this GameObject, so Program_ExitMenu must destroy it
		// explicitly.
		objSettingbarTrack = (scrMenuSettingBar) this.gameObject.AddComponent(typeof(scrMenuSettingBar));
		// The integer overload excludes its maximum, so the starting track is a random index from
		// 0 to arrLevelNames.Length - 1.
		objSettingbarTrack.Initialize(new Vector2(895, 220), scrSettings.currentLanguage.strMenu_Track, scrSettings.arrLevelNames,
		                              Random.RandomRange(0, scrSettings.arrLevelNames.Length), programController.AudioSource2);

		objSettingbarLapcount = (scrMenuSettingBar) this.gameObject.AddComponent(typeof(scrMenuSettingBar));
		// Numeric overload given 1, 99 and 3; its currentChoice is passed straight through as the
		// lap count on Start.
		objSettingbarLapcount.Initialize(new Vector2(895, 320), scrSettings.currentLanguage.strMenu_Laps,
										1, 99, 3, programController.AudioSource2);

		objSettingbarPowerups = (scrMenuSettingBar) this.gameObject.AddComponent(typeof(scrMenuSettingBar));
		// Yes is index 0 and No is index 1, with Yes preselected; Start passes currentChoice == 0,
		// so Yes enables power-ups.
		objSettingbarPowerups.Initialize(new Vector2(895, 420), scrSettings.currentLanguage.strMenu_Powerups,
										 new string[] {scrSettings.currentLanguage.strMenu_Yes, scrSettings.currentLanguage.strMenu_No}, 0, programController.AudioSource2);

		// AudioSource1 carries the music and AudioSource2 the button clicks, so a click does not
		// cut off the music.
		programController.AudioSource1.clip = sndMusic;
		programController.AudioSource1.Play();

		// The splash screens hide the cursor, so the menu turns it back on.
		Screen.showCursor = true;
	}

    public void OnDestroy()
    {
		// Stops the music started in Start when the menu object is destroyed.
		programController.AudioSource1.Stop();
    }
	
	void OnGUI () {
		Vector2 vecScaleFactor = new Vector2(Screen.width/(float)scrSettings.iMENUWIDTH, Screen.height/(float)scrSettings.iMENUHEIGHT);
		GUIUtility.ScaleAroundPivot(vecScaleFactor, new Vector2(0, 0));

		Rect rectImageTrack = new Rect(0, 0, 850, 850);
		// Drawn before the background texture, so the background is painted over the preview where
		// it is opaque.
		GUI.DrawTexture(rectImageTrack, arrTexLevels[objSettingbarTrack.currentChoice], ScaleMode.ScaleToFit, true);

		Rect rectBackground = new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT);
		GUI.DrawTexture(rectBackground, texBackground, ScaleMode.ScaleToFit, true);

		Rect rectTitleBar = new Rect(850, 25, 800, 140);
		GUI.DrawTexture(rectTitleBar, texTitleBar, ScaleMode.ScaleToFit, true);
		Rect rectTitle = new Rect(850, 20, 800, 140);
        GUI.Label(rectTitle, scrSettings.currentLanguage.strMenuSingle_SinglePlayer, objStyleTitle);

		// Every button plays the click on AudioSource2 before calling into scrProgramController.
		Rect rectButtonBack = new Rect(55, 905, 159, 105);
        if (GUI.Button(rectButtonBack, scrSettings.currentLanguage.strMenu_Back, objStyleButtonBack)  == true)
        {
			programController.AudioSource2.clip = sndMenuButtonPush;
			programController.AudioSource2.Play();
			programController.Single_BackPressed();
		}

		Rect rectButtonStart = new Rect(855, 520, 490, 135);
		if (GUI.Button(rectButtonStart, scrSettings.currentLanguage.strMenu_Start, objStyleButtonStart)  == true)
		{
			programController.AudioSource2.clip = sndMenuButtonPush;
			programController.AudioSource2.Play();
			// The scene name comes from the same index as the preview, so the track shown is the
			// track loaded.
			programController.Single_StartPressed(scrSettings.arrLevelSceneNames[objSettingbarTrack.currentChoice],
												  objSettingbarLapcount.currentChoice,
			                                      objSettingbarPowerups.currentChoice == 0);
		}
	}
	
	/// <summary>
	/// Called through scrIMenu when the program leaves this menu; it removes the three bars added
	/// in Start.
	/// </summary>
	public void Program_ExitMenu()
    {
		Destroy(this.objSettingbarTrack);
		Destroy(this.objSettingbarLapcount);
		Destroy(this.objSettingbarPowerups);
    }
}
