// Stand-in for Easy Touch Controls' ETCInput: the on-screen controls' static axis and button state,
// set by whoever plays the touches (SetAxis/SetButton) and read by the game; a button's Down/Up
// edge is seen during the frame after the change.
using System.Collections.Generic;
using UnityEngine;

public class ETCInput : MonoBehaviour
{
    protected class ButtonState
    {
        public bool pressed;
        public int downFrame = -2;
        public int upFrame = -2;
    }

    protected static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    protected static readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();

    /// <summary>The frame whose changes are seen as edges now: the previous one.</summary>
    protected static int edgeFrame
    {
        get { return Time.frameCount - 1; }
    }

    /// <summary>0 for an axis never set.</summary>
    public static float GetAxis(string axisName)
    {
        float value;
        axes.TryGetValue(axisName, out value);
        return value;
    }

    public static void SetAxis(string axisName, float value)
    {
        axes[axisName] = value;
    }

    public static bool GetButton(string buttonName)
    {
        return Button(buttonName).pressed;
    }

    public static bool GetButtonDown(string buttonName)
    {
        return Button(buttonName).downFrame == edgeFrame;
    }

    public static bool GetButtonUp(string buttonName)
    {
        return Button(buttonName).upFrame == edgeFrame;
    }

    public static void SetButton(string buttonName, bool pressed)
    {
        var button = Button(buttonName);
        if (button.pressed == pressed) return;

        button.pressed = pressed;
        if (pressed)
            button.downFrame = Time.frameCount;
        else
            button.upFrame = Time.frameCount;
    }

    protected static ButtonState Button(string buttonName)
    {
        ButtonState button;
        if (!buttons.TryGetValue(buttonName, out button))
        {
            button = new ButtonState();
            buttons[buttonName] = button;
        }
        return button;
    }
}
