// The example host's scenes and prefabs, built in code as Unity's scene and prefab files would hold
// them: only the objects, fields and wiring the game's scripts read, with small plain numbers.
using System;
using EVP;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code the four scenes and the Resources prefabs the game's scripts load. Register must
/// run before the first LoadScene so the prefabs and builders exist by name. Each scene builder
/// except BuildCity calls Common first, because the UI helpers below parent to the canvas it sets.
/// </summary>
public static class World
{
    /// <summary>
    /// Program loads this scene right after Register.
    /// </summary>
    public const string FirstScene = AppConst.menuSceneName;

    /// <summary>
    /// The canvas of the scene being built. Common replaces it for each scene. Tgl, Splash and Hud
    /// always parent to it, so they only give the right result after Common has run in the same
    /// builder. BuildCity never sets it.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// The project's layers, the prefabs under Resources and the scene builders.
    /// </summary>
    public static void Register()
    {
        // These names must exist before any car or city is built, since CarPrefab and BuildCity
        // look the layers up with NameToLayer("Vehicle") and NameToLayer("Building").
        LayerMask.SetLayerName(8, "Vehicle");
        LayerMask.SetLayerName(9, "Building");

        foreach (string name in new[] { "Hatchback", "Sedan", "Coupe", "PoliceCruiser", "PoliceInterceptor" })
        {
            string carName = name;
            // Each car is registered under the path GetCarResourcePath gives, the same path
            // Program's peer command instantiates. Names starting with "Police" (PoliceCruiser,
            // PoliceInterceptor) get the lights and siren.
            Resources.RegisterPrefab(GameSettings.GetCarResourcePath(carName), () => CarPrefab(carName, carName.StartsWith("Police")));
        }
        Resources.RegisterPrefab("Core/GAManager", () => Go("GAManager").AddComponent<GAManager>().gameObject);
        Resources.RegisterPrefab("Core/AdManager", AdManagerPrefab);

        // Each scene name maps to its builder. The City builder adds only a Bootstrapper and
        // buildings, with no canvas.
        SceneManager.RegisterScene(AppConst.menuSceneName, BuildMenu);
        SceneManager.RegisterScene(AppConst.garageSceneName, BuildGarage);
        SceneManager.RegisterScene(AppConst.gameSceneName, BuildGameScene);
        SceneManager.RegisterScene(AppConst.citySceneName, BuildCity);
    }

    /// <summary>
    /// scene GameScene &lt;GameMode&gt; | scene Garage &lt;GarageMode&gt; [play &lt;GameMode&gt;] | scene Menu
    /// </summary>
    public static void OpenScene(string[] a)
    {
        // a holds the words after "scene". For "scene GameScene ThiefMode", a is {"GameScene",
        // "ThiefMode"}. An unknown mode name makes Enum.Parse throw, and a missing mode gives an
        // index error; Program's loop logs either and goes on.
        if (a[0] == AppConst.gameSceneName)
        {
            GameScene.LoadSceneAsync(Enum.Parse<AppConst.GameMode>(a[1]), null, true);
        }
        else if (a[0] == AppConst.garageSceneName)
        {
            // A fresh object, so fromTestCar, toGift and selectedCarSetting from any earlier
            // garage visit are back to their defaults.
            AppConst.garageScene = new AppConst.GarageSceneParams();
            AppConst.garageScene.garageMode = Enum.Parse<Garage.GarageMode>(a[1]);
            // Play needs both "play" and a mode after it. "scene Garage Normal play ThiefMode"
            // gives 4 words, so play is true and gameMode is ThiefMode. "scene Garage Normal play"
            // gives 3 words, so play is false and gameMode stays None.
            AppConst.garageScene.play = a.Length > 3 && a[2] == "play";
            AppConst.garageScene.gameMode = AppConst.garageScene.play ? Enum.Parse<AppConst.GameMode>(a[3]) : AppConst.GameMode.None;
            SceneManager.LoadScene(AppConst.garageSceneName);
        }
        else
        {
            // Any other first word, "Menu" or a misspelt name alike, opens the menu.
            MenuScene.LoadSceneAsync(false, true);
        }
    }

