using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's lock panel: the price of the car on display with either an unlock button (the
/// player can afford it) or a locked icon and, when asked, a hint towards the gift car; on the gift
/// car itself, the gift video button.
/// </summary>
public class UnlockPanel : MonoBehaviour
{
    #region Fields
    public Button unlockButton;
    public Text priceText;
    public GameObject lockedIcon;
    public GameObject giftHint;
    public GameObject giftVideoButton;
    #endregion

    #region Methods
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Affordable: the price and the unlock button.
    /// </summary>
    public virtual void ShowCanUnblockMode(int price)
    {
        Show(price, false, false);
    }

    /// <summary>
    /// Not affordable: the price as locked, no unlock button, the gift hint only if showGiftButton,
    /// else (the car on display is the gift car) the gift video button.
    /// </summary>
    public virtual void ShowLockedMode(int price, bool showGiftButton)
    {
        Show(price, true, showGiftButton);
    }

    protected virtual void Show(int price, bool locked, bool showGiftButton)
    {
        gameObject.SetActive(true);
        // The same format as CreditsText: 1500 shows as "1500.00 cr.".
        priceText.text = string.Format("{0}.00 cr.", price);
        lockedIcon.SetActive(locked);
        unlockButton.gameObject.SetActive(!locked);
        giftHint.SetActive(showGiftButton);
        giftVideoButton.SetActive(locked && !showGiftButton);
    }
    #endregion
}
