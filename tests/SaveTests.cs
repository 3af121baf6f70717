/*
 * Drives the game through scripted commands (wait, tap, type, pause, resume, quit) and checks what
 * it writes to disk and what it restores on the next launch. Each test reaches the menu either
 * through the consent and profile screens or through ToMenu. It then quits, reads the save back
 * with ReadSave and relaunches, sometimes editing the save first through the Relaunch callback or
 * rewriting the prefs file. The daily reward countdown is checked against a window of seconds just
 * under 86400, one day, because some game time passes between the reset and the quit.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : PlayTest
{
    /// <summary>
    /// Other tests here build the Open, Take and Name child paths from this window path.
    /// </summary>
    const string Reward = "Canvas/DailyRewardWindow";
    /// <summary>
    /// One test removes the SVersion line from this prefs file to see how the next launch treats a
    /// save with no stored version.
    /// </summary>
    static string Prefs => Path.Combine(DataDir, "PlayerPrefs.txt");

    [Fact]
    public void DailyRewardOpensWhenTheBoxIsReadyAndComesBackWhenTheCountdownRunsOut()
    {
        Run("wait 7", "tap GDPR/Question/Yes", "wait 1", "type Canvas/ProfileWindow/Nickname Alice");
        Assert.False(Shown(Reward));
        // One second after Accept, Open leaves the name empty, so the box is not ready yet.
        Run("tap Canvas/ProfileWindow/Accept", "wait 1", $"tap {Reward}/Open");
        Assert.False(Shown("Canvas/Menu"));
        Assert.Equal("", TextOf(Reward + "/Name"));
        // After 0.7 more seconds Open fills in the name, but a Take tapped straight after it adds
        // no weapon yet.
        Run("wait 0.7", $"tap {Reward}/Open", $"tap {Reward}/Take");
        var name = TextOf(Reward + "/Name");
        Assert.NotEqual("", name);
        Assert.Equal(0, Weapons);
        // A second later Take succeeds, and the weapon carries the shown name, compared in upper
        // case.
        Run("wait 1", $"tap {Reward}/Take");
        Assert.Equal(name, WeaponAt(0).name.ToUpper());
        Assert.False(Shown(Reward));
        Assert.True(Shown("Canvas/Menu"));
        Run("quit");
        Assert.InRange(ReadSave().timeToDailyReward, 86390, 86400);

        // A 3 second countdown measured from now keeps the menu up at launch, and the window
        // appears once those 3 seconds are waited out.
        Relaunch(save => { save.lastSession = Clock(DateTime.Now); save.timeToDailyReward = 3; });
        Assert.True(Shown("Canvas/Menu"));
        Assert.False(Shown(Reward));
        Run("wait 3");
        Assert.True(Shown(Reward));
        Assert.False(Shown("Canvas/Menu"));
        Run("quit");
        Assert.InRange(ReadSave().timeToDailyReward, 86390, 86400);

        // Two hours offline (7200 seconds) is more than the 7100 seconds left, so the countdown
        // has run out while the game was closed and the window shows at launch.
        Relaunch(save => { save.lastSession = Clock(DateTime.Now.AddHours(-2)); save.timeToDailyReward = 7100; });
        Assert.True(Shown(Reward));
    }

    [Fact]
    public void PauseAndQuitSaveAndTheNextLaunchRestoresTheGame()
    {
        ToMenu();
        Run("tap Canvas/Menu/Profile/Edit", "tap Canvas/ProfileWindow/ChooseAvatar", "tap Canvas/AvatarsWindow/Content/2",
            "tap Canvas/ProfileWindow/Accept", "tap Canvas/Menu/Buttons/Cases", "tap Canvas/Menu/CasesPanel/Content/0");
        Spin();
        Run("tap Canvas/DropWindow/Get", "tap Canvas/CaseWindow/Back");
        Game_Data.data.coins = 150; // set-up shortcut: coins come from deposits, another job
        var info = TextOf("Canvas/Menu/Profile/Info");
        // Weapons are recorded as caseIDxweaponID strings in list order, so the relaunched list
        // must match exactly, order included.
        var weapons = string.Join(" ", Game_Data.GetListOfWeapons().Select(w => w.caseID + "x" + w.weaponID));

        // Pausing alone must already write the save, because the name and coins are read from disk
        // before the quit.
        Run("pause");
        Assert.Equal("Alice", ReadSave().playerName);
        Assert.Equal(150, ReadSave().coins);
        Run("resume", "quit");

        Relaunch();
        Assert.Equal("Alice", TextOf("Canvas/Menu/Profile/Name"));
        Assert.Contains("Avatar <Bear>", Show("Canvas/Menu/Profile"));
        Assert.Equal(info, TextOf("Canvas/Menu/Profile/Info"));
        Assert.Equal("10XP/30XP", TextOf("Canvas/Menu/Rank/XP"));
        Assert.Equal(150, Game_Data.data.coins);
        Assert.Equal(weapons, string.Join(" ", Game_Data.GetListOfWeapons().Select(w => w.caseID + "x" + w.weaponID)));
        Assert.InRange(Game_Data.data.timeToDailyReward, 86390, 86400);
        Run("quit");

        // After the SVersion line is dropped, the next launch shows the new inventory window
        // instead of the menu, still holds 2 weapons and writes SVersion=1 back.
        File.WriteAllLines(Prefs, File.ReadAllLines(Prefs).Where(l => !l.StartsWith("SVersion")));
        Relaunch();
        Assert.Contains("OK [button]", Show("Canvas/NewInventoryWindow"));
        Assert.False(Shown("Canvas/Menu"));
        Assert.Equal(2, Weapons);
        Assert.Contains("SVersion=1", File.ReadAllText(Prefs));
        Run("tap Canvas/NewInventoryWindow/OK");
        Assert.False(Shown("Canvas/NewInventoryWindow"));
        Assert.StartsWith(@"2 WEAPONS\nCOST:", TextOf("Canvas/Menu/Profile/Info"));
    }

    [Fact]
    public void SaveRoundTripKeepsEveryFieldAcrossTwoLaunches()
    {
        ToMenu("Zoë \"Z\" O'Hara");
        // Sells the first item, taps Buy on three market entries, then sells the item at index 1,
        // which leaves the two weapons checked below.
        Run("tap Canvas/Menu/Buttons/Inventory", "tap Canvas/InventoryWindow/Content/0",
            "tap Canvas/InventoryWindow/Content/0/Functions/Sell", "tap Canvas/AlertWindow/SellButtons/Yes",
            "tap Canvas/InventoryWindow/Market", "wait 1", "tap Canvas/MarketWindow/Content/23/Buy",
            "tap Canvas/MarketWindow/Content/3/Buy", "tap Canvas/MarketWindow/Content/17/Buy", "tap Canvas/MarketWindow/Back",
            "tap Canvas/InventoryWindow/Content/1", "tap Canvas/InventoryWindow/Content/1/Functions/Sell",
            "tap Canvas/AlertWindow/SellButtons/Yes", "quit");
        var first = ReadSave();
        Assert.Equal(new[] { "2x0", "1x0" }, first.weapons);
        // The save file must consist only of upper-case hex byte pairs.
        Assert.Matches("^([0-9A-F]{2})+$", File.ReadAllText(SavePath));

        Relaunch();
        Assert.Equal("Zoë \"Z\" O'Hara", TextOf("Canvas/Menu/Profile/Name"));
        Assert.Equal(first.money, Game_Data.data.money);
        Run("quit");
        Relaunch();
        Run("quit");
        // Kept blanks lastSession and timeToDailyReward, which change on every launch, and
        // serializes the rest, so two saves made two launches apart can be compared as JSON.
        string Kept(Data d) { d.lastSession = null; d.timeToDailyReward = 0; return JsonUtility.ToJson(d); }
        Assert.Equal(Kept(first), Kept(ReadSave()));

        File.WriteAllText(SavePath, "7B2Z"); // a broken save: the game says so and starts afresh
        Relaunch();
        Assert.Equal("LOAD SAVE FILE DATA ERROR", TextOf("Canvas/AlertWindow/Head"));
        Run("tap Canvas/AlertWindow/Back");
        Assert.Contains("Nickname [input: ]", Show("Canvas/ProfileWindow"));
    }

    [Fact]
    public void RewardBoxShowsOpenOnceReadyThenOnlyTake()
    {
        Run("wait 7", "tap GDPR/Question/Yes", "wait 1", "type Canvas/ProfileWindow/Nickname Alice",
            "tap Canvas/ProfileWindow/Accept", "wait 1.6");
        // Before Open has been tapped, Take is refused.
        Assert.StartsWith("refused", Run($"tap {Reward}/Take"));
        Run($"tap {Reward}/Open", "wait 1.1");
        var name = TextOf(Reward + "/Name");
        // Once the box is open, a second Open is refused and leaves the name as it was.
        Assert.StartsWith("refused", Run($"tap {Reward}/Open"));
        Assert.Equal(name, TextOf(Reward + "/Name"));
        Run($"tap {Reward}/Take");
        Assert.Equal(name, WeaponAt(0).name.ToUpper());
        Assert.Equal(1, Weapons);
    }

    [Fact]
    public void FirstRunCountsDownToTheNextReward()
    {
        ToMenu();
        Run("wait 10", "quit");
        // Ten seconds in the menu plus the set-up time lower the one-day countdown, hence the
        // range of 86380 to 86395.
        Assert.InRange(ReadSave().timeToDailyReward, 86380, 86395);
    }
}
