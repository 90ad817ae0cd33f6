/*
 * A click button that asks the scene's MenuNavigator to switch to a target menu, plus a static
 * helper that does the same by menu name. When no navigator is assigned but a name is given, Start
 * finds the navigator. If no menu is assigned either, Start takes the child with that name under
 * the navigator's parent, provided it carries MenuElements.
 */
using UnityEngine;


public class MenuNavigateRequest : MonoBehaviour {
	public MenuNavigator	navigator;
	public MenuElements		requestMenu;

	public	string		menuName;
	tk2dUIItem button;
	// Use this for initialization
	void Start () {
		button = GetComponent<tk2dUIItem>();
		button.OnClick += OnClick;

		if(navigator == null && (!string.IsNullOrEmpty(menuName)))
		{
			navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			if(navigator != null)
			{
				if(requestMenu == null)
				{
					var menu = navigator.transform.parent.FindChild(menuName);
										
					
					if(menu != null && menu.GetComponent<MenuElements>() != null)
					{
						requestMenu = menu.GetComponent<MenuElements>();
					}					
				}
			}
			
		}
	}
	
	void OnClick () {
        // Requests a switch only when the target differs from the current menu; the click sound
        // plays either way.
        if (navigator.GetCurrentMenu() != requestMenu)
            navigator.SetNextmenu(requestMenu);

        Sounds.gameMenu.PlaySound("click_button");
    }

	public static void ShowMenu(string menuName)
	{
		var navigator = (MenuNavigator) null;

		if(navigator == null && (!string.IsNullOrEmpty(menuName)))
		{
			navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			if(navigator != null) {
				var menu = navigator.transform.parent.FindChild(menuName);				
				if(menu != null && menu.GetComponent<MenuElements>() != null) {
					var requestMenu = menu.GetComponent<MenuElements>();

					if(navigator.GetCurrentMenu() != requestMenu) {
						navigator.SetNextmenu(requestMenu);
					}
				}	
			}			
		}
	}
}
