using UnityEngine;

/// <summary>
/// Unit conversions, unit labels and small vector tests.
/// </summary>
public static class MathHelper
{
    #region Enums
    /// <summary>
    /// The unit the player picked for speeds and distances; stored as its int value.
    /// </summary>
    public enum Unit
    {
        KmPerH = 0,
        MPH = 1
    }
    #endregion

    #region Constants
    /// <summary>Metres in a kilometre.</summary>
    public const float km2m = 1000f;
    /// <summary>Kilometres in a metre.</summary>
    public const float m2Km = 0.001f;
    /// <summary>m/s to km/h: 25 m/s is 90 km/h.</summary>
    public const float ms2kmh = 3.6f;
    /// <summary>km/h to mph.</summary>
    public const float kmh2mph = 0.621371f;
    /// <summary>Kilometres to miles.</summary>
    public const float km2mi = 0.621371f;

    public const string abbreviation_Kmh = "km/h";
    public const string abbreviation_MPH = "mph";
    public const string abbreviation_Km = "km";
    public const string abbreviation_mi = "mi";
    #endregion

    private static bool seeded = false;

    #region Methods
    /// <summary>
    /// Seeds UnityEngine.Random from the clock; only the first call of a launch does anything.
    /// </summary>
    public static void SeedRandom()
    {
        if (seeded)
        {
            return;
        }

        seeded = true;
        Random.InitState(System.Environment.TickCount);
    }

    /// <summary>
    /// True when b is within radius of a, the edge included.
    /// </summary>
    public static bool IsInRadius(Vector3 a, Vector3 b, float radius)
    {
        return (a - b).sqrMagnitude <= radius * radius;
    }

    public static bool IsZero(Vector3 v)
    {
        return v == Vector3.zero;
    }

    /// <summary>
    /// The same point on the ground plane (y = 0).
    /// </summary>
    public static Vector3 YZero(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }
    #endregion
}
