/*
 * Shows the nodes of one war territory or of the running tournament. OnEnable subscribes to node
 * updates and asks the server for the nodes, and each update refreshes every child node button. A
 * node click sends an attack, and its success reply spends stamina, sets the map and battle mode
 * and loads Matchmaking. is_tournament and territory_id must be set before the object is enabled.
 */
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
		SocketServerLink.Instance.OnNodesUpdate += OnNodesUpdate;
		// A tournament asks by instance with territory 0, and a war territory asks by id with
		// instance 0. An unknown territory id sends no request.
		if (is_tournament)
		{
			territory_name.text = Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_SLIDER"));
			SocketServerLink.Instance.WarGetNodes(0, Tournament.instance_id);
		}
		else if (War.territories.ContainsKey(territory_id))
		{
			territory_name.text = War.territories[territory_id].name;
			SocketServerLink.Instance.WarGetNodes(territory_id, 0);
		}
		territory_name.Commit();
	}

	// leaving the map ends tournament mode; the navigator restores it on the way back
	void OnDisable()
	{
		SocketServerLink.Instance.OnNodesUpdate -= OnNodesUpdate;
		is_tournament = false;
		loadstarted = false;
	}

	// the server's news of the nodes: each node button cooling down, locked or open, with the time left
	void OnNodesUpdate()
	{
		WarTerritory territory = is_tournament ? Tournament.territory : War.territories[territory_id];
		foreach (LoadGameNodeButton button in GetComponentsInChildren<LoadGameNodeButton>())
		{
			WarNode node = territory.nodes[button.node_id];
			int cooldown = node.GetCooldownTimeLeft();
			// A negative cooldown means there is none, so the battle time shows instead. 125
			// seconds reads 02:05, and when both times are negative the timer is left blank.
			int time = cooldown >= 0 ? cooldown : node.GetBattleTimeLeft();
			button.iconCooldown.gameObject.SetActive(cooldown >= 0);
			button.iconLock.gameObject.SetActive(cooldown < 0 && !territory.CanAttackNode(button.node_id));
			button.timer.text = time >= 0 ? string.Format("{0:00}:{1:00}", time / 60, time % 60) : string.Empty;
		}
	}

	public void OnNodeClick(int node_id)
	{
		WarTerritory territory = is_tournament ? Tournament.territory : War.territories[territory_id];
		attackNode = territory.nodes[node_id];
		// Assignment replaces any earlier callbacks, and both replies clear them again so that a
		// later reply doesn't reach this menu.
		SocketServerLink.Instance.OnWarAttackOk = OnWarAttackOk;
		SocketServerLink.Instance.OnWarAttackError = OnWarAttackError;
		SocketServerLink.Instance.WarAttackNode(territory.id, node_id, territory.instance_id);
	}

	void OnWarAttackOk()
	{
		SocketServerLink.Instance.OnWarAttackOk = null;
		SocketServerLink.Instance.OnWarAttackError = null;
		menuStamina.UseStamina(ServerData.GetStaminaCost(attackNode.map));
		// The node's map name must match a GameNames member exactly, or Enum.Parse throws.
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
