/*
 * Drives the weapon and helmet upgrade menu through whole purchases and checks what the player
 * sees and what reaches the server. Each test logs in, registers the answers the server gives to
 * the buy, check, speed-up and install requests, and builds the menu's object tree with the
 * helpers. It then clicks the menu's buttons and asserts money, requests sent, the stage's
 * purchase flags, button texts, stat bars and the parts bar's lock. UpgradeMenu fills every
 * reference the menu reads before activating it. Shows then runs frames until the expected button
 * alone is visible and has slid into place.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Upgrading a part of the weapon or the helmet: the upgrade menu's parts bar, its stages, the stats preview and the
// buttons that buy, speed up, check and install a stage as the server answers.
public class ArmoryUpgradeTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts from a reset scene with the
	/// weapon as the current item.
	/// </summary>
	public ArmoryUpgradeTests()
	{
		Scene.Reset(true);
		SniperArena.currentItem = SniperArena.Items.weapon;
	}

	// Logs in, reaches the Menu level and builds the Menu scene's dialog layer, UI manager and GUI camera.
	static void ToMenu()
	{
		// Logging in first gives the player the money the tests count from (15000 dollars and 120
		// crystals, per their asserts) and the active weapon. The dialog layer holds a
		// MessageGirl02Dialog prefab, which is the kind the stats help opens.
		LogIn();
		Activate(MenuName(), DialogLayer(MessagePrefab<MessageGirl02Dialog>().gameObject), Add<tk2dUIManager>("tk2dUIManager"), Add<tk2dCamera>("GUICamera"));
	}

	// The server's answer about a weapon's (or helmet's) part stage.
	static ISFSObject PartAnswer(string item, int type, int part, int stage)
	{
		// Each key is prefixed with the item's name, so PartAnswer("weapon", 1, silencer, 1) holds
		// weapontype, weaponparttype and weaponpartstage. The requests the menu sends use
		// unprefixed parttype and partstage instead, as the asserts on sent parameters show.
		return Obj((item + "type", type), (item + "parttype", part), (item + "partstage", stage));
	}

	// The current language's translation of a word, as the file server's localizations hold it.
	static string Word(string key)
	{
		// The NotEmpty check makes sure the key really translates, so a later equality with an
		// on-screen text cannot pass with two empty strings.
		string text = Localization.GetTranslationForWord(Localization.GetWord(key));
		Assert.NotEmpty(text);
		return text;
	}

	// One of the buy / speed up / install / installed buttons: its collider, the price and the time left.
	static MenuUpgradeButton UpgradeButton(MenuUpgradeButtons buttons, MenuUpgradeButton.ButtonType type)
	{
		// The child is named after the enum value ("upgrade", "delivery", "install", "installed").
		// It starts inactive, so only the menu's own logic decides which of the four shows. The
		// collider lets SimulateClick reach the tk2dUIItem.
		MenuUpgradeButton b = Child<MenuUpgradeButton>(buttons.transform, type.ToString("g"));
		b.buttonType = type;
		b.button = b.gameObject.AddComponent<tk2dUIItem>();
		b.gameObject.AddComponent<BoxCollider>();
		b.costText = Child<tk2dTextMesh>(b.transform, "Cost");
		b.timeText = Child<tk2dTextMesh>(b.transform, "Time");
		b.gameObject.SetActive(false);
		return b;
	}

	/// <summary>
	/// The fill is 100 wide, so the widths the tests assert read like stat values. In the first
	/// test, speed 50 gives a 50-wide bar.
	/// </summary>
	static tk2dUIProgressBar Bar(Transform parent, string name)
	{
		tk2dUIProgressBar bar = Child<tk2dUIProgressBar>(parent, name);
		bar.slicedSpriteBar = Child<tk2dSlicedSprite>(bar.transform, "Fill");
		bar.slicedSpriteBar.dimensions = new Vector2(100, 10);
		return bar;
	}

	/// <summary>
	/// Each stat has three bars: the current value, the value with the previewed stage added, and a
	/// max bar.
	/// </summary>
	static GameObject Stat(Transform parent, string name)
	{
		MenuUpgradeStat stat = Child<MenuUpgradeStat>(parent, name);
		stat.bar = Bar(stat.transform, "Bar");
		stat.changeBar = Bar(stat.transform, "ChangeBar");
		stat.maxBar = Bar(stat.transform, "MaxBar");
		stat.valueText = Child<tk2dTextMesh>(stat.transform, "Value");
		stat.headshotText = Child<tk2dTextMesh>(stat.transform, "Headshot");
		return stat.gameObject;
	}

	// The parts bar: a button a part (tagged BottomBtn, each with its delivery label), padded with empty buttons to
	// the five the selector needs; the separator, the border and the selector with its animator.
	static BottomScroll PartsBar(Transform parent, SniperArena.Items item)
	{
		// The selector is what the tests read to see whether the bar can be switched; its
		// tk2dUIItem is disabled while a purchase waits for its answer.
		BottomScroll bar = Child<BottomScroll>(parent, "PartsBar");
		bar.useSelector = true;
		bar.switchSpeed = 5;
		bar.separator = Node(bar.transform, "Separator");
		bar.border = Child<tk2dSlicedSprite>(bar.transform, "Border");
		bar.selector = Node(bar.transform, "Selector");
		bar.selector.AddComponent<Animator>();
		bar.selector.AddComponent<tk2dUIItem>();
		bar.selector.AddComponent<BoxCollider>();
		// The enum's member names become the button names, so PartButton(menu, "sight") finds a
		// button and Enum.Parse maps the name back to the part type.
		string[] parts = item == SniperArena.Items.weapon ? Enum.GetNames(typeof(WeaponPart.WeaponPartType)) : Enum.GetNames(typeof(HelmetPart.HelmetPartType));
		// The padding brings the count up to five. The helmet's four parts get one EmptyBtn.
		// Math.Max stops the count going negative when there are five or more parts, in which case
		// nothing is added.
		foreach (string part in parts.Concat(Enumerable.Repeat("EmptyBtn", Math.Max(0, 5 - parts.Length))))
		{
			GameObject btn = Node(bar.transform, part);
			btn.tag = "BottomBtn";
			btn.AddComponent<BoxCollider>();
			// Empty buttons get the tag and the collider but no part component and no delivery
			// label.
			if (part == "EmptyBtn")
				continue;
			if (item == SniperArena.Items.weapon)
				btn.AddComponent<MenuUpdWeaponButton>().weaponPart = (WeaponPart.WeaponPartType)Enum.Parse(typeof(WeaponPart.WeaponPartType), part);
			else
				btn.AddComponent<MenuUpdHelmetButton>().helmetPart = (HelmetPart.HelmetPartType)Enum.Parse(typeof(HelmetPart.HelmetPartType), part);
			DeliveryInUpgradesLabel label = Child<DeliveryInUpgradesLabel>(btn.transform, "DeliveryLabel");
			// This sprite's alpha is what the tests read on the delivery label: 1 while a
			// delivered stage waits to be installed, 0 otherwise.
			Set(label, "m_Sprite", label.gameObject.AddComponent<tk2dSprite>());
		}
		return bar;
	}

	// The upgrade menu of the weapon or the helmet as the Menu scene holds it, opened (activated).
	static MenuUpgrade UpgradeMenu(SniperArena.Items item)
	{
		// The object name depends on the item, and menu.item tells the menu whether to use weapon
		// or helmet parts and requests.
		MenuUpgrade menu = Add<MenuUpgrade>(item == SniperArena.Items.weapon ? "UpgradeWeapon" : "UpgradeHelmet");
		menu.item = item;
		Transform t = menu.transform;

		menu.buttons = Child<MenuUpgradeButtons>(t, "Buttons");
		// The buttons show this dialog prefab for messages such as the one about another delivery
		// already on its way.
		menu.buttons.messagedialogprefab = MessagePrefab<MessageGirl01Dialog>().gameObject;
		menu.buttons.upgrade = UpgradeButton(menu.buttons, MenuUpgradeButton.ButtonType.upgrade);
		menu.buttons.delivery = UpgradeButton(menu.buttons, MenuUpgradeButton.ButtonType.delivery);
		menu.buttons.install = UpgradeButton(menu.buttons, MenuUpgradeButton.ButtonType.install);
		menu.buttons.installed = UpgradeButton(menu.buttons, MenuUpgradeButton.ButtonType.installed);

		menu.stages = Child<MenuUpgradeStages>(t, "Stages");
		menu.stages.valueText = Child<tk2dTextMesh>(menu.stages.transform, "Value");
		menu.stages.leftBtn = Child<tk2dUIItem>(menu.stages.transform, "Left");
		menu.stages.rightBtn = Child<tk2dUIItem>(menu.stages.transform, "Right");

		Transform stats = Node(t, "Stats").transform;
		// The helmet menu reuses the same five slots; its seekpower appears in the speed slot, as
		// the helmet test reads it there.
		menu.stats = new MenuUpgradeStats
		{
			damage = Stat(stats, "Damage"),
			speed = Stat(stats, "Speed"),
			zoom = Stat(stats, "Zoom"),
			stability = Stat(stats, "Stability"),
			amount = Stat(stats, "Amount"),
		};
		MenuUpgradeStatsHelp help = Child<MenuUpgradeStatsHelp>(stats, "Help");
		// These are the keys StatsHelpOpensItsExplanation translates and compares against the
		// dialog's header and message.
		help.setHeaderKey = "UPGRADE_STATS_HELP_HEADER";
		help.setMessageKey = "UPGRADE_STATS_HELP_MESSAGE";

		menu.partNavigator = PartsBar(t, item);
		menu.description = Child<tk2dTextMesh>(t, "Description");
		menu.loader = Node(t, "Loader");
		menu.camoblock = Node(t, "CamoBlock");
		menu.modelblock = Node(t, "ModelBlock");
		menu.loadingbundle = Child<LoadingBundle>(t, "LoadingBundle");
		menu.loadingweaponcamobundle = Child<LoadingBundle>(t, "LoadingCamoBundle");
		menu.lights = Child<MenuWeaponLights>(t, "Lights");
		menu.lights.baseLight = Child<Light>(menu.lights.transform, "Base");
		menu.lights.backLight = Child<Light>(menu.lights.transform, "Back");
		menu.lights.supportLight = Child<Light>(menu.lights.transform, "Support");
		// Empty preset and scale tables mean no per-weapon light presets or size and position
		// corrections apply.
		menu.lights.presets = new MenuWeaponLights.Preset[0];

		// A weapon menu shows a weapon model with its position and size corrections. A helmet menu
		// shows a helmet model driven by a HelmetController. Both share the menu's loader and
		// loading bundle.
		if (item == SniperArena.Items.weapon)
		{
			menu.weaponsLoaded = Child<MenuWeaponLoaded>(menu.modelblock.transform, "Model");
			menu.weaponsLoaded.loadingBundle = menu.loadingbundle;
			menu.weaponsLoaded.loader = menu.loader;
			menu.model = menu.weaponsLoaded.transform;
			MenuArmoryPosCorrection pos = menu.model.gameObject.AddComponent<MenuArmoryPosCorrection>();
			pos.menuWeaponLoaded = menu.weaponsLoaded;
			pos.scaleWeapons = new MenuArmoryPosCorrection.ScaleWeapons[0];
			MenuArmorySizeCorrection size = menu.model.gameObject.AddComponent<MenuArmorySizeCorrection>();
			size.menuWeaponLoaded = menu.weaponsLoaded;
			size.scaleWeapons = new MenuArmorySizeCorrection.ScaleWeapons[0];
		}
		else
		{
			menu.helmetsLoaded = Child<MenuHelmetsLoaded>(menu.modelblock.transform, "HelmetModel");
			menu.helmetsLoaded.loadingBundle = menu.loadingbundle;
			menu.helmetsLoaded.loader = menu.loader;
			menu.helmetsLoaded.helmetcontroller = menu.helmetsLoaded.gameObject.AddComponent<HelmetController>();
			menu.model = menu.helmetsLoaded.transform;
		}
		// Activation comes last, so the menu's own start-up code finds every reference already
		// set.
		menu.gameObject.SetActive(true);
		return menu;
	}

	// Whether that button, of the four, is the one that shows once the frames have run (its slide over).
	static bool Shows(MenuUpgrade menu, MenuUpgradeButton button)
	{
		MenuUpgradeButton[] all = { menu.buttons.upgrade, menu.buttons.delivery, menu.buttons.install, menu.buttons.installed };
		// The condition requires every one of the four buttons to be active exactly when it is the
		// expected one, and the expected one to have reached local x 0, meaning its slide has
		// ended. The check gives up after 200 frames and returns false, which fails the test's
		// Assert.True.
		return EngineLoop.RunUntil(() => all.All(b => b.gameObject.activeSelf == (b == button)) && button.transform.localPosition.x == 0, 200);
	}

	static MenuUpgradeStat StatOf(GameObject stat)
	{
		return stat.GetComponent<MenuUpgradeStat>();
	}

	static Transform PartButton(MenuUpgrade menu, string part)
	{
		return menu.partNavigator.transform.FindChild(part);
	}

	static tk2dSprite Label(Transform partButton)
	{
		return partButton.FindChild("DeliveryLabel").GetComponent<tk2dSprite>();
	}

	static bool Selector(MenuUpgrade menu)
	{
		// The selector's tk2dUIItem is disabled while a purchase waits for the server, so false
		// means the parts bar is locked.
		return menu.partNavigator.selector.GetComponent<tk2dUIItem>().enabled;
	}

	// The player's helmet becomes the RECON (the login's helmet, "none", has no parts).
	static Helmet WearRecon()
	{
		// Exactly the helmet named RECON ends up active, so GetActiveHelmet returns it.
		foreach (Helmet h in Helmets.helmets)
			h.purchasingOptions.active = h.name == "RECON";
		Helmet recon = Helmets.GetActiveHelmet();
		// Ownership and delivery are set before the attributes are recalculated, so the
		// recalculation counts the helmet as worn.
		recon.purchasingOptions.owned = recon.purchasingOptions.delivered = true;
		recon.RecaculateAttributes();
		return recon;
	}

	// A stage bought just now: its delivery runs.
	static WeaponPartStage BoughtNow(WeaponPart.WeaponPartType part, int stage)
	{
		// Stages are numbered from 1 in answers and on screen but indexed from 0 in the list:
		// stage 2 is stages[1].
		WeaponPartStage s = Weapons.GetPart(Weapons.GetActiveWeapon(), part).stages[stage - 1];
		s.purchasingOptions.owned = true;
		// A purchase time of now, without a delivered flag, leaves the delivery still running. The
		// magazine test then sets a 600-second delivery time on it.
		s.purchasingOptions.purchaseTimeUTC = Now();
		return s;
	}

	// The part bar moves to that part's button (as the delivery label moves it).
	static void GoToPart(MenuUpgrade menu, string part)
	{
		// This is the same call the delivery label makes, so the test reaches a part without
		// touching the bar's scrolling.
		PartButton(menu, part).GetComponent<MenuUpgradeBaseButton>().GoToThisButton();
	}

	[Fact]
	public void BuyingAWeaponPartStageChecksItsDeliveryInstallsItAndAppliesTheStats()
	{
		ToMenu();
		Weapon orsis = Weapons.GetActiveWeapon();
		WeaponPartStage stage = Weapons.GetPart(orsis, WeaponPart.WeaponPartType.silencer).stages[0];
		string description = Word("UPGRADE_TRAC300_silencer_1");
		// The three replies let one click chain the whole path: the buy answer triggers the
		// delivery check, and the check's answer leaves the stage waiting to be installed.
		GameServer.Reply("buyweaponpart", "weaponpartbuyed", PartAnswer("weapon", 1, (int)WeaponPart.WeaponPartType.silencer, 1));
		GameServer.Reply("checkweaponpartdelivery", "weaponpartdelivered", PartAnswer("weapon", 1, (int)WeaponPart.WeaponPartType.silencer, 1));
		GameServer.Reply("installweaponpart", "weaponpartinstalled", PartAnswer("weapon", 1, (int)WeaponPart.WeaponPartType.silencer, 1));
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		MenuUpgradeStat speed = StatOf(menu.stats.speed);
		// Three frames let the menu open on its starting part before anything is read.
		EngineLoop.Run(3);

		// the bar opens on its third part, the silencer: its first stage is for sale, the preview adds its speed
		Assert.True(Shows(menu, menu.buttons.upgrade));
		Assert.Equal("400", menu.buttons.upgrade.costText.text);
		Assert.Equal("01", menu.stages.valueText.text);
		Assert.False(menu.stages.leftBtn.gameObject.activeSelf);
		Assert.False(menu.stages.rightBtn.gameObject.activeSelf);
		Assert.Equal(description, menu.description.text);
		// The text is the current speed, 50, then a colour code and the preview of the silencer's
		// first stage, +2. The bars follow: 50 now, 52 with the stage, 56 max.
		Assert.Equal("50 ^C82bc0bFF+2", speed.valueText.text);
		Assert.Equal(50f, speed.bar.slicedSpriteBar.dimensions.x, 2);
		Assert.Equal(52f, speed.changeBar.slicedSpriteBar.dimensions.x, 2);
		Assert.Equal(56f, speed.maxBar.slicedSpriteBar.dimensions.x, 2);

		menu.buttons.upgrade.button.SimulateClick();
		// The 400 are taken at the click, before any answer is handled.
		Assert.Equal(15000 - 400, Money.Dollars);
		ISFSObject sent = GameServer.Requests.Single(r => r.Cmd == "buyweaponpart").Params;
		Assert.Equal((1, (int)WeaponPart.WeaponPartType.silencer, 1), (sent.GetInt("weapontype"), sent.GetInt("parttype"), sent.GetInt("partstage")));
		// The registered answer is handled in later frames, so right after the click the parts bar
		// is still locked.
		Assert.False(Selector(menu));

		// bought: a stage without delivery time is checked at once, the server delivers it and it waits to be installed
		Assert.True(Shows(menu, menu.buttons.install));
		Assert.Equal(1, Sent("checkweaponpartdelivery"));
		// After the server reports delivery, the stage is owned and delivered but not yet active;
		// it becomes active only once installed.
		Assert.True(stage.purchasingOptions.owned && stage.purchasingOptions.delivered && !stage.purchasingOptions.active);
		Assert.True(Selector(menu));

		menu.buttons.install.button.SimulateClick();
		Assert.Equal(1, Sent("installweaponpart"));
		Assert.True(Shows(menu, menu.buttons.installed));
		Assert.True(stage.purchasingOptions.active);
		// 50 plus the silencer's 2 gives 52 on the weapon's attributes; the on-screen value then
		// counts up to it within ten frames.
		Assert.Equal(52, orsis.attributes.speed, 3);
		Assert.True(EngineLoop.RunUntil(() => speed.valueText.text == "52", 10));
		Assert.Equal(52f, speed.bar.slicedSpriteBar.dimensions.x, 2);

		// a second later the next stage is offered
		Assert.True(EngineLoop.RunUntil(() => menu.stages.valueText.text == "02", 100));
		Assert.True(Shows(menu, menu.buttons.upgrade));
		Assert.Equal("800", menu.buttons.upgrade.costText.text);
		// The second stage's preview adds 4 to the installed 52, and its price is 800. Money stays
		// at 14600 because this stage is only offered, not bought.
		Assert.True(EngineLoop.RunUntil(() => speed.valueText.text == "52 ^C82bc0bFF+4", 10));
		Assert.Equal(15000 - 400, Money.Dollars);
	}

	[Fact]
	public void SpeedingUpADeliveryPaysCrystalsAndTheDeliveredPartIsMarkedUntilInstalled()
	{
		ToMenu();
		// stages[1] is the sight's second stage; the first is already installed at login.
		WeaponPartStage stage = Weapons.GetPart(Weapons.GetActiveWeapon(), WeaponPart.WeaponPartType.sight).stages[1];
		int sight = (int)WeaponPart.WeaponPartType.sight;
		GameServer.Reply("buyweaponpart", "weaponpartbuyed", PartAnswer("weapon", 1, sight, 2));
		GameServer.Reply("forceweaponpartdelivery", "weaponpartdelivered", PartAnswer("weapon", 1, sight, 2));
		GameServer.Reply("installweaponpart", "weaponpartinstalled", PartAnswer("weapon", 1, sight, 2));
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		EngineLoop.Run(3);
		tk2dSprite label = Label(PartButton(menu, "sight"));

		// the sight's first stage is installed: the bar's sight shows the second for sale
		GoToPart(menu, "sight");
		Assert.True(EngineLoop.RunUntil(() => menu.stages.valueText.text == "02", 100));
		Assert.True(Shows(menu, menu.buttons.upgrade));
		Assert.Equal("800", menu.buttons.upgrade.costText.text);
		// The zoom of 4.5 shows a +1 preview for the second stage, which brings it to 5.5 once
		// installed.
		Assert.True(EngineLoop.RunUntil(() => StatOf(menu.stats.zoom).valueText.text == "4.5 ^C82bc0bFF+1", 10));

		menu.buttons.upgrade.button.SimulateClick();
		Assert.True(Shows(menu, menu.buttons.delivery));
		Assert.Equal(15000 - 800, Money.Dollars);
		// The speed-up costs 5 crystals. The time text starts with a colour code, then the
		// remaining hour. It may already read 0:59:5x if a second passed since the purchase.
		Assert.Equal("5", menu.buttons.delivery.costText.text);
		Assert.Matches(@"^\^Cffb400FF(1:00:00|0:59:5\d)$", menu.buttons.delivery.timeText.text);
		Assert.Equal(0f, label.color.a);
		// No check is sent while the delivery time is still running.
		Assert.Equal(0, Sent("checkweaponpartdelivery"));

		menu.buttons.delivery.button.SimulateClick();
		// The 5 crystals come off the 120 the login gave at the click.
		Assert.Equal(120 - 5, Money.Cry);
		ISFSObject sent = GameServer.Requests.Single(r => r.Cmd == "forceweaponpartdelivery").Params;
		Assert.Equal((1, sight, 2), (sent.GetInt("weapontype"), sent.GetInt("parttype"), sent.GetInt("partstage")));
		Assert.True(Shows(menu, menu.buttons.install));
		Assert.True(stage.purchasingOptions.delivered);
		// The label shows once the part is delivered and hides again after installation.
		Assert.Equal(1f, label.color.a);

		menu.buttons.install.button.SimulateClick();
		Assert.True(Shows(menu, menu.buttons.installed));
		Assert.Equal(0f, label.color.a);
		Assert.Equal(5.5, Weapons.GetActiveWeapon().attributes.zoom, 3);
		Assert.True(EngineLoop.RunUntil(() => StatOf(menu.stats.zoom).valueText.text == "5.5", 10));
		Assert.False(menu.stages.rightBtn.gameObject.activeSelf);
	}

	[Fact]
	public void BuyingAHelmetPartStageChecksItsDeliveryAndInstallsIt()
	{
		ToMenu();
		Helmet recon = WearRecon();
		int special = (int)HelmetPart.HelmetPartType.special;
		HelmetPartStage stage = Helmets.GetPart(recon, HelmetPart.HelmetPartType.special).stages[0];
		GameServer.Reply("buyhelmetpart", "helmetpartbuyed", PartAnswer("helmet", 1, special, 1));
		GameServer.Reply("checkhelmetpartdelivery", "helmetpartdelivered", PartAnswer("helmet", 1, special, 1));
		GameServer.Reply("installhelmetpart", "helmetpartinstalled", PartAnswer("helmet", 1, special, 1));
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.helmet);
		MenuUpgradeStat seekpower = StatOf(menu.stats.speed);
		EngineLoop.Run(3);

		// the bar (four parts and an empty button) opens on its third part, the special vision
		Assert.True(Shows(menu, menu.buttons.upgrade));
		Assert.Equal("600", menu.buttons.upgrade.costText.text);
		Assert.Equal("01", menu.stages.valueText.text);
		Assert.Equal("5 ^C82bc0bFF+3", seekpower.valueText.text);

		menu.buttons.upgrade.button.SimulateClick();
		Assert.Equal(15000 - 600, Money.Dollars);
		ISFSObject sent = GameServer.Requests.Single(r => r.Cmd == "buyhelmetpart").Params;
		Assert.Equal((1, special, 1), (sent.GetInt("helmettype"), sent.GetInt("parttype"), sent.GetInt("partstage")));
		Assert.True(Shows(menu, menu.buttons.install));
		Assert.Equal(1, Sent("checkhelmetpartdelivery"));
		Assert.True(stage.purchasingOptions.owned && stage.purchasingOptions.delivered);
		tk2dSprite label = Label(PartButton(menu, "special"));
		Assert.Equal(1f, label.color.a);

		// the helmet's first part installed: the delivery label goes
		menu.buttons.install.button.SimulateClick();
		Assert.True(Shows(menu, menu.buttons.installed));
		Assert.True(stage.purchasingOptions.active);
		Assert.Equal(0f, label.color.a);
		Assert.Equal(8, recon.attributes.seekpower, 3);
		Assert.True(EngineLoop.RunUntil(() => seekpower.valueText.text == "8", 10));
	}

	[Fact]
	public void EachPartOpensOnItsWaitingStageAndTheArrowsBrowseUpToTheNextStageToBuy()
	{
		ToMenu();
		WeaponPartStage barrel = Weapons.GetPart(Weapons.GetActiveWeapon(), WeaponPart.WeaponPartType.barrel).stages[0];
		barrel.purchasingOptions.owned = barrel.purchasingOptions.delivered = true;
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		MenuUpgradeStat zoom = StatOf(menu.stats.zoom);
		EngineLoop.Run(3);

		// the sight: stage 2 for sale; back to stage 1, installed: no preview, no way further back
		GoToPart(menu, "sight");
		Assert.True(EngineLoop.RunUntil(() => menu.stages.valueText.text == "02", 100));
		Assert.True(Shows(menu, menu.buttons.upgrade));
		// The stage on sale is the furthest the arrows reach, so the right arrow is hidden there.
		Assert.False(menu.stages.rightBtn.gameObject.activeSelf);
		menu.stages.leftBtn.SimulateClick();
		Assert.Equal("01", menu.stages.valueText.text);
		Assert.True(Shows(menu, menu.buttons.installed));
		Assert.False(menu.stages.leftBtn.gameObject.activeSelf);
		Assert.True(menu.stages.rightBtn.gameObject.activeSelf);
		// On an installed stage the stat shows the plain value, with no preview.
		Assert.Equal("4.5", zoom.valueText.text);
		menu.stages.rightBtn.SimulateClick();
		Assert.True(Shows(menu, menu.buttons.upgrade));
		Assert.Equal("4.5 ^C82bc0bFF+1", zoom.valueText.text);

		// the barrel's delivered first stage waits to be installed; a stage on its way can only be sped up
		GoToPart(menu, "barrel");
		Assert.True(Shows(menu, menu.buttons.install));
		Assert.Equal("01", menu.stages.valueText.text);
		Assert.False(menu.stages.rightBtn.gameObject.activeSelf);
		// The magazine's first stage was bought just now with a 600-second delivery, so only the
		// speed-up button shows.
		BoughtNow(WeaponPart.WeaponPartType.magazine, 1).purchasingOptions.deliveryTime = 600;
		GoToPart(menu, "magazine");
		Assert.True(Shows(menu, menu.buttons.delivery));
		// Browsing parts and stages only reads local state; no request mentioning a part goes out.
		Assert.Equal(0, GameServer.Requests.Count(r => r.Cmd.Contains("part")));
	}

	[Fact]
	public void WithoutEnoughMoneyNothingIsSentAndTheShopOpensOnTheMissingMoney()
	{
		ToMenu();
		MenuNavigator nav = Navigator(out MenuShopBase shop);
		// 399 dollars is one short of the silencer's 400.
		Money.Dollars = 399;
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		EngineLoop.Run(3);
		Assert.True(Shows(menu, menu.buttons.upgrade));

		menu.buttons.upgrade.button.SimulateClick();
		Assert.Equal(399, Money.Dollars);
		// Instead of buying, the click opens the shop menu.
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu", 500));
		// The shop opens on its first section for missing dollars; later it opens on the second
		// for missing crystals.
		Assert.True(EngineLoop.RunUntil(() => shop.sections[0].obj.activeSelf && !shop.sections[1].obj.activeSelf, 100));

		// a bought sight on its way: 5 crystals to speed it up, 4 held
		BoughtNow(WeaponPart.WeaponPartType.sight, 2);
		// 4 crystals are one short of the 5 the speed-up costs.
		Money.Cry = 4;
		GoToPart(menu, "sight");
		Assert.True(Shows(menu, menu.buttons.delivery));
		Assert.Equal("5", menu.buttons.delivery.costText.text);
		menu.buttons.delivery.button.SimulateClick();
		Assert.Equal(4, Money.Cry);
		Assert.True(EngineLoop.RunUntil(() => shop.sections[1].obj.activeSelf && !shop.sections[0].obj.activeSelf, 100));
		Assert.Equal(0, Sent("buyweaponpart") + Sent("forceweaponpartdelivery"));
		// Nothing is charged or sent, and the menu stays on the speed-up button.
		Assert.True(Shows(menu, menu.buttons.delivery));
	}

	[Fact]
	public void APartOnItsWayBlocksBuyingAnotherWithAMessage()
	{
		ToMenu();
		string header = Word("OTHER_DELIVERY_HEADER");
		string message = Word("OTHER_DELIVERY_MESSAGE");
		// A sight stage is already on its way before the menu opens, while the silencer's first
		// stage is still offered.
		BoughtNow(WeaponPart.WeaponPartType.sight, 2);
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		EngineLoop.Run(3);
		Assert.True(Shows(menu, menu.buttons.upgrade));

		menu.buttons.upgrade.button.SimulateClick();
		MessageGirl01Dialog dialog = Assert.Single(Dialogs()).GetComponent<MessageGirl01Dialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.Equal(header, dialog.header.text);
		Assert.Equal(message, dialog.message.text);
		// The blocking message replaces the purchase: no dollars taken and no request sent.
		Assert.Equal(15000, Money.Dollars);
		Assert.Equal(0, Sent("buyweaponpart"));
		Assert.True(Shows(menu, menu.buttons.upgrade));

		EngineLoop.Run(20);
		dialog.okbutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
	}

	[Fact]
	public void AStageIsBoughtOnceAndOnlyTheAnswerForItMovesTheMenuOn()
	{
		ToMenu();
		int silencer = (int)WeaponPart.WeaponPartType.silencer;
		WeaponPartStage stage = Weapons.GetPart(Weapons.GetActiveWeapon(), WeaponPart.WeaponPartType.silencer).stages[0];
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		EngineLoop.Run(3);
		Assert.True(Shows(menu, menu.buttons.upgrade));

		// no answer yet: a second click buys nothing more, the part bar is locked
		menu.buttons.upgrade.button.SimulateClick();
		// The second click comes before any answer, since no reply is registered here, and it
		// neither charges nor sends again.
		menu.buttons.upgrade.button.SimulateClick();
		Assert.Equal(1, Sent("buyweaponpart"));
		Assert.Equal(15000 - 400, Money.Dollars);
		Assert.False(Selector(menu));

		// answers about another weapon or another stage leave the stage for sale
		GameServer.Push("weaponpartbuyed", PartAnswer("weapon", 2, silencer, 1));
		GameServer.Push("weaponpartbuyed", PartAnswer("weapon", 1, silencer, 2));
		EngineLoop.Run(5);
		Assert.False(stage.purchasingOptions.owned);
		Assert.True(Shows(menu, menu.buttons.upgrade));

		GameServer.Push("weaponpartbuyed", PartAnswer("weapon", 1, silencer, 1));
		// The matching answer moves the stage to owned and sends the delivery check. With no
		// answer to that check, the menu waits on the speed-up button.
		Assert.True(Shows(menu, menu.buttons.delivery));
		Assert.True(stage.purchasingOptions.owned);
		Assert.Equal(1, Sent("checkweaponpartdelivery"));
	}

	[Fact]
	public void StatsHelpOpensItsExplanation()
	{
		ToMenu();
		string header = Word("UPGRADE_STATS_HELP_HEADER");
		string message = Word("UPGRADE_STATS_HELP_MESSAGE");
		MenuUpgrade menu = UpgradeMenu(SniperArena.Items.weapon);
		EngineLoop.Run(3);

		menu.transform.FindChild("Stats").FindChild("Help").GetComponent<tk2dUIItem>().SimulateClick();
		MessageGirl02Dialog dialog = Assert.Single(Dialogs()).GetComponent<MessageGirl02Dialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.Equal(header, dialog.header.text);
		Assert.Equal(message, dialog.message.text);
		EngineLoop.Run(20);
		dialog.okbutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
	}
}
