/*
 * Holds a request to join a squad, read either from a server object or built from just a user id
 * and a squad id.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadRequest
{
    public int user_id;
    public int squad_id;
    public int rankpoints;
    public int flag_id;
    public int avatar_id;
    public string name;

	public SquadRequest(ISFSObject o)
    {
        user_id = o.GetInt("user_id");
        squad_id = o.GetInt("squad_id");
        rankpoints = o.GetInt("rankpoints");
        flag_id = o.GetInt("flag_id");
        avatar_id = o.GetInt("avatar_id");
        name = o.GetUtfString("name");
    }

    /// <summary>
    /// Leaves rankpoints, flag_id and avatar_id at 0 and name null.
    /// </summary>
    public SquadRequest(int _user_id, int _squad_id)
    {
        user_id = _user_id;
        squad_id = _squad_id;
    }
}
