/*
 * Keeps the current tournament state in static fields that the whole game shares. UpdateInfo fills
 * them from a server SFSObject and Reset clears the instance and territory. UpdateInfo also resets
 * the war clock offset, copies enemy data only while the instance id is positive, and zeroes the
 * last-enemy id when that key is absent. EndBattle writes a battle outcome into the stored
 * territory.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class Tournament
{
	public static int instance_id;	
	public static int mmr;
	public static int registration;
	
	public static int enemy_squad_id;
	public static string enemy_squad_name;
	public static int enemy_emblem_id;
	
	public static int last_enemy_squad_id;
	public static string last_enemy_squad_name;
	public static int last_enemy_emblem_id;
	public static int last_enemy_result;
	
	public static long season_start;
	public static long season_end;
	
	public static int t_battles;
	public static int t_wins;
	public static WarTerritory territory;
	public static int winner;
	
	
	public static void Reset()
	{
		instance_id = 0;
		territory = null;
	}
	
	public static void UpdateInfo(ISFSObject o)
	{
		// The offset is local UTC milliseconds minus server milliseconds; for example, local
		// 1000500 and server 1000000 give 500.
		War.server_time_delta = Util.GetUTCUnixTimeMSecs() - o.GetLong("server_time");
		mmr = o.GetInt("mmr");
		registration = o.GetInt("registration");
		instance_id = o.GetInt("instance_id");
		t_battles = o.GetInt("t_battles");
		t_wins = o.GetInt("t_wins");
		// When no instance is active, the enemy fields keep their earlier values.
		if(instance_id > 0)
		{
			enemy_squad_id = o.GetInt("enemy_squad_id");
			enemy_squad_name = o.GetUtfString("enemy_squad_name");
			enemy_emblem_id = o.GetInt("enemy_emblem_id");
			winner = o.GetInt("winner");
		}
		
		if(o.ContainsKey("last_enemy_squad_id")) 
		{
			last_enemy_squad_id = o.GetInt("last_enemy_squad_id");
			last_enemy_squad_name = o.GetUtfString("last_enemy_squad_name");
			last_enemy_emblem_id = o.GetInt("last_enemy_emblem_id");
			last_enemy_result = o.GetInt("last_enemy_result");
		}
		else
		{
			// Only the id is cleared, so check it before reading the other last-enemy fields.
			last_enemy_squad_id = 0;
		}
		
		
		season_start = o.GetLong("season_start");
		season_end = o.GetLong("season_end");
		if(season_end != 0)
		{
			// Multiplying by 10000 turns milliseconds into DateTime ticks.
			Debug.Log("Tournament season active until "+new System.DateTime(season_end*10000));
		}
	}
	
	public static void EndBattle(ISFSObject o)
	{			
		int territory_id = o.GetInt("territory_id");
		
		// Reset leaves territory null, so it must be assigned before this runs.
		WarTerritory t = territory;
		t.attacker_squad_id = 0;
		t.attacker_squad_name = string.Empty;
		t.owner_squad_id = o.GetInt("owner_id");
		t.owner_squad_name = o.GetUtfString("owner_name");
		t.winner = 0;
	}
}
