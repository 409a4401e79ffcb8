/*
 * Drives one racing hovercraft. An Initialize overload builds four wheel colliders, each with a
 * friction trigger, and sets up audio, textures and a traction controller. It also marks the craft
 * as the local player's or as a networked opponent's. Update handles player resets, firing and
 * turbo expiry, while FixedUpdate turns input, or an opponent's last received speed, into wheel
 * torque and steering, with autobraking before bends. Network serialization and RPCs keep
 * opponents' state and powerups in step across peers, and Initialize must run before any per-frame
 * callback, since they read the controllers it fetches.
 */
using UnityEngine; using System.Collections;
public class scrHovercraftController : MonoBehaviour {
#region Declarations
  // Connections to other scripts
  private scrInputController inputController;
  private scrGameController gameController;
  private scrTractionControl tractionController;
  private scrPowerupController powerupController;
  private scrHovercraftWeapon hovercraftWeapon;
  // Hovercraft object references
  private AudioSource objAudioSource1;
  private AudioSource objAudioSource2;
  // Resources (sounds)
  private AudioClip sndEngine;
  private AudioClip sndCollision1;
  private AudioClip sndCollision2;
  private AudioClip sndCollisionPylon;
  // Other variables
  private float fVehicleSpeed = 0f;
  private float fGivenSteerDirection = 0f;
  /// <summary>
  /// Snapshot of an opponent's state from the network; fTimeStamp holds the message timestamp minus
  /// the sender's lag value, in Network.time seconds.
  /// </summary>
  private struct struNetworkState {
    public float fTimeStamp;
    public float fBikeSpeed;
    public Vector3 vecPosition;
    public Quaternion quaRotation;
    public Vector3 vecVelocity;
    public Vector3 vecAngularVelocity;
  }
  /// <summary>
  /// Starts zeroed, so fTimeStamp is 0 and the first received packet with a positive adjusted
  /// timestamp is accepted.
  /// </summary>
  private struNetworkState struLastReceivedState;
  // Hovercraft state (in case of multiplayer)
  private enum enuOwnerShip {
    Notset, OwnedByPlayer, OwnedByOpponent
  }
  /// <summary>
  /// Stays Notset until Initialize runs; in that state FixedUpdate leaves speed, brake and steering
  /// at zero and GetPropellerSpeed returns 0.
  /// </summary>
  private enuOwnerShip ownedBy;
  // Wheels
  private Component[] arrWheelComponents;
  // Race progress of hovercraft (path end and laps gone)
  private int iCurrentLap = 0;
  private int iCurrentTrackPoint = 0;
  // Powerups
  private float fTurboFactorToApply = 0f;
  private float fTimeOfLastTurboApplied;
  // Resetting the car
  private float fTimeOfReset;
  private float fTimeOfLastReset;
  /// <summary>
  /// Watchdog start time: if more than fHOVER_TIMETOWAITTOFORCERESET passes without it being
  /// refreshed, Update forces a reset. A value of 0 disables the check.
  /// </summary>
  private float fTimeOfLastTrackPoint = 0;
#endregion

#region External functions
  // Reference to powerupcontroller
  public scrPowerupController PowerUpController_   { get { return powerupController; } }
  public int CurrentLap_        { get { return iCurrentLap; } }
  public int CurrentTrackPoint_ { get { return iCurrentTrackPoint; } }
  
  /// <summary>
  /// The view ID is assigned before anything else, so state sync and RPCs on this object use the
  /// same network view on every peer.
  /// </summary>
  public void Initialize(bool bIsPlayer, NetworkViewID myViewID, int iPlayernumber) {
    // Copy to the view ID to the view controlling this object to keep in-sync.
    networkView.viewID = myViewID;
    // Initialize all other vars
    Initialize(bIsPlayer, iPlayernumber);
  }
  
