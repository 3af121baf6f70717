// Stand-in for the mobile ads plugin: the banner and interstitial calls the game makes, loading
// blank ads at once (no network, no real ads).
using System;

namespace GoogleMobileAds
{
    /// <summary>Placeholder so that <c>using GoogleMobileAds;</c> resolves.</summary>
    public static class MobileAds
    {
    }
}

// The plugin raises failure and leaving events itself; this stand-in never does.
#pragma warning disable CS0067

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }

    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>The targeting of a request; a blank ad ignores it.</summary>
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public Builder SetGender(Gender value) => this;
            public Builder SetBirthday(DateTime value) => this;
            public Builder TagForChildDirectedTreatment(bool value) => this;
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>What banners and interstitials share: loading a blank ad, the events, destruction.</summary>
    public abstract class Ad
    {
        protected bool loaded, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            if (destroyed) return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected void OpenAndClose()
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            destroyed = true;
        }
    }

    public class BannerView : Ad
    {
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void Show() => IsShown = loaded && !destroyed;

        public void Hide()
        {
            IsShown = false;
            destroyed = true;
        }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { }

        public bool IsLoaded() => loaded;

        /// <summary>Opens and closes the blank ad, which leaves it unloaded.</summary>
        public void Show()
        {
            if (!loaded || destroyed) return;
            loaded = false;
            OpenAndClose();
        }
    }
}
