/*
 * Supplies shared IMGUI styles and helpers for labels, world-anchored tooltips and fixed-size
 * buttons. The first call to each getter copies the style from the current GUI.skin, so GUI.skin
 * must be available at that point, as it is inside OnGUI. The style is then cached in a static
 * field, and later calls return the same object. Colored variants copy the cached style instead of
 * changing it, so the shared default keeps its color.
 */
using UnityEngine;

/// <summary>
/// Contains common logic such as GUI styles and controls
/// </summary>
public class GUIHelper
{
    private static GUIStyle _tooltipStyle;

    private static GUIStyle _labelStyle;

    private static GUIStyle _buttonStyle;

    public GUIHelper()
    {

    }
    
    public static GUIStyle GetLabelDefaultStyle()
    {
        if (_labelStyle == null)
        {
            _labelStyle = new GUIStyle(GUI.skin.label);
            _labelStyle.fontSize = 14;
            _labelStyle.normal.textColor = Color.red;
            _labelStyle.wordWrap = false;
            _labelStyle.fontStyle = FontStyle.Bold;
        }

        return _labelStyle;
    }

    public static GUIStyle GetButtonDefaultStyle()
    {
        if (_buttonStyle == null)
        {
            _buttonStyle = new GUIStyle(GUI.skin.button);
            _buttonStyle.fontSize = 10;
            _buttonStyle.normal.textColor = Color.white;
            _buttonStyle.wordWrap = false;
            _buttonStyle.fontStyle = FontStyle.Bold;
        }

        return _buttonStyle;
    }

    public static GUIStyle GetTooltipDefaultStyle()
    {
        if (_tooltipStyle == null)
        {
            _tooltipStyle = new GUIStyle(GUI.skin.label);
            _tooltipStyle.fontSize = 10;
            _tooltipStyle.normal.textColor = Color.red;
            _tooltipStyle.wordWrap = false;
            _tooltipStyle.alignment = TextAnchor.UpperCenter;
            _tooltipStyle.fontStyle = FontStyle.Normal;
        }

        return _tooltipStyle;
    }

    public static void Label(string content)
    {
        GUILayout.Label(content, GetLabelDefaultStyle());
    }

    public static void Label(string content, Color color)
    {
        GUIStyle style = new GUIStyle(GetLabelDefaultStyle());
        style.normal.textColor = color;
        GUILayout.Label(content, style);
    }

    public static void Tooltip(Vector3 position, string format, params object[] args)
    {
        position = Camera.main.WorldToScreenPoint(position);
        // The rect is one screen wide and starts half a screen left of the point, so UpperCenter
        // alignment centers the text on it. y is flipped because screen space counts up from the
        // bottom while GUI counts down. e.g. with a 1920 width, a point at x 1000 gives a rect x
        // of 40.
        Rect rect = new Rect(position.x - Screen.width / 2, Screen.height - position.y, Screen.width, Screen.height);
        GUI.Label(rect, string.Format(format, args), GetTooltipDefaultStyle());
    }

    public static void Tooltip(Vector3 position, Color color, string format, params object[] args)
    {
        position = Camera.main.WorldToScreenPoint(position);
        Rect rect = new Rect(position.x - Screen.width / 2, Screen.height - position.y, Screen.width, Screen.height);
        GUIStyle style = new GUIStyle(GetTooltipDefaultStyle());
        style.normal.textColor = color;
        GUI.Label(rect, string.Format(format, args), style);
    }

    public static bool Button(string content)
    {        
        // Returns true only during the event in which the button was clicked; its size is fixed at
        // 150 by 50 pixels.
        return GUILayout.Button(content, GetButtonDefaultStyle(), GUILayout.Width(150), GUILayout.Height(50));
    }
}
