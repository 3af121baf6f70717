/*
 * Plays the mines game on coins deposited from weapons. It covers bet limits, choosing a bomb
 * count, opening tiles, and cashing out or hitting a bomb. The console prints a welcome, results
 * and a hint, and after game 5 a cleanup disables Play for a few seconds. The launch seed is what
 * the bomb positions and hints rely on.
 */
using Xunit;

public class MinesTests : GamesTest
{
    const string Window = "Canvas/MinesWindow";

    /// <summary>
    /// Inside this class, the name Console means this console text, not System.Console.
    /// </summary>
    string Console => TextOf(Window + "/Console");

    [Fact]
    public void DepositBetOpenTilesCashOutOrBlowUpAndTheConsoleHelpsThenCleansUp()
    {
        LaunchWithCheapWeapons(1);
        OpenGame("Mines");
        Assert.Contains("Welcome to the Mines Game!", Console);
        // Six of the twelve weapons become coins: $4.12 × 80 = 329.6, shown as 329.
        Deposit(Window + "/Deposit", Range(6, 6));
        Assert.Equal("BALANCE: 329", TextOf(Window + "/Balance")); // $4.12 * 80
        Assert.Equal(6, Weapons);

        Run($"type {Window}/Bet 1000");
        Assert.Equal("YOUR BET EXCEEDS THE NUMBER OF COINS THAT YOU HAVE.", Alert());
        Run($"type {Window}/Bet 50");
        Assert.Equal("MINIMUM BET: 100 COINS.\\nYOUR BET: 50 COINS.", Alert());
        Assert.Contains("[input: 100]", Show(Window + "/Bet"));
        // An empty typed bet leaves the input at the 100 set after the refusal.
        Run($"type {Window}/Bet 150", $"type {Window}/Bet");
        Assert.Contains("[input: 100]", Show(Window + "/Bet"));

        // Starting a game with 3 bombs takes the 100 bet at once: 329 − 100 = 229.
        Run($"tap {Window}/Bombs3", $"tap {Window}/Play");
        Assert.Equal("CASH OUT", TextOf(Window + "/Play/Label"));
        Assert.Equal("BALANCE: 229", TextOf(Window + "/Balance"));
        Assert.StartsWith("refused", Run($"tap {Window}/Back"));
        Run($"tap {Window}/Area/0", $"tap {Window}/Area/1");
        Assert.Equal("+18", TextOf(Window + "/Area/1/Coins"));
        // The total stake is the bet plus both tile rewards: 100 + 13 + 18 = 131.
        Assert.Equal("131", TextOf(Window + "/TotalStake"));
        Run($"tap {Window}/Play");
        // Cashing out adds it all back: 229 + 131 = 360.
        Assert.Equal("BALANCE: 360", TextOf(Window + "/Balance"));
        Assert.Contains("You cashed out <b>131</b> coins!", Console);
        Assert.Equal(6, XP);

        // The hint counts tiles from 1, so tile 17 is Area/16.
        Run($"tap {Window}/Play", "wait 1.5");
        Assert.Contains("Console Trashman: Hey, dude! I saw one bomb on <b>17</b> tile.", Console);
        Run($"tap {Window}/Area/16");
        Assert.Contains("Bomb", Show(Window + "/Area/16"));
        // Hitting a bomb reveals all three bombs, and 360 − 100 = 260 remain.
        Assert.Equal(3, Count(Window + "/Area", "Bomb"));
        Assert.Contains("You blew up on the bomb and lost <b>100</b> coins...", Console);
        Assert.Equal("BALANCE: 260", TextOf(Window + "/Balance"));

        // Games 3 to 5 are each cashed out with no tile opened, which leaves the balance
        // unchanged.
        for (int game = 3; game <= 5; game++) Run($"tap {Window}/Play", "wait 1.5", $"tap {Window}/Play");
        Assert.Contains("> Game #5 was ended!</color>\\n<color=#3498db>Console Trashman: Hi! Now I have to clean everything here.", Console);
        Assert.Contains("Play [button, not interactable]", Show(Window));
        Run("wait 3");
        // When the cleanup ends, the console holds only its closing line and Play is enabled
        // again.
        Assert.Equal("\\n<color=#3498db>Console Trashman: Done!</color>", Console);
        Assert.Contains("Play [button]", Show(Window));
        Assert.Equal("BALANCE: 260", TextOf(Window + "/Balance"));
    }

    [Fact]
    public void TilesPayByBombCountAndBetBombsAvoidOpenedTilesAndTheLastSafeTileCashesOut()
    {
        LaunchWithDryad(1);
        OpenGame("Mines");
        Deposit(Window + "/Deposit", 0);
        Assert.Equal(58000, Coins);
        Run($"type {Window}/Bet 10001");
        Assert.Equal("MAXIMUM BET: 10000 COINS.\\nYOUR BET: 10001 COINS.", Alert());

        // 5 bombs, 150 coins: 5 * 150 / 20 = 37 (whole coins), then 37 * sqrt(n) for the n-th tile.
        Run($"tap {Window}/Bombs5", $"type {Window}/Bet 150", $"tap {Window}/Play");
        Assert.Equal("37", TextOf(Window + "/NextReward"));
        var tiles = new[] { 0, 1, 3, 4 };
        foreach (var t in tiles) Run($"tap {Window}/Area/{t}");
        // 37, then 37·√2 ≈ 52, 37·√3 ≈ 64 and 37·√4 = 74, totalling 227.
        Assert.Equal(new[] { "+37", "+52", "+64", "+74" }, System.Array.ConvertAll(tiles, t => TextOf($"{Window}/Area/{t}/Coins")));
        Run($"tap {Window}/Play");
        Assert.Equal(58000 + 227, Coins);
        Assert.Equal(13, XP); // sqrt(150 * 3 * 4) / pi
        // After cashing out, all five bombs are shown, none of them on an opened tile.
        Assert.Equal(5, Count(Window + "/Area", "Bomb"));
        foreach (var t in tiles) Assert.DoesNotContain("Bomb", Show($"{Window}/Area/{t}"));

        // 24 bombs leave one safe tile (tile 4 here): opening it cashes out 24 times the bet.
        Run($"tap {Window}/Bombs24", $"type {Window}/Bet 100", $"tap {Window}/Play", "wait 1.5", $"tap {Window}/Area/3");
        Assert.Contains("Congratulations! You have bypassed all the bombs!", Console);
        // 24 bombs times the 100 bet pays 2400, and XP rises from 13 to 23.
        Assert.Equal(58227 + 2400, Coins);
        Assert.Equal(23, XP);
        Assert.Equal(24, Count(Window + "/Area", "Bomb"));
        Assert.Equal("PLAY", TextOf(Window + "/Play/Label"));
    }

    [Fact]
    public void ABetUnderTheMinimumStakesTheMinimum()
    {
        LaunchWithDryad(1);
        OpenGame("Mines");
        Deposit(Window + "/Deposit", 0);
        // 300 is accepted and 50 refused; Play then stakes the minimum, 58000 − 100 = 57900.
        Run($"type {Window}/Bet 300", $"type {Window}/Bet 50");
        Assert.Equal("MINIMUM BET: 100 COINS.\\nYOUR BET: 50 COINS.", Alert());
        Run($"tap {Window}/Play");
        Assert.Equal("BALANCE: 57900", TextOf(Window + "/Balance"));
    }
}
