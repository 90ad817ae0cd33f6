/*
 * Holds, in static fields, the game configuration the server sends once. Setup takes one response
 * object and rebuilds its collections from named arrays; the lookup methods and int properties
 * then read from those collections. Apart from ROUND_TIME and ENERGY_REFUEL_TIME, every property
 * and lookup method needs Setup to have run first. Per-map settings come from mapInfo, and daily
 * quests are built from one array and then patched from a progress array. Reward lists are grouped
 * by league, and calling Setup again replaces the collections it builds rather than merging into
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sfs2X.Logging;
using Sfs2X.Entities.Data;
using UnityEngine;

public class ServerData
{
	public static Dictionary<string, Texture2D> map_icons = new Dictionary<string, Texture2D>();
	public static ISFSArray maps;
	public static ISFSArray flags;
	public static Dictionary<string, int> vars;
	public static Dictionary<string, ISFSObject> mapInfo;
	public static ISFSArray dailyQuestTypes;
	public static Dictionary<int, DailyQuest> dailyQuests;
	public static ISFSArray tuningRewards;
	public static Dictionary<int, Flag> flagInfo;
	public static List<Flag> flags_non_shop;
	public static Dictionary<int, string> flag_regions;
	public static List<List<RatingReward>> rating_rewards;
	public static List<List<RatingReward>> squad_rewards;
	public static List<List<RatingReward>> tournament_rewards;
	public static List<InfoMessage> info_messages;
	public static Dictionary<int, List<int>> squad_alliances = new Dictionary<int, List<int>>();
	public static List<int> tournament_schedule = new List<int>();

	public static bool battle_spy_on = false;
	public static int battle_spy_freq = 1000;
	public static int battle_spy_id = 0;


	/// <summary>
	/// Returns the id of the first flag whose country_code equals the country reported by the
	/// native plugin, or 4 when none matches; it reads the raw flags array, so Setup must have run.
	/// </summary>
	public static int GetDefaultFlag()
	{
		string country = NativePlugin.GetCountry();
		
		foreach (SFSObject flag in flags)
			if (flag.GetUtfString("country_code")==country)
				return flag.GetInt("id");
		
		return 4;
	}

	/// <summary>
	/// Each property below reads its own key from vars: a key the server omitted throws
	/// KeyNotFoundException, and a null vars throws before Setup.
	/// </summary>
	public static int FACEBOOK_STAMINA { get { return vars["FACEBOOK_STAMINA"]; }	}
	/// <summary>
	/// This property and ENERGY_REFUEL_TIME return a built-in default (180 here, 360 below) while
	/// vars is still null, so they can be read before Setup; once vars exists the key must be
	/// present.
	/// </summary>
	public static int ROUND_TIME	{ get { return vars!= null ? vars["ROUND_TIME"] : 180; } }
	public static int RESPAWN_TIME	{ get { return vars["RESPAWN_TIME"]; } }
	public static int VOTE_TIME		{ get { return vars["VOTE_TIME"]; } }
	public static int ENERGY_REFUEL_TIME	{ get { return vars != null ? vars["ENERGY_REFUEL_TIME"] : 360; } }
	public static int RESPAWN_COST_TYPE1	{ get { return vars["RESPAWN_COST_TYPE1"]; } }
	public static int RESPAWN_COST_TYPE2	{ get { return vars["RESPAWN_COST_TYPE2"]; } }
	public static int RESPAWN_COST_TYPE3	{ get { return vars["RESPAWN_COST_TYPE3"]; } }
	public static int STAMINA_RESTORE_COST	{ get { return vars["STAMINA_RESTORE_COST"]; } }
	public static int MATCH_ENERGY_COST		{ get { return vars["MATCH_ENERGY_COST"]; } }
	public static int CHANGE_NAME_FLAG_COST	{ get { return vars["CHANGE_NAME_FLAG_COST"]; } }

	public static int CREATE_SQUAD_COST		{ get { return vars["CREATE_SQUAD_COST"]; } }
	public static int RENAME_SQUAD_COST		{ get { return vars["RENAME_SQUAD_COST"]; } }
	public static int EXPAND_SQUAD_COST		{ get { return vars["EXPAND_SQUAD_COST"]; } }

	public static int LEAGUE_1_RANKPOINTS	{ get { return vars["LEAGUE_1_RANKPOINTS"]; } }
	public static int LEAGUE_2_RANKPOINTS	{ get { return vars["LEAGUE_2_RANKPOINTS"]; } }
	public static int LEAGUE_3_RANKPOINTS	{ get { return vars["LEAGUE_3_RANKPOINTS"]; } }

	public static int BONUS_BATTERY_TIME	{ get { return vars["BONUS_BATTERY_TIME"]; } }
	public static int BONUS_LOCATION_TIME	{ get { return vars["BONUS_LOCATION_TIME"]; } }

	public static int GAMECHAT_BOOSTER_COOLDOWN	{ get { return vars["GAMECHAT_BOOSTER_COOLDOWN"]; } }

	public static int TPAR_BATTERY_BONUS	{ get { return vars["TPAR_BATTERY_BONUS"]; } }
	public static int TPAR_RANKPOINTS_BONUS	{ get { return vars["TPAR_RANKPOINTS_BONUS"]; } }

	public static int MASK_HP_REGEN { get { return vars["MASK_HP_REGEN"]; } }
	public static int MASK_DOT_PERCENT { get { return vars["MASK_DOT_PERCENT"]; } }
	public static int MASK_DOT_TIME { get { return vars["MASK_DOT_TIME"]; } }
	public static int MASK_HEAD_DEF { get { return vars["MASK_HEAD_DEF"]; } }


	public static int CHAT_MAX_MESSAGES			{ get { return vars["CHAT_MAX_MESSAGES"]; } }
	public static int CHAT_FREE_MESSAGES_PER_DAY{ get { return vars["CHAT_FREE_MESSAGES_PER_DAY"]; } }
	public static int CHAT_MESSAGE_COST			{ get { return vars["CHAT_MESSAGE_COST"]; } }

	public static int TEAM_MIN_USER_LEVEL		{ get { return vars["TEAM_MIN_USER_LEVEL"]; } }
	public static int TERRITORY_WAR_MIN_STATUS	{ get { return vars["TERRITORY_WAR_MIN_STATUS"]; } }

	public static int SQUAD_LEAGUE_1_RANKPOINGS	{ get { return vars["SQUAD_LEAGUE_1_RANKPOINGS"]; } }

	public static int CUP_1_COUNT { get { return vars["CUP_1_COUNT"]; } }
	public static int CUP_1_ELITE_COUNT { get { return vars["CUP_1_ELITE_COUNT"]; } }
	public static int CUP_2_COUNT { get { return vars["CUP_2_COUNT"]; } }
	public static int CUP_2_ELITE_COUNT { get { return vars["CUP_2_ELITE_COUNT"]; } }
	public static int CUP_3_COUNT { get { return vars["CUP_3_COUNT"]; } }
	public static int CUP_4_COUNT { get { return vars["CUP_4_COUNT"]; } }
	public static int CUP_3_VETERAN_COUNT { get { return vars["CUP_3_VETERAN_COUNT"]; } }
	public static int RESTART_TIME_UTC { get { return vars["RESTART_TIME_UTC"]; } }
	public static int RATING_RECALC_DAY { get { return vars["RATING_RECALC_DAY"]; } }

	public static int HANDS_BUNDLE_VERSION { get { return vars["HANDS_BUNDLE_VERSION"]; } }
	public static int ENEMY_BUNDLE_VERSION { get { return vars["ENEMY_BUNDLE_VERSION"]; } }
	public static int GAME_MENU_SOUNDS_BUNDLE_VERSION { get { return vars["GAME_MENU_SOUNDS_BUNDLE_VERSION"]; } }
	public static int MENU_SOUNDS_BUNDLE_VERSION { get { return vars["MENU_SOUNDS_BUNDLE_VERSION"]; } }
	public static int GAME_SOUNDS_BUNDLE_VERSION { get { return vars["GAME_SOUNDS_BUNDLE_VERSION"]; } }
	public static int WEAPON_SOUNDS_BUNDLE_VERSION { get { return vars["WEAPON_SOUNDS_BUNDLE_VERSION"]; } }
	public static int CASE_BUNDLE_VERSION { get { return vars["CASE_BUNDLE_VERSION"]; } }

	/// <summary>
	/// Each Add into a dictionary throws on a duplicate key, which stops Setup partway with the
	/// earlier tables already replaced.
	/// </summary>
	public static void Setup(ISFSObject responseData)
	{
		flags = responseData.GetSFSArray("flagcountry");
		flagInfo = new Dictionary<int, Flag>();
		flags_non_shop = new List<Flag>();

		foreach (ISFSObject so in flags)
		{
			Flag f = new Flag();

			f.id = so.GetInt("id");
			f.name = so.GetUtfString("flag_name");
			f.country_code = so.GetUtfString("country_code");
			f.shop = so.GetInt("shop");
			f.region = so.GetInt("region");
			
			flagInfo.Add(f.id, f);
			
			// Every flag goes into flagInfo; only flags whose shop value is 0 are also kept in
			// flags_non_shop.
			if (f.shop == 0)
				flags_non_shop.Add(f);
		}
		
		ISFSArray sfsRegions = responseData.GetSFSArray("flagregions");
		flag_regions = new Dictionary<int, string>();
		
		foreach (ISFSObject r in sfsRegions)
			flag_regions.Add(r.GetInt("id"), r.GetUtfString("name"));
		
		Debug.Log(flag_regions.Count + " flag regions");

		maps = responseData.GetSFSArray("mapinfo");
		// The local name shadows the static field, which is why the field is written as
		// ServerData.vars below.
		ISFSArray vars = responseData.GetSFSArray("vars");
		ServerData.vars = new Dictionary<string, int>();

		foreach (ISFSObject var in vars)
			ServerData.vars.Add(var.GetUtfString("name"), var.GetInt("value"));

		// mapInfo is keyed by each entry's map string and holds the server object itself, so the
		// per-map getters read fields straight from it.
		mapInfo = new Dictionary<string, ISFSObject>();

		foreach (ISFSObject m in maps)
			mapInfo.Add(m.GetUtfString("map"), m);


		// dailyQuestTypes must be assigned before the quest loop, because the log line there calls
		// GetDailyQuestName, which indexes this array.
		dailyQuestTypes = responseData.GetSFSArray("dailyquesttypes");
		ISFSArray dq = responseData.GetSFSArray("dailyquests");
		dailyQuests = new Dictionary<int, DailyQuest>();

		foreach (ISFSObject d in dq)
		{
			DailyQuest quest = new DailyQuest(d);
			dailyQuests.Add(quest.id, quest);
			Debug.Log(quest.map + " id: " + quest.id + "difficulty: " + quest.difficulty + " type:" + GetDailyQuestName(quest.type) + " amount:" + quest.amount + " name:" + quest.name);
		}

		// Progress is applied only after all quests exist; an entry whose quest_id has no quest is
		// skipped, and a matching entry overwrites progress, amount and reward_amount.
		ISFSArray dql = responseData.GetSFSArray("dailyquestprogress");

		foreach (ISFSObject progress in dql)
		{
			if (dailyQuests.ContainsKey(progress.GetInt("quest_id")))
			{
				DailyQuest quest = dailyQuests[progress.GetInt("quest_id")];
				quest.progress = progress.GetInt("progress");
				quest.amount = progress.GetInt("amount");
				quest.reward_amount = progress.GetInt("reward_amount");
				Debug.Log("quest id: " + quest.id + " progress: " + quest.progress + "/" + quest.amount);
			}
		}

		tuningRewards = responseData.GetSFSArray("tuningrewards");
		rating_rewards = new List<List<RatingReward>> ();

		ISFSArray rr = responseData.GetSFSArray("ratingrewards");

		// Rewards are grouped into one list per league index, and at most one list is appended per
		// reward, so the array must arrive ordered by league from 0 with no gaps. Example: leagues
		// 0,0,1 give two lists, while 0 then 2 would index past the end. The squad and tournament
		// loops below follow the same rule.
		foreach (ISFSObject reward in rr) {
			RatingReward r = new RatingReward (reward);

			if(r.league >= rating_rewards.Count)
				rating_rewards.Add(new List<RatingReward>());

			rating_rewards[r.league ].Add( r );
		}

		squad_rewards = new List<List<RatingReward>> ();
		
		ISFSArray sr = responseData.GetSFSArray("squadrewards");
		
		foreach (ISFSObject reward in sr) {
			RatingReward r = new RatingReward (reward);
			
			if(r.league >= squad_rewards.Count)
				squad_rewards.Add(new List<RatingReward>());
			
			squad_rewards[r.league ].Add( r );
		}

		tournament_rewards = new List<List<RatingReward>> ();
		
		ISFSArray tr = responseData.GetSFSArray("tournamentrewards");
		
		foreach (ISFSObject reward in tr) {
			RatingReward r = new RatingReward (reward);
			
			if(r.league >= tournament_rewards.Count)
				tournament_rewards.Add(new List<RatingReward>());
			
			tournament_rewards[r.league ].Add( r );
		}

		ServerData.info_messages = new List<InfoMessage>();
		ISFSArray msgs = responseData.GetSFSArray("info_messages");
		foreach (ISFSObject msg in msgs)
		{
			info_messages.Add (new InfoMessage(msg));
		}

		ServerData.squad_alliances = new Dictionary<int, List<int>> ();
		ISFSArray alliances = responseData.GetSFSArray("alliances");
		foreach (ISFSObject alliance in alliances)
		{
			int squad_id = alliance.GetInt("squad_id");
			// The members array is copied into a new List<int>, which becomes the dictionary
			// value.
			List<int> members = new List<int> (alliance.GetIntArray ("members"));
			squad_alliances.Add (squad_id, members);
			Debug.Log("Squad " + squad_id + " has " + members.Count + " followers");
		}

		ServerData.tournament_schedule = new List<int>(responseData.GetIntArray ("tournament_schedule"));
		foreach (int time in ServerData.tournament_schedule) {
			Debug.Log("Tournament at " + time);
		}
	}

	/// <summary>
	/// Returns the map's stamina_cost, or MATCH_ENERGY_COST when the map is unknown (logged as an
	/// error) or the cost is negative; for example, -1 yields MATCH_ENERGY_COST, while 0 is
	/// returned as 0.
	/// </summary>
	public static int GetStaminaCost(string map)
	{
		ISFSObject m = ServerData.mapInfo.ContainsKey(map) ? ServerData.mapInfo[map] : null;

		if (m == null)
		{
			Debug.LogError("Bad map: " + map);
			return MATCH_ENERGY_COST;
		}

		int stamina_cost = m.GetInt("stamina_cost");

		return stamina_cost >= 0 ? stamina_cost : MATCH_ENERGY_COST;
	}

	/// <summary>
	/// Same pattern as GetStaminaCost, with round_time read from the map and ROUND_TIME as the
	/// fallback.
	/// </summary>
	public static int GetRoundTime(string map)
	{
		ISFSObject m = ServerData.mapInfo.ContainsKey(map) ? ServerData.mapInfo[map] : null;

		if (m == null)
		{
			Debug.LogError("Bad map: " + map);
			return ROUND_TIME;
		}

		int round_time = m.GetInt("round_time");

		return round_time >= 0 ? round_time : ROUND_TIME;

	}

	/// <summary>
	/// Unlike the two getters above, this one and the three below index mapInfo directly, so map
	/// must be a known key; a negative value is returned as 0.
	/// </summary>
	public static int GetMinLevel(string map)
	{
		ISFSObject m = ServerData.mapInfo[map];

		int min_level = m.GetInt("min_level");

		return min_level >= 0 ? min_level : 0;
	}
	
	public static int GetMaxPlayers(string map)
	{
		ISFSObject m = ServerData.mapInfo[map];
		
		int max_players = m.GetInt("max_players");
		
		return max_players >= 0 ? max_players : 0;
	}

	public static int GetBundleVersion(string map)
	{
		ISFSObject m = ServerData.mapInfo[map];
		
		int bundle_version = m.GetInt("bundle_version");
		
		return bundle_version >= 0 ? bundle_version : 0;
	}

	public static int GetIconBundleVersion(string map)
	{
		ISFSObject m = ServerData.mapInfo[map];
		
		int bundle_version = m.GetInt("icon_bundle_version");
		
		return bundle_version >= 0 ? bundle_version : 0;
	}

	/// <summary>
	/// Read straight from vars like the properties, so Setup must have run and the key must exist.
	/// </summary>
	public static int GetLocalizationBundleVersion()
	{
		return ServerData.vars["LOCALIZATION_BUNDLE_VERSION"];
	}

	public static int GetFontBundleVersion()
	{
		return ServerData.vars["FONT_BUNDLE_VERSION"];
	}
	
	/// <summary>
	/// Maps a quest type index to its name by position in dailyQuestTypes; FindQuestType does the
	/// reverse.
	/// </summary>
	public static string GetDailyQuestName(int i)
	{
		return dailyQuestTypes.GetUtfString(i);
	}

	public static DailyQuest GetDailyQuestByID(int id)
	{
		return ServerData.dailyQuests[id];
	}

	/// <summary>
	/// Linear search that returns the first position whose name equals t, or -1 when no type
	/// matches.
	/// </summary>
	public static int FindQuestType(string t)
	{
		for(int i=0; i<dailyQuestTypes.Size(); ++i)
		{
			if (dailyQuestTypes.GetUtfString(i) == t)
				return i;
		}

		return -1;
	}

	/// <summary>
	/// Picks the next quest for a map: the one whose difficulty is one above the highest difficulty
	/// completed on that map. Example: with difficulties 1 and 2 completed, maxCompleted becomes 3
	/// and the difficulty-3 quest is returned; with none completed, difficulty 1 is returned.
	/// </summary>
	public static DailyQuest GetActiveQuestForMap(string map)
	{
		int maxCompleted = 0;
		// noTileCount counts completed quests across every map, not just this one.
		int noTileCount = 0;

		foreach (var quest in dailyQuests.Values)
		{
			if (quest.IsCompleted())
				noTileCount++;

			if (quest.map != map)
				continue;
			
			if (quest.IsCompleted())
				maxCompleted = Math.Max(maxCompleted, quest.difficulty);
		}

		maxCompleted++;

		foreach (var quest in dailyQuests.Values)
		{
			// The second clause returns a quest with a blank map only once this map's difficulty 3
			// is completed (maxCompleted is 4) and exactly 12 quests are completed in total. The
			// first quest meeting either clause in enumeration order wins, and null is returned
			// when none does.
			if (
				(quest.map == map && quest.difficulty == maxCompleted)
			    || (quest.map.Trim() == string.Empty && maxCompleted == 4 && noTileCount == 12)
				)
				return quest;
		}

		return null;
	}

	/// <summary>
	/// Server group and type values are 1-based, while the enum and the type argument are 0-based,
	/// hence the -1. For example, tuning_group 1 with tuning_type 1 matches the first group with
	/// type 0. Returns the first matching amount, or 0 when nothing matches.
	/// </summary>
	public static int GetTuningReward(Tunings.TuningGroups group, int type)
	{
		foreach(ISFSObject tuning in tuningRewards)
		{
			if ( tuning.GetInt("tuning_group") - 1 == (int)group && tuning.GetInt("tuning_type") - 1 == type)
				return tuning.GetInt("amount");
		}

		return 0;
	}
}
