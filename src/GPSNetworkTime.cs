using UnityEngine;

/// <summary>
/// The room's clock: the local timestamp plus an offset that GPSNetworkPing estimates from the
/// master's answers, so every participant's clock reads about the same time.
/// </summary>
public static class GPSNetworkTime
{
	/// <summary>
	/// Part of the way the offset moves toward the last estimate on each Update.
	/// </summary>
	private const float OFFSET_SMOOTHING = 0.5f;

	private static float offset;
	private static float targetOffset;

	/// <summary>
	/// Local time in seconds since the app started; Time.timeScale and pauses do not change it.
	/// </summary>
	public static float timestamp
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static float clock
	{
		get { return timestamp + offset; }
	}

	/// <summary>
	/// Called once a frame while in a room: eases the offset toward the last estimate, so the clock
	/// does not jump with each ping's jitter.
	/// </summary>
	public static void Update()
	{
		offset = Mathf.Lerp(offset, targetOffset, OFFSET_SMOOTHING);
	}

	/// <summary>
	/// The estimated remote clock minus the local timestamp; Update applies it.
	/// </summary>
	public static void SetOffset(float value)
	{
		targetOffset = value;
	}
}
