using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that asks AdManager for a rewarded video and reports the result through onRewardedVideo
/// with itself, so one handler can serve several buttons. Only the button that asked reports.
/// </summary>
[RequireComponent(typeof(Button))]
public class RewardedVideoButton : MonoBehaviour
{
    #region Events
    [System.Serializable]
    public class RewardedVideoButtonEvent : UnityEvent<RewardedVideoButton, bool>
    {
    }

    /// <summary>
    /// Raised with this button and true when the video was watched to the end, false when none
    /// could be shown or it was skipped.
    /// </summary>
    public RewardedVideoButtonEvent onRewardedVideo = new RewardedVideoButtonEvent();
    #endregion

    #region Fields
    protected Button button;
    /// <summary>
    /// Set on click until the result arrives.
    /// </summary>
    protected bool waitingResult;
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        button = GetComponent<Button>();
    }

    protected virtual void OnEnable()
    {
        button.onClick.AddListener(OnClick);
        AdManager.onRewardedVideoOpening += OnRewardedVideoOpening;
        AdManager.onRewardedVideoFinished += OnRewardedVideoFinished;
    }

    protected virtual void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
        AdManager.onRewardedVideoOpening -= OnRewardedVideoOpening;
        AdManager.onRewardedVideoFinished -= OnRewardedVideoFinished;
        waitingResult = false;
    }

    protected virtual void OnClick()
    {
        waitingResult = true;
        AdManager.ShowRewardedVideo();
    }

    /// <summary>
    /// An opening that failed ends the request; a successful one waits for the finish.
    /// </summary>
    protected virtual void OnRewardedVideoOpening(AdManager.EventSenderType senderType, bool success)
    {
        if (!success)
        {
            SetResult(false);
        }
    }

    protected virtual void OnRewardedVideoFinished(AdManager.EventSenderType senderType, bool success)
    {
        SetResult(success);
    }

    protected virtual void SetResult(bool success)
    {
        if (!waitingResult)
        {
            return;
        }

        waitingResult = false;
        onRewardedVideo.Invoke(this, success);
    }
    #endregion
}
