/*
 * Plays the contract trade-up. Ten inventory weapons of one rarity are dragged from a paged pool
 * into slots, then made out through a window of typed messages. They are traded for one weapon of
 * the next rarity, which can be kept or sold. Helpers drag the first pool entry, find a weapon
 * across all cases by its upper-cased name, and run the make-out sequence with its waits.
 */
using System.Linq;
using Xunit;

public class ContractTests : GamesTest
{
    const string Window = "Canvas/ContractWindow";

    static CaseWeapons Named(string upperName) =>
        Game_Data.gm.cases.SelectMany(c => c.weapons).First(w => w.name.ToUpper() == upperName);

    void DragToSlots(int times)
    {
        // An empty reply means the drag was accepted; any other reply fails the test.
        for (int i = 0; i < times; i++) Assert.Equal("", Run($"drag {Window}/Pool/0 {Window}/Slots"));
    }

    /// <summary>Types the first messages, then accepts and hurries the rest.</summary>
    void MakeOutAndAccept() =>
        Run($"tap {Window}/MakeOut", "wait 10", "tap Canvas/MakeOutWindow/Accept", "tap Canvas/MakeOutWindow/Skip", "wait 10");

    [Fact]
    public void ContractTradesTenWeaponsForOneOfTheNextRarity()
    {
        BuyCheapWeapons();
        Run("tap Canvas/InventoryWindow/Content/0", "tap Canvas/InventoryWindow/Content/0/Functions/Contract");
        Assert.Equal(10, Count(Window + "/Pool", "ContractPreview"));
        // The twelve bought weapons fill a first pool page of ten and a second page of two.
        Run($"tap {Window}/Next");
        Assert.Equal(2, Count(Window + "/Pool", "ContractPreview"));
        Run($"tap {Window}/Previous", $"tap {Window}/Pool/0");
        Assert.Equal("EMBER COLLECTION", TextOf("Canvas/CollectionWindow/Name"));
        Run("tap Canvas/CollectionWindow/Back");

        DragToSlots(9);
        // With nine of ten slots filled, the last slot stays empty and unusable and MakeOut is
        // refused; tapping a filled slot empties it for the next drag.
        Assert.Contains("9 [button, not interactable]", Show(Window + "/Slots"));
        Assert.StartsWith("refused", Run($"tap {Window}/MakeOut"));
        Run($"tap {Window}/Slots/0");
        Assert.Equal("WEAPONS\\n8/10", TextOf(Window + "/Count"));
        Assert.Contains("0 [button, not interactable]", Show(Window + "/Slots"));
        DragToSlots(2);
        Assert.Equal("WEAPONS\\n10/10", TextOf(Window + "/Count"));

        Run($"tap {Window}/MakeOut", "wait 3");
        // Accept is refused while the messages are still being typed, and cancelling leaves the
        // slots and all twelve weapons as they were.
        Assert.StartsWith("refused", Run("tap Canvas/MakeOutWindow/Accept"));
        Run("wait 7");
        Assert.Contains("> Logined User: Alice...", TextOf("Canvas/MakeOutWindow/Text"));
        Run("tap Canvas/MakeOutWindow/Cancel");
        Assert.Equal("WEAPONS\\n10/10", TextOf(Window + "/Count"));
        Assert.Equal(12, Weapons);

        MakeOutAndAccept();
        var traded = Named(TextOf("Canvas/TradedWindow/Name"));
        Assert.Equal(WeaponRarity.Purple, traded.rarity);
        Assert.Equal($"{traded.cost:C2}", TextOf("Canvas/TradedWindow/Cost"));
        Run("tap Canvas/TradedWindow/Get");
        // Ten weapons traded for one leaves three of the twelve.
        Assert.Equal(3, Weapons);
        Assert.Contains(traded.caseInfo.caseID + "x" + traded.caseInfo.weaponID,
            Game_Data.GetListOfWeapons().Select(w => w.caseID + "x" + w.weaponID));
        Assert.Equal(40, XP);
        Assert.Equal("APPRENTICE", TextOf("Canvas/RankUpWindow/New"));
    }

    [Fact]
    public void ImmortalIsRefusedAndTenOfOneCaseGiveTheNextRarityOfThatCaseRemovingExactlyThem()
    {
        Restart(6); // the daily reward is the Yellow Verdant Dryad
        ToMenu();
        Run("tap Canvas/Menu/Buttons/Inventory", "tap Canvas/InventoryWindow/Content/0");
        Assert.Contains("Contract [button, not interactable]", Show("Canvas/InventoryWindow/Content/0"));
        Run("tap Canvas/InventoryWindow/Content/0/Functions/Sell", "tap Canvas/AlertWindow/SellButtons/Yes",
            "tap Canvas/InventoryWindow/Market", "wait 1");
        // Finch and Narwhal (Blue), then Ember Lynx x4, Jackal x3, Badger x3 (Purple).
        foreach (var i in new[] { 0, 1, 12, 12, 12, 12, 15, 15, 15, 19, 19, 19 }) Run($"tap Canvas/MarketWindow/Content/{i}/Buy");
        Run("tap Canvas/MarketWindow/Back", "tap Canvas/InventoryWindow/Content/2", "tap Canvas/InventoryWindow/Content/2/Functions/Contract");
        // Ten pool entries show an Ember sprite, one for each Purple Ember weapon bought.
        Assert.Equal(10, Count(Window + "/Pool", "<Ember "));

        DragToSlots(10);
        Run($"tap {Window}/Slots/3");
        DragToSlots(1);
        var money = Game_Data.data.money;
        MakeOutAndAccept();
        var traded = Named(TextOf("Canvas/TradedWindow/Name"));
        Assert.Equal(WeaponRarity.Pink, traded.rarity);
        Assert.StartsWith("EMBER ", traded.name.ToUpper());
        Run("tap Canvas/TradedWindow/Sell");
        Assert.Equal(money + traded.cost, Game_Data.data.money, 6);
        // Only the two Blue weapons remain, so the trade removed the ten slotted weapons and
        // nothing else, even after slot 3 was emptied and refilled.
        Assert.Equal(new[] { "0x3", "1x6" }, Game_Data.GetListOfWeapons().Select(w => w.caseID + "x" + w.weaponID));
    }
}
