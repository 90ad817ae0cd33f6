using UnityEngine;
using System;

public class WarNodesMenu : MonoBehaviour
{
	public tk2dTextMesh territory_name;

	[HideInInspector]
	public int territory_id;
	[HideInInspector]
	public bool is_tournament;
	[HideInInspector]
	public bool loadstarted;
	[HideInInspector]
	public MenuStamina menuStamina;

	private WarNode attackNode;

	void OnEnable()
	{
		if (is_tournament)
		{
			territory_name.text = Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_SLIDER"));
		}
		else if (War.territories.ContainsKey(territory_id))
		{
			territory_name.text = War.territories[territory_id].name;
		}
		territory_name.Commit();
	}

	// leaving the map ends tournament mode; the navigator restores it on the way back
	void OnDisable()
	{
		is_tournament = false;
		loadstarted = false;
	}

	public void OnNodeClick(int node_id)
	{
		WarTerritory territory = is_tournament ? Tournament.territory : War.territories[territory_id];
		attackNode = territory.nodes[node_id];
		SocketServerLink.Instance.OnWarAttackOk = OnWarAttackOk;
		SocketServerLink.Instance.OnWarAttackError = OnWarAttackError;
		SocketServerLink.Instance.WarAttackNode(territory.id, node_id, territory.instance_id);
	}

	void OnWarAttackOk()
	{
		SocketServerLink.Instance.OnWarAttackOk = null;
		SocketServerLink.Instance.OnWarAttackError = null;
		menuStamina.UseStamina(ServerData.GetStaminaCost(attackNode.map));
		SniperArena.gametoload = (SniperArena.GameNames)Enum.Parse(typeof(SniperArena.GameNames), attackNode.map);
		SniperArena.battle_mode = (int)(is_tournament ? SniperArena.BattleMode.SquadTournament : SniperArena.BattleMode.SquadWar);
		Application.LoadLevel("Matchmaking");
	}

	void OnWarAttackError()
	{
		SocketServerLink.Instance.OnWarAttackOk = null;
		SocketServerLink.Instance.OnWarAttackError = null;
		loadstarted = false;
	}
}
