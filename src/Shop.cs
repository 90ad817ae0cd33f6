/*
 * Builds the client's shop catalogue from one server response. Shop.Setup recreates static
 * dictionaries for flags, emblems, avatars and boosters, and sorts generic ShopItem entries into
 * one dictionary per Groups value; each ShopItem parses its own fields from a server object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

public class Shop 
{
	public enum Groups { Avatars, Emblems, Flags, Boosters }

	public static Dictionary<int, string> flags;
	public static Dictionary<int, Emblem> emblems;
	public static Dictionary<int, Avatar> avatars;
	public static Dictionary<int, Booster> boosters;

	public static Dictionary<int, ShopItem>[] items;

	public static void Setup(ISFSObject responseData)
	{
		flags = new Dictionary<int, string>();
		emblems = new Dictionary<int, Emblem>();
		avatars = new Dictionary<int, Avatar>();
		boosters = new Dictionary<int, Booster>();

		// items holds one dictionary per Groups member, indexed by the enum's int value, so adding
		// a member to Groups adds a slot here.
		int count = Enum.GetValues(typeof(Groups)).Length;

		items = new Dictionary<int, ShopItem>[count];

		for (int i = 0; i < count; ++i)
			items[i] = new Dictionary<int, ShopItem>();

		ISFSArray sfsItems = responseData.GetSFSArray("shop_items");

		foreach (ISFSObject so in sfsItems)
		{
			ShopItem item = new ShopItem(so);
			// A repeated id within one group throws, and a group value outside the enum's range
			// fails the array index.
			items[(int)item.group].Add(item.id, item);
		}

		sfsItems = responseData.GetSFSArray("shop_flags");

		foreach (ISFSObject so in sfsItems)
			flags.Add(so.GetInt("id"), so.GetUtfString("flag_name"));

		sfsItems = responseData.GetSFSArray("shop_emblems");

		foreach (ISFSObject so in sfsItems)
		{
			Emblem e = new Emblem(so);
			emblems.Add(e.id, e);
		}

		sfsItems = responseData.GetSFSArray("shop_avatars");
		
		foreach (ISFSObject so in sfsItems)
		{
			Avatar a = new Avatar(so);
			avatars.Add(a.id, a);
		}

		sfsItems = responseData.GetSFSArray("shop_boosters");
		
		foreach (ISFSObject so in sfsItems)
		{
			Booster b = new Booster(so);
			boosters.Add(b.id, b);
		}

		// The log indexes slots 0 to 3 directly, matching the four Groups members.
		Debug.Log("Shop: boosters: " + boosters.Count + " avatars: " + avatars.Count + " flags: " + flags.Count + " emblems: " + emblems.Count + " items: " + items[0].Count + "/" + items[1].Count + "/" + items[2].Count + "/" + items[3].Count);

	}
	
}

public class ShopItem
{
	public int id;
	public int item_id;
	public Shop.Groups group;
	public Money.MoneyTypes money_type;
	public int price;
	public long limited_start;
	public long limited_end;
	public int limited_percent;

	public ShopItem(ISFSObject o)
	{
		id = o.GetInt ("id");
		item_id = o.GetInt("item_id");
		// The cast applies before the subtraction, but the result is the same: server groups are
		// 1-based, so 1 becomes Avatars and 4 becomes Boosters. money_type below is shifted the
		// same way.
		group = (Shop.Groups)o.GetInt("group") - 1;
		money_type = (Money.MoneyTypes)o.GetInt("money_type") - 1;
		price = o.GetInt("price");
		limited_start = o.GetLong("limited_start");
		limited_end = o.GetLong("limited_end");
		limited_percent = o.GetInt("limited_percent");
	}
}

public class ShopTab: MonoBehaviour
{
	public static MenuShopBase.Sections tabWhenShopOpen;
}
