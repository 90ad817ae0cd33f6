/*
 * Keeps the client's copy of territory-war state, which arrives from the server as SFS objects.
 * Setup must run first. It rebuilds the static territories map, keyed by territory id. UpdateBids,
 * StartBattle and EndBattle then index that map directly, so an id missing from it throws
 * KeyNotFoundException. UpdateBids also records the gap between the local clock and server time,
 * and WarNode's timer methods subtract it to get "now" on the server's clock. UpdateNodes sends
 * node updates either to a per-instance copy held in Tournament.territory or to the shared map
 * entry.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System.Collections.Generic;

public class War
{
    /// <summary>
    /// Local time minus server time, in milliseconds, recomputed on every UpdateBids and 0 before
    /// the first one. Example: local 1,000,500 and server 1,000,000 give 500, so local time minus
    /// 500 is the server's view of now.
    /// </summary>
    public static long server_time_delta = 0;
    public static Dictionary<int, WarTerritory> territories = new Dictionary<int, WarTerritory>();

    public static void Setup(ISFSObject o)
    {
        // The map is replaced rather than cleared, so any code still holding the old dictionary
        // keeps seeing the old entries.
        territories = new Dictionary<int, WarTerritory>();

        ISFSArray new_territories = o.GetSFSArray("territories");

        for (int i = 0; i < new_territories.Count; i++)
        {
            WarTerritory t = new WarTerritory(new_territories.GetSFSObject(i));
            // Dictionary.Add throws ArgumentException if two territories in the message share an
            // id.
            territories.Add(t.id, t);
        }
    }

    public static void UpdateBids(ISFSObject oo)
    {
        ISFSArray bids = oo.GetSFSArray("bids");
        server_time_delta = Util.GetUTCUnixTimeMSecs() - oo.GetLong("server_time");
        for (int i = 0; i < bids.Count; i++)
        {
            ISFSObject b = bids.GetSFSObject(i);
            // Throws for a territory id that the last Setup did not deliver.
            WarTerritory t = territories[b.GetInt("territory_id")];
            t.bid_squad_id = b.GetInt("squad_id");
            t.bid_squad_name = b.GetUtfString("squad_name");
            t.bid_value = b.GetInt("value");
            t.bid_up = b.GetInt("bid_up");
            t.attacker_squad_id = b.GetInt("attacker_id");
            t.attacker_squad_name = b.GetUtfString("attacker_name");
            t.winner = b.GetInt("winner");
        }
    }

    public static void UpdateNodes(ISFSObject o)
    {
        int territory_id = o.GetInt("territory_id");
        // A nonzero instance_id sends the update to Tournament.territory instead of the map entry.
        // That copy is built from the shared territory on first use, or when the update names a
        // different territory.
        if (o.ContainsKey("instance_id") && o.GetInt("instance_id") != 0)
        {
            if (Tournament.territory == null || Tournament.territory.id != territory_id)
            {
                // Unlike the else branch, this indexer is not guarded by ContainsKey, so an
                // unknown id throws here.
                Tournament.territory = new WarTerritory(territories[territory_id]);
            }
            Tournament.territory.instance_id = o.GetInt("instance_id");
            Tournament.territory.UpdateNodes(o);
        }
        else
        {
            // Updates without an instance for unknown territories are ignored.
            if (territories.ContainsKey(territory_id))
                territories[territory_id].UpdateNodes(o);
        }
    }

    public static void StartBattle(ISFSObject o)
    {
        int territory_id = o.GetInt("territory_id");
        WarTerritory t = territories[territory_id];
        t.attacker_squad_id = o.GetInt("attacker_id");
        t.attacker_squad_name = o.GetUtfString("attacker_name");
    }

    public static void EndBattle(ISFSObject o)
    {
        int territory_id = o.GetInt("territory_id");
        WarTerritory t = territories[territory_id];
        // Clears the attacker and winner and records the new owner; the bid fields are left as
        // they were.
        t.attacker_squad_id = 0;
        t.attacker_squad_name = string.Empty;
        t.owner_squad_id = o.GetInt("owner_id");
        t.owner_squad_name = o.GetUtfString("owner_name");
        t.winner = 0;
    }
}

/// <summary>
/// Link between two node ids of one territory, built either as a field-by-field copy or from a
/// server SFS object.
/// </summary>
public class WarConnection
{
    public int id;
    public int territory_id;
    public int node_1;
    public int node_2;

    public WarConnection(WarConnection wc)
    {
        this.id = wc.id;
        this.territory_id = wc.territory_id;
        this.node_1 = wc.node_1;
        this.node_2 = wc.node_2;
    }

    public WarConnection(ISFSObject o)
    {
        id = o.GetInt("id");
        territory_id = o.GetInt("territory_id");
        node_1 = o.GetInt("node_1");
        node_2 = o.GetInt("node_2");
    }
}

/// <summary>
/// Map node of a territory. The SFS constructor fills only the first block of fields; the timer and
/// count fields keep their defaults (0) until set elsewhere, and the copy constructor copies both
/// blocks.
/// </summary>
public class WarNode
{
    public int id;
    public int territory_id;
    public int x;
    public int y;
    public int owner;
    public bool is_base;
    public string map;

    /// <summary>
    /// Per the timer methods, the *_timer fields are durations in seconds, and the *_start fields
    /// are server-clock timestamps in milliseconds, where 0 means none.
    /// </summary>
    public int battle_timer;
    public int cooldown_timer;
    public long battle_start;
    public long cooldown_start;
    public int attackers_count;
    public int defenders_count;
    public int score;

    public WarNode(WarNode wn)
    {
        id = wn.id;
        territory_id = wn.territory_id;
        x = wn.x;
        y = wn.y;
        owner = wn.owner;
        is_base = wn.is_base;
        map = wn.map;

        battle_timer = wn.battle_timer;
        cooldown_timer = wn.cooldown_timer;
        battle_start = wn.battle_start;
        cooldown_start = wn.cooldown_start;
        attackers_count = wn.attackers_count;
        defenders_count = wn.defenders_count;
        score = wn.score;
    }

    public WarNode(ISFSObject o)
    {
        id = o.GetInt("id");
        territory_id = o.GetInt("territory_id");
        x = o.GetInt("x");
        y = o.GetInt("y");
        owner = o.GetInt("owner");
        map = o.GetUtfString("map");
        is_base = o.GetInt("base") != 0;
    }

    /// <summary>
    /// Returns whole seconds left, truncated, or -1 when no battle is set or it has ended. Example:
    /// battle_start 10,000,000, battle_timer 60 and server-now 10,030,500 give an end of 10,060,000
    /// and 29,500 ms left, so the result is 29. At exactly the end it returns 0.
    /// </summary>
    public int GetBattleTimeLeft()
    {
        if (battle_start == 0)
            return -1; 

        long time_now = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
        if (time_now > battle_start + battle_timer * 1000)
            return -1;
        return (int)(((battle_start + battle_timer * 1000) - time_now) / 1000);
    }

    public int GetCooldownTimeLeft()
    {
        if (cooldown_start == 0)
            return -1;

        long time_now = Util.GetUTCUnixTimeMSecs() - War.server_time_delta;
        // A cooldown that starts in the future reports -1, not its full length.
        if (time_now < cooldown_start)
            return -1;

        if (time_now > cooldown_start + cooldown_timer * 1000)
            return -1;

        return (int)(((cooldown_start + cooldown_timer * 1000) - time_now) / 1000);
    }
}

/// <summary>
/// Unity component whose inspector-assigned fields hold a timer text, two player-count texts and an
/// icon sprite, plus a node id.
/// </summary>
public class WarNodeMenu : MonoBehaviour
{
    public tk2dTextMesh timer;
    public tk2dTextMesh PlayersBlue;
    public tk2dTextMesh PlayersRed;
    public int node_id;
    public tk2dSprite icon;
}
