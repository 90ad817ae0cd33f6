/*
 * Static store of the signed-in player's state: identity, avatars and flags, squad with its
 * invites and requests, friends, cups and boosters. The Update methods replace each list wholesale
 * with server data instead of merging. The booster handlers for on, off, permanent, permanent off
 * and rejected each clear booster_pending. The getters derive booster state from the flags and the
 * location end time, so read that state through them.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public static class SAUser
{
	public static string DEVICE_ID = string.Empty;
	public static string PLAYER_NAME = string.Empty;
	public static string GAME_LOGIN_TOKEN = string.Empty;
	public static long USER_DB_ID;

	public static int flag_id;
	public static int flag_region_id;
	public static int avatar_id;
	public static List<int> avatars = new List<int>();
	public static List<int> flags = new List<int>();

	public static int squad_id;
	public static Squad squad;
	public static SquadDiplomacy diplomacy;
	public static List<SquadInvite> squad_invites = new List<SquadInvite>();
	public static List<SquadRequest> squad_requests = new List<SquadRequest>();
	public static List<SquadRequest> my_requests = new List<SquadRequest>();

	public static List<int> friends = new List<int>();
	public static long friends_updated;

	public static Achievements achievements;

	public static int dq_rank;
	public static int league;
	public static int[] cups = new int[4];
	public static bool is_veteran;
	public static bool is_donater;
	public static int adv_engine;
	public static int gift_dollars;
	public static int gift_crystals;
	public static int chat_ban;
	public static int chat_messages;
	public static int tutorial_stage;
	public static bool tpar_switch;

	public static int my_team;
	public static bool user_loaded;

	/// <summary>
	/// Booster counts indexed by booster type value; OnBuyItem adds bought amounts here.
	/// </summary>
	public static int[] boosters = new int[3];
	public static bool booster_health;
	public static bool booster_bullet;
	public static long booster_location;
	public static bool booster_pending;
	/// <summary>
	/// Permanent flag per booster type, indexed like boosters and read only together with an active
	/// booster.
	/// </summary>
	private static bool[] booster_permanent = new bool[3];

	public static int GetTutorialStage()
	{
		return tutorial_stage;
	}

	// 404 is the last stage the menu tutorial sets
	public static bool IsTutorial()
	{
		return tutorial_stage > 0 && tutorial_stage < 404;
	}

	public static string GetFullName(string squad_name)
	{
		// An empty argument falls back to the player's own squad name. E.g. squad "ABC" gives
		// "[ABC] " plus the player name, and no squad gives the bare name.
		if (string.IsNullOrEmpty(squad_name) && squad != null)
			squad_name = squad.name;
		if (string.IsNullOrEmpty(squad_name))
			return PLAYER_NAME;
		return "[" + squad_name + "] " + PLAYER_NAME;
	}

	public static bool GetBoosterState(SniperArena.BoosterTypes type)
	{
		switch (type)
		{
			case SniperArena.BoosterTypes.health:
				return booster_health;
			case SniperArena.BoosterTypes.bullet:
				return booster_bullet;
			case SniperArena.BoosterTypes.location:
				// Location counts as on while an end time is stored, even after it has passed,
				// until OnBoosterOff sets it to 0; GetBoosterValue then reports 0 seconds.
				return booster_location != 0;
		}
		return false;
	}

	public static bool GetBoosterPermanentState(SniperArena.BoosterTypes type)
	{
		// Permanent counts only while the booster is also on.
		return GetBoosterState(type) && booster_permanent[(int)type];
	}

	// location: seconds left; others: 1 while on
	public static int GetBoosterValue(SniperArena.BoosterTypes type)
	{
		if (type == SniperArena.BoosterTypes.location)
		{
			if (booster_location == 0)
				return 0;
			// booster_location is a UTC end time in milliseconds. E.g. 90500 ms left gives 90
			// seconds by integer division, and a passed end clamps to 0.
			return (int)Math.Max(0, (booster_location - Util.GetUTCUnixTimeMSecs()) / 1000);
		}
		return GetBoosterState(type) ? 1 : 0;
	}

	public static void OnBoosterOn(int type)
	{
		switch ((SniperArena.BoosterTypes)type)
		{
			case SniperArena.BoosterTypes.health:
				booster_health = true;
				break;
			case SniperArena.BoosterTypes.bullet:
				booster_bullet = true;
				break;
			case SniperArena.BoosterTypes.location:
				// The booster ends BONUS_LOCATION_TIME seconds from now; 1000L keeps the
				// multiplication in long.
				booster_location = Util.GetUTCUnixTimeMSecs() + ServerData.BONUS_LOCATION_TIME * 1000L;
				break;
		}
		booster_pending = false;
	}

	public static void OnBoosterOff(int type)
	{
		switch ((SniperArena.BoosterTypes)type)
		{
			case SniperArena.BoosterTypes.health:
				booster_health = false;
				break;
			case SniperArena.BoosterTypes.bullet:
				booster_bullet = false;
				break;
			case SniperArena.BoosterTypes.location:
				booster_location = 0;
				break;
		}
		// Turning a booster off also drops its permanent flag.
		booster_permanent[type] = false;
		booster_pending = false;
	}

	public static void OnBoosterPermanent(int type)
	{
		booster_permanent[type] = true;
		booster_pending = false;
	}

	public static void OnBoosterPermanentOff(int type)
	{
		booster_permanent[type] = false;
		booster_pending = false;
	}

	public static void OnBoosterRejected(int type)
	{
		// Only the pending flag changes, so the booster keeps its previous state.
		booster_pending = false;
	}

	public static void OnBuyItem(ShopItem item)
	{
		// Avatars and flags are added once only. Emblems go to the squad only when there is one.
		// Boosters add the bought amount to the counter of the booster's type.
		switch (item.group)
		{
			case Shop.Groups.Avatars:
				if (!avatars.Contains(item.item_id))
					avatars.Add(item.item_id);
				break;
			case Shop.Groups.Flags:
				if (!flags.Contains(item.item_id))
					flags.Add(item.item_id);
				break;
			case Shop.Groups.Emblems:
				if (squad != null && !squad.emblems.Contains(item.item_id))
					squad.emblems.Add(item.item_id);
				break;
			case Shop.Groups.Boosters:
				Booster booster = Shop.boosters[item.item_id];
				boosters[(int)booster.type] += booster.amount;
				break;
		}
	}

	public static void UpdateFriends(ISFSObject data)
	{
		// Replaces the list and stamps the update time in UTC milliseconds.
		friends = new List<int>(data.GetIntArray("friends"));
		friends_updated = Util.GetUTCUnixTimeMSecs();
	}

	public static bool HasFriend(int user_id)
	{
		return friends.Contains(user_id);
	}

	public static void UpdateInvites(ISFSArray data)
	{
		// A fresh list each time, so invites missing from data disappear.
		squad_invites = new List<SquadInvite>();
		foreach (ISFSObject o in data)
			squad_invites.Add(new SquadInvite(o));
	}

	public static void UpdateRequests(ISFSArray data)
	{
		squad_requests = new List<SquadRequest>();
		foreach (ISFSObject o in data)
			squad_requests.Add(new SquadRequest(o));
	}

	public static bool HasInvite(int squad_id)
	{
		// HasInvite and HasRequest match by squad id, in squad_invites and my_requests.
		// HasSquadRequest and RemoveSquadRequest match by user id in squad_requests, and the
		// removal drops every match.
		return squad_invites.Exists(i => i.squad_id == squad_id);
	}

	public static bool HasRequest(int squad_id)
	{
		return my_requests.Exists(r => r.squad_id == squad_id);
	}

	public static bool HasSquadRequest(int user_id)
	{
		return squad_requests.Exists(r => r.user_id == user_id);
	}

	public static void RemoveSquadRequest(int user_id)
	{
		squad_requests.RemoveAll(r => r.user_id == user_id);
	}
}
