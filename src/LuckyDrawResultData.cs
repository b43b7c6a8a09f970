/*
 * Turns one lucky-draw result from a JSON node into a typed record. The short keys t, i, a and g
 * give the reward kind, its id, the amount and a grade letter. The two private parsers match
 * without regard to case and fall back to a default instead of failing.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class LuckyDrawResultData : BaseData
{
	public enum Grad
	{
	    S,
	    A,
	    B,
	    C,
	    D,
	}

    public enum Type
    {
        Staff,
        Currency,
        Item,
        Cloth,
    }
    
	public LuckyDrawResultData.Type resultType;
	public int resultId;
	public int amount;
    public int clothCoin;
	public LuckyDrawResultData.Grad grad;

	public LuckyDrawResultData(JSONNode jsonNode) : base(jsonNode)
	{
        // Type text is lowercased before matching, so "Cloth" and "cloth" both give Cloth; any
        // other text logs an error and yields Staff.
        resultType = GetTypeByString(jsonNode["t"]);
        resultId = jsonNode["i"].AsInt;
        amount = jsonNode["a"].AsInt;
		grad = GetGrad(jsonNode["g"]);
    }

	private LuckyDrawResultData.Grad GetGrad(string s)
	{
		string s2 = s.ToLower();
		switch (s2)
		{
		case "s":
			return LuckyDrawResultData.Grad.S;
		case "a":
			return LuckyDrawResultData.Grad.A;
		case "b":
			return LuckyDrawResultData.Grad.B;
		case "c":
			return LuckyDrawResultData.Grad.C;
		case "d":
			return LuckyDrawResultData.Grad.D;
		// Unknown grade letters fall through to D, the same result as an explicit "d".
		default:
			return LuckyDrawResultData.Grad.D;
		}
	}

	private LuckyDrawResultData.Type GetTypeByString(string s)
	{
		string s2 = s.ToLower();
		switch (s2)
		{
		case "staff":
			return LuckyDrawResultData.Type.Staff;
		case "currency":
			return LuckyDrawResultData.Type.Currency;
		case "item":
			return LuckyDrawResultData.Type.Item;
		case "cloth":
			return LuckyDrawResultData.Type.Cloth;
		default:
			Debug.LogError("Error Occur!!!");
			return LuckyDrawResultData.Type.Staff;
		}
	}
}