    /// <summary>
    /// Moves the touch controls that steer the player's car.
    /// </summary>
    public static void Drive(float throttle, float steer, float brake)
    {
        // The four axes keep the values given here. Both Steering and TouchPad get steer, so
        // either steering mode chosen by the toggles reads the same input.
        ETCInput.SetAxis("Throttle", throttle);
        ETCInput.SetAxis("Steering", steer);
        ETCInput.SetAxis("TouchPad", steer);
        ETCInput.SetAxis("Brake", brake);
    }

    #region Scenes
    static void BuildMenu()
    {
        // Must come first so canvas points at this scene's canvas before the Ui calls below.
        Common();
        Ui<CreditsText>("Credits", canvas);

        GooglePlayServicesPanel panel = Ui<GooglePlayServicesPanel>("GooglePlayServices", canvas);
        panel.trySignInAtStart = true;
        // Each sign-in button is stored on the panel and also calls the panel's own method when
        // tapped.
        panel.signInButton = Btn("SignIn", panel.transform, panel.SignIn);
        panel.achievementsButton = Btn("Achievements", panel.transform, panel.ShowAchievements);
        panel.leaderboardsButton = Btn("Leaderboards", panel.transform, panel.ShowLeaderboards);
        panel.signOutButton = Btn("SignOut", panel.transform, panel.SignOut);
        panel.userPanel = Ui<RectTransform>("UserPanel", panel.transform);
        panel.userImage = Ui<Image>("UserImage", panel.userPanel);
        panel.userNameText = Ui<Text>("UserName", panel.userPanel);
        panel.noUserImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Go("OneSignal").AddComponent<OneSignalManager>().appId = "onesignal-app";
    }

    static void BuildGarage()
    {
        Common();
        Garage garage = Go("Garage").AddComponent<Garage>();
        garage.spawnTransform = Go("CarSpawn").transform;
        garage.objectToSwitchAboutMode = new[] { Go("Showroom") };
        // Select and Play both call SelectCar. Per AppConst, garageScene.play decides which of the
        // two the garage shows.
        garage.selectButton = Btn("Select", canvas, garage.SelectCar);
        garage.playButton = Btn("Play", canvas, garage.SelectCar);
        garage.leftButton = Btn("Left", canvas, garage.OnClickLeftGarageCar);
        garage.rightButton = Btn("Right", canvas, garage.OnClickRightGarageCar);
        garage.cancelButton = Btn("Cancel", canvas, garage.Cancel);
        // Not stored on the garage; only its click listener ties it in.
        Btn("TestCar", canvas, garage.TestCar_OnClick);
        garage.giftButton = Btn("Gift", canvas, garage.OnClickGiftButton);
        garage.touchpad = Ui<ETCTouchPad>("TouchPad", canvas);
        garage.input = Ui<ETCInput>("TouchInput", canvas);
        garage.eventSystem = Go("EventSystem");
        garage.subTitleText = Ui<Text>("Subtitle", canvas);
        garage.unlockAudio = Sound("UnlockSound");
        garage.creditsText = Ui<CreditsText>("Credits", canvas);

        UnlockPanel unlockPanel = Ui<UnlockPanel>("UnlockPanel", canvas);
        // Built with a null handler, so Btn adds no click listener.
        unlockPanel.unlockButton = Btn("Unlock", unlockPanel.transform, null);
        unlockPanel.priceText = Ui<Text>("Price", unlockPanel.transform);
        unlockPanel.lockedIcon = Ui<Image>("Locked", unlockPanel.transform).gameObject;
        // Stored as the GameObject, while its Text carries the hint that Show prints.
        unlockPanel.giftHint = Label("GiftHint", unlockPanel.transform, "Watch a video to win the next car").gameObject;
        garage.unlockPanel = unlockPanel;

        garage.creditsRewardedVideoButton = VideoButton("CreditsVideo", canvas, garage.OnRewardedVideoButtonEvent);
        // Parented under the unlock panel, and the same object is also the panel's
        // giftVideoButton.
        garage.giftRewardedVideoButton = VideoButton("GiftVideo", unlockPanel.transform, garage.OnGiftRewardedVideoButtonEvent);
        unlockPanel.giftVideoButton = garage.giftRewardedVideoButton.gameObject;
        garage.removeAdsRewardedVideoButton = VideoButton("RemoveAdsVideo", canvas, garage.OnRemoveAdsRewardedVideoButtonEvent);
    }

