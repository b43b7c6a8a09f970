/*
 * Drives the store and the rewarded ad through Player scripts of call, wait and texts commands,
 * then checks both the rendered texts and the user record from Harness.ServerUser. The purchase
 * test snapshots the user first, so a declined payment must leave gems, the item 1001 amount and
 * the staff id 2 count unchanged, and a paid one must raise each by a fixed amount.
 * UnityPurchasing.testStorePays switches the test store to paying and is reset in finally even if
 * the run throws.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Jobs 20 and 21: the store page and its purchases, the rewarded ad.</summary>
public class StoreTests
{
    /// <summary>
    /// First throws if item 1001 is absent, so the user record must already hold it.
    /// </summary>
    static int Flour(JsonObject user) { return (int)user["item_instance_arr"].AsArray().First(n => (int)n["id"] == 1001)["amount"]; }
    /// <summary>
    /// Counts every instance with staff_id 2, so duplicates each add one.
    /// </summary>
    static int Leos(JsonObject user) { return user["staff_instance_arr"].AsArray().Count(n => (int)n["staff_id"] == 2); }

    [Fact]
    public void StoreListsTheProductsAnUnpaidPurchaseGivesNothingAPaidOneIsVerifiedAndGiven()
    {
        Player p = Harness.InMain();
        string page = p.Run("call MainScene.PageBtnClick ButtonAddGem\nwait 2\ntexts");
        Assert.Contains("defaultPackagePrefab(Clone)/nameText: Starter Pack", page);
        Assert.Contains("defaultRealCoinPrefab(Clone)/nameText: 60 Gems", page);
        Assert.Contains("defaultRealCoinPrefab(Clone)/nameText: 330 Gems", page);
        Assert.DoesNotContain("Spring Pack", page);   // its sale has ended

        // The deep copy fixes the baseline that both the declined and the paid checks compare
        // against.
        JsonObject before = (JsonObject)Harness.ServerUser().DeepClone();
        string log = p.Run("call PaymentItem.ButtonClick ButtonBuy\nwait 1\ntexts");
        Assert.Contains("textTitle: Purchase Failed", log);
        Assert.Contains("textMessage: The payment was declined.", log);
        JsonObject user = Harness.ServerUser();
        Assert.Equal(((int)before["real_coin"], Flour(before), Leos(before)), ((int)user["real_coin"], Flour(user), Leos(user)));

        UnityPurchasing.testStorePays = true;
        // Confirming the failure popup first clears it before the second buy.
        try { log = p.Run("call ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\ncall PaymentItem.ButtonClick ButtonBuy\nwait 2\ntexts"); }
        finally { UnityPurchasing.testStorePays = false; }
        user = Harness.ServerUser();
        // The paid pack adds exactly 100 gems, e.g. 20 becomes 120.
        Assert.Equal((int)before["real_coin"] + 100, (int)user["real_coin"]);
        Assert.Contains("MainScene/rcRealCoin: " + user["real_coin"], log);
        Assert.Equal((Flour(before) + 10, Leos(before) + 1), (Flour(user), Leos(user)));
        Assert.DoesNotContain("Purchase Failed", log);
    }

    [Fact]
    public void AFinishedAdIsRewardedUntilTheDailyLimit()
    {
        Player p = Harness.InMain();
        int coin = (int)Harness.ServerUser()["coin"], gems = (int)Harness.ServerUser()["real_coin"];
        string log = p.Run("call AdvertisementDecoration.OnClick\nwait 4\ntexts");
        Assert.Contains("textMessage: You received the video reward!", log);
        Assert.Equal((coin + 100, 1), ((int)Harness.ServerUser()["coin"], (int)Harness.ServerUser()["today_ad_count"]));

        // The second finished ad pays 1 gem instead of 100 coins.
        p.Run("call ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 1\ncall AdvertisementDecoration.OnClick\nwait 4\ncall ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 1");
        Assert.Equal(gems + 1, (int)Harness.ServerUser()["real_coin"]);
        // At today_ad_count 2 the ad is refused and no counter moves.
        log = p.Run("call AdvertisementDecoration.OnClick\nwait 4\ntexts");
        Assert.Contains("textMessage: No video is available right now. Please try again later.", log);
        Assert.Equal((coin + 100, gems + 1, 2), ((int)Harness.ServerUser()["coin"], (int)Harness.ServerUser()["real_coin"], (int)Harness.ServerUser()["today_ad_count"]));
    }
}
