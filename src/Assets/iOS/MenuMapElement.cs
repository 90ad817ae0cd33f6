/*
 * Drives one map tile in the menu scroll by choosing whether its play or lock button shows and
 * filling its labels. Tiles come in three kinds: war territory tiles (territory_id above zero),
 * tournament tiles, and ordinary tiles gated by player level, with a squad check in team mode.
 * Start sets up ordinary and tournament tiles once. OnEnable starts a self-restarting one-second
 * coroutine for territory and tournament tiles, and OnDisable stops it by name. Timers read the
 * shared War, Tournament, SAUser and MenuMapsScroll state against server-adjusted UTC time.
 */
using UnityEngine;
using System.Collections;


public class MenuMapElement : MonoBehaviour 
{		
	public 	string 	map_name = "";
	
	public int 		requiredLevel = 1;
	public int 		requiredStamina = 3;
	
	public tk2dTextMesh		nameMesh;
	//-------------------------------	
	
	
	public 	GameObject	image;
	
	//-------------------------------	

	// Stamina
	public 	tk2dTextMesh	staminaLabelMesh;
	public 	tk2dTextMesh	staminaValueMesh;
	
	//-------------------------------	
	
	// Level
	public 	tk2dTextMesh	levelLabelMesh;
	public 	tk2dTextMesh	levelValueMesh;
	
	//-------------------------------	
	
	public	tk2dUIItem playButton;
	public	tk2dUIItem lockButton;
	
	public tk2dSlicedSprite darkerImage;
	public tk2dSlicedSprite darkerFull;
	
	public bool forceLocked;
	
	/// <summary>
	/// Above zero marks a war territory tile, and the value is the key into War.territories.
	/// </summary>
	public int territory_id;
	
	public tk2dTextMesh squadControl;
	public tk2dTextMesh squadControlTime;
	public tk2dTextMesh income;
	
	public tk2dTextMesh toAttackText;
	/// <summary>
	/// Prime time as an HHMM integer, e.g. 2030 means 20:30, compared with the server-adjusted UTC
	/// time of day.
	/// </summary>
	public int 	prime_time;	
	public tk2dTextMesh timeText;
	
	public tk2dTextMesh bid_squad_id;
	public int 	min_bid;	
	
	public int 	attacker_squad_id;
	public tk2dTextMesh attacker_squad_text;
	
	public bool tournamentMatch; // Flag для отображения info турнирной карты
	
	public tk2dTextMesh endSeasonText;
	public tk2dTextMesh endSeasonTime;
	
	public tk2dTextMesh toBattleText;
	public tk2dTextMesh toBattleTimer;
	
	public tk2dTextMesh lastEnemyText;
	public tk2dTextMesh lastEnemyName;
	
	public tk2dTextMesh lastResultText;
	public tk2dTextMesh lastResultValue;
	
	public tk2dTextMesh lastScoreText;
	public tk2dTextMesh lastScoreValue;
	
	public tk2dTextMesh seasonBattlesText;
	public tk2dTextMesh seasonBattlesValue;
	
	public tk2dTextMesh seasonScoreText;
	public tk2dTextMesh seasonScoreValue;
	
	public tk2dTextMesh membersOnlineText;
	public tk2dTextMesh membersOnlineValue;
	
	MenuMapsScroll mms = null;
	
	public bool image_ok = false;
	
