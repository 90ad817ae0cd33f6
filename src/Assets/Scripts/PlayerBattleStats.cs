/// <summary>
/// Holds one player's entry on the battle scoreboard. Static members keep a fixed-size array of all
/// players, the killer's name and index, and the winning team. Init sizes the array, AddPlayer
/// fills free slots, and Sort orders the array for display; sorting moves players, so killer_id is
/// looked up again after each sort.
/// </summary>
public class PlayerBattleStats
{
	public string username = string.Empty;
	public string nickname = string.Empty;
	public int flag;
	
	public int rankpointscurrent;
	public int rankpointsall;
	public int kills;	
	public int deaths;
	public bool myself;
	public int[] cups;
	public bool is_veteran;
	public int avatar_id;

	public string weaponname = string.Empty;

	public int weapon_camo;
	public int weapon_handling;

	public string helmetname = string.Empty;
	public int helmet_camo;
	public int helmet_aero;

	public int last_booster_time;

	// Squads
	public int team;
	public string squad_name = string.Empty;

	/// <summary>
	/// Slots may be null; a null slot or one with an empty username counts as free.
	/// </summary>
	public static PlayerBattleStats[] players;
	
	public static string killername;
	public static int killer_id;
	public static int team_winner;

	public PlayerBattleStats()
	{
		
	}
	public static void Init(int count)
	{
		players = new PlayerBattleStats[count];
	}
	public static void Sort()
	{
		// Mode 0 ranks everyone by current rank points, highest first, breaks ties by nickname,
		// and puts null slots last.
		if(SniperArena.battle_mode == 0)
			System.Array.Sort(players, delegate(PlayerBattleStats a, PlayerBattleStats b) 
			                   {
									if(a==null && b!= null) return 1;
									if(b==null && a!= null) return -1;
									if(a==null && b== null) return 0;
									if(a.rankpointscurrent < b.rankpointscurrent) return 1;
									if(a.rankpointscurrent > b.rankpointscurrent) return -1;
									return a.nickname.CompareTo(b.nickname);
								} );
		else
		{
			// Indexed by team number, so team must be 0, 1 or 2; team 1 wins a tie with team 2.
			int[] teams = {0, 0, 0};
			for(int i = 0; i < players.Length; i++)
			{
				if(players[i]==null) continue;
				teams[players[i].team] += players[i].rankpointscurrent;
			}
			if(teams[1] >= teams[2])
				team_winner = 1;
			else
				team_winner = 2;
			System.Array.Sort(players, delegate(PlayerBattleStats a, PlayerBattleStats b) 
			{						
				if(a==null && b!= null) return 1;
				if(b==null && a!= null) return -1;
				if(a==null && b== null) return 0;
				// The winning team's players sort first, then players within each team sort by
				// points and nickname.
				if(a.team==team_winner && b.team!=team_winner) return -1;
				if(a.team!=team_winner && b.team==team_winner) return 1;
				if(a.rankpointscurrent < b.rankpointscurrent) return 1;
				if(a.rankpointscurrent > b.rankpointscurrent) return -1;
				return a.nickname.CompareTo(b.nickname);
			} );
		}
		// Indices have changed, so the killer's index is found again by name.
		killer_id = GetPlayerIDByName(killername);
	}
	
	public static int GetPlayerIDByName(string name)
	{
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i]!=null && players[i].username == name) return i;
		}
		return -1;
	}

	public static int AddPlayer(string name)
	{
		for (int i = 0; i < players.Length; i++)
		{
			// Returns the index of the first free slot, or -1 when every slot is taken; the player
			// is marked as the local one when the username equals the device ID.
			if (players[i] == null || players[i].username == string.Empty)
			{
				players[i] = new PlayerBattleStats();
				players[i].username = name;
				if (players[i].username == SAUser.DEVICE_ID)
				{
					players[i].myself = true;
				}
				return i;
			}
		}
		return -1;
	}
	public static void ResetPlayer(int id)
	{
		players[id] = new PlayerBattleStats();
	}

	public static void SetKiller(string name)
	{
		killername = name;
		killer_id = GetPlayerIDByName(name);
	}
	public static void ResetKiller()
	{
		// Only the index is cleared; killername stays, so the next Sort finds the killer again if
		// that player is still present.
		killer_id = -1;
	}
}
