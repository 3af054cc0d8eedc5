/*
 * Sets up a car object for one role at a time (garage preview, local player, police or thief AI,
 * or networked remote) by removing or disabling the sibling components and child objects that role
 * does not use. Awake caches the components. If a mode was chosen in the inspector, Awake builds a
 * fresh setting and calls SetMode, which deactivates the object, runs ConfigMode and reactivates
 * it, so OnDisable and OnEnable wrap each reconfiguration. The static factories instantiate a car
 * locally or through PhotonNetwork, load its stored settings by prefab name, then call SetMode.
 * Each frame, brake lights follow controller input and engine damage particles follow mesh damage,
 * while siren and police lights are kept in step with the camera mode.
 */
using UnityEngine;
using System.Collections.Generic;
using EVP;

/// <summary>
/// Every instance method is virtual, so a subclass can override any lifecycle, mode or effect step.
/// </summary>
public class Car : MonoBehaviour
{
    public enum CarClass
    {
        A, B, C
    }

    public enum GameState
    {
        Unlocked, Locked
    }

    // Default mode used to initialize car when added to scene
    public enum Mode
    {
        None, Player, Police, Thief, Garage, Remote
    }

    /// <summary>
    /// Raised from OnCollisionEnter with this car as sender; the field stays null until someone
    /// subscribes with +=.
    /// </summary>
    public delegate void OnCollisionEvent(Car sender, Collision collision);
    public OnCollisionEvent onCollisionEnter;

    /// <summary>
    /// A mode of None makes Awake skip setup, leaving gameSetting unassigned until InitializeCar
    /// supplies stored settings; any other value configures the car immediately.
    /// </summary>
    [Header("Car Settings")]
    [Space(5)]
    public Mode mode;

    // Keep reference for injected objects
    public GameObject carInterior;
    /// <summary>
    /// Read only in OnCameraChanged, and only has an effect in Player mode, because only that mode
    /// fills lods.
    /// </summary>
    public bool hideMeshInInteriorCam;
    /// <summary>
    /// Player mode keeps this camera but disables it; Garage, Police, Thief and Remote destroy its
    /// object.
    /// </summary>
    public Camera rearViewCamera;
    /// <summary>
    /// Iterated every frame by SwitchBrakeLights with no null checks, so the array and each entry
    /// must be assigned.
    /// </summary>
    public LensFlare[] brakeLights;

    [Header("Police Settings")]
    [Space(5)]
    public LensFlare[] policeLights;
    public AudioSource policeSiren;
    /// <summary>
    /// Iterated in OnCameraChanged only when carInterior is set; null entries are skipped, but the
    /// array itself must exist.
    /// </summary>
    public MeshRenderer[] policeRenderersHideOnAttachCamera;

    [Header("Car Effects")]
    [Space(5)]
    public ParticleSystem engineDamageParticleSystem;

    /// <summary>
    /// Assigned fresh in Awake or from storage in InitializeCar, and replaced by Unlock. The
    /// pass-through properties below and ConfigMode's isPoliceCar checks read through it, so it
    /// must be set before any of them run.
    /// </summary>
    public GameSettings.CarGameSetting gameSetting { get; private set; }

    // Components
    public VehicleController controller { get; private set; }
    public VehicleAudio vehicleAudio { get; private set; }
    public VehicleDamage damage { get; private set; }
    public RigidbodyPause rigidbodyPause { get; private set; }
    public VehicleCameraController cameraController { get; private set; }
    public MapMarker mapMarker { get; private set; }
    /// <summary>
    /// Assigned from outside this class; OnEnable and OnDisable show and hide its marker object.
    /// </summary>
    public Radar.RadarMarker radarMarker { get; set; }
    public VehiclePoliceAI policeAI { get; private set; }
    public VehicleThiefAI thiefAI { get; private set; }
    public VehicleNetworkTestAI ntTestAI { get; private set; }
    public VehicleNavMeshAgent agent { get; private set; }
    public VehicleHealth health { get; private set; }
    public PhotonView photonView { get; private set; }
    public CarPhotonViewController carPhotonViewManager { get; private set; }

