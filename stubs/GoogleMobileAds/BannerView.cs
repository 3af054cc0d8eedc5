// Stand-in for the AdMob Unity plugin's (3.x) BannerView, AdSize and AdPosition, plain: a banner loads at once and keeps its loaded/visible/destroyed state.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class BannerView
    {
        /// <summary>Stand-in extra: every banner made, oldest first (tests read the last one).</summary>
        public static readonly List<BannerView> created = new List<BannerView>();

        public string adUnitId;
        public AdSize size;
        public AdPosition position;
        public AdRequest request;
        public bool loaded;
        public bool visible;
        public bool destroyed;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
            created.Add(this);
        }

        /// <summary>The ad loads at once and, as a banner does, shows when loaded.</summary>
        public void LoadAd(AdRequest request)
        {
            this.request = request;
            loaded = true;
            visible = true;
        }

        public void Show()
        {
            visible = true;
        }

        public void Hide()
        {
            visible = false;
        }

        public void Destroy()
        {
            destroyed = true;
            visible = false;
        }
    }
}
