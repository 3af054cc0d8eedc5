/*
 * Keeps game settings and statistics in player prefs behind static accessor methods on a shared
 * instance. Each accessor reads when called without an argument and writes when given one, passing
 * PlayerPrefsHelper a nullable field of the instance by reference and a key, usually built with
 * FormatKey. The rate-us prompt instead keeps a raw counter in prefs with no cached field.
 * UpdateToLastVersion compares the stored version with the running application's, deletes stored
 * data for versions it does not list, and then records the current one.
 */
using UnityEngine;

public class PlayerPrefsObject : PlayerPrefsObjectBase<PlayerPrefsObject>
{
    protected string _version = null;
    protected float? _volume = null;
    protected int? _sessions = null;

    protected bool? _showRateUs = null;

    protected bool? _enableFog;
    protected bool? _enableShadows;
    protected bool? _enableMipmaps;
    protected bool? _enableFX;

    // game
    protected float? _elapsedTime;
    protected float? _totalDistance;

    protected float? _chaseElapsedTime;
    protected float? _distanceInChase;
    protected int? _chaseCount;
    protected int? _numberOfEscapes;
    protected float? _fastestEscape;
    protected float? _longerChaseTime;

    protected int? _steeringMode;
    protected int? _unit;

    protected string _selectedCar = null;
    protected string _selectedCivilCar = null;
    protected string _selectedPoliceCar = null;

    protected int? _policeModeLevel;
    protected int? _credits;

    #region Main
    public static string version(string value = null)
    {
        // The result is trimmed and lower-cased, and like volume this uses a literal key rather
        // than FormatKey.
        return PlayerPrefsHelper.GetSetStringProperty(ref instance._version, "version", value).Trim().ToLower();
    }