    static void BuildGameScene()
    {
        Common();
        GameObject cameraObject = Go("Main Camera");
        // The MainCamera tag lets Camera.main find this camera. The cars' rear-view cameras are
        // neither tagged nor enabled.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        Go("TouchControls").AddComponent<VehicleETCInput>();
        Go("PhotonManager").AddComponent<PhotonManager>();
        Go("Navigator").AddComponent<VehicleNavigatorManager>();
        Go("GameManager").AddComponent<GameManager>();

        Gameplay gameplay = Go("Gameplay").AddComponent<Gameplay>();
        gameplay.policeCarsNum = 2;
        gameplay.cameraController = cameraObject.AddComponent<VehicleCameraController>();
        // Three spawns side by side at x -2, 0 and 2, all at z -150. Go puts each at y 0.
        gameplay.spawnPoints = new[] { Go("Spawn0", null, -2, -150).transform, Go("Spawn1", null, 0, -150).transform, Go("Spawn2", null, 2, -150).transform };
        RectTransform minimap = Ui<RectTransform>("Minimap", canvas);
        gameplay.playerCarMarker = Ui<Image>("PlayerMarker", minimap).rectTransform;
        gameplay.policeCarMarker = Ui<Image>("PoliceMarker", minimap).rectTransform;
        // Both markers start inactive.
        gameplay.playerCarMarker.gameObject.SetActive(false);
        gameplay.policeCarMarker.gameObject.SetActive(false);
        // The siren button is kept as its RectTransform, not as the Button.
        gameplay.policeSirenButton = Btn("Siren", canvas, gameplay.TogglePoliceSiren).GetComponent<RectTransform>();
        gameplay.creditsText = Ui<CreditsText>("Credits", canvas);
        gameplay.creditsInfoText = Ui<Text>("CreditsInfo", canvas);
        gameplay.creditsAudio = Sound("CreditsSound");

        gameplay.radar = Ui<Radar>("Radar", canvas);
        // The radar gets an Image of its own. Its marker template is a child Image, made inactive
        // so only copies of it show.
        gameplay.radar.gameObject.AddComponent<Image>();
        gameplay.radar.markerTemplate = Ui<Image>("RadarMarker", gameplay.radar.transform).rectTransform;
        gameplay.radar.markerTemplate.gameObject.SetActive(false);

        // Every coin lies on x 0, ahead of the spawn line at z -150. Gold sits 30, 40 and 50 m
        // ahead, at z -120, -110 and -100. Silver sits at z -60 and -50.
        gameplay.collectableGroups = new[]
        {
            Coins("GoldCoins", CollectableGroup.CollectableGroupId.CollectableGroup_0, gameplay.GoldCollectablesGroup_OnPickUp, -120, -110, -100),
            Coins("SilverCoins", CollectableGroup.CollectableGroupId.CollectableGroup_1, gameplay.SilverCollectablesGroup_OnPickUp, -60, -50)
        };
        // Closed four-point loops. A is a 40 m square around the origin; B is the same square with
        // its centre at z 150.
        gameplay.patrolCircuits = new[]
        {
            Spline("PatrolCircuitA", new Vector3(-20, 0, -20), new Vector3(-20, 0, 20), new Vector3(20, 0, 20), new Vector3(20, 0, -20)),
            Spline("PatrolCircuitB", new Vector3(-20, 0, 130), new Vector3(-20, 0, 170), new Vector3(20, 0, 170), new Vector3(20, 0, 130))
        };
        // A closed rectangle, 160 m along x (-80 to 80) by 160 m along z (0 to 160).
        gameplay.mainSpline = Spline("MainSpline", new Vector3(-80, 0, 0), new Vector3(-80, 0, 160), new Vector3(80, 0, 160), new Vector3(80, 0, 0));

        gameplay.catchingSplashScreen = Splash("CaughtSplash", "Caught!");
        gameplay.escapingPanel = Splash("EscapedPanel", "Escaped!");
        gameplay.thiefCatchedSplashScreen = Splash("ThiefCaughtSplash", "Thief caught!");
        gameplay.thiefEscapedSplashScreen = Splash("ThiefEscapedSplash", "The thief escaped");
        gameplay.carTestEndSplashScreen = Splash("TestEndSplash", "Test over");
        gameplay.onLeftRoomSplashScreen = Splash("LeftRoomSplash", "You left the room");
        // A child of the splash, so the button's Text fades with it. AlphaTransition sets the
        // alpha of every Graphic under it.
        Btn("TryAgain", gameplay.onLeftRoomSplashScreen.transform, gameplay.OnLeftRoomSplashScreen_TryAgain);

        gameplay.thiefStaminiaBar = Ui<StaminiaBar>("ThiefStamina", canvas);
        gameplay.thiefStaminiaBar.fill = Ui<Image>("ThiefStaminaFill", gameplay.thiefStaminiaBar.transform);
        gameplay.connectionLoadingPanel = Ui<ConnectionLoadingPanel>("Connecting", canvas);
        Label("ConnectingText", gameplay.connectionLoadingPanel.transform, "Connecting...");

        // The toggles are in groups, so only one toggle per group is on at a time. Program's
        // "toggle Kmh on" sets isOn, which fires the listener.
        ToggleGroup units = Go("UnitToggles").AddComponent<ToggleGroup>();
        Tgl("Kmh", units, gameplay.KmhUnitToggle);
        Tgl("Mph", units, gameplay.MPHUnitToggle);
        ToggleGroup steering = Go("SteeringToggles").AddComponent<ToggleGroup>();
        // The lambdas ignore the bool: the joystick toggle sets mode 0 and the touch-pad toggle
        // mode 1.
        Tgl("SteeringJoystick", steering, isOn => gameplay.SetSteeringMode(0));
        Tgl("SteeringTouchPad", steering, isOn => gameplay.SetSteeringMode(1));
        Btn("NetworkTest", canvas, gameplay.SwitchTestNetwork);

        // Only some HUD entries pass a localization key; the others keep the empty default.
        Hud("Speed", HUD.Type.Speed);
        Hud("SpeedUnit", HUD.Type.SpeedUnit);
        Hud("Gear", HUD.Type.Gear);
        Hud("RPM", HUD.Type.RPM);
        Hud("RPMGauge", HUD.Type.RPMGauge);
        Hud("ElapsedTime", HUD.Type.ElapsedTime, "ELAPSED_TIME");
        Hud("TotalDistance", HUD.Type.TotalDistance, "TOTAL_DISTANCE");
        Hud("SpeedLimit", HUD.Type.GameplayMaxSpeedText);
        Hud("PoliceCap", HUD.Type.GameplayPoliceCap);
        Hud("ChaseCounts", HUD.Type.ChaseCounts, "CHASE_COUNTS");
        Hud("Escapes", HUD.Type.EscapesCount);
        Hud("FastestEscape", HUD.Type.FastestEscape, "FASTEST_ESCAPE");
        Hud("LongerChase", HUD.Type.LongerChase, "LONGER_CHASE");
        Hud("ChaseTime", HUD.Type.CurrentChaseElapsedTime);
        Hud("ChaseDistance", HUD.Type.CurrentChaseDistance);

        GameObject boundsObject = Go("Bounds");
        // A 600 m square centred on the origin. BoundingTrigger makes the collider a trigger and
        // reports Exit by default, so Gameplay hears of a collider leaving past 300 m on x or z.
        // The spawns at z -150 lie well inside.
        boundsObject.AddComponent<BoxCollider>().size = new Vector3(600, 100, 600);
        BoundingTrigger bounds = boundsObject.AddComponent<BoundingTrigger>();
        bounds.onTrigger.AddListener(gameplay.OnBoundingTrigger);
    }

