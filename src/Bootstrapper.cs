/*
 * Starts AppManager once per run; every scene load resets timeScale to 1 and reapplies the saved
 * volume.
 */
using UnityEngine;

public class Bootstrapper : MonoBehaviour
{
	static bool initializedOnce = false;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		if (!initializedOnce)
		{
			initializedOnce = true;
			AppManager.Init();
		}

		Time.timeScale = 1;
		AudioListener.volume = Mathf.Clamp01(PlayerPrefsObject.volume());
	}
}
