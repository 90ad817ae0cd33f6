/*
 * Runs one helmet aero tuning button in the camo menu, whose look and behaviour depend on
 * buttonType (buy, installed, locked by rank, part, tuning, or in development). Only the upgrade
 * type takes clicks and listens for the server's tuning-bought event. A click may first ask for
 * confirmation, then pays in the current camo's currency and sends a buy request. While that
 * request is pending, global UI input and bottom scrolling are locked and a loading object is
 * shown. The server callback stores the new aero on the active helmet, refreshes stats, switches
 * to the installed button and restores input.
 */
using UnityEngine;

public class MenuAeroButton : MonoBehaviour 
{

	/// <summary>
	/// Only upgrade is clickable: Awake subscribes OnClick just for it, and OnEnable disables the
	/// collider for every other type.
	/// </summary>
	public enum ButtonType{upgrade, installed, required, requiredMaxPart, requiredTuning, inDevelop};
	public ButtonType buttonType;
	public tk2dUIItem button;
	public GameObject blueSpites;
	public GameObject greenSprites;
	public int cost;
	public tk2dTextMesh[] costText;//price(this)|price(hold)
	public tk2dSprite iconRequired;
	public tk2dTextMesh textRequired;
	public tk2dTextMesh textRequiredMaxPart;//required camo models to use helmet aero
	public tk2dTextMesh textRequiredTuning;//helmet's tuningType required to equip this aero
	public GameObject loadinggo;
	public Transform spiner;
	/// <summary>
	/// Spinner speed in degrees per second around Z; Update scales it by deltaTime so the speed
	/// does not depend on frame rate.
	/// </summary>
	public float angle;
	public tk2dTextMesh textWait;
	
	/// <summary>
	/// Parent's MenuAeroButtons, which gives access to the current camo, the bottom navigator and
	/// the other button states.
	/// </summary>
	private MenuAeroButtons menuCamBtns;

	void Update()
	{
		if(spiner != null)
			spiner.Rotate(new Vector3(0, 0, angle * Time.deltaTime));
	}
	
	void Awake ()
	{
		// The click subscription is decided once, in Awake, so changing buttonType later does not
		// add or remove it.
		if (buttonType != ButtonType.installed 
		    && buttonType != ButtonType.required 
		    && buttonType != ButtonType.requiredMaxPart 
		    && buttonType != ButtonType.requiredTuning
		    && buttonType != ButtonType.inDevelop) 
		{
			button.OnClick += OnClick;
		}
		
		if (menuCamBtns == null)
		{
			menuCamBtns = transform.parent.GetComponent<MenuAeroButtons>();
		}
	}
	
	
	public void SetCost(int value)
	{
		// Resolved here as well because Unity skips Awake on an inactive object, so SetCost may
		// run before it.
		if (menuCamBtns == null)
		{
			menuCamBtns = transform.parent.GetComponent<MenuAeroButtons>();
		}

		// Dollars show the green sprites and crystals the blue ones; any other money type leaves
		// both as they were.
		if(buttonType == ButtonType.upgrade)
		{
			if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Dollars)
			{
				blueSpites.SetActive(false);
				greenSprites.SetActive(true);                 
			}
			else if(menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Crystals)
			{               
				blueSpites.SetActive(true);
				greenSprites.SetActive(false);
			}
		}
		
		cost = value;
		
		// An empty array only logs; the loop below then sets nothing.
		if (costText.Length == 0)
		{
			Debug.LogError("Armory cost label not setted");
		}
		
