using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Set-ups played as a user plays them, for the contract and the games: the twelve cheapest
/// weapons (all Blue, $4.98 together) or the daily reward of seed 6, a $725 weapon; then a new
/// launch with the seed the test needs.
/// </summary>
public abstract class GamesTest : GameTest
{
    /// <summary>Sells the daily reward, buys the twelve cheapest weapons; the inventory stays open.</summary>
    protected void BuyCheapWeapons()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory", "tap Canvas/InventoryWindow/Content/0",
            "tap Canvas/InventoryWindow/Content/0/Functions/Sell", "tap Canvas/AlertWindow/SellButtons/Yes",
            "tap Canvas/InventoryWindow/Market", "wait 1");
        for (int i = 0; i < 12; i++) Run($"tap Canvas/MarketWindow/Content/{i}/Buy");
        Run("tap Canvas/MarketWindow/Back");
        Assert.Equal("12 WEAPONS", TextOf("Canvas/InventoryWindow/Count"));
    }

    /// <summary>Buys the weapons, quits (saving) and launches again with this seed, up to the menu.</summary>
    protected void LaunchWithCheapWeapons(int seed)
    {
        BuyCheapWeapons();
        Run("tap Canvas/InventoryWindow/Back");
        Relaunch(seed);
    }

    /// <summary>
    /// Takes the daily reward of seed 6, the Yellow Verdant Dryad ($725, 58000 coins once
    /// deposited), then launches again with this seed, up to the menu.
    /// </summary>
    protected void LaunchWithDryad(int seed)
    {
        Restart(6);
        ToMenu();
        Relaunch(seed);
    }

    void Relaunch(int seed)
    {
        Run("quit");
        Restart(seed);
        Run("wait 7");
    }

    /// <summary>Deposits these weapons for coins through the deposit window of the open game.</summary>
    protected void Deposit(string depositButton, params int[] indexes)
    {
        Run("tap " + depositButton);
        TapItems("Canvas/DepositWindow/Content", indexes);
        Run("tap Canvas/DepositWindow/Deposit");
    }

    protected void OpenGame(string name) => Run("tap Canvas/Menu/Buttons/Games", "tap Canvas/GamesMenu/" + name);

    /// <summary>Taps each item of a list, by index.</summary>
    protected void TapItems(string list, params int[] indexes)
    {
        foreach (var i in indexes) Assert.Equal("", Run($"tap {list}/{i}"));
    }

    protected static int[] Range(int from, int count) => Enumerable.Range(from, count).ToArray();

    /// <summary>The alert's text, after which OK closes it.</summary>
    protected string Alert()
    {
        var text = TextOf("Canvas/AlertWindow/Text");
        Assert.Equal("", Run("tap Canvas/AlertWindow/Back"));
        return text;
    }

    /// <summary>How many times a text occurs in what show prints below path.</summary>
    protected int Count(string path, string text) => Regex.Matches(Show(path), Regex.Escape(text)).Count;

    protected static float XP => Game_Data.data.XP;
    protected static int Coins => Game_Data.data.coins;
}
