/*
 * Runs a two-step food truck tutorial driven by TutorialNext, passing each dialogue line to the
 * talking panel together with a second localized string. Step 0 shows the panel and blocks input,
 * and step 1 swaps the text and already lifts the block. The following call reports the CarMission
 * feature to the TutorialManager and destroys the panel.
 */
using UnityEngine;

public class TutorialCarMission : TutorialPanel
{
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		maxStep = 2;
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
			if (currentStep == maxStep)
			{
				Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.CarMission);
				Destroy(gameObject);
			}
			else
			{
				TutorialManager _tm = Singleton<TutorialManager>.Instance;
				switch (currentStep)
				{
					case 0:
						SetDelayImageNoticeBox(Vector2.zero, new Vector2(), 0.2f);
						SetButtonPanelActive(true);
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_foodtruck_1"), _tm.GetTutorialLocalizeText("Tutorial_foodtruck_nextstep1"));
						_talkingPanel.transform.localPosition = new Vector3(220, -229, 0);
						_talkingPanel.gameObject.SetActive(true);
						_tm.needBlockInput = true;
						break;
					case 1:
						_talkingPanel.InputText(_tm.GetTutorialLocalizeText("Tutorial_foodtruck_2"), _tm.GetTutorialLocalizeText("Tutorial_foodtruck_nextstep2"));
						// Input is unblocked here, one step before the panel goes away, so the
						// finishing branch never touches needBlockInput.
						_tm.needBlockInput = false;
						break;
					default:
						break;
				}
				currentStep++;
			}
		}
	}
}