  /// <summary>
  /// Single-player entry point: the craft is always treated as the local player's.
  /// </summary>
  public void Initialize(int iPlayerNumberColor) {
    // Initialize
    Initialize(true, iPlayerNumberColor);
  }
#endregion
  
#region Initialization
  void Initialize (bool bIsPlayer, int iPlayernumber) {
    // Get main controllers
    scrProgramController programController = (scrProgramController) GameObject.FindGameObjectWithTag("tagProgramController").GetComponent(typeof(scrProgramController));
    gameController = programController.GameController_;
    inputController = programController.InputController_;
    
    // Get sound emitters (1 for engine, 1 for impacts) and load the engine sound
    Component[] arrAudioSources = GetComponents(typeof(AudioSource));
    // Needs at least two AudioSource components on the object: index 0 loops the engine sound,
    // index 1 plays impacts. With effects disabled the volume is 0, so both still play, only
    // silently.
    objAudioSource1 = (AudioSource) arrAudioSources[0];
    objAudioSource2 = (AudioSource) arrAudioSources[1];
    objAudioSource1.volume = scrSettings.bSoundeffectsEnabled ? scrSettings.fSOUNDEFFECTSVOLUME : 0;
    objAudioSource1.loop = true;
    objAudioSource2.volume = scrSettings.bSoundeffectsEnabled ? scrSettings.fSOUNDEFFECTSVOLUME : 0;
    sndEngine = (AudioClip) Resources.Load("Audio/Sound/sndEngine");
    
    // Load collision sounds
    sndCollision1 = (AudioClip) Resources.Load("Audio/Sound/sndImpact1");
    sndCollision2 = (AudioClip) Resources.Load("Audio/Sound/sndImpact2");
    sndCollisionPylon = (AudioClip) Resources.Load("Audio/Sound/sndImpactPylon");
    
    // Create array for wheels
    arrWheelComponents = new Component[4];
    // Create the wheels
    CreateWheels();
    // Give the ship a firm grip to the track
    rigidbody.centerOfMass = scrSettings.vecHOVER_CENTEROFMASS;
    
    // Start the traction controller
    tractionController = (scrTractionControl) gameObject.AddComponent(typeof(scrTractionControl));
    // Added at runtime; its vertex helpers are used later for resets and autobraking.
    tractionController.Initialize(gameObject);
    
    // Hovercraftweapon
    hovercraftWeapon = (scrHovercraftWeapon) transform.FindChild("Weapons").GetComponent(typeof(scrHovercraftWeapon));
    
    // Check if hovercraft object if the (main) player or if it's an opponent (with networking only)
    if(bIsPlayer) {
      // If so, use user inputs
      ownedBy = enuOwnerShip.OwnedByPlayer;
      // Only the player's craft gets a powerup controller and a weapon flagged as the player's; an
      // opponent's powerupController stays unset.
      hovercraftWeapon.SetBelongsToPlayer();
      // Create powerupcontroller
      powerupController = (scrPowerupController) gameObject.AddComponent(typeof(scrPowerupController));
      powerupController.Initialize(this);
    } else {
      // Just initialize it otherwise.. inputs will be sent via networking
      ownedBy = enuOwnerShip.OwnedByOpponent;
      // Opponents are retagged and start with an empty network state, so their speed is 0 until
      // the first packet arrives.
      tag = "tagOpponent";
      struLastReceivedState = new struNetworkState();
    }
    
    // Use the right texture according to the color
    string strPlayerColor = scrGameController.GetPlayerColor(iPlayernumber);
    // The color string from the game controller is appended to the texture path for both the hull
    // and the window.
    renderer.material.mainTexture = (Texture) Resources.Load("HovercraftTextures/texHovercraft" + strPlayerColor);
    transform.FindChild("modHovercraftwindow").gameObject.renderer.material.mainTexture = (Texture) Resources.Load("HovercraftTextures/texHovercraftwindow" + strPlayerColor);
    
    // Initialize current race progress
    iCurrentLap = 0;
    iCurrentTrackPoint = 0;
    // Start the engine
    fTimeOfLastReset = Time.time;
    objAudioSource1.clip = sndEngine;
    objAudioSource1.Play();
  }
  
