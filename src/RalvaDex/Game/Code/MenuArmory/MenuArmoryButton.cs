/*
 * Drives one action button of the armory screen for the currently selected weapon or helmet. It
 * shows a price or a delivery countdown, charges the player on click and sends buy, force-delivery
 * and install requests to the socket server. Server replies come back through events subscribed in
 * OnEnable and removed in OnDisable, or removed by the handler itself once the reply matches the
 * current item. Each matching reply updates the local item state and asks the parent
 * MenuArmoryButtons to show the next button: upgrade to delivery, delivery to install, install to
 * installed. While a request is pending the collider stays disabled and, outside the tutorial, the
 * bottom navigator's scroll stays locked until a reply arrives.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class MenuArmoryButton : MonoBehaviour {
	/// <summary>
	/// Chooses what a click does and which server events OnEnable subscribes to. Installed buttons
	/// get no click handler at all.
	/// </summary>
	public ButtonType buttonType;


	public tk2dUIItem button;

	public GameObject blueSpites;
	public GameObject greenSprites;

	/// <summary>
	/// Holds the last value passed to SetCost. OnClick charges exactly this amount.
	/// </summary>
	public int cost;
	public tk2dTextMesh[] costText;

	/// <summary>
	/// Absolute Unix time in seconds when delivery completes. MenuArmoryButtons.ShowButton sets it
	/// as purchase time plus delivery duration, and Tick counts down against it.
	/// </summary>
	public int deliveryTime;
	public tk2dTextMesh timeText;

	public tk2dSprite requiredSprite;

	public tk2dSprite requiredCupSprite;

	private NumberFormatInfo numberFormatInfo;
	private MenuArmoryButtons menuArmBtns;

	/// <summary>
	/// When set, clicks and replies leave the bottom navigator's scroll lock alone, and the
	/// delivered handlers skip forwarding to the armory.
	/// </summary>
	public bool tutorial;

	/// <summary>
	/// Optional. When assigned, SetCost fills in the default camo and handling or aero battle
	/// counts, and shows this object only if either count is above zero.
	/// </summary>
	public GameObject tuningGift;
	public tk2dTextMesh camoValueMesh;
	public tk2dSprite camoIcon;
	public tk2dTextMesh handlingAeroValueMesh;
	public tk2dSprite handlingAeroIcon;
	public tk2dTextMesh textRequiredWeapon;
	public tk2dTextMesh textRequiredMaxPart;

	public enum ButtonType {
		upgrade = 0,
		delivery = 1,
		install = 2,
		installed = 3,
		required = 4,
		requiredCup = 5,
		requiredCupRank = 6,
		requiredMaxPart = 7
	}

	/// <summary>
	/// Only non-installed buttons listen for clicks. SetCost repeats the parent lookup because the
	/// parent can configure a still-inactive button whose Awake has not run yet.
	/// </summary>
	private void Awake() {
		if(buttonType != ButtonType.installed) {
			button.OnClick += OnClick;
		}
		if(menuArmBtns == null) {
			menuArmBtns = transform.parent.GetComponent<MenuArmoryButtons>();
		}
	}

	public void SetRequiredIcon(int rankpoints) {
		requiredSprite.SetSprite(Title.GetImageName(rankpoints));
	}

	public void SetRequiredCupIcon(int cup) {
		requiredCupSprite.SetSprite("Cup_" + cup.ToString());
	}

	/// <summary>
	/// Formats value with a space as the thousands separator and no decimals, so 12500 becomes "12
	/// 500", and writes it into every label in costText. For upgrade buttons it first picks the
	/// green sprite set for dollars or the blue one for crystals, matching the current item's
	/// currency. Any other cost type leaves both sets as they were.
	/// </summary>
	public void SetCost(int value) {
		if(menuArmBtns == null) {
			menuArmBtns = transform.parent.GetComponent<MenuArmoryButtons>();
		}
		if(buttonType == ButtonType.upgrade) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				Weapon w = menuArmBtns.menuArmory.GetCurrentWeapon();
				if(w.purchasingOptions.costType == Money.MoneyTypes.Dollars) {
					blueSpites.SetActive(false);
					greenSprites.SetActive(true);
				} else if(w.purchasingOptions.costType == Money.MoneyTypes.Crystals) {
					greenSprites.SetActive(false);
					blueSpites.SetActive(true);
				}
				if(tuningGift != null) {
					camoIcon.SetSprite(w.DefCamoName);
					camoValueMesh.text = w.def_camo_battles.ToString();
					handlingAeroIcon.SetSprite(w.DefHandlingName);
					handlingAeroValueMesh.text = w.def_handling_battles.ToString();
					tuningGift.SetActive(w.def_camo_battles > 0 || w.def_handling_battles > 0);
				}
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				Helmet w = menuArmBtns.menuArmory.GetCurrentHelmet();
				if(w.purchasingOptions.costType == Money.MoneyTypes.Dollars) {
					blueSpites.SetActive(false);
					greenSprites.SetActive(true);
				} else if(w.purchasingOptions.costType == Money.MoneyTypes.Crystals) {
					greenSprites.SetActive(false);
					blueSpites.SetActive(true);
				}
				if (tuningGift != null) {
					camoIcon.SetSprite(w.DefCamoName);
					camoValueMesh.text = w.def_camo_battles.ToString();
					handlingAeroIcon.SetSprite(w.DefAeroName);
					handlingAeroValueMesh.text = w.def_aero_battles.ToString();
					tuningGift.SetActive(w.def_camo_battles > 0 || w.def_aero_battles > 0);
				}
			}
		}
			
		// The invariant culture's NumberFormat is read-only, so a clone is made before its
		// separator and digits are changed.
		numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		numberFormatInfo.NumberGroupSeparator = " ";
		numberFormatInfo.NumberDecimalDigits = 0;

		cost = value;

		// An empty array only logs an error. The loop below then writes nothing.
		if(costText.Length == 0) {
			Debug.LogError("Armory cost label not setted");
		}
		foreach(tk2dTextMesh textmesh in costText) {
			textmesh.text = cost.ToString("n", numberFormatInfo);
			// Commit rebuilds the tk2d text mesh so the new string is drawn.
			textmesh.Commit();
		}
	}

	/// <summary>
	/// Upgrade first refuses with a dialog if any item of the same kind is already in delivery.
	/// Otherwise it pays in the item's currency. When Money.Pay returns false, the matching
	/// not-enough-money menu opens instead. On success the collider is disabled, so repeat taps
	/// cannot charge again while the server request is pending.
	/// </summary>
	private void OnClick() {
		if(buttonType == ButtonType.upgrade) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				if(Checkers.IsWeaponsInDelivery()) {
					// The parent builds the dialog, and it must be shown explicitly. Returning
					// here means nothing is charged.
					MessageGirl01Dialog messageDialog = menuArmBtns.CreateDialog(Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_HEADER")),
						Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_MESSAGE")));
					messageDialog.Show();
					return;
				}

				if(menuArmBtns.menuArmory.GetCurrentWeapon().purchasingOptions.costType == Money.MoneyTypes.Dollars) {
					if(Money.Pay(cost, Money.MoneyTypes.Dollars)) {
						button.collider.enabled = false;
						if(!tutorial) {
							menuArmBtns.menuArmory.bottomNavigator.LockScroll();
						}
						SocketServerLink.GetServer().BuyWeapon(menuArmBtns.menuArmory.GetCurrentWeapon().type);
					} else {
						MenuNotEnoughMoney.Instance.NotEnoughDollars();
					}
				} else if(menuArmBtns.menuArmory.GetCurrentWeapon().purchasingOptions.costType == Money.MoneyTypes.Crystals) {
					if(Money.Pay(cost, Money.MoneyTypes.Crystals)) {
						button.collider.enabled = false;
						if(!tutorial) {
							menuArmBtns.menuArmory.bottomNavigator.LockScroll();
						}
						SocketServerLink.GetServer().BuyWeapon(menuArmBtns.menuArmory.GetCurrentWeapon().type);
					} else {
						MenuNotEnoughMoney.Instance.NotEnoughCrystals();
					}
				}
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				if(Checkers.IsHelmetsIndelivery()) {
					MessageGirl01Dialog messageDialog = menuArmBtns.CreateDialog(Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_HEADER")),
						Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_MESSAGE")));
					messageDialog.Show();
					return;
				}
				if (menuArmBtns.menuArmory.GetCurrentHelmet().purchasingOptions.costType == Money.MoneyTypes.Dollars) {
					if(Money.Pay(cost, Money.MoneyTypes.Dollars)) {
							button.collider.enabled = false;
							if(!tutorial) {
								menuArmBtns.menuArmory.bottomNavigator.LockScroll();
							}
							SocketServerLink.GetServer().BuyHelmet(menuArmBtns.menuArmory.GetCurrentHelmet().type);
					} else {
						MenuNotEnoughMoney.Instance.NotEnoughDollars();
					}
				} else if(menuArmBtns.menuArmory.GetCurrentHelmet().purchasingOptions.costType == Money.MoneyTypes.Crystals) {
						if(Money.Pay(cost, Money.MoneyTypes.Crystals)) {
							button.collider.enabled = false;
							if(!tutorial) {
								menuArmBtns.menuArmory.bottomNavigator.LockScroll();
							}
							SocketServerLink.GetServer().BuyHelmet(menuArmBtns.menuArmory.GetCurrentHelmet().type);
					} else {
						MenuNotEnoughMoney.Instance.NotEnoughCrystals();
					}
				}
			}
		}

		// Delivery is always paid in crystals, and payment happens before the item kind is
		// checked.
		if(buttonType == ButtonType.delivery) {
			if(Money.Pay(cost, Money.MoneyTypes.Crystals)) {
				if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
					button.collider.enabled = false;
					if(!tutorial) {
						menuArmBtns.menuArmory.bottomNavigator.LockScroll();
					}
					SocketServerLink.GetServer().ForceWeaponDelivery(menuArmBtns.menuArmory.GetCurrentWeapon().type);
				}
				if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
					button.collider.enabled = false;
					if(!tutorial) {
						menuArmBtns.menuArmory.bottomNavigator.LockScroll();
					}
					SocketServerLink.GetServer().ForceHelmetDelivery(menuArmBtns.menuArmory.GetCurrentHelmet().type);
				}
			} else {
				MenuNotEnoughMoney.Instance.NotEnoughCrystals();
			}
		}

		// Install costs nothing. The request is sent, a click sound plays and the button stays
		// locked until OnWeaponInstalled or OnHelmetInstalled fires.
		if(buttonType == ButtonType.install) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().InstallWeapon(menuArmBtns.menuArmory.GetCurrentWeapon().type);
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().InstallHelmet(menuArmBtns.menuArmory.GetCurrentHelmet().type);
			}
			Sounds.menu.PlaySound("click_install");
			button.collider.enabled = false;
			if(!tutorial) {
				menuArmBtns.menuArmory.bottomNavigator.LockScroll();
			}
		}
	}

	/// <summary>
	/// Subscriptions depend on both buttonType and menuArmory.item at the moment of enabling, so
	/// only the reply this button waits for reaches it. Enabling also re-arms a collider that an
	/// earlier click disabled.
	/// </summary>
	private void OnEnable() {
		if(buttonType == ButtonType.upgrade) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().OnWeaponBuyed += OnWeaponBuyed;
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().OnHelmetBuyed += OnHelmetBuyed;
			}
		}

		if(buttonType == ButtonType.delivery) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().OnWeaponDelivered += OnWeaponDelivered;
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().OnHelmetDelivered += OnHelmetDelivered;
			}
			// Started by name so that StopCoroutine("Tick") in OnDisable can stop it.
			StartCoroutine("Tick");
		}

		if(buttonType == ButtonType.install) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().OnWeaponInstalled += OnWeaponInstalled;
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().OnHelmetInstalled += OnHelmetInstalled;
			}
			button.collider.enabled = true;
		}
		if(buttonType != ButtonType.installed) {
			button.collider.enabled = true;
		}
	}

	/// <summary>
	/// Removes the same handlers while the server link still exists, and stops the countdown.
	/// </summary>
	private void OnDisable() {
		if(buttonType == ButtonType.upgrade && SocketServerLink.GetServer() != null) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().OnWeaponBuyed -= OnWeaponBuyed;
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().OnHelmetBuyed -= OnHelmetBuyed;
			}
		}

		if(buttonType == ButtonType.delivery) {
			if(SocketServerLink.GetServer() != null) {
				if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
					SocketServerLink.GetServer().OnWeaponDelivered -= OnWeaponDelivered;
				}
				if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
					SocketServerLink.GetServer().OnHelmetDelivered -= OnHelmetDelivered;
				}
			}

			StopCoroutine("Tick");
		}

		if(buttonType == ButtonType.install && SocketServerLink.GetServer() != null) {
			if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
				SocketServerLink.GetServer().OnWeaponInstalled -= OnWeaponInstalled;
			}
			if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
				SocketServerLink.GetServer().OnHelmetInstalled -= OnHelmetInstalled;
			}
		}
	}

	/// <summary>
	/// Refreshes the countdown label once per second. If time is already up when it starts, it asks
	/// the server to confirm delivery only when the current item is not yet marked delivered, then
	/// ends. Otherwise it waits a second and either starts a fresh Tick or, once the deadline has
	/// passed, calls DeliveryEvent and shows the final label. Example: with deliveryTime 1000 and
	/// now 998, it waits and restarts at 999; on that pass it waits again and fires DeliveryEvent
	/// at 1000.
	/// </summary>
	private IEnumerator Tick() {
		// When the object is not active itself, the routine does nothing.
		if(gameObject.activeSelf) {
			timeText.text = Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(), deliveryTime, Words.ColorTypes.upgrade);
			timeText.Commit();

			if(deliveryTime - Util.GetUTCUnixTimeSecsLikeInt() <= 0) {
				if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon && !menuArmBtns.menuArmory.GetCurrentWeapon().purchasingOptions.delivered) {
					DeliveryEvent();
				}
				if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet && !menuArmBtns.menuArmory.GetCurrentHelmet().purchasingOptions.delivered) {
					DeliveryEvent();
				}
				yield break;
			}
			yield return new WaitForSeconds(1.0f);

			if (deliveryTime - Util.GetUTCUnixTimeSecsLikeInt() > 0) {
				// Each pass starts a new coroutine and lets this one finish, instead of looping.
				StartCoroutine("Tick");
			} else {
				DeliveryEvent();
				timeText.text = Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(), deliveryTime, Words.ColorTypes.upgrade);
				timeText.Commit();
			}
		}
		yield break;
	}

	/// <summary>
	/// Only asks the server to check the delivery. The item state changes later, in
	/// OnWeaponDelivered or OnHelmetDelivered.
	/// </summary>
	private void DeliveryEvent() {
		if(SniperArena.APP_DEBUGMODE) {
			Debug.Log("Din Don! Time is up!");
		}

		if(menuArmBtns.menuArmory.item == SniperArena.Items.weapon) {
			SocketServerLink.GetServer().CheckWeaponDelivery(menuArmBtns.menuArmory.GetCurrentWeapon().type);
		}
		if(menuArmBtns.menuArmory.item == SniperArena.Items.helmet) {
			SocketServerLink.GetServer().CheckHelmetDelivery(menuArmBtns.menuArmory.GetCurrentHelmet().type);
		}
	}

	/// <summary>
	/// The reply handlers share one pattern. Each looks up the item by the type the server sent and
	/// acts only when it is the item currently shown. It then removes itself, so later replies are
	/// ignored until OnEnable subscribes again. Outside the tutorial the scroll is unlocked for any
	/// reply, even one for another item.
	/// </summary>
	private void OnWeaponInstalled(int weapontype) {
		Weapon returnedweapon = Weapons.GetWeaponViaType(weapontype);
		if(returnedweapon.type == menuArmBtns.menuArmory.GetCurrentWeapon().type) {
			Weapons.InstallWeapon(menuArmBtns.menuArmory.GetCurrentWeapon());
			menuArmBtns.menuArmory.ApplyStats();
			menuArmBtns.ShowButton(menuArmBtns.installed, 0);
			SocketServerLink.GetServer().OnWeaponInstalled -= OnWeaponInstalled;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
		}
	}
	
	/// <summary>
	/// Records the purchase and switches to the delivery button, whose countdown starts when that
	/// button is enabled.
	/// </summary>
	private void OnWeaponBuyed(int weapontype) {
		Weapon returnedweapon = Weapons.GetWeaponViaType(weapontype);
		if(returnedweapon.type == menuArmBtns.menuArmory.GetCurrentWeapon().type) {
			Weapons.BuyWeapon(returnedweapon);
			menuArmBtns.ShowButton(menuArmBtns.delivery, 0);
			SocketServerLink.GetServer().OnWeaponBuyed -= OnWeaponBuyed;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
		}
	}

	/// <summary>
	/// After delivery is recorded, the camo and handling values are passed on to the armory only
	/// outside the tutorial.
	/// </summary>
	private void OnWeaponDelivered(int weapontype, int camo_type, int camo_leftuses, int handling_type, int handling_leftuses) {
		Weapon returnedweapon = Weapons.GetWeaponViaType(weapontype);
		if(returnedweapon.type == menuArmBtns.menuArmory.GetCurrentWeapon().type) {
			Weapons.DeliveryWeapon(returnedweapon);
			menuArmBtns.ShowButton(menuArmBtns.install, 0);
			SocketServerLink.GetServer().OnWeaponDelivered -= OnWeaponDelivered;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
			menuArmBtns.menuArmory.OnWeaponDelivered(weapontype, camo_type, camo_leftuses, handling_type, handling_leftuses);
		}
	}

	/// <summary>
	/// Helmet counterpart of OnWeaponInstalled. It marks the helmet installed, reapplies stats and
	/// switches to the installed button.
	/// </summary>
	private void OnHelmetInstalled(int helmettype) {
		Helmet returnedhelmet = Helmets.GetHelmetViaType(helmettype);
		if(returnedhelmet.type == menuArmBtns.menuArmory.GetCurrentHelmet().type) {
			Helmets.InstallHelmet(menuArmBtns.menuArmory.GetCurrentHelmet());
			menuArmBtns.menuArmory.ApplyStats();
			menuArmBtns.ShowButton(menuArmBtns.installed, 0);
			SocketServerLink.GetServer().OnHelmetInstalled -= OnHelmetInstalled;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
		}
	}

	private void OnHelmetBuyed(int helmettype) {
		Helmet returnedhelmet = Helmets.GetHelmetViaType(helmettype);
		if(returnedhelmet.type == menuArmBtns.menuArmory.GetCurrentHelmet().type) {
			Helmets.BuyHelmet(returnedhelmet);
			menuArmBtns.ShowButton(menuArmBtns.delivery, 0);
			SocketServerLink.GetServer().OnHelmetBuyed -= OnHelmetBuyed;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
		}
	}

	/// <summary>
	/// Helmet counterpart of OnWeaponDelivered, carrying aero values in place of handling.
	/// </summary>
	private void OnHelmetDelivered(int helmettype, int camo_type, int camo_leftuses, int aero_type, int aero_leftuses) {
		Helmet returnedhelmet = Helmets.GetHelmetViaType(helmettype);
		if(returnedhelmet.type == menuArmBtns.menuArmory.GetCurrentHelmet().type) {
			Helmets.DeliveryHelmet(returnedhelmet);
			menuArmBtns.ShowButton(menuArmBtns.install, 0);
			SocketServerLink.GetServer().OnHelmetDelivered -= OnHelmetDelivered;
		}

		if(!tutorial) {
			menuArmBtns.menuArmory.bottomNavigator.UnLockScroll();
			menuArmBtns.menuArmory.OnHelmetDelivered(helmettype, camo_type, camo_leftuses, aero_type, aero_leftuses);
		}
	}
		
	/// <summary>
	/// Looks up the prerequisite weapon by weapon_required minus one and shows its name. It also
	/// turns mod_required into a Mk/Mod label.
	/// </summary>
	public void SetRequiredMaxPart(Weapon currentWeapon) {
		if(buttonType == ButtonType.requiredMaxPart) {
			Weapon __requiredWeapon = Weapons.GetWeaponViaType(currentWeapon.weapon_required - 1);
			textRequiredWeapon.text = __requiredWeapon.DefaultName;
			textRequiredMaxPart.text = GetPart(currentWeapon.mod_required);
		}

	}

	/// <summary>
	/// Splits a total stage count into parts of five stages each. 0 gives "Mk.1 Mod.0". 5 gives
	/// "Mk.1 Mod.5", because exact multiples keep the lower part and report Mod.5. 7 gives 7 % 5 =
	/// 2 and 7 / 5 = 1, plus one, so "Mk.2 Mod.2". 10 gives "Mk.2 Mod.5".
	/// </summary>
	private string GetPart(int totalStage) {
		int _maxPartStage;
		int _part;
		int _mod;

		_maxPartStage = 5;

		if (totalStage == 0) {
			_part = 1;
			_mod = 0;
		} else {

			_mod = totalStage % _maxPartStage;
			_part = (totalStage / _maxPartStage);

			if (_mod == 0) {
				_mod = _maxPartStage;
			} else {
				_part += 1;
			}
		}
		return "Mk." + _part + " Mod." + _mod;
	}
}
