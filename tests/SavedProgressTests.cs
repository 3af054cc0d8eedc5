/*
 * Checks what survives a restart: settings and driving stats saved during play, the launch-time
 * wipe of prefs on a version change, and the rate-us prompt counter.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SavedProgressTests : GameTest
{
    [Fact]
    public void DrivingSavesTheSettingsAndStatsThatReadBackAfterARestart()
    {
        Open("Garage", "Normal");
        Find<Button>("Select").onClick.Invoke();
        Open("GameScene", "FreeMode");
        Find<Toggle>("Mph").isOn = true;
        Find<Toggle>("SteeringTouchPad").isOn = true;
        World.Drive(1, 0, 0);
        // Eight seconds of full throttle; the elapsed time must read back within 0.1 s of that.
        Wait(8);
        Application.Quit();

        Restart();
        Assert.Equal(1, PlayerPrefsObject.unit());
        Assert.Equal(VehicleETCInput.SteeringMode.TouchPad, PlayerPrefsObject.steeringMode());
        Assert.InRange(PlayerPrefsObject.elapsedTime(), 7.9f, 8.1f);
        Assert.InRange(PlayerPrefsObject.totalDistance(), 50f, 200f);
        Assert.Equal(1080, PlayerPrefsObject.credits());
        Assert.Equal("Hatchback", PlayerPrefsObject.selectedCivilCar());
    }

    /// <summary>
    /// 0.9 is wiped, resetting credits to 1000 and sessions to 1; 1.2.1 and 1.0 are kept, so
    /// sessions go from 5 to 6; the saved version becomes 1.0 either way.
    /// </summary>
    [Theory]
    [InlineData("0.9", true)]
    [InlineData("1.2.1", false)]
    [InlineData("1.0", false)]
    public void ANewVersionWipesThePrefsUnlessTheSavedVersionIsListed(string saved, bool wiped)
    {
        PlayerPrefs.SetString("version", saved);
        PlayerPrefs.SetInt("credits", 5);
        PlayerPrefs.SetInt("sessions", 5);

        Open("Menu");

        Assert.Equal(wiped ? 1000 : 5, PlayerPrefsObject.credits());
        Assert.Equal(wiped ? 1 : 6, PlayerPrefs.GetInt("sessions"));
        Assert.Equal("1.0", PlayerPrefs.GetString("version"));
    }

    [Fact]
    public void TheRateUsPromptComesEveryTenthCallUntilAnswered()
    {
        string shown = "";
        for (int i = 1; i <= 20; i++)
            if (PlayerPrefsObject.showRateUs())
                shown += i + " ";
        Restart();
        Assert.False(PlayerPrefsObject.rateUsDone(false));
        for (int i = 1; i <= 9; i++)
            if (PlayerPrefsObject.showRateUs())
                shown += "later" + i + " ";
        Assert.True(PlayerPrefsObject.rateUsDone(true));
        for (int i = 1; i <= 20; i++)
            if (PlayerPrefsObject.showRateUs())
                shown += "done" + i;
        // The prompt shows on calls 10 and 20, then on the ninth call after the restart, and never
        // again once rateUsDone(true) has been called.
        Assert.Equal("10 20 later9 ", shown);
    }
}
