/*
 * Checks the car catalogue and the settings behind car choice. Graphics choices saved in player
 * prefs reach the fog, the sun's shadows and the player car's effects. Car selection and a saved
 * unlock hold after a restart. Saved lock states merge with the configured car list. The next
 * locked car is found from the credits. The second test's first asserts give the starting state:
 * 1000 credits and no selected car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogueTests : GameTest
{
    [Fact]
    public void GraphicsSettingsSwitchFogShadowsAndCarEffects()
    {
        PlayerPrefsObject.enableFog(false);
        PlayerPrefsObject.enableShadows(false);
        PlayerPrefsObject.enableFX(false);
        SelectCar("Hatchback", null);
        Open("GameScene", "FreeMode");
        Light sun = new GameObject("Sun").AddComponent<Light>();
        // Fog is switched on by hand first. Otherwise the assert below could pass because fog was
        // already off, instead of because SetFog applied the saved false value.
        RenderSettings.fog = true;

        AppSettingsHelper.SetFog(PlayerPrefsObject.enableFog());
        AppSettingsHelper.SetShadows(PlayerPrefsObject.enableShadows());
        Car car = Object.FindObjectsOfType<Car>().Single(c => c.mode == Car.Mode.Player);
        // The asserts after this call read the effect state it left while FX was saved as off: no
        // ground materials and no engine damage particles.
        car.PlayEffects();

        Assert.False(AppSettingsHelper.GetFog());
        Assert.Equal(LightShadows.None, sun.shadows);
        Assert.False(car.controller.useGroundMaterials);
        Assert.False(car.engineDamageParticleSystem.isPlaying);

        // enableShadows(true) saves the value and its result goes straight into SetShadows, with
        // Soft as the shadow type. PlayEffects then runs again after FX is switched on, so the
        // particle assert reads the state from that new call.
        AppSettingsHelper.SetShadows(PlayerPrefsObject.enableShadows(true), LightShadows.Soft);
        PlayerPrefsObject.enableFX(true);
        car.PlayEffects();
        Assert.Equal(LightShadows.Soft, sun.shadows);
        Assert.True(car.engineDamageParticleSystem.isPlaying);
    }

    [Fact]
    public void TheCatalogueResolvesSelectedCarsAndSavesAnUnlock()
    {
        Assert.Equal(1000, PlayerPrefsObject.credits());
        // The joined names fix both which cars ship and their order.
        Assert.Equal("Hatchback Sedan Coupe PoliceCruiser PoliceInterceptor", string.Join(" ", GameSettings.GetCarSettings().Select(c => c.name)));
        Assert.Null(GameSettings.GetSelectedCarPrefab());
        SelectCar("Sedan", "PoliceInterceptor");
        Assert.Equal("Sedan", GameSettings.GetSelectedCarPrefab().name);
        Assert.Equal("Sedan", GameSettings.GetSelectedCivilCarPrefab().name);
        Assert.Equal("PoliceInterceptor", GameSettings.GetSelectedPoliceCarPrefab().name);

        // The unlock is given as "sedan" in lower case, but the lookup after the restart uses
        // "Sedan". So the name match must ignore case, and the unlock must still be there after
        // Restart.
        GameSettings.UnlockCar("sedan");
        Restart();

        Assert.Equal(Car.GameState.Unlocked, GameSettings.GetCarSetting("Sedan").currentState);
        Assert.Equal("Coupe", GameSettings.GetNextLockCarSettings(true, false, 0).name);
    }

    [Fact]
    public void SavedLockStatesMergeIntoTheEnabledCarsInGarageOrder()
    {
        GameSettings prefab = Resources.Load<GameSettings>("Game/GameSettings");
        GameSettings.CarGameSetting[] shipped = prefab.carSettings;
        // The shipped car list on the loaded asset is swapped for a test list and restored in
        // finally. This way the test list does not outlive this test, even when an assert fails.
        try
        {
            prefab.carSettings = new[]
            {
                new GameSettings.CarGameSetting { name = "Coupe", garageOrder = 5, defaultState = Car.GameState.Locked },
                new GameSettings.CarGameSetting { name = "Sedan", garageOrder = 2, defaultState = Car.GameState.Locked },
                new GameSettings.CarGameSetting { name = "Bus", garageOrder = 1, enable = false },
                new GameSettings.CarGameSetting { name = "Hatchback", garageOrder = 3 },
            };
            // The saved JSON names "sedan" in lower case with state 0, and "Van", which matches no
            // configured car.
            PlayerPrefs.SetString("gameSettings", "{\"carSettings\":[{\"name\":\"sedan\",\"state\":0},{\"name\":\"Van\",\"state\":1}]}");

            GameSettings.CarGameSetting[] cars = GameSettings.GetCarSettings();

            // Bus is left out because it is disabled, and Van is ignored. The rest are sorted by
            // garageOrder (Sedan 2, Hatchback 3, Coupe 5) and indexed 0 to 2. Sedan takes its
            // saved state 0, Unlocked, over its Locked default. Hatchback, with no default set,
            // reads Unlocked, and Coupe keeps Locked.
            Assert.Equal("Sedan0 Unlocked, Hatchback1 Unlocked, Coupe2 Locked", string.Join(", ", cars.Select(c => c.name + c.index + " " + c.currentState)));
            // The saved string keeps the Van entry and the lower-case name as they were. It
            // appends the cars it lacked in garage order, with their states as numbers: 0 for
            // Unlocked, 1 for Locked.
            Assert.Equal("{\"carSettings\":[{\"name\":\"sedan\",\"state\":0},{\"name\":\"Van\",\"state\":1},{\"name\":\"Hatchback\",\"state\":0},{\"name\":\"Coupe\",\"state\":1}]}", PlayerPrefs.GetString("gameSettings"));
        }
        finally
        {
            prefab.carSettings = shipped;
        }
    }

    /// <summary>
    /// Each row gives which classes to search, the credits, and the expected name, where null means
    /// no car. With both classes, 3500 credits still gives Coupe but 4000 gives none. With neither
    /// class there is nothing to return.
    /// </summary>
    [Theory]
    [InlineData(true, false, 1500, "Coupe")]
    [InlineData(false, true, 0, "PoliceInterceptor")]
    [InlineData(true, true, 3500, "Coupe")]
    [InlineData(true, true, 4000, null)]
    [InlineData(false, false, 0, null)]
    public void TheNextLockedCarIsTheFirstBeyondTheCredits(bool civil, bool police, int credits, string expected)
    {
        Assert.Equal(expected, GameSettings.GetNextLockCarSettings(civil, police, credits)?.name);
    }
}
