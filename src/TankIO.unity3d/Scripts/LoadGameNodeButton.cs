/*
 * Starts a war-node battle on click. It checks lock, cooldown and a pending load, then checks
 * stamina and hands node_id to WarNodesMenu.
 */
using UnityEngine;


public class LoadGameNodeButton : MonoBehaviour {
	public SniperArena.GameNames map;
	public int node_id;
	public MenuStamina menuStamina;
    public WarNodesMenu warNodesMenu;
	
	private tk2dUIItem btn;
	
    public tk2dTextMesh timer;

    public tk2dTextMesh PlayersBlue;
    public tk2dTextMesh PlayersRed;

    public tk2dSprite iconCircle;
    public tk2dSprite iconPlay;
    public tk2dSprite iconLock;
    public tk2dSprite iconCooldown;
    public tk2dSprite iconFlag;
    public tk2dSlicedSprite line1;
    public tk2dSlicedSprite line2;
    public tk2dSlicedSprite line3;
    public tk2dSlicedSprite line4;
    public tk2dSlicedSprite lineTeamBlue;
    public tk2dSlicedSprite lineTeamRed;
    
	// Use this for initialization
	void Start () {
        btn = GetComponent<tk2dUIItem>();
		
		btn.OnClick += OnClick;
	}

	static bool loadstarted = false;

	void OnDisable() 
	{
        loadstarted = false;
	}

	void OnClick()
	{
		if(menuStamina == null) {
			Debug.LogWarning("Menu stamina not found");
			return;
		}
		
        // While the lock or cooldown icon is visible, clicks are ignored.
        if(iconLock.gameObject.activeSelf || iconCooldown.gameObject.activeSelf)
            return;
        
        // The guard lives on WarNodesMenu, so every node button using that menu shares it.
        if(warNodesMenu.loadstarted)
            return;

        // The guard is set before the stamina check and cleared again if stamina is short.
        warNodesMenu.loadstarted = true;
		// WarNodesMenu receives this button's stamina component before OnNodeClick runs.
		warNodesMenu.menuStamina = menuStamina;
		if(menuStamina.CheckStamina(ServerData.GetStaminaCost(map.ToString()))) {
			warNodesMenu.OnNodeClick (node_id);
		} else {			
			warNodesMenu.loadstarted = false;
            MenuNotEnoughMoney.Instance.NotEnoughStamina();
		}
	}


}