  /// <summary>
  /// Creates four child objects at ±0.35 x and ±0.45 z, each carrying a WheelCollider. Under each
  /// goes a "WheelFriction" child with a weightless kinematic rigidbody, a trigger box and a
  /// scrWheelFriction initialized with the hull's drag. Positive z is the front axle.
  /// </summary>
  void CreateWheels() {
    GameObject newWheelObject = null;
    // NOTE: refactoring won't work here..
    for(int i = 0; i < 4; i++) {
      newWheelObject = null;
      switch(i) {
        case 0:
          newWheelObject = new GameObject("WheelColliderFL");
          newWheelObject.transform.parent = transform;
          newWheelObject.transform.localPosition = new Vector3(-0.35f, scrSettings.fHOVER_WHEELHEIGHT, 0.45f);
        break;
        case 1:
          newWheelObject = new GameObject("WheelColliderFR");
          newWheelObject.transform.parent = transform;
          newWheelObject.transform.localPosition = new Vector3(0.35f, scrSettings.fHOVER_WHEELHEIGHT, 0.45f);
        break;
        case 2:
          newWheelObject = new GameObject("WheelColliderRL");
          newWheelObject.transform.parent = transform;
          newWheelObject.transform.localPosition = new Vector3(-0.35f, scrSettings.fHOVER_WHEELHEIGHT, -0.45f);
        break;
        case 3:
          newWheelObject = new GameObject("WheelColliderRR");
          newWheelObject.transform.parent = transform;
          newWheelObject.transform.localPosition = new Vector3(0.35f, scrSettings.fHOVER_WHEELHEIGHT, -0.45f);
        break;
      }
      newWheelObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
      
      // Add wheelCollider script
      WheelCollider newWheel = (WheelCollider) newWheelObject.AddComponent(typeof(WheelCollider));
      SetupWheelCollider(newWheel);
      // Stored by loop index, so the array order matches the switch cases.
      arrWheelComponents[i] = newWheel;
      
      // Create friction checker
      GameObject wheelFrictionHolder = new GameObject ("WheelFriction");
      wheelFrictionHolder.transform.parent = newWheelObject.transform;
      wheelFrictionHolder.transform.localPosition = Vector3.zero;
      wheelFrictionHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
      wheelFrictionHolder.transform.localScale = Vector3.one;
      wheelFrictionHolder.tag = "tagWheelCollider";
      // Being kinematic and gravity-free, the rigidbody lets the trigger box report contacts
      // without physics moving the holder away from its wheel.
      Rigidbody rigidFH = (Rigidbody) wheelFrictionHolder.AddComponent(typeof(Rigidbody));
      rigidFH.mass = 0.01f;
      rigidFH.drag = 0;
      rigidFH.angularDrag = 0;
      rigidFH.useGravity = false;
      rigidFH.isKinematic = true;
      BoxCollider boxFH = (BoxCollider) wheelFrictionHolder.AddComponent(typeof(BoxCollider));
      boxFH.isTrigger = true;
      boxFH.center = Vector3.zero;
      ((scrWheelFriction) wheelFrictionHolder.AddComponent(typeof(scrWheelFriction))).Initialize(rigidbody.drag);
    }
  }
  
  /// <summary>
  /// suspensionSpring and the friction curves are structs, so each is copied, changed and assigned
  /// back; changing the copy alone would have no effect.
  /// </summary>
  void SetupWheelCollider(WheelCollider objWheelCollider) {
    objWheelCollider.center = Vector3.zero;
    objWheelCollider.radius = scrSettings.fHOVER_WHEELRADIUS;
    objWheelCollider.suspensionDistance = scrSettings.fHOVER_WHEELSUSPDISTANCE;
    JointSpring wheelSpring = objWheelCollider.suspensionSpring;
    wheelSpring.spring = scrSettings.fHOVER_WHEELSUSPSPRING;
    wheelSpring.damper = scrSettings.fHOVER_WHEELSUSPDAMPER;
    wheelSpring.targetPosition = scrSettings.fHOVER_WHEELSUSPTARGET;
    objWheelCollider.suspensionSpring = wheelSpring;
    objWheelCollider.mass = scrSettings.fHOVER_WHEELMASS;
    WheelFrictionCurve wheelFC = objWheelCollider.forwardFriction;
    wheelFC.stiffness = scrSettings.fHOVER_WHEELFORWARDFRICTION;
    objWheelCollider.forwardFriction = wheelFC;
    wheelFC = objWheelCollider.sidewaysFriction;
    wheelFC.stiffness = scrSettings.fHOVER_WHEELSIDEWAYFRICTION;
    objWheelCollider.sidewaysFriction = wheelFC;
  }
#endregion

#region Routines
  /// <summary>
  /// Impacts use the second source, one sound at a time: a hit while a sound is still playing is
  /// silent, and objects tagged tagNoHitSound never make a sound. Pylons get their own clip.
  /// Otherwise an impact force of 12 picks the soft clip and 25 the hard one, with 17 as the
  /// threshold.
  /// </summary>
  void OnCollisionEnter(Collision objCollisionInfo) {
    // Play appropriate sound according to impact
    if(!objAudioSource2.isPlaying && objCollisionInfo.collider.gameObject.tag != "tagNoHitSound") {
      if (objCollisionInfo.collider.gameObject.tag == "tagPylon")
        objAudioSource2.clip = sndCollisionPylon;
      else if (objCollisionInfo.impactForceSum.magnitude < 17f)
        objAudioSource2.clip = sndCollision1;
      else
        objAudioSource2.clip = sndCollision2;
      objAudioSource2.Play();
    }
  }
  