	void Start()
	{
		// Requires this tile to sit two levels under the MenuMapsScroll object. Unity calls
		// OnEnable before the first Start, so mms is still null on the first OnEnable and its
		// team-mode branch is skipped there.
		mms = transform.parent.parent.GetComponent<MenuMapsScroll>();
		
		if(territory_id > 0)
		{
// Плитки войны инициализируются в OnEnable
			return;
		}
		
		if(tournamentMatch)
		{
			// Play shows only when a tournament instance and a season end are both set; the lock
			// button shows in exactly the opposite case.
			playButton.gameObject.SetActive(Tournament.instance_id != 0 && Tournament.season_end != 0);
			lockButton.gameObject.SetActive(Tournament.instance_id == 0 || Tournament.season_end == 0);
			return;
		}
		else if(mms.type == SniperArena.BattleMode.TeamVsTeam)
		{
			if(SAUser.squad_id == 0)
			{
				playButton.gameObject.SetActive(false);
				lockButton.gameObject.SetActive(true);
				return;
			}
		}
		
		
		// Locked when the level computed from current experience is below requiredLevel or
		// forceLocked is set. The required level is written only when locked; otherwise the level
		// labels are hidden.
		if(Experience.GetLevel(Experience.Value) < requiredLevel || forceLocked)
		{
			playButton.gameObject.SetActive(false);
			lockButton.gameObject.SetActive(true);
			levelValueMesh.text = requiredLevel.ToString();
		}
		else
		{
			levelLabelMesh.gameObject.SetActive(false);
			levelValueMesh.gameObject.SetActive(false);
			playButton.gameObject.SetActive(true);
			lockButton.gameObject.SetActive(false);
		}
		
		staminaValueMesh.text = requiredStamina.ToString();
	}
	
	void OnEnable()
	{
		if(territory_id > 0)
		{
			// Started by name so that OnDisable can stop it with StopCoroutine(string).
			StartCoroutine("Tick");
		}
		else if(mms != null && mms.type == SniperArena.BattleMode.TeamVsTeam)
		{
			playButton.gameObject.SetActive(SAUser.squad_id != 0);
			lockButton.gameObject.SetActive(SAUser.squad_id == 0);
		}
		else if(tournamentMatch)
		{
			StartCoroutine("TourneyTick");
		}
	}
	
