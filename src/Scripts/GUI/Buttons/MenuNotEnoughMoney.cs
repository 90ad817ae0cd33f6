/*
 * Lazily found or created singleton that sends the player to the right screen when a purchase
 * lacks currency or stamina. Outside the menu scene each method only logs in debug mode. For
 * dollars or crystals, an already open shop switches tab directly; otherwise the tab is stored in
 * ShopTab.tabWhenShopOpen and the shop menu is requested from the navigator. Stamina is handled by
 * simulating a click on the stamina button.
 */
using UnityEngine;

public class MenuNotEnoughMoney : MonoBehaviour {
	private static MenuNotEnoughMoney	instance_ = null;

    public static MenuNotEnoughMoney Instance
    {
        get
        {
			// Looks in the scene for an existing instance first and creates a new GameObject only
			// if none is found, so later calls reuse the same instance.
			if(instance_ == null)
			{
				instance_ = FindObjectOfType(typeof(MenuNotEnoughMoney)) as MenuNotEnoughMoney;
				if(instance_ == null)
				{
					var bank = new GameObject("NotEnoughMoney");				
					instance_ = bank.AddComponent<MenuNotEnoughMoney>();
				}
		    }
		    return instance_;
        }
    }

	public void NotEnoughDollars()
	{
		if (SniperArena.currentSceneName == SniperArena.SceneNames.Menu)
		{
			MenuNavigator nav = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			MenuElements menu = GameObject.Find("ShopBaseMenu").GetComponent<MenuElements>();
			if (nav.GetCurrentMenu() == menu)
			{
				MenuShopBase subMenu = GameObject.Find("ShopBaseMenuElements").GetComponent<MenuShopBase>();
				subMenu.SetTab(MenuShopBase.Sections.cash);
			}
			else
			{
				ShopTab.tabWhenShopOpen = (MenuShopBase.Sections.cash);
				nav.SetNextmenu(menu);
			}
		}
		if (SniperArena.APP_DEBUGMODE) Debug.Log("Недостаточно баксов");
	}

	public void NotEnoughCrystals()
	{
		if (SniperArena.currentSceneName == SniperArena.SceneNames.Menu)
		{
			MenuNavigator nav = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			MenuElements menu = GameObject.Find("ShopBaseMenu").GetComponent<MenuElements>();
			if (nav.GetCurrentMenu() == menu)
			{
				MenuShopBase subMenu = GameObject.Find("ShopBaseMenuElements").GetComponent<MenuShopBase>();
				subMenu.SetTab(MenuShopBase.Sections.diamons);
			}
			else
			{
				ShopTab.tabWhenShopOpen = (MenuShopBase.Sections.diamons);
				nav.SetNextmenu(menu);
			}
		}
		if (SniperArena.APP_DEBUGMODE) Debug.Log("Недостаточно кристалов");
	}

	public void NotEnoughStamina()
	{
		if (SniperArena.currentSceneName == SniperArena.SceneNames.Menu)
		{
			MenuStamina menu = (MenuStamina)FindObjectOfType(typeof(MenuStamina));
			menu.staminaBtn.SimulateClick();
		}
		if (SniperArena.APP_DEBUGMODE) Debug.Log("Недостаточно стамины");
	}	
}
