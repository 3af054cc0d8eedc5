/*
 * Lets the player browse, unlock and pick a car in a garage scene that can run on its own or be
 * loaded additively over another scene. Awake reads the request from AppConst.garageScene and
 * works out the load mode, and Start picks the first car to show. Every car change goes through
 * InstantiateCurrentSelectedCar, which respawns the model and calls SetUnlockPanel to recompute
 * lock state, the gift car and which buttons are visible. In Single mode, Update then mirrors
 * mustShowGiftButton and nextGiftCarSetting onto the gift button. Unlocks and rewarded videos read
 * and write credits through PlayerPrefsObject, and SelectCar or Cancel leave the scene.
 */
#region Using Statements
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using I2.Loc;
#endregion

public class Garage : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Filters which cars the left and right buttons cycle through and which car Start falls back
    /// to: Civil skips police cars, Police keeps only police cars, and Normal accepts every car.
    /// </summary>
    public enum GarageMode
    {
        Normal, Civil, Police
    }
    #endregion

    #region Fields
    public Transform spawnTransform;
    /// <summary>
    /// Hidden when the garage is loaded additively; nothing in this class turns them back on.
    /// </summary>
    public GameObject[] objectToSwitchAboutMode;
    
    [Header("UI Settings")][Space(5)]
    public Button selectButton;
    public Button playButton;
    public Button leftButton;
    public Button rightButton;
    public Button cancelButton;
    public ETCTouchPad touchpad;
    public ETCInput input;
    public GameObject eventSystem;
    public Text subTitleText;
    public Button giftButton;
    public RewardedVideoButton removeAdsRewardedVideoButton;

    [Header("Lock Panel Settings")][Space(5)]
    public UnlockPanel unlockPanel;
    public AudioSource unlockAudio;
    public CreditsText creditsText;
    public RewardedVideoButton creditsRewardedVideoButton;
    public RewardedVideoButton giftRewardedVideoButton;

    /// <summary>
    /// The car currently shown. It is destroyed and replaced on each change, and its index is used
    /// as the position in carSettings when stepping left or right.
    /// </summary>
    protected Car instantiatedCar;
    /// <summary>
    /// Filled only by SetByLoadSceneMode in Single mode.
    /// </summary>
    protected GameSettings.CarGameSetting[] carSettings;
    /// <summary>
    /// Locked car offered as a gift, recomputed from current credits by SetNextGiftCarSettings;
    /// null when none is returned.
    /// </summary>
    protected GameSettings.CarGameSetting nextGiftCarSetting;
    protected LoadSceneMode loadSceneMode = LoadSceneMode.Single;

    /// <summary>
    /// Chooses which flags SetNextGiftCarSettings passes and which subtitle key SetSubtitleText
    /// uses.
    /// </summary>
    protected AppConst.GameMode gameMode = AppConst.GameMode.None;
    private GarageMode garageMode = GarageMode.Normal;
    /// <summary>
    /// When true the play button replaces the select button, and SelectCar starts gameMode instead
    /// of returning to the menu.
    /// </summary>
    protected bool play = false;
    protected bool mustShowGiftButton = false;
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        // The event system starts off and is switched on only by SetByLoadSceneMode in Single
        // mode, so an additive garage never adds a second one.
        eventSystem.SetActive(false);

        garageMode = AppConst.garageScene.garageMode;
        play = AppConst.garageScene.play;
        gameMode = AppConst.garageScene.gameMode;

        selectButton.gameObject.SetActive(!play);
        playButton.gameObject.SetActive(play);

        SetSubtitleText();

        // If this object's scene is the active one, the garage was loaded on its own; otherwise
        // another scene is active and the garage is treated as additive.
        loadSceneMode = SceneManager.GetActiveScene() == gameObject.scene ? LoadSceneMode.Single : LoadSceneMode.Additive;
        SetByLoadSceneMode(loadSceneMode);
    }

    protected virtual void OnEnable()
    {
        unlockPanel.unlockButton.onClick.AddListener(UnlockButton_OnClick);
        LocalizationManager.OnLocalizeEvent += OnLocalize;
    }

    protected virtual void OnDisable()
    {
        unlockPanel.unlockButton.onClick.RemoveListener(UnlockButton_OnClick);
        LocalizationManager.OnLocalizeEvent -= OnLocalize;
    }

    protected virtual void Start()
    {
        GameSettings.CarGameSetting gameSetting = null;

        // A return from a test drive shows the tested car, and a gift request shows the next gift
        // car. Otherwise the saved selection is kept only if it fits garageMode.
        if (!AppConst.garageScene.fromTestCar)
        {
            gameSetting = GameSettings.GetSelectedCarSetting();

            if (!AppConst.garageScene.toGift)
            {
                //Select default car if selected car is null
                if (garageMode == GarageMode.Civil)
                {
                    if (gameSetting == null || gameSetting.isPoliceCar)
                    {
                        gameSetting = GameSettings.GetFirstCivilCarSetting();
                    }
                }
                else if (garageMode == GarageMode.Police)
                {
                    if (gameSetting == null || !gameSetting.isPoliceCar)
                    {
                        gameSetting = GameSettings.GetFirstPoliceCarSetting();
                    }
                }
                else
                {
                    if (gameSetting == null)
                    {
                        // With no saved car, a standalone garage starts on the first car and an
                        // additive one shows a random car.
                        if (loadSceneMode == LoadSceneMode.Single)
                        {
                            gameSetting = GameSettings.GetFirstCarSetting();
                        }
                        else
                        {
                            gameSetting = GameSettings.GetRandomCarSetting();
                        }
                    }
                }
            }
            else
            {
                SetNextGiftCarSettings(PlayerPrefsObject.credits());
                // With no locked car left there is no gift, and the saved selection (or the first
                // car) is shown.
                gameSetting = nextGiftCarSetting ?? gameSetting ?? GameSettings.GetFirstCarSetting();
            }
        }
        else
        {
            gameSetting = AppConst.garageScene.selectedCarSetting;
        }

        var prefab = GameSettings.GetCarPrefab(gameSetting.name);

        InstantiateCurrentSelectedCar(prefab);
    }

    protected virtual void Update()
    {
        if (loadSceneMode == LoadSceneMode.Single)
        {
            // The gift button follows mustShowGiftButton only while a gift car exists; with no
            // gift car it is hidden. SetActive is called only when the state actually changes.
            if (nextGiftCarSetting != null)
            {
                if (mustShowGiftButton && !giftButton.gameObject.activeSelf)
                {
                    giftButton.gameObject.SetActive(true);
                }
                else if (!mustShowGiftButton && giftButton.gameObject.activeSelf)
                {
                    giftButton.gameObject.SetActive(false);
                }
            }
            else if (!mustShowGiftButton || nextGiftCarSetting == null)
            {
                if (giftButton.gameObject.activeSelf)
                {
                    giftButton.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void SpawnCar(Car car)
    {
        car.transform.position = spawnTransform.position;
        car.transform.rotation = spawnTransform.rotation;
    }

    public virtual void OnClickLeftGarageCar()
    {
        // Steps backward with wraparound until a car allowed by garageMode is found; with 5 cars
        // and index 0, the first step lands on 4.
        var index = instantiatedCar.index;

        while (true)
        {
            index--;
            if (index < 0) index = carSettings.Length - 1;

            if (garageMode == GarageMode.Civil)
            {
                if (!carSettings[index].isPoliceCar) break;
            }
            else if (garageMode == GarageMode.Police)
            {
                if (carSettings[index].isPoliceCar) break;
            }
            else break;
        }

        InstantiateCurrentSelectedCar(GameSettings.GetCarPrefab(carSettings[index].name));
    }

    public virtual void OnClickRightGarageCar()
    {
        // Mirror of OnClickLeftGarageCar: steps forward and wraps past the last car to 0, so with
        // 5 cars index 4 becomes 0.
        var index = instantiatedCar.index;

        while (true)
        {
            index++;
            if (index > carSettings.Length - 1) index = 0;
            
            if (garageMode == GarageMode.Civil)
            {
                if (!carSettings[index].isPoliceCar) break;
            }
            else if (garageMode == GarageMode.Police)
            {
                if (carSettings[index].isPoliceCar) break;
            }
            else break;
        }

        InstantiateCurrentSelectedCar(GameSettings.GetCarPrefab(carSettings[index].name));
    }

    public virtual void OnClickGiftButton()
    {
        // Shows the gift car; does nothing when there is none.
        if (nextGiftCarSetting != null)
        {
            InstantiateCurrentSelectedCar(GameSettings.GetCarPrefab(nextGiftCarSetting.name));
        }
    }

    public virtual void SelectCar()
    {
        // Stores the car as the overall selection and also as the police or civil selection, which
        // are kept separately.
        PlayerPrefsObject.selectedCar(instantiatedCar.prefabName);

        if (instantiatedCar.isPoliceCar)
        {
            PlayerPrefsObject.selectedPoliceCar(instantiatedCar.prefabName);
        }
        else
        {
            PlayerPrefsObject.selectedCivilCar(instantiatedCar.prefabName);
        }

        AdManager.DestroyBanner();
        GAManager.LogEvent("Garage", "Select Car", string.Format("[Car={0}] [Credits={1}]", instantiatedCar.prefabName, instantiatedCar.credits), 0);

        // play decides whether the pick starts gameMode directly or returns to the menu.
        if (play)
        {
            GameScene.LoadSceneAsync(gameMode, null, true);
        }
        else
        {
            MenuScene.LoadSceneAsync(false, true);
        }
    }

    public virtual void Cancel()
    {
        AdManager.DestroyBanner();
        MenuScene.LoadSceneAsync(false, true);
    }

    protected virtual void SetByLoadSceneMode(LoadSceneMode mode)
    {
        // When loaded additively, hides the mode-specific objects and moves the touch controls
        // into a Canvas found among the loaded scenes.
        if (mode == LoadSceneMode.Additive)
        {
            foreach (var obj in objectToSwitchAboutMode)
            {
                if (obj.activeSelf) obj.SetActive(false);
            }

            var canvas = FindObjectOfType<Canvas>();
            if (canvas != null)
            {
                eventSystem.SetActive(false);

                // Sibling order sets draw order in Unity UI: the touchpad goes first so it is
                // drawn behind, and the input goes last so it is drawn over the other canvas
                // children.
                touchpad.transform.SetParent(canvas.transform);
                touchpad.transform.SetAsFirstSibling();
                input.transform.SetParent(canvas.transform);
                input.transform.SetAsLastSibling();
            }
        }
        else if (mode == LoadSceneMode.Single)
        {
            GAManager.LogScreen(AppConst.garageSceneName);

            // Only a standalone garage loads the car list, turns on its own event system and loads
            // a banner.
            carSettings = GameSettings.GetCarSettings();
            eventSystem.SetActive(true);
            AdManager.LoadBanner();
        }
    }

    protected virtual void InstantiateCurrentSelectedCar(Car carPrefab)
    {
        // The previous car is destroyed before the new one is created, so only one car stands in
        // the garage.
        if (instantiatedCar != null) Destroy(instantiatedCar.gameObject);
        instantiatedCar = Car.InstantiateCar(carPrefab, Car.Mode.Garage);

        SpawnCar(instantiatedCar);
        SetUnlockPanel();

        // Frees assets that are no longer referenced, such as those of the car just destroyed.
        Resources.UnloadUnusedAssets();
    }

    protected virtual void UnlockButton_OnClick()
    {
        // A purchase happens only for a locked car the player can afford, and credits are deducted
        // only after Unlock() reports success. For example, 1200 credits and a 1000-credit car
        // leave 200.
        var isLocked = instantiatedCar.currentState == Car.GameState.Locked;
        if (isLocked)
        {
            var credits = PlayerPrefsObject.credits();

            if (credits >= instantiatedCar.credits)
            {
                var success = instantiatedCar.Unlock();

                if (success)
                {
                    var newCreditsTotal = credits - instantiatedCar.credits;
                    PlayerPrefsObject.credits(newCreditsTotal);

                    creditsText.UpdateCredits();
                    if (!unlockAudio.isPlaying) unlockAudio.Play();

                    unlockPanel.Hide();
                    // The unlocked car becomes selectable, as SetUnlockPanel makes every unlocked
                    // car.
                    SelectButtonSetActive(true);
                    GAManager.LogEvent("Garage", "Unlock Car", string.Format("[Car={0}] [Credits={1}]", instantiatedCar.prefabName, instantiatedCar.credits), 0);
                }
            }
        }
    }

    public virtual void TestCar_OnClick()
    {
        AdManager.DestroyBanner();
        GAManager.LogEvent("Garage", "Test Car", string.Format("[Car={0}] [Credits={1}]", instantiatedCar.prefabName, instantiatedCar.credits), 0);

        GameScene.LoadSceneAsync(AppConst.GameMode.CarTestMode, instantiatedCar.gameSetting, true);
    }

    /// <summary>
    /// An in-app purchase may change the credit total, so lock state and the gift car are
    /// recomputed.
    /// </summary>
    public virtual void IAPPanel_OnPurchaseSucceed()
    {
        SetUnlockPanel();
    }

    protected virtual void SetUnlockPanel()
    {
        var credits = PlayerPrefsObject.credits();
        // The gift car is recomputed from current credits before visibility is decided.
        SetNextGiftCarSettings(credits);

        // The gift button is shown by default; only the locked-and-unaffordable case below can
        // turn it off.
        mustShowGiftButton = true;

        var isLocked = instantiatedCar.gameSetting.currentState == Car.GameState.Locked;
        if (isLocked)
        {
            if (credits >= instantiatedCar.gameSetting.credits) //enough credits to unlock this car
            {
                unlockPanel.ShowCanUnblockMode(instantiatedCar.gameSetting.credits);
            }
            else //is locked
            {
                // The gift button is hidden when the shown car is itself the next gift car. For
                // example, with 500 credits and a locked 800-credit car that is also the gift car,
                // the panel shows locked mode without a gift button, and Update then hides the
                // main gift button.
                var showGiftButton = nextGiftCarSetting == null || nextGiftCarSetting.name != instantiatedCar.gameSetting.name;
                unlockPanel.ShowLockedMode(instantiatedCar.gameSetting.credits, showGiftButton);
                mustShowGiftButton = showGiftButton;
            }

            // A locked car cannot be selected until it is unlocked, whether or not the player can
            // afford it.
            SelectButtonSetActive(false);
        }
        else
        {
            unlockPanel.Hide();
            SelectButtonSetActive(true);
        }
    }

    protected virtual void SelectButtonSetActive(bool value)
    {
        // Only the button matching play is toggled; the other stays as Awake set it.
        if (!play)
        {
            selectButton.gameObject.SetActive(value);
        }
        else
        {
            playButton.gameObject.SetActive(value);
        }
    }

    protected virtual void OnLocalize()
    {
        SetSubtitleText();
    }

    protected virtual void SetSubtitleText()
    {
        if (play)
        {
            // The police title is used only when a PoliceMode game is about to start.
            var key = gameMode == AppConst.GameMode.PoliceMode ? "SELECT_POLICE_CAR" : "SELECT_CAR";
            subTitleText.text = LocalizationHelper.GetTermTranslation(key, Localize.TermModification.ToUpperFirst);
        }
        else
        {
            subTitleText.text = LocalizationHelper.GetTermTranslation("SELECT_CAR", Localize.TermModification.ToUpperFirst);
        }
    }

    public virtual void OnRewardedVideoButtonEvent(RewardedVideoButton button, bool success)
    {
        // Every rewarded-video button may report here, so this handler acts only for the credits
        // button.
        if (button != creditsRewardedVideoButton) return;

        if (success)
        {
            var currCredits = PlayerPrefsObject.credits();
            // Adds GameSettings.creditsByRewardedVideo, then refreshes the panel so a car that has
            // just become affordable switches to unlock mode.
            var credits = currCredits + GameSettings.creditsByRewardedVideo;

            PlayerPrefsObject.credits(credits);

            creditsText.UpdateCredits();
            if (!unlockAudio.isPlaying) unlockAudio.Play();

            SetUnlockPanel();
            GAManager.LogEvent("Rewarded Video", "Credits Rewarded Video watched", string.Empty, 0);
        }
    }

    public virtual void OnGiftRewardedVideoButtonEvent(RewardedVideoButton button, bool success)
    {
        if (button != giftRewardedVideoButton) return;

        // Unlock is attempted only after a completed video, and it unlocks the shown car without
        // spending credits.
        if (success && instantiatedCar.Unlock())
        {
            SetUnlockPanel();
            GAManager.LogEvent("Rewarded Video", string.Format("Gift Rewarded Video watched [Car={0}]", instantiatedCar.prefabName), string.Empty, 0);
        }
    }

    public virtual void OnRemoveAdsRewardedVideoButtonEvent(RewardedVideoButton button, bool success)
    {
        if (button != removeAdsRewardedVideoButton) return;

        if (success)
        {
            // Sets AdManager.disabledAds and nothing else.
            AdManager.disabledAds = true;
            GAManager.LogEvent("Rewarded Video", "Gift Rewarded Video watched [remove ads 30]", string.Empty, 0);
        }
    }

    public virtual void SetNextGiftCarSettings(int currCredits)
    {
        // Each of the three gameMode cases passes a different flag pair, together with the
        // credits, to GameSettings.GetNextLockCarSettings; the result may be null.
        nextGiftCarSetting = null;

        if (gameMode == AppConst.GameMode.PoliceMode)
        {
            nextGiftCarSetting = GameSettings.GetNextLockCarSettings(false, true, currCredits);
        }
        else if (gameMode == AppConst.GameMode.None)
        {
            nextGiftCarSetting = GameSettings.GetNextLockCarSettings(true, false, currCredits);
        }
        else
        {
            nextGiftCarSetting = GameSettings.GetNextLockCarSettings(true, true, currCredits);
        }
    }
    #endregion
}
