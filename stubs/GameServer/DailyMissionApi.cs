// Stand-in of the game's HTTP server: the daily missions (daily_missions), counted from the day's counters the other areas keep, and their claim.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class DailyMissionApi
    {
        const int Day = 86400;
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "level", "exp", "exp_to_next_level", "item_instance_arr", "staff_instance_arr", "unlock_cloth_arr" };

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            // The whole user of sign-up and login, and the answers of the requests that count for a mission, carry the list as it stands.
            foreach (string route in new[] { "user/create", "user/login", "user/relogin", "user/update-unity-ads", "user/daily-lucky-draw", "friend/assign-mission" })
            {
                Func<Ctx, JsonNode> inner;
                if (!r.TryGetValue(route, out inner)) continue;
                r[route] = ctx =>
                {
                    JsonNode data = inner(ctx);
                    JsonObject user = data is JsonObject ? (data["user"] ?? data["user_update"]) as JsonObject : null;
                    Player p = ctx.Player ?? (user == null || user["id"] == null ? null : Store.FindPlayer(Store.I(user["id"])));
                    if (user != null && p != null) user["daily_mission_arr"] = List(p);
                    return data;
                };
            }
            r["user/get-daily-mission-reward"] = Claim;
        }

        /// <summary>The day's missions as DailyMissionData reads them: p (progress), a (amount), c (claimed today), rd (rewards).</summary>
        static JsonArray List(Player p)
        {
            JsonArray list = new JsonArray();
            foreach (JsonNode m in Store.DataArr("daily_missions"))
            {
                int amount = Store.I(m["a"]);
                list.Add(new JsonObject { ["id"] = Store.I(m["id"]), ["p"] = Math.Min(amount, Count(p, Store.S(m["count"]))), ["a"] = amount,
                    ["c"] = Today(p, "daily_mission_claimed_" + Store.I(m["id"])) ? 1 : 0, ["rd"] = m["rd"].DeepClone() });
            }
            return list;
        }

        /// <summary>Today's ads watched (StoreApi), free wheel spins (FortuneApi) and friend missions asked (SocialApi).</summary>
        static int Count(Player p, string count)
        {
            switch (count)
            {
                case "ads": return Today(p, "ads_day") ? Store.I(p.User["today_ad_count"]) : 0;
                case "wheel": return Today(p, "daily_lucky_draw_day") ? Store.I(p.Extra["daily_lucky_draw_used"]) : 0;
                case "friend_missions": return Today(p, "social_day") ? Store.I(p.User["friend_mission_request_count"]) : 0;
                default: return 0;
            }
        }

        static bool Today(Player p, string dayKey) { return p.Extra[dayKey] != null && (long)Store.D(p.Extra[dayKey]) == Store.Now / Day; }

        /// <summary>A mission reached today pays its rewards, once that day.</summary>
        static JsonNode Claim(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject m = Store.FindIn(List(p), "id", ctx.Int("daily_mission_id"));
            if (m == null) throw new ApiError(ApiError.NotFound, "no daily mission " + ctx.Str("daily_mission_id"));
            if (Store.I(m["c"]) == 1) throw new ApiError(ApiError.Conflict, "already claimed today");
            if (Store.I(m["p"]) < Store.I(m["a"])) throw new ApiError(ApiError.NotEnough, "not reached: " + Store.I(m["p"]) + "/" + Store.I(m["a"]));
            foreach (JsonNode reward in (JsonArray)m["rd"]) Store.GiveReward(ctx, p, Store.I(reward["t"]), Store.I(reward["i"]), Store.I(reward["a"]));
            p.Extra["daily_mission_claimed_" + Store.I(m["id"])] = Store.Now / Day;
            JsonObject update = Store.UserUpdate(p, Wallet);
            update["daily_mission_arr"] = List(p);
            return new JsonObject { ["user_update"] = update };
        }
    }
}
