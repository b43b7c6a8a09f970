// Stand-in of the game's HTTP server: story endpoints (tutorial steps with the tutorial's lucky draw, the daily news of the login answer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StoryApi
    {
        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            r["tutorial/complete"] = Complete;
            Func<Ctx, JsonNode> login = r["user/login"];
            r["user/login"] = ctx =>
            {
                JsonNode data = login(ctx);
                if (data is JsonObject && ctx.Player != null) data["daily_news_arr"] = News(ctx.Player);
                return data;
            };
        }

        static JsonObject Cfg { get { return (JsonObject)Store.Data["tutorial"]; } }

        /// <summary>Stores a finished tutorial step: the next login resumes at step + 1. Steps the client moves past
        /// on its own (local_steps) may be skipped; an earlier or a later step is refused. The shop step buys the pieces
        /// the tutorial placed (not enough coins: nothing is stored and the step stays). The lucky-draw step pays
        /// the tutorial draw's price and gives its prize (draw_result {t, i, a, g}).</summary>
        static JsonNode Complete(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int step = ctx.Int("step"), at = Store.I(p.User["tutorial_step"]);
            if (step < 0 || step >= Store.I(Cfg["end_step"])) throw new ApiError(ApiError.BadParam, "no tutorial step " + step);
            bool skipped = step == at + 1 && ((JsonArray)Cfg["local_steps"]).Any(n => Store.I(n) == at);
            if (step != at && !skipped) throw new ApiError(ApiError.Conflict, "tutorial is at step " + at + ", not " + step);
            JsonObject data = new JsonObject(), before = (JsonObject)p.User.DeepClone();
            List<string> keys = new List<string> { "tutorial_step" };
            try { Apply(ctx, p, step, data, keys); }
            catch (ApiError)
            {
                p.User = before;   // a step is stored whole or not at all
                throw;
            }
            p.User["tutorial_step"] = step + 1;
            data["user_update"] = Store.UserUpdate(p, keys.ToArray());
            return data;
        }

        static void Apply(Ctx ctx, Player p, int step, JsonObject data, List<string> keys)
        {
            JsonObject pieces = (JsonObject)Cfg["pieces"], draw = (JsonObject)Cfg["draw"];
            if (step == Store.I(pieces["step"]))
            {
                // The shop step's pieces, bought where the tutorial put them down, through the shop's own route.
                foreach (JsonNode n in (JsonArray)pieces["arr"])
                {
                    string kind = Store.S(n["kind"]);
                    Ctx buy = new Ctx { Route = kind + "/buy", Player = p, Extra = ctx.Extra };
                    buy.Form[kind + "_id"] = Store.S(n["id"]);
                    foreach (string k in new[] { "x", "y", "rotation" }) buy.Form[k] = Store.S(n[k]);
                    Program.Routes[buy.Route](buy);
                }
                keys.AddRange(new[] { "coin", "real_coin", "facility_instance_arr", "decoration_instance_arr", "basic_shop_score_instance" });
            }
            if (step == Store.I(draw["step"]))
            {
                Store.SpendCoins(p, Store.S(draw["price_type"]), Store.I(draw["price"]));
                JsonObject prize = (JsonObject)draw["prize"];
                string type = Store.S(prize["t"]);
                int id = Store.I(prize["i"]), amount = Store.I(prize["a"]);
                Store.GiveReward(ctx, p, type, id, amount);
                JsonObject staff = type == "staff" ? Store.Find("staff_arr", id) : null;
                data["draw_result"] = new JsonObject { ["t"] = type, ["i"] = id, ["a"] = amount, ["g"] = staff == null ? "d" : Store.S(staff["grade"]) };
                keys.AddRange(new[] { "coin", "real_coin", "item_instance_arr", "staff_instance_arr" });
            }
        }

        /// <summary>The news a player of this level is shown at login.</summary>
        static JsonArray News(Player p)
        {
            JsonArray arr = new JsonArray();
            foreach (JsonNode n in Store.DataArr("daily_news"))
                if (Store.I(n["min_lv"]) <= Store.I(p.User["level"]))
                    arr.Add(new JsonObject { ["id"] = Store.I(n["id"]), ["banner_url"] = Store.S(n["banner_url"]), ["redirect_url"] = Store.S(n["redirect_url"]) });
            return arr;
        }
    }
}
