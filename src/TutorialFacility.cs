/*
 * Guides the player through a nine-step facility tutorial in which some steps point at a facility
 * in the world and others at fixed canvas spots. Start finds that facility, and each TutorialNext
 * call applies the placement, text and button state for currentStep once the talking panel has
 * finished writing. World-anchored steps set worldPosFactor first and then read
 * _facilityDecoTargetPosition, which projects the facility through the main camera onto canvas
 * coordinates. The call after step 8 unblocks input and destroys the panel without reporting a
 * finished step to the TutorialManager.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class TutorialFacility : TutorialPanel
{
	FacilityDecoration _facilityDecoration;
	/// <summary>
	/// Maps a world point to canvas units centred on the canvas middle: the viewport value, running
	/// from 0 to 1, is scaled by the rtCanvas size and then shifted back by half of that size. For
	/// example, on a 1334 wide canvas a viewport x of 0.75 gives 1000.5 - 667 = 333.5. Returns zero
	/// when no facility was found.
	/// </summary>
	Vector2 _facilityDecoTargetPosition
	{
		get
		{
			if (_facilityDecoration != null)
			{
				Vector3 fixPos = _facilityDecoration.mainIsoObj.transform.position + worldPosFactor;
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
		// When the main scene exists, this takes the first facility in the map's dictionary, which
		// needs at least one entry; otherwise it looks up an object by its clone name in the
		// hierarchy.
		maxStep = 9;
		if (_facilityDecoration == null)
		{
			if (Singleton<TutorialManager>.Instance.mainScene != null)
			{
				_facilityDecoration = Singleton<TutorialManager>.Instance.mainScene.mapController.dicFacility.Values.ToList<FacilityDecoration>()[0];
			}
			else
			{
				_facilityDecoration = GameObject.Find("Facility_1(Clone)").GetComponent<FacilityDecoration>();
			}
		}
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Vertical world offset added before projection. It must be assigned before
	/// _facilityDecoTargetPosition is read, because the getter uses whatever value is current.
	/// </summary>
	Vector3 worldPosFactor = Vector3.zero;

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
				switch (currentStep)
				{
					case 0:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = Vector3.one;
						}
						// An offset of 23 lifts the target above the facility's main object; step
						// 7 uses 52 for a point higher up.
						worldPosFactor = new Vector3(0f, 23f, 0f);
						SetNoticeBoxPosition(_facilityDecoTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(100, 130), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_facility_1"), string.Empty);
						_talkingPanel.transform.localPosition = new Vector3(77, -190, 0);
						SetButtonPanelActive(false);
						_tm.needBlockInput = true;
						break;
					case 1:
						// On iPhone X sized screens the scale alternates between one on
						// world-anchored steps and 0.9 on the others; steps that set neither, such
						// as 2 and 5, inherit the last value.
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_facility_2"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 2:
						SetNoticeBoxPosition(new Vector2(-378, -252.5f), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(170, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 3:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = Vector3.one;
						}
						worldPosFactor = new Vector3(0, 23f, 0);
						SetNoticeBoxPosition(_facilityDecoTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(100, 130), new Vector2(), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_facility_3"), string.Empty);
						SetButtonPanelActive(false);
						break;
					case 4:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetNoticeBoxPosition(new Vector2(244.5f,-116f), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(295, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 5:
						SetNoticeBoxPosition(new Vector2(-105, -107), 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(175, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 6:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_facility_4"), string.Empty);
						SetButtonPanelActive(true);
						break;
					case 7:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = Vector3.one;
						}
						worldPosFactor = new Vector3(0, 52f, 0);
						SetNoticeBoxPosition(_facilityDecoTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
						SetDelayImageNoticeBox(new Vector2(75, 65), new Vector2(), 0.2f);
						SetTalkingPanelActive(false);
						break;
					case 8:
						if (_tm.iphonexScreenSize)
						{
							transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						}
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(0, 0), 0.2f);
						SetTalkingPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_facility_5"), string.Empty);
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