  // Check player input for updates
  void Update () {
    // Only get the inputs if the race is on
    if(gameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing && ownedBy == enuOwnerShip.OwnedByPlayer) {
      // Check for resets
      if(inputController.TimeOfLastInput < fTimeOfLastReset)
        fTimeOfLastTrackPoint = Time.time;
      // The check just above keeps refreshing the watchdog while no input has come since the last
      // reset, so an idle player is not reset again and again. A reset happens on the reset input
      // or when the watchdog runs out; for example, with a 5 s limit and the last track point at
      // 10 s, it fires at 15.01 s.
      if(inputController.ResetCar || (fTimeOfLastTrackPoint > 0 && Time.time > fTimeOfLastTrackPoint + scrSettings.fHOVER_TIMETOWAITTOFORCERESET)) {
        fTimeOfLastTrackPoint = Time.time;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // Velocities are zeroed and the body made kinematic, so the craft hangs 4.5 units above
        // the last legal vertex until the reset completes.
        rigidbody.isKinematic = true;
        Vector3 vecPos = tractionController.GetVertexPosition(tractionController.LastLegalVertexNr);
        transform.position = new Vector3(vecPos.x, vecPos.y + 4.5f, vecPos.z);
        // The craft is aimed at the vertex three ahead; the next line keeps only the yaw so it
        // sits level.
        transform.LookAt(tractionController.GetVertexPosition(tractionController.GetNextVertex(tractionController.LastLegalVertexNr, 3)));
        transform.rotation = Quaternion.Euler(new Vector3(0f, gameObject.transform.rotation.eulerAngles.y, 0f));
        fTimeOfReset = Time.time;
      }
      // Fire?
      if(inputController.Fire)
        powerupController.Hovercraftontroller_PlayerFired();
    } else {
      // While not racing, or for an opponent, the watchdog is kept fresh so a forced reset cannot
      // fire at race start.
      fTimeOfLastTrackPoint = Time.time;
    }
    
    // Complete the reset
    if(fTimeOfReset > 0 && Time.time > fTimeOfReset + scrSettings.fHOVER_TIMETOWAITAFTERRESET) {
      // Runs for any ownership: it restores physics, records the reset time, clears the hold and
      // restarts the watchdog.
      rigidbody.isKinematic = false;
      fTimeOfLastReset = Time.time;
      fTimeOfReset = 0;
      fTimeOfLastTrackPoint = Time.time;
    }
    
    // Turbo expiry: after fHOVER_TIMETURBOLASTS both turbo values return to 0, which stops the
    // force in FixedUpdate.
    if(fTimeOfLastTurboApplied > 0 && Time.time > fTimeOfLastTurboApplied + scrSettings.fHOVER_TIMETURBOLASTS) {
      fTimeOfLastTurboApplied = 0;
      fTurboFactorToApply = 0;
    }
  }
  
