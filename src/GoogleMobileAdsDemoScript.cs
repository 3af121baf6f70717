/*
 * Runs Google Mobile Ads from one object that persists across scenes: a bottom banner plus an
 * interstitial on a timer. Update advances two timers. Every 15 seconds it requests a new
 * interstitial if none is loaded, and every 180 seconds it tries to show one. Showing goes through
 * a coroutine that displays the reklama overlay, shows the ad two seconds later and enables the
 * close button five seconds after that. Most ad callbacks only log; the interstitial opening and
 * closing handlers also hide the overlay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public int currentPage;

    private BannerView bannerView;
    private InterstitialAd interstitial;

    public float lastInterstitialTime;
    public float InterstitalCheckTime;

    private static GoogleMobileAdsDemoScript admobinstance;

    public GameObject reklamaGameObject;
    public GameObject reklamaCloseButton;

    /// <summary>
    /// The first instance becomes the static one and later copies destroy their GameObject, so only
    /// one set of ads runs.
    /// </summary>
    void Awake()
    {
        if (!admobinstance)
            admobinstance = this;
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        RequestBanner();
        RequestInterstitial();

        // The 180-second show timer starts from zero once the first ads have been requested.
        lastInterstitialTime = 0;

        // Shown right after the load request; the banner appears once the ad finishes loading.
        bannerView.Show();
    }

    void Update()
    {
        lastInterstitialTime += Time.deltaTime;

        InterstitalCheckTime += Time.deltaTime;

        // Every 15 seconds a missing interstitial is requested again, and this timer restarts
        // whether or not a request was made.
        if (InterstitalCheckTime > 15f)
        {
            if (!this.interstitial.IsLoaded())
            {
                RequestInterstitial();
            }

            InterstitalCheckTime = 0;
        }

        // The timer restarts even when no ad was ready; ShowInterstitial then only requests one,
        // so the next attempt comes 180 seconds later.
        if (lastInterstitialTime > 180f)
        {
            ShowInterstitial();

            lastInterstitialTime = 0;
        }
    }

    /// <summary>
    /// Hides and destroys the banner and the interstitial when the app quits.
    /// </summary>
    private void OnApplicationQuit()
    {
        bannerView.Hide();
        bannerView.Destroy();
        interstitial.Destroy();
    }

    private void RequestBanner()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";

        // A smart banner docked at the bottom of the screen.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

        this.bannerView.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Each call destroys the previous InterstitialAd, creates a new one and subscribes handlers
    /// again; the field then points at the new instance.
    /// </summary>
    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";

        this.interstitial?.Destroy();

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(adUnitId);

        this.interstitial.OnAdLoaded += HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += HandleInterstitialOpened;
        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        this.interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // Load the interstitial with the request.
        this.interstitial.LoadAd(createAdRequest());
    }

    /// <summary>
    /// Every banner and interstitial load uses this request, including its test devices, keyword,
    /// targeting fields and background-colour extra.
    /// </summary>
    AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build();
    }

    public void closeAds()
    {
        reklamaGameObject.SetActive(false);
        reklamaCloseButton.SetActive(false);
    }

    /// <summary>
    /// Order of events: the overlay appears without its close button, the interstitial shows after
    /// 2 seconds, and the close button appears 5 seconds later.
    /// </summary>
    IEnumerator delayedAds()
    {
        reklamaGameObject.SetActive(true);

        reklamaCloseButton.SetActive(false);

        yield return new WaitForSeconds(2.00f);

        interstitial.Show();

        yield return new WaitForSeconds(5.00f);

        reklamaCloseButton.SetActive(true);
    }

    private void ShowInterstitial()
    {
        if (this.interstitial.IsLoaded())
        {
            // The coroutine is started by its method name as a string, so renaming delayedAds
            // breaks this call silently.
            StartCoroutine("delayedAds");
        }
        else
        {
            RequestInterstitial();
        }
    }

    #region Banner callback handlers

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received.");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: "
            + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    #endregion

    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: "
            + args.Message);
    }

    /// <summary>
    /// The ad has opened over the game, so the overlay and its close button are hidden.
    /// </summary>
    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        reklamaGameObject.SetActive(false);
        reklamaCloseButton.SetActive(false);
        print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        reklamaGameObject.SetActive(false);
        reklamaCloseButton.SetActive(false);
        print("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }

    #endregion
}
