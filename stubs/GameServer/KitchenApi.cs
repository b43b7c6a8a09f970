// Stand-in of the game's HTTP server: kitchen endpoints (facility production and recipes, fridge and inventory storage, supplier slots).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class KitchenApi
    {
        static readonly Random Rng = new Random();
        static readonly string[] ProductionKeys = { "item_id", "item_amount", "duration", "collect_time" };

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            r["facility/produce"] = Produce;
            r["facility/collect"] = Collect;
            r["facility/instant-complete"] = InstantComplete;
            r["facility/drop"] = Drop;
            r["facility/unlock-recipe"] = UnlockRecipe;
            r["facility/upgrade-recipe"] = UpgradeRecipe;
            r["facility/unlock-menu"] = UnlockMenu;
            r["friend/help-facility"] = HelpFacility;
            r["user/lock-item"] = LockItem;
            r["user/unlock"] = ExpandStorage;
            r["supplier/produce"] = SupplierProduce;
            r["supplier/collect"] = SupplierCollect;
            r["supplier/instant-complete"] = SupplierInstantComplete;
            r["supplier/unlock-slot"] = SupplierUnlockSlot;
        }

        // ---------- helpers ----------
        static JsonObject Update(Player p, params string[] keys) { return new JsonObject { ["user_update"] = Store.UserUpdate(p, keys) }; }

        static JsonObject Facility(Player p, Ctx ctx)
        {
            JsonObject f = Store.FindIn(Store.UserArr(p, "facility_instance_arr"), "id", ctx.Int("facility_instance_id"));
            if (f == null) throw new ApiError(ApiError.NotFound, "no facility " + ctx.Str("facility_instance_id"));
            return f;
        }

        static bool Producing(JsonObject slot) { return slot["item_id"] != null; }

        static void StartProduction(JsonObject slot, int itemId, int amount, int duration)
        {
            slot["item_id"] = itemId;
            slot["item_amount"] = amount;
            slot["duration"] = duration;
            slot["collect_time"] = Store.Now + duration;
        }

        static void ClearProduction(JsonObject slot) { foreach (string k in ProductionKeys) slot.Remove(k); }

        static long Remain(JsonObject slot) { return Math.Max(0, (long)Store.D(slot["collect_time"]) - Store.Now); }

        /// <summary>Real coins to finish now: one per started 300 seconds left, at least 1 (as the pages price it).</summary>
        static int InstantCost(JsonObject slot) { return Math.Max(1, (int)Math.Ceiling(Remain(slot) / 300.0)); }

        static int Skilled(int duration, Player p, string skill) { return (int)Math.Round(duration * (1 - Store.SkillValue(p, skill) / 100.0)); }

        /// <summary>Items held in a storage ("inventory" counts locked ones too, as the client does).</summary>
        static int StorageCount(Player p, string storage)
        {
            int n = 0;
            foreach (JsonNode it in Store.UserArr(p, "item_instance_arr"))
            {
                JsonObject data = Store.Find("item_arr", Store.I(it["id"]));
                if (data == null || Store.S(data["storage_type"]) != storage) continue;
                n += Store.I(it["amount"]) + (storage == "inventory" ? Store.I(it["lock_amount"]) : 0);
            }
            return n;
        }

        static int StorageSize(Player p, string storage) { return Store.I(Store.UserJson(p)[storage + "_info"]["size"]); }

        static void CheckRoom(Player p, string storage, int adding)
        {
            if (StorageCount(p, storage) + adding > StorageSize(p, storage)) throw new ApiError(ApiError.Conflict, storage + " is full");
        }

        // ---------- facilities ----------
        /// <summary>Takes the recipe's materials and starts it in an idle placed facility; a friend's buff shortens it, a staff skill may double it.</summary>
        static JsonNode Produce(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject f = Facility(p, ctx);
            JsonObject recipe = Store.Find("recipe_arr", ctx.Int("recipe_id"));
            if (recipe == null) throw new ApiError(ApiError.NotFound, "no recipe " + ctx.Str("recipe_id"));
            if (Store.I(f["in_inventory"]) != 0) throw new ApiError(ApiError.Conflict, "facility is in storage");
            if (Producing(f)) throw new ApiError(ApiError.Conflict, "facility is busy");
            if (Store.FindIn(Store.UserArr(p, "recipe_instance_arr"), "recipe_id", Store.I(recipe["id"])) == null || Store.I(recipe["menu_lv"]) > Store.I(p.User["menu_lv"]))
                throw new ApiError(ApiError.Conflict, "recipe is locked");
            JsonArray req = (JsonArray)recipe["requirement"];
            foreach (JsonNode n in req)
                if (Store.ItemAmount(p, Store.I(n["item_id"])) < Store.I(n["amount"])) throw new ApiError(ApiError.NotEnough, "not enough item " + Store.I(n["item_id"]));
            foreach (JsonNode n in req) Store.TakeItem(p, Store.I(n["item_id"]), Store.I(n["amount"]));
            int duration = Skilled(Store.I(recipe["duration"]), p, "dec-facility");
            if (Store.I(f["remain_buff"]) > 0)
            {
                f["remain_buff"] = Store.I(f["remain_buff"]) - 1;
                duration = duration * 4 / 5;
            }
            f["item_double"] = Rng.Next(100) < Store.SkillValue(p, "fac-double-item") ? 1 : 0;
            StartProduction(f, Store.I(recipe["produce_item_id"]), Store.I(recipe["produce_amount"]), duration);
            return Update(p, "item_instance_arr", "facility_instance_arr");
        }

        /// <summary>Puts a finished product in the inventory; the player earns the recipe's exp and the recipe grows.</summary>
        static JsonNode Collect(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject f = Facility(p, ctx);
            if (!Producing(f)) throw new ApiError(ApiError.Conflict, "nothing to collect");
            if (Remain(f) > 0) throw new ApiError(ApiError.Conflict, "not finished");
            int itemId = Store.I(f["item_id"]), amount = Store.I(f["item_amount"]) * (Store.I(f["item_double"]) != 0 ? 2 : 1);
            CheckRoom(p, "inventory", amount);
            Store.AddItem(p, itemId, amount);
            ClearProduction(f);
            f["item_double"] = 0;
            JsonObject recipe = Store.FindIn(Store.DataArr("recipe_arr"), "produce_item_id", itemId);
            if (recipe != null)
            {
                int rid = Store.I(recipe["id"]), lv = Store.RecipeLevel(p, rid);
                JsonObject ri = Store.FindIn(Store.UserArr(p, "recipe_instance_arr"), "recipe_id", rid);
                if (ri != null) ri["exp"] = Store.I(ri["exp"]) + amount;
                double mult = Store.D(Store.Data["recipe_level_exp_multiply"][lv.ToString()]);
                Store.AddExp(ctx, p, (int)Math.Round(Store.I(recipe["exp"]) * (1 + Store.SkillValue(p, "inc-exp") / 100.0) * (mult > 0 ? mult : 1)));
            }
            JsonObject data = Update(p, "item_instance_arr", "facility_instance_arr", "recipe_instance_arr", "level", "exp", "exp_to_next_level", "coin", "real_coin");
            data["item_instance_arr"] = Store.UserArr(p, "item_instance_arr").DeepClone();
            return data;
        }

        static JsonNode InstantComplete(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject f = Facility(p, ctx);
            if (!Producing(f) || Remain(f) == 0) throw new ApiError(ApiError.Conflict, "nothing to speed up");
            Store.SpendCoins(p, "real_coin", InstantCost(f));
            f["collect_time"] = Store.Now;
            return Update(p, "real_coin", "facility_instance_arr");
        }

        /// <summary>Throws the running order away; its materials are lost.</summary>
        static JsonNode Drop(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject f = Facility(p, ctx);
            if (!Producing(f)) throw new ApiError(ApiError.Conflict, "nothing to drop");
            ClearProduction(f);
            f["item_double"] = 0;
            return Update(p, "facility_instance_arr");
        }

        static JsonNode UnlockRecipe(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject recipe = Store.Find("recipe_arr", ctx.Int("recipe_id"));
            if (recipe == null) throw new ApiError(ApiError.NotFound, "no recipe " + ctx.Str("recipe_id"));
            JsonArray owned = Store.UserArr(p, "recipe_instance_arr");
            int rid = Store.I(recipe["id"]);
            if (Store.FindIn(owned, "recipe_id", rid) != null) throw new ApiError(ApiError.Conflict, "recipe already unlocked");
            if (Store.I(p.User["level"]) < Store.I(recipe["unlock_lv"])) throw new ApiError(ApiError.Conflict, "level too low");
            if (recipe["unlock_require_recipe_id"] != null)
            {
                JsonObject need = Store.FindIn(owned, "recipe_id", Store.I(recipe["unlock_require_recipe_id"]));
                if (need == null || Store.I(need["level"]) < Store.I(recipe["unlock_require_recipe_level"])) throw new ApiError(ApiError.Conflict, "needs another recipe first");
            }
            Store.SpendCoins(p, "coin", Store.I(recipe["unlock_price"]));
            owned.Add(new JsonObject { ["recipe_id"] = rid, ["level"] = 1, ["exp"] = 0 });
            return Update(p, "coin", "recipe_instance_arr");
        }

        /// <summary>A recipe whose exp reached its level's need goes up a level for the level's coins; the exp beyond stays.</summary>
        static JsonNode UpgradeRecipe(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject ri = Store.FindIn(Store.UserArr(p, "recipe_instance_arr"), "recipe_id", ctx.Int("recipe_id"));
            if (ri == null) throw new ApiError(ApiError.NotFound, "recipe not unlocked");
            JsonObject lv = Store.FindIn(Store.DataArr("recipe_levels"), "lv", Store.I(ri["level"]));
            if (lv == null || lv["exp"] == null) throw new ApiError(ApiError.Conflict, "recipe at top level");
            if (Store.I(ri["exp"]) < Store.I(lv["exp"])) throw new ApiError(ApiError.Conflict, "not enough recipe exp");
            Store.SpendCoins(p, "coin", Store.I(lv["upgrade_cost"]));
            ri["exp"] = Store.I(ri["exp"]) - Store.I(lv["exp"]);
            ri["level"] = Store.I(ri["level"]) + 1;
            return Update(p, "coin", "recipe_instance_arr");
        }

        /// <summary>Opens the next menu tier (menu_lv) from the player's level and coins.</summary>
        static JsonNode UnlockMenu(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int lv = ctx.Int("menu_lv");
            JsonNode info = Store.Data["menu_info"]?[lv.ToString()];
            if (info == null) throw new ApiError(ApiError.NotFound, "no menu " + lv);
            if (lv != Store.I(p.User["menu_lv"]) + 1) throw new ApiError(ApiError.Conflict, "menu tiers open in order");
            if (Store.I(p.User["level"]) < Store.I(info["unlock_lv"])) throw new ApiError(ApiError.Conflict, "level too low");
            Store.SpendCoins(p, "coin", Store.I(info["coin"]));
            p.User["menu_lv"] = lv;
            return Update(p, "coin", "menu_lv");
        }

        /// <summary>A visitor helps a friend's facility: a running order finishes a fifth of its time sooner, an idle one keeps a buff
        /// for the next order (at most help_friend_buff_limit helps a day); the helper gets a friend point.</summary>
        static JsonNode HelpFacility(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Player friend = Store.FindPlayer(ctx.Int("friend_game_user_id"));
            if (friend == null || friend == p) throw new ApiError(ApiError.NotFound, "no such friend");
            JsonObject f = Facility(friend, ctx);
            int limit = Store.I(Store.Data["login_data"]?["help_friend_buff_limit"]);
            if (Store.I(f["today_help_count"]) >= limit) throw new ApiError(ApiError.Conflict, "helped enough today");
            f["today_help_count"] = Store.I(f["today_help_count"]) + 1;
            if (Producing(f) && Remain(f) > 0)
                f["collect_time"] = Math.Max(Store.Now, (long)Store.D(f["collect_time"]) - Store.I(f["duration"]) / 5);
            else
                f["remain_buff"] = Store.I(f["remain_buff"]) + 1;
            Store.AddCoins(p, "friend_point", 1);
            return Update(p, "friend_point");
        }

        // ---------- fridge and inventory ----------
        /// <summary>lock_amount &gt; 0 moves that many of a product into storage, &lt; 0 moves them back.</summary>
        static JsonNode LockItem(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int itemId = ctx.Int("item_id"), n = ctx.Int("lock_amount");
            JsonObject it = Store.FindIn(Store.UserArr(p, "item_instance_arr"), "id", itemId);
            JsonObject data = Store.Find("item_arr", itemId);
            if (it == null || data == null || Store.S(data["storage_type"]) != "inventory") throw new ApiError(ApiError.NotFound, "no product " + itemId);
            if (n == 0) throw new ApiError(ApiError.BadParam, "lock_amount is 0");
            if (n > Store.I(it["amount"]) || -n > Store.I(it["lock_amount"])) throw new ApiError(ApiError.NotEnough, "not enough item " + itemId);
            it["amount"] = Store.I(it["amount"]) - n;
            it["lock_amount"] = Store.I(it["lock_amount"]) + n;
            return Update(p, "item_instance_arr");
        }

        /// <summary>Expands the inventory (type 0) or the fridge (type 1) a level for coins and items; with use_real_coin 1 the
        /// shortfall is paid in real coins as PopupExpand prices it (10 per missing item, 1 per started 2000 missing coins).</summary>
        static JsonNode ExpandStorage(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            int type = ctx.Int("type");
            if (type != 0 && type != 1) throw new ApiError(ApiError.BadParam, "bad type");
            string storage = type == 0 ? "inventory" : "fridge";
            JsonNode info = Store.UserJson(p)[storage + "_info"];
            if (info["next_size"] == null) throw new ApiError(ApiError.Conflict, storage + " at full size");
            bool real = ctx.Int("use_real_coin", 0) == 1;
            int coin = Store.I(info["coin"]), realCost = 0;
            Dictionary<int, int> take = new Dictionary<int, int>();
            foreach (KeyValuePair<string, JsonNode> kv in info["require_item_ids"].AsObject())
            {
                int id = int.Parse(kv.Key), need = Store.I(kv.Value), have = Store.ItemAmount(p, id);
                if (have < need && !real) throw new ApiError(ApiError.NotEnough, "not enough item " + id);
                realCost += Math.Max(0, need - have) * 10;
                if (have > 0) take[id] = Math.Min(need, have);
            }
            int coins = Store.Coins(p, "coin");
            if (coins < coin && !real) throw new ApiError(ApiError.NotEnough, "not enough coin");
            if (coins < coin) realCost += (int)Math.Ceiling((coin - coins) / 2000.0);
            Store.SpendCoins(p, "real_coin", realCost);
            Store.SpendCoins(p, "coin", Math.Min(coin, coins));
            foreach (KeyValuePair<int, int> kv in take) Store.TakeItem(p, kv.Key, kv.Value);
            p.User[storage + "_lv"] = Store.I(p.User[storage + "_lv"]) + 1;
            return Update(p, "coin", "real_coin", "item_instance_arr", storage + "_lv", storage + "_info");
        }

        // ---------- supplier ----------
        static JsonObject Slot(Player p, int idx)
        {
            JsonObject s = Store.FindIn(Store.UserArr(p, "supplier_slot_arr"), "idx", idx);
            if (s == null) throw new ApiError(ApiError.NotFound, "no supplier slot " + idx);
            return s;
        }

        static JsonObject SlotUpdate(Player p, params string[] keys)
        {
            JsonObject data = Update(p, keys);
            data["supplier_slot_arr"] = Store.UserArr(p, "supplier_slot_arr").DeepClone();
            data["item_instance_arr"] = Store.UserArr(p, "item_instance_arr").DeepClone();
            return data;
        }

        /// <summary>Buys the supplier's offer of material item_id into the empty slot index for its coins and items.</summary>
        static JsonNode SupplierProduce(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject s = Slot(p, ctx.Int("index"));
            int itemId = ctx.Int("item_id");
            JsonNode offer = (Store.Data["supplier_info"] as JsonObject ?? new JsonObject()).Select(kv => kv.Value).FirstOrDefault(o => Store.I(o["id"]) == itemId);
            if (offer == null) throw new ApiError(ApiError.NotFound, "the supplier has no " + itemId);
            if (Producing(s)) throw new ApiError(ApiError.Conflict, "supplier slot is busy");
            Dictionary<int, int> req = new Dictionary<int, int>();
            foreach (KeyValuePair<string, JsonNode> kv in offer["require_item_ids"] as JsonObject ?? new JsonObject()) req[int.Parse(kv.Key)] = Store.I(kv.Value);
            foreach (KeyValuePair<int, int> kv in req)
                if (Store.ItemAmount(p, kv.Key) < kv.Value) throw new ApiError(ApiError.NotEnough, "not enough item " + kv.Key);
            Store.SpendCoins(p, "coin", Store.I(offer["require_coins"]));
            foreach (KeyValuePair<int, int> kv in req) Store.TakeItem(p, kv.Key, kv.Value);
            s["item_double"] = Rng.Next(100) < Store.SkillValue(p, "sup-double-item") ? 1 : 0;
            StartProduction(s, Store.I(offer["id"]), Store.I(offer["amount"]), Skilled(Store.I(offer["duration"]), p, "dec-suppiler"));
            return SlotUpdate(p, "coin", "item_instance_arr", "supplier_slot_arr");
        }

        /// <summary>Moves finished deliveries into the fridge: slot index, or every finished slot when index is absent; stops at a full fridge.</summary>
        static JsonNode SupplierCollect(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            List<JsonObject> slots = ctx.Has("index") ? new List<JsonObject> { Slot(p, ctx.Int("index")) }
                : Store.UserArr(p, "supplier_slot_arr").OfType<JsonObject>().Where(x => Producing(x) && Remain(x) == 0).ToList();
            if (slots.Count == 0 || slots.Any(x => !Producing(x) || Remain(x) > 0)) throw new ApiError(ApiError.Conflict, "nothing to collect");
            foreach (JsonObject s in slots)
            {
                int amount = Store.I(s["item_amount"]) * (Store.I(s["item_double"]) != 0 ? 2 : 1);
                CheckRoom(p, "fridge", amount);
                Store.AddItem(p, Store.I(s["item_id"]), amount);
                ClearProduction(s);
                s["item_double"] = 0;
            }
            return SlotUpdate(p, "item_instance_arr");
        }

        static JsonNode SupplierInstantComplete(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject s = Slot(p, ctx.Int("index"));
            if (!Producing(s) || Remain(s) == 0) throw new ApiError(ApiError.Conflict, "nothing to speed up");
            Store.SpendCoins(p, "real_coin", InstantCost(s));
            s["collect_time"] = Store.Now;
            return SlotUpdate(p, "real_coin", "supplier_slot_arr");
        }

        /// <summary>Opens the next supplier slot (up to max_supplier_slot) for its real-coin price.</summary>
        static JsonNode SupplierUnlockSlot(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonArray slots = Store.UserArr(p, "supplier_slot_arr");
            int idx = slots.Count + 1;
            if (ctx.Has("index") && ctx.Int("index") != idx) throw new ApiError(ApiError.Conflict, "slots open in order");
            JsonNode price = Store.Data["supplier_slot_unlock_price_list"]?[idx.ToString()];
            if (idx > Store.I(Store.Data["login_data"]?["max_supplier_slot"]) || price == null) throw new ApiError(ApiError.Conflict, "no more supplier slots");
            Store.SpendCoins(p, "real_coin", Store.I(price));
            slots.Add(new JsonObject { ["idx"] = idx, ["item_double"] = 0 });
            return SlotUpdate(p, "real_coin", "supplier_slot_arr");
        }
    }
}
