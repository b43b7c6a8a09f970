using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 23 and 24: the first run's tutorial; the story, news and friend-mission book pages.</summary>
public class StoryTests
{
    const string Login = "wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 4";

    [Fact]
    public void FirstRunNamesTheCafeThenEachStoredStepResumesAtTheNextLogin()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
        Player p = Harness.InMain(false, prefs);
        Assert.Contains("TutorialName(Clone)/TalkingPanel/TextMsg: Welcome!", p.Run("texts"));
        p.Run("wait 2\ncall TutorialName.TutorialNext\nwait 2\ncall TutorialName.TutorialNext\nwait 2\ncall TutorialName.TutorialNext\nwait 2\ntype inputFieldName  ");
        Assert.False(Object.FindObjectOfType<TutorialName>().buttonConfirm.interactable);   // an empty name can't be confirmed
        int coins = (int)Harness.ServerUser()["coin"];
        string log = p.Run("type inputFieldName My Cafe\nwait 2\ncall TutorialName.OnButtonComfirmClick\nwait 2\ntexts");
        Assert.Contains("TutorialShop(Clone)/TalkingPanel/TextMsg: Our café", log);
        Assert.Equal(("My Cafe", 1), ((string)Harness.ServerUser()["name"], (int)Harness.ServerUser()["tutorial_step"]));

        // The shop step: an oven, a table and a chair, each bought, put down and confirmed.
        string buy = "call MainScene.PageBtnClick ButtonFurniture\nwait 2\n{0}call FurnitureShopItem.ButtonClicked ButtonBuy\nwait 2\ncall EditButton.EditBtnClick Drop\nwait 2\n";
        p.Run("call TutorialShop.TutorialNext\nwait 1\n" + string.Format(buy, "call TutorialShop.TutorialNext\nwait 1\n")
            + string.Format(buy, "call FurnitureShopPage.OnScrollRectStopCallback 2\nwait 2\n") + string.Format(buy, "call FurnitureShopPage.OnScrollRectStopCallback 3\nwait 2\n"));
        log = p.Run("call MainScene.PageBtnClick ButtonEndEditMode\nwait 2\ntexts");
        Assert.Contains("TutorialSupplier(Clone)/TalkingPanel/TextMsg: We're low", log);
        JsonObject u = Harness.ServerUser();
        Assert.Equal((2, coins - 500 - 120 - 60), ((int)u["tutorial_step"], (int)u["coin"]));
        Assert.Contains(u["decoration_instance_arr"].AsArray(), d => (int)d["decoration_id"] == 40001 && (int)d["x"] == 6 && (int)d["y"] == 4);

        // The next login resumes at the supplier step; a step not reached yet is refused and changes nothing.
        p = Harness.Start("Landing", prefs);
        Assert.Contains("TutorialSupplier(Clone)/TalkingPanel/TextMsg: We're low", p.Run(Login + "\ntexts"));
        Assert.Contains("popup: ConfirmMessagePopupPage", p.Run("call TutorialManager.FinishTutorialStep 4\nwait 1\nscene"));
        Assert.Equal((2, 20), ((int)Harness.ServerUser()["tutorial_step"], (int)Harness.ServerUser()["real_coin"]));

        // Again from the supplier step: eggs and milk ordered, each hurried for a gem; then the dish ordered, hurried and collected.
        p = Harness.Start("Landing", prefs);
        p.Run(Login + "\ncall SupplierDecoration.OnClick\nwait 2\ncall SupplierMaterialSlotItem#2.OnButtonClick\nwait 1\ncall SupplierMaterialSlotItem#1.OnButtonClick\nwait 1\n"
            + "call SupplierBuySlotItem.OnButtonClick\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall SupplierBuySlotItem#1.OnButtonClick\nwait 1\n"
            + "call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\ncall SupplierBuySlotItem.OnButtonClick\nwait 1\ncall SupplierBuySlotItem#1.OnButtonClick\nwait 1\n"
            + "call SupplierPage.PageBtnClick ButtonBack\nwait 2");
        u = Harness.ServerUser();
        int Held(int id) => (int)(u["item_instance_arr"].AsArray().FirstOrDefault(n => (int)n["id"] == id)?["amount"] ?? 0);
        Assert.Equal((3, 11, 15, 18), ((int)u["tutorial_step"], Held(1003), Held(1002), (int)u["real_coin"]));
        p.Run("call FacilityDecoration.OnClick\nwait 2\ncall TutorialFacility.TutorialNext\nwait 1\ncall FacilityItem.OnButtonClick ButtonOrder\nwait 2\n"
            + "call FacilityDecoration.OnClick\nwait 2\ncall FacilityPage.OnInstantCompleteClick\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 2\n"
            + "call TutorialFacility.TutorialNext\nwait 2\ncall CollectItem.OnClick\nwait 2\ncall TutorialFacility.TutorialNext\nwait 1");
        // Level 2 unlocks the coffee machine: its icon shows once among the unlocks.
        Sprite coffeeMachine = GameDataManager.Instance.GlobalData.dictFacility[2].spriteIcon;
        Assert.Single(Object.FindObjectOfType<PopupLevelUp>().unlockContent.GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.sprite == coffeeMachine);
        p.Run("call PopupLevelUp.OutputButtonClick ButtonClose\nwait 2");
        u = Harness.ServerUser();
        // The Sponge Cake ordered was cooked (its recipe's exp grew by the 5 made), a dish staff can serve.
        Assert.Equal((4, 2, 5, 0), ((int)u["tutorial_step"], (int)u["level"], (int)u["recipe_instance_arr"][0]["exp"], Held(20001)));

