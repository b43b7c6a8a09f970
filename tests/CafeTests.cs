using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 to 6: the café runs, the map in edit mode, the furniture shop.</summary>
public class CafeTests
{
    /// <summary>A guest past the tutorial, in Main, with the server's user changed first (as a returning player logs in again).</summary>
    static Player Returning(System.Action<JsonObject> change)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".json");
        Harness.Start("Landing", prefs).Run(Harness.NewGuest);
        lock (GameServer.Store.Lock) { JsonObject u = Harness.ServerUser(); u["tutorial_step"] = (int)TutorialManager.TutorialStep.End; change(u); }
        Player p = Harness.Start("Landing", prefs);
        p.Run("wait 1\ncall LandingScene.OnButtonClick ImageBg\nwait 4");
        return p;
    }

    /// <summary>The click path of a live object: its path, with #N when others share it.</summary>
    static string ClickPath(GameObject g)
    {
        string path = Player.PathOf(g.transform);
        int n = Engine.AllObjects().Where(o => o.activeInHierarchy && Player.PathOf(o.transform) == path).ToList().IndexOf(g);
        return n == 0 ? path : path + "#" + n;
    }

    [Fact]
    public void CustomersAreServedAndARewardCustomerPaysWhenTapped()
    {
        Player p = Returning(u => u["item_instance_arr"] = JsonNode.Parse("[{\"id\":2001,\"amount\":30,\"lock_amount\":0}]"));
        CollectItem reward = null;
        for (int i = 0; i < 12 && reward == null; i++)
        {
            p.Run("wait 60");
            reward = Object.FindObjectsOfType<CollectItem>().FirstOrDefault(c => c.parentTransform != null && c.parentTransform.GetComponentInParent<Customer>() != null);
        }
        Assert.NotNull(reward);
        int amount = reward.amount, exp = (int)Harness.ServerUser()["exp"], coin = (int)Harness.ServerUser()["coin"];
        bool isExp = reward.imageItemSprite == CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
        string log = p.Run("click " + ClickPath(reward.parentTransform.GetComponentInParent<Customer>().gameObject) + "\nwait 2\ntexts");
        JsonObject user = Harness.ServerUser();
        Assert.True((int)user["item_instance_arr"][0]["amount"] < 30);
        if (isExp) Assert.Equal(exp + amount, (int)user["exp"]);
        else Assert.True((int)user["coin"] >= coin + amount);
        Assert.Contains("MainScene/rcCoin: " + ((int)user["coin"]).ToString("N0"), log);
    }
}
