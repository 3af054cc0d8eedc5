/*
 * Exposes Google Play Games sign-in, achievements, leaderboards and avatar loading through static
 * members that share one persistent instance, created on first use. Awake configures and activates
 * PlayGamesPlatform once. Sign-in results go through AuthenticateCallback, which updates a cached
 * flag, resets a stored attempt counter and raises static events. Achievement and leaderboard
 * reports raise success or failure events. When disableReport is set, they skip the platform call
 * and raise success directly. Finished achievements are recorded in player prefs under a key that
 * starts with the user id, so later reports of them return early.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;

public class GPSManager : MonoBehaviour
{
	const string RESOURCE_NAME = "Core/GPSManager";

	/// <summary>
	/// id holds the achievement or leaderboard id and is empty for authentication events; value
	/// holds the progress, the score or the requested row count, depending on the sender.
	/// </summary>
	public delegate void GooglePlayServicesManagerEvent(EventSenderType type, string id, float value);
	public delegate void GooglePlayServicesLoadScoreEvent(LeaderboardScore leaderboardScores);

	public static event GooglePlayServicesManagerEvent onAuthenticationSuccess;
	public static event GooglePlayServicesManagerEvent onAuthenticationFailed;
	public static event GooglePlayServicesManagerEvent onSignedOut;
	public static event GooglePlayServicesManagerEvent onReportAchievementProgressSuccess;
	public static event GooglePlayServicesManagerEvent onReportAchievementProgressFailed;
	public static event GooglePlayServicesManagerEvent onReportLeaderboardScoreSuccess;
	public static event GooglePlayServicesManagerEvent onReportLeaderboardScoreFailed;

	public enum EventSenderType
	{
		Authentication,
		Achievement,
		Leaderboard
	}

	public class LeaderboardUserScore
	{
		public IScore score;
		public IUserProfile userProfile;
	}

	/// <summary>
	/// Pairs the raw leaderboard data with the user profiles matched to its scores. The request
	/// time is stamped with Time.time when the profile request starts.
	/// </summary>
	public class LeaderboardScore
	{
		public LeaderboardScoreData data;

		public float requestUserProfilesTime = 0;

		public List<LeaderboardUserScore> userScores = new List<LeaderboardUserScore>();

		public bool requestingUserProfiles = true;
	}





	protected static GPSManager _instance;

	public bool debugLogEnabled = false;
	public bool disableReport = false;

	protected bool _isAuthenticated = false;
	protected int? _tryLoginGPS = null;
	protected bool initialized = false;
	/// <summary>
	/// Set by TrySignIn and cleared only by a successful callback, so after a failed attempt
	/// TrySignIn will not try again until the app restarts. It is not persisted.
	/// </summary>
	protected bool justTryLoginGPS = false;

	/// <summary>
	/// Called with no argument, it reads the sign-in attempt count stored under "tryLoginGPS";
	/// called with a value, it stores that value. TrySignIn and AuthenticateCallback use it both
	/// ways.
	/// </summary>
	protected int tryLoginGPS(int? value = null)
	{
		return PlayerPrefsHelper.GetSetIntProperty(ref _tryLoginGPS, "tryLoginGPS", value);
	}






	public static GPSManager instance
	{
		get
		{
			if (_instance == null)
			{
				GPSManager prefab = Resources.Load<GPSManager>(RESOURCE_NAME);
				if (prefab != null)
				{
					_instance = Instantiate(prefab);
					GameObjectHelper.RemoveCloneInName(_instance);
				}
				else
				{
					var obj = new GameObject();
					_instance = obj.AddComponent<GPSManager>();
					_instance.name = "GPSManager";
				}
			}
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		if (!initialized)
		{
			DontDestroyOnLoad(this);
			Initialize();
		}
	}

	/// <summary>
	/// Asks the platform each time. userName instead reads _isAuthenticated, which only
	/// AuthenticateCallback and SignOut change.
	/// </summary>
	public static bool isAuthenticated
	{
		get
		{
			return PlayGamesPlatform.Instance.IsAuthenticated();
		}
	}

	public static string userId
	{
		get
		{
			if (isAuthenticated)
			{
				return PlayGamesPlatform.Instance.GetUserId();
			}

			return string.Empty;
		}
	}

	public static string userName
	{
		get
		{
			if (instance._isAuthenticated)
			{
				return PlayGamesPlatform.Instance.GetUserDisplayName();
			}

			return string.Empty;
		}
	}

	public static Texture2D userImage
	{
		get
		{
			// The cast relies on Activate having made Play Games the active social platform, so
			// Social.localUser is a PlayGamesLocalUser.
			return ((PlayGamesLocalUser)Social.localUser).image;
		}
	}

	public static Sprite userSprite { get; private set; }





	/// <summary>
	/// WaitUntil checks every frame and keeps waiting while the image is null. A black texture
	/// counts as no avatar, so neither the sprite nor the Image changes.
	/// </summary>
	public static IEnumerator LoadUserAvatar(Image image)
	{
		yield return new WaitUntil(() => userImage != null);
		if (userImage != Texture2D.blackTexture)
		{
			userSprite = CommonHelper.Texture2DToSprite(userImage);
			image.sprite = userSprite;
		}
	}

	public static IEnumerator LoadUserAvatar(IUserProfile userProfile, Image userImage)
	{
		yield return new WaitUntil(() => userProfile.image != null);
		if (userProfile.image != Texture2D.blackTexture)
		{
			userImage.sprite = CommonHelper.Texture2DToSprite(userProfile.image);
		}
	}




	protected virtual void Initialize()
	{
		if (disableReport) Debugger.LogWarning("REMEBER BEFORE UPLOAD  ->  #############################    GPSManager.disableReport = true    #############################");

		// Invitations arriving through the platform are routed to OnInvitationReceived, which
		// hands them on to GPSNetwork.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.WithInvitationDelegate(OnInvitationReceived)
			.Build();

		// InitializeInstance comes before Activate so that the activated platform is built with
		// this configuration and debug setting.
		PlayGamesPlatform.InitializeInstance(config);

		PlayGamesPlatform.DebugLogEnabled = debugLogEnabled;

		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();


		initialized = true;
	}

	public virtual void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
	{
		GPSNetwork.OnInvitationReceived(invitation, shouldAutoAccept);
	}

	/// <summary>
	/// Example: with attempts 3, a stored count of 2 and the flag clear, the count becomes 3 and
	/// SignIn runs. On the next launch 3 &lt; 3 fails and nothing happens, until a successful
	/// sign-in resets the count to 0.
	/// </summary>
	public static void TrySignIn(int attempts)
	{
		int tryLoginGPS = instance.tryLoginGPS();
		if (tryLoginGPS < attempts && instance.justTryLoginGPS == false)
		{
			tryLoginGPS++;
			instance.tryLoginGPS(tryLoginGPS);

			instance.justTryLoginGPS = true;
			SignIn();
		}
	}

	public static void SignIn()
	{
		PlayGamesPlatform.Instance.Authenticate(instance.AuthenticateCallback);
	}

	/// <summary>
	/// When not signed in, the result is routed through the Trigger methods, so the cached flag,
	/// the stored counter and the events are updated just as they are for SignIn before the
	/// caller's action runs.
	/// </summary>
	public static void ActionOrSignIn(Action successAction, Action failedAction = null)
	{
		if (isAuthenticated)
		{
			successAction();
		}
		else
		{
			PlayGamesPlatform.Instance.Authenticate((bool success) =>
			{
				if (success)
				{
					TriggerAuthenticationSuccessEvent();
					successAction();
				}
				else
				{
					TriggerAuthenticationFailedEvent();
					if (failedAction != null) failedAction();
				}
			});
		}
	}

	public static void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
		instance._isAuthenticated = false;
		// The event fires at once, without waiting for any platform callback.
		if (onSignedOut != null) onSignedOut(EventSenderType.Authentication, string.Empty, 0);
	}

	public static void ShowAchievementsUI()
	{
		if (isAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
	}

	public static void ShowLeaderboardsUI()
	{
		if (isAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
	}

	public static void ShowLeaderboardUI(string leaderboardId)
	{
		if (isAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
		}
	}





	/// <summary>
	/// Returns true when a report was sent or simulated. Returns false when not authenticated
	/// (failure event) or when the achievement is already recorded as won (success event, nothing
	/// sent).
	/// </summary>
	public static bool ReportAchievementProgress(string achievementId, float progress = 100)
	{
		if (!isAuthenticated)
		{
			if (onReportAchievementProgressFailed != null)
			{
				onReportAchievementProgressFailed(EventSenderType.Achievement, achievementId, progress);
			}
			return false;
		}

		// For example, 150 becomes 100 and -5 becomes 0. After the clamp, the exact comparison
		// with 100 below marks the achievement as won.
		progress = Mathf.Clamp(progress, 0, 100);

		if (IsAchievementWasWon(achievementId))
		{
			if (onReportAchievementProgressSuccess != null)
			{
				onReportAchievementProgressSuccess(EventSenderType.Achievement, achievementId, progress);
			}
			return false;
		}

		if (!instance.disableReport)
		{
			PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, (bool success) =>
			{
				if (success)
				{
					// Only an exact 100 is recorded, so 99.9 leaves the achievement reportable
					// again.
					if (progress == 100)
					{
						instance.SaveAchievementWasWon(achievementId);
					}
					if (onReportAchievementProgressSuccess != null)
					{
						onReportAchievementProgressSuccess(EventSenderType.Achievement, achievementId, progress);
					}
				}
				else
				{
					if (onReportAchievementProgressFailed != null)
					{
						onReportAchievementProgressFailed(EventSenderType.Achievement, achievementId, progress);
					}
				}
			});
		}
		else
		{
			if (progress == 100)
			{
				instance.SaveAchievementWasWon(achievementId);
			}
			if (onReportAchievementProgressSuccess != null)
			{
				onReportAchievementProgressSuccess(EventSenderType.Achievement, achievementId, progress);
			}
		}

		return true;
	}






	/// <summary>
	/// The cast truncates toward zero, so 12.9 reports 12.
	/// </summary>
	public static void ReportLeaderboardScore(string leaderboardId, float score)
	{
		ReportLeaderboardScore(leaderboardId, (long)score);
	}

	public static void ReportLeaderboardScore(string leaderboardId, long score)
	{
		if (!isAuthenticated)
		{
			if (onReportLeaderboardScoreFailed != null)
			{
				onReportLeaderboardScoreFailed(EventSenderType.Leaderboard, leaderboardId, score);
			}
			return;
		}

		if (!instance.disableReport)
		{
			PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, (bool success) =>
			{
				if (success)
				{
					if (onReportLeaderboardScoreSuccess != null)
					{
						onReportLeaderboardScoreSuccess(EventSenderType.Leaderboard, leaderboardId, score);
					}
				}
				else
				{
					if (onReportLeaderboardScoreFailed != null)
					{
						onReportLeaderboardScoreFailed(EventSenderType.Leaderboard, leaderboardId, score);
					}
				}
			});
		}
		else
		{
			if (onReportLeaderboardScoreSuccess != null)
			{
				onReportLeaderboardScoreSuccess(EventSenderType.Leaderboard, leaderboardId, score);
			}
		}
	}






	/// <summary>
	/// Loads up to rowCount public all-time rows centred on the player, then loads the profiles of
	/// those score owners. Each returned profile is paired with its score. successCallback runs
	/// only after the profiles arrive. Both failure paths pass rowCount as the event value.
	/// </summary>
	public static void LoadAllTimePlayerCenteredScore(string leaderboardId, int rowCount, GooglePlayServicesLoadScoreEvent successCallback, GooglePlayServicesManagerEvent failedCallback)
	{
		if (!isAuthenticated)
		{
			if (failedCallback != null)
			{
				failedCallback(EventSenderType.Leaderboard, leaderboardId, rowCount);
			}
			return;
		}

		PlayGamesPlatform.Instance.LoadScores(leaderboardId, LeaderboardStart.PlayerCentered, rowCount, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) =>
		{
			if (data.Valid)
			{
				LeaderboardScore leaderboardScores = new LeaderboardScore();
				leaderboardScores.data = data;
				leaderboardScores.requestingUserProfiles = true;
				leaderboardScores.requestUserProfilesTime = Time.time;

				List<string> userIds = new List<string>();
				foreach (IScore score in data.Scores)
				{
					userIds.Add(score.userID);
				}

				Social.LoadUsers(userIds.ToArray(), (IUserProfile[] userProfiles) =>
				{
					foreach (IUserProfile userProfile in userProfiles)
					{
						// If an id appears more than once, the first score wins. Profiles with no
						// matching score are left out of userScores.
						IScore score = data.Scores.FirstOrDefault(s => s.userID == userProfile.id);
						if (score != null)
						{
							leaderboardScores.userScores.Add(new LeaderboardUserScore
							{
								score = score,
								userProfile = userProfile
							});
						}
					}

					if (successCallback != null)
					{
						successCallback(leaderboardScores);
					}
				});
			}
			else
			{
				if (failedCallback != null)
				{
					failedCallback(EventSenderType.Leaderboard, leaderboardId, rowCount);
				}
			}
		});
	}

	/// <summary>
	/// On success, the stored attempt counter goes back to 0 and the session flag is cleared so
	/// that TrySignIn can run again. On failure, both stay as they are.
	/// </summary>
	protected virtual void AuthenticateCallback(bool success)
	{
		if (success)
		{
			_isAuthenticated = true;
			justTryLoginGPS = false;
			tryLoginGPS(0);


			if (onAuthenticationSuccess != null)
			{
				onAuthenticationSuccess(EventSenderType.Authentication, string.Empty, 0);
			}
		}
		else
		{
			_isAuthenticated = false;

			if (onAuthenticationFailed != null)
			{
				onAuthenticationFailed(EventSenderType.Authentication, string.Empty, 0);
			}
		}
	}

	public static void TriggerAuthenticationSuccessEvent()
	{
		instance.AuthenticateCallback(true);
	}

	public static void TriggerAuthenticationFailedEvent()
	{
		instance.AuthenticateCallback(false);
	}

	/// <summary>
	/// With user id "abc" and achievement "ach1", the key is "abc_ach1", so each account on a
	/// device keeps its own record. When not signed in, the key starts with just "_".
	/// </summary>
	public static bool IsAchievementWasWon(string achievementId)
	{
		string key = string.Format("{0}{1}", instance.playerPrefsAchievementPrefix, achievementId);
		return PlayerPrefsHelper.GetBool(key, false);
	}

	protected virtual void SaveAchievementWasWon(string achievementId)
	{
		string key = string.Format("{0}{1}", playerPrefsAchievementPrefix, achievementId);
		PlayerPrefsHelper.SetBool(key, true);
	}

	/// <summary>
	/// userId is empty while not authenticated, so the prefix is then only "_".
	/// </summary>
	protected string playerPrefsAchievementPrefix
	{
		get { return userId + "_"; }
	}

	#region Static
	/// <summary>
	/// Reading instance for the first time creates the object, and its Awake sets initialized, so
	/// the explicit Initialize call only runs when initialized is still false.
	/// </summary>
	public static void Init()
	{
		// The instance's Awake starts Play Games.
		if (!instance.initialized) instance.Initialize();
	}
	#endregion
}
