// Stand-in of the game's HTTP server: the account endpoints (server check, guest create, login, relogin, status, global data, push token, Facebook link and device transfer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class UserApi
    {
        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            r["user/aaa"] = Aaa;
            r["user/create"] = Create;
            r["user/login"] = Login;
            r["user/relogin"] = Relogin;
            r["user/update-status"] = UpdateStatus;
            r["user/list-global-data"] = ctx => Store.GlobalData();
            r["user/update-notification-token"] = UpdateNotificationToken;
            r["user/check-game-user-token"] = CheckGameUserToken;
            r["user/update-game-user-token"] = UpdateGameUserToken;
            r["user/transfer-device-facebook"] = TransferDeviceFacebook;
            r["debug/advance-clock"] = ctx => { Store.ClockOffset += ctx.Int("seconds"); return new JsonObject(); };
        }

        /// <summary>Server check before the landing screen; facebook 0 turns the Facebook button off.</summary>
        static JsonNode Aaa(Ctx ctx)
        {
            return new JsonObject { ["facebook"] = Program.Facebook ? 1 : 0 };
        }

        /// <summary>New guest account; the answer's user carries the pwd the client keeps for its token.</summary>
        static JsonNode Create(Ctx ctx)
        {
            string name = (ctx.Str("user_name") ?? "").Trim();
            if (name.Length == 0) throw new ApiError(ApiError.BadParam, "user_name is empty");
            if (name.Length > 32) name = name.Substring(0, 32);
            string language = ctx.Str("language");
            Player p = Store.NewPlayer(name, string.IsNullOrEmpty(language) ? "en" : language, ctx.Str("device_id"));
            JsonObject user = Store.UserJson(p);
            user["pwd"] = p.Pwd;
            return new JsonObject { ["user"] = user };
        }

        /// <summary>data is -1 when user_id names no account (the client then offers a new one).</summary>
        static JsonNode Login(Ctx ctx)
        {
            if (Store.FindPlayer(ctx.Int("user_id", -1)) == null) return JsonValue.Create(-1);
            Player p = Store.GetPlayer(ctx);
            p.DeviceId = ctx.Str("device_id", p.DeviceId);
            JsonObject data = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> kv in Store.Data["login_data"] as JsonObject ?? new JsonObject())
                data[kv.Key] = kv.Value.DeepClone();
            data["offline_income"] = OfflineIncome(p);
            data["versions"] = new JsonObject { ["global_data"] = Store.I(Store.Data["global_data_version"]) };
            data["user"] = Store.UserJson(p);
            return data;
        }

        static JsonNode Relogin(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            JsonObject income = OfflineIncome(p);
            return new JsonObject { ["offline_income"] = income, ["user"] = Store.UserJson(p) };
        }

        /// <summary>Sent when the shelves are sold out: the sales came with sold_item_arr, the answer is the player's coins and stock.</summary>
        static JsonNode UpdateStatus(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            p.User["last_income_time"] = Store.Now;
            return new JsonObject
            {
                ["user_update"] = Store.UserUpdate(p, "coin", "real_coin", "friend_point", "level", "exp", "exp_to_next_level", "item_instance_arr", "last_income_time")
            };
        }

        /// <summary>While nobody played, customers kept buying: one product every offline_sale_seconds (from offline_min_seconds
        /// away, at most offline_max_seconds), taken in turn from the products on the shelves.</summary>
        static JsonObject OfflineIncome(Player p)
        {
            long now = Store.Now, away = now - (long)Store.D(p.User["last_income_time"]);
            int income = 0;
            JsonObject sold = new JsonObject();
            if (away >= Store.I(Store.Data["offline_min_seconds"]))
            {
                long sales = Math.Min(away, Store.I(Store.Data["offline_max_seconds"])) / Math.Max(1, Store.I(Store.Data["offline_sale_seconds"]));
                while (sales > 0)
                {
                    List<int> products = Store.UserArr(p, "item_instance_arr")
                        .Select(n => Store.I(n["id"]))
                        .Where(id => Store.ItemAmount(p, id) > 0 && Store.S((Store.Find("item_arr", id) ?? new JsonObject())["type"]) == "product")
                        .OrderBy(id => id).ToList();
                    if (products.Count == 0) break;
                    foreach (int id in products)
                    {
                        if (sales == 0) break;
                        income += Store.SellItem(p, id, 1);
                        sold[id.ToString()] = Store.I(sold[id.ToString()]) + 1;
                        sales--;
                    }
                }
            }
            p.User["last_income_time"] = now;
            return new JsonObject { ["income"] = income, ["sold_item_array"] = sold };
        }

        static JsonNode UpdateNotificationToken(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            p.PushToken = ctx.Need("push_token");
            return new JsonObject();
        }

        /// <summary>result: the id of the account linked to this Facebook user id, or -1.</summary>
        static JsonNode CheckGameUserToken(Ctx ctx)
        {
            Player q = Store.FindPlayerByFb(ctx.Need("game_user_token"));
            return new JsonObject { ["result"] = q == null ? -1 : q.Id };
        }

        /// <summary>Links a Facebook user id to the calling account.</summary>
        static JsonNode UpdateGameUserToken(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            string fb = ctx.Need("game_user_token");
            Player other = Store.FindPlayerByFb(fb);
            if (other != null && other != p) throw new ApiError(ApiError.Conflict, "facebook account already linked to user " + other.Id);
            p.User["fb_id"] = fb;
            p.FbAccessToken = ctx.Str("game_user_access_token");
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, "fb_id") };
        }

        /// <summary>Moves the account linked to this Facebook id to the calling device: a new pwd, the old one answers 9 from now on.</summary>
        static JsonNode TransferDeviceFacebook(Ctx ctx)
        {
            Player q = Store.FindPlayerByFb(ctx.Need("game_user_token"));
            if (q == null) throw new ApiError(ApiError.NotFound, "no account linked to this facebook id");
            q.FbAccessToken = ctx.Need("game_user_access_token");
            q.OldPwds.Add(q.Pwd);
            q.Pwd = Store.NewPassword();
            q.DeviceId = ctx.Str("device_id", q.DeviceId);
            JsonObject user = Store.UserJson(q);
            user["pwd"] = q.Pwd;
            return new JsonObject { ["user"] = user };
        }
    }
}
