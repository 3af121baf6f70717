/*
 * Checks the ad schedule by sending standard error into a string log and counting the ad code's
 * messages at set moments of game time. After the consent answer starts the main scene, one banner
 * and one interstitial load at once. An overlay shows just after three minutes, the interstitial
 * opens about two seconds later and its close button comes some seconds after that. A new
 * interstitial loads soon after it is closed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AdsTests : PlayTest
{
    readonly StringWriter log = new StringWriter();
    float start;

    /// <summary>
    /// Escaping makes the message count as literal text, so its dots match only dots.
    /// </summary>
    int Count(string message) => Regex.Matches(log.ToString(), Regex.Escape(message)).Count;

    /// <summary>Waits until that many seconds of game time have passed since the main scene started.</summary>
    void At(double seconds) => Run("wait " + (seconds - (Time.time - start)).ToString(CultureInfo.InvariantCulture));

    [Fact]
    public void BannerAtStartThenEveryThreeMinutesTheOverlayTheInterstitialAndItsCloseButton()
    {
        var stderr = Console.Error;
        Console.SetError(log);
        try
        {
            Run("wait 7", "tap GDPR/Question/Yes"); // the main scene loads at the end of this frame
            start = Time.time;
            At(1);
            Assert.Equal(1, Count("HandleAdLoaded event received."));
            Assert.Equal(1, Count("HandleInterstitialLoaded event received."));

            At(179.5);
            Assert.False(Shown("Ads/Overlay"));
            Assert.Equal(1, Count("HandleInterstitialLoaded event received.")); // a loaded one is not requested again
            At(180.5);
            Assert.Contains("ADVERTISEMENT", Show("Ads/Overlay"));
            At(181.5);
            Assert.True(Shown("Ads/Overlay"));
            Assert.Equal(0, Count("HandleInterstitialOpened"));
            At(182.5);
            Assert.Equal(1, Count("HandleInterstitialOpened"));
            Assert.False(Shown("Ads/Overlay"));
            Assert.False(Shown("Ads/CloseAd"));
            At(186.5);
            Assert.False(Shown("Ads/CloseAd"));
            At(187.5);
            Assert.Equal("", Run("tap Ads/CloseAd"));
            Assert.False(Shown("Ads/CloseAd"));

            At(194.5);
            Assert.Equal(1, Count("HandleInterstitialLoaded event received."));
            At(196);
            Assert.Equal(2, Count("HandleInterstitialLoaded event received."));
        }
        finally
        {
            // Restoring standard error in finally keeps a failed assertion from leaving later
            // tests writing into this log.
            Console.SetError(stderr);
        }
    }
}
