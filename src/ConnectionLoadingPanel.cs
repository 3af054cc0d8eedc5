using UnityEngine;

/// <summary>
/// The panel shown while the game connects to the multiplayer service.
/// </summary>
public class ConnectionLoadingPanel : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
