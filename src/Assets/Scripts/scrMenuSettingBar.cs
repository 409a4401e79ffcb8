using UnityEngine;

/// <summary>
/// Menu widget for one setting: a title, a bar showing the current value, and left and right arrows
/// that step through the values and wrap around. Call one of the public Initialize overloads before
/// it is drawn.
/// </summary>
public class scrMenuSettingBar : MonoBehaviour
{
	//Textures
	private Texture texBar;
	
	//Styles
	private GUIStyle
		objStyleArrowLeft,
		objStyleArrowRight,
		objStyleTitle,
		objStyleBar,
		objStyleBarDisabled;
	
	//States
	public enum enuSettingBarState
	{
		Invisible,
		Disabled,
		Enabled
	}
		
	//Types
	private enum enuTypeSettingBar
	{
		Text,
		Numeric
	}
	
	//Audio
	private AudioSource objAudioSource;
	/// <summary>
	/// Assigned to the shared AudioSource passed to Initialize on each arrow press, which replaces
	/// whatever clip that source held.
	/// </summary>
	private AudioClip sndMenuSelectbarPush;
	
	//Vars
	private Vector2 vecPosition;
	private enuTypeSettingBar type;
	public enuSettingBarState currentState = enuSettingBarState.Enabled;
	private string strTitle;
	private string[] arrTextOptions;
	
	private int iLowerBound;
	private int iUpperBound;
	/// <summary>
	/// Holds the value itself in Numeric mode, but an index into arrTextOptions in Text mode.
	/// </summary>
	private int iCurrentChoice;
	
	//Public property for reading current choice as an integer
	public int currentChoice
	{
		get { return iCurrentChoice; }
	}
	
	//Public property for reading current choice as a string
	public string currentTextChoice
	{
		// Returns "" when there are no options or the index is past the end, so callers never get
		// null.
		get 
		{ 
			//If current choice lies within the array:
			if(arrTextOptions != null && arrTextOptions.Length > iCurrentChoice)
			{
				//Return current choice as a string
				return arrTextOptions[iCurrentChoice];
			}
			else
			{
				return "";
			}
		}
	}
	
	private void Start ()
	{
		//Loading textures
		texBar = (Texture)Resources.Load("MenuTextures/texSettingBar");
		
		//Loading styles
		objStyleArrowLeft = new GUIStyle();
		objStyleArrowLeft.normal.background = ((Texture2D)Resources.Load("MenuTextures/texSettingArrowL"));
		objStyleArrowLeft.active.background = ((Texture2D)Resources.Load("MenuTextures/texSettingArrowHoverL"));
		
		objStyleArrowRight = new GUIStyle();
		objStyleArrowRight.normal.background = ((Texture2D)Resources.Load("MenuTextures/texSettingArrow"));
		objStyleArrowRight.active.background = ((Texture2D)Resources.Load("MenuTextures/texSettingArrowHover"));
		
		objStyleTitle = new GUIStyle();
		objStyleTitle.alignment = TextAnchor.MiddleCenter;
		// The channels are divided by 256, so 138 gives about 0.539.
		objStyleTitle.normal.textColor = new Color(138f/256f, 140f/256f, 141f/256f);
		objStyleTitle.font = (Font)Resources.Load("Fonts/calibrib30");
		
		objStyleBar = new GUIStyle();
		objStyleBar.alignment = TextAnchor.MiddleCenter;
		objStyleBar.normal.textColor = new Color (90f/256f, 91f/256f, 92f/256f);
		objStyleBar.font = (Font)Resources.Load("Fonts/calibrib37");
		
		objStyleBarDisabled = new GUIStyle();
		objStyleBarDisabled.alignment = TextAnchor.MiddleCenter;
		objStyleBarDisabled.normal.textColor = new Color (138f/256f, 140f/256f, 141f/256f);
		objStyleBarDisabled.font = (Font)Resources.Load("Fonts/calibrib37");
		
		//Loading audio
		sndMenuSelectbarPush = (AudioClip)Resources.Load("Audio/Sound/sndMenuSelectbarPush");
	}

	/// <summary>
	//	Initialize with strings
	/// </summary>
	public void Initialize(Vector2 vecPosition, string strTitle, string[] arrTextOptions, int iInitialOption, AudioSource audioSourceToUse)
	{
		//This type is meant for strings
		type = enuTypeSettingBar.Text;
		// The type and options must be stored before the shared Initialize runs, because its range
		// check reads them.
		this.arrTextOptions = arrTextOptions;
		//Further initialize elements shared for both versions
		Initialize(vecPosition, strTitle, iInitialOption, audioSourceToUse);
	}
	
	/// <summary>
	//	Initialize with integers
	/// </summary>
	public void Initialize(Vector2 vecPosition, string strTitle, int iLowerBound, int iUpperBound, int iInitialOption, AudioSource audioSourceToUse)
	{
		//This type is meant for numbers
		type = enuTypeSettingBar.Numeric;
		// The bounds are inclusive and must be set before the shared Initialize, which validates
		// the initial option against them.
		this.iLowerBound = iLowerBound;
		this.iUpperBound = iUpperBound;
		//Further initialize elements shared for both versions
		Initialize(vecPosition, strTitle, iInitialOption, audioSourceToUse);
	}
	
