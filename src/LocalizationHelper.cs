using I2.Loc;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains common logic such as using I2.Loc library
/// </summary>
public static class LocalizationHelper
{
    /// <summary>
    /// Doing formatting modified term string from localized term string
    /// </summary>
    /// <param name="key"></param>
    /// <param name="modifier"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string GetTermTranslation(string key, Localize.TermModification modifier, params object[] args)
    {
        string s;
        if (!LocalizationManager.TryGetTermTranslation(key, out s))
        {
            // A missing term falls back to the key itself, so the key text is shown instead of
            // nothing.
            s = key;
        }            

        // Formatting happens before the case change, so inserted arguments are upper- or
        // lower-cased too. Braces in the text must be valid format items, or string.Format throws.
        if (args != null && args.Length > 0)
        {
            s = string.Format(s, args);
        }

        // Any other modifier leaves the text unchanged.
        switch (modifier)
        {
            case Localize.TermModification.ToUpper:
                s = s.ToUpper();
                break;
            case Localize.TermModification.ToLower:
                s = s.ToLower();
                break;
            case Localize.TermModification.ToUpperFirst:
                s = GoogleTranslation.UppercaseFirst(s);
                break;
            case Localize.TermModification.ToTitle:
                s = GoogleTranslation.TitleCase(s);
                break;
        }

        return s;
    }
}
