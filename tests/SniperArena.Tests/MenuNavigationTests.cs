/*
 * Tests the Menu scene's screen switching, which this file builds in code: a navigator under
 * "Menus" beside one MenuElements per name, with MainMenu shown and at the bottom of its history.
 * Buttons are created inactive, given their fields, activated, and clicked through their
 * tk2dUIItem. Settle then runs frames until the navigator's slide is over. The same scene also
 * hosts the tests for the tabs bar, MenuElementsDisable and pose following, delivery and campaign
 * messages, forced opening of battle results, and level loading. Shared statics such as the
 * current item and the forced screen are reset before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// The menu shell's navigation: the navigator's screen stack and the buttons, tabs and menu parts that switch screens.
public class MenuNavigationTests
{
	/// <summary>
	/// currentItem and showscreen are statics that the armory, paint and forced-navigation
	/// components read. Leaving them set would change later tests.
	/// </summary>
	public MenuNavigationTests()
	{
		Scene.Reset();
		SniperArena.currentItem = SniperArena.Items.weapon;
		ForcedNavigator.showscreen = ForcedNavigator.ForcedScreens.None;
	}

	// The menus of the Menu scene these jobs use; the preview ones carry a 3D object (MenuPreview3dObjects).
	static readonly string[] MenuNames = { "MainMenu", "ShopBaseMenu", "ProfileMenu", "SquadMenu", "WarNodesMenu", "BattleResultsMenu",
		"ArmoryWeaponMenu", "ArmoryHelmetsMenu", "CamouflagesWeaponMenu" };
	static readonly string[] PreviewNames = { "ProfileMenu", "ArmoryWeaponMenu", "ArmoryHelmetsMenu", "CamouflagesWeaponMenu" };

	// The Menu scene's navigator under "Menus" beside its menus; MainMenu shown. Each menu: a background (a "Bg" sprite) and one panel.
	static MenuNavigator MenuScene()
	{
		Add<tk2dUIManager>("UIManager").gameObject.SetActive(true);
		// The dialog layer holds only the MessageGirl02 prefab, which the delivery and campaign
		// tests open. The navigator gets its confirm prefab directly below.
		DialogLayer(MessagePrefab()).gameObject.SetActive(true);

		Transform menus = new GameObject("Menus").transform;
		MenuNavigator nav = Add<MenuNavigator>("MenuNavigator", menus);
		for (int i = 0; i < MenuNames.Length; i++)
			Menu(menus, MenuNames[i], i + 1, i == 0);
		// The history acts as a stack with MainMenu at its bottom. Back on that screen asks to
		// exit instead of popping.
		nav.history = new List<MenuElements> { Menu(menus, "MainMenu") };
		nav.speed = 10f;
		nav.topMenu = new GameObject("TopMenu").transform;
		nav.mask = new GameObject("Mask").AddComponent<tk2dUIMask>();
		nav.mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.backgroundClassic = new GameObject("BackgroundClassic").transform;
		// This Bg sprite takes the spriteId of the current menu's background, as the navigation
		// tests check.
		new GameObject("Bg").AddComponent<tk2dSprite>().transform.parent = nav.backgroundClassic;
		nav.backBtn = new GameObject("BackButton").AddComponent<tk2dUIItem>();
		nav.backBtn.gameObject.AddComponent<MenuBackButton>();
		nav.confirmDialogPrefab = ConfirmPrefab();
		nav.gameObject.SetActive(true);
		// One frame so the navigator's start-up code runs before any test acts.
		EngineLoop.Step();
		return nav;
	}

	static MenuElements Menu(Transform menus, string name)
	{
		return menus.FindChild(name).GetComponent<MenuElements>();
	}

	static void Menu(Transform menus, string name, int spriteId, bool shown)
	{
		MenuElements menu = Add<MenuElements>(name, menus);
		menu.background = new GameObject(name + "Background").transform;
		tk2dSprite bg = new GameObject("Bg").AddComponent<tk2dSprite>();
		bg.spriteId = spriteId;
		bg.transform.parent = menu.background;
		menu.background.gameObject.SetActive(shown);
		// The panel is not parented to the menu. MenuElements moves its elements itself, as a
		// later test checks.
		GameObject panel = Node(null, name + "Panel", shown);
		menu.elements = new[] { panel.transform };
		if (name == "WarNodesMenu")
			panel.AddComponent<WarNodesMenu>().territory_name = new GameObject("TerritoryName").AddComponent<tk2dTextMesh>();
		if (PreviewNames.Contains(name))
		{
			MenuPreview3dObjects objects = menu.gameObject.AddComponent<MenuPreview3dObjects>();
			Transform model = new GameObject(name + "Model").transform;
			// The model starts at zero scale. The preview test expects it to grow to one on
			// opening and return to zero on leaving.
			model.localScale = Vector3.zero;
			objects.elements = new[] { new MenuPreview3dObjects.PreviewElement3D { obj = model } };
		}
		menu.gameObject.SetActive(true);
	}

	static MenuElements Current(MenuNavigator nav)
	{
		return nav.GetCurrentMenu();
	}

	static bool Shown(MenuElements menu)
	{
		// Shown and Hidden are not opposites: a menu with mixed states, as during a slide, is
		// neither.
		return menu.elements.All(e => e.gameObject.activeSelf) && menu.background.gameObject.activeSelf;
	}

	static bool Hidden(MenuElements menu)
	{
		return menu.elements.All(e => !e.gameObject.activeSelf) && !menu.background.gameObject.activeSelf;
	}

	// Runs the slide to its end.
	static void Settle(MenuNavigator nav)
	{
		// Waits up to 500 frames for Idle with no menu queued, then runs one more frame before the
		// asserts.
		Assert.True(EngineLoop.RunUntil(() => nav.state == MenuNavigator.States.Idle && nav.nextMenu == null, 500));
		EngineLoop.Step();
	}

	// A button of the scene: an inactive object with a tk2dUIItem and the component T, activated once its fields are set.
	static T Button<T>(string name) where T : Component
	{
		T button = Add<T>(name);
		button.gameObject.AddComponent<tk2dUIItem>();
		return button;
	}

	static tk2dUIItem Click(Component button)
	{
		tk2dUIItem item = button.GetComponent<tk2dUIItem>();
		item.SimulateClick();
		return item;
	}

	// Prefabs (assets): inactive roots holding the dialog and the children its fields point at.
	static GameObject ConfirmPrefab()
	{
		ConfirmDialog dialog = Add<ConfirmDialog>("ConfirmDialog");
		dialog.dialog = Node(dialog.transform, "Dialog");
		dialog.header = Add<tk2dTextMesh>("Header", dialog.dialog.transform);
		dialog.message = Add<tk2dTextMesh>("Message", dialog.dialog.transform);
		dialog.yesbutton = Add<tk2dUIItem>("Yes", dialog.dialog.transform);
		dialog.nobutton = Add<tk2dUIItem>("No", dialog.dialog.transform);
		// The window's children are activated while the root stays inactive, so instances show
		// their parts once the dialog activates.
		foreach (Transform t in dialog.dialog.transform)
			t.gameObject.SetActive(true);
		return dialog.gameObject;
	}

	static GameObject MessagePrefab()
	{
		MessageGirl02Dialog dialog = Add<MessageGirl02Dialog>("MessageGirl02Dialog");
		dialog.dialog = Node(dialog.transform, "Dialog");
		dialog.header = new GameObject("Header").AddComponent<tk2dTextMesh>();
		dialog.message = new GameObject("Message").AddComponent<tk2dTextMesh>();
		dialog.okbutton = new GameObject("Ok").AddComponent<tk2dUIItem>();
		dialog.header.transform.parent = dialog.message.transform.parent = dialog.okbutton.transform.parent = dialog.dialog.transform;
		return dialog.gameObject;
	}

	static List<T> OpenDialogs<T>() where T : Component
	{
		// Dialog instances sit under the camera's centerPosition. Inactive ones are included in
		// the search, then only those whose own object is active are kept.
		return DialogCamera.Instance.centerPosition.GetComponentsInChildren<T>(true).Where(d => d.gameObject.activeSelf).ToList();
	}

	[Fact]
	public void NavigateRequestsSlideToTheirScreensAndBackPopsTheStack()
	{
		MenuNavigator nav = MenuScene();
		MenuElements main = Current(nav), shop = Menu(nav.transform.parent, "ShopBaseMenu"), profile = Menu(nav.transform.parent, "ProfileMenu");
		// The shop button names its menu, while the profile button gets the navigator and the menu
		// directly. The test covers both forms.
		MenuNavigateRequest toShop = Button<MenuNavigateRequest>("ShopButton");
		toShop.menuName = "ShopBaseMenu";
		MenuNavigateRequest toProfile = Button<MenuNavigateRequest>("ProfileButton");
		toProfile.navigator = nav;
		toProfile.requestMenu = profile;
		toShop.gameObject.SetActive(true);
		toProfile.gameObject.SetActive(true);
		EngineLoop.Step();

		Click(toShop);
		Settle(nav);
		Assert.Same(shop, Current(nav));
		Assert.True(Shown(shop));
		Assert.True(Hidden(main));
		// After the slide the classic background carries the shop's sprite id, 2.
		Assert.Equal(shop.background.GetComponentInChildren<tk2dSprite>().spriteId, nav.backgroundClassic.GetComponentInChildren<tk2dSprite>().spriteId);

		Click(toProfile);
		Settle(nav);
		Assert.Equal(new[] { main, shop, profile }, nav.history);
		Assert.True(Shown(profile) && Hidden(shop));

		nav.backBtn.SimulateClick();
		Settle(nav);
		Assert.Equal(new[] { main, shop }, nav.history);
		Assert.True(Shown(shop) && Hidden(profile));
		nav.backBtn.SimulateClick();
		Settle(nav);
		Assert.Same(main, Current(nav));
		Assert.True(Shown(main) && Hidden(shop));
		Assert.Equal(main.background.GetComponentInChildren<tk2dSprite>().spriteId, nav.backgroundClassic.GetComponentInChildren<tk2dSprite>().spriteId);
	}

	[Fact]
	public void BackFromAScreenOpenedAgainReturnsToTheScreenBeforeIt()
	{
		MenuNavigator nav = MenuScene();
		MenuNavigateRequest toShop = Button<MenuNavigateRequest>("ShopButton"), toProfile = Button<MenuNavigateRequest>("ProfileButton");
		toShop.menuName = "ShopBaseMenu";
		toProfile.menuName = "ProfileMenu";
		Activate(toShop, toProfile);
		EngineLoop.Step();
		// Opening Shop a second time pushes it again, making the stack Main, Shop, Profile, Shop.
		// Back pops only the top entry, leaving Main, Shop, Profile.
		foreach (MenuNavigateRequest request in new[] { toShop, toProfile, toShop })
		{
			Click(request);
			Settle(nav);
		}

		nav.backBtn.SimulateClick();
		Settle(nav);
		Assert.Equal(new[] { "MainMenu", "ShopBaseMenu", "ProfileMenu" }, nav.history.Select(m => m.name));
		Assert.True(Shown(Current(nav)) && Hidden(Menu(nav.transform.parent, "ShopBaseMenu")));
	}

	[Fact]
	public void ARequestForTheShownScreenOrDuringASlideChangesNothing()
	{
		MenuNavigator nav = MenuScene();
		MenuElements main = Current(nav), shop = Menu(nav.transform.parent, "ShopBaseMenu");
		MenuNavigateRequest toMain = Button<MenuNavigateRequest>("MainButton");
		toMain.menuName = "MainMenu";
		MenuNavigateRequest toShop = Button<MenuNavigateRequest>("ShopButton");
		toShop.menuName = "ShopBaseMenu";
		MenuNavigateRequest toProfile = Button<MenuNavigateRequest>("ProfileButton");
		toProfile.menuName = "ProfileMenu";
		toMain.gameObject.SetActive(true);
		toShop.gameObject.SetActive(true);
		toProfile.gameObject.SetActive(true);
		EngineLoop.Step();

		// A request for the screen already shown starts no slide and pushes nothing.
		Click(toMain);
		Assert.Equal(MenuNavigator.States.Idle, nav.state);
		EngineLoop.Run(20);
		Assert.Single(nav.history);
		Assert.True(Shown(main));

		// One frame into the slide to Shop, both the Profile click and a direct SetNextmenu are
		// ignored, so only Shop is pushed.
		Click(toShop);
		EngineLoop.Step();
		Click(toProfile);
		nav.SetNextmenu(Menu(nav.transform.parent, "ProfileMenu"));
		Settle(nav);
		Assert.Equal(new[] { main, shop }, nav.history);
		Assert.True(Hidden(Menu(nav.transform.parent, "ProfileMenu")));
	}

	[Fact]
	public void RequestWithItemOpensTheScreenOfTheSelectedItem()
	{
		MenuNavigator nav = MenuScene();
		MenuElements weapons = Menu(nav.transform.parent, "ArmoryWeaponMenu"), helmets = Menu(nav.transform.parent, "ArmoryHelmetsMenu");
		MenuNavigateRequestWithItem armory = Button<MenuNavigateRequestWithItem>("ArmoryButton");
		armory.navigator = nav;
		armory.requests = new[]
		{
			new MenuNavigateRequestWithItem.ItemCondition { item = SniperArena.Items.weapon, menu = weapons },
			new MenuNavigateRequestWithItem.ItemCondition { item = SniperArena.Items.helmet, menu = helmets },
		};
		int clicks = 0;
		armory.OnButtonClick = () => clicks++;
		armory.gameObject.SetActive(true);
		EngineLoop.Step();

		// The helmet condition is picked from the requests by the current item.
		SniperArena.currentItem = SniperArena.Items.helmet;
		Click(armory);
		Settle(nav);
		Assert.Same(helmets, Current(nav));
		Assert.True(Shown(helmets) && Hidden(weapons));
		Assert.Equal(1, clicks);

		// an item with no screen of its own keeps the screen shown
		SniperArena.currentItem = SniperArena.Items.special;
		Click(armory);
		Settle(nav);
		Assert.Same(helmets, Current(nav));
		// OnButtonClick fires on every click, including one that changes no screen.
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void PaintRequestOpensTheWeaponCamouflagesOnlyForAWeapon()
	{
		MenuNavigator nav = MenuScene();
		MenuElements camo = Menu(nav.transform.parent, "CamouflagesWeaponMenu");
		MenuPaintNavigateRequest paint = Button<MenuPaintNavigateRequest>("PaintButton");
		paint.navigator = nav;
		paint.requestWeaponMenu = camo;
		paint.gameObject.SetActive(true);
		EngineLoop.Step();

		// With a helmet selected, paint stays on MainMenu.
		SniperArena.currentItem = SniperArena.Items.helmet;
		Click(paint);
		Settle(nav);
		Assert.Equal("MainMenu", Current(nav).name);
		Assert.True(Hidden(camo));

		SniperArena.currentItem = SniperArena.Items.weapon;
		Click(paint);
		Settle(nav);
		Assert.Same(camo, Current(nav));
		Assert.True(Shown(camo));
	}

	[Fact]
	public void PreviewScreensGrowTheir3dObjectsInAndShrinkThemOut()
	{
		MenuNavigator nav = MenuScene();
		MenuElements armory = Menu(nav.transform.parent, "ArmoryWeaponMenu");
		Transform model = armory.GetComponent<MenuPreview3dObjects>().elements[0].obj;
		MenuNavigateRequest toArmory = Button<MenuNavigateRequest>("ArmoryButton");
		toArmory.menuName = "ArmoryWeaponMenu";
		toArmory.gameObject.SetActive(true);
		EngineLoop.Step();

		Click(toArmory);
		Settle(nav);
		Assert.Equal(Vector3.one, model.localScale);

		nav.backBtn.SimulateClick();
		// By the time the next menu is Showing, the leaving menu's model is already back at zero
		// scale.
		EngineLoop.RunUntil(() => nav.state == MenuNavigator.States.Showing, 500);
		Assert.Equal(Vector3.zero, model.localScale);
		Settle(nav);
		Assert.Equal("MainMenu", Current(nav).name);
	}

	[Fact]
	public void BackKeyPressesTheBackButtonOnceAndItTellsItsListeners()
	{
		MenuNavigator nav = MenuScene();
		int backs = 0;
		Action listener = () => backs++;
		// OnClick is static, so the listener is removed in finally to keep it from counting in
		// other tests.
		MenuBackButton.OnClick += listener;
		try
		{
			// Escape is held for three frames but gives one click, so a held key does not repeat.
			Input.SetKey(KeyCode.Escape, true);
			EngineLoop.Run(3);
			Assert.Equal(1, backs);
		}
		finally
		{
			MenuBackButton.OnClick -= listener;
		}
	}

	[Fact]
	public void BackOnTheFirstScreenAsksToExitAndYesDisconnects()
	{
		LogIn();
		MenuNavigator nav = MenuScene();
		Assert.True(SocketServer.smartFox.IsConnected);

		nav.backBtn.SimulateClick();
		// The exit confirmation exists right after the click, before any frame runs.
		ConfirmDialog dialog = Assert.Single(OpenDialogs<ConfirmDialog>());
		EngineLoop.Run(20);
		Assert.Equal(DialogBasic.STATE_SHOWED, dialog.state);
		// in the device's language (ru), from the file server's words
		Assert.Equal(("Подтверждение", "Выйти из игры?"), (dialog.header.text, dialog.message.text));

		dialog.yesbutton.SimulateClick();
		Assert.False(SocketServer.smartFox.IsConnected);
		// Yes disconnects the socket and leaves the history untouched.
		Assert.Single(nav.history);
	}

	[Fact]
	public void ExitDialogNoKeepsTheGameAndIOSAsksNothing()
	{
		LogIn();
		MenuNavigator nav = MenuScene();
		nav.backBtn.SimulateClick();
		ConfirmDialog dialog = Assert.Single(OpenDialogs<ConfirmDialog>());
		EngineLoop.Run(20);
		dialog.nobutton.SimulateClick();
		EngineLoop.Run(30);
		Assert.Empty(OpenDialogs<ConfirmDialog>());
		Assert.True(SocketServer.smartFox.IsConnected);

		// With the platform set to IPhonePlayer, back on the first screen opens no exit dialog.
		Application.platform = RuntimePlatform.IPhonePlayer;
		nav.backBtn.SimulateClick();
		EngineLoop.Run(5);
		Assert.Empty(OpenDialogs<ConfirmDialog>());
		Assert.True(SocketServer.smartFox.IsConnected);
	}

	// A tabs bar as the scene holds it: a border, a selector, a separator and buttons each with a sprite, a label and a collider.
	static MenuTabsControl Tabs(int count)
	{
		// The tabs bar sizes itself from tk2dCamera.Instance, so a GUI camera must exist first.
		Add<tk2dCamera>("GUICamera").gameObject.SetActive(true);
		MenuTabsControl tabs = Add<MenuTabsControl>("Tabs");
		tabs.border = Add<tk2dSlicedSprite>("Border", tabs.transform);
		tabs.selector = Add<tk2dSlicedSprite>("Selector", tabs.transform);
		tabs.separator = Add<tk2dSlicedSprite>("Separator", tabs.transform);
		tabs.mask = Add<tk2dUIMask>("Mask", tabs.transform);
		tabs.diableColor = Color.red;
		tabs.buttons = new tk2dUIItem[count];
		for (int i = 0; i < count; i++)
		{
			tabs.buttons[i] = Add<tk2dUIItem>("Tab" + i, tabs.transform);
			tabs.buttons[i].gameObject.AddComponent<BoxCollider>();
			Add<tk2dSlicedSprite>("Sprite", tabs.buttons[i].transform).gameObject.SetActive(true);
			Add<tk2dTextMesh>("Label", tabs.buttons[i].transform).gameObject.SetActive(true);
		}
		foreach (Transform t in tabs.transform)
			t.gameObject.SetActive(true);
		return tabs;
	}

	static Color Label(tk2dUIItem tab)
	{
		return tab.GetComponentInChildren<tk2dTextMesh>().color;
	}

	[Fact]
	public void TabsLayOutTheirButtonsAndAClickSelectsATab()
	{
		MenuScene();
		MenuTabsControl tabs = Tabs(3);
		List<int> selected = new List<int>();
		tabs.OnSelect += i => selected.Add(i);
		tabs.gameObject.SetActive(true);
		EngineLoop.Step();

		// The border spans the screen width taken as twice xMax, minus 96. Each of three colliders
		// gets (width - 6) / 3; for example, an xMax of 512 gives a width of 928 and about 307.33
		// per collider.
		float width = tk2dCamera.Instance.ScreenExtents.xMax * 2 - 96;
		Assert.Equal(width, tabs.border.dimensions.x);
		Assert.True(tabs.buttons[0].transform.localPosition.x < tabs.buttons[1].transform.localPosition.x);
		Assert.True(tabs.buttons[1].transform.localPosition.x < tabs.buttons[2].transform.localPosition.x);
		Assert.Equal((width - 6) / 3, tabs.buttons[1].GetComponent<BoxCollider>().size.x, 3);
		// Three tabs need two active separators, one between each neighbouring pair.
		Assert.Equal(2, tabs.GetComponentsInChildren<tk2dSlicedSprite>().Count(s => s.name.StartsWith("Separator") && s.gameObject.activeSelf));
		// Tab 0 starts selected with the on color and the others use the off color.
		Assert.Equal(tabs.onCollor, Label(tabs.buttons[0]));
		Assert.Equal(tabs.offColor, Label(tabs.buttons[2]));

		Click(tabs.buttons[2]);
		Assert.Equal(new[] { 2 }, selected);
		Assert.Equal(2, tabs.currentIndex);
		// The selector jumps to the clicked tab in the same call, without waiting for a frame.
		Assert.Equal(tabs.buttons[2].transform.localPosition, tabs.selector.transform.localPosition);
		Assert.Equal(tabs.onCollor, Label(tabs.buttons[2]));
		Assert.Equal(tabs.offColor, Label(tabs.buttons[0]));
	}

	[Fact]
	public void TabsIgnoreTheSelectedTabAndClicksWhileTheirMaskCovers()
	{
		MenuScene();
		MenuTabsControl tabs = Tabs(3);
		List<int> selected = new List<int>(), covered = new List<int>();
		// the owner (e.g. ProfileMenuBase) covers the content with the mask on a selection and swaps it under the cover
		tabs.OnSelect += i => { selected.Add(i); tabs.ShowMask(); };
		tabs.OnMaskCover += i => covered.Add(i);
		tabs.gameObject.SetActive(true);
		EngineLoop.Step();

		// Clicking the tab already selected raises nothing.
		Click(tabs.buttons[0]);
		Assert.Empty(selected);

		Click(tabs.buttons[1]);
		// This click arrives while the mask raised on selecting tab 1 still covers, so it is
		// dropped.
		Click(tabs.buttons[2]);
		Assert.Equal(new[] { 1 }, selected);
		Assert.Equal(1, tabs.currentIndex);
		Assert.True(EngineLoop.RunUntil(() => covered.Count == 1, 300));
		Assert.Equal(new[] { 1 }, covered);

		// Once the mask has shrunk to zero width, clicks select again.
		Assert.True(EngineLoop.RunUntil(() => tabs.mask.size.x == 0, 300));
		Click(tabs.buttons[2]);
		Assert.Equal(new[] { 1, 2 }, selected);

		// fewer than two tabs: no bar is laid out and its button selects nothing
		MenuTabsControl single = Tabs(1);
		single.OnSelect += i => selected.Add(i);
		single.gameObject.SetActive(true);
		EngineLoop.Step();
		Click(single.buttons[0]);
		Assert.Equal(new[] { 1, 2 }, selected);
		// A single tab lays out nothing, so the border keeps zero width.
		Assert.Equal(0f, single.border.dimensions.x);
	}

	[Fact]
	public void MenuElementsDisableHidesAScreensPartsAndTheyFollowTheirScreen()
	{
		MenuElements menu = Add<MenuElements>("ShopBaseMenu");
		menu.background = new GameObject("Background").transform;
		menu.background.position = new Vector3(0, 10, 0);
		menu.elements = new[] { new GameObject("Panel").transform };
		menu.elements[0].position = new Vector3(5, 0, 0);
		menu.gameObject.AddComponent<MenuElementsDisable>();
		menu.gameObject.SetActive(true);
		EngineLoop.Step();
		// MenuElementsDisable hides the background and every element at start.
		Assert.False(menu.background.gameObject.activeSelf);
		Assert.False(menu.elements[0].gameObject.activeSelf);

		menu.transform.position = new Vector3(100, 20, 0);
		EngineLoop.Step();
		// Offsets set before start are kept relative to the menu: the panel at (5,0,0) moves to
		// (105,20,0) and the background at (0,10,0) moves to (100,30,0). The next frame adds
		// nothing more.
		Assert.Equal(new Vector3(105, 20, 0), menu.elements[0].position);
		Assert.Equal(new Vector3(100, 30, 0), menu.background.position);
		EngineLoop.Step();
		Assert.Equal(new Vector3(105, 20, 0), menu.elements[0].position);
	}

	[Fact]
	public void PoseControlCarriesItsElementsAndDisableHidesThem()
	{
		MenuPoseControl pose = Add<MenuPoseControl>("ArmoryPose");
		pose.elements = new[] { new GameObject("Weapon").transform, new GameObject("Stats").transform };
		pose.elements[1].position = new Vector3(0, -50, 0);
		pose.gameObject.AddComponent<MenuElementsDisable>();
		pose.gameObject.SetActive(true);
		EngineLoop.Step();
		Assert.All(pose.elements, e => Assert.False(e.gameObject.activeSelf));

		pose.transform.position = new Vector3(-30, 0, 4);
		EngineLoop.Run(2);
		Assert.Equal(new Vector3(-30, 0, 4), pose.elements[0].position);
		// The second element keeps its -50 y offset: (0,-50,0) plus (-30,0,4) gives (-30,-50,4).
		Assert.Equal(new Vector3(-30, -50, 4), pose.elements[1].position);
	}

	[Fact]
	public void MainMenuShowsTheDeliveredUpgradesASecondAfterItOpens()
	{
		LogIn();
		MenuScene();
		// Takes the first weapon that has a part with at least two stages.
		Weapon weapon = Weapons.weapons.First(w => w.parts.Any(p => p.stages.Length > 1));
		WeaponPart part = weapon.parts.First(p => p.stages.Length > 1);
		foreach (WeaponPartStage s in part.stages.Take(2))
		{
			s.purchasingOptions.owned = true;
			s.purchasingOptions.delivered = true;
		}
		// Both stages are owned and delivered, but only stage 0 is marked DELIVERY_SCHEDULED, so
		// only it should be announced.
		WeaponPartStage scheduled = part.stages[0], unscheduled = part.stages[1];
		string key = weapon.GetKey(part.part, scheduled.stage);
		PlayerPrefs.SetInt(key, DeliveryNotificator.DELIVERY_SCHEDULED);
		Add<DeliveryNotificator>("DeliveryNotificator").gameObject.SetActive(true);
		EngineLoop.Step();

		Add<MainMenuElements>("MainMenuElements").gameObject.SetActive(true);
		EngineLoop.Run(40);
		// Forty frames after MainMenuElements starts, no message is shown yet. It appears within
		// the next twenty.
		Assert.Empty(OpenDialogs<MessageGirl02Dialog>());
		EngineLoop.Run(20);
		MessageGirl02Dialog dialog = Assert.Single(OpenDialogs<MessageGirl02Dialog>());
		Assert.Equal(weapon.DeliveryMessage(part.part, scheduled.stage), dialog.message.text);
		Assert.Contains(" " + scheduled.stage + " ", dialog.message.text);
		// The key moves from scheduled to showed, while the unscheduled stage's key stays 0.
		Assert.Equal(DeliveryNotificator.DELIVERY_SHOWED, PlayerPrefs.GetInt(key));
		Assert.Equal(0, PlayerPrefs.GetInt(weapon.GetKey(part.part, unscheduled.stage)));
	}

	static InfoMessage Campaign(int id, string text)
	{
		ISFSObject o = new SFSObject();
		o.PutInt("id", id);
		// The campaign began a minute ago and ends in 2 hours 30 seconds. Its text key is "text_"
		// plus the current language code in upper case.
		o.PutLong("start", Util.GetUTCUnixTimeSecsLikeInt() - 60);
		o.PutLong("end", Util.GetUTCUnixTimeSecsLikeInt() + 2 * 3600 + 30);
		o.PutUtfString("text_" + Localization.GetCurrentLanguage().ToUpper(), text);
		return new InfoMessage(o);
	}

	static MenuCampaignButton CampaignButton()
	{
		MenuCampaignButton button = Button<MenuCampaignButton>("CampaignButton");
		button.value = Add<tk2dTextMesh>("Value", button.transform);
		button.valueTime = Add<tk2dTextMesh>("ValueTime", button.transform);
		button.value.gameObject.SetActive(true);
		button.valueTime.gameObject.SetActive(true);
		button.gameObject.SetActive(true);
		return button;
	}

	[Fact]
	public void CampaignButtonShowsTheTimeLeftAndTheMessagesOnceAndOnClick()
	{
		LogIn();
		MenuScene();
		ServerData.info_messages = new List<InfoMessage> { Campaign(7, "Double dollars weekend") };
		MenuCampaignButton button = CampaignButton();
		EngineLoop.Run(2);
		Assert.True(button.gameObject.activeSelf);
		// Depending on whether a second boundary passes during the two frames, the time left reads
		// 2:00:30 or 2:00:29.
		Assert.Matches("^" + Localization.GetTranslationForWord(Localization.GetWord("CAMPAIGN_BUTTON_TIME")) + " 2:00:(29|30)$", button.valueTime.text);
		Assert.Empty(OpenDialogs<MessageGirl02Dialog>());

		EngineLoop.Run(60);
		MessageGirl02Dialog dialog = Assert.Single(OpenDialogs<MessageGirl02Dialog>());
		Assert.Equal("Double dollars weekend", dialog.message.text);
		// Once auto-shown, the message id is stored in shown_messages so it is not shown again by
		// itself.
		Assert.Equal("7", PlayerPrefs.GetString("shown_messages"));
		dialog.okbutton.SimulateClick();
		EngineLoop.Run(30);
		Assert.Empty(OpenDialogs<MessageGirl02Dialog>());

		Click(button);
		// A click opens the message again at once, even though it was already shown.
		Assert.Equal("Double dollars weekend", Assert.Single(OpenDialogs<MessageGirl02Dialog>()).message.text);
	}

	[Fact]
	public void CampaignButtonSkipsShownAndEmptyMessagesAndHidesWithoutMessages()
	{
		LogIn();
		MenuScene();
		// Message 7 is marked as shown and message 8 has empty text, so neither opens a dialog and
		// the stored list is unchanged.
		PlayerPrefs.SetString("shown_messages", "7");
		ServerData.info_messages = new List<InfoMessage> { Campaign(7, "Seen before"), Campaign(8, "") };
		MenuCampaignButton button = CampaignButton();
		EngineLoop.Run(70);
		Assert.True(button.gameObject.activeSelf);
		Assert.Empty(OpenDialogs<MessageGirl02Dialog>());
		Assert.Equal("7", PlayerPrefs.GetString("shown_messages"));

		// Emptying the list hides the time left within one frame. A campaign with empty text
		// brings it back.
		ServerData.info_messages = new List<InfoMessage>();
		EngineLoop.Step();
		Assert.False(button.valueTime.gameObject.activeInHierarchy);

		ServerData.info_messages = new List<InfoMessage> { Campaign(9, "") };
		EngineLoop.Step();
		Assert.True(button.valueTime.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BattleResultsFromTheServerAreOpenedOnEnteringTheMenuOnce()
	{
		LogIn();
		ISFSObject results = new SFSObject();
		results.PutBool("iswin", true);
		results.PutInt("dollars", 350);
		results.PutInt("kills", 4);
		GameServer.Push("gamebattleresults", results);
		EngineLoop.Run(5);
		// Within five frames of the pushed message, its values are in the BattleResults statics.
		Assert.Equal(350, BattleResults.dollars);

		MenuNavigator nav = MenuScene();
		Add<ForcedNavigator>("ForcedNavigator").gameObject.SetActive(true);
		EngineLoop.Step();
		Settle(nav);
		// ForcedNavigator opens the results over MainMenu, which stays at the bottom of the
		// history, hidden.
		Assert.Equal("BattleResultsMenu", Current(nav).name);
		Assert.True(Shown(Current(nav)));
		Assert.True(Hidden(nav.history[0]));

		// the next visit of the menu (no new battle) stays on the main menu
		Application.LoadLevel("Menu");
		EngineLoop.Step();
		nav = MenuScene();
		Add<ForcedNavigator>("ForcedNavigator").gameObject.SetActive(true);
		EngineLoop.Step();
		Settle(nav);
		Assert.Equal("MainMenu", Current(nav).name);
		Assert.Single(nav.history);
	}

	[Fact]
	public void LoadLevelButtonLoadsItsLevel()
	{
		MenuNavigator nav = MenuScene();
		LoadLevelButton button = Button<LoadLevelButton>("PlayButton");
		button.levelName = "Matchmaking";
		button.gameObject.SetActive(true);
		EngineLoop.Step();

		Click(button);
		EngineLoop.Step();
		Assert.Equal("Matchmaking", Application.loadedLevelName);
		// Loading Matchmaking removes the Menu scene's objects, the navigator among them.
		Assert.Null(GameObject.Find("MenuNavigator"));
	}
}
