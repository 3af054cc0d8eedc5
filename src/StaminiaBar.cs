using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The thief's health bar: value 0 to 1 is the fill of the bar image.
/// </summary>
public class StaminiaBar : MonoBehaviour
{
    /// <summary>
    /// The filled image that shows the value.
    /// </summary>
    public Image fill;

    public float value
    {
        get { return fill.fillAmount; }
        set { fill.fillAmount = Mathf.Clamp01(value); }
    }
}
