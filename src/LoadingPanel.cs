using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overlay shown while a scene loads. The component sits on an object that stays active (so
/// the singleton lookup finds it) and shows or hides its overlay image.
/// </summary>
public class LoadingPanel : MonoBehaviourSingleton<LoadingPanel>
{
    /// <summary>
    /// The full-screen overlay; starts hidden in the scene.
    /// </summary>
    public Image overlay;

    /// <summary>
    /// Shows the overlay with the given alpha (1 = opaque, covering the scene).
    /// </summary>
    public static void Show(float alpha)
    {
        instance.overlay.color = ColorHelper.SetAlpha(instance.overlay.color, alpha);
        instance.overlay.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        instance.overlay.gameObject.SetActive(false);
    }
}
