/*
 * Runs a seven-step staff tutorial panel: each TutorialNext call not held back by
 * _talkingPanel.isUpdateText configures the step at currentStep and then increments it. Step 0
 * blocks input and highlights a single spot with no text. Later steps move a highlight box and the
 * talking panel across the screen. The call after step 6 unblocks input, marks tutorial step 5
 * finished and destroys the panel.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialStaff : TutorialPanel
{
	public TutorialStaff():base() {}

	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start ()
	{
		// Seven configured steps, 0 to 6.
		maxStep = 7;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void TutorialNext()
	{
		base.TutorialNext ();
		if (!_talkingPanel.isUpdateText) {
			TutorialManager m = TutorialManager.Instance;
			// Example: cases 0 to 6 run on seven effective calls and leave currentStep at 7, so
			// the eighth call ends the tutorial.
			if (currentStep == maxStep) {
				m.needBlockInput = false;
				Singleton<TutorialManager>.Instance.FinishTutorialStep (5);
				Destroy (gameObject);
			} else {
				Vector2 pos = Vector2.zero;
				switch (currentStep) 
				{
				case 0:
					// Default highlight spot; on iPhone X sized screens it shifts to (439, 76) and
					// the panel is set to full scale.
					pos = new Vector2 (389f, 72f);
					if (m.iphonexScreenSize) {
						pos = new Vector2 (439f, 76f);
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (pos, 0f, 0f, 0f, 0f);
					SetDelayImageNoticeBox (new Vector2 (100f, 120f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					m.needBlockInput = true;
					break;
				case 1:
					// The 0.9 scale set here on iPhone X sized screens stays for every later step,
					// since no later case sets the scale.
					if (m.iphonexScreenSize) {
						transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					}
					SetNoticeBoxPosition (new Vector2 (-363f, -41f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (250f, 90f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_staff_1"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (77f, -262f), 0.2f);
					SetButtonPanelActive (false);
					break;
				case 2:
					SetNoticeBoxPosition (new Vector2 (366f, -25f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (260f, 365f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_staff_2"), string.Empty);
					SetButtonPanelActive (true);
					break;
				case 3:
					SetNoticeBoxPosition (new Vector2 (4f, -268f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (400f, 70f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_staff_3"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (77f, -60f), 0.2f);
					SetButtonPanelActive (true);
					break;
				case 4:
					// Steps 4 and 5 use the same 130 by 65 box, moving it 137 units right from x
					// 298.5 to 435.5; step 5 hides the talking panel.
					SetNoticeBoxPosition (new Vector2 (298.5f, -254f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (130f, 65f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_staff_4"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (77f, -60f), 0.2f);
					SetButtonPanelActive (false);
					break;
				case 5:
					SetNoticeBoxPosition (new Vector2 (435.5f, -254f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (130f, 65f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 6:
					// Step 6 collapses the box to zero size and shows the closing text with the
					// button panel.
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_staff_5"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3 (77f, -190f, 0f);
					SetButtonPanelActive (true);
					break;
				default:
					break;
				}
				currentStep++;
			}
		}
	}
}
