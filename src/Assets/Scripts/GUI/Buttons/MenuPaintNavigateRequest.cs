/*
 * Switches to the weapon menu on click, but only while the selected item is a weapon and that menu
 * isn't already shown; the click sound plays regardless.
 */
using UnityEngine;

public class MenuPaintNavigateRequest : MonoBehaviour {
	public MenuNavigator	navigator;
	public MenuElements		requestWeaponMenu;
	private tk2dUIItem button;
	
	// Use this for initialization
	void Start () {
		button = GetComponent<tk2dUIItem>();
		button.OnClick += OnClick;
	}
	
	void OnClick () {
		if(navigator.GetCurrentMenu() != requestWeaponMenu && SniperArena.currentItem == SniperArena.Items.weapon)
			navigator.SetNextmenu(requestWeaponMenu);
        
        Sounds.gameMenu.PlaySound("click_button");
    }
}
