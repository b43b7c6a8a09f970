/*
 * Keeps the header's coin, gem and friend-point counters in step with user data. It subscribes to
 * the user-data broadcast in Awake and unsubscribes in OnDestroy. Start resolves any counters not
 * set in the inspector and then pushes the current user data once. Each later update animates a
 * counter from its last shown value to the new one. The two add buttons open the in-app payment
 * page on the topmost open page with the matching tab selected.
 */
using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;

public class PageHeader : MonoBehaviour
{
    public UIRollingCounter rcCoin;
    public UIRollingCounter rcRealCoin;
    public UIRollingCounter rcFriendPoint;
    /// <summary>
    /// OnUserDataUpdate rewrites these delays on every change, so any value set elsewhere is
    /// replaced before the next roll.
    /// </summary>
    [HideInInspector]public float coinDelayTime;
    [HideInInspector]public float realCoinDelayTime;
    [HideInInspector]public float friendPointDelayTime;
    /// <summary>
    /// -1 marks a counter that has not been shown yet; the first update writes its text directly
    /// instead of rolling.
    /// </summary>
    private int currentCoin = -1;
    private int currentRealCoin = -1;
    private int currentFriendPoint = -1;

    void Awake()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate += OnUserDataUpdate;
    }

    void Start()
    {
        if(rcCoin == null)
        {
            rcCoin = transform.Find("PanelUserDetail/ImageCoinBg/Text").GetComponent<UIRollingCounter>();
        }
        if(rcRealCoin == null)
        {
            rcRealCoin = transform.Find("PanelUserDetail/ImageGemBg/Text").GetComponent<UIRollingCounter>();
        }
        if( rcFriendPoint == null)
        {
            rcFriendPoint = transform.Find("PanelUserDetail/ImageFriendPointBg/Text").GetComponent<UIRollingCounter>();
        }
        OnUserDataUpdate(Singleton<GameDataManager>.Instance.userData);
    }
	
	void Update ()
    {
	
	}

    void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnUserDataUpdate -= OnUserDataUpdate;
    }

    private void OnUserDataUpdate(UserData userData)
    {
        // coin
        if (currentCoin == -1)
        {
            currentCoin = userData.coin;
            rcCoin.textString = userData.coin.ToString("N0");
        }
        else if (currentCoin != userData.coin)
        {
            // A gain waits 1.2 seconds before rolling and a loss rolls at once; e.g. going from
            // 100 to 250 calls StartRolling(100, 250, 1.2, "N0"), where N0 adds group separators
            // such as 1,250 in the current culture.
            if (userData.coin > currentCoin)
            {
                coinDelayTime = 1.2f;
            }
            else if (userData.coin < currentCoin)
            {
                coinDelayTime = 0;
            }
            rcCoin.StartRolling(currentCoin, userData.coin, coinDelayTime, "N0");
            // The stored value jumps straight to the target, so a second change during a roll
            // starts the next roll from this target rather than from the digits on screen.
            currentCoin = userData.coin;
        }

        // realCoin
        if (currentRealCoin == -1)
        {
            currentRealCoin = userData.realCoin;
            rcRealCoin.textString = userData.realCoin.ToString("N0");
        }
        else if (currentRealCoin != userData.realCoin)
        {
            if (userData.realCoin > currentRealCoin)
            {
                realCoinDelayTime = 1.2f;
            }
            else if (userData.realCoin < currentRealCoin)
            {
                realCoinDelayTime = 0;
            }
            rcRealCoin.StartRolling(currentRealCoin, userData.realCoin, realCoinDelayTime, "N0");
            currentRealCoin = userData.realCoin;
        }

        // friendPoint
        if (currentFriendPoint == -1)
        {
            currentFriendPoint = userData.friendPoint;
            rcFriendPoint.textString = userData.friendPoint.ToString("N0");
        }
        else if (currentFriendPoint != userData.friendPoint)
        {
            if (userData.friendPoint > currentFriendPoint)
            {
                friendPointDelayTime = 1.2f;
            }
            else if (userData.friendPoint < currentFriendPoint)
            {
                friendPointDelayTime = 0;
            }
            rcFriendPoint.StartRolling(currentFriendPoint, userData.friendPoint, friendPointDelayTime, "N0");
            currentFriendPoint = userData.friendPoint;
        }
    }

    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ButtonAddCoin":
                MainScene mainScene = FindObjectOfType<MainScene>();
                SolneNo.UI_Page.Page lastPage = mainScene.GetLastChildPage();
                // With no child page open, the payment page opens from the main scene itself;
                // otherwise it opens from the most recent child page.
                if (lastPage == null)
                {
                    lastPage = mainScene;
                }
                InAppPaymentPage apPage = lastPage.OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage") as InAppPaymentPage;
                apPage.displayTap = InAppPaymentPage.DisplayTab.COIN;
                break;
            case "ButtonAddGem":
                MainScene mainScene2 = FindObjectOfType<MainScene>();
                SolneNo.UI_Page.Page lastPage2 = mainScene2.GetLastChildPage();
                if (lastPage2 == null)
                {
                    lastPage2 = mainScene2;
                }
                InAppPaymentPage apPage2 = lastPage2.OpenPage(PageManager.pageResourcesPath + "InAppPaymentPage") as InAppPaymentPage;
                // Same flow as the coin button, but the page is switched to the real-coin tab.
                apPage2.displayTap = InAppPaymentPage.DisplayTab.REAL_COIN;
                break;
        }
    }
}
