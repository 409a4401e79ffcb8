/*
 * Shows a second centred splash texture in the same way: it fades in to half opacity, holds, fades
 * out and then loads the startup scene. Update runs a FadeIn, Pause and FadeOut state machine,
 * with a seven-second hold that any key press ends early. The cursor stays hidden throughout.
 */
using UnityEngine;

public class scrSplashScreenVG : MonoBehaviour
{
	// Private variables
	private enum enuSplashScreenState
	{
		FadeIn,
		Pause,
		FadeOut
	}
	
	private float fTimePauseStarted;
	private enuSplashScreenState currentState;
	
	private float fTimeToFadeIn = 2f;
	/// <summary>
	/// Longest hold of the sequence; any key press during Pause ends it early.
	/// </summary>
	private float fTimeToPause = 7f;
	private float fTimeToFadeOut = 1f;
	
	// Use this for initialization
	void Start()
	{
		this.guiTexture.texture = (Texture)Resources.Load("MenuTextures/texSplashScreenVG");
		this.guiTexture.pixelInset = new Rect(Screen.width / 2 - guiTexture.texture.width / 2, Screen.height / 2 - guiTexture.texture.height / 2, guiTexture.texture.width, guiTexture.texture.height);
		this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0.0f);
		
		Screen.showCursor = false;
		
		currentState = enuSplashScreenState.FadeIn;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Checked before the state dispatch, so the fade-out starts in the same frame as the key
		// press; keys pressed during FadeIn are ignored.
		if (currentState == enuSplashScreenState.Pause && Input.anyKey == true)
		{
			currentState = enuSplashScreenState.FadeOut;
		}

		if (currentState == enuSplashScreenState.FadeIn)
		{
			// At 60 frames per second a frame adds about 0.0042, so alpha reaches 0.5 in about 2
			// seconds.
			this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, this.guiTexture.color.a + Time.deltaTime / fTimeToFadeIn * 0.5f);
			
			if (this.guiTexture.color.a >= 0.5f)
			{
				// Clamps to exactly 0.5 and records the start of the pause.
				this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0.5f);
				currentState = enuSplashScreenState.Pause;
				fTimePauseStarted = Time.time;
			}
		}
		else if (currentState == enuSplashScreenState.Pause)
		{
			if (Time.time > fTimePauseStarted + fTimeToPause)
			{
				currentState = enuSplashScreenState.FadeOut;
			}
		}
		else if (currentState == enuSplashScreenState.FadeOut)
		{
			// At 0.5 alpha per second the fade-out lasts fTimeToFadeOut seconds.
			this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, this.guiTexture.color.a - Time.deltaTime / fTimeToFadeOut * 0.5f);
			
			if (this.guiTexture.color.a <= 0.0)
			{
				this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0.0f);
				// Loads the startup scene once the texture is fully transparent.
				Application.LoadLevel(scrProgramController.strLVL_STARTUP);
			}
		}
	}
}