  // Physics loop
  void FixedUpdate () {
    // Update vehicle speed (forewards)
    fVehicleSpeed = Vector3.Dot(rigidbody.velocity, transform.forward);
    
    // Process inputs for forces to the wheels
    float fInputSpeed = 0.0f;
    float fBrakeBackwardsForce = 0.0f;
    float fBrakeForwardsForce = 0.0f;
    float fInputSteering = 0.0f;
    // Player input: speed gets a low-speed boost factor of 1 + clamp(1 - v/30, 0, 1) *
    // fHOVER_SPEEDINCREASEFACTOR, which is full at v = 0, half at v = 15 and gone from v = 30;
    // reversing is clamped to the full boost. Steering is scaled by 1 - min(v *
    // fHOVER_STEERDAMPER, 0.7), so at least 30% always remains. Speed is then scaled by 1 -
    // fHOVER_SB_FACTOR * PositionFactor.
    if (ownedBy == enuOwnerShip.OwnedByPlayer) {
      // Set speed
      fInputSpeed = inputController.BikeSpeed * scrSettings.fHOVER_SPEEDFACTOR * (1 + Mathf.Max(Mathf.Min(1 - fVehicleSpeed / 30f, 1), 0) * scrSettings.fHOVER_SPEEDINCREASEFACTOR);
      // Set brake 1
      fBrakeBackwardsForce = inputController.BrakePower * scrSettings.fHOVER_BRAKEFACTOR;
      // Set brake 2
      fBrakeForwardsForce = inputController.BrakePower * scrSettings.fHOVER_REVERSESPEEDFACTOR;
      // Set steering
      fInputSteering = inputController.SteerDirection * (1 - Mathf.Min(fVehicleSpeed * scrSettings.fHOVER_STEERDAMPER, 0.7f)) * scrSettings.fHOVER_STEERFACTOR;
      // Set extra speed for driving position
      fInputSpeed = fInputSpeed * (1 + scrSettings.fHOVER_SB_FACTOR * (-gameController.PositionFactor));
      
      // Autobraking
      if(inputController.BrakePower < 1) {
        // Autobrake, which runs unless the brake is fully pressed: three vertices ahead of the
        // current track point are taken. The line through the first two is stretched 20 times, and
        // the third vertex's distance from that line measures how sharply the track bends there.
        Vector3 vecFirstBrakeVertex = tractionController.GetVertexPosition(tractionController.GetNextVertex(iCurrentTrackPoint, scrSettings.fHOVER_AB_DIRLINESTARTPOINT));
        Vector3 vecSecondBrakeVertex = tractionController.GetVertexPosition(tractionController.GetNextVertex(iCurrentTrackPoint, scrSettings.fHOVER_AB_DIRLINESTARTPOINT + scrSettings.fHOVER_AB_DIRLINELENGHT));
        Vector3 vecThirdBrakeVertex = tractionController.GetVertexPosition(tractionController.GetNextVertex(iCurrentTrackPoint, scrSettings.fHOVER_AB_DIRLINESTARTPOINT + scrSettings.fHOVER_AB_DIRLINELENGHT + scrSettings.fHOVER_AB_POINTTOCHECK));
        Vector3 vecCendBrakeVertex = vecFirstBrakeVertex + ((vecSecondBrakeVertex - vecFirstBrakeVertex) * 20f);
        Vector3 vecNearestBrakePoint = scrHelper.GetClosestPointOnLine(vecFirstBrakeVertex, vecCendBrakeVertex, vecThirdBrakeVertex);
        float fDistanceToCorner = (vecThirdBrakeVertex - vecNearestBrakePoint).magnitude;
        // Allowed speed falls with that bend distance but never below 15. For example, if
        // fHOVER_MAXSPEED were 60, the distance 10 and the combined factors 2, the limit would be
        // 40.
        float fMaxBrakeSpeed = Mathf.Max(scrSettings.fHOVER_MAXSPEED - (fDistanceToCorner * scrSettings.fHOVER_AB_FACTOR * scrSettings.arrLevelAutoBrakeFactor[gameController.LevelIndex]), 15);
        // Only above the limit does the autobrake replace the manual brake value, with force
        // proportional to the excess; at speed 50 against a limit of 40 the factor is 10 *
        // fHOVER_AB_BRAKEFACTOR.
        if(fMaxBrakeSpeed < fVehicleSpeed) {
          float fBrakeFactor = (fVehicleSpeed - fMaxBrakeSpeed) * scrSettings.fHOVER_AB_BRAKEFACTOR;
          fBrakeBackwardsForce = scrSettings.fHOVER_BRAKEFACTOR * fBrakeFactor;
        }
      }
      
    } else if (ownedBy == enuOwnerShip.OwnedByOpponent) {
      // Opponents drive only from the last received speed; brakes and steering stay 0, and pose
      // comes from network updates.
      fInputSpeed = struLastReceivedState.fBikeSpeed * scrSettings.fHOVER_SPEEDFACTOR * (1 + Mathf.Max(Mathf.Min(1 - fVehicleSpeed / 30f, 1), 0) * scrSettings.fHOVER_SPEEDINCREASEFACTOR);
      fBrakeBackwardsForce = 0;
      fBrakeForwardsForce = 0;
      fInputSteering = 0;
    }
    
    // Apply motor torque and brakes to all wheels
    foreach (Component wheel in arrWheelComponents) {
      if(wheel == null) continue;
      // Change friction of wheel to corresponding forward speed
      WheelCollider wheelColliderObject = (WheelCollider) wheel;
      WheelFrictionCurve wheelFC = wheelColliderObject.sidewaysFriction;
      // Sideways grip drops as |speed| grows, down to a floor of 0.002; for example, base 1 with a
      // decrease factor of 0.01 gives 0.5 at speed 50.
      wheelFC.stiffness = Mathf.Max(scrSettings.fHOVER_WHEELSIDEWAYFRICTION - Mathf.Abs(fVehicleSpeed) * scrSettings.fHOVER_FRICTIONDECREASEFACTOR, 0.002f);
      wheelColliderObject.sidewaysFriction = wheelFC;
      // Front wheels get the (1 - ratio) share of motor and brake torque, and rear wheels the
      // ratio share.
      if(wheel.gameObject.transform.localPosition.z > 0) {
        // Check if in pregame, then pull handbrake full
        if(gameController.CurrentRaceState_ != scrGameController.enuRaceState.Racing) {
          wheelColliderObject.motorTorque = 0;
          // Outside the Racing state every wheel is held by the full brake factor, split front and
          // rear, and motor torque is 0.
          wheelColliderObject.brakeTorque = scrSettings.fHOVER_BRAKEFACTOR * (1 - scrSettings.fHOVER_BRAKEFRONTREARRATIO);
        } else {
          // Only the front wheels steer.
          wheelColliderObject.steerAngle = fInputSteering;
          fGivenSteerDirection = wheelColliderObject.steerAngle;
          wheelColliderObject.motorTorque = fInputSpeed * (1 - scrSettings.fHOVER_MOTORFRONTREARRATIO);
          // The front wheels brake only while moving forward at 0.1 or more, so they do not fight
          // reversing.
          if(fBrakeBackwardsForce > 0 && fVehicleSpeed >= 0.1f)
            wheelColliderObject.brakeTorque = fBrakeBackwardsForce * (1 - scrSettings.fHOVER_BRAKEFRONTREARRATIO);
          else
            wheelColliderObject.brakeTorque = 0f;
        }
      } else {
        // Check if in pregame, then pull handbrake full
        if(gameController.CurrentRaceState_ != scrGameController.enuRaceState.Racing) {
          wheelColliderObject.motorTorque = 0;
          wheelColliderObject.brakeTorque = scrSettings.fHOVER_BRAKEFACTOR * scrSettings.fHOVER_BRAKEFRONTREARRATIO;
        } else {
          wheelColliderObject.motorTorque = fInputSpeed * scrSettings.fHOVER_MOTORFRONTREARRATIO;
          // Below 0.1 forward speed, braking turns into reverse: the rear brake is released and
          // negative motor torque from fBrakeForwardsForce drives the craft backward.
          if(fBrakeBackwardsForce > 0) {
            // Create reverse if going slow...
            if(fVehicleSpeed < 0.1f) {
              wheelColliderObject.brakeTorque = 0f;
              wheelColliderObject.motorTorque = fBrakeForwardsForce * -1;
            } else
              wheelColliderObject.brakeTorque = fBrakeBackwardsForce * scrSettings.fHOVER_BRAKEFRONTREARRATIO;
          } else
              wheelColliderObject.brakeTorque = 0f;
        }
      }
    }
    
    // Set dynamic angular drag to decrease the ease of turning while going faster
    rigidbody.angularDrag = Mathf.Max(1.0f + fVehicleSpeed * scrSettings.fHOVER_ANGULARDRAGINCREASEFACTOR, 0);
    
    // Turbo force is applied every physics step along the craft's facing until Update clears it.
    if(fTurboFactorToApply > 0) {
      rigidbody.AddForce(transform.forward * fTurboFactorToApply);
    }
    
    // Increase engine sounds due to speed
    objAudioSource1.pitch = (0.5f + Mathf.Abs(fVehicleSpeed) / scrSettings.fHOVER_MAXSPEED * 1.5f);
  }
#endregion
#region Network functions
  // Network serialize state so the multiplayer game transfers state between games
  void OnSerializeNetworkView(BitStream objStream, NetworkMessageInfo objInfo) {
    // Unity runs this both when writing and when reading, with the same Serialize calls, so the
    // order of the six fields must match on both sides.
    float fLagValue = 0;
    float fCarSpeed = 0;
    Vector3 vecCarPosition = Vector3.zero;
    Quaternion quaCarRotation = new Quaternion();
    Vector3 vecCarVelocity = Vector3.zero;
    Vector3 vecCarAngularVelocity = Vector3.zero;
    // The owner sends live values with lag 0; a server relays an opponent's stored state with lag
    // set to the time since its snapshot, so receivers can rebase the timestamp.
    if (ownedBy == enuOwnerShip.OwnedByPlayer) {
      // If in-control of the current object, simply send data
      fLagValue = 0f;
      fCarSpeed = inputController.BikeSpeed;
      vecCarPosition = transform.position;
      quaCarRotation = transform.rotation;
      vecCarVelocity = rigidbody.velocity;
      vecCarAngularVelocity = rigidbody.angularVelocity;
    } else if (ownedBy == enuOwnerShip.OwnedByOpponent && Network.peerType == NetworkPeerType.Server) {
      // If the object is an opponent AND this is the server, then send recalculated info
      fLagValue = ((float) Network.time) - struLastReceivedState.fTimeStamp;
      fCarSpeed = struLastReceivedState.fBikeSpeed;
      vecCarPosition = struLastReceivedState.vecPosition;
      quaCarRotation = struLastReceivedState.quaRotation;
      vecCarVelocity = struLastReceivedState.vecVelocity;
      vecCarAngularVelocity = struLastReceivedState.vecAngularVelocity;
    }
    objStream.Serialize(ref fLagValue);
    objStream.Serialize(ref fCarSpeed);
    objStream.Serialize(ref vecCarPosition);
    objStream.Serialize(ref quaCarRotation);
    objStream.Serialize(ref vecCarVelocity);
    objStream.Serialize(ref vecCarAngularVelocity);
    // If receiving state (eg, in non-server mode):
    if(objStream.isReading && ((float) objInfo.timestamp) - fLagValue > struLastReceivedState.fTimeStamp) {
      // Save last received state
      struLastReceivedState.fTimeStamp = ((float) objInfo.timestamp) - fLagValue;
      struLastReceivedState.fBikeSpeed = fCarSpeed;
      struLastReceivedState.vecPosition = vecCarPosition;
      struLastReceivedState.quaRotation = quaCarRotation;
      struLastReceivedState.vecVelocity = vecCarVelocity;
      struLastReceivedState.vecAngularVelocity = vecCarAngularVelocity;
      // Calculate lagging
      float fAngle = (((float) Network.time) - struLastReceivedState.fTimeStamp) * struLastReceivedState.vecAngularVelocity.magnitude * Mathf.Rad2Deg;
      Quaternion quaRotationDelta = Quaternion.AngleAxis(fAngle, struLastReceivedState.vecAngularVelocity);
      // Set it to the car at the moment
      transform.rotation = quaRotationDelta * struLastReceivedState.quaRotation;
      transform.position = vecCarPosition + (vecCarVelocity * ((float) (Network.time - struLastReceivedState.fTimeStamp)));
      rigidbody.angularVelocity = vecCarAngularVelocity;
      rigidbody.velocity = vecCarVelocity;
    }
  }
#endregion
  
#region Events
  /// <summary>
  /// For the player, a new track point refreshes the watchdog and the game controller returns the
  /// new lap count. For an opponent, the lap count is simply incremented.
  /// </summary>
  public void TractionControl_NewTrackPoint(int iNewTrackPoint, bool bNewLap) {
    iCurrentTrackPoint = iNewTrackPoint;
    if (ownedBy == enuOwnerShip.OwnedByPlayer) {
      fTimeOfLastTrackPoint = Time.time;
      if(bNewLap) {
        iCurrentLap = gameController.HovercraftController_ReportEndOfLap(iCurrentLap);
      }
    } else if (bNewLap) {
      // Just increase (for now..)
      iCurrentLap++;
    }
  }
  
