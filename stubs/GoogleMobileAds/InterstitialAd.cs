// Stand-in for the AdMob Unity plugin's (3.x) InterstitialAd, plain: loads at once; Show plays it and raises OnAdClosed.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        /// <summary>Stand-in extra: every interstitial made, oldest first (tests read the last one).</summary>
        public static readonly List<InterstitialAd> created = new List<InterstitialAd>();

        public event EventHandler<EventArgs> OnAdClosed;

        public string adUnitId;
        public AdRequest request;
        public bool loaded;
        public bool destroyed;
        public int timesShown;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            created.Add(this);
        }

        public void LoadAd(AdRequest request)
        {
            this.request = request;
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>An interstitial shows once: it plays, is no longer loaded, and reports its close.</summary>
        public void Show()
        {
            if (!loaded || destroyed)
            {
                return;
            }
            loaded = false;
            timesShown++;
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }
}
