/*
 * Holds and fires the hovercraft's powerups. Start finds the parent hovercraft, the nitro particle
 * emitter and the hidden rocket and dice display meshes, and loads the projectile prefabs.
 * LoadWeapon shows the matching display and creates the projectile objects, with network view IDs
 * in multiplayer. FireWeapon hides the display, fires those instances and releases them, or for
 * nitro starts particles that Update stops once the boost time plus a margin has passed.
 */
using UnityEngine; using System.Collections;
public class scrHovercraftWeapon : MonoBehaviour {
  // constants
  private const float fExtraTimeOnNitroParticles = 0.2f;
  // hovercraft
  private GameObject objHovercraft;
  // nitro particles
  private ParticleEmitter objParticleBoost;
  // weaponholders
  private GameObject objWeaponRocket;
  private GameObject objWeaponDices;
  // prefab resources
  private Object prefabRocket;
  private Object prefabDice;
  // instances
  private scrRocket objRocket;
  /// <summary>
  /// Two dice slots, filled by LoadWeapon and cleared to null after firing.
  /// </summary>
  private scrDice[] arrDices;
  // state
  private bool bBelongsToPlayer;
  // other stuff
  private float fTimeNitroStarted;
  
  // Use this for initialization
  void Start () {
    // Get parents
    objHovercraft = transform.parent.gameObject;
    // Get child particles
    objParticleBoost = transform.FindChild("Nitro").particleEmitter;
    objParticleBoost.emit = false;
    // Get display panels
    objWeaponRocket = transform.FindChild("WeaponRocket").gameObject;
    objWeaponRocket.renderer.enabled = false;
    objWeaponDices = transform.FindChild("WeaponDices").gameObject;
    objWeaponDices.renderer.enabled = false;
    // Load prefabs
    prefabRocket = Resources.Load("Prefabs/pfbRocket");
    prefabDice = Resources.Load("Prefabs/pfbDice");
    // Create instance containers for multiple instances
    arrDices = new scrDice[2];
  }
  
  /// <summary>
  /// Passed on to each rocket created later, so it must be set before loading one.
  /// </summary>
  public void SetBelongsToPlayer() {
    bBelongsToPlayer = true;
  }
  
  // Update is called once per frame
  void Update () {
    // Stop the nitro particles once the boost is over
    if(fTimeNitroStarted > 0 && Time.time > fTimeNitroStarted + scrSettings.fHOVER_TIMETURBOLASTS + fExtraTimeOnNitroParticles) {
      // Emission stops 0.2 s after the turbo ends; for example, a 3 s boost started at 10 s stops
      // its particles after 13.2 s.
      objParticleBoost.emit = false;
    }
  }
  
  /// <summary>
  /// Dice take IDs 0 and 1 and a rocket takes ID 0, so the array needs two entries for dice.
  /// </summary>
  public void LoadWeapon(scrPowerupController.enuPowerUpType powerupToLoad, NetworkViewID[] weaponViewID) {
    if(powerupToLoad == scrPowerupController.enuPowerUpType.Dices) {
      objWeaponDices.renderer.enabled = true;
      for (int i = 0; i < 2; i++) {
        arrDices[i] = (scrDice) ((GameObject) Instantiate(prefabDice)).GetComponent(typeof(scrDice));
        arrDices[i].Initialize(weaponViewID[i], objHovercraft, transform, i);
      }
    } else if(powerupToLoad == scrPowerupController.enuPowerUpType.Rocket) {
      objWeaponRocket.renderer.enabled = true;
      objRocket = (scrRocket) ((GameObject) Instantiate(prefabRocket)).GetComponent(typeof(scrRocket));
      objRocket.Initialize(weaponViewID[0], objHovercraft, bBelongsToPlayer, transform);
    }
  }
  
  /// <summary>
  /// Same as the networked overload, but the projectiles are created without view IDs.
  /// </summary>
  public void LoadWeapon(scrPowerupController.enuPowerUpType powerupToLoad) {
    if(powerupToLoad == scrPowerupController.enuPowerUpType.Dices) {
      objWeaponDices.renderer.enabled = true;
      for (int i = 0; i < 2; i++) {
        arrDices[i] = (scrDice) ((GameObject) Instantiate(prefabDice)).GetComponent(typeof(scrDice));
        arrDices[i].Initialize(objHovercraft, transform, i);
      }
    } else if(powerupToLoad == scrPowerupController.enuPowerUpType.Rocket) {
      objWeaponRocket.renderer.enabled = true;
      objRocket = (scrRocket) ((GameObject) Instantiate(prefabRocket)).GetComponent(typeof(scrRocket));
      objRocket.Initialize(objHovercraft, bBelongsToPlayer, transform);
    }
  }
  
  /// <summary>
  /// Dice and rocket must have been loaded first; their references are dropped after firing so the
  /// next load creates new instances.
  /// </summary>
  public void FireWeapon(scrPowerupController.enuPowerUpType powerupToFire, Vector3 vecHovercraftPosition, Quaternion quaHovercraftRotation, Vector3 vecHovercraftVelocity) {
    if(powerupToFire == scrPowerupController.enuPowerUpType.Nitro) {
      objParticleBoost.emit = true;
      fTimeNitroStarted = Time.time;
    } else if(powerupToFire == scrPowerupController.enuPowerUpType.Dices) {
      // Disable weapon display
      objWeaponDices.renderer.enabled = false;
      for (int i = 0; i < arrDices.Length; i++) {
        arrDices[i].Fire(vecHovercraftPosition, quaHovercraftRotation, vecHovercraftVelocity);
        arrDices[i] = null;
      }
    } else if(powerupToFire == scrPowerupController.enuPowerUpType.Rocket) {
      // Disable weapon display
      objWeaponRocket.renderer.enabled = false;
      objRocket.Fire(vecHovercraftPosition, quaHovercraftRotation, vecHovercraftVelocity);
      objRocket = null;
    }
  }
}
