/*
 * Loads the tutorial prefab matching the user's tutorialStep, forwards step commands to the
 * TutorialPanel on it, and reports finished steps to the server. ShowTutorial or
 * ShowTutorialByFeature builds a Resources path, and LoadTutorial instantiates it under the
 * Canvas, replacing any earlier one. TutorialNext, TutorialSetStep, SetNoticeBoxPosition and
 * CurrentStep then act on that instance. FinishTutorialStep sends the step with stepParam, and the
 * request callback loads the next prefab, closes the tutorial at End or forwards a lucky draw
 * result. Feature tutorials are tracked separately, as 0 or 1 flags in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dorretra.Network;
using SimpleJSON;

public class TutorialManager : Singleton<TutorialManager>, IRequestCallBack
{
    /// <summary>
    /// Feature keys join this prefix with the enum's integer value, so CarMission uses
    /// TUTORIAL_FEATURE_0 and Ranking TUTORIAL_FEATURE_1.
    /// </summary>
    const string TUTORIAL_FEATURE_PREFIX = "TUTORIAL_FEATURE_";

    /// <summary>
    /// Language the cached dictionary was built for; a mismatch with the current localization
    /// language forces a reload in GetTutorialLocalizeText.
    /// </summary>
    string tutLanguage = string.Empty;

	/// <summary>
	/// The one tutorial instance at a time; the forwarding methods do nothing while it is null.
	/// </summary>
	private GameObject _tutorialGo;
    public MainScene mainScene;
    RectTransform _rtCanvas;
    public bool needBlockInput;
    public bool iphonexScreenSize;
    /// <summary>
    /// What a step did on this side only, named as the ordinary requests name it (the supplier's
    /// orders as item_id_SLOT, the facility's as facility_instance_id and recipe_id); sent with
    /// the step's completion.
    /// </summary>
    public Dictionary<string, string> stepParam = new Dictionary<string, string>();

    private Dictionary<string, string> _dictLanguageData;

    private MissionPage missionPage;
    private LuckyDrawPage luckyDrawPage;

    /// <summary>
    /// Stored on GameDataManager's user data, not here; FinishTutorialStep raises it locally only
    /// for steps 7 and 9.
    /// </summary>
    public int tutorialStep
    {
        get
        {
            return Singleton<GameDataManager>.Instance.userData.tutorialStep;
        }
    }

    /// <summary>
    /// Resolved once and cached: the main scene's canvas when mainScene is set, otherwise the
    /// object named Canvas.
    /// </summary>
    public RectTransform rtCanvas
    {
        get
        {
            if (_rtCanvas == null)
            {
                if (mainScene != null)
                {
                    _rtCanvas = mainScene.rtCanvas;
                }
                else
                {
                    _rtCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
                }
            }
            return _rtCanvas;
        }
    }

    /// <summary>
    /// Marks every feature done, saving PlayerPrefs once per feature.
    /// </summary>
    public void CompleteAllTutorial()
    {
        foreach (TutorialFeature feature in Enum.GetValues(typeof(TutorialFeature)))
        {
            FinishTutorialFeature(feature);
        }
    }

    public void ClearLanguageData()
    {
        if(_dictLanguageData != null)
        {
            _dictLanguageData.Clear();
        }
    }

    /// <summary>
    /// Values run from Name = 0 to End = 12; ShowTutorial maps each but End to a prefab, and
    /// IsTutorial treats any value under 12 as still in the tutorial.
    /// </summary>
    public enum TutorialStep
    {
		Name = 0,
		Shop,
		Supplier,
		Facility,
		LuckyDraw,
        Staff,
        Storage,
        AddFriendPartOne,
        AddFriendPartTwo,
        FriendRequestPartOne,
        FriendRequestPartTwo,
        Transaction,
        End
    }

    public enum TutorialFeature
    {
        CarMission,
        Ranking
    }

	public void ShowTutorial()
	{
		string path = "Prefabs/Tutorial/";

		switch ((TutorialStep)tutorialStep)
		{
			case TutorialStep.Name:
				path += "TutorialName";
				break;

			case TutorialStep.Shop:
				path += "TutorialShop";
				break;

			case TutorialStep.Supplier:
				path += "TutorialSupplier";
				break;

			case TutorialStep.Facility:
				path += "TutorialFacility";
				break;

			case TutorialStep.LuckyDraw:
				path += "TutorialLuckyDraw";
				break;

            case TutorialStep.Staff:
                path += "TutorialStaff";
                break;

            case TutorialStep.Storage:
                path += "TutorialStorage";
                break;

            case TutorialStep.AddFriendPartOne:
                path += "TutorialAddFriendPartOne";
                break;

            case TutorialStep.AddFriendPartTwo:
                path += "TutorialAddFriendPartTwo";
                break;

            case TutorialStep.FriendRequestPartOne:
                path += "TutorialFriendRequestPartOne";
                break;

            case TutorialStep.FriendRequestPartTwo:
                path += "TutorialFriendRequestPartTwo";
                break;

            case TutorialStep.Transaction:
                path += "TutorialTransaction";
                break;

            default:
				return;
		}

		LoadTutorial(path);
	}

    public void ShowTutorialByFeature(TutorialFeature feature)
    {
        // A missing key reads as 0, so a feature never finished shows its tutorial, while a stored
        // 1 skips it.
        bool showTutorial = (PlayerPrefs.GetInt(TUTORIAL_FEATURE_PREFIX + (int)feature, 0) == 0);
        if (showTutorial)
        {
            string path = "Prefabs/Tutorial/";

            switch (feature)
            {
                case TutorialFeature.CarMission:
                    path += "TutorialCarMission";
                    break;

                case TutorialFeature.Ranking:
                    path += "TutorialRanking";
                    break;
               
                default:
                    return;
            }

            LoadTutorial(path);
        }
    }

    public int GetTutorialFeatureStatus(TutorialFeature feature)
    {
        return PlayerPrefs.GetInt(TUTORIAL_FEATURE_PREFIX + (int)feature, 0);
    }

    /// <summary>
    /// Writes the same flag as FinishTutorialFeature but without calling PlayerPrefs.Save.
    /// </summary>
    public void UpdateTutorialFeatureStatus(TutorialFeature feature)
    {
        PlayerPrefs.SetInt(TUTORIAL_FEATURE_PREFIX + (int)feature, 1);
    }

    /// <summary>
    /// Path must name a GameObject prefab under a Resources folder; the old instance is destroyed
    /// first so only one panel is tracked.
    /// </summary>
    public void LoadTutorial(string path)
    {
        if (_tutorialGo != null)
        {
            GameObject.Destroy(_tutorialGo);
            _tutorialGo = null;
        }

        if (_tutorialGo == null)
        {
            _tutorialGo = GameObject.Instantiate(Resources.Load(path)) as GameObject;
        }

        // worldPositionStays false keeps the prefab's local layout relative to the Canvas instead
        // of preserving its world position.
        _tutorialGo.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").GetComponent<RectTransform>() , false);

        if(iphonexScreenSize)
        {
            _tutorialGo.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
    }

    public void FinishTutorialFeature(TutorialFeature feature)
    {
        PlayerPrefs.SetInt(TUTORIAL_FEATURE_PREFIX + (int)feature, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Deletes the flags so every feature tutorial shows again; nothing is saved here.
    /// </summary>
    public void ResetTutorialFeature()
    {
        foreach (TutorialFeature feature in Enum.GetValues(typeof(TutorialFeature)))
        {
            PlayerPrefs.DeleteKey(TUTORIAL_FEATURE_PREFIX + (int)feature);
        }
    }

	/// <summary>
	/// Forwards to the current panel; the step logic lives in each prefab's TutorialPanel subclass.
	/// </summary>
	public void TutorialNext()
	{
		if (_tutorialGo != null)
		{
			if (_tutorialGo.GetComponent<TutorialPanel>() != null)
			{
              
                _tutorialGo.GetComponent<TutorialPanel>().TutorialNext();
			}
			else
			{
				Debug.Log("get null");
			}
		}
	}

    public void TutorialSetStep(int step)
    {
        if (_tutorialGo != null)
        {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null)
            {
                 _tutorialGo.GetComponent<TutorialPanel>().TutorialSetStep(step);
            }
            else
            {
                Debug.Log("get null");
            }
        }
    }

    public void SetNoticeBoxPosition(Vector2 position)
    {
        if (_tutorialGo != null)
        {
            if (_tutorialGo.GetComponent<TutorialPanel>() != null)
            {
                
                _tutorialGo.GetComponent<TutorialPanel>().SetNoticeBoxPosition(position, 0.5f, 0.5f, 0.5f, 0.5f);
            }
            else
            {
                Debug.Log("get null");
            }
        }
    }

	public void OrderToTop()
	{
		if (_tutorialGo != null)
		{
			_tutorialGo.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Returns -1 when no tutorial is loaded or it has no TutorialPanel, otherwise the panel's own
	/// step counter.
	/// </summary>
	public int CurrentStep()
	{
		if (_tutorialGo != null)
		{
			if (_tutorialGo.GetComponent<TutorialPanel>() != null)
			{
				return _tutorialGo.GetComponent<TutorialPanel>().CurrentStep();
			}
			else
			{
				Debug.Log("get null");
                return -1;
			}
		}
        else
        {
            return -1;
        }
	}


    public bool IsTutorial()
    {
        return tutorialStep < 12;
    }


    /// <summary>
    /// Reloads the TutorialLanguageData asset when the language changed, the cache is empty or the
    /// key is absent, then returns the translation or the key itself. A key missing from every
    /// language reloads the asset on each call and comes back unchanged.
    /// </summary>
    public string GetTutorialLocalizeText(string key)
    {
        if (tutLanguage != SolneNo.Localization.Localization.language || _dictLanguageData == null || _dictLanguageData.Count == 0 || !_dictLanguageData.ContainsKey(key))
        {
            SolneNo.Localization.LanguageData languageData = Resources.Load("TutorialLanguageData") as SolneNo.Localization.LanguageData;

            if (languageData != null)
            {
                tutLanguage = SolneNo.Localization.Localization.language;
                _dictLanguageData = new Dictionary<string, string>(languageData.GetDictionary(tutLanguage));
            }
        }
        if (_dictLanguageData != null)
        {
            if (_dictLanguageData.ContainsKey(key))
            {
                return _dictLanguageData[key];
            }
        }
        return key;
    }

    public void SetTutorialMissionPage(MissionPage _missionPage)
    {
        missionPage = _missionPage;
    }

    public void SetTutorialLuckyDrawPage(LuckyDrawPage _luckyDrawPage)
    {
        luckyDrawPage = _luckyDrawPage;
    }

    public void TutorialSetLuckyDrawResultData(LuckyDrawResultData resultData)
    {
        if (luckyDrawPage != null)
        {
            luckyDrawPage.SetLuckyDrawResultData(resultData);
        }
    }

    /// <summary>
    /// Requires SetTutorialLuckyDrawPage to have been called first, since luckyDrawPage is used
    /// here without a check.
    /// </summary>
    public void CloseLuckyDrawPage()
    {
        luckyDrawPage.ClosePage(SolneNo.UI_Page.PageTransitionAniType.PlayTogether);
    }

    public void FinishTutorialStep(int step)
    {
        Debug.Log("Finish step: " + step);

        // Steps 7 and 9 (AddFriendPartOne, FriendRequestPartOne) only advance the local step and
        // send nothing; every other step is reported to the server.
        if (step == 7 || step == 9)
        {
            Singleton<GameDataManager>.Instance.userData.tutorialStep++;
        }
        else
        {
            // Copy then clear, so values gathered for this step go with this request and don't
            // carry into the next; stepParam must not already hold a step key, since Add throws on
            // a duplicate.
            Dictionary<string, string> param = new Dictionary<string, string>(stepParam);
            stepParam.Clear();
            string url = DessertURL.TUTORIAL_COMLETE;
            param.Add("step", step.ToString());
            Singleton<DessertRequest>.Instance.CallAPI(url, param, this, true, true, true);
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
    {
        switch (request.url)
        {

            case DessertURL.TUTORIAL_COMLETE:
                // Only a successful reply with a data node acts; any other reply leaves the
                // tutorial as it is.
                if (jsonNode["error_code"].AsInt == 0 && jsonNode["data"] != null)
                {
                    // Only steps below 4 load the next prefab here.
                    if(tutorialStep < 4)
                    {
                        ShowTutorial();
                    }

                    if (tutorialStep == 2)
                    {
                        if (mainScene != null)
                        {
                            mainScene.mapController.FinishTutorialStepShop();
                        }
                    }
                    else if (tutorialStep == 12)
                    {
                        // Step 12 is End: the panel is removed and input blocking is lifted.
                        if (_tutorialGo != null)
                        {
                            GameObject.Destroy(_tutorialGo);
                            _tutorialGo = null;
                        }
                        needBlockInput = false;
                    }

                    // A draw_result in the reply is handed to the registered lucky draw page, if
                    // one is set.
                    if (jsonNode["data"]["draw_result"] != null)
                    {
                        LuckyDrawResultData luckyDrawResultData = new LuckyDrawResultData(jsonNode["data"]["draw_result"]);
                        TutorialSetLuckyDrawResultData(luckyDrawResultData);
                    }

                    // At step 11, Transaction, the friend scene returns home if it is open.
                    if (tutorialStep == 11)
                    {
                        // Find returns null when the scene object is absent, so the component
                        // lookup only runs when the object exists.
                        GameObject friendGo = GameObject.Find("FriendMainScene");
                        FriendMainScene m = friendGo != null ? friendGo.GetComponent<FriendMainScene>() : null;
                        if (m != null)
                        {
                            m.BackToHome();
                        }
                    }
                }
                break;
           
            
        }

        // Every URL, matched or not, lets the request queue continue.
        return RequestCallbackResult.Continue;
    }


}
