/*
 * One button of the armory weapon service panel. Depending on its ButtonType it shows a price, a
 * rank or tuning requirement, or the battles left on installed handling. For the upgrade type it
 * also buys a weapon handling tuning. A click may first ask for confirmation, then pays in the
 * handle's currency and sends the purchase to the socket server. It then locks all tk2d input and
 * shows a spinner until the server's OnTuningBuyed event arrives. That event is subscribed in
 * OnEnable, and its handler applies the new handling, asks the parent MenuWeaponServiceButtons to
 * show the installed button, and unlocks input.
 */
using System;
using UnityEngine;

public class MenuWeaponServiceButton : MonoBehaviour
{
	/// <summary>
	/// Only upgrade registers the click handler and listens for purchase results; installed,
	/// required and requiredTuning are display-only and keep their colliders off.
	/// </summary>
	public MenuWeaponServiceButton.ButtonType buttonType;

	public tk2dUIItem button;

	/// <summary>
	/// The two sprite groups mark the currency: greenSprites for dollars, blueSpites for crystals,
	/// toggled in SetCost.
	/// </summary>
	public GameObject blueSpites;

	public GameObject greenSprites;

	public int cost;

	public tk2dTextMesh[] costText;

	public tk2dSprite iconRequired;

	public tk2dTextMesh textRequired;

	public tk2dTextMesh textRequiredTuning;

	/// <summary>
	/// Shown instead of the button while a purchase request is pending; see InputEnabled.
	/// </summary>
	public GameObject loadinggo;

	public Transform spiner;

	/// <summary>
	/// Spin speed of spiner in degrees per second.
	/// </summary>
	public float angle;

	public tk2dTextMesh textWait;

	/// <summary>
	/// Looked up on the transform parent both in Awake and in SetCost, so it is set whichever of
	/// the two runs first.
	/// </summary>
	private MenuWeaponServiceButtons menuCamBtns;

	/// <summary>
	/// Found by name once in Awake; its animation is played when a purchase is sent.
	/// </summary>
	private GameObject SpinLight;

	private void Update()
	{
		if (spiner != null)
		{
			// Scaling by deltaTime keeps the speed frame-rate independent; for example, angle 180
			// turns half a circle per second.
			spiner.Rotate(new Vector3(0f, 0f, this.angle * Time.deltaTime));
		}
	}

	private void Awake()
	{
		this.SpinLight = GameObject.Find("FX_SpinLight");
		// Display-only button types never get a click handler, so clicks on them do nothing.
		if (this.buttonType != MenuWeaponServiceButton.ButtonType.installed && this.buttonType != MenuWeaponServiceButton.ButtonType.required && this.buttonType != MenuWeaponServiceButton.ButtonType.requiredTuning)
		{
			this.button.OnClick += new Action(this.OnClick);
		}
		if (this.menuCamBtns == null)
		{
			this.menuCamBtns = base.transform.parent.GetComponent<MenuWeaponServiceButtons>();
		}
	}

