/*
 * Drives one button in the camouflage menu, and buttonType decides whether it buys a camo or only
 * shows an installed or locked state. A purchase runs through OnClick and an optional confirm
 * dialog when the weapon or helmet still has camo uses left. BuyCamo then charges dollars or
 * crystals, and BuyItem sends the server request and freezes all UI input. The server's
 * OnTuningBuyed event, subscribed in OnEnable, reaches a weapon or helmet handler that stores the
 * new camo, switches the parent to its installed button and restores input. The parent
 * MenuCamouflageButtons supplies the camo menu state every step reads.
 */
using System;
using UnityEngine;

public class MenuCamouflageButton : MonoBehaviour
{
    public enum ButtonType
    {
        upgrade,
        installed,
        required,
        requiredMaxPart,
        requiredTuning,
        requiredVeteran,
    }

    /// <summary>
    /// Only upgrade buttons take clicks; every other type is for display, and OnEnable disables its
    /// collider.
    /// </summary>
    public ButtonType buttonType;
    public tk2dUIItem button;
    public GameObject blueSpites;
    public GameObject greenSprites;
    public int cost;
    public tk2dTextMesh[] costText;
    public tk2dSprite iconRequired;
    public tk2dTextMesh textRequired;
    public tk2dTextMesh textRequiredMaxPart;
    public tk2dTextMesh textRequiredTuning;
    public GameObject loadinggo;
    public Transform spiner;
    /// <summary>
    /// Degrees per second that Update spins spiner around the Z axis.
    /// </summary>
    public float angle;
    public tk2dTextMesh textWait;


    /// <summary>
    /// Parent component, found in Awake or lazily in SetCost; OnEnable and all purchase code
    /// dereference it.
    /// </summary>
    private MenuCamouflageButtons menuCamBtns;

    void Update()
    {
        if (spiner != null)
        {
            spiner.Rotate(new Vector3(0, 0, angle * Time.deltaTime));
        }
    }

    void Awake()
    {
        // upgrade is the only type missing from this list, so it is the only type wired to
        // OnClick.
        if (buttonType != ButtonType.installed &&
            buttonType != ButtonType.required &&
            buttonType != ButtonType.requiredMaxPart &&
            buttonType != ButtonType.requiredTuning &&
            buttonType != ButtonType.requiredVeteran)
            button.OnClick += OnClick;

        // Unity runs Awake before OnEnable, so this lookup is done before OnEnable reads menuCamo.
        if (menuCamBtns == null)
            menuCamBtns = transform.parent.GetComponent<MenuCamouflageButtons>();
    }

