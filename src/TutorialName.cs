/*
 * Drives a five-step tutorial panel that teaches the player to pick a name and sends that name to
 * the server. Each TutorialNext call configures the step at currentStep and then increments it,
 * and the call after step 4 destroys the panel. Step 3 shows the name field, and ending an edit
 * there advances the tutorial while the manager is in tutorial step 0, sub-step 4. Step 4 adds the
 * confirm button. Clicking it posts the name and, at sub-step 5, finishes tutorial step 0 and
 * lifts the input block set at step 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;

public class TutorialName : TutorialPanel, IRequestCallBack
{
	public InputField inputFieldName;
	public Button buttonConfirm;

	public TutorialName():base() {}

	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start ()
	{
		// Five configured steps, 0 to 4; TutorialNext destroys the panel once currentStep reaches
		// this value.
		maxStep = 5;
		base.Start();
		// Both listeners ignore the string argument and read inputFieldName.text directly.
		inputFieldName.onValueChanged.AddListener (a => {
			InputFieldOnValueChanged();
		});
		inputFieldName.onEndEdit.AddListener (a => {
			InputFieldOnEndEdit();
		});
	}

	protected override void Update()
	{
		base.Update();
	}

	void InputFieldOnValueChanged()
	{
		// Strips every trailing space as soon as the last character is a space, so the name never
		// ends in one: "Ann  " becomes "Ann", and a field of only spaces becomes empty. Leading
		// and inner spaces are kept. Assigning text can raise onValueChanged again, but that pass
		// finds no trailing space and stops.
		if (inputFieldName.text.Length > 0) {
			char lastChar = inputFieldName.text.ToCharArray () [inputFieldName.text.Length - 1];
			if (lastChar == ' ') {
				inputFieldName.text = inputFieldName.text.TrimEnd (' ');
			}
		}
	}

	void InputFieldOnEndEdit()
	{
		// Runs when editing ends; the confirm button is made interactable only for non-empty text.
		buttonConfirm.interactable = (inputFieldName.text.Length > 0);
		// Advances only while the tutorial is in step 0 and the manager's CurrentStep() reports 4;
		// outside that state an edit just toggles the button.
		if (inputFieldName.text.Length > 0 && TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.tutorialStep == 0 && TutorialManager.Instance.CurrentStep () == 4)
		{
			TutorialManager.Instance.TutorialNext ();
		}
	}

	public void OnButtonComfirmClick()
	{
		Dictionary<string, string> para = new Dictionary<string, string> ();
		para.Add ("name",inputFieldName.text);
		// The rename request is sent on every click, in the tutorial or not, with this object as
		// the callback.
		DessertRequest.Instance.CallAPI (DessertURL.USER_EDIT_NAME, para, this, true, true, true);
		// At manager sub-step 5 the click calls the manager's TutorialNext, marks tutorial step 0
		// finished and clears the needBlockInput flag that case 0 of this panel set.
		if (TutorialManager.Instance.IsTutorial() && TutorialManager.Instance.tutorialStep == 0 && TutorialManager.Instance.CurrentStep () == 5) {
			TutorialManager.Instance.TutorialNext ();
			TutorialManager.Instance.FinishTutorialStep (0);
			TutorialManager.Instance.needBlockInput = false;
		}
	}

	public override void TutorialNext()
	{
		base.TutorialNext ();
		// While _talkingPanel.isUpdateText is true nothing is configured and currentStep does not
		// advance, so that call is spent without moving on.
		if (!_talkingPanel.isUpdateText) {
			// Example: after five calls have run cases 0 to 4, currentStep is 5, and the sixth
			// call destroys the panel instead of configuring a step.
			if (currentStep == maxStep) {
				Destroy (gameObject);
			} else {
				TutorialManager m = TutorialManager.Instance;
				switch (currentStep) {
				case 0:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					SetTalkingPanelActive (true);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_name_1"), string.Empty);
					_talkingPanel.transform.localPosition = new Vector3 (77f, -190f, 0f);
					SetButtonPanelActive (true);
					// Cases 0 to 2 are text-only steps: the input field and confirm button stay
					// hidden and the button panel is shown.
					inputFieldName.gameObject.SetActive (false);
					buttonConfirm.gameObject.SetActive (false);
					m.needBlockInput = true;
					break;
				case 1:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_name_2"), string.Empty);
					SetButtonPanelActive (true);
					inputFieldName.gameObject.SetActive (false);
					buttonConfirm.gameObject.SetActive (false);
					break;
				case 2:
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_name_3"), string.Empty);
					SetButtonPanelActive (true);
					inputFieldName.gameObject.SetActive (false);
					buttonConfirm.gameObject.SetActive (false);
					break;
				case 3:
					// Step 3 highlights a 370 by 70 box at (0, 76) and shows the input field
					// without the confirm button, so the player types first.
					SetNoticeBoxPosition (new Vector2 (0f, 76f), 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (new Vector2 (370f, 70f), default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_name_4"), string.Empty);
					SetButtonPanelActive (false);
					inputFieldName.gameObject.SetActive (true);
					buttonConfirm.gameObject.SetActive (false);
					break;
				case 4:
					// Step 4 resets the box to zero size at the origin and shows both the field
					// and the confirm button.
					SetNoticeBoxPosition (Vector2.zero, 0.5f, 0.5f, 0.5f, 0.5f);
					SetDelayImageNoticeBox (Vector2.zero, default(Vector2), 0.2f);
					_talkingPanel.InputText (m.GetTutorialLocalizeText("Tutorial_name_5"), string.Empty);
					SetButtonPanelActive (false);
					inputFieldName.gameObject.SetActive (true);
					buttonConfirm.gameObject.SetActive (true);
					break;
				default:
					break;
				}
				currentStep++;
			}
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (Dorretra.Network.RequestQueueItem request, SimpleJSON.JSONNode jsonNode)
	{
		// The server response is not read; the callback returns Continue for every request.
		return RequestCallbackResult.Continue;
	}
}
