/*
 * These tests cover the intro video and the guest and Facebook accounts on the landing screen.
 * They also cover the loading screen, the debug id panel and the error popup. Each test starts its
 * own Player. Where a login must find the same account, a second Player reuses the prefs file
 * holding the user id. Checks read the command log, PlayerPrefs, the server's user and the request
 * queue.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 3: the intro, the account on the landing screen, the loading screen.</summary>
public class StartTests
{
    [Fact]
    public void IntroEndsOrIsSkippedByATap()
    {
        Player p = Harness.Start("Opening");
        // Waiting 3 seconds lets the video end by itself. The second run skips the video with a
        // click.
        Assert.Contains("VideoEnd", p.Run("wait 3"));
        Assert.Contains("scene: Landing", p.Run("scene"));

        p = Harness.Start("Opening");
        Assert.Contains("VideoSkip", p.Run("click OpeningController/videoPlayer"));
        Assert.Contains("scene: Landing", p.Run("scene"));
    }

    [Fact]
    public void GuestSignsUpThenLogsStraightInWithTheStoredAccount()
    {
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".json");
        Player p = Harness.Start("Landing", prefs);
        // The trailing 4-second wait is dropped. The loading text is then sampled at 0.3 and 0.8
        // seconds, and the percentage must rise between the two.
        string loading = p.Run(Harness.NewGuest.Replace("\nwait 4", "") + "\nwait 0.3\ntexts\nwait 0.5\ntexts");
        int[] percents = Regex.Matches(loading, @"Loading (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.True(percents.Length == 2 && percents[0] < percents[1], loading);
        Assert.Contains("LoadingScene/tipText: ", loading);

        string main = p.Run("wait 3\nscene\ntexts");
        Assert.Contains("scene: Main", main);
        // A new guest starts with 1,000 coins.
        Assert.Contains("MainScene/rcCoin: 1,000", main);
        string id = PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF);
        System.Text.Json.Nodes.JsonObject user = Harness.ServerUser();
        UserData held = GameDataManager.Instance.userData;
        Assert.Equal(("Dorretra", (int)user["coin"], (int)user["level"]), (held.name, held.coin, held.level));
        // The client's name, coin, level and item count must match what the server holds.
        Assert.Equal(user["item_instance_arr"].AsArray().Count, held.dicItemInstance.Count);

        p = Harness.Start("Landing", prefs);
        // The same prefs file skips account creation and goes straight to Main, and the stored id
        // stays the same.
        Assert.Contains("scene: Main", p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 4\nscene"));
        Assert.Equal(id, PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF));
    }

    [Fact]
    public void FacebookSignInMakesAnAccountLinkedToItThatAnotherDeviceTakesOver()
    {
        const string signIn = "wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 1\ncall LandingScene.OnButtonClick ButtonFacebook\nwait 5";
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".json");
        Player p = Harness.Start("Landing", prefs);
        string log = p.Run(signIn + "\nscene");
        Assert.Contains("scene: Main", log);
        // Signing in through Facebook stores a non-empty fb_id on the server.
        Assert.NotEqual("", (string)Harness.ServerUser()["fb_id"]);

        // Another device signs in with the same Facebook account: the first is told once, then starts afresh.
        Harness.Start("Landing").Run(signIn);
        // The first device, back on its own prefs, is told the account moved. After it confirms,
        // no popup stays open.
        p = Harness.Start("Landing", prefs);
        log = p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 2\ntexts\ncall ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 3\nscene");
        Assert.Contains("textMessage: " + SolneNo.Localization.Localization.Get("lbAccountTransferred"), log);
        Assert.DoesNotContain("popup: ConfirmMessagePopupPage", log);
        p.Run("call LandingScene.OnButtonClick ImageBg\nwait 1");
        // A later tap offers account creation, since the old account no longer belongs to this
        // device.
        Assert.True(Object.FindObjectOfType<LandingScene>().createAcountPopup.activeSelf);
    }

    [Fact]
    public void DebugPanelChangesTheStoredUserId()
    {
        Player p = Harness.Start("Landing");
        // The debug panel writes the typed id 42 straight into PlayerPrefs and shows it on the
        // landing screen.
        p.Run("wait 1\ncall LandingScene.DebugButtonClick BtnChange\ntype textInputUserId 42\ncall LandingScene.DebugButtonClick BtnUpdatePlayerPrefs");
        Assert.Equal("42", PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF));
        Assert.Contains("LandingScene/textUserId: 42", p.Run("texts"));
        // The server holds no user 42: the login answers -1 and a new account is offered again.
        Assert.Contains("popup: PopupYesNo", p.Run("call LandingScene.OnButtonClick ImageBg\nwait 2\ncall LandingScene.OnButtonClick ButtonNewAC\nwait 1\nscene"));
    }

    [Fact]
    public void AnErrorCodeHoldsTheRequestAndShowsTheErrorPopup()
    {
        Player p = Harness.Start("Landing");
        PlayerPrefs.SetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, "1");
        // Maintenance is turned off in finally so that other tests reach the server normally.
        GameServer.Program.Maintenance = true;
        string log;
        try { log = p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 1\nscene\ntexts"); }
        finally { GameServer.Program.Maintenance = false; }
        Assert.Contains("popup: ConfirmMessagePopupPage", log);
        Assert.Contains("textTitle: " + SolneNo.Localization.Localization.Get("lbMaintenance"), log);
        // The failed request stays as the single queued entry, marked Pending rather than dropped.
        Assert.Single(DessertRequest.Instance.queueRequestList);
        Assert.Equal(Dorretra.Network.RequestCallbackResult.Pending, DessertRequest.Instance.currRequestItem.requestCallbackResult);
    }
}
