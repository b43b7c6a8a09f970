/*
 * Runs a ten-screen transaction tutorial on top of TutorialPanel, advancing one screen per
 * TutorialNext call once the talking panel has finished updating its text. Each screen either
 * highlights a canvas position or shows localized text, often with the button panel. When
 * currentStep reaches maxStep, it reports step 11 as finished, releases the input blocking set on
 * the first screen, and destroys this object. The talking panel is slid up with DOTween at step 7,
 * stays there through step 8, and is slid back at step 9.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialTransaction : TutorialPanel {
	public TutorialTransaction () {}
	

	protected override void Awake () {
		base.Awake ();
	}

	protected override void Start () {
		// Cases 0 to 9 set up screens; the call made with currentStep at 10 ends the tutorial.
		maxStep = 10; // 设置最大步数

		base.Start();
	}

	protected override void Update () {
		base.Update ();
	}

	public override void TutorialNext () {
		base.TutorialNext();
		
		if (!_talkingPanel.isUpdateText) {
			TutorialManager tManager = Singleton<TutorialManager>.Instance;
			if (currentStep == maxStep) {
				Singleton<TutorialManager>.Instance.FinishTutorialStep(11); // 引导结束后要调取完成步骤
				
				tManager.needBlockInput = false;

				Destroy(gameObject); // 删除当前物件
			}
			else { //下一步
				// Only step 1 uses this, to pick its highlight position depending on
				// iphonexScreenSize.
				Vector2 posV2 = Vector2.zero;
				switch (currentStep) {
				default:
					break;
				case 0:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_1"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3(77, -190, 0); // 设置位置
					SetButtonPanelActive(true);

					tManager.needBlockInput = true;

					break;

				case 1:
					// When iphonexScreenSize is set, the highlight moves 50 units right and the
					// panel scale is reset to one; step 2 sets it back to 0.9.
					posV2 = new Vector2(281f, 73);
					if (tManager.iphonexScreenSize) {
						posV2 = new Vector2(331, 73);
						transform.localScale = Vector3.one;
					}
					// Unlike the other steps, this call passes 0 rather than 0.5 for the four
					// trailing arguments.
					SetNoticeBoxPosition(posV2, 0, 0, 0, 0);
					SetDelayImageNoticeBox(new Vector2(100, 120), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);

					break;
				
				case 2:
					if (tManager.iphonexScreenSize) {
						transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					}
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_2"), string.Empty);
					SetButtonPanelActive(true);
					
					break;
				
				case 3:
					SetNoticeBoxPosition(new Vector2(-450f, 127f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(170, 175), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 4:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_3"), string.Empty);
					SetButtonPanelActive(true);

					break;
					
				case 5:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_4"), string.Empty);
					SetButtonPanelActive(true);
					
					break;
				
				case 6:
					SetNoticeBoxPosition(new Vector2(460f, 254f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(60, 60), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 7:
					SetNoticeBoxPosition(new Vector2(266f, -49f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(525, 55), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_5"), string.Empty);
					// Tweens the talking panel up over 0.2 seconds; step 8 does not move it, so it
					// stays there.
					_talkingPanel.transform.DOLocalMove(new Vector2(77f, 94f), 0.2f);
					SetButtonPanelActive(false);
					
					break;
				
				case 8:
					SetNoticeBoxPosition(new Vector2(-108f, -186.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(160, 220), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_6"), string.Empty);
					SetButtonPanelActive(false);
					
					break;

				case 9:
					SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_transaction_7"), string.Empty);
					// Returns the panel to (77, -190), the position step 0 set, so the closing
					// screen matches the opening one.
					_talkingPanel.transform.DOLocalMove(new Vector2(77f, -190f), 0.2f);
					SetButtonPanelActive(true);

					break;
				}

				// Advanced after setting up the screen, so currentStep names the screen the next
				// call will set up.
				currentStep++;
			}
		}
	}
}
