/*
 * Runs a race start countdown on the attached GUIText and AudioSource. StartClock stores a
 * callback and a delay. After that delay Update ticks NextTimerStep once per second, showing "3",
 * "2", "1" and the localized go text with a sound each. The callback fires when the go text
 * appears, and one second later the text is cleared and the clock goes idle.
 */
using UnityEngine;

public class scrStartClock : MonoBehaviour {
	
	private string[] arrClockSteps = {"3", "2", "1", scrSettings.currentLanguage.strGame_Go};
	private AudioSource objAudioSource;
	private AudioClip sndCountdown1;
	private AudioClip sndCountdown2;
	
	//Used Methods
	public delegate void startClockDelegate();
	private startClockDelegate methodToCall;
	
	private int iCurrentStep;
	private float fTimeOfLastStep;
	private float fTimeBetweenSteps = 1.0f;
	private float fTimeToWait;
	private float fTimeWaitingStarted;
	
	private enum enuClockState {NotActive, Waiting, Ticking};
	private enuClockState currentState = enuClockState.NotActive;

	void Start ()
	{
		guiText.anchor = TextAnchor.MiddleCenter;
        guiText.alignment = TextAlignment.Center;
        guiText.text = "";
        
		//Sound
		objAudioSource = audio;
		objAudioSource.volume = (scrSettings.bSoundeffectsEnabled == false) ? 0.0f : scrSettings.fSOUNDEFFECTSVOLUME;
		sndCountdown1 = (AudioClip) Resources.Load("Audio/Sound/sndCountdown1");
		sndCountdown2 = (AudioClip) Resources.Load("Audio/Sound/sndCountdown2");
	}
	
	public void StartClock(startClockDelegate methodToCallOnTimerFinish, float fSetTimeToWait)
	{
		methodToCall = methodToCallOnTimerFinish;
		fTimeWaitingStarted = Time.time;
		fTimeToWait = fSetTimeToWait;
		currentState = enuClockState.Waiting;
	}

	void Update ()
	{
		if (currentState == enuClockState.Waiting)
		{
			if (Time.time > fTimeWaitingStarted + fTimeToWait)
			{
				currentState = enuClockState.Ticking;
				// Starts at -1 so the immediate NextTimerStep shows the first entry at once.
				iCurrentStep = -1;
				NextTimerStep();
			}
		}
		else if (currentState == enuClockState.Ticking)
		{
			if (Time.time > fTimeOfLastStep + fTimeBetweenSteps)
			{
				NextTimerStep();
			}
		}
	}

	private void NextTimerStep()
	{
		iCurrentStep++;
		fTimeOfLastStep = Time.time;
		//Display new step
		if (iCurrentStep >= 0 && iCurrentStep < arrClockSteps.Length)
		{
			guiText.text = arrClockSteps[iCurrentStep];
			// The callback runs on the same step that shows the go text, before its sound plays.
			if (iCurrentStep == arrClockSteps.Length-1)
			{
				methodToCall();
			}
			// Every step but the last plays the first countdown sound; the go step plays the
			// second.
			if (iCurrentStep <= arrClockSteps.Length-2)
			{
				objAudioSource.clip = sndCountdown1;
			}
			else
			{
				objAudioSource.clip = sndCountdown2;
			}
			objAudioSource.Play();
		}
		//End display steps
		else if (iCurrentStep >= arrClockSteps.Length)
		{
			guiText.text = "";
			currentState = enuClockState.NotActive;
		}
	}
}
