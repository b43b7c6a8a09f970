// Stand-in of the game's HTTP server: social endpoints (food trucks, food street, friends, visits and friend missions, Facebook invites, market, gifts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class SocialApi
    {
        /// <summary>Friend requests {from, to, status}: "request" until answered, then "accept" or "reject" until the sender confirms.</summary>
        static readonly List<JsonObject> Requests = new List<JsonObject>();
        static readonly HashSet<string> Friendships = new HashSet<string>();
        /// <summary>Friend missions as FriendMissionData reads them; each player's friend_mission lists those naming them.</summary>
        static readonly List<JsonObject> Missions = new List<JsonObject>();
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "level", "exp", "exp_to_next_level", "item_instance_arr" };
        static readonly string[] TruckRewards = { "reward_friend_point", "reward_real_coin", "reward_item_id", "reward_item_amount" };

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            JsonObject nu = (JsonObject)Store.Data["new_user"];
            foreach (KeyValuePair<string, JsonNode> kv in Cfg("new_user_social"))
            {
                if (nu[kv.Key] is JsonArray) foreach (JsonNode n in kv.Value.AsArray()) ((JsonArray)nu[kv.Key]).Add(n.DeepClone());
                else nu[kv.Key] = kv.Value.DeepClone();
            }
            nu["food_street"] = NewStreet();
            r["food-truck/refresh"] = TruckRefresh;
            r["food-truck/start"] = TruckStart;
            r["food-truck/submission-complete"] = TruckSubmission;
            r["food-truck/speed-up"] = TruckSpeedUp;
            r["food-truck/drop"] = TruckDrop;
            r["food-truck/claim-food-truck"] = TruckClaim;
            r["food-truck/unlock"] = TruckUnlock;
            r["food-street/complete"] = StreetComplete;
            r["food-street/cancel"] = StreetCancel;
            r["food-street/claim-reward"] = StreetClaim;
            r["friend/list"] = FriendList;
            r["friend/search"] = FriendSearch;
            r["friend/request"] = FriendRequest;
            r["friend/reply"] = FriendReply;
            r["friend/confirm"] = FriendConfirm;
            r["friend/get-friend-data"] = FriendData;
            r["friend/leave-room"] = LeaveRoom;
            r["friend/leave-npc-room"] = LeaveNpcRoom;
            r["friend/assign-mission"] = AssignMission;
            r["friend/complete-mission"] = CompleteMission;
            r["friend/reject-mission"] = RejectMission;
            r["friend/cancel-mission"] = CancelMission;
            r["user/log-facebook-invite"] = LogFacebookInvite;
            r["market/list"] = MarketList;
            r["market/set-item"] = MarketSetItem;
            r["market/buy-item"] = MarketBuyItem;
            r["market/collect-money"] = MarketCollect;
            r["market/unlock-slot"] = MarketUnlockSlot;
            r["market/refresh-market"] = MarketRefresh;
            r["gift/claim"] = GiftClaim;
        }

        // ---------- helpers ----------
        static JsonObject Cfg(string key) { return (JsonObject)Store.Data[key]; }
        static int Login(string key) { return Store.I(Store.Data["login_data"][key]); }
        static JsonObject Up(Player p, IEnumerable<string> keys) { return new JsonObject { ["user_update"] = Store.UserUpdate(p, keys.ToArray()) }; }
        static JsonObject Up(Player p, params string[] keys) { return Up(p, (IEnumerable<string>)keys); }
        static string[] WalletAnd(params string[] keys) { return Wallet.Concat(keys).ToArray(); }

        /// <summary>The caller; daily counters start again on a new day of the server's clock.</summary>
        static Player Me(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            long day = Store.Now / 86400;
            if (p.Extra["social_day"] == null || (long)Store.D(p.Extra["social_day"]) != day)
            {
                p.Extra["social_day"] = day;
                p.User["friend_mission_request_count"] = 0;
                p.User["today_food_truck_ad_count"] = 0;
                p.Extra["visits"] = new JsonObject();
            }
            return p;
        }

        static Player Other(Player p, int id)
        {
            Player q = Store.FindPlayer(id);
            if (q == null || q == p) throw new ApiError(ApiError.NotFound, "no other user " + id);
            return q;
        }

        /// <summary>Takes items from the free amount first, then from the locked one (pages count both).</summary>
        static void TakeAny(Player p, int itemId, int amount)
        {
            JsonObject it = Store.FindIn(Store.UserArr(p, "item_instance_arr"), "id", itemId);
            int free = it == null ? 0 : Store.I(it["amount"]), locked = it == null ? 0 : Store.I(it["lock_amount"]);
            if (amount <= 0 || free + locked < amount) throw new ApiError(ApiError.NotEnough, "not enough item " + itemId);
            it["amount"] = free - Math.Min(free, amount);
            it["lock_amount"] = locked - (amount - Math.Min(free, amount));
        }

        static string Storage(int itemId) { return Store.S((Store.Find("item_arr", itemId) ?? new JsonObject())["storage_type"]); }

        /// <summary>Refuses items that would overflow the fridge or the inventory (counted as the pages count them).</summary>
        static void CheckRoom(Player p, IEnumerable<KeyValuePair<int, int>> adding)
        {
            JsonObject u = Store.UserJson(p);
            foreach (string st in new[] { "fridge", "inventory" })
            {
                int add = adding.Where(a => Storage(a.Key) == st).Sum(a => a.Value);
                if (add == 0) continue;
                int held = Store.UserArr(p, "item_instance_arr").Where(n => Storage(Store.I(n["id"])) == st)
                    .Sum(n => Store.I(n["amount"]) + (st == "inventory" ? Store.I(n["lock_amount"]) : 0));
                if (held + add > Store.I(u[st + "_info"]["size"])) throw new ApiError(ApiError.Conflict, st + " is full");
            }
        }

        // ---------- food trucks ----------
        static JsonArray Trucks(Player p) { return Store.UserArr(p, "food_truck_instance_arr"); }

        static JsonObject Truck(Player p, Ctx ctx, string status)
        {
            JsonObject t = Store.FindIn(Trucks(p), "id", ctx.Int("food_truck_instance_id"));
            if (t == null) throw new ApiError(ApiError.NotFound, "no food truck " + ctx.Str("food_truck_instance_id"));
            if (Store.S(t["status"]) != status) throw new ApiError(ApiError.Conflict, "food truck is not " + status);
            return t;
        }

        static long EndAt(JsonObject t) { return (long)Store.D(t["end_at"]); }

        /// <summary>The truck is away (status cd) until end_at, carrying no mission; then it waits to be started.</summary>
        static void Rest(JsonObject t, int seconds)
        {
            t["status"] = "cd";
            t["end_at"] = Store.Now + seconds;
            t["sub_mission_arr"] = new JsonArray();
            foreach (string k in TruckRewards) t.Remove(k);
        }

        static JsonObject NewTruck(int level)
        {
            JsonObject t = new JsonObject { ["id"] = Store.NewId(), ["level"] = level, ["n"] = 0 };
            Rest(t, -1);
            return t;
        }

        static JsonNode TruckRefresh(Ctx ctx)
        {
            Player p = Me(ctx);
            if (Store.I(p.User["level"]) >= Store.I(Cfg("food_truck")["unlock_lv"]) && Trucks(p).Count == 0) Trucks(p).Add(NewTruck(1));
            foreach (JsonObject t in Trucks(p))
                if (Store.S(t["status"]) == "start" && EndAt(t) < Store.Now) Rest(t, Store.I(Cfg("food_truck")["cooldown"]));
            return Up(p, "food_truck_instance_arr");
        }

        /// <summary>A waiting truck takes the next mission of the list in turn and has its duration to fill it.</summary>
        static JsonNode TruckStart(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject t = Truck(p, ctx, "cd");
            if (EndAt(t) > Store.Now) throw new ApiError(ApiError.Conflict, "food truck is not back yet");
            JsonArray list = Store.DataArr("food_truck_missions");
            JsonObject m = (JsonObject)list[Store.I(t["n"]) % list.Count];
            t["n"] = Store.I(t["n"]) + 1;
            foreach (string k in TruckRewards) if (m[k] != null) t[k] = Store.I(m[k]);
            JsonArray subs = new JsonArray();
            foreach (JsonNode s in m["sub_mission_arr"].AsArray())
            {
                JsonObject sub = (JsonObject)s.DeepClone();
                sub["id"] = Store.NewId();
                sub["is_complete"] = 0;
                subs.Add(sub);
            }
            t["sub_mission_arr"] = subs;
            t["status"] = "start";
            t["end_at"] = Store.Now + Store.I(Cfg("food_truck")["duration"]);
            return Up(p, "food_truck_instance_arr");
        }

        static JsonNode TruckSubmission(Ctx ctx)
        {
            Player p = Me(ctx);
            int id = ctx.Int("food_truck_submission_instance_id");
            JsonObject t = Trucks(p).OfType<JsonObject>().FirstOrDefault(x => Store.FindIn(x["sub_mission_arr"] as JsonArray, "id", id) != null);
            if (t == null) throw new ApiError(ApiError.NotFound, "no sub mission " + id);
            JsonObject sub = Store.FindIn((JsonArray)t["sub_mission_arr"], "id", id);
            if (Store.S(t["status"]) != "start" || EndAt(t) < Store.Now || Store.I(sub["is_complete"]) == 1) throw new ApiError(ApiError.Conflict, "sub mission is closed");
            TakeAny(p, Store.I(sub["item_id"]), Store.I(sub["amount"]));
            Store.AddCoins(p, "coin", Store.I(sub["reward_coin"]));
            Store.AddExp(ctx, p, Store.I(sub["reward_exp"]));
            sub["is_complete"] = 1;
            return Up(p, WalletAnd("food_truck_instance_arr"));
        }

        /// <summary>Brings an away truck back now, for an ad (a few a day, food_truck_ad_limit) or real coins.</summary>
        static JsonNode TruckSpeedUp(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject t = Truck(p, ctx, "cd");
            if (EndAt(t) <= Store.Now) throw new ApiError(ApiError.Conflict, "food truck is already back");
            if (ctx.Need("type") == "ad")
            {
                if (Store.I(p.User["today_food_truck_ad_count"]) >= Login("food_truck_ad_limit")) throw new ApiError(ApiError.Conflict, "no more ads today");
                p.User["today_food_truck_ad_count"] = Store.I(p.User["today_food_truck_ad_count"]) + 1;
            }
            else Store.SpendCoins(p, "real_coin", Store.I(Cfg("food_truck")["speed_up_real_coin"]));
            t["end_at"] = Store.Now - 1;
            return Up(p, "food_truck_instance_arr", "real_coin", "today_food_truck_ad_count");
        }

        static JsonNode TruckDrop(Ctx ctx)
        {
            Player p = Me(ctx);
            Rest(Truck(p, ctx, "start"), Store.I(Cfg("food_truck")["drop_cooldown"]));
            return Up(p, "food_truck_instance_arr");
        }

        static JsonNode TruckClaim(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject t = Truck(p, ctx, "start");
            if (t["sub_mission_arr"].AsArray().Any(s => Store.I(s["is_complete"]) != 1)) throw new ApiError(ApiError.Conflict, "sub missions not complete");
            if (t["reward_item_id"] != null) CheckRoom(p, new[] { new KeyValuePair<int, int>(Store.I(t["reward_item_id"]), Store.I(t["reward_item_amount"])) });
            Store.AddCoins(p, "friend_point", Math.Max(0, Store.I(t["reward_friend_point"])));
            Store.AddCoins(p, "real_coin", Math.Max(0, Store.I(t["reward_real_coin"])));
            if (t["reward_item_id"] != null) Store.AddItem(p, Store.I(t["reward_item_id"]), Store.I(t["reward_item_amount"]));
            Rest(t, Store.I(Cfg("food_truck")["cooldown"]));
            return Up(p, WalletAnd("food_truck_instance_arr"));
        }

        /// <summary>level is the next truck's number; its price and items are food_truck_unlock_info's (sent at login).</summary>
        static JsonNode TruckUnlock(Ctx ctx)
        {
            Player p = Me(ctx);
            int level = ctx.Int("level");
            JsonNode info = Store.Data["login_data"]["food_truck_unlock_info"][level.ToString()];
            if (info == null || level != Trucks(p).Count + 1) throw new ApiError(ApiError.BadParam, "food truck " + level + " cannot be unlocked");
            if (Store.I(p.User["level"]) < Store.I(info["unlock_lv"])) throw new ApiError(ApiError.Conflict, "level too low");
            JsonObject need = info["require_item_ids"] as JsonObject ?? new JsonObject();
            foreach (KeyValuePair<string, JsonNode> kv in need)
            {
                JsonObject it = Store.FindIn(Store.UserArr(p, "item_instance_arr"), "id", int.Parse(kv.Key));
                if (it == null || Store.I(it["amount"]) + Store.I(it["lock_amount"]) < Store.I(kv.Value)) throw new ApiError(ApiError.NotEnough, "not enough item " + kv.Key);
            }
            Store.SpendCoins(p, "coin", Store.I(info["coin"]));
            foreach (KeyValuePair<string, JsonNode> kv in need) TakeAny(p, int.Parse(kv.Key), Store.I(kv.Value));
            Trucks(p).Add(NewTruck(level));
            return Up(p, WalletAnd("food_truck_instance_arr"));
        }

        // ---------- food street ----------
        /// <summary>The food street as FoodStreetData reads it (short keys); n counts the missions handed out.</summary>
        static JsonObject NewStreet()
        {
            JsonObject cfg = Cfg("food_street");
            JsonObject st = new JsonObject
            {
                ["id"] = 1, ["r"] = cfg["r"].DeepClone(), ["ms"] = Store.I(cfg["ms"]), ["s"] = 0, ["ml"] = Store.I(cfg["ml"]), ["c"] = 0,
                ["sa"] = Store.Now, ["ea"] = Store.Now + Store.I(cfg["duration"]), ["ir"] = 0, ["n"] = 0, ["ma"] = new JsonArray(),
            };
            for (int i = 1; i <= 3; i++) ((JsonArray)st["ma"]).Add(StreetMission(st, i, 0));
            return st;
        }

        static JsonObject StreetMission(JsonObject st, int index, long startAt)
        {
            JsonArray list = Cfg("food_street")["missions"].AsArray();
            JsonObject tpl = (JsonObject)list[Store.I(st["n"]) % list.Count];
            st["n"] = Store.I(st["n"]) + 1;
            JsonObject m = new JsonObject { ["id"] = Store.NewId(), ["i"] = index, ["s"] = Store.I(tpl["s"]), ["rc"] = Store.I(tpl["rc"]), ["re"] = Store.I(tpl["re"]), ["sa"] = startAt };
            int k = 1;
            foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)tpl["items"]) { m["ii" + k] = int.Parse(kv.Key); m["a" + k] = Store.I(kv.Value); k++; }
            for (; k <= 4; k++) { m["ii" + k] = "null"; m["a" + k] = 0; }
            return m;
        }

        static JsonObject Street(Player p)
        {
            if (!(p.User["food_street"] is JsonObject)) p.User["food_street"] = NewStreet();
            return (JsonObject)p.User["food_street"];
        }

        /// <summary>The mission at index, open now; a new one takes its place next_mission_seconds later.</summary>
        static JsonObject StreetMissionAt(JsonObject st, Ctx ctx)
        {
            JsonObject m = Store.FindIn((JsonArray)st["ma"], "i", ctx.Int("index"));
            if (m == null) throw new ApiError(ApiError.NotFound, "no mission " + ctx.Str("index"));
            if (Store.D(m["sa"]) > Store.Now || Store.Now < Store.D(st["sa"]) || Store.Now >= Store.D(st["ea"])) throw new ApiError(ApiError.Conflict, "mission not open");
            return m;
        }

        static void ReplaceStreetMission(JsonObject st, JsonObject m)
        {
            JsonArray ma = (JsonArray)st["ma"];
            ma[ma.IndexOf(m)] = StreetMission(st, Store.I(m["i"]), Store.Now + Store.I(Cfg("food_street")["next_mission_seconds"]));
        }

        /// <summary>Hands in the items (use_real_coin 1 pays the missing ones as Formula.CalculateCompleteCost prices them) for score, coins and exp.</summary>
        static JsonNode StreetComplete(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject st = Street(p), m = StreetMissionAt(st, ctx);
            if (Store.I(st["c"]) >= Store.I(st["ml"])) throw new ApiError(ApiError.Conflict, "mission limit reached");
            bool pay = ctx.Str("use_real_coin") == "1";
            int cost = 0;
            List<KeyValuePair<int, int>> take = new List<KeyValuePair<int, int>>();
            for (int k = 1; k <= 4; k++)
            {
                int id, need = Store.I(m["a" + k]);
                if (need == 0 || !int.TryParse(Store.S(m["ii" + k]), out id)) continue;
                int held = Store.ItemAmount(p, id), missing = need - held;
                if (missing > 0 && !pay) throw new ApiError(ApiError.NotEnough, "not enough item " + id);
                if (missing > 0)
                {
                    JsonObject recipe = Store.FindIn(Store.DataArr("recipe_arr"), "produce_item_id", id);
                    cost += missing * (recipe == null ? 1 : Math.Max(1, (int)Math.Ceiling(Store.I(recipe["duration"]) / 300.0)));
                }
                take.Add(new KeyValuePair<int, int>(id, Math.Min(need, held)));
            }
            Store.SpendCoins(p, "real_coin", cost);
            foreach (KeyValuePair<int, int> kv in take) Store.TakeItem(p, kv.Key, kv.Value);
            st["s"] = Store.I(st["s"]) + Store.I(m["s"]);
            st["c"] = Store.I(st["c"]) + 1;
            Store.AddCoins(p, "coin", Store.I(m["rc"]));
            Store.AddExp(ctx, p, Store.I(m["re"]));
            ReplaceStreetMission(st, m);
            return Up(p, WalletAnd("food_street"));
        }

        static JsonNode StreetCancel(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject st = Street(p);
            ReplaceStreetMission(st, StreetMissionAt(st, ctx));
            return Up(p, "food_street");
        }

        /// <summary>The chest opens once the score reaches ms: its rewards (r) are given once.</summary>
        static JsonNode StreetClaim(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject st = Street(p);
            if (Store.I(st["s"]) < Store.I(st["ms"]) || Store.I(st["ir"]) == 1) throw new ApiError(ApiError.Conflict, "no reward to claim");
            foreach (JsonNode r in st["r"].AsArray()) Store.GiveReward(ctx, p, Store.S(r["t"]), Store.I(r["i"]), Store.I(r["a"]));
            st["ir"] = 1;
            return Up(p, WalletAnd("food_street", "staff_instance_arr", "unlock_cloth_arr"));
        }

        // ---------- friends ----------
        static string Pair(int a, int b) { return Math.Min(a, b) + ":" + Math.Max(a, b); }
        static bool AreFriends(int a, int b) { return Friendships.Contains(Pair(a, b)); }

        /// <summary>Another player as FriendData reads them.</summary>
        static JsonObject Card(Player q)
        {
            int limit = Login("help_friend_buff_limit");
            bool help = Store.UserArr(q, "facility_instance_arr").Any(f => Store.I(f["in_inventory"]) == 0 && Store.I(f["today_help_count"]) < limit);
            return new JsonObject
            {
                ["game_user_id"] = q.Id, ["name"] = Store.S(q.User["name"]), ["level"] = Store.I(q.User["level"]), ["fb_id"] = Store.S(q.User["fb_id"]) ?? "",
                ["score"] = Store.I(q.User["ranking_score"]), ["can_help_facility"] = help ? 1 : 0,
            };
        }

        /// <summary>Writes the player's friend_arr, friend_mail_arr and friend_mission from the shared lists.</summary>
        static void Sync(Player p)
        {
            JsonArray friends = new JsonArray(), mail = new JsonArray(), missions = new JsonArray();
            foreach (Player q in Store.Players.Values.Where(q => AreFriends(p.Id, q.Id)).OrderBy(q => q.Id))
            {
                JsonObject c = Card(q);
                c["status"] = "confirm_friend";
                friends.Add(c);
            }
            foreach (JsonObject r in Requests)
            {
                int from = Store.I(r["from"]), to = Store.I(r["to"]);
                if (from != p.Id && !(to == p.Id && Store.S(r["status"]) == "request")) continue;
                Player q = Store.FindPlayer(from == p.Id ? to : from);
                if (q == null) continue;
                JsonObject c = Card(q);
                c["status"] = Store.S(r["status"]);
                c["from_game_user_id"] = from;
                c["to_game_user_id"] = to;
                mail.Add(c);
            }
            foreach (JsonObject m in Missions)
                if (Store.I(m["from_game_user_id"]) == p.Id || Store.I(m["to_game_user_id"]) == p.Id) missions.Add(m.DeepClone());
            p.User["friend_arr"] = friends;
            p.User["friend_mail_arr"] = mail;
            p.User["friend_mission"] = missions;
        }

        /// <summary>Players to browse in the market's and the friend page's global tab: others who are not friends yet, newest first.</summary>
        static void FillGlobal(Player p)
        {
            JsonArray arr = new JsonArray();
            foreach (Player q in Store.Players.Values.Where(q => q != p && !AreFriends(p.Id, q.Id)).OrderByDescending(q => q.Id).Take(Store.I(Store.Data["global_market_size"])))
                arr.Add(Card(q));
            p.User["global_market_arr"] = arr;
        }

        static JsonNode FriendList(Ctx ctx)
        {
            Player p = Me(ctx);
            Sync(p);
            if (Store.UserArr(p, "global_market_arr").Count == 0) FillGlobal(p);
            JsonObject data = Up(p, "friend_mail_arr", "friend_mission", "global_market_arr", "market_slot_arr");
            data["friend_arr"] = p.User["friend_arr"].DeepClone();
            data["my_rank_score"] = Store.I(p.User["ranking_score"]);
            return data;
        }

        /// <summary>By game id (with or without its prefix) or by a part of the name.</summary>
        static JsonNode FriendSearch(Ctx ctx)
        {
            Player p = Me(ctx);
            string s = ctx.Need("search_string").Trim();
            string prefix = Store.S(p.User["id_prefix"]) ?? "";
            string num = prefix.Length > 0 && s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? s.Substring(prefix.Length) : s;
            JsonArray found = new JsonArray();
            foreach (Player q in Store.Players.Values.Where(q => q != p && (q.Id.ToString() == num || (Store.S(q.User["name"]) ?? "").IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)).Take(20))
                found.Add(Card(q));
            return new JsonObject { ["search_game_user_arr"] = found };
        }

        static JsonObject FindRequest(int from, int to, params string[] statuses)
        {
            return Requests.FirstOrDefault(r => Store.I(r["from"]) == from && Store.I(r["to"]) == to && statuses.Contains(Store.S(r["status"])));
        }

        static JsonNode FriendRequest(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("to_game_user_id"));
            if (AreFriends(p.Id, q.Id)) throw new ApiError(ApiError.Conflict, "already friends");
            if (FindRequest(p.Id, q.Id, "request") != null || FindRequest(q.Id, p.Id, "request") != null) throw new ApiError(ApiError.Conflict, "request already waiting");
            Requests.RemoveAll(r => Store.I(r["from"]) == p.Id && Store.I(r["to"]) == q.Id);
            Requests.Add(new JsonObject { ["from"] = p.Id, ["to"] = q.Id, ["status"] = "request" });
            Sync(p);
            Sync(q);
            return Up(p, "friend_mail_arr");
        }

        /// <summary>answer 1 makes the two friends; either way the asker finds the answer in the mail until confirming it.</summary>
        static JsonNode FriendReply(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("from_game_user_id"));
            JsonObject r = FindRequest(q.Id, p.Id, "request");
            if (r == null) throw new ApiError(ApiError.NotFound, "no request from " + q.Id);
            bool accept = ctx.Need("answer") == "1";
            r["status"] = accept ? "accept" : "reject";
            if (accept) Friendships.Add(Pair(p.Id, q.Id));
            Sync(p);
            Sync(q);
            return Up(p, "friend_arr", "friend_mail_arr");
        }

        static JsonNode FriendConfirm(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("to_game_user_id"));
            JsonObject r = FindRequest(p.Id, q.Id, "accept", "reject");
            if (r == null) throw new ApiError(ApiError.NotFound, "no answer from " + q.Id);
            Requests.Remove(r);
            Sync(p);
            return Up(p, "friend_arr", "friend_mail_arr");
        }

        /// <summary>What the visitor may still do in that café today (FriendActionData), kept per friend until the next day.</summary>
        static JsonObject VisitActions(Player p, int friendId)
        {
            JsonObject visits = p.Extra["visits"] as JsonObject;
            if (visits == null) p.Extra["visits"] = visits = new JsonObject();
            JsonObject a = visits[friendId.ToString()] as JsonObject;
            if (a == null)
            {
                JsonObject cfg = Cfg("friend_visit");
                visits[friendId.ToString()] = a = new JsonObject { ["rubbish_count"] = Store.I(cfg["rubbish_count"]), ["staff_count"] = Store.I(cfg["staff_count"]), ["refresh_time"] = (Store.Now / 86400 + 1) * 86400 };
            }
            return a;
        }

        /// <summary>The café to visit: friend_user as FriendUserData reads it (its room, facilities, decorations, recipes and active staff).</summary>
        static JsonNode FriendData(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("friend_game_user_id"));
            JsonObject u = Store.UserJson(q);
            foreach (string k in new[] { "gift_arr", "friend_mail_arr", "friend_mission", "transfer_id", "gen_reward_code", "global_market_arr", "food_street", "food_truck_instance_arr" }) u.Remove(k);
            JsonArray staff = new JsonArray();
            foreach (JsonNode s in Store.UserArr(q, "staff_active_arr"))
            {
                JsonObject inst = s["staff_instance_id"] == null ? null : Store.FindIn(Store.UserArr(q, "staff_instance_arr"), "id", Store.I(s["staff_instance_id"]));
                if (inst != null) staff.Add(new JsonObject { ["slot_id"] = Store.I(s["slot_id"]), ["staff_instance"] = inst.DeepClone() });
            }
            u["staff_active_instance_arr"] = staff;
            return new JsonObject { ["friend_user"] = u, ["friend_action"] = VisitActions(p, q.Id).DeepClone() };
        }

        /// <summary>Each rubbish cleaned and staff helped, within what was left, earns friend points.</summary>
        static int UseActions(Ctx ctx, JsonObject actions, params string[] keys)
        {
            int done = 0;
            foreach (string k in keys)
            {
                int n = Math.Max(0, Math.Min(ctx.Int(k, 0), Store.I(actions[k])));
                actions[k] = Store.I(actions[k]) - n;
                done += n;
            }
            return done * Store.I(Cfg("friend_visit")["friend_point_each"]);
        }

        static JsonNode LeaveRoom(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("friend_game_user_id"));
            Store.AddCoins(p, "friend_point", UseActions(ctx, VisitActions(p, q.Id), "rubbish_count", "staff_count"));
            return Up(p, "friend_point");
        }

        /// <summary>The default friend's café: its counts are the player's npc_friend_action, filled again each day.</summary>
        static JsonNode LeaveNpcRoom(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject a = p.User["npc_friend_action"] as JsonObject;
            if (a == null || Store.D(a["refresh_time"]) <= Store.Now)
            {
                p.User["npc_friend_action"] = a = (JsonObject)Store.Data["new_user"]["npc_friend_action"].DeepClone();
                a["refresh_time"] = (Store.Now / 86400 + 1) * 86400;
            }
            Store.AddCoins(p, "friend_point", UseActions(ctx, a, "facility_count", "rubbish_count", "staff_count"));
            return Up(p, "friend_point", "npc_friend_action");
        }

        // ---------- friend missions ----------
        static JsonObject FindMission(int from, int to, string status)
        {
            return Missions.FirstOrDefault(m => Store.I(m["from_game_user_id"]) == from && Store.I(m["to_game_user_id"]) == to && (status == null || Store.S(m["status"]) == status));
        }

        /// <summary>Asks a friend for items (friend_mission_limit a day, one open request per friend).</summary>
        static JsonNode AssignMission(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("to_game_user_id"));
            int itemId = ctx.Int("item_id"), amount = ctx.Int("amount");
            if (!AreFriends(p.Id, q.Id)) throw new ApiError(ApiError.Conflict, "not a friend");
            if (Store.Find("item_arr", itemId) == null || amount <= 0) throw new ApiError(ApiError.BadParam, "bad item or amount");
            if (Store.I(p.User["friend_mission_request_count"]) >= Login("friend_mission_limit")) throw new ApiError(ApiError.Conflict, "no more missions today");
            if (FindMission(p.Id, q.Id, "request") != null) throw new ApiError(ApiError.Conflict, "a mission is already waiting");
            Missions.RemoveAll(m => Store.I(m["from_game_user_id"]) == p.Id && Store.I(m["to_game_user_id"]) == q.Id);
            JsonObject mission = new JsonObject { ["id"] = Store.NewId(), ["from_game_user_id"] = p.Id, ["to_game_user_id"] = q.Id, ["item_id"] = itemId, ["item_amount"] = amount, ["status"] = "request" };
            Missions.Add(mission);
            p.User["friend_mission_request_count"] = Store.I(p.User["friend_mission_request_count"]) + 1;
            Sync(p);
            Sync(q);
            JsonObject data = Up(p, "friend_mission", "friend_mission_request_count");
            data["friend_mission"] = mission.DeepClone();
            return data;
        }

        /// <summary>Hands the items over (or pays real coins instead): coins worth the items and friend points here, the items as a gift to the asker.</summary>
        static JsonNode CompleteMission(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("from_game_user_id"));
            JsonObject m = FindMission(q.Id, p.Id, "request");
            if (m == null) throw new ApiError(ApiError.NotFound, "no mission from " + q.Id);
            int itemId = Store.I(m["item_id"]), amount = Store.I(m["item_amount"]);
            JsonObject cfg = Cfg("friend_mission");
            if (ctx.Str("use_real_coin") == "1") Store.SpendCoins(p, "real_coin", Store.I(cfg["real_coin"]));
            else TakeAny(p, itemId, amount);
            Store.AddCoins(p, "coin", Store.I(Store.Find("item_arr", itemId)["price"]) * amount);
            Store.AddCoins(p, "friend_point", Store.I(cfg["friend_point"]));
            Store.UserArr(q, "gift_arr").Add(new JsonObject { ["id"] = Store.NewId(), ["gift_id"] = itemId, ["type"] = "item", ["amount"] = amount, ["reason"] = 11, ["sender_game_user_id"] = p.Id });
            Missions.Remove(m);
            Sync(p);
            Sync(q);
            return Up(p, WalletAnd("friend_mission"));
        }

        static JsonNode RejectMission(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("from_game_user_id"));
            JsonObject m = FindMission(q.Id, p.Id, "request");
            if (m == null) throw new ApiError(ApiError.NotFound, "no mission from " + q.Id);
            m["status"] = "reject";
            Sync(p);
            Sync(q);
            return Up(p, "friend_mission");
        }

        /// <summary>The asker clears the mission (a rejected one, from the mail).</summary>
        static JsonNode CancelMission(Ctx ctx)
        {
            Player p = Me(ctx), q = Other(p, ctx.Int("to_game_user_id"));
            if (Missions.RemoveAll(m => Store.I(m["from_game_user_id"]) == p.Id && Store.I(m["to_game_user_id"]) == q.Id) == 0) throw new ApiError(ApiError.NotFound, "no mission to " + q.Id);
            Sync(p);
            Sync(q);
            return Up(p, "friend_mission");
        }

        /// <summary>Keeps the Facebook ids invited (as the app request named them); answers how many different ones so far.</summary>
        static JsonNode LogFacebookInvite(Ctx ctx)
        {
            Player p = Me(ctx);
            ctx.Need("request_id");
            JsonArray invited = p.Extra["fb_invites"] as JsonArray;
            if (invited == null) p.Extra["fb_invites"] = invited = new JsonArray();
            foreach (string id in ctx.Need("fb_ids").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                if (!invited.Any(n => Store.S(n) == id)) invited.Add(id);
            return new JsonObject { ["invite_count"] = invited.Count };
        }

        // ---------- market ----------
        /// <summary>A shop's slots: a player's market_slot_arr, or the default friend's stall as this player sees it (stocked again at each refresh).</summary>
        static JsonArray ShopSlots(Player p, int ownerId)
        {
            if (ownerId == Store.I(Store.Data["default_friend_id"]))
            {
                if (!(p.Extra["default_friend_market"] is JsonArray)) p.Extra["default_friend_market"] = Store.DataArr("default_friend_market").DeepClone();
                return (JsonArray)p.Extra["default_friend_market"];
            }
            return Store.UserArr(Other(p, ownerId), "market_slot_arr");
        }

        static JsonObject Slot(JsonArray slots, Ctx ctx)
        {
            JsonObject s = Store.FindIn(slots, "idx", ctx.Int("index"));
            if (s == null) throw new ApiError(ApiError.NotFound, "no slot " + ctx.Str("index"));
            return s;
        }

        static JsonNode MarketList(Ctx ctx) { return ShopSlots(Me(ctx), ctx.Int("shop_owner_id")).DeepClone(); }

        /// <summary>Puts amount of an item (taken from storage) up for sale at price, the whole lot's price.</summary>
        static JsonNode MarketSetItem(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject s = Slot(Store.UserArr(p, "market_slot_arr"), ctx);
            int itemId = ctx.Int("item_id"), amount = ctx.Int("amount"), price = ctx.Int("price");
            if (Store.S(s["status"]) != "empty") throw new ApiError(ApiError.Conflict, "slot is not empty");
            if (price < 0) throw new ApiError(ApiError.BadParam, "negative price");
            TakeAny(p, itemId, amount);
            s["status"] = "on_sale";
            s["item_id"] = itemId;
            s["amount"] = amount;
            s["price"] = price;
            return Up(p, "market_slot_arr", "item_instance_arr");
        }

        /// <summary>Pays the owner's price for a slot on sale; its items go to storage, the slot waits sold out for its owner to collect. -4: sold already.</summary>
        static JsonNode MarketBuyItem(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonArray slots = ShopSlots(p, ctx.Int("shop_owner_id"));
            JsonObject s = Slot(slots, ctx);
            if (Store.S(s["status"]) != "on_sale") throw new ApiError(-4, "already sold");
            CheckRoom(p, new[] { new KeyValuePair<int, int>(Store.I(s["item_id"]), Store.I(s["amount"])) });
            Store.SpendCoins(p, "coin", Store.I(s["price"]));
            Store.AddItem(p, Store.I(s["item_id"]), Store.I(s["amount"]));
            s["status"] = "sold_out";
            JsonObject data = Up(p, Wallet);
            data["market_slot_arr"] = slots.DeepClone();
            return data;
        }

        static JsonNode MarketCollect(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonObject s = Slot(Store.UserArr(p, "market_slot_arr"), ctx);
            if (Store.S(s["status"]) != "sold_out") throw new ApiError(ApiError.Conflict, "nothing sold here");
            Store.AddCoins(p, "coin", Store.I(s["price"]));
            s["status"] = "empty";
            foreach (string k in new[] { "item_id", "amount", "price" }) s.Remove(k);
            return Up(p, "coin", "market_slot_arr");
        }

        static JsonNode MarketUnlockSlot(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonArray slots = Store.UserArr(p, "market_slot_arr");
            if (slots.Count >= Login("market_slot_max")) throw new ApiError(ApiError.Conflict, "all slots open");
            Store.SpendCoins(p, "real_coin", Login("unlock_market_slot_real_coin"));
            slots.Add(new JsonObject { ["id"] = Store.NewId(), ["idx"] = slots.Select(n => Store.I(n["idx"])).DefaultIfEmpty(0).Max() + 1, ["status"] = "empty" });
            return Up(p, "real_coin", "market_slot_arr");
        }

        /// <summary>Free once global_market_refresh_time has passed, else for market_refresh_price real coins: new shops to browse.</summary>
        static JsonNode MarketRefresh(Ctx ctx)
        {
            Player p = Me(ctx);
            if (ctx.Str("use_real_coin") == "1") Store.SpendCoins(p, "real_coin", Login("market_refresh_price"));
            else if (Store.D(p.User["global_market_refresh_time"]) > Store.Now) throw new ApiError(ApiError.Conflict, "free refresh not due yet");
            FillGlobal(p);
            p.Extra.Remove("default_friend_market");
            p.User["global_market_refresh_time"] = Store.Now + Store.I(Store.Data["market_refresh_seconds"]);
            return Up(p, "real_coin", "global_market_arr", "global_market_refresh_time");
        }

        // ---------- gifts ----------
        /// <summary>gift_id: one id or several joined by commas; each gift's reward is given and it leaves the mail.</summary>
        static JsonNode GiftClaim(Ctx ctx)
        {
            Player p = Me(ctx);
            JsonArray gifts = Store.UserArr(p, "gift_arr");
            List<JsonObject> claim = new List<JsonObject>();
            foreach (string s in ctx.Need("gift_id").Split(','))
            {
                int id;
                JsonObject g = int.TryParse(s.Trim(), out id) ? Store.FindIn(gifts, "id", id) : null;
                if (g == null) throw new ApiError(ApiError.NotFound, "no gift " + s);
                if (!claim.Contains(g)) claim.Add(g);
            }
            CheckRoom(p, claim.Where(g => Store.S(g["type"]) == "item").Select(g => new KeyValuePair<int, int>(Store.I(g["gift_id"]), Store.I(g["amount"]))).ToList());
            foreach (JsonObject g in claim)
            {
                Store.GiveReward(ctx, p, Store.S(g["type"]), Store.I(g["gift_id"]), Store.I(g["amount"]));
                gifts.Remove(g);
            }
            return Up(p, WalletAnd("gift_arr", "coupon_1", "coupon_2", "coupon_3", "staff_instance_arr", "unlock_cloth_arr", "decoration_instance_arr", "facility_instance_arr"));
        }
    }
}
