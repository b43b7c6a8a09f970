/*
 * Runs a fifteen-step shop tutorial panel in which each effective TutorialNext call configures the
 * step at currentStep and increments it. The call after step 14 clears the input block, marks
 * tutorial step 1 finished and destroys the panel. Steps 1 to 5, 6 to 9 and 10 to 13 cycle through
 * the same kinds of highlight, and each round ends on the drop-button target beside the main
 * scene's edit button. On iPhone X sized screens some highlights shift 50 units in x, and the
 * panel's scale switches between 1 and 0.9 from step to step.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialShop: TutorialPanel
{
	
	public TutorialShop():base() {}

	/// <summary>
	/// Spot for the drop-button highlight: the edit button's local position shifted by (-90, 180),
	/// with z dropped in the conversion to Vector2. For example, an edit button at (300, -200)
	/// gives (210, -20). With no mainScene on the manager it falls back to (0, 0). It is computed
	/// on every read, so it follows the button's position at that step.
	/// </summary>
	private Vector2 dropButtonTargetPosition
	{
		get {
			if (Singleton<TutorialManager>.Instance.mainScene != null) {
				Vector3 buttonPosition = Singleton<TutorialManager>.Instance.mainScene.editButton.GetComponent<RectTransform> ().localPosition + new Vector3 (-90f, 180f, 0f);
				return buttonPosition;
			}
			return Vector2.zero;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start ()
	{
		// Fifteen configured steps, 0 to 14.
		maxStep = 15;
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
			// Input is unblocked and tutorial step 1 marked finished before the panel destroys
			// itself.
			if (currentStep == maxStep) {
				m.needBlockInput = false;
				Singleton<TutorialManager>.Instance.FinishTutorialStep (1);
				Destroy (gameObject);
			} else {
				// Reset on every call; only cases 1, 6, 10 and 14 fill it, starting from the
				// default position and replacing it on iPhone X sized screens.
				Vector2 pos = Vector2.zero;
				switch (currentStep) 
				{
				case 0:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_shop_1"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3 (77f, -190f, 0f);
					SetButtonPanelActive (true);
					m.needBlockInput = true;
					break;
				case 1:
					pos = new Vector2 (65f, 68f);
					// On iPhone X sized screens the box moves from x 65 to 115 and the panel is
					// drawn at full scale. The list highlights in cases 2, 7 and 11 shrink it to
					// 0.9 until a later case restores 1.
					if (m.iphonexScreenSize) {
						pos = new Vector2 (115f, 68f);
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (pos, 0f, 0f, 0f, 0f);
					SetDelayImageNoticeBox (new Vector2 (100f, 110f), default(Vector2), 0.2f);
					// Steps 1, 4 and 7 to 13 show the highlight alone, with the talking panel
					// hidden.
					SetTalkingPanelActive (false);
					break;
				case 2:
					if (m.iphonexScreenSize) {
						transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					}
					SetNoticeBoxPosition (new Vector2 (-450f, -48f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (200f, 90f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText ("Tutorial_shop_2"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (170f, -190f), 0.2f);
					SetButtonPanelActive (true);
					break;
				case 3:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_shop_3"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (77f, -195f), 0.2f);
					SetButtonPanelActive (true);
					break;
				case 4:
					SetNoticeBoxPosition (new Vector2 (-169f, -246f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (175f, 62f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 5:
					if (m.iphonexScreenSize)
					{
						transform.localScale = Vector3.one;
					}
					// Step 5 points at the drop-button target with a 65 by 65 box and hides the
					// button panel.
					SetNoticeBoxPosition (dropButtonTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (65f, 65f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_shop_4"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3 (77f, -190f, 0f);
					SetButtonPanelActive (false);
					break;
				case 6:
					// Steps 6 and 10 highlight the same spot as step 1 but six units lower, y 62
					// instead of 68.
					pos = new Vector2 (65f, 62f);
					if (m.iphonexScreenSize) {
						pos = new Vector2 (115f, 62f);
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (pos, 0f, 0f, 0f, 0f);
					SetDelayImageNoticeBox (new Vector2 (100f, 110f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_shop_5"), string.Empty);
					_talkingPanel.transform.DOLocalMove (new Vector2 (170f, -190f), 0.2f);
					SetButtonPanelActive (false);
					break;
				case 7:
					if (m.iphonexScreenSize) {
						transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					}
					// Steps 7 and 11 highlight (-450, -137), 89 units below step 2's (-450, -48)
					// box; steps 8 and 12 repeat step 4's box.
					SetNoticeBoxPosition (new Vector2 (-450f, -137f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (200f, 90f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 8:
					SetNoticeBoxPosition (new Vector2 (-169f, -246f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (175f, 62f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 9:
					if (m.iphonexScreenSize)
					{
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (dropButtonTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (65f, 65f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 10:
					pos = new Vector2 (65f, 62f);
					if (m.iphonexScreenSize) {
						pos = new Vector2 (115f, 62f);
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (pos, 0f, 0f, 0f, 0f);
					SetDelayImageNoticeBox (new Vector2 (100, 110f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 11:
					if (m.iphonexScreenSize) {
						transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
					}
					SetNoticeBoxPosition (new Vector2 (-450f, -137f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (200f, 90f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 12:
					SetNoticeBoxPosition (new Vector2 (-169f, -246f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (175f, 62f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 13:
					if (m.iphonexScreenSize)
					{
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (dropButtonTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (65f, 65f), default(Vector2), 0.2f);
					SetTalkingPanelActive (false);
					break;
				case 14:
					// The final highlight uses different last arguments (1, 0, 1, 0) with a
					// negative x. On iPhone X sized screens x goes from -55 to -105, a 50-unit
					// shift like the +50 of cases 1, 6 and 10 but in the opposite direction.
					pos = new Vector2 (-55f, 60f);
					if (m.iphonexScreenSize) {
						pos = new Vector2 (-105f, 60f);
						transform.localScale = Vector3.one;
					}
					SetNoticeBoxPosition (pos, 1f, 0f, 1f, 0f);
					SetDelayImageNoticeBox (new Vector2 (100f, 110f), default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_shop_6"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3 (17f, -190f, 0f);
					SetButtonPanelActive (false);
					break;
				default:
					break;
				}
				currentStep++;
			}
		}
	}
}
