/*
 * Tests the weapon camouflage menu by building its object tree by hand and then driving it with
 * simulated clicks, scroll moves and server replies or pushes. Each test starts from
 * Scene.Reset(true) with the current item set to weapons. It calls ToMenu to log in and build the
 * camera and dialog layer, and adds four camos with MoreCamos. Most tests also clear the active
 * weapon's camo with NoCamo before CamoMenu and Open create and show the menu. The asserts read
 * state back through Locked, Shown, PaintStats and StatText.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Weapon camouflage (tuning): the camos of the active weapon in the bottom scroll, their stats and requirements,
// buying one (Money.Pay, buytuning, tuningbuyed) and the server taking it off (tuningremoved, weaponcamoremoved).
public class TuningCamoTests
{
	public TuningCamoTests()
	{
		Scene.Reset(true);
		SniperArena.currentItem = SniperArena.Items.weapon;
	}

	// Logs in, reaches the Menu level and builds the Menu scene's UI manager, GUI camera and dialog layer (a YesNo prefab).
	static void ToMenu()
	{
		LogIn();
		SceneNameControl sceneName = MenuName();
		tk2dCamera guiCamera = Add<tk2dCamera>("GUICamera");
		guiCamera.gameObject.AddComponent<Camera>();
		Activate(sceneName, guiCamera, DialogLayer(YesNoPrefab()), Add<tk2dUIManager>("tk2dUIManager"));
	}

	// The camos the tests add to the login's one (ORSIS cam01: 20 crystals, 10 battles, stability +5%):
	// cam02 needs 900 rank points, cam03 needs cam01 (or cam02) installed, cam04 a maxed weapon, cam05 a veteran.
	static void MoreCamos()
	{
		// The tuningType values 2 to 5 are the camo numbers the scroll elements carry in camotype;
		// Select(m, 2) previewing damage +3 shows the entry being matched this way.
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponCamo, itemType = 1, tuningType = 2, price = 500, moneytype = Money.MoneyTypes.Dollars, max_uses = 20, rankpoints_required = 900, damage = 3 });
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponCamo, itemType = 1, tuningType = 3, price = 40, moneytype = Money.MoneyTypes.Crystals, max_uses = 10, tuning_required = 2, zoom = 1 });
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponCamo, itemType = 1, tuningType = 4, price = 60, moneytype = Money.MoneyTypes.Crystals, max_uses = 10, maxpart_required = true, maxParamPercent = 5 });
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponCamo, itemType = 1, tuningType = 5, price = 80, moneytype = Money.MoneyTypes.Crystals, max_uses = 20000, veteran_required = true, dollars = 10, dollarsPercent = true });
	}

	static void NoCamo()
	{
		// Clears the camo and its remaining uses, then recalculates the attributes so the stats
		// drop the login camo's bonus; stability goes from 45.15 back to 43, as the removal test
		// asserts.
		Weapon w = Weapons.GetActiveWeapon();
		w.camo_type = 0;
		w.camo_leftuses = 0;
		w.RecaculateAttributes();
	}

	static GameObject Stat(Transform parent, string name)
	{
		// One preview stat line: valueText holds the base value and, when the selected camo
		// changes that stat, the bonus after a markup prefix, as in "43 ^C82bc0bFF+2.2".
		MenuUpgradeStat stat = Child<MenuUpgradeStat>(parent, name);
		stat.valueText = Child<tk2dTextMesh>(stat.transform, "Value");
		return stat.gameObject;
	}

	// One of the requirement/buy/installed buttons: its clickable part beside the loader shown while buying.
	static MenuCamouflageButton Button(Transform parent, MenuCamouflageButton.ButtonType type)
	{
		MenuCamouflageButton b = Node(parent, type.ToString(), false).AddComponent<MenuCamouflageButton>();
		b.buttonType = type;
		b.button = Child<tk2dUIItem>(b.transform, "Button");
		b.button.gameObject.AddComponent<BoxCollider>();
		b.greenSprites = Node(b.button.transform, "Green");
		b.blueSpites = Node(b.button.transform, "Blue");
		b.costText = new[] { Child<tk2dTextMesh>(b.button.transform, "Cost") };
		b.iconRequired = Child<tk2dSprite>(b.button.transform, "Icon");
		b.textRequired = Child<tk2dTextMesh>(b.button.transform, "Text");
		b.textRequiredMaxPart = Child<tk2dTextMesh>(b.button.transform, "MaxPart");
		// Starts hidden; the requirements test expects the menu to turn it on for cam04.
		b.textRequiredMaxPart.gameObject.SetActive(false);
		b.textRequiredTuning = Child<tk2dTextMesh>(b.button.transform, "Tuning");
		// The loader that the buy test expects in place of the button while the server reply is
		// pending.
		b.loadinggo = Node(b.transform, "Loading", false);
		b.spiner = Node(b.loadinggo.transform, "Spiner").transform;
		b.angle = -180;
		b.textWait = Child<tk2dTextMesh>(b.loadinggo.transform, "Wait");
		return b;
	}

	// The bottom scroll: one button a camo (an icon with its lock), the separator, border and selector it lays out.
	static BottomScroll Scroll(Transform parent, params int[] camos)
	{
		BottomScroll s = Child<BottomScroll>(parent, "BottomScroll");
		s.useSelector = true;
		s.switchSpeed = 5;
		s.separator = Node(s.transform, "Separator");
		s.border = Child<tk2dSlicedSprite>(parent, "Border");
		s.selector = Node(parent, "Selector");
		s.selector.AddComponent<Animator>();
		s.selector.AddComponent<tk2dUIItem>();
		s.selector.AddComponent<BoxCollider>();
		foreach (int camo in camos)
		{
			GameObject e = Node(s.transform, "Cam" + camo);
			e.tag = "BottomBtn";
			e.AddComponent<BoxCollider>();
			e.AddComponent<MenuWeaponCamoBtn>().camotype = camo;
			// The lock is the Icon's first child, which Locked reads through GetChild(0).
			Node(Node(e.transform, "Icon").transform, "Lock");
		}
		return s;
	}

	// The weapon camouflage menu as the Menu scene holds it (inactive until opened).
	static MenuWeaponCamouflages CamoMenu(Transform parent = null)
	{
		MenuWeaponCamouflages m = Add<MenuWeaponCamouflages>("CamouflagesWeapon", parent);
		Transform t = m.transform;
		m.item = SniperArena.Items.weapon;
		m.namecamo = Child<tk2dTextMesh>(t, "CamoName");
		m.stats = new MenuUpgradeStats { damage = Stat(t, "Damage"), speed = Stat(t, "Speed"), zoom = Stat(t, "Zoom"), stability = Stat(t, "Stability"), amount = Stat(t, "Amount") };
		m.weaponLoadingBundle = Child<LoadingBundle>(t, "WeaponLoadingBundle");
		m.camoweaponLoadingBundle = Child<LoadingBundle>(t, "CamoLoadingBundle");
		m.loader = Node(t, "Loader", false);
		m.lights = Child<MenuWeaponLights>(t, "Lights");
		m.lights.baseLight = Child<Light>(m.lights.transform, "Base");
		m.lights.backLight = Child<Light>(m.lights.transform, "Back");
		m.lights.supportLight = Child<Light>(m.lights.transform, "Support");
		m.modelBlock = Node(t, "ModelBlock");
		m.camoBlock = Node(t, "CamoBlock", false);
		m.model = Node(m.modelBlock.transform, "Model").transform;
		m.menuWeaponLoaded = m.model.gameObject.AddComponent<MenuWeaponLoaded>();
		m.menuWeaponLoaded.loadingBundle = m.weaponLoadingBundle;
		m.menuWeaponLoaded.loader = m.loader;
		m.infoBlock = Node(t, "InfoBlock").transform;
		// Built as a separate root used only as the paint-stat prefab; PaintStats reads only the
		// MenuPaintStat objects under infoBlock, so this prefab is never counted.
		MenuPaintStat paint = new GameObject("PaintStat").AddComponent<MenuPaintStat>();
		paint.icon = Child<tk2dSprite>(paint.transform, "Icon");
		paint.textMesh = Child<tk2dTextMesh>(paint.transform, "Text");
		m.paintStatPrefab = paint.gameObject;
		m.buttons = Child<MenuCamouflageButtons>(t, "Buttons");
		// Builds one button for every ButtonType value and hands it to Set under the type's name;
		// the tests then reach them as m.buttons.upgrade, required, requiredTuning,
		// requiredMaxPart, requiredVeteran and installed.
		foreach (MenuCamouflageButton.ButtonType type in Enum.GetValues(typeof(MenuCamouflageButton.ButtonType)))
			Set(m.buttons, type.ToString(), Button(m.buttons.transform, type));
		// Elements Cam1 to Cam5 cover the login's camo 1 and the camos 2 to 5 that MoreCamos adds.
		m.bottomNavigator = Scroll(t, 1, 2, 3, 4, 5);
		return m;
	}

	// Opens the menu and lets the scroll select the weapon's camo (cam01 when it has none).
	static MenuWeaponCamouflages Open(MenuWeaponCamouflages m)
	{
		m.gameObject.SetActive(true);
		EngineLoop.Run(30);
		return m;
	}

	// The player scrolls the bottom bar to a camo (the stand-in has no drag: the scroll's own move).
	static void Select(MenuWeaponCamouflages m, int camo)
	{
		m.bottomNavigator.GoToCamoElement(camo);
		EngineLoop.Run(30);
	}

	static bool Locked(MenuWeaponCamouflages m, int camo)
	{
		// Looks the element up by the "Cam" + number name that Scroll gives it, then reports
		// whether its lock object is active.
		Transform e = m.bottomNavigator.elements.First(x => x.name == "Cam" + camo);
		return e.FindChild("Icon").GetChild(0).gameObject.activeSelf;
	}

	static MenuCamouflageButton[] Shown(MenuWeaponCamouflages m)
	{
		// GetComponentsInChildren skips inactive objects, so only the buttons the menu has
		// switched on are returned.
		return m.buttons.GetComponentsInChildren<MenuCamouflageButton>().ToArray();
	}

	static string[] PaintStats(MenuWeaponCamouflages m)
	{
		return m.infoBlock.GetComponentsInChildren<MenuPaintStat>().Select(p => p.textMesh.text).ToArray();
	}

	static string StatText(GameObject stat)
	{
		return stat.GetComponent<MenuUpgradeStat>().valueText.text;
	}

	static ISFSObject Group(Tunings.TuningGroups group)
	{
		// The tuningremoved message body holds only the tuning group, sent as the enum's int
		// value.
		ISFSObject o = new SFSObject();
		o.PutInt("tuning_group", (int)group);
		return o;
	}

	[Fact]
	public void TheMenuListsTheWeaponsCamosWithLocksAndPreviewsTheSelectedOnesStatsAndPrice()
	{
		ToMenu();
		MoreCamos();
		NoCamo();
		MenuWeaponCamouflages m = Open(CamoMenu());

		// With no camo installed, only cam01 is open; each other camo has an unmet requirement
		// (rank points, an installed camo, a maxed weapon or veteran status).
		Assert.False(Locked(m, 1));
		Assert.True(Locked(m, 2) && Locked(m, 3) && Locked(m, 4) && Locked(m, 5));
		// cam01 selected: its price in crystals, its stability bonus, the stat bar previewing it
		Assert.Equal(new[] { m.buttons.upgrade }, Shown(m));
		// A crystal price goes with the blue sprites; the replacement test, with cam02's dollar
		// price, expects the green ones.
		Assert.True(m.buttons.upgrade.blueSpites.activeSelf);
		Assert.False(m.buttons.upgrade.greenSprites.activeSelf);
		Assert.Equal("20", m.buttons.upgrade.costText[0].text);
		Assert.EndsWith("+5%", Assert.Single(PaintStats(m)));
		// The bonus is 43 × 5% = 2.15, shown as +2.2; the installed total of 45.15 appears as 45.2
		// in the buy test.
		Assert.Equal("43 ^C82bc0bFF+2.2", StatText(m.stats.stability));
		Assert.Equal("60", StatText(m.stats.damage));

		// cam02 (locked) replaces the preview with its own bonus
		Select(m, 2);
		Assert.EndsWith("+3", Assert.Single(PaintStats(m)));
		// cam02's damage 3 is added as a flat +3 to 60, and stability drops back to its bare 43
		// because cam02 does not change it.
		Assert.Equal("60 ^C82bc0bFF+3", StatText(m.stats.damage));
		Assert.Equal("43", StatText(m.stats.stability));
	}

	[Fact]
	public void BuyPaysSendsBuytuningAndTuningbuyedInstallsTheCamoWithItsUses()
	{
		ToMenu();
		MoreCamos();
		NoCamo();
		// Registered before the click, so the answer arrives during the following engine steps;
		// that lets the test check the loader and the disabled input in between.
		GameServer.Reply("buytuning", "tuningbuyed", Tuning(0, 1, 1));
		MenuWeaponCamouflages m = Open(CamoMenu());
		MenuCamouflageButton buy = m.buttons.upgrade;

		buy.button.SimulateClick();
		// Payment happens on the click, before the server answers: 120 crystals at login minus
		// cam01's 20 leaves 100.
		Assert.Equal(100, Money.Cry);
		ISFSObject sent = Assert.Single(GameServer.Requests, r => r.Cmd == "buytuning").Params;
		// The request carries item type 1 and camo number 1, matching cam01's tuning entry.
		Assert.Equal((1, 1, 0), (sent.GetInt("item_type"), sent.GetInt("tuning_type"), sent.GetInt("tuning_group")));
		// waiting for the server: the loader instead of the button, input off
		Assert.False(buy.button.gameObject.activeSelf);
		Assert.True(buy.loadinggo.activeSelf);
		Assert.False(tk2dUIManager.Instance.InputEnabled);

		// Once tuningbuyed is handled, the menu shows only the installed button, and the weapon
		// holds camo 1 with its 10 battles.
		Assert.True(EngineLoop.RunUntil(() => Shown(m).SequenceEqual(new[] { m.buttons.installed }), 50));
		Weapon w = Weapons.GetActiveWeapon();
		Assert.Equal((1, 10), (w.camo_type, w.camo_leftuses));
		Assert.True(tk2dUIManager.Instance.InputEnabled);
		Assert.True(buy.button.gameObject.activeSelf);
		Assert.False(buy.loadinggo.activeSelf);
		// cam03 needs cam01: its lock opens; the stability bar takes the bonus
		Assert.False(Locked(m, 3));
		Assert.True(Locked(m, 2));
		// After 100 steps the stability line has settled on 43 + 2.15 = 45.15, displayed as 45.2.
		EngineLoop.Run(100);
		Assert.Equal("45.2", StatText(m.stats.stability));
		Assert.Equal(1, Sent("buytuning"));
	}

	[Fact]
	public void LockedCamosShowTheRequirementButtonOfWhatTheyNeed()
	{
		ToMenu();
		MoreCamos();
		NoCamo();
		MenuWeaponCamouflages m = Open(CamoMenu());
		MenuCamouflageButtons b = m.buttons;

		Select(m, 2);
		Assert.Equal(new[] { b.required }, Shown(m));
		// cam02 needs 900 rank points, so the required button shows the title image for 900 and
		// hides its text line.
		Assert.Equal(Title.GetImageName(900), b.required.iconRequired.CurrentSprite.name);
		Assert.True(b.required.iconRequired.gameObject.activeSelf);
		Assert.False(b.required.textRequired.gameObject.activeSelf);

		Select(m, 3);
		Assert.Equal(new[] { b.requiredTuning }, Shown(m));
		// cam03's requirement is shown with cam01's sprite as its icon.
		Assert.Equal("cam01", b.requiredTuning.iconRequired.CurrentSprite.name);
		Assert.True(b.requiredTuning.iconRequired.gameObject.activeSelf);

		Select(m, 4);
		Assert.Equal(new[] { b.requiredMaxPart }, Shown(m));
		Assert.True(b.requiredMaxPart.textRequiredMaxPart.gameObject.activeSelf);
		Assert.Equal("Mk.4 Mod.3", b.requiredMaxPart.textRequiredMaxPart.text);

		Select(m, 5);
		Assert.Equal(new[] { b.requiredVeteran }, Shown(m));
		// Selecting camos with requirement buttons never sends a purchase.
		Assert.Equal(0, Sent("buytuning"));
	}

	// The navigator: the camo menu shown, the shop (its cash and crystals tabs) to go to.
	static MenuNavigator Navigator(GameObject camoMenu, out MenuShopBase shop)
	{
		shop = Shop();
		MenuElements camoPage = Page("CamouflagesWeaponMenu", camoMenu);
		MenuPreview3dObjects weapon = camoPage.gameObject.AddComponent<MenuPreview3dObjects>();
		weapon.elements = new[] { new MenuPreview3dObjects.PreviewElement3D { obj = camoMenu.GetComponent<MenuWeaponCamouflages>().modelBlock.transform } };
		Page("ShopBaseMenu", shop.gameObject);
		return Scene.Navigator(camoPage);
	}

	[Fact]
	public void BuyWithoutEnoughCrystalsSendsNothingAndOpensTheShopsCrystalsTab()
	{
		ToMenu();
		MoreCamos();
		NoCamo();
		MenuWeaponCamouflages m = CamoMenu();
		MenuNavigator nav = Navigator(m.gameObject, out MenuShopBase shop);
		Open(m);
		// One crystal short of cam01's price of 20, so the purchase is refused before any request
		// or payment.
		Money.Cry = 19;

		m.buttons.upgrade.button.SimulateClick();
		Assert.Equal(19, Money.Cry);
		Assert.Equal(0, Sent("buytuning"));
		Assert.True(m.buttons.upgrade.button.gameObject.activeSelf);
		Assert.False(m.buttons.upgrade.loadinggo.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu", 500));
		// The shop opens on its second section, the crystals tab, and leaves the first hidden.
		Assert.True(shop.sections[1].obj.activeSelf);
		Assert.False(shop.sections[0].obj.activeSelf);
		Assert.Equal((0, 0), (Weapons.GetActiveWeapon().camo_type, Weapons.GetActiveWeapon().camo_leftuses));
	}

	[Fact]
	public void ReplacingACamoWithBattlesLeftAsksFirstAndOnlyYesBuys()
	{
		ToMenu();
		MoreCamos();
		// 1000 rank points meet cam02's requirement of 900, so the buy button appears instead of
		// the required button.
		Rankpoints.Value = 1000;
		GameServer.Reply("buytuning", "tuningbuyed", Tuning(0, 1, 2));
		// login: cam01 on with 10 battles left
		MenuWeaponCamouflages m = Open(CamoMenu());
		Assert.Equal(new[] { m.buttons.installed }, Shown(m));
		Select(m, 2);
		MenuCamouflageButton buy = m.buttons.upgrade;
		Assert.Equal(new[] { buy }, Shown(m));
		Assert.Equal("500", buy.costText[0].text);
		// The dollar price of 500 shows the green sprites.
		Assert.True(buy.greenSprites.activeSelf);

		buy.button.SimulateClick();
		// cam01 still has battles left, so the click opens a YesNo dialog instead of paying.
		YesNoDialog ask = Assert.Single(DialogCamera.Instance.dialogs).GetComponent<YesNoDialog>();
		EngineLoop.Run(20);
		ask.cancelbutton.SimulateClick();
		// Cancel closes the dialog, leaves the login's 15000 dollars untouched and sends no
		// request.
		Assert.True(EngineLoop.RunUntil(() => DialogCamera.Instance.dialogs.Count == 0, 50));
		Assert.Equal(15000, Money.Dollars);
		Assert.Equal(0, Sent("buytuning"));

		buy.button.SimulateClick();
		ask = Assert.Single(DialogCamera.Instance.dialogs).GetComponent<YesNoDialog>();
		EngineLoop.Run(20);
		ask.okbutton.SimulateClick();
		// Yes pays cam02's price: 15000 − 500 = 14500, and then sends the buy for camo 2.
		Assert.Equal(14500, Money.Dollars);
		Assert.Equal(2, Assert.Single(GameServer.Requests, r => r.Cmd == "buytuning").Params.GetInt("tuning_type"));
		Assert.True(EngineLoop.RunUntil(() => Shown(m).SequenceEqual(new[] { m.buttons.installed }), 50));
		// The installed camo 2 gets 20 uses, cam02's max_uses, and the dialog list is empty again.
		Assert.Equal((2, 20), (Weapons.GetActiveWeapon().camo_type, Weapons.GetActiveWeapon().camo_leftuses));
		Assert.Empty(DialogCamera.Instance.dialogs);
	}

	[Fact]
	public void TuningremovedForTheCamoAndWeaponcamoremovedTakeTheCamoOff()
	{
		ToMenu();
		MoreCamos();
		Weapon w = Weapons.GetActiveWeapon();
		// With the login camo on, stability is 43 plus cam01's 5%, which is 45.15.
		Assert.Equal(45.15, w.attributes.stability, 2);

		// another group's removal leaves the camo on
		GameServer.Push("tuningremoved", Group(Tunings.TuningGroups.WeaponHandling));
		EngineLoop.Run(20);
		Assert.Equal((1, 10), (w.camo_type, w.camo_leftuses));

		// Only the camo group's removal clears the type and uses and brings stability back to 43.
		GameServer.Push("tuningremoved", Group(Tunings.TuningGroups.WeaponCamo));
		Assert.True(EngineLoop.RunUntil(() => w.camo_type == 0, 20));
		Assert.Equal(0, w.camo_leftuses);
		Assert.Equal(43, w.attributes.stability, 2);

		// on again (bought elsewhere), then the server's weaponcamoremoved
		w.camo_type = 1;
		w.camo_leftuses = 4;
		// Recalculating puts the camo's bonus back into the stats before the push removes it
		// again.
		w.RecaculateAttributes();
		// weaponcamoremoved carries no parameters; the message type alone removes the camo.
		GameServer.Push("weaponcamoremoved", new SFSObject());
		Assert.True(EngineLoop.RunUntil(() => w.camo_type == 0, 20));
		Assert.Equal(0, w.camo_leftuses);
		Assert.Equal(43, w.attributes.stability, 2);

		// the menu offers cam01 again and locks what needed it
		MenuWeaponCamouflages m = Open(CamoMenu());
		Assert.Equal(new[] { m.buttons.upgrade }, Shown(m));
		// cam03 needs an installed camo, so it locks again now that the weapon has none.
		Assert.True(Locked(m, 3));
	}
}
