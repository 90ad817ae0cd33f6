/*
 * Shows a delivery marker on an upgrade-screen button when a delivered, still unseen part of the
 * active weapon or helmet matches the part type of the button on the parent object, and scrolls to
 * that button. Besides the base-class triggers, it listens to the server's delivery events to
 * re-run the check. It also listens to the server's install events, which mark parts as seen in
 * PlayerPrefs and hide the marker. Subscriptions made in Init on every enable are removed in
 * UnSubscribe on disable.
 */
using UnityEngine;

public class DeliveryInUpgradesLabel : DeliveryLabel
{
	
	private MenuUpdWeaponButton m_WeaponButton;

	private MenuUpdHelmetButton m_HelmetButton;
	
	protected override void Init ()
	{
		// Both lookups run on the parent and either may be null; the matching check and hide
		// methods then do nothing for that item kind.
		m_WeaponButton = this.transform.parent.GetComponent<MenuUpdWeaponButton>();
		m_HelmetButton = this.transform.parent.GetComponent<MenuUpdHelmetButton>();
		SocketServerLink.GetServer().OnPostWeaponPartDelivered += OnWeaponPartDelivered;
		SocketServerLink.GetServer().OnPostHelmetPartDelivered += OnHelmetPartDelivered;
		SocketServerLink.GetServer().OnWeaponPartInstalled += OnWeaponPartInstalled;
		SocketServerLink.GetServer().OnHelmetPartInstalled += OnHelmetPartInstalled;
		
		// The base Init hides the label, subscribes to item delivery and item changes, and runs
		// the first check for the current item.
		base.Init ();
	}
	
	protected override void UnSubscribe ()
	{
		base.UnSubscribe ();
		// The null check lets disabling go ahead when no server is returned.
		SocketServer server = SocketServerLink.GetServer ();
		if(server != null)
		{
			server.OnPostWeaponPartDelivered -= OnWeaponPartDelivered;
			server.OnPostHelmetPartDelivered -= OnHelmetPartDelivered;
			server.OnWeaponPartInstalled -= OnWeaponPartInstalled;
			server.OnHelmetPartInstalled -= OnHelmetPartInstalled;
		}
	}

	/// <summary>
	/// Ignores its arguments and re-scans every weapon; it can only turn the label on, since unlike
	/// CheckDelivery it does not hide it first.
	/// </summary>
	private void OnWeaponPartDelivered(int weapontypeint, int weaponpartint, int stage)
	{
		CheckWeapon();
	}
	
	private void OnHelmetPartDelivered(int helmettypeint, int helmetpartint, int stage)
	{
		CheckHelmet();
	}
	
	private void OnWeaponPartInstalled(int weapontype, int weaponpartint, int stage)
	{
		// Turns the raw ints into a weapon and a part type, then HideLabel decides whether this
		// button is affected.
		Weapon weapon = Weapons.GetWeaponViaType (weapontype);
		WeaponPart.WeaponPartType partType = (WeaponPart.WeaponPartType)weaponpartint;
		HideLabel (weapon, partType);
	}

	private void OnHelmetPartInstalled(int helmettype, int helmetpartint, int stage)
	{
		Helmet helmet = Helmets.GetHelmetViaType (helmettype);
		HelmetPart.HelmetPartType partType = (HelmetPart.HelmetPartType)helmetpartint;
		HideLabel (helmet, partType);
	}

	/// <summary>
	/// For each weapon, the callback builds the PlayerPrefs key from ICON_ and the weapon's key for
	/// the part and stage. The label shows only when that key is not ICON_SHOWED (a missing key
	/// reads as 0), the part type equals this button's, and the weapon is the active one.
	/// </summary>
	protected override void CheckWeapon ()
	{
		if (m_WeaponButton != null)
		{
			foreach (var weapon in Weapons.weapons) 
			{
				// Copying to w gives the lambda its own captured variable for each iteration.
				var w = weapon;
				
				weapon.CheckUpgradesDelivery((part, stage) => 
				                          {
					string key = ICON_KEY + w.GetKey(part.part, stage.stage);
					
					if(PlayerPrefs.GetInt(key, 0) != ICON_SHOWED &&		// иконка еще не показана
					   m_WeaponButton.weaponPart == part.part &&		// кнопка перехода в окно апгрейда соответствует текущему типу доставки
					   Weapons.GetActiveWeapon().DefaultName == w.DefaultName) // оружие соответствует активному
					{
						ShowLabel(true);
						m_WeaponButton.GoToThisButton();
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Same rule as CheckWeapon, applied to helmets against the helmet button's part type and the
	/// active helmet.
	/// </summary>
	protected override void CheckHelmet ()
	{
		if (m_HelmetButton != null)
		{
			foreach (var helmet in Helmets.helmets) 
			{
				var h = helmet;

				helmet.CheckUpgradesDelivery((part, stage) => 
				                             {
					string key = ICON_KEY + h.GetKey(part.part, stage.stage);
					
					if(PlayerPrefs.GetInt(key, 0) != ICON_SHOWED &&		// иконка еще не показана
					   m_HelmetButton.helmetPart == part.part &&
					   Helmets.GetActiveHelmet().DefaultName == h.DefaultName)
					{
						ShowLabel(true);
						m_HelmetButton.GoToThisButton();
					}
				});
			}
		}
	}

	/// <summary>
	/// Acts only when the installed part type is this button's and belongs to the active weapon.
	/// Every part and stage passed to the CheckInstall callback gets its key set to ICON_SHOWED, so
	/// later checks skip it, and then the label is hidden.
	/// </summary>
	private void HideLabel(Weapon weapon, WeaponPart.WeaponPartType partType)
	{
		if ((m_WeaponButton != null) &&
			(partType == m_WeaponButton.weaponPart) &&
		    (Weapons.GetActiveWeapon().DefaultName == weapon.DefaultName))
		{
			var w = weapon;
			weapon.CheckInstall((part, stage) => 
			                    {
				string key = ICON_KEY + w.GetKey(part.part, stage.stage);
				PlayerPrefs.SetInt(key, ICON_SHOWED);
			});
			ShowLabel(false);
		}
	}

	/// <summary>
	/// Helmet counterpart of the weapon HideLabel, with the same conditions and key marking.
	/// </summary>
	private void HideLabel(Helmet helmet, HelmetPart.HelmetPartType partType)
	{
		if ((m_HelmetButton != null) &&
			(partType == m_HelmetButton.helmetPart) &&
		    (Helmets.GetActiveHelmet().DefaultName == helmet.DefaultName))
		{
			var h = helmet;
			helmet.CheckInstall((part, stage) =>
			                    {
				string key = ICON_KEY + h.GetKey(part.part, stage.stage);
				PlayerPrefs.SetInt(key, ICON_SHOWED);
			});
			ShowLabel(false);
		}
	}
}
