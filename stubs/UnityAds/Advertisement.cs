// Stand-in for Unity Ads 2.x/3.x (UnityEngine.Advertisements), plain: after Initialize every placement is ready; a shown video plays to its end and reports on the next frame.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static AdvertisementPlayer player;

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        public static string gameId { get; private set; }

        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        /// <summary>The video plays through; its result reaches the callback on the next frame, as after a real video.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (options == null || options.resultCallback == null)
            {
                return;
            }
            if (player == null)
            {
                GameObject go = new GameObject("UnityAds");
                Object.DontDestroyOnLoad(go);
                player = go.AddComponent<AdvertisementPlayer>();
            }
            player.StartCoroutine(Report(options.resultCallback, result));
        }

        private static IEnumerator Report(Action<ShowResult> callback, ShowResult result)
        {
            yield return null;
            callback(result);
        }
    }

    /// <summary>Hidden object that runs the video's end on the frame loop.</summary>
    internal class AdvertisementPlayer : MonoBehaviour
    {
    }
}
