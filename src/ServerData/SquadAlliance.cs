/*
 * Holds one squad's entry in an alliance list, read field by field from a server object with no
 * presence checks.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadAlliance
{
    /// <summary>
    /// Values for status, from invited through accepted and joined to leaving.
    /// </summary>
    public const int INVITED = 0;
    public const int ACCEPTED = 1;
    public const int JOINED = 2;
    public const int LEAVING = 3;

    public int squad_id;
    public string squad_name;
    public int emblem_id;
    public int member_count;
    public int max_members;
    public long rankpoints;
    public int status;
    public long joined_time;
    public bool is_leader;

    public SquadAlliance(ISFSObject o)
    {
        squad_id = o.GetInt("squad_id");
        squad_name = o.GetUtfString("squad_name");
        emblem_id = o.GetInt("emblem_id");
        member_count = o.GetInt("member_count");
        max_members = o.GetInt("max_members");
        rankpoints = o.GetLong("rankpoints");
        status = o.GetInt("status");
        joined_time = o.GetLong("joined_time");
        is_leader = o.GetBool("is_leader");
    }
}
