/*
 * Draws the race results table as an immediate-mode GUI while the game controller requests it and
 * neither the game menu nor the warning menu is open. Start loads the textures, one hovercraft
 * picture per player number, the fonts and the styles once. OnGUI then lays out one row per entry
 * in the game controller's finished-player list, in a fixed menu resolution scaled to the screen.
 * When the race state is AllFinished it offers a return-to-menu button and, in single player or on
 * the host, a play-again button. bPressed hides the buttons after the first click, so only one
 * choice is acted on.
 */
using UnityEngine;

public class scrScoreTableController : MonoBehaviour
{
	private scrProgramController programController;
	private AudioClip sndMenuButtonPush;

	private Texture texBackground;
	private Texture texTitleBar;
	private Texture texBar;
    private Texture[] texPositionNumbers;
    private Texture[] texHovercrafts;
	private GUIStyle objStyleTitle;
	private GUIStyle objStylePlayerInfo;
	private GUIStyle objStyleButtonBack;

	/// <summary>
	/// Set by either button; once true the buttons are no longer drawn for the rest of this
	/// component's life.
	/// </summary>
	bool bPressed;

	// Use this for initialization
	void Start () {
		this.programController = (scrProgramController) this.gameObject.GetComponent(typeof(scrProgramController));
		sndMenuButtonPush = (AudioClip)Resources.Load ("Audio/Sound/sndMenuButtonPush");

		texBackground = (Texture)Resources.Load ("MenuTextures/texScoreTableBack");
		texTitleBar = (Texture)Resources.Load ("MenuTextures/texScoreTableTitleBar");
		texBar = (Texture)Resources.Load ("MenuTextures/texScoreTableBar");
		// Row i draws texPositionNumbers[i], so the finished list must hold at most 8 entries.
		texPositionNumbers = new Texture[8];
		for(int iCounter = 0; iCounter < 8; iCounter++)
		{
			// Resource suffixes run 1 to 8, so row 0 shows texScoreTableNumber1.
			texPositionNumbers[iCounter] = (Texture) Resources.Load("MenuTextures/texScoreTableNumber" + (iCounter +1));
		}
        texHovercrafts = new Texture[8];
        for (int iCounter = 0; iCounter < 8; iCounter++)
        {
            // Indexed by player number rather than row, so each row's picture follows that
            // player's colour; iPlayernumber must be 0 to 7.
            texHovercrafts[iCounter] = (Texture) Resources.Load("MenuTextures/texScoreTableHovercraft" + scrGameController.GetPlayerColor(iCounter));
        }

        objStyleTitle = new GUIStyle();
        objStyleTitle.font = (Font)Resources.Load("Fonts/calibrib90");
        objStyleTitle.alignment = TextAnchor.MiddleCenter;
        objStyleTitle.normal.textColor = new Color(0.48046875f, 0.48046875f, 0.48828125f);

		objStylePlayerInfo = new GUIStyle();
		objStylePlayerInfo.font = (Font)Resources.Load("Fonts/calibrib56");
		objStylePlayerInfo.alignment = TextAnchor.MiddleRight;
		objStylePlayerInfo.normal.textColor = new Color(0.34765625f, 0.34765625f, 0.34765625f);

        objStyleButtonBack = new GUIStyle();
        objStyleButtonBack.font = (Font)Resources.Load("Fonts/calibrib37");
        objStyleButtonBack.alignment = TextAnchor.MiddleCenter;
        objStyleButtonBack.normal.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonBack.normal.background = (Texture2D) Resources.Load ("MenuTextures/texMenuMainButton");
		objStyleButtonBack.active.textColor = new Color(0.39453125f, 0.390625f, 0.390625f);
		objStyleButtonBack.active.background = (Texture2D) Resources.Load ("MenuTextures/texMenuMainButtonHover");

		bPressed = false;
	}
	
