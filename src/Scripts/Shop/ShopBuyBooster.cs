/*
 * Runs a purchase panel for one booster type. Each enable collects the matching items of shop
 * group 3 into parallel lists, labels one amount button per item and selects the first. Clicking
 * an amount button moves the selector and recolors the labels. Change then shows the buy button
 * for that item's currency, its price and any discount badge. The buy button pays through
 * Money.Pay and then asks the server to buy the selected item, or shows a not-enough-money
 * message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;




public class ShopBuyBooster : MonoBehaviour
{
	public Booster.Types type;
	/// <summary>
	/// Parallel to boosterItem, so index i in both lists and in buttons refers to the same offer.
	/// </summary>
	public List<Booster> booster = null;
	public List<ShopItem> boosterItem = null;

	public tk2dTextMesh discount;
	public ShopCashStock stock;

	public ShopItem shopItem;

	public tk2dUIItem buybuttonDollars;
	public tk2dUIItem buybuttonCrystals;

	public delegate void OnSelectDeligate(int index);
	public OnSelectDeligate OnSelect;

	public tk2dUIItem[] buttons;
	
	public tk2dSlicedSprite selector;
	[HideInInspector]
	public int currentIndex = 0;
	
	Shop.Groups group =  Shop.Groups.Boosters;
	
	public Color offColor = new Color(1f, 0.7372f, 0f, 1f);
	public Color onCollor = new Color(0.2039f, 0.1333f, 0f, 1f);
	public Color diableColor;

	// Use this for initialization
	public void Init () 
	{
		booster = new List<Booster>();
		boosterItem = new List<ShopItem>();

		buybuttonCrystals.OnClick += OnBuyButtonClick;
		buybuttonDollars.OnClick += OnBuyButtonClick;
		buybuttonDollars.gameObject.SetActive(false);
		buybuttonCrystals.gameObject.SetActive(false);		
		
		// Button i reads booster[i], so at least buttons.Length matching items must exist for the
		// loop below.
		foreach( KeyValuePair<int, ShopItem> itemPair in Shop.items[3] )
		{
			
			if(Shop.boosters[itemPair.Value.item_id].type == type)
			{
				booster.Add(Shop.boosters[itemPair.Value.item_id]);
				boosterItem.Add(itemPair.Value);
			}
		}
		
		
		for(int i = 0; i<buttons.Length; i++ )
		{
			// Only enabled buttons get the click handler; disabled ones get the disabled color but
			// still show an amount.
			if(buttons[i].enabled == true)
			{
				buttons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().color = offColor;
				
				buttons[i].OnClickUIItem+=OnClick;
			}
			else
				buttons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().color = diableColor;
			
			
			buttons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().text = "" + booster[i].amount;
		}
		
		
		// Button 0 is colored as chosen and its item is loaded before SetIndex moves the selector
		// there.
		buttons[0].gameObject.GetComponentInChildren<tk2dTextMesh>().color = onCollor;
		
		
		currentIndex = 0;
		
		Change(0);
		
		
		SetIndex(0);
	}
	
	
	void OnShopBuyOk(ShopItem itm)
	{
	}
	
	
	
	void OnBuyButtonClick()
	{

		if( Money.Pay(shopItem.price, shopItem.money_type) )
		{
			
			SocketServerLink.Instance.BuyShopItem(shopItem);
		}
		else
		{
			if(shopItem.money_type == Money.MoneyTypes.Dollars)
				MenuNotEnoughMoney.Instance.NotEnoughDollars();
			if(shopItem.money_type == Money.MoneyTypes.Crystals)
				MenuNotEnoughMoney.Instance.NotEnoughCrystals();
		}
	}
	
	void OnEnable()
	{
		SocketServerLink.Instance.OnShopBuyOk+=OnShopBuyOk;
		
		// Init runs on every enable and rebuilds the lists; OnDisable removes the buy-button
		// handlers that Init adds.
		Init();
	}
	
	void OnDisable()
	{
		SocketServerLink.Instance.OnShopBuyOk-=OnShopBuyOk;
		
		buybuttonCrystals.OnClick -= OnBuyButtonClick;
		buybuttonDollars.OnClick -= OnBuyButtonClick;
	}
	
	void Change(int i)
	{
		shopItem = boosterItem[i];
		if(shopItem.money_type == Money.MoneyTypes.Dollars)
		{
			buybuttonDollars.gameObject.SetActive(true);
			buybuttonDollars.gameObject.GetComponentInChildren<tk2dTextMesh>().text = "" + shopItem.price;
			
			buybuttonCrystals.gameObject.SetActive(false);
		}
		else
		{
			buybuttonDollars.gameObject.SetActive(false);
			
			buybuttonCrystals.gameObject.SetActive(true);
			buybuttonCrystals.gameObject.GetComponentInChildren<tk2dTextMesh>().text = "" + shopItem.price;
		}
		
		stock.gameObject.SetActive(false);
		
		
		// The values 1 and 2 are codes for two labelled offers that also show the stock banner;
		// any other nonzero value is shown as a bonus, so 15 reads +15%.
		if(shopItem.limited_percent != 0)
		{
			discount.transform.parent.gameObject.SetActive(true);
			if(shopItem.limited_percent == 1)
			{
				discount.text = Localization.GetTranslationForWord(Localization.GetWord("DISCOUNT_ECONOM"));
				stock.gameObject.SetActive(true);
				stock.SetText(Localization.GetTranslationForWord(Localization.GetWord("STOCK_TEXT")));				
			}
			else if(shopItem.limited_percent == 2)
			{
				discount.text = Localization.GetTranslationForWord(Localization.GetWord("DISCOUNT_PROFIT"));
				stock.gameObject.SetActive(true);
				stock.SetText(Localization.GetTranslationForWord(Localization.GetWord("BEST_CHOICE_TEXT")));
			}
			else
			{
				discount.text = "+" + shopItem.limited_percent + "%";
			}
			
		}
		else
		{
			discount.transform.parent.gameObject.SetActive(false);
		}
		
	}

	void OnClick(tk2dUIItem item)
	{

		// Maps the clicked item back to its position; Change runs even for the current button,
		// which refreshes the buy button.
		int x = Array.IndexOf(buttons, item);
		
		if(currentIndex != x )
		{
			
			SetIndex(x);
		}
		
		Change(x);
	}

	
	public void SetIndex(int index)
	{
		try
		{
			// An index out of range throws here and is only logged, so currentIndex and the label
			// colors stay unchanged.
			selector.transform.localPosition = new Vector3(buttons[index].transform.localPosition.x,-689f, 0f);
			currentIndex = index;
			
			ChengeTextColor(currentIndex);
			
			if(OnSelect!= null)
				OnSelect(currentIndex);
			
			
		}
		catch
		{
			Debug.LogError("Set index fail. Element with Index"+index+" not found");
		}
		
	}
	
	/// <summary>
	/// Colors the chosen button's label with onCollor, and every other label with offColor or
	/// diableColor depending on whether its button is enabled.
	/// </summary>
	void ChengeTextColor(int index)
	{
		buttons[index].gameObject.GetComponentInChildren<tk2dTextMesh>().color = onCollor;
		
		for(int i = 0; i<buttons.Length; i++)
		{
			if(i!= index)
			{
				if(buttons[i].enabled == true)
					buttons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().color = offColor;
				else
					buttons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().color = diableColor;
			}
		}
	}
}
