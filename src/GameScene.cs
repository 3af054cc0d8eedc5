using UnityEngine.SceneManagement;

/// <summary>
/// Opens the game scene and holds what it was opened for, which Gameplay reads in its Awake.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The mode asked for; None until a load sets it.
    /// </summary>
    public static AppConst.GameMode gameMode { get; private set; }

    /// <summary>
    /// The car to drive in CarTestMode; null means the selected car.
    /// </summary>
    public static GameSettings.CarGameSetting testCarSetting { get; private set; }

    /// <summary>
    /// Stores mode and testCar, then loads the game scene in place of the current one. showLoading
    /// shows the current scene's LoadingPanel until the new scene replaces it (that scene must
    /// hold one).
    /// </summary>
    public static void LoadSceneAsync(AppConst.GameMode mode, GameSettings.CarGameSetting testCar, bool showLoading)
    {
        gameMode = mode;
        testCarSetting = testCar;

        if (showLoading)
        {
            LoadingPanel.Show(1f);
        }

        SceneManager.LoadSceneAsync(AppConst.gameSceneName);
    }
}
