/*
 * Parses friend records and friend mission requests from server JSON. FriendData replaces the base
 * id with game_user_id and maps the status string to an enum. For pending requests, it then picks
 * a direction by comparing that id against the request's from and to user ids. FriendMissionData
 * keeps the sender, receiver, requested item, amount and status.
 */
using UnityEngine;
using SimpleJSON;
using System;

[Serializable] 
public class FriendData : BaseData
{
    public string name;
    public int level;

    public FriendStatus status;
    public bool canHelpFacility;
    public int score;
	public string fbId;

    public enum FriendStatus
    {
        kAccept,
        kReject,
        kFacebookRequestTo,		// 送出交友邀請
		kFacebookRequestFrom,	// 接受交友邀請
		kFacebookRequest,		// -- Facebook交友 需在遊戲內慎驗證
		kRequestTo,				// 送出交友邀請
		kRequestFrom,			// 接受交友邀請
		kRequest,				// -- 他同意我後需在遊戲內慎驗證
		kFriend,				// 交友成功
    }

	public FriendData ()
    {
        
    }

    public FriendData(JSONNode jsonNode) : base(jsonNode)
    {
		// Overwrites the id set by the base constructor with the game user id, and the direction
		// checks below compare against it.
		this.id = jsonNode["game_user_id"].AsInt;
		this.name = jsonNode["name"];
        this.level = jsonNode["level"].AsInt;
        if (jsonNode["can_help_facility"] != null)
        {
            // Left false when the key is absent.
            this.canHelpFacility = jsonNode["can_help_facility"].AsInt == 1 ? true : false;
        }
        if (jsonNode["score"] != null)
        {
            this.score = jsonNode["score"].AsInt;
        }

        // When status is absent, the field keeps its default, kAccept, the first enum value.
        if (jsonNode["status"] != null)
        {
            this.status = GetStatusByString(jsonNode["status"]);
        }

        // A plain request becomes kRequestTo when from_game_user_id equals this record's id, or
        // kRequestFrom when to_game_user_id does. If neither matches, it stays kRequest. Facebook
        // requests follow the same rule with their own values.
        if (this.status == FriendStatus.kRequest)
        {
            if (jsonNode["from_game_user_id"].AsInt == this.id)
            {
                this.status = FriendStatus.kRequestTo;
            }
            else if (jsonNode["to_game_user_id"].AsInt == this.id)
            {
                this.status = FriendStatus.kRequestFrom;
            }
        }
		else if (this.status == FriendStatus.kFacebookRequest)
		{
			if(jsonNode["from_game_user_id"].AsInt == this.id)
			{
				this.status = FriendStatus.kFacebookRequestTo;
			}
			else if(jsonNode["to_game_user_id"].AsInt == this.id)
			{
				this.status = FriendStatus.kFacebookRequestFrom;
			}
		}
		
		// An absent fb_id is stored as an empty string, not null.
		if(jsonNode["fb_id"] != null)
		{
			this.fbId = jsonNode["fb_id"];
		}else{
			this.fbId = string.Empty;
		}
    }

    /// <summary>
    /// "confirm_friend" and every unknown string give kFriend. The To, From and specific Facebook
    /// request values never come from here and are set only by the constructor.
    /// </summary>
    private FriendStatus GetStatusByString(string s)
    {
        switch (s)
        {
            case "accept":
                return FriendStatus.kAccept;
            case "reject":
                return FriendStatus.kReject;
			case "fb_request":
				return FriendStatus.kFacebookRequest;
            case "request":
                return FriendStatus.kRequest;
            case "confirm_friend":
                return FriendStatus.kFriend;
            default:
                return FriendStatus.kFriend;
        }
    }
}

public class FriendMissionData : BaseData
{
    public enum FriendMissionStatus
    {
        kWait,
        kRequest,
        kReject,
    }

    public int toUserId;
    public int fromUserId;
    public int itemId;
    public int amount;
    public FriendMissionStatus status;

    public FriendMissionData()
    {
        
    }

    public FriendMissionData(JSONNode jsonNode) : base(jsonNode)
    {
		this.toUserId = jsonNode["to_game_user_id"].AsInt;
		this.fromUserId = jsonNode["from_game_user_id"].AsInt;
		this.itemId = jsonNode["item_id"].AsInt;
		this.amount = jsonNode["item_amount"].AsInt;
		this.status = GetFriendMissionStatusFromString(jsonNode["status"]);
    }

    /// <summary>
    /// Any unknown or missing status string gives kWait.
    /// </summary>
    private FriendMissionStatus GetFriendMissionStatusFromString(string s)
    {
        switch (s)
        {
            case "wait":
                return FriendMissionStatus.kWait;
            case "request":
                return FriendMissionStatus.kRequest;
            case "reject":
                return FriendMissionStatus.kReject;
            default:
                return FriendMissionStatus.kWait;
        }
    }
}
