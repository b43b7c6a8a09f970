/*
 * Friend search popup: it shows the player's own game id, sends the search text to the server with
 * friendPage as the callback receiver, and rebuilds the result rows when UpdateContent is given a
 * list. Each row's buttons come back through OnSearchItemButtonClick, which asks for that friend's
 * data or sends a friend request. OnAddFriendCallback then disables the add button of the row that
 * sent the request.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine.UI;

public class PopupSearchFriend : PopupPage
{
	public Transform content;
	public Text textGameId;
	public InputField inputField;
	public GameObject searchFriendItemGO;
	[HideInInspector] public FriendPage friendPage;

	/// <summary>
	/// Row whose friend request is pending; only the most recent add click is kept, and
	/// OnAddFriendCallback clears it.
	/// </summary>
	private PopupSearchFriendItem tempItem;

	protected override void Awake ()
	{
		base.Awake ();

		textGameId.text = Singleton<GameDataManager>.Instance.userData.idPrefix
			+ Singleton<GameDataManager>.Instance.userData.id.ToString();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();
	}

	public void UpdateContent(List<FriendData> listFriendData)
	{
		// Old rows are destroyed before new ones are added, so each search result replaces the
		// last.
		foreach (Transform child in content)
		{
			Destroy(child.gameObject);
		}

		foreach (FriendData friendData in listFriendData)
		{
			PopupSearchFriendItem searchFriendItem = ((GameObject)Instantiate(searchFriendItemGO)).GetComponent<PopupSearchFriendItem>();
			searchFriendItem.friendData = friendData;
			searchFriendItem.transform.SetParent(content, false);
			searchFriendItem.callback = OnSearchItemButtonClick;
		}
	}

	public override void ButtonClick(Button button)
	{
		base.ButtonClick(button);

		// A search is sent only when the input is not empty and a friendPage is set to receive the
		// reply.
		if (button.name == "ButtonSearch" && friendPage != null && inputField.text.Length > 0)
		{
			Dictionary<string, string> argsDictionary = new Dictionary<string, string> ();
			argsDictionary.Add("search_string", inputField.text);
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_SEARCH_API, argsDictionary, friendPage, true, true, true);
		}
	}

	public void OnSearchItemButtonClick(Button button, PopupSearchFriendItem searchFriendItem)
	{
		switch (button.name)
		{
		case "ButtonVisit":
			Dictionary<string, string> argsDictionary = new Dictionary<string, string> ();
			argsDictionary.Add("friend_game_user_id", searchFriendItem.friendData.id.ToString());
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_GET_FRIEND_DATA, argsDictionary, friendPage, true, true, true);
			break;

		case "ButtonAddFriend":
			tempItem = searchFriendItem;
			Dictionary<string, string> argsDictionary2 = new Dictionary<string, string> ();
			argsDictionary2.Add("to_game_user_id", searchFriendItem.friendData.id.ToString());
			Singleton<DessertRequest>.Instance.CallAPI(DessertURL.FRIEND_REQUEST_API, argsDictionary2, friendPage, true, true, true);
			break;

		default:
			break;
		}
	}

	public void OnAddFriendCallback()
	{
		if (tempItem != null)
		{
			tempItem.buttonAddFriend.interactable = false;
			tempItem = null;
		}
	}

	public void OnInputFieldValueChange()
	{
		// Spaces are removed anywhere in the input, so "ab 12" becomes "ab12".
		string str = inputField.text;
		str = str.Replace(" ", string.Empty);
		inputField.text = str;
	}
}
