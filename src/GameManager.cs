/// <summary>
/// The game scene's manager; leaves the game when a run is over.
/// </summary>
public class GameManager : MonoBehaviourSingleton<GameManager>
{
    /// <summary>
    /// Back to the menu, with the loading panel shown.
    /// </summary>
    public virtual void Exit()
    {
        MenuScene.LoadSceneAsync(false, true);
    }
}
