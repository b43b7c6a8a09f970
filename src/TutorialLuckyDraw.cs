/*
 * Presents an eight-step lucky draw tutorial, advanced by TutorialNext once the talking panel has
 * finished writing. Steps 0, 1, 3 and 7 show dialogue with the button panel, and the remaining
 * steps move the notice box to fixed canvas spots. The call after step 7 unblocks input and
 * destroys the panel; unlike the friend tutorials, it reports no finished step to the
 * TutorialManager.
 */
using UnityEngine;

public class TutorialLuckyDraw : TutorialPanel
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		maxStep = 8;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void TutorialNext()
	{
		base.TutorialNext();
		if (!_talkingPanel.isUpdateText)
		{
			TutorialManager _tm = Singleton<TutorialManager>.Instance;

			if (currentStep == maxStep)
			{
				_tm.needBlockInput = false;
				Destroy(gameObject);
			}
			else
			{
				Vector2 fixPos = Vector2.zero;
				switch (currentStep)
				{
					case 0:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_luckydraw_1"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -190, 0);
						SetButtonPanelActive(true);
						_tm.needBlockInput = true;
						break;
					case 1:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_luckydraw_2"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 2:
						// This is the only step in this tutorial with an iPhone X shift, 50 units
						// left to -109, along with a reset of scale to one that step 3 undoes with
						// 0.9.
						fixPos = new Vector2(-59f, 76f);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(-109f, 76f);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 1, 0, 1, 0);
						SetDelayImageNoticeBox(new Vector2(100, 125), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 3:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_luckydraw_3"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 4:
						// Steps 4 and 5 point at two fixed spots in turn, using the same 170 by 65
						// box and no dialogue.
						SetNoticeBoxPosition(new Vector2(247.5f, -260), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(170, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 5:
						SetNoticeBoxPosition(new Vector2(-105, -142), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(170, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 6:
						// The first Vector2 here is 5000 by 5000 at the canvas origin, far beyond
						// the values of at most 170 used on the other steps.
						SetNoticeBoxPosition(new Vector2(0, 0), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(5000, 5000), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 7:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_luckydraw_4"), string.Empty);
						SetButtonPanelActive(true);
						break;
					default:
						break;
				}
				currentStep++;
			}
		}
	}
}
