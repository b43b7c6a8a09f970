/*
 * These tests play a café past the tutorial. They use the facility, the storage and fridge pages,
 * and the supplier, then check the shown texts and the server's user record. Cafe gives each test
 * its own new account, with the news closed. The item amounts, gems and coins are read through the
 * Item helper on the server's JSON.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>Jobs 7 to 9: facilities, the fridge and the inventory, the supplier.</summary>
public class KitchenTests
{
    /// <summary>A player past the tutorial in Main, with the day's news read and closed.</summary>
    static Player Cafe()
    {
        Player p = Harness.InMain();
        // The news page is closed at most three times. Each check first waits one second so that a
        // page opened late is also caught.
        for (int i = 0; i < 3 && p.Run("wait 1\nscene").Contains("page: NewsPage"); i++) p.Run("call NewsPage.PageBtnClick ButtonBack");
        return p;
    }

    /// <summary>
    /// This finds an inventory entry by item id. First throws if the id is absent.
    /// </summary>
    static JsonNode Item(JsonObject user, int id) { return user["item_instance_arr"].AsArray().First(i => (int)i["id"] == id); }

    [Fact]
    public void FacilityProducesFinishesAtOnceAndIsCollected()
    {
        Player p = Cafe();
        string menu = p.Run("call FacilityDecoration.OnClick\nwait 1\ntexts");
        Assert.Contains("facilityItemGO(Clone)/textName: Pudding", menu);
        p.Run("call FacilityItem#1.OnButtonClick ButtonOrder\nwait 1");
        JsonObject user = Harness.ServerUser();
        // Ordering Pudding puts item 2002 into the first facility slot and draws item 1002 down to
        // 8.
        Assert.Equal(2002, (int)user["facility_instance_arr"][0]["item_id"]);
        Assert.Equal(8, (int)Item(user, 1002)["amount"]);

        string speed = p.Run("call FacilityDecoration.OnClick\nwait 1\ncall FacilityPage.PageBtnClick ButtonComplete\nwait 1\ntexts");
        Assert.Contains("textOrderedItemName: Pudding", speed);
        // Finishing the order at once costs 1 gem.
        Assert.Contains("instanceComplete/textPrice: 1", speed);
        p.Run("call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall FacilityDecoration.OnClick\nwait 1\ncall FacilityPage.PageBtnClick ButtonCollect\nwait 1");
        user = Harness.ServerUser();
        // The new guest's 20 gems, less the 1 gem spent to finish, leave 19.
        Assert.Equal(19, (int)user["real_coin"]);
        Assert.Equal(5, (int)Item(user, 2002)["amount"]);
        // Collecting empties the slot, so its item_id becomes null, and the 5 puddings move into
        // the inventory.
        Assert.Null(user["facility_instance_arr"][0]["item_id"]);
        // ElementAt(1) picks the second facility item's stock line, which now shows the 5
        // collected.
        Assert.Contains("textStockAmount: x5", p.Run("wait 1\ntexts").Split('\n').Where(l => l.Contains("facilityItemGO(Clone)/textStockAmount")).ElementAt(1));
    }

    [Fact]
    public void InventoryItemsAreStoredAndTheFridgeIsExpandedWithGems()
    {
        Player p = Cafe();
        p.Run("call MainScene.PageBtnClick ButtonStroage\nwait 1\ncall InventoryItem.OnButtonClick\nwait 1");
        // The amount starts at 1, so two taps on plus make it 3, out of the 5 held.
        string pick = p.Run("call PopupSelectItemAmount.ButtonClick ButtonItemPlus\ncall PopupSelectItemAmount.ButtonClick ButtonItemPlus\ntexts");
        Assert.Contains("PopupSelectItemAmount(Clone)/textAmount: 3", pick);
        Assert.Contains("PopupSelectItemAmount(Clone)/textTotal: /5", pick);
        string stored = p.Run("call PopupSelectItemAmount.OutputButtonClick ButtonConfirm\nwait 1\ntexts");
        Assert.Contains("listTextStorageCount0: 3", stored);
        // Storing locks the amount as lock_amount on the server instead of removing it.
        Assert.Equal(3, (int)Item(Harness.ServerUser(), 2001)["lock_amount"]);

        string fridge = p.Run("call InventoryPage.PageBtnClick ButtonBack\nwait 1\ncall FridgeDecoration.OnClick\nwait 1\ncall FridgePage.PageBtnClick ButtonExpand\nwait 1\ntexts");
        Assert.Contains("FridgePage(Clone)/textSize: /40", fridge);
        // The expansion needs 1 item that the player does not hold. The confirm therefore falls
        // through to the gem option.
        Assert.Contains("PopupExpand(Clone)/listRequireItem0/TextAmount: 0/1", fridge);
        string gems = p.Run("call PopupExpand.OutputButtonClick ButtonConfirm\nwait 1\ntexts");
        Assert.Contains("expand_useRealCoin/textPrice: 10", gems);
        Assert.Contains("FridgePage(Clone)/textSize: /60", p.Run("call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ntexts"));
        JsonObject user = Harness.ServerUser();
        // The fridge reaches level 2. Gems go from 20 to 10 after the 10-gem price, and 500 of the
        // new guest's 1000 coins remain.
        Assert.Equal((2, 10, 500), ((int)user["fridge_lv"], (int)user["real_coin"], (int)user["coin"]));
    }

    [Fact]
    public void SupplierFillsItsSlotsAndDeliversToTheFridge()
    {
        Player p = Cafe();
        p.Run("call SupplierDecoration.OnClick\nwait 1\ncall SupplierMaterialSlotItem#1.OnButtonClick\nwait 1\ncall SupplierMaterialSlotItem#2.OnButtonClick\nwait 1");
        // A third order with both slots filled brings the "slots Full" message instead of filling
        // another slot.
        Assert.Contains("textTitle: Supplier slots Full", p.Run("call SupplierMaterialSlotItem.OnButtonClick\nwait 1\ntexts"));
        JsonObject user = Harness.ServerUser();
        Assert.Equal(new[] { 1002, 1003 }, user["supplier_slot_arr"].AsArray().Select(s => (int)s["item_id"]));
        // Filling the two slots cost 22 of the 1000 coins.
        Assert.Equal(978, (int)user["coin"]);

        // The first slot is bought out with gems and confirmed. The next click collects its
        // delivery.
        p.Run("call ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 1\ncall SupplierBuySlotItem.OnButtonClick\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        string collected = p.Run("call SupplierBuySlotItem.OnButtonClick\nwait 1\ntexts");
        Assert.Contains("materialSlotItemGO(Clone)/textStockQuantity: x15", collected);
        user = Harness.ServerUser();
        // The collected delivery puts 15 of item 1002 in stock, and 1 gem was spent, leaving 19.
        Assert.Equal((15, 19), ((int)Item(user, 1002)["amount"], (int)user["real_coin"]));
        Assert.Null(user["supplier_slot_arr"][0]["item_id"]);

        // The eggs' slot delivers once its 90 seconds have passed, on the server's clock too.
        p.Run("wait 95\ncall SupplierBuySlotItem#1.OnButtonClick\nwait 1");
        user = Harness.ServerUser();
        // The eggs' stock reaches 11 once delivered.
        Assert.Equal(11, (int)Item(user, 1003)["amount"]);
        Assert.Null(user["supplier_slot_arr"][1]["item_id"]);
    }
}