	public void SetCost(int value)
	{
		if (this.menuCamBtns == null)
		{
			this.menuCamBtns = base.transform.parent.GetComponent<MenuWeaponServiceButtons>();
		}
		// The currency sprites change only for an upgrade button on the weapon menu; other cases
		// leave both sprite groups as they were.
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.upgrade && this.menuCamBtns.menu.item == SniperArena.Items.weapon)
		{
			if (this.menuCamBtns.menu.GetCurrentHandle().moneytype == Money.MoneyTypes.Dollars)
			{
				this.blueSpites.SetActive(false);
				this.greenSprites.SetActive(true);
			}
			else if (this.menuCamBtns.menu.GetCurrentHandle().moneytype == Money.MoneyTypes.Crystals)
			{
				this.greenSprites.SetActive(false);
				this.blueSpites.SetActive(true);
			}
		}
		this.cost = value;
		// With no labels the error is logged but the cost is still stored; the loop below then
		// does nothing.
		if (this.costText.Length == 0)
		{
			Debug.LogError("Armory cost label not setted");
		}
		for (int i = 0; i < this.costText.Length; i++)
		{
			// Formatted with the "n" numeric format and the provider from Util. Commit makes tk2d
			// rebuild the text mesh.
			this.costText[i].text = cost.ToString("n", Util.GetNumberFormat());
			this.costText[i].Commit();
		}
	}

	public void SetRequired(int rankpoints, string requiredbtntext)
	{
        if (this.buttonType == MenuWeaponServiceButton.ButtonType.required)
		{
            // The sprite always follows rankpoints, even when the text replaces the icon below.
            this.iconRequired.SetSprite(Title.GetImageName(rankpoints));
            // With null text the rank icon is shown and the hidden label receives the upper-cased
            // translated rank title. With non-null text the icon is hidden and the given text is
            // shown.
            if (requiredbtntext == null)
            {
				this.iconRequired.gameObject.SetActive(true);
				this.textRequired.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(rankpoints))).ToUpper();
				this.textRequired.gameObject.SetActive(false);
			}
			else
			{
				this.iconRequired.gameObject.SetActive(false);
				this.textRequired.gameObject.SetActive(true);
				this.textRequired.text = requiredbtntext;
            }
		}
	}

	public void SetRequiredTuning(int tuning_required)
	{
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.requiredTuning)
		{
			// The sprite name is built from the required tuning minus one in two digits; for
			// example, tuning_required 3 gives "handle02".
			this.iconRequired.SetSprite("handle" + (tuning_required - 1).ToString("D2"));
			this.iconRequired.gameObject.SetActive(true);
			this.textRequired.gameObject.SetActive(false);
		}
	}

	public void SetRemains(string requiredbtntext)
	{
		// Null text leaves the label unchanged.
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.installed && requiredbtntext != null)
		{
			this.textRequired.gameObject.SetActive(true);
			this.textRequired.text = requiredbtntext;
		}
	}

	private void OnClick()
	{
        if (this.buttonType == MenuWeaponServiceButton.ButtonType.upgrade && this.menuCamBtns.menu.item == SniperArena.Items.weapon)
        {
            Weapon currentWeapon = menuCamBtns.menu.GetCurrentWeapon();
            if (currentWeapon != null)
            {
                // A positive handling_leftuses means the current handling still has uses left. The
                // player must confirm replacing it, and BuyHandle runs only on yes.
                if (currentWeapon.handling_leftuses > 0)
                {
                    var service_dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
                    service_dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("OTHER_SERVICE_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("OTHER_SERVICE_MESSAGE")), BuyHandle, null);
                    service_dialog.Show();
                }
                else
                {
                    BuyHandle();
                }
            }
        }
	}

    void BuyHandle()
    {
        // Pays in the currency of the current handle. On success it sends the request and locks
        // the UI; on failure it shows the not-enough-money prompt. Any other currency does
        // nothing.
        if (this.menuCamBtns.menu.GetCurrentHandle().moneytype == Money.MoneyTypes.Dollars)
        {
            if (Money.Pay(this.cost, Money.MoneyTypes.Dollars))
            {
                SocketServerLink.Instance.BuyTuning(Tunings.TuningGroups.WeaponHandling, this.menuCamBtns.menu.GetCurrentWeapon().type, this.menuCamBtns.menu.GetCurrentHandle().tuningType);
                // Input stays locked until OnWeaponHandleBuyed calls InputEnabled(true).
                this.button.collider.enabled = false;
                this.InputEnabled(false);
                this.SpinLight.GetComponent<Animation>().Play("SpinLight_rotate");
                return;
            }
            MenuNotEnoughMoney.Instance.NotEnoughDollars();
        }
        else if (this.menuCamBtns.menu.GetCurrentHandle().moneytype == Money.MoneyTypes.Crystals)
        {
            if (Money.Pay(this.cost, Money.MoneyTypes.Crystals))
            {
                SocketServerLink.Instance.BuyTuning(Tunings.TuningGroups.WeaponHandling, this.menuCamBtns.menu.GetCurrentWeapon().type, this.menuCamBtns.menu.GetCurrentHandle().tuningType);
                this.button.collider.enabled = false;
                this.InputEnabled(false);
                this.SpinLight.GetComponent<Animation>().Play("SpinLight_rotate");
                return;
            }
            MenuNotEnoughMoney.Instance.NotEnoughCrystals();
        }
	}

	private void InputEnabled(bool inputEnabled)
	{
		// This switches input for the whole tk2d UI, not only this button, and also locks or
		// unlocks the bottom navigator's scrolling.
		tk2dUIManager.Instance.InputEnabled = inputEnabled;
		this.button.gameObject.SetActive(inputEnabled);
		this.loadinggo.SetActive(!inputEnabled);
		if (!inputEnabled)
		{
			this.menuCamBtns.menu.bottomNavigator.LockScroll();
			this.textWait.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_WAIT"));
		}
		else
		{
			this.menuCamBtns.menu.bottomNavigator.UnLockScroll();
			this.textWait.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_BUY"));
		}
	}

	private void OnEnable()
	{
		// menuCamBtns is already set here because Awake runs before OnEnable. Each enable adds one
		// subscription, and OnDisable removes it.
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.upgrade)
		{
			if (this.menuCamBtns.menu.item == SniperArena.Items.weapon)
			{
				SocketServerLink.GetServer().OnTuningBuyed += this.OnWeaponHandleBuyed;
			}
			this.button.collider.enabled = true;
		}
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.installed || this.buttonType == MenuWeaponServiceButton.ButtonType.required || this.buttonType == MenuWeaponServiceButton.ButtonType.requiredTuning)
		{
			this.button.collider.enabled = false;
		}
	}

	private void OnDisable()
	{
		// The server null check lets this run during teardown without throwing.
		if (this.buttonType == MenuWeaponServiceButton.ButtonType.upgrade && SocketServerLink.GetServer() != null)
		{
			if (this.menuCamBtns.menu.item == SniperArena.Items.weapon)
			{
				SocketServerLink.GetServer().OnTuningBuyed -= this.OnWeaponHandleBuyed;
			}
		}
	}

	private void OnWeaponHandleBuyed(int type, int item_type, int tuning_type)
	{
		// Ignores results whose first argument is not 1, or whose tuning type differs from the
		// currently selected handle; item_type is not checked.
		if (type != 1 || this.menuCamBtns.menu.GetCurrentHandle().tuningType != tuning_type)
		{
			return;
		}
		this.menuCamBtns.menu.GetCurrentWeapon().handling_type = tuning_type;
		int reward = ServerData.GetTuningReward(Tunings.TuningGroups.WeaponHandling, tuning_type);
		// A positive server reward sets the uses, for example reward 5 gives 5 battles; a reward
		// of 0 falls back to the tuning's max_uses.
		this.menuCamBtns.menu.GetCurrentWeapon().handling_leftuses = reward > 0 ? reward : Tunings.GetTuning(Tunings.TuningGroups.WeaponHandling, this.menuCamBtns.menu.GetCurrentWeapon().type, tuning_type).max_uses;
		this.menuCamBtns.menu.ApplyStats();
		// Switches the panel to the installed button, with LEFT_BATTLES formatted with the new
		// count of uses.
		this.menuCamBtns.ShowButton(this.menuCamBtns.installed, string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), this.menuCamBtns.menu.GetCurrentWeapon().handling_leftuses));
		this.menuCamBtns.menu.LockBottomButtons();
		// Unsubscribes after one success. A later OnDisable removing it again does nothing, since
		// removing an absent handler is a no-op.
		SocketServerLink.GetServer().OnTuningBuyed -= this.OnWeaponHandleBuyed;
		this.InputEnabled(true);
	}

	public enum ButtonType
	{
		upgrade,
		installed,
		required,
		requiredTuning
	}
}
