/*
 * Tests of the weapon handling service menu, each one driven frame by frame through EngineLoop
 * against a scripted GameServer. Every test first resets the scene and logs in through ToMenu. It
 * then adds the handlings from Handlings and opens the menu with OpenService. The tests read the
 * result through Shown, Locked, Damage and InfoLines, and check the money, the weapon's handling
 * fields and the buytuning requests sent. A reply must be registered with GameServer.Reply before
 * the click it answers, or pushed later with GameServer.Push, which leaves the purchase waiting
 * until then.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Weapon handling (tuning): the service menu lists the active weapon's handlings, previews them on the stats, buys one
// (`buytuning`) and shows it installed; the tuning icon shows the handling or the helmet's tuning.
public class TuningHandlingTests
{
	public TuningHandlingTests()
	{
		// Each test starts from a fresh scene with the weapon as the current item, which decides
		// which tuning group the menus and the icon work on.
		Scene.Reset(true);
		SniperArena.currentItem = SniperArena.Items.weapon;
	}

	// Logs in and builds what the Menu scene holds around the service: scene name, dialog layer (with its yes/no
	// dialog), money listener, UI manager, GUI camera, the socket server link and the purchase spin light.
	static void ToMenu()
	{
		LogIn();
		Activate(MenuName(), DialogLayer(YesNoPrefab()), Add<MenuMoney>("MenuMoney"), Add<tk2dUIManager>("tk2dUIManager"),
			Add<tk2dCamera>("GUICamera"), Add<SocketServerLink>("SocketServerLink"), Add<Animation>("FX_SpinLight"));
		// One step lets the freshly activated objects run their first frame before the tests add
		// anything else.
		EngineLoop.Step();
	}

	// The handlings the tests use for the login's ORSIS (type 1), beside the login's handling 1 (1 500 dollars, 5 battles):
	// 2: +10% damage, +25% headshot, 20 crystals, 8 battles; 3: needs 900 rank points; 4: needs handling 3 (or 2) installed.
	static void Handlings()
	{
		// Priced in crystals, so its button shows blue sprites. With the base damage of 60, +10%
		// gives 66, shown as "60" plus "+6".
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponHandling, itemType = 1, tuningType = 2, price = 20,
			moneytype = Money.MoneyTypes.Crystals, max_uses = 8, damage = 10, damagePercent = true, headshotDamagePercent = 25 });
		// The 900 here is the rank that the reward test later gives the player to unlock handling
		// 3.
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponHandling, itemType = 1, tuningType = 3, price = 2000,
			moneytype = Money.MoneyTypes.Dollars, max_uses = 5, rankpoints_required = 900, stability = 5 });
		// Installing handling 2 is also enough to open this one, as the purchase test shows.
		Tunings.tunings.Add(new Tunings.Tuning { tuningGroup = Tunings.TuningGroups.WeaponHandling, itemType = 1, tuningType = 4, price = 40,
			moneytype = Money.MoneyTypes.Crystals, max_uses = 5, tuning_required = 3, zoom = 1 });
	}

	// One of the four buy-panel buttons: its clickable part, price, required rank/tuning labels and the wait spinner.
	static MenuWeaponServiceButton ServiceButton(Transform parent, string name, MenuWeaponServiceButton.ButtonType type)
	{
		MenuWeaponServiceButton b = Child<MenuWeaponServiceButton>(parent, name);
		b.buttonType = type;
		b.button = Child<tk2dUIItem>(b.transform, "Button");
		b.button.gameObject.AddComponent<BoxCollider>();
		b.blueSpites = Node(b.transform, "Blue");
		b.greenSprites = Node(b.transform, "Green");
		// An array of one cost label, read as costText[0] by every test.
		b.costText = new[] { Child<tk2dTextMesh>(b.transform, "Cost") };
		b.iconRequired = Child<tk2dSprite>(b.transform, "IconRequired");
		b.textRequired = Child<tk2dTextMesh>(b.transform, "TextRequired");
		b.textRequiredTuning = Child<tk2dTextMesh>(b.transform, "TextRequiredTuning");
		// Created inactive, so the spinner stays hidden until a purchase starts waiting.
		b.loadinggo = Node(b.transform, "Loading", false);
		b.spiner = Node(b.loadinggo.transform, "Spiner").transform;
		b.textWait = Child<tk2dTextMesh>(b.transform, "TextWait");
		return b;
	}

	static GameObject Stat(Transform parent, string name)
	{
		MenuUpgradeStat stat = Child<MenuUpgradeStat>(parent, name);
		stat.valueText = Child<tk2dTextMesh>(stat.transform, "Value");
		stat.headshotText = Child<tk2dTextMesh>(stat.transform, "Headshot");
		return stat.gameObject;
	}

	// The bottom scroll of handlings 1..5 (with the selector, as the scene has it), each an icon with its lock.
	static BottomScroll HandlingScroll(Transform parent)
	{
		BottomScroll scroll = Child<BottomScroll>(parent, "BottomScroll");
		// With the selector on, stopping the scroll on an element selects that handling.
		scroll.useSelector = true;
		scroll.switchSpeed = 3;
		scroll.separator = Node(scroll.transform, "Separator");
		scroll.border = Child<tk2dSlicedSprite>(scroll.transform, "Border");
		scroll.selector = Node(scroll.transform, "Selector");
		scroll.selector.AddComponent<Animator>();
		scroll.selector.AddComponent<tk2dUIItem>();
		scroll.selector.AddComponent<BoxCollider>();
		// Element index = handling type − 1 (type 1 at index 0, type 5 at index 4), which Select
		// relies on when it calls GoToElement.
		scroll.elements = Enumerable.Range(1, 5).Select(type =>
		{
			MenuWeaponServiceBtn btn = Child<MenuWeaponServiceBtn>(scroll.transform, "Handle" + type);
			btn.handletype = type;
			btn.tag = "BottomBtn";
			btn.gameObject.AddComponent<BoxCollider>();
			// The lock is the first child of Icon, which Locked reads through GetChild(0). It
			// starts hidden.
			Node(Node(btn.transform, "Icon").transform, "Lock").SetActive(false);
			return btn.transform;
		}).ToArray();
		return scroll;
	}

	static GameObject PaintStatPrefab()
	{
		MenuPaintStat stat = new GameObject("PaintStat").AddComponent<MenuPaintStat>();
		// The prefab is kept across scene loads, so the info lines can be instantiated from it at
		// any time.
		UnityEngine.Object.DontDestroyOnLoad(stat.gameObject);
		stat.icon = Child<tk2dSprite>(stat.transform, "Icon");
		stat.textMesh = Child<tk2dTextMesh>(stat.transform, "Text");
		return stat.gameObject;
	}

	// The weapon service menu as the scene holds it, opened on the active weapon (its first frames run).
	static MenuWeaponService OpenService()
	{
		MenuWeaponService s = Add<MenuWeaponService>("WeaponServiceMenu");
		Transform t = s.transform;
		s.item = SniperArena.Items.weapon;
		s.buttons = Child<MenuWeaponServiceButtons>(t, "Buttons");
		s.buttons.installed = ServiceButton(s.buttons.transform, "Installed", MenuWeaponServiceButton.ButtonType.installed);
		s.buttons.upgrade = ServiceButton(s.buttons.transform, "Upgrade", MenuWeaponServiceButton.ButtonType.upgrade);
		s.buttons.required = ServiceButton(s.buttons.transform, "Required", MenuWeaponServiceButton.ButtonType.required);
		s.buttons.requiredTuning = ServiceButton(s.buttons.transform, "RequiredTuning", MenuWeaponServiceButton.ButtonType.requiredTuning);
		s.namecamo = Child<tk2dTextMesh>(t, "Name");
		s.stats = new MenuUpgradeStats { damage = Stat(t, "Damage"), speed = Stat(t, "Speed"), zoom = Stat(t, "Zoom"), stability = Stat(t, "Stability"), amount = Stat(t, "Amount") };
		s.weaponLoadingBundle = Child<LoadingBundle>(t, "WeaponBundle");
		s.camoweaponLoadingBundle = Child<LoadingBundle>(t, "CamoBundle");
		s.bottomNavigator = HandlingScroll(t);
		s.loader = Node(t, "Loader");
		s.lights = Child<MenuWeaponLights>(t, "Lights");
		s.lights.baseLight = Child<Light>(s.lights.transform, "Base");
		s.lights.backLight = Child<Light>(s.lights.transform, "Back");
		s.lights.supportLight = Child<Light>(s.lights.transform, "Support");
		s.menuWeaponLoaded = Child<MenuWeaponLoaded>(t, "Model");
		s.menuWeaponLoaded.loadingBundle = s.weaponLoadingBundle;
		s.menuWeaponLoaded.loader = Node(t, "ModelLoader");
		s.model = s.menuWeaponLoaded.transform;
		s.modelBlock = Node(t, "ModelBlock");
		s.camoBlock = Node(t, "CamoBlock");
		s.infoBlock = Node(t, "InfoBlock").transform;
		s.paintStatPrefab = PaintStatPrefab();
		// The menu is activated only after every reference is set, so its start-up code sees a
		// complete hierarchy.
		s.gameObject.SetActive(true);
		// Two frames let the menu open on the active weapon and begin loading its model and
		// buttons.
		EngineLoop.Run(2);
		return s;
	}

	// The one buy-panel button on screen once the slide is over (null while two are).
	static MenuWeaponServiceButton Shown(MenuWeaponService s)
	{
		var shown = new[] { s.buttons.installed, s.buttons.upgrade, s.buttons.required, s.buttons.requiredTuning }.Where(b => b.gameObject.activeSelf).ToArray();
		// During the slide both the old and the new button are active, so any count other than one
		// gives null.
		return shown.Length == 1 ? shown[0] : null;
	}

	static void WaitShown(MenuWeaponService s, MenuWeaponServiceButton button)
	{
		// Fails after 300 frames. The message names the button showing, or says none/two.
		Assert.True(EngineLoop.RunUntil(() => Shown(s) == button, 300), "shown: " + (Shown(s) == null ? "none/two" : Shown(s).name));
	}

	// The player stops the scroll on a handling.
	static void Select(MenuWeaponService s, int handletype)
	{
		// Scroll elements are zero-based while handling types start at 1, hence the −1.
		s.bottomNavigator.GoToElement(handletype - 1);
		EngineLoop.Run(2);
	}

	// Whether the handling's lock shows, on its button and on the scroll's copies of it.
	static bool Locked(MenuWeaponService s, int handletype)
	{
		// Looks at every element carrying this handling type. Distinct collapses their lock
		// states, and Assert.Single then requires all copies to agree.
		var locks = s.bottomNavigator.elements.Where(e => e.GetComponent<MenuWeaponServiceBtn>().handletype == handletype)
			.Select(e => e.FindChild("Icon").GetChild(0).gameObject.activeSelf).Distinct().ToArray();
		Assert.Single(locks);
		return locks[0];
	}

	static MenuUpgradeStat Damage(MenuWeaponService s)
	{
		return s.stats.damage.GetComponent<MenuUpgradeStat>();
	}

	static string[] InfoLines(MenuWeaponService s)
	{
		return s.infoBlock.GetComponentsInChildren<MenuPaintStat>().Select(p => p.textMesh.text).ToArray();
	}

	static bool Waiting(MenuWeaponServiceButton upgrade)
	{
		// All three must hold: spinner shown, buy button hidden and UI input switched off.
		return upgrade.loadinggo.activeSelf && !upgrade.button.gameObject.activeSelf && !tk2dUIManager.Instance.InputEnabled;
	}

	[Fact]
	public void ServiceListsTheHandlingsAndPreviewsTheSelectedOnesDamageAndHeadshot()
	{
		ToMenu();
		Handlings();
		MenuWeaponService s = OpenService();
		// the weapon's model shows; none installed: the scroll stops on handling 1, the login's (1 500 dollars)
		Assert.True(EngineLoop.RunUntil(() => s.model.FindChild("ORSIS") != null && s.model.FindChild("ORSIS").gameObject.activeInHierarchy, 300));
		// With nothing installed the shown button is upgrade, not installed.
		WaitShown(s, s.buttons.upgrade);
		Assert.Equal(1, s.GetCurrentHandle().tuningType);
		// The price of handling 1 from the login, 1 500 dollars. Dollar prices use green sprites.
		Assert.Equal("1 500", s.buttons.upgrade.costText[0].text);
		Assert.True(s.buttons.upgrade.greenSprites.activeSelf);
		Assert.False(s.buttons.upgrade.blueSpites.activeSelf);
		// 60 is the base damage before any handling.
		Assert.Equal("60", Damage(s).valueText.text);
		Assert.Empty(InfoLines(s));
		Assert.False(Locked(s, 1) || Locked(s, 2));
		// Handling 3 needs 900 rank points and handling 4 needs handling 3, so both start locked.
		Assert.True(Locked(s, 3) && Locked(s, 4));

		Select(s, 2);
		// The cost text changing to 20 marks the menu as switched to handling 2.
		Assert.True(EngineLoop.RunUntil(() => s.buttons.upgrade.costText[0].text == "20", 100));
		Assert.True(s.buttons.upgrade.blueSpites.activeSelf);
		Assert.False(s.buttons.upgrade.greenSprites.activeSelf);
		// 60 + 10% = 66 is the previewed value. The label keeps the base 60 and appends +6.
		Assert.Equal(66f, Damage(s).current, 3);
		Assert.Equal("60 ^C82bc0bFF+6", Damage(s).valueText.text);
		string[] info = InfoLines(s);
		Assert.Equal(2, info.Length);
		// The headshot bonus comes first and the damage percentage second.
		Assert.EndsWith("^C82bc0bFF+25%", info[0]);
		Assert.EndsWith("^C82bc0bFF+10%", info[1]);
		// Selecting only previews the handling: nothing is installed and no request is sent.
		Assert.Equal(0, Weapons.GetActiveWeapon().handling_type);
		Assert.Empty(Requests("buytuning"));
	}

	[Fact]
	public void BuyingAHandlingPaysSendsBuytuningAndShowsItInstalledOnTheServersAnswer()
	{
		ToMenu();
		Handlings();
		MenuWeaponService s = OpenService();
		Select(s, 2);
		WaitShown(s, s.buttons.upgrade);
		Assert.True(EngineLoop.RunUntil(() => s.buttons.upgrade.costText[0].text == "20", 100));
		// The answer is registered before the click, so the server replies with handling 2 of
		// group 1 as soon as buytuning is sent.
		GameServer.Reply("buytuning", "tuningbuyed", Tuning(1, 1, 2));

		s.buttons.upgrade.button.SimulateClick();
		// The 20 crystals are taken on the click, before the answer: 120 − 20 = 100.
		Assert.Equal(100, Money.Cry);
		ISFSObject sent = Assert.Single(Requests("buytuning")).Params;
		// Item type 1 (ORSIS), handling 2, tuning group 1.
		Assert.Equal((1, 2, 1), (sent.GetInt("item_type"), sent.GetInt("tuning_type"), sent.GetInt("tuning_group")));
		// Right after the click the button waits, because the reply has not been processed yet.
		Assert.True(Waiting(s.buttons.upgrade));

		WaitShown(s, s.buttons.installed);
		Weapon weapon = Weapons.GetActiveWeapon();
		// The installed handling gets the 8 battles of handling 2.
		Assert.Equal((2, 8), (weapon.handling_type, weapon.handling_leftuses));
		Assert.True(s.buttons.installed.textRequired.gameObject.activeSelf);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
		// Once installed, the damage label shows 66 without a +6 preview suffix.
		Assert.True(EngineLoop.RunUntil(() => Damage(s).valueText.text == "66", 200));
		Assert.True(Damage(s).headshotText.gameObject.activeSelf);
		Assert.Equal("+25%", Damage(s).headshotText.text);
		// handling 4 needs handling 3 or 2: now open
		Assert.False(Locked(s, 4));
		Assert.True(Locked(s, 3));
	}

	[Fact]
	public void TuningIconShowsTheHandlingIconForTheWeaponAndTheDazzleIconForTheHelmet()
	{
		// No menu is built here: only the icon, its control and a label.
		tk2dSprite icon = Add<tk2dSprite>("TuningBtnIcon");
		MenuTuningIconControl control = icon.gameObject.AddComponent<MenuTuningIconControl>();
		control.label = Child<tk2dTextMesh>(icon.transform, "Label");
		icon.gameObject.SetActive(true);
		EngineLoop.Step();
		// The icon follows SniperArena.currentItem each frame: weapon gives HandlingIcon, helmet
		// and special give DazzleIcon.
		Assert.Equal("HandlingIcon", icon.CurrentSprite.name);

		SniperArena.currentItem = SniperArena.Items.helmet;
		EngineLoop.Step();
		Assert.Equal("DazzleIcon", icon.CurrentSprite.name);
		SniperArena.currentItem = SniperArena.Items.special;
		EngineLoop.Step();
		Assert.Equal("DazzleIcon", icon.CurrentSprite.name);
		SniperArena.currentItem = SniperArena.Items.weapon;
		EngineLoop.Step();
		Assert.Equal("HandlingIcon", icon.CurrentSprite.name);
	}

	[Fact]
	public void LockedHandlingsShowWhatTheyNeedAndARewardOrTheRankOpensThem()
	{
		ToMenu();
		Handlings();
		MenuWeaponService s = OpenService();
		WaitShown(s, s.buttons.upgrade);
		Select(s, 3);
		WaitShown(s, s.buttons.required);
		// The required button shows the rank icon for the 900 points needed.
		Assert.Equal("trainee", s.buttons.required.iconRequired.CurrentSprite.name);
		Assert.True(s.buttons.required.iconRequired.gameObject.activeSelf);
		Select(s, 4);
		WaitShown(s, s.buttons.requiredTuning);
		// The required-tuning button shows the icon of a handling that opens handling 4.
		Assert.Equal("handle02", s.buttons.requiredTuning.iconRequired.CurrentSprite.name);
		// Clicking either required button buys nothing.
		s.buttons.required.button.SimulateClick();
		s.buttons.requiredTuning.button.SimulateClick();
		Assert.Empty(Requests("buytuning"));

		// reopened with the rank reached for 3 and a reward for 4
		s.gameObject.SetActive(false);
		Rankpoints.Value = 900;
		// A one-entry reward array. After reopening, the test expects handling 4 unlocked and
		// free.
		ServerData.tuningRewards = SFSObject.NewFromJsonData("{\"r\":[{\"tuning_group\":2,\"tuning_type\":5,\"amount\":3}]}").GetSFSArray("r");
		s.gameObject.SetActive(true);
		Assert.False(Locked(s, 3) || Locked(s, 4));
		Select(s, 3);
		WaitShown(s, s.buttons.upgrade);
		Select(s, 4);
		// The reward price reads 0 and the upgrade button is the one shown.
		Assert.True(EngineLoop.RunUntil(() => s.buttons.upgrade.costText[0].text == "0" && Shown(s) == s.buttons.upgrade, 300));
		// the reward costs nothing and gives its 3 battles
		GameServer.Reply("buytuning", "tuningbuyed", Tuning(1, 1, 4));
		s.buttons.upgrade.button.SimulateClick();
		WaitShown(s, s.buttons.installed);
		// Crystals stay at 120: the reward costs nothing.
		Assert.Equal(120, Money.Cry);
		// Handling 4 is installed with the reward's 3 battles, not the 5 its price gives.
		Assert.Equal((4, 3), (Weapons.GetActiveWeapon().handling_type, Weapons.GetActiveWeapon().handling_leftuses));
	}

	[Fact]
	public void WithoutEnoughMoneyNothingIsPaidOrSentAndTheShopOpensOnCash()
	{
		ToMenu();
		// A navigator with the shop page is needed so the failed purchase has a shop to open.
		MenuNavigator nav = Navigator(out MenuShopBase shop);
		// One dollar short of the 1 500 that handling 1 costs.
		Money.Dollars = 1499;
		MenuWeaponService s = OpenService();
		WaitShown(s, s.buttons.upgrade);

		s.buttons.upgrade.button.SimulateClick();
		Assert.Equal(1499, Money.Dollars);
		Assert.Empty(Requests("buytuning"));
		// No charge, no request and no spinner. The menu goes straight to the shop.
		Assert.False(Waiting(s.buttons.upgrade));
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu", 500));
		// The shop opens on its first section, with the second hidden.
		Assert.True(shop.sections[0].obj.activeSelf);
		Assert.False(shop.sections[1].obj.activeSelf);
		Assert.Equal(0, Weapons.GetActiveWeapon().handling_type);
	}

	[Fact]
	public void ReplacingAHandlingWithBattlesLeftAsksFirst()
	{
		ToMenu();
		Handlings();
		Weapon weapon = Weapons.GetActiveWeapon();
		weapon.handling_type = 1;
		weapon.handling_leftuses = 3;
		// Recalculates the weapon's attributes after installing handling 1 by hand, with 3 battles
		// left.
		Weapons.RecaculateAttributes(weapon);
		MenuWeaponService s = OpenService();
		// the scroll stops on the installed one
		WaitShown(s, s.buttons.installed);
		Assert.Equal(1, s.GetCurrentHandle().tuningType);
		Select(s, 2);
		WaitShown(s, s.buttons.upgrade);

		// Handling 1 still has battles, so the click opens a yes/no dialog instead of buying.
		s.buttons.upgrade.button.SimulateClick();
		YesNoDialog ask = DialogCamera.Instance.dialogs.Single().GetComponent<YesNoDialog>();
		// Twenty frames let the dialog appear before its buttons are clicked.
		EngineLoop.Run(20);
		ask.cancelbutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => DialogCamera.Instance.dialogs.Count == 0, 50));
		Assert.Empty(Requests("buytuning"));
		// Cancel leaves the crystals at 120 and sends nothing.
		Assert.Equal(120, Money.Cry);

		s.buttons.upgrade.button.SimulateClick();
		ask = DialogCamera.Instance.dialogs.Single().GetComponent<YesNoDialog>();
		EngineLoop.Run(20);
		ask.okbutton.SimulateClick();
		Assert.Equal(2, Assert.Single(Requests("buytuning")).Params.GetInt("tuning_type"));
		// OK pays 20 crystals (120 → 100) and sends the purchase of handling 2.
		Assert.Equal(100, Money.Cry);
		Assert.True(Waiting(s.buttons.upgrade));
	}

	[Fact]
	public void APurchaseWaitsThroughAnswersForOtherTunings()
	{
		ToMenu();
		Handlings();
		MenuWeaponService s = OpenService();
		WaitShown(s, s.buttons.upgrade);
		s.buttons.upgrade.button.SimulateClick();
		// Handling 1 costs 1 500 dollars: 15 000 − 1 500 = 13 500, taken at the click.
		Assert.Equal(13500, Money.Dollars);

		// no answer yet, then a camo and another handling bought
		EngineLoop.Run(20);
		// The first Tuning argument is the tuning group: group 0 is not a handling, and handling 2
		// is not the one bought, so neither answer ends the wait.
		GameServer.Push("tuningbuyed", Tuning(0, 1, 1));
		GameServer.Push("tuningbuyed", Tuning(1, 1, 2));
		EngineLoop.Run(20);
		Assert.True(Waiting(s.buttons.upgrade));
		Assert.Equal(s.buttons.upgrade, Shown(s));
		// The answers for other tunings installed nothing on the weapon.
		Assert.Equal(0, Weapons.GetActiveWeapon().handling_type);

		// Only the answer for group 1, handling 1 completes the purchase, with that handling's 5
		// battles.
		GameServer.Push("tuningbuyed", Tuning(1, 1, 1));
		WaitShown(s, s.buttons.installed);
		Assert.Equal((1, 5), (Weapons.GetActiveWeapon().handling_type, Weapons.GetActiveWeapon().handling_leftuses));
	}
}