	void OnGUI () {
		if (programController.GameController_.ShowScoreTable == true && programController.GameController_.ShowGameMenu == false && programController.GameController_.ShowWarningMenu == false)
		{
			// Maps the fixed menu layout onto the real screen; for example, a screen half as wide
			// as iMENUWIDTH gives an x factor of 0.5, halving every rect below.
			Vector2 vecScaleFactor = new Vector2(Screen.width/(float)scrSettings.iMENUWIDTH, Screen.height/(float)scrSettings.iMENUHEIGHT);
			GUIUtility.ScaleAroundPivot(vecScaleFactor, new Vector2(0, 0));

			Rect rectBackground = new Rect(410, 0, 860, scrSettings.iMENUHEIGHT);
			GUI.DrawTexture(rectBackground, texBackground, ScaleMode.StretchToFill, true);

			Rect rectTitleBar = new Rect(455, 30, 790, 135);
			GUI.DrawTexture(rectTitleBar, texTitleBar, ScaleMode.StretchToFill, true);
			Rect rectTitle = new Rect(455, 30, 790, 135);
            GUI.Label(rectTitle, scrSettings.currentLanguage.strScoreboard_Title, objStyleTitle);

			// Rows appear in list order, so the list order decides the displayed positions.
			for(int iCounter = 0; iCounter < programController.GameController_.listFinishedPlayers.Count; iCounter++)
			{
				scrGameController.struFinishedPlayer objFinished = programController.GameController_.listFinishedPlayers[iCounter];

				// Rows are 93 units apart; for iCounter 1 the bar is at y 295, the number at 298,
				// the picture at 278 and the text at 291. The bars are 100 tall, so adjacent bars
				// overlap by 7.
				Rect rectBar = new Rect(535, 202 + 93 * iCounter, 695, 100);
				GUI.DrawTexture(rectBar, texBar, ScaleMode.StretchToFill, true);
				Rect rectPositionNumber = new Rect(460, 205 + 93 * iCounter, 95, 95);
				GUI.DrawTexture(rectPositionNumber, texPositionNumbers[iCounter], ScaleMode.StretchToFill, true);
				Rect rectHovercraftPicture = new Rect(555, 185 + 93 * iCounter, 155, 125);
                GUI.DrawTexture(rectHovercraftPicture, texHovercrafts[objFinished.iPlayernumber], ScaleMode.StretchToFill, true);

				Rect rectText = new Rect(695, 198 + 93 * iCounter, 490, 100);
				// Name and time share one right-aligned label, separated by a fixed run of spaces.
				GUI.Label(rectText, objFinished.strPlayerName + "      " + objFinished.strTime, objStylePlayerInfo);
			}

			if (bPressed == false && programController.GameController_.CurrentRaceState_ == scrGameController.enuRaceState.AllFinished)
			{
				// True in single player or on the host; only these players get the play-again
				// button.
				bool bButtonExitOnly = (programController.GameController_.RunningMultiplayer == false || Network.peerType == NetworkPeerType.Server);

				Rect rectButtonBack;
				// With two buttons they sit side by side at x 465 and 865; a multiplayer client
				// gets only the back button at x 665.
				if (bButtonExitOnly == true)
				{
					rectButtonBack = new Rect(465, 945, 350, 100);
				}
				else
				{
					rectButtonBack = new Rect(665, 945, 350, 100);
				}
				if (GUI.Button(rectButtonBack, scrSettings.currentLanguage.strScoreboard_ToMenu, objStyleButtonBack) == true)
				{
					// Set before the actions run, so the buttons vanish from the next GUI pass on.
					bPressed = true;
					programController.AudioSource2.clip = sndMenuButtonPush;
					programController.AudioSource2.Play();
					programController.Game_StopRacing();
				}

				if (bButtonExitOnly == true)
				{
					// Placed 400 units right of the back button, with the same size and style.
					Rect rectButtonRestart = new Rect(865, 945, 350, 100);
					if (GUI.Button(rectButtonRestart, scrSettings.currentLanguage.strScoreboard_PlayAgain, objStyleButtonBack) == true)
					{
						bPressed = true;
						programController.AudioSource2.clip = sndMenuButtonPush;
						programController.AudioSource2.Play();

						// Single player restarts locally; the flag passed here is always false
						// inside this branch.
						if (programController.GameController_.RunningMultiplayer == false)
						{
							programController.Game_StopRacing("", true, programController.GameController_.RunningMultiplayer);
						}
						else if (Network.peerType == NetworkPeerType.Server)
						{
							// Needs a NetworkView on this GameObject; RPCMode.All runs
							// RPC_RestartGame on every peer, the host included.
							networkView.RPC("RPC_RestartGame", RPCMode.All);
						}
					}
				}
			}
		}
	}
}
