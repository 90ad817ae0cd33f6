/*
 * Static store of a player's profile as last sent by the server. Setup overwrites every field from
 * one SFS object. It also replaces each list with a new instance, so code holding an old list
 * keeps the earlier data. need_refresh starts true, and only Setup clears it.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public static class PlayerProfile
{
	/// <summary>
	/// Record and statistics for one weapon. parts is an empty array until Setup assigns the
	/// server's int array.
	/// </summary>
	public class Weapon
	{
		public int type;
		public int camo_type;
		public int[] parts = new int[0];
		public bool active;
		public int battles;
		public int wins;
		public int kills;
		public int shots;
		public int hits;
		public int headshots;

		public float Accuracy
		{
			// Hit percentage: 30 hits from 120 shots gives 25. With no shots it returns 0 instead
			// of dividing by zero.
			get { return shots > 0 ? 100f * hits / shots : 0f; }
		}
	}

	public class Helmet
	{
		public int type;
		public int camo_type;
		public int aero_type;
		public int[] parts = new int[0];
		public bool active;
		public int battles;
		public int helmet_hits;
		public int ir_time;
	}

	/// <summary>
	/// Has no fields. Setup adds one per entry of last_battles, so only the number of recent
	/// battles is kept.
	/// </summary>
	public class Battle
	{
	}

	public static bool need_refresh = true;

	public static int user_id;
	public static string name = string.Empty;
	public static int avatar_id;
	public static int flag_id;
	public static int rankpoints;

	public static int squad_id;
	public static string squad_name = string.Empty;
	public static int squad_emblem;
	public static int squad_status;

	public static int battles;
	public static int wins;
	public static int kills;
	public static int headkills;
	public static int shots;
	public static int hits;
	public static int achievements;
	public static int rating_pos;
	public static int best_rating_pos;
	public static int cup_1;
	public static int cup_2;
	public static int cup_3;
	public static int cup_3_counter;
	public static int cup_4;
	public static int profile_views;

	public static List<Weapon> weapons = new List<Weapon>();
	public static List<Helmet> helmets = new List<Helmet>();
	public static List<Battle> last_battles = new List<Battle>();
	public static List<SquadHistory> squad_history = new List<SquadHistory>();
	public static List<int> invited_members = new List<int>();
	public static List<int> squad_invites = new List<int>();

	public static float Accuracy
	{
		// Same hit percentage as Weapon.Accuracy, but over the whole profile.
		get { return shots > 0 ? 100f * hits / shots : 0f; }
	}

	public static bool IsInvitedToSquad(int squad)
	{
		// Checks the id against squad_invites as last loaded by Setup.
		return squad_invites.Contains(squad);
	}

	public static void Setup(ISFSObject o)
	{
		user_id = o.GetInt("user_id");
		name = o.GetUtfString("name");
		avatar_id = o.GetInt("avatar_id");
		flag_id = o.GetInt("flag_id");
		rankpoints = o.GetInt("rankpoints");

		squad_id = o.GetInt("squad_id");
		// squad_name is only read when squad_id is not 0. Without a squad it is set to empty.
		squad_name = squad_id != 0 ? o.GetUtfString("squad_name") : string.Empty;
		squad_emblem = o.GetInt("squad_emblem");
		squad_status = o.GetInt("squad_status");

		battles = o.GetInt("battles");
		wins = o.GetInt("wins");
		kills = o.GetInt("kills");
		headkills = o.GetInt("headkills");
		shots = o.GetInt("shots");
		hits = o.GetInt("hits");
		achievements = o.GetInt("achievements");
		rating_pos = o.GetInt("rating_pos");
		best_rating_pos = o.GetInt("best_rating_pos");
		cup_1 = o.GetInt("cup_1");
		cup_2 = o.GetInt("cup_2");
		cup_3 = o.GetInt("cup_3");
		cup_3_counter = o.GetInt("cup_3_counter");
		cup_4 = o.GetInt("cup_4");
		profile_views = o.GetInt("profile_views");

		// A new list is built instead of calling Clear, so earlier references to weapons still see
		// the previous profile.
		weapons = new List<Weapon>();
		// Setup expects the weapons, helmets, last_battles and squad_history arrays to be present,
		// because foreach over a null array throws.
		foreach (ISFSObject w in o.GetSFSArray("weapons"))
		{
			Weapon weapon = new Weapon();
			weapon.type = w.GetInt("type");
			weapon.camo_type = w.GetInt("camo_type");
			weapon.parts = w.GetIntArray("parts");
			weapon.active = w.GetBool("active");
			weapon.battles = w.GetInt("battles");
			weapon.wins = w.GetInt("wins");
			weapon.kills = w.GetInt("kills");
			weapon.shots = w.GetInt("shots");
			weapon.hits = w.GetInt("hits");
			weapon.headshots = w.GetInt("headshots");
			weapons.Add(weapon);
		}

		helmets = new List<Helmet>();
		foreach (ISFSObject h in o.GetSFSArray("helmets"))
		{
			Helmet helmet = new Helmet();
			helmet.type = h.GetInt("type");
			helmet.camo_type = h.GetInt("camo_type");
			helmet.aero_type = h.GetInt("aero_type");
			helmet.parts = h.GetIntArray("parts");
			helmet.active = h.GetBool("active");
			helmet.battles = h.GetInt("battles");
			helmet.helmet_hits = h.GetInt("helmet_hits");
			helmet.ir_time = h.GetInt("ir_time");
			helmets.Add(helmet);
		}

		last_battles = new List<Battle>();
		// The entry's content is not read; only one empty Battle per entry is added.
		foreach (ISFSObject b in o.GetSFSArray("last_battles"))
			last_battles.Add(new Battle());

		squad_history = new List<SquadHistory>();
		foreach (ISFSObject s in o.GetSFSArray("squad_history"))
			squad_history.Add(new SquadHistory(s));

		// new List copies the int arrays, so later changes to these lists don't touch the SFS
		// data.
		invited_members = new List<int>(o.GetIntArray("invited_members"));
		squad_invites = new List<int>(o.GetIntArray("squad_invites"));

		// Cleared last, so need_refresh only becomes false after Setup has read everything. An
		// exception partway through leaves it unchanged.
		need_refresh = false;
	}
}
