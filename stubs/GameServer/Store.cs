// Stand-in of the game's HTTP server: players kept in memory, the game data from data/*.json, the clock and the helpers every area file uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A player: the user JSON as the client parses it (UserData) plus what only the server knows.</summary>
    public class Player
    {
        public int Id;
        public string Pwd;
        public JsonObject User;
        public string DeviceId, PushToken, FbAccessToken;
        public List<string> OldPwds = new List<string>();   // passwords before a device transfer
        public JsonObject Extra = new JsonObject();         // server-only state of other areas
    }

    public static class Store
    {
        public static readonly object Lock = new object();
        public static readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        /// <summary>All top-level keys of every data/*.json file.</summary>
        public static JsonObject Data = new JsonObject();
        public static long ClockOffset;
        /// <summary>Set when the game runs in this process: the seconds its device's clock has moved. The clock then moves with it from the start, not with the wall's.</summary>
        public static Func<double> GameClock;
        static readonly long Started = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static long Now { get { return (GameClock == null ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : Started + (long)GameClock()) + ClockOffset; } }

        static int _nextUserId = 100001, _nextInstanceId = 1000;
        static readonly Random Rng = new Random();
        static readonly string[] CurrencyKeys = { null, "coin", "real_coin", "friend_point", "coupon_1", "coupon_2", "coupon_3", "exp" };
        static readonly string[] RewardTypes = { null, "currency", "item", "staff", "cloth" };
        static readonly string[] GlobalKeys = { "recipe_arr", "cloth_arr", "facility_arr", "decoration_arr", "item_arr", "staff_arr", "supplier_info",
            "supplier_list", "supplier_slot_unlock_price_list", "recipe_level_exp_multiply", "recipe_level_income_multiply", "menu_info" };

        // ---------- game data ----------
        public static void LoadData(string dir)
        {
            foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f))
                foreach (KeyValuePair<string, JsonNode> kv in JsonNode.Parse(File.ReadAllText(file), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject())
                    Data[kv.Key] = kv.Value.DeepClone();
        }

        public static JsonArray DataArr(string key) { return Data[key] as JsonArray ?? new JsonArray(); }

        /// <summary>The entry with this id in a data list, e.g. Find("recipe_arr", 1); null when absent.</summary>
        public static JsonObject Find(string dataKey, int id) { return FindIn(DataArr(dataKey), "id", id); }

        /// <summary>The catalogue SerializableGlobalData parses (answer of user/list-global-data).</summary>
        public static JsonObject GlobalData()
        {
            JsonObject o = new JsonObject();
            foreach (string k in GlobalKeys) o[k] = Data[k] == null ? new JsonObject() : Data[k].DeepClone();
            return o;
        }

        // ---------- JSON helpers ----------
        public static double D(JsonNode n)
        {
            if (n == null || n is JsonObject || n is JsonArray) return 0;
            double d;
            return double.TryParse(n.ToJsonString().Trim('"'), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
        public static int I(JsonNode n) { return (int)D(n); }
        public static string S(JsonNode n) { return n == null ? null : n.ToJsonString().Trim('"'); }

        public static JsonObject FindIn(JsonArray arr, string key, int value)
        {
            if (arr == null) return null;
            foreach (JsonNode n in arr)
                if (n is JsonObject && n[key] != null && I(n[key]) == value) return (JsonObject)n;
            return null;
        }

        /// <summary>A list of the player's user JSON, created empty when missing.</summary>
        public static JsonArray UserArr(Player p, string key)
        {
            JsonArray a = p.User[key] as JsonArray;
            if (a == null) p.User[key] = a = new JsonArray();
            return a;
        }

        public static int NewId() { return _nextInstanceId++; }

        // ---------- players and auth ----------
        public static string Token(string pwd)
        {
            byte[] h = MD5.HashData(Encoding.UTF8.GetBytes("SALT_PREFIX" + pwd + "SALT_SUFFIX"));
            return Convert.ToHexString(h).ToLowerInvariant();
        }

        public static string NewPassword() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(); }

        public static Player FindPlayer(int id) { Player p; return Players.TryGetValue(id, out p) ? p : null; }

        public static Player FindPlayerByFb(string fbId)
        {
            if (string.IsNullOrEmpty(fbId)) return null;
            return Players.Values.FirstOrDefault(p => S(p.User["fb_id"]) == fbId);
        }

        /// <summary>Sets ctx.Player when user_id and token match, else ctx.AuthError. Applies the sold_item_arr the client adds to any call.</summary>
        public static void Authenticate(Ctx ctx)
        {
            int uid;
            if (!int.TryParse(ctx.Str("user_id"), out uid) || uid <= 0) { ctx.AuthError = new ApiError(ApiError.Auth, "not logged in"); return; }
            Player p = FindPlayer(uid);
            if (p == null) { ctx.AuthError = new ApiError(ApiError.NotFound, "no user " + uid); return; }
            string token = (ctx.Str("token") ?? "").ToLowerInvariant();
            if (token == Token(p.Pwd))
            {
                ctx.Player = p;
                ApplySoldItems(ctx);
            }
            else if (p.OldPwds.Exists(o => Token(o) == token))
                ctx.AuthError = new ApiError(ApiError.Transferred, "account moved to another device");
            else
                ctx.AuthError = new ApiError(ApiError.Auth, "wrong token");
        }

        /// <summary>The authenticated player of this request; throws the reason otherwise.</summary>
        public static Player GetPlayer(Ctx ctx)
        {
            if (ctx.Player != null) return ctx.Player;
            throw ctx.AuthError ?? new ApiError(ApiError.Auth, "not logged in");
        }

        /// <summary>A new guest from data/new_user.json; times in that file are seconds from now.</summary>
        public static Player NewPlayer(string name, string language, string deviceId)
        {
            long now = Now;
            JsonObject u = (JsonObject)Data["new_user"].DeepClone();
            ShiftTimes(u, now);
            JsonObject room = (JsonObject)u["room_data"];
            int sx = I(room["size_x"]), sy = I(room["size_y"]);
            string floor = S(room["floor"]) ?? "1", wall = S(room["wallpaper"]) ?? "1";
            u["room_data"] = new JsonObject
            {
                ["size_x"] = sx, ["size_y"] = sy,
                ["floor_data"] = string.Join(",", Enumerable.Repeat(floor, sx * sy)),
                ["wall_data_l"] = string.Join(",", Enumerable.Repeat(wall, sx)),
                ["wall_data_r"] = string.Join(",", Enumerable.Repeat(wall, sy)),
            };
            u["name"] = name;
            u["language"] = language;
            if (Program.SkipTutorial) u["tutorial_step"] = 12; // the client's TutorialStep.End
            u["transfer_id"] = RandomCode(8);
            u["gen_reward_code"] = RandomCode(16);
            u["last_income_time"] = now;
            u["main_mission_arr"] = DataArr("main_missions").DeepClone();
            u["side_mission_arr"] = DataArr("side_missions").DeepClone();
            u["achievement_arr"] = DataArr("achievements").DeepClone();
            JsonObject quest = DataArr("time_limit_quests").FirstOrDefault() as JsonObject;
            if (quest != null)
            {
                quest = (JsonObject)quest.DeepClone();
                quest["status"] = "cd";
                quest["end_at"] = now + I(quest["cooldown"]);
                u["time_limit_quest"] = quest;
            }
            Player p = new Player { Id = _nextUserId++, Pwd = NewPassword(), User = u, DeviceId = deviceId };
            Players[p.Id] = p;
            return p;
        }

        static void ShiftTimes(JsonNode n, long now)
        {
            if (n is JsonArray) foreach (JsonNode c in (JsonArray)n) ShiftTimes(c, now);
            if (!(n is JsonObject)) return;
            foreach (KeyValuePair<string, JsonNode> kv in ((JsonObject)n).ToArray())
            {
                if (kv.Key == "finish_time" || kv.Key == "refresh_time" || kv.Key == "global_market_refresh_time") n[kv.Key] = now + I(kv.Value);
                else ShiftTimes(kv.Value, now);
            }
        }

        static string RandomCode(int length)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(chars[Rng.Next(chars.Length)]);
            return sb.ToString();
        }

        /// <summary>Grows (or shrinks) the room, keeping floor tiles at their (x, y) (index x * sizeY + y) and wall pieces.</summary>
        public static void ResizeRoom(Player p, int sx, int sy)
        {
            JsonObject room = (JsonObject)p.User["room_data"];
            int ox = I(room["size_x"]), oy = I(room["size_y"]);
            string[] floor = S(room["floor_data"]).Split(','), wl = S(room["wall_data_l"]).Split(','), wr = S(room["wall_data_r"]).Split(',');
            string[] nf = new string[sx * sy];
            for (int x = 0; x < sx; x++)
                for (int y = 0; y < sy; y++)
                    nf[x * sy + y] = x < ox && y < oy ? floor[x * oy + y] : floor[0];
            room["size_x"] = sx;
            room["size_y"] = sy;
            room["floor_data"] = string.Join(",", nf);
            room["wall_data_l"] = string.Join(",", Enumerable.Range(0, sx).Select(i => i < wl.Length ? wl[i] : wl[0]));
            room["wall_data_r"] = string.Join(",", Enumerable.Range(0, sy).Select(i => i < wr.Length ? wr[i] : wr[0]));
        }

        // ---------- currencies, items, exp ----------
        /// <summary>"coin", "real_coin", "friend_point", "coupon_1".."coupon_3", "exp" for CurrencyData.Type 1..7.</summary>
        public static string CurrencyKey(int type)
        {
            if (type < 1 || type >= CurrencyKeys.Length) throw new ApiError(ApiError.BadParam, "unknown currency " + type);
            return CurrencyKeys[type];
        }

        static void CheckKind(string kind)
        {
            if (kind == null || kind == "exp" || Array.IndexOf(CurrencyKeys, kind) < 0) throw new ApiError(ApiError.BadParam, "unknown currency " + kind);
        }

        public static int Coins(Player p, string kind) { CheckKind(kind); return I(p.User[kind]); }

        public static void AddCoins(Player p, string kind, int amount)
        {
            CheckKind(kind);
            p.User[kind] = I(p.User[kind]) + amount;
        }

        public static void SpendCoins(Player p, string kind, int amount)
        {
            if (amount < 0) throw new ApiError(ApiError.BadParam, "negative price");
            if (Coins(p, kind) < amount) throw new ApiError(ApiError.NotEnough, "not enough " + kind);
            AddCoins(p, kind, -amount);
        }

        /// <summary>Free (not locked) amount of an item.</summary>
        public static int ItemAmount(Player p, int itemId)
        {
            JsonObject it = FindIn(UserArr(p, "item_instance_arr"), "id", itemId);
            return it == null ? 0 : I(it["amount"]);
        }

        public static void AddItem(Player p, int itemId, int amount)
        {
            JsonArray arr = UserArr(p, "item_instance_arr");
            JsonObject it = FindIn(arr, "id", itemId);
            if (it == null) arr.Add(it = new JsonObject { ["id"] = itemId, ["amount"] = 0, ["lock_amount"] = 0 });
            it["amount"] = I(it["amount"]) + amount;
        }

        public static void TakeItem(Player p, int itemId, int amount)
        {
            if (amount < 0) throw new ApiError(ApiError.BadParam, "negative amount");
            if (ItemAmount(p, itemId) < amount) throw new ApiError(ApiError.NotEnough, "not enough item " + itemId);
            AddItem(p, itemId, -amount);
        }

        /// <summary>Exp needed to go from this level to the next (settings user_levels; past the table, its last entry).</summary>
        public static int LevelExp(int level) { return I(LevelEntry(level)["exp"]); }

        static JsonObject LevelEntry(int level)
        {
            JsonArray levels = DataArr("user_levels");
            return FindIn(levels, "lv", level) ?? (JsonObject)levels[levels.Count - 1];
        }

        /// <summary>Adds exp, levels up with the rewards of each new level and reports them in data.levelup_exp_arr.user.</summary>
        public static void AddExp(Ctx ctx, Player p, int amount)
        {
            int level = I(p.User["level"]), from = I(p.User["exp"]), exp = from + amount;
            while (exp >= LevelExp(level))
            {
                int req = LevelExp(level);
                exp -= req;
                level++;
                JsonObject reward = new JsonObject();
                JsonObject r = LevelEntry(level)["reward"] as JsonObject;
                if (r != null)
                    foreach (KeyValuePair<string, JsonNode> kv in r)
                    {
                        if (kv.Key == "item")
                        {
                            JsonObject items = new JsonObject();
                            foreach (KeyValuePair<string, JsonNode> it in kv.Value.AsObject())
                            {
                                AddItem(p, int.Parse(it.Key), I(it.Value));
                                items[it.Key] = I(it.Value).ToString();
                            }
                            reward["item"] = items;
                        }
                        else
                        {
                            AddCoins(p, kv.Key, I(kv.Value));
                            reward[kv.Key] = I(kv.Value).ToString();
                        }
                    }
                JsonObject arr = ctx.Extra["levelup_exp_arr"] as JsonObject;
                if (arr == null) ctx.Extra["levelup_exp_arr"] = arr = new JsonObject { ["user"] = new JsonArray() };
                ((JsonArray)arr["user"]).Add(new JsonObject { ["id"] = level, ["lv"] = level, ["exp_from"] = from, ["exp_to"] = req, ["exp_req"] = req, ["reward"] = reward });
                from = 0;
            }
            p.User["level"] = level;
            p.User["exp"] = exp;
        }

        /// <summary>Gives a reward; type is "currency" (id = CurrencyData.Type, 7 = exp), "item", "staff", "cloth", "deco" or "fac".</summary>
        public static void GiveReward(Ctx ctx, Player p, string type, int id, int amount)
        {
            switch (type)
            {
                case "currency":
                    if (CurrencyKey(id) == "exp") AddExp(ctx, p, amount); else AddCoins(p, CurrencyKey(id), amount);
                    break;
                case "item": AddItem(p, id, amount); break;
                case "staff": for (int i = 0; i < amount; i++) AddStaff(p, id); break;
                case "cloth":
                    if (!UserArr(p, "unlock_cloth_arr").Any(n => I(n) == id)) UserArr(p, "unlock_cloth_arr").Add(id);
                    break;
                case "deco":
                    for (int i = 0; i < amount; i++)
                        UserArr(p, "decoration_instance_arr").Add(new JsonObject { ["id"] = NewId(), ["decoration_id"] = id, ["x"] = 0, ["y"] = 0, ["rotation"] = 1, ["in_inventory"] = 1 });
                    break;
                case "fac":
                    for (int i = 0; i < amount; i++)
                        UserArr(p, "facility_instance_arr").Add(new JsonObject { ["id"] = NewId(), ["facility_id"] = id, ["x"] = 0, ["y"] = 0, ["rotation"] = 1, ["in_inventory"] = 1,
                            ["remain_buff"] = 0, ["today_help_count"] = 0, ["item_double"] = 0 });
                    break;
                default: throw new ApiError(ApiError.BadParam, "unknown reward type " + type);
            }
        }

        /// <summary>Same, with RewardData's numeric type (1 currency, 2 item, 3 staff, 4 cloth), as in {"i","t","a"} rewards.</summary>
        public static void GiveReward(Ctx ctx, Player p, int type, int id, int amount)
        {
            if (type < 1 || type >= RewardTypes.Length) throw new ApiError(ApiError.BadParam, "unknown reward type " + type);
            GiveReward(ctx, p, RewardTypes[type], id, amount);
        }

        public static JsonObject AddStaff(Player p, int staffId)
        {
            JsonObject staff = Find("staff_arr", staffId);
            if (staff == null) throw new ApiError(ApiError.NotFound, "no staff " + staffId);
            JsonObject inst = new JsonObject { ["id"] = NewId(), ["staff_id"] = staffId, ["exp"] = 0 };
            for (int i = 1; i <= 6; i++)
                if (staff["skill" + i + "_type"] != null) inst["unlock_skill" + i] = I(staff["skill" + i + "_unlock_exp"]) <= 0 ? 1 : 0;
            UserArr(p, "staff_instance_arr").Add(inst);
            return inst;
        }

        /// <summary>Sum of the unlocked skills of this type ("inc-coin", "dec-facility", ...) of the staff in active slots.</summary>
        public static int SkillValue(Player p, string skillType)
        {
            int total = 0;
            foreach (JsonNode slot in UserArr(p, "staff_active_arr"))
            {
                if (slot["staff_instance_id"] == null) continue;
                JsonObject inst = FindIn(UserArr(p, "staff_instance_arr"), "id", I(slot["staff_instance_id"]));
                JsonObject staff = inst == null ? null : Find("staff_arr", I(inst["staff_id"]));
                if (staff == null) continue;
                for (int i = 1; i <= 6; i++)
                    if (S(staff["skill" + i + "_type"]) == skillType && I(inst["unlock_skill" + i]) == 1) total += I(staff["skill" + i + "_value"]);
            }
            return total;
        }

        public static int RecipeLevel(Player p, int recipeId)
        {
            JsonObject r = FindIn(UserArr(p, "recipe_instance_arr"), "recipe_id", recipeId);
            return r == null ? 1 : Math.Max(1, I(r["level"]));
        }

        /// <summary>Sells up to amount of a product as a customer does (price, inc-coin skill, recipe level income); returns the coins earned.</summary>
        public static int SellItem(Player p, int itemId, int amount)
        {
            int n = Math.Min(amount, ItemAmount(p, itemId));
            JsonObject item = Find("item_arr", itemId);
            if (n <= 0 || item == null) return 0;
            JsonObject recipe = FindIn(DataArr("recipe_arr"), "produce_item_id", itemId);
            double mult = 1;
            if (recipe != null && Data["recipe_level_income_multiply"] is JsonObject)
                mult = D(Data["recipe_level_income_multiply"][RecipeLevel(p, I(recipe["id"])).ToString()]);
            int each = (int)Math.Round(I(item["price"]) * (1 + SkillValue(p, "inc-coin") / 100.0) * mult);
            TakeItem(p, itemId, n);
            AddCoins(p, "coin", each * n);
            return each * n;
        }

        static void ApplySoldItems(Ctx ctx)
        {
            if (!ctx.Has("sold_item_arr")) return;
            JsonObject sold;
            try { sold = JsonNode.Parse(ctx.Str("sold_item_arr")) as JsonObject; } catch (Exception) { return; }
            if (sold == null) return;
            foreach (KeyValuePair<string, JsonNode> kv in sold)
            {
                int id;
                if (int.TryParse(kv.Key, out id)) SellItem(ctx.Player, id, I(kv.Value));
            }
        }

        // ---------- the user JSON of an answer ----------
        /// <summary>The whole user as UserData parses it: the stored JSON plus the derived keys (id, exp_to_next_level,
        /// inventory_info, fridge_info, room_unlock_require, recipe costs, shop score).</summary>
        public static JsonObject UserJson(Player p)
        {
            JsonObject u = (JsonObject)p.User.DeepClone();
            u["id"] = p.Id;
            u["exp_to_next_level"] = LevelExp(I(u["level"]));
            u["inventory_info"] = StorageInfo("inventory_levels", I(u["inventory_lv"]));
            u["fridge_info"] = StorageInfo("fridge_levels", I(u["fridge_lv"]));
            u["room_unlock_require"] = RoomUnlock(I(u["room_data"]["size_x"]), I(u["room_data"]["size_y"]));
            JsonArray rl = DataArr("recipe_levels");
            foreach (JsonNode r in (JsonArray)u["recipe_instance_arr"] ?? new JsonArray())
            {
                JsonObject lv = FindIn(rl, "lv", I(r["level"]));
                r["exp_to_next_level"] = lv == null ? 0 : I(lv["exp"]);
                r["upgrade_cost"] = lv == null ? 0 : I(lv["upgrade_cost"]);
            }
            JsonObject shop = u["basic_shop_score_instance"] as JsonObject;
            if (shop != null)
            {
                JsonArray levels = DataArr("shop_score_levels");
                JsonObject lv = FindIn(levels, "level", I(shop["level"]));
                shop["max_level"] = levels.Count;
                shop["score"] = ShopScore(p);
                if (lv != null)
                    foreach (string k in new[] { "require_score", "reward_type", "reward_id", "reward_amount" })
                        if (lv[k] != null) shop[k] = lv[k].DeepClone();
            }
            return u;
        }

        /// <summary>Only these keys of UserJson, for a "user_update".</summary>
        public static JsonObject UserUpdate(Player p, params string[] keys)
        {
            JsonObject full = UserJson(p), o = new JsonObject();
            foreach (string k in keys)
            {
                JsonNode n = full[k];
                if (n == null) continue;
                full.Remove(k);
                o[k] = n;
            }
            return o;
        }

        /// <summary>Score of the facilities and decorations placed in the room.</summary>
        public static int ShopScore(Player p)
        {
            int score = 0;
            foreach (JsonNode f in UserArr(p, "facility_instance_arr"))
                if (I(f["in_inventory"]) == 0) score += I((Find("facility_arr", I(f["facility_id"])) ?? new JsonObject())["score"]);
            foreach (JsonNode d in UserArr(p, "decoration_instance_arr"))
                if (I(d["in_inventory"]) == 0) score += I((Find("decoration_arr", I(d["decoration_id"])) ?? new JsonObject())["score"]);
            return score;
        }

        static JsonObject StorageInfo(string key, int lv)
        {
            JsonArray levels = DataArr(key);
            JsonObject cur = FindIn(levels, "lv", lv) ?? new JsonObject(), next = FindIn(levels, "lv", lv + 1);
            JsonObject o = new JsonObject { ["id"] = lv, ["lv"] = lv, ["size"] = I(cur["size"]) };
            if (next != null)
            {
                o["next_size"] = I(next["size"]);
                o["coin"] = I(cur["coin"]);
                JsonObject req = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in cur["require_item_ids"] as JsonObject ?? new JsonObject()) req[kv.Key] = I(kv.Value).ToString();
                o["require_item_ids"] = req;
            }
            return o;
        }

        static JsonObject RoomUnlock(int sx, int sy)
        {
            JsonNode room = Data["room"];
            int start = I(room["start_size"]), max = I(room["max_size"]);
            if (sx >= max && sy >= max) return new JsonObject();
            int step = sx + sy - 2 * start + 1;
            return new JsonObject
            {
                ["level"] = I(room["level_per_step"]) * step,
                ["coin"] = I(room["coin_per_step"]) * step,
                ["real_coin"] = I(room["real_coin_per_step"]) * step,
            };
        }
    }
}
