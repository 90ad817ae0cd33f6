using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// Browsing the armory in 3D: the bottom item list, the weapon/helmet preview blocks with their arrows and full screen,
// the models loaded from the file server behind a loader, their rotation by drag, and the lock on the helmet buttons.
public class ArmoryPreviewTests : IDisposable
{
	/// <summary>
	/// Read when xUnit builds the instance for a test, before the constructor switches to the
	/// mouse, so it holds the input kind left by whatever ran before. Dispose puts that back.
	/// </summary>
	readonly SniperArena.InputType inputType = SniperArena.inputType;

	public ArmoryPreviewTests()
	{
		Scene.Reset();
		SniperArena.inputType = SniperArena.InputType.mouse;
		SniperArena.currentItem = SniperArena.Items.weapon;
	}

	// the input kind and the browsed item are static: back as they were for the next tests
	public void Dispose()
	{
		SniperArena.inputType = inputType;
		SniperArena.currentItem = SniperArena.Items.weapon;
		Scene.Reset();
	}

	static void LogIn()
	{
		Scene.LogIn();
		// The input kind is set again after the login, so each test begins with the mouse whatever
		// the login leaves.
		SniperArena.inputType = SniperArena.InputType.mouse;
	}

	// The GUI camera (tk2d's camera maps one unit to a pixel: the engine stand-in's camera gets that by its scale) and the UI manager.
	static void GuiCamera()
	{
		Add<tk2dUIManager>("UIManager").gameObject.SetActive(true);
		tk2dCamera camera = Add<tk2dCamera>("GUICamera");
		camera.gameObject.AddComponent<Camera>();
		camera.transform.localScale = new Vector3(Screen.height, Screen.height, 1);
		camera.gameObject.SetActive(true);
	}

	// The host's finger held on an item: tk2d raises the item's down events now and the up events at Release
	// (SimulateClick raises down, up and click at once, with no frame between).
	static void Press(tk2dUIItem item, Vector2 at)
	{
		// A press on a disabled or hidden item would raise events no real finger could.
		Assert.True(item.enabled && item.gameObject.activeInHierarchy);
		// This is finger 0, as in every touch the helpers feed later, so those moves are read as
		// this finger's and not as a second finger.
		item.Touch = new tk2dUITouch { fingerId = 0, position = at };
		Raise(item, "OnDown");
		Raise(item, "OnDownUIItem", item);
	}

	static void Release(tk2dUIItem item)
	{
		Raise(item, "OnUp");
		Raise(item, "OnUpUIItem", item);
	}

