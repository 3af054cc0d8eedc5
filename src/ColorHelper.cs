using UnityEngine;

/// <summary>
/// Contains common logic such as colors
/// </summary>
public static class ColorHelper
{
    public static Color SetAlpha(Color c, float a)
    {
        return new Color(c.r, c.g, c.b, a);
    }

    /// <summary>
    /// Converts a supplied Color32 struct into a string containing 6 characters being the hexadecimal values of the color's red, green and blue components, respectively.
    /// </summary>
    /// <param name="color">Color32 to convert</param>    
    public static string ColorToHex(Color32 color)
    {
        // Alpha is dropped, so a round trip through HexToColor always comes back opaque.
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }
    
    /// <summary>
    /// Converts a supplied string of hexadecimal characters into a Color32 struct with the respective component values supplied.
    /// </summary>
    /// <param name="hex">The hex to convert e.g. "FF9A58"</param>    
    public static Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        // Color32 is converted to Color here, which divides each channel by 255.
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Each property returns a new opaque value on every read. The channel values are given in
    /// 0–255 bytes.
    /// </summary>
    public static Color orange { get { return new Color32(255, 165, 0, 255); } }
    public static Color darkorange { get { return new Color32(255, 140, 0, 255); } }
    public static Color purple { get { return new Color32(128, 0, 128, 255); } }
    public static Color violet { get { return new Color32(238, 130, 238, 255); } }
    public static Color olive { get { return new Color32(128, 128, 0, 255); } }
    public static Color lightyellow { get { return new Color32(255, 255, 224, 255); } }
    public static Color beige { get { return new Color32(245, 245, 220, 255); } }
    public static Color salmon { get { return new Color32(250, 128, 114, 255); } }
    public static Color brown { get { return new Color32(165, 42, 42, 255); } }
    public static Color slategrey { get { return new Color32(112, 128, 144, 255); } }
    public static Color pink { get { return new Color32(255, 192, 203, 255); } }
    public static Color gold { get { return new Color32(255, 215, 0, 255); } }
    public static Color darkseagreen { get { return new Color32(143, 188, 143, 255); } }
    public static Color turquoise { get { return new Color32(64, 224, 208, 255); } }
    public static Color lavender { get { return new Color32(230, 230, 250, 255); } }
    public static Color lightskyblue { get { return new Color32(135, 206, 250, 255); } }
    public static Color lightsteelblue { get { return new Color32(176, 196, 222, 255); } }
    public static Color steelblue { get { return new Color32(70, 130, 180, 255); } } // light blue
    public static Color navy { get { return new Color32(0, 0, 128, 255); } } // dark blue
    public static Color silver { get { return new Color32(192, 192, 192, 255); } }
    public static Color azure { get { return new Color32(240, 255, 255, 255); } }
    public static Color indigo { get { return new Color32(75, 0, 130, 255); } }
}
