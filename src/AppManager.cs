using UnityEngine;

/// <summary>
/// Application manager - for managing major singletons and game's flow state.
/// </summary>
public class AppManager : MonoBehaviour
{
	/// <summary>
	/// The instance.
	/// </summary>
	protected static AppManager _instance;

	/// <summary>
	/// Whether this instance is initialized.
	/// </summary>
	protected bool initialized;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	protected static AppManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject();
				// Created bare here; sessions and SDK start-up happen in Start on the next frame.
				_instance = go.AddComponent<AppManager>();
				_instance.name = "AppManager";
			}

			return _instance;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is shutting down.
	/// </summary>
	/// <value><c>true</c> if this instance is shutting down; otherwise, <c>false</c>.</value>
	protected bool _isShuttingDown;
	public static bool isShuttingDown
	{
		get
		{
			return instance._isShuttingDown;
		}
	}

	protected bool _isPaused;
	public static bool isPaused
	{
		get
		{
			return instance._isPaused;
		}
	}

	public int sessions
	{
		get;
		private set;
	}

	public bool enabledAds
	{
		get;
		private set;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		DontDestroyOnLoad(this);
		_isShuttingDown = false;
		_isPaused = false;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start()
	{
		// The session count is increased and stored once per AppManager instance, which the
		// DontDestroyOnLoad singleton makes once per launch.
		sessions = PlayerPrefsObject.sessions(PlayerPrefsObject.sessions() + 1);
		AdManager.Init();
		GPSManager.Init();
		IAPManager.Init();
		GAManager.Init();
		GAManager.StartSession();
		MathHelper.SeedRandom();
	}

	protected virtual void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus counts as paused, so isPaused follows whichever callback came last.
		_isPaused = !hasFocus;
	}

	protected virtual void OnApplicationPause(bool pauseStatus)
	{
		_isPaused = pauseStatus;
	}

	/// <summary>
	/// Raises the application quit event.
	/// </summary>
	protected virtual void OnApplicationQuit()
	{
		GAManager.StopSession();
		// Set after the session stops, so other code can avoid recreating singletons during quit.
		_isShuttingDown = true;
	}

	/// <summary>
	/// Initialize this instance as a singleton.
	/// </summary>
	public static void Init()
	{
		instance._Init();
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected virtual void _Init()
	{

		if (initialized)
		{
			return;
		}

		initialized = true;
		PlayerPrefsObject.UpdateToLastVersion();
	}
}
