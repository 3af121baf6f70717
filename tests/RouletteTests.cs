/*
 * Plays roulette on coins deposited from weapons. It sets the stake by typing and by the Plus,
 * Double, Half and Max buttons, places it on at most two of red, black and green, spins, and reads
 * the result from the LastNumbers strip. The launch seed is what the spun numbers rely on.
 */
using Xunit;

public class RouletteTests : GamesTest
{
    const string Controls = "Canvas/RouletteWindow/Controls";

    /// <summary>Spins, waits for the strip to stop (closing a promotion) and returns the number it stopped on.</summary>
    int Spin(int spinsBefore)
    {
        Run($"tap {Controls}/Spin", "wait 20");
        if (TextOf("Canvas/RankUpWindow/New") != null) Run("tap Canvas/RankUpWindow/Close", "tap Canvas/DropWindow/Get");
        return int.Parse(TextOf($"Canvas/RouletteWindow/LastNumbers/{spinsBefore}/Number"));
    }

    [Fact]
    public void DepositBetOnTwoColoursAndSpin()
    {
        LaunchWithCheapWeapons(1);
        OpenGame("Roulette");
        Run($"tap {Controls}/Deposit");
        // The second tap on row 10 deselects it, leaving rows 0 and 11; 72.8 coins show as 72.
        TapItems("Canvas/DepositWindow/Content", 0, 11, 10, 10);
        Assert.Equal("SELECTED 2 WEAPONS WORTH 72", TextOf("Canvas/DepositWindow/Selected")); // ($0.03 + $0.88) * 80
        Run("tap Canvas/DepositWindow/Deposit");
        Assert.Equal("BALANCE: 72", TextOf(Controls + "/Balance"));
        Assert.Equal(10, Weapons);

        Run($"tap {Controls}/BetRed");
        // Both an empty bet and a negative bet count as zero.
        Assert.Equal("YOUR BET EQUALS TO ZERO.", Alert());
        Run($"type {Controls}/Bet -50", $"tap {Controls}/BetRed");
        Assert.Equal("YOUR BET EQUALS TO ZERO.", Alert());
        Run($"type {Controls}/Bet 1000");
        Assert.Equal("YOUR BET EXCEEDS THE NUMBER OF COINS THAT YOU HAVE.", Alert());
        // A bet over the balance resets the input to 0.
        Assert.Contains("[input: 0]", Show(Controls + "/Bet"));
        // 5 + 10 = 15, doubled to 30, halved back to 15.
        Run($"type {Controls}/Bet 5", $"tap {Controls}/Plus10", $"tap {Controls}/Double", $"tap {Controls}/Half");
        Assert.Contains("[input: 15]", Show(Controls + "/Bet"));
        // 15 + 100 = 115 is more than the 72 coins held.
        Run($"tap {Controls}/Plus100");
        Assert.Equal("YOUR BET EXCEEDS THE NUMBER OF COINS THAT YOU HAVE.", Alert());

        Run($"tap {Controls}/BetRed", $"tap {Controls}/BetBlack", $"tap {Controls}/BetGreen");
        Assert.Equal("THE MAXIMUM NUMBER OF COLORS TO BET - 2.", Alert());
        // Red and black each get a second 15; a third red stake needs 15 but only 12 remain.
        Run($"tap {Controls}/BetRed", $"tap {Controls}/BetBlack", $"tap {Controls}/BetRed");
        Assert.Equal("NOT ENOUGH COINS TO BET.", Alert());
        Assert.Equal("30", TextOf(Controls + "/RedStake"));
        Assert.Equal("30", TextOf(Controls + "/BlackStake"));
        Assert.Equal("BALANCE: 12", TextOf(Controls + "/Balance"));
        Assert.StartsWith("refused", Run($"tap {Controls}/Back"));

        Assert.Equal(1, Spin(0)); // red: 30 on red comes back doubled
        // The 30 on red returns 60, the black stake is lost, and 12 + 60 = 72.
        Assert.Equal("BALANCE: 72", TextOf(Controls + "/Balance"));
        Assert.Equal(15, XP);
        Assert.Equal("0", TextOf(Controls + "/RedStake"));
        Assert.Contains("Spin [button, not interactable]", Show(Controls));
        // Max fills in the whole balance of 72.
        Run($"tap {Controls}/Max");
        Assert.Contains("[input: 72]", Show(Controls + "/Bet"));
    }

    [Fact]
    public void RedAndBlackPayTwiceGreenFourteenTimesAndEachColourIsCapped()
    {
        LaunchWithDryad(8);
        OpenGame("Roulette");
        Deposit(Controls + "/Deposit", 0);
        Assert.Equal(58000, Coins);
        // Two 6000 stakes on red would total 12000, over the 10000 cap, so red keeps only the
        // first.
        Run($"type {Controls}/Bet 6000", $"tap {Controls}/BetRed", $"tap {Controls}/BetRed");
        Assert.Equal("MAX BET: 10000 COINS.\\nYOUR BET: 12000 COINS.", Alert());
        Assert.Equal("6000", TextOf(Controls + "/RedStake"));

        Run($"type {Controls}/Bet 100", $"tap {Controls}/BetBlack");
        Assert.Equal(11, Spin(0)); // black: the 100 on black comes back doubled, the 6000 on red is lost
        Assert.Equal(58000 - 6100 + 200, Coins);
        Run($"tap {Controls}/BetGreen", $"tap {Controls}/BetRed");
        Assert.Equal(0, Spin(1)); // green: the 100 on green comes back fourteen times, the 100 on red is lost
        Assert.Equal(52100 - 200 + 1400, Coins);
        // Each winning spin has raised XP, reaching 30 after two spins.
        Assert.Equal(30, XP);
    }
}
