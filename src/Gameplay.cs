/*
 * Runs one game session. Awake takes the game mode, restores the saved metrics and unit choice,
 * hides every result panel and loads the city scene additively. Start then spawns the player car
 * and sets up the opponents for that mode. Each frame, Update hands off to the mode's own update
 * (the thief-mode speeding, chase and catch timers, the police-mode line-of-sight escape timer, or
 * the car-test timeout) and then adds the frame's distance and time to the metrics. When a splash
 * screen finishes fading in, its handler adds or removes credits, stores the next opponent
 * difficulty level in player prefs and respawns opponents. Most timers use 0 or float.MaxValue to
 * mean "not running", and static properties let other components read the singleton's state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

using FluffyUnderware.Curvy;

/// <summary>
/// Singleton component. Every static accessor below goes through instance, so the object must exist
/// in the loaded scene before any of them is read.
/// </summary>
public class Gameplay : MonoBehaviourSingleton<Gameplay>
{
    /// <summary>
    /// Retargeted to the player car's transform and reset in SetPlayerCar, once the car instance
    /// exists.
    /// </summary>
    public EVP.VehicleCameraController cameraController;
    /// <summary>
    /// Assigned as the map marker of the player car each time SetPlayerCar runs.
    /// </summary>
    public RectTransform playerCarMarker;
    /// <summary>
    /// Shared as the map marker of every police car and also of the thief car in police mode.
    /// </summary>
    public RectTransform policeCarMarker;
    /// <summary>
    /// Shown only when the spawned player car reports isPoliceCar, so the siren toggle appears only
    /// for police cars.
    /// </summary>
    public RectTransform policeSirenButton;
    
    /// <summary>
    /// SpawnPlayerCar picks one of these at random with Random.Range(0, Length). The array must not
    /// be empty, or the index is out of range.
    /// </summary>
    public Transform[] spawnPoints;
    public CreditsText creditsText;
    public Text creditsInfoText;
    public AudioSource creditsAudio;
    public Radar radar;
    
    /// <summary>
    /// Each group gets the player car's transform as its collector in SetPlayerCar. Entries are not
    /// null-checked.
    /// </summary>
    public CollectableGroup[] collectableGroups;

    /// <summary>
    /// float.MaxValue means no speeding countdown is running. Free sets it to a real time when a
    /// police car first sees the player above the limit.
    /// </summary>
    protected float timeToReachAllowedMaxSpeedTimeout = float.MaxValue;

    /// <summary>
    /// In thief mode the police cars take these circuits in turn. Free, police and multiplayer
    /// modes destroy them and set the array to null.
    /// </summary>
    public CurvySpline[] patrolCircuits;

    /// <summary>
    /// Thief-mode result screens. When one finishes fading, its handler settles credits through
    /// SetChaseCredits.
    /// </summary>
    public AlphaTransition catchingSplashScreen;
    public AlphaTransition escapingPanel;

    [Header("General")]
    public AppConst.GameMode gameMode = AppConst.GameMode.FreeMode;

    // Thief Mode
    [Header("Thief Mode")]
    [Space(5f)]
    public int policeCarsNum = 5;

    /// <summary>
    /// Compared directly against playerCar.controller.speed in Free. Any speed above it counts as
    /// speeding once a police car has seen the player.
    /// </summary>
    public float _defaultAllowedMaxSpeed = 22.22f;
    /// <summary>
    /// Distance, passed to MathHelper.IsInRadius, within which a police car counts as closing in on
    /// a slow player.
    /// </summary>
    public float catchingRadius = 15f;
    /// <summary>
    /// Seconds the catching condition must hold without a break before the player loses the chase.
    /// </summary>
    public float catchingTime = 3f;
    /// <summary>
    /// A player faster than this cannot be caught, however close the police are.
    /// </summary>
    public float catchingSpeedThreshold = 8.33f;
    /// <summary>
    /// After a catch, Free does nothing for this many seconds. After any chase end, the police
    /// collision handlers are reattached after the same delay.
    /// </summary>
    public float restorePoliceTime = 20f;
    /// <summary>
    /// Grace seconds between being spotted speeding and the chase starting.
    /// </summary>
    public float timeToReachAllowedMaxSpeed = 2f;
    public float minChaseDuration = 10f; // Seconds
    /// <summary>
    /// Seconds without any police car seeing the player, after minChaseDuration has passed, that
    /// count as an escape.
    /// </summary>
    public float timeToEscape = 10f;

    /// <summary>
    /// Number of difficulty steps. GetLevel moves the normalized level by 1/levels, so 20 gives
    /// steps of 0.05.
    /// </summary>
    protected int levels = 20;
    [System.NonSerialized]
    protected float defaultPoliceMaxTireFriction = 2.5f;
    [System.NonSerialized]
    protected float defaultPoliceMinTireFriction = 1f;
    [System.NonSerialized]
    protected float defaultPoliceMaxForceCurveShape = 0.99999f;
    [System.NonSerialized]
    protected float defaultPoliceMinForceCurveShape = 0.5f;
    [System.NonSerialized]
    protected int defaultPoliceStartingLevel = 6;

    // Police Mode
    [Header("Police Mode")]
    [Space(5f)]
    public CurvySpline mainSpline;
    /// <summary>
    /// Shows the thief car's normalized health during police mode. Hidden until the thief is first
    /// hit.
    /// </summary>
    public StaminiaBar thiefStaminiaBar;
    public AlphaTransition thiefCatchedSplashScreen;
    public AlphaTransition thiefEscapedSplashScreen;
    public AlphaTransition carTestEndSplashScreen;

    /// <summary>
    /// Within this distance of the player the thief counts as in sight, and no raycast is made.
    /// </summary>
    public float thiefCatchingRadius = 30f;
    /// <summary>
    /// Seconds the thief must stay out of sight before police mode treats it as escaped.
    /// </summary>
    public float thiefTimeToEscape = 5f;

    [System.NonSerialized]
    protected float defaultThiefMaxTireFriction = 2.5f;
    [System.NonSerialized]
    protected float defaultThiefMinTireFriction = 1f;
    [System.NonSerialized]
    protected float defaultThiefMaxForceCurveShape = 0.99999f;
    [System.NonSerialized]
    protected float defaultThiefMinForceCurveShape = 0.5f;
    [System.NonSerialized]
    protected int defaultThiefStartingLevel = 6;

    // Free Test Mode
    [Header("Free Test Mode")]
    [Space(5f)]
    public float carTestDuration = 10f;    
    
    // Multiplayer Mode
    [Header("Multiplayer Mode")]
    [Space(5f)]
    public ConnectionLoadingPanel connectionLoadingPanel;
    public AlphaTransition onLeftRoomSplashScreen;


	/// <summary>
	/// Free covers patrolling and speed checks; Chase runs from StartChase to EndChase.
	/// </summary>
	public enum ThiefModeState { Free, Chase }
    protected ThiefModeState _thiefModeState;

    public enum ThiefModeResult { Escape, Catched }
    /// <summary>
    /// Shared by thief mode (the player escaping the police) and police mode (the thief escaping
    /// the player). In both, 0 means the countdown has not started.
    /// </summary>
    protected float timeToEscapeTimeout;
    /// <summary>
    /// 0 means no catching countdown is running; otherwise it holds the time at which the player is
    /// caught.
    /// </summary>
    protected float catchingTimeout;

    // Metrics
	protected float _elapsedTime;
	/// <summary>
	/// The chase totals below build on the values LoadMetrics restores from player prefs, while the
	/// currentChase fields cover only the chase in progress and StartChase resets them to zero.
	/// </summary>
	protected float _chaseElapsedTime;
	protected float _totalDistance;
	protected float _chaseDistance;
	protected float _fastestEscape;
	protected float _longerChase;
	protected float _currentChaseElapsedTime;
	protected float _currentChaseDistance;
	protected int _chaseCount;
	protected int _escapeCount;
	/// <summary>
	/// Never stored on its own; LoadMetrics and _SaveMetrics derive it as chase count minus escape
	/// count.
	/// </summary>
	protected int _catchesCount;
	/// <summary>
	/// Recomputed each frame in CollectMetrics as total distance over total elapsed time.
	/// </summary>
	protected float _averangeSpeed;

    protected MathHelper.Unit _unit;

    protected string _unitSpeedLabel;
    protected string _unitLengthLabel;
    /// <summary>
    /// 1 for km/h; otherwise a MathHelper conversion factor that callers multiply displayed speeds
    /// by.
    /// </summary>
    protected float _unitSpeedFactor;
    protected float _unitLengthFactor;

    /// <summary>
    /// First holds the chosen prefab, then SetPlayerCar replaces it with the spawned instance.
    /// Update does nothing while it is null.
    /// </summary>
    public Car playerCar { get; private set; }

    protected Camera currentCamera;
    /// <summary>
    /// Together with startTime == 0, a zero vector here marks the first metrics frame, which only
    /// records the position.
    /// </summary>
    protected Vector3 lastPosition;
    protected Vector3 deltaPosition;
    protected float startTime;

    protected bool _isInInfregement;
    protected bool _isEscaping;
    protected bool _isCatching;
    protected float lastSpawnedPoliceTime;
    /// <summary>
    /// Free returns early until Time.time passes this value, which EndChase sets after a catch.
    /// </summary>
    protected float restorePoliceTimeout;
    protected bool _restoringAfterChase;
    /// <summary>
    /// Handle of the delayed reattachment of collision handlers, kept so StartChase can cancel a
    /// pending one.
    /// </summary>
    protected Coroutine restorePoliceCoroutine;
    protected GameObject aiCarsContainer;
    /// <summary>
    /// Created only in thief mode, so it is null in the other modes. OnDisable and
    /// FindClosestSirenAndMuteOthers check for that.
    /// </summary>
    protected List<Car> policeCars;
    protected float testTimeout;
    protected GameLevel policeGameLevel;
    protected Car thiefCar;
    /// <summary>
    /// Every collider under the thief car, collected so the police-mode raycast can tell whether it
    /// hit the thief.
    /// </summary>
    protected Collider[] thiefColliders;
    protected GameLevel thiefGameLevel;
    /// <summary>
    /// Normalized difficulty from 0 to 1, written by GetLevel. Police and thief modes share these
    /// three fields; whichever GetLevel call ran last wins.
    /// </summary>
    protected float opponentLevel;
    protected float opponentTireFriction;
    protected float opponentForceCurveShape;
    /// <summary>
    /// Remembered so SetPoliceCars can avoid putting a police car on the control point where the
    /// player started.
    /// </summary>
    protected Transform playerCarSpawnTransform;
    /// <summary>
    /// Total distance at which the next 10 km reward is paid. 0 means it has not been worked out
    /// yet.
    /// </summary>
    protected float next10000m;

    public static float defaultAllowedMaxSpeed
    {
		get { return instance._defaultAllowedMaxSpeed; }
    }

    /// <summary>
    /// Counts down from 1 to 0 while a speeding countdown runs. With no countdown the timeout is
    /// float.MaxValue, so the clamp returns the full time and this reads 1.
    /// </summary>
    public static float remainingToReachAllowedMaxSpeedNormalized
    {
        get { return instance.RemainingToReachAllowedMaxSpeedNormalized(); }
    }
	
	/// <summary>
	/// With the timeout at 0 the clamp yields 0, so this reads 0 whenever no escape countdown is
	/// running.
	/// </summary>
	public static float remainingToEscapeNormalized
	{
		get { return instance.RemainingToEscapeNormalized(); }
	}

	/// <summary>
	/// Writable from outside, and StartChase and EndChase set it. Changing it by hand skips the
	/// setup those methods do.
	/// </summary>
	public static Gameplay.ThiefModeState thiefModeState
	{
		get { return instance._thiefModeState; }
		set { instance._thiefModeState = value; }
	}

    public static float elapsedTime
	{
		get { return instance._elapsedTime; }
	}
	
	public static float chaseElapsedTime
	{
		get { return instance._chaseElapsedTime; }
	}
	
	public static float fastestEscape
	{
		get { return instance._fastestEscape; }
	}
	
	public static float longerChase
	{
		get { return instance._longerChase; }
	}

    public static float totalDistance
	{
		get { return instance._totalDistance; }
	}
	
	public static float chaseDistance
	{
		get { return instance._chaseDistance; }
	}

	public static float currentChaseElapsedTime
	{
		get { return instance._currentChaseElapsedTime; }
	}
	
	public static float currentChaseDistance
	{
		get { return instance._currentChaseDistance; }
	}
	
	public static int chaseCount
	{
		get { return instance._chaseCount; }
	}
	
	public static int escapeCount
	{
		get { return instance._escapeCount; }
	}
		
	public static int catchesCount
	{
		get { return instance._catchesCount; }
	}

    /// <summary>
    /// Updated only by Free, so it keeps its last value during a chase and during the quiet period
    /// after a catch.
    /// </summary>
    public static bool isInInfregement
    {
        get { return instance._isInInfregement; }
    }

    public static bool isEscaping
    {
        get { return instance._isEscaping; }
    }

    public static bool isCatching
    {
        get { return instance._isCatching; }
    }

    public static bool restoringAfterChase
    {
        get { return instance._restoringAfterChase; }
    }
	
	public static string unitSpeedLabel
	{
		get { return instance._unitSpeedLabel; }
	}
	
	public static string unitLengthLabel
	{
		get { return instance._unitLengthLabel; }
	}
	
	public static float unitSpeedFactor
	{
		get { return instance._unitSpeedFactor; }
	}
	
	public static float unitLengthFactor
	{
		get { return instance._unitLengthFactor; }
	}


    /// <summary>
    /// Runs before OnEnable, so the mode chosen here decides which events OnEnable subscribes to.
    /// </summary>
    protected virtual void Awake ()
    {
        // A mode passed in through GameScene replaces the inspector value unless it is None.
        if (GameScene.gameMode != AppConst.GameMode.None)
            gameMode = GameScene.gameMode;

        // Metrics and units are loaded before any UI shows them.
        LoadMetrics();
        LoadUnit();

        // Start with Hiden
        this.catchingSplashScreen.Hide (true);
        this.escapingPanel.Hide (true);
        this.thiefCatchedSplashScreen.Hide (true);
        this.thiefEscapedSplashScreen.Hide (true);
        this.carTestEndSplashScreen.Hide (true);
        this.onLeftRoomSplashScreen.Hide(true);
        this.connectionLoadingPanel.Hide();

        this.creditsInfoText.gameObject.SetActive (false);

		// The only panel that is null-checked here; every other panel referenced above must be
		// assigned in the scene.
		if (this.thiefStaminiaBar != null)
			this.thiefStaminiaBar.gameObject.SetActive (false);

		this.radar.Hide ();

        // Outside multiplayer the PhotonManager component is removed. Destroy on a component
        // removes only that component, not its GameObject.
        if (gameMode != AppConst.GameMode.MultiplayerMode)
        {
            PhotonManager photonManager = GameObject.FindObjectOfType<PhotonManager>();
            GameObject.Destroy(photonManager);
        }

        LoadingPanel.Show (1f);

        // The handler is subscribed before LoadScene so it cannot miss the event, and it
        // unsubscribes itself once the city has loaded. Additive loading keeps this scene's
        // objects alive.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnCityAdditiveSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.LoadScene (AppConst.citySceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    /// <summary>
    /// Ignores any other scene load and stays subscribed until the additive city scene arrives.
    /// </summary>
    protected virtual void OnCityAdditiveSceneLoaded (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (scene.name == AppConst.citySceneName && mode == UnityEngine.SceneManagement.LoadSceneMode.Additive)
        {
            LoadingPanel.Hide ();

            // Multiplayer connects only after the city is loaded. The room result comes back
            // through OnLocalJoinedRoom, which spawns the player car because Start skips that for
            // this mode.
            if (gameMode == AppConst.GameMode.MultiplayerMode)
            {
                this.connectionLoadingPanel.Show ();
                PhotonManager.Connect ();
            }
            else if (gameMode == AppConst.GameMode.FreeMode ||
                     gameMode == AppConst.GameMode.CarTestMode)
            {
                // Ads
                AdManager.ShowScheduledAds ();
            }

            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnCityAdditiveSceneLoaded;
        }
    }

    /// <summary>
    /// Subscribes only to the events of the current mode. gameMode must not change while the
    /// component is enabled, because OnDisable picks which handlers to remove from the same switch.
    /// </summary>
    protected virtual void OnEnable ()
    {
        switch (this.gameMode)
        {
            case AppConst.GameMode.ThiefMode:
                this.catchingSplashScreen.onAlphaFinish += this.CatchingSplashScreen_OnAlphaFinish;
                this.escapingPanel.onAlphaFinish += this.EscapingPanel_OnAlphaFinish;
                
                break;
                
            case AppConst.GameMode.PoliceMode:
                this.thiefCatchedSplashScreen.onAlphaFinish += this.CatchingThiefSplashScreen_OnAlphaFinish;
                this.thiefEscapedSplashScreen.onAlphaFinish += this.EscapingThiefSplashScreen_OnAlphaFinish;
                
                break;
                
            case AppConst.GameMode.MultiplayerMode:
                PhotonManager.onLocalJoinedRoom += this.OnLocalJoinedRoom;
                PhotonManager.onLocalLeftRoom += this.OnLocalLeftRoom;
                
                break;
                
            case AppConst.GameMode.CarTestMode:
                carTestEndSplashScreen.onAlphaFinish += this.CarTestEndSplashScreen_OnAlphaFinish;

                break;
        }
    }

    /// <summary>
    /// In thief mode this also detaches the collision handler from every police car, whether or not
    /// a chase had already detached it.
    /// </summary>
    protected virtual void OnDisable ()
    {
        switch (this.gameMode)
        {
            case AppConst.GameMode.ThiefMode:
                this.catchingSplashScreen.onAlphaFinish -= this.CatchingSplashScreen_OnAlphaFinish;
                this.escapingPanel.onAlphaFinish -= this.EscapingPanel_OnAlphaFinish;

                if (policeCars != null)
                {
                    foreach (Car policeCar in policeCars)
                    {
                        policeCar.onCollisionEnter -= PoliceCar_OnCollisionEnter;
                    }
                }
                
                break;
                
            case AppConst.GameMode.PoliceMode:
                this.thiefCatchedSplashScreen.onAlphaFinish -= this.CatchingThiefSplashScreen_OnAlphaFinish;
                this.thiefEscapedSplashScreen.onAlphaFinish -= this.EscapingThiefSplashScreen_OnAlphaFinish;

                break;
                
            case AppConst.GameMode.MultiplayerMode:
                PhotonManager.onLocalJoinedRoom -= this.OnLocalJoinedRoom;
                PhotonManager.onLocalLeftRoom -= this.OnLocalLeftRoom;

                break;
                
             case AppConst.GameMode.CarTestMode:
                carTestEndSplashScreen.onAlphaFinish -= this.CarTestEndSplashScreen_OnAlphaFinish;

                break;
        }
    }

    /// <summary>
    /// SetPlayerCar runs before each mode's start method because those methods read playerCar's
    /// transform and car class.
    /// </summary>
    protected virtual void Start ()
    {
        // GA
        GAManager.LogScreen ("{0} - {1}", AppConst.gameSceneName, this.gameMode.ToString ());


        switch (this.gameMode)
        {
            case AppConst.GameMode.FreeMode:
                this.SetPlayerCar();
                this.FreeModeStart ();
			
                break;
				
            case AppConst.GameMode.ThiefMode:
                this.SetPlayerCar();
                this.ThiefModeStart ();

                break;
                
            case AppConst.GameMode.PoliceMode:
                this.SetPlayerCar();

                this.PoliceModeStart();

                break;
                
            // Multiplayer spawns nothing here; OnLocalJoinedRoom does it after a room is joined.
            case AppConst.GameMode.MultiplayerMode:
                break;
                
            case AppConst.GameMode.CarTestMode:
                SetPlayerCar();
			
                FreeModeStart();

                break;
        }

        // Applies the steering mode saved in player prefs, which SetSteeringMode writes.
        VehicleETCInput.SetSteeringMode(PlayerPrefsObject.steeringMode());

		Resources.UnloadUnusedAssets ();
    }

    /// <summary>
    /// In multiplayer this does nothing until a room has been joined and the player car exists.
    /// </summary>
    protected virtual void Update ()
    {
        if (this.playerCar == null)
            return;
		
		
        // Game Mode
        switch (this.gameMode)
        {
            case AppConst.GameMode.ThiefMode:
                ThiefModeUpdate ();
                
                break;

            case AppConst.GameMode.PoliceMode:
                PoliceModeUpdate ();
                
                break;
			
            case AppConst.GameMode.MultiplayerMode:
                MultiplayerModeUpdate ();
                
                break;
                
            case AppConst.GameMode.CarTestMode:
                FreeTestModeUpdate ();
                
                break;
        }

		// Runs after the mode update, so a chase that StartChase begins this frame already counts
		// this frame's distance toward the chase.
		CollectMetrics ();
    }

    /// <summary>
    /// Metrics are saved when the app is paused, not when it resumes.
    /// </summary>
    protected virtual void OnApplicationPause(bool paused)
    {
        if (paused)
            this._SaveMetrics();

        // In a room the car's view controller tells the other players of the pause.
        if (this.gameMode == AppConst.GameMode.MultiplayerMode && this.playerCar != null)
            OnPaused(paused);
    }

    /// <summary>
    /// Saves metrics on quit, as on pause.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        this._SaveMetrics();
    }


    // Free Mode
    protected virtual void FreeModeStart ()
    {
        // Shared by free and car-test mode. It removes the navigator manager and every object
        // belonging to the thief, police and multiplayer modes, and keeps the car-test end screen
        // only in car-test mode.
        VehicleNavigatorManager vehicleNavigatorManager = GameObject.FindObjectOfType<VehicleNavigatorManager>();

        if (vehicleNavigatorManager != null)
            GameObject.Destroy(vehicleNavigatorManager);


        if (this.catchingSplashScreen != null)
            GameObject.Destroy(this.catchingSplashScreen.gameObject);
	
        if (this.escapingPanel != null)
            GameObject.Destroy(this.escapingPanel.gameObject);

        if (this.patrolCircuits != null)
        {
            foreach (CurvySpline patrolCircuit in this.patrolCircuits)
                GameObject.Destroy(patrolCircuit.gameObject);

            this.patrolCircuits = null;
        }
                            
        if (this.thiefCatchedSplashScreen != null)
            GameObject.Destroy(this.thiefCatchedSplashScreen.gameObject);

        if (this.thiefEscapedSplashScreen != null)
            GameObject.Destroy(this.thiefEscapedSplashScreen.gameObject);

        if (this.thiefStaminiaBar != null)
            GameObject.Destroy(this.thiefStaminiaBar.gameObject);

        if (this.mainSpline != null)
            GameObject.Destroy(this.mainSpline.gameObject);

        if (this.gameMode == AppConst.GameMode.FreeMode && this.carTestEndSplashScreen != null)
            GameObject.Destroy(this.carTestEndSplashScreen.gameObject);
            
        if (this.onLeftRoomSplashScreen != null)
            GameObject.Destroy(this.onLeftRoomSplashScreen.gameObject);


        GPSConst.ReportAchievementProgress("YOUR_ACHIEVEMENT_ID", this);
		


        // Car test lasts carTestDuration seconds from here. FreeTestModeUpdate compares Time.time
        // against this value.
        if (this.gameMode == AppConst.GameMode.CarTestMode)
            this.testTimeout = Time.time + this.carTestDuration;
    }

    /// <summary>
    /// After the timeout, Show is called again every frame. The screen's fade-finish handler then
    /// saves metrics and leaves the game.
    /// </summary>
    protected virtual void FreeTestModeUpdate()
    {
        // Car Test Mode check
        if (Time.time > this.testTimeout)
            this.carTestEndSplashScreen.Show();
    }


    // Thief Mode
    protected virtual void ThiefModeStart ()
    {
        // Removes the police-mode, car-test and multiplayer objects. The patrol circuits stay,
        // because the police cars patrol them.
        if (this.thiefCatchedSplashScreen != null)
            GameObject.Destroy(this.thiefCatchedSplashScreen.gameObject);
                            
        if (this.thiefEscapedSplashScreen != null)
            GameObject.Destroy(this.thiefEscapedSplashScreen.gameObject);

        if (this.carTestEndSplashScreen != null)
            GameObject.Destroy(this.carTestEndSplashScreen.gameObject);

        if (this.thiefStaminiaBar != null)
            GameObject.Destroy(this.thiefStaminiaBar.gameObject);

        if (this.mainSpline != null)
            GameObject.Destroy(this.mainSpline.gameObject);
            
        if (this.onLeftRoomSplashScreen != null)
            GameObject.Destroy(this.onLeftRoomSplashScreen.gameObject);



        // Parent object for the spawned AI cars.
        this.aiCarsContainer = new GameObject ("AICars");


        this.SetPoliceCars ();
    }

    /// <summary>
    /// Dispatches on the chase state each frame. StartChase and EndChase switch between the two
    /// branches.
    /// </summary>
    protected virtual void ThiefModeUpdate ()
    {
        if (thiefModeState == Gameplay.ThiefModeState.Free)
        {
            Free();
        }
        else if (thiefModeState == Gameplay.ThiefModeState.Chase)
        {
            Chase ();
        }
    }

    /// <summary>
    /// Seconds left before a speeding player is chased, clamped to 0 to timeToReachAllowedMaxSpeed.
    /// With a timeout at t=12 and a 2-second window, at t=11 this returns 1 and the normalized
    /// value is 0.5.
    /// </summary>
    public virtual float RemainingToReachAllowedMaxSpeed()
    {
        return Mathf.Clamp(timeToReachAllowedMaxSpeedTimeout - Time.time, 0f, timeToReachAllowedMaxSpeed);
    }

    public virtual float RemainingToReachAllowedMaxSpeedNormalized()
    {
        return RemainingToReachAllowedMaxSpeed () / timeToReachAllowedMaxSpeed;
    }

    /// <summary>
    /// Example: escape timeout at t=40 with timeToEscape 10; at t=37 this gives 3, normalized 0.3.
    /// A timeout of 0 gives 0.
    /// </summary>
    public virtual float RemainingToEscape()
    {
        return Mathf.Clamp(timeToEscapeTimeout - Time.time, 0f, timeToEscape);
    }

    public virtual float RemainingToEscapeNormalized()
    {
        return RemainingToEscape () / timeToEscape;
    }

    /// <summary>
    /// Time left before the player is caught. With catchingTimeout at 0 this is 0, which a display
    /// reads as "not being caught".
    /// </summary>
    public virtual float RemainingToCatch()
    {
        return Mathf.Clamp(catchingTimeout - Time.time, 0f, catchingTime);
    }
    
    public virtual float RemainingToCatchNormalized()
    {
        return RemainingToCatch () / catchingTime;
    }
    
    /// <summary>
    /// Forwards to the player car; the siren button that calls it is shown only for police cars.
    /// </summary>
    public virtual void TogglePoliceSiren()
    {
        this.playerCar.TogglePoliceSiren();
    }

    /// <summary>
    /// The int comes from the UI and is cast to the enum, applied to the input and stored in player
    /// prefs so Start can restore it.
    /// </summary>
    public virtual void SetSteeringMode(int steeringMode)
    {
        VehicleETCInput.SetSteeringMode((VehicleETCInput.SteeringMode)steeringMode);
		PlayerPrefsObject.steeringMode ((VehicleETCInput.SteeringMode)steeringMode);
    }
    
    /// <summary>
    /// Acts only when its toggle turns on, so switching between the km/h and mph toggles writes
    /// once. Stored value 0 means km/h.
    /// </summary>
    public virtual void KmhUnitToggle(bool isOn)
    {
        if (isOn)
        {
            PlayerPrefsObject.unit (0);
            this.LoadUnit ();
        }
    }

    /// <summary>
    /// Stores 1, which LoadUnit maps to the non-km/h unit, and reloads the labels and factors at
    /// once.
    /// </summary>
    public virtual void MPHUnitToggle(bool isOn)
    {
        if (isOn)
        {
            PlayerPrefsObject.unit (1);
            this.LoadUnit ();
        }
    }
    
    // Police Mode
    protected virtual void PoliceModeStart ()
    {
        // Removes the thief-mode, car-test and multiplayer objects and the patrol circuits.
        // mainSpline and the thief result screens stay, because the thief car uses them.
        if (this.catchingSplashScreen != null)
            GameObject.Destroy(this.catchingSplashScreen.gameObject);

        if (this.carTestEndSplashScreen != null)
            GameObject.Destroy(this.carTestEndSplashScreen.gameObject);
	
        if (this.escapingPanel != null)
            GameObject.Destroy(this.escapingPanel.gameObject);

        if (this.patrolCircuits != null)
        {
            foreach (CurvySpline patrolCircuit in this.patrolCircuits)
                GameObject.Destroy(patrolCircuit.gameObject);

            this.patrolCircuits = null;
        }
            
        if (this.onLeftRoomSplashScreen != null)
            GameObject.Destroy(this.onLeftRoomSplashScreen.gameObject);



        this.aiCarsContainer = new GameObject ("AICars");
        

        // Needs aiCarsContainer and mainSpline, so it runs after the container is created.
        this.SetThiefCar ();
        // Radar and stamina bar stay hidden until ThiefCar_OnCollision switches the thief to
        // Escaping.
        this.radar.Hide ();
		this.thiefStaminiaBar.gameObject.SetActive (false);
    }
    
    /// <summary>
    /// Runs its checks only while the thief is escaping. It decides whether the thief is out of
    /// sight and, if so, runs the escape countdown.
    /// </summary>
    protected virtual void PoliceModeUpdate ()
    {
        if (thiefCar.thiefAI.thiefState == VehicleThiefAI.State.Escaping)
        {
            bool isOutOfSight;

            // Outside the close radius, visibility is tested with a ray from 2.5 units above the
            // player car to the thief's mid-height.
            if (!MathHelper.IsInRadius (this.thiefCar.transform.position, this.playerCar.transform.position, this.thiefCatchingRadius))
            {
                Ray ray = new Ray ();
                ray.origin = this.playerCar.transform.position + Vector3.up * 2.5f;
                Vector3 toThief = this.thiefCar.transform.position + Vector3.up * thiefCar.thiefAI.height * 0.5f - ray.origin;
                ray.direction = toThief.normalized;

                bool thiefVisible = false;
                RaycastHit hit;
                // The ray stops at the distance to the thief and hits only the Vehicle and
                // Building layers. The thief counts as visible only if the first thing hit is one
                // of its own colliders; another car or a building in between hides it.
                if (Physics.Raycast (ray, out hit, toThief.magnitude, LayerMask.GetMask ("Vehicle", "Building")))
                {
                    foreach (Collider thiefCollider in this.thiefColliders)
                    {
                        if (thiefCollider == hit.collider)
                        {
                            thiefVisible = true;

                            break;
                        }
                    }
                }
                isOutOfSight = !thiefVisible;
            }
            else
                isOutOfSight = false;

            // The first out-of-sight frame starts the countdown, and any in-sight frame clears it.
            // The thief escapes only after thiefTimeToEscape seconds out of sight without a break,
            // for example 5 seconds.
            if (isOutOfSight)
            {
                if (this.timeToEscapeTimeout == 0)
                    this.timeToEscapeTimeout = Time.time + this.thiefTimeToEscape;
                else if (Time.time > this.timeToEscapeTimeout)
                    this.EndThiefChase ();
            }
            else 
                this.timeToEscapeTimeout = 0;
        }
    }

    
    // Multiplayer Mode
    protected virtual void MultiplayerModeStart ()
    {
        // Called only from OnLocalJoinedRoom after SetPlayerCar, so playerCar is already a network
        // instance here. mainSpline is kept because the test AI follows it.
        VehicleNavigatorManager vehicleNavigatorManager = GameObject.FindObjectOfType<VehicleNavigatorManager>();

        if (vehicleNavigatorManager != null)
            GameObject.Destroy(vehicleNavigatorManager);


        if (this.catchingSplashScreen != null)
            GameObject.Destroy(this.catchingSplashScreen.gameObject);

        if (this.carTestEndSplashScreen != null)
            GameObject.Destroy(this.carTestEndSplashScreen.gameObject);
	
        if (this.escapingPanel != null)
            GameObject.Destroy(this.escapingPanel.gameObject);

        if (this.patrolCircuits != null)
        {
            foreach (CurvySpline patrolCircuit in this.patrolCircuits)
                GameObject.Destroy(patrolCircuit.gameObject);

            this.patrolCircuits = null;
        }
                            
        if (this.thiefCatchedSplashScreen != null)
            GameObject.Destroy(this.thiefCatchedSplashScreen.gameObject);

        if (this.thiefEscapedSplashScreen != null)
            GameObject.Destroy(this.thiefEscapedSplashScreen.gameObject);

        if (this.thiefStaminiaBar != null)
            GameObject.Destroy(this.thiefStaminiaBar.gameObject);


        // The test AI is set up but left disabled. SwitchTestNetwork enables it and gives it
        // control of the car.
        if (this.playerCar.ntTestAI != null)
        {
            this.playerCar.ntTestAI.enabled = false;
            this.playerCar.ntTestAI.target = this.playerCar.transform;
            this.playerCar.ntTestAI.spline = this.mainSpline;
            this.playerCar.ntTestAI.ntTestState = VehicleNetworkTestAI.State.FollowSpline;
            this.playerCar.ntTestAI.useNavigatorManager = false;
        }

        this.radar.Show();

        GPSConst.ReportAchievementProgress("YOUR_ACHIEVEMENT_ID", this);
    }

    protected virtual void MultiplayerModeUpdate ()
    {
    }
    

    // 
    protected virtual void SetPlayerCar ()
    {
        // Resolves a prefab only when no car is set yet: thief mode uses the chosen civil car,
        // police mode the chosen police car, car-test mode the tested car if one is given, and the
        // other modes the chosen car. Thief and police mode store the name in player prefs.
        if (this.playerCar == null)
        {
            if (this.gameMode == AppConst.GameMode.ThiefMode)
            {
                this.playerCar = GameSettings.GetSelectedCivilCarPrefab ();

                if (this.playerCar)
                    PlayerPrefsObject.selectedCar (this.playerCar.name);
            }
            else if (this.gameMode == AppConst.GameMode.PoliceMode)
            {
                this.playerCar = GameSettings.GetSelectedPoliceCarPrefab ();

                if (this.playerCar)
                    PlayerPrefsObject.selectedCar (this.playerCar.name);
            }
            else if (this.gameMode == AppConst.GameMode.CarTestMode)
            {
                if (GameScene.testCarSetting != null)
                    this.playerCar = GameSettings.GetCarPrefab (GameScene.testCarSetting.name);
                else
                    this.playerCar = GameSettings.GetSelectedCarPrefab ();
            }
            else
            {
                this.playerCar = GameSettings.GetSelectedCarPrefab ();
            }
        }

        // With no usable prefab the session goes back to the menu scene instead of spawning.
        if (this.playerCar == null)
        {
            MenuScene.LoadScene (false, true);
            
            return;
        }


        
        Vector3 position;
        Quaternion rotation;
        
        // A new spawn point is picked even when playerCar is already an instance. Such a car is
        // not moved, only playerCarSpawnTransform changes.
        this.SpawnPlayerCar (out position, out rotation);
        
        
        // Only a prefab is instantiated. Multiplayer creates a network car; the other modes create
        // a local car and strip its network test AI and network view components.
        if (GameObjectHelper.IsPrefab(this.playerCar))
        {
            if (this.gameMode == AppConst.GameMode.MultiplayerMode)
            {
                this.playerCar = Car.InstantiateNetworkCar(this.playerCar, Car.Mode.Player, position, rotation);
            }
            else
            {
                this.playerCar = Car.InstantiateCar(this.playerCar, Car.Mode.Player, position, rotation);

                VehicleNetworkTestAI vehicleNetworkTestAI = playerCar.GetComponent<VehicleNetworkTestAI>();
                if (vehicleNetworkTestAI != null)
                    GameObject.Destroy(vehicleNetworkTestAI);

                if (this.playerCar.carPhotonViewManager != null)
                    GameObject.Destroy(this.playerCar.carPhotonViewManager);

                if (this.playerCar.photonView)
                    GameObject.Destroy(this.playerCar.photonView);
            }

            // Example: a spawned car named "Sedan(Clone)" becomes "PlayerCar_Sedan(Clone)".
            this.playerCar.name = string.Format("PlayerCar_{0}", this.playerCar.name);
        }


        if (this.playerCar == null)
            throw new System.Exception ("currentCar == null");


        if (this.policeSirenButton != null)
            this.policeSirenButton.gameObject.SetActive (this.playerCar.isPoliceCar);

        // The player car's map marker must exist on the car.
        this.playerCar.mapMarker.marker = this.playerCarMarker;


        // camera controller setup
        VehicleETCInput.SetTarget (this.playerCar.controller);
        
        // These listeners route the input's camera-change and rear-view events to the player car's
        // camera methods.
        VehicleETCInput.onCameraChanged.AddListener(this.playerCar.OnCameraChanged);
        VehicleETCInput.onRearViewPress.AddListener(this.playerCar.RearViewCamera);
        VehicleETCInput.onRearViewUp.AddListener(this.playerCar.RestoreCurrentCamera);
        
        // Syncs the car with the camera's current mode before the camera is pointed at it and
        // reset.
        this.playerCar.OnCameraChanged(this.cameraController.mode);
        this.cameraController.target = this.playerCar.transform;
        this.cameraController.ResetCamera ();
        
        
        // setting player car to collectable items to add to it
        foreach (CollectableGroup collectableGroup in collectableGroups)
            collectableGroup.collector = this.playerCar.transform;
    }

    /// <summary>
    /// Thief mode only. Reads the stored police level, applies one step up or down through
    /// GetLevel, spawns policeCarsNum police cars on the patrol circuits, and applies the tire
    /// friction and force-curve values for that level.
    /// </summary>
    protected virtual void SetPoliceCars ()
    {
        this.policeGameLevel = PlayerPrefsHelper.GetObject ("policeGameLevel", new GameLevel ());
        this.GetLevel (this.policeGameLevel, this.defaultPoliceStartingLevel, this.defaultPoliceMinTireFriction, this.defaultPoliceMaxTireFriction, this.defaultPoliceMinForceCurveShape, this.defaultPoliceMaxForceCurveShape, out this.opponentLevel, out this.opponentTireFriction, out this.opponentForceCurveShape);
        
        // Uses opponentLevel, so GetLevel must run first.
        Car.CarClass[] allowedCarClasses = this.GetAllowedCarClasses (this.playerCar.carClass);
        
        this.policeCars = new List<Car> ();
        
        // Only police cars of the allowed classes can be picked. The filtered array must not be
        // empty, or the random index below is out of range.
        GameSettings.CarGameSetting[] carSettings = GameSettings.GetCarSettings ().Where (cs => cs.isPoliceCar && allowedCarClasses.Contains (cs.carClass)).ToArray ();
        GameSettings.CarGameSetting carInfo = null;
        Car policeCar = null;
        CurvySpline patrolCircuit;
        CurvySplineSegment controlPoint;
        
        // i counts cars and c cycles through the circuits. With 5 cars and 2 circuits the cars
        // take circuits 0,1,0,1,0. patrolCircuits must not be empty.
        for (int i = 0, c = 0; i < this.policeCarsNum; i++)
        {
            patrolCircuit = this.patrolCircuits[c];
            
            // Draws up to 20 random control points, rejecting the one whose transform is the
            // player's spawn transform. After 20 draws the last point is used anyway.
            int m = 0;
            do
            {
                // At least, at the time starting, player must not be colliding with police.
                controlPoint = CurvySplineHelper.RandomControlPoint (patrolCircuit);
                m++;
            } while (this.playerCarSpawnTransform == controlPoint.transform && m < 20);
                
            carInfo = carSettings [Random.Range (0, carSettings.Length)];
                
            // Placed at the control point's x and z, 0.4 above ground, with its rotation, under
            // the AI container.
            policeCar = Car.InstantiateCar (GameSettings.GetCarPrefab (carInfo.name), Car.Mode.Police, MathHelper.YZero (controlPoint.transform.position) + Vector3.up * 0.4f, controlPoint.transform.rotation, this.aiCarsContainer.transform);
            
            // Example: the third car (i = 2) of a prefab named "Patrol" becomes "AI_Patrol_#02".
            policeCar.name = string.Format ("AI_{0}_#{1:D2}", policeCar.name, i);
            
            policeCar.policeAI.patrolCircuit = patrolCircuit;
            policeCar.policeAI.target = this.playerCar.transform;
            policeCar.policeAI.policeState = VehiclePoliceAI.State.Patrol;
            
            policeCar.policeAI.StartAI ();
            // Touching the player while state is Free starts a chase at once through
            // PoliceCar_OnCollisionEnter.
            policeCar.onCollisionEnter += this.PoliceCar_OnCollisionEnter;
            
            
            policeCar.mapMarker.marker = this.policeCarMarker;
            
            VehicleNavigatorManager.AddVehicle(policeCar.policeAI);
            this.policeCars.Add (policeCar);
            
            c++;
            if (c >= this.patrolCircuits.Length)
                c = 0;
        }
        
        
        // Police difficulty is applied once, after every car exists.
        this.SetPoliceCarsLevel (this.opponentTireFriction, this.opponentForceCurveShape);
    }
    
    /// <summary>
    /// Destroys any earlier thief, reads the stored thief level, and spawns a civil car of an
    /// allowed class at a random point of mainSpline. The thief starts in FindPolice, waiting for
    /// the player to hit it.
    /// </summary>
    protected virtual void SetThiefCar ()
    {
        if (this.thiefCar != null)
            GameObject.Destroy (this.thiefCar.gameObject);
        
        this.thiefGameLevel = PlayerPrefsHelper.GetObject ("thiefGameLevel", new GameLevel ());
        this.GetLevel (this.thiefGameLevel, this.defaultThiefStartingLevel, this.defaultThiefMinTireFriction, this.defaultThiefMaxTireFriction, this.defaultThiefMinForceCurveShape, this.defaultThiefMaxForceCurveShape, out this.opponentLevel, out this.opponentTireFriction, out this.opponentForceCurveShape);
        
        Car.CarClass[] allowedCarClasses = this.GetAllowedCarClasses (this.playerCar.carClass);

        // Civil cars only. As with police cars, the filtered array must not be empty.
        GameSettings.CarGameSetting[] carSettings = GameSettings.GetCarSettings ().Where(cs => !cs.isPoliceCar && allowedCarClasses.Contains (cs.carClass)).ToArray();
        GameSettings.CarGameSetting carInfo = carSettings [Random.Range (0, carSettings.Length)];
        
        CurvySplineSegment controlPoint = CurvySplineHelper.RandomControlPoint (this.mainSpline);
        
        VehicleThiefAI.State thiefState = VehicleThiefAI.State.FindPolice;
        
        this.thiefCar = Car.InstantiateCar (GameSettings.GetCarPrefab (carInfo.name), Car.Mode.Thief, MathHelper.YZero (controlPoint.transform.position) + Vector3.up * 0.4f, controlPoint.transform.rotation, this.aiCarsContainer.transform);
        
        this.thiefCar.name = string.Format ("AI_{0}", this.thiefCar.name);
        
        this.thiefCar.thiefAI.target = this.playerCar.transform;
        this.thiefCar.thiefAI.spline = this.mainSpline;
        this.thiefCar.thiefAI.SetThiefState (thiefState);
        
        this.thiefCar.thiefAI.StartAI();

        VehicleNavigatorManager.AddVehicle(this.thiefCar.thiefAI);

        this.thiefCar.mapMarker.marker = this.policeCarMarker;
        // Removed again in EndThiefChase or when the thief dies, so a finished chase stops
        // changing health.
        this.thiefCar.thiefAI.onCollision += this.ThiefCar_OnCollision;
        this.radar.AddMarker (this.thiefCar.transform);
        
        // Read by PoliceModeUpdate to match raycast hits against the thief.
        this.thiefColliders = this.thiefCar.GetComponentsInChildren<Collider>();
        // Level-derived friction and force-curve values go to the thief AI after it has started.
        this.thiefCar.thiefAI.antiRoll = 0.3f;
        this.thiefCar.thiefAI.tireFriction = opponentTireFriction;
        this.thiefCar.thiefAI.forceCurveShape = opponentForceCurveShape;
    }

    /// <summary>
    /// Picks opponent classes from the player's class and opponentLevel. Example: a class B player
    /// with level 0.3 falls in (0.25, 0.5] and gets classes C and B. A class C player needs more
    /// than 0.95 to face only class A. Any other class faces only its own.
    /// </summary>
    protected virtual Car.CarClass[] GetAllowedCarClasses (Car.CarClass defaultCarClass)
    {
        Car.CarClass[] allowedCarClasses;

        switch (defaultCarClass)
        {
            case Car.CarClass.A:
                if (this.opponentLevel > 0.5f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.A };
                else if (this.opponentLevel > 0.3f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.B, Car.CarClass.A };
                else if (this.opponentLevel > 0.15f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C, Car.CarClass.B };
                else
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C };

                break;

            case Car.CarClass.B:
                if (this.opponentLevel > 0.75f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.A };
                else if (this.opponentLevel > 0.5f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.B, Car.CarClass.A };
                else if (this.opponentLevel > 0.25f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C, Car.CarClass.B };
                else
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C };

                break;

            case Car.CarClass.C:
                if (this.opponentLevel > 0.95f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.A };
                else if (this.opponentLevel > 0.75f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.B, Car.CarClass.A };
                else if (this.opponentLevel > 0.5f)
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C, Car.CarClass.B };
                else
                    allowedCarClasses = new Car.CarClass[] { Car.CarClass.C };

                break;

            default:
                allowedCarClasses = new Car.CarClass[]{defaultCarClass};

                break;
        }

        return allowedCarClasses;
    }

    /// <summary>
    /// Flattens the spawn pose. Position keeps x and z with y set to 0.4, and rotation keeps only
    /// the yaw, so a spawn point at Euler (5, 90, 2) gives (0, 90, 0).
    /// </summary>
    protected virtual void SpawnPlayerCar (out Vector3 position, out Quaternion rotation)
    {
        this.playerCarSpawnTransform = this.spawnPoints [Random.Range (0, this.spawnPoints.Length)];
        position = Vector3.zero;
        position.x = this.playerCarSpawnTransform.position.x;
        position.y = 0.4f;
        position.z = this.playerCarSpawnTransform.position.z;
        
        Vector3 rotationEular = this.playerCarSpawnTransform.rotation.eulerAngles;
        rotationEular.x = 0f;
        rotationEular.z = 0f;
        
        rotation = Quaternion.Euler (rotationEular);
    }
    
    /// <summary>
    /// Speed check while no chase runs. A police car seeing the player above the limit starts a
    /// countdown. Going back under the limit clears it, and reaching the end of it starts a chase.
    /// </summary>
    protected virtual void Free ()
    {
        // During the quiet period after a catch, nothing is checked and the infringement flag
        // keeps its old value.
        if (Time.time < this.restorePoliceTimeout)
        {
            return;
        }

        if (this._restoringAfterChase)
            this._restoringAfterChase = false;

        // Checking infringement
        bool inInfregement = false;
        // A new countdown needs a police car that can see the player. Once it runs, speeding alone
        // keeps it running even out of sight. Example: spotted at t=30 with a 2-second window, the
        // chase starts on the first frame after t=32 if still speeding.
        if (this.playerCar.controller.speed > this._defaultAllowedMaxSpeed)
        {
            if (this.timeToReachAllowedMaxSpeedTimeout == float.MaxValue)
            {
                foreach (Car policeCar in this.policeCars)
                {
                    if (policeCar.policeAI.CanSeeTarget ())
                    {
                        if (this.timeToReachAllowedMaxSpeedTimeout == float.MaxValue)
                            this.timeToReachAllowedMaxSpeedTimeout = Time.time + this.timeToReachAllowedMaxSpeed;

                        inInfregement = true;
                        
                        break;
                    }
                }
            }
            else
            {
                inInfregement = true;
            }
        }
        // Any frame without infringement resets the timeout to float.MaxValue, so slowing down
        // even briefly restarts the grace period on the next sighting.
        if (!inInfregement)
            this.timeToReachAllowedMaxSpeedTimeout = float.MaxValue;
        this._isInInfregement = inInfregement;

        // Check if timeout over
        if (Time.time > this.timeToReachAllowedMaxSpeedTimeout)
            this.StartChase ();
    }

    /// <summary>
    /// Per-frame chase logic: keeps only one siren audible, then checks for an escape (police have
    /// lost sight for long enough) and for a catch (player slow and close to police for long
    /// enough). Either result ends the chase and shows its panel.
    /// </summary>
    protected virtual void Chase ()
    {
        // Ensure only the siren from closest of police is active
        this.FindClosestSirenAndMuteOthers ();

        // Checking if should escape
        bool canSeeTarget = false;
        // For the first minChaseDuration seconds the player always counts as seen, so no escape
        // can start.
        if (this._currentChaseElapsedTime < this.minChaseDuration)
        {
            canSeeTarget = true;
        }
        else
        {
            foreach (Car policeCar in this.policeCars)
            {
                if (policeCar.policeAI.CanSeeTarget ())
                {
                    canSeeTarget = true;

                    break;
                }
            }

            if (!canSeeTarget)
            {
                // The countdown starts on the first unseen frame. A sighting clears it through the
                // else branch, so escaping needs timeToEscape unseen seconds in a row.
                if (this.timeToEscapeTimeout == 0)
                    this.timeToEscapeTimeout = Time.time + this.timeToEscape;

                if (Time.time > this.timeToEscapeTimeout)
                {
                    // Won!
                    this.catchingTimeout = 0;

                    this.EndChase (ThiefModeResult.Escape);
                    this.escapingPanel.Show ();
                }
            }
            else
            {
                this.timeToEscapeTimeout = 0;
            }
        }




        // Checking if Catching Player
        this._isCatching = false;
        // Catching needs both a speed under the threshold and any police car within
        // catchingRadius. Example: with catchingTime 3, a slow player beside a police car from
        // t=50 is caught after t=53 unless one condition breaks first.
        if (this.playerCar.controller.speed < this.catchingSpeedThreshold)
        {
            foreach(Car policeCar in this.policeCars)
            {
                if (MathHelper.IsInRadius (policeCar.transform.position, this.playerCar.transform.position, this.catchingRadius))
                {
                    this._isCatching = true;

                    break;
                }
            }
        }

        if (this._isCatching)
        {
            // If timeout is not on, start the timeout
            if (this.catchingTimeout == 0)
                this.catchingTimeout = Time.time + this.catchingTime;

            // If player pass the timeout, player lost!
            if (Time.time > this.catchingTimeout)
            {
                // Lost!
                this._isCatching = false;
                this.catchingTimeout = 0;

                this.EndChase (ThiefModeResult.Catched);
                this.catchingSplashScreen.Show ();
            }
        }
        else
        {
            this._isCatching = false;
            this.catchingTimeout = 0;
        }
        // Shown as escaping only while no police car sees the player and no catch is in progress.
        this._isEscaping = !canSeeTarget && !this._isCatching;
    }
	
	/// <summary>
	/// Switches to Chase and clears the speeding and escape timers. Every police car starts chasing
	/// with siren and lights on, and the collision handler is removed so further bumps cannot
	/// restart the chase.
	/// </summary>
	protected virtual void StartChase ()
	{
		Gameplay.thiefModeState = Gameplay.ThiefModeState.Chase;
        this.timeToReachAllowedMaxSpeedTimeout = float.MaxValue;
		this.timeToEscapeTimeout = 0;
        // The nearest car of the previous chase is forgotten, so this chase mutes all but its own.
        this.lastClosestPolice = null;
        // A reattachment still pending from the previous chase would end this one's quiet period early.
        if (this.restorePoliceCoroutine != null)
            this.StopCoroutine (this.restorePoliceCoroutine);
		
        // Each police car plays its siren here. FindClosestSirenAndMuteOthers then silences all
        // but the nearest on the next Chase frame.
        foreach (Car policeCar in this.policeCars)
        {
			policeCar.onCollisionEnter -= this.PoliceCar_OnCollisionEnter;
            policeCar.policeAI.StartChase ();
            policeCar.PlayPoliceSiren ();
			
			policeCar.TurnOnPoliceLights ();
        }

        // Reset Chase stats
        this._currentChaseElapsedTime = 0;
        this._currentChaseDistance = 0;
	}
	
	/// <summary>
	/// Returns to Free, resets each police car's AI, health, siren, effects, lights and damage, and
	/// updates and saves the metrics. Credits are not settled here but when the result panel
	/// finishes fading.
	/// </summary>
	protected virtual void EndChase (ThiefModeResult result)
	{
		Gameplay.thiefModeState = Gameplay.ThiefModeState.Free;
        this.timeToReachAllowedMaxSpeedTimeout = float.MaxValue;
		this.timeToEscapeTimeout = 0;
		
        foreach (Car policeCar in this.policeCars)
        {
            policeCar.policeAI.EndChase ();
            policeCar.health.Reset ();    
            policeCar.StopPoliceSiren ();
            policeCar.StopEffects ();
			
			policeCar.TurnOffPoliceLights ();
			
			policeCar.Repair ();
        }

        // Metrics
        if (this._currentChaseElapsedTime > PlayerPrefsObject.longerChaseTime ())
            this._longerChase = PlayerPrefsObject.longerChaseTime (this._currentChaseElapsedTime);
        
        switch (result)
        {
            case ThiefModeResult.Escape:
                this._escapeCount++;
                // The fastest escape is replaced only when this chase took less time than the
                // stored value.
                if (this._currentChaseElapsedTime < PlayerPrefsObject.fastestEscape())
                    this._fastestEscape = PlayerPrefsObject.fastestEscape (this._currentChaseElapsedTime);
            
                break;
            
            case ThiefModeResult.Catched:
                this._catchesCount++;

                // Only a catch starts the quiet period that Free waits out before checking speed
                // again.
                this.restorePoliceTimeout = Time.time + this.restorePoliceTime;
                this._restoringAfterChase = true;

                break;
        }
        this._chaseCount++;
        // Metrics are saved right after every chase, so a quit before the panel's credit handler
        // runs keeps the counts.
        this._SaveMetrics ();
        

        // Custom
        this.restorePoliceCoroutine = MonoBehaviourHelper.SetTimeout (this, () => {
            // Turn Collision on
            // - all police cars
            foreach (Car policeCar in this.policeCars)
            {
                policeCar.onCollisionEnter += this.PoliceCar_OnCollisionEnter;
            }
        }, this.restorePoliceTime);
	}
    
    /// <summary>
    /// Settles a thief-mode chase. It stores the finished level as won or lost, adds or removes
    /// credits, and re-reads the stored level so the police move one step up or down at once.
    /// </summary>
    protected virtual void SetChaseCredits (ThiefModeResult result)
    {
        this.policeGameLevel = new GameLevel () { level = string.Format ("{0:0.00}", this.opponentLevel), won = false };
        
        int credits;
        int levelCredits;
        if (result == ThiefModeResult.Escape)
        {
            // Bonus = round(base × level) × |class value − 3|. If creditsByEscaping were 100 at
            // level 0.35 and the class value were 1, the bonus is 35 × 2 = 70 and the player earns
            // 170.
            levelCredits = Mathf.RoundToInt (GameSettings.creditsByEscaping * this.opponentLevel) * Mathf.Abs ((int)this.playerCar.carClass - 3);
            credits = GameSettings.creditsByEscaping + levelCredits;
            this.SetCredits (credits, string.Format ("{0}.00 cr. (+{1}.00)", credits, levelCredits), Color.green);
            this.policeGameLevel.won = true;
        }
        else
        {
            levelCredits = Mathf.RoundToInt (GameSettings.creditsByLose * this.opponentLevel) * Mathf.Abs ((int)this.playerCar.carClass - 3);
            credits = GameSettings.creditsByLose + levelCredits;
            this.SetCredits (-credits, string.Format ("{0}.00 cr. (-{1}.00)", credits, levelCredits), Color.red);
        }
        
        // GetLevel below reads the object saved here, so winning at 0.35 gives 0.40 next and
        // losing gives 0.30.
        PlayerPrefsHelper.SetObject ("policeGameLevel", this.policeGameLevel);

        GAManager.LogEvent ("Game", "Thief Mode Chase End", string.Format ("[Result={0}] [Level={1:0.00}] [earnedCredits={2}]", result.ToString (), this.opponentLevel, credits));
                
        this.GetLevel (this.policeGameLevel, this.defaultPoliceStartingLevel, this.defaultPoliceMinTireFriction, this.defaultPoliceMaxTireFriction, this.defaultPoliceMinForceCurveShape, this.defaultPoliceMaxForceCurveShape, out this.opponentLevel, out this.opponentTireFriction, out this.opponentForceCurveShape);

        this.SetPoliceCarsLevel (this.opponentTireFriction, this.opponentForceCurveShape);
    }
    
    /// <summary>
    /// Adds earnedCredits (negative for losses) to the stored balance, refreshes the credits
    /// display, plays the credits sound unless it is already playing, and shows the info text for 5
    /// seconds.
    /// </summary>
    protected virtual void SetCredits(int earnedCredits, string infoText, Color infoColor)
    {
        // PlayerPrefsObject.credits stores a negative balance as 0.
        int credits = PlayerPrefsObject.credits () + earnedCredits;
        PlayerPrefsObject.credits (credits);
        this.creditsText.UpdateCredits ();

        this.creditsInfoText.text = infoText;
        this.creditsInfoText.color = infoColor;

        if (!this.creditsAudio.isPlaying)
            this.creditsAudio.Play ();
        this.creditsInfoText.gameObject.SetActive (true);

        MonoBehaviourHelper.SetTimeout (this, () => {
            this.creditsInfoText.gameObject.SetActive (false);
        }, 5);
    }

	/// <summary>
	/// Adds the player car's horizontal movement since last frame to the total distance and time.
	/// In a thief-mode chase it also adds to the chase metrics, and it pays a reward for every 10
	/// km.
	/// </summary>
	protected virtual void CollectMetrics ()
    {
		// The first call only records the start time and position, so distance from the world
		// origin to the spawn point is never counted.
		if (MathHelper.IsZero (this.lastPosition) && this.startTime == 0)
        {
			this.startTime = Time.time;
            this.lastPosition = this.playerCar.transform.position;
			
			return;
		}

        this.deltaPosition = this.playerCar.transform.position - this.lastPosition;
        // Vertical movement is dropped, so jumps and drops add no distance.
        this.deltaPosition.y = 0;
        float d = this.deltaPosition.magnitude;
		
		// Global
		this._elapsedTime += Time.deltaTime;
		this._totalDistance += d;
		// Elapsed time includes the time restored from player prefs, so this is a lifetime
		// average, not a per-session one.
		this._averangeSpeed = this._totalDistance / this._elapsedTime;
		
        this.lastPosition = this.playerCar.transform.position;
		
		
		// ThiefMode
		if (this.gameMode == AppConst.GameMode.ThiefMode && thiefModeState == Gameplay.ThiefModeState.Chase)
        {
			this._chaseElapsedTime += Time.deltaTime;
			this._chaseDistance += d;
			
            this._currentChaseDistance += d;
            this._currentChaseElapsedTime += Time.deltaTime;
		}
		
		// Reward
		if (this.next10000m == 0)
		{
			// Reference: http://stackoverflow.com/questions/7342862/c-rounding-to-next-greater-number
			float tenKm = 10 * MathHelper.km2m;
			// Rounds up to the next multiple of 10 km. If tenKm is 10000, a total of 23,400 gives
			// ceil(2.34) = 3 and a target of 30,000. A total of 0 gives 0, so this runs again each
			// frame until distance accrues.
			float steps = Mathf.Ceil(this._totalDistance / tenKm);
			this.next10000m = steps * tenKm;
		}
		else if (this._totalDistance > this.next10000m)
		{
			int earnedCredits = GameSettings.creditsByEach10Km;
			this.SetCredits (earnedCredits, string.Format ("10km, {0}.00 cr.", earnedCredits), Color.green);
			
            GAManager.LogEvent ("Game", "Rewards Earned", string.Format ("10km [earnedCredits={0}]", earnedCredits));
            
			float tenKm = 10 * MathHelper.km2m;
			// Recomputed from the new total. If tenKm is 10000, a total of 30,005 gives
			// ceil(3.0005) = 4, so the next reward comes at 40,000.
			float steps = Mathf.Ceil(this._totalDistance / tenKm);
			this.next10000m = steps * tenKm;
		}
	}

	/// <summary>
	/// Restores the lifetime metrics from player prefs. The catch count is derived rather than
	/// stored.
	/// </summary>
	protected virtual void LoadMetrics ()
	{
		this._totalDistance = PlayerPrefsObject.totalDistance();
		this._elapsedTime = PlayerPrefsObject.elapsedTime ();
		
		this._chaseElapsedTime = PlayerPrefsObject.chaseElapsedTime ();
		this._chaseDistance = PlayerPrefsObject.distanceInChase ();
		
		this._chaseCount = PlayerPrefsObject.chaseCount ();
		this._escapeCount = PlayerPrefsObject.numberOfEscapes ();
		this._catchesCount = this._chaseCount - this._escapeCount;
		
		this._fastestEscape = PlayerPrefsObject.fastestEscape();
		this._longerChase = PlayerPrefsObject.longerChaseTime();
	}

    /// <summary>
    /// A stored unit of 0 maps to enum value 0 and any other value to 1. Labels and conversion
    /// factors are then picked by comparing with KmPerH.
    /// </summary>
    protected virtual void LoadUnit ()
    {
        this._unit = (MathHelper.Unit)(PlayerPrefsObject.unit () == 0 ? 0 : 1);

        this._unitSpeedLabel = this._unit == MathHelper.Unit.KmPerH ? MathHelper.abbreviation_Kmh : MathHelper.abbreviation_MPH;
        this._unitLengthLabel = this._unit == MathHelper.Unit.KmPerH ? MathHelper.abbreviation_Km : MathHelper.abbreviation_mi;
        this._unitSpeedFactor = this._unit == MathHelper.Unit.KmPerH ? 1 : MathHelper.kmh2mph;
        this._unitLengthFactor = this._unit == MathHelper.Unit.KmPerH ? 1 : MathHelper.km2mi;
    }

	/// <summary>
	/// Writes the running totals to player prefs and copies back what the setters return. It then
	/// starts coroutines that report leaderboard scores and achievement progress. Fastest escape
	/// and longest chase are written in EndChase instead.
	/// </summary>
	protected virtual void _SaveMetrics ()
	{
		this._totalDistance = PlayerPrefsObject.totalDistance(this._totalDistance);
		this._elapsedTime = PlayerPrefsObject.elapsedTime(this._elapsedTime);
		
		this._chaseElapsedTime = PlayerPrefsObject.chaseElapsedTime(this._chaseElapsedTime);
		this._chaseDistance = PlayerPrefsObject.distanceInChase(this._chaseDistance);
		
		this._chaseCount = PlayerPrefsObject.chaseCount(this._chaseCount);
		this._escapeCount = PlayerPrefsObject.numberOfEscapes(this._escapeCount);
		this._catchesCount = this._chaseCount - this._escapeCount;
		
        StartCoroutine (GPSConst.ReportLeaderboardsScores ());

        StartCoroutine (GPSConst.ReportAchievementsProgress ());
	}

    /// <summary>
    /// Static entry point so other components can save without holding a reference to this object.
    /// </summary>
    public static void SaveMetrics ()
    {
        instance._SaveMetrics ();
    }


    /// <summary>
    /// Two seconds after the caught panel has faded in, the loss is settled, the panel starts
    /// hiding, and scheduled ads are shown.
    /// </summary>
    protected virtual void CatchingSplashScreen_OnAlphaFinish ()
    {
        MonoBehaviourHelper.SetTimeout (this, () => {
            this.SetChaseCredits (ThiefModeResult.Catched);
            this.catchingSplashScreen.Hide (false);
            
            // Ads
            AdManager.ShowScheduledAds ();
        }, 2);
    }

    /// <summary>
    /// Same delay as for a catch, but settles an escape and shows no ads.
    /// </summary>
    protected virtual void EscapingPanel_OnAlphaFinish ()
    {
        MonoBehaviourHelper.SetTimeout (this, () => {
            this.SetChaseCredits (ThiefModeResult.Escape);
            this.escapingPanel.Hide (false);
        }, 2);
    }
    
    // Siren Synchronization
    protected Car lastClosestPolice;
    /// <summary>
    /// Finds the police car nearest to its own target, using squared distance, among cars that have
    /// a siren and a target. Sirens change only when that car changes, so the nearest siren is not
    /// restarted every frame.
    /// </summary>
    protected virtual void FindClosestSirenAndMuteOthers()
    {
        if (this.policeCars == null)
            return;

        Car closestOne = null;
        float distance = float.MaxValue;

        foreach (Car policeCar in this.policeCars)
        {
            if (policeCar.policeSiren == null)
                continue;

            if (policeCar.policeAI.target == null)
                continue;

            Vector3 d = policeCar.policeAI.target.transform.position - policeCar.transform.position;
            if (d.sqrMagnitude < distance)
            {
                distance = d.sqrMagnitude;
                closestOne = policeCar;
            }
        }

        if (closestOne != null && this.lastClosestPolice != closestOne)
        {
            this.lastClosestPolice = closestOne;
            foreach (Car policeCar in this.policeCars)
            {
                if (policeCar.policeSiren != null)
                {
                    if (closestOne != policeCar)
                        policeCar.StopPoliceSiren();
                    else
                        policeCar.PlayPoliceSiren();
                }
            }
        }
    }


    /// <summary>
    /// Only during Free. Being hit by the player starts a chase at once, skipping the speeding
    /// countdown. The Car is looked up on the GameObject the collision reports.
    /// </summary>
    protected virtual void PoliceCar_OnCollisionEnter (Car sender, Collision collision)
    {
        if (thiefModeState == ThiefModeState.Free)
        {
            bool isPlayerCar = collision.gameObject.GetComponent<Car>() == this.playerCar;
            
            if (isPlayerCar)
                this.StartChase ();
        }
    }
    
    // Police Mode
    protected virtual void EndThiefChase ()
    {
        // Removing the collision handler stops further health changes. The escaped panel's
        // fade-finish handler then settles the result.
        this.timeToEscapeTimeout = 0;
        this.thiefCar.thiefAI.onCollision -= this.ThiefCar_OnCollision;
        this.thiefEscapedSplashScreen.Show ();
    }
    
    /// <summary>
    /// The first collision in FindPolice makes the thief start escaping at full health, with the
    /// stamina bar and radar shown. While escaping, each hit costs relativeSpeed × 0.0085 of health
    /// (a hit at relative speed 20 costs 0.17). Steady contact costs 0.15 per second, so about 6.7
    /// seconds of contact drains a full bar.
    /// </summary>
    protected virtual void ThiefCar_OnCollision (float relativeSpeed, bool collisionEnter)
    {
        if (this.thiefCar.thiefAI.thiefState == VehicleThiefAI.State.FindPolice)
        {
            if (collisionEnter)
            {
                this.thiefCar.thiefAI.SetThiefState(VehicleThiefAI.State.Escaping);
                this.thiefCar.health.Reset ();
                this.thiefStaminiaBar.value = 1;
                this.thiefStaminiaBar.gameObject.SetActive (true);
                this.timeToEscapeTimeout = 0;
				
				this.radar.Show ();
            }
        }
        else if (this.thiefCar.thiefAI.thiefState == VehicleThiefAI.State.Escaping)
        {
            bool died;

            if (collisionEnter)
                died = this.thiefCar.health.NormalizedDecrease (relativeSpeed * 0.0085f);
            else
                died = this.thiefCar.health.NormalizedDecrease (0.15f * Time.deltaTime);

            // The bar mirrors the normalized health after every hit or contact frame.
            this.thiefStaminiaBar.value = this.thiefCar.health.currentNormalizedHealth;
            
            if (died)
            {
                this.thiefCar.thiefAI.onCollision -= this.ThiefCar_OnCollision;
                this.thiefCatchedSplashScreen.Show ();
            }
        }
    }
    
    
    /// <summary>
    /// Two seconds after the caught panel has faded in: pays the catch reward with the same formula
    /// as thief mode, saves metrics, stores the level as won, hides the radar and bar, and spawns a
    /// new thief whose level GetLevel raises by one step.
    /// </summary>
    protected virtual void CatchingThiefSplashScreen_OnAlphaFinish ()
    {
        MonoBehaviourHelper.SetTimeout (this, () => {
            int levelCredits = Mathf.RoundToInt (GameSettings.creditsByCatching * this.opponentLevel) * Mathf.Abs ((int)this.playerCar.carClass - 3);
            int credits = GameSettings.creditsByCatching + levelCredits;
            this.SetCredits (credits, string.Format ("{0}.00 cr. (+{1}.00)", credits, levelCredits), Color.green);

            this._SaveMetrics ();

            GAManager.LogEvent ("Game", "Police Mode Chase End", string.Format ("[Result=Catched] [Level={0:0.00}] [earnedCredits={1}]", this.opponentLevel, credits));
            
            // The saved level is the one just played; SetThiefCar below adds the 0.05 step when it
            // reads it back.
            this.thiefGameLevel = new GameLevel () { level = string.Format ("{0:0.00}", this.opponentLevel), won = true };
            PlayerPrefsHelper.SetObject ("thiefGameLevel", this.thiefGameLevel);
            
            this.radar.Hide ();
            this.thiefStaminiaBar.gameObject.SetActive (false);
            this.SetThiefCar ();
            this.thiefCatchedSplashScreen.Hide (false);
            
            // Ads
            AdManager.ShowScheduledAds ();
        }, 2);
    }
    
    protected virtual void EscapingThiefSplashScreen_OnAlphaFinish ()
    {
        MonoBehaviourHelper.SetTimeout (this, () => {            
            // The base amount and the level bonus both come from creditsByLose, as in SetChaseCredits.
            int levelCredits = Mathf.RoundToInt (GameSettings.creditsByLose * this.opponentLevel) * Mathf.Abs ((int)this.playerCar.carClass - 3);
            int credits = GameSettings.creditsByLose + levelCredits;
            this.SetCredits (-credits, string.Format ("{0}.00 cr. (-{1}.00)", credits, levelCredits), Color.red);

            this._SaveMetrics ();
            
            GAManager.LogEvent ("Game", "Police Mode Chase End", string.Format ("[Result=Escaped] [Level={0:0.00}] [earnedCredits={1}]", this.opponentLevel, credits));
            
            // Stored as lost, so the next thief spawned by SetThiefCar is one step easier, for
            // example 0.40 becomes 0.35.
            this.thiefGameLevel = new GameLevel () { level = string.Format ("{0:0.00}", this.opponentLevel), won = false };
            PlayerPrefsHelper.SetObject ("thiefGameLevel", this.thiefGameLevel);
            
            this.radar.Hide ();
            this.thiefStaminiaBar.gameObject.SetActive (false);
            this.SetThiefCar ();
            this.thiefEscapedSplashScreen.Hide (false);
            
            // Ads
            AdManager.ShowScheduledAds ();
        }, 2);
    }



    // Car Test Mode
    protected virtual void CarTestEndSplashScreen_OnAlphaFinish ()
    {
        // Two seconds after the test-end panel has faded in, metrics are saved and the game leaves
        // to the menu through GameManager.
        MonoBehaviourHelper.SetTimeout(this, () => {
            // Saving the game metrics
            this._SaveMetrics ();

            // Back to menu
            GameManager.instance.Exit();
        }, 2f);
    }

    


    // Opponent Level
    protected virtual void GetLevel(GameLevel gameLevel, int startingLevel, float minTireFriction, float maxTireFriction, float minForceCurveShape, float maxForceCurveShape, out float level, out float tireFriction, out float forceCurveShape)
    {
        // With 20 levels one step is 0.05. A stored "0.35" marked won gives 0.40, and marked lost
        // gives 0.30. With nothing stored, the default starting level of 6 gives 0.3. The result
        // is clamped to 0–1 and used to interpolate tire friction and force-curve shape.
        float levelRange = 1f / this.levels;
        
        if (gameLevel != null && !SystemHelper.IsNullOrEmpty (gameLevel.level))
            level = float.Parse (gameLevel.level) + (gameLevel.won ? levelRange : -levelRange);
        else
            level = startingLevel * levelRange;
        
        level = Mathf.Clamp01 (level);
        // Example with the defaults at level 0.4: friction is 1 + 1.5 × 0.4 = 1.6, and force-curve
        // shape is 0.5 + 0.49999 × 0.4 = 0.699996.
        tireFriction = Mathf.Lerp (minTireFriction, maxTireFriction, level);
        forceCurveShape = Mathf.Lerp (minForceCurveShape, maxForceCurveShape, level);
    }
    
    /// <summary>
    /// Requires policeCars, so it only runs in thief mode. The values always go to each police AI,
    /// and go to its vehicle controller only when that AI has overrideControllerSetup set.
    /// </summary>
    protected virtual void SetPoliceCarsLevel (float tireFriction, float forceCurveShape)
    {
        // set difficulty for all patrols
        foreach (Car policeCar in this.policeCars)
        {
            policeCar.policeAI.tireFriction = tireFriction;
            policeCar.policeAI.forceCurveShape = forceCurveShape;
            
            if (policeCar.policeAI.overrideControllerSetup)
            {
                policeCar.controller.tireFriction = tireFriction;
                policeCar.controller.forceCurveShape = forceCurveShape;
            }
        }
    }



	// == Rewards ==
	// ### Collectables
	public virtual void GoldCollectablesGroup_OnPickUp (CollectableGroup group, CollectableItem item)
	{
		// Both arguments are ignored; every gold pickup pays the same fixed credits, with a
		// localized label whose first letter is upper case.
		int earnedCredits = GameSettings.creditsByCollectableItemGold;
		this.SetCredits (earnedCredits, string.Format ("{0} +{1} cr.", LocalizationHelper.GetTermTranslation ("GOLD_COIN", I2.Loc.Localize.TermModification.ToUpperFirst), earnedCredits), Color.green);
		
		GAManager.LogEvent ("Game", "Rewards Earned", string.Format ("GoldCoin [earnedCredits={0}]", earnedCredits));
	}
	
	public virtual void SilverCollectablesGroup_OnPickUp (CollectableGroup group, CollectableItem item)
	{
		// Same as gold pickups, with the silver credit amount and label.
		int earnedCredits = GameSettings.creditsByCollectableItemSilver;
        this.SetCredits (earnedCredits, string.Format("{0} +{1} cr.", LocalizationHelper.GetTermTranslation("SILVER_COIN", I2.Loc.Localize.TermModification.ToUpperFirst), earnedCredits), Color.green);
		
		GAManager.LogEvent ("Game", "Rewards Earned", string.Format ("SilverCoin [earnedCredits={0}]", earnedCredits));
	}
	
	
	// ### Multiplayer
    protected virtual void OnLocalJoinedRoom(bool success)
    {
        // The loading panel hides on either result. On failure nothing is spawned and Update stays
        // idle because playerCar remains null.
        this.connectionLoadingPanel.Hide ();
        
        if (success)
        {
            SetPlayerCar();
            
            this.MultiplayerModeStart();
        }
    }

    protected virtual void OnLocalLeftRoom(bool success)
    {
        // The panel is shown only in multiplayer mode, but the left-room event is logged in every
        // mode.
        if (this.gameMode == AppConst.GameMode.MultiplayerMode)
            this.onLeftRoomSplashScreen.Show();

		GAManager.LogEvent ("Game", "LeftRoom", string.Empty);
    }
    
    // == Testing Features ==
    public virtual void SwitchTestNetwork()
    {
        // Connection/disconnection to test the handling of network messages.
        // While the player is disconnected, an agent takes control of the vehicle.
        
        if (this.playerCar.ntTestAI.enabled == false)
        {
            // Needs playerCar.ntTestAI, which only the multiplayer car keeps. Player input is
            // disabled, and the agent object and test AI take over until the next call gives
            // control back.
            VehicleETCInput.instance.enabled = false;
            this.playerCar.agent.gameObject.SetActive(true);
            
            this.playerCar.ntTestAI.enabled = true;
            this.playerCar.ntTestAI.StartAI();
        }
        else
        {
            VehicleETCInput.instance.enabled = true;
            this.playerCar.agent.gameObject.SetActive(false);

            this.playerCar.ntTestAI.enabled = false;
            this.playerCar.ntTestAI.StopAI();
        }
    }
    
    /// <summary>
    /// Reloads the game scene from scratch, which runs Awake again and reloads the city.
    /// </summary>
    public virtual void OnLeftRoomSplashScreen_TryAgain()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(AppConst.gameSceneName);
    }
    
    
    /// <summary>
    /// The event type does not change the outcome: for enter, stay and exit alike, any Car found in
    /// the collider's parents is stopped, its inputs are zeroed, and it is placed 1.5 units above
    /// the world origin with no rotation.
    /// </summary>
    public virtual void OnBoundingTrigger(BoundingTrigger boundingTrigger, BoundingTrigger.Type type, Collider collider)
    {
        switch (type)
        {
            case BoundingTrigger.Type.Enter:
                break;
                
            case BoundingTrigger.Type.Stay:
                break;

            case BoundingTrigger.Type.Exit:
                break;

        }
        
        Car car = collider.gameObject.GetComponentInParent<Car>();
        
        if (car != null)
        {
            // car Stops
            car.controller.cachedRigidbody.velocity = Vector3.zero;
            car.controller.cachedRigidbody.angularVelocity = Vector3.zero;
    
            car.controller.throttleInput = 0;
            car.controller.brakeInput = 0;
            car.controller.handbrakeInput = 0;
            car.controller.steerInput = 0;
            
            // Return the car to the initial position
            car.transform.position = Vector3.zero + (Vector3.up * 1.5f);
            car.transform.rotation = Quaternion.identity; // no rotation
            // The jump back is not driven distance.
            if (car == this.playerCar)
                this.lastPosition = car.transform.position;
        
            GAManager.LogEvent ("Game", "BoundingTrigger Triggered", string.Format ("Type={0}, {1}", type.ToString(), car.mode.ToString ()));
        }
    }



    // Pause
    public static void OnPaused (bool paused)
    {
        // Static wrapper called from OnApplicationPause only in multiplayer, where the player car
        // still has its carPhotonViewManager; SetPlayerCar removes that component in other modes.
        instance._OnPaused (paused);
    }

    protected virtual void _OnPaused (bool paused)
    {
        // Multiplayer.Pause
        this.playerCar.carPhotonViewManager.Paused (paused);
    }

    /// <summary>
    /// Stored in player prefs under "policeGameLevel" or "thiefGameLevel". level holds the last
    /// played difficulty as text with two decimals, which GetLevel parses back with float.Parse.
    /// </summary>
    [System.Serializable]
    protected class GameLevel
    {
        public string level;
        public bool won;
    }
}
