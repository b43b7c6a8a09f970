/*
 * A wall decoration that opens the book page when tapped outside edit mode, through whichever
 * scene is loaded. Awake fixes instanceId at -5 and looks up MainScene or FriendMainScene
 * depending on mapController.isVisitScene, leaving the other field null. OnClick branches on the
 * same flag, so it has to hold the same value it had during Awake. Init places it and marks it
 * movable but not storable.
 */
using UnityEngine;
using IsoTools;

public class MenuDecoration : WallDecoration
{
    private MainScene mainScene;
    private FriendMainScene friendScene;

    protected override void Awake()
    {
        base.Awake();
        instanceId = -5;
        //主遊戲場景與好友場景要分開來.
        if (!mapController.isVisitScene)
        {
            mainScene = FindObjectOfType<MainScene>();   
        }
        else
        {
            friendScene = FindObjectOfType<FriendMainScene>();   
        }
    }

    public void Init(int _x = 0, int _y = 0, WallDecorationDirection _dir = WallDecorationDirection.Left)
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
        if (!mapController.isEditMode)
        {
            //主遊戲場景與好友場景的書本點進去畫面不一樣.
            if (!mapController.isVisitScene)
            {
                mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "BookPage", SolneNo.UI_Page.PageTransitionAniType.PlayTogether);                
            }
            else
            {
                friendScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "BookPage", SolneNo.UI_Page.PageTransitionAniType.PlayTogether);                
            }
        }   		
	}
}
