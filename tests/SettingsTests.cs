/*
 * These tests drive the settings page and audio, language changes, the quit popup and the push
 * token through Player commands. They check the game's singletons, the PlayerPrefs file and the
 * server's user record. Two tests start a second Player on the same prefs file to show what
 * carries over a restart. Environment and language changes are undone in finally blocks, since the
 * tests share one process.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SolneNo.Audio;
using SolneNo.Localization;
using UnityEngine;
using Xunit;

/// <summary>Jobs 22, 25, 26 and 27: the settings page, sound, languages, the push token.</summary>
public class SettingsTests
{
    /// <summary>
    /// Every use opens the settings page and waits one second before the commands that follow.
    /// </summary>
    const string OpenSettings = "call MainScene.PageBtnClick ButtonSetting\nwait 1\n";

    [Fact]
    public void SettingsSwitchSoundRenameRedeemLinkFacebookAndRateOnce()
    {
        // Each run uses its own FB_USER value and clears it in finally, so later tests see none
        // set.
        Environment.SetEnvironmentVariable("FB_USER", "settings-" + Guid.NewGuid());
        // Logging out first means an access token left by an earlier test cannot be reused.
        Facebook.Unity.FB.LogOut();
        try
        {
            Player p = Harness.InMain();
            string log = p.Run(OpenSettings + "call SettingsPage.PageBtnClick ButtonBgmOff\ncall SettingsPage.PageBtnClick ButtonSfxOff\n" +
                "type inputName Mia\ncall SettingsPage.OnNameEditEnd\nwait 1\ncall SettingsPage.PageBtnClick ButtonRedeemCode\nwait 1\nscene\n" +
                "call PopupWebview.OutputButtonClick ButtonClose\nwait 1\ncall SettingsPage.PageBtnClick ButtonFacebook\nwait 2\ntexts\ncall SettingsPage.PageBtnClick ButtonBack\nwait 1");
            Assert.True(DessertAudio.Instance.isBgmMuted && DessertAudio.Instance.isSoundMuted);
            Assert.Contains("popup: PopupWebview", log);
            Assert.Contains("WebView load https://dessert.example/redeemcode/en", log);
            Assert.Contains("TextUserID: fb@DS", log);
            // The new name and the current Facebook user id both reach the server.
            Assert.Equal(("Mia", Facebook.Unity.AccessToken.CurrentAccessToken.UserId), ((string)Harness.ServerUser()["name"], (string)Harness.ServerUser()["fb_id"]));

            // The rating flow runs twice. The first pass pays the reward, and the second shows the
            // failure title. Only one gift with reason 7 exists afterwards.
            string rate = "call MainScene.ShowRatingPopup\nwait 1\ncall PopupAskRating.OutputButtonClick ButtonConfirm\nwait 1\ntexts\ncall ConfirmMessagePopupPage.OutputButtonClick ButtonConfirm\nwait 1";
            Assert.Contains("textTitle: " + Localization.Get("lbRatingRewardT"), p.Run(rate));
            Assert.Contains("textTitle: " + Localization.Get("lbRatingRewardFailT"), p.Run(rate));
            Assert.Single(Harness.ServerUser()["gift_arr"].AsArray(), g => (int)g["reason"] == 7);

            // An empty name is refused by the server: the request layer's error popup, the stored name kept.
            log = p.Run(OpenSettings + "type inputName\ncall SettingsPage.OnNameEditEnd\nwait 1\ntexts");
            // The error popup formats the code 1 into its message.
            Assert.Contains(string.Format(Localization.Get("lbRequestErrorMsg"), 1), log);
            Assert.Equal("Mia", (string)Harness.ServerUser()["name"]);
        }
        finally { Environment.SetEnvironmentVariable("FB_USER", null); }
    }

    [Fact]
    public void MusicFollowsTheScenesAndTheSwitchesLastToTheNextStart()
    {
        // This prefs file is shared by both starts, so the audio switches set in the first start
        // are read at the second.
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Player p = Harness.Start("Landing", prefs);
        string log = p.Run("wait 2\nfind BGM_\ncall LandingScene.OnButtonClick ImageBg\nfind Sound_");
        Assert.Contains("AudioManager/BGM_landing_bgm", log);
        Assert.Contains("Sound_sound_27", log);
        // The sign-up command is run without its first tap, because that tap was already made
        // above.
        log = p.Run(Harness.NewGuest.Replace("call LandingScene.OnButtonClick ImageBg", "") + "\nfind BGM_");
        Assert.DoesNotContain("landing_bgm", log);
        AudioSource music = AudioManager.Instance.GetBgmByName("in_game_bgm").audioSource;
        // In the game, the music plays at a volume of 0.3.
        Assert.True(music.isPlaying && Math.Abs(music.volume - 0.3f) < 0.001f);

        p.Run(OpenSettings + "call SettingsPage.PageBtnClick ButtonBgmOff\ncall SettingsPage.PageBtnClick ButtonSfxOff");
        // Turning both switches off silences the music source and the listener.
        Assert.Equal((0f, 0f), (music.volume, AudioListener.volume));

        p = Harness.Start("Landing", prefs);
        p.Run("wait 2");
        Assert.True(AudioManager.Instance.IsBgmPlaying("AudioClips/BGM/landing_bgm"));
        // After the restart, the landing music plays but stays at volume 0, and the listener stays
        // muted.
        Assert.Equal((0f, 0f), (AudioManager.Instance.GetBgmByName("landing_bgm").audioSource.volume, AudioListener.volume));
    }

    [Fact]
    public void ALanguageChangeShowsItsTextsAndComesBackFromTheServerAtLogin()
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Player p = Harness.InMain(true, prefs);
        try
        {
            p.Run(OpenSettings + "call Dropdown.PickOption 简体中文\ncall SettingsPage.PageBtnClick ButtonBack\nwait 1");
            // Choosing 简体中文 saves "zh-CN" as the language on the server.
            Assert.Equal("zh-CN", (string)Harness.ServerUser()["language"]);

            // The quit question: a popup opened through PageManager, closed by its Cancel button, its result callback run.
            string escape = "call MainScene.DoEscape\nwait 1\ntexts\ncall PopupYesNo.OutputButtonClick ButtonCancel\nwait 1\nscene";
            string log = p.Run(escape);
            Assert.Contains("PopupYesNo(Clone)/textTitle: 要离开游戏吗？", log);
            // Only the part after "scene: " is checked. Earlier lines still show the popup from
            // before the cancel.
            Assert.DoesNotContain("popup:", log.Substring(log.IndexOf("scene: ")));
            Assert.False(Application.quitRequested);

            // A device still set to English logs in: the language the server holds comes back.
            PlayerPrefs.SetString("Language", "English");
            PlayerPrefs.Save();
            Localization.language = "English";
            p = Harness.LogIn(prefs);
            log = p.Run(OpenSettings + "texts\ncall SettingsPage.PageBtnClick ButtonBack\nwait 1\n" + escape + "\ncall RankingDecoration.OnClick\nwait 1\ntexts");
            // The server's "zh-CN" becomes the client's "S_Chinese".
            Assert.Equal("S_Chinese", Localization.language);
            Assert.Contains("languageDropdown/captionText: 简体中文", log);
            Assert.Contains("textTitle: 要离开游戏吗？", log);
            // The tutorial line is also in Chinese, which shows its own table follows the language
            // too.
            Assert.Contains("TutorialRanking(Clone)/TalkingPanel/TextMsg: 我们的咖啡店排名如何呢？", log);   // a tutorial line, from its own table
        }
        finally { Localization.language = "English"; }
    }

    [Fact]
    public void ThePushTokenReachesTheServerOnceAfterLogin()
    {
        Player p = Harness.Start("Landing");
        string log = p.Run(Harness.NewGuest);
        // One sign-up must call the token update exactly once.
        Assert.Single(Regex.Matches(log, "UpdateNotificationToken called"));
        lock (GameServer.Store.Lock)
            Assert.Equal(Firebase.Messaging.FirebaseMessaging.Token, GameServer.Store.FindPlayer(GameDataManager.Instance.userData.id).PushToken);
    }
}
