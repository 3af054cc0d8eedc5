/*
 * Drives one HUD element, text or image, from the player car and Gameplay's static statistics.
 * type picks the value shown, and updateType picks when it is refreshed: every frame, once each
 * time the object is enabled, or at most once per updateInterval seconds. Each refresh goes
 * through DoUpdate, which finds the player car lazily, builds an optional localized caption and
 * writes the formatted value in the current speed or length units.
 */
#region Using Statements
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
#endregion

public class HUD : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Only RPMGauge, GameplayMaxSpeedImage and GameplayPoliceCap use an Image; every other type
    /// writes to a Text, so the object needs the matching component.
    /// </summary>
    public enum Type
    {
        Gear,
        RPM,
        Speed,
        ElapsedTime,
        TotalDistance,
        AverangeSpeed,
        AllowedMaxSpeed,
        RPMGauge,
        GameplayMaxSpeedImage,
        GameplayMaxSpeedText,
        GameplayMaxText,
        GameplayPoliceCap,
        AllowedSpeedTotalDistance,
        AllowedSpeedElapsedTime,
        NotAllowedSpeedTotalDistance,
        NotAllowedSpeedElapsedTime,
        ChaseTotalDistance,
        ChaseElapsedTime,
        ChaseCounts,
        GameplayStats,
        SpeedUnit,
        FastestEscape,
        LongerChase,
        CurrentChaseElapsedTime,
        CurrentChaseDistance,
        EscapesCount
    }

    public enum UpdateType
    {
        Update,
        OnEnable,
        Interval
    }
    #endregion

    #region Fields
    public Type type;
    public UpdateType updateType;
    /// <summary>
    /// Seconds between refreshes when updateType is Interval.
    /// </summary>
    public float updateInterval = 10f;
    /// <summary>
    /// When set, the translated term is placed on a line above the value for the types that support
    /// a caption.
    /// </summary>
    public string localizationKey = string.Empty;

    protected Car playerCar;
    protected Text text;
    protected Image image;
    /// <summary>
    /// Timer passed by reference to CommonHelper.Blink, so blinking carries over between refreshes.
    /// </summary>
    protected float blinkTime;
    protected string cachedText;
    protected bool policeCapBlue;
    protected float nextUpdate;
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        // Fetches only the component that this type writes to; the other stays null.
        switch (type)
        {
            case Type.RPMGauge:
            case Type.GameplayMaxSpeedImage:
            case Type.GameplayPoliceCap:
                image = GetComponent<Image>();
                break;

            default:
                text = GetComponent<Text>();
                break;
        }
    }

    protected virtual void OnEnable()
    {
        if (updateType == UpdateType.OnEnable)
        {
            DoUpdate();
        }
    }

    protected virtual void Update()
    {
        if (updateType == UpdateType.Update)
        {
            DoUpdate();
        }
        else if (updateType == UpdateType.Interval)
        {
            // nextUpdate starts at 0, so the first refresh comes on the first frame with Time.time
            // above 0. After that, with updateInterval 10, a refresh at t=3 holds off the next one
            // until after t=13. The time advances even when DoUpdate returned early because no
            // player car existed yet.
            if (Time.time > nextUpdate)
            {
                DoUpdate();
                nextUpdate = Time.time + updateInterval;
            }
        }
    }

    protected virtual void DoUpdate()
    {
        // The player car is fetched from Gameplay.instance on demand and cached; until one exists,
        // every refresh does nothing.
        if (playerCar == null)
        {
            playerCar = Gameplay.instance.playerCar;
            if (playerCar == null)
            {
                return;
            }
        }

        var loc = string.Empty;
        if(!string.IsNullOrEmpty(localizationKey))
        {
            loc = LocalizationHelper.GetTermTranslation(localizationKey, Localize.TermModification.ToUpperFirst);
        }

        switch (type)
        {
            case Type.Gear:
                // Negative gears show R; zero and forward gears are printed rounded to a whole
                // number.
                if (playerCar.currentGear >= 0f)
                {
                    text.text = string.Format("{0:0}", playerCar.currentGear);
                }
                else
                {
                    text.text = "R";
                }
                break;

            case Type.RPM:
                text.text = string.Format("{0:0}", playerCar.engineRPM);
                break;

            case Type.Speed:
                // Speed is scaled by MathHelper.ms2kmh and Gameplay.unitSpeedFactor, so it follows
                // the chosen unit system.
                text.text = string.Format("{0:0}", playerCar.speed * MathHelper.ms2kmh * Gameplay.unitSpeedFactor);
                break;

            case Type.ElapsedTime:
                // With a caption, the translated term comes first, then a newline, then the
                // formatted time.
                if(!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{1}\n{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.elapsedTime), loc);
                else
                    text.text = string.Format("{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.elapsedTime));
                break;

            case Type.TotalDistance:
                // Distance is scaled by MathHelper.m2Km and Gameplay.unitLengthFactor and shown
                // with one decimal, followed by the unit label.
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{2}\n{0:0.0} {1}", Gameplay.totalDistance * MathHelper.m2Km * Gameplay.unitLengthFactor, Gameplay.unitLengthLabel, loc);
                else
                    text.text = string.Format("{0:0.0} {1}", Gameplay.totalDistance * MathHelper.m2Km * Gameplay.unitLengthFactor, Gameplay.unitLengthLabel);
                break;

            case Type.AverangeSpeed:
                break;

            case Type.AllowedMaxSpeed:
                text.text = string.Format("{0:0} {1}", Gameplay.defaultAllowedMaxSpeed * MathHelper.ms2kmh * Gameplay.unitSpeedFactor, Gameplay.unitSpeedLabel);
                break;

            case Type.RPMGauge:
                // Fill is the RPM fraction clamped to 0..1: 3000 of 6000 RPM gives 0.5, and
                // anything above the maximum stays full.
                image.fillAmount = Mathf.Clamp01(playerCar.engineRPM / playerCar.maxEngineRPM);
                break;

            case Type.AllowedSpeedTotalDistance:
                break;

            case Type.AllowedSpeedElapsedTime:
                break;

            case Type.NotAllowedSpeedTotalDistance:
                break;

            case Type.NotAllowedSpeedElapsedTime:
                break;

            case Type.ChaseTotalDistance:
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{2}\n{0:0.0} {1}", Gameplay.chaseDistance * MathHelper.m2Km * Gameplay.unitLengthFactor, Gameplay.unitLengthLabel, loc);
                else
                    text.text = string.Format("{0:0.0} {1}", Gameplay.chaseDistance * MathHelper.m2Km * Gameplay.unitLengthFactor, Gameplay.unitLengthLabel);
                break;

            case Type.ChaseElapsedTime:
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{1}\n{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.chaseElapsedTime), loc);
                else
                    text.text = string.Format("{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.chaseElapsedTime));
                break;

            case Type.GameplayMaxSpeedImage:
                break;

            case Type.GameplayMaxSpeedText:
                text.text = string.Format("{0:0}", Gameplay.defaultAllowedMaxSpeed * MathHelper.ms2kmh * Gameplay.unitSpeedFactor);
                // The limit is shown in white while the car is at or under it and in red above it.
                text.color = playerCar.speed <= Gameplay.defaultAllowedMaxSpeed ? Color.white : Color.red;

                // While free, the text blinks when the car is infringing and not restoring after a
                // chase, and is shown otherwise; during a chase it is hidden.
                if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Free)
                {
                    if (!Gameplay.restoringAfterChase && Gameplay.isInInfregement)
                    {
                        CommonHelper.Blink(text, 0.5f, Gameplay.remainingToReachAllowedMaxSpeedNormalized, ref blinkTime);
                    }
                    else
                    {
                        text.enabled = true;
                    }
                }
                else if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Chase)
                {
                    text.enabled = false;
                }
                break;

            case Type.GameplayMaxText:
                // Follows the same colour and visibility rules as GameplayMaxSpeedText but leaves
                // the text unchanged.
                text.color = playerCar.speed <= Gameplay.defaultAllowedMaxSpeed ? Color.white : Color.red;

                if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Free)
                {
                    if (!Gameplay.restoringAfterChase && Gameplay.isInInfregement)
                    {
                        CommonHelper.Blink(text, 0.5f, Gameplay.remainingToReachAllowedMaxSpeedNormalized, ref blinkTime);
                    }
                    else
                    {
                        text.enabled = true;
                    }
                }
                else if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Chase)
                {
                    text.enabled = false;
                }
                break;

            case Type.GameplayPoliceCap:
                // Hidden while free. During a chase the image is reset to full fill on each
                // refresh; it then shows the remaining escape fraction while escaping, or blinks
                // otherwise, with a different Blink argument when catching.
                if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Free)
                {
                    image.enabled = false;
                }
                else if (Gameplay.thiefModeState == Gameplay.ThiefModeState.Chase)
                {
                    var blinked = false;
                    image.fillAmount = 1f;

                    if (Gameplay.isEscaping)
                    {
                        if (!image.enabled)
                        {
                            image.enabled = true;
                        }

                        image.fillAmount = Gameplay.remainingToEscapeNormalized;
                    }
                    else if (Gameplay.isCatching)
                    {
                        blinked = CommonHelper.Blink(image, 1f, 0.1f, ref blinkTime);
                    }
                    else
                    {
                        blinked = CommonHelper.Blink(image, 1f, 0.25f, ref blinkTime);
                    }

                    // policeCapBlue flips each time Blink reports a toggle.
                    if (blinked)
                    {
                        policeCapBlue = !policeCapBlue;
                    }
                }
                break;

            case Type.ChaseCounts:
                // Reads as chases followed by escapes/catches, for example 5 (3/2).
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{3}\n{0:0} ({1:0}/{2:0})", Gameplay.chaseCount, Gameplay.escapeCount, Gameplay.catchesCount, loc);
                else
                    text.text = string.Format("{0:0} ({1:0}/{2:0})", Gameplay.chaseCount, Gameplay.escapeCount, Gameplay.catchesCount);
                break;

            case Type.GameplayStats:
                break;

            case Type.SpeedUnit:
                text.text = Gameplay.unitSpeedLabel;
                break;

            case Type.FastestEscape:
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{1}\n{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.fastestEscape), loc);
                else
                    text.text = string.Format("{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.fastestEscape));
                break;

            case Type.LongerChase:
                if (!string.IsNullOrEmpty(loc))
                    text.text = string.Format("{1}\n{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.longerChase), loc);
                else
                    text.text = string.Format("{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.longerChase));
                break;

            case Type.CurrentChaseDistance:
                // The current chase distance uses two decimals, unlike the one-decimal totals.
                text.text = string.Format("{0:0.00} {1}", Gameplay.currentChaseDistance * MathHelper.m2Km * Gameplay.unitLengthFactor, Gameplay.unitLengthLabel);
                break;

            case Type.CurrentChaseElapsedTime:
                text.text = string.Format("{0}", CommonHelper.GetFormattedTimeInMinutes(Gameplay.currentChaseElapsedTime));
                break;

            case Type.EscapesCount:
                // Shown as escapes over chases, for example 3/5.
                text.text = string.Format("{0:0}/{1:0}", Gameplay.escapeCount, Gameplay.chaseCount);
                break;
        }
    }
    #endregion
}
