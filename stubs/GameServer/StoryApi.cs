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
        /// on its own (local_steps) may be skipped; an earlier or a later step is refused. What the step showed on the
        /// client is then held here too (data tutorial.steps): the shop step's pieces are bought where the tutorial put
        /// them, the supplier's and the facility's orders the request names are placed, finished for their gems and
        /// collected as their own endpoints do (the dish also brings the step's level), the lucky-draw step pays the
        /// tutorial draw and gives its prize (draw_result {t, i, a, g}). The answer's coins and gems set the client's
        /// right. Nothing is kept when any part fails (not enough coins or materials).</summary>
        static JsonNode Complete(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int step = ctx.Int("step"), at = Store.I(p.User["tutorial_step"]);
            if (step < 0 || step >= Store.I(Cfg["end_step"])) throw new ApiError(ApiError.BadParam, "no tutorial step " + step);
            bool skipped = step == at + 1 && ((JsonArray)Cfg["local_steps"]).Any(n => Store.I(n) == at);
            if (step != at && !skipped) throw new ApiError(ApiError.Conflict, "tutorial is at step " + at + ", not " + step);
            JsonObject data = new JsonObject(), before = (JsonObject)p.User.DeepClone();
            List<string> keys = new List<string> { "tutorial_step" };
            try { Apply(ctx, p, Cfg["steps"][step.ToString()] as JsonObject, data, keys); }
            catch (ApiError)
            {
                p.User = before;
                throw;
            }
            p.User["tutorial_step"] = step + 1;
            data["user_update"] = Store.UserUpdate(p, keys.Distinct().ToArray());
            return data;
        }

        static void Apply(Ctx ctx, Player p, JsonObject eff, JsonObject data, List<string> keys)
        {
            if (eff == null) return;
            keys.AddRange(new[] { "coin", "real_coin" });
            foreach (JsonNode n in eff["buy"] as JsonArray ?? new JsonArray())
            {
                string kind = Store.S(n["kind"]);
                Ctx buy = new Ctx { Route = kind + "/buy", Player = p, Extra = ctx.Extra };
                buy.Form[kind + "_id"] = Store.S(n["id"]);
                foreach (string k in new[] { "x", "y", "rotation" }) buy.Form[k] = Store.S(n[k]);
                Program.Routes[buy.Route](buy);
                keys.AddRange(new[] { "facility_instance_arr", "decoration_instance_arr", "basic_shop_score_instance" });
            }
            if (eff["orders"] != null)
            {
                // The orders the step placed on the client only, named by the request as their own requests name them (a supplier
                // slot's as item_id_SLOT, the facility's as facility_instance_id and recipe_id), each run through the step's endpoints.
                List<Dictionary<string, string>> orders = ctx.Form.Where(f => f.Key.StartsWith("item_id_"))
                    .Select(f => new Dictionary<string, string> { ["index"] = f.Key.Substring(8), ["item_id"] = f.Value }).ToList();
                if (orders.Count == 0) orders.Add(ctx.Form);
                foreach (Dictionary<string, string> form in orders)
                    foreach (JsonNode route in (JsonArray)eff["orders"])
                    {
                        JsonNode answer = Program.Routes[Store.S(route)](new Ctx { Route = Store.S(route), Player = p, Extra = ctx.Extra, Form = form });
                        keys.AddRange(((JsonObject)answer["user_update"]).Select(kv => kv.Key));
                    }
            }
            if (eff["pay"] != null) Store.SpendCoins(p, Store.S(eff["pay"]["kind"]), Store.I(eff["pay"]["a"]));
            List<JsonNode> gifts = (eff["give"] as JsonArray ?? new JsonArray()).ToList();
            if (eff["draw"] != null) gifts.Add(eff["draw"]);
            foreach (JsonNode g in gifts)
            {
                Store.GiveReward(ctx, p, Store.S(g["t"]), Store.I(g["i"]), Store.I(g["a"]));
                keys.AddRange(Store.S(g["t"]) == "staff" ? new[] { "staff_instance_arr" } : new[] { "level", "exp", "exp_to_next_level", "item_instance_arr" });
            }
            if (eff["draw"] != null)
            {
                JsonNode d = eff["draw"];
                JsonObject staff = Store.S(d["t"]) == "staff" ? Store.Find("staff_arr", Store.I(d["i"])) : null;
                data["draw_result"] = new JsonObject { ["t"] = Store.S(d["t"]), ["i"] = Store.I(d["i"]), ["a"] = Store.I(d["a"]), ["g"] = staff == null ? "d" : Store.S(staff["grade"]) };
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