	//Initialize elements
	private void Initialize(Vector2 vecPosition, string strTitle, int iInitialOption, AudioSource audioSourceToUse)
	{
		this.vecPosition = vecPosition;
		this.strTitle = strTitle;
		this.objAudioSource = audioSourceToUse;
		
		//If original option belongs in the range:
		if((type == enuTypeSettingBar.Numeric && iInitialOption >= iLowerBound && iInitialOption <= iUpperBound) ||
			(type == enuTypeSettingBar.Text && iInitialOption >= 0 && iInitialOption <= arrTextOptions.Length  - 1))
		{
			//Set choice
			this.iCurrentChoice = iInitialOption;
		}
		else
		{
			//If the mode is numeric:
			if(type == enuTypeSettingBar.Numeric)
			{
				//Set choice to the lowest possible option
				iCurrentChoice = iLowerBound;
			}
			else
			{
				//Set choice to zero
				iCurrentChoice = 0;
			}
		}
	}

	/// <summary>
	/// Every rectangle is laid out in menu units of scrSettings.iMENUWIDTH by iMENUHEIGHT.
	/// ScaleAroundPivot then stretches that space from the top-left corner to the real screen.
	/// </summary>
	private void OnGUI ()
	{
		//Don't continue drawing if the state is invisible
		if(currentState == enuSettingBarState.Invisible) {return;}
		
		//Scale everything to supported resolution
		GUIUtility.ScaleAroundPivot(new Vector2((Screen.width / (float)scrSettings.iMENUWIDTH), (Screen.height / (float)scrSettings.iMENUHEIGHT)), new Vector2(0, 0));
		
		//Draw title
		GUI.Label(new Rect(vecPosition.x, vecPosition.y, 407, 35), strTitle, objStyleTitle);
		//Draw bar background
		GUI.DrawTexture(new Rect(vecPosition.x + 50, vecPosition.y + 35, 310, 50), texBar, ScaleMode.ScaleToFit, true);
		//Draw current choice on bar background
		GUI.Label(new Rect(vecPosition.x + 50, vecPosition.y + 35, 310, 50), (type == enuTypeSettingBar.Numeric) ? iCurrentChoice.ToString() : arrTextOptions[iCurrentChoice], (currentState == enuSettingBarState.Enabled) ? objStyleBar : objStyleBarDisabled);
		
		//If the bar is enabled for interaction:
		if(currentState == enuSettingBarState.Enabled)
		{
			//Arrow pointing left
			if(GUI.Button(new Rect(vecPosition.x, vecPosition.y + 35, 50, 50),"", objStyleArrowLeft))
			{
				//Sound effect for pressing button
				objAudioSource.clip = sndMenuSelectbarPush;
				objAudioSource.Play();
				
				//Decrement currect option
				iCurrentChoice--;
				
				//If current choice has exceeded the lower bound:
				if(type == enuTypeSettingBar.Numeric && iCurrentChoice < iLowerBound)
				{
					//Switch to upper bound
					iCurrentChoice = iUpperBound;
				}
				else if(type == enuTypeSettingBar.Text && iCurrentChoice < 0)
				{
					//Switch to index of last element
					iCurrentChoice = arrTextOptions.Length - 1;
				}
			}
			
			//Arrow pointing right
			if(GUI.Button(new Rect(vecPosition.x + 50 + 310 - 3, vecPosition.y + 35, 50, 50),"", objStyleArrowRight))
			{
				//Sound effect for pressing button
				objAudioSource.clip = sndMenuSelectbarPush;
				objAudioSource.Play();
			
				//Increment currect option
				iCurrentChoice++;
			
				//If current choice has exceeded the upper bound in case of a numeric
				if(type == enuTypeSettingBar.Numeric && iCurrentChoice > iUpperBound)
				{
					//Switch to lower bound
					iCurrentChoice = iLowerBound;
				}
				else if(type == enuTypeSettingBar.Text && iCurrentChoice > arrTextOptions.Length - 1)
				{
					//Switch to index of first element
					iCurrentChoice = 0;
				}
			}
		}
	}
	
	//Sets the choice to a certain option
	public void SetCurrentChoice(int iChoiceToSet) 
	{
		//If type is numeric
		if(type == enuTypeSettingBar.Numeric)
		{
			//If choice matches with on of the availble options:
			if(iChoiceToSet >= iLowerBound && iChoiceToSet <= iUpperBound)
			{
				iCurrentChoice = iChoiceToSet;
			}
		}
		//If type is text
		else if (type == enuTypeSettingBar.Text)
		{
			//If choice matches with on of the availble options:
			if(iChoiceToSet >= 0 && iChoiceToSet < arrTextOptions.Length)
			{
				iCurrentChoice = iChoiceToSet;
			}
		}
	}
}
