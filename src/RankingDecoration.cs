/*
 * Provides a fixed decoration that cannot be moved or stored; clicking it outside edit mode and
 * visit scenes plays its sound, if one is set, and opens the ranking page.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class RankingDecoration : Decoration
{
    private MainScene mainScene;

    protected override void Awake()
    {
        base.Awake();
        instanceId = -9;
        mainScene = FindObjectOfType<MainScene>();
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        base.Init(_x, _y, _dir, true, true);
        movable = false;
        storable = false;
    }

    public override void OnClick()
    {
        base.OnClick();

        if (!mainScene.mapController.isEditMode && !mainScene.mapController.isVisitScene)
        {
            // An empty soundName means no sound is played.
            if (soundName.Length > 0)
            {
                DessertAudio.Instance.PlaySound(soundName, 1f, false, true, null);
            }

            mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "RankingPage", SolneNo.UI_Page.PageTransitionAniType.PlayTogether, false);
        }
    }

    public void SetAnimatiorState(string state)
    { }

    public void StartUnlock()
    {
    }
}
