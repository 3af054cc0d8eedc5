using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A splash screen or panel that fades in when shown and out when hidden, through the alpha of
/// every Graphic under it.
/// </summary>
public class AlphaTransition : MonoBehaviour
{
    #region Events
    public delegate void OnAlphaFinish();

    /// <summary>
    /// Raised once a Show fade has reached full alpha.
    /// </summary>
    public OnAlphaFinish onAlphaFinish;
    #endregion

    #region Fields
    /// <summary>
    /// Seconds of a full fade, in or out.
    /// </summary>
    public float duration = 0.5f;

    /// <summary>
    /// The current alpha, 0 to 1.
    /// </summary>
    public float alpha;

    protected float targetAlpha;
    protected bool fading;
    #endregion

    #region Methods
    /// <summary>
    /// Activates the object and fades it in from its current alpha; showing again while shown does
    /// nothing.
    /// </summary>
    public virtual void Show()
    {
        if (targetAlpha == 1f)
        {
            return;
        }

        gameObject.SetActive(true);
        targetAlpha = 1f;
        fading = true;
    }

    /// <summary>
    /// Immediate: alpha 0 and inactive at once. Otherwise fades out, then deactivates.
    /// </summary>
    public virtual void Hide(bool immediate)
    {
        targetAlpha = 0f;
        fading = !immediate;

        if (immediate)
        {
            SetAlpha(0f);
            gameObject.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (!fading)
        {
            return;
        }

        SetAlpha(Mathf.MoveTowards(alpha, targetAlpha, Time.deltaTime / duration));

        if (alpha == targetAlpha)
        {
            fading = false;

            if (targetAlpha == 1f)
            {
                if (onAlphaFinish != null)
                {
                    onAlphaFinish();
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    protected virtual void SetAlpha(float value)
    {
        alpha = value;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
        {
            graphic.color = ColorHelper.SetAlpha(graphic.color, alpha);
        }
    }
    #endregion
}
