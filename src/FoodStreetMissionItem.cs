/*
 * Shows one food street mission as a card: a countdown while the mission has not started, and
 * otherwise its score, rewards and required ingredients. Setting foodStreetMissionData to a
 * non-null value starts a redraw coroutine, and setting it to null destroys the card. Update
 * counts remainTime down each frame and redraws once it crosses zero. Serve and cancel clicks go
 * to the owner through buttonCallback. An ingredient's invite button opens a friend popup whose
 * confirm goes up through inviteFriendCallback. MissionAnimation swings the paper away, then Reset
 * reapplies the stored data through the property and fades the card back in.
 */
using Dorretra.Network;
using System;
using UnityEngine.UI;
using SolneNo.UI_Page;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SolneNo.Localization;

public class FoodStreetMissionItem : MonoBehaviour {
	public GameObject foodStreetMissionRequireItemGO;

	public Text textScore;
	public Text textReward;
	public Text textExp;
	public Text textNextMissionTime;
	public Image imagePaper;
	public Button buttonServe;
	public Button buttonCancel;
	public Transform requirementContent;
	public Transform missionContent;

	/// <summary>
	/// Required-ingredient cards keyed by item id, rebuilt on every redraw; the keys come from
	/// missionItemsDic, so Add never meets a duplicate.
	/// </summary>
	private Dictionary<int, FoodStreetMissionRequireItem> _dicRequire = new Dictionary<int, FoodStreetMissionRequireItem>();
	/// <summary>
	/// Seconds until the mission starts; Update only counts down while this is positive, so a
	/// mission already open leaves it idle.
	/// </summary>
	private float remainTime;
	private bool showNextMission;

	/// <summary>
	/// Written directly by MissionAnimation so the old content stays visible while the paper
	/// leaves; the property setter is what triggers a redraw.
	/// </summary>
	private FoodStreetMissionData _foodStreetMissionData;
	public FoodStreetMissionData foodStreetMissionData {
		get { return _foodStreetMissionData; }
		set {
			if (value != null) {
				_foodStreetMissionData = value;
				StartCoroutine(UpdateFoodStreetMissionContent());
			} else {
				Destroy(gameObject);
			}
		}
	}

	public Action<Button, FoodStreetMissionItem> buttonCallback;// button, foodStreetMissionItem
	public Action<int, int, int> inviteFriendCallback;// friendId, itemId, amount
	/// <summary>
	/// Reset to true on each redraw and cleared by any ingredient held in fewer than required; the
	/// page reads it to choose between serving and offering to pay.
	/// </summary>
	public bool canServe = true;
	private CanvasGroup canvasGroupImageBg;
	/// <summary>
	/// Stays -1 until the first open-mission redraw copies the reward.
	/// </summary>
	public int rewardExp = -1;

	void Start() {
		if (textScore == null) {
			textScore = transform.Find("ImagePaper/TextScoreTitle/TextScore").GetComponent<Text>();
		}
		if (textReward == null) {
			textReward = transform.Find("ImagePaper/TextReward").GetComponent<Text>();
		}
		if (textExp == null) {
			textExp = transform.Find("ImagePaper/TextExp").GetComponent<Text>();
		}
		if (textNextMissionTime == null) {
			textNextMissionTime = transform.Find("TextNextMissionTime").GetComponent<Text>();
		}
		if (buttonServe == null) {
			buttonServe = transform.Find("ImagePaper/ButtonServe").GetComponent<Button>();
		}
		if (buttonCancel == null) {
			buttonCancel = transform.Find("ButtonCancel").GetComponent<Button>();
		}
		if (requirementContent == null) {
			requirementContent = transform.Find("ImagePaper/GridLayoutRequirement");
		}

		// imagePaper has no lookup fallback, so it must be assigned before Start or this line
		// throws.
		if (canvasGroupImageBg == null) {
			canvasGroupImageBg = imagePaper.GetComponent<CanvasGroup>();
		}

		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;

		// Removed again in OnDestroy so a destroyed card is not called after a re-login.
		SimpleBroadcastEvent.eventOnReLoginUpdate += ReLoginUpdate;
	}

	void Update() {
		if (remainTime > 0) {
			if (showNextMission) {
				// Formats seconds through a DateTime built from the ticks, e.g. 125.4 s gives
				// "02:05".
				TimeSpan duration = TimeSpan.FromSeconds(remainTime);
				DateTime time = new DateTime(duration.Ticks);
				textNextMissionTime.text = time.ToString("mm:ss");
			}
			remainTime -= Time.deltaTime;

			// Redraws only on the frame the countdown crosses zero; a card that was counting down
			// has its paper faded in from transparent over 0.5 s.
			if (remainTime <= 0) {
				if (showNextMission) {
					canvasGroupImageBg.alpha = 0;
					canvasGroupImageBg.DOFade(1, 0.5f);
				}
				StartCoroutine(UpdateFoodStreetMissionContent());
			}
		}
	}

	void OnDestroy() {
		SimpleBroadcastEvent.eventOnReLoginUpdate -= ReLoginUpdate;
	}

