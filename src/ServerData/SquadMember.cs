/*
 * Reads one squad member from a server object. Squad builds its members list from these and later
 * changes status in place.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadMember
{
    public int user_id;
    public int squad_id;
    /// <summary>
    /// Ranks within a squad, a higher number meaning a higher rank, from recruit at 0 to commander
    /// at 4.
    /// </summary>
    public const int STATUS_COMMANDER = 4;
    public const int STATUS_VICE_COMMANDER = 3;
    public const int STATUS_OFFICER = 2;
    public const int STATUS_MEMBER = 1;
    public const int STATUS_RECRUIT = 0;
    public int status;
    public int rankpoints;
    public int rankpoints_squad;
    public int week_rankpoints_squad;
    public int flag_id;
    public int avatar_id;
    public string name;
    public bool is_online;
    public int t_rankpoints;

    public SquadMember(ISFSObject o)
    {
        user_id = o.GetInt("user_id");
        squad_id = o.GetInt("squad_id");
        status = o.GetInt("status");
        rankpoints = o.GetInt("rankpoints");
        rankpoints_squad = o.GetInt("rankpoints_squad");
        week_rankpoints_squad = o.GetInt("week_rankpoints_squad");
        flag_id = o.GetInt("flag_id");
        avatar_id = o.GetInt("avatar_id");
        name = o.GetUtfString("name");
        // The server key is online, not is_online.
        is_online = o.GetBool("online");
        t_rankpoints = o.GetInt("t_rankpoints");
    }
}
