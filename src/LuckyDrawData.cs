/*
 * Describes one lucky draw: its name, price with currency type, banner link and featured staff and
 * item ids. It is built either from JSON or directly from values.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class LuckyDrawData: BaseData {
    public string name;
    public CurrencyData.Type priceType;
    public int price;
    public string bannerUrl;
    public List<int> featuredStaffIds;
    public List<int> featuredItemIds;

    public LuckyDrawData(JSONNode jsonNode) : base(jsonNode) {
        name = (string)jsonNode ["name"];
        priceType = CurrencyData.GetTypeByString((string)jsonNode ["price_type"]);
        price = jsonNode ["price"].AsInt;
        bannerUrl = (string)jsonNode ["banner_url"];
        featuredStaffIds = new List<int>();
        // A featured id array is read only when it is present and its string form has no double
        // quote character; otherwise the list stays empty. The same string variable is reused
        // below for the item ids.
        string featuredStaffIdsString = (string)jsonNode["featured_staff_ids"];
        if (jsonNode["featured_staff_ids"] != null && !featuredStaffIdsString.Contains("\"")) {
            foreach (JSONNode node in jsonNode ["featured_staff_ids"].AsArray) {
                featuredStaffIds.Add (node.AsInt);
            }
        }
        featuredItemIds = new List<int> ();
        featuredStaffIdsString = (string)jsonNode["featured_item_ids"];
        if (jsonNode["featured_item_ids"] != null && !featuredStaffIdsString.Contains("\"")) {
            foreach (JSONNode node in jsonNode ["featured_item_ids"].AsArray) {
                featuredItemIds.Add (node.AsInt);
            }
        }
    }

    /// <summary>
    /// The lists passed in are stored by reference, so later changes by the caller show up here.
    /// </summary>
    public LuckyDrawData(string _name, CurrencyData.Type _priceType, int _price, string _bannerUrl, List<int> _featuredStaffIds, List<int> _featuredItemIds) {
        name = _name;
        priceType = _priceType;
        price = _price;
        bannerUrl = _bannerUrl;
        featuredStaffIds = _featuredStaffIds;
        featuredItemIds = _featuredItemIds;
    }
}
