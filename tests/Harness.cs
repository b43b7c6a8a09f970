using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game server's stand-in once, and a new Player with its own PlayerPrefs file for each test.</summary>
public static class Harness
{
    static string server;

    public static Player Start(string scene = "Opening", string prefsFile = null)
    {
        if (server == null) { server = Player.StartServer(); Environment.SetEnvironmentVariable("GAME_SERVER", server); }
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid()));
        return new Player(scene);
    }

    public const string NewGuest = "wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 1\ncall LandingScene.OnButtonClick ButtonNewAC\nwait 1\ncall PopupYesNo.OutputButtonClick ButtonConfirm\nwait 4";

    /// <summary>
    /// A new guest in the Main scene. With tutorialDone, the server holds the tutorial as finished and
    /// the user as change leaves it (the test's own setting), and the game has logged in again, as a
    /// returning player does.
    /// </summary>
    public static Player InMain(bool tutorialDone = true, string prefsFile = null, Action<JsonObject> change = null)
    {
        prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Player p = Start("Landing", prefsFile);
        p.Run(NewGuest);
        if (!tutorialDone) return p;
        lock (GameServer.Store.Lock)
        {
            ServerUser()["tutorial_step"] = (int)TutorialManager.TutorialStep.End;
            if (change != null) change(ServerUser());
        }
        return LogIn(prefsFile);
    }

    /// <summary>A returning player (their PlayerPrefs keep the account) logs in and closes the login's greetings.</summary>
    public static Player LogIn(string prefsFile)
    {
        Player p = Start("Landing", prefsFile);
        p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 4");
        CloseGreetings(p);
        return p;
    }

    /// <summary>Closes the pages a login greets with (the news, one a time, then the login calendar), as the player does.</summary>
    public static void CloseGreetings(Player p)
    {
        for (int i = 0; i < 10; i++)
        {
            string page = UnityEngine.Object.FindObjectsOfType<NewsPage>().Length > 0 ? "NewsPage" : UnityEngine.Object.FindObjectsOfType<DailyLoginPage>().Length > 0 ? "DailyLoginPage" : null;
            if (page == null) return;
            p.Run("call " + page + ".PageBtnClick ButtonBack\nwait 1");
        }
    }

    /// <summary>Runs commands, one a line, and returns all they printed.</summary>
    public static string Run(this Player p, string commands)
    {
        string all = "";
        foreach (string line in commands.Split('\n')) all += p.Execute(line);
        return all;
    }

    /// <summary>The stored user, as the server holds it now.</summary>
    public static JsonObject ServerUser()
    {
        lock (GameServer.Store.Lock) return GameServer.Store.FindPlayer(int.Parse(PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF))).User;
    }
}
