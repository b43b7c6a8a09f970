/*
 * Shows a news popup with a banner image loaded from a URL and a toggle to suppress it for the
 * day. SetContent must be called with the news data before the back button or banner is used,
 * since both read it. After the opening transition, banner clicks are ignored for delayClick
 * seconds, counted down in Update. A banner click either runs an in-game action named after an
 * "action:" prefix or opens the redirect URL externally.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dorretra.Network;
using SimpleJSON;
using SolneNo;
using SolneNo.UI_Page;

public class NewsPage : SubPage
{
    public RawImage rawImageBanner;
    private NewsData newsData;
    private bool dontShowAgainToday = false;
    private float _delayClick;
    /// <summary>
    /// Seconds of click lockout applied each time the page finishes its opening transition;
    /// _delayClick holds the time still remaining.
    /// </summary>
    public float delayClick = 2f;

    protected override void Awake()
    {
        base.Awake();
        if (rawImageBanner == null)
        {
            rawImageBanner = transform.Find("ImageBg/RawImageBanner").GetComponent<RawImage>();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_delayClick > 0)
        {
            _delayClick -= Time.deltaTime;
        }
    }

    public void SetContent(NewsData data)
    {
        newsData = data;

        // An empty bannerUrl leaves the RawImage unchanged; otherwise the image is fetched
        // asynchronously in a coroutine running on this page.
        if (data.bannerUrl != string.Empty)
        {
            StartCoroutine(DessertRequest.Instance.LoadImageFromUrlAutoUpdate(rawImageBanner, data.bannerUrl));
        }
    }

    public override void OnTransitionEnd(PageTransitionData transitionData)
    {
        base.OnTransitionEnd(transitionData);
        _delayClick = delayClick;
    }

    public override void PageBtnClick(Button button)
    {
        base.PageBtnClick(button);
        switch (button.name)
        {
            case "ButtonBack":
                // Both keys are suffixed with the news id, so each news entry keeps its own flag;
                // only the day of the month is stored, e.g. 15, not the month or year.
                PlayerPrefs.SetInt("NewsNotShowToday_" + newsData.id.ToString(), dontShowAgainToday ? 1 : 0);
                PlayerPrefs.SetInt("NewsNotShowTodayDate_" + newsData.id.ToString(), DateTime.Now.Day);
                PlayerPrefs.Save();
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
            default:
                break;
        }
    }

    public void OnValueChanged(Toggle toggle)
    {
        dontShowAgainToday = toggle.isOn;
    }

    public void OnBannerClick()
    {
        if (_delayClick > 0)
        {
            return;
        }
        if(!string.IsNullOrEmpty(newsData.redirectUrl))
        {
            if(newsData.redirectUrl.StartsWith("action:"))
            {
                // Replace strips the prefix, so "action:lucky_draw" becomes "lucky_draw"; any
                // action not listed below does nothing.
                switch (newsData.redirectUrl.Replace("action:", string.Empty))
                {
                    case "play_ads":
                        ((MainScene)mainPage).ShowUnityAds();
                        break;
                    case "lucky_draw":
                        OpenPage(PageManager.pageResourcesPath + "LuckyDrawPage");
                        break;
                    case "payment":
                        InAppPaymentPage page = OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage") as InAppPaymentPage;
                        page.displayTap = InAppPaymentPage.DisplayTab.REAL_COIN;
                        break;
                    case "app_store":
                        // Claims the rating reward through the API and then opens the store page
                        // straight away, without waiting for the response.
                        DessertRequest.Instance.CallAPI(DessertURL.USER_CLAIM_RATING_REWARD, new System.Collections.Generic.Dictionary<string, string>(), (MainScene)mainPage, true, true, true);
                        Application.OpenURL(Dorretra.Util.Util.GetAppStoreUrl());
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Application.OpenURL(newsData.redirectUrl);
            }
        }
    }
}
