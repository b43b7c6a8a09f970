// Stand-in of the game's HTTP server: crew endpoints (staff hire, duty, sale, combine, clothes; main, side and time-limited missions; achievements).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class CrewApi
    {
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "level", "exp", "exp_to_next_level", "item_instance_arr", "staff_instance_arr", "unlock_cloth_arr",
            "main_mission_arr", "side_mission_arr", "time_limit_quest", "achievement_arr" };
        static readonly string[] Missions = { "main_mission_arr", "side_mission_arr", "time_limit_quest", "achievement_arr" };
        /// <summary>What a mission (Held) or an achievement (Stat) counts, as a user_update carries it.</summary>
        static readonly string[] Counted = { "item_instance_arr", "facility_instance_arr", "decoration_instance_arr", "room_data", "friend_arr", "coin", "real_coin", "friend_point", "level" };
        static readonly string[] Grades = { "d", "c", "b", "a", "s", "ss" };
        static readonly Random Rng = new Random();

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            // crew.json's crew_more lists are added to the lists of the same name from the other data files.
            foreach (KeyValuePair<string, JsonNode> kv in Store.Data["crew_more"] as JsonObject ?? new JsonObject())
            {
                if (!(Store.Data[kv.Key] is JsonArray)) Store.Data[kv.Key] = new JsonArray();
                foreach (JsonNode n in kv.Value.AsArray()) ((JsonArray)Store.Data[kv.Key]).Add(n.DeepClone());
            }
            // The whole user sent at sign-up and login carries the missions' progress as the player's state makes it now.
            foreach (string route in new[] { "user/create", "user/login", "user/relogin" })
            {
                Func<Ctx, JsonNode> inner;
                if (!r.TryGetValue(route, out inner)) continue;
                r[route] = ctx =>
                {
                    JsonNode data = inner(ctx);
                    JsonObject user = data is JsonObject ? data["user"] as JsonObject : null;
                    Player p = user == null ? null : Store.FindPlayer(Store.I(user["id"]));
                    if (p != null)
                    {
                        Refresh(p);
                        foreach (string k in Missions)
                            if (p.User[k] != null) user[k] = p.User[k].DeepClone();
                    }
                    return data;
                };
            }
            r["user/hire-staff"] = HireStaff;
            r["user/reject-staff"] = RejectStaff;
            r["staff/set-active"] = SetActive;
            r["staff/sell"] = Sell;
            r["staff/combine"] = Combine;
            r["staff/set-cloth"] = SetCloth;
            r["main-mission/claim-sub-mission"] = ctx => ClaimSub(ctx, "main", "sub_mission_instance_id");
            r["main-mission/real-coin-complete"] = ctx => Skip(ctx, "main", "sub_mission_instance_id");
            r["main-mission/claim-main-mission"] = ClaimMain;
            r["side-mission/claim-side-mission"] = ctx => ClaimSub(ctx, "side", "side_mission_instance_id");
            r["side-mission/real-coin-complete"] = ctx => Skip(ctx, "side", "side_mission_instance_id");
            r["side-mission/start-time-limit-quest"] = StartQuest;
            r["side-mission/claim-time-limit-submission"] = ctx => ClaimSub(ctx, "quest", "time_limit_submission_instance_id");
            r["side-mission/real-coin-complete-time-limit-submission"] = ctx => Skip(ctx, "quest", "time_limit_submission_instance_id");
            r["side-mission/claim-time-limit-quest"] = ClaimQuest;
            r["user/get-achievement-reward"] = ClaimAchievement;
        }

        /// <summary>Any answer (Program.Run) whose user_update carries something a mission or an achievement counts carries the
        /// missions' progress as it is now too, as a crew answer does.</summary>
        public static void Carry(Player p, JsonObject update)
        {
            if (!Counted.Any(update.ContainsKey)) return;
            Refresh(p);
            foreach (string k in Missions)
                if (p.User[k] != null) update[k] = p.User[k].DeepClone();
        }

        /// <summary>The wallet, staff, clothes and missions as they are now (progress refreshed), plus these keys.</summary>
        static JsonObject Answer(Player p, params string[] keys)
        {
            Refresh(p);
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, Wallet.Concat(keys).ToArray()) };
        }

        static JsonObject Staff(Player p, int instanceId)
        {
            JsonObject inst = Store.FindIn(Store.UserArr(p, "staff_instance_arr"), "id", instanceId);
            if (inst == null) throw new ApiError(ApiError.NotFound, "no staff instance " + instanceId);
            return inst;
        }

        static bool IsActive(Player p, int instanceId)
        {
            return Store.UserArr(p, "staff_active_arr").Any(s => s["staff_instance_id"] != null && Store.I(s["staff_instance_id"]) == instanceId);
        }

        // ---------- staff ----------
        /// <summary>A visiting candidate (staff_id) joins the staff, free, while the list has room (crew_max_staff) and the staff is in its time window.</summary>
        static JsonNode HireStaff(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject staff = Store.Find("staff_arr", ctx.Int("staff_id"));
            if (staff == null) throw new ApiError(ApiError.NotFound, "no staff " + ctx.Str("staff_id"));
            long start = (long)Store.D(staff["customer_start_at"]), end = (long)Store.D(staff["customer_end_at"]);
            if ((start != -1 && Store.Now < start) || (end != -1 && Store.Now > end)) throw new ApiError(ApiError.BadParam, "this staff does not visit now");
            if (Store.UserArr(p, "staff_instance_arr").Count >= Store.I(Store.Data["crew_max_staff"])) throw new ApiError(ApiError.Conflict, "the staff list is full");
            Store.AddStaff(p, Store.I(staff["id"]));
            Count(p, staff);
            return Answer(p);
        }

        /// <summary>The candidate leaves; the player's count of turned-down visitors grows.</summary>
        static JsonNode RejectStaff(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            if (Store.Find("staff_arr", ctx.Int("staff_id")) == null) throw new ApiError(ApiError.NotFound, "no staff " + ctx.Str("staff_id"));
            p.Extra["rejected_staff"] = Store.I(p.Extra["rejected_staff"]) + 1;
            JsonObject answer = Answer(p);
            answer["rejected_staff"] = Store.I(p.Extra["rejected_staff"]);
            return answer;
        }

        /// <summary>With staff_instance_id: that staff works in the free slot slot_id, and its unlocked drop skills start their clock.
        /// Without it: the staff in slot_id goes off duty, unless it is the last one working.</summary>
        static JsonNode SetActive(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonArray slots = Store.UserArr(p, "staff_active_arr");
            JsonObject slot = Store.FindIn(slots, "slot_id", ctx.Int("slot_id"));
            if (slot == null) throw new ApiError(ApiError.NotFound, "no slot " + ctx.Str("slot_id"));
            if (ctx.Has("staff_instance_id"))
            {
                JsonObject inst = Staff(p, ctx.Int("staff_instance_id"));
                if (IsActive(p, Store.I(inst["id"]))) throw new ApiError(ApiError.Conflict, "this staff is already working");
                if (slot["staff_instance_id"] != null) throw new ApiError(ApiError.Conflict, "slot " + ctx.Str("slot_id") + " is taken");
                slot["staff_instance_id"] = Store.I(inst["id"]);
                JsonObject staff = Store.Find("staff_arr", Store.I(inst["staff_id"])) ?? new JsonObject();
                int every = Store.Data["staff_drop_seconds"] == null ? 21600 : Store.I(Store.Data["staff_drop_seconds"]);
                for (int i = 1; i <= 6; i++)
                    if ((Store.S(staff["skill" + i + "_type"]) ?? "").StartsWith("drop-") && Store.I(inst["unlock_skill" + i]) == 1)
                    {
                        if (!(inst["data"] is JsonObject)) inst["data"] = new JsonObject();
                        if (inst["data"][i.ToString()] == null) inst["data"][i.ToString()] = new JsonObject { ["ft"] = Store.Now + every };
                    }
            }
            else
            {
                if (slot["staff_instance_id"] == null) throw new ApiError(ApiError.Conflict, "slot " + ctx.Str("slot_id") + " is empty");
                if (slots.Count(s => s["staff_instance_id"] != null) <= 1) throw new ApiError(ApiError.Conflict, "one staff must stay on duty");
                slot.Remove("staff_instance_id");
            }
            return Answer(p, "staff_active_arr");
        }

        /// <summary>An off-duty staff leaves for its selling_price_coin.</summary>
        static JsonNode Sell(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject inst = Staff(p, ctx.Int("staff_instance_id"));
            if (IsActive(p, Store.I(inst["id"]))) throw new ApiError(ApiError.Conflict, "a working staff can not be sold");
            Store.UserArr(p, "staff_instance_arr").Remove(inst);
            Store.AddCoins(p, "coin", Store.I((Store.Find("staff_arr", Store.I(inst["staff_id"])) ?? new JsonObject())["selling_price_coin"]));
            return Answer(p);
        }

        /// <summary>staff_ids ("12,15,20"): off-duty staff of one grade, as many as crew_combine asks for that grade, become one random
        /// staff of the next grade for its coins; the answer's result is the new staff.</summary>
        static JsonNode Combine(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            List<JsonObject> used = new List<JsonObject>();
            foreach (string s in ctx.Need("staff_ids").Split(','))
            {
                int id;
                if (!int.TryParse(s.Trim(), out id)) throw new ApiError(ApiError.BadParam, "bad id " + s);
                JsonObject inst = Staff(p, id);
                if (used.Contains(inst)) throw new ApiError(ApiError.BadParam, "staff " + id + " named twice");
                if (IsActive(p, id)) throw new ApiError(ApiError.Conflict, "staff " + id + " is working");
                used.Add(inst);
            }
            List<string> grades = used.Select(i => Store.S((Store.Find("staff_arr", Store.I(i["staff_id"])) ?? new JsonObject())["grade"])).Distinct().ToList();
            if (grades.Count != 1) throw new ApiError(ApiError.BadParam, "the staff must share one grade");
            JsonNode rule = Store.Data["crew_combine"][grades[0]];
            if (rule == null) throw new ApiError(ApiError.BadParam, "grade " + grades[0] + " can not be combined");
            if (used.Count != Store.I(rule["count"])) throw new ApiError(ApiError.BadParam, "grade " + grades[0] + " needs " + Store.I(rule["count"]) + " staff");
            string next = Grades[Array.IndexOf(Grades, grades[0]) + 1];
            List<JsonNode> pool = Store.DataArr("staff_arr").Where(n => Store.S(n["grade"]) == next).ToList();
            if (pool.Count == 0) throw new ApiError(ApiError.NotFound, "no staff of grade " + next);
            Store.SpendCoins(p, "coin", Store.I(rule["coin"]));
            foreach (JsonObject inst in used) Store.UserArr(p, "staff_instance_arr").Remove(inst);
            JsonObject made = Store.AddStaff(p, Store.I(pool[Rng.Next(pool.Count)]["id"]));
            JsonObject answer = Answer(p);
            answer["result"] = made.DeepClone();
            return answer;
        }

        /// <summary>The staff wears cloth_id: its own outfit (the staff's id) or a cloth the player unlocked.</summary>
        static JsonNode SetCloth(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject inst = Staff(p, ctx.Int("staff_instance_id"));
            int cloth = ctx.Int("cloth_id");
            if (cloth != Store.I(inst["staff_id"]) && !Store.UserArr(p, "unlock_cloth_arr").Any(n => Store.I(n) == cloth))
                throw new ApiError(ApiError.NotFound, "cloth " + cloth + " is not unlocked");
            inst["cloth_id"] = cloth;
            return Answer(p);
        }

        // ---------- missions ----------
        /// <summary>A new staff counts for the open sub-missions of kind 6 (that staff) and 7 (one of its features).</summary>
        static void Count(Player p, JsonObject staff)
        {
            JsonObject quest = p.User["time_limit_quest"] as JsonObject;
            IEnumerable<JsonNode> subs = Store.UserArr(p, "main_mission_arr").SelectMany(m => (m["sub_mission_arr"] as JsonArray ?? new JsonArray()).ToList())
                .Concat(Store.UserArr(p, "side_mission_arr"))
                .Concat(quest != null && Store.S(quest["status"]) == "start" ? (quest["sub_mission_arr"] as JsonArray ?? new JsonArray()).ToList() : new List<JsonNode>());
            foreach (JsonNode s in subs.ToList())
            {
                string req = Store.S(s["requirement"]) ?? "";
                int kind = Store.I(s["mission_type"]);
                if (req.Length == 0 || Store.I(s["is_claim"]) == 1 || Store.I(s["progress"]) >= Store.I(s["requirement_amount"])) continue;
                if (kind == 6 ? req == Store.S(staff["id"]) : kind == 7 && (staff["staff_feature"] as JsonObject ?? new JsonObject()).Any(f => (Store.S(f.Value) ?? "").Contains(req)))
                    s["progress"] = Store.I(s["progress"]) + 1;
            }
        }


        /// <summary>Progress of the sub-missions whose goal is something the player holds (kinds 2, 10, 13, 14), the time-limited
        /// quest's clock, and the achievements' progress (crew_achievement_stats). Counted kinds (6, 7, ...) are raised where they happen.</summary>
        public static void Refresh(Player p)
        {
            foreach (JsonNode m in Store.UserArr(p, "main_mission_arr"))
                foreach (JsonNode s in m["sub_mission_arr"] as JsonArray ?? new JsonArray()) Progress(p, s);
            foreach (JsonNode s in Store.UserArr(p, "side_mission_arr")) Progress(p, s);
            JsonObject quest = p.User["time_limit_quest"] as JsonObject;
            if (quest != null && Store.S(quest["status"]) == "start")
            {
                if (Store.Now >= Store.D(quest["end_at"])) { quest["status"] = "cd"; quest["end_at"] = Store.Now + Store.I(quest["cooldown"]); }
                else foreach (JsonNode s in quest["sub_mission_arr"] as JsonArray ?? new JsonArray()) Progress(p, s);
            }
            foreach (JsonNode a in Store.UserArr(p, "achievement_arr"))
                if (Store.I(a["is_complete"]) == 0) a["progress"] = Math.Min(Store.I(a["amount"]), Stat(p, Store.S(Store.Data["crew_achievement_stats"][Store.S(a["type"])])));
        }

        static void Progress(Player p, JsonNode s)
        {
            int amount = Store.I(s["requirement_amount"]), have = Held(p, Store.I(s["mission_type"]), Store.S(s["requirement"]) ?? "");
            if (Store.I(s["is_claim"]) == 0 && Store.I(s["progress"]) < amount && have >= 0) s["progress"] = Math.Min(amount, have);
        }

        /// <summary>How much of a held goal the player has: 2 the item (requirement), 10 the goods in the fridge or the inventory,
        /// 13 the room's expansions, 14 the placed furniture of that type; -1 for the counted kinds.</summary>
        static int Held(Player p, int kind, string req)
        {
            switch (kind)
            {
                case 2: int id; return int.TryParse(req, out id) ? Store.ItemAmount(p, id) : 0;
                case 10:
                    return Store.UserArr(p, "item_instance_arr").Where(n => Store.S((Store.Find("item_arr", Store.I(n["id"])) ?? new JsonObject())["storage_type"]) == (req == "fridge" ? "fridge" : "inventory"))
                        .Sum(n => Store.I(n["amount"]));
                case 13: return Store.I(p.User["room_data"]["size_x"]) + Store.I(p.User["room_data"]["size_y"]) - 2 * Store.I(Store.Data["room"]["start_size"]);
                case 14:
                    if (req == "facility") return Store.UserArr(p, "facility_instance_arr").Count(f => Store.I(f["in_inventory"]) == 0);
                    return Store.UserArr(p, "decoration_instance_arr").Count(d => Store.I(d["in_inventory"]) == 0 && Store.S((Store.Find("decoration_arr", Store.I(d["decoration_id"])) ?? new JsonObject())["type"]) == req);
                default: return -1;
            }
        }

        static int Stat(Player p, string stat)
        {
            switch (stat)
            {
                case "decorations": return Store.UserArr(p, "decoration_instance_arr").Count(d => Store.I(d["in_inventory"]) == 0);
                case "friends": return Store.UserArr(p, "friend_arr").Count;
                case "coin": case "level": case "real_coin": case "friend_point": return Store.I(p.User[stat]);
                default: return 0;
            }
        }

        /// <summary>kind "main" (a main mission's sub-mission), "side" (a side mission) or "quest" (the time-limited quest's); with its parent.</summary>
        static JsonObject FindSub(Player p, string kind, int id, out JsonObject parent)
        {
            IEnumerable<JsonNode> parents = kind == "main" ? Store.UserArr(p, "main_mission_arr").ToList()
                : kind == "quest" && p.User["time_limit_quest"] != null ? new List<JsonNode> { p.User["time_limit_quest"] } : new List<JsonNode>();
            foreach (JsonNode m in parents)
            {
                JsonObject s = Store.FindIn(m["sub_mission_arr"] as JsonArray, "id", id);
                if (s != null) { parent = (JsonObject)m; return s; }
            }
            parent = null;
            JsonObject side = kind == "side" ? Store.FindIn(Store.UserArr(p, "side_mission_arr"), "id", id) : null;
            if (side == null) throw new ApiError(ApiError.NotFound, "no " + kind + " sub-mission " + id);
            return side;
        }

        static void CheckOpen(Player p, string kind, JsonObject parent)
        {
            if (kind == "main" && Store.I(p.User["level"]) < Store.I(parent["unlock_lv"])) throw new ApiError(ApiError.BadParam, "mission unlocks at level " + Store.I(parent["unlock_lv"]));
            if (kind == "quest" && Store.S(parent["status"]) != "start") throw new ApiError(ApiError.Conflict, "the quest has not started");
        }

        /// <summary>A finished sub-mission pays its reward_coin, reward_real_coin and reward_exp; a side mission then leaves the list.</summary>
        static JsonNode ClaimSub(Ctx ctx, string kind, string param)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonObject parent;
            JsonObject sub = FindSub(p, kind, ctx.Int(param), out parent);
            CheckOpen(p, kind, parent);
            if (Store.I(sub["is_claim"]) == 1) throw new ApiError(ApiError.Conflict, "already claimed");
            if (Store.I(sub["progress"]) < Store.I(sub["requirement_amount"])) throw new ApiError(ApiError.NotEnough, "not finished: " + Store.I(sub["progress"]) + "/" + Store.I(sub["requirement_amount"]));
            sub["is_claim"] = 1;
            Store.AddCoins(p, "coin", Store.I(sub["reward_coin"]));
            Store.AddCoins(p, "real_coin", Store.I(sub["reward_real_coin"]));
            Store.AddExp(ctx, p, Store.I(sub["reward_exp"]));
            if (kind == "side") Store.UserArr(p, "side_mission_arr").Remove(sub);
            return Answer(p);
        }

        /// <summary>An unfinished sub-mission of a kind that may be skipped is finished for its cost in real coins (as SubMissionData.SkipCost counts it).</summary>
        static JsonNode Skip(Ctx ctx, string kind, string param)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonObject parent;
            JsonObject sub = FindSub(p, kind, ctx.Int(param), out parent);
            CheckOpen(p, kind, parent);
            int type = Store.I(sub["mission_type"]), amount = Store.I(sub["requirement_amount"]);
            if (Store.I(sub["is_claim"]) == 1 || Store.I(sub["progress"]) >= amount) throw new ApiError(ApiError.Conflict, "already finished");
            if (Array.IndexOf(new[] { 2, 3, 6, 7, 8, 9, 14, 17, 18, 21 }, type) < 0) throw new ApiError(ApiError.BadParam, "kind " + type + " can not be skipped");
            int cost;
            switch (type)
            {
                case 2: cost = (amount + 99) / 100; break;
                case 3:
                    int rid;
                    JsonObject recipe = int.TryParse(Store.S(sub["requirement"]), out rid) ? Store.Find("recipe_arr", rid) : null;
                    cost = recipe == null ? amount : (Store.I(recipe["duration"]) + 299) / 300 * amount;
                    break;
                case 8: case 9: cost = (amount + 9) / 10; break;
                case 21: cost = 5; break;
                default: cost = amount; break;
            }
            Store.SpendCoins(p, "real_coin", cost);
            sub["progress"] = amount;
            return Answer(p);
        }

        /// <summary>A main mission whose sub-missions are all claimed pays its reward_arr ({"i","t","a"}) and leaves the list.</summary>
        static JsonNode ClaimMain(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonObject m = Store.FindIn(Store.UserArr(p, "main_mission_arr"), "id", ctx.Int("main_mission_instance_id"));
            if (m == null) throw new ApiError(ApiError.NotFound, "no main mission " + ctx.Str("main_mission_instance_id"));
            CheckOpen(p, "main", m);
            if ((m["sub_mission_arr"] as JsonArray ?? new JsonArray()).Any(s => Store.I(s["is_claim"]) != 1)) throw new ApiError(ApiError.Conflict, "claim every sub-mission first");
            foreach (JsonNode reward in m["reward_arr"] as JsonArray ?? new JsonArray()) Store.GiveReward(ctx, p, Store.I(reward["t"]), Store.I(reward["i"]), Store.I(reward["a"]));
            Store.UserArr(p, "main_mission_arr").Remove(m);
            return Answer(p);
        }

        static JsonObject Quest(Player p, Ctx ctx)
        {
            JsonObject q = p.User["time_limit_quest"] as JsonObject;
            if (q == null || Store.I(q["id"]) != ctx.Int("time_limit_quest_instance_id")) throw new ApiError(ApiError.NotFound, "no quest " + ctx.Str("time_limit_quest_instance_id"));
            return q;
        }

        /// <summary>The NPC's quest starts once its cooldown is over: it runs for its duration, its sub-missions from zero.</summary>
        static JsonNode StartQuest(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonObject q = Quest(p, ctx);
            if (Store.S(q["status"]) != "cd" || Store.Now < Store.D(q["end_at"])) throw new ApiError(ApiError.Conflict, "the quest is not due yet");
            q["status"] = "start";
            q["end_at"] = Store.Now + Store.I(q["duration"]);
            foreach (JsonNode s in q["sub_mission_arr"] as JsonArray ?? new JsonArray()) { s["progress"] = 0; s["is_claim"] = 0; }
            return Answer(p);
        }

        /// <summary>A started quest whose sub-missions are all claimed pays its reward; the next quest of the list then waits its cooldown.</summary>
        static JsonNode ClaimQuest(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonObject q = Quest(p, ctx);
            CheckOpen(p, "quest", q);
            if ((q["sub_mission_arr"] as JsonArray ?? new JsonArray()).Any(s => Store.I(s["is_claim"]) != 1)) throw new ApiError(ApiError.Conflict, "claim every sub-mission first");
            Store.GiveReward(ctx, p, Store.S(q["reward_type"]), Store.I(q["reward_id"]), Store.I(q["reward_amount"]));
            JsonArray all = Store.DataArr("time_limit_quests");
            int at = all.ToList().FindIndex(n => Store.I(n["id"]) == Store.I(q["id"]));
            JsonObject next = (JsonObject)all[(at + 1) % all.Count].DeepClone();
            next["status"] = "cd";
            next["end_at"] = Store.Now + Store.I(next["cooldown"]);
            p.User["time_limit_quest"] = next;
            return Answer(p);
        }

        /// <summary>A reached achievement pays its reward_arr; the next level of its type (crew_achievement_levels) takes its place, or it stays complete.</summary>
        static JsonNode ClaimAchievement(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            Refresh(p);
            JsonArray list = Store.UserArr(p, "achievement_arr");
            JsonObject a = Store.FindIn(list, "id", ctx.Int("achievement_id"));
            if (a == null) throw new ApiError(ApiError.NotFound, "no achievement " + ctx.Str("achievement_id"));
            if (Store.I(a["is_complete"]) == 1) throw new ApiError(ApiError.Conflict, "already claimed");
            if (Store.I(a["progress"]) < Store.I(a["amount"])) throw new ApiError(ApiError.NotEnough, "not reached: " + Store.I(a["progress"]) + "/" + Store.I(a["amount"]));
            foreach (JsonNode reward in a["reward_arr"] as JsonArray ?? new JsonArray()) Store.GiveReward(ctx, p, Store.I(reward["t"]), Store.I(reward["i"]), Store.I(reward["a"]));
            JsonNode next = Store.DataArr("crew_achievement_levels").FirstOrDefault(n => Store.I(n["type"]) == Store.I(a["type"]) && Store.I(n["level"]) == Store.I(a["level"]) + 1);
            if (next == null) a["is_complete"] = 1;
            else list[list.IndexOf(a)] = next.DeepClone();
            return Answer(p);
        }
    }
}
