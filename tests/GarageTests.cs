/*
 * Drives the garage scene through its buttons and checks the credit and price texts, the car on
 * show, the unlock and gift flows and the selection saved across a restart. Tap invokes a button's
 * click listeners and then runs one frame, so whatever the handler changes, such as a scene load,
 * has happened before the next check. Browse adds a read of which car is now shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GameTest
{
    static void Tap(string name)
    {
        Find<Button>(name).onClick.Invoke();
        EngineLoop.Frame();
    }

    static string Shown()
    {
        // Reads the first Car found, so it relies on the garage showing one car at a time.
        return Object.FindObjectOfType<Car>().prefabName;
    }

    static string Browse(string button)
    {
        Tap(button);
        return Shown();
    }

    [Fact]
    public void VideoCreditsUnlockACarThatSelectSavesAndASecondRunStillHas()
    {
        Open("Garage", "Normal");
        // Five video rewards add 500 in all, so 1000 becomes 1500, exactly the Sedan's price, and
        // the unlock below leaves 0.
        for (int i = 0; i < 5; i++)
            Tap("CreditsVideo");
        Assert.Equal("1500.00 cr.", Find<Text>("Credits").text);
        Assert.Equal("Sedan", Browse("Right"));
        Assert.Equal("1500.00 cr.", Find<Text>("Price").text);
        Tap("Unlock");
        Assert.Equal("0.00 cr.", Find<Text>("Credits").text);
        Assert.Null(GameObject.Find("UnlockPanel"));
        Tap("Select");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // Restart rereads the prefs from their file, so these checks see what the garage wrote
        // rather than in-memory state.
        Restart();
        Assert.Equal(0, PlayerPrefsObject.credits());
        Assert.Equal("Sedan", PlayerPrefsObject.selectedCar());
        Assert.Equal("Sedan", PlayerPrefsObject.selectedCivilCar());
        Assert.Equal(Car.GameState.Unlocked, GameSettings.GetCarSetting("Sedan").currentState);
    }

    [Fact]
    public void BrowsingWrapsBothWaysAndKeepsToTheModesCars()
    {
        Open("Garage", "Civil");
        Assert.Equal("Hatchback", Shown());
        // Civil cars cycle Hatchback, Sedan, Coupe: going left from Hatchback wraps to Coupe, and
        // going right from Hatchback gives Sedan.
        Assert.Equal(new[] { "Coupe", "Sedan", "Hatchback", "Sedan" }, new[] { Browse("Left"), Browse("Left"), Browse("Left"), Browse("Right") });

        Open("Garage", "Police");
        Assert.Equal("PoliceCruiser", Shown());
        Assert.Equal(new[] { "PoliceInterceptor", "PoliceCruiser", "PoliceInterceptor" }, new[] { Browse("Right"), Browse("Right"), Browse("Left") });

        Open("Garage", "Normal");
        // Normal mode lists every car, so left from Hatchback wraps to the last police car.
        Assert.Equal(new[] { "PoliceInterceptor", "Hatchback" }, new[] { Browse("Left"), Browse("Right") });
    }

    [Fact]
    public void TheGiftCarIsTheNextOutOfReachCarOfTheModeAndItsVideoUnlocksIt()
    {
        Open("Garage", "Normal");
        Browse("Left");
        Assert.Null(GameObject.Find("GiftVideo"));
        // With 1000 credits the Sedan is the first civil car out of reach, and its gift video
        // unlocks it without spending any credits.
        Assert.Equal("Sedan", Browse("Gift"));
        Tap("GiftVideo");
        Assert.Equal(Car.GameState.Unlocked, GameSettings.GetCarSetting("Sedan").currentState);
        Assert.Equal(1000, PlayerPrefsObject.credits());

        Open("Garage", "Normal", "play", "PoliceMode");
        Assert.Equal("PoliceInterceptor", Browse("Gift"));
        Open("Garage", "Normal", "play", "ThiefMode");
        Assert.Equal("Coupe", Browse("Gift"));

        GameSettings.UnlockCar("Coupe");
        Open("Garage", "Normal", "play", "ThiefMode");
        Assert.Equal("PoliceInterceptor", Browse("Gift"));
        Open("Garage", "Normal");
        Assert.Null(GameObject.Find("Gift"));

        // asked for the gift car with no civil car left locked: the first car shows
        World.OpenScene(new[] { "Garage", "Normal" });
        // The flag is set after the scene is asked to open but before its first frames run, so it
        // is in place when the garage starts.
        AppConst.garageScene.toGift = true;
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.Equal("Hatchback", Shown());
    }

    [Fact]
    public void AnUnlockWithTooFewCreditsChangesNothing()
    {
        Open("Garage", "Normal");
        Browse("Right");
        Assert.NotNull(GameObject.Find("Locked"));
        Assert.Null(GameObject.Find("Unlock"));

        Object.FindObjectOfType<Garage>().unlockPanel.unlockButton.onClick.Invoke();
        Assert.Equal(1000, PlayerPrefsObject.credits());
        Assert.Equal(Car.GameState.Locked, GameSettings.GetCarSetting("Sedan").currentState);
        Assert.NotNull(GameObject.Find("UnlockPanel"));
        Assert.Null(GameObject.Find("Select"));
    }
}
