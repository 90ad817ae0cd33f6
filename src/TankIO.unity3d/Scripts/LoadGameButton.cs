/*
 * Starts a battle on click. Default or team mode spends stamina, sets the map and mode on
 * SniperArena and loads Matchmaking; any other mode opens the war nodes menu.
 */
using UnityEngine;
using System.Collections;


public class LoadGameButton : MonoBehaviour {
	
	public SniperArena.GameNames map;
	public MenuStamina menuStamina;
	
	private tk2dUIItem btn;
	public SniperArena.BattleMode type;
	
	private bool loadstarted = false;
	
	// Use this for initialization
	void Start () {
		// Without menuStamina the click handler is never attached, so the button stays inert.
		if(menuStamina == null) {
			Debug.LogWarning("Menu stamina not found");
			return;
		}
		
		btn = GetComponent<tk2dUIItem>();
		
		btn.OnClick += LoadLevel;
	}
	
	void LoadLevel()
	{
		// default(BattleMode) is the enum's zero value and is treated like TeamVsTeam.
		if(type == default(SniperArena.BattleMode) || type == SniperArena.BattleMode.TeamVsTeam) {
			// The flag stops repeated clicks from starting a second coroutine.
			if(!loadstarted) {
				loadstarted = true;
				// The coroutine is started by name, so renaming load breaks this call without a
				// compile error.
				StartCoroutine("load");
			}
		}
        else { // war
            var menuNavigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
            var warNodesGo = GameObject.Find("WarNodesMenu");
            var menuElements = warNodesGo.GetComponent<MenuElements>();
            var warNodesMenu = menuElements.elements[0].GetComponent<WarNodesMenu>();
            var mapElement = transform.parent.GetComponent<MenuMapElement>();
            // A map element that is not a tournament match passes its territory, while a missing
            // element or a tournament match sets is_tournament instead.
            if(mapElement != null && ! mapElement.tournamentMatch)
                warNodesMenu.territory_id = mapElement.territory_id;
            else 
                warNodesMenu.is_tournament = true;   
            menuNavigator.SetNextmenu(menuElements);
        }    
	}


	IEnumerator load()
	{
		if(menuStamina.UseStamina(ServerData.GetStaminaCost(map.ToString()))) {
			Sounds.gameMenu.PlaySound("button_battle");
			tk2dUIManager.Instance.InputEnabled = false;
			yield return new WaitForSeconds(0.5f);
			tk2dUIManager.Instance.InputEnabled = true;
			
			SniperArena.gametoload = map;
			SniperArena.battle_mode = (int)type;
			Application.LoadLevel("Matchmaking");
		} else {
			// Clearing the guard when stamina fails lets the player retry.
			loadstarted = false;
            MenuNotEnoughMoney.Instance.NotEnoughStamina();
		}
	}
	
}
