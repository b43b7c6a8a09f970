using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class CrewTests
{
    [Fact]
    public void Scratch()
    {
        if (System.Environment.GetEnvironmentVariable("CREW_SCRATCH") != "1") return;
        Player p = Harness.InMain();
        string all = "";
        foreach (string line in File.ReadAllLines("/tmp/crew/cmds.txt"))
        {
            if (line.StartsWith("!server ")) { lock (GameServer.Store.Lock) { JsonObject u = Harness.ServerUser(); foreach (var kv in JsonNode.Parse(line.Substring(8)).AsObject().ToList()) u[kv.Key] = kv.Value.DeepClone(); } continue; }
            if (line.StartsWith("!clock ")) { GameServer.Store.ClockOffset += int.Parse(line.Substring(7)); GameDataManager.Instance.serverTime += int.Parse(line.Substring(7)); continue; }
            if (line.StartsWith("!row ")) { string[] a = line.Substring(5).Split(' '); Component c = Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).Where(x => x.GetType().Name == a[0]).ElementAt(int.Parse(a[1])); GameObject b = new GameObject(a[3]); b.transform.SetParent(c.transform, false); c.GetType().GetMethod(a[2]).Invoke(c, new object[] { b.AddComponent<UnityEngine.UI.Button>() }); all += "row " + line + "\n"; continue; }
            if (line.StartsWith("!keys ")) { foreach (string k in line.Substring(6).Split(' ')) all += k + " = " + (Harness.ServerUser()[k] == null ? "null" : Harness.ServerUser()[k].ToJsonString()) + "\n"; continue; }
            all += "> " + line + "\n" + string.Join("\n", p.Execute(line).Split('\n').Where(l => !l.Contains("WWW Request") && !l.StartsWith("DBG") && !l.StartsWith("floorData") && !l.StartsWith("Complete Request") && !l.StartsWith("End ProcessQueue"))) + "\n";
        }
        File.WriteAllText("/tmp/crew/out.txt", all);
    }
}
