/*
 * Models fridge supply. SupplierInfoData reads one offer's duration, price, amount, coin cost and
 * required items from JSON, while SupplierInstanceData tracks one bought order's pending
 * production. Collection and server updates meet in GameDataManager's
 * waitingRemoveSupplierProductionQueue. CollectProduct adds the items, enqueues the production and
 * clears it. SetSupplierInstanceProduction then ignores incoming productions that match a queued
 * entry.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

[Serializable]
public class SupplierInfoData : BaseData
{
	public int index;
	public int duration;
	public int price;
	public int amount;
    public int cost;
	public Dictionary<int, int> dictRequireItem = new Dictionary<int, int>();

	public SupplierInfoData(JSONNode jsonNode, int index) : base(jsonNode)
	{
		this.index = index;
		this.duration = jsonNode["duration"].AsInt;
		this.price = jsonNode["price"].AsInt;
		this.amount = jsonNode["amount"].AsInt;
		this.cost = jsonNode["require_coins"].AsInt;

		// require_item_ids is an object mapping item id keys to counts; each key goes through
		// int.Parse, so a non-numeric key throws.
		if(jsonNode["require_item_ids"] != null)
		{
			JSONClass listAnswer = jsonNode["require_item_ids"].AsObject;

			if(listAnswer != null)
			{
				foreach (string key in listAnswer.GetKeys())
				{
					dictRequireItem.Add(int.Parse(key), listAnswer[key].AsInt);
				}
			}
		}
	}

}

// User端購買後的完成量資訊（因服務器端編號有個1的誤差，故會實際比較是否相同）
public class SupplierInstanceData
{
    public int index;
    public bool itemDouble;
    public ProductionData productionData;
    public Action itemUpdateCallback;

    public SupplierInstanceData(JSONNode jsonNode)
    {
        this.index = jsonNode["idx"].AsInt;
        this.itemDouble = jsonNode["item_double"].AsInt != 0 ? true : false;

        if (jsonNode["item_id"] != null)
        {
            this.productionData = new ProductionData(jsonNode);
        }
        else
        {
            this.productionData = null;
        }
    }

    // 改為由接收queue來執行
    public void SetSupplierInstanceProduction(JSONNode jsonNode)
	{
		this.itemDouble = jsonNode["item_double"].AsInt != 0 ? true : false;

		if(jsonNode["item_id"] != null)
		{
			ProductionData p = new ProductionData(jsonNode);
			bool canSetProduction = true;

			// A production that matches a collected, still-queued one in item, amount, duration
			// and collect time is ignored, so a server copy does not bring it back.
			foreach (ProductionData pp in GameDataManager.Instance.userData.waitingRemoveSupplierProductionQueue)
			{
				if(pp.itemId == p.itemId && pp.amount == p.amount && pp.duration == p.duration && pp.collectTime == p.collectTime)
				{
					canSetProduction = false;
				}
			}

			if(canSetProduction)
			{
				// An existing production only takes the new collectTime, and its item and amount
				// stay as they were.
				if(this.productionData != null)
				{
					this.productionData.collectTime = p.collectTime;
				}
				else
				{
					this.productionData = p;
				}
			}
		}
	}

    // 以此來廣播UI 1.自己的點擊外觀更新 2.其他冰箱被點擊 3.自己的完成
    public void ItemUpdateCallback()
	{
        if (itemUpdateCallback != null)
		{
			itemUpdateCallback();
		}
	}

    public void CollectProduct()
    {
        int totalAmount = GameDataManager.Instance.userData.GetItemInstanceTotalCount(ItemData.StorageType.kFridge);
        // Doubling is applied at collection: amount 10 with itemDouble gives 20.
        int addAmount = (this.productionData == null) ? 0 : ((this.itemDouble) ? this.productionData.amount * 2 : this.productionData.amount);

        // Collects only when the production is ready and the fridge can hold it: with 90 stored,
        // 20 to add and capacity 100, nothing is collected, but the callback below still runs.
        if(this.productionData != null && 
            this.productionData.collectTime <= GameDataManager.Instance.serverTime &&
            (totalAmount + addAmount <= GameDataManager.Instance.userData.GetMaxSizeForStorageType(ItemData.StorageType.kFridge)))
        {
            GameDataManager.Instance.userData.AddItemAmount(this.productionData.itemId, addAmount);
            totalAmount += addAmount;
            GameDataManager.Instance.userData.waitingRemoveSupplierProductionQueue.Enqueue(this.productionData);
            this.productionData = null;
        }

        if (itemUpdateCallback != null)
        {
            itemUpdateCallback();
        }
    }
}
