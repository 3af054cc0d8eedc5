// Stand-in for Easy Touch Controls' ETCInput: the on-screen controls' static axis state, set by
// whoever plays the touches (SetAxis) and read by the game; no button is ever pressed.
using System.Collections.Generic;
using UnityEngine;

public class ETCInput : MonoBehaviour
{
    protected static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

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
        return false;
    }

    public static bool GetButtonDown(string buttonName)
    {
        return false;
    }

    public static bool GetButtonUp(string buttonName)
    {
        return false;
    }
}
