/*
 * Wraps a GoogleAnalyticsV4 component behind static calls that share one persistent instance,
 * created on first use from a Resources prefab if one exists or else on a bare GameObject. Each
 * static logging method resolves that instance, returns early when disableReport is set, and
 * otherwise forwards to the component. When Unity serializes the object, OnBeforeSerialize copies
 * the application's product name, bundle identifier and version into the component once per loaded
 * object.
 */
using UnityEngine;


[RequireComponent(typeof(GoogleAnalyticsV4))]
public class GAManager : MonoBehaviour, ISerializationCallbackReceiver
{
	const string RESOURCE_NAME = "Core/GAManager";

	protected static GAManager _instance;

	public bool disableReport = false;

	protected GoogleAnalyticsV4 ga;
	protected bool filled = false;
	protected bool initialized = false;


	/// <summary>
	/// Instantiate and AddComponent run Awake right away, so ga is assigned before any static
	/// method uses it. On the fallback path, RequireComponent makes AddComponent also add the
	/// GoogleAnalyticsV4 component that GetComponent then finds.
	/// </summary>
	public static GAManager instance
	{
		get
		{
			if (_instance == null)
			{

				GAManager prefab = Resources.Load<GAManager>(RESOURCE_NAME);
				if (prefab != null)
				{
					_instance = Instantiate(prefab);
					GameObjectHelper.RemoveCloneInName(_instance);
				}
				else
				{
					var gaObj = new GameObject();
					_instance = gaObj.AddComponent<GAManager>();
					_instance.name = "GAManager";
				}
			}
			return _instance;
		}
	}


	protected virtual void Awake()
	{
		ga = GetComponent<GoogleAnalyticsV4>();
		if (!initialized)
		{
			// Keeps the analytics object across scene loads; the initialized flag stops a repeat
			// Awake from registering it or logging the warning again.
			DontDestroyOnLoad(this);
			initialized = true;
			if (disableReport) Debugger.LogWarning("REMEBER BEFORE UPLOAD  ->  #############################    GAManager.disableReport = true    #############################");
		}
	}
	public static void StartSession()
	{
		if (instance.disableReport) return;
		instance.ga.StartSession();
	}

	public static void StopSession()
	{
		if (instance.disableReport) return;
		instance.ga.StopSession();
	}

	/// <summary>
	/// title is converted with ToString after the disableReport check, so a null title throws only
	/// when reporting is on.
	/// </summary>
	public static void LogScreen(object title)
	{
		if (instance.disableReport) return;
		instance.ga.LogScreen(title.ToString());
	}

	public static void LogScreen(string format, params object[] args)
	{
		if (instance.disableReport) return;
		// For example, LogScreen("Level {0}", 3) sends the screen name "Level 3".
		instance.ga.LogScreen(string.Format(format, args));
	}

	public static void LogEvent(string eventCategory, string eventAction, string eventLabel, int value = 0)
	{
		if (instance.disableReport) return;
		instance.ga.LogEvent(eventCategory, eventAction, eventLabel, value);
	}

	public static void LogTransaction(string transID, string affiliation, float revenue)
	{
		if (instance.disableReport) return;
		// The two trailing amounts are always sent as 0, so only revenue carries a value.
		instance.ga.LogTransaction(transID, affiliation, revenue, 0d, 0d);
	}

	public static void LogItem(string transID, string name, string sku, string category, float price, int quantity)
	{
		if (instance.disableReport) return;
		instance.ga.LogItem(transID, name, sku, category, price, quantity);
	}

	public void OnAfterDeserialize()
	{
	}

	/// <summary>
	/// filled is a protected field without SerializeField, so Unity doesn't save it and the copy
	/// runs again for each newly loaded object. The GameObject is switched off while the fields are
	/// written and switched back on afterwards.
	/// </summary>
	public void OnBeforeSerialize()
	{
		if (!filled)
		{
			gameObject.SetActive(false);
			ga = GetComponent<GoogleAnalyticsV4>();
			ga.productName = Application.productName;
			ga.bundleIdentifier = Application.bundleIdentifier;
			ga.bundleVersion = Application.version;
			gameObject.SetActive(true);

			filled = true;
		}
	}
	#region Static
	/// <summary>
	/// Mostly forces the getter to create the persistent object; _Init returns at once because
	/// Awake has already set initialized.
	/// </summary>
	public static void Init()
	{
		instance._Init();
	}
	#endregion

	#region Protected
	protected virtual void _Init()
	{
		if (initialized) return;


	}
	#endregion
}
