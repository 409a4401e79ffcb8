/*
 * Holds at most one power-up for a hovercraft, picks it at random on pickup, times its loading and
 * fires it on request. Initialize must run first. It stores the hovercraft controller and finds
 * the program controller by tag, which the pickup weights read. A pickup counts only while the
 * slot is Empty. The hovercraft controller reports the load time, Update sets the ready flag once
 * that time has passed, and firing passes the power-up to the hovercraft controller and empties
 * the slot.
 */
using UnityEngine;

public class scrPowerupController : MonoBehaviour
{
	#region Variables
	private scrProgramController programController;
	private scrHovercraftController hovercraftController;
	
	public enum enuPowerUpType
	{ Empty, Nitro, Rocket, Dices };
	/// <summary>
	/// This array's order, not the enum's, defines the integer codes: Empty 0, Nitro 1, Dices 2,
	/// Rocket 3. Its length equals the enum's member count, which lets the pickup loop index both
	/// arrays together.
	/// </summary>
	private static enuPowerUpType[] arrAvailablePowerups = { enuPowerUpType.Empty, enuPowerUpType.Nitro, enuPowerUpType.Dices, enuPowerUpType.Rocket };
	private enuPowerUpType currentPowerUp;
	public enuPowerUpType CurrentPowerUp_
	{
		get
		{
			return currentPowerUp;	
		}
	}
	
	//Loading stuff
	private bool bReadyToFire;
	/// <summary>
	/// Zero means no loading is in progress. A positive value is the Time.time at which loading
	/// began.
	/// </summary>
	private float fTimeLoadingStarted;
	private float fTimeToLoadCurrentPowerup;
	
	public int CurrentPowerUpInt
	{
		get
		{
			return FromPowerupToInt(currentPowerUp);	
		}
	}
	
	#endregion
	#region Method
	public void Initialize(scrHovercraftController hovercraftController)
	{
		this.hovercraftController = hovercraftController;
		programController = (scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController));
		currentPowerUp = enuPowerUpType.Empty;
		
		bReadyToFire = false;
		fTimeLoadingStarted = 0.0f;
	}
	#region Update
	void Update ()
	{
		//loading
		if(fTimeLoadingStarted > 0.0f)
		{
			if(Time.time > fTimeLoadingStarted + fTimeToLoadCurrentPowerup)
			{
				fTimeLoadingStarted = 0.0f;
				bReadyToFire = true;
			}	
		}
	}
	#endregion
	#region EventHandlers from the Hovervraft
	public void Hovercraft_NewPickup()
	{
		if(currentPowerUp == enuPowerUpType.Empty)
		{	
			//decide on the power up
			float[] arrPowerupPickupChance = new float[System.Enum.GetValues(typeof(enuPowerUpType)).Length];
			float fTotalPickupChance = 0.0f;
			for(int iPowerup = 0; iPowerup < arrPowerupPickupChance.Length; iPowerup++)
			{
				arrPowerupPickupChance[iPowerup] = CalculatePickupChance(arrAvailablePowerups[iPowerup]);
				fTotalPickupChance += arrPowerupPickupChance[iPowerup];
			}
			// Roulette selection over running sums. In single-player the weights Empty 0, Nitro
			// 0.5, Dices 0.1 and Rocket 0.1 total 0.7. A value below 0.5 picks Nitro, 0.5 to 0.6
			// picks Dices and 0.6 to 0.7 picks Rocket.
			float fRandom = Random.value * fTotalPickupChance;	
			float fCurrentPos = 0.0f;
			for(int iPowerup = 0; iPowerup < arrPowerupPickupChance.Length; iPowerup++)
			{
				fCurrentPos += arrPowerupPickupChance[iPowerup];
				if(fRandom < fCurrentPos)
				{
					currentPowerUp = arrAvailablePowerups[iPowerup];
					break;
				}		
			}
			
			
			// The hovercraft controller returns how long the chosen power-up takes to load.
			fTimeToLoadCurrentPowerup = hovercraftController.PowerupController_LoadPowerup(currentPowerUp);
			fTimeLoadingStarted = Time.time;
			bReadyToFire = false;
		}		
	}
	
	public void Hovercraftontroller_PlayerFired()
	{
		if(currentPowerUp != enuPowerUpType.Empty && bReadyToFire)
		{
			hovercraftController.PowerupController_FirePowerup(currentPowerUp);
			// bReadyToFire stays true here. The next pickup resets it to false before a new
			// power-up can fire.
			currentPowerUp = enuPowerUpType.Empty;
		}	
	}
	#endregion
	#region Other
	public static int FromPowerupToInt(enuPowerUpType powerup)
	{
		for(int iPowerupNr = 0; iPowerupNr < arrAvailablePowerups.Length; iPowerupNr++)
		{
			if(arrAvailablePowerups[iPowerupNr] == powerup)
			{
				return iPowerupNr;	
			}
		}
		// Zero is also Empty's code, so an unlisted value maps the same as Empty.
		return 0;	
	}
	
	public static enuPowerUpType FromIntToPowerup(int iPowerupNr)
	{
		if(iPowerupNr < arrAvailablePowerups.Length && iPowerupNr >= 0)
		{
			return arrAvailablePowerups[iPowerupNr];	
		}
		return enuPowerUpType.Empty;
	}
	
	private float CalculatePickupChance(enuPowerUpType powerupType)
	{
		if(powerupType == enuPowerUpType.Empty)
		{
			return 0.0f;	
		}
		if(!programController.GameController_.RunningMultiplayer)
		{
			//Singleplayer
			if(powerupType == enuPowerUpType.Nitro)
			{
				return 0.5f;	
			}
			else if(powerupType == enuPowerUpType.Rocket)
			{
				return 0.1f;	
			}
			else if(powerupType == enuPowerUpType.Dices)
			{
				return 0.1f;	
			}	
		}
		else
		{
			//Multiplayer
			int iNumberOfPlayers = Mathf.Max(programController.NetworkController_.ListPlayers_.Count, 2);
			// The cast makes this a float division, and the floor of 2 players keeps the divisor
			// non-zero. With 4 players, Position 1 gives factor 1 (Nitro 0.1, Rocket 0.2, Dices
			// 0.4) and Position 4 gives 0 (Nitro 0.8, Rocket 0.6, Dices 0).
			float fPositionFactor = ((float)(iNumberOfPlayers - programController.GameController_.Position))/(iNumberOfPlayers - 1);
			if(powerupType == enuPowerUpType.Nitro)
			{
				return 0.1f + ((1.0f - fPositionFactor) * 0.7f);	
			}
			else if(powerupType == enuPowerUpType.Rocket)
			{
				return 0.2f + ((1.0f - fPositionFactor) * 0.4f);	
			}
			else if(powerupType == enuPowerUpType.Dices)
			{
				return 0.0f + (fPositionFactor * 0.4f);	
			}	
		}
		
		return 0.0f;	
	}
	#endregion
	#endregion
}
