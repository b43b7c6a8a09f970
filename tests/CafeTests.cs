/*
 * Each test starts the game through Harness.InMain with a change applied to the server's user
 * record. It then drives play with Player.Run scripts of commands such as call, wait, drag, pinch
 * and pause, and checks both the returned log and Harness.ServerUser. ClickPath and FloorAt turn
 * live objects into the paths those commands take.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 to 6: the café runs, the map in edit mode, the furniture shop.</summary>
public class CafeTests
{
    /// <summary>The click path of a live object: its path, with #N when others share it.</summary>
    static string ClickPath(GameObject g)
    {
        // Matches are the active objects whose path equals this one or ends with it after a slash,
        // in Engine.AllObjects order.
        string path = Player.PathOf(g.transform);
        int n = Engine.AllObjects().Where(o => o.activeInHierarchy && (Player.PathOf(o.transform) == path || Player.PathOf(o.transform).EndsWith("/" + path))).ToList().IndexOf(g);
        // If g is the third match, n is 2 and the result is path#2; the first match keeps the bare
        // path.
        return n == 0 ? path : path + "#" + n;
    }

    /// <summary>
    /// First throws when no Floor has these coordinates, so a missing tile fails the test here.
    /// </summary>
    static string FloorAt(int x, int y) { return ClickPath(Object.FindObjectsOfType<Floor>().First(f => f.posX == x && f.posY == y).gameObject); }

    [Fact]
    public void OfflineSalesThenCustomersAreServedAndARewardCustomerLevelsThePlayerUp()
    {
        Player p = Harness.InMain(change: u =>
        {
            // The user has 30 of item 2001, a last income two minutes back, and exp one short of
            // 100, so any exp reward levels up.
            u["item_instance_arr"] = JsonNode.Parse("[{\"id\":2001,\"amount\":30,\"lock_amount\":0}]");
            u["last_income_time"] = GameServer.Store.Now - 120;
            u["exp"] = 99;
        });
        string log = p.Run("texts");
        // The offline popup is expected to report 4 items sold for 128.
        Assert.Contains("PopupIncome(Clone)/textSoldItemCount: x4", log);
        Assert.Contains("PopupIncome(Clone)/textIncome: 128", log);
        CollectItem reward = null;
        // Polls up to 15 times, 60 engine seconds each, for a reward bubble with an amount and a
        // Customer among its parent's ancestors.
        for (int i = 0; i < 15 && reward == null; i++)
        {
            p.Run("wait 60");
            reward = Object.FindObjectsOfType<CollectItem>().FirstOrDefault(c => c.amount > 0 && c.parentTransform != null && c.parentTransform.GetComponentInParent<Customer>() != null);
        }
        Assert.NotNull(reward);
        bool isExp = reward.imageItemSprite == CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
        int amount = reward.amount, coin = (int)Harness.ServerUser()["coin"];
        // The bubble over the customer is a button wired to CollectItem.OnClick.
        log = p.Run("call CollectItem#" + System.Array.IndexOf(Object.FindObjectsOfType<CollectItem>(), reward) + ".OnClick\nwait 4\nscene\ntexts");
        JsonObject user = Harness.ServerUser();
        // Under 26 left means more than the 4 offline sales were served.
        Assert.True((int)user["item_instance_arr"][0]["amount"] < 26);
        // With a reward of 5 exp, 99 + 5 crosses 100, so the expected result is level 2 with 4
        // exp.
        if (isExp) Assert.Equal((2, 99 + amount - 100), ((int)user["level"], (int)user["exp"]));
        else Assert.True((int)user["coin"] >= coin + amount);
        Assert.Equal(isExp, log.Contains("popup: PopupLevelUp"));
        Assert.Contains("MainScene/textLv: " + (isExp ? 2 : 1), log);

        // The app in the background: each resume logs in again; after two minutes or more Main loads again.
        MainScene main = Object.FindObjectOfType<MainScene>();
        // A 60-second pause relogs but keeps the same MainScene.
        Assert.Contains("user/relogin\" Result: {\"error_code\":0", p.Run("pause 60\nwait 3"));
        Assert.True(main && main == Object.FindObjectOfType<MainScene>());
        Assert.Contains("user/relogin\" Result: {\"error_code\":0", p.Run("pause 200\nwait 3"));
        // After 200 seconds, the old MainScene is destroyed, so its Unity bool test is false.
        Assert.False(main);
        Assert.Contains("scene: Main", p.Run("scene"));
    }

    [Fact]
    public void TablesArePlacedTurnedAndMovedTheCameraPansAndZoomsAndTheNextLoginShowsIt()
    {
        // Table 90 starts in the inventory at (5, 4) with rotation 1.
        Player p = Harness.InMain(change: u => u["decoration_instance_arr"].AsArray().Add(JsonNode.Parse("{\"id\":90,\"decoration_id\":101,\"x\":5,\"y\":4,\"rotation\":1,\"in_inventory\":1}")));
        float size = Camera.main.orthographicSize;
        Vector3 at = Camera.main.transform.position;
        p.Run("pinch -100\ndrag IsoWorld/Floor#0 IsoWorld/Floor#63");
        // Pinching out should grow the orthographic size, capped at 300, and the drag should pan
        // the camera.
        Assert.True(Camera.main.orthographicSize > size && Camera.main.orthographicSize <= 300);
        Assert.NotEqual(at, Camera.main.transform.position);
        // The script opens the inventory and scrolls to entry 2. It places the item, rotates it,
        // drops it and leaves edit mode.
        p.Run("call MainScene.PageBtnClick ButtonFurniture\nwait 2\ncall FurnitureShopPage.PageBtnClick ButtonShowInventory\ncall FurnitureShopPage.OnScrollRectStopCallback 2\nwait 2"
            + "\ncall FurnitureShopItem.ButtonClicked ButtonPlace\ncall EditButton.EditBtnClick Rotate\ncall EditButton.EditBtnClick Drop\ncall MainScene.PageBtnClick ButtonEndEditMode\nwait 2");
        JsonObject table = (JsonObject)Harness.ServerUser()["decoration_instance_arr"].AsArray().First(d => (int)d["id"] == 90);
        // The table must leave the inventory at its stored spot with a new rotation.
        Assert.Equal((5, 4, 0), ((int)table["x"], (int)table["y"], (int)table["in_inventory"]));
        Assert.NotEqual(1, (int)table["rotation"]);
        p.Run("call MainScene.PageBtnClick ButtonEditMode\nwait 1\ndrag IsoWorld/Table_101 " + FloorAt(1, 6) + " 0.2\ncall EditButton.EditBtnClick Drop\nclick " + FloorAt(0, 0)
            + "\ndrag IsoWorld/Table_101 " + FloorAt(1, 3) + " 0.2\ncall EditButton.EditBtnClick Drop\ncall MainScene.PageBtnClick ButtonEndEditMode\nwait 2");
        // The check reads decoration 2, the table the two drags are expected to move toward (1,
        // 3).
        JsonObject moved = (JsonObject)Harness.ServerUser()["decoration_instance_arr"].AsArray().First(d => (int)d["id"] == 2);
        Assert.True((int)moved["x"] <= 1 && (int)moved["y"] <= 3, moved.ToJsonString());
        // A fresh login from the saved prefs must rebuild the placed table as stored, giving two
        // Table_101 objects.
        p = Harness.LogIn(PlayerPrefs.FilePath);
        DecorationInstanceData held = GameDataManager.Instance.userData.listDecorationInstance.First(d => d.id == 90);
        Assert.Equal((5, 4, false, (int)table["rotation"]), (held.x, held.y, held.isInventory, (int)held.direction));
        Assert.Equal(2, p.Run("find Table_101").Split('\n').Count(l => l == "IsoWorld/Table_101"));
    }

    [Fact]
    public void TheShopScoreIsClaimedAnOvenBoughtUntilTheCoinsRunOutAndTheRoomExpanded()
    {
        Player p = Harness.InMain(change: u =>
        {
            // The user has 600 coins, an event score of 3/10, and an extra facility 91.
            u["coin"] = 600;
            u["event_shop_score"] = JsonNode.Parse("[{\"shop_score_id\":5,\"level\":1,\"score\":3,\"require_score\":10}]");
            u["facility_instance_arr"].AsArray().Add(JsonNode.Parse("{\"id\":91,\"facility_id\":3,\"x\":5,\"y\":0,\"rotation\":1,\"in_inventory\":0}"));
        });
        string log = p.Run("call MainScene.PageBtnClick ButtonFurniture\nwait 2\ncall FurnitureShopPage.PageBtnClick ButtonClaimReward\nwait 1\ntexts");
        Assert.Contains("/nameText: Oven", log);
        // The claimed reward is expected to show an Oven priced 500, a progress of 65/120 and 25
        // real coins.
        Assert.Contains("/buyCurrencyUI/TextAmount: 500", log);
        Assert.Contains("scoreProgressText: 65/120", log);
        Assert.Equal(25, (int)Harness.ServerUser()["real_coin"]);
        p.Run("call FurnitureShopItem.ButtonClicked ButtonBuy\ncall EditButton.EditBtnClick Drop\nwait 1\ncall MainScene.PageBtnClick ButtonFurniture\nwait 2");
        Assert.Equal(3, Harness.ServerUser()["facility_instance_arr"].AsArray().Count);
        // Buying the oven leaves 600 - 500 = 100 coins and three facilities.
        Assert.Equal(100, (int)Harness.ServerUser()["coin"]);
        // With 100 coins, a second 500 purchase opens PopupRedirect instead.
        Assert.Contains("popup: PopupRedirect", p.Run("call FurnitureShopItem.ButtonClicked ButtonBuy\nwait 1\nscene"));
        p.Run("call PopupRedirect.OutputButtonClick ButtonClose\ncall FurnitureShopPage.OnScrollRectStopCallback 10\nwait 2\ncall FurnitureShopItem#1.ButtonClicked ButtonBuy\nwait 5");
        // The expansion bought from entry 10 should raise size_y to 9 and bring real_coin from 25
        // to 5.
        Assert.Equal((9, 5), ((int)Harness.ServerUser()["room_data"]["size_y"], (int)Harness.ServerUser()["real_coin"]));
        Assert.Contains("scene: Main", p.Run("scene"));
        // The event score, absent from each of those updates, is still there on its tab.
        Assert.Contains("scoreProgressText: 3/10", p.Run("call MainScene.PageBtnClick ButtonFurniture\nwait 2\ncall FurnitureShopPage.OnScrollRectStopCallback 9\nwait 1\ntexts"));
    }
}
