/// <summary>
/// A fixed decoration that the player cannot move or put into storage.
/// </summary>
public class TransactionDecoration : Decoration {
    private MainScene mainScene;
    protected override void Awake() {
        base.Awake();
        // Uses a fixed instance id of -9 for every instance of this type.
        this.instanceId = -9;
        this.mainScene = UnityEngine.Object.FindObjectOfType<MainScene>();
    }
    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None) {
        base.Init(_x, _y, _dir, true, true);
        // These flags are set after base.Init so they override whatever the base set.
        this.movable = false;
        this.storable = false;
    }
    public override void OnClick() {
        base.OnClick();
        // Opens the market as Main's market button does, only in normal play: not in edit mode or
        // while visiting another shop.
        if (!this.mainScene.mapController.isEditMode && !this.mainScene.mapController.isVisitScene) {
            TransactionPage page = this.mainScene.OpenPage(SolneNo.UI_Page.PageManager.pageResourcesPath + "TransactionPage", SolneNo.UI_Page.PageTransitionAniType.PlayTogether) as TransactionPage;
            page.SetContent(Singleton<GameDataManager>.Instance.userData.listMarketSlot, Singleton<GameDataManager>.Instance.userData.id);
            page.friendsTag = 1;
        }
    }
}
