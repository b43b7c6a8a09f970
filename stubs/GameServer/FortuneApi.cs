// Stand-in of the game's HTTP server: fortune endpoints (lucky draws, the daily lucky draw, the daily login streak, rankings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class FortuneApi
    {
        const int Day = 86400, ReasonGlobalRanking = 4, ReasonFriendRanking = 5, ReasonLuckyDraw = 12, ReasonDailyLuckyDraw = 13;
        static readonly Random Rng = new Random();
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "coupon_1", "coupon_2", "coupon_3", "level", "exp", "exp_to_next_level",
            "item_instance_arr", "staff_instance_arr", "unlock_cloth_arr", "gift_arr" };
        static long settledCycle = -1;

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            Func<Ctx, JsonNode> login = r["user/login"];
            r["user/login"] = ctx => Login(ctx, login);
            r["lucky-draw/gacha"] = Gacha;
            r["user/daily-lucky-draw"] = DailyLuckyDraw;
            r["user/list-ranking"] = ListRanking;
            // Friend points a call earns count for this cycle's friend-point ranking (spending them does not lower it).
            foreach (string route in r.Keys.ToList())
            {
                Func<Ctx, JsonNode> h = r[route];
                r[route] = ctx =>
                {
                    int before = ctx.Player == null ? 0 : Store.I(ctx.Player.User["friend_point"]);
                    JsonNode data = h(ctx);
                    int earned = ctx.Player == null ? 0 : Store.I(ctx.Player.User["friend_point"]) - before;
                    if (earned > 0) ctx.Player.User["ranking_friend_point"] = Store.I(ctx.Player.User["ranking_friend_point"]) + earned;
                    return data;
                };
            }
        }

        // ---------- prizes ----------
        static JsonObject Weighted(JsonArray pool)
        {
            int roll = Rng.Next(Math.Max(1, pool.Sum(n => Store.I(n["w"]))));
            foreach (JsonNode n in pool)
                if ((roll -= Store.I(n["w"])) < 0) return (JsonObject)n;
            return (JsonObject)pool[pool.Count - 1];
        }

        /// <summary>A prize is held at once; one that does not fit (full staff list, full fridge or inventory) waits in the mailbox as a gift.</summary>
        static void Give(Ctx ctx, Player p, string type, int id, int amount, int reason)
        {
            bool fits = true;
            if (type == "staff") fits = Store.UserArr(p, "staff_instance_arr").Count + amount <= Store.I(Store.Data["crew_max_staff"]);
            if (type == "item")
            {
                string st = Storage(id);
                JsonNode info = Store.UserJson(p)[st + "_info"];
                int held = Store.UserArr(p, "item_instance_arr").Where(n => Storage(Store.I(n["id"])) == st).Sum(n => Store.I(n["amount"]) + Store.I(n["lock_amount"]));
                fits = info == null || held + amount <= Store.I(info["size"]);
            }
            if (fits) Store.GiveReward(ctx, p, type, id, amount);
            else Store.UserArr(p, "gift_arr").Add(Gift(type, id, amount, reason));
        }

        static string Storage(int itemId) { return Store.S((Store.Find("item_arr", itemId) ?? new JsonObject())["storage_type"]); }

        static JsonObject Answer(Player p, string key, JsonNode result)
        {
            return new JsonObject { [key] = result, ["user_update"] = Store.UserUpdate(p, Wallet) };
        }

        // ---------- lucky draw ----------
        /// <summary>Pays the draw's price and gives one prize of its pool: draw_result {t, i, a, g}.</summary>
        static JsonNode Gacha(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int drawId = ctx.Int("lucky_draw_id");
            JsonObject draw = Store.FindIn(Store.Data["login_data"]["lucky_draw_arr"] as JsonArray, "id", drawId);
            JsonArray pool = Store.Data["lucky_draw_pools"][drawId.ToString()] as JsonArray;
            if (draw == null || pool == null || pool.Count == 0) throw new ApiError(ApiError.NotFound, "no lucky draw " + drawId);
            Store.SpendCoins(p, Store.S(draw["price_type"]), Store.I(draw["price"]));
            JsonObject prize = Weighted(pool);
            string type = Store.S(prize["t"]);
            int id = Store.I(prize["i"]), amount = Math.Max(1, Store.I(prize["a"]));
            string grade = type == "staff" ? Store.S(Store.Find("staff_arr", id)["grade"]) : Store.S(prize["g"]);
            Give(ctx, p, type, id, amount, ReasonLuckyDraw);
            return Answer(p, "draw_result", new JsonObject { ["t"] = type, ["i"] = id, ["a"] = amount, ["g"] = grade ?? "d" });
        }

        // ---------- daily lucky draw ----------
        static JsonObject DailyCfg { get { return (JsonObject)Store.Data["daily_lucky_draw"]; } }

        /// <summary>Free spins left today (server's day).</summary>
        static int FreeSpins(Player p)
        {
            if ((long)Store.D(p.Extra["daily_lucky_draw_day"]) != Store.Now / Day) return Store.I(DailyCfg["free_times"]);
            return Math.Max(0, Store.I(DailyCfg["free_times"]) - Store.I(p.Extra["daily_lucky_draw_used"]));
        }

        /// <summary>The wheel, its price and the free spins left, as GameDataManager reads "daily_lucky_draw".</summary>
        static JsonObject DailyInfo(Player p)
        {
            JsonArray arr = new JsonArray();
            foreach (JsonNode s in (JsonArray)DailyCfg["arr"])
                arr.Add(new JsonObject { ["id"] = Store.I(s["id"]), ["t"] = Store.S(s["t"]), ["ii"] = Store.I(s["ii"]), ["a"] = Store.I(s["a"]) });
            return new JsonObject { ["free_times"] = FreeSpins(p), ["price"] = Store.I(DailyCfg["price"]), ["arr"] = arr };
        }

        /// <summary>The day's free spins first, then spins paid in gems; draw_result is the id of the wheel slot won.</summary>
        static JsonNode DailyLuckyDraw(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int free = FreeSpins(p);
            if (free <= 0) Store.SpendCoins(p, "real_coin", Store.I(DailyCfg["price"]));
            else
            {
                if ((long)Store.D(p.Extra["daily_lucky_draw_day"]) != Store.Now / Day) p.Extra["daily_lucky_draw_used"] = 0;
                p.Extra["daily_lucky_draw_day"] = Store.Now / Day;
                p.Extra["daily_lucky_draw_used"] = Store.I(p.Extra["daily_lucky_draw_used"]) + 1;
            }
            JsonObject slot = Weighted((JsonArray)DailyCfg["arr"]);
            Give(ctx, p, Store.S(slot["t"]), Store.I(slot["ii"]), Store.I(slot["a"]), ReasonDailyLuckyDraw);
            JsonObject answer = Answer(p, "draw_result", Store.I(slot["id"]));
            answer["daily_lucky_draw"] = DailyInfo(p);
            return answer;
        }

        // ---------- daily login ----------
        /// <summary>The first login of a server day moves the streak on (back to day 1 after a missed day or past the last day),
        /// gives that day's reward and sends the calendar (daily_login_arr) for the page to show.</summary>
        static JsonNode Login(Ctx ctx, Func<Ctx, JsonNode> login)
        {
            Player p = ctx.Player;
            JsonObject cfg = (JsonObject)Store.Data["daily_login"];
            bool newDay = false;
            if (p != null)
            {
                long today = Store.Now / Day, last = p.Extra["login_day"] == null ? -1 : (long)Store.D(p.Extra["login_day"]);
                if (last != today)
                {
                    newDay = true;
                    int streak = last == today - 1 ? Store.I(p.Extra["login_streak"]) + 1 : 1;
                    if (cfg["reward"][streak.ToString()] == null) streak = 1;
                    p.Extra["login_day"] = today;
                    p.Extra["login_streak"] = streak;
                    foreach (JsonNode rw in (JsonArray)cfg["reward"][streak.ToString()])
                        Store.GiveReward(ctx, p, Store.S(rw["type"]), Store.I(rw["item_id"]), Store.I(rw["amount"]));
                }
            }
            JsonNode answer = login(ctx);
            JsonObject data = answer as JsonObject;
            if (data == null || p == null) return answer;
            data["daily_lucky_draw"] = DailyInfo(p);
            if (!newDay) return data;
            JsonObject daily = (JsonObject)cfg.DeepClone();
            daily["progress"] = Store.I(p.Extra["login_streak"]);
            data["daily_login_arr"] = new JsonArray(daily);
            return data;
        }

        // ---------- ranking ----------
        static long CycleSeconds { get { return Math.Max(1, Store.I(Store.Data["ranking_cycle_seconds"])); } }

        /// <summary>Ranked players (value above 0), best first: shop score for "ranking_score", this cycle's friend points for "ranking_friend_point".</summary>
        static List<Player> Ranked(string key)
        {
            foreach (Player q in Store.Players.Values) q.User["ranking_score"] = Store.ShopScore(q);
            return Store.Players.Values.Where(q => Store.I(q.User[key]) > 0).OrderByDescending(q => Store.I(q.User[key])).ThenBy(q => q.Id).ToList();
        }

        /// <summary>When a cycle of the server's clock has ended: each ranked player keeps its score rank and the reward of its tier
        /// (given as gifts when it next looks at the ranking), and friend points start again.</summary>
        static void Settle()
        {
            long cycle = Store.Now / CycleSeconds;
            if (settledCycle >= 0 && cycle > settledCycle)
            {
                foreach (Player q in Store.Players.Values) q.Extra["last_rank"] = -1;
                foreach (string key in new[] { "ranking_score", "ranking_friend_point" })
                {
                    List<Player> ranked = Ranked(key);
                    JsonArray tiers = (JsonArray)Store.Data["login_data"][key == "ranking_score" ? "score_ranking_reward" : "friend_point_ranking_reward"];
                    for (int i = 0; i < ranked.Count; i++)
                    {
                        if (key == "ranking_score") ranked[i].Extra["last_rank"] = i + 1;
                        JsonObject tier = (JsonObject)tiers.FirstOrDefault(t => Store.I(t["to"]) >= i + 1 || Store.I(t["to"]) == -1);
                        if (tier != null) TierGifts(ranked[i], tier, key == "ranking_score" ? ReasonGlobalRanking : ReasonFriendRanking);
                    }
                }
                foreach (Player q in Store.Players.Values) q.User["ranking_friend_point"] = 0;
            }
            settledCycle = cycle;
        }

        static void TierGifts(Player p, JsonObject tier, int reason)
        {
            JsonArray pending = p.Extra["ranking_gifts"] as JsonArray;
            if (pending == null) p.Extra["ranking_gifts"] = pending = new JsonArray();
            foreach (KeyValuePair<string, JsonNode> kv in tier)
            {
                int currency = Enumerable.Range(1, 7).FirstOrDefault(t => Store.CurrencyKey(t) == kv.Key);
                if (currency > 0) pending.Add(Gift("currency", currency, Store.I(kv.Value), reason));
                else if (kv.Value is JsonObject && kv.Key != "id")
                    foreach (KeyValuePair<string, JsonNode> it in (JsonObject)kv.Value) pending.Add(Gift(kv.Key, int.Parse(it.Key), Store.I(it.Value), reason));
            }
        }

        static JsonObject Gift(string type, int id, int amount, int reason)
        {
            return new JsonObject { ["id"] = Store.NewId(), ["gift_id"] = id, ["type"] = type, ["amount"] = amount, ["reason"] = reason };
        }

        static JsonArray Rows(List<Player> ranked, string key, string valueKey)
        {
            JsonArray arr = new JsonArray();
            for (int i = 0; i < ranked.Count && i < Store.I(Store.Data["ranking_list_size"]); i++)
                arr.Add(new JsonObject { ["game_user_id"] = ranked[i].Id, ["rank"] = i + 1, ["name"] = Store.S(ranked[i].User["name"]), ["fb_id"] = Store.S(ranked[i].User["fb_id"]) ?? "", [valueKey] = Store.I(ranked[i].User[key]) });
            return arr;
        }

        /// <summary>Both rankings of the current cycle, the time left in it and the caller's last settled rank.</summary>
        static JsonNode ListRanking(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Settle();
            foreach (JsonNode g in p.Extra["ranking_gifts"] as JsonArray ?? new JsonArray()) Store.UserArr(p, "gift_arr").Add(g.DeepClone());
            p.Extra.Remove("ranking_gifts");
            List<Player> score = Ranked("ranking_score"), fp = Ranked("ranking_friend_point");
            JsonObject detail = new JsonObject
            {
                ["remain_time"] = (Store.Now / CycleSeconds + 1) * CycleSeconds - Store.Now,
                ["my_last_rank"] = p.Extra["last_rank"] == null ? -1 : Store.I(p.Extra["last_rank"]),
                ["my_score_ranking"] = score.Contains(p) ? score.IndexOf(p) + 1 : -1,
                ["score_ranking_arr"] = Rows(score, "ranking_score", "score"),
                ["my_friend_point_ranking"] = fp.Contains(p) ? fp.IndexOf(p) + 1 : -1,
                ["friend_point_ranking_arr"] = Rows(fp, "ranking_friend_point", "friend_points"),
            };
            return new JsonObject { ["ranking_detail"] = detail, ["user_update"] = Store.UserUpdate(p, "ranking_score", "ranking_friend_point", "gift_arr") };
        }
    }
}
