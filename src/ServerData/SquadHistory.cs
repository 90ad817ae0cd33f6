/*
 * Reads one squad join and leave record from a server object; the squad name comes from the key
 * name.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadHistory
{
    public string squad_name;
    public int squad_id;
    public int join;
    public int leave;

    public SquadHistory(ISFSObject o)
    {
        squad_name = o.GetUtfString("name");
        squad_id = o.GetInt("squad_id");
        join = o.GetInt("join");
        leave = o.GetInt("leave");
    }
}
