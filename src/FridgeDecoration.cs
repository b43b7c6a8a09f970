/*
 * A movable but not storable fridge with fixed instanceId -4 that plays a sound and opens the
 * fridge page when tapped outside edit mode.
 */
using UnityEngine;
using IsoTools;
using SolneNo.UI_Page;

public class FridgeDecoration : Decoration
{
    private MainScene mainScene;

    protected override void Awake()
    {
        base.Awake();
        instanceId = -4;
        // Looked up once in Awake; OnClick depends on this MainScene being found.
        mainScene = FindObjectOfType (typeof(MainScene)) as MainScene;
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        base.Init(_x, _y, _dir, true, true);
        movable = true;
        storable = false;
    }

    public override void OnClick()
    {
        base.OnClick();
        if (!mainScene.mapController.isEditMode)
        {
            DessertAudio.Instance.PlaySound("sound_32");
            mainScene.OpenPage(PageManager.pageResourcesPath + "FridgePage");
        }
    }
}
