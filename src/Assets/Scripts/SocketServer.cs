/*
 * Connects the game to a SmartFox server through one static main client and an optional second
 * client for battle traffic, and exposes each server reply as a public delegate field. Init and
 * InitGame build a client and wire its SmartFox events to the handlers here. Connect, Login and
 * Join then drive the main session, while FixedUpdate drains the queued events of both clients on
 * a timer once processing is switched on. Outgoing calls build an SFSObject, name the command
 * after an ExtensionRequests member and send it only after the main login succeeded; battle
 * requests go to the game client when SniperArena.MULTI_SERVER is set. Replies from both clients
 * arrive in OnExtensionResponse, which turns the command name into an ExtensionResponses member
 * and then updates shared static state such as SAUser, ChatRoom and War, calls the matching
 * delegate, or both. Connection and login state lives in static flags, so every instance sees the
 * same session.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Entities;
using static Money;

public class SocketServer : MonoBehaviour 
{
	/// <summary>
	/// Command names sent to the server extension. RequestToString turns a member into its
	/// identifier text, so the command on the wire is exactly the member name, for example
	/// buy_shop_item. Renaming or respelling a member changes what the server receives. Only the
	/// name travels; the numeric value and the order of members are never sent by the code here.
	/// </summary>
	public enum ExtensionRequests
	{
		ping,
		creategame,
		findgame,
		userloadgame,
		lookatenemy,
		playerfire,
		checkhit,
		checkreload,
		checkrespawn,
		forcerespawn,
		checkstayplayeringame,
		buyweapon,
		checkweapondelivery,
		forceweapondelivery,
		installweapon,
		buyhelmet,
		checkhelmetdelivery,
		forcehelmetdelivery,
		installhelmet,
		buyweaponpart,
		checkweaponpartdelivery,
		forceweaponpartdelivery,
		installweaponpart,
		buyhelmetpart,
		checkhelmetpartdelivery,
		forcehelmetpartdelivery,
		installhelmetpart,
		setupnicknameandflag,
		checkstamina,
		staminadonate,
		forceleavegame,
		voteforreplay,
		levelup,
		checkmoney,
		rankpointsup,
		savelanguage,
		facebooklogin,
		facebookstamina,
		killme,
		updategamestatistic,
		buyweaponcamo,
		checkandroidpurchase,
		getratings,
		gamechat,
		bonuscheckhit,
		facebookupdate,
		buytuning,
		buy_shop_item,
		get_player_profile,
		change_profile_data,
		get_achievement_reward,
		squad_get_data,
		squad_create,
		squad_join_public,
		squad_request_join,
		squad_invite,
		squad_accept_invite,
		squad_reject_invite,
		squad_change_member_status,
		squad_dismiss_member,
		squad_leave,
		squad_change_data,
		squad_search,
		squad_expand,
		squad_accept_request,
		squad_reject_request,
		squad_get_requests,
		squad_get_rating,
		squad_get_diplomacy,
		squad_alliance_invite,
		squad_alliance_accept,
		squad_alliance_reject,
		squad_alliance_break,
		tutorial_stage,
		tutorial_stage_game,
		reset_progress,
		get_player_profile_achievements,
		get_cup_rating,
		use_booster,
		buy_booster_in_battle,
		off_booster,
		friend_add,
		friend_remove,
		friend_search,
		friends_get_rating,
		ir_work_time,
		transfer_gift,
		check_rewards,
		check_ad_bonus,
		chat_enter,
		chat_leave,
		chat_send_msg,
        war_get_bids,
        war_bid_up,
        war_get_nodes,
        war_attack_node,
        get_video_reward,
        tournament_register,
        tournament_get_info,
        rated_app,
	}
	/// <summary>
	/// Reply names the server extension sends back. OnExtensionResponse maps the incoming cmd
	/// string to a member with Enum.Parse, which is case-sensitive in this overload, so each member
	/// must match the server's spelling exactly. A name missing from this list is logged as not
	/// found, and the reply is dropped before any case runs.
	/// </summary>
	public enum ExtensionResponses
	{
		pong,
		gameCreated,
		findGameResponse,
		userLoadGameResponse,
		gameTimerTick,
		enemyLookAtTarget,
		enemyFire,
		takeDamage,
		respawn,
		gameend,
		onplayerexit,
		statisticupdate,
		criticalerror,
		dollarsupdate,
		crystalsupdate,
		weaponbuyed,
		weapondelivered,
		weaponinstalled,
		weaponpartbuyed,
		weaponpartdelivered,
		weaponpartinstalled,
		helmetpartbuyed,
		helmetpartdelivered,
		helmetpartinstalled,
		stamina,
		helmetbuyed,
		helmetdelivered,
		helmetinstalled,
		successleavedgame,
		firstblood,
		headshoot,
		onehitkill,
		combokill,
		fastkiller,
		killassist,
		revengekill,
		votedforreplay,
		voteTimerTick,
		gameplayend,
		restartgame,
		onreloaderror,
		gamebattleresults,
		leveluped,
		rankpointsuped,
		facebookreward,
		weaponcamobuyed,
		addstatisticplayer,
		removestatisticplayer,
		kill,
		androidpurchasesuccess,
		ammolevel,
		onmapplayers,
		joinedtogame,
		prevweekratings,
		weekratings,
		alltimeratings,
		friendsweekratings,
		friendsalltimeratings,
		leagueratings,
		championratings,
        ratingreward,
		gamechat,
		bonushit,
		bonusspawn,
		specialreward,
		specialreward1,
		weaponcamoremoved,
		tuningremoved,
		tuningbuyed,
		dailyquestinfo,
		dailyquestprogress,
		dailyquestreward,
		achievementprogress,
		achievementreward,
		shop_buy_ok,
		player_profile,
		squad_data_ok,
        squad_other_data_ok,
        squad_error,
        squad_leave_ok,
        squad_invite_ok,
        squad_search_ok,
        squad_request_join_ok,
        squad_kicked,
        squad_requests_ok,
		squad_prev_week_ratings,
		squad_week_ratings,
		squad_champion_ratings,
        squad_all_time_ratings,
        squad_tournament_ratings,
        squad_invites_ok,
        squad_create_ok,
		squad_reward,
        squad_duplicate_name,
        squad_diplomacy_ok,
        squad_alliance_ok,
        squad_alliance_error,
        squad_change_league,
        tutorial_stage_ok,
        change_league,
        progress_achievement,
        player_profile_achievements,
		cup_rating,
        region_rating,
		booster_on,
		booster_off,
		booster_rejected,
		booster_permanent,
		battle_player_tuning,
		change_profile_data_ok,
		money_exp_update,
		reset_progress_ok,
		friend_add_ok,
		friend_remove_ok,
		friend_list_update,
		friend_search_ok,
		armory_update,
		gift_size_update,
		gift_reward_dollars,
		gift_reward_crystals,
		popup_new_item,
		chat_enter_ok,
		chat_enter_error,
		chat_leave_ok,
		chat_new_msg,
		chat_count_changed,
		chat_message_count,
		chat_message_plus,
        war_bids_update,
        war_bid_ok,
        war_bid_error,
        war_bid_outbid,
        war_bid_returned,
        war_nodes_update,
        war_attack_ok,
        war_attack_error,
		territories_reward,
        war_start_battle,
        war_end_battle,
		server_restart,
		user_team,
        tournament_info_ok,
		commander_promotion,
		chat_ban,
		tournament_reward,
		spy_battle,
	}
	
	/// <summary>
	/// Callback signatures for the delegate fields below. Some are reused with meanings other than
	/// their parameter names. OnIntIntStringDgt carries quest progress, amount and name for
	/// OnQuestProgress, and On5IntDgt carries aero values instead of handling values when a helmet
	/// is delivered.
	/// </summary>
	public delegate void OnSocketServerDgt();
	public delegate void OnBoolDgt(bool boolvalue);
	public delegate void OnStringDgt(string stringvalue);
	public delegate void OnIntDgt(int intvalue);
	public delegate void OnFloatDgt(float floatvalue);
    public delegate void OnEnemyFireDgt(string shooter, string target, float bulletSpeed);
    public delegate void OnEnemyLookAtTargetDgt(string enemyName, string targetName);
	public delegate void OnIntIntDgt(int type, int parttype);
	public delegate void On5IntDgt(int item_type, int camo_type, int camo_leftuses, int handling_type, int handling_leftusers);
    public delegate void OnIntIntIntDgt(int type, int parttype, int stage);
    public delegate void OnRankpointsDgt(string shooter, string target, int rp);
    public delegate void OnComboKillDgt(string shooter, string target, int combo, int rp);
	public delegate void OnPongDgt(long clientTime, long serverTime);
	public delegate void OnPlayerAndSpawnDgt(string playername, int spawnid, ISFSObject adddata);
	public delegate void OnTakeDamageDgt(string shooter, string target, double health, double s_h);
	public delegate void OnWeaponCamoBuyedDgt(int camotype);
	public delegate void OnFloatIntIntDgt(float type, int parttype, int stage);
	public delegate void OnIntIntStringDgt(int type, int parttype, string name);
	public delegate void OnIntStringDgt(int type, string name);
	public delegate void OnISFSArrayDgt(ISFSArray responsearray);
	public delegate void OnISFSObjectDgt(ISFSObject responseobject);
	public delegate void OnShopItemDgt(ShopItem item);
    public delegate void OnSquadDgt(Squad sq);
    public delegate void OnSquadSearchDgt(List<Squad> res);
	public delegate void OnLevelUpDgt(MoneyTypes moneytype, int value);
    public delegate void OnFriendListDgt(List<Friend> res);
    public delegate void OnCupRatingDgt(List<CupRating> res);
    public delegate void OnBoosterRewardDgt(MoneyTypes moneytype, long value);
    public delegate void OnAchievementsDgt(Achievements a);
	/// <summary>
	/// Handlers are plain public delegate fields, not events. Assigning one with = replaces
	/// whatever another screen assigned, and += chains several. Each call site checks for null, so
	/// a field left unassigned only means that no delegate runs; any shared state the same reply
	/// case updates is still written.
	/// </summary>
	public OnISFSObjectDgt OnGameChat = null;
	public OnIntIntIntDgt OnTuningBuyed = null;
	public OnRankpointsDgt OnFirstBlood = null;
    public OnRankpointsDgt OnHeadshoot = null;
    public OnRankpointsDgt OnOneHitKill = null;
    public OnRankpointsDgt OnFastKill = null;
    public OnRankpointsDgt OnAssistKill = null;
    public OnRankpointsDgt OnRevengeKill = null;
    public OnComboKillDgt OnComboKill = null;
	public OnISFSObjectDgt OnBattleResults = null;
	public OnISFSObjectDgt OnBonusHited = null;
	public OnISFSObjectDgt OnBonusSpawned = null;
	public OnISFSArrayDgt OnMapPlayers = null;
	public OnStringDgt OnVotedReplay = null;
	public OnIntDgt OnVoteTimerTick = null;
	public OnSocketServerDgt OnFacebookReward = null;
	public OnSocketServerDgt OnGameplayEnd = null;
	public OnSocketServerDgt OnRestartGame = null;
	public OnSocketServerDgt OnReloadError = null;
	public OnSocketServerDgt OnConnectionSuccess = null;
	public OnSocketServerDgt OnConnectionError = null;
	public OnSocketServerDgt OnConnectionLost = null;
	public OnSocketServerDgt OnGameConnectionSuccess = null;
	public OnSocketServerDgt OnGameConnectionError = null;
	public OnSocketServerDgt OnGameConnectionLost = null;
	public OnSocketServerDgt OnAndroidPurchaseSuccess = null;
	public OnISFSObjectDgt OnLoginSuccess = null;
	public OnIntDgt OnLoginError = null;
	public OnSocketServerDgt OnJoinSuccess = null;
	public OnSocketServerDgt OnJoinError = null;
	public OnPongDgt OnPong = null;
	public OnIntDgt OnGameTimerTick = null;
	public OnIntDgt OnSpawnPointSeted = null;
	public OnPlayerAndSpawnDgt OnRespawn = null;
	public OnPlayerAndSpawnDgt OnGameLoaded = null;
	public OnStringDgt OnEnemyExitRoom = null;
	public OnEnemyLookAtTargetDgt OnEnemyLookAtTarget = null;
	public OnISFSObjectDgt OnEnemyFire = null;
	public OnTakeDamageDgt OnTakeDamage = null;
	public OnSocketServerDgt OnGameEnd = null;
	public OnISFSArrayDgt OnUpdateStatistic = null;
	public OnBoolDgt OnGameFinded = null;
	public OnIntDgt OnDollarsUpdate = null;
	public OnIntDgt OnCrystalsUpdate = null;
	public OnIntDgt OnWeaponBuyed = null;
	public On5IntDgt OnWeaponDelivered = null;
	public OnIntDgt OnWeaponInstalled = null;
	public OnIntDgt OnHelmetBuyed = null;
	public On5IntDgt OnHelmetDelivered = null;
	public OnIntDgt OnHelmetInstalled = null;
    public OnIntIntIntDgt OnWeaponPartBuyed = null;
    /// <summary>
    /// Each Post variant fires right after its plain counterpart within the same reply case, with
    /// the same three values. A second listener can therefore react after the first has handled the
    /// purchase or delivery.
    /// </summary>
    public OnIntIntIntDgt OnPostWeaponPartBuyed = null;
    public OnIntIntIntDgt OnWeaponPartDelivered = null;
    public OnIntIntIntDgt OnPostWeaponPartDelivered = null;
    public OnIntIntIntDgt OnWeaponPartInstalled = null;
    public OnIntIntIntDgt OnHelmetPartBuyed = null;
	public OnIntIntIntDgt OnPostHelmetPartBuyed = null;
	public OnIntIntIntDgt OnHelmetPartDelivered = null;
	public OnIntIntIntDgt OnPostHelmetPartDelivered = null;
	public OnIntIntIntDgt OnHelmetPartInstalled = null;
	public OnFloatIntIntDgt OnStaminaUpdate = null;
	public OnSocketServerDgt OnStaminaDonate = null;
	public OnStringDgt OnPlayerExitRoom = null;
	public OnSocketServerDgt OnSuccessLeavedGame = null;
    public OnLevelUpDgt OnLevelUp = null;
    public OnLevelUpDgt OnRankpointsUp = null;
    public OnLevelUpDgt OnRatingReward = null;
	public OnLevelUpDgt OnSquadReward = null;
	public OnLevelUpDgt OnTournamentReward = null;
	public OnLevelUpDgt OnTerritoriesReward = null;
	public OnBoosterRewardDgt OnSpecialReward = null;
	public OnLevelUpDgt OnWarBidReturned = null;
	public OnSocketServerDgt OnCommanderPromotion = null;
	public OnIntIntDgt OnServerRestart = null;
	public OnISFSObjectDgt OnAddStatisticPlayer = null;
	public OnISFSObjectDgt OnRemoveStatisticPlayer = null;
	public OnISFSObjectDgt OnKill = null;
	public OnISFSObjectDgt OnBattlePlayerTuning = null;
    public OnBoolDgt OnJoinedToGame = null;
    public OnISFSArrayDgt OnGetPrevWeekRatings = null;
    public OnISFSArrayDgt OnGetWeekRatings = null;
    public OnISFSArrayDgt OnGetAllTimeRatings = null;
    public OnISFSArrayDgt OnGetFriendsWeekRatings = null;
    public OnISFSArrayDgt OnGetFriendsAllTimeRatings = null;
    public OnISFSArrayDgt OnGetLeagueRatings = null;
    public OnISFSArrayDgt OnGetRegionRatings = null;
    public OnISFSArrayDgt OnGetChampionRatings = null;
	public OnIntDgt OnAchievementReward = null;
	public OnShopItemDgt OnShopBuyOk = null;
    public OnSocketServerDgt OnPlayerProfileReceived = null;
	public OnIntIntStringDgt OnQuestProgress = null;
    public OnSquadDgt OnSquadDataOk = null;
    public OnSocketServerDgt OnSquadError = null;
    public OnSocketServerDgt OnSquadLeaveOk = null;
    public OnSocketServerDgt OnSquadDismissMemberOk = null;
    public OnSocketServerDgt OnSquadInviteOk = null;
    public OnSocketServerDgt OnSquadRequestJoinOk = null;
    public OnSocketServerDgt OnSquadExpandOk = null;
    public OnIntIntDgt OnSquadChangeMemberStatusOk = null;
	public OnSquadSearchDgt OnSquadSearchOk = null;
	public OnSocketServerDgt OnSquadRequestsOk = null;
	public OnSocketServerDgt OnSquadInvitesOk = null;
    public OnSocketServerDgt OnSquadKicked = null;
    public OnSocketServerDgt OnSquadCreateOk = null;
    public OnSocketServerDgt OnSquadDuplicateName = null;
    public OnSocketServerDgt OnSquadDiplomacyOk = null;
    public OnSocketServerDgt OnSquadAllianceOk = null;
    public OnSocketServerDgt OnSquadAllianceError = null;
    public OnSocketServerDgt OnTutorialStageOk = null;
    public OnIntDgt OnChangeLeague = null;
    public OnIntDgt OnSquadChangeLeague = null;
    public OnSocketServerDgt OnProgressAchievement = null;
    public OnSquadSearchDgt OnSquadRatingsAllTime = null;
    public OnSquadSearchDgt OnSquadRatingsWeek = null;
    public OnSquadSearchDgt OnSquadRatingsPrevWeek = null;
    public OnSquadSearchDgt OnSquadRatingsChampion = null;
    public OnSquadSearchDgt OnSquadRatingsTournament = null;
    public OnAchievementsDgt OnPlayerProfileAchievements = null;
    public OnCupRatingDgt OnGetCupRatings = null;
	public OnIntStringDgt OnBoosterOn = null;
	public OnIntStringDgt OnBoosterOff = null;
	public OnIntDgt OnBoosterRejected = null;
	public OnSocketServerDgt OnChangeProfileDataOk = null;
    public OnSocketServerDgt OnFriendAddOk = null;
    public OnSocketServerDgt OnFriendRemoveOk = null;
    public OnBoolDgt OnFriendSearchOk = null;
	public OnIntIntStringDgt OnGiftRewardDollars = null;
	public OnIntIntStringDgt OnGiftRewardCrystals = null;
	public OnISFSObjectDgt OnNewItemOpened = null;
	public OnSocketServerDgt OnChatLeaveOk = null;
	public OnSocketServerDgt OnChatEnterError = null;
	public OnSocketServerDgt OnChatEnterOk = null;
    public OnSocketServerDgt OnChatNewMessage = null;
    public OnSocketServerDgt OnBidsUpdate = null;
    public OnSocketServerDgt OnBidOk = null;
    public OnSocketServerDgt OnBidError = null;
    public OnSocketServerDgt OnBidOutbid = null;
	public OnSocketServerDgt OnNodesUpdate = null;
    public OnSocketServerDgt OnWarAttackOk = null;
    public OnSocketServerDgt OnWarAttackError = null;
    public OnSocketServerDgt OnTournamentInfoOk = null;

    /// <summary>
    /// Session flags are static, so every SocketServer instance reads the same state. The SmartFox
    /// event handlers set them, and most request methods check _isLogged before sending and do
    /// nothing when it is false.
    /// </summary>
    private static bool _listenEvents = false;
    private static bool _isConnected = false;
    private static bool _isConnectedGame = false;
    private static bool _isLogged = false;
    private static bool _isLoggedGame = false;
    private static bool _isInited = false;
    private static bool _isInitedGame = false;
    /// <summary>
    /// oldTime and tick throttle FixedUpdate. tick is the number of seconds between queue drains,
    /// and Awake computes it once from processEventsPerSecond.
    /// </summary>
    private float oldTime;
    private float tick;
    /// <summary>
    /// Awake is the only place that reads this value, so changing it afterwards has no effect. The
    /// default of 10 gives a tick of 0.1 s. A value of 0 makes tick positive infinity, and
    /// FixedUpdate then never drains the queues.
    /// </summary>
    public float processEventsPerSecond = 10; 
    /// <summary>
    /// Last server restart countdown and restart type; -1 means no restart notice has been seen.
    /// The server_restart case uses restart_t to decide whether to raise OnServerRestart. OnLogin
    /// sets both back to -1, but only after a successful login that has a handler assigned.
    /// </summary>
    public static int restart_t = -1;
    public static int restart_type = -1;

    public static bool processingEvents
    {
        get
        {
            return _listenEvents;
        }
    }
	
    /// <summary>
    /// Set true by a successful CONNECTION event and cleared by OnConnLost and OnApplicationQuit.
    /// It says nothing about whether the login has completed.
    /// </summary>
    public static bool Connected
    {
        get
        {
            return _isConnected;
        }
    }
	
    public static bool Logged
    {
        get
        {
            return _isLogged;
        }
    }
	
    /// <summary>
    /// ConnectedGame and LoggedGame track only the game client. Losing the main connection leaves
    /// them unchanged, and OnGameConnLost is the only handler that clears them.
    /// </summary>
    public static bool ConnectedGame
    {
        get
        {
            return _isConnectedGame;
        }
    }
	
    public static bool LoggedGame
    {
        get
        {
            return _isLoggedGame;
        }
    }
	
	public void ResetConnectionDelegates()
	{
		this.OnConnectionSuccess = null;
		this.OnConnectionError = null;
		this.OnConnectionLost = null;		
	}
	
	public void ResetLoginDelegates()
	{
		this.OnLoginSuccess = null;
		this.OnLoginError = null;
	}
	
	public void ResetJoinDelegates()
	{
		this.OnJoinSuccess = null;
		this.OnJoinError = null;
	}
	
	/// <summary>
	/// Clears the connection, login and join handlers but not the game handlers, which
	/// ResetGameDelegates clears. Init calls this before it rebuilds the main client, so callers
	/// must assign these handlers again after a second Init.
	/// </summary>
	public void ResetDeligates()
	{
		this.ResetConnectionDelegates();
		this.ResetLoginDelegates();
		this.ResetJoinDelegates();		
	}
	
	public void ResetGameDelegates()
	{
		this.OnGameConnectionSuccess = null;
		this.OnGameConnectionError = null;
		this.OnGameConnectionLost = null;
	}

    /// <summary>
    /// The first call creates the main client with SmartFox debug output tied to SOCKET_DEBUGMODE,
    /// turns BlueBox off and registers the handlers. A later call clears the main handlers, removes
    /// every listener from the old client, drops it, resets the flag and calls Init again, which
    /// then takes the first branch, so the recursion is one level deep.
    /// </summary>
    public void Init()
    {
        if (!_isInited)
        {
            // Only in Web Players and Editor
            if (Application.isWebPlayer || Application.isEditor)
            {
                // In WP and Editor, get policy from server port (should be 9933)
                // Can also get policy from alternative port 843.
                if (!Security.PrefetchSocketPolicy(SniperArena.SOCKETSERVERADRESS, 9933, 500))
                {
                	if (SniperArena.SOCKET_DEBUGMODE)
                    	Debug.LogWarning("Security Exception. Policy file loading failed!");
                }
            }

            // smartFox is static, so the client built here is shared by every SocketServer
            // instance. Events registered below are queued by SmartFox and reach these handlers
            // when FixedUpdate calls ProcessEvents.
            smartFox = new SmartFox(SniperArena.SOCKET_DEBUGMODE);
			smartFox.UseBlueBox = false;
            smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnLost);
			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLinError);
			smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
            smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
            // gameFox also sends its extension replies to this same method in InitGame, so a reply
            // is handled the same way whichever server sent it.
            smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
			smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

            // OnDMessage has an empty body, so debug log messages are delivered to it and
            // discarded.
            if (SniperArena.SOCKET_DEBUGMODE)
                smartFox.AddLogListener(LogLevel.DEBUG, OnDMessage);
			
			_isInited = true;
        }
        else
        {
        	if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Already be inited!");
			// Only the main connection, login and join handlers are cleared before the rebuild.
			// Game handlers and all reply delegates keep their assignments across a second Init.
			ResetDeligates();
			smartFox.RemoveAllEventListeners();
			smartFox = null;
			_isInited = false;
			this.Init();
        }
    }
	
    /// <summary>
    /// Follows the same build-or-rebuild pattern as Init, for the game client. It registers only
    /// connection, login and extension-response listeners, so room join, logout, public message and
    /// user enter or exit events from the game server reach no handler here. A rebuild clears only
    /// the three game connection handlers.
    /// </summary>
    public void InitGame()
    {
		if (!_isInitedGame)
		{
			gameFox = new SmartFox(SniperArena.SOCKET_DEBUGMODE);
			gameFox.UseBlueBox = false;
			gameFox.AddEventListener(SFSEvent.CONNECTION, OnGameConnection);
			gameFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnGameConnLost);
			gameFox.AddEventListener(SFSEvent.LOGIN, OnGameLogin);
			gameFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnGameLoginError);
			gameFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

			if (SniperArena.SOCKET_DEBUGMODE)
				gameFox.AddLogListener(LogLevel.DEBUG, OnDMessage);
			
			_isInitedGame = true;
		}
		else
		{
			ResetGameDelegates();
			gameFox.RemoveAllEventListeners();
			gameFox = null;
			_isInitedGame = false;
			this.InitGame();
		}
    }
	
    /// <summary>
    /// In play mode DontDestroyOnLoad keeps this object, and its static clients' dispatcher, alive
    /// across scene loads. Handlers here switch scenes themselves: Menu, Setplatform and the scene
    /// at build index 2.
    /// </summary>
    private void Awake()
    {
        if (Application.isPlaying)
			DontDestroyOnLoad(gameObject);
		
		oldTime = Time.time;
		tick = 1.0f / processEventsPerSecond;
    }

    /// <summary>
    /// Drains queued SmartFox events only after SetProcessingEvents has run and at least one tick
    /// has passed. The comparison uses Time.realtimeSinceStartup, while oldTime is stamped from
    /// Time.time. The main client is processed every time, so Init must already have created it.
    /// Example: with oldTime at 3.0 and tick at 0.1, the queues drain at the first fixed step where
    /// realtimeSinceStartup reaches 3.1.
    /// </summary>
    public void FixedUpdate()
    {
        if (processingEvents && ((oldTime + tick) <= Time.realtimeSinceStartup))
        {
			smartFox.ProcessEvents();
			// The game client is processed only when it exists and is connected, so its events
			// wait in the queue while it is disconnected.
			if (gameFox != null && gameFox.IsConnected)
				gameFox.ProcessEvents();
			
			oldTime = Time.time;
        }
    }

    /// <summary>
    /// Turns on the static flag that FixedUpdate checks before draining queues. No code in this
    /// class sets the flag back to false.
    /// </summary>
    public void SetProcessingEvents(bool flag)
    {
        _listenEvents = true;
    }
	
	/// <summary>
	/// Sends checkstamina with an empty payload over the main client, and only while logged in.
	/// </summary>
	public void StaminaChecker()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkstamina), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Puts the current UTC Unix time in milliseconds under clientTime. The pong case passes
	/// clientTime and serverTime to OnPong, so a handler can subtract the echoed clientTime from
	/// its own current time. Example: sent at 1000 and handled at 1180 gives a round trip of 180
	/// ms.
	/// </summary>
	public void PingPong()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutLong("clientTime", Util.GetUTCUnixTimeMSecs());
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.ping), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Sends the same ping, addressed to the last room the main client joined, and only when that
	/// room is a game room. The login check uses the main session flag. The room always comes from
	/// smartFox, even when MULTI_SERVER routes the send through gameFox.
	/// </summary>
	public void GamePingPong()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutLong("clientTime", Util.GetUTCUnixTimeMSecs());
			Room lastRoom = smartFox.LastJoinedRoom;
			if (lastRoom != null && lastRoom.IsGame)
			{
				ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.ping), obj, lastRoom);
				(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
			}
		}
	}

    /// <summary>
    /// Соединение
    /// </summary>
    /// <param name="evt"></param>
    public void OnConnection(BaseEvent evt)
    {
        // SmartFox puts a bool success and an errorMessage string in the CONNECTION event params.
        // Only the flag and the chosen handler change here; no login is started, so a handler must
        // call Login itself.
        bool success = (bool)evt.Params["success"];
        string error = (string)evt.Params["errorMessage"];
		
        if (success)
        {
			_isConnected = true;
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Соединение с сокет сервером " + SniperArena.SOCKETSERVERADRESS + " успешно");
			if (OnConnectionSuccess != null) OnConnectionSuccess();
        }
        else
        {
			_isConnected = false;
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Соединение невозможно. Ответ сервера: " + error);
			if (OnConnectionError != null) OnConnectionError();
        }
    }

    /// <summary>
    /// Clears the main connected and logged flags. The game flags stay as they are, because the
    /// game client reports its own loss through OnGameConnLost.
    /// </summary>
    public void OnConnLost(BaseEvent evt)
    {
		_isConnected = false;
		_isLogged = false;
		if (SniperArena.SOCKET_DEBUGMODE)
			Debug.Log("Connection lost; reason: " + (string)evt.Params["reason"]);
		if (OnConnectionLost != null) OnConnectionLost();
    }
	
	/// <summary>
	/// Always clears the login flag. When the reset_progress_ok reply has set IsResetProgress, this
	/// also closes both connections and loads the Setplatform scene, which completes the progress
	/// reset that sent the logout.
	/// </summary>
	private void OnLogout(BaseEvent evt)
	{
		_isLogged = false;
		if (SniperArena.SOCKET_DEBUGMODE)
			Debug.Log("OnLogout");
		if (IsResetProgress)
		{
			this.Disconnect();
			this.DisconnectGame();
			Application.LoadLevel("Setplatform");
		}
	}
	
    /// <summary>
    /// Works like OnConnection for the game client, but logs without checking SOCKET_DEBUGMODE.
    /// </summary>
    public void OnGameConnection(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];
        string error = (string)evt.Params["errorMessage"];
        if (success)
        {
            _isConnectedGame = true;
			Debug.Log("Game server connected");
			if (OnGameConnectionSuccess != null) OnGameConnectionSuccess();
        }
        else
        {
			_isConnectedGame = false;
			Debug.Log("Game server connection failed: " + error);
			if (OnGameConnectionError != null) OnGameConnectionError();
        }
    }

    public void OnGameConnLost(BaseEvent evt)
    {
		_isConnectedGame = false;
		_isLoggedGame = false;
		Debug.Log("Game Connection lost; reason: " + (string)evt.Params["reason"]);
		if (OnGameConnectionLost != null) OnGameConnectionLost();
    }
	
    /// <summary>
    /// The room is read only for the debug log, and OnJoinSuccess receives no arguments. Handlers
    /// find the room through smartFox.LastJoinedRoom, which is also the room every room-bound
    /// request in this class reads.
    /// </summary>
    private void OnJoinRoom(BaseEvent evt)
    {
		if (SniperArena.SOCKET_DEBUGMODE)
		{
        	Room room = (Room)evt.Params["room"];
			Debug.Log("Room " + room.Name + " joined successfully");
		}
		if (OnJoinSuccess != null) OnJoinSuccess();
    }

    private void OnJoinRoomError(BaseEvent evt)
    {
		if (SniperArena.SOCKET_DEBUGMODE)
			Debug.Log("Room join ERROR" + evt.Params["errorMessage"]);
		if (OnJoinError != null) OnJoinError();
    }

    /// <summary>
    /// Public room messages are only logged in debug mode; no delegate is raised.
    /// </summary>
    private void OnPublicMessage(BaseEvent evt)
    {
        string message = (string)evt.Params["message"];
        User sender = (User)evt.Params["sender"];
		if (SniperArena.SOCKET_DEBUGMODE)
        	Debug.Log("User " + sender.Name + " said: " + message);
    }

    /// <summary>
    /// The flag is set before the handler runs, so requests sent from inside OnLoginSuccess pass
    /// the _isLogged check. The login data object from the server is passed through as it is. The
    /// restart countdown is reset only when a handler is assigned.
    /// </summary>
    public void OnLogin(BaseEvent evt)
    {
        _isLogged = true;
		if (SniperArena.SOCKET_DEBUGMODE)
        	Debug.Log("Logged in successfully");
        if (OnLoginSuccess != null)
        {
            ISFSObject data = (ISFSObject)evt.Params["data"];
			OnLoginSuccess(data);
			restart_t = -1;
			restart_type = -1;
        }
    }
	
	/// <summary>
	/// No handler is invoked here. Callers learn of a game login only by reading LoggedGame.
	/// </summary>
	public void OnGameLogin(BaseEvent evt)
	{
        _isLoggedGame = true;
		Debug.Log("Logged in to game server");
	}

    /// <summary>
    /// Convert.ToInt32 accepts the boxed error code whatever integral type it has, where a direct
    /// int cast would throw for a boxed short.
    /// </summary>
    public void OnLinError(BaseEvent evt)
    {
        _isLogged = false;
		if (SniperArena.SOCKET_DEBUGMODE)
        	Debug.Log("Login error: " + (string)evt.Params["errorMessage"]);
			
        if (OnLoginError != null) OnLoginError(Convert.ToInt32(evt.Params["errorCode"]));
    }
	
    /// <summary>
    /// Reports through the same OnLoginError delegate as the main login, so a handler cannot tell
    /// from the call alone which server refused the login.
    /// </summary>
    public void OnGameLoginError(BaseEvent evt)
    {
        _isLoggedGame = false;
        Debug.Log("Game Login error: " + (string)evt.Params["errorMessage"]);
		if (OnLoginError != null) OnLoginError(Convert.ToInt32(evt.Params["errorCode"]));
    }

    public void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
		if (SniperArena.SOCKET_DEBUGMODE)
        	Debug.Log("User " + user.Name + " enter to room " + room.Name);
    }

    /// <summary>
    /// This room-level exit passes the user name to OnPlayerExitRoom. The onplayerexit extension
    /// reply is separate and goes to OnEnemyExitRoom instead. This listener is registered only on
    /// the main client.
    /// </summary>
    public void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
		if (SniperArena.SOCKET_DEBUGMODE)
        	Debug.Log("User " + user.Name + " leave room " + room.Name);
        if (OnPlayerExitRoom != null) OnPlayerExitRoom(user.Name);
    }

    /// <summary>
    /// Any exception from smartFox.Connect, including a NullReferenceException when Init has not
    /// created the client, logs an error and calls Application.Quit. Unity ignores Application.Quit
    /// in the editor, so there execution just continues.
    /// </summary>
    public void Connect(string host, int port)
    {
		try
		{
         	smartFox.Connect(host, port);
		}
		catch
		{
			Debug.LogError("Socket smartFox null!!! Application QUIT instant");
			Application.Quit();
		}
    }

    /// <summary>
    /// Logs in with an empty password to the SniperArena zone and forwards customdata to the
    /// server. The outcome comes back as a LOGIN or LOGIN_ERROR event, handled by OnLogin or
    /// OnLinError.
    /// </summary>
    public void Login(string username, ISFSObject customdata)
    {
        smartFox.Send(new LoginRequest(username, string.Empty, "SniperArena", customdata));
    }
	
    public void Login(string username, string zone, ISFSObject customdata)
    {
        smartFox.Send(new LoginRequest(username, string.Empty, zone, customdata));
    }
	
	/// <summary>
	/// Logs in to the SniperArena zone on gameFox. InitGame must have created gameFox first, and it
	/// must be connected for the request to go out.
	/// </summary>
	public void LoginGame(string username, ISFSObject customdata)
	{
		gameFox.Send(new LoginRequest(username, string.Empty, "SniperArena", customdata));
	}

    /// <summary>
    /// Joins a room by name on the main client. The result arrives through OnJoinRoom or
    /// OnJoinRoomError.
    /// </summary>
    public void Join(string room)
    {
        smartFox.Send(new JoinRoomRequest(room));
    }
	
    /// <summary>
    /// Sends the map as its enum integer together with battle_mode, with no room attached. The
    /// findGameResponse reply answers through OnGameFinded with true or false.
    /// </summary>
    public void FindGameRoom(SniperArena.GameNames map, int battle_mode)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("map", (int)map);
            obj.PutInt("battle_mode", battle_mode);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.findgame), obj);
            (SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
        }
    }
	
    /// <summary>
    /// Uses the same payload as FindGameRoom under the creategame command. The gameCreated reply
    /// checks the joined room before it reports OnGameFinded(true).
    /// </summary>
    public void CreateGameRoom(SniperArena.GameNames map, int battle_mode)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("map", (int)map);
			obj.PutInt("battle_mode", battle_mode);
			
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.creategame), obj);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
        }
    }
	
	/// <summary>
	/// When the main client has no room, or is still in the room named default, this loads the Menu
	/// scene and sends nothing. Otherwise it sends userloadgame bound to that room, and the
	/// userLoadGameResponse reply reaches OnGameLoaded.
	/// </summary>
	public void SetGameLoaded()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null || currentRoom.Name == "default")
			{
				Application.LoadLevel("Menu");
				return;
			}
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.userloadgame), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
			Debug.Log("SetGameLoaded");
		}
	}
	
	/// <summary>
	/// Returns silently outside a battle room, that is, with no room or in the room named default.
	/// </summary>
	public void LookAtEnemy(string enemyName)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("playertarget", enemyName);
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null || currentRoom.Name == "default")
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.lookatenemy), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	public void Fire(string enemyName, string enemyPart)
	{
		if (_isLogged)
		{
			// GameObject.Find and GetComponent run before the room check. A scene object named
			// Player with a GameSpecialDevice must exist even when the shot is then skipped, or
			// this line throws.
			GameSpecialDevice specialDevice = GameObject.Find("Player").GetComponent<GameSpecialDevice>();
			
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("playertarget", enemyName);
			obj.PutUtfString("playerpart", enemyPart);
			obj.PutLong("clienttime", Util.GetUTCUnixTimeMSecs());
			// The ir flag is true only when the device state is on. clienttime carries the UTC
			// time of the shot in milliseconds.
			obj.PutBool("ir", specialDevice.state == GameSpecialDevice.States.on);
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null || currentRoom.Name == "default")
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.playerfire), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
    /// <summary>
    /// Calls BuyTuning with the WeaponCamo group: weaponType becomes item_type and camoType becomes
    /// tuning_type. The tuningbuyed reply returns group, item and tuning type through
    /// OnTuningBuyed.
    /// </summary>
    public void BuyWeaponCamo(int weaponType, int camoType)
    {
        BuyTuning(Tunings.TuningGroups.WeaponCamo, weaponType, camoType);
    }

    /// <summary>
    /// The tuning group goes out as its enum integer. The tuningremoved reply reads the same
    /// integer back as a Tunings.TuningGroups value.
    /// </summary>
    public void BuyTuning(Tunings.TuningGroups tuningGroup, int itemType, int tuningType)
    {
        if (_isLogged)
        {
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to buy tuning");
            ISFSObject obj = new SFSObject();
            obj.PutInt("item_type", itemType);
            obj.PutInt("tuning_type", tuningType);
            obj.PutInt("tuning_group", (int)tuningGroup);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buytuning), obj);
            smartFox.Send(request);
        }
    }
	
    /// <summary>
    /// All four helmet part calls share one payload: helmettype, the part enum as an integer under
    /// parttype, and partstage; only the command differs. The matching replies name the same values
    /// helmettype, helmetparttype and helmetpartstage.
    /// </summary>
    public void BuyHelmetPart(int helmettype, HelmetPart.HelmetPartType helmetpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to buy helmet part");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", helmettype);
			obj.PutInt("parttype", (int)helmetpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buyhelmetpart), obj);
			smartFox.Send(request);
		}
	}
	
    public void ForceHelmetPartDelivery(int helmettype, HelmetPart.HelmetPartType helmetpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to force helmet part delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", helmettype);
			obj.PutInt("parttype", (int)helmetpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forcehelmetpartdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void CheckHelmetPartDelivery(int helmettype, HelmetPart.HelmetPartType helmetpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to check helmet part delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", helmettype);
			obj.PutInt("parttype", (int)helmetpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkhelmetpartdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void InstallHelmetPart(int helmettype, HelmetPart.HelmetPartType helmetpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to install helmet part");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", helmettype);
			obj.PutInt("parttype", (int)helmetpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.installhelmetpart), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// All four weapon part calls share one payload: weapontype, the part enum as an integer under
    /// parttype, and partstage. The replies return them as weapontype, weaponparttype and
    /// weaponpartstage.
    /// </summary>
    public void BuyWeaponPart(int weapontype, WeaponPart.WeaponPartType weaponpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to buy weapon part");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", weapontype);
			obj.PutInt("parttype", (int)weaponpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buyweaponpart), obj);
			smartFox.Send(request);
		}
	}
	
    public void ForceWeaponPartDelivery(int weapontype, WeaponPart.WeaponPartType weaponpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to force weapon part delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", weapontype);
			obj.PutInt("parttype", (int)weaponpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forceweaponpartdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void CheckWeaponPartDelivery(int weapontype, WeaponPart.WeaponPartType weaponpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to check weapon part delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", weapontype);
			obj.PutInt("parttype", (int)weaponpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkweaponpartdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void InstallWeaponPart(int weapontype, WeaponPart.WeaponPartType weaponpart, int stage)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to install weapon part");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", weapontype);
			obj.PutInt("parttype", (int)weaponpart);
			obj.PutInt("partstage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.installweaponpart), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// Buy, force delivery, check delivery and install for weapons each send only weapontype. The
    /// weaponbuyed, weapondelivered and weaponinstalled replies carry the same key back.
    /// </summary>
    public void BuyWeapon(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to buying weapon");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buyweapon), obj);
			smartFox.Send(request);
		}
	}
	
    public void ForceWeaponDelivery(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to force weapon delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forceweapondelivery), obj);
			smartFox.Send(request);
		}
	}

    public void CheckWeaponDelivery(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to checkdelivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkweapondelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void InstallWeapon(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to install weapon");
			ISFSObject obj = new SFSObject();
			obj.PutInt("weapontype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.installweapon), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// The four helmet calls mirror the weapon ones and send only helmettype.
    /// </summary>
    public void BuyHelmet(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to buying helmet");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buyhelmet), obj);
			smartFox.Send(request);
		}
	}
	
    public void ForceHelmetDelivery(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to force helmet delivery");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forcehelmetdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void CheckHelmetDelivery(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to checkdelivery helmet");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkhelmetdelivery), obj);
			smartFox.Send(request);
		}
	}
	
    public void InstallHelmet(int type)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to install helmet");
			ISFSObject obj = new SFSObject();
			obj.PutInt("helmettype", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.installhelmet), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// startGame goes out as the integer 1 or 0 rather than as a bool.
	/// </summary>
	public void SetupNicknameAndFlag(string nickname, int flag, bool startGame)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to setup nickname an flag");
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("nickname", nickname);
			obj.PutInt("flag", flag);
			obj.PutInt("startGame", startGame ? 1 : 0);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.setupnicknameandflag), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// The local SAUser values change as soon as the request is sent, before change_profile_data_ok
	/// arrives. flag_region_id is copied from the new flag.
	/// </summary>
	public void ChangeProfileData(string nickname, int flag, int avatar)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("nickname", nickname);
			obj.PutInt("flag", flag);
			obj.PutInt("avatar", avatar);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.change_profile_data), obj);
			smartFox.Send(request);
			SAUser.flag_id = flag;
			SAUser.flag_region_id = SAUser.flag_id;
			SAUser.PLAYER_NAME = nickname;
			SAUser.avatar_id = avatar;
		}
	}
	
	public void StaminaDonate()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to donate stamina");
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.staminadonate), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Only a missing room stops this request; a room named default still sends it. This null-only
	/// check is shared by the room-bound calls that follow, down to KillMe.
	/// </summary>
	public void CheckHit(string enemyName, double bulletmovingtime)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Check hit to player " + enemyName);
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("playertarget", enemyName);
			obj.PutLong("clienttime", Util.GetUTCUnixTimeMSecs());
			obj.PutDouble("bulletmovingtime", bulletmovingtime);
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkhit), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends an empty payload bound to the current room. The onreloaderror reply reaches
	/// OnReloadError.
	/// </summary>
	public void CheckReload()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Check Weapon Reload");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkreload), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// CheckRespawn and ForceRespawn send empty room-bound payloads. The respawn reply, gated on
	/// user_loaded, passes the player name, spawn id and adddata to OnRespawn.
	/// </summary>
	public void CheckRespawn()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Check Player Respawn");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkrespawn), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	public void ForceRespawn()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try force respawn");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forcerespawn), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends the name of the player to check under playername, bound to the current room.
	/// </summary>
	public void CheckPlayerForStayInGame(string playername)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("playername", playername);
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkstayplayeringame), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends an empty room-bound request. The statisticupdate reply passes the playersstatistic
	/// array to OnUpdateStatistic.
	/// </summary>
	public void UpdateGameStatistic()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.updategamestatistic), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends forceleavegame bound to the current room. The successleavedgame reply reaches
	/// OnSuccessLeavedGame.
	/// </summary>
	public void ForceLeaveGame()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to leave from game");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.forceleavegame), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends a room-bound vote. Each votedforreplay reply names the voting player, and
	/// voteTimerTick reports the remaining time.
	/// </summary>
	public void VoteForReplay()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to vote for replay");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.voteforreplay), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Always sends through the main client, whatever MULTI_SERVER is set to.
	/// </summary>
	public void KillMe()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to kill myself. Cheat");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.killme), obj, currentRoom);
			smartFox.Send(request);
		}
	}
	
	public void CheckLevelUp(int level)
	{
	}
	
	public void CheckRankpointsUp(int index)
	{
	}
	
	/// <summary>
	/// Sends checkmoney with an empty payload. Balances return through dollarsupdate,
	/// crystalsupdate or money_exp_update, all handled in OnExtensionResponse.
	/// </summary>
	public void CheckMoney()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to check money");
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkmoney), obj);
			smartFox.Send(request);
		}
	}
	
	public void SaveLanguage(int lang)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to save language");
			ISFSObject obj = new SFSObject();
			obj.PutInt("language", lang);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.savelanguage), obj);
			smartFox.Send(request);
		}
	}
	
	public void FacebookLogin()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to facebook socket server login");
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.facebooklogin), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Sends the email under email and the given id under id to the facebookupdate command.
	/// </summary>
	public void UpdateFacebookData(string email, string fb_id)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to facebook update data");
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("email", email);
			obj.PutUtfString("id", fb_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.facebookupdate), obj);
			smartFox.Send(request);
		}
	}
	
	public void FacebookStamina()
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to facebook stamina restore");
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.facebookstamina), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Sends the product sku. A later androidpurchasesuccess reply raises OnAndroidPurchaseSuccess
	/// and logs each listed purchase to analytics.
	/// </summary>
	public void CheckAndroidPurchase(string sku)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to check android purchase");
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("sku", sku);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.checkandroidpurchase), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Passes the area number through unchanged; the server decides what it selects.
	/// </summary>
	public void GetRatings(int area)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to get ratings, area " + area.ToString());
			ISFSObject obj = new SFSObject();
			obj.PutInt("area", area);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.getratings), obj);
			smartFox.Send(request);
		}
	}
	
	public void FriendsGetRatings(int area)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to get ratings, area " + area.ToString());
			ISFSObject obj = new SFSObject();
			obj.PutInt("area", area);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.friends_get_rating), obj);
			smartFox.Send(request);
		}
	}

	/// <summary>
	/// Squad rating replies arrive as separate commands, and each is turned into a List of Squad
	/// before its own delegate runs.
	/// </summary>
	public void SquadGetRatings(int area)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Try to get ratings, area " + area.ToString());
			ISFSObject obj = new SFSObject();
			obj.PutInt("area", area);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_get_rating), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// The cup_rating reply reads its list under the key rating, singular, unlike the ratings key
    /// used by the other rating replies.
    /// </summary>
    public void CupGetRatings()
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.get_cup_rating), obj);
            smartFox.Send(request);
        }
    }

	/// <summary>
	/// Sends a chat word id, bound to the current room. The gamechat reply reaches OnGameChat only
	/// after user_loaded is set.
	/// </summary>
	public void GameChat(int wordid)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Chat word request");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			obj.PutInt("wordid", wordid);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.gamechat), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends the bonus spawn id and the shooter name. The bonushit reply is passed whole to
	/// OnBonusHited.
	/// </summary>
	public void BonusCheckHit(int spawnid, string shooter)
	{
		if (_isLogged)
		{
			if (SniperArena.SOCKET_DEBUGMODE)
				Debug.Log("Check bonus hit request");
			ISFSObject obj = new SFSObject();
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			obj.PutInt("spawnid", spawnid);
			obj.PutUtfString("shooter", shooter);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.bonuscheckhit), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends the item group as an integer and the item id. The shop_buy_ok reply looks the item up
	/// in Shop.items by the same two numbers, so the item must exist in that table on the client.
	/// </summary>
	public void BuyShopItem(ShopItem item)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("group", (int)item.group);
			obj.PutInt("id", item.id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buy_shop_item), obj);
			smartFox.Send(request);
		}
	}

	/// <summary>
	/// Uses the same group and id payload as BuyShopItem, but bound to the current room and routed
	/// through gameFox under MULTI_SERVER.
	/// </summary>
	public void BuyBoosterInBattle(ShopItem item)
	{
		if (_isLogged)
		{
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ISFSObject obj = new SFSObject();
			obj.PutInt("group", (int)item.group);
			obj.PutInt("id", item.id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.buy_booster_in_battle), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// The player_profile reply fills PlayerProfile through Setup before OnPlayerProfileReceived
	/// runs, so the handler reads the new data there.
	/// </summary>
	public void GetPlayerProfile(int user_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("user_id", user_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.get_player_profile), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// The player_profile_achievements reply wraps the achievementprogress array in a new
    /// Achievements object for OnPlayerProfileAchievements.
    /// </summary>
    public void GetPlayerProfileAchievements(int user_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("user_id", user_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.get_player_profile_achievements), obj);
            smartFox.Send(request);
        }
    }

	public void GetAchievementReward(int id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("id", id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.get_achievement_reward), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// The squad_data_ok reply replaces SAUser.squad and squad_id. The squad_other_data_ok reply
	/// only passes a Squad to the same OnSquadDataOk delegate and leaves SAUser untouched.
	/// </summary>
	public void SquadGetData(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_get_data), obj);
			smartFox.Send(request);
		}
	}
	
	public void SquadCreate(string name, int status)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("name", name);
			obj.PutInt("status", status);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_create), obj);
			smartFox.Send(request);
		}
	}
	
	public void SquadJoinPublic(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_join_public), obj);
			smartFox.Send(request);
		}
	}
	
	public void SquadRequestJoin(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_request_join), obj);
			smartFox.Send(request);
            // Records the request locally as soon as it is sent, with the user id cast from
            // USER_DB_ID to int, before squad_request_join_ok arrives.
            SAUser.my_requests.Add(new SquadRequest((int)SAUser.USER_DB_ID, squad_id));
		}
	}
	
	public void SquadInvite(int squad_id, int user_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutInt("user_id", user_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_invite), obj);
			smartFox.Send(request);
		}
	}
	
    /// <summary>
    /// Local invites and join requests are cleared when the request is sent. squad_data_ok clears
    /// them again once the squad data arrives.
    /// </summary>
    public void SquadAcceptInvite(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_accept_invite), obj);
            smartFox.Send(request);
            SAUser.squad_invites.Clear();
            SAUser.my_requests.Clear();
        }
    }

	public void SquadRejectInvite(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_reject_invite), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// The status_delta argument is sent under the key status.
	/// </summary>
	public void SquadChangeMemberStatus(int squad_id, int user_id, int status_delta)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutInt("user_id", user_id);
			obj.PutInt("status", status_delta);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_change_member_status), obj);
			smartFox.Send(request);
		}
	}
	
	public void SquadDismissMember(int squad_id, int user_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutInt("user_id", user_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_dismiss_member), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Marks the profile for refresh at once. SAUser.squad is cleared only when squad_leave_ok
	/// arrives.
	/// </summary>
	public void SquadLeave(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_leave), obj);
			smartFox.Send(request);
            PlayerProfile.need_refresh = true;
		}
	}
	
    public void SquadChangeData(int squad_id, string name, string desc, int status, int emblem_id, int t_min_status = -1)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutUtfString("name", name);
			obj.PutUtfString("desc", desc);
			obj.PutInt("status", status);
			obj.PutInt("emblem_id", emblem_id);
            // t_min_status is optional. The default of -1 leaves the key out of the payload, while
            // 0 or more sends it, so a caller cannot send a negative value.
            if (t_min_status >= 0)
                obj.PutInt("t_min_status", t_min_status);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_change_data), obj);
			smartFox.Send(request);
            PlayerProfile.need_refresh = true;
		}
	}
	
	/// <summary>
	/// The search pattern goes under name. The squad_search_ok reply turns its ratings array into a
	/// List of Squad for OnSquadSearchOk.
	/// </summary>
	public void SquadSearch(string pattern, bool can_join)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("name", pattern);
			obj.PutBool("can_join", can_join);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_search), obj);
			smartFox.Send(request);
        }
	}
	
	public void SquadExpand(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_expand), obj);
			smartFox.Send(request);
		}
	}

	public void SquadAcceptRequest(int squad_id, int user_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutInt("user_id", user_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_accept_request), obj);
			smartFox.Send(request);
			// The local request for this user is removed at send time. SquadRejectRequest does not
			// remove it from the local list.
			SAUser.RemoveSquadRequest(user_id);
		}
	}
	
	public void SquadRejectRequest(int squad_id, int user_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			obj.PutInt("user_id", user_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_reject_request), obj);
			smartFox.Send(request);
		}
	}
	
	public void SquadGetRequests(int squad_id)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("squad_id", squad_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_get_requests), obj);
			smartFox.Send(request);
		}
	}
	
	
    /// <summary>
    /// The squad_diplomacy_ok, squad_alliance_ok and squad_alliance_error replies each rebuild
    /// SAUser.diplomacy from their payload before their delegate runs.
    /// </summary>
    public void SquadGetDiplomacy(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_get_diplomacy), obj);
            smartFox.Send(request);
        }
    }

    public void SquadAllianceAccept(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_alliance_accept), obj);
            smartFox.Send(request);
        }
    }

    public void SquadAllianceReject(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_alliance_reject), obj);
            smartFox.Send(request);
        }
    }

    public void SquadAllianceInvite(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_alliance_invite), obj);
            smartFox.Send(request);
        }
    }

    public void SquadAllianceBreak(int squad_id)
    {
        if (_isLogged)
        {
            ISFSObject obj = new SFSObject();
            obj.PutInt("squad_id", squad_id);
            ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.squad_alliance_break), obj);
            smartFox.Send(request);
        }
    }

	/// <summary>
	/// Stores the stage locally first, then always sends tutorial_stage over the main client. A
	/// second, room-bound tutorial_stage_game request with a fresh payload follows only when the
	/// main client is in a room.
	/// </summary>
	public void SwitchTutorialStage(int stage)
	{
        if (_isLogged)
        {
			SAUser.tutorial_stage = stage;
			ISFSObject obj = new SFSObject();
			obj.PutInt("stage", stage);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.tutorial_stage), obj);
			smartFox.Send(request);

			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			obj = new SFSObject();
			obj.PutInt("stage", stage);
			request = new ExtensionRequest(RequestToString(ExtensionRequests.tutorial_stage_game), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}	

	/// <summary>
	/// Starts a chain of steps: the reset_progress_ok reply sets IsResetProgress and sends a
	/// logout, and OnLogout then disconnects both clients and loads Setplatform.
	/// </summary>
	public void ResetProgress()
	{
		if (_isLogged)
        {
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.reset_progress), obj);
			smartFox.Send(request);
		}
	}

	/// <summary>
	/// The friend_add_ok and friend_remove_ok replies refresh SAUser's friends from the payload
	/// before their delegates run. friend_search_ok reports only a found bool.
	/// </summary>
	public void FriendAdd(int id)
	{
		if (_isLogged)
        {
			ISFSObject obj = new SFSObject();
			obj.PutInt("id", id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.friend_add), obj);
			smartFox.Send(request);
		}
	}	

	public void FriendRemove(int id)
	{
		if (_isLogged)
        {
			ISFSObject obj = new SFSObject();
			obj.PutInt("id", id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.friend_remove), obj);
			smartFox.Send(request);
		}
	}	

	public void FriendSearch(int id)
	{
		if (_isLogged)
        {
			ISFSObject obj = new SFSObject();
			obj.PutInt("id", id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.friend_search), obj);
			smartFox.Send(request);
		}
	}	

	/// <summary>
	/// permanent goes out as 1 or 0. Replies arrive as booster_on, booster_rejected or booster_off
	/// and update SAUser.boosters for the local player.
	/// </summary>
	public void UseBooster(int type, bool permanent)
	{
		if (_isLogged)
		{
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ISFSObject obj = new SFSObject();
			obj.PutInt("type", type);
			obj.PutInt("permanent", permanent ? 1 : 0);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.use_booster), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	public void OffBooster(int type)
	{
		if (_isLogged)
		{
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ISFSObject obj = new SFSObject();
			obj.PutInt("type", type);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.off_booster), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}
	
	/// <summary>
	/// Sends the integer t under time, bound to the current room.
	/// </summary>
	public void SendIRWorkTime(int t)
	{
		if (_isLogged)
		{
			Room currentRoom = smartFox.LastJoinedRoom;
			if (currentRoom == null)
				return;
			ISFSObject obj = new SFSObject();
			obj.PutInt("time", t);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.ir_work_time), obj, currentRoom);
			(SniperArena.MULTI_SERVER ? gameFox : smartFox).Send(request);
		}
	}


	/// <summary>
	/// Sends the recipient id and name and the two amounts. Recipients get gift_reward_dollars or
	/// gift_reward_crystals, and gift_size_update refreshes SAUser's gift limits.
	/// </summary>
	public void TransferGift(int to_id, string to_name, int dollars, int crystals)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("to_id", to_id);
			obj.PutInt("dollars", dollars);
			obj.PutInt("crystals", crystals);
			obj.PutUtfString("to_name", to_name);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.transfer_gift), obj);
			smartFox.Send(request);
		}
 	}
	
	public void CheckRewards()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.check_rewards), obj);
			smartFox.Send(request);
		}
	}

	public void CheckAdBonus()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.check_ad_bonus), obj);
			smartFox.Send(request);
		}
	}	

	public void ChatEnter(int room)
	{
		if (_isLogged)
		{
			// SwitchRoom runs first and the room is read back from ChatRoom, so the value sent is
			// whatever ChatRoom stored. Unlike ChatLeave, there is no check on the current room.
			ChatRoom.SwitchRoom(room);
			ISFSObject obj = new SFSObject();
			obj.PutInt("room_type", ChatRoom.GetCurrentRoom());
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.chat_enter), obj);
			smartFox.Send(request);
		}
 	}	

	public void ChatLeave()
	{
		// Runs only while ChatRoom holds a room of 0 or more. After sending, it sets the room to
		// -1, so a second call does nothing.
		if (_isLogged && ChatRoom.GetCurrentRoom() >= 0)
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("room_type", ChatRoom.GetCurrentRoom());
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.chat_leave), obj);
			smartFox.Send(request);
			ChatRoom.SwitchRoom(-1);
		}
	}
	
	public void ChatSendMsg(string text)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("message", text);
			// The room is read at send time, so after ChatLeave it is -1.
			obj.PutInt("room_type", ChatRoom.GetCurrentRoom());
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.chat_send_msg), obj);
			smartFox.Send(request);
		}
	}	
	
	/// <summary>
	/// The war_bids_update, war_bid_ok, war_bid_error and war_bid_outbid replies all pass their
	/// payload to War.UpdateBids before their delegates run.
	/// </summary>
	public void WarGetBids()
	{
		if (_isLogged) 
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.war_get_bids), obj);
			smartFox.Send(request);
		}
	}
	
	public void WarBidUp(int territory_id, int value)
	{
		if (_isLogged) 
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("value", value);
			obj.PutInt("territory_id", territory_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.war_bid_up), obj);
			smartFox.Send(request);
		}
	}	
	
	public void WarGetNodes(int territory_id, int instance_id)
	{
		if (_isLogged) 
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("territory_id", territory_id);
			obj.PutInt("instance_id", instance_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.war_get_nodes), obj);
			smartFox.Send(request);
		}
	}	
	
	/// <summary>
	/// instance_id defaults to 0 and is always sent, unlike WarGetNodes, where the caller must
	/// supply it.
	/// </summary>
	public void WarAttackNode(int territory_id, int node_id, int instance_id = 0)
	{
		if (_isLogged) 
		{
			ISFSObject obj = new SFSObject();
			obj.PutInt("node_id", node_id);
			obj.PutInt("territory_id", territory_id);
			obj.PutInt("instance_id", instance_id);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.war_attack_node), obj);
			smartFox.Send(request);
		}
	}	

	public void GetVideoReward()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.get_video_reward), obj);
			smartFox.Send(request);
		}
	}	

	public void RatedApp()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.rated_app), obj);
			smartFox.Send(request);
		}
	}
	

	/// <summary>
	/// The tournament_info_ok reply stores its data through Tournament.UpdateInfo and then raises
	/// OnTournamentInfoOk.
	/// </summary>
	public void TournamentGetInfo()
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.tournament_get_info), obj);
			smartFox.Send(request);
		}
	}
	
	public void TournamentRegister(int time)
	{
		if (_isLogged)
		{
			ISFSObject obj = new SFSObject();
			// The time argument is sent under the key prime_time.
			obj.PutInt("prime_time", time);
			ExtensionRequest request = new ExtensionRequest(RequestToString(ExtensionRequests.tournament_register), obj);
			smartFox.Send(request);
		}
	}
	
	/// <summary>
	/// Does nothing when Init has not run or the main client is not connected. gameFox is left
	/// alone; DisconnectGame handles it.
	/// </summary>
	public void Disconnect()
	{
		if (smartFox != null && smartFox.IsConnected)
		{
			smartFox.Disconnect();
		}
	}
	
	public void DisconnectGame()
	{
		if (gameFox != null && gameFox.IsConnected)
			gameFox.Disconnect();
	}
	
	public void OnDMessage(BaseEvent evt)
	{
	}
	
	/// <summary>
	/// Handles every extension reply from both clients. Both the session flags and most delegates
	/// are shared, so a reply from either server updates the same state.
	/// </summary>
	public void OnExtensionResponse(BaseEvent evt)
	{
		ExtensionResponses cmd;
		try
		{
			// Enum.Parse with a name that is not a member throws, so unknown commands are logged
			// and dropped here. Numeric strings would parse too, into whatever value they name.
			cmd = (ExtensionResponses)Enum.Parse(typeof(ExtensionResponses), (string)evt.Params["cmd"]);
		}
		catch
		{
			Debug.LogWarning((string)evt.Params["cmd"] + " not found");
			return;
		}
		// The params are cast to the concrete SFSObject class, and each case reads its keys from
		// this one object.
		ISFSObject response = (SFSObject)evt.Params["params"];
        switch (cmd)
        {
			// Cases wrapped in SAUser.user_loaded drop battle replies until the user_team reply
			// has set that flag. Spawns, hits, kills and timers that arrive earlier are lost, not
			// queued.
			case ExtensionResponses.bonusspawn:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Bonus spawn");
					if (OnBonusSpawned != null) OnBonusSpawned(response);
				}
				break;
				
			case ExtensionResponses.bonushit:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Check bonus hit response");
					if (OnBonusHited != null) OnBonusHited(response);
				}
				break;
				
			case ExtensionResponses.gamechat:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("GameChat response");
					
					if (OnGameChat != null) OnGameChat(response);
				}
				break;
				
			// Reward replies cast the integer moneytype to MoneyTypes and pass an int value to an
			// OnLevelUpDgt. squad_reward, tournament_reward and territories_reward follow the same
			// shape without logging.
			case ExtensionResponses.ratingreward:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Ratingreward response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetInt("value"));
                if (OnRatingReward != null) OnRatingReward((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
				break;
				
			case ExtensionResponses.squad_reward:
                if (OnSquadReward != null) OnSquadReward((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
                break;

            case ExtensionResponses.tournament_reward:
                if (OnTournamentReward != null) OnTournamentReward((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
                break;
			
            case ExtensionResponses.territories_reward:
                if (OnTerritoriesReward != null) OnTerritoriesReward((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
                break;
				
			case ExtensionResponses.change_league:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("change league");
                if (OnChangeLeague != null) OnChangeLeague(response.GetInt("league"));
				break;
				
			case ExtensionResponses.squad_change_league:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("change league");
                if (OnSquadChangeLeague != null) OnSquadChangeLeague(response.GetInt("league"));
				break;
				
			case ExtensionResponses.specialreward:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Specialreward response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetInt("value"));
                // The callback is skipped when moneytype equals 4; the debug log still prints
                // those replies.
                if (OnSpecialReward != null && response.GetInt("moneytype") != 4) OnSpecialReward((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
				break;

			case ExtensionResponses.specialreward1:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Specialreward response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetLong("value"));
                // specialreward1 reads value as a long. The int value of specialreward is widened
                // to long for the same OnSpecialReward delegate.
                if (OnSpecialReward != null) OnSpecialReward((MoneyTypes)response.GetInt("moneytype"), response.GetLong("value"));
				break;

			case ExtensionResponses.war_bid_returned:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("war_bid_returned response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetInt("value"));
                if (OnWarBidReturned != null) OnWarBidReturned((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
				break;

		 	case ExtensionResponses.commander_promotion:
                if (OnCommanderPromotion != null) OnCommanderPromotion();
				break;

			// Each player rating reply passes its ratings array unchanged to its own delegate.
			// Building rows from it is left to the handler.
			case ExtensionResponses.alltimeratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("All time ratings response");
                if(OnGetAllTimeRatings != null) OnGetAllTimeRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.weekratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Week ratings response");
                if(OnGetWeekRatings != null) OnGetWeekRatings(response.GetSFSArray("ratings"));
				break;
			
			case ExtensionResponses.friendsalltimeratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("All time ratings response");
                if(OnGetFriendsAllTimeRatings != null) OnGetFriendsAllTimeRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.friendsweekratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Week ratings response");
                if(OnGetFriendsWeekRatings != null) OnGetFriendsWeekRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.prevweekratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Prev week ratings response");
                if(OnGetPrevWeekRatings != null) OnGetPrevWeekRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.leagueratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("league ratings response");
                if(OnGetLeagueRatings != null) OnGetLeagueRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.championratings:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("league ratings response");
                if (OnGetChampionRatings != null) OnGetChampionRatings(response.GetSFSArray("ratings"));
				break;

			case ExtensionResponses.region_rating:
                if (OnGetRegionRatings != null) OnGetRegionRatings(response.GetSFSArray("ratings"));
				break;
				
			case ExtensionResponses.joinedtogame:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Joined to game status: " + ((bool) response.GetBool("success") ? "success" : "fail"));
                // The success bool from the reply goes to OnJoinedToGame, and this case is not
                // gated on user_loaded.
                if (OnJoinedToGame != null) OnJoinedToGame((bool) response.GetBool("success"));
				break;
				
			case ExtensionResponses.onmapplayers:
				// This log uses its own ONMAPPLAYERS_DEBUGMODE switch rather than
				// SOCKET_DEBUGMODE.
				if (SniperArena.ONMAPPLAYERS_DEBUGMODE)
					Debug.Log("On map players response, size: " + response.GetSFSArray("players").Size());
				if (OnMapPlayers != null) OnMapPlayers(response.GetSFSArray("players"));
				break;
				
			case ExtensionResponses.ammolevel:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Ammo level response. Setup");
				// Writes the three levels straight into AmmoLevel's static fields; no delegate is
				// raised.
				AmmoLevel.AMMOLEVEL = response.GetInt("AMMOLEVEL");
				AmmoLevel.WEAPONLEVEL = response.GetInt("WEAPONLEVEL");
				AmmoLevel.HELMETLEVEL = response.GetInt("HELMETLEVEL");
				break;
				
			case ExtensionResponses.androidpurchasesuccess:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Android purchase success");
                // The delegate runs before the purchases are logged. Each entry in the purchases
                // array becomes one analytics item with a quantity of 1 and its own price and
                // currency.
                if (OnAndroidPurchaseSuccess != null) OnAndroidPurchaseSuccess();
                foreach (ISFSObject pur in response.GetSFSArray("purchases"))
                {
                    GA.LogItem(
                        new ItemHitBuilder()
                            .SetSKU(pur.GetUtfString("product_id"))
                            .SetName(pur.GetUtfString("name"))
                            .SetTransactionID(pur.GetUtfString("transaction_id"))
                            .SetCategory(pur.GetUtfString("category"))
                            .SetQuantity(1)
                            .SetPrice(pur.GetDouble("price"))
                            .SetCurrencyCode(pur.GetUtfString("currency"))
                    );

                }
				break;

			case ExtensionResponses.kill:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Remove statistic player");
					// Kill, removestatisticplayer and addstatisticplayer each pass the whole
					// payload to their delegate, and only once user_loaded is set.
					if (OnKill != null) OnKill(response);
				}
				break;
				
			case ExtensionResponses.removestatisticplayer:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Remove statistic player");
					if (OnRemoveStatisticPlayer != null) OnRemoveStatisticPlayer(response);
				}
				break;
				
			case ExtensionResponses.addstatisticplayer:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Add statistic player");
					if (OnAddStatisticPlayer != null) OnAddStatisticPlayer(response);
				}
				break;
				
			case ExtensionResponses.weaponcamobuyed:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon camo buyed " + response.GetInt("camotype").ToString("g"));
				break;
				
			case ExtensionResponses.weaponcamoremoved:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon camo removed ");
				// Clears camo on the active weapon only if it has one, and recalculates attributes
				// after the change. The reply itself says nothing about which weapon.
				Weapon weapon = Weapons.GetActiveWeapon();
                if (weapon.camo_type != 0)
				{
					weapon.camo_type = 0;
					weapon.camo_leftuses = 0;
					Weapons.RecaculateAttributes(weapon);
					Debug.Log("Camo removed");
				}
				break;
				
            case ExtensionResponses.tuningbuyed:
                Debug.Log("Tuning buyed: tuning_group: " + response.GetInt("tuning_group") + " item_type: " + response.GetInt("item_type") + " tuning_type: " + response.GetInt("tuning_type"));
                if (OnTuningBuyed != null)
                    OnTuningBuyed(response.GetInt("tuning_group"), response.GetInt("item_type"), response.GetInt("tuning_type"));
                break;

			case ExtensionResponses.tuningremoved:
				// The reply names only the tuning group, and the change always applies to the
				// active weapon or helmet. Groups outside these four cases fall through without
				// any change.
				Tunings.TuningGroups group = (Tunings.TuningGroups)response.GetInt("tuning_group");
                switch (group)
				{
					case Tunings.TuningGroups.WeaponCamo:
						Weapon w1 = Weapons.GetActiveWeapon();
		                if (w1.camo_type != 0)
						{
							w1.camo_type = 0;
							w1.camo_leftuses = 0;
							Weapons.RecaculateAttributes(w1);
							Debug.Log("Camo removed");
						}
						break;
                    case Tunings.TuningGroups.WeaponHandling:
                        Weapon w2 = Weapons.GetActiveWeapon();
                        if (w2.handling_type != 0)
                        {
                            w2.handling_type = 0;
                            w2.handling_leftuses = 0;
                            Weapons.RecaculateAttributes(w2);
                            Debug.Log("Handling removed");
                        }
                        break;
                    case Tunings.TuningGroups.HelmetCamo:
                        Helmet h1 = Helmets.GetActiveHelmet();
                        if (h1.camo_type != 0)
                        {
                            h1.camo_type = 0;
                            h1.camo_leftuses = 0;
                            Helmets.RecaculateAttributes(h1);
                            Debug.Log("Camo removed");
                        }
                        break;
                    case Tunings.TuningGroups.HelmetAero:
                        Helmet h2 = Helmets.GetActiveHelmet();
                        if (h2.aero_type != 0)
                        {
                            h2.aero_type = 0;
                            h2.aero_leftuses = 0;
                            Helmets.RecaculateAttributes(h2);
                            Debug.Log("Aero removed");
                        }
                        break;
				}
				break;
				
			case ExtensionResponses.facebookreward:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Facebook reward");
				if (OnFacebookReward != null) OnFacebookReward();
				break;
				
			case ExtensionResponses.rankpointsuped:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Rankpoints up response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetInt("value"));
                if (OnRankpointsUp != null) OnRankpointsUp((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
				break;
				
			case ExtensionResponses.leveluped:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Level up response. Money: " + ((MoneyTypes)response.GetInt("moneytype")).ToString("g") + ", value: " + response.GetInt("value"));
                if (OnLevelUp != null) OnLevelUp((MoneyTypes)response.GetInt("moneytype"), response.GetInt("value"));
				break;

            case ExtensionResponses.popup_new_item:
                // Goes straight to MenuBattleResults with the payload; no delegate field exists
                // for this reply.
                MenuBattleResults.OnNewItemOpened(response);
                break;
				
			case ExtensionResponses.gamebattleresults:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Battle results response");
				if (OnBattleResults != null) OnBattleResults(response);
				break;
				
			case ExtensionResponses.onreloaderror:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Reload error");
				if (OnReloadError != null) OnReloadError();
				break;
				
			case ExtensionResponses.restartgame:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Restart game event");
				if (OnRestartGame != null) OnRestartGame();
				break;
				
			case ExtensionResponses.gameplayend:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Game over, start voting");
				if (OnGameplayEnd != null) OnGameplayEnd();
				break;
			
			case ExtensionResponses.voteTimerTick:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Vote timer tick " + response.GetInt("timer"));
				// timer is passed to OnVoteTimerTick as it arrives; this case is not gated on
				// user_loaded.
				if (OnVoteTimerTick != null) OnVoteTimerTick(response.GetInt("timer"));
				break;

			case ExtensionResponses.votedforreplay:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Replay vote player: " + response.GetUtfString("player"));
				if (OnVotedReplay != null) OnVotedReplay(response.GetUtfString("player"));
				break;

			// The kill bonus cases, first blood through revenge, each pass shooter, target and the
			// rp value. Combokill also passes the combo count before rp.
			case ExtensionResponses.firstblood:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("First blood! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnFirstBlood != null) OnFirstBlood(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;

			case ExtensionResponses.headshoot:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Headshot! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnHeadshoot != null) OnHeadshoot(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;
				
				
			case ExtensionResponses.onehitkill:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("One hit kill! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnOneHitKill != null) OnOneHitKill(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;

			case ExtensionResponses.combokill:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Combokill! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target") + ", combo: " + response.GetInt("combo"));

					if (OnComboKill != null) OnComboKill(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("combo"), response.GetInt("rp"));
				}
				break;
				
			case ExtensionResponses.fastkiller:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Fast killer! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnFastKill != null) OnFastKill(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;
				
				
			case ExtensionResponses.killassist:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Kill assist! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnAssistKill != null) OnAssistKill(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;

			case ExtensionResponses.revengekill:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Revenge! shooter: " + response.GetUtfString("shooter") + ", target: " + response.GetUtfString("target"));

					if (OnRevengeKill != null) OnRevengeKill(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetInt("rp"));
				}
				break;
				
				
				
				
			case ExtensionResponses.successleavedgame:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Success leave game");
				if (OnSuccessLeavedGame != null) OnSuccessLeavedGame();
				break;
				
			case ExtensionResponses.statisticupdate:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Geted battle statistic");
					// Passes the playersstatistic array to OnUpdateStatistic, but only after
					// user_loaded.
					if (OnUpdateStatistic != null) OnUpdateStatistic(response.GetSFSArray("playersstatistic"));
				}
				break;
				
			case ExtensionResponses.onplayerexit:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Player name: " + response.GetUtfString("playername") + " exit game");
					// The leaving player's name from the payload goes to OnEnemyExitRoom, which is
					// separate from the room-level OnPlayerExitRoom.
					if (OnEnemyExitRoom != null) OnEnemyExitRoom(response.GetUtfString("playername"));
				}
				break;
				
			case ExtensionResponses.stamina:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Stamina data, value: " + response.GetFloat("value") + ", lastusingtime: " + response.GetInt("lastusingtime") + ", facebooktime: " + response.GetInt("facebooktime"));
				// value is a float, and lastusingtime and facebooktime are ints, passed in that
				// order to OnStaminaUpdate.
				if (OnStaminaUpdate != null) OnStaminaUpdate(response.GetFloat("value"), response.GetInt("lastusingtime"), response.GetInt("facebooktime"));
				break;
				
			case ExtensionResponses.helmetpartinstalled:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " installed part " + response.GetInt("helmetparttype") + " stage " + response.GetInt("helmetpartstage"));
				if (OnHelmetPartInstalled != null) OnHelmetPartInstalled(response.GetInt("helmettype"), response.GetInt("helmetparttype"), response.GetInt("helmetpartstage"));
				break;
				
			case ExtensionResponses.helmetpartbuyed:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " buyed part " + response.GetInt("helmetparttype") + " stage " + response.GetInt("helmetpartstage"));
				// Purchase and delivery replies for parts raise the plain delegate and then its
				// Post variant with the same three values.
				if (OnHelmetPartBuyed != null) OnHelmetPartBuyed(response.GetInt("helmettype"), response.GetInt("helmetparttype"), response.GetInt("helmetpartstage"));
				if (OnPostHelmetPartBuyed != null) OnPostHelmetPartBuyed(response.GetInt("helmettype"), response.GetInt("helmetparttype"), response.GetInt("helmetpartstage"));
				break;
				
			case ExtensionResponses.helmetpartdelivered:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " delivered part " + response.GetInt("helmetparttype") + " stage " + response.GetInt("helmetpartstage"));
				if (OnHelmetPartDelivered != null) OnHelmetPartDelivered(response.GetInt("helmettype"), response.GetInt("helmetparttype"), response.GetInt("helmetpartstage"));
				if (OnPostHelmetPartDelivered != null) OnPostHelmetPartDelivered(response.GetInt("helmettype"), response.GetInt("helmetparttype"), response.GetInt("helmetpartstage"));
				break;
				
			case ExtensionResponses.weaponpartinstalled:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " installed part " + response.GetInt("weaponparttype") + " stage " + response.GetInt("weaponpartstage"));
				if (OnWeaponPartInstalled != null) OnWeaponPartInstalled(response.GetInt("weapontype"), response.GetInt("weaponparttype"), response.GetInt("weaponpartstage"));
				break;
				
			case ExtensionResponses.weaponpartbuyed:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " buyed part " + response.GetInt("weaponparttype") + " stage " + response.GetInt("weaponpartstage"));
				if (OnWeaponPartBuyed != null) OnWeaponPartBuyed(response.GetInt("weapontype"), response.GetInt("weaponparttype"), response.GetInt("weaponpartstage"));
				if (OnPostWeaponPartBuyed != null) OnPostWeaponPartBuyed(response.GetInt("weapontype"), response.GetInt("weaponparttype"), response.GetInt("weaponpartstage"));
				break;
				
			case ExtensionResponses.weaponpartdelivered:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " delivered part " + response.GetInt("weaponparttype") + " stage " + response.GetInt("weaponpartstage"));
				if (OnWeaponPartDelivered != null) OnWeaponPartDelivered(response.GetInt("weapontype"), response.GetInt("weaponparttype"), response.GetInt("weaponpartstage"));
				if (OnPostWeaponPartDelivered != null) OnPostWeaponPartDelivered(response.GetInt("weapontype"), response.GetInt("weaponparttype"), response.GetInt("weaponpartstage"));
				break;
				
			case ExtensionResponses.helmetinstalled:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " installed");
				if (OnHelmetInstalled != null) OnHelmetInstalled(response.GetInt("helmettype"));
				break;
				
			case ExtensionResponses.helmetbuyed:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " buyed");
				if (OnHelmetBuyed != null) OnHelmetBuyed(response.GetInt("helmettype"));
				break;
				
			case ExtensionResponses.helmetdelivered:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("helmet " + response.GetInt("helmettype") + " delivered");
				// For helmets, aero_type and aero_leftuses fill the fourth and fifth arguments of
				// On5IntDgt, whose names speak of handling.
				if (OnHelmetDelivered != null) OnHelmetDelivered(response.GetInt("helmettype"), response.GetInt("camo_type"), response.GetInt("camo_leftuses"), response.GetInt("aero_type"), response.GetInt("aero_leftuses"));
				break;
				
			case ExtensionResponses.weaponinstalled:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " installed");
				if (OnWeaponInstalled != null) OnWeaponInstalled(response.GetInt("weapontype"));
				break;
				
			case ExtensionResponses.weaponbuyed:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " buyed");
				if (OnWeaponBuyed != null) OnWeaponBuyed(response.GetInt("weapontype"));
				break;
				
			case ExtensionResponses.weapondelivered:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Weapon " + response.GetInt("weapontype") + " delivered");
				// Weapon delivery passes camo and handling values in the order the delegate
				// declares them.
				if (OnWeaponDelivered != null) OnWeaponDelivered(response.GetInt("weapontype"), response.GetInt("camo_type"), response.GetInt("camo_leftuses"),response.GetInt("handling_type"), response.GetInt("handling_leftuses"));
				break;
				
			case ExtensionResponses.crystalsupdate:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Crystals update event");
                if (OnCrystalsUpdate != null) OnCrystalsUpdate(response.GetInt("crystals"));
				break;
				
			case ExtensionResponses.dollarsupdate:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Dollars update event");
                if (OnDollarsUpdate != null) OnDollarsUpdate(response.GetInt("dollars"));
				break;

			 case ExtensionResponses.money_exp_update:
                // Dollars and crystals go through the usual delegates, while experience and
                // rankpoints are written directly into Experience and Rankpoints.
                if (OnDollarsUpdate != null) OnDollarsUpdate(response.GetInt("dollars"));
                if (OnCrystalsUpdate != null) OnCrystalsUpdate(response.GetInt("crystals"));
                Experience.Value = response.GetInt("experience");
				Rankpoints.Value = response.GetInt("rankpoints");
				break;
				
			case ExtensionResponses.criticalerror:
                Debug.LogWarning("Server send critical error. " + response.GetUtfString("error"));
                // Any critical error reply leads to a full reload through ForceReloadApp; the
                // error text is only logged.
                ForceReloadApp();
				break;

            case ExtensionResponses.gameend:
                if (SniperArena.SOCKET_DEBUGMODE)
                    Debug.Log("Game exit event");
                if (OnGameEnd != null) OnGameEnd();
                break;

			case ExtensionResponses.respawn:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Respawn player: " + response.GetUtfString("playername") + ", spawnid " + response.GetInt("spawnid") + ", team: " + response.GetSFSObject("adddata").GetInt("team"));
					// adddata is a nested object that carries at least the team, which the debug
					// log reads. It is passed whole to OnRespawn.
					if (OnRespawn != null) OnRespawn(response.GetUtfString("playername"), response.GetInt("spawnid"), response.GetSFSObject("adddata"));
				}
				break;

			case ExtensionResponses.takeDamage:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Shooter " + response.GetUtfString("shooter") + " generate damage to: " + response.GetUtfString("target") + ", health: " + response.GetDouble("health"));
					// health and s_h are read as doubles and passed with the shooter and target
					// names.
					if (OnTakeDamage != null) OnTakeDamage(response.GetUtfString("shooter"), response.GetUtfString("target"), response.GetDouble("health"), response.GetDouble("s_h"));
				}
				break;
				
			case ExtensionResponses.enemyFire:
				if (SAUser.user_loaded)
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Shooter " + response.GetUtfString("playershooter") + " shoot at target: " + response.GetUtfString("playertarget") + ", with speed of bullet " + response.GetDouble("bulletspeed"));
					// The whole payload is passed on; the debug log reads playershooter,
					// playertarget and bulletspeed from it.
					if (OnEnemyFire != null) OnEnemyFire(response);
				}
				break;

			case ExtensionResponses.enemyLookAtTarget:
				if (SAUser.user_loaded)
				{
					if (SniperArena.LOOKAT_DEBUGMODE)
						Debug.Log("Enemy " + response.GetUtfString("playersource") + " look at: " + response.GetUtfString("playertarget"));
					// Uses its own LOOKAT_DEBUGMODE switch for logging.
					if (OnEnemyLookAtTarget != null) OnEnemyLookAtTarget(response.GetUtfString("playersource"), response.GetUtfString("playertarget"));
				}
				break;

			case ExtensionResponses.gameTimerTick:
				if (SAUser.user_loaded)
				{
					// Uses its own GAMETIMER_DEBUGMODE switch for logging.
					if (SniperArena.GAMETIMER_DEBUGMODE)
						Debug.Log("Game timer tick response, time " + response.GetInt("timer"));
					if (OnGameTimerTick != null) OnGameTimerTick(response.GetInt("timer"));
				}
				break;

			case ExtensionResponses.pong:
				if (OnPong != null) OnPong(response.GetLong("clientTime"), response.GetLong("serverTime"));
				break;

			case ExtensionResponses.gameCreated:
				// Without a joined room on the main client this returns to the Menu scene.
				// Otherwise OnGameFinded(true) runs only when that room is a game room. The main
				// client's room is checked even under MULTI_SERVER.
				if (smartFox.LastJoinedRoom == null)
				{
					Application.LoadLevel("Menu");
				}
				else
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Created game: " + smartFox.LastJoinedRoom.Name);
					if (smartFox.LastJoinedRoom.IsGame && OnGameFinded != null) OnGameFinded(true);
				}
				break;

			case ExtensionResponses.userLoadGameResponse:
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.Log("Game Load Response");
				if (OnGameLoaded != null) OnGameLoaded(response.GetUtfString("playername"), response.GetInt("spawnid"), response.GetSFSObject("adddata"));
				break;
            // A mismatch between the reply's player name and DEVICE_ID is only traced; the team
            // and the user_loaded flag are set either way. This reply is what opens the
            // user_loaded gate for battle events.
            case ExtensionResponses.user_team:
                if (response.GetUtfString("playername") != SAUser.DEVICE_ID)
				{
             		LogCallback.Instance.Trace("Player name is not equal device id", response.GetUtfString("playername") + "/" + SAUser.DEVICE_ID);
				}
				SAUser.my_team = response.GetInt("team");
				SAUser.user_loaded = true;

				break;

			case ExtensionResponses.findGameResponse:
				if (response.GetBool("success"))
				{
					if (OnGameFinded != null) OnGameFinded(true);
				}
				else
				{
					if (SniperArena.SOCKET_DEBUGMODE)
						Debug.Log("Room not found. Try to create game and instant join");
					if (OnGameFinded != null) OnGameFinded(false);
				}
				break;
				
			case ExtensionResponses.dailyquestprogress:
				Debug.Log("Quest id: " + response.GetInt("id") + " progress: " + response.GetInt("progress"));
				// The quest is looked up by id and its stored progress is overwritten. The
				// delegate then gets progress, amount and name through parameters named type,
				// parttype and name.
				DailyQuest dquest = ServerData.GetDailyQuestByID(response.GetInt("id"));
				dquest.progress = response.GetInt("progress");
				if (OnQuestProgress != null)
					OnQuestProgress(dquest.progress, dquest.amount, dquest.name);
				break;
			case ExtensionResponses.achievementreward:
				Achievements.OnAchievementReward(response);
				if (OnAchievementReward != null)
					OnAchievementReward(response.GetInt("id"));
				
				// Any exception from refreshing the achievements menu is caught and ignored. The
				// reward has already been applied above, so it counts as handled either way.
				try {
					MenuAchivements.Instance.Reset();
					MenuAchivements.Instance.OnGetAchivements();
				} catch (System.Exception) {
					
				}
				break;
			case ExtensionResponses.shop_buy_ok:
				// The item is found by the group and id in the reply and applied to SAUser before
				// the delegate receives it.
				ShopItem shopitem = Shop.items[response.GetInt("group")][response.GetInt("id")];
				SAUser.OnBuyItem(shopitem);
				if (OnShopBuyOk != null) OnShopBuyOk(shopitem);
				break;
            case ExtensionResponses.player_profile:
				PlayerProfile.Setup(response);
                if (OnPlayerProfileReceived != null) OnPlayerProfileReceived();
				break;
            case ExtensionResponses.player_profile_achievements:
                if (OnPlayerProfileAchievements != null) OnPlayerProfileAchievements.Invoke(new Achievements(response.GetSFSArray("achievementprogress")));
                break;
            case ExtensionResponses.squad_data_ok:
				// The user's own squad replaces SAUser.squad. Pending invites and requests are
				// cleared, and the profile is marked for refresh after the delegate runs.
				SAUser.squad = new Squad(response);
				SAUser.squad_id = SAUser.squad.id;
				SAUser.squad_invites.Clear();
				SAUser.my_requests.Clear();
				if (OnSquadDataOk != null) OnSquadDataOk(SAUser.squad);
                PlayerProfile.need_refresh = true;
				break;
            case ExtensionResponses.squad_other_data_ok:
                // Another squad's data reaches the same OnSquadDataOk delegate without touching
                // SAUser, so handlers cannot tell the two replies apart by delegate.
                if (OnSquadDataOk != null) OnSquadDataOk(new Squad(response));
                break;
			case ExtensionResponses.squad_error:
				if (OnSquadError != null) OnSquadError();
				break;
            case ExtensionResponses.squad_create_ok:
                if (OnSquadCreateOk != null) OnSquadCreateOk();
                break;
			case ExtensionResponses.squad_leave_ok:
				// The local squad is cleared before OnSquadLeaveOk runs, so the handler already
				// sees no squad.
				SAUser.squad = null;
				SAUser.squad_id = 0;
				if (OnSquadLeaveOk != null) OnSquadLeaveOk();
				break;
			case ExtensionResponses.squad_invite_ok:
				if (OnSquadInviteOk != null) OnSquadInviteOk();
				break;
			case ExtensionResponses.squad_request_join_ok:
				if (OnSquadRequestJoinOk != null) OnSquadRequestJoinOk();
				break;
			case ExtensionResponses.squad_search_ok:
				List<Squad> sq = new List<Squad>();
				// Each entry of the ratings array becomes one Squad, in the order the server sent
				// them.
				foreach (ISFSObject rating in response.GetSFSArray("ratings"))
					sq.Add(new Squad(rating));
				if (OnSquadSearchOk != null) OnSquadSearchOk(sq);
				break;
			case ExtensionResponses.squad_requests_ok:
				// The lists are replaced from the reply arrays before the delegates run.
				SAUser.UpdateRequests(response.GetSFSArray("requests"));
				if (OnSquadRequestsOk != null) OnSquadRequestsOk();
				break;
			case ExtensionResponses.squad_invites_ok:
				SAUser.UpdateInvites(response.GetSFSArray("squad_invites"));
				if (OnSquadInvitesOk != null) OnSquadInvitesOk();
				break;
            case ExtensionResponses.squad_duplicate_name:
                if (OnSquadDuplicateName != null) OnSquadDuplicateName();
                break;
            case ExtensionResponses.squad_kicked:
                // Unlike squad_leave_ok, the delegate runs before the squad is cleared, so the
                // handler still sees the old SAUser.squad.
                if (OnSquadKicked != null) OnSquadKicked();
				SAUser.squad_id = 0;
				SAUser.squad = null;
                break;
			// Every squad rating reply builds a new List of Squad from its ratings array and hands
			// it to its own delegate.
			case ExtensionResponses.squad_week_ratings:
				List<Squad> rw = new List<Squad>();
				foreach (ISFSObject rating in response.GetSFSArray("ratings"))
					rw.Add(new Squad(rating));
                if (OnSquadRatingsWeek != null) OnSquadRatingsWeek(rw);
				break;
			case ExtensionResponses.squad_champion_ratings:
				List<Squad> rchamp = new List<Squad>();
				foreach (ISFSObject rating in response.GetSFSArray("ratings"))
					rchamp.Add(new Squad(rating));
                if (OnSquadRatingsChampion != null) OnSquadRatingsChampion(rchamp);
				break;
            case ExtensionResponses.squad_tournament_ratings:
                List<Squad> rtourn = new List<Squad>();
                foreach (ISFSObject rating in response.GetSFSArray("ratings"))
                    rtourn.Add(new Squad(rating));
                if (OnSquadRatingsTournament != null) OnSquadRatingsTournament(rtourn);
                break;
			case ExtensionResponses.squad_prev_week_ratings:
				List<Squad> rpw = new List<Squad>();
				foreach (ISFSObject rating in response.GetSFSArray("ratings"))
					rpw.Add(new Squad(rating));
                if (OnSquadRatingsPrevWeek != null) OnSquadRatingsPrevWeek(rpw);
				break;
			case ExtensionResponses.squad_all_time_ratings:
				List<Squad> rat = new List<Squad>();
				foreach (ISFSObject rating in response.GetSFSArray("ratings"))
					rat.Add(new Squad(rating));
                if (OnSquadRatingsAllTime != null) OnSquadRatingsAllTime(rat);
				break;
			case ExtensionResponses.squad_diplomacy_ok:
				SAUser.diplomacy = new SquadDiplomacy(response);
				if (OnSquadDiplomacyOk != null) OnSquadDiplomacyOk();
				break;
            case ExtensionResponses.squad_alliance_ok:
                SAUser.diplomacy = new SquadDiplomacy(response);
                if (OnSquadAllianceOk != null) OnSquadAllianceOk();
                Debug.Log("squad_alliance_ok");
                break;
            case ExtensionResponses.squad_alliance_error:
                SAUser.diplomacy = new SquadDiplomacy(response);
                if (OnSquadAllianceError != null) OnSquadAllianceError();
                Debug.Log("squad_alliance_error");
                break;
            case ExtensionResponses.tutorial_stage_ok:
                if (OnTutorialStageOk != null) OnTutorialStageOk();
                break;
			case ExtensionResponses.progress_achievement:
				AchievementStages achievement;
				// An id not in the local achievements dictionary is ignored. For a known id,
				// progress is overwritten, the delegate runs and the achievement is reported.
				if (SAUser.achievements.achievements.TryGetValue(response.GetInt("id"), out achievement))
				{
					achievement.progress = response.GetInt("progress");
					Debug.Log("Achievement id: " + achievement.Current.id +
					          " name: " + response.GetUtfString("name") +
					          " stage: " + achievement.current_stage +
					          " progress: " + achievement.progress + "/" + achievement.Current.amount);
					if (OnProgressAchievement != null) OnProgressAchievement(); 
					SAUser.achievements.ReportSingleAchievement(achievement.Current.id);
                    // The Facebook app event is logged only when the current stage id is 1,
                    // progress is exactly 25 and FB is initialized.
                    if (achievement.Current.id == 1 && achievement.progress == 25 && FB.IsInitialized)
                    {
                        FB.AppEvents.LogEvent("fb_mobile_achievement_unlocked", null, null);
                    }
				}
				break;
            case ExtensionResponses.cup_rating:
                // The list is built only when a handler is assigned, so without one the reply is
                // skipped entirely.
                if (OnGetCupRatings != null)
                {
                    List<CupRating> cr = new List<CupRating>();
                    ISFSArray ratings = response.GetSFSArray("rating");
                    foreach (ISFSObject rating in ratings)
                        cr.Add(new CupRating(rating));
                    OnGetCupRatings(cr);
                }
                break;
			case ExtensionResponses.booster_on:
				if (SAUser.user_loaded)
				{
					// Counts change only for the local player's own booster, matched by DEVICE_ID.
					// A negative amount leaves the stored count unchanged. OnBoosterOn runs for
					// every player so other players' boosters can be shown.
					if (response.GetUtfString("name") == SAUser.DEVICE_ID)
					{
						if (response.GetInt("amount") >= 0)
							SAUser.boosters[response.GetInt("type")] = response.GetInt("amount");
						SAUser.OnBoosterOn(response.GetInt("type"));
					}
					if (OnBoosterOn != null) OnBoosterOn(response.GetInt("type"), response.GetUtfString("name"));
					Debug.Log("booster on: " + response.GetInt("type") + " amount left: " + response.GetInt("amount"));
				}
				break;
			case ExtensionResponses.booster_rejected:
				if (SAUser.user_loaded)
				{
					// The rejected booster's count is overwritten with the amount in the reply,
					// even when that amount is negative.
					SAUser.boosters[response.GetInt("type")] = response.GetInt("amount");
					SAUser.OnBoosterRejected(response.GetInt("type"));
					if (OnBoosterRejected != null) OnBoosterRejected(response.GetInt("type"));
					Debug.Log("booster rejected: " + response.GetInt("type") + " amount left: " + response.GetInt("amount"));
				}
				break;
			case ExtensionResponses.booster_off:
				if (SAUser.user_loaded)
				{
					if (response.GetUtfString("name") == SAUser.DEVICE_ID)
					{
						// For the local player, permanent equal to 1 goes to OnBoosterPermanentOff
						// and any other value goes to OnBoosterOff.
						if (response.GetInt("permanent") == 1)
							SAUser.OnBoosterPermanentOff(response.GetInt("type"));
						else
							SAUser.OnBoosterOff(response.GetInt("type"));
					}
					if (OnBoosterOff != null) OnBoosterOff(response.GetInt("type"), response.GetUtfString("name"));
					Debug.Log("booster off: " + response.GetInt("type") + "permanent: " + response.GetInt("permanent"));
				}
				break;
			case ExtensionResponses.booster_permanent:
				if (SAUser.user_loaded)
				{
					SAUser.OnBoosterPermanent(response.GetInt("type"));
					Debug.Log("booster permanent: " + response.GetInt("type"));
				}
				break;
			case ExtensionResponses.change_profile_data_ok:
				if (OnChangeProfileDataOk != null) OnChangeProfileDataOk();
				Debug.Log("change profile data ok");
				break;

            case ExtensionResponses.reset_progress_ok:
                // Sets the flag before requesting logout. OnLogout reads it and then disconnects
                // and loads Setplatform.
                IsResetProgress = true;
                smartFox.Send(new LogoutRequest());
                break;

			case ExtensionResponses.friend_add_ok:
				SAUser.UpdateFriends(response);
				if (OnFriendAddOk != null) OnFriendAddOk();
				break;
			case ExtensionResponses.friend_remove_ok:
				SAUser.UpdateFriends(response);
				if (OnFriendRemoveOk != null) OnFriendRemoveOk();
				break;
			case ExtensionResponses.friend_search_ok:
				if (OnFriendSearchOk != null) OnFriendSearchOk(response.GetBool("found"));
				break;		

			case ExtensionResponses.armory_update:
				// Replaces the weapon and helmet data with the JSON string arrays from the server.
				Weapons.SetData(response.GetUtfStringArray("jsonweapons"));
                Helmets.SetData(response.GetUtfStringArray("jsonhelmets"));
				break;
			case ExtensionResponses.gift_size_update:
				SAUser.gift_dollars = response.GetInt("gift_dollars");
				SAUser.gift_crystals = response.GetInt("gift_crystals");
				break;
			case ExtensionResponses.gift_reward_dollars:
				// The first argument is fixed by this code: 0 for dollars and 1 for crystals, so
				// one handler can serve both delegates.
				if (OnGiftRewardDollars != null) OnGiftRewardDollars(0, response.GetInt("value"), response.GetUtfString("from"));
				break;
			case ExtensionResponses.gift_reward_crystals:
				if (OnGiftRewardCrystals != null) OnGiftRewardCrystals(1, response.GetInt("value"), response.GetUtfString("from"));
				break;
			case ExtensionResponses.chat_enter_ok:
				// The room's message list is replaced from the reply, and every message is logged
				// before OnChatEnterOk runs.
				ChatRoom.UpdateMessages(response.GetSFSArray("messages"));
				for (int i = 0; i < ChatRoom.messages.Count; i++)
					Debug.Log("| " + ChatRoom.messages[i].name + ": " + ChatRoom.messages[i].text);
				if (OnChatEnterOk != null) OnChatEnterOk();
				break;
			case ExtensionResponses.chat_enter_error:
				ChatRoom.ClearMessages();
				if (OnChatEnterError != null) OnChatEnterError();
				Debug.Log("chat_enter_error");
				break;
			case ExtensionResponses.chat_leave_ok:
				if (OnChatLeaveOk != null) OnChatLeaveOk();
				Debug.Log("chat_leave_ok");
				break;
			case ExtensionResponses.chat_new_msg:
				ChatRoom.AddMessage(response);
				if (OnChatNewMessage != null) OnChatNewMessage();
				// The log reads the last message, which AddMessage has just added.
				Debug.Log("New message: " + ChatRoom.messages[ChatRoom.messages.Count - 1].name + ": " + ChatRoom.messages[ChatRoom.messages.Count - 1].text + ", Total: " + SAUser.chat_messages);
				break;
			case ExtensionResponses.chat_message_count:
				SAUser.chat_messages = response.GetInt("message_count");
				break;
			case ExtensionResponses.chat_message_plus:
				int room = response.GetInt("room");
				// The room index comes from the server and is used directly to index
				// ChatRoom.new_message_count.
				ChatRoom.new_message_count[room]++;
				Debug.Log("Room " + room + " has " + ChatRoom.new_message_count[room] + " new messages");
				break;
			case ExtensionResponses.chat_count_changed:
				ChatRoom.user_count = response.GetInt("count");
				Debug.Log(ChatRoom.user_count + " players in chat");
				break;
			case ExtensionResponses.chat_ban:
				SAUser.chat_ban = response.GetInt("chat_ban");
				break;
			
			case ExtensionResponses.war_bids_update:
				War.UpdateBids(response);
				if (OnBidsUpdate != null) OnBidsUpdate();
				break;
			case ExtensionResponses.war_start_battle:
				War.StartBattle(response);
				if (OnBidsUpdate != null) OnBidsUpdate();
				break;
			case ExtensionResponses.war_end_battle:
				// A reply that contains instance_id is routed to Tournament and raises no
				// delegate. Otherwise War ends the battle and OnBidsUpdate runs.
				if (response.ContainsKey("instance_id"))
					Tournament.EndBattle(response);
				else
				{
					War.EndBattle(response);
					if (OnBidsUpdate != null) OnBidsUpdate();
				}
				break;
			case ExtensionResponses.war_bid_ok:
				War.UpdateBids(response);
				if (OnBidOk != null) OnBidOk();
				break;
			case ExtensionResponses.war_bid_error:
				War.UpdateBids(response);
				if (OnBidError != null) OnBidError();
				break;
			case ExtensionResponses.war_bid_outbid:
				War.UpdateBids(response);
				if (OnBidOutbid != null) OnBidOutbid();
				break;
			case ExtensionResponses.war_nodes_update:
				War.UpdateNodes(response);
				if (OnNodesUpdate != null) OnNodesUpdate();
				break;
			case ExtensionResponses.war_attack_ok:
				Debug.Log("war_attack_ok");
				if (OnWarAttackOk != null) OnWarAttackOk();
				break;
			case ExtensionResponses.war_attack_error:
				Debug.Log("war_attack_error");
				if (OnWarAttackError != null) OnWarAttackError();
				break;
			case ExtensionResponses.tournament_info_ok:
				Debug.Log("tournament_info_ok");
				Tournament.UpdateInfo(response);
				if (OnTournamentInfoOk != null) OnTournamentInfoOk();
				break;
			case ExtensionResponses.server_restart:
				// OnServerRestart fires on the first notice and once more when the countdown first
				// drops to 5 or less. Example: t=30 with restart_t at -1 fires; t=20 does not; t=5
				// after 20 fires; t=3 after 5 does not. The stored values update on every notice.
				if (restart_t == -1 || (response.GetInt("t") <= 5 && restart_t > 5))
				{
					if (OnServerRestart != null) OnServerRestart(response.GetInt("t"), response.GetInt("type"));
				}
				restart_t = response.GetInt("t");
				restart_type = response.GetInt("type");
				break;
			case ExtensionResponses.spy_battle:
				// id and freq are read only when spying is on, so they keep their old values when
				// it turns off. The reply then raises OnTournamentInfoOk.
				ServerData.battle_spy_on = response.GetBool("on");
				if (ServerData.battle_spy_on)
				{
					ServerData.battle_spy_id = response.GetInt("id");
					ServerData.battle_spy_freq = response.GetInt("freq");
				}
				if (OnTournamentInfoOk != null) OnTournamentInfoOk();
				break;
			default:
				// Reached for ExtensionResponses members that have no case above; such replies are
				// logged in debug mode and dropped.
				if (SniperArena.SOCKET_DEBUGMODE)
					Debug.LogWarning("Cmd " + cmd.ToString() + " not found. Extension Response");
				break;
        }
	}
	
	private string RequestToString(ExtensionRequests req)
	{
		// The g format returns the member's name, which becomes the extension command string.
		return req.ToString("g");
	}

	private void OnApplicationPause(bool pauseStatus)
	{
	}
	/// <summary>
	/// Listeners are removed before the logout and disconnect, so neither raises a handler. The
	/// static flags and the client reference are cleared, while gameFox is left as it is.
	/// </summary>
	private void OnApplicationQuit()
	{
		_isConnected = false;
		_isInited = false;
		_isLogged = false;
		if (smartFox != null)
		{
            smartFox.RemoveAllEventListeners();
            smartFox.Send(new LogoutRequest());
			smartFox.Disconnect();
		}
		smartFox = null;
	}
	
	/// <summary>
	/// Resets the current item and scene name, closes both connections only when the main one is
	/// marked connected, and loads the scene at build index 2.
	/// </summary>
	public void ForceReloadApp()
	{
		SniperArena.currentItem = SniperArena.Items.weapon;
		if (_isConnected)
		{
			this.Disconnect();
			this.DisconnectGame();
		}
		SniperArena.currentSceneName = SniperArena.SceneNames.Menu;
		Application.LoadLevel(2);
	}
	
	/// <summary>
	/// Static clients shared by every SocketServer instance and alive for the whole session.
	/// smartFox must be created by Init before Connect, FixedUpdate or any request runs.
	/// </summary>
	public static SmartFox smartFox = null;
	public static SmartFox gameFox = null;
    /// <summary>
    /// Set by the reset_progress_ok reply and read by OnLogout; no code in this class sets it back
    /// to false.
    /// </summary>
    public static bool IsResetProgress;
}
