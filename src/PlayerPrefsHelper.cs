using System;
using UnityEngine;

/// <summary>
/// Typed access to PlayerPrefs. The GetSet*Property methods read when value is null and write when
/// it is given, memoizing the result in the caller's field; bools are stored as ints 0/1 and
/// objects as JSON strings.
/// </summary>
public static class PlayerPrefsHelper
{
    #region Properties
    public static int GetSetIntProperty(ref int? cache, string key, int? value, int defaultValue = 0)
    {
        if (value != null)
        {
            cache = value;
            PlayerPrefs.SetInt(key, value.Value);
        }
        else if (cache == null)
        {
            cache = PlayerPrefs.GetInt(key, defaultValue);
        }

        return cache.Value;
    }

    public static float GetSetFloatProperty(ref float? cache, string key, float? value, float defaultValue = 0f)
    {
        if (value != null)
        {
            cache = value;
            PlayerPrefs.SetFloat(key, value.Value);
        }
        else if (cache == null)
        {
            cache = PlayerPrefs.GetFloat(key, defaultValue);
        }

        return cache.Value;
    }

    public static bool GetSetBoolProperty(ref bool? cache, string key, bool? value, bool defaultValue)
    {
        if (value != null)
        {
            cache = value;
            SetBool(key, value.Value);
        }
        else if (cache == null)
        {
            cache = GetBool(key, defaultValue);
        }

        return cache.Value;
    }

    /// <summary>
    /// Never returns null: a missing key reads as "".
    /// </summary>
    public static string GetSetStringProperty(ref string cache, string key, string value)
    {
        if (value != null)
        {
            cache = value;
            PlayerPrefs.SetString(key, value);
        }
        else if (cache == null)
        {
            cache = PlayerPrefs.GetString(key, string.Empty);
        }

        return cache;
    }
    #endregion

    #region Values
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// "" when the key is missing.
    /// </summary>
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Reads a JSON object (JsonUtility, so protected nested [Serializable] types work too); a
    /// missing, empty or unreadable value gives defaultValue.
    /// </summary>
    public static T GetObject<T>(string key, T defaultValue)
    {
        string json = GetString(key);

        if (json.IsNullOrEmpty())
        {
            return defaultValue;
        }

        try
        {
            T value = CommonHelper.JSONDeserialize<T>(json);
            return value == null ? defaultValue : value;
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public static void SetObject<T>(string key, T value)
    {
        PlayerPrefs.SetString(key, CommonHelper.JSONSerialize(value));
    }

    /// <summary>
    /// Wipes every key and saves at once.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
    #endregion
}
