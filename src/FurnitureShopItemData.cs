/*
 * Holds a furniture shop entry's name, description, price with currency type and unlock level;
 * SetIcon assigns its sprite directly.
 */
using UnityEngine;
using System;
using SimpleJSON;

[Serializable]
public class FurnitureShopItemData : IconData {
    public string name;
    public string desc;
    public CurrencyData.Type priceType;
    public int price;
    public int unlockLv;

    public FurnitureShopItemData() { }

    public void SetIcon(Sprite sprite) {
        _spriteIcon = sprite;
    }
}
