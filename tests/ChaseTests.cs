/*
 * Drives whole chases in the game scene through the GameTest helpers. Open loads a scene in a
 * mode, Wait lets it run, World.Drive sets the player's driving input, and Put moves a car and
 * runs one frame. Thief-mode tests let the police chase the player and check escapes, catches,
 * timers and the saved chase statistics. Police-mode tests ram an AI thief until it is caught, or
 * let it hide until it escapes. One test checks how the saved opponent level picks the thief's car
 * and grip, and credits after each outcome are read from the HUD text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChaseTests : GameTest
{
    static Gameplay G { get { return Gameplay.instance; } }

    static Car[] Cars(Car.Mode mode)
    {
        return Object.FindObjectsOfType<Car>().Where(c => c.mode == mode).ToArray();
    }

    /// <summary>
    /// The car is placed at height 0.4 with the given velocity (zero by default). One frame then
    /// runs, so the scene reacts to the new position before the caller's next step.
    /// </summary>
    static void Put(Car car, float x, float z, Vector3 velocity = default(Vector3))
    {
        car.transform.position = new Vector3(x, 0.4f, z);
        car.controller.cachedRigidbody.velocity = velocity;
        EngineLoop.Frame();
    }

    /// <summary>Drives the player's car into the thief from behind at speed (relative).</summary>
    static void Ram(Car thief, float speed)
    {
        Put(G.playerCar, 0, -250);
        G.playerCar.transform.rotation = thief.transform.rotation;
        // The contact point is 1.5 units behind the thief along its heading. The player gets the
        // thief's velocity plus speed along that heading, so the closing speed is exactly speed.
        // For example, Ram(thief, 40) hits at 40 units per second faster than the thief is moving.
        Vector3 p = thief.transform.position - thief.transform.forward * 1.5f;
        Put(G.playerCar, p.x, p.z, thief.controller.cachedRigidbody.velocity + thief.transform.forward * speed);
    }

    static void SaveThiefLevel(string level, bool won)
    {
        // Builds the saved JSON by hand. For example, "0.50" and true give
        // {"level":"0.50","won":true}; the level string goes in as is, so it must be a valid
        // number.
        PlayerPrefs.SetString("thiefGameLevel", "{\"level\":\"" + level + "\",\"won\":" + (won ? "true" : "false") + "}");
    }

    [Fact]
    public void ThiefModeChasesStartedBySpeedingPastPoliceEndInAnEscapeAndInACatch()
    {
        // A fixed seed makes the random parts of the scene repeat from run to run, which the
        // positions and amounts asserted below depend on.
        Random.InitState(1);
        SelectCar("Hatchback", null);
        Open("GameScene", "ThiefMode");
        Car[] police = Cars(Car.Mode.Police);
        Vector3 start = police[0].transform.position;
        Wait(5);
        Assert.True((police[0].transform.position - start).magnitude > 20);
        // After five seconds each police car must be 10 to 35 units from one of two points: the
        // origin or (0, 0, 150).
        Assert.All(police, c => Assert.InRange(Mathf.Min(c.transform.position.magnitude, (c.transform.position - new Vector3(0, 0, 150)).magnitude), 10f, 35f));
        Assert.All(police, c => Assert.Equal("AI_PoliceCruiser", c.name.Substring(0, 16)));
        // The police grip is 1.45 at the start, 1.525 after the escape below and 1.45 again after
        // the catch, so it steps with each outcome.
        Assert.All(police, c => Assert.Equal(1.45f, c.controller.tireFriction, 3));

        World.Drive(1, 0, 0);
        Wait(13);
        Assert.Equal(Gameplay.ThiefModeState.Chase, Gameplay.thiefModeState);
        // Only one police car sounds its siren, although every one shows its lights.
        Assert.Single(police, c => c.IsPoliceSirenPlaying());
        Assert.All(police, c => Assert.True(c.policeLights[0].gameObject.activeSelf));
        Wait(10); // past the bounds: put back at the centre, far from the police
        World.Drive(0, 0, 1);
        Wait(13);
        // The HUD shows the new balance with the change in brackets: this escape adds 30.
        Assert.Equal("130.00 cr. (+30.00)", G.creditsInfoText.text);
        Assert.All(police, c => Assert.Equal(1.525f, c.controller.tireFriction, 3));
        Assert.False(police[0].IsPoliceSirenPlaying() || police[1].IsPoliceSirenPlaying() || police[0].policeLights[0].gameObject.activeSelf);

        Put(G.playerCar, 0, -150);
        World.Drive(1, 0, 0);
        Wait(13);
        Assert.Equal(Gameplay.ThiefModeState.Chase, Gameplay.thiefModeState);
        World.Drive(0, 0, 1);
        // The catch splash is polled one second at a time, for up to 25 seconds, instead of after
        // a fixed wait.
        for (int i = 0; i < 25 && !G.catchingSplashScreen.gameObject.activeSelf; i++)
            Wait(1);
        Assert.True(G.catchingSplashScreen.gameObject.activeSelf);
        Wait(3);
        Assert.Equal("68.00 cr. (-18.00)", G.creditsInfoText.text);
        Assert.All(police, c => Assert.Equal(1.45f, c.controller.tireFriction, 3));
        Assert.True(Gameplay.restoringAfterChase);
        // Two chases are recorded, one escape and one catch. The escape time, 20 to 25 seconds, is
        // both the fastest escape and the longest chase, so the caught chase was no longer than
        // the escape.
        Assert.Equal(2, PlayerPrefsObject.chaseCount());
        Assert.Equal(1, PlayerPrefsObject.numberOfEscapes());
        Assert.InRange(PlayerPrefsObject.fastestEscape(), 20f, 25f);
        Assert.Equal(PlayerPrefsObject.fastestEscape(), PlayerPrefsObject.longerChaseTime());
        // The stats panel gives the chase total with the escape/catch split in brackets: 2 (1/1).
        Assert.Equal("Chases (escapes/catches)\n2 (1/1)", Find<Text>("ChaseCounts").text);
    }

    [Fact]
    public void PoliceModeHitsWearTheThiefDownToACatchAndAHiddenThiefEscapes()
    {
        SelectCar(null, "PoliceCruiser");
        Open("GameScene", "PoliceMode");
        Wait(1);
        Car thief = Cars(Car.Mode.Thief)[0];
        Assert.Equal("AI_Hatchback", thief.name);
        Assert.Equal(0f, thief.controller.speed);
        Assert.False(G.thiefStaminiaBar.gameObject.activeSelf || G.radar.gameObject.activeSelf);

        // A gentle ram at 5 starts the escape with the stamina bar still full at 1, so that ram
        // cost nothing.
        Ram(thief, 5);
        Assert.Equal(VehicleThiefAI.State.Escaping, thief.thiefAI.thiefState);
        Assert.True(G.thiefStaminiaBar.gameObject.activeSelf && G.radar.gameObject.activeSelf);
        Assert.Equal(1f, G.thiefStaminiaBar.value);
        // With the player moved away, one second later the fleeing thief drives faster than 3.
        Put(G.playerCar, 0, -250);
        Wait(1);
        Assert.True(thief.controller.speed > 3);
        Ram(thief, 40);
        // One ram at 40 takes stamina from 1 to between 0.6 and 0.66. Two more rams at that speed
        // bring the catch.
        Assert.InRange(G.thiefStaminiaBar.value, 0.6f, 0.66f);
        Ram(thief, 40);
        Ram(thief, 40);
        Assert.True(G.thiefCatchedSplashScreen.gameObject.activeSelf);
        Wait(3);
        Assert.Equal("195.00 cr. (+45.00)", G.creditsInfoText.text);
        // Assert.False on the car uses Unity's bool conversion of objects, where a destroyed
        // object counts as false. So the caught thief is gone, and a new one is looked up next.
        Assert.False(thief);
        thief = Cars(Car.Mode.Thief)[0];
        Assert.Equal(1.525f, thief.thiefAI.tireFriction, 3);
        Assert.False(G.thiefStaminiaBar.gameObject.activeSelf || G.radar.gameObject.activeSelf);

        // The new thief is started with a gentle ram, then stopped and put at z = 110 with the
        // player at z = 40. After 5.1 seconds there, its escape splash shows.
        Ram(thief, 5);
        thief.thiefAI.StopAI();
        Put(thief, 0, 110);
        Put(G.playerCar, 0, 40);
        Wait(5.1f);
        Assert.True(G.thiefEscapedSplashScreen.gameObject.activeSelf);
        Wait(3);
        // In police mode the thief's escape costs the player 18. The next thief's grip drops back
        // to 1.45.
        Assert.Equal("68.00 cr. (-18.00)", G.creditsInfoText.text);
        Assert.Equal(1.45f, Cars(Car.Mode.Thief)[0].thiefAI.tireFriction, 3);
    }

    [Fact]
    public void OpponentLevelStepsByAWinOrLossWithinZeroToOneAndSetsTheClassesAllowedForThePlayersClass()
    {
        Open("Menu");
        // player car, saved level and result -> thief cars allowed, thief grip (1 at level 0 to 2.5 at 1)
        foreach (var (car, level, won, thieves, grip) in new[] {
            ("PoliceCruiser", "1.00", true, "Coupe", 2.5f), ("PoliceCruiser", "0.00", false, "Hatchback", 1f),
            ("PoliceCruiser", "0.50", true, "Hatchback Sedan", 1.825f), ("PoliceInterceptor", "0.10", false, "Hatchback", 1.075f) })
        {
            SelectCar(null, car);
            // The level and result are saved before each Open. Grip follows 1 + 1.5 × the new
            // level, and a win adds 0.05 while a loss takes 0.05 off. So 0.50 won becomes 0.55
            // (grip 1.825), and 0.10 lost becomes 0.05 (grip 1.075). 1.00 won stays at 1 (grip
            // 2.5) and 0.00 lost stays at 0 (grip 1).
            SaveThiefLevel(level, won);
            Open("GameScene", "PoliceMode");
            Car thief = Cars(Car.Mode.Thief)[0];
            // Substring(3) drops the "AI_" prefix the thief names carry.
            Assert.Contains(thief.name.Substring(3), thieves.Split(' '));
            Assert.Equal(grip, thief.thiefAI.tireFriction, 3);
        }
    }

    [Fact]
    public void ThiefModeCatchGraceAndEscapeTimersRestartWhenBrokenAndTheQuietPeriodIgnoresSpeeding()
    {
        SelectCar("Coupe", null);
        Open("GameScene", "ThiefMode");
        Car[] police = Cars(Car.Mode.Police);
        // With every police AI stopped, the cars stay where they are. This lets the player be put
        // at fixed offsets from police[0].
        foreach (Car c in police)
            c.policeAI.StopAI();
        Wait(6);
        Vector3 p = police[0].transform.position;
        // Putting the player onto the police car's spot starts a chase at once.
        Put(G.playerCar, p.x, p.z);
        Assert.Equal(Gameplay.ThiefModeState.Chase, Gameplay.thiefModeState);
        Wait(2);
        // A moving put followed by a still one breaks the catch grace, so the catch count starts
        // again here. The splash is still hidden 2.5 seconds later but shows after 3.5.
        Put(G.playerCar, p.x, p.z + 5, Vector3.forward * 10);
        Put(G.playerCar, p.x, p.z + 5);
        Wait(2.5f);
        Assert.False(G.catchingSplashScreen.gameObject.activeSelf);
        Wait(1);
        Assert.True(G.catchingSplashScreen.gameObject.activeSelf);
        Wait(3);
        Assert.Equal("95.00 cr. (-45.00)", G.creditsInfoText.text);

        World.Drive(1, 0, 0);
        // Speeding past the police at 25 right after the catch starts no chase within 3 seconds.
        // This is the quiet period the test name refers to.
        Put(G.playerCar, p.x + 10, p.z - 40, Vector3.forward * 25);
        Wait(3);
        Assert.Equal(Gameplay.ThiefModeState.Free, Gameplay.thiefModeState);
        // Fifteen seconds far away lets the quiet period run out before the speeding checks below.
        Put(G.playerCar, 250, -250);
        Wait(15);
        // Two 1.5-second stints of speeding, with a still put between them, do not add up: the
        // state stays Free. Only one more second of the second stint starts the chase.
        Put(G.playerCar, p.x + 10, p.z - 40, Vector3.forward * 25);
        Wait(1.5f);
        Put(G.playerCar, p.x + 10, p.z - 40);
        Put(G.playerCar, p.x + 10, p.z - 40, Vector3.forward * 25);
        Wait(1.5f);
        Assert.Equal(Gameplay.ThiefModeState.Free, Gameplay.thiefModeState);
        Wait(1);
        Assert.Equal(Gameplay.ThiefModeState.Chase, Gameplay.thiefModeState);
        Assert.Single(police, c => c.IsPoliceSirenPlaying());

        World.Drive(0, 0, 0);
        // The first 14 seconds away show no escape panel. A brief return to 30 units from the
        // police starts the count again, and after that the panel appears between 9.5 and 10.5
        // seconds.
        Put(G.playerCar, 250, -250);
        Wait(14);
        Assert.False(G.escapingPanel.gameObject.activeSelf);
        Put(G.playerCar, p.x + 30, p.z);
        Put(G.playerCar, 250, -250);
        Wait(9.5f);
        Assert.False(G.escapingPanel.gameObject.activeSelf);
        Wait(1);
        Assert.True(G.escapingPanel.gameObject.activeSelf);

        // a chase soon after the escape, caught: a bump within restorePoliceTime of its end starts nothing
        World.Drive(1, 0, 0);
        Put(G.playerCar, p.x + 10, p.z - 40, Vector3.forward * 25);
        Wait(2.5f);
        Assert.Equal(Gameplay.ThiefModeState.Chase, Gameplay.thiefModeState);
        World.Drive(0, 0, 0);
        Put(G.playerCar, p.x, p.z + 5);
        Wait(4);
        Assert.True(G.catchingSplashScreen.gameObject.activeSelf);
        Wait(16);
        Put(G.playerCar, p.x, p.z);
        Assert.Equal(Gameplay.ThiefModeState.Free, Gameplay.thiefModeState);
    }

    [Fact]
    public void PoliceModeThiefEscapesAfterUnbrokenTimeHiddenBehindABuildingBeyondTheCatchingRadius()
    {
        Open("Menu");
        // Level 1.00 with a win gives the highest level, whose grip is 2.5 by the level test
        // above.
        SaveThiefLevel("1.00", true);
        SelectCar(null, "PoliceInterceptor");
        Open("GameScene", "PoliceMode");
        Car thief = Cars(Car.Mode.Thief)[0];
        Ram(thief, 5);
        thief.thiefAI.StopAI();
        Put(thief, 0, 95);
        // seen for a frame: within the catching radius behind the building, then in the open
        foreach (float x in new[] { 0f, 80f })
        {
            Put(G.playerCar, 0, 40);
            Wait(4);
            Assert.False(G.thiefEscapedSplashScreen.gameObject.activeSelf);
            // With x = 0 the player is at z = 66, behind the building but within the catching
            // radius. With x = 80 it is at z = 95, in the open level with the thief. Either
            // glimpse breaks the hidden time, so neither 4-second wait ends in an escape.
            Put(G.playerCar, x, x == 0 ? 66 : 95);
        }
        Put(G.playerCar, 0, 40);
        // Only 5.1 seconds unseen without a break gives the escape, which costs 150 here.
        Wait(5.1f);
        Assert.True(G.thiefEscapedSplashScreen.gameObject.activeSelf);
        Wait(3);
        Assert.Equal("200.00 cr. (-150.00)", G.creditsInfoText.text);
    }
}
