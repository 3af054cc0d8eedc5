/*
 * Runs third-party ads from one lazily created object that persists across scenes: the first use
 * of the instance loads a prefab from Resources or builds a bare object, and its Awake starts
 * Unity Ads and AdColony. Banners and interstitials come from AdMob and share one cached,
 * child-directed request, and closing an interstitial starts loading the next one. Skippable and
 * rewarded videos try AdColony first and fall back to Unity Ads, and both networks' callbacks are
 * turned into the four static events. ShowScheduledAds takes one step of a fixed 21-slot pattern
 * per call. A realtime cooldown set through disabledAds blocks banners, interstitials, skippable
 * videos and scheduled steps.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using System;

/// <summary>
/// This script controlls third party advertisements.
/// </summary>
public class AdManager : MonoBehaviour
{
	/// <summary>
	/// The event sender.
	/// </summary>
	public enum EventSenderType
	{
		Banner,
		SkippableVideo,
		RewardedVideo
	}
	
	/// <summary>
	/// The event.
	/// </summary>
	public delegate void OnAdManagerEvent(EventSenderType senderType, bool success);

	/// <summary>
	/// The schedule ad type.
	/// </summary>
	public enum ScheduleTypes
	{
		None,
		Interstitial,
		SkippableVideo,
		RewardedVideo
	}

	/// <summary>
	/// The resource name to load prefabs.
	/// </summary>
	private const string RESOURCE_NAME = "Core/AdManager";
	/// <summary>
	/// Filled lazily by the instance getter, which every static member goes through.
	/// </summary>
	private static AdManager _instance;

	/// <summary>
	/// The admob banner identifier.
	/// </summary>
	[Header("AdMob")]
	[Space(5)]
	public string admobBannerId;

	/// <summary>
	/// The admob interstitial identifier.
	/// </summary>
	public string admobInterstitialId;

	/// <summary>
	/// GetRequest reads this only once, because the request is cached, so changing it after the
	/// first AdMob load has no effect.
	/// </summary>
	public bool debug;

	/// <summary>
	/// When set, both video methods skip the Unity Ads fallback, so only AdColony can show a video.
	/// </summary>
	public bool testAdColony;

	/// <summary>
	/// The target years old.
	/// </summary>
	public int targetYearsOld = 12;

	/// <summary>
	/// The target gender.
	/// </summary>
	public Gender targetGender = Gender.Male;

	/// <summary>
	/// The schedule.
	/// </summary>
	[NonSerialized]
	private int scheduleIx;
	/// <summary>
	/// The schedule type queue.
	/// </summary>
	[NonSerialized]
	private ScheduleTypes[] schedule = new ScheduleTypes[] {
		ScheduleTypes.None,
		ScheduleTypes.None,
		ScheduleTypes.Interstitial,
		ScheduleTypes.None,
		ScheduleTypes.None,
		ScheduleTypes.SkippableVideo,
		ScheduleTypes.None,
		ScheduleTypes.None,
		ScheduleTypes.RewardedVideo,
		ScheduleTypes.Interstitial,
		ScheduleTypes.Interstitial,
		ScheduleTypes.SkippableVideo,
		ScheduleTypes.Interstitial,
		ScheduleTypes.Interstitial,
		ScheduleTypes.RewardedVideo,
		ScheduleTypes.Interstitial,
		ScheduleTypes.Interstitial,
		ScheduleTypes.SkippableVideo,
		ScheduleTypes.Interstitial,
		ScheduleTypes.Interstitial,
		ScheduleTypes.RewardedVideo
	};

	/// <summary>
	/// Set at the end of Initialize and checked in Awake, so DontDestroyOnLoad and SDK setup run
	/// once per object.
	/// </summary>
	private bool initialized;

	[Header("Unity Ads")]
	[Space(5)]
	public string gameId = string.Empty;

	public string skippableVideoPlacementId = string.Empty;

	public string rewardedVideoPlacementId = string.Empty;

	private ShowOptions rewardedVideoShowOptions;
	private ShowOptions skippableVideoShowOptions;

	[Header("Ad Colony")]
	[Space(5)]
	public string appId = string.Empty;
	public string skippableVideoZoneId = string.Empty;
	public string rewardedVideoZoneId = string.Empty;

	[Header("Options")]
	[Space(5)]
	public float disabledAdsTime = (60 * 60 * 0.5f); // 30min cooldown for ads (interstitial, banners and skippable videos)

	/// <summary>
	/// Realtime deadline in seconds since startup; disabledAds reads true until it passes, and 0
	/// means no cooldown. Example: set at 100 s with the default 1800 s, ads resume after 1900 s.
	/// </summary>
	private float disabledAdsTimeout;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	private static AdManager instance
	{
		get
		{
			if (_instance == null)
			{
				// The prefab carries the inspector ids and settings; without it the bare object
				// keeps default field values.
				AdManager prefab = Resources.Load<AdManager>(RESOURCE_NAME);
				if (prefab != null)
				{
					// Instantiate runs Awake, and so Initialize, before this assignment completes.
					_instance = Instantiate<AdManager>(prefab);
					GameObjectHelper.RemoveCloneInName(_instance);
				}
				else
				{
					GameObject go = new GameObject();
					// AddComponent also runs Awake at once, so the SDKs are set up before the
					// getter returns.
					_instance = go.AddComponent<AdManager>();
					_instance.name = "AdManager";
				}
			}

			return _instance;
		}
	}

	public static bool disabledAds
	{
		get
		{
			// Uses realtimeSinceStartup, so the cooldown keeps running while Time.timeScale is 0.
			return Time.realtimeSinceStartup < instance.disabledAdsTimeout;
		}
		set
		{
			if (value)
			{
				// Each true assignment restarts the full cooldown from now, even mid-cooldown, and
				// removes any banner; a loaded interstitial is kept, but ShowInterstitial will not
				// show it.
				instance.disabledAdsTimeout = Time.realtimeSinceStartup + instance.disabledAdsTime;
				DestroyBanner();
			}
			else
			{
				// Ends the cooldown at once; nothing is reloaded here.
				instance.disabledAdsTimeout = 0;
			}
		}
	}

	/// <summary>
	/// The bool is false when no network could show the video or the show failed.
	/// </summary>
	public static event OnAdManagerEvent onSkippableVideoOpening;

	public static event OnAdManagerEvent onSkippableVideoClosed;

	public static event OnAdManagerEvent onRewardedVideoOpening;

	/// <summary>
	/// Raised with true only for a completed rewarded view, from AdColony's V4VC result or the
	/// Unity Ads Finished result.
	/// </summary>
	public static event OnAdManagerEvent onRewardedVideoFinished;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (!initialized)
		{
			// Keeps the schedule index, cooldown and registered SDK callbacks alive across scene
			// loads.
			DontDestroyOnLoad(this);
			Initialize();
		}
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	void Initialize()
	{
		disabledAdsTimeout = 0;

		// Without Unity Ads support, the show options stay null and only AdColony is configured.
		if (Advertisement.isSupported)
		{
			Advertisement.Initialize(gameId);

			rewardedVideoShowOptions = new ShowOptions();
			rewardedVideoShowOptions.resultCallback = OnRewardedVideoShowResult;

			skippableVideoShowOptions = new ShowOptions();
			skippableVideoShowOptions.resultCallback = OnSkippableVideoShowResult;
		}

		InitializeAdColony();

		initialized = true;
	}

	void InitializeAdColony()
	{
		// Initialize configuration and set the zone ID list.
		AdColony.Configure(
			"version:1.0,store:google",
			appId,
			skippableVideoZoneId, rewardedVideoZoneId
		);

		// Added once per object, since Initialize runs once; these callbacks carry no zone, so the
		// handlers cannot tell skippable from rewarded videos.
		AdColony.OnVideoStarted += OnVideoStarted;
		AdColony.OnVideoFinished += OnVideoFinished;
		AdColony.OnV4VCResult += OnV4VCResult;
	}

	/// <summary>
	/// Only the success flag is passed on; the reward name and amount are not used.
	/// </summary>
	void OnV4VCResult (bool success, string name, int amount)
	{
		if (success)
		{
			if (onRewardedVideoFinished != null)
			{
				onRewardedVideoFinished(EventSenderType.RewardedVideo, true);
			}
		}
		else
		{
			if (onRewardedVideoFinished != null)
			{
				onRewardedVideoFinished(EventSenderType.RewardedVideo, false);
			}
		}
	}

	/// <summary>
	/// Both opening events fire for any AdColony video, so listeners of one type also see starts of
	/// the other.
	/// </summary>
	void OnVideoStarted ()
	{
		if (onSkippableVideoOpening != null)
		{
			onSkippableVideoOpening(EventSenderType.SkippableVideo, true);
		}

		if (onRewardedVideoOpening != null)
		{
			onRewardedVideoOpening(EventSenderType.RewardedVideo, true);
		}
	}

	/// <summary>
	/// Every AdColony video end is reported as a skippable close; the rewarded outcome comes from
	/// OnV4VCResult.
	/// </summary>
	void OnVideoFinished (bool ad_was_shown)
	{
		if (ad_was_shown)
		{
			if (onSkippableVideoClosed != null)
			{
				onSkippableVideoClosed(EventSenderType.SkippableVideo, true);
			}
		}
		else
		{
			if (onSkippableVideoClosed != null)
			{
				onSkippableVideoClosed(EventSenderType.SkippableVideo, false);
			}
		}
	}
	
	public static void Init()
	{
		// Creates the instance (its Awake starts the SDKs) and loads the first interstitial, so the
		// schedule's interstitial slots can show one.
		LoadIntestitial();
	}

	/// <summary>
	/// When neither network is ready, an opening event with false is raised, so callers learn at
	/// once that no close will follow.
	/// </summary>
	public static void ShowSkippableVideo()
	{
		if (disabledAds)
		{
			return;
		}
		
		if (AdColony.IsVideoAvailable(instance.skippableVideoZoneId))
		{
			AdColony.ShowVideoAd(instance.skippableVideoZoneId);
		}
		else if (Advertisement.IsReady(instance.skippableVideoPlacementId) && !instance.testAdColony)
		{
			// For Unity Ads the opening event precedes Show; for AdColony it comes later through
			// OnVideoStarted.
			if (onSkippableVideoOpening != null)
			{
				onSkippableVideoOpening(EventSenderType.SkippableVideo, true);
			}

			Advertisement.Show(instance.skippableVideoPlacementId, instance.skippableVideoShowOptions);
		}
		else
		{
			if (onSkippableVideoOpening != null)
			{
				onSkippableVideoOpening(EventSenderType.SkippableVideo, false);
			}
		}
	}

	/// <summary>
	/// Does not check disabledAds, so rewarded videos stay available during the cooldown.
	/// </summary>
	public static void ShowRewardedVideo()
	{
		if (AdColony.IsVideoAvailable(instance.rewardedVideoZoneId))
		{
			AdColony.ShowV4VC(false, instance.rewardedVideoZoneId);
		}
		else if (Advertisement.IsReady(instance.rewardedVideoPlacementId) && !instance.testAdColony)
		{
			// Here the opening event follows Show, the reverse of the skippable path.
			Advertisement.Show(instance.rewardedVideoPlacementId, instance.rewardedVideoShowOptions);

			if (onRewardedVideoOpening != null)
			{
				onRewardedVideoOpening(EventSenderType.RewardedVideo, true);
			}
		}
		else
		{
			if (onRewardedVideoOpening != null)
			{
				onRewardedVideoOpening(EventSenderType.RewardedVideo, false);
			}
		}
	}

	void OnSkippableVideoShowResult (ShowResult result)
	{
		switch (result) {
		// A listener may get opening with true, raised before Show, and then opening with false
		// from this failure.
		case ShowResult.Failed:
			if (onSkippableVideoOpening != null)
			{
				onSkippableVideoOpening(EventSenderType.SkippableVideo, false);
			}
			break;
		// A skipped video counts as a close with false.
		case ShowResult.Skipped:
			if (onSkippableVideoClosed != null)
			{
				onSkippableVideoClosed(EventSenderType.SkippableVideo, false);
			}
			break;
		case ShowResult.Finished:
			if (onSkippableVideoClosed != null)
			{
				onSkippableVideoClosed(EventSenderType.SkippableVideo, true);
			}
			break;
		}
	}

	void OnRewardedVideoShowResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Failed:
			if (onRewardedVideoOpening != null)
			{
				onRewardedVideoOpening(EventSenderType.RewardedVideo, false);
			}
			break;
		// A skipped rewarded video carries false, so no reward should follow.
		case ShowResult.Skipped:
			if (onRewardedVideoFinished != null)
			{
				onRewardedVideoFinished(EventSenderType.RewardedVideo, false);
			}
			break;
		case ShowResult.Finished:
			if (onRewardedVideoFinished != null)
			{
				onRewardedVideoFinished(EventSenderType.RewardedVideo, true);
			}
			break;
		}
	}

	/// <summary>
	/// The ad's request.
	/// </summary>
	private AdRequest _request;

	/// <summary>
	/// Gets the ad's request.
	/// </summary>
	/// <value>The request.</value>
	private static AdRequest request
	{
		get
		{
			// Built once and reused by every banner and interstitial load, so later changes to
			// targeting fields are not picked up.
			if (instance._request == null)
			{
				instance._request = instance.GetRequest();
			}

			return instance._request;
		}
	}

	/// <summary>
	/// Gets the request.
	/// </summary>
	/// <returns>The request.</returns>
	private AdRequest GetRequest()
	{
		AdRequest result = (new AdRequest.Builder ())
			.SetGender(targetGender)
			.SetBirthday(DateTime.Now.AddYears(-targetYearsOld))
			.TagForChildDirectedTreatment(true)
			.Build();

		// The language enum name is matched by lower-case substring to choose a keyword set; any
		// other language gets the English keywords.
		string systemLanguage = Application.systemLanguage.ToString();

		if (systemLanguage.ToLower().Contains("spanish"))
		{
			result.Keywords.Add("+carreras +juego");
			result.Keywords.Add("+autos +juego");
			result.Keywords.Add("+coches +juego");
			result.Keywords.Add("+carros +juego");
			result.Keywords.Add("+policias +juego");
			result.Keywords.Add("+football +juego");
			result.Keywords.Add("+futbol +juego");
			result.Keywords.Add("+nba +juego");
		}
		else if (systemLanguage.ToLower().Contains("portuguese"))
		{
			result.Keywords.Add("+carreras +jogo");
			result.Keywords.Add("+carro +jogo");
			result.Keywords.Add("+policial +jogo");
			result.Keywords.Add("+futebol +jogo");
			result.Keywords.Add("+nba +jogo");
		}
		else
		{
			result.Keywords.Add("+racing +game");
			result.Keywords.Add("+car +game");
			result.Keywords.Add("+police +game");
			result.Keywords.Add("+football +game");
			result.Keywords.Add("+soccer +game");
			result.Keywords.Add("+nba +game");
		}

		if (debug)
		{
			result.TestDevices.Add(AdRequest.TestDeviceSimulator);
			result.TestDevices.Add("TEST_DEVICE_ID_1");
			result.TestDevices.Add("TEST_DEVICE_ID_2");
			result.TestDevices.Add("TEST_DEVICE_ID_3");
		}

		return result;
	}

	/// <summary>
	/// The banner to show on bottom.
	/// </summary>
	private static BannerView banner;

	/// <summary>
	/// Loads the banner.
	/// </summary>
	public static void LoadBanner()
	{
		if (disabledAds)
		{
			return;
		}

		// Destroys any existing banner first, so at most one BannerView is held.
		if (banner != null)
		{
			banner.Destroy();
			banner = null;
		}

		banner = new BannerView(instance.admobBannerId, AdSize.SmartBanner, AdPosition.Bottom);
		banner.LoadAd(request);
	}

	/// <summary>
	/// Remove the banner on Canvas for the main UI or view.
	/// </summary>
	public static void DestroyBanner()
	{
		if (banner != null)
		{
			banner.Hide();
			banner.Destroy();
			banner = null;
		}
	}

	/// <summary>
	/// The interstitial to show.
	/// </summary>
	private static InterstitialAd interstitial;

	/// <summary>
	/// Loads the Intestitial Admob.
	/// </summary>
	public static void LoadIntestitial()
	{
		// A close during the cooldown skips the reload, so no fresh interstitial is ready
		// afterwards until LoadIntestitial is called again.
		if (disabledAds)
		{
			return;
		}

		if (interstitial != null)
		{
			interstitial.Destroy();
		}

		interstitial = new InterstitialAd (instance.admobInterstitialId);
		// The close handler loads the next ad, so a shown interstitial is replaced automatically.
		interstitial.OnAdClosed += OnInterstitialAdClosed;
		interstitial.LoadAd (request);
	}

	private static void OnInterstitialAdClosed(object sender, System.EventArgs e)
	{
		LoadIntestitial();
	}

	/// <summary>
	/// Shows the Intestitial.
	/// </summary>
	public static void ShowInterstitial()
	{
		if (disabledAds)
		{
			return;
		}

		// With no loaded ad the call does nothing and raises no event.
		if (interstitial != null && interstitial.IsLoaded())
		{
			interstitial.Show();
		}
	}

	public static void DestroyInterstitial()
	{
		if (interstitial != null)
		{
			interstitial.Destroy();
			// With the field cleared, ShowInterstitial does nothing until LoadIntestitial runs
			// again.
			interstitial = null;
		}
	}

	public static void ShowScheduledAds()
	{
		instance._ShowScheduledAds();
	}

	public static void ResetScheduledAds()
	{
		// Restarts the cycle at the first step, which is None.
		instance.scheduleIx = 0;
	}

	public static bool LastScheduledAdsWasVideo()
	{
		// Checks the step used by the previous call. Example: after three calls scheduleIx is 3,
		// so step 2 (Interstitial) is checked and the result is false; before any call, clamping
		// maps -1 to step 0.
		int ix = Mathf.Clamp(instance.scheduleIx - 1, 0, instance.schedule.Length - 1);
		return instance.schedule[ix] == ScheduleTypes.SkippableVideo || instance.schedule[ix] == ScheduleTypes.RewardedVideo;
	}

	void _ShowScheduledAds()
	{
		// During the cooldown the index does not advance, so the pattern resumes where it stopped.
		if (disabledAds)
		{
			return;
		}

		// At the end the schedule wraps, so its 21 steps repeat in a cycle. The wrap waits for the
		// next step, so LastScheduledAdsWasVideo still sees the final one.
		if (scheduleIx >= schedule.Length)
		{
			scheduleIx = 0;
		}

		scheduleIx = Mathf.Clamp(scheduleIx, 0, schedule.Length - 1);
		
		switch (schedule[scheduleIx])
		{
		// None steps still advance the index: the first two calls show nothing and the third shows
		// an interstitial.
		case ScheduleTypes.None:
			break;
			
		case ScheduleTypes.Interstitial:
			ShowInterstitial();
			break;
			
		case ScheduleTypes.SkippableVideo:
			ShowSkippableVideo();
			break;
			
		case ScheduleTypes.RewardedVideo:
			ShowRewardedVideo();
			break;
		}
		
		// Advances even when nothing could be shown, so a missed ad is not retried on the next
		// call.
		scheduleIx++;
	}
}
