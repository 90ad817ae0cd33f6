/*
 * Main-menu marker: shown if any weapon or helmet reports a main-menu delivery whose ICON_ key is
 * not yet ICON_SHOWED, with no filter on the active item or a button. Once shown, later parts in
 * the scan never hide it.
 */
using UnityEngine;

public class DeliveryMainMenuLabel : DeliveryLabel
{
	
	protected override void CheckWeapon ()
	{
		foreach (var weapon in Weapons.weapons) 
		{
			var w = weapon;
			
			weapon.CheckMainMenuDelivery((part, stage) => 
			                             {
				string key = ICON_KEY + w.GetKey(part.part, stage.stage);
				
				// A missing key reads as 0, so deliveries never marked count as unseen.
				if(PlayerPrefs.GetInt(key, 0) != ICON_SHOWED)
				{
					ShowLabel(true);
				}
			});
		}
	}
	
	protected override void CheckHelmet ()
	{
		foreach (var helmet in Helmets.helmets) 
		{
			var h = helmet;

			helmet.CheckMainMenuDelivery((part, stage) => 
			                             {
				string key = ICON_KEY + h.GetKey(part.part, stage.stage);
				
				if (PlayerPrefs.GetInt(key, 0) != ICON_SHOWED)
				{
					ShowLabel(true);
				}
			});
		}
	}
}
