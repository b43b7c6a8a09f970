/*
 * Runs a five-step ranking tutorial panel. Each TutorialNext call not held back by
 * _talkingPanel.isUpdateText configures the step at currentStep and increments it. The call after
 * step 4 records the Ranking feature with the tutorial manager and destroys the panel. Input
 * blocking is switched on at step 0 and off at step 4, while the last text is still showing.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialRanking : TutorialPanel
{
	public TutorialRanking():base() {}

	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start ()
	{
		maxStep = 5;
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
			// Reached on the sixth effective call, after cases 0 to 4 have run; the feature status
			// is updated before the object is destroyed.
			if (currentStep == maxStep) {
				Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.Ranking);
				Destroy (gameObject);
			} else {
				TutorialManager m = TutorialManager.Instance;
				switch (currentStep) {
				case 0:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					SetButtonPanelActive (true);
					// Each step passes two localized strings to the talking panel: the message and
					// a matching next-step text.
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_ranking_1"), m.GetTutorialLocalizeText ("Tutorial_ranking_nextstep1"));
					_talkingPanel.transform.localPosition = new Vector3 (220f, -229f, 0f);
					_talkingPanel.gameObject.SetActive (true);
					m.needBlockInput = true;
					break;
				case 1:
					SetNoticeBoxPosition (new Vector2 (-20f, -258f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (950f, 95f), default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_ranking_2"), m.GetTutorialLocalizeText ("Tutorial_ranking_nextstep2"));
					// DOLocalMove tweens the talking panel to its new spot over 0.2 seconds
					// instead of jumping; step 2 moves it back to (222, -229), where step 0 placed
					// it.
					_talkingPanel.transform.DOLocalMove (new Vector2(222f, -5), 0.2f);
					break;
				case 2:
					SetNoticeBoxPosition (new Vector2 (-20f, -64f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (950f, 320f), default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_ranking_3"), m.GetTutorialLocalizeText ("Tutorial_ranking_nextstep3"));
					_talkingPanel.transform.DOLocalMove (new Vector2(222f, -229f), 0.2f);
					break;
				case 3:
					// Steps 3 and 4 change only the text, so the highlight from step 2 stays in
					// place.
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_ranking_4"), m.GetTutorialLocalizeText ("Tutorial_ranking_nextstep4"));
					break;
				case 4:
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_ranking_5"), m.GetTutorialLocalizeText ("Tutorial_ranking_nextstep5"));
					m.needBlockInput = false;
					break;
				default:
					break;
				}
				currentStep++;
			}
		}
	}
}