  /// <summary>
  /// Pickups count only while racing.
  /// </summary>
  public void PickupPowerup_PickedUp() {
    if(gameController.CurrentRaceState_ == scrGameController.enuRaceState.Racing)
      powerupController.Hovercraft_NewPickup();
  }
#endregion
  
  // Powerups
  
  public float PowerupController_LoadPowerup(scrPowerupController.enuPowerUpType powerupToLoad) {
    // In multiplayer, two view IDs are allocated, because dice use both and a rocket uses the
    // first. The weapon is loaded locally, and the same IDs go by RPC to the other peers so that
    // their weapon instances share network views.
    if (gameController.RunningMultiplayer == true) {
      NetworkViewID[] viewID = new NetworkViewID[2];
      for (int i = 0; i < 2; i++)
        viewID[i] = Network.AllocateViewID();
      hovercraftWeapon.LoadWeapon(powerupToLoad, viewID);
      networkView.RPC("RPC_LoadPowerup", RPCMode.Others, scrPowerupController.FromPowerupToInt(powerupToLoad), viewID[0], viewID[1]);
    } else {
      hovercraftWeapon.LoadWeapon(powerupToLoad);
    }
    // Always returns 0.
    return 0;
  }
  
  /// <summary>
  /// Fires locally from the current pose, then sends that same pose by RPC so the other peers fire
  /// from the same place.
  /// </summary>
  public void PowerupController_FirePowerup(scrPowerupController.enuPowerUpType powerupToFire) {
    FirePowerUp(powerupToFire, transform.position, transform.rotation, rigidbody.velocity);
    if (gameController.RunningMultiplayer == true)
      networkView.RPC("RPC_FirePowerup", RPCMode.Others, scrPowerupController.FromPowerupToInt(powerupToFire), transform.position, transform.rotation, rigidbody.velocity);
  }
  
