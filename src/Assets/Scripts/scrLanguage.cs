/*
 * Supplies the menu, lobby, scoreboard, in-game and HUD strings, plus two help-screen textures,
 * for one UI language. The abstract base declares each item as a virtual read-only property that
 * yields an empty string or a null texture, and the Dutch and English classes override them with
 * fixed text. Each language class is a lazily created singleton. Its private constructor loads
 * that language's help textures through Resources.Load, and GetInstance creates the object on the
 * first call and returns the same one afterwards. Because every property is virtual, text read
 * through a scrILanguage reference comes from whichever language object stands behind it.
 */
using UnityEngine;

/*
 *  Abstract base of language. Define here all the string variables that are
 *  are being used from this class. If there's no defined value in the subclass,
 *  the value will be "" as defined here.
 */
public abstract class scrILanguage
{
	#region General
	/// <summary>
	/// Every base property has this shape: a virtual getter returning an empty string. A language
	/// class that leaves one out shows blank text instead of failing to compile.
	/// </summary>
	public virtual string strMenu_OK
	{
		get
		{
			return "";
		}	
	}
	public virtual string strMenu_ConnectionLost
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_FailedToConnect
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_TestingConnection
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Yes
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_No
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_YesButton
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_NoButton
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Start
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Back
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Track
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Laps
	{
		get
		{
			return "";	
		}	
	}
	public virtual string strMenu_Powerups
	{
		get
		{
			return "";	
		}	
	}
	#endregion
	#region MenuMain
	public virtual string strMenuMain_SinglePlayer
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuMain_MultiPlayerCreate
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuMain_MultiPlayerJoin
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuMain_TextSinglePlayer
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuMain_TextMultiPlayer
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuMain_Help
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region MenuSingle
	public virtual string strMenuSingle_SinglePlayer
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region MenuLobby
	public virtual string strMenuLobby_MultiPlayer
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuLobby_Waiting
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuLobby_PlayerXWillStart
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuLobby_WaitForPlayers
	{
		get
		{
			return "";	
		}
	}
	public virtual string strMenuLobby_Error
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region MenuHelp
	public virtual string strMenuHelp_Next
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region Scoreboard
	public virtual string strScoreboard_Title
	{
		get
		{
			return "";	
		}
	}
	public virtual string strScoreboard_ToMenu
	{
		get
		{
			return "";	
		}
	}
	public virtual string strScoreboard_PlayAgain
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region Game
	public virtual string strGame_NamePlayer
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_StillPlaying
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_AbortingP1 //in x seconds
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_AbortingP2 //in x seconds
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_Continue
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_ToMenu
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_ServerWarningTitle
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_ServerWarningMessage
	{
		get
		{
			return "";	
		}
	}
	public virtual string strGame_Go
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region HUD
	public virtual string strHUD_Time
	{
		get
		{
			return "";	
		}
	}
	public virtual string strHUD_Lap
	{
		get
		{
			return "";	
		}
	}
	public virtual string strHUD_Kcal
	{
		get
		{
			return "";	
		}
	}
	public virtual string strHUD_VGText
	{
		get
		{
			return "";	
		}
	}
	#endregion
	#region Onscreen images
	/// <summary>
	/// Unlike the strings, the base help textures default to null. Reading them through a language
	/// that does not override them gives no texture.
	/// </summary>
	public virtual Texture texHelp1
	{
		get
		{
			return null;	
		}
	}
	public virtual Texture texHelp2
	{
		get
		{
			return null;	
		}
	}
	#endregion
}

/*
 *  Dutch language.
 */
public class scrLanDutch : scrILanguage
{	
	/// <summary>
	/// Help-screen textures are loaded once in the constructor and returned by texHelp1 and
	/// texHelp2. Each holds whatever Resources.Load returned, which is null when nothing is found
	/// at the path.
	/// </summary>
	private Texture texHelpBack1;
	private Texture texHelpBack2;
	
	/// <summary>
	/// Stays null until the first GetInstance call, so the textures are not loaded before then.
	/// </summary>
	private static scrLanDutch myInstance = null;
	
	/// <summary>
	/// Being private, the constructor can only be reached through GetInstance, which keeps a single
	/// copy of the loaded textures. The Texture2D cast throws if the asset at a path exists but is
	/// not a Texture2D.
	/// </summary>
	private scrLanDutch()
	{
		texHelpBack1 = (Texture2D)Resources.Load("MenuTextures/texHelpBack1NL");
		texHelpBack2 = (Texture2D)Resources.Load("MenuTextures/texHelpBack2NL");
	}
	
