using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>Jobs 18 and 19: lucky draws, the daily lucky draw, the daily login streak, rankings.</summary>
public class FortuneTests
{
    static int Staff() { return Harness.ServerUser()["staff_instance_arr"].AsArray().Count; }

    /// <summary>Closes the news shown at start, as a player does before anything else.</summary>
    static void CloseNews(Player p)
    {
        for (int i = 0; i < 5 && p.Run("scene").Contains("page: NewsPage"); i++) p.Run("call NewsPage.PageBtnClick ButtonBack\nwait 1");
    }

    [Fact]
    public void DrawsArePaidAndGiveWhatTheyShowTheDailyOnesComeOnceADay()
    {
        // A guest signs up (login day 1); on the next day of the server's clock its login moves the streak to
        // day 2 and gives that day's 2 coupons. The calendar shows once the news are closed.
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
        Harness.Start("Landing", prefs).Run(Harness.NewGuest);
        int coupons = (int)Harness.ServerUser()["coupon_1"];
        lock (GameServer.Store.Lock) { Harness.ServerUser()["tutorial_step"] = (int)TutorialManager.TutorialStep.End; GameServer.Store.ClockOffset += 86400; }
        Player p = Harness.Start("Landing", prefs);
        p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 4");
        CloseNews(p);
        string log = p.Run("wait 2\nscene\ntexts\nfind imageFinish\ncall DailyLoginPage.PageBtnClick ButtonBack\nwait 1");
        Assert.Contains("page: DailyLoginPage", log);
        Assert.Contains("(Clone)/textDay: DAY02", log);
        Assert.Equal(2, log.Split('\n').Count(l => l.StartsWith("Canvas/DailyLoginPage(Clone)/content/") && l.EndsWith("/imageFinish")));
        Assert.Equal(coupons + 2, (int)Harness.ServerUser()["coupon_1"]);

        int staff = Staff(), coin = (int)Harness.ServerUser()["coin"];
        log = p.Run("call MainScene.PageBtnClick ButtonLuckyDraw\nwait 1\ncall LuckyDrawPage.PageBtnClick ButtonDetail\nwait 1\ntexts\ncall PopupGachaDetail.OutputButtonClick ButtonClose\nwait 1");
        Assert.Contains("LuckyDrawPage(Clone)/textPrice: 10", log);
        Assert.Contains("(Clone)/textName: Leo", log);
        // Two draws at 10 gems each (the player holds 20); the result shows once its animation reaches "bg".
        string draw = "call LuckyDrawPage.PageBtnClick ButtonGacha\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 1\n"
            + "call LuckyDrawResultItem.OnAnimationCallback bg LuckyDrawResultItem\ncall LuckyDrawResultItem.OnAnimationCallback end LuckyDrawResultItem\ntexts\ncall LuckyDrawResultItem.OnButtonClick\nwait 1";
        log = p.Run(draw + "\n" + draw + "\ncall LuckyDrawPage.PageBtnClick ButtonGacha\nwait 1\nscene\ntexts");
        int won = log.Split('\n').Count(l => l.Contains("/textCharName: "));
        JsonObject user = Harness.ServerUser();
        Assert.Equal((0, staff + won, coin + 300 * (2 - won)), ((int)user["real_coin"], Staff(), (int)user["coin"]));
        Assert.Contains("popup: PopupRedirect", log);   // a third draw: not enough gems
        Assert.Contains("MainScene/rcRealCoin: 0", log);

        // The wheel: today's free spin, then a paid one that the player cannot afford.
        log = p.Run("call PopupRedirect.OutputButtonClick ButtonClose\ncall LuckyDrawPage.PageBtnClick ButtonBack\nwait 1\ncall DailyLuckyDrawDecoration.OnClick\nwait 1\ntexts\n"
            + "call DailyLuckyDrawPage.PageBtnClick ButtonFreeSpin\nwait 4\ntexts\ncall ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 1\ncall DailyLuckyDrawPage.PageBtnClick ButtonSpin\nwait 1\nscene");
        Assert.Contains("DailyLuckyDrawPage(Clone)/textFreeSpinTimes: 1", log);
        Assert.Contains("DailyLuckyDrawPage(Clone)/textFreeSpinTimes: 0", log);
        Assert.Contains("ConfirmMessagePopupPage(Clone)/textTitle: You won ", log);
        Assert.Contains("popup: PopupRedirect", log);
        Assert.Single(log.Split('\n'), l => l.Contains("daily-lucky-draw\" Result"));   // the paid spin was not sent
    }

    [Fact]
    public void RankingsListTheCafesShowTheRewardsAndVisitARankedCafe()
    {
        Player p = Harness.InMain();
        CloseNews(p);
        GameServer.Player rival;
        lock (GameServer.Store.Lock) { rival = GameServer.Store.NewPlayer("Rival", "en", "rival"); rival.User["ranking_friend_point"] = 1000; }
        string log = p.Run("call RankingDecoration.OnClick\nwait 1\ntexts\ncall RankingPage.PageBtnClick ButtonRewardDetail\nwait 1\ntexts\ncall PopupRankingReward.OutputButtonClick ButtonClose\n"
            + "call RankingPage.OnClickToggle ToggleFriendPoint\nwait 1\ntexts");
        Assert.Contains("RankingPage(Clone)/textCurrentScore: 25", log);   // the shop score of the new café
        Assert.Contains("(Clone)/textName: Dorretra", log);
        Assert.Contains("(Clone)/textRanking: 2 - 10", log);
        Assert.Contains("RankingPage(Clone)/textCurrentRank: --", log);   // no friend points earned this week
        Assert.Matches(@"/textName: Rival\n[^\n]*/textScore: 1,000", log);

        // A week later the ranking is settled: the rival's reward waits for it, the points start again.
        lock (GameServer.Store.Lock) GameServer.Store.ClockOffset += 604800;
        log = p.Run("call RankingPage.PageBtnClick ButtonBack\nwait 1\ncall RankingDecoration.OnClick\nwait 1\ntexts");
        Assert.DoesNotContain("No rank", log);
        Assert.Equal(0, (int)rival.User["ranking_friend_point"]);
        Assert.NotNull(rival.Extra["ranking_gifts"]);

        lock (GameServer.Store.Lock) rival.User["ranking_friend_point"] = 1000;
        log = p.Run("call RankingPage.PageBtnClick ButtonBack\nwait 1\ncall RankingDecoration.OnClick\nwait 1\ncall RankingPage.OnClickToggle ToggleFriendPoint\nwait 1\ncall RankingItem.OnButtonClick ButtonVisit\nwait 5\nscene");
        Assert.Contains("friend_game_user_id," + rival.Id, log);
        Assert.Contains("scene: FriendMain", log);
    }
}
