// Stand-in of the game's HTTP server: store endpoints (purchase receipts, MyCard trade numbers, rewarded ads).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class StoreApi
    {
        static readonly string[] Wallet = { "coin", "real_coin", "friend_point", "coupon_1", "coupon_2", "coupon_3", "level", "exp", "exp_to_next_level",
            "item_instance_arr", "staff_instance_arr", "unlock_cloth_arr", "decoration_instance_arr", "facility_instance_arr" };
        static readonly string[] ContentTypes = { "currency", "item", "staff", "cloth", "deco", "fac" };
        /// <summary>Every store transaction already paid out, of any player: a receipt counts once.</summary>
        static readonly HashSet<string> UsedTransactions = new HashSet<string>();
        /// <summary>Codes below zero reach the caller's own handling (UnityPurchasingManager, MainScene) instead of holding the request queue.</summary>
        const int BadReceipt = -1, UsedReceipt = -2, NotOnSale = -3, NoMoreAds = -1;

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            // The catalogue of store.json is the one the login sends (GameDataManager.listPaymentItem).
            if (Store.Data["login_data"] is JsonObject login && Store.Data["payment_arr"] != null) login["payment_arr"] = Store.Data["payment_arr"].DeepClone();
            // The ads of a new day are counted again from the first login of that day.
            foreach (string route in new[] { "user/login", "user/relogin" })
            {
                Func<Ctx, JsonNode> inner;
                if (!r.TryGetValue(route, out inner)) continue;
                r[route] = ctx => { Player q = Store.FindPlayer(ctx.Int("user_id", -1)); if (q != null) AdsDay(q); return inner(ctx); };
            }
            r["payment/verify-receipt"] = VerifyReceipt;
            r["my-card/get-trade-seq"] = MyCardTradeSeq;
            r["user/update-unity-ads"] = UnityAds;
        }

        /// <summary>A paid store purchase: the receipt must be the store's, for this transaction and product, on sale now and
        /// not paid out before; then the product's contents are given.</summary>
        static JsonNode VerifyReceipt(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            string productId = ctx.Need("product_id"), transactionId = ctx.Need("transaction_id");
            JsonObject product = Store.DataArr("payment_arr").OfType<JsonObject>().FirstOrDefault(o => Store.S(o["product_id"]) == productId);
            if (product == null) throw new ApiError(ApiError.NotFound, "no product " + productId);
            JsonObject receipt = ctx.Json("receipt") as JsonObject, payload = null;
            try { payload = receipt == null ? null : JsonNode.Parse(Text(receipt["Payload"]) ?? "") as JsonObject; } catch (JsonException) { }
            if (receipt == null || payload == null || Text(receipt["Store"]) != "StandIn" || Text(receipt["TransactionID"]) != transactionId
                || Text(payload["productId"]) != productId)
                throw new ApiError(BadReceipt, "receipt does not match the purchase");
            long start = product["start_at"] == null ? -1 : (long)Store.D(product["start_at"]), end = product["end_at"] == null ? -1 : (long)Store.D(product["end_at"]);
            if ((start != -1 && start > Store.Now) || (end != -1 && end < Store.Now)) throw new ApiError(NotOnSale, "product not on sale");
            if (UsedTransactions.Contains(transactionId)) throw new ApiError(UsedReceipt, "receipt already used");
            JsonArray contents = product["item"] as JsonArray ?? new JsonArray();
            if (contents.Any(c => Array.IndexOf(ContentTypes, Store.S(c["type"])) < 0)) throw new ApiError(ApiError.Server, "bad product " + productId);
            UsedTransactions.Add(transactionId);
            foreach (JsonNode c in contents) Store.GiveReward(ctx, p, Store.S(c["type"]), Store.I(c["item_id"]), Store.I(c["amount"]));
            if (!(p.Extra["payments"] is JsonArray)) p.Extra["payments"] = new JsonArray();
            ((JsonArray)p.Extra["payments"]).Add(new JsonObject { ["product_id"] = productId, ["transaction_id"] = transactionId, ["time"] = Store.Now });
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, Wallet) };
        }

        /// <summary>A MyCard order: product_name (RealCoin or Coin) and amount (the price paid) are checked against the MyCard
        /// list; the answer is the new trade's AuthCode for the payment SDK, kept until it is paid.</summary>
        static JsonNode MyCardTradeSeq(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            string name = ctx.Need("product_name"), amount = ctx.Need("amount");
            JsonObject choice = Store.DataArr("my_card_products").OfType<JsonObject>().FirstOrDefault(o => Store.S(o["product_type"]) == name && Store.S(o["name"]) == amount);
            if (choice == null) throw new ApiError(ApiError.NotFound, "no MyCard product " + name + " for " + amount);
            int seq = Store.NewId();
            string auth = "MC" + p.Id + "T" + seq + "X" + Store.Now.ToString("x");
            if (!(p.Extra["my_card_trades"] is JsonArray)) p.Extra["my_card_trades"] = new JsonArray();
            ((JsonArray)p.Extra["my_card_trades"]).Add(new JsonObject { ["trade_seq"] = seq, ["auth_code"] = auth, ["product_type"] = name,
                ["amount"] = Store.I(choice["amount"]), ["price"] = amount, ["payment_type"] = ctx.Str("payment_type", ""), ["status"] = "pending", ["time"] = Store.Now });
            return new JsonObject { ["TradeSeq"] = seq.ToString(), ["AuthCode"] = auth, ["SandBoxMode"] = "true" };
        }

        /// <summary>A rewarded ad watched to the end: the next reward of ads_reward (one per ad, as many ads a day as it has).</summary>
        static JsonNode UnityAds(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            AdsDay(p);
            JsonArray rewards = Store.Data["login_data"]["ads_reward"] as JsonArray ?? new JsonArray();
            int count = Store.I(p.User["today_ad_count"]);
            if (count >= rewards.Count) throw new ApiError(NoMoreAds, "no more ad rewards today");
            foreach (KeyValuePair<string, JsonNode> kv in rewards[count].AsObject()) Store.AddCoins(p, kv.Key, Store.I(kv.Value));
            p.User["today_ad_count"] = count + 1;
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, "coin", "real_coin", "friend_point", "coupon_1", "coupon_2", "coupon_3", "today_ad_count") };
        }

        static string Text(JsonNode n) { string s; return n is JsonValue v && v.TryGetValue(out s) ? s : null; }

        static void AdsDay(Player p)
        {
            long day = Store.Now / 86400;
            if (p.Extra["ads_day"] != null && (long)Store.D(p.Extra["ads_day"]) == day) return;
            p.Extra["ads_day"] = day;
            p.User["today_ad_count"] = 0;
        }
    }
}
