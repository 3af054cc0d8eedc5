// Stand-in for the Google Analytics Plugin for Unity (v4) GoogleAnalyticsV4 component, plain: every hit is kept as a readable line and printed with "[GA] ".
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>Stand-in extra: every hit sent, oldest first.</summary>
    public static readonly List<string> hits = new List<string>();

    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    public void StartSession()
    {
        Send(string.Format("session start {0} {1} {2}", productName, bundleIdentifier, bundleVersion));
    }

    public void StopSession()
    {
        Send("session stop");
    }

    public void LogScreen(string title)
    {
        Send("screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Send(string.Format("event {0}/{1}/{2}/{3}", eventCategory, eventAction, eventLabel, value));
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Send(string.Format(CultureInfo.InvariantCulture, "transaction {0}/{1}/{2:0.##}/{3:0.##}/{4:0.##}", transID, affiliation, revenue, tax, shipping));
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Send(string.Format(CultureInfo.InvariantCulture, "item {0}/{1}/{2}/{3}/{4:0.##}/{5}", transID, name, sku, category, price, quantity));
    }

    /// <summary>
    /// The hit is only kept in hits and printed to the console, where the real plugin sends it to
    /// Google Analytics.
    /// </summary>
    private void Send(string line)
    {
        hits.Add(line);
        System.Console.Out.WriteLine("[GA] " + line);
    }
}
