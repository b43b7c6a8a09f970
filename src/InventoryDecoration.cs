/*
 * A decoration that opens the inventory page when tapped outside edit mode and can play a collect
 * effect showing an item icon above itself. Awake fixes instanceId at -3 and finds the MainScene
 * that OnClick needs. Init places it and marks it movable but not storable.
 */
using UnityEngine;
using IsoTools;

public class InventoryDecoration : Decoration
{
    private MainScene mainScene;

    protected override void Awake()
    {
        base.Awake();
        instanceId = -3;
        mainScene = FindObjectOfType<MainScene>();
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        base.Init(_x, _y, _dir);
        movable = true;
        storable = false;
    }
	
    /// <summary>
    /// 當Collider被點選後被呼叫.
    /// </summary>
	public override void OnClick(){
		base.OnClick();
        if (!mainScene.mapController.isEditMode)
        {
            DessertAudio.Instance.PlaySound("sound_33");
            mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "InventoryPage", SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
        }             
	}

    /// <summary>
    /// 處理點選道具後掉落的特效
    /// </summary>
    /// <param name="icon">道具icon</param>
    public void DoInventoryEffect(Sprite icon)
    {
        var itemEffect = Instantiate((GameObject)Singleton<AssetManager>.Instance.GetObjectByName("InventoryCollectEffect")).GetComponent<InventoryCollectEffect>();
        // With worldPositionStays false the effect keeps its prefab-local offset under the main
        // iso object, so it appears on the decoration and follows it.
        itemEffect.transform.SetParent(mainIsoObj.transform, false);
        itemEffect.SetIcon(icon);
    }
}
