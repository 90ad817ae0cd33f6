/*
 * Builds a squad's state from a server object and answers questions about its members and its
 * alliance ties. Only the constructor fills the fields; after that, OnChangeMemberStatus is the
 * only state change, and it updates one member's status in place. Alliance role comes from two
 * fields read together. alliance_id names the squad this one joined, and alliance_members lists
 * the squads that joined this one when it leads. IsInAllianceWith also reads the shared
 * ServerData.squad_alliances table, keyed by alliance id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class Squad
{
    public int id;
    public string name;
    public string description;
    public long rankpoints;
    public int week_rankpoints;
    public int emblem_id;
    public int wins;
    /// <summary>
    /// Status codes for status; GetStatusText maps 0, 1 and 2 to their names and every other value
    /// to the dismissed name.
    /// </summary>
    public const int STATUS_DISMISSED = 3;
    public const int STATUS_CLOSED = 2;
    public const int STATUS_OPEN = 1;
    public const int STATUS_MODERATED = 0;
    public int status;
    public int max_members;
    public int position;
    public int cup_2;
    public int cup_4;
    public int alliance_id;
    public string alliance_name;
    public int alliance_emblem_id;
    /// <summary>
    /// Squad ids in an alliance this squad leads; filled from the server only when alliance_id is
    /// 0, otherwise empty, and never null after construction.
    /// </summary>
    public List<int> alliance_members;
    public int pending_alliance_id;
    public int t_min_status;
    public int t_mmr;
    public int t_battles;
    public int t_wins;
    public int t_rankpoints;
    public int t_total_rankpoints;
    public int t_best_place;
    /// <summary>
    /// Member details, or null placeholders when the server sent only a count.
    /// </summary>
    public List<SquadMember> members;
    public List<int> emblems;

    public Squad(ISFSObject o)
    {
        id = o.GetInt("id");
        name = o.GetUtfString("name");
        // description, week_rankpoints and position are optional keys: when absent the field gets
        // an empty string or 0 and the key is not read.
        description = o.ContainsKey("description") ? o.GetUtfString("description") : string.Empty;
        rankpoints = o.GetLong("rankpoints");
        week_rankpoints = o.ContainsKey("week_rankpoints") ? o.GetInt("week_rankpoints") : 0;
        emblem_id = o.GetInt("emblem_id");
        wins = o.GetInt("wins");
        cup_2 = o.GetInt("cup_2");
        cup_4 = o.GetInt("cup_4");
        status = o.GetInt("status");
        t_min_status = o.GetInt("t_min_status");
        max_members = o.GetInt("max_members");
        position = o.ContainsKey("position") ? o.GetInt("position") : 0;
        members = new List<SquadMember>();
        if (o.ContainsKey("members"))
        {
            ISFSArray mm = o.GetSFSArray("members");
            foreach (ISFSObject sf in mm)
            {
                members.Add(new SquadMember(sf));
            }
        }
        else
        {
            // Only a count was sent, so the list is padded with that many nulls; for a count of 5,
            // members.Count is 5 but the entries carry no data.
            int members_count = o.GetInt("member_count");
            for (int i = 0; i < members_count; i++)
            {
                members.Add((SquadMember)null);
            }
        }
        if(o.ContainsKey("emblems"))
        {
            emblems = new List<int>(o.GetIntArray("emblems"));
        }
        else
        {
            emblems = new List<int>();
        }
        if (o.ContainsKey("alliance_id"))
        {
            alliance_id = o.GetInt("alliance_id");
            alliance_name = o.GetUtfString("alliance_name");
            alliance_emblem_id = o.GetInt("alliance_emblem_id");
            // A zero alliance_id means this squad joined no other squad's alliance, so it may lead
            // one and its joined squads are read; a joined squad keeps an empty list.
            if (alliance_id == 0)
            {
                alliance_members = new List<int>(o.GetIntArray("alliance_members"));
            }
            else
            {
                alliance_members = new List<int>();
            }
            pending_alliance_id = o.GetInt("pending_alliance_id");
        }
        else
        {
            // With no alliance data the squad stands alone: ids 0, an empty list, and its own name
            // copied into alliance_name.
            alliance_id = 0;
            alliance_emblem_id = 0;
            alliance_name = name;
            alliance_members = new List<int>();
            pending_alliance_id = 0;
        }
        t_mmr = o.GetInt("t_mmr");
        t_battles = o.GetInt("t_battles");
        t_wins = o.GetInt("t_wins");
        t_rankpoints = o.GetInt("t_rankpoints");
        t_total_rankpoints = o.GetInt("t_total_rankpoints");
        t_best_place = o.GetInt("t_best_place");
    }

    public void OnChangeMemberStatus(int user_id, int status)
    {
        // Unknown user ids are ignored, and only the first member with that id is changed.
        SquadMember na = members.Find(m1 => m1.user_id == user_id);
        if (na != null)
            na.status = status;
    }

    public SquadMember FindMember(int id)
    {
        foreach (SquadMember m in members)
        {
            if (m.user_id == id)
                return m;
        }
        return null;
    }

    public string GetStatusText()
    {
        if (status == STATUS_MODERATED)
        {
            return "STATUS_MODERATED";
        }
        else if (status == STATUS_OPEN)
        {
            return "STATUS_OPEN";
        }
        else if (status == STATUS_CLOSED)
        {
            return "STATUS_CLOSED";
        }
        else
        {
            return "STATUS_DISMISSED";
        }
    }

    /// <summary>
    /// Exactly one of IsAllianceLeader, IsAllianceMember and IsFreeFromAlliance holds for any
    /// squad, since they split on alliance_id being zero and then on the list being empty.
    /// </summary>
    public bool IsAllianceLeader()
    {
        return (alliance_id == 0 && alliance_members.Count > 0);
    }

    public bool IsAllianceMember()
    {
        return (alliance_id != 0);
    }

    public bool IsFreeFromAlliance()
    {
        return (alliance_id == 0 && alliance_members.Count == 0);
    }

    /// <summary>
    /// True for its own id, the squad it joined and squads that joined it. Otherwise, when it has
    /// joined one, the list stored for alliance_id decides. Example: squad 7 with alliance_id 3 and
    /// squad_alliances[3] holding 5, 7 and 9 returns true for 9 only through that lookup.
    /// </summary>
    public bool IsInAllianceWith(int squad_id)
    {
        if (squad_id == id || alliance_id == squad_id || alliance_members.Contains(squad_id))
            return true;
        List<int> alliance;
        if (alliance_id != 0 && ServerData.squad_alliances.TryGetValue(alliance_id, out alliance))
        {
            return alliance.Contains(squad_id);
        }
        return false;
    }

    /// <summary>
    /// Eligibility rests only on cup_2 being nonzero.
    /// </summary>
    public bool CanBeLeaderOfAlliance()
    {
        return (cup_2 != 0);
    }

    public int GetOnlineMembersCount()
    {
        int count = 0;
        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].is_online)
                count++;
        }
        return count;
    }
}
