/*
 * Shows one day of the daily login calendar. UpdateContent labels the day and adds a reward icon
 * for each reward. It then compares the player's progress with this day to choose a state: later
 * days show plainly, earlier days show the dim overlay and finish mark, and the current day plays
 * a finish animation. When that animation completes, callback is invoked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DailyLoginItem : MonoBehaviour {
    // Parameters
    public Text textDay;
    public Transform rewardContent;
    public GameObject rewardItemGo;
    public Image imageDim;
    public Image imageFinish;
    /// <summary>
    /// Called only after the finish animation ends, so only the item for the current progress day
    /// calls it.
    /// </summary>
    public Action callback;

    void Start() {
        if (textDay == null) {
            textDay = this.transform.Find("TextDay").GetComponent<Text>();
        }
        if (rewardContent == null) {
            rewardContent = this.transform.Find("RewardContent");
        }
        if (imageDim == null) {
            imageDim = this.transform.Find("ImageDim").GetComponent<Image>();
        }
        if (imageFinish == null) {
            imageFinish = this.transform.Find("ImageFinish").GetComponent<Image>();
        }

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void UpdateContent (int progress, int day, List<DailyLoginRewardData> listDailyLoginRewardData) {
        // Two-digit day label, e.g. day 3 gives "DAY03".
        textDay.text = "DAY" + day.ToString("00");
        if (listDailyLoginRewardData != null) {
            foreach (DailyLoginRewardData dailyLoginRewardData in listDailyLoginRewardData) {
                RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
                rewardItem.rewardData = dailyLoginRewardData.rewardData;
                rewardItem.transform.SetParent(rewardContent, false);
                // Shows the reward's amount in white on the icon.
                rewardItem.SetAmount(dailyLoginRewardData.rewardData.amount, Color.white);
            }            
        }

        // E.g. with progress 3, day 3 animates, days 1 and 2 show as finished, and day 4 onward as
        // not finished.
        if (progress == day) {
            PlayFinish();
        } else if (progress > day) {
            Finished();
        } else {
            NotFinish();
        }
    }

    public void NotFinish () {
        imageDim.gameObject.SetActive(false);
        imageFinish.gameObject.SetActive(false);
    }

    public void Finished () {
        imageDim.gameObject.SetActive(true);
        imageFinish.gameObject.SetActive(true);
    }

    public void PlayFinish () {
        // Both images hide, then after a 1.5 second pause they reappear. The dim overlay fades in
        // from transparent over 0.2 seconds, while the finish mark shrinks from three times its
        // size, starting at 1.5 seconds.
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(()=>{
            imageDim.gameObject.SetActive(false);
        });
        seq.AppendCallback(()=>{
            imageFinish.gameObject.SetActive(false);
        });
        seq.AppendInterval(1.5f);
        seq.AppendCallback(()=>{
            imageDim.gameObject.SetActive(true);
        });
        seq.AppendCallback(()=>{
            imageFinish.gameObject.SetActive(true);
        });
        seq.Append(imageDim.DOFade(0, .2f).From());
        seq.Insert(1.5f, imageFinish.transform.DOScale(3, .2f).From());
        seq.OnComplete(FinishComplete);

        seq.Play();
    }

    /// <summary>
    /// Runs at the end of the sequence, after both reveal tweens.
    /// </summary>
    public void FinishComplete () {
        if (callback != null) {
            callback();
        }
    }
}