		foreach (tk2dTextMesh label in costText)
		{
			// Formatted with group separators using the number format from Util.GetNumberFormat.
			label.text = cost.ToString("n", Util.GetNumberFormat());
			label.Commit();
		}
	}
	
	public void SetRequired(int rankpoints, string requiredbtntext)
	{
		if (buttonType == ButtonType.required)
		{
			iconRequired.SetSprite(Title.GetImageName(rankpoints));
			
			// With a null text the rank icon is shown; the rank title is still written into
			// textRequired but kept hidden.
			if(requiredbtntext == null)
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
	
	public void SetRequiredMaxPart(Weapon currentWeapon)
	{
		if (buttonType == ButtonType.requiredMaxPart)
		{
			textRequiredMaxPart.gameObject.SetActive(true);
			textRequiredMaxPart.text = currentWeapon.GetLocalizedNameMaxParam();
		}
	}
	
	public void SetRequiredMaxPart(Helmet currentHelmet)
	{
		if (buttonType == ButtonType.requiredMaxPart)
		{
			textRequiredMaxPart.gameObject.SetActive(true);
			textRequiredMaxPart.text = currentHelmet.GetLocalizedNameMaxParam();
		}
	}
	
	public void SetRequiredTuning(int tuning_required)
	{
		if (buttonType == ButtonType.requiredTuning || buttonType == ButtonType.requiredMaxPart)
		{
			// The icon name comes from tuning_required minus one, padded to two digits, so 3 gives
			// "cam02". This also applies to requiredMaxPart buttons.
			iconRequired.SetSprite("cam"+ (tuning_required - 1).ToString("D2"));
			iconRequired.gameObject.SetActive(true);
			textRequired.gameObject.SetActive(false);
		}
	}
	
	public void SetRemains(string requiredbtntext)
	{
		if (buttonType == ButtonType.installed)
		{
			// A null text leaves the label unchanged.
			if(requiredbtntext != null)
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
			// Without an active helmet, item stays special, but BuyCamo then returns without
			// buying.
			int helmetAeroLeftUses = 0;
			SniperArena.Items item = SniperArena.Items.special;
			Helmet helmet = Helmets.GetActiveHelmet();
			if (helmet != null)
			{
				helmetAeroLeftUses = helmet.aero_leftuses;
				item = SniperArena.Items.helmet;
			}
			
			// Confirmation is asked only while the current aero still has uses left; No passes a
			// null callback, so nothing happens.
			if (helmetAeroLeftUses > 0)
			{
				YesNoDialog yndialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
				yndialog.Init(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
				              Localization.GetTranslationForWord(Localization.GetWord("OTHER_HELMETPAINT_MESSAGE")),
				              delegate()
				              {
					BuyCamo(item);
				},
							  null);
				yndialog.Show();
			}
			else
			{
				BuyCamo(item);
			}
		}
	}

	void BuyCamo(SniperArena.Items item)
	{
		if (Helmets.GetActiveHelmet() == null)
		{
			return;
		}
		if (menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Dollars)
		{
			// Money.Pay reports success; on failure the matching not-enough-money dialog opens
			// instead of sending a request.
			if (Money.Pay(cost, Money.MoneyTypes.Dollars))
			{
				BuyItem(item);
			}
			else                  
			{                   
				MenuNotEnoughMoney.Instance.NotEnoughDollars();
			}
		}
		else if(menuCamBtns.menuCamo.GetCurrentCamo().moneytype == Money.MoneyTypes.Crystals)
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

	void BuyItem(SniperArena.Items item)
	{		
		SocketServerLink.Instance.BuyTuning(Tunings.TuningGroups.HelmetAero, Helmets.GetActiveHelmet().type, menuCamBtns.menuCamo.GetCurrentCamo().tuningType);
		// Disabling the collider blocks repeat clicks until OnEnable turns it back on.
		button.collider.enabled = false;
		InputEnabled(false);
	}
	
	/// <summary>
	/// Switches global tk2d input, the button versus the loading object, the scroll lock and the
	/// wait/buy label together, so both states stay consistent.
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
		if (buttonType == ButtonType.upgrade) 
		{
			// Subscribed on each enable and removed in OnDisable, so a hidden button does not
			// react to purchases.
			SocketServerLink.GetServer().OnTuningBuyed += OnHelmetAeroBuyed;
			button.collider.enabled = true;
		}
		
		if (buttonType == ButtonType.installed
		    || buttonType == ButtonType.required
		    || buttonType == ButtonType.requiredMaxPart
		    || buttonType == ButtonType.requiredTuning
		    || buttonType == ButtonType.inDevelop) 
		{
			button.collider.enabled = false;
		}
	}
	
	void OnDisable()
	{
		if (buttonType == ButtonType.upgrade && SocketServerLink.GetServer() != null)
		{
			SocketServerLink.GetServer().OnTuningBuyed -= OnHelmetAeroBuyed;
		}
	}
	
	void OnHelmetAeroBuyed(int type, int item_type, int tuning_type)
	{
		Helmet curHelmet = Helmets.GetActiveHelmet();
		curHelmet.aero_type = tuning_type;
		// Uses are reset to the max_uses of the bought tuning for this helmet type.
		curHelmet.aero_leftuses = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, curHelmet.type, tuning_type).max_uses;
		menuCamBtns.menuCamo.ApplyStats();
		
		string leftBattles;
		// Counts above 10000 are shown as unlimited: 10001 gives the no-limit text, 10000 gives
		// "10000" left battles.
		if (curHelmet.aero_leftuses > 10000)
		{
			leftBattles = Localization.GetTranslationForWord(Localization.GetWord("CAMO_NO_LIMIT_BATTLES"));
		}
		else
		{
			leftBattles = string.Format(Localization.GetTranslationForWord(Localization.GetWord("LEFT_BATTLES")), curHelmet.aero_leftuses);
		}
		// Shows the installed button with the remaining battles text and locks the bottom buttons
		// before input is restored.
		menuCamBtns.ShowButton(menuCamBtns.installed, leftBattles);
		menuCamBtns.menuCamo.LockBottomButtons();
		InputEnabled(true);
	}
	
	void OnWeaponCamoRemoved()
	{
	}
}
