/*
 * Opens the friend request tutorial with six steps, each applied by TutorialNext once the talking
 * panel has finished its text. Steps alternate between dialogue lines with the button panel shown
 * and silent steps that move the notice box to fixed canvas positions. On iPhone X sized screens
 * two of those positions shift and the scale switches. The call after step 5 marks
 * FriendRequestPartOne finished, unblocks input and destroys the panel.
 */
using UnityEngine;

public class TutorialFriendRequestPartOne : TutorialPanel
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		maxStep = 6;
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
				Singleton<TutorialManager>.Instance.FinishTutorialStep((int)TutorialManager.TutorialStep.FriendRequestPartOne);
				_tm.needBlockInput = false;
				Destroy(gameObject);
			}
			else
			{
				Vector2 fixPos = Vector2.zero;
				switch (currentStep)
				{
					case 0:
						// The iPhone X shift here is 39 units left, from -53 to -92, not the 50
						// units used at step 4.
						fixPos = new Vector2(-53f, -191f);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(-92f, -191f);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 1, 1, 1, 1);
						SetDelayImageNoticeBox(new Vector2(85, 85), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_5"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -190, 0);
						SetButtonPanelActive(false);
						_tm.needBlockInput = true;
						break;
					case 1:
						// Steps 2 and 3 set no scale of their own, so the value chosen here
						// persists until step 4 resets it.
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_addFriend_6"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 2:
						SetNoticeBoxPosition(new Vector2(308, 76), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(115, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 3:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_1"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 4:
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
					case 5:
						// Restores the 0.9 scale after step 4 set it to one; the placement and
						// size match step 3 of the add-friend tutorial.
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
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
