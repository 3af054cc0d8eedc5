/*
 * Shows a scrolling in-game log and an FPS readout in debug builds. OnEnable hooks
 * Application.logMessageReceived, and each message is coloured by its log type, recorded through
 * Debugger and appended to consoleText as a rich-text line. Update grows the text's height to fit
 * its content and refreshes the FPS label whenever CommonHelper.Fps reports a new reading.
 * ShowHide collapses the panel to the button's height or restores the size saved in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ConsoleUI : Graphic
{
    public int maxLines = 100;

    public Color32 errorColor = Color.red;

    public Color32 warningColor = Color.yellow;

    public Color32 logColor = Color.white;

    public Text consoleText;

    public bool useUnscaledtime = true;
    public float updatingRateTime = 0.5f;
    public float fpsThreshold = 23; // if pass the threshould color text to green
    public Color overThresholdColor = Color.green;
    public Color underThresholdColor = Color.red;
    [Header("FPS")]
    public Text fpsText;

    [Header("Behaviour")]
    public Button showHideButton;

    protected ScrollRect scrollRect;
    protected Vector2 defaultSizeDelta;

    protected float fpsNextUpdate;
    protected int framesCount;
    protected float lastTime;
    protected float fps;
    protected float ms;

    #region Base

    protected override void Awake()
    {
        base.Awake();

        // Destroy takes effect later in the frame, so the rest of Awake still runs in other builds
        // too.
        if(!Debug.isDebugBuild)
        {
            Destroy(this.gameObject);
        }

        scrollRect = GetComponent<ScrollRect>();
        consoleText.text = string.Empty;

        defaultSizeDelta = this.rectTransform.sizeDelta;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        Application.logMessageReceived += OnLogMessageReceived;

        // Each call moves its object to the end of the sibling list, so this order leaves the
        // button drawn above the FPS text, and that above the scroll view.
        scrollRect.transform.SetAsLastSibling();
        fpsText.transform.SetAsLastSibling();
        showHideButton.transform.SetAsLastSibling();

        fpsText.text = "FPS: -- (-- ms)";
        fpsText.color = overThresholdColor;

        // The first FPS reading waits about a second from now; until then the placeholder is shown.
        framesCount = 0;
        lastTime = useUnscaledtime ? Time.unscaledTime : Time.time;
        fpsNextUpdate = lastTime + 1;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unhooking here stops a disabled console from receiving log callbacks.
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    #endregion

    protected void Update()
    {
        Vector2 sizeDelta = consoleText.rectTransform.sizeDelta;
        // Height is the preferred text height plus one font size and four line spacings; when it
        // changes, the scrollbar value is reset to 0.
        float height = consoleText.preferredHeight + consoleText.fontSize + (consoleText.lineSpacing * 4);

        if(sizeDelta.y != height)
        {
            sizeDelta.y = height;
            consoleText.rectTransform.sizeDelta = sizeDelta;
            scrollRect.verticalScrollbar.value = 0;
        }

        if(CommonHelper.Fps(useUnscaledtime, updatingRateTime, ref framesCount, ref fpsNextUpdate, ref lastTime, out fps, out ms))
        {
            // Strictly greater: at exactly fpsThreshold, e.g. 23 fps with the default, the label
            // takes underThresholdColor.
            if(fps > fpsThreshold)
            {
                fpsText.color = overThresholdColor;
            }
            else
            {
                fpsText.color = underThresholdColor;
            }

            fpsText.text = string.Format("FPS: {0:0} ({1:0} ms)", fps, ms);
        }
    }

    protected void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        string logColor;

        switch(type)
        {            
            case LogType.Error:
                logColor = ColorHelper.ColorToHex(errorColor);
                break;

            // Assert and Exception share the fixed orange; any other unlisted type falls back to
            // logColor.
            case LogType.Assert:
                logColor = ColorHelper.ColorToHex(ColorHelper.orange);
                break;

            case LogType.Warning:
                logColor = ColorHelper.ColorToHex(warningColor);
                break;

            case LogType.Log:
                logColor = ColorHelper.ColorToHex(this.logColor);
                break;

            case LogType.Exception:
                logColor = ColorHelper.ColorToHex(ColorHelper.orange);
                break;

            default:
                logColor = ColorHelper.ColorToHex(this.logColor);
                break;
        }

        Debugger.AddLog(condition, stackTrace, type, logColor);

        // Once past maxLines, the text drops everything up to the newline that starts the next
        // entry, so it stays in step with the Debugger list even when a condition spans lines.
        if(Debugger.PopFirstLog(maxLines))
        {
            // IndexOf finds the newline before the second entry and +1 cuts just past it, keeping
            // that entry's leading space; if the marker is absent, -1 plus 1 makes Substring keep
            // the whole text.
            consoleText.text = consoleText.text.Substring(consoleText.text.IndexOf("\n <color=#") + 1);
        }

        // The newline prefix is left out while only one entry is recorded, so the text never
        // starts with an empty line.
        consoleText.text += string.Format("{0} <color=#{1}>/> {2}</color>", Debugger.CountLog() > 1 ? "\n" : string.Empty, logColor, condition);
        scrollRect.verticalScrollbar.value = 0;
    }

    public virtual void ShowHide()
    {
        // The ScrollRect's enabled flag serves as the shown or hidden state, and every element
        // below is switched to match it.
        scrollRect.enabled = !scrollRect.enabled;

        if(scrollRect.enabled)
        {
            rectTransform.sizeDelta = defaultSizeDelta;
        }
        else
        {
            Vector2 size = rectTransform.sizeDelta;
            size.y = showHideButton.transform.rectTransform().sizeDelta.y;
            rectTransform.sizeDelta = size;
        }

        scrollRect.content.gameObject.SetActive(scrollRect.enabled);
        scrollRect.verticalScrollbar.enabled = scrollRect.enabled;
        scrollRect.horizontalScrollbar.enabled = scrollRect.enabled;
        scrollRect.GetComponent<Image>().enabled = scrollRect.enabled;

        fpsText.enabled = scrollRect.enabled;
    }
}
