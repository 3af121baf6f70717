/*
 * Plays the jackpot after a relaunch with twelve cheap weapons. The seed passed to that launch is
 * what the asserted rival stakes, timings and winners rely on. A stake is picked in
 * JackpotInventory and placed, and the round then counts down, rolls, and gives the winner every
 * staked weapon. A lone bet makes the round reload and restart its countdown.
 */
using Xunit;

public class JackpotTests : GamesTest
{
    const string Window = "Canvas/JackpotWindow";

    /// <summary>Opens the jackpot and stakes the first count weapons of the inventory.</summary>
    void Stake(int count)
    {
        // Helper: opens the game, taps Bet, selects rows 0 to count−1 and places them.
        OpenGame("Jackpot");
        Run($"tap {Window}/Bet");
        TapItems("Canvas/JackpotInventory/Content", Range(0, count));
        Run("tap Canvas/JackpotInventory/Place");
    }

    [Fact]
    public void PlayerStakesUpToTenWeaponsAndAWinTakesEveryStake()
    {
        LaunchWithCheapWeapons(2);
        OpenGame("Jackpot");
        // Reopening inside the first second must not restart the countdown: two seconds later it
        // reads 22.
        Run($"tap {Window}/Back", "tap Canvas/GamesMenu/Jackpot", "wait 2");
        Assert.Equal("22 SEC", TextOf(Window + "/Time")); // one countdown, though reopened in its first second
        Run($"tap {Window}/Bet");
        // The eleventh tap is refused with an alert, and that row stays unselected.
        TapItems("Canvas/JackpotInventory/Content", Range(0, 11));
        Assert.Equal("THE MAXIMUM NUMBER OF ITEMS PER BID REACHED!", Alert());
        Assert.Equal("SELECTED 10 WEAPONS WORTH $3.25", TextOf("Canvas/JackpotInventory/Selected"));
        Assert.DoesNotContain("Selected", Show("Canvas/JackpotInventory/Content/10"));
        Run("tap Canvas/JackpotInventory/Place");
        // Ten of the twelve weapons are staked, leaving two.
        Assert.Equal(2, Weapons);
        Assert.Contains("ALICE</color> CONTRIBUTED 10 ITEMS WORTH <color=#1abc9cff>$3.25</color>", Show(Window + "/Bets"));
        // Leaving is refused while a stake is in the round.
        Assert.StartsWith("refused", Run($"tap {Window}/Back"));

        Run("wait 22");
        Assert.Equal("ROLLING...", TextOf(Window + "/Time"));
        Assert.Contains("QUASAR</color> CONTRIBUTED 3 ITEMS WORTH <color=#1abc9cff>$2.23</color>", Show(Window + "/Bets"));
        Run("wait 3.5");
        // 3.25 / (3.25 + 2.23) = 59.31%, and the profit is the rival's stake.
        Assert.Equal("LAST WINNER: ALICE - BET $3.25 (59.31%)\\nPROFIT - $2.23", TextOf(Window + "/Stats"));
        // 2 kept, plus 10 returned, plus 3 won, gives 15.
        Assert.Equal(15, Weapons);
        Assert.Equal(50, XP);

        // Closing the rank-up and drop windows starts a new countdown with no stakes from the
        // earlier round.
        Run("wait 4", "tap Canvas/RankUpWindow/Close", "tap Canvas/DropWindow/Get");
        Assert.EndsWith(" SEC", TextOf(Window + "/Time"));
        Assert.Equal(0, Count(Window + "/Bets", "ALICE"));
    }

    [Fact]
    public void LoneBetReloadsThenChancesAndTokensFollowTheStakesAndALossKeepsNothing()
    {
        LaunchWithCheapWeapons(5);
        Stake(10);
        // With a single stake the round reloads, then counts down 30 seconds.
        Run("wait 13");
        Assert.Equal("RELOADING...", TextOf(Window + "/Time"));
        Run("wait 2");
        Assert.Equal("30 SEC", TextOf(Window + "/Time"));

        Run("wait 30.5");
        Assert.Equal("ROLLING...", TextOf(Window + "/Time"));
        // $3.25 gets tokens 0..32 and Marble's $47.19 tokens 33..504: chances 6.44% and 93.56%.
        Assert.Contains("ALICE</color> CONTRIBUTED 10 ITEMS", Show(Window + "/Bets/0"));
        Assert.Equal("CHANCE: 6.44%", TextOf(Window + "/Bets/0/Chance"));
        Assert.Equal("CHANCE: 93.56%", TextOf(Window + "/Bets/1/Chance"));
        var foxes = Count(Window + "/Roulette", "<Fox>");
        // The strip holds 50 entries shared between the two stakes, and the 6.44% side gets
        // between 1 and 8 of them.
        Assert.Equal(50, foxes + Count(Window + "/Roulette", "<Marble>"));
        Assert.InRange(foxes, 1, 8);

        Run("wait 4");
        Assert.Equal("LAST WINNER: MARBLE - BET $47.19 (93.56%)\\nPROFIT - $3.25", TextOf(Window + "/Stats"));
        // A loss keeps only the 2 unstaked weapons and gives no XP.
        Assert.Equal(2, Weapons);
        Assert.Equal(0, XP);
    }

    [Fact]
    public void ALastStakeOfOneTokenCanStillBeDrawn()
    {
        LaunchWithCheapWeapons(2);
        OpenGame("Jackpot");
        // The bet is placed about a second before rolling, so the single $0.03 item joins the
        // round as its last stake.
        Run("wait 23.1", $"tap {Window}/Bet", "tap Canvas/JackpotInventory/Content/0",
            "tap Canvas/JackpotInventory/Place", "wait 1.2");
        Assert.Equal("ROLLING...", TextOf(Window + "/Time"));
        // Quasar's $2.23 holds tokens 0..22 and the last stake, $0.03, token 23 alone.
        Assert.Contains("ALICE</color> CONTRIBUTED 1 ITEMS WORTH <color=#1abc9cff>$0.03", Show(Window + "/Bets/1"));
        // Even one token out of 24 must get at least one strip entry.
        Assert.InRange(Count(Window + "/Roulette", "<Fox>"), 1, 10);
    }
}
