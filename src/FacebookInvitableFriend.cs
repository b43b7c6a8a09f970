using System;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The player's invitable Facebook friends, read page by page. friendList only grows; each page
/// that arrives (or fails) raises onFriendListUpdate, and an empty nextPageUrl means the last page.
/// </summary>
public class FacebookInvitableFriend
{
	public List<FacebookInvitableFriendData> friendList = new List<FacebookInvitableFriendData>();
	public string nextPageUrl = string.Empty;
	public event Action onFriendListUpdate;

	bool _loading = false;

	public void GetInvitableFriendList(int limit, int pictureSize)
	{
		friendList.Clear();
		nextPageUrl = string.Empty;
		RequestPage("/me/invitable_friends?limit=" + limit + "&fields=name,picture.width(" + pictureSize + ").height(" + pictureSize + ")");
	}

	public void GetNextPage()
	{
		if (!string.IsNullOrEmpty(nextPageUrl))
		{
			// The paging link is a full address; the graph call takes its path and query.
			Uri uri;
			RequestPage(Uri.TryCreate(nextPageUrl, UriKind.Absolute, out uri) ? uri.PathAndQuery : nextPageUrl);
		}
	}

	public void DeselectAllFriend()
	{
		for (int i = 0; i < friendList.Count; ++i)
		{
			friendList[i].isSelected = false;
		}
	}

	void RequestPage(string query)
	{
		if (_loading)
		{
			return;
		}
		if (!FB.IsLoggedIn)
		{
			nextPageUrl = string.Empty;
			RaiseUpdate();
			return;
		}
		_loading = true;
		FB.API(query, HttpMethod.GET, OnPageResult);
	}

	void OnPageResult(IGraphResult result)
	{
		_loading = false;
		nextPageUrl = string.Empty;
		if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.RawResult))
		{
			Debug.Log("GetInvitableFriendList Error: " + result.Error);
		}
		else
		{
			JSONNode jsonNode = JSON.Parse(result.RawResult);
			foreach (JSONNode friendNode in jsonNode["data"].AsArray)
			{
				friendList.Add(new FacebookInvitableFriendData(friendNode));
			}
			if (jsonNode["paging"]["next"] != null)
			{
				nextPageUrl = jsonNode["paging"]["next"];
			}
		}
		RaiseUpdate();
	}

	void RaiseUpdate()
	{
		if (onFriendListUpdate != null)
		{
			onFriendListUpdate();
		}
	}
}
