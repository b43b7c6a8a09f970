/*
 * Runs a ten-screen supplier tutorial on top of TutorialPanel. Each TutorialNext call, once the
 * talking panel is no longer updating text, highlights a canvas position for currentStep, may show
 * localized text, and then advances currentStep. When currentStep reaches maxStep, it reports step
 * 2 as finished and destroys this object. The button panel is hidden on every screen that shows
 * text.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialSupplier : TutorialPanel {
	public TutorialSupplier () {}
	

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
		
		// While text is still updating, this call sets up no screen and leaves currentStep
		// unchanged.
		if (!_talkingPanel.isUpdateText) {
			if (currentStep == maxStep) {
				Singleton<TutorialManager>.Instance.FinishTutorialStep(2); // 引导结束后要调取完成步骤
				
				Destroy(gameObject); // 删除当前物件
			}
			else { //下一步
                TutorialManager tManager = Singleton<TutorialManager>.Instance;
				switch (currentStep) {
				case 0:
					SetNoticeBoxPosition(new Vector2(0, -35), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(100, 100), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_1"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3(77, -190, 0); // 设置位置
					SetButtonPanelActive(false);

					// Input blocking lasts only for the first screen and step 1 releases it, so
					// the finishing branch does not touch it.
					tManager.needBlockInput = true;

					break;

				case 1:
					SetNoticeBoxPosition(new Vector2(-201, -0.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(135, 180), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_2"), string.Empty);
					SetButtonPanelActive(false);

					tManager.needBlockInput = false;

					break;

				case 2:
					SetNoticeBoxPosition(new Vector2(-66, -0.5f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(135, 180), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_3"), string.Empty);
					SetButtonPanelActive(false);

					break;
				
				case 3:
					SetNoticeBoxPosition(new Vector2(236, 103), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(110, 115), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_4"), string.Empty);
					SetButtonPanelActive(false);

					break;

				// Steps 6, 7 and 8 repeat the targets of steps 4, 3 and 5.
				case 4:
					SetNoticeBoxPosition(new Vector2(-105, -107), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(175, 65), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);

					break;

				case 5:
					SetNoticeBoxPosition(new Vector2(359, 103), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(110, 115), new Vector2(), 0.2f);

					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_5"), string.Empty);
					SetButtonPanelActive(false);
					
					break;
				
				case 6:
					SetNoticeBoxPosition(new Vector2(-105, -107), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(175, 65), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(false);
					
					break;

				case 7:
					SetNoticeBoxPosition(new Vector2(236, 103), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(110, 115), new Vector2(), 0.2f);
					
					SetTalkingPanelActive(true);
					_talkingPanel.InputText(tManager.GetTutorialLocalizeText("Tutorial_supplier_6"), string.Empty);
					SetButtonPanelActive(false);
					
					break;

				// Steps 8 and 9 leave the talking panel as step 7 set it, still showing the sixth
				// text.
				case 8:
					SetNoticeBoxPosition(new Vector2(359, 103), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(110, 115), new Vector2(), 0.2f);

					break;

				case 9:
					SetNoticeBoxPosition(new Vector2(532, 277), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox(new Vector2(55, 55), new Vector2(), 0.2f);
					
					break;
				}

				// currentStep grows by one per screen, so it reaches maxStep after ten calls that
				// set up screens.
				currentStep++;
			}
		}
	}
}
