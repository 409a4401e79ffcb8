/*
 * Keeps a minimap dot for each racer: one child dot object per vehicle, plus the scale and offset
 * that the map background and the dots read each frame. For the first 30 seconds Update checks the
 * network player list once a second and adds dots for new vehicles. In single-player it adds one
 * dot for the local craft. Each frame it recomputes the scale, drops dots whose vehicle is gone
 * and converts vehicle positions to map offsets, using the texture that scrPositionMap reports.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrMinimapController : MonoBehaviour
{
    private TerrainData objTerrainData;
    private scrProgramController programController;

    private GUITexture texMapTexture;
    private List<classMapDot> lstMapDots;

    /// <summary>
    /// World units per map unit; vehicle offsets are divided by it.
    /// </summary>
    private float fMapScale = 1;
    private float fDesiredX = 0.35f;
    private float fDesiredY = 0.35f;
    private float fX = 1;
    private float fY = 1;
    private float fDesiredScale = 1.0f;
    private float fScaleX = 1;
    private float fScaleY = 1;


    public float X
    {
        get { return fX; }
    }

    public float Y
    {
        get { return fY; }
    }

    public float ScaleX
    {
        get { return fScaleX; }
    }

    public float ScaleY
    {
        get { return fScaleY; }
    }

    public GUITexture MapTexture
    {
        get { return texMapTexture; }
    }

    /// <summary>
    /// Set to 0 once the 30-second window ends, which keeps the network check from running again.
    /// </summary>
    float fLastCheckForPlayers;
    float fCheckingForNewPlayersStarted;
    float fCheckForNewPlayersInterval = 1;
    float fCheckForNewPlayersDuration = 30f;

    void Start()
    {
        fScaleX = fDesiredScale;
        fScaleY = fDesiredScale;

        lstMapDots = new List<classMapDot>(8);

        fLastCheckForPlayers = Time.time;
        fCheckingForNewPlayersStarted = Time.time;
        programController = (scrProgramController)GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController));
        objTerrainData = Terrain.activeTerrain.terrainData;
    }

    void Update()
    {
        //If multiple players check for them
        if (Time.time > fLastCheckForPlayers + fCheckForNewPlayersInterval
                         && fLastCheckForPlayers > 0 && programController.NetworkController_.ListPlayers_ != null)
        {
            foreach (scrNetworkController.classPlayer p in programController.NetworkController_.ListPlayers_)
            {
                //Not for spectators
                if(p.objVehicle == null)
                {
                    continue;
                }

                // See if we are already handling the player
                bool bAlreadyMapped = false;
                // Matching is by vehicle object, so a vehicle already on the map never gets a
                // second dot.
                foreach (classMapDot objDot in lstMapDots)
                {
                    if(objDot.objVehicle.Equals(p.objVehicle))
                    {
                       bAlreadyMapped = true;
                       break;
                    }
                }

                if (!bAlreadyMapped)
                {
                    AddDot(p.objVehicle, p.iNumber);
                }
            }

            // Once 30 seconds have passed since Start, polling stops; otherwise the one-second
            // wait starts again.
            if (Time.time > fCheckingForNewPlayersStarted + fCheckForNewPlayersDuration)
            {
                fLastCheckForPlayers = 0;
            }
            else
            {
                fLastCheckForPlayers = Time.time;
            }
        }
        else
        {
            // Runs whenever the network check is not due, but adds a dot only in single-player
            // while the list is empty.
            if (programController.GameController_ != null && !programController.GameController_.RunningMultiplayer && lstMapDots.Count < 1)
                AddDot(programController.GameController_.PlayerHovercraftObject, programController.GameController_.SinglePlayerPlayerNumber_);
        }

        // The scale follows the ratio of texture size to screen size and the screen height over
        // 1000.
        fScaleX = fDesiredScale * (MapTexture.texture.width / Camera.main.pixelWidth) * (Camera.main.pixelHeight / 1000);
        fScaleY = fDesiredScale * (MapTexture.texture.height / Camera.main.pixelHeight) * (Camera.main.pixelHeight / 1000);

        fX = fDesiredX * fScaleX;
        fY = fDesiredY * fScaleY;

        // Iterates over a copy because RemoveDot changes the list during the loop.
        classMapDot[] arrMapDotsCopy = new classMapDot[lstMapDots.Count];
        lstMapDots.CopyTo(arrMapDotsCopy);
        foreach (classMapDot objDot in arrMapDotsCopy)
        {
            if (objDot.objVehicle == null)
            {
                RemoveDot(objDot);
            }
            else
            {
                // Offset from the terrain's center: with the terrain at x 0 and 1000 wide, a
                // vehicle at x 600 gives 100.
                objDot.fOnMapX = (objDot.objVehicle.transform.position.x
                    - Terrain.activeTerrain.transform.position.x
                    - objTerrainData.size.x / 2) / fMapScale;
                objDot.fOnMapY = (objDot.objVehicle.transform.position.z
                    - Terrain.activeTerrain.transform.position.z
                    - objTerrainData.size.z / 2) / fMapScale;
            }

        }

    }

    private void AddDot(GameObject objPlayersVehicle, int iPlayerNumber)
    {
        // Each dot is a child of this object, so it moves with the minimap.
        GameObject objDotGameObject = new GameObject("MiniMapDot");
        objDotGameObject.transform.parent = this.gameObject.transform;
        scrMinimapDot objMiniMapDot = (scrMinimapDot)objDotGameObject.AddComponent(typeof(scrMinimapDot));
        classMapDot objData = new classMapDot();
        objData.objDot = objMiniMapDot;
        objData.objVehicle = objPlayersVehicle;
        objData.fOnMapX = 0;
        objData.fOnMapY = 0;

        lstMapDots.Add(objData);

        // The local player's own craft gets the player dot texture and every other vehicle gets an
        // opponent dot.
        bool bIsPlayer = false;
        if (programController.GameController_.PlayerHovercraftObject != null
                             && programController.GameController_.PlayerHovercraftObject == objPlayersVehicle)
        {
            bIsPlayer = true;
        }

        objMiniMapDot.Initialize(this, objData, bIsPlayer, iPlayerNumber);

    }

    private void RemoveDot(classMapDot objDot)
    {
        // Destroys the dot's scene object before dropping its data, so no dot stays on screen.
        Destroy(objDot.objDot.gameObject);
        lstMapDots.Remove(objDot);
    }

    /// <summary>
    /// The MapTexture reports it's existance to the controller.
    /// </summary>
    public void ReportMapTexture(GUITexture mapTexture)
    {
        texMapTexture = mapTexture;
    }

    public class classMapDot
    {
        /// <summary>
        /// Players objectreference of the vehicle.
        /// </summary>
        public GameObject objVehicle;
        /// <summary>
        /// Texture of the Dot on the map.
        /// </summary>
        public scrMinimapDot objDot;

        /// <summary>
        /// The position of the player on the map in pixels.
        /// 
        /// </summary>
        public float fOnMapX;
        public float fOnMapY;
    }


}
