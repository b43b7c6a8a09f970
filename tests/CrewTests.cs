/*
 * These tests drive the game through text commands run by a Player, which call UI handlers by name
 * and wait simulated seconds. Each test then checks the printed UI texts and the user record held
 * in GameServer.Store. Returning builds a guest who is past the tutorial, with server data edited
 * under the store's lock, and then logs that guest in again. The tests then cover hiring, duty,
 * outfits and combining staff, followed by main, side and daily missions and the NPC's quest. The
 * last test shifts the server clock and puts it back in a finally block, so tests run after it see
 * the old offset.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10 to 12: staff, missions and achievements, the NPC's time-limited quest.</summary>
public class CrewTests
{
    /// <summary>A guest past the tutorial, with no products on the shelves (so no sales move the coins), who logs in again
    /// after the server's user was changed and its clock moved on.</summary>
    static Player Returning(string user, int laterSeconds = 0)
    {
        // A fresh prefs file gives each call its own account. LogIn at the end reuses this same
        // path, so the stored user id carries over to the second login.
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
        Harness.Start("Landing", prefs).Run(Harness.NewGuest);
        // Every edit to the stored user happens under the lock that ServerUser also takes.
        lock (GameServer.Store.Lock)
        {
            JsonObject u = Harness.ServerUser();
            // With the tutorial step at End, the later login goes straight to the café and skips
            // the tutorial.
            u["tutorial_step"] = (int)TutorialManager.TutorialStep.End;
            // This replaces the whole inventory with 10 of item 1001 and 6 of item 1003. The egg
            // quest's later "(6/8)" reads these 6.
            u["item_instance_arr"] = JsonNode.Parse("[{\"id\":1001,\"amount\":10,\"lock_amount\":0},{\"id\":1003,\"amount\":6,\"lock_amount\":0}]");
            // Each top-level key of the given JSON overwrites the server field of the same name.
            // DeepClone is needed because System.Text.Json refuses to add a node that already has
            // a parent. Passing "{}" leaves the user unchanged.
            foreach (var kv in JsonNode.Parse(user).AsObject().ToList()) u[kv.Key] = kv.Value.DeepClone();
            // The offset is added to, not set. Returning(…, 3600) therefore moves the server clock
            // one hour past wherever it stood.
            GameServer.Store.ClockOffset += laterSeconds;
        }
        return Harness.LogIn(prefs);
    }

    /// <summary>
    /// By default this returns each staff instance's kind (staff_id). Passing "id" returns the
    /// instance ids instead, which the combine check at the end needs.
    /// </summary>
    static int[] StaffIds(string key = "staff_id") { return Harness.ServerUser()["staff_instance_arr"].AsArray().Select(s => (int)s[key]).ToArray(); }

    [Fact]
    public void AVisitorIsHiredPutOnDutyAndThreeStaffAreCombined()
    {
        // The 6000 coins fund the hire and the combine. The staff list holds instance 6 of kind 1,
        // instances 7001 and 7002 of kind 3, and 7003 of kind 4.
        Player p = Returning("{\"coin\": 6000, \"unlock_cloth_arr\": [101], \"staff_instance_arr\": [{\"id\": 6, \"staff_id\": 1, \"unlock_skill1\": 1, \"unlock_skill2\": 0}," +
            "{\"id\": 7001, \"staff_id\": 3, \"unlock_skill1\": 1}, {\"id\": 7002, \"staff_id\": 3, \"unlock_skill1\": 1}, {\"id\": 7003, \"staff_id\": 4, \"unlock_skill1\": 1}]}");
        // The 61-second wait comes before the RandomStaff visitor is clicked. Hiring appends a
        // fifth instance, as the count of 5 confirms.
        string log = p.Run("wait 61\ncall RandomStaff.OnClick\nwait 1\ntexts\ncall PopupHireStaff.ButtonClick ButtonHire\nwait 2");
        Assert.Contains("PopupHireStaff(Clone)/textName:", log);
        Assert.Equal(5, StaffIds().Length);
        // The hired staff is the entry appended last, at index 4. Its instance id is kept to check
        // the duty slot below.
        int hired = (int)Harness.ServerUser()["staff_instance_arr"][4]["id"];

        log = p.Run("call MainScene.PageBtnClick ButtonStaff\nwait 2\ncall StaffItem#4.OnClick\ncall StaffPage.PageBtnClick ButtonOnDuty\nwait 2\ntexts");
        Assert.Contains("StaffPage(Clone)/textStaffActiveCount: 2/2", log);
        Assert.Contains("staffSkillContent/StaffSkillItem0/textDesc: ", log);
        // The second duty slot, index 1, must hold the staff hired above.
        Assert.Equal(hired, (int)Harness.ServerUser()["staff_active_arr"][1]["staff_instance_id"]);
        // Back in the café, both staff on duty work there.
        p.Run("call StaffPage.PageBtnClick ButtonBack\nwait 2");
        Assert.Equal(2, Object.FindObjectsOfType<Staff>().Length);
        p.Run("call MainScene.PageBtnClick ButtonStaff\nwait 2");

        // Mia, in her own outfit, opens the cloth page and confirms it unscrolled: she now wears the cloth shown first, the Maid Dress.
        p.Run("call StaffPage.PageBtnClick ButtonChangeCloth\nwait 1\ncall ClothPage.PageBtnClick ButtonConfirm\nwait 2");
        // The first instance's cloth_id becomes 101, the one cloth unlocked in Returning. The
        // outfit page was confirmed without scrolling.
        Assert.Equal(101, (int?)Harness.ServerUser()["staff_instance_arr"][0]["cloth_id"]);

        // Two of the three D staff a combine needs: the page counts 2/3 and keeps its button off.
        log = p.Run("call StaffPage.PageBtnClick ButtonCombine\nwait 2\ncall StaffCombineItem#2.OnClick\ncall StaffCombineItem#3.OnClick\ntexts");
        Assert.Contains("textRequirementCount: 2/3", log);
        // The combine button stays off until the third required staff is picked.
        Assert.False(Object.FindObjectOfType<StaffCombinePage>().buttonCombine.interactable);
        // The combine asks for confirmation twice, so PopupYesNo is confirmed two times.
        log = p.Run("call StaffCombineItem#4.OnClick\ncall StaffCombinePage.PageBtnClick ButtonCombine\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\n" +
            "call PopupYesNo.OutputButtonClick ButtonConfirm\nwait 2\ntexts");
        Assert.Contains("staffCombineResultItem(Clone)/resultStaffItem/TextName: Mia", log);
        // 6000 coins went in, and only 1000 are left after the hire, the outfit and the combine.
        // The shelves hold no products, so no sales add coins.
        Assert.Equal(1000, (int)Harness.ServerUser()["coin"]);
        // All three consumed instances, 7001 to 7003, are gone from the server's list.
        Assert.Empty(StaffIds("id").Intersect(new[] { 7001, 7002, 7003 }));
        // The count is 5 staff, minus the 3 consumed, plus the 1 result, which gives 3.
        Assert.Equal(3, StaffIds().Length);
    }

    [Fact]
    public void SubMissionsAndTheMainMissionAreClaimedThenAnAchievement()
    {
        // "{}" keeps the new guest's own data, apart from the tutorial and inventory set by
        // Returning.
        Player p = Returning("{}");
        int coin = (int)Harness.ServerUser()["coin"];
        p.Run("call MainMissionItem.OnItemClicked\nwait 2");
        // The story is advanced at most five times while its page is still open. The bound keeps
        // the loop finite if the page never closes.
        for (int i = 0; i < 5 && Object.FindObjectOfType<StoryPage>() != null; i++) p.Run("call StoryPage.NextStep\nwait 3");
        string log = p.Run("texts");
        Assert.Contains("SubMissionItem(Clone)/requirementText: Collect 5 Flour", log);
        Assert.Contains("SubMissionItem(Clone)/progressText: (5/5)", log);
        Assert.Contains("SubMissionItem(Clone)/progressText: (0/1)", log);
        // The reward button stays hidden while one sub-mission still reads (0/1).
        Assert.False(Object.FindObjectOfType<MissionPage>().claimRewardButton.gameObject.activeSelf);

        // The unfinished sub-mission is skipped and confirmed. Then both sub-missions are claimed,
        // which completes the main mission.
        log = p.Run("call SubMissionItem.OnButtonClicked ButtonSkip\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 2\n" +
            "call SubMissionItem.OnButtonClicked ButtonClaimReward\nwait 2\ncall SubMissionItem#1.OnButtonClicked ButtonClaimReward\nwait 2\ntexts");
        Assert.Contains("MissionPage(Clone)/rewardText: Mission complete!", log);
        p.Run("call MissionPage.PageBtnClick ButtonClaimMissionReward\nwait 2");
        JsonObject user = Harness.ServerUser();
        // The main mission pays 300 coins and leaves 19 gems. It also unlocks cloth 101, and
        // mission 1 leaves main_mission_arr.
        Assert.Equal(coin + 300, (int)user["coin"]);
        Assert.Equal(19, (int)user["real_coin"]);
        Assert.Equal(101, (int)user["unlock_cloth_arr"][0]);
        Assert.DoesNotContain(1, user["main_mission_arr"].AsArray().Select(m => (int)m["id"]));

        log = p.Run("call MissionPage.PageBtnClick ButtonBack\nwait 1\ncall MainScene.PageBtnClick ButtonAchievement\nwait 2\ncall AchievementItem.OnButtonClick ButtonCliam\nwait 2\ntexts");
        Assert.Contains("achievementItemGo(Clone)/textRequirement: Place 10 decorations", log);
        // The achievement adds another 500 coins, taking the total to coin + 800.
        Assert.Equal(coin + 800, (int)Harness.ServerUser()["coin"]);

        // A third chair put down: the shop's answer brings the side mission "Place 3 chairs" (now first in the list) done, and it is claimed at once.
        log = p.Run("call AchievementPage.PageBtnClick ButtonBack\nwait 1\ncall MainScene.PageBtnClick ButtonFurniture\nwait 2\ncall FurnitureShopPage.OnScrollRectStopCallback 3\nwait 2\n"
            + "call FurnitureShopItem.ButtonClicked ButtonBuy\nwait 2\ncall EditButton.EditBtnClick Drop\nwait 2\ncall MainScene.PageBtnClick ButtonEndEditMode\nwait 2\n"
            + "call MainMissionItem.OnItemClicked\nwait 2\ntexts\ncall SubMissionItem#1.OnButtonClicked ButtonClaimReward\nwait 2");
        Assert.Contains("SubMissionItem(Clone)/requirementText: Place 3 chairs", log);
        Assert.Contains("SubMissionItem(Clone)/progressText: (3/3)", log);
        // Once claimed, side mission 92 is removed from side_mission_arr.
        Assert.DoesNotContain(92, Harness.ServerUser()["side_mission_arr"].AsArray().Select(m => (int)m["id"]));
        Assert.Equal(coin + 800, (int)Harness.ServerUser()["coin"]);   // the chair's 60 coins, and the mission's 60
    }

    [Fact]
    public void ADailyMissionDoneTodayIsClaimedAndOneNotDoneSendsNothing()
    {
        Player p = Harness.InMain();
        // Watching the advertisement is what makes the daily mission "Ad Break" read 1/1.
        p.Run("call AdvertisementDecoration.OnClick\nwait 4");
        int coin = (int)Harness.ServerUser()["coin"];
        string log = p.Run("call MainScene.PageBtnClick ButtonDailyMission\nwait 1\ntexts");
        Assert.Contains("dailyMissionItemGo(Clone)/textTitle: Ad Break", log);
        Assert.Contains("dailyMissionItemGo(Clone)/textProgress: 1/1", log);
        Assert.Contains("user/get-daily-mission-reward", p.Run("call DailyMissionItem.OnButtonClick ButtonClaim\nwait 2"));
        Assert.Equal(coin + 50, (int)Harness.ServerUser()["coin"]);
        // The second daily mission is not done, so its claim button sends no reward request. The
        // test checks this by finding no endpoint name in the log.
        Assert.DoesNotContain("get-daily-mission-reward", p.Run("call DailyMissionItem#2.OnButtonClick ButtonClaim\nwait 2"));
    }

    [Fact]
    public void ACustomerCountsForAMissionAndAnHourLaterTheNpcBringsAQuestThatPays()
    {
        // Returning below shifts the shared clock by 3600 seconds. The saved value is restored in
        // finally so later tests keep their clock.
        long clock = GameServer.Store.ClockOffset;
        try
        {
            Player p = Returning("{}", 3600);
            // A customer who looks like Mia answers the "Mia" sub-mission when tapped.
            Customer mia = null;
            // This polls up to 20 times, 5 seconds apart (100 simulated seconds), for a customer
            // whose staffId is 1.
            for (int i = 0; i < 20 && mia == null; i++) { p.Run("wait 5"); mia = Object.FindObjectsOfType<Customer>().FirstOrDefault(c => c.staffId == 1); }
            // The "#n" suffix is the customer's position in a fresh FindObjectsOfType list.
            p.Run("call Customer#" + Object.FindObjectsOfType<Customer>().ToList().IndexOf(mia) + ".OnClick\nwait 2");
            // Tapping that customer raises the first sub-mission of the first main mission to a
            // progress of 1.
            Assert.Equal(1, (int)Harness.ServerUser()["main_mission_arr"][0]["sub_mission_arr"][0]["progress"]);
            // The NPC appears only because the clock was moved an hour on.
            Assert.NotNull(Object.FindObjectOfType<NPCMissionUnit>());
            string log = p.Run("call NPCMissionUnit.OnClick\nwait 3\nscene\ntexts");
            Assert.Contains("page: MissionPage", log);
            Assert.Contains("SubMissionItem(Clone)/requirementText: Collect 8 Egg", log);
            Assert.Contains("SubMissionItem(Clone)/progressText: (6/8)", log);
            // Opening the NPC's mission sets the quest's status to "start" on the server.
            Assert.Equal("start", (string)Harness.ServerUser()["time_limit_quest"]["status"]);

            p.Run("call SubMissionItem.OnButtonClicked ButtonSkip\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 2\n" +
                "call SubMissionItem.OnButtonClicked ButtonClaimReward\nwait 2\ncall MissionPage.PageBtnClick ButtonClaimMissionReward\nwait 2");
            JsonObject user = Harness.ServerUser();
            // Finishing the quest leaves 29 gems and sets quest 902 to "cd", and the mission page
            // closes.
            Assert.Equal(29, (int)user["real_coin"]);
            Assert.Equal(902, (int)user["time_limit_quest"]["id"]);
            Assert.Equal("cd", (string)user["time_limit_quest"]["status"]);
            Assert.DoesNotContain("page: MissionPage", p.Run("scene"));
        }
        finally { lock (GameServer.Store.Lock) GameServer.Store.ClockOffset = clock; }
    }
}
