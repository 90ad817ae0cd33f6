/*
 * Reads one invitation from a server object, carrying the user's profile fields together with the
 * squad's id, name and emblem; every key is read unconditionally.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadInvite
{
    public int user_id;
    public int squad_id;
    public int rankpoints;
    public int flag_id;
    public int avatar_id;
    public int emblem_id;
    public string name;
    public string squad_name;

    public SquadInvite(ISFSObject o)
    {
        user_id = o.GetInt("user_id");
        squad_id = o.GetInt("squad_id");
        rankpoints = o.GetInt("rankpoints");
        flag_id = o.GetInt("flag_id");
        avatar_id = o.GetInt("avatar_id");
        emblem_id = o.GetInt("emblem_id");
        name = o.GetUtfString("name");
        squad_name = o.GetUtfString("squad_name");
    }
}