	/// <summary>
	/// A mission that starts later shows only the countdown to it; an open one shows its score,
	/// rewards and each required item against the free stock, and can be served only when all are held.
	/// </summary>
	private IEnumerator UpdateFoodStreetMissionContent() {
		// Waits one frame so that Start, which fills in the references used below, has run on a
		// card that was just instantiated.
		yield return 0;

		// For example, a startAt 100 s after serverTime gives 100, so only the countdown text
		// shows.
		remainTime = (float)(_foodStreetMissionData.startAt - Singleton<GameDataManager>.Instance.serverTime);
		showNextMission = remainTime > 0;
		imagePaper.gameObject.SetActive(!showNextMission);
		buttonCancel.gameObject.SetActive(!showNextMission);
		textNextMissionTime.gameObject.SetActive(showNextMission);
		if (showNextMission) {
			yield break;
		}

		textScore.text = _foodStreetMissionData.score.ToString();
		textReward.text = _foodStreetMissionData.rewardCoin.ToString();
		textExp.text = _foodStreetMissionData.rewardExp.ToString();
		rewardExp = _foodStreetMissionData.rewardExp;

		foreach (Transform child in requirementContent) {
			Destroy(child.gameObject);
		}
		_dicRequire.Clear();
		canServe = true;
		foreach (KeyValuePair<int, int> pair in _foodStreetMissionData.missionItemsDic) {
			ItemInstanceData itemInstance = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId(pair.Key);
			// An item missing from inventory counts as held 0, e.g. required 2 with none held
			// makes canServe false.
			int amount = itemInstance != null ? itemInstance.amount : 0;
			FoodStreetMissionRequireItem requireItem = Instantiate(foodStreetMissionRequireItemGO).GetComponent<FoodStreetMissionRequireItem>();
			requireItem.transform.SetParent(requirementContent, false);
			requireItem.UpdateContent(pair.Key, pair.Value, amount);
			requireItem.callback = OnInviteFriend;
			_dicRequire.Add(pair.Key, requireItem);
			if (amount < pair.Value) {
				canServe = false;
			}
		}
	}

	public void OnInviteFriend(int itemId) {
		PopupFoodStreetInviteFriend popup = PageManager.OpenPopup(PageManager.popupResourcesPath + "PopupFoodStreetInviteFriend", 0.3f, PopupPage.PopupTag.Normal) as PopupFoodStreetInviteFriend;
		popup.itemData = Singleton<GameDataManager>.Instance.GetItemDataById(itemId);
		popup.popupResultButton = OnPopupButtonClick;
	}

	/// <summary>
	/// Only a confirm is forwarded, passing the friend chosen in the popup, its item and its
	/// amount.
	/// </summary>
	public void OnPopupButtonClick(PopupPage popup, Button button) {
		if (button.name == "ButtonConfirm" && inviteFriendCallback != null) {
			PopupFoodStreetInviteFriend selectFriendPopup = popup as PopupFoodStreetInviteFriend;
			inviteFriendCallback(selectFriendPopup.selectedFriendData.id, selectFriendPopup.itemData.id, selectFriendPopup.amount);
		}
	}

	public void OnButtonClick(Button button) {
		// Clicks are ignored while the swap animation runs and while the card is only a countdown.
		if (isAnimating) {
			return;
		}
		if (buttonCallback != null && !showNextMission) {
			buttonCallback(button, this);
		}
	}

	bool isAnimating = false;
	/// <summary>
	/// Timeline: tilt to -5° over 0.2 s and then to -20° over 0.3 s; from 0.2 s the paper also
	/// slides down-left and fades out. Reset runs at 0.5 s, then the paper fades back in over 0.5
	/// s, so the whole swap takes 1 s.
	/// </summary>
	public void MissionAnimation(FoodStreetMissionData data) {
		_foodStreetMissionData = data;
		isAnimating = true;
		Sequence seq = DOTween.Sequence();
		seq.Append(imagePaper.rectTransform.DORotate(new Vector3(0, 0, -5), 0.2f));
		seq.Append(imagePaper.rectTransform.DORotate(new Vector3(0, 0, -20), 0.3f));
		seq.Insert(0.2f, imagePaper.rectTransform.DOAnchorPos(new Vector3(-50, -160f, 0), 0.3f));
		seq.Insert(0.2f, canvasGroupImageBg.DOFade(0, 0.3f));
		seq.AppendCallback(Reset);
		seq.Append(canvasGroupImageBg.DOFade(1, 0.5f));
		seq.OnComplete(() => {
			isAnimating = false;
		});
	}

	/// <summary>
	/// Puts the paper back at its resting place and reassigns the stored data through the property,
	/// which redraws the card or destroys it when the data is null.
	/// </summary>
	private void Reset() {
		imagePaper.rectTransform.anchoredPosition = new Vector3(2, -67f, 0);
		imagePaper.rectTransform.localRotation = new Quaternion(0, 0, 0, 0);
		foodStreetMissionData = _foodStreetMissionData;
	}

	public void Refresh() {
	}

	/// <summary>
	/// Redraws with the data already held; a card that has never received data is skipped.
	/// </summary>
	void ReLoginUpdate() {
		if (_foodStreetMissionData != null) {
			StartCoroutine(UpdateFoodStreetMissionContent());
		}
	}
}