	static void Touch(float x, TouchPhase phase)
	{
		// The finger is kept at the same height as the presses (60), so it stays on the item's
		// row.
		Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(x, 60), phase = phase } };
	}

	// A finger put on the item at one x, moved a pixel a frame to the other and lifted.
	static void Swipe(tk2dUIItem item, int from, int to)
	{
		Press(item, new Vector2(from, 60));
		// The bound is one step past the target, so the first Moved frame is at the start and the
		// last is on the target itself. From 640 to 644 that is five frames, at 640, 641, 642, 643
		// and 644. Equal ends make the sign zero and the loop never runs, so only the end touch is
		// sent.
		for (int x = from; x != to + Math.Sign(to - from); x += Math.Sign(to - from))
		{
			Touch(x, TouchPhase.Moved);
			EngineLoop.Step();
		}
		Touch(to, TouchPhase.Ended);
		Release(item);
	}

	// ---- the bottom item list ----

	// The armory's bottom list (BottomScroll with its selector): one button a weapon of the login data,
	// padded with empty slots to the five the selector needs; the selected item is reported by OnPoseChange.
	static BottomScroll WeaponList(List<string> selected)
	{
		GuiCamera();
		BottomScroll list = Add<BottomScroll>("BottomNavigator");
		list.useSelector = true;
		list.switchSpeed = 5;
		list.border = Child<tk2dSlicedSprite>(list.transform, "Border");
		list.separator = Node(list.transform.parent, "Separator");
		list.selector = Node(list.transform, "Selector");
		list.selector.AddComponent<Animator>();
		list.selector.AddComponent<BoxCollider>();
		list.selector.AddComponent<tk2dUIItem>();
		string[] names = { "ORSIS", "SR25", "DSR50", "EmptyBtn", "EmptyBtn" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject button = Node(list.transform, names[i]);
			button.tag = "BottomBtn";
			button.AddComponent<BoxCollider>();
			// ORSIS, SR25 and DSR50 get weapon types 1, 2 and 3. The empty slots get -1.
			button.AddComponent<MenuArmoryWeaponButton>().weaponType = i < 3 ? i + 1 : -1;
			Child<tk2dSlicedSprite>(button.transform, "Fill");
			Child<tk2dSprite>(button.transform, "Icon");
		}
		// the armory listens here (MenuArmory.OnBottomItemSelect)
		list.OnPoseChange += t => selected.Add(t.name.Replace("(Clone)", string.Empty));
		list.gameObject.SetActive(true);
		EngineLoop.Step();
		// The list is sent to weapon type 1 (ORSIS) only after its first frame has run. The 60
		// frames after it let the move end.
		list.GoToWeaponElement(1);
		EngineLoop.Run(60);
		return list;
	}

	// The button the selector frame stands on (the selector is the list's fixed middle slot).
	static string UnderSelector(BottomScroll list)
	{
		float x = list.selector.transform.position.x;
		// Single throws unless exactly one button lies within a pixel of the selector, so a list
		// stopped between two slots fails here.
		Transform under = list.elements.Single(e => Mathf.Abs(e.position.x - x) < 1f);
		return under.name.Replace("(Clone)", string.Empty);
	}

	[Fact]
	public void DraggingTheItemListByMouseOrByTouchScrollsToTheNeighbourItem()
	{
		List<string> selected = new List<string>();
		BottomScroll list = WeaponList(selected);
		Assert.Equal("ORSIS", UnderSelector(list));
		Assert.Equal("ORSIS", selected.Last());
		selected.Clear();
		float start = list.transform.position.x;
		tk2dUIItem selector = list.selector.GetComponent<tk2dUIItem>();

		// the mouse drags the list left: the next weapon comes under the selector
		Press(selector, new Vector2(640, 60));
		Input.SetAxis("Mouse X", -2);
		EngineLoop.Run(3);
		Input.SetAxis("Mouse X", 0);
		Release(selector);
		EngineLoop.Run(60);
		Assert.Equal("SR25", UnderSelector(list));
		Assert.Equal(new[] { "SR25" }, selected);
		// One slot is 256 units: the drag moved the list exactly one slot left.
		Assert.Equal(start - 256, list.transform.position.x, 1);

		// a finger swipes it right: back to the first weapon
		SniperArena.inputType = SniperArena.InputType.mobile;
		// Four pixels to the right are enough to go back one slot.
		Swipe(selector, 640, 644);
		EngineLoop.Run(60);
		Assert.Equal("ORSIS", UnderSelector(list));
		Assert.Equal(new[] { "SR25", "ORSIS" }, selected);
		Assert.Equal(start, list.transform.position.x, 1);
	}

	[Fact]
	public void ClickingBesideTheSelectorStepsOneOrTwoItemsSkipsEmptySlotsAndGoesRound()
	{
		List<string> selected = new List<string>();
		BottomScroll list = WeaponList(selected);
		selected.Clear();
		tk2dUIItem selector = list.selector.GetComponent<tk2dUIItem>();

		// the far right slot: two items on
		Input.mousePosition = new Vector3(1200, 60, 0);
		selector.SimulateClick();
		EngineLoop.Run(60);
		Assert.Equal("DSR50", UnderSelector(list));

		// the near right slot: one on, over the two empty slots, round to the first weapon
		Input.mousePosition = new Vector3(900, 60, 0);
		selector.SimulateClick();
		// This gets 100 frames, as the move crosses the empty slots.
		EngineLoop.Run(100);
		Assert.Equal("ORSIS", UnderSelector(list));

		// the near left slot: one back, over the empty slots again
		Input.mousePosition = new Vector3(400, 60, 0);
		selector.SimulateClick();
		EngineLoop.Run(100);
		Assert.Equal("DSR50", UnderSelector(list));
		// Only weapons are reported: the empty slots passed over add nothing.
		Assert.Equal(new[] { "SR25", "DSR50", "ORSIS", "DSR50" }, selected);

		// the middle slot (the selected item) moves nothing
		Input.mousePosition = new Vector3(640, 60, 0);
		selector.SimulateClick();
		EngineLoop.Run(60);
		Assert.Equal("DSR50", UnderSelector(list));
		// The count is still four: the middle slot reports no selection.
		Assert.Equal(4, selected.Count);
	}

	// ---- the 3D models ----

	// The weapon's 3D place: MenuWeaponLoaded with the armory's position and size presets for ORSIS (type 1),
	// its loader and the loader's control.
	static MenuWeaponLoaded WeaponModel(Transform parent)
	{
		MenuWeaponLoaded loaded = Add<MenuWeaponLoaded>("WeaponLoaded", parent);
		loaded.loadingBundle = Child<LoadingBundle>(loaded.transform.parent, "WeaponLoadingBundle");
		loaded.loader = Node(loaded.transform.parent, "Loader", false);
		MenuArmoryPosCorrection position = loaded.gameObject.AddComponent<MenuArmoryPosCorrection>();
		position.menuWeaponLoaded = loaded;
		position.scaleWeapons = new[] { new MenuArmoryPosCorrection.ScaleWeapons { weaponType = 1, localPosition = new Vector3(-4, 1, 0) } };
		MenuArmorySizeCorrection size = loaded.gameObject.AddComponent<MenuArmorySizeCorrection>();
		size.menuWeaponLoaded = loaded;
		size.scaleWeapons = new[] { new MenuArmorySizeCorrection.ScaleWeapons { weaponType = 1, localScale = new Vector3(2, 2, 2) } };
		Child<MenuWeaponLoadingGameObjectControl>(loaded.transform.parent, "LoaderControl").loadinggameobgect = loaded.loader;
		loaded.gameObject.SetActive(true);
		return loaded;
	}

	// The helmet's 3D place: MenuHelmetsLoaded and its HelmetController.
	static MenuHelmetsLoaded HelmetModel(Transform parent)
	{
		MenuHelmetsLoaded loaded = Add<MenuHelmetsLoaded>("HelmetsLoaded", parent);
		loaded.loadingBundle = Child<LoadingBundle>(loaded.transform.parent, "HelmetLoadingBundle");
		loaded.loader = Node(loaded.transform.parent, "HelmetLoader");
		loaded.helmetcontroller = Child<HelmetController>(loaded.transform, "HelmetController");
		loaded.gameObject.SetActive(true);
		return loaded;
	}

	static GameObject Shown(Transform place)
	{
		// SingleOrDefault returns null while no child is active and throws if two are, so a stale
		// model left beside the new one fails the test.
		return place.Cast<Transform>().Select(t => t.gameObject).SingleOrDefault(g => g.activeSelf);
	}

	[Fact]
	public void WeaponAndHelmetModelsLoadFromTheFileServerWhileALoaderShows()
	{
		LogIn();
		Weapon orsis = Weapons.GetActiveWeapon();
		Assert.Equal(1, orsis.camo_type);
		// There is no model before the switch, so the one found later came from the file server in
		// this test.
		Assert.Null(orsis.bundleOptions.model);
		Transform menu3D = new GameObject("Menu3D").transform;
		MenuWeaponLoaded weapon = WeaponModel(menu3D);
		MenuHelmetsLoaded helmet = HelmetModel(menu3D);

		weapon.SwitchWeapon(orsis.type, orsis.camo_type);
		helmet.helmetcontroller.SwitchHelmet(1, 0, 0, 0);
		// One frame on, the loader shows and no model does yet.
		EngineLoop.Step();
		Assert.True(weapon.loader.activeSelf);
		Assert.Null(Shown(weapon.transform));

		Assert.True(EngineLoop.RunUntil(() => Shown(weapon.transform) != null && Shown(helmet.helmetcontroller.transform) != null, 200));
		GameObject model = Shown(weapon.transform);
		Assert.Equal("ORSIS", model.name);
		Assert.Equal(new Vector3(-4, 1, 0), model.transform.localPosition);
		Assert.Equal(new Vector3(2, 2, 2), model.transform.localScale);
		Assert.NotNull(orsis.bundleOptions.model);
		Assert.Contains(Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, 1, 1).tex2D, t => t.name == "cam01");
		Assert.Equal("RECON(Clone)", Shown(helmet.helmetcontroller.transform).name);
		Assert.Same(helmet.helmetcontroller.currentHelmet, Shown(helmet.helmetcontroller.transform));
		// The loader is given 30 more frames after the models appear before it is checked hidden.
		EngineLoop.Run(30);
		Assert.False(weapon.loader.activeSelf);
		Assert.False(WeaponDownloader.Instance.IsLoading() || WeaponCamoDownloader.Instance.IsLoading() || helmet.helmetcontroller.IsLoading());
	}

	[Fact]
	public void AModelMissingOnTheFileServerKeepsTheLoaderAndTheNextChoiceStillLoads()
	{
		LogIn();
		// SR25 worn, under a name the file server has no model for
		Weapon sr25 = Weapons.GetWeaponViaType(2);
		// SR25 is renamed so the file server has no model under its name, and the worn flag moves
		// from the active weapon to SR25.
		sr25.name = "M200";
		Weapons.GetActiveWeapon().purchasingOptions.active = false;
		sr25.purchasingOptions.active = true;
		Transform menu3D = new GameObject("Menu3D").transform;
		MenuWeaponLoaded weapon = WeaponModel(menu3D);

		weapon.SwitchWeapon(2, 0);
		EngineLoop.Run(60);
		Assert.Null(sr25.bundleOptions.model);
		Assert.Null(Shown(weapon.transform));
		Assert.True(weapon.loader.activeSelf);
		// The failed load no longer holds the downloader, which the next switch needs.
		Assert.False(WeaponDownloader.Instance.IsLoading());

		// the downloader is free again: another weapon loads
		weapon.SwitchWeapon(3, 0);
		Assert.True(EngineLoop.RunUntil(() => Shown(weapon.transform) != null, 200));
		Assert.Equal("DSR50", Shown(weapon.transform).name);
	}

	// ---- rotating the model ----

	// The touch area over the 3D model (a tk2dUIItem with Menu3DElementInputRotate) and the model it turns.
	static Menu3DElementInputRotate Rotator(out Transform model, out GameObject loader)
	{
		GuiCamera();
		model = new GameObject("Model").transform;
		loader = Node(null, "Loader", false);
		Menu3DElementInputRotate rotate = Add<Menu3DElementInputRotate>("ModelTouchArea");
		rotate.gameObject.AddComponent<BoxCollider>();
		rotate.gameObject.AddComponent<tk2dUIItem>();
		rotate.element = model;
		rotate.loader = loader;
		rotate.gameObject.SetActive(true);
		EngineLoop.Step();
		return rotate;
	}

	static void Drag(Menu3DElementInputRotate area, string axis, float perFrame, int frames)
	{
		tk2dUIItem item = area.GetComponent<tk2dUIItem>();
		Press(item, new Vector2(640, 360));
		for (int i = 0; i < frames; i++)
		{
			Input.SetAxis(axis, perFrame);
			EngineLoop.Step();
		}
		Input.SetAxis(axis, 0);
		Release(item);
	}

	// The model's turn about the vertical axis, in degrees (-180..180).
	static float Yaw(Transform model)
	{
		float y = model.localRotation.eulerAngles.y;
		// eulerAngles give 0..360, and anything above 180 is read as negative, so 297.5 becomes
		// -62.5.
		return y > 180 ? y - 360 : y;
	}

	static float Pitch(Transform model)
	{
		float x = model.localRotation.eulerAngles.x;
		return x > 180 ? x - 360 : x;
	}

	[Fact]
	public void DraggingTheModelByMouseOrFingerTurnsItAndLeftAloneItTurnsSlowly()
	{
		Menu3DElementInputRotate area = Rotator(out Transform model, out GameObject loader);

		// the mouse drags right by 20 frames of 1: the model turns 62.5 degrees to the left
		Drag(area, "Mouse X", 1, 20);
		EngineLoop.Run(100);
		Assert.InRange(Yaw(model), -63f, -62f);

		// a finger drags left: it turns back past the start
		SniperArena.inputType = SniperArena.InputType.mobile;
		tk2dUIItem item = area.GetComponent<tk2dUIItem>();
		Press(item, new Vector2(640, 360));
		for (int i = 0; i < 20; i++)
		{
			Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640 - 20 * i, 360), deltaPosition = new Vector2(-20, 0), phase = TouchPhase.Moved } };
			EngineLoop.Step();
		}
		// All fingers are lifted before the release, so no touch is left for the following frames.
		Input.touches = new Touch[0];
		Release(item);
		EngineLoop.Run(100);
		float turned = Yaw(model);
		// The model is back past its start by no more than 30 degrees.
		Assert.InRange(turned, 0f, 30f);

		// three seconds untouched: it turns on by itself, slowly
		EngineLoop.Run(100);
		Assert.InRange(Yaw(model) - turned, 5f, 40f);
	}

	[Fact]
	public void WhileTheLoaderShowsDraggingTurnsNothingAndTheTiltStopsAtItsLimitAndLevelsWhenLeftAlone()
	{
		Menu3DElementInputRotate area = Rotator(out Transform model, out GameObject loader);

		loader.SetActive(true);
		Drag(area, "Mouse X", 1, 20);
		EngineLoop.Run(100);
		// While the loader is active, the drag turns nothing.
		Assert.Equal(0f, Yaw(model), 3);

		loader.SetActive(false);
		Drag(area, "Mouse Y", 10, 20);
		EngineLoop.Run(100);
		// Twenty frames of 10 would tilt far more, but the tilt stops at 45 degrees. A vertical
		// drag leaves the yaw untouched.
		Assert.Equal(45f, Pitch(model), 1);
		Assert.Equal(0f, Yaw(model), 3);

		EngineLoop.Run(150);
		// Left alone for 150 more frames, the tilt comes back to level.
		Assert.InRange(Pitch(model), -1f, 1f);
	}

	// ---- the preview: weapon and helmet blocks, arrows, full screen ----

	class Preview
	{
		public PreviewMenuElements elements;
		public GameObject weapon, helmet;
		public PreviewMenuSwitch arrows;
		public Transform top, bottom;
	}

	// One preview block (the scene's weapon or helmet block): its header, description, border (the touch area that turns
	// the model), fill, full screen button, and the 3D model's place (ModelBlock/Element3D/<loaded>).
	static GameObject Block(Transform preview, string name, SniperArena.Items item, Preview p)
	{
		// The block is built inactive and switched on at the end, so its components wake only once
		// every reference below is set.
		GameObject block = Node(preview, name, false);
		block.AddComponent<ItemTypes>().item = item;
		tk2dTextMesh header = Child<tk2dTextMesh>(block.transform, "Header");
		header.gameObject.AddComponent<PreviewMenuHeader>();
		// This is the middle block's header place and size. A block moved aside has its header
		// elsewhere (the weapon's goes to -246, 70).
		header.transform.localPosition = new Vector3(0, 465, 0);
		header.scale = new Vector3(1.65f, 1.65f, 1);
		tk2dTextMesh description = Child<tk2dTextMesh>(block.transform, "Description");
		tk2dSlicedSprite border = Child<tk2dSlicedSprite>(block.transform, "Border");
		// This is the border's own size. Full screen changes it, and Escape must give it back, as
		// the zoom test checks.
		border.gameObject.AddComponent<BoxCollider>().size = new Vector3(700, 180, 1);
		border.gameObject.AddComponent<tk2dUIItem>();
		Child<PreviewMenuFill>(block.transform, "Fill").gameObject.AddComponent<tk2dSlicedSprite>().gameObject.AddComponent<MeshRenderer>().enabled = false;
		GameObject modelBlock = Node(block.transform, "ModelBlock");
		Transform element3D = Node(modelBlock.transform, "Element3D").transform;
		// The loader starts hidden. Both the rotate area and the weapon loader use it, and while
		// it shows the drag turns nothing.
		Node(block.transform, "Loader").SetActive(false);

		Menu3DElementInputRotate rotate = border.gameObject.AddComponent<Menu3DElementInputRotate>();
		rotate.element = element3D;
		rotate.loader = block.transform.FindChild("Loader").gameObject;

		PreviewMenuFullscreen fullscreen = Child<PreviewMenuFullscreen>(block.transform, "FullScreenBtn");
		fullscreen.gameObject.AddComponent<BoxCollider>();
		fullscreen.gameObject.AddComponent<tk2dUIItem>();
		Child<tk2dSlicedSprite>(fullscreen.transform, "Border").gameObject.AddComponent<MeshRenderer>();
		Child<tk2dSprite>(fullscreen.transform, "Icon").gameObject.AddComponent<MeshRenderer>();
		fullscreen.topMenuControl = p.top;
		fullscreen.bottomMenuControl = p.bottom;
		fullscreen.header = header.gameObject;
		Set(fullscreen, "m_Description", description.gameObject);
		fullscreen.elementBorder = border;
		fullscreen.fadeTime = 0.3f;
		fullscreen.fullScreenTime = 10;
		fullscreen.element3D = element3D;
		// This is the scale full screen gives the model. Leaving full screen brings it back to
		// one.
		fullscreen.element3Dscale = new Vector3(2, 2, 2);
		fullscreen.inputRotate = rotate;
		fullscreen.borderColor = Color.white;

		if (item == SniperArena.Items.weapon)
		{
			PreviewMenuWeaponLinks links = block.AddComponent<PreviewMenuWeaponLinks>();
			links.weaponsLoading = Child<LoadingBundle>(block.transform, "WeaponsLoading");
			links.modelblock = modelBlock;
			links.camoblock = Node(block.transform, "CamoBlock");
			links.weaponLoaded = Child<MenuWeaponLoaded>(element3D, "WeaponLoaded");
			links.weaponLoaded.loadingBundle = links.weaponsLoading;
			links.weaponLoaded.loader = rotate.loader;
			links.posCorrection = links.weaponLoaded.gameObject.AddComponent<MenuPreviewWeaponPosCorrection>();
			links.posCorrection.presets = new[] { new MenuPreviewWeaponPosCorrection.Preset { weaponType = 1, position = new Vector3(-3, 1, 0) } };
			links.posScale = links.weaponLoaded.gameObject.AddComponent<MenuPreviewWeaponSizeCorrection>();
			links.posScale.presets = new[] { new MenuPreviewWeaponSizeCorrection.Preset { weaponType = 1, localScale = new Vector3(0.8f, 0.8f, 0.8f) } };
			Set(links, "m_WeaponDescription", description);
		}
		else
		{
			PreviewMenuHelmetLinks links = block.AddComponent<PreviewMenuHelmetLinks>();
			links.helmetsLoading = Child<LoadingBundle>(block.transform, "HelmetsLoading");
			links.helmetsLoaded = Child<MenuHelmetsLoaded>(element3D, "HelmetsLoaded");
			links.helmetsLoaded.loadingBundle = links.helmetsLoading;
			links.helmetsLoaded.loader = rotate.loader;
			links.helmetsLoaded.helmetcontroller = Child<HelmetController>(links.helmetsLoaded.transform, "HelmetController");
			Set(links, "m_HelmetDescription", description);
		}
		block.SetActive(true);
		return block;
	}

	static tk2dUIItem Arrow(Transform arrows, string name)
	{
		tk2dUIItem arrow = Child<tk2dUIItem>(arrows, name);
		arrow.gameObject.AddComponent<BoxCollider>();
		Child<tk2dSprite>(arrow.transform, "Arrow");
		return arrow;
	}

	// The preview menu as the Menu scene holds it (the top and bottom menus beside it): PreviewMenuElements with
	// MenuPrevewSwitchControl, the helmet block (left), the weapon block (middle) and the arrows. The navigator shows it
	// after the scene start: hidden and shown again, the middle block loads its model. The scene's DeliveryNotificator
	// is checked a second after each showing.
	static Preview PreviewMenu()
	{
		GuiCamera();
		Add<DeliveryNotificator>("DeliveryNotificator").gameObject.SetActive(true);
		Preview p = new Preview { top = new GameObject("TopMenu").transform, bottom = new GameObject("BottomMenu").transform };
		p.bottom.localPosition = new Vector3(0, -300, 0);
		p.elements = Add<PreviewMenuElements>("Preview");
		p.elements.gameObject.AddComponent<MenuPrevewSwitchControl>();
		p.elements.switchSpeed = 10;
		p.helmet = Block(p.elements.transform, "HelmetBlock", SniperArena.Items.helmet, p);
		p.weapon = Block(p.elements.transform, "WeaponBlock", SniperArena.Items.weapon, p);
		p.elements.helmet = p.helmet;
		p.elements.weapon = p.weapon;
		p.elements.pmwl = p.weapon.GetComponent<PreviewMenuWeaponLinks>();
		p.elements.pmhl = p.helmet.GetComponent<PreviewMenuHelmetLinks>();
		p.elements.loadingweaponbundle = p.elements.pmwl.weaponsLoading;
		p.elements.loadinghelmetbundle = p.elements.pmhl.helmetsLoading;
		p.elements.loadingweaponcamobundle = Child<LoadingBundle>(p.elements.transform.parent, "WeaponCamoLoading");
		p.elements.control3Dobjects = Child<MenuPreview3dObjects>(p.elements.transform.parent, "Preview3DObjects");
		p.elements.control3Dobjects.elements = new[] { new MenuPreview3dObjects.PreviewElement3D() };
		p.arrows = Add<PreviewMenuSwitch>("SwitchBtns", p.elements.transform);
		p.arrows.leftBtn = Arrow(p.arrows.transform, "LeftBtn");
		p.arrows.rightBtn = Arrow(p.arrows.transform, "RightBtn");
		p.arrows.fadeTime = 0.3f;
		p.arrows.gameObject.SetActive(true);
		p.elements.switchBtns = p.arrows;
		p.elements.gameObject.SetActive(true);
		EngineLoop.Step();
		p.elements.gameObject.SetActive(false);
		p.elements.gameObject.SetActive(true);
		return p;
	}

	static Transform Middle(Preview p)
	{
		return p.elements.GetElements()[1].transform;
	}

	static GameObject WeaponShown(GameObject block)
	{
		return Shown(block.GetComponent<PreviewMenuWeaponLinks>().weaponLoaded.transform);
	}

	static GameObject HelmetShown(GameObject block)
	{
		return Shown(block.GetComponent<PreviewMenuHelmetLinks>().helmetsLoaded.helmetcontroller.transform);
	}

	static tk2dTextMesh Text(GameObject block, string name)
	{
		return block.transform.FindChild(name).GetComponent<tk2dTextMesh>();
	}

	// Runs a block's slide to its end.
	static void Slide()
	{
		EngineLoop.Run(120);
	}

	[Fact]
	public void ThePreviewArrowsSwitchBetweenTheWeaponAndTheHelmetAndFullScreenEnlargesTheModel()
	{
		LogIn();
		Helmets.GetActiveHelmet().purchasingOptions.active = false;
		Helmet recon = Helmets.GetHelmetViaType(1);
		recon.purchasingOptions.active = true;
		Weapon orsis = Weapons.GetActiveWeapon();
		Preview p = PreviewMenu();

		// the weapon in the middle: its model, placed and sized for its type, its name; the helmet's name on its block
		Assert.True(EngineLoop.RunUntil(() => WeaponShown(p.weapon) != null, 200));
		Assert.Equal("ORSIS", WeaponShown(p.weapon).name);
		Transform weaponLoaded = p.weapon.GetComponent<PreviewMenuWeaponLinks>().weaponLoaded.transform;
		Assert.Equal(new Vector3(-3, 1, 0), weaponLoaded.localPosition);
		Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), weaponLoaded.localScale);
		// The description joins the name and the rank points bonus. The NotEmpty checks after
		// these equalities keep them from passing on empty names.
		Assert.Equal(orsis.GetLocalizedName() + orsis.rankpointsBonus(), Text(p.weapon, "Description").text);
		Assert.NotEmpty(orsis.GetLocalizedName());
		Assert.Equal(recon.GetLocalizedName(), Text(p.helmet, "Description").text);
		Assert.NotEmpty(recon.GetLocalizedName());
		Assert.Equal(0, Middle(p).position.x, 1);
		Assert.Same(p.weapon.transform, Middle(p));

		// the left arrow: the helmet block slides to the middle and shows the worn helmet
		p.arrows.leftBtn.SimulateClick();
		// The item changes at the click, before the slide ends.
		Assert.Equal(SniperArena.Items.helmet, SniperArena.currentItem);
		Slide();
		Assert.Same(p.helmet.transform, Middle(p));
		Assert.Equal(0, p.helmet.transform.position.x, 1);
		Assert.True(EngineLoop.RunUntil(() => HelmetShown(p.helmet) != null, 200));
		Assert.Equal("RECON(Clone)", HelmetShown(p.helmet).name);
		Assert.True(Vector3.Distance(new Vector3(0, 465, 0), Text(p.helmet, "Header").transform.localPosition) < 1);
		Assert.True(Vector3.Distance(new Vector3(-246, 70, 0), Text(p.weapon, "Header").transform.localPosition) < 1);
		List<GameObject> blocks = p.elements.GetElements();
		// Both side blocks lie more than 700 from the centre, at the same height and depth.
		Assert.True(blocks[0].transform.position.x < -700 && blocks[2].transform.position.x > 700);
		Assert.Equal(blocks[2].transform.localPosition.y, blocks[0].transform.localPosition.y);
		Assert.Equal(blocks[2].transform.localPosition.z, blocks[0].transform.localPosition.z);
		// Only two blocks are built, but three carry ItemTypes: the elements hold a third so each
		// side of the middle has a block. Three after the switch means no block was added or lost.
		Assert.Equal(3, p.elements.transform.Cast<Transform>().Count(t => t.GetComponent<ItemTypes>() != null));
		// After the slide, both arrows take clicks again.
		Assert.True(p.arrows.leftBtn.collider.enabled && p.arrows.rightBtn.collider.enabled);

		// the right arrow: back to the weapon
		p.arrows.rightBtn.SimulateClick();
		Assert.Equal(SniperArena.Items.weapon, SniperArena.currentItem);
		Slide();
		Assert.Same(p.weapon.transform, Middle(p));
		Assert.Equal(0, p.weapon.transform.position.x, 1);
		Assert.Equal("ORSIS", WeaponShown(p.weapon).name);

		// full screen: the other blocks, the arrows, the header and description go, the top and bottom menus move out,
		// the model grows; and back
		PreviewMenuFullscreen fullscreen = p.weapon.GetComponentInChildren<PreviewMenuFullscreen>();
		Transform element3D = fullscreen.element3D;
		fullscreen.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(60);
		Assert.False(p.arrows.gameObject.activeSelf || Text(p.weapon, "Header").gameObject.activeSelf || Text(p.weapon, "Description").gameObject.activeSelf);
		Assert.All(p.elements.GetElements().Where(b => b != p.weapon), b => Assert.False(b.activeSelf));
		// Full screen lifts the top menu by 165 and sinks the bottom one by 255, from -300 to
		// -555.
		Assert.Equal(165, p.top.localPosition.y);
		Assert.Equal(-555, p.bottom.localPosition.y);
		Assert.Equal(new Vector3(2, 2, 2), element3D.localScale);
		// The UI takes input again once the fade is over.
		Assert.True(tk2dUIManager.Instance.InputEnabled);

		fullscreen.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(60);
		Assert.True(p.arrows.gameObject.activeSelf && Text(p.weapon, "Header").gameObject.activeSelf && Text(p.weapon, "Description").gameObject.activeSelf);
		Assert.All(p.elements.GetElements(), b => Assert.True(b.activeSelf));
		Assert.Equal(0, p.top.localPosition.y);
		Assert.Equal(-300, p.bottom.localPosition.y);
		Assert.Equal(Vector3.one, element3D.localScale);
	}

	[Fact]
	public void AnArrowPressedDuringTheSlideIsIgnored()
	{
		LogIn();
		Preview p = PreviewMenu();
		Assert.True(EngineLoop.RunUntil(() => WeaponShown(p.weapon) != null, 200));

		p.arrows.leftBtn.SimulateClick();
		// Three frames into the slide, the other arrow and then the same one are pressed. Both are
		// ignored, so the helmet stays the destination.
		EngineLoop.Run(3);
		p.arrows.rightBtn.SimulateClick();
		p.arrows.leftBtn.SimulateClick();
		Slide();
		Assert.Equal(SniperArena.Items.helmet, SniperArena.currentItem);
		Assert.Same(p.helmet.transform, Middle(p));
		Assert.Equal(0, p.helmet.transform.position.x, 1);
		Assert.Equal(3, p.elements.transform.Cast<Transform>().Count(t => t.GetComponent<ItemTypes>() != null));
	}

	static void Pinch(tk2dUIItem area, float from, float to, int frames)
	{
		Press(area, new Vector2(640, 360));
		for (int i = 0; i <= frames; i++)
		{
			// The fingers sit half the current spread either side of the middle. The spread runs
			// from `from` to `to` in equal steps, and the `<=` makes the last frame exactly `to`.
			// For 100 to 400 over 10 frames, frame 5 spreads 250, putting the fingers at 515 and
			// 765.
			float half = (from + (to - from) * i / frames) / 2;
			Input.touches = new[] {
				new Touch { fingerId = 0, position = new Vector2(640 - half, 360), phase = TouchPhase.Moved },
				new Touch { fingerId = 1, position = new Vector2(640 + half, 360), phase = TouchPhase.Moved } };
			EngineLoop.Step();
		}
		Input.touches = new Touch[0];
		Release(area);
		EngineLoop.Run(60);
	}

	[Fact]
	public void TwoFingersZoomTheModelOnlyInFullScreen()
	{
		LogIn();
		Preview p = PreviewMenu();
		Assert.True(EngineLoop.RunUntil(() => WeaponShown(p.weapon) != null, 200));
		SniperArena.inputType = SniperArena.InputType.mobile;
		PreviewMenuFullscreen fullscreen = p.weapon.GetComponentInChildren<PreviewMenuFullscreen>();
		tk2dUIItem area = fullscreen.elementBorder.GetComponent<tk2dUIItem>();

		Pinch(area, 100, 400, 10);
		// Outside full screen, a pinch changes nothing.
		Assert.Equal(Vector3.one, fullscreen.element3D.localScale);
		Vector3 border = area.GetComponent<BoxCollider>().size;

		fullscreen.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(60);
		Assert.Equal(new Vector3(2, 2, 2), fullscreen.element3D.localScale);
		Pinch(area, 100, 400, 20);
		// Spreading from 100 to 400 takes the full screen scale from 2 to 3. Closing from 400 to
		// 100 brings it back to about 1.
		Assert.Equal(3, fullscreen.element3D.localScale.x, 1);
		Pinch(area, 400, 100, 20);
		Assert.InRange(fullscreen.element3D.localScale.x, 1f, 1.15f);

		// Escape leaves full screen: the touch area is the border's again and two fingers zoom no more
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.Escape, false);
		// Escape ends full screen within that one frame: the collider has its border size back.
		Assert.Equal(border, area.GetComponent<BoxCollider>().size);
		Pinch(area, 100, 400, 20);
		Assert.Equal(Vector3.one, fullscreen.element3D.localScale);
	}

	// ---- the lock on the helmet buttons ----

	// The lock overlay prefab (an asset: kept under an inactive holder, so it is active itself as a prefab is).
	static GameObject LockPrefab()
	{
		GameObject assets = Node(null, "Assets", false);
		MenuBottomLockBtn lockBtn = Child<MenuBottomLockBtn>(assets.transform, "LockBtn");
		lockBtn.textColor = lockBtn.iconColor = Color.red;
		lockBtn.normaltextColor = lockBtn.normaliconColor = Color.white;
		Child<tk2dSlicedSprite>(lockBtn.transform, "Fill").gameObject.AddComponent<GUISlicedSpriteCopyDimension>();
		return lockBtn.gameObject;
	}

	// A bottom menu button (upgrade or paint) with its icon, label and fill, and LockBtnForHelmetNone.
	static LockBtnForHelmetNone BottomButton(string name, GameObject lockPrefab, bool paint)
	{
		LockBtnForHelmetNone button = Add<LockBtnForHelmetNone>(name);
		button.gameObject.AddComponent<tk2dUIItem>();
		// The fill is 120 by 40. The lock is checked to sit at (120, 40) and its fill to copy
		// those dimensions.
		button.gameObject.AddComponent<BoxCollider>().center = new Vector3(60, 20, 0);
		button.lockBtn = lockPrefab;
		button.icon = Child<tk2dSprite>(button.transform, "Icon");
		button.label = Child<tk2dTextMesh>(button.transform, "Label");
		button.fill = Child<tk2dSlicedSprite>(button.transform, "Fill");
		button.fill.dimensions = new Vector2(120, 40);
		button.icon.color = button.label.color = Color.white;
		button.isPaintBtn = paint;
		button.gameObject.SetActive(true);
		return button;
	}

	static MenuBottomLockBtn LockOn(LockBtnForHelmetNone button)
	{
		return button.GetComponentInChildren<MenuBottomLockBtn>();
	}

	[Fact]
	public void HelmetButtonsAreLockedWhileNoHelmetIsWornAndPaintingIsLockedForAnyHelmet()
	{
		LogIn();
		// The login data wear no helmet.
		Assert.Equal(Helmet.Types.none, Helmets.GetActiveHelmet().type);
		GameObject prefab = LockPrefab();
		LockBtnForHelmetNone upgrade = BottomButton("UpgradeBtn", prefab, false);
		LockBtnForHelmetNone paint = BottomButton("PaintBtn", prefab, true);

		// weapons: nothing locked
		EngineLoop.Run(5);
		Assert.Null(LockOn(upgrade));
		Assert.Null(LockOn(paint));

		// helmets, none worn: both locked, greyed, not clickable
		SniperArena.currentItem = SniperArena.Items.helmet;
		EngineLoop.Run(5);
		foreach (LockBtnForHelmetNone button in new[] { upgrade, paint })
		{
			MenuBottomLockBtn lockBtn = LockOn(button);
			Assert.NotNull(lockBtn);
			Assert.Equal(new Vector3(120, 40, lockBtn.transform.localPosition.z), lockBtn.transform.localPosition);
			Assert.Equal(new Vector2(120, 40), lockBtn.transform.FindChild("Fill").GetComponent<tk2dSlicedSprite>().dimensions);
			Assert.Equal(Color.red, button.label.color);
			Assert.Equal(Color.red, button.icon.color);
			Assert.False(button.GetComponent<tk2dUIItem>().enabled);
		}

		// a helmet worn: the upgrade button opens again, painting stays locked
		Helmets.GetActiveHelmet().purchasingOptions.active = false;
		Helmets.GetHelmetViaType(1).purchasingOptions.active = true;
		EngineLoop.Run(5);
		Assert.Null(LockOn(upgrade));
		Assert.Equal(Color.white, upgrade.label.color);
		Assert.True(upgrade.GetComponent<tk2dUIItem>().enabled);
		// Painting stays locked while helmets are browsed, with or without a helmet worn.
		Assert.NotNull(LockOn(paint));

		// back to weapons: painting opens
		SniperArena.currentItem = SniperArena.Items.weapon;
		EngineLoop.Run(5);
		Assert.Null(LockOn(paint));
		Assert.Equal(Color.white, paint.icon.color);
		Assert.True(paint.GetComponent<tk2dUIItem>().enabled);
	}

	// ---- the bottom item list: a second drag ----

	[Fact]
	public void ASecondTouchDragOfTheItemListStartsWhereTheFingerIsPut()
	{
		BottomScroll list = WeaponList(new List<string>());
		tk2dUIItem selector = list.selector.GetComponent<tk2dUIItem>();
		SniperArena.inputType = SniperArena.InputType.mobile;
		// a finger swipes the list left: the next weapon comes under the selector
		Swipe(selector, 644, 640);
		EngineLoop.Run(60);
		Assert.Equal("SR25", UnderSelector(list));

		// later a finger is put down elsewhere: the list does not move before the finger does
		float at = list.transform.position.x;
		// This is 340 pixels from where the last swipe ended. A list still measuring from there
		// would jump at the first move.
		Press(selector, new Vector2(300, 60));
		Touch(300, TouchPhase.Moved);
		EngineLoop.Step();
		// The list has not moved: the new drag takes its start at 300.
		Assert.Equal(at, list.transform.position.x, 1);
	}
}
