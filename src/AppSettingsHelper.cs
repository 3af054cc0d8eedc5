/*
 * Toggles scene-wide rendering options: fog through the single global render flag, and shadows by
 * setting every Light found at call time to the given type or to none.
 */
using UnityEngine;

/// <summary>
/// Contains common logic such as app settings
/// </summary>
public static class AppSettingsHelper
{    
    public static bool GetFog()
    {
        return RenderSettings.fog;
    }
    
    public static void SetFog(bool value)
    {
        RenderSettings.fog = value;
    }

    public static void SetShadows(bool value, LightShadows lightShadows = LightShadows.Hard)
    {
        Light[] lights = GameObject.FindObjectsOfType<Light>();
               
        foreach (var light in lights)
        {
            light.shadows = value ? lightShadows : LightShadows.None;
        }
    }
}
