/*
 * Drives one step of the part-upgrade flow for the active weapon or helmet: buying a stage with
 * dollars, speeding up its delivery with crystals, or installing it. A click pays locally, sends a
 * request through SocketServerLink, disables the button's collider and locks the part scroller.
 * The matching server-event handler then updates local part state, shows the next button through
 * the parent MenuUpgradeButtons, unsubscribes itself and unlocks scrolling. Handlers are
 * subscribed in OnEnable and removed in OnDisable according to buttonType and the selected item.
 * Delivery buttons also run a once-per-second Tick coroutine that shows the remaining time and
 * asks the server to check the delivery once it has run out.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class MenuUpgradeButton : MonoBehaviour
{
    /// <summary>
    /// Which step this button performs; installed is passive, since it gets no click handler and
    /// its collider is never re-enabled.
    /// </summary>
    public enum ButtonType
    {
        upgrade,
        delivery,
        install,
        installed,
    }

    public ButtonType buttonType;
    public tk2dUIItem button;
    /// <summary>
    /// Charged in dollars for upgrade and in crystals for delivery; set through SetCost so the
    /// label stays in sync.
    /// </summary>
    public int cost;
    public tk2dTextMesh costText;
    /// <summary>
    /// Absolute end time on the same clock as Util.GetUTCUnixTimeSecsLikeInt(), not a duration;
    /// Tick subtracts the current time from it.
    /// </summary>
    public int deliveryTime;
    public tk2dTextMesh timeText;

    NumberFormatInfo numberFormatInfo;
    MenuUpgradeButtons menuUpdBtns;

    void Awake()
    {
        // Installed buttons never subscribe, so clicks on them do nothing.
        if (buttonType != ButtonType.installed)
            this.button.OnClick += OnClick;

        // The parent object must carry MenuUpgradeButtons, because every other method reaches the
        // selected item, part and stage through it; Unity runs Awake before OnEnable, so this is
        // set before the subscriptions there.
        menuUpdBtns = transform.parent.GetComponent<MenuUpgradeButtons>();
    }

    public void SetCost(int value)
    {
        // Works on a clone so the shared invariant culture is not modified; with a space separator
        // and no decimals, 1234567 is shown as "1 234 567".
        numberFormatInfo = (NumberFormatInfo)(CultureInfo.InvariantCulture.NumberFormat.Clone());
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = 0;

        this.cost = value;
        this.costText.text = this.cost.ToString("n", numberFormatInfo);
        this.costText.Commit();
    }

    void OnClick()
    {
        if (buttonType == ButtonType.upgrade)
        {
            // A weapon upgrade is refused while any weapon or weapon part is in delivery; the
            // dialog is shown and no money is taken.
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
            {
                if (Checkers.IsWeaponsInDelivery() || Checkers.IsWeaponPartsInDelivery())
                {
                    MessageGirl01Dialog dialog = menuUpdBtns.CreateDialog(
                            Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_HEADER")),
                            Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_MESSAGE")));
                    dialog.Show();
                    return;
                }
            }

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
            {
                if (Checkers.IsHelmetsIndelivery() || Checkers.IsHelmetPartsIndelivery())
                {
                    MessageGirl01Dialog dialog = menuUpdBtns.CreateDialog(
                            Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_HEADER")),
                            Localization.GetTranslationForWord(Localization.GetWord("OTHER_DELIVERY_MESSAGE")));
                    dialog.Show();
                    return;
                }
            }

            // Payment happens before the server request, and the server is only contacted when
            // Money.Pay returns true.
            if (Money.Pay(this.cost, Money.MoneyTypes.Dollars))
            {
                if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                {
                    SocketServerLink.GetServer().BuyWeaponPart(Weapons.GetActiveWeapon().type, menuUpdBtns.menuUpgrade.GetPart().part, menuUpdBtns.menuUpgrade.GetCurrentStage().stage);                   
                }

                if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                {
                    SocketServerLink.GetServer().BuyHelmetPart(Helmets.GetActiveHelmet().type, menuUpdBtns.menuUpgrade.GetPartForHelmet().part, menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage);
                }

                // Stays disabled until a server handler answers, so a second click cannot call
                // Money.Pay again for the same purchase.
                button.collider.enabled = false;
                menuUpdBtns.menuUpgrade.partNavigator.LockScroll();
            }
            else
                MenuNotEnoughMoney.Instance.NotEnoughDollars();
        }

        if (buttonType == ButtonType.delivery)
        {
            if (Money.Pay(this.cost, Money.MoneyTypes.Crystals))
            {
                if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                    SocketServerLink.GetServer().ForceWeaponPartDelivery(Weapons.GetActiveWeapon().type, menuUpdBtns.menuUpgrade.GetPart().part, menuUpdBtns.menuUpgrade.GetCurrentStage().stage);

                if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                    SocketServerLink.GetServer().ForceHelmetPartDelivery(Helmets.GetActiveHelmet().type, menuUpdBtns.menuUpgrade.GetPartForHelmet().part, menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage);

                Sounds.menu.PlaySound("delivery_speedup");
                this.button.collider.enabled = false;
                menuUpdBtns.menuUpgrade.partNavigator.LockScroll();
            }
            else
                MenuNotEnoughMoney.Instance.NotEnoughCrystals();
        }

        // Installing is free, so there is no payment check before the request.
        if (buttonType == ButtonType.install)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                SocketServerLink.GetServer().InstallWeaponPart(Weapons.GetActiveWeapon().type, menuUpdBtns.menuUpgrade.GetPart().part, menuUpdBtns.menuUpgrade.GetCurrentStage().stage);

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                SocketServerLink.GetServer().InstallHelmetPart(Helmets.GetActiveHelmet().type, menuUpdBtns.menuUpgrade.GetPartForHelmet().part, menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage);

            Sounds.menu.PlaySound("install_upgrade");
            this.button.collider.enabled = false;
            menuUpdBtns.menuUpgrade.partNavigator.LockScroll();
        }
    }

    void OnEnable()
    {
        // Only the handler for this button's step and the currently selected item is subscribed; a
        // handler that already removed itself is added back here the next time the button is
        // shown.
        if (buttonType == ButtonType.upgrade)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                SocketServerLink.GetServer().OnWeaponPartBuyed += OnWeaponPartBuyed;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                SocketServerLink.GetServer().OnHelmetPartBuyed += OnHelmetPartBuyed;
        }

        if (buttonType == ButtonType.delivery)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                SocketServerLink.GetServer().OnWeaponPartDelivered += OnWeaponPartDelivered;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                SocketServerLink.GetServer().OnHelmetPartDelivered += OnHelmetPartDelivered;

            // Started by name so that StopCoroutine("Tick") in OnDisable can stop it.
            StartCoroutine("Tick");
        }

        if (buttonType == ButtonType.install)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                SocketServerLink.GetServer().OnWeaponPartInstalled += OnWeaponPartInstalled;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                SocketServerLink.GetServer().OnHelmetPartInstalled += OnHelmetPartInstalled;

            this.button.collider.enabled = true;
        }

        // Re-enables the collider that OnClick disabled, each time the button is shown again.
        if (buttonType != ButtonType.installed)
            this.button.collider.enabled = true;
    }

    void OnDisable()
    {
        if (buttonType == ButtonType.upgrade)
        {
            // Checks GetServer() for null before unsubscribing; removing a handler that already
            // unsubscribed itself has no effect on a C# event.
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnWeaponPartBuyed -= OnWeaponPartBuyed;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnHelmetPartBuyed -= OnHelmetPartBuyed;
        }

        if (buttonType == ButtonType.delivery)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnWeaponPartDelivered -= OnWeaponPartDelivered;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnHelmetPartDelivered -= OnHelmetPartDelivered;

            StopCoroutine("Tick");
        }

        if (buttonType == ButtonType.install)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnWeaponPartInstalled -= OnWeaponPartInstalled;

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet && SocketServerLink.GetServer() != null)
                SocketServerLink.GetServer().OnHelmetPartInstalled -= OnHelmetPartInstalled;
        }
    }

    /// <summary>
    /// Redraws the countdown, then either finishes or waits one second and starts a fresh Tick.
    /// With deliveryTime = now + 2, ticks at now and now + 1 restart, and the tick after the second
    /// wait sees 0 left, calls DeliveryEvent and redraws.
    /// </summary>
    IEnumerator Tick()
    {
        this.timeText.text = Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(), this.deliveryTime, Words.ColorTypes.upgrade);
        this.timeText.Commit();

        // Already expired when the tick starts: a check is only requested if the current stage is
        // not yet marked delivered, and the countdown ends.
        if (this.deliveryTime - Util.GetUTCUnixTimeSecsLikeInt() <= 0)
        {
            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
                if (menuUpdBtns.menuUpgrade.GetCurrentStage().purchasingOptions.delivered == false)
                    DeliveryEvent();

            if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
                if (menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().purchasingOptions.delivered == false)
                    DeliveryEvent();

            yield break;
        }
        yield return new WaitForSeconds(1);

        // The time ran out during the wait, so the check is requested without looking at the
        // delivered flag.
        if (this.deliveryTime - Util.GetUTCUnixTimeSecsLikeInt() > 0)
            StartCoroutine("Tick");
        else
        {
            DeliveryEvent();

            this.timeText.text = Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(), this.deliveryTime, Words.ColorTypes.upgrade);
            this.timeText.Commit();
        }
    }

    /// <summary>
    /// Asks the server to check delivery for the active item's selected part and current stage.
    /// </summary>
    void DeliveryEvent()
    {
        if (SniperArena.APP_DEBUGMODE)
            Debug.Log("Din Don! Time is up!");

        if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.weapon)
            SocketServerLink.GetServer().CheckWeaponPartDelivery(Weapons.GetActiveWeapon().type, menuUpdBtns.menuUpgrade.GetPart().part, menuUpdBtns.menuUpgrade.GetCurrentStage().stage);

        if (menuUpdBtns.menuUpgrade.item == SniperArena.Items.helmet)
            SocketServerLink.GetServer().CheckHelmetPartDelivery(Helmets.GetActiveHelmet().type, menuUpdBtns.menuUpgrade.GetPartForHelmet().part, menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage);
    }

    /// <summary>
    /// Reacts only if the event matches the active weapon, the selected part and the current stage;
    /// any other event is ignored, but scrolling is still unlocked.
    /// </summary>
    void OnWeaponPartBuyed(int weapontype, int weaponpartint, int stage)
    {
        Weapon weapon = Weapons.GetWeaponViaType(weapontype);
        // The server sends the part type as an int; it is cast back to the enum for the
        // comparison.
        WeaponPart.WeaponPartType partType = (WeaponPart.WeaponPartType)weaponpartint;

        if (Weapons.GetActiveWeapon().type == weapon.type && partType == menuUpdBtns.menuUpgrade.GetPart().part && menuUpdBtns.menuUpgrade.GetCurrentStage().stage == stage)
        {
            // Records the stage locally as bought, then moves the UI on to the delivery button.
            Weapons.BuyStage(stage, Weapons.GetPart(weapon, partType));
            menuUpdBtns.ShowButton(menuUpdBtns.delivery);

            SocketServerLink.GetServer().OnWeaponPartBuyed -= OnWeaponPartBuyed;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }

    void OnWeaponPartDelivered(int weapontype, int weaponpartint, int stage)
    {
        Weapon weapon = Weapons.GetWeaponViaType(weapontype);
        WeaponPart.WeaponPartType partType = (WeaponPart.WeaponPartType)weaponpartint;

        if (Weapons.GetActiveWeapon().type == weapon.type && partType == menuUpdBtns.menuUpgrade.GetPart().part && menuUpdBtns.menuUpgrade.GetCurrentStage().stage == stage)
        {
            Weapons.DeliveryStage(stage, Weapons.GetPart(weapon, partType));
            menuUpdBtns.ShowButton(menuUpdBtns.install);

            SocketServerLink.GetServer().OnWeaponPartDelivered -= OnWeaponPartDelivered;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }

    void OnWeaponPartInstalled(int weapontype, int weaponpartint, int stage)
    {
        Weapon weapon = Weapons.GetWeaponViaType(weapontype);
        WeaponPart.WeaponPartType partType = (WeaponPart.WeaponPartType)weaponpartint;

        if (Weapons.GetActiveWeapon().type == weapon.type && partType == menuUpdBtns.menuUpgrade.GetPart().part && menuUpdBtns.menuUpgrade.GetCurrentStage().stage == stage)
        {
            // Marks the stage installed, reapplies the weapon stats and shows the installed
            // button.
            Weapons.InstallStage(menuUpdBtns.menuUpgrade.GetCurrentStage().stage, menuUpdBtns.menuUpgrade.GetPart());
            menuUpdBtns.menuUpgrade.ApplyStats();
            menuUpdBtns.ShowButton(menuUpdBtns.installed);

            WeaponPartStage last = Weapons.GetLastPurchasedStage(menuUpdBtns.menuUpgrade.GetPart());
            WeaponPartStage lastInPart = Weapons.GetLastStageInPart(menuUpdBtns.menuUpgrade.GetPart());
            // Opens the stage selector one stage beyond the last purchased stage, capped at the
            // part's final stage. If the last purchased stage is 3 and the part ends at 5,
            // maxStage becomes 4; if it is already 5, maxStage is left unchanged.
            if (last.stage + 1 <= lastInPart.stage)
            {
                menuUpdBtns.menuUpgrade.stages.maxStage = last.stage + 1;
                // Re-clamps the current stage against the new maxStage and refreshes the arrows
                // without raising OnStageChange.
                menuUpdBtns.menuUpgrade.stages.SetStage(menuUpdBtns.menuUpgrade.stages.stage, false);
            }

            menuUpdBtns.TryAutomaticSwitchStage();
            SocketServerLink.GetServer().OnWeaponPartInstalled -= OnWeaponPartInstalled;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }

    void OnHelmetPartBuyed(int helmettype, int helmetpartint, int stage)
    {
        Helmet helmet = Helmets.GetHelmetViaType(helmettype);
        HelmetPart.HelmetPartType partType = (HelmetPart.HelmetPartType)helmetpartint;

        if (Helmets.GetActiveHelmet().type == helmet.type && partType == menuUpdBtns.menuUpgrade.GetPartForHelmet().part && menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage == stage)
        {
            Helmets.BuyStage(stage, Helmets.GetPart(helmet, partType));
            menuUpdBtns.ShowButton(menuUpdBtns.delivery);

            SocketServerLink.GetServer().OnHelmetPartBuyed -= OnHelmetPartBuyed;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }

    void OnHelmetPartDelivered(int helmettype, int helmetpartint, int stage)
    {
        Helmet helmet = Helmets.GetHelmetViaType(helmettype);
        HelmetPart.HelmetPartType partType = (HelmetPart.HelmetPartType)helmetpartint;

        if (Helmets.GetActiveHelmet().type == helmet.type && partType == menuUpdBtns.menuUpgrade.GetPartForHelmet().part && menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage == stage)
        {
            Helmets.DeliveryStage(stage, Helmets.GetPart(helmet, partType));
            menuUpdBtns.ShowButton(menuUpdBtns.install);

            SocketServerLink.GetServer().OnHelmetPartDelivered -= OnHelmetPartDelivered;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }

    void OnHelmetPartInstalled(int helmettype, int helmetpartint, int stage)
    {
        Helmet helmet = Helmets.GetHelmetViaType(helmettype);
        HelmetPart.HelmetPartType partType = (HelmetPart.HelmetPartType)helmetpartint;

        if (Helmets.GetActiveHelmet().type == helmet.type && partType == menuUpdBtns.menuUpgrade.GetPartForHelmet().part && menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage == stage)
        {
            Helmets.InstallStage(menuUpdBtns.menuUpgrade.GetCurrentStageForHelmet().stage, menuUpdBtns.menuUpgrade.GetPartForHelmet());
            menuUpdBtns.menuUpgrade.ApplyStats();
            menuUpdBtns.ShowButton(menuUpdBtns.installed);

            // Swaps the displayed helmet model when the installed part changed the helmet's
            // upgrade level.
            if (menuUpdBtns.menuUpgrade.helmetsLoaded.helmetcontroller.currentHelmetMod != Helmets.GetUpgradeLevel(helmet))
                menuUpdBtns.menuUpgrade.helmetsLoaded.helmetcontroller.SwitchHelmet(helmet.type, Helmets.GetUpgradeLevel(helmet), helmet.aero_type, helmet.camo_type);

            HelmetPartStage last = Helmets.GetLastPurchasedStage(menuUpdBtns.menuUpgrade.GetPartForHelmet());
            HelmetPartStage lastInPart = Helmets.GetLastStageInPart(menuUpdBtns.menuUpgrade.GetPartForHelmet());
            if (last.stage + 1 <= lastInPart.stage)
            {
                menuUpdBtns.menuUpgrade.stages.maxStage = last.stage + 1;
                menuUpdBtns.menuUpgrade.stages.SetStage(menuUpdBtns.menuUpgrade.stages.stage, false);
            }

            menuUpdBtns.TryAutomaticSwitchStage();
            SocketServerLink.GetServer().OnHelmetPartInstalled -= OnHelmetPartInstalled;
        }

        menuUpdBtns.menuUpgrade.partNavigator.UnLockScroll();
    }
}
