/*
 * Plays the free-drive scene through its menus and HUD. It checks where the garage car spawns and
 * that distance and time are saved on pause and quit. It also covers the ten-kilometre reward,
 * coins collected and saved by group, the garage test drive that times out back to the menu, and
 * the speed, gear, distance and time readouts in km/h and mph. Helpers tap buttons and read texts
 * by name, teleport the player along the z axis, and open free drive with optional saved values
 * written before the scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GroupId = CollectableGroup.CollectableGroupId;

public class GameSceneTests : GameTest
{
    /// <summary>
    /// The button's click handlers are called directly, then one frame runs so their effects can
    /// apply before the caller asserts.
    /// </summary>
    static void Tap(string name)
    {
        Find<Button>(name).onClick.Invoke();
        EngineLoop.Frame();
    }

    static string Text(string name)
    {
        return Find<Text>(name).text;
    }

    /// <summary>
    /// The player is put at x = 0, height 0.4, and one frame runs so the scene reacts to that spot
    /// before the caller reads anything.
    /// </summary>
    static Car Teleport(float z)
    {
        Car car = Gameplay.instance.playerCar;
        car.transform.position = new Vector3(0, 0.4f, z);
        EngineLoop.Frame();
        return car;
    }

    /// <summary>
    /// Launches, saves what the run starts from, then opens free drive with the first car.
    /// </summary>
    static void FreeDrive(System.Action saved = null)
    {
        Open("Menu");
        SelectCar("Hatchback", null);
        // The callback runs after the menu and the car choice but before the scene opens, so the
        // values it saves are there when the scene loads.
        if (saved != null)
            saved();
        Open("GameScene", "FreeMode");
    }

    /// <summary>
    /// Returns {remaining, total, done as 1 or 0}, so a single Assert.Equal checks all three.
    /// </summary>
    static int[] Status(GroupId id)
    {
        int remaining, total;
        bool done;
        CollectableGroup.GetCollectableGroupStatus(id, out remaining, out total, out done);
        return new[] { remaining, total, done ? 1 : 0 };
    }

    [Fact]
    public void FreeDriveSpawnsTheGarageCarCountsAndSavesItsRunAndPutsItBackInsideTheBounds()
    {
        Open("Garage", "Civil", "play", "FreeMode");
        Tap("Play");
        Wait(0.1f);
        Car car = Gameplay.instance.playerCar;
        Assert.Equal("PlayerCar_Hatchback", car.name);
        Assert.Equal(-150f, car.transform.position.z);

        World.Drive(1, 0, 0);
        Wait(5);
        // Five seconds of driving moves the car 40 to 60 units, from z = -150 to about -100.
        // Pausing the app then saves distance and time to prefs.
        Assert.InRange(car.transform.position.z, -110f, -90f);
        EngineLoop.ApplicationPause(true);
        Assert.InRange(PlayerPrefs.GetFloat("totalDistance"), 40f, 60f);
        Assert.InRange(PlayerPrefs.GetFloat("elapsedTime"), 5f, 5.2f);

        // At z = 300 the car is beyond the bounds. Within half a second it is back at x = 0 with z
        // from 0 to 5, and the jump adds at most 5 to the distance.
        Teleport(300);
        float driven = Gameplay.totalDistance;
        Wait(0.5f);
        Assert.InRange(Gameplay.totalDistance - driven, 0f, 5f);
        Assert.Equal(0f, car.transform.position.x);
        Assert.InRange(car.transform.position.z, 0f, 5f);
        Application.Quit();
        // After Quit the saved distance equals the in-memory total exactly.
        Assert.Equal(Gameplay.totalDistance, PlayerPrefs.GetFloat("totalDistance"));
    }

    [Fact]
    public void EveryTenKilometresPayOnceWithAMessage()
    {
        // Starting at 10005, the 10 km mark is already past, so a short drive pays nothing.
        // Starting at 9999, two seconds of driving cross 10000 and pay 200 once, taking credits
        // from 1000 to 1200.
        FreeDrive(() => PlayerPrefsObject.totalDistance(10005));
        World.Drive(1, 0, 0);
        Wait(2);
        Assert.Equal(1000, PlayerPrefsObject.credits());

        PlayerPrefsObject.totalDistance(9999);
        Open("GameScene", "FreeMode");
        Wait(2);
        Assert.Equal(1200, PlayerPrefsObject.credits());
        // The reward message shows in green. The credits text shows the new balance a second
        // later.
        Assert.Equal("10km, 200.00 cr.", Text("CreditsInfo"));
        Assert.Equal(Color.green, Find<Text>("CreditsInfo").color);
        Wait(1);
        Assert.Equal("1200.00 cr.", Text("Credits"));
    }

    [Fact]
    public void DrivingThroughCoinsPaysAndSavesThemAndAFinishedGroupIsGoneNextRun()
    {
        FreeDrive();
        World.Drive(1, 0, 0);
        // Five seconds of driving picks up 60 in coins, and the last pickup shows as "+20".
        Wait(5);
        Assert.Equal("1060.00 cr.", Text("Credits"));
        Assert.Equal("Gold coin +20 cr.", Text("CreditsInfo"));
        Assert.Equal(0.5f, Find<AudioSource>("GoldCoins").pitch);

        World.Drive(0, 0, 0);
        // After a restart the finished gold group is gone while the silver group is there, and the
        // credits stay saved.
        Restart();
        Open("GameScene", "FreeMode");
        Assert.Null(GameObject.Find("GoldCoins"));
        Assert.NotNull(GameObject.Find("SilverCoins_0"));
        Assert.Equal(1060, PlayerPrefsObject.credits());
    }

    [Fact]
    public void PickedCoinsStayGoneAfterAReloadAndTheStatusCountsThem()
    {
        FreeDrive();
        Assert.Equal(new[] { 3, 3, 0 }, Status(GroupId.CollectableGroup_0));
        // Teleporting to z = -120 and then -110 picks two of the three coins, leaving {1, 3, 0}.
        Teleport(-120);
        Teleport(-110);
        Assert.Equal(new[] { 1, 3, 0 }, Status(GroupId.CollectableGroup_0));

        // After reopening, the two picked coins stay gone. The last one, at z = -100, finishes the
        // group as {0, 3, 1}, and group 1 is untouched at {2, 2, 0}. The credits are 1000 + 3 ×
        // 20.
        Open("GameScene", "FreeMode");
        Assert.Null(GameObject.Find("GoldCoins_0"));
        Assert.Null(GameObject.Find("GoldCoins_1"));
        Teleport(-100);
        Assert.Equal(new[] { 0, 3, 1 }, Status(GroupId.CollectableGroup_0));
        Assert.Equal(new[] { 2, 2, 0 }, Status(GroupId.CollectableGroup_1));
        Assert.Equal(1060, PlayerPrefsObject.credits());
    }

    [Fact]
    public void TheGarageTestButtonDrivesThatCarForTheTestDurationThenReturnsToTheMenu()
    {
        Open("Garage", "Normal");
        // Two taps right move the garage from Hatchback to Coupe, the third car in the catalogue,
        // which the spawned car's name confirms.
        Tap("Right");
        Tap("Right");
        Wait(5);
        Tap("TestCar");
        Wait(0.1f);
        Assert.Equal("PlayerCar_Coupe", Gameplay.instance.playerCar.name);
        World.Drive(1, 0, 0);
        // The test drive ends between 9.5 and 10.5 seconds in and shows the end splash. Three
        // seconds later it returns to Menu, with the time and distance saved.
        Wait(9.5f);
        Assert.Null(GameObject.Find("TestEndSplash"));
        Wait(1);
        Assert.NotNull(GameObject.Find("TestEndSplash"));
        Wait(3);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.InRange(PlayerPrefsObject.elapsedTime(), 10f, 13f);
        Assert.InRange(PlayerPrefsObject.totalDistance(), 100f, 300f);
    }

    [Fact]
    public void TheHudShowsSpeedGearDistanceAndTimeInTheChosenUnit()
    {
        FreeDrive(() =>
        {
            PlayerPrefsObject.totalDistance(1500);
            PlayerPrefsObject.elapsedTime(65);
        });
        World.Drive(0, 0, 1);
        Wait(1);
        // After a second of this input the gear readout shows "R".
        Assert.Equal("R", Text("Gear"));

        World.Drive(1, 0, 0);
        Wait(6);
        Car car = Gameplay.instance.playerCar;
        // km/h is m/s × 3.6 and mph is m/s × 2.237. The display must be within 1 of that value.
        Assert.InRange(float.Parse(Text("Speed")), car.speed * 3.6f - 1, car.speed * 3.6f + 1);
        Assert.Equal(string.Format("{0:0}", car.currentGear), Text("Gear"));
        Assert.Equal("km/h", Text("SpeedUnit"));
        // The saved 1500 m plus the distance driven reads 1.6 km. The saved 65 s plus the 7 s
        // waited reads 01:11.998.
        Assert.Equal("Total distance\n1.6 km", Text("TotalDistance"));
        Assert.Equal("Elapsed time\n01:11.998", Text("ElapsedTime"));

        Find<Toggle>("Mph").isOn = true;
        EngineLoop.Frame();
        Assert.InRange(float.Parse(Text("Speed")), car.speed * 2.237f - 1, car.speed * 2.237f + 1);
        Assert.Equal("mph", Text("SpeedUnit"));
        // The same distance in miles, about 1600 m ÷ 1609, reads 1.0 mi.
        Assert.Equal("Total distance\n1.0 mi", Text("TotalDistance"));
    }

    [Fact]
    public void ASavedMphUnitLoadsWithTheSceneAndKmhTogglesBack()
    {
        // Unit 1 loads as mph with a speed limit of 50. Switching to km/h shows 80 and saves unit
        // 0.
        FreeDrive(() => PlayerPrefsObject.unit(1));
        Assert.Equal("mph", Text("SpeedUnit"));
        Assert.Equal("50", Text("SpeedLimit"));

        Find<Toggle>("Mph").isOn = true;
        Find<Toggle>("Kmh").isOn = true;
        EngineLoop.Frame();
        Assert.Equal("km/h", Text("SpeedUnit"));
        Assert.Equal("80", Text("SpeedLimit"));
        Assert.Equal(0, PlayerPrefsObject.unit());
        Find<Toggle>("Mph").isOn = true;
        EngineLoop.Frame();
        Assert.Equal("mph", Text("SpeedUnit"));
    }
}
