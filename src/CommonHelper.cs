using FluffyUnderware.DevTools.Extensions;

using System;
using System.Collections;
using System.IO;
using System.Linq.Expressions;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// Contains common logic
/// </summary>
public static class CommonHelper
{
    public static string XMLSerialize<T>(T data)
    {        
        XmlSerializer sr = new XmlSerializer(typeof(T));
        TextWriter w = new Utf8StringWriter();        
        sr.Serialize(w, data);
        return w.ToString();
    }

    public static T XMLDeserialize<T>(string data)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        TextReader stringReader = new StringReader(data);
        return (T)serializer.Deserialize(stringReader);
    }

    public static string JSONSerialize<T>(T data)
    {
        return JsonUtility.ToJson(data);
    }

    public static T JSONDeserialize<T>(string data)
    {
        return JsonUtility.FromJson<T>(data);
    }

    /// <summary>
    /// Returns the string of the given property expression
    /// </summary>
    /// <typeparam name="T">Property type and values type</typeparam>
    /// <param name="property">Property expression</param>
    /// <returns>The expression parameter name</returns>
    public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
    {
        return ((MemberExpression)propertyExpression.Body).Member.Name;
    }

    /// <summary>
    /// Return string format timer from negative seconds input
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string GetFormattedTimeInHours(float seconds)
    {
        if (seconds < 0f)
        {
            return "--:--:--.---";
        }
        else
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}",
                t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
        }
    }

    public static string GetFormattedTimeInMinutes(float seconds)
    {
        if (seconds < 0f || seconds == float.MaxValue)
        {
            return "--:--.---";
        }
        else
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D2}:{1:D2}.{2:D3}",
                t.Minutes, t.Seconds, t.Milliseconds);
        }
    }

    public static string GetFormattedTimeInSeconds(float seconds)
    {
        if (seconds < 0f)
        {
            return "---.---";
        }
        else
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return string.Format("{0}.{1:D3}",
                (int)t.TotalSeconds, t.Milliseconds);
        }
    }

    public static bool BitwiseIsSet(LayerMask bit, LayerMask container)
    {
        if(container == -1)
        {
            return true;
        }

        return (container & bit) != 0;
    }

    public static bool BitwiseIsUnset(LayerMask bit, LayerMask container)
    {
        return !BitwiseIsSet(bit, container);
    }

    public static void BitwiseSet(LayerMask bit, ref LayerMask container)
    {
        if (container == -1)
        {
            return;
        }

        if (BitwiseIsUnset(bit, container))
        {
            container |= bit;
        }
    }

    public static void BitwiseUnset(LayerMask bit, ref LayerMask container)
    {
        if (BitwiseIsSet(bit, container))
        {
            container &= ~bit;
        }
    }

    public static bool Blink(Behaviour control, float blinkInterval, float intervalFactor, ref float blinkTime)
    {
        bool result = false;
        if (blinkTime == 0)
        {
            blinkTime = Time.time + blinkInterval * intervalFactor;
        }

        if (Time.time > blinkTime)
        {            
            blinkTime = Time.time + blinkInterval * intervalFactor;
            result = true;            
        }

        if (result)
        {
            control.enabled = !control.enabled;
            return control.enabled;
        }

        return false;
    }

    /// <summary>
    /// get delta fps from unscaled time normally. Return false if no last time set.
    /// </summary>
    /// <param name="useUnscaledtime"></param>
    /// <param name="updatingRateTime"></param>
    /// <param name="framesCount"></param>
    /// <param name="fpsNextUpdate"></param>
    /// <param name="lastTime"></param>
    /// <returns></returns>
    public static bool Fps(bool useUnscaledtime, float updatingRateTime, ref int framesCount, ref float fpsNextUpdate, ref float lastTime, out float fps, out float ms)
    {
        float timeNow = useUnscaledtime ? Time.unscaledTime : Time.time;
        framesCount++;
        if (timeNow >= fpsNextUpdate)
        {            
            fpsNextUpdate = timeNow + updatingRateTime;
            float timeDelta = timeNow - lastTime;
            lastTime = timeNow;

            fps = framesCount / timeDelta;
            //fix fps quantity works like msDelta = timeDelta / framesCount, msDelta in miliseconds            
            ms = timeDelta * 1000 / framesCount;

            framesCount = 0;
            return true;
        }

        fps = 0;
        ms = 0;

        return false;
    }

    /// <summary>
    /// Calls a function after a specified time has been elapsed. This function is to follow Javascript setTimeout style
    /// </summary>
    /// <param name="function">A function to call</param>
    /// <param name="time">Time in seconds before function is called</param>
    /// <returns></returns>
    public static IEnumerator SetTimeout(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Send Email using mailto protocol built-in system client email.
    /// </summary>
    /// <param name="email"></param>
    /// <param name="subject"></param>
    /// <param name="body"></param>
    public static void SendEmail(string email, string subject, string body)
    {
        subject = EscapeURL(subject);
        body = EscapeURL(body);

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// 
    /// http://forum.unity3d.com/threads/c-url-format-does-not-share-well-with-javascript.105926/
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string EscapeURL(string url)
    {
        return UnityEngine.WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    ///  taken from: http://answers.unity3d.com/answers/1281612/view.html
    /// </summary>
    public static void Quit()
    {

// Application.Quit() does not work in the editor so
// UnityEditor.EditorApplication.isPlaying need to be set as false to end the game

#if UNITY_EDITOR
        UnityEditor.EditorApplication.isPlaying = false;
#else
        // on Android:
        if (Application.platform == RuntimePlatform.Android) // RuntimePlatform.Android
        {
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
        else
#endif
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Converts an image texture into a sprite that could be bind into Image UI.
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Sprite Texture2DToSprite(Texture2D t)
    {
        return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
    }
}
