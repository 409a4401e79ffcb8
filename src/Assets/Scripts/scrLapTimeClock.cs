/*
 * Accumulates frame time while started and formats it as mm:ss.cc. StartClock resets to zero,
 * StopClock freezes the value, and a static helper formats any time the same way.
 */
using UnityEngine;

public class scrLapTimeClock : MonoBehaviour {
	
	private float fLapTime;
	private bool bClockStarted = false;
	
	public float LapTime
	{
		get {return fLapTime;}
	}

	void Update ()
	{
		if (bClockStarted)
			fLapTime += Time.deltaTime;
	}
	
	public void StartClock()
	{
		fLapTime = 0;
		bClockStarted = true;
	}
	
	public void StopClock()
	{
		bClockStarted = false;
	}
	
	public string getMinutesAndSecondsAsString()
	{
		float fMinutes = Mathf.Floor (fLapTime / 60.0f);
		return (fMinutes.ToString("00")+":"+(Mathf.Floor (fLapTime % 60)).ToString("00")+".");
	}
	
	public string getMilliSecondsAsString()
	{
		// Hundredths, truncated: 75.456 s gives 0.456 * 100 = 45.6, floored to "45", so the full
		// string is "01:15.45".
		return (Mathf.Floor (fLapTime % 1 * 100)).ToString("00");
	}
	
	public string getTimeAsString()
	{
		return (getMinutesAndSecondsAsString() + getMilliSecondsAsString());
	}
	
	public static string ConvertTimeToString(float fTime)
	{
		return (Mathf.Floor (fTime / 60.0f).ToString("00")+":"+(Mathf.Floor (fTime % 60)).ToString("00")+"."+(Mathf.Floor (fTime % 1 * 100)).ToString("00"));
	}
}