    /// <summary>
    /// Stores the price and writes it to each label in costText. For upgrade buttons it also shows
    /// the green sprites for a dollar camo and the blue ones for a crystal camo.
    /// </summary>
    public void SetCost(int value)
    {
        if (menuCamBtns == null)
            menuCamBtns = transform.parent.GetComponent<MenuCamouflageButtons>();

        if (buttonType == ButtonType.upgrade)
        {
            if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Dollars)
            {
                blueSpites.SetActive(false);
                greenSprites.SetActive(true);
            }
            else if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Crystals)
            {
                greenSprites.SetActive(false);
                blueSpites.SetActive(true);
            }
        }


        cost = value;
        // An empty costText only logs an error; cost is still stored, and BuyCamo still charges
        // it.
        if (costText.Length == 0)
        {
            Debug.LogError("Armory cost label not setted");
        }

        foreach (tk2dTextMesh t in costText)
        {
            t.text = cost.ToString("n", Util.GetNumberFormat());
            t.Commit();
        }
    }

    /// <summary>
    /// Acts only on required buttons. rankpoints 0 shows the epic medal sprite, and any other value
    /// shows the rank image from Title. With null text the icon shows and the rank name is written
    /// but left hidden; otherwise the icon hides and the given text shows.
    /// </summary>
    public void SetRequired(int rankpoints, string requiredbtntext)
    {
        if (buttonType == ButtonType.required)
        {
            if ((rankpoints == 0))
                iconRequired.SetSprite("medal_of_epic");
            else
                iconRequired.SetSprite(Title.GetImageName(rankpoints));
            if (requiredbtntext == null)
            {
                iconRequired.gameObject.SetActive(true);
                textRequired.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(rankpoints))).ToUpper();
                textRequired.gameObject.SetActive(false);
            }
            else
            {
                iconRequired.gameObject.SetActive(false);
                textRequired.gameObject.SetActive(true);
                textRequired.text = requiredbtntext;
            }
        }
    }

    /// <summary>
    /// Writes the string from GetLocalizedNameMaxParam into the max-part label; other button types
    /// ignore the call.
    /// </summary>
    public void SetRequiredMaxPart(Weapon currentWeapon)
    {
        if (buttonType == ButtonType.requiredMaxPart)
        {
            textRequiredMaxPart.gameObject.SetActive(true);
            string sparam = currentWeapon.GetLocalizedNameMaxParam();
            textRequiredMaxPart.text = sparam;
        }
    }

    public void SetRequiredMaxPart(Helmet currentHelmet)
    {
        if (buttonType == ButtonType.requiredMaxPart)
        {
            textRequiredMaxPart.gameObject.SetActive(true);
            string sparam = currentHelmet.GetLocalizedNameMaxParam();
            textRequiredMaxPart.text = sparam;
        }
    }

    /// <summary>
    /// Picks the previous level's camo sprite, padded to two digits: tuning_required 5 gives
    /// "cam04".
    /// </summary>
    public void SetRequiredTuning(int tuning_required)
    {
        if (buttonType == ButtonType.requiredTuning ||
            buttonType == ButtonType.requiredMaxPart)
        {
            iconRequired.SetSprite("cam" + (tuning_required - 1).ToString("D2"));
            iconRequired.gameObject.SetActive(true);
            textRequired.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the remaining-uses text on an installed button; null text leaves the label unchanged.
    /// </summary>
    public void SetRemains(string requiredbtntext)
    {
        if (buttonType == ButtonType.installed)
        {
            if (requiredbtntext != null)
            {
                textRequired.gameObject.SetActive(true);
                textRequired.text = requiredbtntext;
            }
        }
    }

    void OnClick()
    {
        if (buttonType == ButtonType.upgrade)
        {
            // item stays special unless a weapon or helmet is found. BuyCamo returns at once for
            // special, so with no item the click does nothing.
            int left_uses = 0;
            SniperArena.Items item = SniperArena.Items.special;
            if (menuCamBtns.menuCamo.item == SniperArena.Items.weapon)
            {
                Weapon w = menuCamBtns.menuCamo.GetCurrentWeapon();
                if (w != null)
                {
                    left_uses = w.camo_leftuses;
                    item = SniperArena.Items.weapon;
                }
            }
            else if (menuCamBtns.menuCamo.item == SniperArena.Items.helmet)
            {
                // The helmet branch reads the active helmet directly instead of asking the camo
                // menu.
                Helmet h = Helmets.GetActiveHelmet();
                if (h != null)
                {
                    left_uses = h.camo_leftuses;
                    item = SniperArena.Items.helmet;
                }
            }
            // Uses left mean a camo is still in effect, so buying asks for confirmation first; the
            // null No action does nothing.
            if (left_uses > 0)
            {
                YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
                if (item == SniperArena.Items.weapon)
                {
                    dialog.Init
                    (
                        Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
                        Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_MESSAGE")),
                        delegate
                        {
                            BuyCamo(item);
                        },
                        null
                    );
                }
                else // helmet
                {
                    dialog.Init
                    (
                        Localization.GetTranslationForWord(Localization.GetWord("OTHER_HELMETCAMO_HEADER")),
                        Localization.GetTranslationForWord(Localization.GetWord("OTHER_HELMETCAMO_MESSAGE")),
                        delegate
                        {
                            BuyCamo(item);
                        },
                        null
                    );
                }
                dialog.Show();
            }
            else
            {
                BuyCamo(item);
            }

        }
    }

    /// <summary>
    /// Charges cost in the selected camo's currency and sends the purchase only if Money.Pay
    /// succeeds; otherwise it opens a not-enough-money dialog. A currency other than dollars or
    /// crystals does nothing.
    /// </summary>
    private void BuyCamo(SniperArena.Items item)
    {
        if (item == SniperArena.Items.special)
        {
            return;
        }
        if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Dollars)
        {
            if (Money.Pay(cost, Money.MoneyTypes.Dollars))
            {
                BuyItem(item);
            }
            else
            {
                MenuNotEnoughMoney.Instance.NotEnoughDollars();
            }
        }
        else if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Crystals)
        {
            if (Money.Pay(cost, Money.MoneyTypes.Crystals))
            {
                BuyItem(item);
            }
            else
            {
                MenuNotEnoughMoney.Instance.NotEnoughCrystals();
            }
        }
    }

    /// <summary>
    /// Sends the server request, then disables this collider and global UI input. Input comes back
    /// only when a buy handler calls InputEnabled(true).
    /// </summary>
    private void BuyItem(SniperArena.Items item)
    {
        switch (item)
        {
            case SniperArena.Items.weapon:
                SocketServerLink.Instance.BuyWeaponCamo(menuCamBtns.menuCamo.GetCurrentWeapon().type, menuCamBtns.menuCamo.GetCurrentCamo().tuningType);
                break;
            case SniperArena.Items.helmet:
                SocketServerLink.Instance.BuyTuning(Tunings.TuningGroups.HelmetCamo, Helmets.GetActiveHelmet().type, menuCamBtns.menuCamo.GetCurrentCamo().tuningType);
                break;
        }
        button.collider.enabled = false;
        InputEnabled(false);
    }

    /// <summary>
    /// Toggles global tk2d input, swaps the button for the loading object, locks or unlocks the
    /// bottom scroller, and sets textWait to the wait or buy word.
    /// </summary>
    void InputEnabled(bool inputEnabled)
    {
        tk2dUIManager.Instance.InputEnabled = inputEnabled;
        button.gameObject.SetActive(inputEnabled);
        loadinggo.SetActive(!inputEnabled);
        if (!inputEnabled)
        {
            menuCamBtns.menuCamo.bottomNavigator.LockScroll();
            textWait.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_WAIT"));
        }
        else
        {
            menuCamBtns.menuCamo.bottomNavigator.UnLockScroll();
            textWait.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_BUY"));
        }
    }

    void OnEnable()
    {
        // Subscribes one handler per upgrade button: the weapon handler when the camo menu shows
        // weapons, the helmet handler when SniperArena.currentItem is helmet.
        if (buttonType == ButtonType.upgrade)
        {
            if (menuCamBtns.menuCamo.item == SniperArena.Items.weapon)
            {
                SocketServerLink.GetServer().OnTuningBuyed += OnWeaponHandleBuyed;
            }
            else if (SniperArena.currentItem == SniperArena.Items.helmet)
            {
                SocketServerLink.GetServer().OnTuningBuyed += OnHelmetHandleBuyed;
            }
            button.collider.enabled = true;
        }
        if (buttonType == ButtonType.installed ||
            buttonType == ButtonType.required ||
            buttonType == ButtonType.requiredMaxPart ||
            buttonType == ButtonType.requiredTuning ||
            buttonType == ButtonType.requiredVeteran)
            button.collider.enabled = false;
    }

    void OnDisable()
    {
        if (buttonType == ButtonType.upgrade)
        {
            // This null check covers the whole if/else below. Removing a handler that was never
            // added, or that the handler already removed itself, changes nothing.
            if (SocketServerLink.GetServer()!=null)
            if (menuCamBtns.menuCamo.item == SniperArena.Items.weapon)
            {
                SocketServerLink.GetServer().OnTuningBuyed -= OnWeaponHandleBuyed;
            }
            else if (SniperArena.currentItem == SniperArena.Items.helmet)
            {
                SocketServerLink.GetServer().OnTuningBuyed -= OnHelmetHandleBuyed;
            }
        }
    }

    /// <summary>
    /// Ignores purchase events for any camo other than the one currently selected, so only the
    /// matching button reacts.
    /// </summary>
    void OnWeaponHandleBuyed(int type, int item_type, int tuning_type)
    {
        if (menuCamBtns.menuCamo.GetCurrentCamo().tuningType == tuning_type)
        {
            menuCamBtns.menuCamo.GetCurrentWeapon().camo_type = tuning_type;
            // The new camo starts with the full max_uses of its tuning entry.
            menuCamBtns.menuCamo.GetCurrentWeapon().camo_leftuses = Tunings.GetCamouflage(menuCamBtns.menuCamo.GetCurrentWeapon().type, tuning_type).max_uses;
            menuCamBtns.menuCamo.ApplyStats();

            string txt = "";
            // More than 10000 uses is shown as unlimited; 25 uses would fill LEFT_BATTLES with 25.
            if (menuCamBtns.menuCamo.GetCurrentWeapon().camo_leftuses > 10000)
            {
                txt = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
            }
            else
            {
                txt = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), menuCamBtns.menuCamo.GetCurrentWeapon().camo_leftuses);
            }
            menuCamBtns.ShowButton(menuCamBtns.installed, txt);
            menuCamBtns.menuCamo.LockBottomButtons();

            // Unsubscribes after the first matching event so later purchases don't reach this
            // button, then unfreezes input.
            SocketServerLink.GetServer().OnTuningBuyed -= OnWeaponHandleBuyed;
            InputEnabled(true);
        }
    }

    /// <summary>
    /// Unlike the weapon handler, this one does not compare tuning_type; it applies each event it
    /// gets to the active helmet.
    /// </summary>
    void OnHelmetHandleBuyed(int type, int item_type, int tuning_type)
    {
        Helmet helmet = Helmets.GetActiveHelmet();
        helmet.camo_type = tuning_type;
        helmet.camo_leftuses = Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, helmet.type, tuning_type).max_uses;
        menuCamBtns.menuCamo.ApplyStats();
        string txt = "";
        if (helmet.camo_leftuses > 10000)
        {
            txt = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
        }
        else
        {
            txt = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), helmet.camo_leftuses);
        }
        menuCamBtns.ShowButton(menuCamBtns.installed, txt);
        menuCamBtns.menuCamo.LockBottomButtons();

        SocketServerLink.GetServer().OnTuningBuyed -= OnHelmetHandleBuyed;
        InputEnabled(true);
    }

    /// <summary>
    /// Clears the camo type and uses on the active weapon and recalculates its attributes; a weapon
    /// whose camo_type is 0 is left untouched.
    /// </summary>
    void OnWeaponCamoRemoved()
    {
        Weapon w = Weapons.GetActiveWeapon();
        if (w.camo_type != 0)
        {
            w.camo_type = 0;
            w.camo_leftuses = 0;
            Weapons.RecaculateAttributes(w);
            Debug.Log("Camo removed");
        }
    }
}
