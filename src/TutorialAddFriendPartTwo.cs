/*
 * Continues the friend-adding tutorial in three steps, each applied by a TutorialNext call once
 * the talking panel's text is complete. Step 0 shows a dialogue line and blocks input, and steps 1
 * and 2 place the notice box at fixed canvas positions. The call after step 2 records
 * AddFriendPartTwo as finished, unblocks input and destroys the panel.
 */
using UnityEngine;

public class TutorialAddFriendPartTwo : TutorialPanel
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		maxStep = 3;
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
				Singleton<TutorialManager>.Instance.FinishTutorialStep((int)TutorialManager.TutorialStep.AddFriendPartTwo);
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
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_3"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -23, 0);
						SetButtonPanelActive(true);
						_tm.needBlockInput = true;
						break;
					case 1:
						// iPhone X sized screens shift this box 50 units right, from 173 to 223,
						// and reset the scale to one.
						fixPos = new Vector2(173, 68f);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(223, 68f);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 0, 0, 0, 0);
						SetDelayImageNoticeBox(new Vector2(100, 110), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_4"), string.Empty);
						SetButtonPanelActive(false);
						break;
					case 2:
						// Here the iPhone X shift goes the other way, 50 units left from -59 to
						// -109.
						fixPos = new Vector2(-59f, 73.5f);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(-109f, 73.5f);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 1, 0, 1, 0);
						SetDelayImageNoticeBox(new Vector2(100, 120), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					default:
						break;
				}
				currentStep++;
			}
		}
	}
}
