/*
 * Tests the game's service wrappers against platform types whose static state the tests set and
 * read: ad scheduling and the ad-free cooldown, video providers, in-app purchases, Play Games
 * sign-in, achievements, leaderboards, analytics and push setup. The static constructor routes
 * AdManager's two video events into the shared log string. The instance constructor clears the ad,
 * store, push and sign-in state, and xUnit builds a new instance for every test, so each test
 * starts from the same state. Relaunch stands in for a new app start, and Tap presses a button by
 * calling its onClick directly.
 */
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : GameTest
{
    /// <summary>
    /// Holds one letter for the last video outcome: S or s for a skippable video closed with or
    /// without success, R or r for a rewarded one. Tests set it to "-" first, so "-" means no video
    /// callback fired.
    /// </summary>
    static string log;

    /// <summary>
    /// A static constructor runs once for the type, so each handler is subscribed a single time
    /// however many tests run.
    /// </summary>
    static ServicesTests()
    {
        AdManager.onSkippableVideoClosed += (t, success) => log = success ? "S" : "s";
        AdManager.onRewardedVideoFinished += (t, success) => log = success ? "R" : "r";
    }

    public ServicesTests()
    {
        AdColony.OnVideoStarted = null;
        AdColony.OnVideoFinished = null;
        AdColony.OnV4VCResult = null;
        BannerView.created.Clear();
        InterstitialAd.created.Clear();
        IAPManager.storeController = null;
        IAPManager.onIAPProcessPurchaseFailed = null;
        OneSignal.current = null;
        // Sign-in succeeds by default; the automatic sign-in test switches this off to force
        // failures.
        PlayGamesPlatform.playerSignsIn = true;
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
    }

    static void Relaunch()
    {
        // After Restart, the Play Games instance is initialized again, as the constructor does,
        // before the menu scene is opened.
        Restart();
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        Open("Menu");
    }

    static void Tap(string name)
    {
        Find<Button>(name).onClick.Invoke();
    }

    [Fact]
    public void ScheduleShowsInterstitialsSkippableAndRewardedVideosAtItsSlotsAndWrapsAfter21()
    {
        Open("Menu");
        string shown = "";
        for (int i = 0; i < 24; i++)
        {
            log = "-";
            // The count is taken before the call, so "I" is recorded only when this call created a
            // new interstitial. Otherwise the video letter, or "-" for nothing shown, is recorded.
            int interstitials = InterstitialAd.created.Count;
            AdManager.ShowScheduledAds();
            shown += InterstitialAd.created.Count > interstitials ? "I" : log;
            if (i == 20)
                Assert.True(AdManager.LastScheduledAdsWasVideo());
        }
        // Slots 0 to 20 form one cycle that ends in a rewarded video at slot 20. Slots 21 to 23
        // repeat slots 0 to 2 ("--I"), which shows the schedule wraps after 21 calls.
        Assert.Equal("--I--S--RIISIIRIISIIR--I", shown);
    }

    [Fact]
    public void DisabledAdsHoldsBackAllButRewardedVideosUntilItsCooldownEnds()
    {
        Open("Garage", "Normal");
        BannerView banner = BannerView.created.Last();
        Assert.True(banner.visible);
        // Watching the reward video turns ads off and destroys the visible banner straight away.
        Tap("RemoveAdsVideo");
        Assert.True(banner.destroyed);
        int banners = BannerView.created.Count;
        log = "-";
        AdManager.LoadBanner();
        AdManager.ShowInterstitial();
        AdManager.ShowSkippableVideo();
        for (int i = 0; i < 3; i++)
            AdManager.ShowScheduledAds();
        // While ads are off, no banner is created, the latest interstitial is never shown and no
        // skippable video fires, whether the request comes directly or through the schedule.
        Assert.Equal(banners, BannerView.created.Count);
        Assert.Equal(0, InterstitialAd.created.Last().timesShown);
        Assert.Equal("-", log);
        AdManager.ShowRewardedVideo();
        Assert.Equal("R", log);

        // Ads are still off after 1790 steps and back on after 20 more (1810 in total), so the
        // cooldown ends between those two points.
        EngineLoop.Run(1790, 1);
        Assert.True(AdManager.disabledAds);
        EngineLoop.Run(20, 1);
        Assert.False(AdManager.disabledAds);
        for (int i = 0; i < 3; i++)
            AdManager.ShowScheduledAds();
        // Three scheduled calls reach the interstitial slot. Showing an interstitial creates a
        // fresh one, as the first test relies on, so the one just shown is second-to-last in the
        // list.
        Assert.Equal(1, InterstitialAd.created[InterstitialAd.created.Count - 2].timesShown);
        AdManager.LoadBanner();
        Assert.True(BannerView.created.Last().visible);
    }

    [Fact]
    public void VideosPlayOnAdColonyFirstAndOnUnityAdsWhenAdColonyHasNone()
    {
        Open("Menu");
        AdManager.ShowSkippableVideo();
        Assert.Equal("S", log);

        // With no zones left, the video is expected from Unity Ads. Its callback arrives only on
        // the next frame, which is why log is still "-" until EngineLoop.Frame.
        AdColony.zoneIds.Clear();
        log = "-";
        AdManager.ShowSkippableVideo();
        Assert.Equal("-", log);
        EngineLoop.Frame();
        Assert.Equal("S", log);
        AdManager.ShowRewardedVideo();
        EngineLoop.Frame();
        Assert.Equal("R", log);
    }

    [Fact]
    public void StoreStartsFromTheCatalogueAnswersUnpaidAndAnApprovedPurchaseRaisesSuccessWithItsPrice()
    {
        Open("Menu");
        // The short wait lets the store start from the catalogue before any purchase is tried.
        Wait(0.1f);
        string failed = null;
        IAPManager.IAPProduct bought = null;
        IAPManager.onIAPProcessPurchaseFailed = (p, reason) => failed = p.id + " " + reason;
        IAPManager.onIAPProcessPurchaseSucceed = p => bought = p;

        Object.FindObjectOfType<IAPManager>().BuyProduct("credits_pack");
        // A purchase nobody approves fails at once with PaymentDeclined, and the success handler
        // is never called.
        Assert.Equal("credits_pack PaymentDeclined", failed);
        Assert.Null(bought);

        ((StoreController)IAPManager.storeController).ApprovePurchase("credits_pack_android");
        Assert.Equal("credits_pack", bought.id);
        Assert.Equal(0.99f, bought.price);
        Assert.Equal("tier1", bought.priceTemplateId);
        Assert.Equal(IAPManager.IAPProductType.Consumable, bought.type);
        Assert.NotNull(bought.transactionId);
    }

    [Fact]
    public void AStoreNotInitializedAndUnknownProductsFailWithTheirReasons()
    {
        IAPManager iap = new GameObject("IAPManager").AddComponent<IAPManager>();
        string failed = "";
        IAPManager.onIAPProcessPurchaseFailed = (p, reason) => failed += p.id + " " + p.type + " " + reason + ";";
        // This purchase runs before any frame, while the store is not yet initialized. "gold" is
        // bought after one frame but is not in the catalogue. The product type is Unknown in both
        // failures.
        iap.BuyProduct("no_ads");
        EngineLoop.Frame();
        iap.BuyProduct("gold");
        Assert.Equal("no_ads Unknown IAPNotInitialized;gold Unknown ProductUnavailable;", failed);
    }

    [Fact]
    public void PanelSignsInAtStartShowsTheProfileSignsOutToTheGuestAndShowsTheUIs()
    {
        Open("Menu");
        GooglePlayServicesPanel panel = Find<GooglePlayServicesPanel>("GooglePlayServices");
        Text userName = panel.userNameText;
        Image avatar = panel.userImage;
        Assert.NotNull(GameObject.Find("SignIn"));
        Assert.False(userName.gameObject.activeInHierarchy);

        // After 1.5 seconds the automatic sign-in has completed. The name and avatar then come
        // from the local player profile, and the SignIn button is gone.
        Wait(1.5f);
        Assert.Equal("Player", userName.text);
        Assert.Equal("local-player", avatar.sprite.name);
        Assert.Null(GameObject.Find("SignIn"));
        Tap("Achievements");
        Tap("Leaderboards");
        Assert.Equal(new[] { "achievements", "leaderboards" }, PlayGamesPlatform.Instance.shownUIs);

        // Signing out shows the Guest name and hides the name text. It also swaps the avatar away
        // from the player's sprite and removes the SignOut button.
        Tap("SignOut");
        Assert.False(GPSManager.isAuthenticated);
        Assert.Equal("Guest", userName.text);
        Assert.NotEqual("local-player", avatar.sprite.name);
        Assert.False(userName.gameObject.activeInHierarchy);
        Assert.Null(GameObject.Find("SignOut"));

        Tap("SignIn");
        Assert.True(userName.gameObject.activeInHierarchy);
        Assert.Equal("Player", userName.text);
    }

    [Fact]
    public void AutomaticSignInIsTriedTheSetNumberOfLaunchesUntilASignInSucceeds()
    {
        PlayGamesPlatform.playerSignsIn = false;
        int tries = 0;
        for (int launch = 0; launch < 3; launch++)
        {
            Relaunch();
            // Only two automatic attempts are allowed. Across three failing launches, just two
            // "OnAuthentication Failed" analytics hits are counted.
            Find<GooglePlayServicesPanel>("GooglePlayServices").trySignInNumber = 2;
            GoogleAnalyticsV4.hits.Clear();
            Wait(1.5f);
            tries += GoogleAnalyticsV4.hits.Count(h => h.Contains("OnAuthentication Failed"));
        }
        Assert.Equal(2, tries);

        // A successful manual sign-in lets automatic sign-in run again. On the next launch another
        // failed attempt is logged, even with the default attempt count.
        PlayGamesPlatform.playerSignsIn = true;
        Tap("SignIn");
        PlayGamesPlatform.playerSignsIn = false;
        Relaunch();
        GoogleAnalyticsV4.hits.Clear();
        Wait(1.5f);
        Assert.Contains(GoogleAnalyticsV4.hits, h => h.Contains("OnAuthentication Failed"));
    }

    [Fact]
    public void AchievementsAreReportedOnlyWhenSignedInAndOnceWonAreRememberedAfterARestart()
    {
        Open("Menu");
        // Reporting before sign-in returns false.
        Assert.False(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_FIRST_CHASE));
        GPSManager.SignIn();
        Assert.True(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_10_CHASES, 50));
        // The stored progress is 60, not 110, so each report sets an absolute value instead of
        // adding to the previous one.
        Assert.True(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_10_CHASES, 60));
        Assert.True(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_FIRST_CHASE));
        // An achievement already won returns false when reported again.
        Assert.False(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_FIRST_CHASE));
        Assert.Equal(60, PlayGamesPlatform.Instance.achievementProgress[GPSConst.ACHIEVEMENT_10_CHASES]);
        Assert.Equal(100, PlayGamesPlatform.Instance.achievementProgress[GPSConst.ACHIEVEMENT_FIRST_CHASE]);

        Relaunch();
        GPSManager.SignIn();
        // The won state survives the restart. The report is refused and nothing reaches the
        // platform's progress table.
        Assert.False(GPSManager.ReportAchievementProgress(GPSConst.ACHIEVEMENT_FIRST_CHASE));
        Assert.Empty(PlayGamesPlatform.Instance.achievementProgress);
    }

    [Fact]
    public void SavedMetricsReachTheLeaderboardsAndLoadBackWithProfilesOnlyWhenSignedIn()
    {
        SelectCar("Hatchback", null);
        Open("GameScene", "FreeMode");
        GPSManager.SignIn();
        World.Drive(1, 0, 0);
        Wait(3);
        // Pausing the application is what submits the saved total distance to the leaderboard,
        // stored under the local player's id.
        EngineLoop.ApplicationPause(true);
        Wait(0.1f);
        long distance = (long)PlayerPrefsObject.totalDistance();
        Assert.True(distance > 0);
        Assert.Equal(distance, PlayGamesPlatform.Instance.leaderboardScores[GPSConst.LEADERBOARD_TOTAL_DISTANCE]["local-player"]);

        GPSManager.LeaderboardScore loaded = null;
        int fails = 0;
        GPSManager.LoadAllTimePlayerCenteredScore(GPSConst.LEADERBOARD_TOTAL_DISTANCE, 5, s => loaded = s, (t, id, v) => fails++);
        // A player-centred load while signed in returns one row, the player's own, with the
        // profile name and the submitted score.
        GPSManager.LeaderboardUserScore row = Assert.Single(loaded.userScores);
        Assert.Equal("Player", row.userProfile.userName);
        Assert.Equal(distance, row.score.value);

        GPSManager.SignOut();
        loaded = null;
        GPSManager.LoadAllTimePlayerCenteredScore(GPSConst.LEADERBOARD_TOTAL_DISTANCE, 5, s => loaded = s, (t, id, v) => fails++);
        // Once signed out, a load calls the failure callback once and never the success callback.
        Assert.Equal(1, fails);
        Assert.Null(loaded);
    }

    [Fact]
    public void AnalyticsReceiveTheScreensAndEventsTheGameLogs()
    {
        Open("Garage", "Normal");
        Tap("Select");
        Assert.Contains("screen Garage", GoogleAnalyticsV4.hits);
        // Event hits take the form category/action/label/value. Here the label lists the selected
        // car and credits in brackets.
        Assert.Contains("event Garage/Select Car/[Car=Hatchback] [Credits=0]/0", GoogleAnalyticsV4.hits);
    }

    [Fact]
    public void TransactionsAndItemsAreSentAndDisableReportMutesEveryReport()
    {
        Resources.RegisterPrefab("Core/GAManager", () => null); // GAManager makes its own
        GAManager.LogTransaction("t1", "store", 0.99f);
        GAManager.LogItem("t1", "Credits", "credits_pack", "credits", 0.99f, 2);
        // Every call after this flag is set sends nothing, including session start and stop. Only
        // the two reports made before it appear in the hits.
        GAManager.instance.disableReport = true;
        GAManager.StartSession();
        GAManager.LogScreen("Menu");
        GAManager.LogEvent("Game", "Rewards Earned", "10km");
        GAManager.LogTransaction("t2", "store", 1.99f);
        GAManager.LogItem("t2", "No ads", "no_ads", "ads", 1.99f, 1);
        GAManager.StopSession();
        Assert.Equal(new[] { "transaction t1/store/0.99/0/0", "item t1/Credits/credits_pack/credits/0.99/2" }, GoogleAnalyticsV4.hits);
    }

    [Fact]
    public void OneSignalStartsWithTheAppIdHandlersAndInFocusOptionWhenTheMenuOpens()
    {
        Open("Menu");
        // Opening the menu starts push notifications with the app id and both handlers. In-focus
        // notifications are shown as notifications.
        Assert.Equal("onesignal-app", OneSignal.current.appID);
        Assert.NotNull(OneSignal.current.notificationReceived);
        Assert.NotNull(OneSignal.current.notificationOpened);
        Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.current.inFocusDisplayType);
    }
}
