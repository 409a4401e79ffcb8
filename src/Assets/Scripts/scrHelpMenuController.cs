/*
 * Shows the help screen as a full-screen texture in the current language and leaves help on a key
 * press. Update plays the button sound through the program controller's second audio source, then
 * either advances iCurrentScreenNumber or calls Help_Exit on that controller. OnGUI draws the
 * texture that matches the current screen number.
 */
using UnityEngine;

public class scrHelpMenuController : MonoBehaviour, scrIMenu {

	// CONSTANTS
	private const int iNumberOfScreens = 1;
	
	// CLASS MEMBERS
	private scrProgramController programController;
	
	// RESOURCES
	private AudioClip sndMenuButtonPush;
	private GUIStyle objStyleButtonNext;
	
	// PRIVATE MEMBERS
	private int iCurrentScreenNumber;
	
	void Start() {
		// Initialisatie functie voor dit script
		
		// Koppel de referentie van het ProgramController-script
		programController = (scrProgramController)gameObject.GetComponent(typeof(scrProgramController));

		// Initialiseer alle private members
		iCurrentScreenNumber = 1;
		
		// Laad alle resources
		sndMenuButtonPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuButtonPush");
		objStyleButtonNext = new GUIStyle();
		objStyleButtonNext.font = (Font)Resources.Load("Fonts/calibrib37");
		objStyleButtonNext.alignment = TextAnchor.MiddleCenter;
		objStyleButtonNext.normal.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonNext.normal.background = (Texture2D)Resources.Load("MenuTextures/texButtonBack");
		objStyleButtonNext.active.textColor = new Color(101.0f / 256.0f, 100.0f / 256.0f, 100.0f / 256.0f);
		objStyleButtonNext.active.background = (Texture2D)Resources.Load("MenuTextures/texButtonBackHover");
	}
	
	public void OnDestroy() {
		// Opruimen voordat dit object verwijderd zal worden
	}
	
	public void Program_ExitMenu() {
		// Wordt aangeroepen als dit menu verlaten moet worden
	}

	void Update () {
		// Input.anyKey stays true for every frame a key is held, so this branch runs again on each
		// of those frames.
		if (Input.anyKey) {
			programController.AudioSource2.clip = sndMenuButtonPush;
			programController.AudioSource2.Play();
			if (iCurrentScreenNumber < iNumberOfScreens) {
				iCurrentScreenNumber++;
			} else {
				programController.Help_Exit();
			}
		}
	}

	void OnGUI () {
		// Scales all GUI drawing from the fixed iMENUWIDTH by iMENUHEIGHT layout to the real
		// screen, with the pivot at the top-left; for example, a screen twice as wide as
		// iMENUWIDTH gives an x scale of 2.
		GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / (float)scrSettings.iMENUWIDTH, Screen.height / (float)scrSettings.iMENUHEIGHT), new Vector2(0, 0));

		if (iCurrentScreenNumber == 1) {
			Rect rectMenuBackground = new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT);
			GUI.DrawTexture(rectMenuBackground, scrSettings.currentLanguage.texHelp1, ScaleMode.ScaleToFit);
		} else if (iCurrentScreenNumber == 2) {
			Rect rectMenuBackground = new Rect(0, 0, scrSettings.iMENUWIDTH, scrSettings.iMENUHEIGHT);
			GUI.DrawTexture(rectMenuBackground, scrSettings.currentLanguage.texHelp2, ScaleMode.ScaleToFit);
		}
	}

}