  /// <summary>
  /// Shared by local firing and the RPC; Nitro also starts the turbo timer read by Update and
  /// FixedUpdate.
  /// </summary>
  private void FirePowerUp(scrPowerupController.enuPowerUpType powerupToFire, Vector3 vecHovercraftPosition, Quaternion quaHovercraftRotation, Vector3 vecHovercraftVelocity) {
    hovercraftWeapon.FireWeapon(powerupToFire, vecHovercraftPosition, quaHovercraftRotation, vecHovercraftVelocity);
    if(powerupToFire == scrPowerupController.enuPowerUpType.Nitro) {
      fTurboFactorToApply = scrSettings.fHOVER_TURBOFACTOR;
      fTimeOfLastTurboApplied = Time.time;
    }
  } 
  
  // Propeller speed (own input or last received state)
  public float GetPropellerSpeed() {
    // Player crafts report live input, opponents report their last received speed, and an unset
    // craft reports 0.
    if (ownedBy == enuOwnerShip.OwnedByPlayer)
      return inputController.BikeSpeed;
    if (ownedBy == enuOwnerShip.OwnedByOpponent)
      return struLastReceivedState.fBikeSpeed;
    return 0;
  }
  
  // RPC
  [RPC]
  private void RPC_LoadPowerup(int iPowerupNr, NetworkViewID viewID1, NetworkViewID viewID2) {
    // Receives the sender's view IDs so the mirrored weapon objects use the same network views.
    hovercraftWeapon.LoadWeapon(scrPowerupController.FromIntToPowerup(iPowerupNr), new NetworkViewID[]{viewID1,viewID2});
  }
  
  [RPC]
  private void RPC_FirePowerup(int iPowerupNr, Vector3 vecHovercraftPosition, Quaternion quaHovercraftRotation, Vector3 vecHovercraftVelocity) {
    // Fires from the sender's pose rather than this peer's copy of the craft.
    FirePowerUp(scrPowerupController.FromIntToPowerup(iPowerupNr), vecHovercraftPosition, quaHovercraftRotation, vecHovercraftVelocity);
  }
  
}
