/*
 * Removes the race HUD once the game controller reports this player's or every player's race as
 * finished, leaving the minimap in place. It finds the program controller and the tagged HUD and
 * minimap objects at Start and checks the race state every frame while a game controller exists.
 */
using UnityEngine;

public class scrVisualsController : MonoBehaviour {
	
	//Attached scripts
	private scrProgramController programController;
	
	//Objects
	private GameObject objHUDObject;
	private GameObject objMinimapObject;
	
	//States
	private bool bHUDActive;
	private bool bMinimapActive;

	void Start ()
	{
		//Conection
		programController = (scrProgramController) GameObject.FindGameObjectWithTag("tagProgramController").
			GetComponent(typeof(scrProgramController));
		objHUDObject = GameObject.FindGameObjectWithTag("tagHUD");
		objMinimapObject = GameObject.FindGameObjectWithTag("tagMinimap");
		
		//Init - States always active after start
		bHUDActive = true;
		bMinimapActive = true;
	}
	
	void Update ()
	{
		if (programController.GameController_ == null)
			return;
		
		// The flag makes the destroy happen once; it is never set back to true.
		if (bHUDActive)
		{
			if (programController.GameController_.CurrentRaceState_ == scrGameController.enuRaceState.ThisFinished
				|| programController.GameController_.CurrentRaceState_ == scrGameController.enuRaceState.AllFinished)
			{
				bHUDActive = false;
				//Turn off HUD
				Object.Destroy(objHUDObject);
				//Keep Minimap alive
			}
		}
	}
}
