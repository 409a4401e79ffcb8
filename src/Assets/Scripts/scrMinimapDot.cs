/*
 * Draws one racer on the minimap as a GUITexture. Initialize picks a player or opponent texture by
 * player color and sets the dot's size. Update then places the dot from the offsets the minimap
 * controller computes, scaled the same way as the map.
 */
using UnityEngine;

public class scrMinimapDot : MonoBehaviour {
    private scrMinimapController minimapController;
    private scrMinimapController.classMapDot objMapDot;

    private float fScaleDotFactor = 0.05f;
    private float fZ = 0.02f;

    public void Initialize(scrMinimapController objMiniMapController, 
                            scrMinimapController.classMapDot objDot,
                            bool bIsPlayer,
                            int iPlayerNumber)
    {
        minimapController = objMiniMapController;
        objMapDot = objDot;
        this.gameObject.AddComponent(typeof(GUITexture));
        if (bIsPlayer)
        {
            this.guiTexture.texture = (Texture)Resources.Load("HUDTextures/texHUDMapPlayerDot" + scrGameController.GetPlayerColor(iPlayerNumber));
        }
        else
        {
            this.guiTexture.texture = (Texture)Resources.Load("HUDTextures/texHUDMapOppDot" + scrGameController.GetPlayerColor(iPlayerNumber));

            // Make the Oppoents smaller then us on the map.
            fScaleDotFactor = fScaleDotFactor / 1.5f;
            fZ += 0.001f;

        }
        
        // Kept at zero size until the first Update sets the real scale.
        this.transform.localScale = new Vector3(0,0,0);

    }

    void Update()
    {
        // The offset is divided by the map texture size, multiplied by the map scale and shifted
        // by the map's own position, so the dots line up with the background.
        this.transform.localPosition = new Vector3((objMapDot.fOnMapX /minimapController.MapTexture.texture.width*minimapController.ScaleX) + minimapController.X,
                                                    (objMapDot.fOnMapY / minimapController.MapTexture.texture.height * minimapController.ScaleY) + minimapController.Y,
                                                    fZ);
        this.transform.localScale = new Vector3(minimapController.ScaleX*fScaleDotFactor, minimapController.ScaleY*fScaleDotFactor, 0);
    }
}
