/*
 * Holds designer-set credit rewards and a car catalogue in one lazily created, scene-surviving
 * instance, read through static accessors. The first access instantiates the prefab from
 * Resources, and its Awake keeps only enabled cars, sorts them by garage order and merges each
 * car's unlock state with a list saved in PlayerPrefs. State changes go through _SetCarGameState,
 * which updates the saved list and the in-memory setting together. Selection queries read selected
 * car names from PlayerPrefsObject and load matching car prefabs by resource path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameSettings : MonoBehaviour {
    const string RESOURCE_NAME = "Game/GameSettings";

    /// <summary>
    /// Shared by every static accessor; assigned only by the instance getter.
    /// </summary>
    protected static GameSettings _instance;

    public int _startingCredits;
    public CarGameSetting[] carSettings;

    [Header("Credits Settings")]
    [Space(5)]
    public int _creditsByEscaping;
    public int _creditsByCatching;
    public int _creditsByLose;
    public int _creditsByEach10Km;
    public int _creditsByCollectableItemGold;
    public int _creditsByCollectableItemSilver;
    public int _creditsByRewardedVideo;

    protected const string playerPrefsGameSettingsKey = "gameSettings";
    protected PlayerPrefsGameSettings gameSettings;

    /// <summary>
    /// Instantiate runs Awake on the copy before this getter returns, so the catalogue is filtered
    /// and merged with PlayerPrefs before any static accessor reads it.
    /// </summary>
    protected static GameSettings instance {
        get {
            if (_instance == null) {
                GameSettings prefab = Resources.Load<GameSettings>(RESOURCE_NAME);
                if (prefab != null) {
                    _instance = Instantiate<GameSettings>(prefab);
                    _instance.RemoveCloneInName();
                } else {
                    GameObject go = new GameObject();
                    _instance = go.AddComponent<GameSettings>();
                }
            }
            return _instance;
        }
    }

    #region economy

    public static int startingCredits {
        get {
            return instance._startingCredits;
        }
    }

    public static int creditsByEscaping {
        get {
            return instance._creditsByEscaping;
        }
    }
    public static int creditsByCatching {
        get {
            return instance._creditsByCatching;
        }
    }
    public static int creditsByLose {
        get {
            return instance._creditsByLose;
        }
    }
    public static int creditsByEach10Km {
        get {
            return instance._creditsByEach10Km;
        }
    }

    public static int creditsByCollectableItemGold {
        get {
            return instance._creditsByCollectableItemGold;
        }
    }

    public static int creditsByCollectableItemSilver {
        get {
            return instance._creditsByCollectableItemSilver;
        }
    }

    public static int creditsByRewardedVideo {
        get {
            return instance._creditsByRewardedVideo;
        }
    }

    #endregion

    /// <summary>
    /// DontDestroyOnLoad keeps the instance alive across scene loads, so _instance stays valid and
    /// the prefab is loaded only once.
    /// </summary>
    protected virtual void Awake() {
        // DontDestroyOnLoad
        DontDestroyOnLoad(this);

        if (carSettings == null || carSettings.Length == 0) {
            throw new Exception("carSettings == null || carSettings.Length == 0");
        } else {
            // Example: A (order 2), B (order 0, disabled), C (order 1) becomes [C, A]. The merge
            // then numbers cars in this order, so index is the position in the filtered array, not
            // in the inspector list.
            carSettings = 
                (from c in carSettings
                where c.enable == true
                orderby c.garageOrder
                select c).ToArray();
        }

        MergeCarSettingsWithPlayerPrefs();
    }

    /// <summary>
    /// Must run after the filter in Awake. Saved entries are matched by name, ignoring case. Saved
    /// entries for cars no longer in the catalogue stay in the list untouched.
    /// </summary>
    protected virtual void MergeCarSettingsWithPlayerPrefs() {
        // Set only when an entry is added, so PlayerPrefs is written at most once and only when
        // something changed.
        bool sync = false;

        // Get player prefs
        gameSettings = PlayerPrefsHelper.GetObject<PlayerPrefsGameSettings>(playerPrefsGameSettingsKey, new PlayerPrefsGameSettings());

        int index = 0;
        foreach (CarGameSetting carSetting in carSettings) {
            // Find selected car in player prefs
            var ppcs = gameSettings.carSettings.FirstOrDefault(ppcs2 => ppcs2.name.Equals(carSetting.name, StringComparison.OrdinalIgnoreCase));
            // A car missing from the saved list gets its defaultState. Later loads use the saved
            // state, so changing defaultState does not affect cars already saved.
            if (ppcs == null) {
                ppcs = new PlayerPrefsCarGameSetting {
                    name = carSetting.name,
                    state = carSetting.defaultState
                };
                gameSettings.carSettings.Add(ppcs);
                sync = true;
            }

            carSetting.currentState = ppcs.state;
            carSetting.index = index;
            index += 1;
        }

        if (sync) {
            PlayerPrefsHelper.SetObject<PlayerPrefsGameSettings>(playerPrefsGameSettingsKey, gameSettings);
        }
    }

    #region Data manipulation

    public static GameSettings.CarGameSetting[] GetCarSettings() {
        return instance.carSettings;
    }

    /// <summary>
    /// Scans in garage order and returns the first locked car whose price is strictly above
    /// playerCredits. Example: with 500 credits and locked cars costing 300 then 800, it returns
    /// the 800 car. The flags limit the scan to civil or police cars, and with both false it
    /// returns null.
    /// </summary>
    public static CarGameSetting GetNextLockCarSettings(bool civil, bool police, int playerCredits) {
        if (civil && police) {
            return instance.carSettings.FirstOrDefault(cs => cs.credits > playerCredits && cs.currentState == Car.GameState.Locked);
        } else if (civil && !police) {
            return instance.carSettings.FirstOrDefault(cs => cs.isPoliceCar == false && cs.credits > playerCredits && cs.currentState == Car.GameState.Locked);
        } else if (!civil && police) {
            return instance.carSettings.FirstOrDefault(cs => cs.isPoliceCar == true && cs.credits > playerCredits && cs.currentState == Car.GameState.Locked);
        } else {
            return null;
        }
    }

    public static CarGameSetting GetSelectedCarSetting() {
        return instance._GetCarSetting(PlayerPrefsObject.selectedCar());
    }

    public static Car GetSelectedCarPrefab() {
        return instance._GetSelectedCarPrefab(true, true);
    }
    public static Car GetSelectedCivilCarPrefab() {
        return instance._GetSelectedCarPrefab(true, false);
    }
    public static Car GetSelectedPoliceCarPrefab() {
        return instance._GetSelectedCarPrefab(false, true);
    }

    public static Car GetCarPrefab(string prefabName) {
        return instance._GetCarPrefab(prefabName);
    }

    public static void SetCarGameState(string carPrefabName, Car.GameState state) {
        instance._SetCarGameState(carPrefabName, state);
    }

    public static CarGameSetting GetCarSetting(string carPrefabName) {
        return instance._GetCarSetting(carPrefabName);
    }

    public static CarGameSetting UnlockCar(string carPrefabName) {
        instance._SetCarGameState(carPrefabName, Car.GameState.Unlocked);
        return instance._GetCarSetting(carPrefabName);
    }

    /// <summary>
    /// Checks the general selected car even when asking for the civil or police choice. It returns
    /// null if nothing is selected, if both flags are false, or if no prefab exists at the path.
    /// </summary>
    protected virtual Car _GetSelectedCarPrefab(bool civil, bool police) {
        Car ret = null;

        // Find selected car in player prefs
        if (!SystemHelper.IsNullOrEmpty(PlayerPrefsObject.selectedCar())) {
            if (civil && police) {
                ret = _GetCarPrefab(PlayerPrefsObject.selectedCar());
            } else if (civil && !police) {
                ret = _GetCarPrefab(PlayerPrefsObject.selectedCivilCar());
            } else if (!civil && police) {
                ret = _GetCarPrefab(PlayerPrefsObject.selectedPoliceCar());
            }
        }

        return ret;
    }

    protected virtual Car _GetCarPrefab(string prefabName) {
        // Resources.Load returns null when no Car asset exists at the path.
        return Resources.Load<Car>(GetCarResourcePath(prefabName));
    }


    /// <summary>
    /// First throws InvalidOperationException if the name is not among the enabled cars. After the
    /// merge every enabled car has a saved entry, so the second lookup finds it. The whole saved
    /// list is rewritten on each call.
    /// </summary>
    protected virtual void _SetCarGameState(string carPrefabName, Car.GameState state) {
        CarGameSetting carSetting = carSettings.First(cs => cs.name.Equals(carPrefabName, StringComparison.OrdinalIgnoreCase));
        PlayerPrefsCarGameSetting ppcs = gameSettings.carSettings.First(ppcs2 => ppcs2.name.Equals(carSetting.name, StringComparison.OrdinalIgnoreCase));
        ppcs.state = state;
        PlayerPrefsHelper.SetObject<PlayerPrefsGameSettings>(playerPrefsGameSettingsKey, gameSettings);
        carSetting.currentState = state;
    }

    protected virtual CarGameSetting _GetCarSetting(string carPrefabName) {
        // Returns null for an unknown or disabled car, ignoring case.
        return carSettings.FirstOrDefault(cs => cs.name.Equals(carPrefabName, StringComparison.OrdinalIgnoreCase));
    }

    protected virtual CarGameSetting[] _GetUnlockedCarSettings() {
        // Allocates a new array on each call.
        return carSettings.Where(cs => cs.currentState == Car.GameState.Unlocked).ToArray();
    }

    public static string GetCarResourcePath(string carName) {
        // Example: "Truck" gives "Game/Cars/Truck", relative to a Resources folder.
        return string.Format("Game/Cars/{0}", carName);
    }

    public static bool HasCar() {
        return !SystemHelper.IsNullOrEmpty(PlayerPrefsObject.selectedCar());
    }

    public static bool HasCivilCar() {
        return !SystemHelper.IsNullOrEmpty(PlayerPrefsObject.selectedCivilCar());
    }

    public static bool HasPoliceCar() {
        return !SystemHelper.IsNullOrEmpty(PlayerPrefsObject.selectedPoliceCar());
    }

    /// <summary>
    /// First throws InvalidOperationException when no element matches; the same holds for the civil
    /// and police variants below.
    /// </summary>
    public static CarGameSetting GetFirstCarSetting() {
        return instance.carSettings.First();
    }

    public static CarGameSetting GetFirstCivilCarSetting() {
        return instance.carSettings.First(cs => cs.isPoliceCar == false);
    }

    public static CarGameSetting GetFirstPoliceCarSetting() {
        return instance.carSettings.First(cs => cs.isPoliceCar == true);
    }

    public static CarGameSetting GetRandomCarSetting() {
        // The integer overload of Random.Range excludes the upper bound, so the index runs from 0
        // to Length - 1.
        return instance.carSettings[Random.Range(0, instance.carSettings.Length)];
    }

    #endregion

    #region Serializable classes

    [Serializable]
    public class CreditsForDistanceItem {
        public float distance;
        public int credits;
    }

    [Serializable]
    public class CarGameSetting {
        public string name;
        public int garageOrder;
        public Car.CarClass carClass = Car.CarClass.C;
        /// <summary>
        /// Unity does not serialize auto-properties, so currentState and index are filled at
        /// runtime by the merge and are not set in the inspector.
        /// </summary>
        public Car.GameState currentState { get; set; }
        public Car.GameState defaultState;

        public bool visible = true;
        public bool enable = true;

        public int credits;
        public bool isPoliceCar;

        public int index { get; set; }
    }

    /// <summary>
    /// The object saved under the "gameSettings" key. Its list starts empty, so the first run adds
    /// one entry per enabled car.
    /// </summary>
    [Serializable]
    protected class PlayerPrefsGameSettings {
        public List<PlayerPrefsCarGameSetting> carSettings = new List<PlayerPrefsCarGameSetting>();
    }

    [Serializable]
    protected class PlayerPrefsCarGameSetting {
        public string name;
        public Car.GameState state;
    }

    #endregion
}
