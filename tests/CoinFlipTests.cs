/*
 * Plays the coin-flip game against bots. It creates a bet from chosen inventory items, joins a
 * listed bet within its stake range, cancels, and waits for bots to post or join bets. Amounts are
 * read back from the list and window texts with Dollars, and outcomes are checked through the
 * weapon count and XP.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CoinFlipTests : GamesTest
{
    const string Inv = "Canvas/CoinFlipInventory", Window = "Canvas/CoinFlipWindow";

    /// <summary>
    /// Collects every dollar amount in order, so the list text "COST: $2.50 … $2.25 - $2.75" gives
    /// 2.5, 2.25 and 2.75; null text gives an empty array.
    /// </summary>
    static double[] Dollars(string text) => Regex.Matches(text ?? "", @"\$([\d,.]+)")
        .Cast<Match>().Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void JoinABotsBetCreateOneCancelItAndLetABotJoin()
    {
        LaunchWithCheapWeapons(2);
        OpenGame("CoinFlip");
        Run("tap Canvas/CoinFlipList/Create");
        TapItems(Inv + "/Content", Range(0, 11));
        Assert.Contains("[button, not interactable]", Show(Inv + "/Create"));
        Assert.Contains("<color=#eb4b4b>MAX COUNT: 10</color>", TextOf(Inv + "/Info"));
        Run($"tap {Inv}/Back", "wait 23");

        // Zephyr's one item of $2.50 takes stakes from $2.25 to $2.75.
        Assert.Equal("1 ITEMS\\nCOST: $2.50\\nNEEDS: \\n$2.25 - $2.75", TextOf("Canvas/CoinFlipList/Content/0/Info"));
        Run("tap Canvas/CoinFlipList/Content/0/Join");
        Assert.Equal("JOIN", TextOf(Inv + "/Create/Label"));
        TapItems(Inv + "/Content", 0);
        Assert.Contains("not interactable", Show(Inv + "/Create"));
        TapItems(Inv + "/Content", 0, 11, 10, 9); // $2.51
        Run($"tap {Inv}/Create");
        Assert.Equal("Zephyr", TextOf(Window + "/Side1/Name"));
        // The chance is the player's share of the pot: 2.51 / (2.51 + 2.50) = 50.1%.
        Assert.Equal("BET : $2.51\\nCHANCE : 50.1%", TextOf(Window + "/Side0/Info"));
        Run("wait 10");
        Assert.Equal(9, Weapons); // lost: the three staked weapons are gone
        Run($"tap {Window}/Close");

        Run("tap Canvas/CoinFlipList/Create", $"tap {Inv}/Side1");
        TapItems(Inv + "/Content", 0);
        Assert.Contains("not interactable", Show(Inv + "/Create")); // $0.03 is under the $1 minimum
        TapItems(Inv + "/Content", 8, 7);
        Run($"tap {Inv}/Create", "wait 1");
        // With side 1 chosen, the player's own name shows there. With no opponent yet, Close reads
        // CANCEL, and cancelling returns the stake.
        Assert.Equal("Alice", TextOf(Window + "/Side1/Name"));
        Assert.Equal("CANCEL", TextOf(Window + "/Close/Label"));
        Run($"tap {Window}/Close");
        Assert.Equal(9, Weapons);
        Assert.Equal("CREATE BET", TextOf("Canvas/CoinFlipList/Create/Label"));

        Run("tap Canvas/CoinFlipList/Create");
        TapItems(Inv + "/Content", 0, 8, 7); // $1.22
        Run($"tap {Inv}/Create", "wait 6");
        Assert.Equal("Marble", TextOf(Window + "/Side1/Name"));
        // Marble's $1.09 fits because a cost under $2 has a $1 minimum rather than 0.9 × 1.22; its
        // chance is 1.09 / 2.31 = 47.19%.
        Assert.Equal("$1.09 : BET\\n47.19% : CHANCE", TextOf(Window + "/Side1/Info"));
        Run("wait 10");
        Assert.Equal(13, Weapons); // won: Marble's four weapons added
        Assert.Equal(30, XP);
    }

    [Fact]
    public void ABotJoinsWithinTenPercentAndTheWinnerTakesBothStakes()
    {
        LaunchWithCheapWeapons(3);
        OpenGame("CoinFlip");
        Run("wait 5");
        foreach (var bet in Enumerable.Range(0, 6).Select(i => TextOf($"Canvas/CoinFlipList/Content/{i}/Info")).Where(t => t != null))
        {
            var d = Dollars(bet); // cost, min, max: 10% either way, but never under $1 for a cost under $2
            // For example, a $1.50 bet allows $1.00 to $1.65, and a $2.50 bet allows $2.25 to
            // $2.75.
            Assert.Equal(d[0] < 2 ? 1 : Math.Round(d[0] * 0.9, 2), d[1], 2);
            Assert.Equal(Math.Round(d[0] * 1.1, 2), d[2], 2);
        }

        Run("tap Canvas/CoinFlipList/Create");
        TapItems(Inv + "/Content", 11, 10, 9, 8, 7); // $3.70
        Run($"tap {Inv}/Create", "wait 12");
        var bot = Dollars(TextOf(Window + "/Side1/Info"))[0];
        Assert.InRange(bot, 3.70 * 0.9, 3.70 * 1.1);
        // For example, a $3.60 bot stake gives 370 / 7.30 ≈ 50.68%.
        Assert.Contains($"CHANCE : {370 / (3.70 + bot):#.##}%", TextOf(Window + "/Side0/Info"));
        var botItems = Count(Window + "/Side1/Weapons", "CoinFlipWeapon");
        Run("wait 10");
        Assert.Equal(30, XP); // won: the bot's weapons join the player's own
        Assert.Equal(12 + botItems, Weapons);
    }
}
