/*
 * Checks the launch sequence: the splash fades in and out, the consent question follows on first
 * launch, and after consent is given a restart goes straight to the profile window. Other tests
 * cover the consent answers (privacy link, the explanation after No with its way back and quit)
 * and the three-letter minimum for the nickname.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashFadesThenOpensConsentOnFirstLaunchAndMainOnceGiven()
    {
        // Samples the splash image's alpha from its canvas renderer so fade progress can be
        // checked between waits.
        float Alpha() => Player.Find("SplashFade/Splash").GetComponent<UnityEngine.UI.Image>().canvasRenderer.GetAlpha();
        Run("wait 0.5");
        // The splash is mid fade-in at 0.5 s, fully opaque at 1.5 s, fading out at 4.5 s, and the
        // question is up by 6.1 s.
        Assert.InRange(Alpha(), 0.1f, 0.9f);
        Run("wait 1");
        Assert.Contains("Splash <Splash>", Show(""));
        Assert.Equal(1f, Alpha());
        Run("wait 3");
        Assert.InRange(Alpha(), 0.1f, 0.9f);
        Run("wait 1.6");
        Assert.Contains("Question", Show("GDPR"));

        Run("tap GDPR/Question/Yes", "quit");
        // After the restart, 6.1 seconds bring up the profile window, so consent is not asked a
        // second time.
        Restart(1);
        Run("wait 6.1");
        Assert.Contains("ProfileWindow", Show("Canvas"));
    }

    [Fact]
    public void ConsentAnswers()
    {
        Run("wait 7", "tap GDPR/Question/Privacy");
        Assert.Contains("open URL: https://privacy.example/", Stdout.ToString());

        Run("tap GDPR/Question/No");
        Assert.Contains("GoBack", Show("GDPR/Explanation"));
        Assert.StartsWith("nothing shown", Show("GDPR/Question"));
        Run("tap GDPR/Explanation/GoBack");
        Assert.Contains("Yes [button]", Show("GDPR/Question"));

        Run("tap GDPR/Question/No", "tap GDPR/Explanation/Quit");
        // Quitting from the explanation stops the player and stores consent as 0 in the prefs
        // file.
        Assert.True(Player.stopped);
        Assert.Contains("GDPRConsent=0", File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.txt")));
    }

    [Fact]
    public void FirstRunProfileNeedsThreeLettersAndShowsNameAndAvatar()
    {
        Run("wait 7", "tap GDPR/Question/Yes", "wait 1", "type Canvas/ProfileWindow/Nickname Al");
        // A two-letter nickname gets Accept refused.
        Assert.StartsWith("refused", Run("tap Canvas/ProfileWindow/Accept"));

        Run("tap Canvas/ProfileWindow/ChooseAvatar", "tap Canvas/AvatarsWindow/Content/2",
            "type Canvas/ProfileWindow/Nickname Alice", "tap Canvas/ProfileWindow/Accept",
            "wait 2", "tap Canvas/DailyRewardWindow/Open", "wait 1.5", "tap Canvas/DailyRewardWindow/Take");
        Assert.Equal("Alice", TextOf("Canvas/Menu/Profile/Name"));
        Assert.Contains("Avatar <Bear>", Show("Canvas/Menu/Profile"));
    }
}
