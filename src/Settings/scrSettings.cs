/*
 * Holds the game's shared settings in one static class. Compile-time constants cover logging, idle
 * timeouts, menu size, hovercraft physics, rockets, audio, networking and race setup, and a few
 * static fields start with defaults that can be reassigned while the game runs. The class has no
 * methods and no instance state, so callers read its members directly. A const value is copied
 * into each caller when that caller is compiled, while a static field is read at run time, so only
 * the static fields reflect changes made during play.
 */
using UnityEngine;

public static class scrSettings
{
    #region Logging constants
    public const bool bLOGINFO = false;
    public const bool bLOGERROR = true;
    public const bool bSHOWDEBUGINFO = false;
    /// <summary>
    /// With no initializer, this holds the default QualityLevel value until some code assigns it.
    /// </summary>
    public static QualityLevel initialQualityLevel;
    #endregion
    #region Other constants
    public const bool bSHOWMOUSE = true;
    public const bool bAUTOABORTGAME = true;
    public const bool bAUTORETURNMENU = true;
    public const float fTIMEAFTERSTOPMUSIC = 45;
    public const float fTIMETOWAITRETURNMENU = 120;
    public const float fTIMETOWAITABORTGAME = 50;
    public const float fTIMETOWAITMESSAGEABORTGAME = 10;
    /// <summary>
    /// This is set during type initialization, so the first access to any static member of
    /// scrSettings obtains the Dutch language instance; reassigning it changes the language for
    /// every later reader.
    /// </summary>
    public static scrILanguage currentLanguage = scrLanDutch.GetInstance();
    /// <summary>
    /// Both level arrays list two entries in the same order, and arrLevelAutoBrakeFactor below also
    /// has two, so keeping all three the same length keeps a level index valid in each.
    /// </summary>
    public static string[] arrLevelNames = { "Race Track", "Goldmine Valley" };
    public static string[] arrLevelSceneNames = { scrProgramController.strLVL_GAMETRACK1, scrProgramController.strLVL_GAMETRACK2 };
    public const int iMENUWIDTH = 1680;
    public const int iMENUHEIGHT = 1050;
    #endregion
    #region HovercraftController constants
    public static scrCameraController.CameraModes initialCameraMode = scrCameraController.CameraModes.ThirdPerson;
    /// <summary>
    /// C# const cannot hold a struct such as Vector3, so this value must be a static field, which
    /// any code can overwrite.
    /// </summary>
    public static Vector3 vecHOVER_CENTEROFMASS = new Vector3(0f, -0.3f, 0f);
    public const bool bHOVER_FORCERESET = true;
    public const bool bHOVER_BALANCESPEED = true;
    public const bool bHOVER_AUTOBRAKE = true;
    public static float[] arrLevelAutoBrakeFactor = { 1f, 1f };
    public const float fHOVER_MAXSPEED = 50f;
    public const float fHOVER_TURBOFACTOR = 30000f;
    public const float fHOVER_TIMETURBOLASTS = 0.7f;
    public const float fHOVER_WHEELHEIGHT = -0.2f;
    public const float fHOVER_WHEELRADIUS = 0.2f;
    public const float fHOVER_WHEELMASS = 1.1f;
    public const float fHOVER_WHEELSUSPDISTANCE = 0.1f;
    public const float fHOVER_WHEELSUSPSPRING = 7000f;
    public const float fHOVER_WHEELSUSPDAMPER = 50f;
    public const float fHOVER_WHEELSUSPTARGET = 0f;
    public const float fHOVER_WHEELFORWARDFRICTION = 0.9f;
    public const float fHOVER_WHEELSIDEWAYFRICTION = 0.04f;
    public const float fHOVER_MOTORFRONTREARRATIO = 1;
    public const float fHOVER_BRAKEFRONTREARRATIO = 0.3f;
    public const float fHOVER_SPEEDFACTOR = 80f;
    public const float fHOVER_REVERSESPEEDFACTOR = 80f;
    public const float fHOVER_BRAKEFACTOR = 100f;
    public const float fHOVER_STEERFACTOR = 30f;
    public const float fHOVER_DOWNFORCEFACTOR = 0;
    public const float fHOVER_FRICTIONDECREASEFACTOR = 0.0005f;
    public const float fHOVER_STEERDAMPER = 0.0305f;
    public const float fHOVER_ANGULARDRAGINCREASEFACTOR = 0.1f;
    public const float fHOVER_SPEEDINCREASEFACTOR = 0.7f;
    public const float fHOVER_SB_FACTOR = 0.1f;
    public const float fHOVER_SB_MAXDISTANCE = 0.12f;
    public const float fHOVER_AB_FACTOR = 11;
    public const float fHOVER_AB_BRAKEFACTOR = 0.09f;
    public const int fHOVER_AB_DIRLINESTARTPOINT = 17;
    public const int fHOVER_AB_DIRLINELENGHT = 3;
    public const int fHOVER_AB_POINTTOCHECK = 10;
    public const float fHOVER_TIMETOWAITAFTERRESET = 0.7f;
    public const float fHOVER_TIMETOWAITTOFORCERESET = 2.5f;
    public const int iHOVER_TCALLOWEDGAP = 20;
    public const int iHOVER_TCRAYCASTLENGTH = 30;
    public const int fCALS_MET = 7;
    public const int fCALS_WEIGHT = 65;
    #endregion
    #region Rocket constants
    public const float fROCKET_LOCKONLINESTARTDISTANCE = 5f;
    public const float fROCKET_LOCKONLINELENGTH = 150f;
    public const float fROCKET_LOCKONMAXDISTANCE = 250f;
    public const float fROCKET_BOOSTPOWER = 50f;
    public const float fROCKET_TIMEBOOSTLAST = 4f;
    #endregion
    #region Soundeffect constants
    public const float fSOUNDEFFECTSVOLUME = 1f;
    public const float fMUSICVOLUME = 0.7f;
    /// <summary>
    /// These two flags are static rather than const, so they can be toggled at run time, unlike the
    /// fixed volumes above.
    /// </summary>
    public static bool bSoundeffectsEnabled = true;
    public static bool bMusicEnabled = true;
    #endregion
    #region Network constants
    public const int iUDPPORTNUMBER = 50015;
    public const int iLISTENPORTNUMBER = 50010;
    public const int iMAXCONNECTIONS = 8;
    /// <summary>
    /// This defaults to the loopback address, and because it is static it can be replaced at run
    /// time.
    /// </summary>
    public static string strLANAnnounceAddress = "127.0.0.1";
    public const float fWAITFORSTARTCLOCK = 5f;
    public const float fSTARTPOS_XDIST = 3.35f;
    public const float fSTARTPOS_ZDIST = 1.3f;
    #endregion
    #region Simulation constants
    /// <summary>
    /// The preferred lap count and power-up flag are static, so a chosen race setup can change them
    /// at run time; they start at three laps with power-ups on.
    /// </summary>
    public static int iPreferredNumberOfLaps= 3;
    public static bool bPreferredPowerUps = true;
    public const float fINTERVALPOSITIONCHECK = 0.2f;
    #endregion
}
