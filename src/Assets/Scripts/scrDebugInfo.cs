/*
 * Shows frames per second in the top-left corner, counting frames in Update and publishing the
 * count once each second has passed.
 */
using UnityEngine;

public class scrDebugInfo : MonoBehaviour
{
    private GUIStyle objStyle;
    int iFPS = 0;
    float fFPS_TimerStarted;
    int iFPS_Framecount;

    void Start()
    {
        objStyle = new GUIStyle();
        objStyle.font = (Font)Resources.Load("Fonts/calibrib30");
        objStyle.normal.textColor = Color.white;
        fFPS_TimerStarted = Time.time;
    }

    void Update()
    {
        iFPS_Framecount++;
        if (Time.time > fFPS_TimerStarted + 1)
        {
            // The count covers slightly more than a second, because the check only fires on the
            // first frame after the second ends.
            iFPS = iFPS_Framecount;
            iFPS_Framecount = 0;
            fFPS_TimerStarted = Time.time;
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 200, 40), "FPS: " + iFPS, objStyle);
    }
}
