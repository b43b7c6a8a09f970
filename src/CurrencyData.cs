/*
 * Converts between the currency keys used in data ("coin", "real_coin", …), the numeric ids and
 * enum values, and the localized display names and sprites. Each lookup is a separate switch over
 * the same seven currencies. Any unmatched input logs an error and falls back to coin rather than
 * throwing, so callers always get a usable value. GetSpriteByType chains GetStringByType into an
 * asset lookup, so a currency's asset must be named by its key string.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SolneNo.Localization;

public class CurrencyData
{
    /// <summary>
    /// Maps each key string to its enum value as an int. It has no "exp" entry, unlike
    /// GetTypeByString.
    /// </summary>
    private static Dictionary<string, int> _dicCurrencyQuery = new Dictionary<string, int>()
    {
        { "coin", (int)Type.kCoin },
		{ "real_coin", (int)Type.kRealCoin },
		{ "friend_point", (int)Type.kFriendPoint },
		{ "coupon_1", (int)Type.kCoupon1 },
		{ "coupon_2", (int)Type.kCoupon2 },
		{ "coupon_3", (int)Type.kCoupon3 },
    };

	/// <summary>
	/// The explicit values 1–7 are the ids that GetTypeById accepts, so they must stay in step with
	/// that switch.
	/// </summary>
	public enum Type
	{
        kCoin = 1,
        kRealCoin = 2,
        kFriendPoint = 3,
        kCoupon1 = 4,
        kCoupon2 = 5,
        kCoupon3 = 6,
        kExp = 7,
    }

    /// <summary>
    /// The input is lowercased first, so "Coin" and "COIN" both give kCoin. Any unknown key logs an
    /// error and returns kCoin. A null string throws at ToLower.
    /// </summary>
    public static Type GetTypeByString(string s)
    {
        switch (s.ToLower())
        {
            case "coin":
                return CurrencyData.Type.kCoin;
            case "real_coin":
                return CurrencyData.Type.kRealCoin;
            case "friend_point":
                return CurrencyData.Type.kFriendPoint;
			case "coupon_1":
				return CurrencyData.Type.kCoupon1;
			case "coupon_2":
				return CurrencyData.Type.kCoupon2;
			case "coupon_3":
				return CurrencyData.Type.kCoupon3;
			case "exp":
				return CurrencyData.Type.kExp;
        }
        Debug.LogError("Error Occur!!!");
        return Type.kCoin;
    }

    /// <summary>
    /// Returns the localized label for the currency. An enum value outside the seven cases, such as
    /// a cast from 0, logs an error and returns the coin label.
    /// </summary>
    public static string GetNameByType(Type type)
    {
        switch (type)
        {
            case CurrencyData.Type.kCoin:
                return Localization.Get("lblCoin");
            case CurrencyData.Type.kRealCoin:
                return Localization.Get("lblRealCoin");
            case CurrencyData.Type.kFriendPoint:
                return Localization.Get("lblFriendPoint");
			case CurrencyData.Type.kCoupon1:
				return Localization.Get("lblCoupon1");
			case CurrencyData.Type.kCoupon2:
				return Localization.Get("lblCoupon2");
			case CurrencyData.Type.kCoupon3:
				return Localization.Get("lblCoupon3");
			case CurrencyData.Type.kExp:
				return Localization.Get("lblExp");
        }
        Debug.LogError("Error Occur!!!");
        return Localization.Get("lblCoin");
    }

    /// <summary>
    /// Coin, real coin, friend point and exp read keys with an "_en" suffix. The three coupon types
    /// read the same keys as GetNameByType.
    /// </summary>
    public static string GetEnglishNameByType(Type type)
    {
        switch (type)
        {
            case CurrencyData.Type.kCoin:
                return Localization.Get("lblCoin_en");
            case CurrencyData.Type.kRealCoin:
                return Localization.Get("lblRealCoin_en");
            case CurrencyData.Type.kFriendPoint:
                return Localization.Get("lblFriendPoint_en");
			case CurrencyData.Type.kCoupon1:
				return Localization.Get("lblCoupon1");
			case CurrencyData.Type.kCoupon2:
				return Localization.Get("lblCoupon2");
			case CurrencyData.Type.kCoupon3:
				return Localization.Get("lblCoupon3");
			case CurrencyData.Type.kExp:
				return Localization.Get("lblExp_en");
        }
        Debug.LogError("Error Occur!!!");
		return Localization.Get("lblCoin");
    }

    /// <summary>
    /// Inverse of GetTypeByString for the seven currencies. Its result also serves as the asset
    /// name in GetSpriteByType.
    /// </summary>
    public static string GetStringByType(Type type)
    {
        switch (type)
        {
            case CurrencyData.Type.kCoin:
                return "coin";
            case CurrencyData.Type.kRealCoin:
                return "real_coin";
            case CurrencyData.Type.kFriendPoint:
                return "friend_point";
			case CurrencyData.Type.kCoupon1:
				return "coupon_1";
			case CurrencyData.Type.kCoupon2:
				return "coupon_2";
			case CurrencyData.Type.kCoupon3:
				return "coupon_3";
			case CurrencyData.Type.kExp:
				return "exp";
        }
        Debug.LogError("Error Occur!!!");
        return "coin";
    }

    /// <summary>
    /// Matches the int against the enum values, so 5 gives kCoupon2. Ids such as 0 or 8 log an
    /// error and give kCoin.
    /// </summary>
    public static Type GetTypeById(int id)
    {
        switch (id)
        {
            case (int)CurrencyData.Type.kCoin:
                return CurrencyData.Type.kCoin;
            case (int)CurrencyData.Type.kRealCoin:
                return CurrencyData.Type.kRealCoin;
            case (int)CurrencyData.Type.kFriendPoint:
                return CurrencyData.Type.kFriendPoint;
			case (int)CurrencyData.Type.kCoupon1:
				return CurrencyData.Type.kCoupon1;
			case (int)CurrencyData.Type.kCoupon2:
				return CurrencyData.Type.kCoupon2;
			case (int)CurrencyData.Type.kCoupon3:
				return CurrencyData.Type.kCoupon3;
			case (int)CurrencyData.Type.kExp:
				return CurrencyData.Type.kExp;
        }
        Debug.LogError("Error Occur!!!");
        return Type.kCoin;
    }

    /// <summary>
    /// The asset name is the key string, so kRealCoin looks up "real_coin". The as-cast yields null
    /// if the found object is not a Sprite.
    /// </summary>
    public static Sprite GetSpriteByType(Type type)
    {
        return (Singleton<AssetManager>.Instance.GetObjectByName(GetStringByType(type)) as Sprite);
    }
}
