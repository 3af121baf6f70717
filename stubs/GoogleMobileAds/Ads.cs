// Stand-in for the Google Mobile Ads Unity plugin: the banner and interstitial calls the game makes, loading blank ads at once (no network, no real ads).
using System;
using System.Collections.Generic;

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
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public List<string> TestDevices { get; private set; }
        public List<string> Keywords { get; private set; }
        public Gender? Gender { get; private set; }
        public DateTime? Birthday { get; private set; }
        public bool? TagForChildDirectedTreatment { get; private set; }
        public Dictionary<string, string> Extras { get; private set; }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();
            private readonly List<string> keywords = new List<string>();
            private readonly Dictionary<string, string> extras = new Dictionary<string, string>();
            private Gender? gender;
            private DateTime? birthday;
            private bool? childDirected;

            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
            public Builder SetGender(Gender value) { gender = value; return this; }
            public Builder SetBirthday(DateTime value) { birthday = value; return this; }
            public Builder TagForChildDirectedTreatment(bool value) { childDirected = value; return this; }
            public Builder AddExtra(string key, string value) { extras[key] = value; return this; }

            public AdRequest Build()
            {
                return new AdRequest
                {
                    TestDevices = new List<string>(testDevices),
                    Keywords = new List<string>(keywords),
                    Gender = gender,
                    Birthday = birthday,
                    TagForChildDirectedTreatment = childDirected,
                    Extras = new Dictionary<string, string>(extras)
                };
            }
        }
    }

    public class BannerView
    {
        private bool destroyed;

        public string AdUnitId { get; }
        public AdSize Size { get; }
        public AdPosition Position { get; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = size;
            Position = position;
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
                return;
            IsLoaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!destroyed)
                IsShown = true;
        }

        public void Hide()
        {
            IsShown = false;
            destroyed = true;
        }

        public void Destroy()
        {
            IsShown = false;
            IsLoaded = false;
            destroyed = true;
        }
    }

    public class InterstitialAd
    {
        private bool loaded;
        private bool destroyed;

        public string AdUnitId { get; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
                return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded || destroyed)
                return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            destroyed = true;
        }
    }
}
