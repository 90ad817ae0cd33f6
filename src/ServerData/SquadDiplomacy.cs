/*
 * Reads a squad's alliance standing and its list of alliance entries from a server object. The
 * current alliance fields are always read. The pending ones are read only when pending_alliance_id
 * is nonzero. Each element of the alliances array becomes a SquadAlliance.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class SquadDiplomacy
{
    public int alliance_id;
    public string alliance_name;
    public int alliance_emblem_id;
    public int pending_alliance_id;
    public string pending_alliance_name;
    public int pending_alliance_emblem_id;
    public int member_status;
    public long joined_time;
    public List<SquadAlliance> alliances = new List<SquadAlliance>();

    public SquadDiplomacy(ISFSObject o)
    {
        alliance_id = o.GetInt("alliance_id");
        alliance_name = o.GetUtfString("alliance_name");
        alliance_emblem_id = o.GetInt("alliance_emblem_id");
        pending_alliance_id = o.GetInt("pending_alliance_id");
        // A zero pending id means no pending alliance, so its name and emblem become empty and 0
        // without reading those keys.
        if (pending_alliance_id != 0)
        {
            pending_alliance_name = o.GetUtfString("pending_alliance_name");
            pending_alliance_emblem_id = o.GetInt("pending_alliance_emblem_id");
        }
        else
        {
            pending_alliance_name = string.Empty;
            pending_alliance_emblem_id = 0;
        }
        member_status = o.GetInt("member_status");
        joined_time = o.GetLong("joined_time");
        ISFSArray alli = o.GetSFSArray("alliances");
        // Entries are appended, so the list keeps the array's order.
        for (int i = 0; i < alli.Size(); i++)
        {
            SquadAlliance sf = new SquadAlliance(alli.GetSFSObject(i));
            alliances.Add(sf);
        }
    }
}
