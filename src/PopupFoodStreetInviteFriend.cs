/*
 * Lets the player pick a friend to ask for an item, choosing an amount from 1 to 5. Assigning
 * itemData starts a coroutine that draws the item and rebuilds one FriendItem row per friend in
 * the user data. Tapping a row stores selectedFriendData, highlights only that row and enables the
 * confirm button. Start disables that button. The plus and minus buttons step amount within its
 * range.
 */
using SolneNo.Localization;
using SolneNo.UI_Page;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupFoodStreetInviteFriend : PopupPage
{
    public Button buttonConfirm;
    public Image imageIcon;
    public Text textAmount;

    private ItemData _itemData;
    public ItemData itemData
    {
        get
        {
            return _itemData;
        }
        set
        {
            // A null assignment is ignored, so the previous item and rows stay.
            if (value != null)
            {
                _itemData = value;

                StartCoroutine(UpdateContent());
            }
        }
    }

    public Transform friendContent;
    public GameObject friendItemGo;
    public Transform noFriendMsg;

    public FriendData selectedFriendData;

    public int amount = 1;

    private List<FriendItem> listFriendItem = new List<FriendItem>();

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        buttonConfirm.interactable = false;
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// The item asked for and one row per friend to pick from.
    /// </summary>
    private IEnumerator UpdateContent()
    {
        // The body runs on the next frame, after the setter that started it has returned.
        yield return 0;

        imageIcon.sprite = _itemData.spriteIcon;
        textAmount.text = "X" + amount.ToString();
        // Existing rows are destroyed and the list cleared first, so repeated itemData assignments
        // replace rows instead of adding more.
        foreach (FriendItem item in listFriendItem)
        {
            Destroy(item.gameObject);
        }
        listFriendItem.Clear();
        foreach (FriendData friendData in Singleton<GameDataManager>.Instance.userData.listFriend)
        {
            FriendItem friendItem = Instantiate(friendItemGo).GetComponent<FriendItem>();
            friendItem.UpdateContent(friendData, -1, false);
            friendItem.callback = OnFriendButtonClick;
            friendItem.transform.SetParent(friendContent, false);
            listFriendItem.Add(friendItem);
        }
        // The message shows only when the user's friend list produced no rows.
        noFriendMsg.gameObject.SetActive(listFriendItem.Count == 0);
    }

    /// <summary>
    /// Marks the tapped friend as the one to ask and allows confirming.
    /// </summary>
    private void OnFriendButtonClick(FriendItem friendItem, Button button)
    {
        selectedFriendData = friendItem.friendData;
        foreach (FriendItem item in listFriendItem)
        {
            item.imageSelected.gameObject.SetActive(item == friendItem);
        }
        // Nothing here disables the button again, so a new itemData keeps it enabled along with
        // the previous selectedFriendData.
        buttonConfirm.interactable = true;
    }

    public override void ButtonClick(Button button)
    {
        base.ButtonClick(button);

        switch (button.name)
        {
            case "ButtonItemPlus":
                amount++;
                // Clamped: pressing plus at 5 leaves 5. Minus at 1 likewise leaves 1.
                if (amount > 5)
                {
                    amount = 5;
                }
                textAmount.text = "X" + amount.ToString();
                break;
            case "ButtonItemMinus":
                amount--;
                if (amount < 1)
                {
                    amount = 1;
                }
                textAmount.text = "X" + amount.ToString();
                break;
        }
    }
}