    static void BuildCity()
    {
        // No Common call here, so this scene adds no canvas or loading panel.
        Go("Bootstrapper").AddComponent<Bootstrapper>();
        foreach (Vector3 position in new[] { new Vector3(60, 5, 60), new Vector3(-60, 5, 60), new Vector3(0, 5, 80) })
        {
            GameObject building = Go("Building", null, position.x, position.z);
            building.layer = LayerMask.NameToLayer("Building");
            // Each building is a 20 x 10 x 20 box on the Building layer, at (60, 60), (-60, 60)
            // and (0, 80) on x and z.
            building.AddComponent<BoxCollider>().size = new Vector3(20, 10, 20);
        }
    }

    /// <summary>
    /// What every scene holds: the Bootstrapper, a canvas and the loading overlay.
    /// </summary>
    static void Common()
    {
        // Every scene built this way gets its own Bootstrapper.
        Go("Bootstrapper").AddComponent<Bootstrapper>();
        canvas = Go("Canvas").AddComponent<Canvas>().transform;
        LoadingPanel loadingPanel = Ui<LoadingPanel>("LoadingPanel", canvas);
        loadingPanel.overlay = Ui<Image>("LoadingOverlay", loadingPanel.transform);
        // The overlay starts inactive.
        loadingPanel.overlay.gameObject.SetActive(false);
    }
    #endregion

