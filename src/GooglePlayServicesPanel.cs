/*
 * Shows the Google Play services sign-in state and the actions available in each state. OnEnable
 * subscribes to GPSManager's success, failure and sign-out events, and if a session already exists
 * it re-raises the success event so the panel catches up. Each handler resets or fills the user
 * panel and switches the visible buttons through ChangePanelState. Start can begin a sign-in
 * attempt after one frame and a configurable delay.
 */
#region Using Statements
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
#endregion

public class GooglePlayServicesPanel : MonoBehaviour
{
    #region Enums
    public enum PanelState
    {
        NotAuthenticated, Authenticated
    }
    #endregion

    #region Fields
    /// <summary>
    /// trySignInNumber and trySignInDelay are used only when this is true.
    /// </summary>
    public bool trySignInAtStart;
    public int trySignInNumber = 1;
    public float trySignInDelay = 1f;

    public Button signInButton; 
    public Button achievementsButton; 
    public Button leaderboardsButton; 
    public Button signOutButton;

    public RectTransform userPanel;
    public Image userImage; 
    public Text userNameText;
    public Sprite noUserImage;

    protected int lastNumOfInvitations;
    protected int numOfInvitations;

    public bool showingWaitingRoom { get; protected set; }
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        ResetUserPanel();
        ChangePanelState(PanelState.NotAuthenticated);
    }

    protected virtual void OnEnable()
    {
        GPSManager.onAuthenticationSuccess += OnAuthenticationSuccess;
        GPSManager.onAuthenticationFailed += OnAuthenticationFailed;
        GPSManager.onSignedOut += OnSignedOut;

        // The handlers are attached first, so the re-raised success event reaches this panel.
        if (GPSManager.isAuthenticated)
        {
            GPSManager.TriggerAuthenticationSuccessEvent();
        }
    }

    protected virtual void OnDisable()
    {
        GPSManager.onAuthenticationSuccess -= OnAuthenticationSuccess;
        GPSManager.onAuthenticationFailed -= OnAuthenticationFailed;
        GPSManager.onSignedOut -= OnSignedOut;
    }

    protected virtual void Start()
    {
        StartCoroutine(TrySignIn());
    }

    protected virtual IEnumerator TrySignIn()
    {
        // Waits one frame, then trySignInDelay seconds, before asking GPSManager to sign in with
        // trySignInNumber.
        yield return null;

        if (trySignInAtStart)
        {
            yield return new WaitForSeconds(trySignInDelay);

            GPSManager.TrySignIn(trySignInNumber);
        }
    }

    protected virtual void ChangePanelState(PanelState state)
    {
        // The two states show opposite sets of buttons; when not authenticated, sign-in is the
        // only button left visible.
        switch (state)
        {
            case PanelState.NotAuthenticated:
                userPanel.gameObject.SetActive(false);
                achievementsButton.gameObject.SetActive(false);
                leaderboardsButton.gameObject.SetActive(false);
                signOutButton.gameObject.SetActive(false);
                signInButton.gameObject.SetActive(true);
                break;

            case PanelState.Authenticated:
                userPanel.gameObject.SetActive(true);
                achievementsButton.gameObject.SetActive(true);
                leaderboardsButton.gameObject.SetActive(true);
                signOutButton.gameObject.SetActive(true);
                signInButton.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Only sends the request; the panel changes when GPSManager raises its events.
    /// </summary>
    public virtual void SignIn()
    {
        GPSManager.SignIn();
        GAManager.LogEvent("GPS Panel", "SignIn Request", string.Empty, 0);
    }

    public virtual void SignOut()
    {
        GPSManager.SignOut();
        GAManager.LogEvent("GPS Panel", "SignOut Request", string.Empty, 0);
    }

    protected virtual void OnAuthenticationSuccess(GPSManager.EventSenderType type, string id, float value)
    {
        FillUserPanel();
        ChangePanelState(PanelState.Authenticated);
        GAManager.LogEvent("GPS Panel", "Authentication Succeed", string.Format("({0}) {1}", GPSManager.userId, GPSManager.userName), 0);
    }

    protected virtual void OnAuthenticationFailed(GPSManager.EventSenderType type, string id, float value)
    {
        ResetUserPanel();
        ChangePanelState(PanelState.NotAuthenticated);
        GAManager.LogEvent("GPS Panel", "OnAuthentication Failed", string.Empty, 0);
    }

    protected virtual void OnSignedOut(GPSManager.EventSenderType type, string id, float value)
    {
        ResetUserPanel();
        ChangePanelState(PanelState.NotAuthenticated);
    }

    protected virtual void ResetUserPanel()
    {
        // The guest name and the placeholder image are shown whenever no user is signed in.
        userNameText.text = LocalizationHelper.GetTermTranslation("GUEST", Localize.TermModification.ToUpperFirst);
        userImage.sprite = noUserImage;
    }

    protected virtual void FillUserPanel()
    {
        userNameText.text = GPSManager.userName;
        // The avatar loads in a coroutine run on this panel, so Unity stops it if the panel's
        // object is deactivated.
        StartCoroutine(GPSManager.LoadUserAvatar(userImage));
    }

    public virtual void ShowAchievements()
    {
        GPSManager.ShowAchievementsUI();
        GAManager.LogEvent("GPS Panel", "Show Achievements", string.Empty, 0);
    }

    public virtual void ShowLeaderboards()
    {
        GPSManager.ShowLeaderboardsUI();
        GAManager.LogEvent("GPS Panel", "Show Leaderboards", string.Empty, 0);
    }
    #endregion
}
