using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

// The menu's top bar: money, crystals, level, rank points and energy, with the dialogs they open.
public class MenuTopBarTests
{
	public MenuTopBarTests()
	{
		Scene.Reset();
		// the engine reset ends objects without OnDestroy: drop the money displays of earlier tests
		Money.OnDollarsChange = null;
		Money.OnCryChange = null;
	}

	// Logs in, reaches the Menu level and builds the Menu scene's dialog layer and money listener.
	static void ToMenu()
	{
		Program.Prepare("http://localhost:5080", new Uri(Path.Combine(AppContext.BaseDirectory, "fileserver")).AbsoluteUri, "localhost");
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu", 5000));
		SceneNameControl sceneName = Scene.Add<SceneNameControl>("SceneNameControl");
		sceneName.sceneName = SniperArena.SceneNames.Menu;
		DialogCamera dialogCamera = Scene.Add<DialogCamera>("DialogCamera");
		dialogCamera.tag = "DialogCamera";
		dialogCamera.centerPosition = Node(dialogCamera.transform, "CenterPosition").transform;
		foreach (Component c in new Component[] { sceneName, dialogCamera, Scene.Add<MenuMoney>("MenuMoney"), Scene.Add<tk2dUIManager>("tk2dUIManager"), Scene.Add<tk2dCamera>("GUICamera") })
			c.gameObject.SetActive(true);
	}