    /// <summary>
    /// Remembered by RearViewCamera so RestoreCurrentCamera can re-enable it, which means
    /// RearViewCamera must run first.
    /// </summary>
    protected Camera currentCamera;
    /// <summary>
    /// Filled only in Player mode; it stays null in every other mode, which OnCameraChanged checks
    /// before hiding meshes.
    /// </summary>
    protected List<GameObject> lods;

    public GameState currentState { get { return gameSetting.currentState; } }
    public bool isPoliceCar { get { return gameSetting.isPoliceCar; } }
    public int credits { get { return gameSetting.credits; } }
    public string prefabName { get { return gameSetting.name; } }
    public int index { get { return gameSetting.index; } }
    public CarClass carClass { get { return gameSetting.carClass; } }
    public float currentGear { get { return vehicleAudio.simulatedGear; } }
    public float engineRPM { get { return vehicleAudio.simulatedEngineRpm; } }
    /// <summary>
    /// The absolute value makes reversing report a positive speed.
    /// </summary>
    public float speed { get { return Mathf.Abs(controller.speed); } }
    public float maxEngineRPM { get { return controller.maxDriveForce; } }

    // Collectable mode
    public bool collectableIsDone { get; private set; }
    public int collectableRemainingItems { get; private set; }
    public int collectableTotalItems { get; private set; }

    /// <summary>
    /// Records that DamageEffects has started the particles, so Play and Stop are called once per
    /// threshold crossing instead of every frame.
    /// </summary>
    protected bool playingEffects;

    #region Object Events

    protected virtual void Awake()
    {
        // Init components
        controller = GetComponent<VehicleController>();
        vehicleAudio = GetComponent<VehicleAudio>();
        damage = GetComponent<VehicleDamage>();
        rigidbodyPause = GetComponent<RigidbodyPause>();
        // This searches the whole scene, not this object, so all cars share one camera controller;
        // Garage mode destroys that shared component.
        cameraController = FindObjectOfType<VehicleCameraController>();
        mapMarker = GetComponent<MapMarker>();
        policeAI = GetComponent<VehiclePoliceAI>();
        thiefAI = GetComponent<VehicleThiefAI>();
        ntTestAI = GetComponent<VehicleNetworkTestAI>();
        agent = GetComponentInChildren<VehicleNavMeshAgent>();
        health = GetComponent<VehicleHealth>();
        photonView = GetComponent<PhotonView>();
        carPhotonViewManager = GetComponent<CarPhotonViewController>();

        // Only a car placed with a mode already set configures itself here; Police gets
        // isPoliceCar set by hand because the fresh setting carries no stored data.
        if (mode != Mode.None)
        {
            gameSetting = new GameSettings.CarGameSetting();
            if (mode == Mode.Police)
                gameSetting.isPoliceCar = true;
            SetMode(mode);
        }

        // Makes sure the damage particles start stopped whatever their own play settings are.
        StopEffects();
    }

    /// <summary>
    /// Subscription is paired with the removal in OnDisable. Because SetMode deactivates and
    /// reactivates the object, each reconfiguration unsubscribes and resubscribes once, so the
    /// handler is not attached twice.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (health != null)
        {
            health.onDecrease += Health_OnDecrease;
        }

        if (mapMarker != null)
        {
            mapMarker.Show();
        }

