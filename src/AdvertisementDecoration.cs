/*
 * Shows an advertisement spot on the map that offers the next daily ad reward and plays ads when
 * clicked. Init places it as a fixed decoration and, outside visit scenes, calls
 * UpdateCollectItem. UpdateCollectItem compares the user's ad count for today with the reward
 * list, then either shows the no-ad animation or spawns a floating reward icon. Clicking the
 * decoration or that icon goes through OnClick, which opens the ads only outside edit and visit
 * modes.
 */
using UnityEngine;
using IsoTools;

public class AdvertisementDecoration : Decoration {

	private const string haveAdvState = "Ad_haveAd";
	private const string noAdvState = "Ad_noAd";
	private CollectItem collectItem;
	/// <summary>
	/// Last state pushed to the child nodes, so a repeated request with the same state is skipped.
	/// </summary>
	private string currentAnimatorStateString = string.Empty;
	private MainScene mainScene;

	override protected void Awake ()
	{
		base.Awake ();
		instanceId = -9;
		mainScene = FindObjectOfType<MainScene>();
	}

	/// <summary>
	/// Fixes the decoration in place so it can be neither moved nor stored, and shows a reward only
	/// in the player's own scene, not while visiting.
	/// </summary>
	public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None) 
	{
      	base.Init(_x, _y, _dir, true, true);
        this.movable = false;
        this.storable = false;
		if(!mapController.isVisitScene)
		{
			UpdateCollectItem();
		}
	}
	
	public override void OnClick ()
	{
		base.OnClick ();
		// Ads open only in normal play, not while editing the layout or viewing another player's
		// map.
		if(!mainScene.mapController.isEditMode && !mainScene.mapController.isVisitScene)
		{
			if(soundName.Length > 0)
			{
				DessertAudio.Instance.PlaySound(soundName, 1f, false, true, null);
			}
			mainScene.ShowUnityAds();
		}
	}

	/// <summary>
	/// Sends the state to every coordinate node of every iso object, but only when it differs from
	/// the last state sent.
	/// </summary>
	public void SetAnimatiorState(string state)
	{
		if(currentAnimatorStateString != state)
		{
			currentAnimatorStateString = state;
			foreach(IsoObject isoObj in isoObjList)
			{
				foreach(CoordinateNode coordinateNode in dictCoordinates[isoObj])
				{
					coordinateNode.SetAnimatiorState(state);
				}
			}
		}
	}

	/// <summary>
	/// Any existing icon is destroyed first, so calling this again after an ad rebuilds the icon
	/// for the new count rather than stacking a second one.
	/// </summary>
	public void UpdateCollectItem()
	{
		if(collectItem != null)
		{
			Destroy(collectItem.gameObject);
			collectItem = null;
		}

		// Once today's count reaches the number of rewards, none are left, so only the no-ad
		// animation is shown.
		if(Singleton<GameDataManager>.Instance.userData.todayAdvertisementCount == Singleton<GameDataManager>.Instance.listAdvertisementReward.Count)
		{
			SetAnimatiorState(noAdvState);
		}
		else
		{
			collectItem = Instantiate(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem") as GameObject).GetComponent<CollectItem>();
			// The count doubles as the index of the next reward: with three rewards and a count of
			// 1, the icon shows listAdvertisementReward[1].
			RewardData data = Singleton<GameDataManager>.Instance.listAdvertisementReward[Singleton<GameDataManager>.Instance.userData.todayAdvertisementCount];
			// The reward id is cast straight to a currency type to choose the icon sprite.
			collectItem.imageItemSprite = CurrencyData.GetSpriteByType((CurrencyData.Type)data.id);
			collectItem.amount = data.amount;
			collectItem.transform.SetParent(mapController.mainScene.inGameItemContainer, false);
			collectItem.parentTransform = mainIsoObj.transform;
			collectItem.deltaPosition = new Vector3(-22, 100, 0);
			collectItem.SetCallback(OnClickCollectItem);
			mapController.mainScene.UpdateInGameItemPosition(Camera.main);
			SetAnimatiorState(haveAdvState);
		}
	}

	/// <summary>
	/// A tap on the floating icon behaves exactly like a tap on the decoration.
	/// </summary>
	public void OnClickCollectItem(CollectItem collectItem)
	{
		OnClick();
	}
}