    #region Prefabs
    static GameObject CarPrefab(string name, bool police)
    {
        GameObject root = Go(name);
        root.layer = LayerMask.NameToLayer("Vehicle");
        root.AddComponent<Rigidbody>().mass = 1000;
        BoxCollider body = root.AddComponent<BoxCollider>();
        // The centre is raised 0.75, half the 1.5 height, so the box runs from the root's y 0 up
        // to 1.5. It is 2 m wide and 4.5 m long.
        body.center = new Vector3(0, 0.75f, 0);
        body.size = new Vector3(2, 1.5f, 4.5f);
        root.AddComponent<VehicleController>().maxDriveForce = 5000;
        root.AddComponent<VehicleAudio>();
        root.AddComponent<VehicleDamage>();
        root.AddComponent<RigidbodyPause>();
        root.AddComponent<VehicleTireEffects>();
        root.AddComponent<VehicleViewConfig>();
        root.AddComponent<VehicleVisuals>();

        Car car = root.AddComponent<Car>();
        // The brake light sits two levels down, under a "BrakeLigths" child.
        car.brakeLights = new[] { Go("BrakeLight", Go("BrakeLigths", root.transform).transform).AddComponent<LensFlare>() };
        // Plain cars get empty arrays rather than null, so code that walks policeLights, like
        // Show's Any, finds none.
        car.policeLights = new LensFlare[0];
        car.policeRenderersHideOnAttachCamera = new MeshRenderer[0];
        if (police)
        {
            Transform lights = Go("PoliceLights", root.transform).transform;
            car.policeLights = new[] { Go("Red", lights).AddComponent<LensFlare>(), Go("Blue", lights).AddComponent<LensFlare>() };
            car.policeSiren = Go("Siren", root.transform).AddComponent<AudioSource>();
            // The siren stays silent until toggled.
            car.policeSiren.playOnAwake = false;
        }
        car.engineDamageParticleSystem = Go("Smoke", root.transform).AddComponent<ParticleSystem>();
        car.carInterior = Go("Interior", root.transform);
        car.rearViewCamera = Go("RearView", root.transform).AddComponent<Camera>();
        // The rear-view camera starts disabled.
        car.rearViewCamera.enabled = false;
        Go("DriverFrontPivot", root.transform);

        root.AddComponent<MapMarker>();
        root.AddComponent<VehicleHealth>();
        // The AI drivers put the level's grip on the car (Gameplay sets it on them).
        root.AddComponent<VehiclePoliceAI>().overrideControllerSetup = true;
        // Every car carries both AI drivers and the network test AI, whatever the police flag.
        root.AddComponent<VehicleThiefAI>().overrideControllerSetup = true;
        root.AddComponent<VehicleNetworkTestAI>();
        root.AddComponent<PhotonView>();
        root.AddComponent<CarPhotonViewController>();

        GameObject agent = Go("Agent", root.transform);
        // The NavMeshAgent sits on an "Agent" child and is handed straight to VehicleNavMeshAgent.
        agent.AddComponent<VehicleNavMeshAgent>().agent = agent.AddComponent<NavMeshAgent>();
        return root;
    }

    static GameObject AdManagerPrefab()
    {
        AdManager adManager = Go("AdManager").AddComponent<AdManager>();
        adManager.admobBannerId = "admob-banner";
        adManager.admobInterstitialId = "admob-interstitial";
        adManager.gameId = "unity-ads-game";
        adManager.skippableVideoPlacementId = "video";
        adManager.rewardedVideoPlacementId = "rewardedVideo";
        adManager.appId = "adcolony-app";
        adManager.skippableVideoZoneId = "adcolony-video";
        adManager.rewardedVideoZoneId = "adcolony-rewarded";
        return adManager.gameObject;
    }
    #endregion

