using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One friend who can be invited: the invite token a request is sent to, the name, and the picture
/// once loaded. isSelected is the player's choice in the invite list.
/// </summary>
public class FacebookInvitableFriendData
{
	public string inviteToken;
	public string name;
	public string pictureUrl;
	public Texture2D picture;
	public bool isSelected = false;

	public FacebookInvitableFriendData(JSONNode jsonNode)
	{
		inviteToken = jsonNode["id"];
		name = jsonNode["name"];
		pictureUrl = jsonNode["picture"]["data"]["url"];
	}

	/// <summary>
	/// Downloads the picture; it stays null when there is no address or the download fails.
	/// </summary>
	public IEnumerator LoadPicture()
	{
		if (string.IsNullOrEmpty(pictureUrl))
		{
			yield break;
		}
		WWW www = new WWW(pictureUrl);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			picture = www.texture;
		}
		else
		{
			Debug.Log("Invitable friend picture failed: " + www.error);
		}
	}
}