	#region General
	public override string strMenu_OK
	{
		get
		{
			return "OKE";
		}	
	}
	public override string strMenu_ConnectionLost
	{
		get
		{
			return "De verbinding met de andere spelers is verloren gegaan";	
		}	
	}
	public override string strMenu_FailedToConnect
	{
		get
		{
			return "Verbinding maken mislukt";	
		}	
	}
	public override string strMenu_TestingConnection
	{
		get
		{
			return "Verbinding testen...";	
		}	
	}
	public override string strMenu_Yes
	{
		get
		{
			return "Ja";	
		}	
	}
	public override string strMenu_No
	{
		get
		{
			return "Nee";	
		}	
	}
	/// <summary>
	/// The Button variants are all-capitals forms of strMenu_Yes and strMenu_No. As separate
	/// properties, button captions and running text can be changed independently.
	/// </summary>
	public override string strMenu_YesButton
	{
		get
		{
			return "JA";	
		}	
	}
	public override string strMenu_NoButton
	{
		get
		{
			return "NEE";	
		}	
	}
	public override string strMenu_Start
	{
		get
		{
			return "START";	
		}	
	}
	public override string strMenu_Back
	{
		get
		{
			return "TERUG";	
		}	
	}
	public override string strMenu_Track
	{
		get
		{
			return "Welke baan?";	
		}	
	}
	public override string strMenu_Laps
	{
		get
		{
			return "Hoeveel rondes?";	
		}	
	}
	public override string strMenu_Powerups
	{
		get
		{
			return "Met power-ups?";	
		}	
	}
	#endregion
	#region MenuMain
	/// <summary>
	/// The single-player and multiplayer-create entries carry the same text, but each property can
	/// be changed alone.
	/// </summary>
	public override string strMenuMain_SinglePlayer
	{
		get
		{
			return "Nieuw spel";	
		}
	}
	public override string strMenuMain_MultiPlayerCreate
	{
		get
		{
			return "Nieuw spel";	
		}
	}
	public override string strMenuMain_MultiPlayerJoin
	{
		get
		{
			return "Doe mee";	
		}
	}
	public override string strMenuMain_TextSinglePlayer
	{
		get
		{
			return "ALLEEN SPELEN";	
		}
	}
	public override string strMenuMain_TextMultiPlayer
	{
		get
		{
			return "SAMEN SPELEN";	
		}
	}
	public override string strMenuMain_Help
	{
		get
		{
			return "Uitleg";	
		}
	}
	#endregion
	#region MenuSingle
	public override string strMenuSingle_SinglePlayer
	{
		get
		{
			return "Speel alleen";	
		}
	}
	#endregion
	#region MenuLobby
	public override string strMenuLobby_MultiPlayer
	{
		get
		{
			return "Speel samen";	
		}
	}
	public override string strMenuLobby_Waiting
	{
		get
		{
			return "Even wachten...";	
		}
	}
	/// <summary>
	/// Begins with a space and has no subject, so text joined in front of it stays separated from
	/// the verb.
	/// </summary>
	public override string strMenuLobby_PlayerXWillStart
	{
		get
		{
			return " moet het spel starten";	
		}
	}
	public override string strMenuLobby_WaitForPlayers
	{
		get
		{
			return "Wachten op andere spelers...";	
		}
	}
	public override string strMenuLobby_Error
	{
		get
		{
			return "Samen spelen niet mogelijk";	
		}
	}
	#endregion
	#region MenuHelp
	public override string strMenuHelp_Next
	{
		get
		{
			return "VERDER";	
		}
	}
	#endregion
	#region Scoreboard
	public override string strScoreboard_Title
	{
		get
		{
			return "UITSLAG";	
		}
	}
	public override string strScoreboard_ToMenu
	{
		get
		{
			return "NAAR MENU";	
		}
	}
	public override string strScoreboard_PlayAgain
	{
		get
		{
			return "SPEEL OPNIEUW";	
		}
	}
	#endregion
	#region Game
	/// <summary>
	/// The trailing space keeps text appended after it separate.
	/// </summary>
	public override string strGame_NamePlayer
	{
		get
		{
			return "Speler ";	
		}
	}
	public override string strGame_StillPlaying
	{
		get
		{
			return "Speel je nog?";	
		}
	}
	/// <summary>
	/// Neither half carries a space at its joining end, so any value placed between them needs its
	/// own spacing.
	/// </summary>
	public override string strGame_AbortingP1 //in x seconds
	{
		get
		{
			return "spel wordt afgebroken in";	
		}
	}
	public override string strGame_AbortingP2 //in x seconds
	{
		get
		{
			return "seconden";	
		}
	}
	public override string strGame_Continue
	{
		get
		{
			return "DOORGAAN";	
		}
	}
	public override string strGame_ToMenu
	{
		get
		{
			return "NAAR MENU";	
		}
	}
	public override string strGame_ServerWarningTitle
	{
		get
		{
			return "WAARSCHUWING";	
		}
	}
	/// <summary>
	/// Three literals are joined with +. The first two sentences run together on one line, and the
	/// \n puts the closing question on its own line.
	/// </summary>
	public override string strGame_ServerWarningMessage
	{
		get
		{
			return "Jij bent de starter van deze race. " +
			       "Als je de race stopt zal deze ook bij de andere spelers ophouden.\n" +
			       "Weet je zeker dat je naar het menu wilt terugkeren?";	
		}
	}
	/// <summary>
	/// Identical in both languages but still overridden, since the base would return an empty
	/// string.
	/// </summary>
	public override string strGame_Go
	{
		get
		{
			return "GO!";	
		}
	}
	#endregion
	#region HUD
	public override string strHUD_Time
	{
		get
		{
			return "Tijd";	
		}
	}
	public override string strHUD_Lap
	{
		get
		{
			return "Ronde";	
		}
	}
	public override string strHUD_Kcal
	{
		get
		{
			return "Kcals";	
		}
	}
	/// <summary>
	/// Holds a \n, so it renders as two lines wherever the text control honours line breaks.
	/// </summary>
	public override string strHUD_VGText
	{
		get
		{
			return "games spelen & fit worden\nwww.fitnessplay.example";	
		}
	}
	#endregion
	#region Onscreen images
	/// <summary>
	/// Returns the field filled by the constructor, so repeated reads give the same texture object
	/// without reloading.
	/// </summary>
	public override Texture texHelp1
	{
		get
		{
			return texHelpBack1;
		}
	}
	public override Texture texHelp2
	{
		get
		{
			return texHelpBack2;
		}
	}
	#endregion
	/// <summary>
	/// Creates the Dutch object on the first call and returns that same object on every later call.
	/// The constructor, and with it the texture loading, therefore runs at most once.
	/// </summary>
	public static scrLanDutch GetInstance()
	{
		if(myInstance == null)
		{
			myInstance = new scrLanDutch();	
		}
		return myInstance;
	}
}

