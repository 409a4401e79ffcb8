/*
 * Links the minimap background to its controller: Start hands its GUITexture to the controller on
 * the parent, and Update follows the controller's position and scale.
 */
using UnityEngine;

public class scrPositionMap : MonoBehaviour {
    private scrMinimapController minimapController;

	// Use this for initialization
	void Start () {
        minimapController = (scrMinimapController)this.transform.parent.GetComponent(typeof(scrMinimapController));
        if(minimapController == null)
        {
            scrHelper.DebugLog("scrPositionMap could not find scrMinimapController.");
            return;
        }

        minimapController.ReportMapTexture(this.guiTexture);
	}
	
	// Update is called once per frame
	void Update () {
        if(minimapController == null) return;
        // z 0.01 is smaller than the dots' 0.02 or 0.021.
        this.transform.localPosition = new Vector3(minimapController.X, minimapController.Y, 0.01f);
        this.transform.localScale = new Vector3(minimapController.ScaleX, minimapController.ScaleY, 0);
	}
}
