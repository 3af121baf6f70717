/*
 * Drives the inventory and market windows through Player commands from the menu that ToMenu
 * reaches, where the inventory holds only the daily reward, and then checks both the shown text
 * and Game_Data.data. A sale is confirmed in an alert and pays 80% of the weapon's cost. The
 * market lists every case weapon, cheapest first, and buys with money or coins; PayCoins and
 * PayMoney switch which price label each row shows. Tests that need coins either deposit the
 * reward through roulette or edit the stopped game's save and relaunch.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : PlayTest
{
    /// <summary>
    /// Both prefixes end in a slash, so a child path is built by plain concatenation.
    /// </summary>
    const string Inv = "Canvas/InventoryWindow/", Market = "Canvas/MarketWindow/";

    /// <summary>
    /// Needs the inventory window open; selects row 0, opens its Sell function and confirms, so it
    /// removes whichever weapon is first.
    /// </summary>
    void SellFirstWeapon() => Run("tap " + Inv + "Content/0", "tap " + Inv + "Content/0/Functions/Sell", "tap Canvas/AlertWindow/SellButtons/Yes");

    [Fact]
    public void SellingAsksToConfirmThenPaysItsShareAndRemovesTheWeapon()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory");
        Assert.Equal("1 WEAPONS", TextOf(Inv + "Count"));
        Assert.Contains("InventoryPreview(Clone) <Ember Ibis> [button]", Show(Inv + "Content"));
        // Tapping a row reveals its Functions panel, and Cancel hides it again without selling
        // anything.
        Run("tap " + Inv + "Content/0");
        Assert.Contains("Contract [button]", Show(Inv + "Content/0/Functions"));
        Assert.Contains("Cancel [button]", Show(Inv + "Content/0/Functions"));
        Run("tap " + Inv + "Content/0/Functions/Cancel");
        Assert.False(Shown(Inv + "Content/0/Functions"));

        Run("tap " + Inv + "Content/0", "tap " + Inv + "Content/0/Functions/Sell");
        Assert.Equal("SELLING", TextOf("Canvas/AlertWindow/Head"));
        // $25.60 is 80% of the $32.00 cost that the menu shows for this daily reward; the alert
        // also hides the inventory window.
        Assert.Contains("EMBER IBIS</COLOR> FOR <COLOR=#2ECC71>$25.60</COLOR>?", TextOf("Canvas/AlertWindow/Text"));
        Assert.False(Shown("Canvas/InventoryWindow"));
        // No only closes the alert: the weapon stays and money remains zero.
        Run("tap Canvas/AlertWindow/SellButtons/No");
        Assert.False(Shown("Canvas/AlertWindow"));
        Assert.Equal(1, Weapons);
        Assert.Equal(0, Game_Data.data.money);

        SellFirstWeapon();
        Assert.Equal(0, Weapons);
        // Money is compared to six decimal places rather than exactly.
        Assert.Equal(25.6, Game_Data.data.money, 6);
        Assert.Equal("0 WEAPONS", TextOf(Inv + "Count"));
        Run("tap " + Inv + "Back");
        Assert.Equal(@"0 WEAPONS\nCOST: $0.00\nOPENED: 0 CASES\nMONEY: $25.60", TextOf("Canvas/Menu/Profile/Info"));
    }

    [Fact]
    public void SaleOfAnyListedWeaponPaysEightyPercentOfThatOne()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory");
        // Selling the reward first gives the money that pays for the three purchases below.
        SellFirstWeapon();
        Run("tap " + Inv + "Market", "wait 1");
        // The indexes are positions in the cost-ordered market list, so three distinct weapons are
        // bought.
        foreach (var i in new[] { 12, 20, 22 }) Run($"tap {Market}Content/{i}/Buy");
        Run("tap " + Market + "Back");
        var before = Game_Data.data.money;
        // Names are captured before the sale because row indexes shift once a weapon is removed.
        var names = Enumerable.Range(0, 3).Select(i => WeaponAt(i).name).ToList();

        // Row 2's functions are opened first, then row 1's; only the last row tapped may keep its
        // panel open.
        Run("tap " + Inv + "Content/2", "tap " + Inv + "Content/1", "tap " + Inv + "Content/1/Functions/Sell");
        Assert.False(Player.Find(Inv + "Content/2/Functions").activeSelf);
        // Single looks the name up across all cases and throws if it is missing or appears twice.
        var cost = Gm.cases.SelectMany(c => c.weapons).Single(w => w.name == names[1]).cost;
        Assert.Contains($"{cost * 0.8:C2}", TextOf("Canvas/AlertWindow/Text"));
        Run("tap Canvas/AlertWindow/SellButtons/Yes");
        Assert.Equal(before + cost * 0.8, Game_Data.data.money, 6);
        // The surviving rows close the gap left at index 1 and keep their order.
        Assert.Equal(new[] { names[0], names[2] }, Enumerable.Range(0, 2).Select(i => WeaponAt(i).name));
        Assert.Equal("2 WEAPONS", TextOf(Inv + "Count"));
    }

    [Fact]
    public void MarketplaceBuysWithMoneyOrCoinsAndRefusesWithoutEnough()
    {
        ToMenu();
        // Depositing the only weapon into roulette leaves no weapons and no money, and its value
        // becomes coins: $32.00 times 80 is 2560.
        Run("tap Canvas/Menu/Buttons/Games", "tap Canvas/GamesMenu/Roulette", "tap Canvas/RouletteWindow/Controls/Deposit",
            "tap Canvas/DepositWindow/Content/0", "tap Canvas/DepositWindow/Deposit", "tap Canvas/RouletteWindow/Controls/Back",
            "tap Canvas/GamesMenu/Back", "tap Canvas/Menu/Buttons/Inventory", "tap " + Inv + "Market", "wait 1");
        Assert.Equal("$0.00", TextOf(Market + "Money"));
        Assert.Equal("2560", TextOf(Market + "Coins"));
        Assert.Equal(36, Children(Market + "Content").Count);
        Assert.Equal("Ember Finch", TextOf(Market + "Content/0/Name"));
        Assert.Equal("BUY ITEM: $0.03", TextOf(Market + "Content/0/Cost"));

        // With $0.00, even the $0.03 item is refused and nothing is added.
        Run($"tap {Market}Content/0/Buy");
        Assert.Equal("NOT ENOUGH MONEY!", TextOf("Canvas/AlertWindow/Text"));
        Assert.Equal(0, Weapons);
        Run("tap Canvas/AlertWindow/Back");

        Run($"tap {Market}PayCoins");
        Assert.Equal("BUY ITEM: 3", TextOf(Market + "Content/0/CoinCost"));
        Assert.False(Shown(Market + "Content/0/Cost"));
        // Row 25 costs 2240 coins, since 2560 − 2240 leaves the 320 checked below; money is
        // untouched.
        Run($"tap {Market}Content/25/Buy");
        Assert.Equal("Glacier Walrus", WeaponAt(0).name);
        Assert.Equal("320", TextOf(Market + "Coins"));
        Assert.Equal(0, Game_Data.data.money);

        Run($"tap {Market}Back");
        // The Walrus sells for 80% of $22.40, which is $17.92; buying row 0 for $0.03 leaves
        // $17.89, and coins stay at 320.
        SellFirstWeapon();
        Run("tap " + Inv + "Market", "wait 1", $"tap {Market}PayMoney", $"tap {Market}Content/0/Buy");
        Assert.Equal("Ember Finch", WeaponAt(0).name);
        Assert.Equal("$17.89", TextOf(Market + "Money"));
        Assert.Equal(320, Game_Data.data.coins);
    }

    [Fact]
    public void MarketListsEveryWeaponOnceCheapestFirstWithCoinPricesAHundredTimesTheCost()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory", "tap " + Inv + "Market", "wait 1", $"tap {Market}PayCoins");
        var all = Gm.cases.SelectMany(c => c.weapons).ToList();
        var listed = Children(Market + "Content").Select(o => o.GetComponent<MarketWeapon>()).ToList();
        // Each row's MarketWeapon carries a caseID and weaponID that map back to its catalogue
        // entry.
        var weapons = listed.Select(m => Gm.cases[m.weaponInfo.caseID].weapons[m.weaponInfo.weaponID]).ToList();
        // Sequence equality with the cost-sorted catalogue shows that every weapon is listed
        // exactly once, cheapest first.
        Assert.Equal(all.OrderBy(w => w.cost), weapons);
        Assert.All(listed.Zip(weapons, (m, w) => (m, w)), p =>
        {
            Assert.Equal(p.w.name, p.m.weaponName.text);
            Assert.Equal("BUY ITEM: " + p.w.cost * 100, p.m.weaponCoinCost.text);
            Assert.True(p.m.weaponCoinCost.gameObject.activeSelf && !p.m.weaponCost.gameObject.activeSelf);
        });
        // A new profile has no coins either, yet the refusal text still says money.
        Run($"tap {Market}Content/0/Buy");
        Assert.Equal("NOT ENOUGH MONEY!", TextOf("Canvas/AlertWindow/Text"));
        Assert.Equal(1, Weapons);

        Run("tap Canvas/AlertWindow/Back", $"tap {Market}PayMoney");
        // The row objects captured earlier are reused here, so the toggle flips the existing rows
        // rather than rebuilding them.
        Assert.All(listed, m => Assert.True(m.weaponCost.gameObject.activeSelf && !m.weaponCoinCost.gameObject.activeSelf));
    }

    [Fact]
    public void ReopenedMarketShowsThePricesOfTheWalletInUse()
    {
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory", "tap " + Inv + "Market", "wait 1", $"tap {Market}PayCoins",
            $"tap {Market}Back", "tap " + Inv + "Market", "wait 1");
        // Leaving in coin mode and reopening keeps coin prices on the rows.
        Assert.Equal("BUY ITEM: 3", TextOf(Market + "Content/0/CoinCost"));
    }

    [Fact]
    public void CoinPricesTakeExactlyTheCoinsShown()
    {
        ToMenu();
        // Quitting writes the save that Relaunch then edits before the next launch reads it.
        Run("quit");
        Relaunch(save => save.coins = 875);
        Run("tap Canvas/Menu/Buttons/Inventory", "tap " + Inv + "Market", "wait 1", $"tap {Market}PayCoins");
        Assert.Equal("BUY ITEM: 820", TextOf(Market + "Content/22/CoinCost"));
        Assert.Equal("BUY ITEM: 55", TextOf(Market + "Content/7/CoinCost"));
        // 820 + 55 uses all 875 coins, leaving exactly zero; with the reward, that makes three
        // weapons.
        Run($"tap {Market}Content/22/Buy", $"tap {Market}Content/7/Buy");
        Assert.Equal("0", TextOf(Market + "Coins"));
        Assert.Equal(3, Weapons);
    }
}
