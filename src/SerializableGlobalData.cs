/*
 * Holds the game's catalog data (recipes, clothes, facilities, decorations, items, staff, supplier
 * settings, recipe level multipliers and menu info) as one shared instance built from a single
 * JSON document and kept in a file under the persistent data path. UpdateItemData parses a fresh
 * instance, swaps it in and saves it. Instance loads from the file the first time it is read, and
 * again after Release clears it. Save, Release and the Instance getter all go through the same
 * static _instance and the same filePath. The class is marked Serializable so the whole object can
 * be handed to SaveLoadSerializableFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

[Serializable()]
public class SerializableGlobalData
{
    //共享變數
    public static string filePath = Path.Combine(Application.persistentDataPath, "Dessert.dorretra"); //儲存路徑

    //個人變數
    private int _version;				            //版本

    /// <summary>
    /// Captured when the object is built, so after a Load it reports the app version that produced
    /// the file, not the one now running.
    /// </summary>
    private string _appVersion;   // app version for compare with backend

    private Dictionary<int, RecipeData> _dictRecipe = new Dictionary<int, RecipeData>();
    private Dictionary<int, ClothData> _dictCloth = new Dictionary<int, ClothData>();
    private Dictionary<int, FacilityData> _dictFacility = new Dictionary<int, FacilityData>();
    private Dictionary<int, DecorationData> _dictDecoration = new Dictionary<int, DecorationData>();
    private Dictionary<int, ItemData> _dictItemData;
    private Dictionary<int, StaffData> _dictStaff = new Dictionary<int, StaffData>();

    private Dictionary<int, SupplierInfoData> _dictSupplierInfo = new Dictionary<int, SupplierInfoData>();
    private List<int> _listSupplierMaterialList = new List<int>();
    private Dictionary<int, int> _dicSupplierSlotUnlockPrice = new Dictionary<int, int>();

    private Dictionary<int, float> _dicRecipeLevelExpMultiply = new Dictionary<int, float>();
    private Dictionary<int, float> _dicRecipeLevelIncomeMultiply = new Dictionary<int, float>();

    private Dictionary<int, MenuInfoData> _dicMenuInfo = new Dictionary<int, MenuInfoData>();

    //*****************************
    // Store any other data you want to Save/copy 
    //here. All data here will be saved to disk.
    //*****************************

    /// <summary>
    /// 打包備份存檔
    /// </summary>
    public SerializableGlobalData(int version, JSONNode jsonNode)
    {
        // Each table is rebuilt from its own JSON key. Dictionary.Add throws on a duplicate key,
        // and int.Parse throws on a non-numeric object key. Either failure aborts the constructor
        // before UpdateItemData assigns the result.
        _version = version;
        _appVersion = Dorretra.Util.Util.GetAppVersion();

        //食譜
        _dictRecipe = new Dictionary<int, RecipeData>();
        // Entries are keyed by the id each data constructor reads from its node. For example, two
        // recipes with id 4 would make the second Add throw.
        foreach (JSONNode node in jsonNode["recipe_arr"].AsArray)
        {
            RecipeData menuData = new RecipeData(node);
            _dictRecipe.Add(menuData.id, menuData);
        }

        //服裝
        _dictCloth = new Dictionary<int, ClothData>();
        foreach (JSONNode node in jsonNode["cloth_arr"].AsArray)
        {
            ClothData drinkData = new ClothData(node);
            _dictCloth.Add(drinkData.id, drinkData);
        }

        //設施
        _dictFacility = new Dictionary<int, FacilityData>();
        foreach (JSONNode node in jsonNode["facility_arr"].AsArray)
        {
            FacilityData data = new FacilityData(node);
            _dictFacility.Add(data.id, data);
        }
        //裝潢
        _dictDecoration = new Dictionary<int, DecorationData>();
        foreach (JSONNode node in jsonNode["decoration_arr"].AsArray)
        {
            DecorationData data = new DecorationData(node);
            _dictDecoration.Add(data.id, data);
        }

        //Item
        _dictItemData = new Dictionary<int, ItemData>();
        foreach (JSONNode node in jsonNode["item_arr"].AsArray)
        {
            ItemData data = new ItemData(node);
            _dictItemData.Add(data.id, data);
        }

        //Staff
        _dictStaff = new Dictionary<int, StaffData>();
        foreach (JSONNode node in jsonNode["staff_arr"].AsArray)
        {
            StaffData menuData = new StaffData(node);
            _dictStaff.Add(menuData.id, menuData);
        }

        //供應商
        _dictSupplierInfo = new Dictionary<int, SupplierInfoData>();
        // supplier_info is a JSON object whose keys are ids. For example, key "3" becomes
        // dictionary key 3, and the same number is also passed into the SupplierInfoData
        // constructor.
        JSONClass supplierInfoClass = jsonNode["supplier_info"].AsObject;
        foreach (string key in supplierInfoClass.GetKeys())
        {
            SupplierInfoData supplierInfoData = new SupplierInfoData(supplierInfoClass[key], int.Parse(key));
            _dictSupplierInfo.Add(int.Parse(key), supplierInfoData);
        }

        //供應商原料列表
        _listSupplierMaterialList = new List<int>();
        // Array order is kept and repeated values are not removed.
        foreach (JSONNode node in jsonNode["supplier_list"].AsArray)
        {
            _listSupplierMaterialList.Add(node.AsInt);
        }

        //供應商Slot解鎖價格
        _dicSupplierSlotUnlockPrice = new Dictionary<int, int>();
        // Maps a slot key to a price. For example, "2": 500 becomes entry [2] = 500.
        JSONClass supplierSlotUnlockPriceClass = jsonNode["supplier_slot_unlock_price_list"].AsObject;
        foreach (string key in supplierSlotUnlockPriceClass.GetKeys())
        {
            _dicSupplierSlotUnlockPrice.Add(int.Parse(key), supplierSlotUnlockPriceClass[key].AsInt);
        }

        //Recipe等級增Exp倍率
        _dicRecipeLevelExpMultiply = new Dictionary<int, float>();
        // Keyed by recipe level. For example, "5": 1.2 becomes [5] = 1.2f. Levels missing from the
        // JSON have no entry.
        JSONClass recipeLevelExpMultiplyClass = jsonNode["recipe_level_exp_multiply"].AsObject;
        foreach (string key in recipeLevelExpMultiplyClass.GetKeys())
        {
            _dicRecipeLevelExpMultiply.Add(int.Parse(key), recipeLevelExpMultiplyClass[key].AsFloat);
        }

        //Recipe等級加Income倍率
        _dicRecipeLevelIncomeMultiply = new Dictionary<int, float>();
        JSONClass recipeLevelIncomeMultiplyClass = jsonNode["recipe_level_income_multiply"].AsObject;
        foreach (string key in recipeLevelIncomeMultiplyClass.GetKeys())
        {
            _dicRecipeLevelIncomeMultiply.Add(int.Parse(key), recipeLevelIncomeMultiplyClass[key].AsFloat);
        }

        //主選單商店
        _dicMenuInfo = new Dictionary<int, MenuInfoData>();
        // Same key-to-id pattern as supplier_info: the parsed key is both the dictionary key and a
        // constructor argument.
        JSONClass menuInfoClass = jsonNode["menu_info"].AsObject;
        foreach (string key in menuInfoClass.GetKeys())
        {
            MenuInfoData menuInfoData = new MenuInfoData(menuInfoClass[key], int.Parse(key));
            _dicMenuInfo.Add(int.Parse(key), menuInfoData);
        }
    }

    /// <summary>
    /// Lazy access. If Load leaves _instance null, the next read of Instance tries the file again.
    /// </summary>
    public static SerializableGlobalData Instance
    {
        get
        {
            if (_instance == null)
                Load();
            return _instance;
        }
    }

    /// <summary>
    /// Replaces _instance unconditionally with whatever the file yields, cast straight to this
    /// type.
    /// </summary>
    public static SerializableGlobalData Load()
    {
        //從File中取得
        _instance = (SerializableGlobalData)SaveLoadSerializableFile.Load(filePath);
        return _instance;
    }

    /// <summary>
    /// Reading Instance here may first load the file when nothing is in memory. The method returns
    /// false only when there is still no instance after that.
    /// </summary>
    public static bool Save()
    {
        if (Instance != null)
            return SaveLoadSerializableFile.Save(_instance, filePath);
        return false;
    }

    /// <summary>
    /// The Instance check can load the file only for it to be dropped at once. Afterwards the next
    /// Instance read reloads from disk.
    /// </summary>
    public static void Release()
    {
        if (Instance != null)
            _instance = null;
    }

    /// <summary>
    /// A null node is ignored and the current data stays. The constructor runs before the
    /// assignment, so a parse exception also leaves the previous instance in place. The Save result
    /// is not acted on.
    /// </summary>
    public static void UpdateItemData(int version, JSONNode jsonNode)
    {
        if (jsonNode == null)
            return;

        _instance = new SerializableGlobalData(version, jsonNode);
       
        bool result = Save();
    }
    /// <summary>
    /// Null until Load or UpdateItemData sets it; shared by every static member above.
    /// </summary>
    private static SerializableGlobalData _instance = null;


    public int version { get { return _version; } }
    public string appVersion { get { return _appVersion; } }
    /// <summary>
    /// These getters hand out the live collections, so a caller's edits change the cached data and
    /// are written on the next Save.
    /// </summary>
    public Dictionary<int, RecipeData> dictRecipe { get { return _dictRecipe; } }
    public Dictionary<int, ClothData> dictCloth { get { return _dictCloth; } }
    public Dictionary<int, FacilityData> dictFacility { get { return _dictFacility; } }
    public Dictionary<int, DecorationData> dictDecoration { get { return _dictDecoration; } }
    public Dictionary<int, ItemData> dictItemData { get { return _dictItemData; } }
    public Dictionary<int, StaffData> dictStaff { get { return _dictStaff; } }
    public Dictionary<int, SupplierInfoData> dictSupplierInfo { get { return _dictSupplierInfo; } }
    public List<int> listSupplierMaterialList{ get { return _listSupplierMaterialList; } }
    public Dictionary<int, int> dicSupplierSlotUnlockPrice { get { return _dicSupplierSlotUnlockPrice; } }
    public Dictionary<int, float> dicRecipeLevelExpMultiply { get { return _dicRecipeLevelExpMultiply; } }
    public Dictionary<int, float> dicRecipeLevelIncomeMultiply { get { return _dicRecipeLevelIncomeMultiply; } }
    public Dictionary<int, MenuInfoData> dicMenuInfo { get { return _dicMenuInfo; } }

    public override string ToString()
    {
        // Builds a one-line summary for logging; the counted tables show their sizes, not their
        // contents.
        return string.Format("[SerializableGlobalData: version={0}, appVersion={1}, dictRecipe={2}, dictCloth={3}, dictFacility={4}, dictDecoration={5}, dictItemData={6}, dictStaff={7}, dictSupplierInfo={8}, listSupplierMaterialList={9}, dicSupplierSlotUnlockPrice={10}, dicRecipeLevelExpMultiply={11}, dicRecipeLevelIncomeMultiply={12}, dicMenuInfo={13}]", 
            version,
            appVersion,
            dictRecipe.Count, 
            dictCloth.Count, 
            dictFacility.Count, 
            dictDecoration.Count, 
            dictItemData.Count, 
            dictStaff.Count, 
            dictSupplierInfo.Count, 
            listSupplierMaterialList, 
            dicSupplierSlotUnlockPrice, 
            dicRecipeLevelExpMultiply.Count, 
            dicRecipeLevelIncomeMultiply.Count,
            dicMenuInfo.Count);
    }
}
