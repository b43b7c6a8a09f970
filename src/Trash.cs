/// <summary>
/// Shows a friend-point collect icon floating above a piece of trash on a friend's map. A click
/// advances the tutorial at step 10, sub-step 2, tells FriendMainScene to clean trash, then removes
/// both the icon and the trash.
/// </summary>
public class Trash : IsoGameObject {
    private CollectItem collectItem;
    public void Init(int _x, int _y) {
        base.Init(_x, _y);
        this.collectItem = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate((UnityEngine.GameObject)Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
        this.collectItem.UpdateContent(CurrencyData.GetSpriteByType(CurrencyData.Type.kFriendPoint), null);
        this.collectItem.amount = 1;
        // The icon sits in the scene's item container rather than under the trash, so OnClick must
        // destroy it separately; parentTransform and deltaPosition make it track the trash 40
        // units higher.
        this.collectItem.transform.SetParent(this.mapController.friendMainScene.inGameItemContainer, false);
        this.collectItem.parentTransform = this.mainIsoObj.transform;
        this.collectItem.deltaPosition = new UnityEngine.Vector3(0f, 40f, 0f);
        this.collectItem.blockRaycast = false;
        this.mapController.friendMainScene.UpdateInGameItemPosition(UnityEngine.Camera.main);
    }
    protected override void Awake() {
        base.Awake();
    }
    protected override void Update() {
        base.Update();
    }
    public void OnClick() {
        if (Singleton<TutorialManager>.Instance.IsTutorial() && Singleton<TutorialManager>.Instance.tutorialStep == 10 && Singleton<TutorialManager>.Instance.CurrentStep() == 2) {
            Singleton<TutorialManager>.Instance.TutorialNext();
        }
        (UnityEngine.GameObject.Find("FriendMainScene").GetComponent<FriendMainScene>()).cleanTrash();
        // The click sound plays only while the icon still exists.
        if (this.collectItem != null) {
            DessertAudio.Instance.PlayDefualtButtonClickSound();
            UnityEngine.Object.Destroy(this.collectItem.gameObject);
            this.collectItem = null;
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