        if (radarMarker != null)
        {
            radarMarker.marker.gameObject.SetActive(true);
        }
    }

    protected virtual void OnDisable()
    {
        if (health != null)
        {
            health.onDecrease -= Health_OnDecrease;
        }

        if (mapMarker != null)
        {
            mapMarker.Hide();
        }

        if (radarMarker != null)
        {
            radarMarker.marker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The controller is never removed by ConfigMode, so it is available here in every mode. Brake
    /// lights light up when either the foot brake or the handbrake input is positive.
    /// </summary>
    protected virtual void Update()
    {
        SwitchBrakeLights(controller.brakeInput > 0 || controller.handbrakeInput > 0);
        DamageEffects();
    }

    #endregion

    #region Modes Controll

    // Set new mode. Deactivate and reactivate object to reset network to update data
    public virtual void SetMode(Mode mode)
    {
        // Deactivating first fires OnDisable, which unhooks health and hides the markers.
        // ConfigMode then runs while the object is inactive, and SetActive(true) fires OnEnable so
        // the markers and handlers come back for the new role.
        gameObject.SetActive(false);
        this.mode = mode; 
        ConfigMode();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Brake lights are switched off first so a role change never leaves them lit. Each case
    /// removes what that role does not need. Player disables the agent and interior instead of
    /// destroying them, and OnCameraChanged toggles the interior later. None leaves the car
    /// untouched.
    /// </summary>
    protected virtual void ConfigMode()
    {
        SwitchBrakeLights(false);

        switch (mode)
        {
            case Mode.None:

                break;

            // Destroy componets to show preview car
            case Mode.Garage:

                // Destroy componets
                if (agent != null) Destroy(agent.gameObject);
                if (policeAI != null) Destroy(policeAI);
                if (thiefAI != null) Destroy(thiefAI);
                if (ntTestAI != null) Destroy(ntTestAI);
                if (health != null) Destroy(health);
                if (mapMarker != null) Destroy(mapMarker);
                if (carInterior != null) Destroy(carInterior);
                if (rearViewCamera != null) Destroy(rearViewCamera.gameObject);
                if (rigidbodyPause != null) Destroy(rigidbodyPause);
                if (damage != null) Destroy(damage);
                if (vehicleAudio) Destroy(vehicleAudio);

                var tireEffects = GetComponent<EVP.VehicleTireEffects>();
                if (tireEffects != null) Destroy(tireEffects);

                var viewConfig = GetComponent<EVP.VehicleViewConfig>();
                if (viewConfig != null) Destroy(viewConfig);

                var visuals = GetComponent<EVP.VehicleVisuals>();
                if (visuals != null) Destroy(visuals);

                if (cameraController != null) Destroy(cameraController);

                var brakeLightsTransform = transform.FindChild("BrakeLigths");
                if (brakeLightsTransform != null) Destroy(brakeLightsTransform.gameObject);

                var driverFrontPivot = transform.FindChild("DriverFrontPivot");
                if (driverFrontPivot != null) Destroy(driverFrontPivot.gameObject);

                var audioTransform = transform.FindChild("Audio");
                if (audioTransform != null) Destroy(audioTransform.gameObject);

                if (carPhotonViewManager != null) Destroy(carPhotonViewManager);
                if (photonView != null) Destroy(photonView);

                // Set Lods
                foreach (var lodGroup in GetComponentsInChildren<LODGroup>())
                {
                    // With indices {0} and heights {0f}, a group with LOD0 to LOD3 keeps only LOD0
                    // with transition 0, so it shows at full detail at any distance, and the
                    // renderers of LOD1 to LOD3 are destroyed.
                    SetLODs(lodGroup, new int[] {0}, new float[] {0f});
                }

                // A police car on display shows its lights with a silent siren.
                if (isPoliceCar)
                {
                    StopPoliceSiren();
                    TurnOnPoliceLights();
                }

                // Destroy particles
                if (engineDamageParticleSystem != null)
                {
                    Destroy(engineDamageParticleSystem.gameObject);
                }

                break;

            // Destroy unused componets
            case Mode.Player:

                // Destroy componets
                if (agent != null) agent.gameObject.SetActive(false);
                if (policeAI != null) Destroy(policeAI);
                if (thiefAI != null) Destroy(thiefAI);
                if (health != null) Destroy(health);
                if (carInterior != null) carInterior.gameObject.SetActive(false);

                // The LOD objects are kept so OnCameraChanged can hide the exterior in the
                // interior view.
                lods = new List<GameObject>();
                foreach (var lodGroup in GetComponentsInChildren<LODGroup>())
                {
                    SetLODs(lodGroup, new int[] { 0 }, new float[] { 0f });
                    lods.Add(lodGroup.gameObject);
                }
                if (rearViewCamera != null) rearViewCamera.enabled = false;

                if (isPoliceCar)
                {
                    StopPoliceSiren();
                    TurnOffPoliceLights();
                }
                // No null check: Player, Police, Thief and Remote all need a MapMarker, while
                // Garage, which destroys it, never reaches this line.
                mapMarker.isPlayer = true;

                break;

            // Destroy unused componets
            case Mode.Police:

                // Destroy componets
                if (thiefAI != null) Destroy(thiefAI);
                if (ntTestAI != null) Destroy(ntTestAI);
                if (carInterior != null) Destroy(carInterior);
                if (rearViewCamera != null) Destroy(rearViewCamera.gameObject);
                if (damage != null) Destroy(damage);

                var policeViewConfig = GetComponent<EVP.VehicleViewConfig>();
                if (policeViewConfig != null) Destroy(policeViewConfig);

                var policeVisuals = GetComponent<EVP.VehicleVisuals>();
                if (policeVisuals != null) Destroy(policeVisuals);

                var policeDriverFrontPivot = transform.FindChild("DriverFrontPivot");
                if (policeDriverFrontPivot != null) Destroy(policeDriverFrontPivot.gameObject);

                if (carPhotonViewManager != null) Destroy(carPhotonViewManager);
                if (photonView != null) Destroy(photonView);

                // Set Lods
                foreach (var lodGroup in GetComponentsInChildren<LODGroup>())
                {
                    // Keeps LOD2, LOD3 and LOD4 only. After the rebuild, old LOD2 shows while the
                    // car covers more than 5% of screen height, old LOD3 between 2% and 5%, and
                    // old LOD4 below 2%; the renderers of LOD0 and LOD1 are destroyed.
                    SetLODs(lodGroup, new int[] { 2, 3, 4 }, new float[] { 0.05f, 0.02f, 0f });
                }

                if (isPoliceCar)
                {
                    StopPoliceSiren();
                    TurnOffPoliceLights();
                }
                mapMarker.isPlayer = false;

                break;

            // Destroy unused componets
            case Mode.Thief:

                // Destroy componets
                if (policeAI != null) Destroy(policeAI);
                if (ntTestAI != null) Destroy(ntTestAI);
                if (carInterior != null) Destroy(carInterior);
                if (rearViewCamera != null) Destroy(rearViewCamera.gameObject);
                if (damage != null) Destroy(damage);

                var thiefViewConfig = GetComponent<EVP.VehicleViewConfig>();
                if (thiefViewConfig != null) Destroy(thiefViewConfig);

                var thiefVisuals = GetComponent<EVP.VehicleVisuals>();
                if (thiefVisuals != null) Destroy(thiefVisuals);

                var thiefDriverFrontPivot = transform.FindChild("DriverFrontPivot");
                if (thiefDriverFrontPivot != null) Destroy(thiefDriverFrontPivot.gameObject);

                if (carPhotonViewManager != null) Destroy(carPhotonViewManager);
                if (photonView != null) Destroy(photonView);

                // Set Lods
                foreach (var lodGroup in GetComponentsInChildren<LODGroup>())
                {
                    SetLODs(lodGroup, new int[] { 2, 3, 4 }, new float[] { 0.05f, 0.02f, 0f });
                }

                if (isPoliceCar)
                {
                    StopPoliceSiren();
                    TurnOffPoliceLights();
                }
                mapMarker.isPlayer = false;

                break;

            // Destroy unused componets
            case Mode.Remote:

                // Destroy componets
                if (agent != null) Destroy(agent.gameObject);
                if (policeAI != null) Destroy(policeAI);
                if (thiefAI != null) Destroy(thiefAI);
                if (ntTestAI != null) Destroy(ntTestAI);
                if (health != null) Destroy(health);
                if (carInterior != null) Destroy(carInterior);
                if (rearViewCamera != null) Destroy(rearViewCamera.gameObject);
                if (rigidbodyPause != null) Destroy(rigidbodyPause);
                if (damage != null) Destroy(damage);

                var remoteViewConfig = GetComponent<EVP.VehicleViewConfig>();
                if (remoteViewConfig != null) Destroy(remoteViewConfig);

                var remoteVisuals = GetComponent<EVP.VehicleVisuals>();
                if (remoteVisuals != null) Destroy(remoteVisuals);

                var remoteDriverFrontPivot = transform.FindChild("DriverFrontPivot");
                if (remoteDriverFrontPivot != null) Destroy(remoteDriverFrontPivot.gameObject);

                // Set Lods
                foreach (var lodGroup in GetComponentsInChildren<LODGroup>())
                {
                    SetLODs(lodGroup, new int[] { 2, 3, 4 }, new float[] { 0.05f, 0.02f, 0f });
                }

                if (isPoliceCar)
                {
                    StopPoliceSiren();
                    TurnOffPoliceLights();
                }
                mapMarker.isPlayer = false;

                break;
        }

        //Turn off Ground Material Manager if FX is disable
        if (!PlayerPrefsObject.enableFX())
        {
            VehicleControllerHelper.SetGroundMaterialManager(controller, false);
        }

        // Unload all unused assets, exclutind scene objects removed above
        Resources.UnloadUnusedAssets();
    }

    // Change LOD by camera distance to increase performance
    protected virtual void SetLODs(LODGroup lodGroup, int[] indexLODs, float[] screenRelativeTransitionHeights)
    {
        // indexLODs and screenRelativeTransitionHeights are parallel arrays: the position of a
        // level's index in indexLODs chooses its height. Kept levels stay in their original
        // ascending order, so heights should be given in descending order, as LODGroup expects.
        // Indices missing from the group are ignored.
        var LODs = lodGroup.GetLODs();
        List<LOD> newLODs = new List<LOD>();

        for (int i = 0; i < LODs.Length; i++)
        {
            int index = System.Array.IndexOf(indexLODs, i);
            if (index > -1)
            {
                // LOD is a struct, and writing through the array element changes the array's copy,
                // which is the one added to newLODs.
                LODs[i].screenRelativeTransitionHeight = screenRelativeTransitionHeights[index];
                newLODs.Add(LODs[i]);
            }

            // For a dropped level, the whole GameObject of each renderer is destroyed, children
            // included. A renderer that also belongs to a kept level is destroyed as well.
            for (int j = 0; j < LODs[i].renderers.Length; j++)
            { 
                if (index <= -1)
                {
                    Destroy(LODs[i].renderers[j].gameObject);
                }
            }
        }

        // The group is rebuilt from the kept levels only, so old level numbers shift down: {2,3,4}
        // become 0, 1 and 2.
        lodGroup.SetLODs(newLODs.ToArray());
    }

    #endregion

    /// <summary>
    /// Does nothing in Garage, Police, Thief and Remote, since those modes destroy the damage
    /// component.
    /// </summary>
    public virtual void Repair()
    {
        if (damage != null)
        {
            damage.Repair();
        }
    }

    /// <summary>
    /// Reads the shared controller's current mode, not the parameter. The interior is shown only in
    /// AttachTo. In that view the exterior LOD objects and listed police renderers are hidden when
    /// configured. Police lights change only while the siren is playing: they go off in AttachTo
    /// and back on otherwise.
    /// </summary>
    public virtual void OnCameraChanged(VehicleCameraController.Mode mode)
    {
        // Turn on/off car interior
        if (carInterior != null)
        {
            carInterior.SetActive(cameraController.mode == VehicleCameraController.Mode.AttachTo);

            // Disable all meshs renderers
            if (hideMeshInInteriorCam && lods != null)
            {
                foreach (var lod in lods)
                {
                    lod.SetActive(!(cameraController.mode == VehicleCameraController.Mode.AttachTo));
                }
            }

            // Disable Police Lights in attach mode
            foreach (var renderer in policeRenderersHideOnAttachCamera)
            {
                if (renderer != null)
                {
                    renderer.enabled = !(cameraController.mode == VehicleCameraController.Mode.AttachTo);
                }
            }
        }

        // Disable lights
        if (isPoliceCar)
        {
            if (cameraController != null && cameraController.mode == VehicleCameraController.Mode.AttachTo && IsPoliceSirenPlaying())
            {
                TurnOffPoliceLights();
            }
            else if (IsPoliceSirenPlaying())
            {
                TurnOnPoliceLights();
            }
        }
    }

    /// <summary>
    /// SetActive is called only when a light's state differs, because this runs every frame.
    /// </summary>
    protected virtual void SwitchBrakeLights(bool on)
    {
        // Turn Lights On/Off
        foreach (var lens in brakeLights)
        {
            if (lens.gameObject.activeSelf != on)
                lens.gameObject.SetActive(on);
        }
    }

    /// <summary>
    /// Camera.main only finds an enabled camera tagged MainCamera, so the camera is stored before
    /// it is disabled. The isActiveAndEnabled guard stops a second call from overwriting that
    /// stored camera with null.
    /// </summary>
    public virtual void RearViewCamera()
    {
        if (rearViewCamera != null && !rearViewCamera.isActiveAndEnabled)
        {
            currentCamera = Camera.main;
            currentCamera.enabled = false;
            rearViewCamera.enabled = true;
        }
    }

    public virtual void RestoreCurrentCamera()
    {
        if (rearViewCamera != null)
        {
            currentCamera.enabled = true;
            rearViewCamera.enabled = false;
        }
    }

    /// <summary>
    /// In AttachTo the lights cannot be seen from the interior view, so they stay off;
    /// OnCameraChanged turns them on when the view changes.
    /// </summary>
    public virtual void TurnOnPoliceLights()
    {
        if (policeLights == null)
            return; 

        // Light is not visible in attach mode
        if (cameraController != null && cameraController.mode == VehicleCameraController.Mode.AttachTo)
        {
            return;
        }

        foreach (var light in policeLights)
        {
            if (!light.gameObject.activeSelf)
                light.gameObject.SetActive(true);
        }
    }

    public virtual void TurnOffPoliceLights()
    {
        if (policeLights == null)
            return; 

        foreach (var light in policeLights)
        {
            if (light.gameObject.activeSelf)
                light.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A car without a siren source counts as silent, so siren-dependent light logic does nothing
    /// for it.
    /// </summary>
    public virtual bool IsPoliceSirenPlaying()
    {
        if (policeSiren != null)
        {
            return policeSiren.isPlaying;
        }
        return false;
    }

    public virtual void PlayPoliceSiren()
    {
        if (policeSiren != null && !policeSiren.isPlaying)
        {
            policeSiren.Play();
        }
    }

    public virtual void StopPoliceSiren()
    {
        if (policeSiren != null && policeSiren.isPlaying)
        {
            policeSiren.Stop();
        }
    }

    #region Collision Events

    /// <summary>
    /// Forwards Unity's collision callback to the subscribed delegate, if any.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (onCollisionEnter != null)
        {
            onCollisionEnter(this, collision);
        }
    }

    #endregion

    // If enable is null it will toggle, otherwise it will set with desired value
    public virtual void TogglePoliceSiren(bool? enable = null)
    {
        if ((enable == null && IsPoliceSirenPlaying()) || (enable != null && enable == false))
        {
            StopPoliceSiren();
            TurnOffPoliceLights();

            if (carPhotonViewManager != null && carPhotonViewManager.photonView.isMine)
            {
                carPhotonViewManager.TogglePoliceSiren(false);
            }
        }
        else if((enable == null && !IsPoliceSirenPlaying()) || (enable != null && enable == true))
        {
            PlayPoliceSiren();
            TurnOnPoliceLights();

            if (carPhotonViewManager != null && carPhotonViewManager.photonView.isMine)
            {
                carPhotonViewManager.TogglePoliceSiren(true);
            }
        }
    }

    #region Static Methods

    /// <summary>
    /// PhotonNetwork.Instantiate loads the prefab by its resource path, so carPrefab is used only
    /// for its name, which also selects the stored settings.
    /// </summary>
    public static Car InstantiateNetworkCar(Car carPrefab, Mode mode, Vector3 position, Quaternion rotation)
    {
        // Path to the ScarCar.prefab or BullDog.prefab.  
        string path = GameSettings.GetCarResourcePath(carPrefab.name);

        // Instantiate Cars (at the moment uses a prefab path, eg: ScarCar.prefab or BullDog.prefab)
        var obj = PhotonNetwork.Instantiate(path, position, rotation, 0);
        var instantiatedCar = obj.GetComponent<Car>();
        // The transform is set again after network instantiation before the mode is applied.
        instantiatedCar.transform.position = position;
        instantiatedCar.transform.rotation = rotation;
        InitializeCar(ref instantiatedCar, carPrefab.name, mode);

        return instantiatedCar;
    }

    public static Car InstantiateCar(Car carPrefab, Mode mode)
    {
        // Places the car at the world origin with no rotation or parent.
        return InstantiateCar(carPrefab, mode, Vector3.zero, Quaternion.identity, null);
    }

    public static Car InstantiateCar(Car carPrefab, Mode mode, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var instantiatedCar = Instantiate(carPrefab);
        instantiatedCar.transform.position = position;
        instantiatedCar.transform.rotation = rotation;

        if (parent != null)
        {
            // Assigning transform.parent keeps the world position, so position and rotation stay
            // world-space values.
            instantiatedCar.transform.parent = parent;
        }

        InitializeCar(ref instantiatedCar, carPrefab.name, mode);

        return instantiatedCar;
    }

    /// <summary>
    /// Strips the clone suffix from the name, swaps in the stored settings, and applies the mode.
    /// The mode step runs the deactivate/configure/reactivate cycle against those settings.
    /// </summary>
    public static void InitializeCar(ref Car instantiatedCar, string prefabName, Mode mode)
    {
        GameObjectHelper.RemoveCloneInName(instantiatedCar);

        // Get Stored Settings
        instantiatedCar.gameSetting = GameSettings.GetCarSetting(prefabName);

        // Set car byt mode
        instantiatedCar.SetMode(mode);
    }

    #endregion

    /// <summary>
    /// The setting returned by GameSettings replaces the current one, and the result tells whether
    /// the car is now in the Unlocked state.
    /// </summary>
    public virtual bool Unlock()
    {
        gameSetting = GameSettings.UnlockCar(gameSetting.name);
        return currentState == GameState.Unlocked;
    }

    /// <summary>
    /// Police and Thief destroy the damage component, so in those modes this handler is the only
    /// thing that starts the particles. It compares currentHealth directly with 50: a value of 49
    /// plays them, 50 does not. It leaves playingEffects unset, so DamageEffects never stops
    /// particles started here.
    /// </summary>
    protected virtual void Health_OnDecrease(VehicleHealth health)
    {
        if (mode == Mode.Police || mode == Mode.Thief)
        {
            float desiredPercentual = 50f;

            if (health.currentHealth < desiredPercentual)
            {
                PlayEffects();
            }
        }
    }

    /// <summary>
    /// Does nothing while effects are disabled in player prefs; Play(true) also starts child
    /// particle systems.
    /// </summary>
    public virtual void PlayEffects()
    {
        if (!PlayerPrefsObject.enableFX())
        {
            return;
        }

        if (engineDamageParticleSystem != null && !engineDamageParticleSystem.isPlaying)
        {
            engineDamageParticleSystem.Play(true);
        }
    }

    public virtual void StopEffects()
    {
        if (engineDamageParticleSystem != null && engineDamageParticleSystem.isPlaying)
        {
            engineDamageParticleSystem.Stop(true);
        }
    }

    /// <summary>
    /// Runs every frame in modes that keep the damage component. For example, meshDamage rising
    /// from 1.2 to 1.6 starts the particles once and sets the flag. Dropping back to 1.5 or below
    /// stops them and clears the flag.
    /// </summary>
    protected virtual void DamageEffects()
    {
        if (damage != null)
        {
            // if meshDamage is zero explosion will appear after rigidbody freeze
            float minimumDamageToAppear = 1.5f;

            if (!playingEffects && damage.meshDamage > minimumDamageToAppear)
            {
                PlayEffects();
                playingEffects = true;
            }
            else if (playingEffects && damage.meshDamage <= minimumDamageToAppear)
            {
                StopEffects();
                playingEffects = false;
            }
        }
    }
}
