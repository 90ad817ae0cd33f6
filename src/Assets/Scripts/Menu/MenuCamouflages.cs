/*
 * Base for a camouflage menu that holds the chosen item kind, weapon or helmet and camo tuning,
 * which the button panel reads through the getters.
 */
using UnityEngine;

public class MenuCamouflages : MonoBehaviour
{
	public SniperArena.Items item;
    public MenuCamouflageButtons buttons;
	protected MenuWeaponCamoBtn selectedelement;
	protected Tunings.Tuning selectedcamo;
    public BottomScroll bottomNavigator;

	protected Weapon activeWeapon;
	protected Helmet activeHelmet;

	public Weapon GetCurrentWeapon()
	{
		return activeWeapon;
	}

	public Helmet GetCurrentHelmet()
	{
		return activeHelmet;
	}

	public Tunings.Tuning GetCurrentCamo()
	{
		return selectedcamo;
	}

	/// <summary>
	/// Empty hooks for subclasses to fill.
	/// </summary>
	public virtual void ApplyStats()
    {
    }

    public virtual void LockBottomButtons()
    {
    }
}
