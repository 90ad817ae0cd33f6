/*
 * Exercises the Menu scene's shop against scripted server replies: buying and installing items,
 * buying boosters, buying cash packs through Android billing, and sending gifts. Each test starts
 * from the constructor's scene reset and logs in through ToMenu. It then builds the profile, shop
 * select and shop pages with Menu and presses tk2d buttons with SimulateClick, pumping EngineLoop
 * frames until the UI settles. Fixtures are bare GameObjects, and Fill wires each unset serialized
 * field to a child named after it. Shop tab, profile player, platform, test purchase, login data
 * path and billing events are static, so the constructor and Dispose put them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;
using Sections = MenuShopBase.Sections;

// The shop: items bought and installed, boosters, cash packs through the billing, gifts to another player.
public class ShopTests : IDisposable
{
	/// <summary>
	/// Set by Menu and read by the tests and helpers; xUnit builds a new instance for each test, so
	/// nothing here carries over between tests.
	/// </summary>
	MenuNavigator nav;
	MenuShopBase shop;
	MenuShopSelect select;
	ProfileMenuElement profile;
	MenuElements selectPage, shopPage;
	GameObject cart;
	/// <summary>
	/// The two cash packs Section makes for the diamonds section: crystals_100 marked best, and
	/// crystals_550 with 10% off a price of 500.
	/// </summary>
	ShopCashElement best, bonus;

	/// <summary>
	/// Runs before each test: the shop opens on avatars and the profile shows no other player
	/// unless a test changes that before calling Menu.
	/// </summary>
	public ShopTests()
	{
		Scene.Reset(true);
		ShopTab.tabWhenShopOpen = Sections.avatars;
		ProfileMenuElement.player = 0;
	}

	public void Dispose()
	{
		// ToMenu(android: true) and one test switch the platform to Android; later tests expect
		// the Windows player again.
		Application.platform = RuntimePlatform.WindowsPlayer;
		OnePF.OpenIAB.TestPurchase = null;
		GameServer.LoginDataPath = null;
		// the store's events are static: drop this test's billing listeners
		foreach (FieldInfo f in typeof(OpenIABEventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			f.SetValue(null, null);
	}

	// A button as the scene holds it: a collider, a back sprite, a label.
	static T Button<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Node(parent, name);
		go.AddComponent<BoxCollider>();
		Child<tk2dSlicedSprite>(go.transform, "Back");
		Child<tk2dTextMesh>(go.transform, "Label");
		return go.AddComponent<T>();
	}

	// The unset object, transform and engine/tk2d component fields point at children named as the fields (with a renderer, off).
	static T Fill<T>(T c) where T : Component
	{
		// Walks from the concrete type up to, but not including, MonoBehaviour, taking each
		// level's own fields, so private serialized fields declared in base classes are wired too.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				// A field qualifies only when it is public or [SerializeField], not
				// [HideInInspector], still null, and is a GameObject, a Transform or a component
				// from the tk2d assembly; fields set before the call are left alone.
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && (f.GetValue(c) as UnityEngine.Object) == null
					&& (ft == typeof(GameObject) || ft == typeof(Transform) || typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(tk2dUIItem).Assembly))
				{
					GameObject go = Node(c.transform, f.Name);
					// The child's renderer starts disabled, so a test that asserts a label's or
					// marker's renderer.enabled sees only what the code under test switched on.
					go.AddComponent<MeshRenderer>().enabled = false;
					// The field's type is known only at run time, so AddComponent<T> is closed
					// over it by reflection; a tk2dTextMesh field named label gets a child "label"
					// holding a new tk2dTextMesh.
					f.SetValue(c, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform
						: typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(ft).Invoke(go, null));
				}
			}
		return c;
	}

	/// <summary>
	/// Dialogs are shown as children of the dialog camera's centre, and GetComponentsInChildren
	/// skips inactive objects, so only dialogs still shown are returned.
	/// </summary>
	static T[] Open<T>() where T : DialogBasic => DialogCamera.Instance.centerPosition.GetComponentsInChildren<T>();

	/// <summary>
	/// A finished store purchase of sku; the order id is built from the sku, so crystals_100 gives
	/// "GPA.crystals_100" and each pack has its own order.
	/// </summary>
	static OnePF.Purchase Paid(string sku) => new OnePF.Purchase { Sku = sku, OrderId = "GPA." + sku, OriginalJson = "{}", Signature = "s" };

	// Logs in and adds the Menu scene's GUI camera, input, dialog layer (a girl dialog prefab) and money listener.
	static void ToMenu(bool android = false)
	{
		LogIn();
		// billing runs on Android only; the host can't log in as Android (its interop is plain): the login's billing start
		if (android)
		{
			// The platform is switched before Init so the billing starts as it would on Android.
			Application.platform = RuntimePlatform.Android;
			SAAndroidBilling.Instance.Init();
		}
		// The girl dialog is built under an inactive root, so it serves as a prefab for the dialog
		// layer and never runs in the live scene itself.
		Activate(MenuName(), DialogLayer(Fill(Node(null, "Girl", false).AddComponent<MessageGirl02Dialog>()).gameObject), Add<MenuMoney>("MenuMoney"),
			Add<tk2dUIManager>("UI"), Add<tk2dCamera>("GUICamera"));
	}

	// The store answering inventory queries with the packs' prices; the web server's purchase check answering success.
	static void Store()
	{
		SAAndroidBilling billing = SAAndroidBilling.Instance;
		// Re-adds both packs' prices; hooked to OnInventorySuccess as well, so the prices are
		// added again after every inventory query.
		void Details()
		{
			foreach ((string sku, string price) in new[] { ("crystals_100", "0.99"), ("crystals_550", "4.99") })
				billing.MyInventory.AddSkuDetails(new OnePF.SkuDetails { Sku = sku, Price = "$" + price, PriceValue = price, CurrencyCode = "USD" });
		}
		Details();
		billing.OnInventorySuccess += Details;
		// The purchase check is served from a local file: verify under androidbilling in a temp
		// folder holds a success answer, and the web server address becomes that folder's file
		// URI.
		string web = Path.Combine(Path.GetTempPath(), "shoptests-web");
		Directory.CreateDirectory(Path.Combine(web, "androidbilling"));
		File.WriteAllText(Path.Combine(web, "androidbilling", "verify"), "{\"success\":true}");
		SniperArena.WEBSERVERADRESS = new Uri(web).AbsoluteUri;
	}

	// The Menu's profile, shop select and shop pages, the navigator standing on `start`, the cart button.
	void Menu(string start)
	{
		// The cart starts inactive; CartBillingGameObjectControl decides when it shows, and the
		// tests check that it is visible on the profile page and hidden on the shop select page.
		cart = Node(null, "Cart", false);
		cart.AddComponent<tk2dUIItem>();
		cart.AddComponent<CartBillingGameObjectControl>();

		profile = Fill(Add<ProfileMenuElement>("ProfileMenuElement"));
		// Fill gives GameObject fields a bare child, so the buttons need their tk2dUIItem added
		// here before they can be clicked.
		profile.transferGift.AddComponent<tk2dUIItem>();
		profile.friendInviteButton.AddComponent<tk2dUIItem>();
		profile.friendDeleteButton.AddComponent<tk2dUIItem>();
		// The gift button opens a dialog built from an inactive TransferGiftDialog prefab.
		profile.transferGift.AddComponent<TransferGift>().prefab = Fill(Node(null, "Gift", false).AddComponent<TransferGiftDialog>()).gameObject;

		select = Add<MenuShopSelect>("ShopSelect");
		select.cartButton = cart;
		// Six select buttons; the layout test expects two rows of three.
		select.buttons = Enumerable.Range(0, 6).Select(i => Button<ShopMenuButton>(select.transform, "Button" + i)).ToArray();
		foreach (ShopMenuButton b in select.buttons)
			b.slicedSprites = b.GetComponentsInChildren<tk2dSlicedSprite>(true);

		shop = Add<MenuShopBase>("ShopBaseMenuElements");
		shop.cartButton = cart;
		shop.tabs = Fill(Child<MenuTabsControl>(shop.transform, "Tabs"));
		// Sections are made in enum order, so shop.sections[(int)s] and tabs.buttons[(int)s] are
		// the section and tab for s, which Row, Tab and the tests rely on.
		shop.sections = Enum.GetValues<Sections>().Select(s => new MenuShopBase.Section { type = s, obj = Section(s) }).ToArray();
		shop.tabs.buttons = shop.sections.Select(s => Button<tk2dUIItem>(shop.tabs.transform, s.type + "Tab")).ToArray();

		MenuElements[] pages = { Page("ProfileMenu", profile), selectPage = Page("ShopMenu", select), shopPage = Page("ShopBaseMenu", shop) };
		pages[0].gameObject.AddComponent<MenuPreview3dObjects>().elements = new MenuPreview3dObjects.PreviewElement3D[0];
		// Single throws if start names none of the three pages.
		MenuElements first = pages.Single(p => p.name == start);
		nav = Add<MenuNavigator>("MenuNavigator");
		// The navigator's history starts on the first page, so it stands there without any
		// transition.
		nav.history = new List<MenuElements> { first };
		nav.cartButton = cart;
		nav.speed = 10;
		Child<NicknameDialogControl>(Fill(nav).topMenu, "Nickname");
		// each select button opens the shop
		foreach (ShopMenuButton b in select.buttons)
		{
			b.gameObject.AddComponent<tk2dUIItem>();
			MenuNavigateRequest open = b.gameObject.AddComponent<MenuNavigateRequest>();
			open.navigator = nav;
			open.requestMenu = shopPage;
		}
		// Activation order: all pages, then the first page's element, then the navigator, followed
		// by two frames before the test acts.
		foreach (MenuElements p in pages)
			p.gameObject.SetActive(true);
		first.elements[0].gameObject.SetActive(true);
		nav.gameObject.SetActive(true);
		EngineLoop.Run(2);
	}

	static MenuElements Page(string name, Component element)
	{
		MenuElements page = Add<MenuElements>(name);
		page.background = Node(page.transform, "Background").transform;
		page.elements = new[] { element.transform };
		return page;
	}

	/// <summary>
	/// Returns false if the navigator has not come to rest on page within 500 frames; tests assert
	/// the result.
	/// </summary>
	bool Go(MenuElements page)
	{
		nav.SetNextmenu(page);
		return EngineLoop.RunUntil(() => nav.GetCurrentMenu() == page && nav.state == MenuNavigator.States.Idle, 500);
	}

	GameObject Section(Sections s)
	{
		// Each section starts inactive; tabs or the shop itself make one visible.
		GameObject go = Node(shop.transform, s.ToString(), false);
		Transform t = go.transform;
		if (s == Sections.diamons)
		{
			best = Pack(t, "crystals_100");
			best.isBest = true;
			bonus = Pack(t, "crystals_550");
			bonus.discountPercent = 10;
			bonus.priceWithoutDiscount = 500;
		}
		else if (s == Sections.boosters)
		{
			ShopBuyBooster b = go.AddComponent<ShopBuyBooster>();
			// The booster's discount label sits in a Discount node, which is the object shown or
			// hidden around it.
			b.discount = Child<tk2dTextMesh>(Node(t, "Discount").transform, "Value");
			b.stock = Stock(t);
			b.buttons = new[] { Button<tk2dUIItem>(t, "Count") };
			b.buybuttonDollars = Button<tk2dUIItem>(t, "Dollars");
			b.buybuttonCrystals = Button<tk2dUIItem>(t, "Crystals");
			Fill(b);
			Fill(go.AddComponent<ShopBuyBoosterCount>());
		}
		else if (s != Sections.cash)
		{
			MenuShopBuyItems items = go.AddComponent<MenuShopBuyItems>();
			// Avatars, flags and emblems each list their own shop group; any other non-cash,
			// non-booster section falls back to emblems.
			items.group = s == Sections.avatars ? Shop.Groups.Avatars : s == Sections.flags ? Shop.Groups.Flags : Shop.Groups.Emblems;
			// the row prefab: an asset, out of the live hierarchy
			ShopBuyElement row = Node(Node(null, "Prefabs", false).transform, "Row").AddComponent<ShopBuyElement>();
			row.discount = Child<tk2dTextMesh>(Node(row.transform, "Discount").transform, "Value");
			row.delivery = Child<tk2dTextMesh>(Node(row.transform, "Delivery").transform, "Time");
			row.nameLbl = Child<LocalizationTextMesh>(row.transform, "Name");
			items.shopprefab = Fill(row).gameObject;
			// Fill creates the scroll area first, then its content container is added under it so
			// rows have somewhere to go.
			Fill(items).scroll.contentContainer = Node(items.scroll.transform, "Content");
		}
		return go;
	}

	// The "best offer" ribbon: a fill between a left and a right end, each at its own height and depth.
	static ShopCashStock Stock(Transform parent)
	{
		// The ribbon starts hidden with padding 40 and its ends at x = -10 and 10, each with its
		// own y and z; the cash test checks that fitting the label moves only x, to -68.5 and
		// 68.5.
		ShopCashStock s = Fill(Child<ShopCashStock>(parent, "Stock"));
		s.gameObject.SetActive(false);
		s.padding = 40;
		s.left.localPosition = new Vector3(-10, 1, -1);
		s.right.localPosition = new Vector3(10, 2, -2);
		return s;
	}

	static ShopCashElement Pack(Transform parent, string sku)
	{
		GameObject go = Node(parent, sku);
		// This component writes the store's price into the pack's buy button, which the cash test
		// reads back.
		Fill(go.AddComponent<SAAndroidMenuBillingGetSkuDetails>());
		ShopCashElement p = go.AddComponent<ShopCashElement>();
		ShopCashPrice price = p.price = Fill(Child<ShopCashPrice>(go.transform, "Price"));
		// The price icon keeps its place against the price text.
		price.icon.gameObject.AddComponent<GUITextPosCorrection>().moneyText = price.text;
		p.stock = Stock(go.transform);
		p.discount = Fill(Child<ShopCashDiscount>(go.transform, "Discount"));
		// The discount badge starts hidden; only a pack with a discount should show it.
		p.discount.gameObject.SetActive(false);
		p.discount.price = price;
		return Fill(p);
	}

	/// <summary>
	/// Active sections in enum order; a test expecting one tab compares against a one-element
	/// array.
	/// </summary>
	Sections[] Visible() => shop.sections.Where(s => s.obj.activeSelf).Select(s => s.type).ToArray();

	ShopBuyElement Row(Sections s)
	{
		MenuShopBuyItems items = shop.sections[(int)s].obj.GetComponent<MenuShopBuyItems>();
		// Waits up to 100 frames for the list to show its content, then requires exactly one row
		// in it.
		Assert.True(EngineLoop.RunUntil(() => items.contentgo.activeSelf, 100));
		return Assert.Single(items.scroll.contentContainer.GetComponentsInChildren<ShopBuyElement>());
	}

	ShopBuyElement Tab(Sections s)
	{
		// Clicks the tab by enum index, waits for its section, and checks that no other section is
		// still showing.
		shop.tabs.buttons[(int)s].SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => shop.sections[(int)s].obj.activeSelf, 500));
		Assert.Equal(new[] { s }, Visible());
		return Row(s);
	}

	// The profile shows another player (77): its gift button opens the gift dialog.
	TransferGiftDialog OpenGift(int dollars, int crystals)
	{
		SAUser.gift_dollars = dollars;
		SAUser.gift_crystals = crystals;
		Menu("ProfileMenu");
		// Set after Menu, so the profile page built for the player now shows player 77; the two
		// frames let it update before the gift button is pressed.
		ProfileMenuElement.player = PlayerProfile.user_id = 77;
		profile.name.text = "ENEMY";
		EngineLoop.Run(2);
		profile.transferGift.GetComponent<tk2dUIItem>().SimulateClick();
		// Twenty frames let the dialog finish opening before its state is checked.
		EngineLoop.Run(20);
		TransferGiftDialog dialog = Assert.Single(Open<TransferGiftDialog>());
		Assert.Equal(DialogBasic.STATE_SHOWED, dialog.state);
		return dialog;
	}

	[Fact]
	public void BuyingAnAvatarPaysSendsBuyShopItemAndInstallingItOrAFlagSendsChangeProfileData()
	{
		ToMenu();
		// Canned answers to the two commands this test sends.
		GameServer.Reply("buy_shop_item", "shop_buy_ok", Json("{'group':0,'id':1}"));
		GameServer.Reply("change_profile_data", "change_profile_data_ok", Json("{}"));
		// The player already owns flag 50, so the flags tab offers to install it rather than sell
		// it.
		SAUser.flags.Add(50);
		Menu("ShopBaseMenu");
		Assert.Equal(new[] { Sections.avatars }, Visible());
		ShopBuyElement row = Row(Sections.avatars);
		Assert.Equal("AVATAR_2", row.iconAvatar.CurrentSprite.name);
		Assert.Equal("20", row.priceCrLbl.text);

		row.buyCrbutton.SimulateClick();
		// Crystals are taken on the click itself, before the reply: 120 held less the avatar's 20
		// leaves 100.
		Assert.Equal(100, Money.Cry);
		Assert.Equal((0, 1), (Last("buy_shop_item").GetInt("group"), Last("buy_shop_item").GetInt("id")));
		EngineLoop.Run(5);
		// The avatar counts as owned only after the reply is processed, which hides the buy
		// button.
		Assert.Contains(2, SAUser.avatars);
		Assert.False(row.buyCrbutton.gameObject.activeSelf);
		row.installrbutton.SimulateClick();
		Assert.Equal(2, Last("change_profile_data").GetInt("avatar"));
		Assert.True(EngineLoop.RunUntil(() => row.installedrbutton.activeSelf, 20));
		Assert.False(row.installrbutton.gameObject.activeSelf);
		Assert.Equal(2, SAUser.avatar_id);

		// the pirate flag, bought earlier: installed from the flags tab
		row = Tab(Sections.flags);
		Assert.Equal("FLAG_PIRATE", row.iconFlag.CurrentSprite.name);
		row.installrbutton.SimulateClick();
		// change_profile_data sends the flag together with the avatar already installed.
		Assert.Equal((50, 2), (Last("change_profile_data").GetInt("flag"), Last("change_profile_data").GetInt("avatar")));
		Assert.True(EngineLoop.RunUntil(() => row.installedrbutton.activeSelf, 20));
		Assert.Equal(50, SAUser.flag_id);
	}

	[Fact]
	public void RowsShowTheLevelRequiredAndTheDiscountAndRefuseEmblemsWithoutASquadOrItemsWithoutMoney()
	{
		// the server's shop offers the emblem at 25% off until two hours ahead
		GameServer.LoginDataPath = Path.Combine(Path.GetTempPath(), "shoptests-login.json");
		// Copies the login data and gives the item priced 5000 a 25% limited offer from now until
		// 7200 seconds ahead.
		File.WriteAllText(GameServer.LoginDataPath, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sfs2X", "login.json")).Replace("\"price\":5000}",
			"\"price\":5000,\"limited_percent\":25,\"limited_start\":" + Now() + ",\"limited_end\":" + (Now() + 7200) + "}"));
		ToMenu();
		// With no experience, the avatar row shows the level required (2) instead of its buy
		// buttons.
		Experience.Value = 0;
		Money.Cry = 19;
		Menu("ShopBaseMenu");
		ShopBuyElement avatar = Row(Sections.avatars);
		Assert.True(avatar.Requiredbutton.activeSelf && avatar.RequiredText.activeSelf);
		Assert.EndsWith(" 2", avatar.RequiredbuttonText.text);
		Assert.False(avatar.buyCrbutton.gameObject.activeSelf || avatar.buybutton.gameObject.activeSelf);

		Experience.Value = 420;
		ShopBuyElement emblem = Tab(Sections.emblems);
		Assert.Equal("-25%", emblem.discount.text);
		// The delivery label shows the offer's time left: 2:00:00, or a few seconds less if the
		// frames took that long.
		Assert.Matches(@"^\^CffffffFF(2:00:00|1:59:5\d)$", emblem.delivery.text);
		Assert.True(emblem.discount.transform.parent.gameObject.activeSelf);
		Assert.Equal("5 000", emblem.priceLbl.text);
		emblem.buybutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Equal(DialogBasic.STATE_SHOWED, Assert.Single(Open<MessageGirl02Dialog>()).state);
		// Dollars stay at 15000: the emblem is refused without a squad, and the girl dialog says
		// so.
		Assert.Equal(15000, Money.Dollars);

		avatar = Tab(Sections.avatars);
		avatar.buyCrbutton.SimulateClick();
		// 19 crystals is one short of the avatar's 20, so nothing is taken or sent and the shop
		// jumps to the diamonds tab.
		Assert.Equal(19, Money.Cry);
		Assert.Equal(new[] { Sections.diamons }, Visible());
		Assert.Equal(0, Sent("buy_shop_item"));
	}

	[Fact]
	public void BoostersAreBoughtByTheirCountAndTheCountersShowTheBoostersHeld()
	{
		ToMenu();
		GameServer.Reply("buy_shop_item", "shop_buy_ok", Json("{'group':3,'id':4}"));
		ShopTab.tabWhenShopOpen = Sections.boosters;
		Menu("ShopBaseMenu");
		// Index 2 is the boosters section in enum order.
		ShopBuyBooster booster = shop.sections[2].obj.GetComponent<ShopBuyBooster>();
		ShopBuyBoosterCount count = booster.GetComponent<ShopBuyBoosterCount>();
		Func<Component, string> label = c => c.GetComponentInChildren<tk2dTextMesh>().text;
		Assert.Equal(("5", "2000"), (label(booster.buttons[0]), label(booster.buybuttonDollars)));
		Assert.False(booster.buybuttonCrystals.gameObject.activeSelf);
		// The counters for health, bullet and location boosters show 2, 1 and 0 held.
		Assert.Equal(new[] { "2", "1", "0" }, new[] { count.boosterHealth.text, count.boosterBullet.text, count.boosterLocation.text });

		booster.buybuttonDollars.SimulateClick();
		// 15000 less the 2000 price of a five-booster pack leaves 13000.
		Assert.Equal(13000, Money.Dollars);
		Assert.Equal((3, 4), (Last("buy_shop_item").GetInt("group"), Last("buy_shop_item").GetInt("id")));
		EngineLoop.Run(5);
		// After the reply, health boosters go from 2 to 7.
		Assert.Equal("7", count.boosterHealth.text);

		// 1 999 dollars: nothing paid or sent, the cash tab opens
		Money.Dollars = 1999;
		booster.buybuttonDollars.SimulateClick();
		Assert.Equal(1999, Money.Dollars);
		Assert.Equal(1, Sent("buy_shop_item"));
		// 1999 is one short of 2000, so nothing is paid or sent and the cash tab opens.
		Assert.Equal(new[] { Sections.cash }, Visible());
	}

	[Fact]
	public void CashPacksShowTheirCrystalsAndStorePricesAndAnUnpaidPurchaseGivesNothing()
	{
		ToMenu(android: true);
		Store();
		ShopTab.tabWhenShopOpen = Sections.diamons;
		Menu("ShopBaseMenu");
		// Twenty frames let the inventory query answer so the store prices reach the buttons.
		EngineLoop.Run(20);
		Func<ShopCashElement, string> store = p => p.GetComponent<SAAndroidMenuBillingGetSkuDetails>().buttontextmesh.text;
		Assert.Equal(("100", "$0.99", "$4.99"), (best.price.text.text, store(best), store(bonus)));
		Assert.True(best.stock.gameObject.activeSelf && best.stock.crown.renderer.enabled);
		// the offer ribbon fits its word
		Assert.Equal("Акция", best.stock.label.text);
		Assert.Equal(new Vector3(-68.5f, 1, -1), best.stock.left.localPosition);
		Assert.Equal(new Vector3(68.5f, 2, -2), best.stock.right.localPosition);
		Assert.False(bonus.stock.gameObject.activeSelf);
		// The bonus pack shows +10%, its 500 crossed out with a red line and 550 beside it (500
		// plus 10%).
		Assert.Equal("+10%", bonus.discount.value.text);
		Assert.Equal(new[] { "500", "550" }, bonus.price.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text));
		Assert.True(bonus.price.redLine.renderer.enabled);

		best.buybutton.SimulateClick();
		EngineLoop.Run(5);
		// With no test purchase the store pays nothing: no purchase stays pending and the crystals
		// stay at 120.
		Assert.False(SAAndroidBilling.Instance.IsPurchasePending);
		Assert.Equal(120, Money.Cry);

		// off Android the button asks no store, even one that would pay
		OnePF.OpenIAB.TestPurchase = Paid("crystals_100");
		Application.platform = RuntimePlatform.WindowsPlayer;
		best.buybutton.SimulateClick();
		EngineLoop.Run(5);
		Assert.Equal(0, Sent("checkandroidpurchase"));
		Assert.Equal(120, Money.Cry);
	}

	[Fact]
	public void APaidPackIsVerifiedAndCheckedWithTheServerAndTheCartResumesAnUnfinishedPurchase()
	{
		ToMenu(android: true);
		Store();
		// Both canned replies answer checkandroidpurchase; the crystals update sets the balance to
		// 220.
		GameServer.Reply("checkandroidpurchase", "androidpurchasesuccess", Json("{'purchases':[]}"));
		GameServer.Reply("checkandroidpurchase", "crystalsupdate", Json("{'crystals':220}"));
		Menu("ProfileMenu");
		Assert.True(cart.activeSelf);

		// paid while the game was away: the cart's inventory query finishes it
		OnePF.OpenIAB.TestPurchase = Paid("crystals_550");
		cart.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => Money.Cry == 220, 50));
		Assert.Equal("crystals_550", Last("checkandroidpurchase").GetUtfString("sku"));

		Assert.True(Go(selectPage));
		Assert.False(cart.activeSelf);
		float[] x = select.buttons.Select(b => b.transform.localPosition.x).ToArray();
		// Buttons are centred in columns: the middle one at x = 0, the outer two mirrored, and the
		// second row repeating the first row's x.
		Assert.True(x[0] < x[1] && x[1] == 0 && x[2] == -x[0]);
		Assert.Equal(x.Take(3), x.Skip(3));
		// Each button's back is a third of the screen width less 204; at xMax = 512 that is (1024
		// - 204) / 3, about 273.3.
		Assert.Equal((tk2dCamera.Instance.ScreenExtents.xMax * 2 - 204) / 3, select.buttons[5].slicedSprites[0].dimensions.x);
		// the second button, crystals (the shop was last on avatars)
		select.buttons[1].GetComponent<tk2dUIItem>().SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu() == shopPage && nav.state == MenuNavigator.States.Idle, 500));
		Assert.Equal(new[] { Sections.diamons }, Visible());

		OnePF.OpenIAB.TestPurchase = Paid("crystals_100");
		Money.Cry = 120;
		best.buybutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => Money.Cry == 220, 50));
		Assert.Equal("crystals_100", Last("checkandroidpurchase").GetUtfString("sku"));
		// One check for the cart's resumed purchase and one for this purchase.
		Assert.Equal(2, Sent("checkandroidpurchase"));
	}

	[Fact]
	public void AGiftOfTheEnteredAmountsIsSentWithTransferGift()
	{
		ToMenu();
		TransferGiftDialog dialog = OpenGift(1000, 10);
		// The dialog shows the gift allowance: 1000 dollars and 10 crystals.
		Assert.EndsWith(": 1000", dialog.dollarsText.text);
		Assert.EndsWith(": 10", dialog.crystalsText.text);

		dialog.dollarsInput.Text = "500";
		dialog.button.SimulateClick();
		ISFSObject sent = Last("transfer_gift");
		// The crystals field was left empty and is sent as 0; the gift goes to the profile's
		// player 77 under the name shown.
		Assert.Equal((77, "ENEMY", 500, 0), (sent.GetInt("to_id"), sent.GetUtfString("to_name"), sent.GetInt("dollars"), sent.GetInt("crystals")));
		Assert.True(EngineLoop.RunUntil(() => Open<TransferGiftDialog>().Length == 0, 50));
	}

	[Fact]
	public void WrongGiftAmountsShowAnErrorAndNoAllowanceLeadsToTheCrystalsShop()
	{
		ToMenu();
		Money.Dollars = 600;
		TransferGiftDialog dialog = OpenGift(1000, 10);
		// The dollars line shows 600, the money held, rather than the larger allowance of 1000.
		Assert.EndsWith(": 600", dialog.dollarsText.text);
		// not a number, over the allowance, over the money held
		foreach ((string dollars, string crystals) in new[] { ("abc", "1"), ("1001", ""), ("0", "11"), ("601", "") })
		{
			dialog.dollarsInput.Text = dollars;
			dialog.crystalsInput.Text = crystals;
			dialog.button.SimulateClick();
			// Each wrong entry shows the error text; the renderer starts disabled, so true here
			// means the dialog enabled it.
			Assert.True(dialog.errormesh.renderer.enabled);
		}
		EngineLoop.Run(5);
		// After all the wrong entries the dialog is still open.
		Assert.Equal(DialogBasic.STATE_SHOWED, dialog.state);

		// no gift allowance left: the girl says so, then the crystals shop opens
		SAUser.gift_dollars = SAUser.gift_crystals = 0;
		profile.transferGift.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(20);
		Assert.Single(Open<MessageGirl02Dialog>()).okbutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu() == shopPage && nav.state == MenuNavigator.States.Idle, 500));
		Assert.Equal(new[] { Sections.diamons }, Visible());
		Assert.Equal(0, Sent("transfer_gift"));
	}
}
