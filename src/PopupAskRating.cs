/*
 * Shows a rating request whose banner sprite is chosen by language on Awake. Confirming asks the
 * server for the rating reward and opens the app store page. Closing through the output button
 * first saves two PlayerPrefs keys: a not-today flag and the current day of the month.
 */
using Dorretra.Network;
using Dorretra.Util;
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupAskRating : PopupPage
{
    public Sprite spriteContentSC;
    public Sprite spriteContentEN;
    public Image imageContent;

    protected override void Awake()
    {
        base.Awake();
        if(imageContent == null)
        {
            imageContent = transform.Find("ImageBg/BannerContent/Image").GetComponent<Image>();
        }

        // Chinese variants other than "S_Chinese" keep whatever sprite the Image already has.
        // Every non-Chinese language gets the English sprite.
        if(Localization.language.Contains("Chinese"))
        {
            if(Localization.language == "S_Chinese")
            {
                imageContent.sprite = spriteContentSC;
            }
        }
        else
        {
            imageContent.sprite = spriteContentEN;
        }
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);
        switch (button.name)
        {
            case "ButtonConfirm":
                // The callback target is the current main page cast to MainScene, so this call
                // needs a MainScene to be the current main page; any other page type makes the
                // cast throw.
                Singleton<DessertRequest>.Instance.CallAPI(DessertURL.USER_CLAIM_RATING_REWARD, new Dictionary<string, string>(), (IRequestCallBack)(MainScene)Singleton<PageManager>.Instance.currMainPage, true, true, true);
                Application.OpenURL(Util.GetAppStoreUrl());
                break;
            default:
                break;
        }
    }

    public override void OutputButtonClick(Button button)
    {
        PlayerPrefs.SetInt("RatingPopupNotShowToday", 1);
        // Only the day of the month (1 to 31) is stored, not the month or year.
        PlayerPrefs.SetInt("RatingPopupNotShowTodayDate", System.DateTime.Now.Day);
        PlayerPrefs.Save();
        base.OutputButtonClick(button);
    }
}
