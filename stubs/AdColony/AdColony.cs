// Stand-in for the legacy AdColony Unity plugin (2.x, global namespace), plain: configured zones always have a video, which plays to its end at once.
using System.Collections.Generic;

public delegate void VideoStartedDelegate();
public delegate void VideoFinishedDelegate(bool ad_was_shown);
public delegate void V4VCResultDelegate(bool success, string name, int amount);

public static class AdColony
{
    public static VideoStartedDelegate OnVideoStarted;
    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;

    public static string appVersion;
    public static string appId;
    public static List<string> zoneIds = new List<string>();

    /// <summary>Stand-in extra: the virtual currency a rewarded (V4VC) video pays.</summary>
    public static string currencyName = "credits";
    public static int currencyAmount = 1;

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        appVersion = app_version;
        appId = app_id;
        zoneIds = new List<string>(zone_ids);
    }

    public static bool IsVideoAvailable(string zone_id)
    {
        return !string.IsNullOrEmpty(zone_id) && zoneIds.Contains(zone_id);
    }

    /// <summary>
    /// Both callbacks fire inside this call, one right after the other, unlike the real plugin,
    /// where they come as the video starts and ends.
    /// </summary>
    public static bool ShowVideoAd(string zone_id)
    {
        if (!IsVideoAvailable(zone_id))
        {
            return false;
        }
        if (OnVideoStarted != null)
        {
            OnVideoStarted();
        }
        if (OnVideoFinished != null)
        {
            OnVideoFinished(true);
        }
        return true;
    }

    /// <summary>
    /// popup_result is ignored, so no popup shows, and the reward result is always a success.
    /// </summary>
    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        if (!ShowVideoAd(zone_id))
        {
            return false;
        }
        if (OnV4VCResult != null)
        {
            OnV4VCResult(true, currencyName, currencyAmount);
        }
        return true;
    }
}
