/*
 * Drives the Menu scene's armory through buying, delivering and installing items, against the
 * stubbed engine loop and a scripted game server. Each test logs in, builds a weapons or helmets
 * armory from plain GameObjects, moves the bottom scroll to an item and mostly checks which single
 * action button is left on screen. Clicks go through SimulateClick. The server's answers are
 * queued with GameServer.Reply before the click or sent later with GameServer.Push, and outgoing
 * commands are counted with Sent and read with Last. Delivery countdowns follow the static
 * SniperArena.servertime, which only SetTime changes, so running frames alone never moves them.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// The armory: the button the selected weapon or helmet gets, buying it, its delivery (waited out or sped up
// with crystals) and installing it.
public class ArmoryBuyTests : IDisposable
{
	// the server's time the tests run at (unix secs): the game reads "now" from it once a pong has set it
	const int Now = 1765400000;

	public ArmoryBuyTests()
	{
		Scene.Reset(true);
		SetTime(Now);
	}

	public void Dispose()
	{
		// servertime is static and shared by every test, so it is set back to 0 here and a test's
		// clock does not leak into the next one.
		SniperArena.servertime = 0;
	}

	static void SetTime(int secs)
	{
		// The game's clock is in milliseconds. The long literal keeps the product from
		// overflowing: Now × 1000 is about 1.77e12, far past int's range.
		SniperArena.servertime = secs * 1000L;
	}

	// Logs in, reaches the Menu level and builds the Menu scene's GUI camera, input manager, dialog layer and money listener.
	static void ToMenu()
	{
		LogIn();
		Activate(MenuName(), DialogLayer(), Add<MenuMoney>("MenuMoney"), Add<tk2dUIManager>("tk2dUIManager"), Add<tk2dCamera>("GUICamera"));
	}

	// What the server sends when an item has arrived: its type and its tuning.
	static ISFSObject Delivered(string typeKey, int type)
	{
		// typeKey is weapontype or helmettype, the same key the matching buy command uses. All
		// camouflage, handling and aero tunings are zero, so a delivery built here changes no
		// tuning.
		return Obj((typeKey, type), ("camo_type", 0), ("camo_leftuses", 0), ("handling_type", 0), ("handling_leftuses", 0), ("aero_type", 0), ("aero_leftuses", 0));
	}

	// The bottom scroll of the armory: five buttons (the items, then empty places), the selector turning it around.
	static BottomScroll Scroll(bool weapons, params (string name, int type)[] items)
	{
		BottomScroll scroll = Add<BottomScroll>(weapons ? "ArmoryWeaponsScroll" : "ArmoryHelmetsScroll");
		scroll.useSelector = true;
		scroll.switchSpeed = 0.1f;
		// The selector carries a tk2dUIItem, a BoxCollider and an Animator. ScrollLocked reads
		// that item's enabled flag to tell whether the scroll is locked.
		scroll.separator = Node(scroll.transform, "Separator");
		scroll.border = Child<tk2dSlicedSprite>(scroll.transform, "Border");
		scroll.selector = Node(scroll.transform, "Selector");
		scroll.selector.AddComponent<tk2dUIItem>();
		scroll.selector.AddComponent<BoxCollider>();
		scroll.selector.AddComponent<Animator>();
		foreach ((string name, int type) in items)
		{
			GameObject button = Node(scroll.transform, name);
			button.tag = "BottomBtn";
			button.AddComponent<BoxCollider>();
			// Each item button gets the armory button type for its page. Empty places pass -1 as
			// their type.
			if (weapons)
				button.AddComponent<MenuArmoryWeaponButton>().weaponType = type;
			else
				button.AddComponent<MenuArmoryHelmetsButton>().helmetType = type;
		}
		// Activated only after every part is attached.
		scroll.gameObject.SetActive(true);
		return scroll;
	}

	// One of the armory's action buttons: inactive until the armory shows it.
	static MenuArmoryButton Button(Transform parent, MenuArmoryButton.ButtonType type)
	{
		// The false leaves the button inactive. Visible counts only buttons whose activeSelf is
		// true, so a button shows up only once the armory turns it on.
		GameObject go = Node(parent, type.ToString(), false);
		MenuArmoryButton b = go.AddComponent<MenuArmoryButton>();
		b.buttonType = type;
		b.button = go.AddComponent<tk2dUIItem>();
		go.AddComponent<BoxCollider>();
		b.blueSpites = Node(go.transform, "BlueSprites");
		b.greenSprites = Node(go.transform, "GreenSprites");
		b.costText = new[] { Child<tk2dTextMesh>(go.transform, "Cost") };
		b.timeText = Child<tk2dTextMesh>(go.transform, "Time");
		b.requiredSprite = Child<tk2dSprite>(go.transform, "RankIcon");
		b.requiredCupSprite = Child<tk2dSprite>(go.transform, "CupIcon");
		b.textRequiredWeapon = Child<tk2dTextMesh>(go.transform, "RequiredWeapon");
		b.textRequiredMaxPart = Child<tk2dTextMesh>(go.transform, "RequiredMaxPart");
		return b;
	}

	static GameObject Stat(Transform parent, string name)
	{
		return Child<MenuUpgradeStat>(parent, name).gameObject;
	}

	// The armory page (weapons or helmets) as the Menu scene holds it: the bottom scroll, the description, the
	// rank girl, the stats, the model place and its loaders, and the action buttons.
	static MenuArmory Armory(SniperArena.Items item)
	{
		bool weapons = item == SniperArena.Items.weapon;
		// Weapons take places 1–3 with two empty places after them. Helmets start with two empty
		// places, then RECON (type 1), then "none" (type 0).
		BottomScroll scroll = weapons
			? Scroll(true, ("ORSIS", 1), ("SR25", 2), ("DSR50", 3), ("EmptyBtn1", -1), ("EmptyBtn2", -1))
			: Scroll(false, ("EmptyBtn1", -1), ("EmptyBtn2", -1), ("RECON", 1), ("none", 0), ("EmptyBtn3", -1));
		MenuArmory armory = Add<MenuArmory>(weapons ? "ArmoryWeapon" : "ArmoryHelmets");
		Transform t = armory.transform;
		armory.item = item;
		armory.bottomNavigator = scroll;
		armory.description = Child<tk2dTextMesh>(t, "Description");
		armory.girlRequired = Node(t, "GirlRequired", false);
		armory.girlRequiredText = Child<tk2dTextMesh>(armory.girlRequired.transform, "Text");
		Transform stats = Node(t, "Stats").transform;
		armory.stats = new MenuUpgradeStats
		{
			damage = Stat(stats, "Damage"), speed = Stat(stats, "Speed"), zoom = Stat(stats, "Zoom"),
			stability = Stat(stats, "Stability"), amount = Stat(stats, "Amount"),
		};
		armory.loadingbundle = Child<LoadingBundle>(t, "LoadingBundle");
		armory.loadingweaponcamobundle = Child<LoadingBundle>(t, "LoadingCamoBundle");
		armory.loader = Node(Node(t, "LoaderOffset").transform, "Loader");
		armory.camoblock = Node(t, "CamoBlock");
		armory.modelblock = Node(t, "ModelBlock");
		if (weapons)
		{
			MenuWeaponLoaded loaded = Child<MenuWeaponLoaded>(armory.modelblock.transform, "Model");
			loaded.loadingBundle = armory.loadingbundle;
			loaded.loader = armory.loader;
			loaded.modelBlock = armory.modelblock;
			armory.menuWeaponLoaded = loaded;
			armory.model = loaded.transform;
		}
		else
		{
			MenuHelmetsLoaded loaded = Child<MenuHelmetsLoaded>(armory.modelblock.transform, "Model");
			loaded.loadingBundle = armory.loadingbundle;
			loaded.loader = armory.loader;
			loaded.helmetcontroller = Child<HelmetController>(loaded.transform, "Helmet");
			armory.menuHelmetLoaded = loaded;
			armory.model = loaded.transform;
		}
		MenuArmoryButtons buttons = armory.buttons = Child<MenuArmoryButtons>(t, "Buttons");
		// Every button shares the dialog prefab that TheWeaponOnItsWay test later finds in
		// DialogCamera.
		buttons.messagedialogprefab = MessagePrefab<MessageGirl01Dialog>().gameObject;
		buttons.delivery = Button(buttons.transform, MenuArmoryButton.ButtonType.delivery);
		buttons.install = Button(buttons.transform, MenuArmoryButton.ButtonType.install);
		buttons.installed = Button(buttons.transform, MenuArmoryButton.ButtonType.installed);
		buttons.upgrade = Button(buttons.transform, MenuArmoryButton.ButtonType.upgrade);
		buttons.required = Button(buttons.transform, MenuArmoryButton.ButtonType.required);
		buttons.requiredCup = Button(buttons.transform, MenuArmoryButton.ButtonType.requiredCup);
		buttons.requiredCupRank = Button(buttons.transform, MenuArmoryButton.ButtonType.requiredCupRank);
		buttons.requiredMaxPart = Button(buttons.transform, MenuArmoryButton.ButtonType.requiredMaxPart);
		armory.gameObject.SetActive(true);
		// One frame runs before the armory is returned, so each test starts after the armory's
		// first update.
		EngineLoop.Step();
		return armory;
	}

	static MenuArmoryButton[] AllButtons(MenuArmory armory)
	{
		MenuArmoryButtons b = armory.buttons;
		return new[] { b.delivery, b.install, b.installed, b.upgrade, b.required, b.requiredCup, b.requiredCupRank, b.requiredMaxPart };
	}

	static MenuArmoryButton[] Visible(MenuArmory armory)
	{
		return AllButtons(armory).Where(b => b.gameObject.activeSelf).ToArray();
	}

	// Runs frames until the expected button is the one left on screen, slid in place.
	static void Shows(MenuArmory armory, MenuArmoryButton expected)
	{
		// Waits at most 500 frames. The result of RunUntil is not checked here; the two asserts
		// below report a timeout as a wrong button list or a button still sliding, checked to two
		// decimal places.
		EngineLoop.RunUntil(() => Visible(armory).Length == 1 && Visible(armory)[0] == expected && Mathf.Abs(expected.transform.localPosition.x) < 0.01f, 500);
		Assert.Equal(new[] { expected.buttonType }, Visible(armory).Select(b => b.buttonType));
		Assert.Equal(0f, expected.transform.localPosition.x, 2);
	}

	// The player brings an item to the scroll's selector.
	static void Select(MenuArmory armory, int type)
	{
		if (armory.item == SniperArena.Items.weapon)
			armory.bottomNavigator.GoToWeaponElement(type);
		else
			armory.bottomNavigator.GoToHelmetElement(type);
		EngineLoop.Step();
	}

	static bool ScrollLocked(MenuArmory armory)
	{
		// The scroll counts as locked while the selector's item is disabled. The tests expect it
		// locked between a click and the server's answer.
		return !armory.bottomNavigator.selector.GetComponent<tk2dUIItem>().enabled;
	}

	static MenuElements Page(string name, params GameObject[] elements)
	{
		MenuElements page = Add<MenuElements>(name);
		page.background = Node(page.transform, "Background").transform;
		page.elements = elements.Select(e => e.transform).ToArray();
		return page;
	}

	// The navigator standing on the weapons armory page, with the shop page (cash and crystals tabs) to go to.
	static MenuNavigator Navigator(MenuArmory armory, out MenuShopBase shop)
	{
		shop = Shop();
		MenuElements armoryPage = Page("ArmoryWeaponMenu", armory.gameObject);
		MenuPreview3dObjects preview = armoryPage.gameObject.AddComponent<MenuPreview3dObjects>();
		preview.elements = new[] { new MenuPreview3dObjects.PreviewElement3D { obj = armory.model } };
		MenuElements shopPage = Page("ShopBaseMenu", shop.gameObject);
		armoryPage.gameObject.SetActive(true);
		shopPage.gameObject.SetActive(true);
		// The navigator starts on the armory page. The shop page is active too, so the navigator
		// can move to it.
		return Scene.Navigator(armoryPage);
	}

	static Weapon W(int type)
	{
		return Weapons.GetWeaponViaType(type);
	}

	[Fact]
	public void SelectingAWeaponShowsTheInstalledButtonOrWhatLocksIt()
	{
		ToMenu();
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		// the installed ORSIS is selected when the armory opens
		Shows(armory, b.installed);
		Assert.True(armory.description.gameObject.activeSelf);
		Assert.False(armory.girlRequired.activeSelf);

		// DSR50 needs 900 rank points (the player has 350): its rank badge and the girl telling it
		Select(armory, 3);
		Shows(armory, b.required);
		// The player's 350 rank points are below the 900 that DSR50 needs, so its rank badge is
		// the "trainee" sprite.
		Assert.Equal("trainee", b.required.requiredSprite.CurrentSprite.name);
		Assert.True(armory.girlRequired.activeSelf);
		Assert.False(armory.description.gameObject.activeSelf);
		Assert.NotEmpty(armory.girlRequiredText.text.Trim());

		// SR25 asking for the second cup too (no cups won)
		W(2).cup_required = 2;
		Select(armory, 2);
		Shows(armory, b.requiredCup);
		Assert.Equal("Cup_2", b.requiredCup.requiredCupSprite.CurrentSprite.name);
		Assert.False(armory.girlRequired.activeSelf);

		// DSR50 asking for the third cup: the cup and the rank
		W(3).cup_required = 3;
		Select(armory, 3);
		Shows(armory, b.requiredCupRank);
		Assert.Equal("Cup_3", b.requiredCupRank.requiredCupSprite.CurrentSprite.name);
		Assert.Equal("trainee", b.requiredCupRank.requiredSprite.CurrentSprite.name);

		// the second cup won: SR25 is for sale, its price in dollars (green)
		SAUser.cups[1] = 1;
		Select(armory, 2);
		Shows(armory, b.upgrade);
		Assert.Equal("12 000", b.upgrade.costText[0].text);
		Assert.True(b.upgrade.greenSprites.activeSelf);
		Assert.False(b.upgrade.blueSpites.activeSelf);
		// Moving the selector never sends anything to the server; only a click does.
		Assert.Equal(0, Sent("buyweapon"));
	}

	[Fact]
	public void BuyingAWeaponPaysTheDollarsSendsBuyweaponAndCountsDownTheDelivery()
	{
		ToMenu();
		// The reply is queued before the click, so the answering weaponbuyed arrives while the
		// test runs frames in Shows.
		GameServer.Reply("buyweapon", "weaponbuyed", Obj(("weapontype", 2)));
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		Select(armory, 2);
		Shows(armory, b.upgrade);

		b.upgrade.button.SimulateClick();
		// The player starts with 15 000 dollars; SR25's 12 000 is taken at the click, before the
		// server answers.
		Assert.Equal(15000 - 12000, Money.Dollars);
		Assert.Equal(1, Sent("buyweapon"));
		Assert.Equal(2, Last("buyweapon").GetInt("weapontype"));
		// Between the click and the answer, the pressed button's collider is off (SimulateClick
		// skips an item whose collider is disabled) and the scroll is locked.
		Assert.False(b.upgrade.button.collider.enabled);
		Assert.True(ScrollLocked(armory));

		// the server's weaponbuyed: the delivery button with the hour to wait and the crystals to speed it up
		Shows(armory, b.delivery);
		Assert.True(W(2).purchasingOptions.owned);
		Assert.False(W(2).purchasingOptions.delivered);
		// A fresh purchase waits a full hour. The text begins with the same formatting prefix in
		// every time check of these tests.
		Assert.Equal("^Cffb400FF1:00:00", b.delivery.timeText.text);
		Assert.Equal("15", b.delivery.costText[0].text);
		Assert.False(ScrollLocked(armory));

		// 61 seconds later, 3600 − 61 = 3539 seconds are left, which shows as 0:58:59. That is not
		// yet zero, so no delivery check is sent.
		SetTime(Now + 61);
		EngineLoop.Run(60);
		Assert.Equal("^Cffb400FF0:58:59", b.delivery.timeText.text);
		Assert.Equal(0, Sent("checkweapondelivery"));
		Shows(armory, b.delivery);
	}

	[Fact]
	public void SpeedingUpTheDeliveryPaysCrystalsSendsForceweapondeliveryAndOffersTheInstall()
	{
		ToMenu();
		// SR25 bought half an hour ago: half of its 15 crystals are left to pay
		W(2).purchasingOptions.owned = true;
		// 1800 of the 3600 seconds are left, so the speed-up costs 15 × 1800 / 3600 = 7.5
		// crystals, shown and charged as 8.
		W(2).purchasingOptions.purchaseTimeUTC = Now - 1800;
		GameServer.Reply("forceweapondelivery", "weapondelivered", Delivered("weapontype", 2));
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		Select(armory, 2);
		Shows(armory, b.delivery);
		Assert.Equal("^Cffb400FF0:30:00", b.delivery.timeText.text);
		Assert.Equal("8", b.delivery.costText[0].text);

		b.delivery.button.SimulateClick();
		// The player starts with 120 crystals.
		Assert.Equal(120 - 8, Money.Cry);
		Assert.Equal(1, Sent("forceweapondelivery"));
		Assert.Equal(2, Last("forceweapondelivery").GetInt("weapontype"));
		Assert.True(ScrollLocked(armory));

		Shows(armory, b.install);
		Assert.True(W(2).purchasingOptions.delivered);
		// A delivered item is not installed yet; it still waits for the install button.
		Assert.False(W(2).purchasingOptions.active);
		Assert.False(ScrollLocked(armory));
	}

	[Fact]
	public void WhenTheDeliveryTimeIsUpTheButtonSendsCheckweapondeliveryAndOffersTheInstall()
	{
		ToMenu();
		W(2).purchasingOptions.owned = true;
		// One second is left, shown as 0:00:01. Sixty frames without moving the clock send
		// nothing, because the countdown reads the server time, not frames.
		W(2).purchasingOptions.purchaseTimeUTC = Now - 3599;
		GameServer.Reply("checkweapondelivery", "weapondelivered", Delivered("weapontype", 2));
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		Select(armory, 2);
		Shows(armory, b.delivery);
		Assert.Equal("^Cffb400FF0:00:01", b.delivery.timeText.text);
		EngineLoop.Run(60);
		Assert.Equal(0, Sent("checkweapondelivery"));

		// At zero seconds left, the delivery button sends checkweapondelivery by itself, without a
		// click. The unchanged dollars and crystals below show that the check costs nothing.
		SetTime(Now + 1);
		EngineLoop.Run(60);
		Assert.Equal(1, Sent("checkweapondelivery"));
		Assert.Equal(2, Last("checkweapondelivery").GetInt("weapontype"));
		Assert.Equal("^Cffb400FF0:00:00", b.delivery.timeText.text);
		Shows(armory, b.install);
		Assert.True(W(2).purchasingOptions.delivered);
		Assert.Equal(15000, Money.Dollars);
		Assert.Equal(120, Money.Cry);
	}

	[Fact]
	public void ADeliveryAnsweredAfterTheScrollMovedPutsItsTuningsOnTheDeliveredWeapon()
	{
		ToMenu();
		W(2).purchasingOptions.owned = true;
		W(2).purchasingOptions.purchaseTimeUTC = Now - 1800;
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		Select(armory, 2);
		Shows(armory, armory.buttons.delivery);
		armory.buttons.delivery.button.SimulateClick();

		// the answer comes once ORSIS (camouflage 1) is under the selector
		Select(armory, 1);
		// Pushed unasked after the selector moved to ORSIS. The tunings in it land on weapon 2,
		// named by weapontype, and ORSIS keeps its camouflage 1 instead of taking the message's 0.
		GameServer.Push("weapondelivered", Obj(("weapontype", 2), ("camo_type", 0), ("camo_leftuses", 0), ("handling_type", 2), ("handling_leftuses", 3)));
		EngineLoop.Run(5);
		Assert.Equal(1, W(1).camo_type);
		Assert.Equal((2, 3), (W(2).handling_type, W(2).handling_leftuses));
	}

	[Fact]
	public void InstallingADeliveredWeaponSendsInstallweaponAndMakesItTheActiveOne()
	{
		ToMenu();
		W(2).purchasingOptions.owned = true;
		W(2).purchasingOptions.delivered = true;
		// Two hours is past the one-hour wait, so no countdown is left.
		W(2).purchasingOptions.purchaseTimeUTC = Now - 7200;
		GameServer.Reply("installweapon", "weaponinstalled", Obj(("weapontype", 2)));
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		Select(armory, 2);
		Shows(armory, b.install);

		b.install.button.SimulateClick();
		Assert.Equal(1, Sent("installweapon"));
		Assert.Equal(2, Last("installweapon").GetInt("weapontype"));
		Assert.False(b.install.button.collider.enabled);

		Shows(armory, b.installed);
		Assert.Equal("SR25", Weapons.GetActiveWeapon().name);
		// Installing SR25 takes the active flag off ORSIS, so ORSIS then shows the install button
		// again.
		Assert.False(W(1).purchasingOptions.active);
		Assert.False(ScrollLocked(armory));
		// back on ORSIS: owned and delivered, no longer the active one
		Select(armory, 1);
		Shows(armory, b.install);
	}

	[Fact]
	public void BuyingAHelmetGoesThroughBuyhelmetForcehelmetdeliveryAndInstallhelmet()
	{
		ToMenu();
		GameServer.Reply("buyhelmet", "helmetbuyed", Obj(("helmettype", 1)));
		GameServer.Reply("forcehelmetdelivery", "helmetdelivered", Delivered("helmettype", 1));
		GameServer.Reply("installhelmet", "helmetinstalled", Obj(("helmettype", 1)));
		MenuArmory armory = Armory(SniperArena.Items.helmet);
		MenuArmoryButtons b = armory.buttons;
		Shows(armory, b.installed);

		Select(armory, 1);
		Shows(armory, b.upgrade);
		// The helmet costs 8 000 dollars here, and its speed-up below costs 20 crystals against a
		// weapon's 15.
		Assert.Equal("8 000", b.upgrade.costText[0].text);
		b.upgrade.button.SimulateClick();
		Assert.Equal(15000 - 8000, Money.Dollars);
		Assert.Equal(1, Last("buyhelmet").GetInt("helmettype"));

		Shows(armory, b.delivery);
		Assert.Equal("^Cffb400FF1:00:00", b.delivery.timeText.text);
		Assert.Equal("20", b.delivery.costText[0].text);
		b.delivery.button.SimulateClick();
		Assert.Equal(120 - 20, Money.Cry);
		Assert.Equal(1, Last("forcehelmetdelivery").GetInt("helmettype"));

		Shows(armory, b.install);
		b.install.button.SimulateClick();
		Assert.Equal(1, Last("installhelmet").GetInt("helmettype"));
		Shows(armory, b.installed);
		Assert.Equal("RECON", Helmets.GetActiveHelmet().name);
		Assert.False(Helmets.GetHelmetViaType(0).purchasingOptions.active);
		// The delivery was forced with crystals, so no check for a finished delivery is ever sent.
		Assert.Equal(0, Sent("checkhelmetdelivery"));
	}

	[Fact]
	public void NotEnoughMoneyTakesNothingSendsNothingAndOpensTheShopOnTheMissingMoney()
	{
		ToMenu();
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		MenuNavigator nav = Navigator(armory, out MenuShopBase shop);
		// A page counts as reached only when it is current and the navigator is Idle, that is,
		// once its move has ended.
		Func<string, bool> on = page => nav.GetCurrentMenu().name == page && nav.state == MenuNavigator.States.Idle;

		// 12 000 dollars asked, 11 999 held
		Money.Dollars = 11999;
		Select(armory, 2);
		Shows(armory, b.upgrade);
		b.upgrade.button.SimulateClick();
		Assert.Equal(11999, Money.Dollars);
		Assert.True(EngineLoop.RunUntil(() => on("ShopBaseMenu"), 500));
		// Section 0 is the cash tab and section 1 the crystals tab; the shop opens on the currency
		// that was short.
		Assert.True(shop.sections[0].obj.activeSelf);
		Assert.False(shop.sections[1].obj.activeSelf);
		Assert.False(armory.gameObject.activeSelf);

		// back in the armory: the speed-up of a bought SR25 (15 crystals) with 14 crystals
		nav.SetNextmenu(nav.history[0]);
		Assert.True(EngineLoop.RunUntil(() => on("ArmoryWeaponMenu"), 500));
		W(2).purchasingOptions.owned = true;
		// Bought just now, no time has passed, so the full 15 crystals are asked and 14 are held.
		W(2).purchasingOptions.purchaseTimeUTC = Now;
		Money.Cry = 14;
		Select(armory, 2);
		Shows(armory, b.delivery);
		b.delivery.button.SimulateClick();
		Assert.Equal(14, Money.Cry);
		Assert.True(EngineLoop.RunUntil(() => on("ShopBaseMenu"), 500));
		Assert.True(shop.sections[1].obj.activeSelf);
		Assert.False(shop.sections[0].obj.activeSelf);
		Assert.Equal(0, Sent("buyweapon") + Sent("forceweapondelivery"));
		Assert.False(W(2).purchasingOptions.delivered);
	}

	[Fact]
	public void AWeaponOnItsWayBlocksBuyingAnotherUntilItIsDelivered()
	{
		ToMenu();
		// 1000 rank points clear DSR50's 900. The 500 crystals cover its 250-crystal price, so
		// nothing but SR25's delivery can block the purchase.
		Rankpoints.Value = 1000;
		Money.Cry = 500;
		W(2).purchasingOptions.owned = true;
		// SR25 was bought a minute ago and is still on its way.
		W(2).purchasingOptions.purchaseTimeUTC = Now - 60;
		MenuArmory armory = Armory(SniperArena.Items.weapon);
		MenuArmoryButtons b = armory.buttons;
		// DSR50, 250 crystals (blue)
		Select(armory, 3);
		Shows(armory, b.upgrade);
		Assert.True(b.upgrade.blueSpites.activeSelf);
		Assert.False(b.upgrade.greenSprites.activeSelf);

		b.upgrade.button.SimulateClick();
		// Twenty frames give the dialog time to appear and scale up; a localScale.x of 1 below
		// means it is fully open.
		EngineLoop.Run(20);
		GameObject dialog = Assert.Single(DialogCamera.Instance.dialogs);
		MessageGirl01Dialog message = dialog.GetComponent<MessageGirl01Dialog>();
		Assert.True(dialog.activeInHierarchy);
		Assert.Equal(1f, message.dialog.transform.localScale.x);
		Assert.Equal(500, Money.Cry);
		Assert.Equal(0, Sent("buyweapon"));
		Assert.False(ScrollLocked(armory));

		message.okbutton.SimulateClick();
		// Pressing OK must close the only dialog within 50 frames.
		Assert.True(EngineLoop.RunUntil(() => DialogCamera.Instance.dialogs.Count == 0, 50));

		// SR25 arrived: DSR50 may be bought
		W(2).purchasingOptions.delivered = true;
		b.upgrade.button.SimulateClick();
		Assert.Equal(500 - 250, Money.Cry);
		Assert.Equal(3, Last("buyweapon").GetInt("weapontype"));
		Assert.Empty(DialogCamera.Instance.dialogs);
	}
}
