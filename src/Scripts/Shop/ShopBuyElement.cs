/*
 * Drives one shop row. Init copies the ShopItem, sets the name and icon for avatar, emblem or flag
 * rows, and records a required level if the player is below it. StartX then shows either the level
 * lock or the discount, the countdown and the buy button. UpdateItem switches owned rows to an
 * install or installed state. Buying pays locally, sends the purchase and moves straight to
 * Install. Installing sends a profile change, and the server's confirmation makes every sibling
 * row refresh. A static flag allows one install request at a time across all rows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShopBuyElement : MonoBehaviour 
{
	public string name;
	public int id;
	public int item_id;
	public Shop.Groups group;
	public enum ButtonStatus
	{
		buy,
		install,
		installed
	}
	public ButtonStatus buttonStatus;

	public Money.MoneyTypes money_type;
	public int price;

	public int limited_start;
	public int limited_end;
	public int limited_percent;

	public tk2dTextMesh discount;
	
	
	public tk2dTextMesh delivery;
	
	public GameObject limited;
	
	public tk2dSprite iconFlag;
	
	public tk2dSprite iconAvatar;
	public GameObject avatarBG;
	
	public LocalizationTextMesh nameLbl;

	public tk2dTextMesh priceLbl;
	
	public tk2dUIItem buybutton;
	
	public tk2dTextMesh priceCrLbl;
	public tk2dUIItem buyCrbutton;
	
	public tk2dUIItem installrbutton;
	public GameObject installedrbutton;

	public tk2dTextMesh installedrbuttonText;

	public GameObject Requiredbutton;
	public tk2dTextMesh RequiredbuttonText;
	public GameObject RequiredText;

	int req_level = 0;
	
	public ShopItem currentItem;
	
	/// <summary>
	/// Static, so it is shared by every row: while a request is out, install clicks on any row are
	/// ignored until ChangeProfileDataOk clears it.
	/// </summary>
	static bool install_pending = false;
	
	bool inst = false;
	
	bool isTicking;

	System.Globalization.NumberFormatInfo nfi;

	public void Init(ShopItem item)
	{
		id = item.id;
		item_id = item.item_id;
		group = item.group;
		
		money_type = item.money_type;
		
		price = item.price;
		
		limited_start = (int)item.limited_start;
		limited_end = (int)item.limited_end;
		limited_percent = item.limited_percent;
		
		currentItem = item;
		
		switch(group)
		{
		case Shop.Groups.Avatars:
			Debug.Log(item_id);
			name = Shop.avatars[item_id].name;
			nameLbl.wordIndex = "AVATAR_NAME_"+name;
			iconAvatar.gameObject.SetActive(true);
			avatarBG.SetActive(true);
			iconAvatar.spriteId = iconAvatar.GetSpriteIdByName(name);
				
			int x = Experience.GetLevel(Experience.Value);
			// req_level stays 0 when the player's level already meets the requirement; a nonzero
			// value makes StartX show the lock instead of the buy controls.
			if(x < Shop.avatars[item_id].req_level) req_level = Shop.avatars[item_id].req_level;
			break;
		case Shop.Groups.Boosters:
			
			
			break;
		case Shop.Groups.Emblems:
			
			name = Shop.emblems[item_id].name;
			nameLbl.wordIndex = "EMBLEM_NAME_"+item_id;
			iconAvatar.gameObject.SetActive(true);			
			iconAvatar.spriteId = iconAvatar.GetSpriteIdByName(name);
			int xe = Experience.GetLevel(Experience.Value);
			if(xe < Shop.emblems[item_id].req_level) req_level = Shop.emblems[item_id].req_level;
			break;
		case Shop.Groups.Flags:
			Debug.Log(item);
			name = Shop.flags[item_id];
			
			nameLbl.wordIndex = ServerData.flagInfo[item_id].name;
			
			iconFlag.gameObject.SetActive(true);
			iconFlag.spriteId = iconFlag.GetSpriteIdByName(name);
			break;
		}
			
		StartX();
	}
	
	
	void OnShopBuyOk(ShopItem itm)
	{
		SocketServerLink.Instance.OnShopBuyOk-=OnShopBuyOk;
	}
	
	
	void OnBuyButtonClick()
	{
		// Emblems require a squad; without one, a dialog is shown and nothing is paid.
		if(group==Shop.Groups.Emblems && SAUser.squad_id == 0)
		{
			MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
			dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")));
			dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("MENU_SHOP_EMBLEBS_NEED_SQUAD")));
			dialog.Show();
			return;
		}
		if( Money.Pay(price, money_type) )
		{
			SocketServerLink.Instance.BuyShopItem(currentItem);
			Install(); // Север потдтверждает покупку только после установки, так что покупка вполне себе установка тоже
			
			// Unhooks the dollar button so that a repeat click doesn't pay again.
			buybutton.OnClick -= OnBuyButtonClick;
		}
		else
		{
			if(currentItem.money_type == Money.MoneyTypes.Dollars)
				MenuNotEnoughMoney.Instance.NotEnoughDollars();
			if(currentItem.money_type == Money.MoneyTypes.Crystals)
				MenuNotEnoughMoney.Instance.NotEnoughCrystals();
		}
	}
	
	void StartX()
	{
		buybutton.gameObject.SetActive(false);
		buyCrbutton.gameObject.SetActive(false);
		
		installrbutton.gameObject.SetActive(false);
		installedrbutton.SetActive(false);

		Requiredbutton.gameObject.SetActive(false);
		RequiredText.SetActive(false);

		if(req_level > 0) {
			Requiredbutton.gameObject.SetActive(true);
			RequiredText.SetActive(true);
			RequiredbuttonText.text = Localization.GetTranslationForWord(Localization.GetWord("LEVEL_NAME"))+" "+req_level;
		} else {
		
			// Here the discount is shown as a reduction, so 20 reads -20%.
			if(limited_percent != 0)
			{
				discount.transform.parent.gameObject.SetActive(true);
				discount.text = "-"+limited_percent+"%";
			}
			else
			{
				discount.transform.parent.gameObject.SetActive(false);
				discount.text = string.Empty;
			}
			
			// A nonzero end time marks a limited offer; On starts its countdown.
			if(limited_end != 0)
			{
				delivery.transform.parent.gameObject.SetActive(true);
				
				On();
				limited.SetActive(true);
			}
			else
			{
				delivery.transform.parent.gameObject.SetActive(false);
				limited.SetActive(false);
			}
				
			#region SET PRICE
			if(money_type == Money.MoneyTypes.Crystals)
			{
				buyCrbutton.gameObject.SetActive(true);
				buyCrbutton.OnClick += OnBuyButtonClick;
			}
			else
			{
				buybutton.gameObject.SetActive(true);
				buybutton.OnClick += OnBuyButtonClick;
			}
			
			// Uses the invariant culture with a space as the group separator and no decimals, so a
			// price of 12500 reads 12 500.
			nfi = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
			nfi.NumberGroupSeparator = " ";
			nfi.NumberDecimalDigits = 0;
			
			priceLbl.text = currentItem.price.ToString("n", nfi);
			priceCrLbl.text = currentItem.price.ToString("n", nfi);
			
			priceLbl.Commit();
			#endregion
		}
		// Runs after either branch, so an owned item replaces the buy controls with install or
		// installed.
		UpdateItem();
	}
	
	
	/// <summary>
	/// for purchased
	/// </summary>
	void Install()
	{
		
		buybutton.gameObject.SetActive(false);
		buyCrbutton.gameObject.SetActive(false);
		
		// Emblems have no install step, so buying one marks it as bought straight away.
		if(group == Shop.Groups.Emblems)
			Installed();
		else
		{
			installrbutton.gameObject.SetActive(true);
			installedrbutton.SetActive(false);
			
			// Installing removes this handler itself once it runs.
			installrbutton.OnClick += Installing;
			
		}
	}
	
	void Installing()
	{
		if(install_pending == true) return;
		install_pending = true;
		installrbutton.OnClick -= Installing;
		
		if(group==Shop.Groups.Flags)
		{
			// A flag change keeps the current name and avatar; the avatar branch below keeps the
			// name and flag instead.
			SocketServerLink.Instance.ChangeProfileData(SAUser.PLAYER_NAME, currentItem.item_id, SAUser.avatar_id);
			nickControll = FindObjectOfType<NicknameDialogControl>();
			nickControll.SetupNickData();
			
			SocketServerLink.Instance.OnChangeProfileDataOk+=ChangeProfileDataOk;
		}
		else
		if(group==Shop.Groups.Avatars)
		{
			SocketServerLink.Instance.ChangeProfileData(SAUser.PLAYER_NAME, SAUser.flag_id, currentItem.item_id);
			
			SocketServerLink.Instance.OnChangeProfileDataOk+=ChangeProfileDataOk;
		}
	}
	
	void ChangeProfileDataOk()
	{
		SocketServerLink.Instance.OnChangeProfileDataOk-=ChangeProfileDataOk;
		
		install_pending = false;
		// Refreshes every row under the same parent, because the newly installed item changes
		// which sibling counts as installed.
		var parent = transform.parent.gameObject;
		var buyElements = parent.GetComponentsInChildren<ShopBuyElement>();
		foreach(var element in buyElements)
			element.UpdateItem();
	}
	
	public NicknameDialogControl nickControll;
	
	void Installed()
	{
		buybutton.gameObject.SetActive(false);
		buyCrbutton.gameObject.SetActive(false);
		
		installrbutton.gameObject.SetActive(false);
		installedrbutton.SetActive(true);
		
		if(group == Shop.Groups.Emblems)
		{
			installedrbuttonText.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_BOUGHT"));
		}
		else
		{
			installedrbuttonText.text = Localization.GetTranslationForWord(Localization.GetWord("BTN_INSTALLED"));
		}
		
		
	}

	public void UpdateItem()
	{
		
		if(group == Shop.Groups.Flags)
		{
			// An owned id that matches the current flag means installed; otherwise the flag is
			// owned but can still be installed.
			foreach(int fl in SAUser.flags)
			{
				if(fl == currentItem.item_id)
				{
					if(SAUser.flag_id == currentItem.item_id)
						Installed();
					else
						Install();
				}
			}
		}
		
		if(group == Shop.Groups.Avatars)
		{
			foreach(int ava in SAUser.avatars)
			{
				if(ava == currentItem.item_id)
				{
					if(SAUser.avatar_id == currentItem.item_id)
						Installed();
					else
						Install();
				}
			}
		}
		
		// Emblems belong to the squad, so they are checked only when the user has one.
		if(group == Shop.Groups.Emblems && SAUser.squad != null)
		{
			foreach(int emb in SAUser.squad.emblems)
			{
				if(emb == currentItem.item_id)
				{
					
					Installed();
				}
			}
		}
	}
	
	void On()
	{
		SocketServerLink.Instance.OnShopBuyOk += OnShopBuyOk;
		if(isTicking == false && limited_end != 0)
			StartCoroutine("TickDelivery");
	}
	
	void OnDisable()
	{
		// Stops the countdown; it starts again only when StartX calls On.
		if(isTicking == true && limited_end != 0)
		{
			StopCoroutine("TickDelivery");
			isTicking = false;
		}
		// Unsubscribing is skipped when the server link no longer exists.
		if(SocketServerLink.Instance==null) return;
		SocketServerLink.Instance.OnShopBuyOk-=OnShopBuyOk;
		SocketServerLink.Instance.OnChangeProfileDataOk-=ChangeProfileDataOk;
	}
	
	void OnDestroy()
	{
		if(SocketServerLink.Instance==null) return;
		SocketServerLink.Instance.OnShopBuyOk-=OnShopBuyOk;
		SocketServerLink.Instance.OnChangeProfileDataOk-=ChangeProfileDataOk;
	}
	
	/// <summary>
	/// Writes the time left from now until limited_end, then starts itself again a second later for
	/// as long as the current UTC seconds are below limited_end.
	/// </summary>
	IEnumerator TickDelivery()
	{
		isTicking = true;
		delivery.text = Words.GetEndingTime(Util.GetUTCUnixTimeSecsLikeInt(),limited_end,Words.ColorTypes.shop);
		delivery.Commit();
		yield return new WaitForSeconds(1f);
		if( Util.GetUTCUnixTimeSecsLikeInt() < limited_end )
		{
			StartCoroutine("TickDelivery");
		}
		else
		{
			Debug.Log("Time is up!");
		}
	}
}