        // The draw and the staff steps; then the café sells.
        p.Run("call TutorialLuckyDraw.TutorialNext\nwait 1\ncall TutorialLuckyDraw.TutorialNext\nwait 1\ncall MainScene.PageBtnClick ButtonLuckyDraw\nwait 2\n"
            + "call TutorialLuckyDraw.TutorialNext\nwait 1\ncall LuckyDrawPage.OnDrawButtonClick\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 2\n"
            + "call LuckyDrawResultItem.OnAnimationCallback bg LuckyDrawResultItem\nwait 1\ncall LuckyDrawResultItem.OnAnimationCallback end LuckyDrawResultItem\nwait 1\n"
            + "call LuckyDrawResultItem.OnButtonClick\nwait 2\ncall MainScene.PageBtnClick ButtonStaff\nwait 2\ncall StaffItem#1.OnClick\nwait 1\ncall TutorialStaff.TutorialNext\nwait 1\n"
            + "call TutorialStaff.TutorialNext\nwait 1\ncall StaffPage.PageBtnClick ButtonOnDuty\nwait 2\ncall StaffPage.PageBtnClick ButtonBack\nwait 2\ncall TutorialStaff.TutorialNext\nwait 2");
        Assert.Equal(6, (int)Harness.ServerUser()["tutorial_step"]);
        int coin = GameDataManager.Instance.userData.coin;
        for (int i = 0; i < 10 && GameDataManager.Instance.userData.coin == coin; i++) p.Run("wait 30");
        Assert.True(GameDataManager.Instance.userData.coin > coin);
    }

    [Fact]
    public void StoryPlaysNewsLinkAndTheBookOrdersFromAFriend()
    {
        // Two guests past the tutorial; B asks A to be friends and A accepts.
        Harness.InMain();
        string a = System.Environment.GetEnvironmentVariable("PLAYER_PREFS"), aId = PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF);
        string b = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
        Harness.InMain(true, b).Run("call MainScene.PageBtnClick ButtonFriends\nwait 1\ncall FriendPage.PageBtnClick ButtonSearch\nwait 1\ntype PopupSearchFriend(Clone)/inputField DS" + aId
            + "\ncall PopupSearchFriend.ButtonClick ButtonSearch\nwait 1\ncall PopupSearchFriendItem.OnButtonClick ButtonAddFriend\nwait 1");
        Player p = Harness.Start("Landing", a);
        p.Run(Login);
        Harness.CloseGreetings(p);
        p.Run("call MainScene.PageBtnClick ButtonMail\nwait 1\ncall MailItem.OnButtonClick ButtonAccept\nwait 1");

        // B logs in: the login's news shows one after another, and their links open.
        p = Harness.Start("Landing", b);
        Assert.Contains("page: NewsPage", p.Run(Login + "\nscene"));
        Assert.Contains("page: LuckyDrawPage", p.Run("wait 3\ncall NewsPage.OnBannerClick\nwait 1\nscene"));
        string log = p.Run("call LuckyDrawPage.PageBtnClick ButtonBack\nwait 1\ncall NewsPage.PageBtnClick ButtonBack\nwait 3\ncall NewsPage.OnBannerClick");
        Assert.Contains("OpenURL https://dessert.example/news/summer-menu", log);
        Harness.CloseGreetings(p);

        // The first main mission's story plays line by line, typed out, then its mission page opens.
        log = p.Run("call MainMissionItem.OnItemClicked\nwait 0.3\ntexts\ncall StoryPage.NextStep\ntexts\ncall StoryPage.NextStep\nwait 3\ntexts\ncall StoryPage.NextStep\nwait 1\nscene");
        Assert.Contains("StoryPage(Clone)/talkingPanel/TextMsg: Welcome!", log);
        Assert.Contains("TextMsg: Welcome! This little café is yours now.", log);
        Assert.Contains("TextMsg: Let's bake something and open the doors.", log);
        Assert.Contains("page: MissionPage", log);

        // In A's café, B orders Pudding from the menu book: a friend mission for A.
        log = p.Run("call MissionPage.PageBtnClick ButtonBack\nwait 1\ncall MainScene.PageBtnClick ButtonFriends\nwait 1\ncall FriendItem#1.OnButtonClick ButtonVisit\nwait 3\n"
            + "call MenuDecoration.OnClick\nwait 1\nclick iconBaseGO(Clone)#1\ncall BookPage.PageBtnClick ButtonOrder\nwait 1\ntexts\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1");
        Assert.Contains("PopupYesNo(Clone)/textMessage: Pudding x5", log);
        JsonObject mission = Harness.ServerUser()["friend_mission"].AsArray().Single().AsObject();
        Assert.Equal((aId, 2002, 5), (mission["to_game_user_id"].ToString(), (int)mission["item_id"], (int)mission["item_amount"]));
        Assert.False(Object.FindObjectOfType<BookPage>().buttonOrder.interactable);   // no second order while this one waits
    }
}
