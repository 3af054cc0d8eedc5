using UnityEngine;
using System.Collections;

/// <summary>
/// Google Play Games ids of the game's leaderboards and achievements, and the reports of the saved
/// metrics to them.
/// </summary>
public static class GPSConst
{
	// Leaderboards
	public const string LEADERBOARD_TOTAL_DISTANCE = "leaderboard_total_distance";
	public const string LEADERBOARD_CHASES = "leaderboard_chases";
	public const string LEADERBOARD_ESCAPES = "leaderboard_escapes";
	public const string LEADERBOARD_FASTEST_ESCAPE = "leaderboard_fastest_escape";
	public const string LEADERBOARD_LONGER_CHASE = "leaderboard_longer_chase";

	// Achievements
	public const string ACHIEVEMENT_FIRST_CHASE = "achievement_first_chase";
	public const string ACHIEVEMENT_FIRST_ESCAPE = "achievement_first_escape";
	public const string ACHIEVEMENT_10_CHASES = "achievement_10_chases";
	public const string ACHIEVEMENT_10_ESCAPES = "achievement_10_escapes";
	public const string ACHIEVEMENT_100_KM = "achievement_100_km";

	/// <summary>
	/// Reports 100% progress of the achievement once the player is signed in. The wait runs as a
	/// coroutine of the caller, so it ends with it.
	/// </summary>
	public static void ReportAchievementProgress(string achievementId, MonoBehaviour caller)
	{
		caller.StartCoroutine(ReportAchievementProgressWhenSignedIn(achievementId));
	}

	static IEnumerator ReportAchievementProgressWhenSignedIn(string achievementId)
	{
		yield return new WaitUntil(() => GPSManager.isAuthenticated);
		GPSManager.ReportAchievementProgress(achievementId);
	}

	/// <summary>
	/// Reports the saved metrics that have a value, one a frame: distance in metres, counts, and
	/// times in milliseconds (Play Games' time format).
	/// </summary>
	public static IEnumerator ReportLeaderboardsScores()
	{
		float totalDistance = PlayerPrefsObject.totalDistance();
		if (totalDistance > 0)
		{
			GPSManager.ReportLeaderboardScore(LEADERBOARD_TOTAL_DISTANCE, totalDistance);
			yield return null;
		}

		int chaseCount = PlayerPrefsObject.chaseCount();
		if (chaseCount > 0)
		{
			GPSManager.ReportLeaderboardScore(LEADERBOARD_CHASES, chaseCount);
			yield return null;
		}

		int numberOfEscapes = PlayerPrefsObject.numberOfEscapes();
		if (numberOfEscapes > 0)
		{
			GPSManager.ReportLeaderboardScore(LEADERBOARD_ESCAPES, numberOfEscapes);
			yield return null;
		}

		// float.MaxValue means no escape yet.
		float fastestEscape = PlayerPrefsObject.fastestEscape();
		if (fastestEscape < float.MaxValue)
		{
			GPSManager.ReportLeaderboardScore(LEADERBOARD_FASTEST_ESCAPE, fastestEscape * 1000);
			yield return null;
		}

		float longerChaseTime = PlayerPrefsObject.longerChaseTime();
		if (longerChaseTime > 0)
		{
			GPSManager.ReportLeaderboardScore(LEADERBOARD_LONGER_CHASE, longerChaseTime * 1000);
		}
	}

	/// <summary>
	/// Reports every achievement whose threshold the saved metrics have reached, one a frame.
	/// GPSManager skips the ones already won.
	/// </summary>
	public static IEnumerator ReportAchievementsProgress()
	{
		int chaseCount = PlayerPrefsObject.chaseCount();
		int numberOfEscapes = PlayerPrefsObject.numberOfEscapes();

		if (chaseCount >= 1)
		{
			GPSManager.ReportAchievementProgress(ACHIEVEMENT_FIRST_CHASE);
			yield return null;
		}

		if (numberOfEscapes >= 1)
		{
			GPSManager.ReportAchievementProgress(ACHIEVEMENT_FIRST_ESCAPE);
			yield return null;
		}

		if (chaseCount >= 10)
		{
			GPSManager.ReportAchievementProgress(ACHIEVEMENT_10_CHASES);
			yield return null;
		}

		if (numberOfEscapes >= 10)
		{
			GPSManager.ReportAchievementProgress(ACHIEVEMENT_10_ESCAPES);
			yield return null;
		}

		if (PlayerPrefsObject.totalDistance() >= 100 * MathHelper.km2m)
		{
			GPSManager.ReportAchievementProgress(ACHIEVEMENT_100_KM);
		}
	}
}
