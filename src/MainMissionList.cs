/*
 * Fills a scroll view with one MainMissionItem per mission from the user data and forwards row
 * clicks, paired with this list, to onMissionItemClicked; the background can be faded with a
 * tween.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainMissionList : MonoBehaviour
{
    public GameObject mainMissionItemPrefab;
    public Image bgImage;
    public ScrollRect scrollRect;
    public bool showTag;

    public List<MissionData> missionList;

    public Action<MainMissionList, MainMissionItem> onMissionItemClicked;

    void Start()
    {
	
    }

    void Update()
    {
	
    }

    public void FadeBg(float endValue, float duration)
    {
        bgImage.DOFade(endValue, duration);
    }

    /// <summary>
    /// Rebuilds from scratch: old rows are destroyed at frame end and missionList is replaced.
    /// showTag is copied before missionData because the missionData setter draws the tag at once.
    /// </summary>
    public void UpdateMissionList()
    {
        foreach (Transform child in scrollRect.content)
        {
            Destroy(child.gameObject);
        }

        UserData ud = Singleton<GameDataManager>.Instance.userData;
        missionList = ud.GetAllMissionList();

        foreach (MissionData md in missionList)
        {
            GameObject goChild = Instantiate(mainMissionItemPrefab, scrollRect.content);
            goChild.transform.localScale = Vector3.one;
            MainMissionItem mmi = goChild.GetComponent<MainMissionItem>();
            mmi.showTag = showTag;
            mmi.missionData = md;
            mmi.onItemclicked = OnMissionClicked;
        }
    }

    void OnMissionClicked(MainMissionItem item)
    {
        if (onMissionItemClicked != null)
        {
            onMissionItemClicked(this, item);
        }
    }
}