    public static float volume(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._volume, "volume", value, 1f);
    }

    #endregion

    #region Session
    public static int sessions(int? value = null)
    {
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._sessions, FormatKey("sessions"), value);
    }

    /// <summary>
    /// Counts calls in the showRateUsCnt pref and returns true once per cycle: with frequency 10
    /// and a stored 0, the tenth call stores 10 and returns true, and the eleventh exceeds 10 and
    /// wraps to 1. Passing isDone writes -1 or 1 and returns false without counting.
    /// </summary>
    public static bool showRateUs(int frequency = 10, bool? isDone = null)
    {
        if(isDone != null)
        {
            if(isDone.Value)
            {
                PlayerPrefsHelper.SetInt(FormatKey("showRateUsCnt"), -1);                
            }
            else
            {
                PlayerPrefsHelper.SetInt(FormatKey("showRateUsCnt"), 1);
            }

            return false;
        }

        int currentCount = PlayerPrefsHelper.GetInt(FormatKey("showRateUsCnt"), 0);

        // A negative count is the marker written when isDone is true, so the prompt stays off from
        // then on.
        if(currentCount < 0)
        {
            return false;
        }

        currentCount++;

        if(currentCount > frequency)
        {
            currentCount = 1;
        }

        PlayerPrefsHelper.SetInt(FormatKey("showRateUsCnt"), currentCount);        

        return currentCount == frequency;
    }

    public static bool rateUsDone(bool? value = null)
    {
        if(value != null)
        {
            // The frequency of 0 is never used, because the isDone branch returns before counting.
            showRateUs(0, value.Value);
        }

        int currentValue = PlayerPrefsHelper.GetInt(FormatKey("showRateUsCnt"), 0);
        return currentValue < 0;        
    }

    #endregion

    public static bool IsLastVersion()
    {
        // Compares the raw stored string, without the Trim and ToLower that version() applies.
        return Application.version == PlayerPrefsHelper.GetString("version");
    }

    #region Graphics
    public static bool enableFog(bool? value = null)
    {
        return PlayerPrefsHelper.GetSetBoolProperty(ref instance._enableFog, FormatKey("enableFog"), value, true);
    }

    public static bool enableShadows(bool? value = null)
    {
        return PlayerPrefsHelper.GetSetBoolProperty(ref instance._enableShadows, FormatKey("enableShadows"), value, true);
    }

    public static bool enableMipmaps(bool? value = null)
    {
        return PlayerPrefsHelper.GetSetBoolProperty(ref instance._enableMipmaps, FormatKey("enableMipmaps"), value, true);
    }

    public static bool enableFX(bool? value = null)
    {
        return PlayerPrefsHelper.GetSetBoolProperty(ref instance._enableFX, FormatKey("enableFX"), value, true);
    }
    #endregion

    protected override string GetFormattedPrefix()
    {
        return string.Empty;
    }

    public static void UpdateToLastVersion()
    {
        if(IsLastVersion())
        {
            return;
        }
        
        string savedVersion = version();

        // Saved versions listed here keep their data; any other saved version, including an empty
        // one, has all prefs deleted when it differs from Application.version. Either way the
        // current version is stored next, so later calls return early.
        switch(savedVersion)
        {                                   
            case "1.2.2":
            case "1.2.1":
            case "1.2":
                break;

            default:
                if(savedVersion.IsNullOrEmpty() || savedVersion != Application.version)
                {
                    PlayerPrefsObject.DeleteAll();
                }
                break;
        }

        version(Application.version);
    }

    #region Game properties
    public static float elapsedTime(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._elapsedTime, FormatKey("elapsedTime"), value);
    }

    public static float totalDistance(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._totalDistance, FormatKey("totalDistance"), value);
    }

    public static float chaseElapsedTime(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._chaseElapsedTime, FormatKey("chaseElapsedTime"), value);
    }

    public static float distanceInChase(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._distanceInChase, FormatKey("distanceInChase"), value);
    }

    public static int chaseCount(int? value = null)
    {
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._chaseCount, FormatKey("chaseCount"), value);
    }

    public static int numberOfEscapes(int? value = null)
    {
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._numberOfEscapes, FormatKey("numberOfEscapes"), value);
    }

    public static float fastestEscape(float? value = null)
    {
        // float.MaxValue is passed as the fallback used when nothing is stored.
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._fastestEscape, FormatKey("fastestEscape"), value, float.MaxValue);
    }

    public static float longerChaseTime(float? value = null)
    {
        return PlayerPrefsHelper.GetSetFloatProperty(ref instance._longerChaseTime, FormatKey("longerChaseTime"), value);
    }

    public static VehicleETCInput.SteeringMode steeringMode(VehicleETCInput.SteeringMode? value = null)
    {
        int? intValue = null;

        if(value != null)
        {
            // Both the written value and the read result are clamped to 0..1, so only enum values
            // 0 and 1 come back.
            intValue = Mathf.Clamp((int)value.Value, 0, 1);
        }

        return (VehicleETCInput.SteeringMode) Mathf.Clamp(PlayerPrefsHelper.GetSetIntProperty(ref instance._steeringMode, FormatKey("steeringMode"), intValue), 0, 1);        
    }

    public static int unit(int? value = null)
    {
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._unit, FormatKey("unit"), value);
    }

    public static string selectedCar(string value = null)
    {
        return PlayerPrefsHelper.GetSetStringProperty(ref instance._selectedCar, FormatKey("selectedCar"), value);
    }

    public static string selectedCivilCar(string value = null)
    {
        return PlayerPrefsHelper.GetSetStringProperty(ref instance._selectedCivilCar, FormatKey("selectedCivilCar"), value);
    }

    public static string selectedPoliceCar(string value = null)
    {
        return PlayerPrefsHelper.GetSetStringProperty(ref instance._selectedPoliceCar, FormatKey("selectedPoliceCar"), value);
    }

    public static int policeModeLevel(int? value = null)
    {
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._policeModeLevel, FormatKey("policeModeLevel"), value);
    }

    public static int credits(int? value = null)
    {
        if(value != null)
        {
            // Negative credits are stored as 0; GameSettings.startingCredits is the fallback for
            // an unset key.
            value = Mathf.Clamp(value.Value, 0, int.MaxValue);
        }
        
        return PlayerPrefsHelper.GetSetIntProperty(ref instance._credits, FormatKey("credits"), value, GameSettings.startingCredits);
    }
    #endregion
}
