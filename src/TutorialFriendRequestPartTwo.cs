/*
 * Finishes the friend request tutorial in ten steps inside a friend's map scene. Start finds the
 * FriendMainScene object and takes from its map controller a facility that has a collect item,
 * plus the first trash entry. Two getters project those objects through the main camera into
 * canvas coordinates for the notice box. Each TutorialNext call, once the talking panel has
 * finished writing, applies the step for currentStep and advances it; the call after step 9
 * unblocks input, marks FriendRequestPartTwo finished and destroys the panel.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

public class TutorialFriendRequestPartTwo : TutorialPanel
{
	FacilityDecoration _facilityDecoration;
	Trash _trash;
	FriendMainScene friendMain;
	/// <summary>
	/// Projects the facility's main object, raised 32 world units, into canvas units centred on the
	/// canvas middle. For example, a viewport y of 0.25 on a 750 high canvas gives 187.5 - 375 =
	/// -187.5. Returns zero when no facility qualified.
	/// </summary>
	Vector2 _facilityDecoTargetPosition
	{
		get
		{
			if (_facilityDecoration != null)
			{
				Vector3 fixPos = _facilityDecoration.mainIsoObj.transform.position + new Vector3(0, 32, 0);
				Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(fixPos);
				float UItextPosX = ViewportPosition.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
				float UItextPosY = ViewportPosition.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;
				return new Vector2(UItextPosX, UItextPosY);
			}
			return Vector2.zero;
		}
	}
	/// <summary>
	/// Uses the same projection as the facility getter but raises the point 27 units; it yields
	/// zero when no trash was found.
	/// </summary>
	Vector2 _trashTargetPosition
	{
		get
		{
			if (_trash != null)
			{
				Vector3 fixPos = _trash.mainIsoObj.transform.position + new Vector3(0, 27, 0);
				Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(fixPos);
				float UItextPosX = ViewportPosition.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
				float UItextPosY = ViewportPosition.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;
				return new Vector2(UItextPosX, UItextPosY);
			}
			return Vector2.zero;
		}
	}
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		// The null checks below leave any value that is already assigned in place, and both
		// lookups run only when a FriendMainScene was found.
		maxStep = 10;
		friendMain = GameObject.Find("FriendMainScene").GetComponent<FriendMainScene>();
		if (friendMain != null)
		{
			if (_facilityDecoration == null)
			{
				// Only facilities with a collectItem qualify; the first match is used, and none
				// leaves it null.
				_facilityDecoration = friendMain.mapController.dicFacility.Values.Where(fd => fd.collectItem != null).FirstOrDefault();
			}


			if (_trash == null)
			{
				// Uses the first trash entry; stays null when there is none.
				_trash = friendMain.mapController.trashList.FirstOrDefault();
			}
		}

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
				// Input is released before the step is recorded, in the reverse order of the other
				// tutorial parts.
				_tm.needBlockInput = false;
				Singleton<TutorialManager>.Instance.FinishTutorialStep((int)TutorialManager.TutorialStep.FriendRequestPartTwo);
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
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_2"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -190, 0);
						SetButtonPanelActive(true);
						_tm.needBlockInput = true;
						break;
					case 1:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = Vector3.one;
						}
						// The getter is read when this step runs, so the box follows the trash's
						// current on-screen spot rather than a position cached at Start.
						SetNoticeBoxPosition(_trashTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(90, 150), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 2:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = Vector3.one;
						}
						// If no facility qualified in Start, the getter returns zero and the box
						// is placed at that position.
						SetNoticeBoxPosition(_facilityDecoTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(90, 180), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_3"), string.Empty);
						SetButtonPanelActive(false);
						break;
					case 3:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_4"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 4:
						// This is the same fixed spot as in the add-friend tutorials, with the
						// usual 50 unit iPhone X shift.
						fixPos = new Vector2(173, 68);
						if (_tm.iphonexScreenSize)
						{
							fixPos = new Vector2(223, 68);
							transform.localScale = Vector3.one;
						}
						SetNoticeBoxPosition(fixPos, 0, 0, 0, 0);
						SetDelayImageNoticeBox(new Vector2(100, 110), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 5:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_5"), string.Empty);
						SetButtonPanelActive(true);
						break;
					// Steps 5 to 7 are three dialogue lines in a row, each with a zero first
					// Vector2 and the button panel shown.
					case 6:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_6"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 7:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_7"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 8:
						// A small 60 by 60 box at a fixed position comes before the closing line
						// in step 9.
						SetNoticeBoxPosition(new Vector2(532, 277), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(60, 60), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 9:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_friendRequest_8"), string.Empty);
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
