/// <summary>
/// App-wide constants: game modes, scene names, and the request the garage scene reads when it
/// loads.
/// </summary>
public static class AppConst
{
    #region Enums
    /// <summary>
    /// None means "not set": the game scene then keeps its inspector mode.
    /// </summary>
    public enum GameMode
    {
        None, FreeMode, ThiefMode, PoliceMode, MultiplayerMode, CarTestMode
    }
    #endregion

    #region Scene names
    public const string menuSceneName = "Menu";
    public const string garageSceneName = "Garage";
    public const string gameSceneName = "GameScene";
    /// <summary>
    /// Loaded additively by the game scene.
    /// </summary>
    public const string citySceneName = "City";
    #endregion

    #region Garage request
    /// <summary>
    /// What the garage scene is opened for; whoever opens the garage fills it in first.
    /// </summary>
    public class GarageSceneParams
    {
        public Garage.GarageMode garageMode = Garage.GarageMode.Normal;
        /// <summary>
        /// True: the garage shows Play and starts the game scene in gameMode; false: Select, back
        /// to the menu.
        /// </summary>
        public bool play;
        public GameMode gameMode = GameMode.None;
        /// <summary>
        /// Returning from a test drive: the garage shows selectedCarSetting again.
        /// </summary>
        public bool fromTestCar;
        /// <summary>
        /// Open on the next gift car (the next locked car beyond the player's credits).
        /// </summary>
        public bool toGift;
        public GameSettings.CarGameSetting selectedCarSetting;
    }

    public static GarageSceneParams garageScene = new GarageSceneParams();
    #endregion
}
