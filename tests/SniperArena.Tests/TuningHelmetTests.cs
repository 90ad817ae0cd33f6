/*
 * Tests of the helmet camouflage and aero paint menus, which reuse the weapon service's button,
 * scroll and stat components. PaintMenu builds either menu generically, assigning fields by name
 * through Set. Each button's type is its child index, and the Upgrade…RequiredTuning constants
 * mirror that order. Each test wears RECON, puts paints on sale, then drives the strip and buttons
 * through EngineLoop and the scripted GameServer. It checks the money taken, the buytuning
 * requests read by Sent, and the helmet's paint fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Helmet tuning: the camouflage (MenuHelmetCamouflages) and aero paint (MenuHelmetAero) menus, their buttons and the helmet preview.
public class TuningHelmetTests
{
	/// <summary>
	/// Button types, equal to the children's order in the buttons block as created by PaintMenu.
	/// </summary>
	const int Upgrade = 0, Installed = 1, Required = 2, RequiredMaxPart = 3, RequiredTuning = 4;

	public TuningHelmetTests()
	{
		// A fresh scene for each test, with the helmet as the current item.
		Scene.Reset(true);
		// the armory's helmet tab is the one shown (MenuPrevewSwitchControl sets it)
		SniperArena.currentItem = SniperArena.Items.helmet;
	}

	// Logs in and builds what the Menu scene holds around the tuning menus: GUI camera, UI manager, dialog layer, server link.
	static DialogCamera ToMenu()
	{
		LogIn();
		SceneNameControl sceneName = MenuName();
		DialogCamera dialogCamera = DialogLayer(YesNoPrefab());
		// The dialog camera is activated with the scene and returned, so tests can reach its
		// dialogs directly.
		Activate(sceneName, Add<tk2dCamera>("GUICamera"), Add<tk2dUIManager>("tk2dUIManager"), dialogCamera, Add<SocketServerLink>("SocketServerLink"));
		EngineLoop.Step();
		return dialogCamera;
	}

	// RECON bought, delivered and worn; its menu model (two materials: helmet, mask) loaded earlier by the armory.
	static Helmet WearRecon()
	{
		Helmet recon = Helmets.GetHelmetViaName("RECON");
		// Owned and delivered are both set before installing, so RECON becomes the worn helmet.
		recon.purchasingOptions.owned = recon.purchasingOptions.delivered = true;
		Helmets.InstallHelmet(recon);
		GameObject model = new GameObject("RECON");
		model.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(model);
		// Two materials: index 0 for the helmet and 1 for the mask, as TextureOn reads them.
		model.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
		recon.bundleOptions.model = model;
		return recon;
	}

	// A paint for RECON beside the login's one camouflage, with its texture bundle on the file server.
	static Tunings.Tuning AddPaint(Tunings.TuningGroups group, int type, int price, int uses = 5)
	{
		Tunings.Tuning paint = new Tunings.Tuning
		{
			tuningGroup = group, itemType = 1, tuningType = type,
			price = price, moneytype = Money.MoneyTypes.Dollars, max_uses = uses, armor = 20,
		};
		Tunings.tunings.Add(paint);
		// A bundle entry with the same group, item and type is added beside each paint, so the
		// menu can find its texture bundle.
		Tunings.tuningsbundle.Add(new Tunings.TuningBundle { tuningGroup = group, itemType = 1, tuningType = type, bundleOptions = new Tunings.BundleOptions() });
		return paint;
	}

	// Each element of the strips (paints 1 to 5) a paint of RECON: camouflage 1 is the login's.
	static void PaintsOnSale()
	{
		for (int type = 1; type <= 5; type++)
		{
			// Camouflage 1 comes from the login, so only types 2 to 5 are added.
			if (type > 1)
				AddPaint(Tunings.TuningGroups.HelmetCamo, type, 1000 * type);
			// Aero type n costs 2000·n dollars and gives 4·n uses. Type 2, for example, costs 4
			// 000 dollars and gives 8 uses.
			AddPaint(Tunings.TuningGroups.HelmetAero, type, 2000 * type, 4 * type);
		}
	}

	// A paint menu as the scene holds it: buttons block, bottom strip of paints, name, stats, lights, helmet preview, info block.
	static TMenu PaintMenu<TMenu, TButtons, TButton>(string lastButton, params int[] paints)
		where TMenu : MonoBehaviour where TButtons : MonoBehaviour where TButton : MonoBehaviour
	{
		TMenu menu = Add<TMenu>(typeof(TMenu).Name);
		Transform t = menu.transform;
		Set(menu, "item", (int)SniperArena.Items.helmet);
		TButtons buttons = Child<TButtons>(t, "Buttons");
		// The array index becomes each button's buttonType and child position. The sixth name,
		// which differs per menu, gets type 5.
		string[] names = { "upgrade", "installed", "required", "requiredMaxPart", "requiredTuning", lastButton };
		for (int i = 0; i < names.Length; i++)
			Set(buttons, names[i], PaintButton<TButton>(buttons.transform, names[i], i));
		Set(menu, "buttons", buttons);
		Set(menu, "bottomNavigator", Strip(t, paints));
		Set(menu, "namecamo", Child<tk2dTextMesh>(t, "Name"));
		MenuUpgradeStats stats = new MenuUpgradeStats();
		// The helmet stats reuse the weapon's slots: damage holds armor and zoom holds camouflage,
		// which the tests read back.
		stats.damage = Stat(t, "Armor");
		stats.speed = Stat(t, "Seekpower");
		stats.zoom = Stat(t, "Camouflage");
		stats.stability = Stat(t, "Battery");
		stats.amount = Stat(t, "Frequency");
		Set(menu, "stats", stats);
		Set(menu, "loader", Node(t, "Loader"));
		MenuWeaponLights lights = Child<MenuWeaponLights>(t, "Lights");
		lights.baseLight = Child<Light>(lights.transform, "Base");
		lights.backLight = Child<Light>(lights.transform, "Back");
		lights.supportLight = Child<Light>(lights.transform, "Support");
		Set(menu, "lights", lights);
		MenuHelmetsLoaded loaded = Child<MenuHelmetsLoaded>(t, "HelmetsLoaded");
		loaded.loadingBundle = Child<LoadingBundle>(loaded.transform, "LoadingBundle");
		loaded.loader = Node(loaded.transform, "Loader");
		loaded.helmetcontroller = Child<HelmetController>(loaded.transform, "Helmet");
		Set(menu, "menuHelmetLoaded", loaded);
		Set(menu, "model", loaded.helmetcontroller.transform);
		Set(menu, "modelBlock", Node(t, "ModelBlock"));
		Set(menu, "camoBlock", Node(t, "CamoBlock"));
		Set(menu, "infoBlock", Node(t, "InfoBlock").transform);
		MenuPaintStat stat = Add<MenuPaintStat>("PaintStat");
		// The prefab is kept across scene loads, as in the weapon service.
		UnityEngine.Object.DontDestroyOnLoad(stat.gameObject);
		stat.icon = Child<tk2dSprite>(stat.transform, "Icon");
		stat.textMesh = Child<tk2dTextMesh>(stat.transform, "Text");
		Set(menu, "paintStatPrefab", stat.gameObject);
		return menu;
	}

	// One button of the block (hidden until shown): its clickable part, price, required icon and texts, the wait spinner.
	static TButton PaintButton<TButton>(Transform buttons, string name, int type) where TButton : MonoBehaviour
	{
		TButton b = Add<TButton>(name, buttons);
		Transform t = b.transform;
		Set(b, "buttonType", type);
		tk2dUIItem item = Child<tk2dUIItem>(t, "Button");
		item.gameObject.AddComponent<BoxCollider>();
		Set(b, "button", item);
		Set(b, "blueSpites", Node(item.transform, "Blue"));
		Set(b, "greenSprites", Node(item.transform, "Green"));
		Set(b, "costText", new[] { Child<tk2dTextMesh>(item.transform, "Price") });
		Set(b, "iconRequired", Child<tk2dSprite>(t, "IconRequired"));
		Set(b, "textRequired", Child<tk2dTextMesh>(t, "TextRequired"));
		Set(b, "textRequiredMaxPart", Child<tk2dTextMesh>(t, "TextRequiredMaxPart"));
		Set(b, "textRequiredTuning", Child<tk2dTextMesh>(t, "TextRequiredTuning"));
		// Created inactive, with the wait text inside it, so the spinner appears only while a
		// purchase waits.
		GameObject loading = Node(t, "Loading", false);
		Set(b, "loadinggo", loading);
		Set(b, "textWait", Child<tk2dTextMesh>(loading.transform, "Wait"));
		return b;
	}

	static GameObject Stat(Transform parent, string name)
	{
		return Child<MenuUpgradeStat>(parent, name).gameObject;
	}

	// The bottom strip with its selector: one element a paint type, each with an icon holding the lock.
	static BottomScroll Strip(Transform parent, int[] paints)
	{
		BottomScroll strip = Child<BottomScroll>(parent, "BottomScroll");
		strip.useSelector = true;
		strip.switchSpeed = 3;
		strip.separator = Node(strip.transform, "Separator");
		strip.border = Child<tk2dSlicedSprite>(strip.transform, "Border");
		strip.selector = Node(strip.transform, "Selector");
		strip.selector.AddComponent<Animator>();
		strip.selector.AddComponent<tk2dUIItem>();
		strip.selector.AddComponent<BoxCollider>();
		// One element per paint type, in the order given. camotype is the type that
		// GoToCamoElement is called with in these tests.
		foreach (int paint in paints)
		{
			GameObject e = Node(strip.transform, "Paint" + paint);
			e.tag = "BottomBtn";
			e.AddComponent<MenuWeaponCamoBtn>().camotype = paint;
			e.AddComponent<BoxCollider>();
			// The lock is the Icon's first child, read by the tests through GetChild(0).
			Node(Node(e.transform, "Icon").transform, "Lock");
		}
		return strip;
	}

	static MenuHelmetCamouflages CamoMenu()
	{
		MenuHelmetCamouflages menu = PaintMenu<MenuHelmetCamouflages, MenuCamouflageButtons, MenuCamouflageButton>("requiredVeteran", 1, 2, 3, 4, 5);
		menu.gameObject.SetActive(true);
		return menu;
	}

	static MenuHelmetAero AeroMenu()
	{
		MenuHelmetAero menu = PaintMenu<MenuHelmetAero, MenuAeroButtons, MenuAeroButton>("inDevelop", 1, 2, 3, 4, 5);
		menu.gameObject.SetActive(true);
		return menu;
	}

	// The button of the block the player sees once the slide has ended: the only one active.
	static int Shown(Transform buttons)
	{
		int[] active = Enumerable.Range(0, buttons.childCount).Where(i => buttons.GetChild(i).gameObject.activeSelf).ToArray();
		// Returns −1 while two buttons slide or when none is shown.
		return active.Length == 1 ? active[0] : -1;
	}

	// The button has slid in to its place.
	static bool Settled(Transform buttons, int type)
	{
		// Being the only active button is not enough: its x must also be back near 0, which marks
		// the slide as over.
		return Shown(buttons) == type && Math.Abs(buttons.GetChild(type).localPosition.x) < 0.01f;
	}

	static T Button<T>(Transform buttons, int type) where T : Component
	{
		return buttons.GetChild(type).GetComponent<T>();
	}

	// The texture on a material of the shown helmet (0 the helmet, 1 the mask).
	static string TextureOn(HelmetController preview, int material)
	{
		Texture tex = preview.currentHelmet.GetComponent<MeshRenderer>().materials[material].mainTexture;
		// Null when the material has no texture yet.
		return tex == null ? null : tex.name;
	}

	// The purchases sent: tuning group, item type, tuning type.
	static BuyRequest[] Sent(string cmd)
	{
		// Reads every request with the given command, in the order sent.
		return GameServer.Requests.Where(r => r.Cmd == cmd).Select(r => new BuyRequest(r.Params.GetInt("tuning_group"), r.Params.GetInt("item_type"), r.Params.GetInt("tuning_type"))).ToArray();
	}

	/// <summary>
	/// A record, so Assert.Equal compares the expected arrays by value.
	/// </summary>
	record BuyRequest(int Group, int Item, int Tuning);

	// The navigator showing the page that holds the menu, and the shop's page beside it.
	static MenuNavigator Navigator(GameObject shown)
	{
		MenuElements page = Page("CamouflagesHelmetMenu", shown);
		// The shop page's first element starts hidden, so only the paint menu's page is shown at
		// first.
		Page("ShopBaseMenu", Node(null, "ShopPanel")).elements[0].gameObject.SetActive(false);
		return Scene.Navigator(page);
	}

	[Fact]
	public void HelmetCamouflagePreviewsThePaintAndBuysIt()
	{
		ToMenu();
		Helmet recon = WearRecon();
		PaintsOnSale();
		// Registered before the click: the server answers camouflage 1 of RECON with tuningbuyed.
		GameServer.Reply("buytuning", "tuningbuyed", Tuning((int)Tunings.TuningGroups.HelmetCamo, 1, 1));
		MenuHelmetCamouflages menu = CamoMenu();
		Transform buttons = menu.buttons.transform;
		HelmetController preview = menu.menuHelmetLoaded.helmetcontroller;

		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Upgrade) && preview.currentHelmet != null && preview.currentHelmet.activeSelf, 500));
		MenuCamouflageButton upgrade = Button<MenuCamouflageButton>(buttons, Upgrade);
		// Camouflage 1 costs 25 crystals, shown with blue sprites, while the dollar paints use
		// green.
		Assert.Equal("25", upgrade.costText[0].text);
		Assert.True(upgrade.blueSpites.activeSelf);
		Assert.False(upgrade.greenSprites.activeSelf);
		Assert.StartsWith("RECON", preview.currentHelmet.name);
		Assert.Equal("cam01", TextureOn(preview, 0));
		// The previewed camouflage stat is 5.5, and the single info line gives +10%.
		Assert.Equal(5.5f, menu.stats.zoom.GetComponent<MenuUpgradeStat>().current, 3);
		Assert.Single(menu.infoBlock.Cast<Transform>());
		Assert.Contains("+10%", menu.infoBlock.GetChild(0).GetComponent<MenuPaintStat>().textMesh.text);

		upgrade.button.SimulateClick();
		// 120 − 25 = 95 crystals, taken at the click.
		Assert.Equal(95, Money.Cry);
		Assert.Equal(new[] { new BuyRequest(2, 1, 1) }, Sent("buytuning"));
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Installed), 500));
		Assert.Equal(1, recon.camo_type);
		// The installed camouflage gets 10 uses, and the helmet's camouflage attribute becomes
		// 5.5.
		Assert.Equal(10, recon.camo_leftuses);
		Assert.Equal(5.5, recon.attributes.camouflage, 3);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
		// No dialog opened, because nothing was installed to replace.
		Assert.Empty(DialogCamera.Instance.dialogs);
	}

	[Fact]
	public void AeroPaintAsksBeforeReplacingAPaintWithUsesLeftThenBuysIt()
	{
		DialogCamera camera = ToMenu();
		Helmet recon = WearRecon();
		PaintsOnSale();
		recon.aero_type = 1;
		recon.aero_leftuses = 3;
		// Aero 1 is installed with 3 uses left, so the menu opens on Installed and a later
		// purchase asks first.
		recon.RecaculateAttributes();
		GameServer.Reply("buytuning", "tuningbuyed", Tuning((int)Tunings.TuningGroups.HelmetAero, 1, 2));
		MenuHelmetAero menu = AeroMenu();
		Transform buttons = menu.buttons.transform;
		HelmetController preview = menu.menuHelmetLoaded.helmetcontroller;
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Installed) && preview.currentHelmet != null && preview.currentHelmet.activeSelf, 500));
		Assert.Equal("aero01", TextureOn(preview, 1));
		// The armor stat reads 12 with aero 1 installed.
		Assert.Equal(12f, menu.stats.damage.GetComponent<MenuUpgradeStat>().current, 3);

		// the player scrolls the strip to the second paint
		menu.bottomNavigator.GoToCamoElement(2);
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Upgrade), 500));
		MenuAeroButton upgrade = Button<MenuAeroButton>(buttons, Upgrade);
		// Aero 2 costs 2000·2 = 4 000 dollars, shown with green sprites.
		Assert.Equal("4 000", upgrade.costText[0].text);
		Assert.True(upgrade.greenSprites.activeSelf);
		Assert.False(upgrade.blueSpites.activeSelf);

		upgrade.button.SimulateClick();
		EngineLoop.Run(20);
		camera.dialogs.Single().GetComponent<YesNoDialog>().cancelbutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => camera.dialogs.Count == 0, 100));
		// Cancel keeps all 15 000 dollars and sends nothing.
		Assert.Equal(15000, Money.Dollars);
		Assert.Empty(Sent("buytuning"));

		upgrade.button.SimulateClick();
		EngineLoop.Run(20);
		camera.dialogs.Single().GetComponent<YesNoDialog>().okbutton.SimulateClick();
		// OK pays 4 000 (15 000 → 11 000) and sends group 3, RECON, type 2.
		Assert.Equal(11000, Money.Dollars);
		Assert.Equal(new[] { new BuyRequest(3, 1, 2) }, Sent("buytuning"));
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Installed), 500));
		Assert.Equal(2, recon.aero_type);
		// Aero 2 gives 4·2 = 8 uses.
		Assert.Equal(8, recon.aero_leftuses);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
		Assert.True(upgrade.button.gameObject.activeSelf);
		// After the answer the button is back and the spinner is gone.
		Assert.False(upgrade.loadinggo.activeSelf);
	}

	[Fact]
	public void AeroPaintsWithUnmetRequirementsShowWhatTheyNeed()
	{
		ToMenu();
		WearRecon();
		PaintsOnSale();
		// Aero 1 needs 900 rank points, aero 2 a max part and aero 3 paint 2. Aero 4 and 5 have no
		// requirement.
		Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, 1, 1).rankpoints_required = 900;
		Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, 1, 2).maxpart_required = true;
		Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, 1, 3).tuning_required = 2;
		MenuHelmetAero menu = AeroMenu();
		Transform buttons = menu.buttons.transform;

		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Required), 500));
		foreach (Transform paint in menu.bottomNavigator.elements)
			Assert.Equal(paint.GetComponent<MenuWeaponCamoBtn>().camotype <= 3, paint.FindChild("Icon").GetChild(0).gameObject.activeSelf);
		MenuAeroButton required = Button<MenuAeroButton>(buttons, Required);
		// The required icon is the title image for 900 rank points.
		Assert.Equal(Title.GetImageName(900), required.iconRequired.CurrentSprite.name);
		Assert.True(required.iconRequired.gameObject.activeSelf);

		menu.bottomNavigator.GoToCamoElement(2);
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, RequiredMaxPart), 500));
		MenuAeroButton maxPart = Button<MenuAeroButton>(buttons, RequiredMaxPart);
		// The max-part text shows the expected part label.
		Assert.Equal("Mk.2 Mod.3", maxPart.textRequiredMaxPart.text);
		Assert.True(maxPart.textRequiredMaxPart.gameObject.activeSelf);

		menu.bottomNavigator.GoToCamoElement(3);
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, RequiredTuning), 500));
		MenuAeroButton tuning = Button<MenuAeroButton>(buttons, RequiredTuning);
		// The required-tuning icon shows the texture of the paint that is needed.
		Assert.Equal("cam01", tuning.iconRequired.CurrentSprite.name);
		Assert.True(tuning.iconRequired.gameObject.activeSelf);
		Assert.Empty(Sent("buytuning"));
	}

	[Fact]
	public void CamouflagesOutOfReachAreLockedAndTooFewCrystalsOpenTheShop()
	{
		ToMenu();
		WearRecon();
		PaintsOnSale();
		Tunings.GetTuning(Tunings.TuningGroups.HelmetCamo, 1, 2).rankpoints_required = 900;
		// 10 crystals, below the 25 that camouflage 1 costs.
		Money.Cry = 10;
		MenuHelmetCamouflages menu = CamoMenu();
		MenuNavigator nav = Navigator(menu.gameObject);
		Transform buttons = menu.buttons.transform;
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Upgrade), 500));
		foreach (Transform paint in menu.bottomNavigator.elements)
			Assert.Equal(paint.GetComponent<MenuWeaponCamoBtn>().camotype == 2, paint.FindChild("Icon").GetChild(0).gameObject.activeSelf);

		menu.bottomNavigator.GoToCamoElement(2);
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Required), 500));
		Assert.Equal(Title.GetImageName(900), Button<MenuCamouflageButton>(buttons, Required).iconRequired.CurrentSprite.name);

		menu.bottomNavigator.GoToCamoElement(1);
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Upgrade), 500));
		// Set to another tab first, so the assertion below proves that the click changed it.
		ShopTab.tabWhenShopOpen = MenuShopBase.Sections.cash;
		Button<MenuCamouflageButton>(buttons, Upgrade).button.SimulateClick();
		Assert.Equal(10, Money.Cry);
		Assert.Empty(Sent("buytuning"));
		Assert.Equal(MenuShopBase.Sections.diamons, ShopTab.tabWhenShopOpen);
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu", 500));
		// The navigator switches to the shop page and hides the paint menu.
		Assert.False(menu.gameObject.activeSelf);
	}

	[Fact]
	public void UnansweredPurchaseKeepsTheButtonWaitingAndInstallsNothing()
	{
		ToMenu();
		Helmet recon = WearRecon();
		PaintsOnSale();
		MenuHelmetAero menu = AeroMenu();
		Transform buttons = menu.buttons.transform;
		// No reply is registered, so the purchase below is never answered.
		Assert.True(EngineLoop.RunUntil(() => Settled(buttons, Upgrade), 500));
		MenuAeroButton upgrade = Button<MenuAeroButton>(buttons, Upgrade);

		upgrade.button.SimulateClick();
		EngineLoop.Run(100);
		// 15 000 − 2 000 for aero 1 = 13 000, taken at the click.
		Assert.Equal(13000, Money.Dollars);
		Assert.Single(Sent("buytuning"));
		Assert.True(upgrade.loadinggo.activeSelf);
		Assert.False(upgrade.button.gameObject.activeSelf);
		Assert.False(tk2dUIManager.Instance.InputEnabled);
		// While waiting, the strip's selector is disabled along with all UI input.
		Assert.False(menu.bottomNavigator.selector.GetComponent<tk2dUIItem>().enabled);
		Assert.Equal(0, recon.aero_type);
		// Nothing is installed, and the upgrade button stays the one shown.
		Assert.Equal(Upgrade, Shown(buttons));
	}

	// The server's armory_update while a paint menu is open: the login's weapons and helmets, no helmet worn.
	static void ArmoryWithoutHelmet()
	{
		// The armory update is built from the login's own data file.
		ISFSObject login = SFSObject.NewFromJsonData(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sfs2X", "login.json")));
		// Every helmet entry has "a":1 rewritten to "a":0. The tests expect no active helmet
		// afterwards.
		string[] helmets = login.GetSFSObject("helmets").GetUtfStringArray("jsonhelmets").Select(h => h.Replace("\"a\":1", "\"a\":0")).ToArray();
		GameServer.Push("armory_update", SFSObject.NewFromJsonData(JsonSerializer.Serialize(new { jsonweapons = login.GetSFSObject("weapons").GetUtfStringArray("jsonweapons"), jsonhelmets = helmets })));
		// Ten frames let the pushed update be handled before the test goes on.
		EngineLoop.Run(10);
	}

	[Fact]
	public void AeroPaintClickedWithNoHelmetWornTakesNoMoneyAndSendsNothing()
	{
		ToMenu();
		WearRecon();
		PaintsOnSale();
		MenuHelmetAero menu = AeroMenu();
		Assert.True(EngineLoop.RunUntil(() => Settled(menu.buttons.transform, Upgrade), 500));
		ArmoryWithoutHelmet();
		Assert.Null(Helmets.GetActiveHelmet());

		Button<MenuAeroButton>(menu.buttons.transform, Upgrade).button.SimulateClick();
		// With no helmet worn the click keeps the 15 000 dollars and sends nothing.
		Assert.Equal(15000, Money.Dollars);
		Assert.Empty(Sent("buytuning"));
	}

	[Fact]
	public void CamouflageClickedWithNoHelmetWornTakesNoMoneyAndKeepsTheInput()
	{
		ToMenu();
		WearRecon();
		PaintsOnSale();
		MenuHelmetCamouflages menu = CamoMenu();
		Assert.True(EngineLoop.RunUntil(() => Settled(menu.buttons.transform, Upgrade), 500));
		ArmoryWithoutHelmet();

		Button<MenuCamouflageButton>(menu.buttons.transform, Upgrade).button.SimulateClick();
		Assert.Equal(120, Money.Cry);
		Assert.Empty(Sent("buytuning"));
		// The crystals stay at 120 and the input is not switched off, so the menu stays usable.
		Assert.True(tk2dUIManager.Instance.InputEnabled);
	}

	[Fact]
	public void TheHelmetWithoutPaintsOffersNothingToBuy()
	{
		ToMenu();
		// The login's worn helmet is type 0, for which no paints are on sale.
		Assert.Equal(0, Helmets.GetActiveHelmet().type);
		MenuHelmetCamouflages camo = CamoMenu();
		HelmetController preview = camo.menuHelmetLoaded.helmetcontroller;
		Assert.True(EngineLoop.RunUntil(() => preview.currentHelmet != null && preview.currentHelmet.activeSelf, 500));
		// Fifty more frames give the menu time to show a button, if it were going to.
		EngineLoop.Run(50);
		Assert.StartsWith("none", preview.currentHelmet.name);
		// No single button is shown: −1.
		Assert.Equal(-1, Shown(camo.buttons.transform));
		Assert.Equal("", camo.namecamo.text);
		Assert.Empty(camo.infoBlock.Cast<Transform>());
		// The camouflage menu is closed before the aero menu opens on the same helmet.
		camo.gameObject.SetActive(false);

		MenuHelmetAero aero = AeroMenu();
		EngineLoop.Run(50);
		Assert.StartsWith("none", aero.menuHelmetLoaded.helmetcontroller.currentHelmet.name);
		Assert.Equal(-1, Shown(aero.buttons.transform));
		Assert.Equal("", aero.namecamo.text);
	}
}
