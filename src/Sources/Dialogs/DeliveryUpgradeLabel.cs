/*
 * Upgrade-entry marker that works like the main-menu one but counts only deliveries of the active
 * weapon or the active helmet. Init and UnSubscribe add no subscriptions beyond the base class.
 */
using UnityEngine;

public class DeliveryUpgradeLabel : DeliveryLabel
{
	
	[SerializeField]
	private MenuNavigateRequestWithItem m_Button;
	
	protected override void Init ()
	{

		base.Init ();
	}
	
	protected override void UnSubscribe ()
	{
		base.UnSubscribe ();
		if (m_Button != null)
		{
		}
	}
	
	
	/// <summary>
	/// Scans all weapons, but the name comparison keeps only the active one. For example, with
	/// three weapons holding unseen parts, the label shows only if one of those three is active.
	/// </summary>
	protected override void CheckWeapon ()
	{
		foreach (var weapon in Weapons.weapons) 
		{
			var w = weapon;
			
			weapon.CheckMainMenuDelivery((part, stage) => 
			                             {
				string key = ICON_KEY + w.GetKey(part.part, stage.stage);
				
				if(PlayerPrefs.GetInt(key, 0) != ICON_SHOWED &&
				   Weapons.GetActiveWeapon().DefaultName == w.DefaultName)
				{
					ShowLabel(true);
				}
			});
		}
	}
	
	/// <summary>
	/// Helmet version: unseen main-menu deliveries count only for the active helmet.
	/// </summary>
	protected override void CheckHelmet ()
	{
		foreach (var helmet in Helmets.helmets) 
		{
			var h = helmet;
			
			helmet.CheckMainMenuDelivery((part, stage) => 
			                             {
				string key = ICON_KEY + h.GetKey(part.part, stage.stage);
				
				if (PlayerPrefs.GetInt(key, 0) != ICON_SHOWED &&
				    Helmets.GetActiveHelmet().DefaultName == h.DefaultName)
				{
					ShowLabel(true);
				}
			});
		}
	}
}