    #region Builders
    static GameObject Go(string name, Transform parent = null, float x = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child first takes its parent's local frame. The next
        // line then sets the world position anyway. A coin made with Go("GoldCoins_0", group, 0,
        // -120) therefore sits at world (0, 0, -120) wherever its group is.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = Go(name, parent);
        go.AddComponent<RectTransform>();
        // When T is RectTransform, as for Minimap, this returns the RectTransform just added
        // instead of adding a second one.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button button = Ui<Button>(name, parent);
        // The Text lets Show print the button, for example Play: "[Play]". The button's name is
        // what Program's "tap Play" finds with GameObject.Find.
        button.gameObject.AddComponent<Text>().text = "[" + name + "]";
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static void Tgl(string name, ToggleGroup group, UnityAction<bool> onValueChanged)
    {
        // Toggles always hang under the canvas; the group only links them.
        Toggle toggle = Ui<Toggle>(name, canvas);
        toggle.group = group;
        toggle.onValueChanged.AddListener(onValueChanged);
    }

    static AudioSource Sound(string name)
    {
        AudioSource audio = Go(name).AddComponent<AudioSource>();
        audio.playOnAwake = false;
        // The missing sound art: a blank half-second clip, so a played sound ends.
        audio.clip = new AudioClip { length = 0.5f };
        return audio;
    }

    static RewardedVideoButton VideoButton(string name, Transform parent, UnityAction<RewardedVideoButton, bool> handler)
    {
        RewardedVideoButton button = Ui<RewardedVideoButton>(name, parent);
        button.gameObject.AddComponent<Text>().text = "[" + name + "]";
        // The handler gets the button and a bool on each rewarded-video event.
        button.onRewardedVideo.AddListener(handler);
        return button;
    }

    static AlphaTransition Splash(string name, string text)
    {
        AlphaTransition splash = Ui<AlphaTransition>(name, canvas);
        // The splash gets an Image of its own. GetComponentsInChildren includes the object itself,
        // so its own Image fades as well as the label.
        splash.gameObject.AddComponent<Image>();
        Label(name + "Text", splash.transform, text);
        return splash;
    }

    static void Hud(string name, HUD.Type type, string localizationKey = "")
    {
        GameObject go = Go(name, canvas);
        go.AddComponent<RectTransform>();
        // The RPM gauge and the police cap show an Image; every other type shows a Text.
        if (type == HUD.Type.RPMGauge || type == HUD.Type.GameplayPoliceCap)
            go.AddComponent<Image>();
        else
            go.AddComponent<Text>();
        HUD hud = go.AddComponent<HUD>();
        hud.type = type;
        hud.localizationKey = localizationKey;
    }

    static CurvySpline Spline(string name, params Vector3[] points)
    {
        CurvySpline spline = Go(name).AddComponent<CurvySpline>();
        spline.Closed = true;
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = Go(name + "_CP" + i, spline.transform, points[i].x, points[i].z);
            // Each control point faces the next one; the modulo wraps the last back to the first.
            // In PatrolCircuitA, CP3 at (20, -20) faces CP0 at (-20, -20), along -x.
            point.transform.rotation = Quaternion.LookRotation(points[(i + 1) % points.Length] - points[i]);
            point.AddComponent<CurvySplineSegment>();
        }
        return spline;
    }

    static CollectableGroup Coins(string name, CollectableGroup.CollectableGroupId id, UnityAction<CollectableGroup, CollectableItem> onPickUp, params float[] zs)
    {
        // The group object is made with Sound, so it carries an AudioSource with the half-second
        // clip. The coins are its children.
        GameObject go = Sound(name).gameObject;
        for (int i = 0; i < zs.Length; i++)
        {
            GameObject coin = Go(name + "_" + i, go.transform, 0, zs[i]);
            coin.AddComponent<SphereCollider>().radius = 2.5f;
            // The ids are indexes within the group, so silver coins count from 0 again.
            coin.AddComponent<CollectableItem>().id = i;
        }
        CollectableGroup group = go.AddComponent<CollectableGroup>();
        group.collectableGroupId = id;
        // A new event object is set before the listener is added.
        group.onPickUp = new CollectableGroup.CollectableGroupEvent();
        group.onPickUp.AddListener(onPickUp);
        return group;
    }
    #endregion
}