	static GameObject Node(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	static List<GameObject> Dialogs()
	{
		return DialogCamera.Instance.dialogs;
	}

	static int Sent(string cmd)
	{
		return GameServer.Requests.Count(r => r.Cmd == cmd);
	}

	static int Now()
	{
		return Util.GetUTCUnixTimeSecsLikeInt();
	}

	static ISFSObject Obj(params (string key, object value)[] fields)
	{
		ISFSObject o = new SFSObject();
		foreach (var f in fields)
		{
			if (f.value is float v)
				o.PutDouble(f.key, v);
			else
				o.PutInt(f.key, (int)f.value);
		}
		return o;
	}

	// MenuDollars / MenuCry: a text mesh beside the display, the particle and the icon it flies from.
	static tk2dTextMesh MoneyText<T>(string name) where T : MonoBehaviour
	{
		T display = Scene.Add<T>(name);
		Scene.Set(display, "particle", Child<ParticleSystem>(display.transform, "Particle"));
		Scene.Set(display, "icon", Node(display.transform, "Icon").transform);
		tk2dTextMesh text = display.gameObject.AddComponent<tk2dTextMesh>();
		display.gameObject.SetActive(true);
		return text;
	}

	static GameObject EnergyDialogPrefab()
	{
		EnergyDialog d = Scene.Add<EnergyDialog>("EnergyDialog");
		d.dialog = Node(d.transform, "Dialog");
		d.waitBtn = Child<tk2dUIItem>(d.dialog.transform, "WaitBtn");
		d.closeBtn = Child<tk2dUIItem>(d.dialog.transform, "CloseBtn");
		d.donateBtn = Child<tk2dUIItem>(d.dialog.transform, "DonateBtn");
		d.facebookBtn = Child<tk2dUIItem>(d.dialog.transform, "FacebookBtn");
		d.donateValueText = Child<tk2dTextMesh>(d.donateBtn.transform, "Value");
		return d.gameObject;
	}

	// The reward dialog: its buttons sit under the dialog's frame (the click handlers read parent.parent).
	static GameObject BonusDialogPrefab()
	{
		BonusDialog d = Scene.Add<BonusDialog>("BonusDialog");
		Transform frame = (d.dialog = Node(d.transform, "Dialog")).transform;
		d.dollars = Node(frame, "Dollars");
		d.dollarsValue = Child<tk2dTextMesh>(d.dollars.transform, "Value");
		d.crystals = Node(frame, "Crystals");
		d.crystalsValue = Child<tk2dTextMesh>(d.crystals.transform, "Value");
		d.experience = Node(frame, "Experience");
		d.experienceValue = Child<tk2dTextMesh>(d.experience.transform, "Value");
		d.Boosters = Node(frame, "Boosters");
		d.header = Child<tk2dTextMesh>(frame, "Header");
		d.subheader = Child<tk2dTextMesh>(frame, "SubHeader");
		d.getButton = Child<tk2dUIItem>(frame, "GetButton");
		d.getButtonLabel = Child<tk2dTextMesh>(d.getButton.transform, "Label");
		d.facebookButton = Child<tk2dUIItem>(frame, "FacebookButton");
		d.facebookButtonLabel = Child<tk2dTextMesh>(d.facebookButton.transform, "Label");
		return d.gameObject;
	}

	// The energy button with its ten-cell bar and the "+" icon.
	static MenuStamina TopStamina()
	{
		MenuStamina stamina = Scene.Add<MenuStamina>("MenuStamina");
		stamina.staminaBar = Child<StaminaBar>(stamina.transform, "StaminaBar");
		for (int i = 0; i < 10; i++)
		{
			stamina.staminaBar.fillBars[i] = Node(stamina.staminaBar.transform, "Fill" + i).transform;
			stamina.staminaBar.fillBars[i].gameObject.AddComponent<MeshRenderer>();
		}
		stamina.staminaBtn = Child<tk2dUIItem>(stamina.transform, "StaminaBtn");
		stamina.staminaPlusIcon = Node(stamina.staminaBtn.transform, "Plus");
		stamina.energydialogPrefab = EnergyDialogPrefab();
		stamina.gameObject.SetActive(true);
		return stamina;
	}

	// The level number and its progress bar (100 wide when full).
	static MenuLevel TopLevel(MenuStamina stamina)
	{
		MenuLevel level = Scene.Add<MenuLevel>("MenuLevel");
		level.levelMesh = Child<tk2dTextMesh>(level.transform, "Level");
		level.levelBar = Child<tk2dUIProgressBar>(level.transform, "Bar");
		level.levelBar.slicedSpriteBar = Child<tk2dSlicedSprite>(level.levelBar.transform, "Fill");
		level.levelBar.slicedSpriteBar.dimensions = new Vector2(100, 10);
		level.bonusDialogPrefab = BonusDialogPrefab();
		level.menuStamina = stamina;
		level.gameObject.SetActive(true);
		return level;
	}

	static int BarsShown(MenuStamina stamina)
	{
		return stamina.staminaBar.fillBars.Count(t => t.renderer.enabled);
	}

	static MenuElements MenuPage(string name, params GameObject[] elements)
	{
		MenuElements menu = Scene.Add<MenuElements>(name);
		menu.background = Node(menu.transform, "Background").transform;
		menu.elements = elements.Select(e => e.transform).ToArray();
		menu.gameObject.SetActive(true);
		return menu;
	}

	// The navigator with the main menu and the shop (its cash and crystals tabs); inShop: the shop is already open.
	static MenuNavigator Navigator(bool inShop, out MenuShopBase shop)
	{
		MenuShopBase shopBase = shop = Scene.Add<MenuShopBase>("ShopBaseMenuElements");
		shop.tabs = Child<MenuTabsControl>(shop.transform, "Tabs");
		foreach (string part in new[] { "Separator", "Border", "Selector" })
			Scene.Set(shop.tabs, part.ToLower(), Child<tk2dSlicedSprite>(shop.tabs.transform, part));
		shop.tabs.mask = Child<tk2dUIMask>(shop.tabs.transform, "Mask");
		shop.tabs.buttons = new[] { "CashTab", "CrystalsTab" }.Select(n =>
		{
			tk2dUIItem b = Child<tk2dUIItem>(shopBase.tabs.transform, n);
			b.gameObject.AddComponent<BoxCollider>();
			Child<tk2dSlicedSprite>(b.transform, "Back");
			Child<tk2dTextMesh>(b.transform, "Label");
			return b;
		}).ToArray();
		shop.sections = new[]
		{
			new MenuShopBase.Section { type = MenuShopBase.Sections.cash, obj = Node(shop.transform, "Cash") },
			new MenuShopBase.Section { type = MenuShopBase.Sections.diamons, obj = Node(shop.transform, "Crystals") },
		};
		GameObject mainPanel = Node(null, "MainPanel");
		mainPanel.SetActive(!inShop);
		MenuElements main = MenuPage("MainMenu", mainPanel);
		MenuElements shopMenu = MenuPage("ShopBaseMenu", shop.gameObject);
		shop.gameObject.SetActive(inShop);

		MenuNavigator nav = Scene.Add<MenuNavigator>("MenuNavigator");
		nav.history = inShop ? new List<MenuElements> { main, shopMenu } : new List<MenuElements> { main };
		nav.pose = nav.history.Count - 1;
		nav.speed = 10;
		nav.topMenu = Node(nav.transform, "TopMenu").transform;
		nav.backBtn = Child<tk2dUIItem>(nav.transform, "BackBtn");
		nav.backgroundClassic = Node(nav.transform, "Background").transform;
		nav.mask = Child<tk2dUIMask>(nav.transform, "Mask");
		nav.mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.gameObject.SetActive(true);
		return nav;
	}

	[Fact]
	public void DollarsAndCrystalsShowTheMoneyAndCountToThePushedValues()
	{
		ToMenu();
		tk2dTextMesh dollars = MoneyText<MenuDollars>("MenuDollars");
		tk2dTextMesh crystals = MoneyText<MenuCry>("MenuCry");
		EngineLoop.Step();
		Assert.Equal("15 000", dollars.text);
		Assert.Equal("120", crystals.text);

		GameServer.Push("dollarsupdate", Obj(("dollars", 2500)));
		GameServer.Push("crystalsupdate", Obj(("crystals", 7)));
		EngineLoop.Run(10);
		Assert.NotEqual("15 000", dollars.text);
		Assert.NotEqual("2 500", dollars.text);
		Assert.True(EngineLoop.RunUntil(() => dollars.text == "2 500" && crystals.text == "7", 100));
	}

	[Fact]
	public void LevelShowsTheLevelAndLevelUpOpensTheRewardWhoseButtonChecksMoney()
	{
		ToMenu();
		Navigator(false, out _);
		Stamina.Value = 2;
		Stamina.lastusingtime = Now();
		MenuStamina stamina = TopStamina();
		MenuLevel level = TopLevel(stamina);
		EngineLoop.Run(2);
		// login: 420 experience, levels start at 0/100/300/600/1000
		Assert.Equal("3", level.levelMesh.text);
		Assert.Equal(40f, level.levelBar.slicedSpriteBar.dimensions.x, 2);
		Experience.Value = 650;
		EngineLoop.Step();
		Assert.Equal("4", level.levelMesh.text);
		Assert.Equal(12.5f, level.levelBar.slicedSpriteBar.dimensions.x, 2);

		GameServer.Push("leveluped", Obj(("moneytype", (int)Money.MoneyTypes.Dollars), ("value", 500)));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 1, 20));
		BonusDialog dialog = Dialogs()[0].GetComponent<BonusDialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.True(dialog.dollars.activeSelf);
		Assert.False(dialog.crystals.activeSelf);
		Assert.Equal("500", dialog.dollarsValue.text);

