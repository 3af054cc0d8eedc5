/*
 * Checks the shared helpers on their own: term lookup and casing, extension methods on game
 * objects, splines, gizmos and GUI labels, time and colour formatting, and layer-mask bit
 * operations. Only the subtitle test opens a scene; the others call static helpers directly and
 * check returned values or the lines, labels and URLs the engine recorded.
 */
using System.Collections.Generic;
using System.Linq;
using FluffyUnderware.Curvy;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelpersTests : GameTest
{
    [Fact]
    public void TheGarageSubtitleFollowsALanguageChange()
    {
        Open("Garage", "Normal");
        Assert.Equal("Select your car", Find<Text>("Subtitle").text);
        // The current language is static, so the finally block puts English back for later tests
        // even if the Spanish check fails.
        try
        {
            LocalizationManager.CurrentLanguage = "Spanish";
            Assert.Equal("Elige tu coche", Find<Text>("Subtitle").text);
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    /// <summary>
    /// A term missing from the sources comes back as its key, here lowercased; the last row fills
    /// {0} in the key with "ten" and then capitalises the first letter to give "Ten km".
    /// </summary>
    [Theory]
    [InlineData("GOLD_COIN", Localize.TermModification.DontModify, "gold coin")]
    [InlineData("GOLD_COIN", Localize.TermModification.ToUpper, "GOLD COIN")]
    [InlineData("SPEED_LIMIT", Localize.TermModification.ToTitle, "Speed Limit")]
    [InlineData("NO_SUCH_TERM", Localize.TermModification.ToLower, "no_such_term")]
    [InlineData("{0} km", Localize.TermModification.ToUpperFirst, "Ten km", "ten")]
    public void TermsAreTranslatedFormattedAndCased(string key, Localize.TermModification modifier, string expected, params object[] args)
    {
        Assert.Equal(expected, LocalizationHelper.GetTermTranslation(key, modifier, args));
    }

    [Fact]
    public void TheHelpersWorkOnTheGamesObjects()
    {
        GameObject prefab = Resources.Load<GameObject>(GameSettings.GetCarResourcePath("Sedan"));
        GameObject clone = Object.Instantiate(prefab);
        // Strips what Instantiate added to the copy's name, leaving the prefab's name.
        clone.GetComponent<Car>().RemoveCloneInName();
        Assert.Equal("Sedan", clone.name);
        Assert.True(prefab.IsPrefab() && !clone.IsPrefab());
        // An object with nothing to measure yields zero-size bounds at the origin.
        Assert.Equal(new Bounds(Vector3.zero, Vector3.zero), new GameObject("Empty").ComputeBounds());
        Assert.True(clone.InMask("Vehicle") && clone.NotInMask(LayerMask.GetMask("Building")));

        Assert.Equal(new List<string> { "1", "a b" }, CommonHelper.XMLDeserialize<List<string>>(CommonHelper.XMLSerialize(new List<string> { "1", "a b" })));
        CommonHelper.SendEmail("me@example.com", "Hi there", "a&b");
        // The subject and body are percent-encoded, so the space becomes %20 and the ampersand
        // %26, which keeps it from starting a new query field.
        Assert.Equal("mailto:me@example.com?subject=Hi%20there&body=a%26b", Application.openedUrls[Application.openedUrls.Count - 1]);

        CurvySpline spline = new GameObject("Track").AddComponent<CurvySpline>();
        // Three control points form an L: ten units along z, then ten along x.
        foreach (Vector3 point in new[] { Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 10) })
        {
            GameObject cp = new GameObject("CP");
            cp.transform.SetParent(spline.transform, false);
            cp.transform.position = point;
            cp.AddComponent<CurvySplineSegment>();
        }
        Assert.Contains(spline.RandomControlPoint(), spline.ControlPoints);
        Assert.Equal(new[] { 90f, 180f, 0f }, new[] { spline.AngleTo(spline.ControlPoints[1], 0f, 1), spline.AngleTo(spline.ControlPoints[0], 0f, -1), spline.AngleTo(spline.ControlPoints[0], 0f, 1) });

        Gizmos.lines.Clear();
        // With 3 and 1 as the last arguments the shaft ends at (0,0,3), and four head lines run
        // back from the tip to z = 2, each offset 0.5 along x or y.
        GizmosHelper.DrawArrow(Vector3.zero, Vector3.forward, 3, 1);
        Assert.Equal(new Vector3(0, 0, 3), Gizmos.lines[0].to);
        Assert.Equal(new[] { new Vector3(-0.5f, 0, 2), new Vector3(0.5f, 0, 2), new Vector3(0, 0.5f, 2), new Vector3(0, -0.5f, 2) },
            Gizmos.lines.Skip(1).Where(l => l.from == new Vector3(0, 0, 3)).Select(l => l.to));
        GUI.drawn.Clear();
        GUIHelper.Label("fps", Color.green);
        // Passing a colour affects only that label; the default style stays red.
        Assert.True(GUIHelper.GetLabelDefaultStyle().normal.textColor == Color.red && GUI.drawn[0].style.normal.textColor == Color.green);
    }

    /// <summary>
    /// A null column leaves that format unchecked for the row. 125.25 s is 2 min 5.25 s, giving
    /// 00:02:05.250; -1 gives dashes in all three formats, and float.MaxValue gives dashes in the
    /// minutes format.
    /// </summary>
    [Theory]
    [InlineData(-1f, "--:--:--.---", "--:--.---", "---.---")]
    [InlineData(125.25f, "00:02:05.250", "02:05.250", null)]
    [InlineData(9.5f, null, null, "9.500")]
    [InlineData(float.MaxValue, null, "--:--.---", null)]
    public void TimesAreFormattedInHoursMinutesAndSeconds(float seconds, string hours, string minutes, string secs)
    {
        Assert.Equal(hours ?? "", hours == null ? "" : CommonHelper.GetFormattedTimeInHours(seconds));
        Assert.Equal(minutes ?? "", minutes == null ? "" : CommonHelper.GetFormattedTimeInMinutes(seconds));
        Assert.Equal(secs ?? "", secs == null ? "" : CommonHelper.GetFormattedTimeInSeconds(seconds));
    }

    [Theory]
    [InlineData("FFA500", 255, 165, 0)]
    public void HexColoursRoundTrip(string hex, byte r, byte g, byte b)
    {
        Color color = ColorHelper.HexToColor(hex);
        Assert.Equal(new Color32(r, g, b, 255), (Color32)color);
        // ColorToHex returns six uppercase digits with no alpha, so the round trip gives back the
        // uppercased input.
        Assert.Equal(hex.ToUpper(), ColorHelper.ColorToHex(color));
    }

    [Fact]
    public void LayerMaskBitsSetAndUnsetWithEverythingAsAContainer()
    {
        LayerMask vehicle = LayerMask.GetMask("Vehicle"), building = LayerMask.GetMask("Building");
        LayerMask mask = vehicle;
        CommonHelper.BitwiseSet(building, ref mask);
        Assert.Equal(vehicle | building, mask.value);
        CommonHelper.BitwiseUnset(vehicle, ref mask);
        Assert.True(CommonHelper.BitwiseIsUnset(vehicle, mask) && CommonHelper.BitwiseIsSet(building, mask));
        // -1 has every bit set: setting a layer leaves it at -1, and unsetting one clears only
        // that bit, leaving ~vehicle.
        LayerMask everything = -1;
        CommonHelper.BitwiseSet(vehicle, ref everything);
        Assert.True(everything.value == -1 && CommonHelper.BitwiseIsSet(building, everything));
        CommonHelper.BitwiseUnset(vehicle, ref everything);
        Assert.Equal(~vehicle.value, everything.value);
    }
}
