/*
 * Plays through case opening from the main menu. The case window lists a case's weapons by rarity,
 * and a timed roulette spin picks a drop that can be kept or sold. Each opened case adds
 * experience, which moves the rank bar and can open a promotion window. The dropped weapon is
 * found back in the game data by the drop window's upper-cased name, so assertions can compare
 * objects, costs and rarities.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class CaseTests : PlayTest
{
    void ChooseCase(int i) => Run("tap Canvas/Menu/Buttons/Cases", "tap Canvas/Menu/CasesPanel/Content/" + i);

    /// <summary>
    /// Single throws unless exactly one weapon of that case has the shown name, so this also checks
    /// that the drop came from the chosen case.
    /// </summary>
    CaseWeapons Dropped(int caseId) => Gm.cases[caseId].weapons.Single(w => w.name.ToUpper() == TextOf("Canvas/DropWindow/Name"));

    [Fact]
    public void OpeningACaseDropsAWeaponToGetOrSell()
    {
        ToMenu();
        ChooseCase(0);
        Assert.Equal("EMBER CASE", TextOf("Canvas/CaseWindow/Name"));
        var shown = Children("Canvas/CaseWindow/Weapons").Select(o => o.GetComponent<Image>().sprite.name);
        Assert.Equal(Gm.cases[0].weapons.OrderBy(w => w.rarity).Select(w => w.name), shown);

        // One second into the spin the Open button is locked, Back is refused and no drop is
        // shown; by 3.5 seconds the case window has closed and the drop window is up.
        Run("tap Canvas/CaseWindow/Open", "wait 1");
        Assert.Contains("Open [button, not interactable]", Show("Canvas/CaseWindow"));
        Assert.StartsWith("refused", Run("tap Canvas/CaseWindow/Back"));
        Assert.False(Shown("Canvas/DropWindow"));
        Run("wait 2.5");
        Assert.False(Shown("Canvas/CaseWindow"));
        var first = Dropped(0);
        Assert.Equal($"{first.cost:C2}", TextOf("Canvas/DropWindow/Cost"));
        Run("tap Canvas/DropWindow/Get");
        Assert.Equal(2, Weapons);
        Assert.Same(first, WeaponAt(1));
        Assert.Contains("Open [button]", Show("Canvas/CaseWindow"));

        Spin();
        var second = Dropped(0);
        Run("tap Canvas/DropWindow/Sell", "tap Canvas/CaseWindow/Back");
        Assert.Equal(2, Weapons);
        // In this verbatim string \n stays a backslash and an n, as the info text holds them. The
        // expected total takes the starting weapon as worth 32 and money as starting at zero, so
        // after the second drop is sold the money equals its cost.
        Assert.Equal($@"2 WEAPONS\nCOST: {32 + first.cost:C2}\nOPENED: 2 CASES\nMONEY: {second.cost:C2}", TextOf("Canvas/Menu/Profile/Info"));
        Assert.Equal("20XP/30XP", TextOf("Canvas/Menu/Rank/XP"));
        // Two cases at 10 XP each give 20 of the 30 needed, so the bar is two thirds full.
        Assert.Equal(2 / 3f, Fill, 3);
    }

    [Fact]
    public void RouletteDrawsRaritiesByTheirChancesFromTheChosenCaseOnly()
    {
        ToMenu();
        ChooseCase(2);
        var drawn = new List<CaseWeapons>();
        for (int i = 0; i < 6; i++)
        {
            Spin();
            var strip = Children("Canvas/CaseWindow/Roulette").Select(o => o.GetComponent<WPreview>().weaponInfo).ToList();
            Assert.Equal(50, strip.Count);
            Assert.Contains(Dropped(2), strip);
            drawn.AddRange(strip);
            Run("tap Canvas/DropWindow/Sell");
            // Selling the drop that brings a promotion opens the rank-up window instead, as the
            // promotion test shows, so the drop is sold again after the window is closed.
            if (Shown("Canvas/RankUpWindow")) Run("tap Canvas/RankUpWindow/Close", "tap Canvas/DropWindow/Sell");
        }
        Assert.All(drawn, w => Assert.Contains(w, Gm.cases[2].weapons));
        double Share(WeaponRarity r) => drawn.Count(w => w.rarity == r) / (double)drawn.Count;
        Assert.InRange(Share(WeaponRarity.Blue), 0.57, 0.73);
        Assert.InRange(Share(WeaponRarity.Purple), 0.12, 0.26);
        Assert.InRange(Share(WeaponRarity.Pink), 0.07, 0.19);
        Assert.InRange(Share(WeaponRarity.Red), 0.005, 0.07);
        Assert.InRange(Share(WeaponRarity.Yellow), 0, 0.004);
    }

    [Fact]
    public void ThirdOpenedCasePromotesAndTheRankDropCanBeKept()
    {
        ToMenu();
        ChooseCase(1);
        for (int i = 0; i < 3; i++)
        {
            Assert.False(Shown("Canvas/RankUpWindow"));
            Spin();
            Run("tap Canvas/DropWindow/Sell");
        }
        Assert.Equal("RankUpWindow\n  OldImage <Rookie>\n  Old \"ROOKIE\"\n  NewImage <Apprentice>\n  New \"APPRENTICE\"\n  Close [button]\n    Label \"CLOSE\"",
            Show("Canvas/RankUpWindow").Replace("\r", ""));
        Assert.False(Shown("Canvas/CaseWindow"));

        Run("tap Canvas/RankUpWindow/Close");
        Assert.False(Shown("Canvas/RankUpWindow"));
        Assert.Contains("Sell [button]", Show("Canvas/DropWindow"));
        var name = TextOf("Canvas/DropWindow/Name");
        Run("tap Canvas/DropWindow/Get");
        Assert.Equal(2, Weapons);
        Assert.Equal(name, WeaponAt(1).name.ToUpper());
        Assert.True(Shown("Canvas/CaseWindow"));
        Run("tap Canvas/CaseWindow/Back");
        Assert.Equal("APPRENTICE", TextOf("Canvas/Menu/Rank/Name"));
        Assert.Equal("30XP/100XP", TextOf("Canvas/Menu/Rank/XP"));
        Assert.Equal("SCOUT", TextOf("Canvas/Menu/Rank/Next"));
    }

    [Fact]
    public void RankFollowsTheThresholdsOnLoadWithoutPromotionAndPromotesOnTheNextGain()
    {
        ToMenu();
        Run("quit");
        // Each tuple holds saved XP, rank, XP text, next rank and bar fill. The fill runs from the
        // rank's start to the next threshold, so 175 XP in 100–250 gives 75/150 = 0.5 and 90 XP in
        // 30–100 gives 60/70 = 6/7; the top rank shows MAX XP and a full bar.
        var ranks = new[] { (29f, "ROOKIE", "29XP/30XP", "APPRENTICE", 29 / 30f), (30f, "APPRENTICE", "30XP/100XP", "SCOUT", 0f),
            (175f, "SCOUT", "175XP/250XP", "RANGER", 0.5f), (4000f, "LEGEND", "4000XP/MAX XP", "EMPTINESS", 1f),
            (90f, "APPRENTICE", "90XP/100XP", "SCOUT", 6 / 7f) };
        foreach (var (xp, name, xpText, next, fill) in ranks)
        {
            Relaunch(save => save.XP = xp);
            Assert.Equal(name, TextOf("Canvas/Menu/Rank/Name"));
            Assert.Equal(xpText, TextOf("Canvas/Menu/Rank/XP"));
            Assert.Equal(next, TextOf("Canvas/Menu/Rank/Next"));
            Assert.Equal(fill, Fill, 3);
            Assert.False(Shown("Canvas/RankUpWindow"));
            Run("quit");
        }

        // The test expects the save to keep the last 90 XP, so one more case at 10 XP reaches 100
        // and promotes from Apprentice to Scout.
        Relaunch();
        ChooseCase(0);
        Spin();
        Run("tap Canvas/DropWindow/Sell");
        Assert.Contains("Old \"APPRENTICE\"", Show("Canvas/RankUpWindow"));
        Assert.Contains("New \"SCOUT\"", Show("Canvas/RankUpWindow"));
    }
}