/*
 *  English language.
 */
public class scrLanEnglish : scrILanguage
{	
	/// <summary>
	/// These fields have the same roles as in the Dutch class but are filled from the EN-suffixed
	/// asset paths.
	/// </summary>
	private Texture texHelpBack1;
	private Texture texHelpBack2;
	
	private static scrLanEnglish myInstance = null;
	
	/// <summary>
	/// Mirrors the Dutch constructor. The two classes load different asset paths and so hold
	/// separate texture objects.
	/// </summary>
	private scrLanEnglish()
	{
		texHelpBack1 = (Texture2D)Resources.Load("MenuTextures/texHelpBack1EN");
		texHelpBack2 = (Texture2D)Resources.Load("MenuTextures/texHelpBack2EN");
	}
	
	#region General
	public override string strMenu_OK
	{
		get
		{
			return "OK";
		}	
	}
	public override string strMenu_ConnectionLost
	{
		get
		{
			return "Lost connection with other players";	
		}	
	}
	public override string strMenu_FailedToConnect
	{
		get
		{
			return "Connecting failed";	
		}	
	}
	public override string strMenu_TestingConnection
	{
		get
		{
			return "Testing connection...";	
		}	
	}
	public override string strMenu_Yes
	{
		get
		{
			return "Yes";	
		}	
	}
	public override string strMenu_No
	{
		get
		{
			return "No";	
		}	
	}
	public override string strMenu_YesButton
	{
		get
		{
			return "YES";	
		}	
	}
	public override string strMenu_NoButton
	{
		get
		{
			return "NO";	
		}	
	}
	public override string strMenu_Start
	{
		get
		{
			return "START";	
		}	
	}
	public override string strMenu_Back
	{
		get
		{
			return "BACK";	
		}	
	}
	public override string strMenu_Track
	{
		get
		{
			return "Which track?";	
		}	
	}
	public override string strMenu_Laps
	{
		get
		{
			return "How many laps?";	
		}	
	}
	public override string strMenu_Powerups
	{
		get
		{
			return "With power-ups?";	
		}	
	}
	#endregion
	#region MenuMain
	public override string strMenuMain_SinglePlayer
	{
		get
		{
			return "New Game";	
		}
	}
	public override string strMenuMain_MultiPlayerCreate
	{
		get
		{
			return "New Game";	
		}
	}
	public override string strMenuMain_MultiPlayerJoin
	{
		get
		{
			return "Join";	
		}
	}
	public override string strMenuMain_TextSinglePlayer
	{
		get
		{
			return "PLAY ALONE";	
		}
	}
	public override string strMenuMain_TextMultiPlayer
	{
		get
		{
			return "PLAY TOGETHER";	
		}
	}
	public override string strMenuMain_Help
	{
		get
		{
			return "Instructions";	
		}
	}
	#endregion
	#region MenuSingle
	public override string strMenuSingle_SinglePlayer
	{
		get
		{
			return "Single-player";	
		}
	}
	#endregion
	#region MenuLobby
	public override string strMenuLobby_MultiPlayer
	{
		get
		{
			return "Multi-player";	
		}
	}
	public override string strMenuLobby_Waiting
	{
		get
		{
			return "Please wait...";	
		}
	}
	public override string strMenuLobby_PlayerXWillStart
	{
		get
		{
			// Keeps the leading space of the Dutch version, so text joined in front of it is
			// spaced the same way in either language.
			return " has to start the game";	
		}
	}
	public override string strMenuLobby_WaitForPlayers
	{
		get
		{
			return "Waiting for other players...";	
		}
	}
	public override string strMenuLobby_Error
	{
		get
		{
			return "Multi-player not possible";	
		}
	}
	#endregion
	#region MenuHelp
	public override string strMenuHelp_Next
	{
		get
		{
			return "NEXT";	
		}
	}
	#endregion
	#region Scoreboard
	public override string strScoreboard_Title
	{
		get
		{
			return "RESULTS";	
		}
	}
	public override string strScoreboard_ToMenu
	{
		get
		{
			return "TO MENU";	
		}
	}
	public override string strScoreboard_PlayAgain
	{
		get
		{
			return "PLAY AGAIN";	
		}
	}
	#endregion
	#region Game
	public override string strGame_NamePlayer
	{
		get
		{
			return "Player ";	
		}
	}
	public override string strGame_StillPlaying
	{
		get
		{
			return "Still playing?";	
		}
	}
	public override string strGame_AbortingP1 //in x seconds
	{
		get
		{
			return "game will be aborted in";	
		}
	}
	public override string strGame_AbortingP2 //in x seconds
	{
		get
		{
			return "seconds";	
		}
	}
	public override string strGame_Continue
	{
		get
		{
			return "CONTINUE";	
		}
	}
	public override string strGame_ToMenu
	{
		get
		{
			return "TO MENU";	
		}
	}
	public override string strGame_ServerWarningTitle
	{
		get
		{
			return "WARNING";	
		}
	}
	public override string strGame_ServerWarningMessage
	{
		get
		{
			// Same layout as the Dutch message: two sentences on one line, then the question after
			// the \n.
			return "You are the starter of this race. " +
			       "When you stop the race, it will stop for the other players as well.\n" +
			       "Are you sure you want to return to the menu?";	
		}
	}
	public override string strGame_Go
	{
		get
		{
			return "GO!";	
		}
	}
	#endregion
	#region HUD
	public override string strHUD_Time
	{
		get
		{
			return "Time";	
		}
	}
	public override string strHUD_Lap
	{
		get
		{
			return "Lap";	
		}
	}
	public override string strHUD_Kcal
	{
		get
		{
			return "Kcals";	
		}
	}
	public override string strHUD_VGText
	{
		get
		{
			return "play games & get in shape\nwww.fitnessplay.example";	
		}
	}
	#endregion
	#region Onscreen images
	public override Texture texHelp1
	{
		get
		{
			return texHelpBack1;
		}
	}
	public override Texture texHelp2
	{
		get
		{
			return texHelpBack2;
		}
	}
	#endregion
	/// <summary>
	/// Independent of the Dutch singleton. Each class keeps its own static instance, so both can
	/// exist at once, and each loads its textures only on its own first call.
	/// </summary>
	public static scrLanEnglish GetInstance()
	{
		if(myInstance == null)
		{
			myInstance = new scrLanEnglish();	
		}
		return myInstance;
	}
}
