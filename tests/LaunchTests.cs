/*
 * Opens the menu from a fresh launch and checks what starting, pausing and quitting do to prefs,
 * engine settings, manager objects and the analytics session.
 */
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchCountsTheSessionStartsTheManagersAndQuitStopsTheAnalyticsSession()
    {
        // A stored volume of 3 and a time scale of 0 are set first, so the values of 1 asserted
        // below show that the launch resets both.
        PlayerPrefsObject.volume(3f);
        Time.timeScale = 0f;

        Open("Menu");

        Assert.Equal(1, PlayerPrefs.GetInt("sessions"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Object.FindObjectOfType<AdManager>());
        Assert.NotNull(Object.FindObjectOfType<GPSManager>());
        Assert.NotNull(Object.FindObjectOfType<IAPManager>());
        Assert.Contains("session start Game com.example.game 1.0", GoogleAnalyticsV4.hits);

        EngineLoop.ApplicationPause(true);
        Assert.True(AppManager.isPaused);
        EngineLoop.ApplicationFocus(true);
        Assert.False(AppManager.isPaused);

        Application.Quit();
        Assert.Equal("session stop", GoogleAnalyticsV4.hits[GoogleAnalyticsV4.hits.Count - 1]);
        Assert.True(AppManager.isShuttingDown);
    }
}
