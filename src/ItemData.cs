/*
 * Defines an item's name, price, star rating, kind and storage, parsed from JSON. The item's kind
 * also sets its icon folder, its file-name prefix, and whether a facility or a supplier produces
 * it.
 */
using System;
using Dorretra.Util;
using SimpleJSON;

[Serializable]
public class ItemData : IconData {
    public string name;
    public int price;

    public ItemType type;

    public int star;

    public StorageType storageType;

    public ItemData(SimpleJSON.JSONNode jsonNode) : base(jsonNode) {
        name = (string)jsonNode ["name"];
        price = jsonNode ["price"].AsInt;
        // The string parsers fall back to defaults, so unknown type or storage text still gives a
        // usable value.
        type = GetItemTypeFromString((string)jsonNode ["type"]);
        star = jsonNode ["star"].AsInt;
        storageType = GetStorageTypeFromString((string)jsonNode ["storage_type"]);
    }

    public enum ItemType{
        kNone = 0,
        kResource = 1,
        kMaterial = 2,
        kProduct = 3
    }

    public enum StorageType {
        kNone = 0,
        kInventory = 1,
        kFridge = 2,
        kResources = 3
    }

    public enum ProduceByType {
        kUnknow,
        kFacility,
        kSupplier
    }

    /// <summary>
    /// A product with id 12 gets "Product_12".
    /// </summary>
    public override string fileName {
        get {
            return prefix + id.ToString ();
        }
    }

    public override string prefix {
        get {
            return GetPrefix ();
        }
    }

    /// <summary>
    /// For a product this gives "Texture/Icon/Product/", with the file name added separately.
    /// </summary>
    public override string iconPath {
        get {
            return "Texture/Icon/" + GetTypePath ();
        }
    }

    /// <summary>
    /// Unknown or null strings give kResource, so parsing never produces kNone.
    /// </summary>
    public static ItemType GetItemTypeFromString(string _type) {
        switch (_type) {
        case "resource":
            return ItemType.kResource;
        case "material":
            return ItemType.kMaterial;
        case "product":
            return ItemType.kProduct;
        default:
            return ItemType.kResource;
        }
    }

    /// <summary>
    /// "resource" maps to kResources, and unknown strings map to kInventory.
    /// </summary>
    public static StorageType GetStorageTypeFromString(string _type) {
        switch (_type) {
        case "fridge":
            return StorageType.kFridge;
        case "inventory":
            return StorageType.kInventory;
        case "resource":
            return StorageType.kResources;
        default:
            return StorageType.kInventory;
        }
    }

    private string GetTypePath() {
        switch (type) {
        case ItemType.kResource:
            return "Resource/";
        case ItemType.kProduct:
            return "Product/";
        case ItemType.kMaterial:
            return "Material/";
        default:
            return "Resource/";
        }
    }

    private string GetPrefix() {
        switch (type) {
        case ItemType.kResource:
            return "Resource_";
        case ItemType.kProduct:
            return "Product_";
        case ItemType.kMaterial:
            return "Material_";
        default:
            return "Resource_";
        }
    }

    /// <summary>
    /// Products come from facilities and materials from suppliers. Resources and kNone give
    /// kUnknow.
    /// </summary>
    public ProduceByType GetProduceByType() {
        switch (type) {
        case ItemType.kProduct:
            return ProduceByType.kFacility;
        case ItemType.kMaterial:
            return ProduceByType.kSupplier;
        default:
            return ProduceByType.kUnknow;
        }
    }
}
