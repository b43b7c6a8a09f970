// Stand-in of the game's HTTP server: settings endpoints (name, language, rating reward).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class SettingsApi
    {
        /// <summary>Error code of a reward already claimed: below zero, so the client gets the answer and tells the player.</summary>
        public const int AlreadyClaimed = -3;

        public static void Register(Dictionary<string, Func<Ctx, JsonNode>> r)
        {
            r["user/edit-name"] = EditName;
            r["user/set-language"] = SetLanguage;
            r["user/claim-rating-reward"] = ClaimRatingReward;
        }

        /// <summary>A name of 1 to name_max_length characters once trimmed; an empty one is refused.</summary>
        static JsonNode EditName(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            string name = (ctx.Str("name") ?? "").Trim();
            if (name.Length == 0) throw new ApiError(ApiError.BadParam, "name is empty");
            int max = Store.I(Store.Data["name_max_length"]);
            if (max > 0 && name.Length > max) throw new ApiError(ApiError.BadParam, "name longer than " + max);
            p.User["name"] = name;
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, "name") };
        }

        /// <summary>Stores one of the language codes the game offers ("en", "zh-HK", "zh-CN").</summary>
        static JsonNode SetLanguage(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            string language = ctx.Need("language");
            if (!Store.DataArr("languages").Any(n => Store.S(n) == language)) throw new ApiError(ApiError.BadParam, "unknown language " + language);
            p.User["language"] = language;
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, "language") };
        }

        /// <summary>Once per account: the rating reward goes to the mailbox as a gift.</summary>
        static JsonNode ClaimRatingReward(Ctx ctx)
        {
            Player p = Store.GetPlayer(ctx);
            if (Store.I(p.Extra["rating_reward_claimed"]) == 1) throw new ApiError(AlreadyClaimed, "rating reward already claimed");
            JsonObject gift = (JsonObject)Store.Data["rating_reward"].DeepClone();
            gift["id"] = Store.NewId();
            Store.UserArr(p, "gift_arr").Add(gift);
            p.Extra["rating_reward_claimed"] = 1;
            return new JsonObject { ["user_update"] = Store.UserUpdate(p, "gift_arr") };
        }
    }
}
