/*
 * Drives the menu's top-bar components through a simulated engine loop and game server, and checks
 * what they display and send. Each test resets the shared scene, logs in, and builds the Menu
 * scene. It then puts together the top-bar objects it needs by hand, linking their fields first
 * and activating them last. Server pushes and queued replies feed data in. EngineLoop.Step, Run
 * and RunUntil advance frames, and Sent counts outgoing commands. Dialogs opened by buttons are
 * found through Dialogs() and clicked with SimulateClick once some frames have passed. The login
 * data the assertions rely on gives 15 000 dollars, 120 crystals, 420 experience and 350 rank
 * points.
 */
using System;
using System.Linq;
using Sfs2X;
using UnityEngine;
using Xunit;
using static Scene;

// The menu's top bar: money, crystals, level, rank points and energy, with the dialogs they open.
public class MenuTopBarTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one. Each test
	/// therefore starts from a freshly reset scene instead of inheriting money, stamina or dialogs
	/// from the one before.
	/// </summary>
	public MenuTopBarTests()
	{
		Scene.Reset(true);
	}

	// Logs in, reaches the Menu level and builds the Menu scene's dialog layer and money listener.
	static void ToMenu()
	{
		LogIn();
		// All five objects are created first and then activated together, so MenuMoney and the UI
		// manager start alongside the dialog layer and the GUI camera.
		Activate(MenuName(), DialogLayer(), Add<MenuMoney>("MenuMoney"), Add<tk2dUIManager>("tk2dUIManager"), Add<tk2dCamera>("GUICamera"));
	}

	// MenuDollars / MenuCry: a text mesh beside the display, the particle and the icon it flies from.
	static tk2dTextMesh MoneyText<T>(string name) where T : MonoBehaviour
	{
		// The particle and icon are linked by field name before the display is activated, so they
		// are in place when it starts running.
		T display = Add<T>(name);
		Set(display, "particle", Child<ParticleSystem>(display.transform, "Particle"));
		Set(display, "icon", Node(display.transform, "Icon").transform);
		// The text mesh goes on the display's own object, and the test reads the shown amount from
		// there.
		tk2dTextMesh text = display.gameObject.AddComponent<tk2dTextMesh>();
		display.gameObject.SetActive(true);
		return text;
	}

	/// <summary>
	/// Builds the energy dialog that MenuStamina opens. The four buttons hang under the Dialog
	/// frame and the price text under the donate button; the donate test compares that text with
	/// STAMINA_RESTORE_COST. The object is never activated here.
	/// </summary>
	static GameObject EnergyDialogPrefab()
	{
		EnergyDialog d = Add<EnergyDialog>("EnergyDialog");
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
		BonusDialog d = Add<BonusDialog>("BonusDialog");
		// Each reward row (dollars, crystals, experience) is a node with a Value text under it.
		// The level and rank tests check which row is active and what its Value text shows.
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
		MenuStamina stamina = Add<MenuStamina>("MenuStamina");
		stamina.staminaBar = Child<StaminaBar>(stamina.transform, "StaminaBar");
		// Exactly ten fill cells are made, matching the ten bars counted after a full refuel. Each
		// gets a MeshRenderer because BarsShown reads renderer.enabled.
		for (int i = 0; i < 10; i++)
		{
			stamina.staminaBar.fillBars[i] = Node(stamina.staminaBar.transform, "Fill" + i).transform;
			stamina.staminaBar.fillBars[i].gameObject.AddComponent<MeshRenderer>();
		}
		stamina.staminaBtn = Child<tk2dUIItem>(stamina.transform, "StaminaBtn");
		// The plus icon sits under the energy button. The stamina tests expect it visible at 2
		// bars and hidden at 4 and at 10.
		stamina.staminaPlusIcon = Node(stamina.staminaBtn.transform, "Plus");
		// The dialog prefab is attached before activation, since clicking the energy button opens
		// it.
		stamina.energydialogPrefab = EnergyDialogPrefab();
		stamina.gameObject.SetActive(true);
		return stamina;
	}

	// The level number and its progress bar (100 wide when full).
	static MenuLevel TopLevel(MenuStamina stamina)
	{
		MenuLevel level = Add<MenuLevel>("MenuLevel");
		level.levelMesh = Child<tk2dTextMesh>(level.transform, "Level");
		level.levelBar = Child<tk2dUIProgressBar>(level.transform, "Bar");
		level.levelBar.slicedSpriteBar = Child<tk2dSlicedSprite>(level.levelBar.transform, "Fill");
		// With a full width of 100, the expected widths read as percentages. For example, level 3
		// at 420 experience gives 40.
		level.levelBar.slicedSpriteBar.dimensions = new Vector2(100, 10);
		level.bonusDialogPrefab = BonusDialogPrefab();
		// Linked to the energy display. After a level-up reward is collected, the test expects all
		// ten bars lit.
		level.menuStamina = stamina;
		level.gameObject.SetActive(true);
		return level;
	}

	static int BarsShown(MenuStamina stamina)
	{
		// The shown energy is the number of fill cells whose renderer is enabled, from 0 to 10.
		return stamina.staminaBar.fillBars.Count(t => t.renderer.enabled);
	}

	[Fact]
	public void DollarsAndCrystalsShowTheMoneyAndCountToThePushedValues()
	{
		ToMenu();
		tk2dTextMesh dollars = MoneyText<MenuDollars>("MenuDollars");
		tk2dTextMesh crystals = MoneyText<MenuCry>("MenuCry");
		// One frame is enough for both texts to show the login amounts, with a space between
		// thousands.
		EngineLoop.Step();
		Assert.Equal("15 000", dollars.text);
		Assert.Equal("120", crystals.text);

		GameServer.Push("dollarsupdate", Obj(("dollars", 2500)));
		GameServer.Push("crystalsupdate", Obj(("crystals", 7)));
		// After 10 frames the dollars text is neither the old amount nor the new one, because the
		// display moves through intermediate values. It must reach 2 500 and 7 within 100 frames.
		EngineLoop.Run(10);
		Assert.NotEqual("15 000", dollars.text);
		Assert.NotEqual("2 500", dollars.text);
		Assert.True(EngineLoop.RunUntil(() => dollars.text == "2 500" && crystals.text == "7", 100));
	}

	[Fact]
	public void LevelShowsTheLevelAndLevelUpOpensTheRewardWhoseButtonChecksMoney()
	{
		ToMenu();
		// A menu navigator is set up; the shop it hands out is discarded.
		Navigator(out _);
		// Energy starts at 2 bars, used just now, so no refuel time has passed. Collecting the
		// reward must still raise it to 10.
		Stamina.Value = 2;
		Stamina.lastusingtime = Now();
		MenuStamina stamina = TopStamina();
		MenuLevel level = TopLevel(stamina);
		EngineLoop.Run(2);
		// login: 420 experience, levels start at 0/100/300/600/1000
		Assert.Equal("3", level.levelMesh.text);
		// 420 is 120 into the 300–600 span: 120 / 300 = 0.4 of the 100-wide bar, so 40.
		Assert.Equal(40f, level.levelBar.slicedSpriteBar.dimensions.x, 2);
		Experience.Value = 650;
		EngineLoop.Step();
		// 650 is level 4, 50 into the 600–1000 span: 50 / 400 = 0.125, so a width of 12.5.
		Assert.Equal("4", level.levelMesh.text);
		Assert.Equal(12.5f, level.levelBar.slicedSpriteBar.dimensions.x, 2);

		// The pushed reward is 500 dollars, so only the dollars row is active, and its Value shows
		// 500.
		GameServer.Push("leveluped", Obj(("moneytype", (int)Money.MoneyTypes.Dollars), ("value", 500)));
		Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 1, 20));
		BonusDialog dialog = Dialogs()[0].GetComponent<BonusDialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.True(dialog.dollars.activeSelf);
		Assert.False(dialog.crystals.activeSelf);
		Assert.Equal("500", dialog.dollarsValue.text);

		// Frames pass before the click so the dialog has finished appearing. The click sends
		// checkmoney once, without further frames, and the dialog must be gone within 50 frames.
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
		// Experience 0 is the first level with nothing earned, so the bar width is 0.
		Experience.Value = 0;
		MenuLevel level = TopLevel(TopStamina());
		EngineLoop.Run(2);
		Assert.Equal("1", level.levelMesh.text);
		Assert.Equal(0f, level.levelBar.slicedSpriteBar.dimensions.x, 2);

		// 1500 is past the last level start (1000). It gives level 5 with the bar held at its full
		// 100 rather than beyond it.
		Experience.Value = 1500;
		EngineLoop.Step();
		Assert.Equal("5", level.levelMesh.text);
		Assert.Equal(100f, level.levelBar.slicedSpriteBar.dimensions.x, 2);
	}

	[Fact]
	public void RankpointsShowTheRankAndRankUpOpensTheRewardWhoseButtonChecksMoney()
	{
		ToMenu();
		Navigator(out _);
		// The rank display is built inline: number and title texts, the badge sprite (field badje)
		// and the reward dialog prefab.
		MenuRankpoints rank = Add<MenuRankpoints>("MenuRankpoints");
		rank.numbersMesh = Child<tk2dTextMesh>(rank.transform, "Numbers");
		rank.titleMesh = Child<tk2dTextMesh>(rank.transform, "Title");
		rank.badje = Child<tk2dSprite>(rank.transform, "Badge");
		rank.bonusDialogPrefab = BonusDialogPrefab();
		rank.gameObject.SetActive(true);
		EngineLoop.Run(2);
		// login: 350 rank points; the server's titles start at 0/200/500/900
		Assert.Equal("350", rank.numbersMesh.text);
		Assert.Equal("apprentice", rank.badje.CurrentSprite.name);
		// A change to Rankpoints.Value is picked up within one frame, like the experience change
		// in the level tests.
		Rankpoints.Value = 1600;
		EngineLoop.Step();
		Assert.Equal("1 600", rank.numbersMesh.text);
		Assert.Equal("trainee", rank.badje.CurrentSprite.name);

		// A crystals reward shows only the crystals row, mirroring the dollars case of the
		// level-up test.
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
		// The reply reports 2 energy with the last use two refuel periods and 5 extra units back.
		// checkstamina must be asked exactly once when the display starts.
		GameServer.Reply("checkstamina", "stamina", Obj(("value", 2f), ("lastusingtime", Now() - 2 * refuel - 5), ("facebooktime", 0)));
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(5);
		Assert.Equal(1, Sent("checkstamina"));
		// Two bars are shown at first even though two periods have passed. Within 60 more frames
		// those periods add 2, giving 4 bars, and the plus icon hides.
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
		// The queued staminadonate answer sets energy to 10 as of now.
		GameServer.Reply("staminadonate", "stamina", Obj(("value", 10f), ("lastusingtime", Now()), ("facebooktime", 0)));
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(2);
		Assert.Equal(1, BarsShown(stamina));

		stamina.staminaBtn.SimulateClick();
		EnergyDialog dialog = Assert.Single(Dialogs()).GetComponent<EnergyDialog>();
		Assert.True(dialog.gameObject.activeInHierarchy);
		Assert.Equal(ServerData.STAMINA_RESTORE_COST.ToString(), dialog.donateValueText.text);
		// The Facebook button is shown here, unlike in the test that sets facebooktime to now.
		Assert.True(dialog.facebookBtn.gameObject.activeSelf);
		EngineLoop.Run(20);

		dialog.donateBtn.SimulateClick();
		// The crystals are taken on the click itself, before any frame runs: 120 minus the cost.
		// The queued answer then fills all ten bars.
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
		// facebookstamina is sent inside the post handler, before any frame runs. After that the
		// dialog closes and all ten bars are lit.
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
		// facebooktime set to now puts Facebook in its cooldown, so the dialog must hide that
		// button.
		Stamina.facebooktime = Now();
		MenuStamina stamina = TopStamina();
		EngineLoop.Run(2);
		// Each pass opens a fresh dialog and dismisses it with one of the two buttons. It waits
		// until the dialog is gone before clicking the energy button again.
		foreach (Func<EnergyDialog, tk2dUIItem> button in new Func<EnergyDialog, tk2dUIItem>[] { d => d.waitBtn, d => d.closeBtn })
		{
			stamina.staminaBtn.SimulateClick();
			EnergyDialog dialog = Assert.Single(Dialogs()).GetComponent<EnergyDialog>();
			Assert.False(dialog.facebookBtn.gameObject.activeSelf);
			EngineLoop.Run(20);
			button(dialog).SimulateClick();
			Assert.True(EngineLoop.RunUntil(() => Dialogs().Count == 0, 50));
		}
		// Neither button sends a restore command or spends crystals, and the single bar remains.
		Assert.Equal(0, Sent("staminadonate") + Sent("facebookstamina"));
		Assert.Equal(120, Money.Cry);
		Assert.Equal(1, BarsShown(stamina));
	}

	[Fact]
	public void DonateWithoutEnoughCrystalsSendsThePlayerToTheShopsCrystalsTab()
	{
		ToMenu();
		MenuNavigator nav = Navigator(out MenuShopBase shop);
		Stamina.Value = 1;
		Stamina.lastusingtime = Now();
		MenuStamina stamina = TopStamina();
		// One crystal short of the price, set after the display is built and before any frame
		// runs.
		Money.Cry = ServerData.STAMINA_RESTORE_COST - 1;
		EngineLoop.Run(2);
		stamina.staminaBtn.SimulateClick();
		EnergyDialog dialog = Dialogs()[0].GetComponent<EnergyDialog>();
		EngineLoop.Run(20);

		dialog.donateBtn.SimulateClick();
		Assert.Equal(ServerData.STAMINA_RESTORE_COST - 1, Money.Cry);
		Assert.Equal(0, Sent("staminadonate"));
		// Instead of donating, the navigator moves to ShopBaseMenu and the dialog closes, with up
		// to 500 frames allowed for the transition.
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu" && Dialogs().Count == 0, 500));
		Assert.True(shop.gameObject.activeSelf);
		// GameObject.Find returns only active objects, so null means MainPanel is no longer shown.
		Assert.Null(GameObject.Find("MainPanel"));
		// Section 1 is the crystals tab, and section 0 must be hidden.
		Assert.True(shop.sections[1].obj.activeSelf);
		Assert.False(shop.sections[0].obj.activeSelf);
		Assert.Equal(1, BarsShown(stamina));
	}

	[Fact]
	public void NotEnoughDollarsInTheOpenShopSwitchesToTheCashTabWithoutNavigating()
	{
		ToMenu();
		ShopTab.tabWhenShopOpen = MenuShopBase.Sections.diamons;
		// The shop is set to open on the diamons section (index 1), and the navigator is built
		// with the shop already open.
		MenuNavigator nav = Navigator(out MenuShopBase shop, true);
		EngineLoop.Run(2);
		Assert.True(shop.sections[1].obj.activeSelf);

		MenuNotEnoughMoney.Instance.NotEnoughDollars();
		EngineLoop.Run(5);
		Assert.True(shop.sections[0].obj.activeSelf);
		Assert.False(shop.sections[1].obj.activeSelf);
		// Two history entries and the Idle state show that no navigation happened; only the tab
		// changed to section 0.
		Assert.Equal(2, nav.history.Count);
		Assert.Equal(MenuNavigator.States.Idle, nav.state);
	}
}
