/*
 * Draws the player's race HUD: a panel with time, lap and burned calories, a centered message, a
 * position badge and the held powerup. Start loads fonts and textures once from Resources and
 * reads the lap clock from the game controller. OnGUI draws only while a player hovercraft
 * controller exists, and it scales every rectangle from a fixed menu resolution to the screen.
 */
using UnityEngine;

public class scrHUDController : MonoBehaviour
{
    private scrLapTimeClock objLapTimeClock;
    private scrGameController objGameController;

    private Rect recMainGUI;
    private Texture texBackground;
    private GUIStyle objStyleTitles;
    private GUIStyle objStyleValues;
    private GUIStyle objStyleValuesBig;
    private GUIStyle objStyleTime;
    private GUIStyle objStyleTimeMs;
    private GUIStyle objStyleVGText;
    private Texture[] arrPositionTextures;
    private Texture[] arrPowerupTextures;

    void Start()
    {
        // Controllers
        objGameController = ((scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController))).GameController_;
        // Read only once here, so the clock object must already exist when this Start runs.
        objLapTimeClock = objGameController.LaptimeClock_;

        // Textures
        recMainGUI = new Rect(20, 820, 480, 210);
        texBackground = (Texture)Resources.Load("HUDTextures/texHUDBackground");
        // Indices 0 to 7 hold the badges for positions 1 to 8.
        arrPositionTextures = new Texture[8];
        for (int iPosition = 0; iPosition < 8; iPosition++)
        {
            arrPositionTextures[iPosition] = (Texture)Resources.Load("HUDTextures/texHUDPosition" + (iPosition + 1));
        }
        arrPowerupTextures = new Texture[4];
        for (int iPowerup = 0; iPowerup < 4; iPowerup++)
        {
            // Each texture name comes from the powerup for index 0 to 3, so CurrentPowerUpInt must
            // stay in that range.
            arrPowerupTextures[iPowerup] = (Texture)Resources.Load("HUDTextures/texHUDPowerup" + scrPowerupController.FromIntToPowerup(iPowerup));
        }

        // Styles: titles and small values, big values and the time
        objStyleTitles = new GUIStyle();
        objStyleTitles.font = (Font)Resources.Load("Fonts/calibrib37");
        objStyleTitles.alignment = TextAnchor.UpperLeft;
        objStyleTitles.normal.textColor = Color.white;
        // These assignments share one GUIStyle object rather than copying it, so changing the font
        // of one changes titles, values and milliseconds alike.
        objStyleValues = objStyleTitles;
        objStyleTimeMs = objStyleTitles;

        objStyleTime = new GUIStyle();
        objStyleTime.font = (Font)Resources.Load("Fonts/calibrib58");
        objStyleTime.alignment = TextAnchor.UpperLeft;
        objStyleTime.normal.textColor = Color.white;
        // Same sharing: the big values use the time style object itself.
        objStyleValuesBig = objStyleTime;

        objStyleVGText = new GUIStyle();
        objStyleVGText.font = (Font)Resources.Load("Fonts/calibrib30");
        objStyleVGText.alignment = TextAnchor.MiddleCenter;
        objStyleVGText.normal.textColor = Color.white;
    }

    void OnGUI()
    {
        if (objGameController.PlayerHovercraftController != null)
        {
            // The rectangles below are in menu units; on a screen twice the menu width, every x
            // and width doubles.
            Vector2 vecScaleFactor = new Vector2(Screen.width / (float)scrSettings.iMENUWIDTH, Screen.height / (float)scrSettings.iMENUHEIGHT);
            // Pivot at the top-left corner, so scaled rectangles keep their offsets from that
            // corner.
            GUIUtility.ScaleAroundPivot(vecScaleFactor, new Vector2(0, 0));

            GUI.DrawTexture(recMainGUI, texBackground, ScaleMode.StretchToFill, true);
            Rect recText = new Rect(recMainGUI.x + 30, recMainGUI.y + 30, recMainGUI.width - 100,
                                           recMainGUI.height - 60);
            GUI.Label(recText, scrSettings.currentLanguage.strHUD_Time
                                    + "\n" + scrSettings.currentLanguage.strHUD_Lap
                                    + "\n" + scrSettings.currentLanguage.strHUD_Kcal, objStyleTitles);

            // TIME
            Rect recTime = new Rect(recMainGUI.x + 215, recMainGUI.y + 13, 300, 50);
            GUI.Label(recTime, objLapTimeClock.getMinutesAndSecondsAsString(), objStyleTime);
            Rect recTimeMs = new Rect(recMainGUI.x + 355, recMainGUI.y + 7, 100, 50);
            GUI.Label(recTimeMs, objLapTimeClock.getMilliSecondsAsString(), objStyleTimeMs);

            // LAP
            Rect recLap = new Rect(recMainGUI.x + 215, recMainGUI.y + 77, 300, 50);
            // Two leading spaces right-align single digits, and Mathf.Max shows lap 0 as 1.
            GUI.Label(recLap, ((objGameController.PlayerHovercraftController.CurrentLap_ < 10) ? "  " : "") + Mathf.Max(objGameController.PlayerHovercraftController.CurrentLap_, 1), objStyleValuesBig);
            Rect recLapOutOf = new Rect(recMainGUI.x + 295, recMainGUI.y + 80, 300, 50);
            GUI.Label(recLapOutOf, "/ " + objGameController.NumberOfLaps, objStyleValues);

            // KCAL
            Rect recKcal = new Rect(recMainGUI.x + 215, recMainGUI.y + 135, 300, 50);
            // Four integer digits and one decimal, so 12.34 shows as 0012.3.
            GUI.Label(recKcal, objGameController.BurnedCalories.ToString("0000.0"), objStyleTime);

            Rect recVGText = new Rect(590, 50, 500, 100);
            GUI.Label(recVGText, scrSettings.currentLanguage.strHUD_VGText, objStyleVGText);

            // Show Position
            Rect recPosition = new Rect(1430, 780, 230, 230);
            // Position is 1-based, so it must be 1 to 8 or the index falls outside the array.
            GUI.DrawTexture(recPosition, arrPositionTextures[objGameController.Position - 1], ScaleMode.StretchToFill);

            // Show Powerup
            if(objGameController.PlayerHovercraftController.PowerUpController_ != null)
            {
                Rect recPowerUp = new Rect(40, 40, 190, 190);
                GUI.DrawTexture(recPowerUp, arrPowerupTextures[objGameController.PlayerHovercraftController.PowerUpController_.CurrentPowerUpInt], ScaleMode.StretchToFill);
            }
        }
    }
}
