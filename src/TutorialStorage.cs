/*
 * Runs a thirteen-screen storage tutorial on top of TutorialPanel. Start looks up the inventory
 * decoration, sets maxStep, and freezes units when a main scene exists. Each TutorialNext call,
 * once the talking panel is no longer updating text, sets up the highlight box, talking panel and
 * button panel for currentStep and then advances it. When currentStep equals maxStep, it instead
 * releases input blocking, reports step 6 as finished and destroys this object. Step 2 highlights
 * a point projected from the decoration's world position, while the other steps use fixed canvas
 * positions.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialStorage : TutorialPanel {
	private InventoryDecoration _inventoryDecoration = null;

	public TutorialStorage () {}

	/// <summary>
	/// Projects a point 15 world units above the decoration's main object into canvas coordinates
	/// measured from the canvas centre. For example, a viewport x of 0.75 on a canvas 1280 wide
	/// gives 0.75 × 1280 - 640 = 320. Without a decoration it returns Vector2.zero.
	/// </summary>
	private Vector2 _inventoryDecoTargetPosition {
		get {
			if (_inventoryDecoration != null) {
				Vector3 worldPoint = _inventoryDecoration.mainIsoObj.transform.position + new Vector3(0f, 15f, 0f);
	            Vector2 viewPortPoint = Camera.main.WorldToViewportPoint(worldPoint);
				float xPos = viewPortPoint.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
				float yPos = viewPortPoint.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;
				return new Vector2(xPos, yPos);
			}
			return Vector2.zero;
		}
	}

	protected override void Awake () {
		base.Awake ();
	}

	protected override void Start () {
		// Cases 0 to 12 each set up one screen; the call made with currentStep at 13 ends the
		// tutorial.
		maxStep = 13; // 设置最大步数
		// Falls back to a scene search by name when no main scene is set. The FreezeAllUnit call
		// below only runs when a main scene is set.
		if (_inventoryDecoration == null) {
			if (Singleton<TutorialManager>.Instance.mainScene != null) {
				_inventoryDecoration = Singleton<TutorialManager>.Instance.mainScene.mapController.inventoryDecoration;
			} else {
				_inventoryDecoration = GameObject.Find("Inventory(Clone)").GetComponent<InventoryDecoration>();
			}
		}

		base.Start();

		if (Singleton<TutorialManager>.Instance.mainScene != null) {
			Singleton<TutorialManager>.Instance.mainScene.mapController.FreezeAllUnit(true);
		}
	}

	protected override void Update () {
		base.Update ();
	}

	public override void TutorialNext () {
		base.TutorialNext();
		
		// While the talking panel is still updating its text, this call sets up no screen and
		// leaves currentStep unchanged.
		if (!_talkingPanel.isUpdateText) {
			TutorialManager tManager = Singleton<TutorialManager>.Instance;
			if (currentStep == maxStep) {
				// The input blocking switched on at step 0 is released before finishing.
				tManager.needBlockInput = false;

				Singleton<TutorialManager>.Instance.FinishTutorialStep(6); // 引导结束后要调取完成步骤

				Destroy(gameObject); // 删除当前物件
			}
			else { //下一步
				switch (currentStep) {
				default:
					break;
				// The opening screen passes a zero vector for the notice box, shows text with the
				// button panel, and turns on input blocking for the rest of the tutorial.
				case 0:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_1"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3(77, -190, 0); // 设置位置
					
					SetButtonPanelActive(true);

					tManager.needBlockInput = true;

					break;

				case 1:
					// The scale is reset to one here; steps 2 and 3 change it again only when
					// iphonexScreenSize is set.
					transform.localScale = Vector3.one;
					SetNoticeBoxPosition(new Vector2(-98.5f, -30), 0.5f, 1f, 0.5f, 1f);
					SetDelayImageNoticeBox(new Vector2(225, 50), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_2"), string.Empty);
					SetButtonPanelActive(true);

					break;
				
				case 2:
					if (tManager.iphonexScreenSize) {
						transform.localScale = Vector3.one;
					}
					// The target is computed at the moment this step runs, so it follows wherever
					// the decoration currently is on screen.
					SetNoticeBoxPosition(_inventoryDecoTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(90, 90), new Vector2(), 0.2f);

					SetTalkingPanelActive(false);

					break;

				case 3:
					// When iphonexScreenSize is set, the panel shrinks to 0.9 for the text screens
					// that follow.
					if (tManager.iphonexScreenSize) {
						transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					}
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_3"), string.Empty);
					SetButtonPanelActive(true);

					break;

				// Steps 10 and 11 repeat the targets of steps 4 and 7.
				case 4:
					SetNoticeBoxPosition(new Vector2(-442, 39), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(155, 155), new Vector2(), 0.2f);

					SetTalkingPanelActive(false);

					break;

				case 5:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_4"), string.Empty);
					SetButtonPanelActive(true);

					break;
				
				case 6:
					SetNoticeBoxPosition(new Vector2(100.5f, -94f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(40, 40), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 7:
					SetNoticeBoxPosition(new Vector2(0, -144.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(180, 65), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 8:
					// This is the only screen here that shows text together with a highlight; its
					// button panel is hidden.
					SetNoticeBoxPosition(new Vector2(277.5f, 169.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(180, 65), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_5"), string.Empty);
					SetButtonPanelActive(false);
					
					break;

				case 9:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_storage_6"), string.Empty);
					SetButtonPanelActive(true);
					
					break;
				
				case 10:
					SetNoticeBoxPosition(new Vector2(-442, 39), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(155, 155), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 11:
					SetNoticeBoxPosition(new Vector2(0, -144.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(180, 65), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;
				
				case 12:
					SetNoticeBoxPosition(new Vector2(531.5f, 277f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(60, 60), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;
				}

				// Advanced after setting up the screen, so currentStep names the screen the next
				// call will set up.
				currentStep++;
			}
		}
	}
}
