/*
 * Runs one match scene on the client, working as the go-between for the socket server and the
 * local gameplay scripts. Awake turns on the chosen map, and Start sets up ambience and a ping
 * loop and resets the per-match player table. Once the weapon leaves its ready state, Init
 * subscribes handlers to SocketServerLink and to the child scripts, then reports the client as
 * loaded. Server events then drive enemies, damage, statistics, the battle log and kill-streak
 * sounds, while local aim, fire and reload events go to the server only while isStarted is true.
 * Leaving or ending the match covers the screen, uses up item charges, unsubscribes, destroys
 * bundle assets and loads another scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//>>> MainGame Class >>>
public class Game : MonoBehaviour
{
	
	// link to scripts
	public GameSpawnPoints spawnPoints;
	public WeaponAnimationControl weaponAnimationControl;
	public GameEnemyFinder enemyFinder;
	/// <summary>
	/// Raises the OnFire, OnCheckHit and OnReloadEnd events that SetupDelegates routes to the
	/// server.
	/// </summary>
	public GameShoot gameShoot; //link to shoot
	public GameDamage gameDamage;
	/// <summary>
	/// Owns the vote timer, the end-of-match statistics and the exit and replay buttons, whose
	/// events are handled below.
	/// </summary>
	public GameStatisticBattle battleStatistic;
	public GhostSniper ghostSniper;
	public HitDirectionMarker directionMarker;
	public GameScopeControl scopeControl;
	public GameLooking gameLooking;
	public BlackScreen blackScreen;
	public SerialMessages serialMessages;
	public GameSpecialDevice specialDevice;
	public GameBattleLog battleLog;
	public Chat chat;
	
	// local vars
	private GameTimer gameTimer;
	private Vector3 lookingButtonSaveLocPos;
	/// <summary>
	/// Set only after Init passes its SocketServerLink check, so a missing server link makes Update
	/// retry Init on each later frame.
	/// </summary>
	private bool isInited;
	
	/// <summary>
	/// Mirror the server's counts for the local player; OnKill overwrites them and never adds to
	/// them.
	/// </summary>
	public int kills;
	public int deaths;
	/// <summary>
	/// Counts OnRestartGame calls, so UseWeaponCamo charges one use for the first match plus one
	/// for each replay.
	/// </summary>
	private int playedgames = 0;
	/// <summary>
	/// True between the server confirming this client (OnGameLoaded or OnRestartGame) and
	/// OnGameplayEnd; most handlers do nothing while it is false.
	/// </summary>
	public bool isStarted;
	
	
	/// <summary>
	/// Cleared while a PlaySounds run is pending, so that one run plays all the streak cues queued
	/// during its short wait.
	/// </summary>
	bool sound_CanPlaySound = true;
	/// <summary>
	/// Combo size from OnComboKill, which PlaySounds turns into a sound name.
	/// </summary>
	int sound_combo;
	/// <summary>
	/// These flags are set by the kill-series handlers and read and cleared by PlaySounds; a flag
	/// set without a following PlaySounds call stays set until the next run.
	/// </summary>
	bool sound_FirstBlood = false;
	bool sound_OneHitKill = false;
	bool sound_HeadShoot = false;
	bool sound_RevengeKill = false;
	bool sound_ComboKill = false;
	
	
	/// <summary>
	/// Turns on the map prefab from the level bundle that matches SniperArena.gametoload. A null
	/// prefab only logs a warning. Map04 has nothing to activate here, and any other value logs an
	/// error.
	/// </summary>
	void Awake()
	{
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
			{
				if(GameEnvironment.environmentGame.mapPrefab != null)
					GameEnvironment.environmentGame.mapPrefab.SetActive(true);
				else 
					Debug.LogWarning("environmentGame bundle not found");
				break;
			}
			case SniperArena.GameNames.Map02:
			{
				if(GameEnvironment.environmentGame2.mapPrefab != null)
					GameEnvironment.environmentGame2.mapPrefab.SetActive(true);
				else 
					Debug.LogWarning("environmentGame bundle not found");
				break;
			}
			case SniperArena.GameNames.Map03:
			{
				if(GameEnvironment.environmentGame3.mapPrefab != null)
					GameEnvironment.environmentGame3.mapPrefab.SetActive(true);
				else 
					Debug.LogWarning("environmentGame bundle not found");
				break;
			}
			case SniperArena.GameNames.Map04:
			{
				break;
			}
			case SniperArena.GameNames.Map05:
			{
				if(GameEnvironment.environmentGame5.mapPrefab != null)
					GameEnvironment.environmentGame5.mapPrefab.SetActive(true);
				else 
					Debug.LogWarning("environmentGame bundle not found");
				break;
			}
			default:
			{
				Debug.LogError("Map cant recognized");
				break;
			}
		}
		
	}
	
	
	/// <summary>
	/// Set by OnForceLeaveRequest to end the GamePong chain.
	/// </summary>
	bool isLeaving;
	
	/// <summary>
	/// Each run sends one ping, waits 0.25 s, then starts a fresh copy of itself. That gives about
	/// four pings a second until a run finds isLeaving set, which ends the chain.
	/// </summary>
	IEnumerator GamePong()
	{
		if(!isLeaving)
		{
			SocketServerLink.Instance.GamePingPong();
			yield return new WaitForSeconds(0.25f);
			StartCoroutine(GamePong());
		}
	}
	
	// standart methods
	void Start () 
	{
		StartCoroutine(GamePong());
		
		// UI input stays off until OnGameLoaded or OnRestartGame turns it back on.
		tk2dUIManager.Instance.InputEnabled = false;
		Sounds.game.PlaySound("screen_appear");
		// Picks the ambient loop and analytics screen name for each map. Map06 to Map08
		// deliberately do nothing, and an unknown value logs an error.
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
			{
				Sounds.game.PlaySoundLoop("container_storage_amb", 1f);
				
				Sounds.game.PlayMusic("buttle_music", 0.4f);
				
				GA.LogScreen("Map01");
				break;
			}
			case SniperArena.GameNames.Map02:
			{
				Sounds.game.PlaySoundLoop("military_base_amb", 1f);
				
				Sounds.game.PlayMusic("buttle_music", 0.4f);
				
				GA.LogScreen("Map02");
				break;
			}
			case SniperArena.GameNames.Map03:
			{
				Sounds.game.PlaySoundLoop("Afghanistan_amb", 1f);
				
				Sounds.game.PlayMusic("buttle_music", 0.4f);
				
				GA.LogScreen("Map03");
				break;
			}
			case SniperArena.GameNames.Map04:
			{
				Sounds.game.PlaySoundLoop("Afghanistan_amb", 1f);
				
				Sounds.game.PlayMusic("buttle_music", 0.4f);
				
				GA.LogScreen("Map04");
				break;
			}
			case SniperArena.GameNames.Map05:
			{
				Sounds.game.PlaySoundLoop("container_storage_amb", 1f);
				
				Sounds.game.PlayMusic("buttle_music", 0.4f);
				
				GA.LogScreen("Map05");
				break;
			}
			case SniperArena.GameNames.Map06:
			{
				
				break;
			}
			case SniperArena.GameNames.Map07:
			{
				
				break;
			}
			case SniperArena.GameNames.Map08:
			{
				
				break;
			}
			default:
			{
				Debug.LogError("Map cant recognized");
				break;
			}
		}
		// Flags the player profile for a refresh, done by code outside this class.
		PlayerProfile.need_refresh = true;
		
		// Sizes the per-match player table to the server's player limit for this map;
		// OnRestartGame does the same again for each replay.
		PlayerBattleStats.Init(ServerData.GetMaxPlayers(SniperArena.gametoload.ToString()));
		
		
		// Unload(false) frees the level bundle but keeps the objects already loaded from it, so
		// the map activated in Awake stays in the scene.
		if(LoadingLevelBundle.levelAssetBundle != null)
		{
			LoadingLevelBundle.levelAssetBundle.Unload(false);
			Debug.Log("+++ LEVEL IS UNLOADED +++");
		}
	}
	
	
	/// <summary>
	/// Called from Update and runs at most once. Delegates are subscribed before the server-link
	/// check, and SetupDelegates makes the same check itself, so a missing link subscribes nothing
	/// and leaves isInited false for a retry on a later frame.
	/// </summary>
	void Init()
	{
		
		if(!isInited)
		{
			SetupDelegates();
			
			if(SocketServerLink.Instance == null)
				return;
			
			gameTimer = GetComponent<GameTimer>();
			gameTimer.StartTimer();
			// Local fire, aim and reload events are ignored until the server answers through
			// OnGameLoaded.
			isStarted = false;
			// Started by name, so StopCoroutine("GameClientLoaded") could cancel it.
			StartCoroutine("GameClientLoaded");
			
			isInited = true;
		}
	}
	
	
	// client loaded after первый загрузки всех ресосов(патронов) на оружие. задержка на 3 кадра.
	IEnumerator GameClientLoaded()
	{
		// Three frame waits come before the server is told this client has loaded.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// The server's answer comes back through OnGameLoaded, which sets isStarted.
		SocketServerLink.Instance.SetGameLoaded();
		SocketServerLink.Instance.StaminaChecker();
	}
	
	void Update () 
	{
		// Init runs on the first frame the weapon animation is no longer in its ready state, not
		// in Start.
		if(weaponAnimationControl.state != WeaponAnimationControl.State.ready)
		{
			if(!isInited)
				Init();
		}
	}
	
	
	/// <summary>
	/// Server event for a replayed round. It resets the timer to the map's round time, puts both
	/// vote timer fields back to the full vote time, clears statistics, the player table, enemies,
	/// bonuses, the special device and the chat, and destroys the battle log entries. It then
	/// reloads the weapon and plays a short shot.
	/// </summary>
	void OnRestartGame()
	{
		isStarted = true;
		gameTimer.time = ServerData.GetRoundTime(SniperArena.gametoload.ToString());
		gameTimer.StartTimer();
		battleStatistic.votetimer = ServerData.VOTE_TIME;
		battleStatistic.votetimer_ = ServerData.VOTE_TIME;
		battleStatistic.ResetStatistic();
		battleStatistic.ForceUpdateStatistic();
		battleStatistic.HideStatistic();
        PlayerBattleStats.Init(ServerData.GetMaxPlayers(SniperArena.gametoload.ToString()));
		spawnPoints.ResetAllEnemies();
		
		// The scene may have no bonus spawner, so the reset is skipped when none is found.
		MapBonusSpawner spawner = (MapBonusSpawner)FindObjectOfType(typeof(MapBonusSpawner));
		if(spawner != null)
		{
			spawner.Reset();
		}
		specialDevice.Reset();
		chat.Reset();
		
		tk2dUIManager.Instance.InputEnabled = true;
		blackScreen.hideFlag = true;
		
		// Each log entry object is destroyed before the list is cleared, so no stale entries stay
		// in the scene.
		foreach(GameObject obj in battleLog.elements)
		{
			Destroy(obj);
		}
		battleLog.elements.Clear();
		battleLog.state = GameBattleLog.States.idle;
		weaponAnimationControl.LoadWeapon();
		weaponAnimationControl.Shoot(0.01f);
		
		// Read by UseWeaponCamo when the match is left.
		playedgames++;
	}
	
	//////////////////////// DELEGATE METHODS START///////////////////////////////////////////
	
	void SetupDelegates()
	{
		if(SocketServerLink.Instance == null)
			return;
		
		//socket server link
		SocketServerLink.Instance.OnGameLoaded += OnGameLoaded;
		SocketServerLink.Instance.OnGameTimerTick += OnGameTimerTick;
		SocketServerLink.Instance.OnEnemyExitRoom += OnEnemyExitRoom;
		SocketServerLink.Instance.OnEnemyLookAtTarget += OnEnemyLookAtTarget; //enemy look at 
		SocketServerLink.Instance.OnEnemyFire += OnEnemyFire; //enemy shoot
		SocketServerLink.Instance.OnTakeDamage += OnTakeDamage; //take damage
		SocketServerLink.Instance.OnRespawn += OnRespawn;
		SocketServerLink.Instance.OnGameEnd += OnGameEnd;
		SocketServerLink.Instance.OnUpdateStatistic += OnUpdateStatistic;
		SocketServerLink.Instance.OnPlayerExitRoom += OnPlayerExitRoom;
		SocketServerLink.Instance.OnSuccessLeavedGame += OnForceLeaveResponse;
		SocketServerLink.Instance.OnVoteTimerTick += OnVoteTimerTick;
		SocketServerLink.Instance.OnGameplayEnd += OnGameplayEnd;
		SocketServerLink.Instance.OnRestartGame += OnRestartGame;
		SocketServerLink.Instance.OnReloadError += OnReloadError;
		SocketServerLink.Instance.OnMapPlayers += OnMapPlayers;
		SocketServerLink.Instance.OnGameChat += OnGameChat;
		
		SocketServerLink.Instance.OnBonusHited += OnBonusHited;
		SocketServerLink.Instance.OnBonusSpawned += OnBonusSpawned;
		SocketServerLink.Instance.OnKill += OnKill;
		SocketServerLink.Instance.OnAddStatisticPlayer += OnAddStatisticPlayer;
		SocketServerLink.Instance.OnRemoveStatisticPlayer += OnRemoveStatisticPlayer;
		
		SocketServerLink.Instance.OnFirstBlood += OnFirstBlood;
		SocketServerLink.Instance.OnOneHitKill += OnOneHitKill;
		SocketServerLink.Instance.OnHeadshoot += OnHeadshoot;
		SocketServerLink.Instance.OnFastKill += OnFastKill;
		SocketServerLink.Instance.OnAssistKill += OnAssistKill;
		SocketServerLink.Instance.OnRevengeKill += OnRevengeKill;
		SocketServerLink.Instance.OnComboKill += OnComboKill;
		SocketServerLink.Instance.OnVotedReplay += OnVotedReplay;
		SocketServerLink.Instance.OnQuestProgress += OnQuestProgress;
		
		SocketServerLink.Instance.OnBoosterOn += OnBoosterOn;
		
		
		//child scripts
		enemyFinder.OnEnemyLookAt += OnMyselfLookAtEnemy; //OnMyselfLookAtEnemy
		gameShoot.OnFire += OnFire;
		gameShoot.OnCheckHit += OnCheckHit;
		gameShoot.OnReloadEnd += OnReloadEnd;
		battleStatistic.OnRespawnTimerEnd += OnRespawnTimerEnd;
		battleStatistic.OnExitButtonClick += OnForceLeaveRequest;
		battleStatistic.OnReplayClickEvent += OnReplayClickEvent;
		battleStatistic.OnVoteTimerEnd += OnVoteTimerEnd;
	}
	
	
	//Delegate events
	void OnQuestProgress(int progress, int amount, string name)
	{
		battleLog.AddQuestProgress(progress, amount, name);
	}
	
	
	/// <summary>
	/// Server kill event carrying the shooter and target device ids, the rank points (rp) and the
	/// server's updated kill and death counts. When the local player is the target, it applies
	/// death and records the killer. Otherwise the target enemy dies and the shooter's RP message
	/// plays. In both cases a log line is added when both players are in the table.
	/// </summary>
	void OnKill(Sfs2X.Entities.Data.ISFSObject data)
	{
		string shooter = data.GetUtfString("shooter");
		string target = data.GetUtfString("target");
		int rp = data.GetInt("rp");
		GameEnemy enemy;
		// The local player is identified by comparing against SAUser.DEVICE_ID; player names in
		// these events are device ids.
		if(target == SAUser.DEVICE_ID) // Я убит
		{
			deaths = data.GetInt("target_deaths");
			gameDamage.Die();
			
			// Stores who killed the local player; OnRevengeKill, OnGameplayEnd and
			// OnForceLeaveRequest clear it again.
			PlayerBattleStats.SetKiller(shooter);
			
			enemy = spawnPoints.GetEnemyViaName(shooter); 
			if(enemy != null)
			{
				enemy.kills = data.GetInt("shooter_kills");
			}
			else
			{
				if(SniperArena.APP_DEBUGMODE)
					Debug.LogWarning("Enemy null Can't setup deaths");
			}
		}
		else
		{
			enemy = spawnPoints.GetEnemyViaName(target); 
			if(enemy != null)
			{
				enemy.deaths = data.GetInt("target_deaths");
				enemy.Die(spawnPoints);
				
				// Runs only when the target enemy was found, so a kill on an unknown enemy shows
				// no RP message and starts no sounds.
				OnKillEnemy(shooter, target, rp);
			}
			else
			{
				if(SniperArena.APP_DEBUGMODE)
					Debug.LogWarning("Enemy null Can't setup deaths");
			}
			
			if(shooter == SAUser.DEVICE_ID)// Я убил
			{
				kills = data.GetInt("shooter_kills");
			}
		}
		
		// write log
		int sid = PlayerBattleStats.GetPlayerIDByName(shooter);
		int tid = PlayerBattleStats.GetPlayerIDByName(target);
		// GetPlayerIDByName returns -1 for an unknown name; the log line is dropped unless both
		// players are known.
		if(sid != -1 && tid != -1)
		{
			string sn = PlayerBattleStats.players[sid].nickname;
			// Nicknames containing this marker are bot names and are run through Localization
			// before display; other nicknames are shown as sent.
			if(sn.Contains("LONG_BOT_NAME"))
			{
				sn = Localization.GetTranslationForWord(Localization.GetWord(sn));
			}
			string tn = PlayerBattleStats.players[tid].nickname;
			if(tn.Contains("LONG_BOT_NAME"))
			{
				tn = Localization.GetTranslationForWord(Localization.GetWord(tn));
			}
			battleLog.AddKill(PlayerBattleStats.players[sid].flag, sn
				, PlayerBattleStats.players[tid].flag, tn);
		}
	}
	
	/// <summary>
	/// Fills or refreshes one entry of the player table from the server: nickname, flag, scores,
	/// localized weapon and helmet names with their suffixes, four cup counts, the extras and the
	/// team. An unknown name gets a new slot, and a duplicate name overwrites its existing slot.
	/// </summary>
	void OnAddStatisticPlayer(Sfs2X.Entities.Data.ISFSObject data)
	{
		string playername = data.GetUtfString("name");
		string nick = data.GetUtfString("nick");
		int flag = data.GetInt("flag");
		int kills = data.GetInt("kills");
		int deaths = data.GetInt("deaths");
		int rankpointscurrent = data.GetInt("rankpointscurrent");
		int rankpoints = data.GetInt("rankpointsall");
		int weapontype = data.GetInt("weapontype");
		int helmettype = data.GetInt("helmettype");
		string weaponnamemod = data.GetUtfString("weaponnamemod");
		string helmetnamemod = data.GetUtfString("helmetnamemod");
		int team = data.GetInt("team");
		
		string nick_ = nick;
		if(nick_.Contains("LONG_BOT_NAME"))
		{
			nick_ = Localization.GetTranslationForWord(Localization.GetWord(nick_));
		}
		
		int nid = PlayerBattleStats.GetPlayerIDByName(playername);
		if(nid < 0)
		{
			nid = PlayerBattleStats.AddPlayer(playername);
			// AddPlayer returns a negative id when no slot can be given; the player is traced and
			// skipped, so later lookups by this name return -1.
			if(nid < 0)
			{
				LogCallback.Instance.Trace(System.DateTime.Now.Ticks + " Cant add player " + playername, string.Empty); 
				return;
			}
		}
		
		PlayerBattleStats.players[nid].nickname = nick_;
		PlayerBattleStats.players[nid].flag = flag;
		PlayerBattleStats.players[nid].kills = kills;
		PlayerBattleStats.players[nid].deaths = deaths;
		PlayerBattleStats.players[nid].rankpointscurrent = rankpointscurrent;
		PlayerBattleStats.players[nid].rankpointsall = rankpoints;
		// The display name is "ARMORY_" plus the weapon's internal name, localized, then a space
		// and the mod suffix.
		PlayerBattleStats.players[nid].weaponname = Localization.GetTranslationForWord(Localization.GetWord("ARMORY_" + Weapons.GetWeaponViaType(weapontype).name) ) 
			+ " " + weaponnamemod;
		
		// Helmet type 0 means no helmet, so the name is left empty instead of looking up a helmet.
		if(helmettype != 0)
			PlayerBattleStats.players[nid].helmetname = Localization.GetTranslationForWord(Localization.GetWord("ARMORY_" + Helmets.GetHelmetViaType(helmettype).name))
				+ " " + helmetnamemod;
		else
			PlayerBattleStats.players[nid].helmetname = string.Empty;
		
		PlayerBattleStats.players[nid].cups = new int[4]
		{
			data.GetInt("cup_1"),
			data.GetInt("cup_2"),
			data.GetInt("cup_3"),
			data.GetInt("cup_4")
		};
		PlayerBattleStats.players[nid].is_veteran = data.GetBool("veteran");
		PlayerBattleStats.players[nid].squad_name = data.GetUtfString("squad_name");
		PlayerBattleStats.players[nid].avatar_id = data.GetInt("avatar_id");
		PlayerBattleStats.players[nid].weapon_camo = data.GetInt("weapon_camo");
		PlayerBattleStats.players[nid].weapon_handling = data.GetInt("weapon_handling");
		PlayerBattleStats.players[nid].helmet_camo = data.GetInt("helmet_camo");
		PlayerBattleStats.players[nid].helmet_aero = data.GetInt("helmet_aero");
		PlayerBattleStats.players[nid].team = team;
	}
	
	/// <summary>
	/// Frees the player's slot in the table; an unknown name is ignored.
	/// </summary>
	void OnRemoveStatisticPlayer(Sfs2X.Entities.Data.ISFSObject data)
	{
		string playername = data.GetUtfString("name");
		int nid = PlayerBattleStats.GetPlayerIDByName(playername);
		if(nid != -1)
		{
			PlayerBattleStats.ResetPlayer(nid);
		}
	}
	
	/// <summary>
	/// Reports which enemy the crosshair is on; an empty string tells the server the local player
	/// is aiming at no enemy.
	/// </summary>
	void OnMyselfLookAtEnemy(GameEnemy enemy)
	{
		if(isStarted)
		{
			if(enemy != null)
			{
				SocketServerLink.Instance.LookAtEnemy(enemy.GetName());
			}
			else
			{
				SocketServerLink.Instance.LookAtEnemy(string.Empty);
			}
		}
	}
	
	void OnFire(string targetName, string targetPart)
	{
		if(isStarted)
		{
			SocketServerLink.Instance.Fire(targetName, targetPart);
		}
	}
	
	/// <summary>
	/// Forwards a hit check with the bullet's travel time so the server can rule on the hit.
	/// </summary>
	void OnCheckHit(string enemyName, double bulletmovingtime)
	{
		if(isStarted)
		{
			SocketServerLink.Instance.CheckHit(enemyName, bulletmovingtime);
		}
	}
	
	void OnReloadEnd ()
	{
		if(isStarted)
		{
			SocketServerLink.Instance.CheckReload();
		}
	}
	
	/// <summary>
	/// A reload error from the server sends the same CheckReload request as a finished local
	/// reload.
	/// </summary>
	void OnReloadError()
	{
		if(isStarted)
		{
			SocketServerLink.Instance.CheckReload();
		}
	}
	
	/// <summary>
	/// Turns off the special device, clears the killer and shows the end statistics. Clearing
	/// isStarted stops later aim, fire and reload events from being sent.
	/// </summary>
	void OnGameplayEnd()
	{
		specialDevice.Off();
		PlayerBattleStats.killername = string.Empty;
		battleStatistic.ShowEndGameStatistic();
		isStarted = false;
	}
	
	
	void OnVoteTimerTick(int timer)
	{
		battleStatistic.votetimer_ = timer;
		// "{0:00}" pads to two digits, so a tick of 7 shows "07".
		battleStatistic.votetimerMesh.text = string.Format("{0:00}", battleStatistic.votetimer_);
		battleStatistic.votetimerMesh.Commit();
	}
	
	
	void OnReplayClickEvent()
	{
		SocketServerLink.Instance.VoteForReplay();
	}
	
	
	void OnVotedReplay(string playername)
	{
		// An unknown name passes -1 to ReplayVote.
		battleStatistic.ReplayVote(PlayerBattleStats.GetPlayerIDByName(playername));
	}
	
	
	/// <summary>
	/// Covers the screen when voting ends and hides the statistics only once the cover has finished
	/// showing.
	/// </summary>
	void OnVoteTimerEnd()
	{
		SetupBlackScreenOnTop();
		blackScreen.showFlag = true;
		// The handler stays subscribed after it runs, so later OnShowed events also hide the
		// statistics.
		blackScreen.OnShowed += OnVoteTimerEndBlackScreenShowed;
	}
	
	
	void OnVoteTimerEndBlackScreenShowed()
	{
		battleStatistic.HideStatistic();
	}
	
	
	/// <summary>
	/// The server sends this for every player that finishes loading; only the local player's copy
	/// starts the match for this client.
	/// </summary>
	void OnGameLoaded(string playername, int spawnid, Sfs2X.Entities.Data.ISFSObject adddata)
	{
		if(playername == SAUser.DEVICE_ID)
		{
			// The helmet's seekpowerTech value comes from the server's extra data, not from the
			// local helmet data.
			Helmets.GetActiveHelmet().attributes.seekpowerTech = adddata.GetDouble("seekpower");
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("I ready to battle. My spawn id: " + spawnid);
			isStarted = true;
			tk2dUIManager.Instance.InputEnabled = true;
			blackScreen.hideFlag = true;
			// Asks for the full statistics now that this client is live; the answer comes back
			// through OnUpdateStatistic.
			SocketServerLink.Instance.UpdateGameStatistic();
		}
		else
		{
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("Enemy " + playername + " load to battle");
		}
	}
	
	/// <summary>
	/// Copies the server's rank points, kills and deaths into the player table. Rows for names not
	/// yet added by OnAddStatisticPlayer are skipped, not created.
	/// </summary>
	void OnUpdateStatistic(Sfs2X.Entities.Data.ISFSArray playersstatistic)
	{
		int pid = -1;
		for(int i = 0; i < playersstatistic.Size(); i++)
		{
			Sfs2X.Entities.Data.ISFSObject data = playersstatistic.GetSFSObject(i);
			pid = PlayerBattleStats.GetPlayerIDByName(data.GetUtfString("playername"));
			if(pid == -1)
				continue;
			
			PlayerBattleStats.players[pid].rankpointscurrent = data.GetInt("rankpointscurrent");
			PlayerBattleStats.players[pid].kills = data.GetInt("kills");
			PlayerBattleStats.players[pid].deaths = data.GetInt("deaths");
		}
	}
	
	void OnGameTimerTick(int time)
	{
		// The server's timer value replaces the local one on each tick.
		gameTimer.time = time;
	}
	
	/// <summary>
	/// A player leaving the room is only reported back to the server for checking; the enemy model
	/// is removed later by OnEnemyExitRoom.
	/// </summary>
	void OnPlayerExitRoom(string playername)
	{
		if(playername != SAUser.DEVICE_ID && isStarted)
			SocketServerLink.Instance.CheckPlayerForStayInGame(playername);
	}
	
	void OnEnemyExitRoom(string playername)
	{
		if(playername != SAUser.DEVICE_ID && isStarted)
			spawnPoints.RemoveEnemy(playername);
	}
	
	/// <summary>
	/// Stores which player an enemy is aiming at; the local player's own echo is ignored.
	/// </summary>
	void OnEnemyLookAtTarget(string playersource, string playertarget)
	{
		if(isStarted)
		{
			if(playersource != SAUser.DEVICE_ID)
			{
				GameEnemy enemy = spawnPoints.GetEnemyViaName(playersource);
				if(enemy != null)
				{
					enemy.lookAt = playertarget;
				}
			}
		}
	}
	
	/// <summary>
	/// Враг стреляет
	/// </summary>
	/// <param name="response">                 SFSObject response = new SFSObject();
	/// response.PutUtfString("playershooter", playershooter);
	/// response.PutUtfString("playertarget", playershooted);
	/// response.PutUtfString("part", part);
	/// response.PutDouble("bulletspeed", bulletvelocity);</param>
	void OnEnemyFire(Sfs2X.Entities.Data.ISFSObject response)
	{
		// Both names and the bullet speed are read before the isStarted check, so events that come
		// in before the match starts are read and then dropped.
		string shooter = response.GetUtfString("playershooter");
		string target = response.GetUtfString("playertarget");
		
		float bulletspeed = (float)response.GetDouble("bulletspeed");
		
		if(isStarted)
		{
			if(shooter != SAUser.DEVICE_ID)
			{
				GameEnemy enemy = spawnPoints.GetEnemyViaName(shooter); 
				if(enemy != null)
				{
					// An empty target means a shot at no player, shown as a free shot.
					if(target == string.Empty)
					{ // стреляет в пустое место - рикошет
						enemy.Shoot(GameEnemy.ShootTypes.ToFree, bulletspeed);
					}
					else if(target == SAUser.DEVICE_ID)
					{ // стреляет в меня
						enemy.lookAt = target;
						enemy.Shoot(GameEnemy.ShootTypes.ToPlayer, bulletspeed);
						Sounds.game.PlaySoundRandom(new string[] { "bullet_flyby_1", "bullet_flyby_2", "bullet_flyby_5" });
					}
					else if(target.Contains("Bonus"))
					{
						int bid = response.GetInt("bonusspawnid");
						ghostSniper.Shoot(target + "#" + bid, bulletspeed);
					}
					else
					{ // стреляет в призрака(игрока)
						enemy.lookAt = target;
						enemy.Shoot(GameEnemy.ShootTypes.ToGhost, bulletspeed);
						ghostSniper.Shoot(target, bulletspeed);
					}
					
					// One of three shot sounds at 0.35 volume plays for every fire event from a
					// known enemy, whatever the target.
					Sounds.weapon.PlaySoundRandom(new string[] { "PSG1_shot", "M21_shot", "L42Enfield_shot" }, 0.35f);
				}
				else
				{
					if(SniperArena.APP_DEBUGMODE)
						Debug.LogWarning("Can't OnEnemyFire shooter " + shooter + " is null");
				}
				
			}
		}
	}
	
	/// <summary>
	/// Shows a booster message in chat at most once per cooldown for each player. For example, with
	/// a cooldown of 30 s and a last message at time 100, a booster at 120 shows nothing and one at
	/// 130 shows a message and stores 130. Booster type 0 used by the local player heals, even if
	/// that player is not in the table.
	/// </summary>
	public void OnBoosterOn(int type, string name)
	{
		int ctime = Util.GetUTCUnixTimeSecsLikeInt();
		int pid = PlayerBattleStats.GetPlayerIDByName(name);
		if(pid >= 0)
		{
			if(ctime - PlayerBattleStats.players[pid].last_booster_time >= ServerData.GAMECHAT_BOOSTER_COOLDOWN)
			{
				// Both lookups repeat GetPlayerIDByName and return the same pid already checked
				// above.
				chat.AddBoosterMessage(PlayerBattleStats.players[PlayerBattleStats.GetPlayerIDByName(name)].nickname, type);
				PlayerBattleStats.players[PlayerBattleStats.GetPlayerIDByName(name)].last_booster_time = ctime;
			}
		}
		
		if(type == 0)
		{
			if(name == SAUser.DEVICE_ID)
			{
				gameDamage.Heal();
			}
		}
	}
	
	public void OnBoosterOff(int type, string name)
	{
		
	}
	
	/// <summary>
	/// Applies a damage event in which targetHealth is the target's health after the hit. Health of
	/// zero or below is never passed on, because OnKill calls Die. Hits on the local player show a
	/// direction marker toward the shooter. Hits by the local player show a hit marker and may also
	/// correct the local player's own health.
	/// </summary>
	void OnTakeDamage(string shooter, string target, double targetHealth, double shooter_health)
	{
		if(isStarted)
		{
			if(target == SAUser.DEVICE_ID)
			{
				// This shooter name marks damage with no enemy source, so no direction marker is
				// shown.
				if(shooter == "____DOT____")
				{
					if(targetHealth > 0)
						gameDamage.TakeDamage(targetHealth);
				}
				else
				{
					GameEnemy enemy = spawnPoints.GetEnemyViaName(shooter);
					if(enemy != null)
					{
						directionMarker.ShowMarker(enemy.hitTransform.position);
					}
					else
					{
						if(SniperArena.APP_DEBUGMODE)
							Debug.LogWarning("Enemy null Can't setup directionMarker");
					}
					
					if(targetHealth > 0)
						gameDamage.TakeDamage(targetHealth);
				}
			}
			else
			{
				GameEnemy enemy = spawnPoints.GetEnemyViaName(target);
				if(enemy != null)
				{
					if(targetHealth > 0)
						enemy.TakeDamage(targetHealth);
				}
				else
				{
					if(SniperArena.APP_DEBUGMODE)
						Debug.LogWarning("Enemy null Can't setup deaths");
				}
				
				if(shooter == SAUser.DEVICE_ID)
				{
					gameDamage.HitMarker();
					Sounds.game.PlaySound("bullet_hit_body");
					// Updates local health only when the server's value for the shooter is higher
					// by more than 0.0001. For example, server 80 against local 75 calls
					// TakeDamageNoSplatter(80), while an equal or lower server value is left as it
					// is.
					if((shooter_health - gameDamage.heenComp.health) > 0.0001)
					{
						gameDamage.TakeDamageNoSplatter(shooter_health);
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// When the respawn countdown ends, the server is asked whether the local player may respawn;
	/// the answer comes back through OnRespawn.
	/// </summary>
	void OnRespawnTimerEnd()
	{
		SocketServerLink.Instance.CheckRespawn();
	}
	
	
	/// <summary>
	/// When the screen is visible, the cover is shown first and the scene change waits for
	/// OnShowed. When the black screen is in any other state, the scene change runs at once.
	/// </summary>
	void OnGameEnd()
	{
		if(blackScreen.state == BlackScreen.States.hided)
		{
			// Subscribed before showFlag is set so the OnShowed event is not missed.
			blackScreen.OnShowed += OnGameEndBlackScreenShowed;
			blackScreen.showFlag = true;
			SetupBlackScreenOnTop();
		}
		else
		{
			OnGameEndBlackScreenShowed();
		}
	}
	
	void OnGameEndBlackScreenShowed() 
	{
		// Unsubscribes at once so a later OnShowed event cannot start a second cleanup and scene
		// load.
		blackScreen.OnShowed -= OnGameEndBlackScreenShowed;
		if(! tk2dUIManager.Instance.InputEnabled)
			tk2dUIManager.Instance.InputEnabled = true;
		
		UseWeaponCamo();
		
		// Must run before LoadLevel, because it unsubscribes from the long-lived server link and
		// destroys bundle assets still owned by static holders.
		PrepareForDestroy();
		Application.LoadLevel("Menu");
	}
	
	/// <summary>
	/// Sets the black screen's local z to 1 and keeps its x and y.
	/// </summary>
	void SetupBlackScreenOnTop()
	{
		blackScreen.transform.localPosition = new Vector3(blackScreen.transform.localPosition.x,
			blackScreen.transform.localPosition.y, 1);
	}
	
	
	/// <summary>
	/// Answer to a leave request, also called by ForceLeaveTimeOut when no answer comes. Outside
	/// the tutorial it covers the screen first; in the tutorial it leaves at once.
	/// </summary>
	void OnForceLeaveResponse()
	{
		StopCoroutine("ForceLeaveTimeOut");
		if(!tutorial)
		{
			blackScreen.OnShowed += OnLeaveBlackScreenShowed;
			blackScreen.showFlag = true;
			SetupBlackScreenOnTop();
		}
		else
		{
			OnLeaveBlackScreenShowed();
		}
	}
	
	/// <summary>
	/// Unsubscribes, charges item uses and cleans up like OnGameEndBlackScreenShowed. The tutorial
	/// then sends the player to matchmaking for Map04 instead of the menu.
	/// </summary>
	void OnLeaveBlackScreenShowed() 
	{
		blackScreen.OnShowed -= OnLeaveBlackScreenShowed;
		if(! tk2dUIManager.Instance.InputEnabled)
			tk2dUIManager.Instance.InputEnabled = true;
		
		UseWeaponCamo();
		
		PrepareForDestroy();
		if(!tutorial)
		{
			Application.LoadLevel("Menu");
		}
		else
		{
			// Sets input off and on again in a row, leaving it enabled.
			tk2dUIManager.Instance.InputEnabled = false;
			tk2dUIManager.Instance.InputEnabled = true;
			SniperArena.gametoload = SniperArena.GameNames.Map04;
			Application.LoadLevel("Matchmaking");
		}
	}
	
	/// <summary>
	/// Takes 1 + playedgames uses from each active weapon and helmet add-on whose type is above 0.
	/// Once no uses are left, the count is clamped to 0 and the add-on type is cleared. For
	/// example, after two replays usenumber is 3, so a camo with 2 uses left drops to -1 and is
	/// reset to 0 uses with camo_type 0.
	/// </summary>
	void UseWeaponCamo()
	{
		int usenumber = 1 + playedgames;
		Weapon activeWeapon = Weapons.GetActiveWeapon();
		if(activeWeapon.camo_type > 0)
		{
			activeWeapon.camo_leftuses -= usenumber;
			if(activeWeapon.camo_leftuses <= 0)
			{
				activeWeapon.camo_leftuses = 0;
				activeWeapon.camo_type = 0;
			}
		}
		
		if(activeWeapon.handling_type > 0)
		{
			activeWeapon.handling_leftuses -= usenumber;
			if(activeWeapon.handling_leftuses <= 0)
			{
				activeWeapon.handling_leftuses = 0;
				activeWeapon.handling_type = 0;
			}
		}
		
		Helmet activeHelmet = Helmets.GetActiveHelmet();
		if(activeHelmet.camo_type > 0)
		{
			activeHelmet.camo_leftuses -= usenumber;
			if(activeHelmet.camo_leftuses <= 0)
			{
				activeHelmet.camo_leftuses = 0;
				activeHelmet.camo_type = 0;
			}
		}
		
		if(activeHelmet.aero_type > 0)
		{
			activeHelmet.aero_leftuses -= usenumber;
			if(activeHelmet.aero_leftuses <= 0)
			{
				activeHelmet.aero_leftuses = 0;
				activeHelmet.aero_type = 0;
			}
		}
	}
	
	
	/// <summary>
	/// Syncs the full player list from the server. The local player is skipped. Enemies already
	/// spawned get their aim target and health updated. Any other player is spawned with its
	/// camouflage, aim and health, but only when it is not on the local player's team and is
	/// already in the player table.
	/// </summary>
	void OnMapPlayers(Sfs2X.Entities.Data.ISFSArray players)
	{
		int count = players.Size();
		string check_string;
		int per_id;
		int per_team;
		Sfs2X.Entities.Data.ISFSObject data;
		for(int i = 0; i < count; i++)
		{
			data = players.GetSFSObject(i);
			
			check_string = data.GetUtfString("name");
			
			if(check_string == SAUser.DEVICE_ID)
			{
				continue;
			}
			
			GameEnemy checkenemy = spawnPoints.GetEnemyViaName(check_string);
			
			if(checkenemy == null)
			{
				per_id = PlayerBattleStats.GetPlayerIDByName(data.GetUtfString("name"));
				if(per_id == -1)
					continue;
				per_team = PlayerBattleStats.players[per_id].team;
				
				// A team of 0 during a team battle (battle_mode not 0) is only traced; the spawn
				// rule below still treats it as an enemy.
				if(per_team == 0 || SAUser.my_team == 0)
				{
					if(SniperArena.battle_mode != 0)
					{
						LogCallback.Instance.Trace("team is zero in team battle", string.Empty);
					}
				}
				
				// A player is spawned when its team is 0 or differs from the local team. For
				// example, with my_team 1: team 2 spawns, team 0 spawns and team 1 is a teammate
				// and is not spawned.
				if(per_team == 0 || per_team != SAUser.my_team)
				{
					// The new enemy gets a fresh data object holding only the camouflage value
					// from the player's entry.
					Sfs2X.Entities.Data.ISFSObject adddata = new Sfs2X.Entities.Data.SFSObject();
					adddata.PutDouble("camouflage", data.GetDouble("camouflage"));
					
					spawnPoints.SpawnEnemy(data.GetUtfString("name"), data.GetInt("spawnid"), adddata);
					GameEnemy newstateenemy = spawnPoints.GetEnemyViaName(data.GetUtfString("name"));
					if(newstateenemy != null)
					{
						newstateenemy.lookAt = data.GetUtfString("lookAt");
						newstateenemy.health = data.GetDouble("health");
					}
					else
					{
						if(SniperArena.APP_DEBUGMODE)
							Debug.LogWarning("New enemy not found when onmapchecks");
					}
				}
			}
			else
			{
				checkenemy.lookAt = data.GetUtfString("lookAt");
				checkenemy.health = data.GetDouble("health");
			}
		}
	}
	
	/// <summary>
	/// For the local player it respawns and checks the reload, but only while the match is running.
	/// For another player, any old model is removed first and a new one is spawned at spawnid with
	/// the same team rule as OnMapPlayers, so a teammate's respawn leaves nothing on the map.
	/// </summary>
	void OnRespawn(string playername, int spawnid, Sfs2X.Entities.Data.ISFSObject adddata)
	{
		if(playername == SAUser.DEVICE_ID)
		{
			if(isStarted)
			{
				gameDamage.Respawn();
				SocketServerLink.Instance.CheckReload();
			}
		}
		else
		{
			GameEnemy checkenemy = spawnPoints.GetEnemyViaName(playername);
			if(checkenemy != null)
			{
				spawnPoints.RemoveEnemy(playername);
			}
			
			int per_team = adddata.GetInt("team");
			if(per_team == 0)
			{
				if(SniperArena.battle_mode != 0)
				{
					LogCallback.Instance.Trace("team is zero in team battle", string.Empty);
				}
			}
			
			if(SAUser.my_team == 0)
			{
				if(SniperArena.battle_mode != 0)
				{
					LogCallback.Instance.Trace("My team is zero in team battle", string.Empty);
				}
			}
			
			if(per_team == 0 || per_team != SAUser.my_team)
			{
				spawnPoints.SpawnEnemy(playername, spawnid, adddata);
			}
		}
	}
	
	/// <summary>
	/// Exit-button handler. Setting isLeaving ends the ping chain. Input is turned off and the
	/// server is asked to remove this client, with a 5 s timeout that proceeds as if the server had
	/// answered.
	/// </summary>
	public void OnForceLeaveRequest()
	{
		isLeaving = true;
		PlayerBattleStats.killername = string.Empty;
		tk2dUIManager.Instance.InputEnabled = false;
		SocketServerLink.Instance.ForceLeaveGame();
		StopCoroutine("ForceLeaveTimeOut");
		StartCoroutine(ForceLeaveTimeOut());
	}
	
	
	/// <summary>
	/// Gives the server 5 s to answer the leave request, then leaves anyway through
	/// OnForceLeaveResponse.
	/// </summary>
	IEnumerator ForceLeaveTimeOut()
	{
		yield return new WaitForSeconds(5);
		
		Debug.LogWarning("Force leave timeout");
		OnForceLeaveResponse();
	}
	
	void OnGameChat(Sfs2X.Entities.Data.ISFSObject response)
	{
		int messageid = response.GetInt("id");
		string senderName = response.GetUtfString("playername");
		
		// The chat receives a message id, not text, together with the sender name.
		chat.AddMessage(senderName, messageid);
	}
	
	/// <summary>
	/// A player shot a map bonus. Dollars02 is logged as Dollars01. Health bonuses heal the
	/// shooter, and battery bonuses add device time for the local player. Afterwards the bonus with
	/// the event's spawnid is removed from the map when another player shot it; for the local
	/// player's own shots it is not removed here.
	/// </summary>
	void OnBonusHited(Sfs2X.Entities.Data.ISFSObject response)
	{
		string shooter = response.GetUtfString("shooter");
		MapBonus.MapBonusType type = (MapBonus.MapBonusType)response.GetInt("bonustype");
		if(type == MapBonus.MapBonusType.Dollars02)
			type = MapBonus.MapBonusType.Dollars01;
		int reward = response.GetInt("reward");
		
		int pid = PlayerBattleStats.GetPlayerIDByName(shooter);
		if(pid != -1)
		{
			string nick = PlayerBattleStats.players[pid].nickname;
			battleLog.AddBonus(PlayerBattleStats.players[pid].flag, nick, type, reward);
			
			if(type == MapBonus.MapBonusType.Health)
			{
				if(shooter == SAUser.DEVICE_ID)
				{
					Debug.Log("Heal myself");
					gameDamage.Heal();
				}
				else
				{
					Debug.Log("Heal " + nick);
					GameEnemy enemy = spawnPoints.GetEnemyViaName(shooter);
					if(enemy != null)
					{
						enemy.Heal();
					}
				}
			}
			
			if(type == MapBonus.MapBonusType.Battery)
			{
				if(shooter == SAUser.DEVICE_ID)
				{
					// This local variable hides the specialDevice field and is looked up on the
					// object named "Player".
					GameSpecialDevice specialDevice = GameObject.Find("Player").GetComponent<GameSpecialDevice>();
					specialDevice.worktime += ServerData.BONUS_BATTERY_TIME;
					specialDevice.UpdateCounter();
				}
			}
		}
		
		
		
		
		
		
		// Finds the spawned bonus by spawnid and removes only the first match.
		if(shooter != SAUser.DEVICE_ID)
		{
			MapBonus[] bonuspacks = (MapBonus[])FindObjectsOfType(typeof(MapBonus));
		
			foreach(MapBonus item in bonuspacks)
			{
				if(item.spawnid == response.GetInt("spawnid"))
				{
					MapBonusSpawner spawner = (MapBonusSpawner)FindObjectOfType(typeof(MapBonusSpawner));
					spawner.RemoveBonus(item);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Passes the spawn event to the scene's bonus spawner; scenes without a spawner ignore it.
	/// </summary>
	void OnBonusSpawned(Sfs2X.Entities.Data.ISFSObject response)
	{
		MapBonusSpawner spawner = (MapBonusSpawner)FindObjectOfType(typeof(MapBonusSpawner));
		
		if(spawner == null)
		{
			return;
		}
		spawner.OnBonusSpawn(response);
	}
	
	/// <summary>
	/// Shows "+&lt;rp&gt; " before the localized series word, so rp 25 shows "+25 " and then the
	/// text. This handler and OnHeadshoot start PlaySounds; the other series handlers only set
	/// flags for it.
	/// </summary>
	void OnKillEnemy(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_KILL")), 
				serialMessages.GetRPColor());
			// Started by name; a run already pending ignores this call through sound_CanPlaySound.
			StartCoroutine("PlaySounds");
		}
	}
	
	void OnFirstBlood(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_FIRSTBLOOD")), 
				serialMessages.GetRPColor());
			sound_FirstBlood = true;
		}
	}
	
	void OnHeadshoot(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_HEADSHOOT")), 
				serialMessages.GetRPColor());
			sound_HeadShoot = true;
			StartCoroutine("PlaySounds");
		}
	}
	
	void OnOneHitKill(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_ONEHIT")), 
				serialMessages.GetRPColor());
			sound_OneHitKill = true;
		}
	}
	
	void OnComboKill(string shooter, string target, int combo, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_COMBO")), 
				serialMessages.GetRPColor());
			sound_ComboKill = true;
			sound_combo = combo;
		}
	}
	
	void OnFastKill(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_FAST")), 
				serialMessages.GetRPColor());
		}
	}
	
	void OnAssistKill(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_HELP")), 
				serialMessages.GetRPColor());
		}
	}
	
	void OnRevengeKill(string shooter, string target, int rp)
	{
		if(shooter == SAUser.DEVICE_ID)
		{
			string rp_str = string.Empty;
			rp_str += "+" + rp + " ";
			serialMessages.AddWord(rp_str + Localization.GetTranslationForWord(Localization.GetWord("GAME_SERIES_REVENGE")), 
				serialMessages.GetRPColor());
			// Revenge clears the stored killer, as OnGameplayEnd and OnForceLeaveRequest do.
			PlayerBattleStats.killername = string.Empty;
			sound_RevengeKill = true;
		}
	}
	
	/// <summary>
	/// Plays the queued streak cues once, in a fixed order. The headshot cue plays at once ("One
	/// Shot" if it was also a one-hit kill), and each further cue is delayed 0.5 s more than the
	/// previous one. For example, headshot plus first blood plus a combo of 2 plays HeadShot at 0,
	/// FirstBlood at 0.5 s and TripleKill at 1.0 s. Flags set during the 0.1 s wait are included,
	/// and all flags are cleared at the end.
	/// </summary>
	IEnumerator PlaySounds()
	{
		if(sound_CanPlaySound)
		{
			sound_CanPlaySound = false;
			// Flags set after this wait starts, but before it ends, are still played by this run.
			yield return new WaitForSeconds(0.1f);
			
			float waitTime = 0;
			
			if(sound_HeadShoot)
			{
				if(sound_OneHitKill)
				{
					Sounds.game.PlaySound("One Shot");
				}else
				{
					Sounds.game.PlaySound("HeadShot");
				}
				
				waitTime += 0.5f;
			}
			
			if(sound_FirstBlood)
			{
				GameObject soundFirstBloodGO = Sounds.game.PlaySoundDelayedGO("FirstBlood", waitTime);
				
				waitTime += 0.5f;
				
				// waitTime has already moved past this cue, so the sound is stopped 1 s after the
				// next slot begins; FirstBlood queued at 0.5 s is stopped at 2.0 s.
				StartCoroutine(DestroySound(soundFirstBloodGO, waitTime));
			}
			
			if(sound_ComboKill)
			{
				GameObject soundComboKillGO;
				
				// Combo 1, 2 and 3 pick their own cues; any other value, including 0, plays
				// "Unstoppable".
				if(sound_combo == 1)
				{
					soundComboKillGO = Sounds.game.PlaySoundDelayedGO("DoubleKill", waitTime);
				}
				else if(sound_combo == 2)
				{
					soundComboKillGO = Sounds.game.PlaySoundDelayedGO("TripleKill", waitTime);
				}
				else if(sound_combo == 3)
				{
					soundComboKillGO = Sounds.game.PlaySoundDelayedGO("Butchery", waitTime);
				}
				else
				{
					soundComboKillGO = Sounds.game.PlaySoundDelayedGO("Unstoppable", waitTime);
				}
				waitTime += 0.5f;

				StartCoroutine(DestroySound(soundComboKillGO, waitTime));
			}
		
			if(sound_RevengeKill)
			{
				GameObject soundRevengeKillGO = Sounds.game.PlaySoundDelayedGO("Revenge", waitTime);
				
				waitTime += 0.5f;
				
				StartCoroutine(DestroySound(soundRevengeKillGO, waitTime));
			}
			
			sound_CanPlaySound = true;
			sound_FirstBlood = false;
			sound_OneHitKill = false;
			sound_HeadShoot = false;
			sound_RevengeKill = false;
			sound_ComboKill = false;
		}
	}
	
	/// <summary>
	/// Stops a delayed sound object waitTime + 1 seconds after this coroutine starts.
	/// </summary>
	IEnumerator DestroySound(GameObject sound, float waitTime)
	{
		yield return new WaitForSeconds(waitTime + 1);
		
		Sounds.game.StopSound(sound);
	}
	
	/// <summary>
	/// Set only when PrepareForDestroy got past its server-link check, so OnDestroy repeats the
	/// cleanup if an earlier call could not do it.
	/// </summary>
	bool destroyflag = false;
	/// <summary>
	/// Tutorial mode skips the black screen on leaving and goes back to matchmaking instead of the
	/// menu.
	/// </summary>
	public bool tutorial = false;
	
	/// <summary>
	/// Cleans up before the scene is unloaded. It records the last map for the menu scroll, removes
	/// this object's server subscriptions and destroys bundle-loaded assets held by static holders.
	/// Each holder is then set to null so later null checks skip it. Everything after the map
	/// switch needs the server link; without it only a warning is logged.
	/// </summary>
	void PrepareForDestroy()
	{
		StopCoroutine("GamePong");
		switch(SniperArena.gametoload)
		{
			case SniperArena.GameNames.Map01:
			{
				// These ids are the menu scroll positions for each map; an unrecognized map leaves
				// lastplayedid as it is.
				MenuMapsScroll.lastplayedid = 1;
				break;
			}
			case SniperArena.GameNames.Map02:
			{
				MenuMapsScroll.lastplayedid = 4;
				break;
			}
			case SniperArena.GameNames.Map03:
			{
				MenuMapsScroll.lastplayedid = 3;
				break;
			}
			case SniperArena.GameNames.Map04:
			{
				MenuMapsScroll.lastplayedid = 0;
				break;
			}
			case SniperArena.GameNames.Map05:
			{
				MenuMapsScroll.lastplayedid = 2;
				break;
			}
			default:
			{
				if(SniperArena.APP_DEBUGMODE)
					Debug.LogError("Map cant recognized");
				break;
			}
		}
		
		
		if(SocketServerLink.Instance != null)
		{
			SocketServerLink.Instance.OnGameLoaded -= OnGameLoaded;
			SocketServerLink.Instance.OnGameTimerTick -= OnGameTimerTick;
			SocketServerLink.Instance.OnEnemyExitRoom -= OnEnemyExitRoom;
			SocketServerLink.Instance.OnEnemyLookAtTarget -= OnEnemyLookAtTarget; //enemy look at 
			SocketServerLink.Instance.OnEnemyFire -= OnEnemyFire; //enemy shoot
			SocketServerLink.Instance.OnTakeDamage -= OnTakeDamage; //take damage
			SocketServerLink.Instance.OnRespawn -= OnRespawn;
			SocketServerLink.Instance.OnGameEnd -= OnGameEnd;
			SocketServerLink.Instance.OnUpdateStatistic -= OnUpdateStatistic;
			SocketServerLink.Instance.OnPlayerExitRoom -= OnPlayerExitRoom;
			SocketServerLink.Instance.OnSuccessLeavedGame -= OnForceLeaveResponse;
			SocketServerLink.Instance.OnVoteTimerTick -= OnVoteTimerTick;
			SocketServerLink.Instance.OnGameplayEnd -= OnGameplayEnd;
			SocketServerLink.Instance.OnRestartGame -= OnRestartGame;
			SocketServerLink.Instance.OnReloadError -= OnReloadError;
			SocketServerLink.Instance.OnKill -= OnKill;
			SocketServerLink.Instance.OnAddStatisticPlayer -= OnAddStatisticPlayer;
			SocketServerLink.Instance.OnRemoveStatisticPlayer -= OnRemoveStatisticPlayer;
			SocketServerLink.Instance.OnMapPlayers -= OnMapPlayers;
			SocketServerLink.Instance.OnGameChat -= OnGameChat;
			
			SocketServerLink.Instance.OnBonusHited -= OnBonusHited;
			SocketServerLink.Instance.OnBonusSpawned -= OnBonusSpawned;
			
			SocketServerLink.Instance.OnFirstBlood -= OnFirstBlood;
			SocketServerLink.Instance.OnHeadshoot -= OnHeadshoot;
			SocketServerLink.Instance.OnOneHitKill -= OnOneHitKill;
			SocketServerLink.Instance.OnFastKill -= OnFastKill;
			SocketServerLink.Instance.OnAssistKill -= OnAssistKill;
			SocketServerLink.Instance.OnRevengeKill -= OnRevengeKill;
			SocketServerLink.Instance.OnComboKill -= OnComboKill;
			SocketServerLink.Instance.OnVotedReplay -= OnVotedReplay;
			SocketServerLink.Instance.OnQuestProgress -= OnQuestProgress;
			
			SocketServerLink.Instance.OnBoosterOn -= OnBoosterOn;
			
			
			
			// Exceptions while freeing the weapon models are swallowed so the rest of the cleanup
			// still runs.
			try
			{
				Weapon w = Weapons.GetActiveWeapon();
				
				for(int i = 0; i < w.bundleOptions.gameModel.Count; i++)
				{
					if(w.bundleOptions.gameModel[i] != null)
					{
						// Passing true lets DestroyImmediate destroy assets, not only scene
						// instances, which objects loaded from a bundle require.
						DestroyImmediate(w.bundleOptions.gameModel[i], true);
						w.bundleOptions.gameModel[i] = null;
					}
				}
				
				if(w.bundleOptions.caseModel != null)
				{
					DestroyImmediate(w.bundleOptions.caseModel, true);
					w.bundleOptions.caseModel = null;
				}
				
			}catch(System.Exception){}
			
			if(Hands.hands.model != null)
			{
				DestroyImmediate(Hands.hands.model, true);
				Hands.hands.model = null;
			}
			
			if(EnemyCharacter.enemy.sitPrefab != null)
			{
				DestroyImmediate(EnemyCharacter.enemy.sitPrefab, true);
				EnemyCharacter.enemy.sitPrefab = null;
			}
			if(EnemyCharacter.enemy.standPrefab != null)
			{
				DestroyImmediate(EnemyCharacter.enemy.standPrefab, true);
				EnemyCharacter.enemy.standPrefab = null;
			}
			if(EnemyCharacter.enemy.lyingPrefab != null)
			{
				DestroyImmediate(EnemyCharacter.enemy.lyingPrefab, true);
				EnemyCharacter.enemy.lyingPrefab = null;
			}
			
			
			// All four map prefabs are freed whichever map was played, since any of them may still
			// be loaded.
			if(GameEnvironment.environmentGame.mapPrefab != null)
			{
				DestroyImmediate(GameEnvironment.environmentGame.mapPrefab, true);
				GameEnvironment.environmentGame.mapPrefab = null;
			}
			
			if(GameEnvironment.environmentGame2.mapPrefab != null)
			{
				DestroyImmediate(GameEnvironment.environmentGame2.mapPrefab, true);
				GameEnvironment.environmentGame2.mapPrefab = null;
			}
			
			if(GameEnvironment.environmentGame3.mapPrefab != null)
			{
				DestroyImmediate(GameEnvironment.environmentGame3.mapPrefab, true);
				GameEnvironment.environmentGame3.mapPrefab = null;
			}
			
			if(GameEnvironment.environmentGame5.mapPrefab != null)
			{
				DestroyImmediate(GameEnvironment.environmentGame5.mapPrefab, true);
				GameEnvironment.environmentGame5.mapPrefab = null;
			}
			
			// Every game and weapon sound asset is destroyed and the lists are emptied, so these
			// holders start empty the next time they are filled.
			for(int i = 0, il = Sounds.game.sounds.Count; i < il; i++)
			{
				DestroyImmediate(Sounds.game.sounds[i], true);
			}
			
			Sounds.game.sounds.Clear();
			
			for(int i = 0, il = Sounds.weapon.sounds.Count; i < il; i++)
			{
				DestroyImmediate(Sounds.weapon.sounds[i], true);
			}
			
			Sounds.weapon.sounds.Clear();
			
			foreach(Tunings.TuningBundle t in Tunings.tuningsbundle)
			{
				// Only tuning bundles with loaded textures are cleared.
				if(t.bundleOptions.tex2D.Count != 0)
				{
					for(int i = 0, il = t.bundleOptions.tex2D.Count; i < il; i++)
					{
						DestroyImmediate(t.bundleOptions.tex2D[i], true);
					}
					t.bundleOptions.tex2D.Clear();
				}
			}
			
			
			// Resets the current item selection to the weapon.
			SniperArena.currentItem = SniperArena.Items.weapon;
			
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("Clear memory complete");
			
			destroyflag = true;
		}
		else
		{
			Debug.LogWarning("SocketServer not found. On destroy event");
		}
	}
	
	/// <summary>
	/// Runs cleanup when the object is destroyed without having gone through either exit path, for
	/// example when the scene is unloaded some other way.
	/// </summary>
	void OnDestroy()
	{
		if(!destroyflag)
			PrepareForDestroy();
	}
}
