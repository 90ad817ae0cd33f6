/*
 * Holds one territory's war state: summary fields, a node graph made of nodes keyed by node id
 * plus a list of connections, and the active attacker and owner squads. The ISFSObject constructor
 * builds the graph, and UpdateNodes later refreshes only the nodes it already knows. CanAttackNode
 * combines SAUser's squad, member status, node ownership, timers, adjacency and server capacity to
 * decide whether the player can send troops to a node.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class WarTerritory
{
	
	public int id;
	public string name;
	public int income;
	public int prime_time;
	public int min_bid;
	public int bid_squad_id; //squad id of the squad who made the highest bid
	public string bid_squad_name;
	public int bid_up; //timestamp of latest bidding up
	public int bid_value; //the actual bid
	public int owner_squad_id;
	public string owner_squad_name;
    public int owner_squad_emblem_id;
	
	/// <summary>
	/// Values compared against WarNode.owner and passed to HasConnectionToOwnedNode to tell which
	/// side holds a node.
	/// </summary>
	public const int ATTACKER = 2;
	public const int DEFENDER = 1;
	
	public Dictionary<int, WarNode> nodes = new Dictionary<int, WarNode>();
	public List<WarConnection> connections = new List<WarConnection>();
	
	//war days owned
	public int days_owned;
	
	//attacker squad
	public int attacker_squad_id;
	public string attacker_squad_name;
    public int attacker_squad_emblem_id;

    public int winner = 0;

    public int icon_bundle_version;
    public Texture2D territory_icon;

    public int instance_id;
    
	
	//copy constructor
	public WarTerritory(WarTerritory a)
	{
		id = a.id;
		name = a.name;
		income = a.income;
		prime_time = a.prime_time;
		min_bid = a.min_bid;
		bid_squad_id = a.bid_squad_id;
		bid_up = a.bid_up;
		bid_value = a.bid_value;
		owner_squad_id = a.owner_squad_id;
		owner_squad_name = a.owner_squad_name;
        owner_squad_emblem_id = a.owner_squad_emblem_id;
		days_owned = a.days_owned;
		attacker_squad_id = a.attacker_squad_id;
		attacker_squad_name = a.attacker_squad_name;
        attacker_squad_emblem_id = a.attacker_squad_emblem_id;
        winner = a.winner;
		
		// Each node and connection is rebuilt through its own copy constructor, so the copy's
		// graph is held apart from the source's collections.
		nodes = new Dictionary<int, WarNode>();
		foreach (int i in a.nodes.Keys)
			nodes.Add(i, new WarNode(a.nodes[i]));
		connections = new List<WarConnection>();
		foreach (WarConnection e in a.connections)
			connections.Add(new WarConnection(e));
	}
	
	public WarTerritory(ISFSObject o)
	{
		id = o.GetInt("id");
		name = o.GetUtfString("name");
		income = o.GetInt("income");
		prime_time = o.GetInt("prime_time");
		min_bid = o.GetInt("min_bid");
        ISFSArray sfsa = o.GetSFSArray("nodes");
        ISFSArray connectionsArray = o.GetSFSArray("connections");
		
		owner_squad_id = o.GetInt("owner_squad_id");
		days_owned = o.GetInt("days_owned");
		owner_squad_name = o.GetUtfString("owner_squad_name");
        owner_squad_emblem_id = o.GetInt("owner_squad_emblem_id");
		
		// attacker_squad_id is not read here and stays 0 until UpdateNodes sets it.
		attacker_squad_name = string.Empty;
        icon_bundle_version = o.GetInt("icon_bundle_version");

		for(int i = 0; i < sfsa.Count; i++)
		{
			WarNode n = new WarNode(sfsa.GetSFSObject(i));
			// Nodes are keyed by their own id, and Dictionary.Add throws if two nodes share an id.
			nodes.Add(n.id, n);
		}
		
		for(int i = 0; i < connectionsArray.Count; i++)
		{
			WarConnection c = new WarConnection(connectionsArray.GetSFSObject(i));
			connections.Add(c);
		}
	}
	
	//overwrites nodes data with latest data
	//node ids that don't exist in the data are skipped
	public void UpdateNodes(ISFSObject o)
	{
		winner = o.GetInt("winner");

        prime_time = o.GetInt("prime_time");

        owner_squad_id = o.GetInt("owner_squad_id");
        owner_squad_name = o.GetUtfString("owner_squad_name");
        owner_squad_emblem_id = o.GetInt("owner_squad_emblem_id");
        attacker_squad_id = o.GetInt("attacker_squad_id");
        attacker_squad_name = o.GetUtfString("attacker_squad_name");
        attacker_squad_emblem_id = o.GetInt("attacker_squad_emblem_id");
        ISFSArray sfsa = o.GetSFSArray("nodes");

		for(int i = 0; i < sfsa.Count; i++)
		{
			ISFSObject nodeData = sfsa.GetSFSObject(i);
			int nodeId = nodeData.GetInt("id");

			// Unknown ids are skipped, so this never adds nodes; the graph built by the
			// constructor must already hold them.
			if(!nodes.ContainsKey(nodeId))
				continue;

			WarNode n = nodes[nodeId];

			n.battle_start = nodeData.GetLong("battle_start");
			n.cooldown_start = nodeData.GetLong("cooldown_start");
			n.battle_timer = nodeData.GetInt("battle_timer");
			n.cooldown_timer = nodeData.GetInt("cooldown_timer");
			n.owner = nodeData.GetInt("current_owner");
			n.attackers_count = nodeData.GetInt("attackers");
			n.defenders_count = nodeData.GetInt("defenders");
			n.score = nodeData.GetInt("score");
		}
	}
	
	//does the active player can send attack troops to that territory?
	public bool CanAttackNode(int node_id)
	{
		if(SAUser.squad_id == 0)
            return false;

        if (winner > 0)
            return false;

		// The player must appear in the squad roster and meet the higher of the squad's and the
		// server's minimum status.
		SquadMember sm = SAUser.squad_id != 0 ? SAUser.squad.FindMember((int) SAUser.USER_DB_ID) : null;

		if(sm == null || sm.status < System.Math.Max(SAUser.squad.t_min_status, ServerData.TERRITORY_WAR_MIN_STATUS))
			return false;

		// The indexer throws KeyNotFoundException for an id that is not in nodes.
		WarNode node = nodes[node_id];

		// Integer division; for a map with 16 max players the limit is 8, so a side may join only
		// while its count is 7 or less.
		int halfServerCapacity = ServerData.GetMaxPlayers(node.map) / 2;
		
		// Checked before the owner branch, so a player matching both sides gets the attacker
		// rules; with instance_id 0 allied squads count too.
		if((SAUser.squad_id == attacker_squad_id && instance_id != 0) || (SAUser.squad.IsInAllianceWith(attacker_squad_id) && instance_id == 0))
		{
			// && binds tighter than ||. An attacker may join a defender-held node that is not
			// mid-battle with 30 or fewer left, is off cooldown and touches an attacker node, or
			// reinforce its own node with more than 30 left.
			return
			  node.owner == DEFENDER && (node.GetBattleTimeLeft() < 0 || node.GetBattleTimeLeft() > 30) && node.GetCooldownTimeLeft() < 0 && HasConnectionToOwnedNode(node, ATTACKER) && node.attackers_count < halfServerCapacity
			  || node.owner == ATTACKER && node.GetBattleTimeLeft() > 30 && node.attackers_count < halfServerCapacity;
		}
		else
		if((SAUser.squad_id == owner_squad_id && instance_id != 0) || (SAUser.squad.IsInAllianceWith(owner_squad_id) && instance_id == 0))
		{
			// Mirror of the attacker rule with the sides and the defenders_count swapped.
			return
			  node.owner == ATTACKER && (node.GetBattleTimeLeft() < 0  || node.GetBattleTimeLeft() > 30 ) && node.GetCooldownTimeLeft() < 0 && HasConnectionToOwnedNode(node, DEFENDER) && node.defenders_count < halfServerCapacity
			  || node.owner == DEFENDER && node.GetBattleTimeLeft() > 30 && node.defenders_count < halfServerCapacity;
		}
		
		return false;
	}
	
	private bool HasConnectionToOwnedNode(WarNode n, int owner)
	{
		// Connections are undirected, so both ends are checked; a connection naming an id not in
		// nodes throws.
		foreach (WarConnection c in connections)
			if (c.node_1 == n.id && nodes[c.node_2].owner == owner || c.node_2 == n.id && nodes[c.node_1].owner == owner)
				return true;
		return false;
	}
	
}
