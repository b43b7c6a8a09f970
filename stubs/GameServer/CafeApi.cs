// Stand-in of the game's HTTP server: café endpoints (customer and staff rewards, map layout edits, furniture shop, room expansion, shop score).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class CafeApi
    {
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "coupon_1", "coupon_2", "coupon_3", "level", "exp", "exp_to_next_level", "item_instance_arr", "room_unlock_require" };
        static readonly string[] Specials = { "inventory", "fridge", "supplier", "menu", "banner" };

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            r["user/collect-customer-reward"] = CollectCustomerReward;
            r["user/collect-real-coin-reward"] = CollectRealCoinReward;
            r["user/click-customer"] = ClickCustomer;
            r["staff/collect"] = StaffCollect;
            r["decoration/collect-drop-item"] = CollectDropItem;
            r["facility/buy"] = ctx => Buy(ctx, "facility");
            r["decoration/buy"] = ctx => Buy(ctx, "decoration");
            r["facility/sell"] = ctx => Sell(ctx, "facility");
            r["decoration/sell"] = ctx => Sell(ctx, "decoration");
            r["facility/edit"] = ctx => EditOne(ctx, "facility");
            r["decoration/edit"] = ctx => EditOne(ctx, "decoration");
            r["facility/levelup"] = FacilityLevelUp;
            r["user/edit-special-facility"] = ctx => { Player p = Store.GetPlayer(ctx); EditSpecial(p, ctx.Need("type"), ctx.Int("x"), ctx.Int("y"), ctx.Int("rotation", 1)); return Answer(p, Specials.SelectMany(s => new[] { s + "_x", s + "_y", s + "_rotation" }).ToArray()); };
            r["user/edit-banner"] = ctx => { Player p = Store.GetPlayer(ctx); EditSpecial(p, "banner", ctx.Int("x"), ctx.Int("y"), ctx.Int("rotation", 1)); return Answer(p, "banner_x", "banner_y", "banner_rotation"); };
            r["user/edit-carpet"] = ctx => { Player p = Store.GetPlayer(ctx); EditCarpet(p, ctx.Int("carpet_id")); return Answer(p, "carpet_id"); };
            r["user/set-room-data"] = ctx => { Player p = Store.GetPlayer(ctx); SetRoom(p, ctx.Str("floor_data"), ctx.Str("wall_data_l"), ctx.Str("wall_data_r")); return Answer(p, "room_data"); };
            r["user/batch-edit"] = BatchEdit;
            r["user/expand"] = Expand;
            r["user/claim-shop-score-reward"] = ClaimShopScore;
        }

        static JsonObject Answer(Player p, params string[] keys)
        {
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, keys.Concat(Wallet).Concat(new[] { "basic_shop_score_instance" }).ToArray()) };
        }

        // ---------- customers and staff ----------
        /// <summary>A coin (type 1) or exp (type 2) customer's reward: the code is gen_reward_code sealed with AES-128-CBC,
        /// the hash MD5("SALT_PREFIX_" + type + amount + gen_reward_code + "SALT_SUFFIX"); the amount is bounded as Customer.cs draws it.</summary>
        static JsonNode CollectCustomerReward(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int type = ctx.Int("type"), amount = ctx.Int("amount");
            string genCode = Store.S(p.User["gen_reward_code"]);
            if (Open(ctx.Need("code")) != genCode) throw new ApiError(ApiError.Auth, "bad reward code");
            string hash = Md5("SALT_PREFIX_" + type + amount + genCode + "SALT_SUFFIX");
            if (!string.Equals(hash, ctx.Need("hash"), StringComparison.OrdinalIgnoreCase)) throw new ApiError(ApiError.Auth, "bad reward hash");
            int t = (Store.I(p.User["level"]) - 1) / 5, max = 7 + t * 4;
            if (type == 2) max = (int)Math.Ceiling(1.2 * max);
            else if (type != 1) throw new ApiError(ApiError.BadParam, "unknown reward type " + type);
            if (amount < 1 || amount > max) throw new ApiError(ApiError.BadParam, "amount out of range 1.." + max);
            if (type == 1) Store.AddCoins(p, "coin", amount); else Store.AddExp(ctx, p, amount);
            return Answer(p);
        }

        /// <summary>The real-coin customer: real_coin_customer.amount gems, at most once per real_coin_customer.cooldown seconds.</summary>
        static JsonNode CollectRealCoinReward(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonNode cfg = Store.Data["real_coin_customer"];
            long last = (long)Store.D(p.Extra["real_coin_customer_at"]);
            if (p.Extra["real_coin_customer_at"] != null && Store.Now - last < Store.I(cfg["cooldown"])) throw new ApiError(ApiError.Conflict, "real coin customer not due yet");
            p.Extra["real_coin_customer_at"] = Store.Now;
            Store.AddCoins(p, "real_coin", Store.I(cfg["amount"]));
            return Answer(p);
        }

        /// <summary>Tapping a customer of staff target_id counts for the main and side sub-missions of type 6 (that staff) and 7 (a feature of it).</summary>
        static JsonNode ClickCustomer(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject staff = Store.Find("staff_arr", ctx.Int("target_id"));
            if (staff == null) throw new ApiError(ApiError.NotFound, "no staff " + ctx.Str("target_id"));
            IEnumerable<JsonNode> subs = Store.UserArr(p, "main_mission_arr").SelectMany(m => (m["sub_mission_arr"] as JsonArray ?? new JsonArray()).ToList())
                .Concat(Store.UserArr(p, "side_mission_arr"));
            foreach (JsonNode s in subs.ToList())
            {
                string req = Store.S(s["requirement"]);
                int kind = Store.I(s["mission_type"]);
                if (string.IsNullOrEmpty(req) || Store.I(s["is_claim"]) == 1 || Store.I(s["progress"]) >= Store.I(s["requirement_amount"])) continue;
                bool match = kind == 6 ? req == Store.S(staff["id"])
                    : kind == 7 && (staff["staff_feature"] as JsonObject ?? new JsonObject()).Any(f => (Store.S(f.Value) ?? "").Length > 0 && Store.S(f.Value).Contains(req));
                if (match) s["progress"] = Store.I(s["progress"]) + 1;
            }
            return Answer(p, "main_mission_arr", "side_mission_arr");
        }

        /// <summary>An active staff's drop skill (drop-coin, drop-exp, drop-fdpoint) at skill index: paid once its time (data[index].ft) came; the next one staff_drop_seconds later.</summary>
        static JsonNode StaffCollect(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int instId = ctx.Int("staff_instance_id"), index = ctx.Int("index");
            JsonObject inst = Store.FindIn(Store.UserArr(p, "staff_instance_arr"), "id", instId);
            if (inst == null || !Store.UserArr(p, "staff_active_arr").Any(s => s["staff_instance_id"] != null && Store.I(s["staff_instance_id"]) == instId))
                throw new ApiError(ApiError.NotFound, "no active staff " + instId);
            JsonObject staff = Store.Find("staff_arr", Store.I(inst["staff_id"])) ?? new JsonObject();
            string skill = Store.S(staff["skill" + index + "_type"]);
            string kind = skill == "drop-coin" ? "coin" : skill == "drop-exp" ? "exp" : skill == "drop-fdpoint" ? "friend_point" : null;
            if (kind == null || Store.I(inst["unlock_skill" + index]) != 1) throw new ApiError(ApiError.BadParam, "skill " + index + " drops nothing");
            JsonObject data = inst["data"] as JsonObject;
            JsonNode drop = data == null ? null : data[index.ToString()];
            if (drop == null || Store.D(drop["ft"]) > Store.Now) throw new ApiError(ApiError.Conflict, "nothing to collect yet");
            drop["ft"] = Store.Now + Store.I(Store.Data["staff_drop_seconds"]);
            int value = Store.I(staff["skill" + index + "_value"]);
            if (kind == "exp") Store.AddExp(ctx, p, value); else Store.AddCoins(p, kind, value);
            return Answer(p, "staff_instance_arr");
        }

        /// <summary>A decoration's timed drop (drop_item type_N/item_id_N/amount_N): paid when its finish_time came, then the clock restarts.</summary>
        static JsonNode CollectDropItem(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject inst = Instance(p, "decoration", ctx.Int("decoration_instance_id"));
            JsonObject drop = Store.Find("decoration_arr", Store.I(inst["decoration_id"]))["drop_item"] as JsonObject;
            if (drop == null || inst["finish_time"] == null || Store.I(inst["in_inventory"]) == 1) throw new ApiError(ApiError.BadParam, "this decoration drops nothing");
            if (Store.D(inst["finish_time"]) > Store.Now) throw new ApiError(ApiError.Conflict, "drop not ready");
            List<int[]> rewards = new List<int[]>();
            for (int i = 1; drop["type_" + i] != null; i++)
                rewards.Add(new[] { Store.S(drop["type_" + i]) == "currency" ? 1 : 2, Store.I(drop["item_id_" + i]), Store.I(drop["amount_" + i]) });
            foreach (IGrouping<string, int[]> g in rewards.Where(x => x[0] == 2).GroupBy(x => StorageOf(x[1])))
                if (StoredAmount(p, g.Key) + g.Sum(x => x[2]) > Store.I(Store.UserJson(p)[g.Key + "_info"]["size"]))
                    throw new ApiError(ApiError.NotEnough, g.Key + " is full");
            foreach (int[] x in rewards) Store.GiveReward(ctx, p, x[0], x[1], x[2]);
            inst["finish_time"] = Store.Now + Store.I(drop["duration"]);
            return new JsonObject { ["user_update"] = Merge(Answer(p), "decoration_instance_arr", new JsonArray(inst.DeepClone())) };
        }

        static string StorageOf(int itemId) { return Store.S((Store.Find("item_arr", itemId) ?? new JsonObject())["storage_type"]) == "fridge" ? "fridge" : "inventory"; }

        static int StoredAmount(Player p, string storage)
        {
            return Store.UserArr(p, "item_instance_arr").Where(n => StorageOf(Store.I(n["id"])) == storage && Store.S((Store.Find("item_arr", Store.I(n["id"])) ?? new JsonObject())["storage_type"]) != "resource")
                .Sum(n => Store.I(n["amount"]) + Store.I(n["lock_amount"]));
        }

        static JsonObject Merge(JsonObject answer, string key, JsonNode value)
        {
            JsonObject u = (JsonObject)answer["user_update"];
            u[key] = value;
            return (JsonObject)u.DeepClone();
        }

        // ---------- shop: buy, sell, level up ----------
        static JsonObject Instance(Player p, string kind, int id)
        {
            JsonObject inst = Store.FindIn(Store.UserArr(p, kind + "_instance_arr"), "id", id);
            if (inst == null) throw new ApiError(ApiError.NotFound, "no " + kind + " instance " + id);
            return inst;
        }

        static int PlacedFacilities(Player p) { return Store.UserArr(p, "facility_instance_arr").Count(f => Store.I(f["in_inventory"]) == 0); }

        /// <summary>login_data.facility_limit: the first entry whose "to" level is at or above the player's level, else the "to": -1 one.</summary>
        static int FacilityLimit(Player p)
        {
            int level = Store.I(p.User["level"]);
            JsonArray limits = Store.Data["login_data"]["facility_limit"] as JsonArray ?? new JsonArray();
            JsonNode hit = limits.Where(l => Store.I(l["to"]) >= level).OrderBy(l => Store.I(l["to"])).FirstOrDefault() ?? limits.FirstOrDefault(l => Store.I(l["to"]) == -1);
            return hit == null ? -1 : Store.I(hit["l"]);
        }

        /// <summary>Buys one facility (facility_id) or decoration (decoration_id) at x, y, rotation, or into storage with in_inventory 1:
        /// unlock level, owned limit, facility limit and the price (price_type) are checked; the answer's new_instance is the bought one.</summary>
        static JsonNode Buy(Ctx ctx, string kind)
        {
            Player p = Store.GetPlayer(ctx);
            int dataId = ctx.Int(kind + "_id");
            JsonObject data = Store.Find(kind + "_arr", dataId);
            if (data == null) throw new ApiError(ApiError.NotFound, "no " + kind + " " + dataId);
            bool stored = ctx.Int("in_inventory", 0) != 0;
            int unlock = Store.I(data[kind == "facility" ? "ul" : "unlock_lv"]);
            if (Store.I(p.User["level"]) < unlock) throw new ApiError(ApiError.BadParam, "unlocks at level " + unlock);
            long start = (long)Store.D(data["start_at"]), end = (long)Store.D(data["end_at"]);
            if (!(start == -1 && end == -1) && (Store.Now < start || Store.Now > end)) throw new ApiError(ApiError.BadParam, "not on sale now");
            int limit = data["owned_limit"] == null ? -1 : Store.I(data["owned_limit"]);
            if (limit > 0 && Store.UserArr(p, kind + "_instance_arr").Count(d => Store.I(d[kind + "_id"]) == dataId) >= limit) throw new ApiError(ApiError.Conflict, "owned limit reached");
            if (kind == "facility" && !stored && FacilityLimit(p) != -1 && PlacedFacilities(p) >= FacilityLimit(p)) throw new ApiError(ApiError.Conflict, "facility limit reached");
            JsonObject inst = new JsonObject { ["id"] = 0, [kind + "_id"] = dataId, ["x"] = ctx.Int("x", 0), ["y"] = ctx.Int("y", 0), ["rotation"] = ctx.Int("rotation", 1), ["in_inventory"] = stored ? 1 : 0 };
            if (!stored) CheckPlace(p, inst);
            Store.SpendCoins(p, Store.S(data["price_type"]) ?? "coin", Store.I(data["price"]));
            inst["id"] = Store.NewId();
            if (kind == "facility") { inst["remain_buff"] = 0; inst["today_help_count"] = 0; inst["item_double"] = 0; }
            else if (data["drop_item"] is JsonObject) inst["finish_time"] = Store.Now + Store.I(data["drop_item"]["duration"]);
            Store.UserArr(p, kind + "_instance_arr").Add(inst);
            JsonObject answer = Answer(p, "carpet_id");
            answer["new_instance"] = inst.DeepClone();
            return answer;
        }

        /// <summary>Sells the instances listed in facility_instance_ids / decoration_instance_ids ("12,15") for their sell_price in coins.</summary>
        static JsonNode Sell(Ctx ctx, string kind)
        {
            Player p = Store.GetPlayer(ctx);
            List<JsonObject> sold = new List<JsonObject>();
            foreach (string s in ctx.Need(kind + "_instance_ids").Split(','))
            {
                int id;
                if (!int.TryParse(s.Trim(), out id)) throw new ApiError(ApiError.BadParam, "bad id " + s);
                JsonObject inst = Instance(p, kind, id);
                if (!sold.Contains(inst)) sold.Add(inst);
            }
            if (kind == "facility" && sold.Any(f => f["item_id"] != null)) throw new ApiError(ApiError.Conflict, "a facility is still cooking");
            foreach (JsonObject inst in sold)
            {
                Store.AddCoins(p, "coin", Store.I(Store.Find(kind + "_arr", Store.I(inst[kind + "_id"]))["sell_price"]));
                Store.UserArr(p, kind + "_instance_arr").Remove(inst);
            }
            return Answer(p);
        }

        /// <summary>A placed facility goes up one level for its facility's levelup_price (coin), up to levelup_max.</summary>
        static JsonNode FacilityLevelUp(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject inst = Instance(p, "facility", ctx.Int("facility_instance_id"));
            JsonObject data = Store.Find("facility_arr", Store.I(inst["facility_id"]));
            int level = Math.Max(1, Store.I(inst["level"]));
            if (Store.I(inst["in_inventory"]) == 1 || data["levelup_price"] == null || level >= Math.Max(1, Store.I(data["levelup_max"])))
                throw new ApiError(ApiError.BadParam, "this facility can not level up");
            Store.SpendCoins(p, "coin", Store.I(data["levelup_price"]) * level);
            inst["level"] = level + 1;
            return Answer(p, "facility_instance_arr");
        }

        // ---------- layout edits ----------
        static int[] RoomSize(Player p) { return new[] { Store.I(p.User["room_data"]["size_x"]), Store.I(p.User["room_data"]["size_y"]) }; }

        /// <summary>A placed object must stand inside the room and, for a facility, within the placed-facility limit.</summary>
        static void CheckPlace(Player p, JsonObject inst)
        {
            int[] size = RoomSize(p);
            int x = Store.I(inst["x"]), y = Store.I(inst["y"]), rot = Store.I(inst["rotation"]);
            if (x < 0 || y < 0 || x >= size[0] || y >= size[1]) throw new ApiError(ApiError.BadParam, "(" + x + "," + y + ") is outside the room");
            if (rot < 1 || rot > 4) throw new ApiError(ApiError.BadParam, "bad rotation " + rot);
        }

        /// <summary>Moves, turns, stores (in_inventory 1) or places (in_inventory 0) one owned instance.</summary>
        static void Edit(Player p, string kind, int id, int x, int y, int rotation, int inInventory)
        {
            JsonObject inst = Instance(p, kind, id);
            JsonObject next = new JsonObject { ["x"] = x, ["y"] = y, ["rotation"] = rotation, ["in_inventory"] = inInventory == 0 ? 0 : 1 };
            if (inInventory == 0) CheckPlace(p, next);
            else if (kind == "facility" && inst["item_id"] != null) throw new ApiError(ApiError.Conflict, "a facility is still cooking");
            foreach (KeyValuePair<string, JsonNode> kv in next.ToList()) inst[kv.Key] = kv.Value.DeepClone();
        }

        /// <summary>Runs the edits; when one fails, or more facilities stand than the limit allows, the player is left as before.</summary>
        static void Guarded(Player p, Action edits)
        {
            JsonObject backup = (JsonObject)p.User.DeepClone();
            try
            {
                edits();
                if (FacilityLimit(p) != -1 && PlacedFacilities(p) > FacilityLimit(p)) throw new ApiError(ApiError.Conflict, "facility limit reached");
            }
            catch (ApiError)
            {
                p.User = backup;
                throw;
            }
        }

        static JsonNode EditOne(Ctx ctx, string kind)
        {
            Player p = Store.GetPlayer(ctx);
            int id = ctx.Int(kind + "_instance_id", ctx.Int("id", -1));
            Guarded(p, () => Edit(p, kind, id, ctx.Int("x"), ctx.Int("y"), ctx.Int("rotation", 1), ctx.Int("in_inventory", 0)));
            return Answer(p, kind + "_instance_arr");
        }

        /// <summary>Places the fixed facilities (inventory, fridge, supplier, menu) and the banner: &lt;type&gt;_x, _y, _rotation.</summary>
        static void EditSpecial(Player p, string type, int x, int y, int rotation)
        {
            if (Array.IndexOf(Specials, type) < 0) throw new ApiError(ApiError.BadParam, "unknown special facility " + type);
            CheckPlace(p, new JsonObject { ["x"] = x, ["y"] = y, ["rotation"] = rotation });
            p.User[type + "_x"] = x;
            p.User[type + "_y"] = y;
            p.User[type + "_rotation"] = rotation;
        }

        /// <summary>carpet_id 0 takes the carpet off; another must be a carpet the player owns.</summary>
        static void EditCarpet(Player p, int carpetId)
        {
            if (carpetId != 0 && !Owns(p, carpetId, "carpet")) throw new ApiError(ApiError.NotFound, "no carpet " + carpetId + " owned");
            p.User["carpet_id"] = carpetId;
        }

        static bool Owns(Player p, int decorationId, string type)
        {
            JsonObject d = Store.Find("decoration_arr", decorationId);
            return d != null && Store.S(d["type"]) == type && Store.UserArr(p, "decoration_instance_arr").Any(n => Store.I(n["decoration_id"]) == decorationId);
        }

        /// <summary>Floor tiles (x * size_y + y) and wall pieces, comma separated, by tile id (a floor's id % 10000, a wallpaper's % 20000):
        /// each must be the room's default (1) or one of a floor / wallpaper owned.</summary>
        static void SetRoom(Player p, string floor, string wallL, string wallR)
        {
            JsonObject room = (JsonObject)p.User["room_data"];
            int[] size = RoomSize(p);
            Check(p, floor, size[0] * size[1], "floor", "floor_data");
            Check(p, wallL, size[0], "wallpaper", "wall_data_l");
            Check(p, wallR, size[1], "wallpaper", "wall_data_r");
            if (floor != null) room["floor_data"] = floor;
            if (wallL != null) room["wall_data_l"] = wallL;
            if (wallR != null) room["wall_data_r"] = wallR;
        }

        static void Check(Player p, string list, int count, string type, string key)
        {
            if (list == null) return;
            string[] ids = list.Split(',');
            if (ids.Length != count) throw new ApiError(ApiError.BadParam, key + " needs " + count + " ids");
            foreach (string s in ids.Distinct())
            {
                int id;
                if (!int.TryParse(s, out id) || (id != 1 && !Store.UserArr(p, "decoration_instance_arr").Any(n => Owns(p, Store.I(n["decoration_id"]), type) && Store.I(n["decoration_id"]) % (type == "floor" ? 10000 : 20000) == id))) throw new ApiError(ApiError.BadParam, key + ": " + s + " is not a " + type + " owned");
            }
        }

        /// <summary>What edit mode changed, in one call: edit_data is [{type: facility|decoration, instance_id, x, y, rotation, in_inventory}]
        /// (a fixed station as {type: inventory|fridge|supplier|menu, x, y, rotation}). All or nothing.</summary>
        static JsonNode BatchEdit(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonArray edits = ctx.Json("edit_data") as JsonArray ?? throw new ApiError(ApiError.BadParam, "edit_data is not a list");
            Guarded(p, () =>
            {
                foreach (JsonNode e in edits)
                {
                    string type = Store.S(e["type"]);
                    int rotation = e["rotation"] == null ? 1 : Store.I(e["rotation"]);
                    if (type == "facility" || type == "decoration") Edit(p, type, Store.I(e["instance_id"]), Store.I(e["x"]), Store.I(e["y"]), rotation, Store.I(e["in_inventory"]));
                    else EditSpecial(p, type, Store.I(e["x"]), Store.I(e["y"]), rotation);
                }
            });
            return Answer(p, new[] { "facility_instance_arr", "decoration_instance_arr" }.Concat(Specials.SelectMany(s => new[] { s + "_x", s + "_y", s + "_rotation" })).ToArray());
        }

        // ---------- room and shop score ----------
        /// <summary>Grows the room one step (a square room gets one more row in y, else one more in x) for room_unlock_require's coin
        /// (with its level) or, with is_real_coin 1, its real_coin.</summary>
        static JsonNode Expand(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject req = (JsonObject)Store.UserJson(p)["room_unlock_require"];
            if (req["coin"] == null) throw new ApiError(ApiError.Conflict, "the room is as big as it gets");
            if (ctx.Int("is_real_coin") == 1) Store.SpendCoins(p, "real_coin", Store.I(req["real_coin"]));
            else
            {
                if (Store.I(p.User["level"]) < Store.I(req["level"])) throw new ApiError(ApiError.BadParam, "expanding needs level " + Store.I(req["level"]));
                Store.SpendCoins(p, "coin", Store.I(req["coin"]));
            }
            int[] size = RoomSize(p);
            if (size[0] == size[1]) size[1]++; else size[0]++;
            Store.ResizeRoom(p, size[0], size[1]);
            return Answer(p, "room_data");
        }

        /// <summary>The base shop score (shop_score_id empty) pays its level's reward once the placed furniture's score reaches require_score, then levels up.</summary>
        static JsonNode ClaimShopScore(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            if (!string.IsNullOrEmpty(ctx.Str("shop_score_id"))) throw new ApiError(ApiError.NotFound, "no event shop score " + ctx.Str("shop_score_id"));
            JsonObject shop = (JsonObject)Store.UserJson(p)["basic_shop_score_instance"];
            if (shop["reward_type"] == null) throw new ApiError(ApiError.Conflict, "every shop score reward is claimed");
            if (Store.I(shop["score"]) < Store.I(shop["require_score"])) throw new ApiError(ApiError.NotEnough, "shop score " + Store.I(shop["score"]) + " < " + Store.I(shop["require_score"]));
            Store.GiveReward(ctx, p, Store.S(shop["reward_type"]), Store.I(shop["reward_id"]), Store.I(shop["reward_amount"]));
            p.User["basic_shop_score_instance"]["level"] = Store.I(shop["level"]) + 1;
            return Answer(p);
        }

        // ---------- reward code ----------
        static string Md5(string s) { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant(); }

        /// <summary>Opens what Util.EncryptRJ128 sealed: AES-128-CBC with the client's key and iv, base64 (or hex); zero or PKCS#7 padding.</summary>
        static string Open(string code)
        {
            byte[] data;
            try { data = Convert.FromBase64String(code); }
            catch (FormatException)
            {
                try { data = Convert.FromHexString(code); } catch (FormatException) { return null; }
            }
            if (data.Length == 0 || data.Length % 16 != 0) return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes("YOUR_KEY_16CHARS");
                byte[] plain = aes.DecryptCbc(data, Encoding.UTF8.GetBytes("YOUR_IV_16_CHARS"), PaddingMode.None);
                int n = plain.Length, pad = plain[n - 1];
                if (pad >= 1 && pad <= 16 && plain.Skip(n - pad).All(b => b == pad)) n -= pad;
                while (n > 0 && plain[n - 1] == 0) n--;
                return Encoding.UTF8.GetString(plain, 0, n);
            }
        }
    }
}
