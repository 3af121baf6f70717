/*
 * Checks the main menu after ToMenu, the games menu, and the quit window, which saves only on Yes.
 * It also checks the consent question reopened from the menu, which keeps the profile and the
 * running progress, and the two link buttons, whose "open URL" lines are read from the captured
 * standard output.
 */
using System.IO;
using Xunit;

public class MenuTests : PlayTest
{
    [Fact]
    public void MenuShowsProfileAndRankAndOpensTheGamesMenu()
    {
        ToMenu();
        // One reward weapon worth $32.00, the first rank at 0 of 30 XP, and an empty progress
        // fill.
        Assert.Equal(@"1 WEAPONS\nCOST: $32.00\nOPENED: 0 CASES\nMONEY: $0.00", TextOf("Canvas/Menu/Profile/Info"));
        Assert.Equal("ROOKIE", TextOf("Canvas/Menu/Rank/Name"));
        Assert.Contains("Image <Rookie>", Show("Canvas/Menu/Rank"));
        Assert.Equal("0XP/30XP", TextOf("Canvas/Menu/Rank/XP"));
        Assert.Equal("APPRENTICE", TextOf("Canvas/Menu/Rank/Next"));
        Assert.Equal(0, Fill);

        Run("tap Canvas/Menu/Buttons/Games");
        Assert.Contains("Mines [button]", Show("Canvas/GamesMenu"));
        // Each menu hides the one it replaces, and Back brings the main menu back with the name
        // intact.
        Assert.False(Shown("Canvas/Menu"));
        Run("tap Canvas/GamesMenu/Back");
        Assert.False(Shown("Canvas/GamesMenu"));
        Assert.Equal("Alice", TextOf("Canvas/Menu/Profile/Name"));
    }

    [Fact]
    public void QuitWindowGoesBackOrClosesAndSavesAndConsentCanBeAskedAgain()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Quit");
        Assert.Contains("Yes [button]", Show("Canvas/QuitWindow"));
        Assert.False(Shown("Canvas/Menu"));
        Run("tap Canvas/QuitWindow/No");
        Assert.False(Shown("Canvas/QuitWindow"));
        Assert.True(Shown("Canvas/Menu/Buttons"));
        // No returns to the menu buttons without writing any save.
        Assert.False(File.Exists(SavePath));

        Run("tap Canvas/Menu/Buttons/Quit", "tap Canvas/QuitWindow/Yes");
        // Yes stops the player and writes the save, which ReadSave decodes.
        Assert.True(Player.stopped);
        Assert.Equal("Alice", ReadSave().playerName);

        Relaunch();
        Run("tap Canvas/Menu/Buttons/Consent");
        Assert.Contains("Yes [button]", Show("GDPR/Question"));
        // Asking again stores consent as 0 in PlayerPrefs until it is answered.
        Assert.Contains("GDPRConsent=0", File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.txt")));
        Run("tap GDPR/Question/Yes", "wait 0.5");
        Assert.Equal("Alice", TextOf("Canvas/Menu/Profile/Name"));
    }

    [Fact]
    public void LinksOpenTheStorePageAndTheWebSite()
    {
        // Standard output is captured from the constructor on, so exactly these two link taps
        // print lines: a store page first, then a different web address.
        Run("wait 7", "tap GDPR/Question/Yes", "tap WebURL/Store", "tap WebURL/Website");
        var urls = Stdout.ToString().Trim().Split('\n');
        Assert.Equal(2, urls.Length);
        Assert.Matches(@"^open URL: https://\S+/store/apps/details\?id=com\.example\.app\s*$", urls[0]);
        Assert.Matches(@"^open URL: \S+\.\S+\s*$", urls[1]);
        Assert.NotEqual(urls[0], urls[1]);
    }

    [Fact]
    public void ConsentAgainKeepsTheRunningGame()
    {
        ToMenu();
        // Two spins of the first case, with a pause and resume between them, add two drops to the
        // reward.
        Run("tap Canvas/Menu/Buttons/Cases", "tap Canvas/Menu/CasesPanel/Content/0");
        Spin();
        Run("tap Canvas/DropWindow/Get", "pause", "resume");
        Spin();
        Run("tap Canvas/DropWindow/Get", "tap Canvas/CaseWindow/Back", "tap Canvas/Menu/CasesPanel/Back");
        var info = TextOf("Canvas/Menu/Profile/Info");
        Assert.StartsWith(@"3 WEAPONS\nCOST:", info);

        // Giving consent again mid-session keeps the profile text and the 20 XP already earned.
        Run("tap Canvas/Menu/Buttons/Consent", "tap GDPR/Question/Yes", "wait 0.5");
        Assert.Equal(info, TextOf("Canvas/Menu/Profile/Info"));
        Assert.Equal("20XP/30XP", TextOf("Canvas/Menu/Rank/XP"));
    }
}
