/*
 * Walks the player through a four-step friend-adding tutorial, applying one step per TutorialNext
 * call once the talking panel has finished writing its text. currentStep chooses the notice box
 * placement, dialogue line and button visibility to apply, then advances by one. The call after
 * step 3 marks AddFriendPartOne finished with the TutorialManager, releases input blocking and
 * destroys this panel. Input stays blocked from step 0 until that final call.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialAddFriendPartOne : TutorialPanel
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		maxStep = 4;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Calls made while the talking panel is still writing text do nothing past the base call, so
	/// currentStep only advances once the line is complete.
	/// </summary>
	public override void TutorialNext()
	{
		base.TutorialNext();
		if (!_talkingPanel.isUpdateText)
		{
			TutorialManager _tm = Singleton<TutorialManager>.Instance;

			if (currentStep == maxStep)
			{
				Singleton<TutorialManager>.Instance.FinishTutorialStep((int)TutorialManager.TutorialStep.AddFriendPartOne);
				_tm.needBlockInput = false;
				Destroy(gameObject);
			}
			else
			{
				Vector2 fixPos = Vector2.zero;
				switch (currentStep)
				{
					case 0:
						Vector2 NoticeBoxPos = Vector2.zero;
						SetDelayImageNoticeBox(NoticeBoxPos, new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_1"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -190, 0);
						SetButtonPanelActive(true);
						_tm.needBlockInput = true;
						break;
					case 1:
						// On iPhone X sized screens the box moves 50 units right, from 173 to 223,
						// and the panel scale resets to one; step 2 shrinks it back to 0.9, and
						// steps that set neither keep the last scale.
						fixPos = new Vector2(173, 69.5f);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(223, 69.5f);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 0, 0, 0, 0);
						SetDelayImageNoticeBox(new Vector2(100, 110), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 2:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetNoticeBoxPosition(new Vector2(-331f, 313.5f), 0.5f, 0, 0.5f, 0);
						SetDelayImageNoticeBox(new Vector2(140, 70), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_2"), string.Empty);
						// Tweened over 0.2 seconds here, whereas step 0 sets the position
						// directly.
						_talkingPanel.transform.DOLocalMove(new Vector2(77, 152), 0.2f);
						SetButtonPanelActive(false);
						break;
					case 3:
						SetNoticeBoxPosition(new Vector2(-312, 153), 0.5f, 0, 0.5f, 0);
						SetDelayImageNoticeBox(new Vector2(160, 260), new Vector2(), 0.2f);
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
