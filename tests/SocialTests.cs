/*
 * Drives game clients through text commands against the in-process game server and checks both the
 * printed UI and the user JSON the server stores. Each account lives in its own PlayerPrefs file,
 * so a test switches players by logging in again with that file. Prefs and Id read whichever
 * account was started or logged in last, so each test reads them right after the matching InMain,
 * before the next one. Friends builds the two befriended accounts that three tests start from, and
 * User and Amount read the stored results.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13 to 17: food trucks, the food street, friends and their cafés, the market, mail.</summary>
public class SocialTests
{
    /// <summary>
    /// Harness.Start sets PLAYER_PREFS for every new Player, so this returns the file of the player
    /// started last.
    /// </summary>
    static string Prefs() { return Environment.GetEnvironmentVariable("PLAYER_PREFS"); }
    /// <summary>
    /// The id comes from the loaded PlayerPrefs, so it belongs to whichever account logged in last.
    /// </summary>
    static int Id() { return int.Parse(PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF)); }
    /// <summary>
    /// Looks the player up under the store's lock, since the server handles requests on its own
    /// side.
    /// </summary>
    static JsonObject User(int id) { lock (GameServer.Store.Lock) return GameServer.Store.FindPlayer(id).User; }
    /// <summary>
    /// First throws when the user holds no entry with that id, so a missing item fails the test
    /// instead of reading as zero.
    /// </summary>
    static int Amount(JsonObject u, int itemId) { return (int)u["item_instance_arr"].AsArray().First(n => (int)n["id"] == itemId)["amount"]; }

    /// <summary>Two new guests past the tutorial; the second asks the first to be friends (by game id) and is accepted in the first's mail.</summary>
    static void Friends(out string a, out int aId, out string b, out int bId)
    {
        // Both values are read before the second InMain, which would overwrite PLAYER_PREFS and
        // the stored user id.
        Harness.InMain(); a = Prefs(); aId = Id();
        Player p = Harness.InMain(); b = Prefs(); bId = Id();
        // B types A's game id after the DS prefix into the search field, then sends the request
        // from the result.
        p.Run("call MainScene.PageBtnClick ButtonFriends\nwait 1\ncall FriendPage.PageBtnClick ButtonSearch\nwait 1\ntype PopupSearchFriend(Clone)/inputField DS" + aId
            + "\ncall PopupSearchFriend.ButtonClick ButtonSearch\nwait 1\ncall PopupSearchFriendItem.OnButtonClick ButtonAddFriend\nwait 1");
        // A logs in again with its own prefs file, so its mail holds B's request, and accepts it.
        Harness.LogIn(a).Run("call MainScene.PageBtnClick ButtonMail\nwait 1\ncall MailItem.OnButtonClick ButtonAccept\nwait 1");
    }

    /// <summary>
    /// Starts one truck mission, cancels it, pays to skip the cooldown, then finishes a second
    /// mission.
    /// </summary>
    [Fact]
    public void FoodTruckIsStartedFilledDroppedHurriedAndClaimed()
    {
        Harness.InMain();
        string prefs = Prefs();
        // Raised on the server, then picked up by the fresh login below.
        lock (GameServer.Store.Lock) Harness.ServerUser()["level"] = 8; // the food truck comes at level 8
        Player p = Harness.LogIn(prefs);
        string log = p.Run("call FoodTruckMissionDecoration.OnClick\nwait 1\ncall FoodTruckMissionPage.PageBtnClick ButtonStartMission\nwait 1\ntexts");
        // Read as held/needed: the first sub-mission needs 2 of item 2001 with 5 held, and the
        // second needs 3 with none held.
        Assert.Contains("subMissionContent1/SubMissionItem(Clone)/textAmount: 5/2", log);
        Assert.Contains("subMissionContent1/SubMissionItem(Clone)/textAmount: 0/3", log);
        int coins = (int)Harness.ServerUser()["coin"];
        p.Run("call FoodTruckSubMissionItem.OnClick\ncall FoodTruckMissionPage.PageBtnClick ButtonCompleteSubMission\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        // Handing in the first sub-mission takes its 2 cakes, 5 - 2 = 3, and pays 80 coins.
        Assert.Equal(3, Amount(Harness.ServerUser(), 2001));
        Assert.Equal(coins + 80, (int)Harness.ServerUser()["coin"]);
        // No pudding held: its hand-in stays greyed, and the truck cannot leave unfinished.
        p.Run("call FoodTruckSubMissionItem#1.OnClick\ncall FoodTruckMissionPage.PageBtnClick ButtonFinish\nwait 1");
        // The greyed state is not printed, so the button is read from the live scene.
        Assert.False(UnityEngine.Object.FindObjectOfType<FoodTruckMissionPage>().btnCompleteSubMission.interactable);
        log = p.Run("call FoodTruckMissionPage.PageBtnClick ButtonCancel\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ntexts");
        // The cooldown has already begun to tick, so both 10:00 and a few seconds under it pass.
        Assert.Matches(@"textCooldownTime: (10:00|09:5\d)", log);
        p.Run("call FoodTruckMissionPage.PageBtnClick ButtonSpeedUp\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall FoodTruckMissionPage.PageBtnClick ButtonStartMission\nwait 1");
        // Skipping the cooldown costs gems: 20 held by a new guest, 15 left.
        Assert.Equal(15, (int)Harness.ServerUser()["real_coin"]);
        // Hands in sub-missions #0 and #1 of the new mission one after another, each confirmed in
        // its own popup.
        for (int i = 0; i < 2; i++)
            p.Run("call FoodTruckSubMissionItem#" + i + ".OnClick\ncall FoodTruckMissionPage.PageBtnClick ButtonCompleteSubMission\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        p.Run("call FoodTruckMissionPage.PageBtnClick ButtonFinish\nwait 1");
        JsonObject u = Harness.ServerUser();
        // A finished truck goes into cooldown, marked "cd", and its rewards are 8 friend points
        // and one item 3001.
        Assert.Equal("cd", (string)u["food_truck_instance_arr"][0]["status"]);
        Assert.Equal(8, (int)u["friend_point"]);
        Assert.Equal(1, Amount(u, 3001));
    }

    /// <summary>
    /// Works from B's side of a friendship, so the pudding can be asked of A.
    /// </summary>
    [Fact]
    public void FoodStreetMissionsAreServedPaidCancelledAndTheChestClaimed()
    {
        Friends(out string a, out int aId, out string b, out int bId);
        Player p = Harness.LogIn(b);
        // The chest stays shut before the score is reached.
        string log = p.Run("call FoodStreetDecoration.OnClick\nwait 1\ncall FoodStreetPage.OnClickReward\nwait 1\ncall PopupFoodStreetReward.OutputButtonClick ButtonConfirm\nwait 1\ntexts");
        // The chest needs 20 points, so claiming at 0 leaves the stored claim flag ir at 0.
        Assert.Contains("textScore: 0/20", log);
        Assert.Equal(0, (int)User(bId)["food_street"]["ir"]);
        // No pudding held: the friend is asked for 2.
        p.Run("call FoodStreetMissionRequireItem#2.InviteFriend\nwait 1\ncall FriendItem.OnButtonClick x\ncall PopupFoodStreetInviteFriend.ButtonClick ButtonItemPlus\ncall PopupFoodStreetInviteFriend.OutputButtonClick ButtonConfirm\nwait 1");
        // The invite is stored with A, the friend asked, and names B as the sender.
        JsonNode m = User(aId)["friend_mission"][0];
        Assert.Equal(bId, (int)m["from_game_user_id"]);
        Assert.Equal(2002, (int)m["item_id"]);
        Assert.Equal(2, (int)m["item_amount"]);
        // The first mission is served outright; the second lacks the puddings, so a priced popup
        // opens instead.
        log = p.Run("call FoodStreetMissionItem.OnButtonClick ButtonServe\nwait 1\ncall FoodStreetMissionItem#1.OnButtonClick ButtonServe\nwait 1\ntexts");
        Assert.Contains("textMissionCount: 1/10", log);
        Assert.Contains("Canvas/2/textPrice: 2", log); // the 2 missing puddings, in gems
        // Confirming pays the gems and serves the second mission; the third is cancelled before
        // the chest is tried again.
        log = p.Run("call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall FoodStreetMissionItem#2.OnButtonClick ButtonCancel\nwait 1\n"
            + "call FoodStreetPage.OnClickReward\nwait 1\ncall PopupFoodStreetReward.OutputButtonClick ButtonConfirm\nwait 1\ntexts");
        // 22 of 20 points now opens the chest, and the flag ir turns to 1.
        Assert.Contains("textScore: 22/20", log);
        JsonObject u = User(bId);
        Assert.Equal(1, (int)u["food_street"]["ir"]);
        Assert.Equal(28, (int)u["real_coin"]);
        Assert.Equal(1, Amount(u, 3001));
        Assert.Equal(1220, (int)u["coin"]);
        Assert.Equal(3, Amount(u, 2001));
    }

    [Fact]
    public void FriendsAreFoundAskedAnsweredVisitedAndHelpedWithAMission()
    {
        Friends(out string a, out int aId, out string b, out int bId);
        // Accepting stores the friendship with A as well, listing B.
        Assert.Equal(bId, (int)User(aId)["friend_arr"][0]["game_user_id"]);
        Player p = Harness.LogIn(b);
        // B sees A's acceptance, and accepting that mail removes it from the stored list.
        string log = p.Run("call MainScene.PageBtnClick ButtonMail\nwait 1\ntexts\ncall MailItem.OnButtonClick ButtonAccept\nwait 1");
        Assert.Contains("accepted your friend request", log);
        Assert.Empty(User(bId)["friend_mail_arr"].AsArray());
        // FriendItem#1 is A: entry 0 is the default friend, Chef Helper.
        log = p.Run("call MailPage.PageBtnClick ButtonBack\nwait 1\ncall MainScene.PageBtnClick ButtonFriends\nwait 1\ntexts\ncall FriendItem#1.OnButtonClick ButtonVisit\nwait 3\nscene\ntexts");
        Assert.Contains("listTextName0: Chef Helper", log);
        Assert.Contains("scene: FriendMain", log);
        Assert.Contains("FriendMainScene/textLevel: Lv 1", log);
        // The request in A's café becomes a friend mission stored with A.
        p.Run("call FriendMainScene.PageBtnClick ButtonFriendMission\nwait 1\ncall FriendMissionRequestItem.OnButtonClick\nwait 1\ncall PopupFriendMissionRequest.OnButtonClick ButtonRequest\nwait 1");
        Assert.Equal(2001, (int)User(aId)["friend_mission"][0]["item_id"]);
        // Rubbish cleaned in the friend's café is counted on leaving.
        Assert.Contains("scene: Main", p.Run("call Trash.OnClick\ncall FriendMainScene.PageBtnClick ButtonHome\nwait 3\nscene"));
        // The cleaned rubbish counts only once B goes home, as one friend point.
        Assert.Equal(1, (int)User(bId)["friend_point"]);
        // The friend hands over 5 sponge cakes for coins and friend points; the asker finds them in the mail.
        log = Harness.LogIn(a).Run("call MainScene.PageBtnClick ButtonFriendMission\nwait 1\ntexts\ncall FriendMissionItem.OnButtonClick ButtonComplete\nwait 1");
        // The 150 coins shown on the mission are paid to A: 1000 + 150 = 1150.
        Assert.Contains("textRewardCoin: 150", log);
        Assert.Equal(1150, (int)User(aId)["coin"]);
        Assert.Contains("Sponge CakeX5", Harness.LogIn(b).Run("call MainScene.PageBtnClick ButtonMail\nwait 1\ntexts"));
        // A Facebook invite from the friend page goes to the server's log.
        Environment.SetEnvironmentVariable("FB_FRIENDS", "Ann,Bo");
        // Each run gets a new Facebook user, and the LogOut before the login drops any earlier
        // session.
        Environment.SetEnvironmentVariable("FB_USER", "social-" + Guid.NewGuid());
        Facebook.Unity.FB.LogOut();
        p = Harness.LogIn(b);
        p.Run("call MainScene.PageBtnClick ButtonFriends\nwait 1\ncall FriendPage.PageBtnClick ButtonInvite\nwait 1\ncall FriendPage.PageBtnClick ButtonInvite\nwait 1");
        // Cleared at once, so later logins in the run see no Facebook friends.
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
        // Two taps on ButtonInvite leave two entries in the server's stored invites.
        lock (GameServer.Store.Lock) Assert.Equal(2, GameServer.Store.FindPlayer(bId).Extra["fb_invites"].AsArray().Count);
        // The Global tab lists other players only: the default friend stays with the Friends tab.
        Assert.DoesNotContain("Chef Helper", p.Run("call FriendPage.PageToggleClick ToggleGlobal\nwait 1\ntexts"));
    }

    /// <summary>
    /// A sells nothing; B puts flour up, A buys it, and B collects the coins and pays for more
    /// slots.
    /// </summary>
    [Fact]
    public void MarketItemIsSetBoughtByAnotherPlayerAndItsMoneyCollected()
    {
        Harness.InMain();
        string a = Prefs();
        int aId = Id();
        Player p = Harness.InMain();
        string b = Prefs();
        int bId = Id();
        // A pick dropped by a change of tab hides the price and asks for an item again; the set button greys out.
        string log = p.Run("call MainScene.PageBtnClick ButtonTransaction\nwait 1\ncall TransactionPage.OnTransactionItemClick 1 x\nwait 1\ncall InventoryItem.OnButtonClick\n"
            + "call PopupTransactionSetItem.ToggleClick ToggleInventory\nfind textPleaseSelect\nfind sellPriceObj");
        // After the tab change, the pick is gone: the prompt shows and the price object is not
        // found.
        Assert.Contains("textPleaseSelect", log);
        Assert.DoesNotContain("sellPriceObj", log);
        Assert.False(UnityEngine.Object.FindObjectOfType<PopupTransactionSetItem>().buttonSetItem.interactable);
        // Two presses from one flour make 3, shown against the 10 held.
        log = p.Run("call PopupTransactionSetItem.ToggleClick ToggleFridge\ncall InventoryItem.OnButtonClick\n"
            + "call PopupTransactionSetItem.ButtonClick ButtonItemPlus\ncall PopupTransactionSetItem.ButtonClick ButtonItemPlus\ncall PopupTransactionSetItem.ButtonClick ButtonPricePlus\ntexts\n"
            + "call PopupTransactionSetItem.OutputButtonClick ButtonSetItem\nwait 1");
        Assert.Contains("PopupTransactionSetItem(Clone)/textAmount: 3/10", log);
        // Setting the item takes the 3 flour from B at once, 10 - 3 = 7.
        Assert.Equal(7, Amount(User(bId), 1001));
        Assert.Equal("on_sale", (string)User(bId)["market_slot_arr"][0]["status"]);
        // A opens the Global tab, picks B's stall, and buys slot 1.
        log = Harness.LogIn(a).Run("call MainScene.PageBtnClick ButtonTransaction\nwait 1\ncall TransactionPage.PageBtnClick ButtonGlobal\nwait 1\ncall TransactionFriendItem.OnButtonClick x\nwait 1\n"
            + "call TransactionPage.OnTransactionItemClick 1 x\nwait 1\ntexts\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        Assert.Contains("PopupYesNo(Clone)/textMessage: FlourX3", log);
        // A pays 15 coins and gains the 3 flour; B collects the same 15 below, 1015.
        Assert.Equal(985, (int)User(aId)["coin"]);
        Assert.Equal(13, Amount(User(aId), 1001));
        p = Harness.LogIn(b);
        // B collects slot 1, buys slot 3, and confirms a refresh, which leaves the first slot
        // empty.
        p.Run("call MainScene.PageBtnClick ButtonTransaction\nwait 1\ncall TransactionPage.OnTransactionItemClick 1 x\nwait 1\ncall TransactionPage.OnTransactionItemClick 3 x\nwait 1\n"
            + "call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall TransactionPage.PageBtnClick ButtonRefresh\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        JsonObject u = User(bId);
        Assert.Equal(1015, (int)u["coin"]);
        Assert.Equal("empty", (string)u["market_slot_arr"][0]["status"]);
        Assert.Equal(3, u["market_slot_arr"].AsArray().Count);
        // The gems spent here leave 5, fewer than the next slot's price.
        Assert.Equal(5, (int)u["real_coin"]);
        // 5 gems left: the next slot asks for 10, so the game points to the gem shop instead.
        Assert.Contains("PopupRedirect", p.Run("call TransactionPage.OnTransactionItemClick 4 x\nwait 1\nscene"));
        // The refused purchase adds no slot.
        Assert.Equal(3, User(bId)["market_slot_arr"].AsArray().Count);

        // While B plays on, A buys what B puts up next; B's market, opened again, shows the sale at B's own stall.
        p.Run("call PopupRedirect.OutputButtonClick ButtonClose\nwait 1\ncall TransactionPage.OnTransactionItemClick 1 x\nwait 1\ncall InventoryItem.OnButtonClick\n"
            + "call PopupTransactionSetItem.OutputButtonClick ButtonSetItem\nwait 1\ncall TransactionPage.PageBtnClick ButtonBack\nwait 1");
        // A's purchase is sent straight to the server's route, with the token made from A's
        // password, while B's client stays open; error code 0 is success.
        lock (GameServer.Store.Lock)
            Assert.Equal(0, (int)GameServer.Program.Run("market/buy-item", new System.Collections.Generic.Dictionary<string, string> { ["user_id"] = aId.ToString(),
                ["token"] = GameServer.Store.Token(GameServer.Store.FindPlayer(aId).Pwd), ["shop_owner_id"] = bId.ToString(), ["index"] = "1" })["error_code"]);
        // B's market, opened again, shows slot 1 as sold out.
        Assert.Contains("transactionContent/1/soldOutContent", p.Run("call MainScene.PageBtnClick ButtonTransaction\nwait 1\ncall TransactionFriendItem.OnButtonClick x\nwait 1\n"
            + "call TransactionPage.PageBtnClick ButtonMyStore\nwait 1\nfind soldOutContent"));
    }

    /// <summary>
    /// B's mailbox gets A's acceptance, a gift of 10 gems and A's drop of B's mission, all
    /// answered.
    /// </summary>
    [Fact]
    public void MailClaimsGiftsAndAnswersFriendsAndRejectedMissions()
    {
        Friends(out string a, out int aId, out string b, out int bId);
        Player p = Harness.LogIn(b);
        p.Run("call MainScene.PageBtnClick ButtonFriends\nwait 1\ncall FriendItem#1.OnButtonClick ButtonVisit\nwait 3\ncall FriendMainScene.PageBtnClick ButtonFriendMission\nwait 1\n"
            + "call FriendMissionRequestItem#1.OnButtonClick\nwait 1\ncall PopupFriendMissionRequest.OnButtonClick ButtonRequest\nwait 1\ncall FriendMainScene.PageBtnClick ButtonHome\nwait 3");
        // A drops B's request, and the stored mission on B's side turns to "reject".
        Harness.LogIn(a).Run("call MainScene.PageBtnClick ButtonFriendMission\nwait 1\ncall FriendMissionItem.OnButtonClick ButtonDropMission\nwait 1");
        Assert.Equal("reject", (string)User(bId)["friend_mission"][0]["status"]);
        p = Harness.LogIn(b);
        // Two taps in one frame, the friends then the mail: the mail page takes the friend page's place.
        MainScene main = UnityEngine.Object.FindObjectOfType<MainScene>();
        // Both pages open in the same frame, bypassing the command runner's waits.
        main.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "FriendPage");
        main.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "MailPage");
        string log = p.Run("wait 1\nscene\ntexts");
        Assert.DoesNotContain("page: FriendPage", log);
        Assert.Contains("accepted your friend request", log);
        Assert.Contains("textTitle: Gems X10", log);
        Assert.Contains("cancelled the friend mission", log);
        // MailItem#3 is accepted first; the next two accepts each take the first item left, and
        // claim all takes the rest.
        p.Run("call MailItem#3.OnButtonClick ButtonAccept\nwait 1\ncall MailItem.OnButtonClick ButtonAccept\nwait 1\ncall MailItem.OnButtonClick ButtonAccept\nwait 1\ncall MailPage.PageBtnClick ButtonClaimAll\nwait 1");
        JsonObject u = User(bId);
        Assert.Empty(u["friend_mission"].AsArray());
        Assert.Empty(u["friend_mail_arr"].AsArray());
        Assert.Empty(u["gift_arr"].AsArray());
        // The 10-gem gift on top of a new guest's 20 makes 30.
        Assert.Equal(30, (int)u["real_coin"]);
        Assert.Equal(5, Amount(u, 1004));
        // Nothing left: claim all sends nothing.
        Assert.DoesNotContain("textTitle", p.Run("call MailPage.PageBtnClick ButtonClaimAll\nwait 1\ntexts"));
        // The empty mailbox hides only the mail badge: back on a live Main.
        Assert.Contains("page: MainScene", p.Run("call MailPage.PageBtnClick ButtonBack\nwait 1\nscene"));
    }
}