		EngineLoop.Run(20);
		dialog.getButton.SimulateClick();
		Assert.Equal(1, Sent("checkmoney"));
		Assert.Equal(10, BarsShown(stamina));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
	}

	[Fact]
	public void LevelBarIsEmptyAtTheFirstLevelAndFullPastTheLast()
	{
		ToMenu();
		Experience.Value = 0;
		MenuLevel level = TopLevel(TopStamina());
		EngineLoop.Run(2);
		Assert.Equal("1", level.levelMesh.text);
		Assert.Equal(0f, level.levelBar.slicedSpriteBar.dimensions.x, 2);

		Experience.Value = 1500;
		EngineLoop.Step();
		Assert.Equal("5", level.levelMesh.text);
		Assert.Equal(100f, level.levelBar.slicedSpriteBar.dimensions.x, 2);
	}

	[Fact]
	public void RankpointsShowTheRankAndRankUpOpensTheRewardWhoseButtonChecksMoney()
	{
		ToMenu();
		Navigator(false, out _);
		MenuRankpoints rank = Scene.Add<MenuRankpoints>("MenuRankpoints");
		rank.numbersMesh = Child<tk2dTextMesh>(rank.transform, "Numbers");
		rank.titleMesh = Child<tk2dTextMesh>(rank.transform, "Title");
		rank.badje = Child<tk2dSprite>(rank.transform, "Badge");
		rank.bonusDialogPrefab = BonusDialogPrefab();
		rank.gameObject.SetActive(true);
		EngineLoop.Run(2);
		// login: 350 rank points; the server's titles start at 0/200/500/900
		Assert.Equal("350", rank.numbersMesh.text);
		Assert.Equal("apprentice", rank.badje.CurrentSprite.name);
		Rankpoints.Value = 1600;
		EngineLoop.Step();
		Assert.Equal("1 600", rank.numbersMesh.text);
		Assert.Equal("trainee", rank.badje.CurrentSprite.name);

		GameServer.Push("rankpointsuped", Obj(("moneytype", (int)Money.MoneyTypes.Crystals), ("value", 5)));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 1, 20));
		BonusDialog dialog = Dialogs()[0].GetComponent<BonusDialog>();
		Assert.True(dialog.crystals.activeSelf);
		Assert.False(dialog.dollars.activeSelf);
		Assert.Equal("5", dialog.crystalsValue.text);

		EngineLoop.Run(20);
		dialog.getButton.SimulateClick();
		Assert.Equal(1, Sent("checkmoney"));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
	}

	[Fact]
	public void StaminaShowsTheServersEnergyAndRefuelsOverTime()
	{
		ToMenu();
		int refuel = ServerData.ENERGY_REFUEL_TIME;
		GameServer.Reply("checkstamina", "stamina", Obj(("value", 2f), ("lastusingtime", Now() - 2 * refuel - 5), ("facebooktime", 0)));
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(5);
		Assert.Equal(1, Sent("checkstamina"));
		Assert.Equal(2, BarsShown(stamina));
		Assert.True(stamina.staminaPlusIcon.activeSelf);

		EngineLoop.Run(60);
		Assert.Equal(4, BarsShown(stamina));
		Assert.False(stamina.staminaPlusIcon.activeSelf);
	}

	[Fact]
	public void EnergyDialogDonateSpendsCrystalsAndSendsStaminaDonate()
	{
		ToMenu();
		Stamina.Value = 1;
		Stamina.lastusingtime = Now();
		GameServer.Reply("staminadonate", "stamina", Obj(("value", 10f), ("lastusingtime", Now()), ("facebooktime", 0)));
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(2);
		Assert.Equal(1, BarsShown(stamina));

		stamina.staminaBtn.SimulateClick();
		EnergyDialog dialog = Assert.Single(Dialogs()).GetComponent<EnergyDialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.Equal(ServerData.STAMINA_RESTORE_COST.ToString(), dialog.donateValueText.text);
		Assert.True(dialog.facebookBtn.gameObject.activeSelf);
		EngineLoop.Run(20);

		dialog.donateBtn.SimulateClick();
		Assert.Equal(120 - ServerData.STAMINA_RESTORE_COST, Money.Cry);
		Assert.Equal(1, Sent("staminadonate"));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
		Assert.Equal(10, BarsShown(stamina));
		Assert.False(stamina.staminaPlusIcon.activeSelf);
	}

	[Fact]
	public void EnergyDialogFacebookButtonRefuelsOnlyAfterThePostAndSendsFacebookStamina()
	{
		ToMenu();
		Stamina.Value = 1;
		Stamina.lastusingtime = Now();
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(2);
		stamina.staminaBtn.SimulateClick();
		EnergyDialog dialog = Dialogs()[0].GetComponent<EnergyDialog>();
		EngineLoop.Run(20);

		// the Facebook stand-in never posts: nothing is restored
		dialog.facebookBtn.SimulateClick();
		EngineLoop.Run(20);
		Assert.Equal(0, Sent("facebookstamina"));
		Assert.Single(Dialogs());
		Assert.Equal(1, BarsShown(stamina));

		// the post goes through (the SDK's answer to the subscribed handler)
		SAFacebook.Instance.OnPostEvent();
		Assert.Equal(1, Sent("facebookstamina"));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
		Assert.Equal(10, BarsShown(stamina));
	}

	[Fact]
	public void EnergyDialogWaitAndCloseRestoreNothingAndFacebookIsHiddenDuringItsCooldown()
	{
		ToMenu();
		Stamina.Value = 1;
		Stamina.lastusingtime = Now();
		Stamina.facebooktime = Now();
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(2);
		foreach (Func<EnergyDialog, tk2dUIItem> button in new Func<EnergyDialog, tk2dUIItem>[] { d => d.waitBtn, d => d.closeBtn })
		{
			stamina.staminaBtn.SimulateClick();
			EnergyDialog dialog = Assert.Single(Dialogs()).GetComponent<EnergyDialog>();
			Assert.False(dialog.facebookBtn.gameObject.activeSelf);
			EngineLoop.Run(20);
			button(dialog).SimulateClick();
			Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
		}
		Assert.Equal(0, Sent("staminadonate") + Sent("facebookstamina"));
		Assert.Equal(120, Money.Cry);
		Assert.Equal(1, BarsShown(stamina));
	}

	[Fact]
	public void DonateWithoutEnoughCrystalsSendsThePlayerToTheShopsCrystalsTab()
	{
		ToMenu();
		MenuNavigator nav = Navigator(false, out MenuShopBase shop);
		Stamina.Value = 1;
		Stamina.lastusingtime = Now();
		MenuStamina stamina = TopStamina();
		Money.Cry = ServerData.STAMINA_RESTORE_COST - 1;
		EngineLoop.Run(2);
		stamina.staminaBtn.SimulateClick();
		EnergyDialog dialog = Dialogs()[0].GetComponent<EnergyDialog>();
		EngineLoop.Run(20);

		dialog.donateBtn.SimulateClick();
		Assert.Equal(ServerData.STAMINA_RESTORE_COST - 1, Money.Cry);
		Assert.Equal(0, Sent("staminadonate"));
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu" && Dialogs().Count == 0, 500));
		Assert.True(shop.gameObject.activeSelf);
		Assert.Null(GameObject.Find("MainPanel"));
		Assert.True(shop.sections[1].obj.activeSelf);
		Assert.False(shop.sections[0].obj.activeSelf);
		Assert.Equal(1, BarsShown(stamina));
	}

	[Fact]
	public void NotEnoughDollarsInTheOpenShopSwitchesToTheCashTabWithoutNavigating()
	{
		ToMenu();
		ShopTab.tabWhenShopOpen = MenuShopBase.Sections.diamons;
		MenuNavigator nav = Navigator(true, out MenuShopBase shop);
		EngineLoop.Run(2);
		Assert.True(shop.sections[1].obj.activeSelf);

		MenuNotEnoughMoney.Instance.NotEnoughDollars();
		EngineLoop.Run(5);
		Assert.True(shop.sections[0].obj.activeSelf);
		Assert.False(shop.sections[1].obj.activeSelf);
		Assert.Equal(2, nav.history.Count);
		Assert.Equal(MenuNavigator.States.Idle, nav.state);
	}
}
