/*
 * One friend search result row: setting friendData fills the name and level and decides whether
 * the add button is usable, and clicks are passed to callback along with the row itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSearchFriendItem : MonoBehaviour
{
	public Image imageIcon;
	public Text textName;
	public Text textLevel;
	public Button buttonAddFriend;

	private FriendData _friendData;
	public System.Action<Button, PopupSearchFriendItem> callback;

	public FriendData friendData
	{
		set
		{
			_friendData = value;
			UpdateContent();
		}
		get
		{
			return _friendData;
		}
	}
	
	private void Awake()
	{
		// Subscribed here and removed in OnDestroy, so destroyed rows stop receiving pictures.
		FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
	}

	private void UpdateContent()
	{
		textName.text = _friendData.name;
		textLevel.text = "LV" + _friendData.level.ToString();

		FriendData inFriend = Singleton<GameDataManager>.Instance.userData.listFriend.Find (delegate(FriendData f) {
			return f.id == _friendData.id;
		});

		// The add button is disabled when that user is already a friend or appears in
		// listFriendMail; both lists are matched by id.
		if (inFriend != null) 
		{
			buttonAddFriend.interactable = false;
		}
		else 
		{
			FriendData inMail = Singleton<GameDataManager>.Instance.userData.listFriendMail.Find (delegate(FriendData f) {
				return f.id == _friendData.id;
			});
			buttonAddFriend.interactable = (inMail == null);
		}
	}

	private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
	{
		// Only pictures for this row's non-empty fbId are used, and the sprite covers the whole
		// texture with a centered pivot.
		if (_friendData != null && _friendData.fbId != string.Empty && _friendData.fbId == fbUserId)
		{
			imageIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}

	public void OnButtonClick(Button button)
	{
		if(callback != null)
		{
			callback(button, this);
		}
	}
}
