/*
 * Shows exactly one language variant of the title, and one set of message and button labels, for
 * an account-creation prompt. Start calls ChangeLanguage once, so a language change after the
 * popup has started does not reach this instance. Each branch activates exactly one title text and
 * hides the other two.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupCreateAccount : PopupPage
{
    public Text textTitleEng;
    public Text textTitleC;
    public Text textTitleSC;

    public Text textMessage;
    public Text textMessageSC;

    public Text textConfirmC;
    public Text textConfirmSC;
    public Text textCancelC;
    public Text textCancelSC;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        ChangeLanguage();
    }

    protected override void Update()
    {
        base.Update();
    }

    private void ChangeLanguage()
    {
        // The language is lowercased before comparing, so "S_Chinese" and "s_chinese" both take
        // the first branch.
        string language = Localization.language.ToLower();
        if(language == "s_chinese")
        {
            textTitleEng.gameObject.SetActive(false);
            textTitleC.gameObject.SetActive(false);
            textTitleSC.gameObject.SetActive(true);

            textMessage.gameObject.SetActive(false);
            textMessageSC.gameObject.SetActive(true);

            textConfirmC.gameObject.SetActive(false);
            textConfirmSC.gameObject.SetActive(true);
            textCancelC.gameObject.SetActive(false);
            textCancelSC.gameObject.SetActive(true);
        }
        else if(language == "chinese")
        {
            textTitleEng.gameObject.SetActive(false);
            textTitleC.gameObject.SetActive(true);
            textTitleSC.gameObject.SetActive(false);

            textMessage.gameObject.SetActive(true);
            textMessageSC.gameObject.SetActive(false);

            textConfirmC.gameObject.SetActive(true);
            textConfirmSC.gameObject.SetActive(false);
            textCancelC.gameObject.SetActive(true);
            textCancelSC.gameObject.SetActive(false);
        }
        else if(language == "english")
        {
            // For English, textMessage is reused and every Chinese confirm and cancel label is
            // hidden. No English button text is among these fields, so the buttons show whatever
            // the prefab has outside these texts.
            textTitleEng.gameObject.SetActive(true);
            textTitleC.gameObject.SetActive(false);
            textTitleSC.gameObject.SetActive(false);

            textMessage.gameObject.SetActive(true);
            textMessageSC.gameObject.SetActive(false);

            textConfirmC.gameObject.SetActive(false);
            textConfirmSC.gameObject.SetActive(false);
            textCancelC.gameObject.SetActive(false);
            textCancelSC.gameObject.SetActive(false);
        }
        else
        {
            // Any unrecognised language gets the same layout as "chinese".
            textTitleEng.gameObject.SetActive(false);
            textTitleC.gameObject.SetActive(true);
            textTitleSC.gameObject.SetActive(false);

            textMessage.gameObject.SetActive(true);
            textMessageSC.gameObject.SetActive(false);

            textConfirmC.gameObject.SetActive(true);
            textConfirmSC.gameObject.SetActive(false);
            textCancelC.gameObject.SetActive(true);
            textCancelSC.gameObject.SetActive(false);
        }
    }
}