	void OnDisable()
	{
		if(territory_id > 0)
		{
			StopCoroutine("Tick");
		}
		if(tournamentMatch)
		{
			StopCoroutine("TourneyTick");
		}
	}
	
// Обновление информации по территории
	IEnumerator Tick()
	{
		// Subtracting War.server_time_delta aligns the local UTC clock with the server;
		// TourneyTick uses the same delta.
		long now_msec = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
		
		// Ticks here count from year 1 rather than 1970, but both start at midnight, so Hour,
		// Minute and Second still give the UTC time of day.
		System.DateTime now = new System.DateTime(now_msec * 10000);
		
		int hourNow = now.Hour;
		int minuteNow = now.Minute;
		int secondNow = now.Second;
		
		int hourPT = prime_time / 100;
		int minutePT = prime_time % 100;
		
		// Seconds from now until today's prime time. Example: prime_time 2030 at 19:00:00 gives
		// 73800 - 68400 = 5400, shown as 1:30:00.
		int delta = (hourPT * 3600 + minutePT * 60) - (hourNow * 3600 + minuteNow * 60 + secondNow);
		
		// With no attacker, a prime time that has passed or is within a minute rolls over to the
		// next day, e.g. -1800 becomes 84600 (23:30:00).
		if(delta <= 60 && War.territories[territory_id].attacker_squad_id == 0)
		{
			delta += 86400;
		}
		
		int hour = delta / 3600;
		int minute = (delta % 3600) / 60;
		int second = delta % 60;
		
		// Play is offered only while an attacker squad is assigned to the territory.
		playButton.gameObject.SetActive(War.territories[territory_id].attacker_squad_id != 0);
		lockButton.gameObject.SetActive(War.territories[territory_id].attacker_squad_id == 0);
		
		// Display priority is a settled result first (winner 2 shows captured, any other positive
		// value defended), then an active attack, then the countdown; the first two blank the
		// timer.
		if(War.territories[territory_id].winner > 0)
		{
			if(War.territories[territory_id].winner == 2)
			{
				toAttackText.text = Localization.GetTranslationForWord(Localization.GetWord("WAR_TERRITORY_CAPTURED"));
			}
			else
			{
				toAttackText.text = Localization.GetTranslationForWord(Localization.GetWord("WAR_TERRITORY_DEFENDED"));
			}
			timeText.text = "";
		}
		else if(War.territories[territory_id].attacker_squad_id != 0)
		{
			toAttackText.text = Localization.GetTranslationForWord(Localization.GetWord("HOLDS_ATTACK"));
			timeText.text = "";
		}
		else
		{
			if(delta < 0)
			{
				hour = 0;
				minute = 0;
				second = 0;
			}
			toAttackText.text = Localization.GetTranslationForWord(Localization.GetWord("TO_ATTACK"));
			// Hours are not padded while minutes and seconds use two digits, e.g. 1:05:09.
			timeText.text =  "" + hour + ":" + string.Format("{0:00}", minute) + ":" + string.Format("{0:00}", second);
		}
		
		yield return new WaitForSeconds(1.0f);
		// Restarts itself by name after one second instead of looping, so the tile refreshes once
		// per second until OnDisable stops it.
		StartCoroutine("Tick");
	}

// Обновление информации по турниру
	IEnumerator TourneyTick()
	{
		long now_msec = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
		
		System.DateTime now = new System.DateTime(now_msec * 10000);
		
		int dayNow = now.Day;
		int hourNow = now.Hour;
		int minuteNow = now.Minute;
		int secondNow = now.Second;		
		
		// MenuMapsScroll.match_time is a static HHMM match time shared by every tournament tile.
		int hourPT = MenuMapsScroll.match_time / 100;
		int minutePT = MenuMapsScroll.match_time % 100;
		
		
 		int delta = (hourPT * 3600 + minutePT * 60) - (hourNow * 3600 + minuteNow * 60 + secondNow);
		
		// For up to one hour after match time, delta stays negative and is clamped to 0:00:00
		// below. Beyond that it counts toward the next day's match, e.g. -5400 becomes 81000
		// (22:30:00).
		if(delta <= -3600)
			delta += (86400);
			
		int hour = delta / 3600;
		int minute = (delta % 3600) / 60;
		int second = delta % 60;
		
		
		if(delta < 0)
		{
			hour = 0;
			minute = 0;
			second = 0;
		}
		
		playButton.gameObject.SetActive(Tournament.instance_id != 0 && Tournament.season_end != 0);
		lockButton.gameObject.SetActive(Tournament.instance_id == 0 || Tournament.season_end == 0);
		
		toBattleText.text = Localization.GetTranslationForWord(Localization.GetWord("TO_BATTLE"));
		// The countdown, the season block and the stats block all require a squad and a nonzero
		// match time; otherwise they show N/A or stay blank.
		if(SAUser.squad_id != 0 && MenuMapsScroll.match_time != 0)
		{
			toBattleTimer.text = "" + hour + ":" + string.Format("{0:00}", minute) + ":" + string.Format("{0:00}", second);
		}
		else
		{
			toBattleTimer.text = "N/A";
		}
		
		
		
		if(SAUser.squad_id != 0 && MenuMapsScroll.match_time != 0)
		{
			if(Tournament.season_end != 0)
			{
				endSeasonText.text = Localization.GetTranslationForWord(Localization.GetWord("SEASON_END"));
				
				
				// Remaining milliseconds, clamped at zero, are turned into a DateTime so that Day
				// - 1 gives whole days and Hour/Minute/Second give the rest. Example: 90061000 ms
				// is 1 day 01:01:01, shown as the day count, its word, then 1:01:01.
				long end_msec = Tournament.season_end - now_msec;
				if(end_msec < 0)
					end_msec = 0;
				
				System.DateTime season_end = new System.DateTime(end_msec * 10000);
				
				int dayEnd = season_end.Day - 1;
				int hourEnd = season_end.Hour;
				int minuteEnd = season_end.Minute;
				int secondEnd = season_end.Second;
				
				if(dayEnd > 0)
				{
					// Words.GetNumEnding picks one of the three day-word forms by count. When
					// there are zero days the count is left out, leaving only a leading space
					// before the time.
					endSeasonTime.text = "" + dayEnd + " " + 
					Words.GetNumEnding(dayEnd, 
					new string[]{Localization.GetTranslationForWord(Localization.GetWord("TIME_DAY")), 
					Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS2")), 
					Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS5"))});
				}
				else
				{
					endSeasonTime.text = "";
				}
				
				endSeasonTime.text = endSeasonTime.text + " " + hourEnd + ":" + string.Format("{0:00}", minuteEnd) + ":" + string.Format("{0:00}", secondEnd);
			}
			else if(Tournament.season_end == 0 && Tournament.season_start != 0)
			{
				endSeasonText.text = Localization.GetTranslationForWord(Localization.GetWord("SEASON_START"));
				
				long end_msec = Tournament.season_start - now_msec;
				if(end_msec < 0)
					end_msec = 0;
				
				System.DateTime season_end = new System.DateTime(end_msec * 10000);
				
				int dayEnd = season_end.Day - 1;
				int hourEnd = season_end.Hour;
				int minuteEnd = season_end.Minute;
				int secondEnd = season_end.Second;
				
				
				if(dayEnd > 0)
				{
					endSeasonTime.text = "" + dayEnd + " " + 
					Words.GetNumEnding(dayEnd, 
					new string[]{Localization.GetTranslationForWord(Localization.GetWord("TIME_DAY")), 
					Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS2")), 
					Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS5"))});
				}
				else
				{
					endSeasonTime.text = "";
				}
				
				endSeasonTime.text = endSeasonTime.text + " " + hourEnd + ":" + string.Format("{0:00}", minuteEnd) + ":" + string.Format("{0:00}", secondEnd);
			}
			else
			{
				endSeasonText.text = Localization.GetTranslationForWord(Localization.GetWord("SEASON_END_INFO"));
				endSeasonTime.text = "";
			}
		}
		else
		{
			endSeasonText.text = "";
			endSeasonTime.text = "";
		}
		
		lastEnemyText.text = Localization.GetTranslationForWord(Localization.GetWord("LAST_ENEMY"));
		
		lastResultText.text = Localization.GetTranslationForWord(Localization.GetWord("LAST_RESULT"));
		
		lastScoreText.text = Localization.GetTranslationForWord(Localization.GetWord("LAST_SCORE"));
		
		seasonBattlesText.text = Localization.GetTranslationForWord(Localization.GetWord("SEASON_BATTLES"));
		
		seasonScoreText.text = Localization.GetTranslationForWord(Localization.GetWord("SEASON_SCORE"));
		
		membersOnlineText.text = Localization.GetTranslationForWord(Localization.GetWord("MEMBERS_ONLINE"));
		
		if(SAUser.squad_id != 0 && MenuMapsScroll.match_time != 0)
		{
			// A null enemy name leaves the label's previous text in place.
			if(Tournament.last_enemy_squad_name != null)
			{
				lastEnemyName.text = Tournament.last_enemy_squad_name;
			}
			
			// Result and score are written only after at least one tournament battle. A negative
			// result is a defeat and keeps its own minus sign; otherwise a plus is prefixed.
			if(Tournament.t_battles != 0)
			{
				if(Tournament.last_enemy_result < 0)
				{
					lastResultValue.text = Localization.GetTranslationForWord(Localization.GetWord("LAST_DEFEAT"));
					lastScoreValue.text = Tournament.last_enemy_result.ToString();
				}
				else
				{
					lastResultValue.text = Localization.GetTranslationForWord(Localization.GetWord("LAST_VICTORY"));
					lastScoreValue.text = "+" + Tournament.last_enemy_result.ToString();
				}
			}
			
			seasonBattlesValue.text = Tournament.t_wins.ToString() + "/" + Tournament.t_battles.ToString();
			
			seasonScoreValue.text = Tournament.mmr.ToString();
			
			// Zero online members shows N/A rather than 0.
			if(SAUser.squad.GetOnlineMembersCount() != 0)
			{
				membersOnlineValue.text = SAUser.squad.GetOnlineMembersCount().ToString();
			}
			else
			{
				membersOnlineValue.text = "N/A";
			}
		}
		else
		{
			lastEnemyName.text = "N/A";
			lastResultValue.text = "N/A";
			lastScoreValue.text = "N/A";
			seasonBattlesValue.text = "N/A";
			seasonScoreValue.text = "N/A";
			membersOnlineValue.text = "N/A";
		}
		
		yield return new WaitForSeconds(1.0f);
		// Same one-second self-restart as Tick, stopped by name in OnDisable.
		StartCoroutine("TourneyTick");
	}
	
	
}
