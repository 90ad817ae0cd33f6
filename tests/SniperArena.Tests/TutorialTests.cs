/*
 * Tests for the battle and menu tutorial controllers, run in a simulated scene that advances by
 * frames. Each test builds a scene with BattleScene or MenuScene, which log in at a chosen
 * tutorial stage, build the dialog prefabs and wire every field the controller reads. The test
 * then advances frames, simulates clicks or toggles objects, and checks two things: the open
 * dialogs, through Shown, and the stages reported to GameServer, through Stages. The static codes
 * map and the scene are shared state, so LogIn rebuilds the map and Scene.Reset runs before each
 * test, after it, and between the sub-cases inside a test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using UnityEngine;
using Xunit;
using static Scene;
using static UnityEngine.EngineLoop;

// Tutorials: the battle's stages (1xx) and the menu's (3xx/4xx).
public class TutorialTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this captures the input type before
	/// it is forced to mouse; Dispose puts it back.
	/// </summary>
	readonly SniperArena.InputType input = SniperArena.inputType;

	/// <summary>
	/// Mouse input is why the battle's hint texts are expected in their "m" form, such as "1_6 m".
	/// </summary>
	public TutorialTests()
	{
		Scene.Reset();
		SniperArena.inputType = SniperArena.InputType.mouse;
	}

	/// <summary>
	/// The location booster is also zeroed, because the battle test that marks enemies raises its
	/// value above 1000.
	/// </summary>
	public void Dispose()
	{
		(SniperArena.inputType, SAUser.booster_location) = (input, 0);
		Scene.Reset();
	}

	// What a shown text is, as the tests name it: the word TUTORIAL_MSG<k>_TEXT is k, its _MOUSE form "k m",
	// TUTORIAL_HEADER_MSG<k>_TEXT "Hk" (the file server's words, in the current language).
	static readonly Dictionary<string, string> codes = new Dictionary<string, string>();

	/// <summary>
	/// Sets the stage after Scene.LogIn, then maps every translated tutorial word that exists to a
	/// short code. For example, k "3_1" adds TUTORIAL_MSG3_1_TEXT as "3_1", its _MOUSE form as "3_1
	/// m" and the header word as "H3_1"; missing words are skipped.
	/// </summary>
	static void LogIn(int stage)
	{
		Scene.LogIn();
		SAUser.tutorial_stage = stage;
		codes.Clear();
		foreach (string k in "1_3 1_4 1_6 1_8 1_9_1 1_9_2 1_10 1_11 1_12 3_1 3_3 3_5 4_1 4_2 4_3 4_4".Split(' '))
			foreach ((string key, string code) in new[] { ("MSG" + k + "_TEXT", k), ("MSG" + k + "_TEXT_MOUSE", k + " m"), ("HEADER_MSG" + k + "_TEXT", "H" + k) })
				if (Localization.GetWord("TUTORIAL_" + key) != null)
					codes.Add(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_" + key)), code);
	}

	/// <summary>
	/// Text with no code, such as an empty header, comes back unchanged.
	/// </summary>
	static string Code(string text) => codes.TryGetValue(text, out string code) ? code : text;

	/// <summary>
	/// The object is named after the dialog type, and its "Window" child becomes the dialog. Only
	/// the fields of the matching dialog kind are wired: header, subheader and arrow; the text; or
	/// the OK button and name input.
	/// </summary>
	static GameObject Prefab<T>() where T : DialogBasic
	{
		T d = Add<T>(typeof(T).Name);
		Transform w = (d.dialog = Node(d.transform, "Window")).transform;
		if (d is TutorialDialog t)
			(t.header, t.subheader, t.arrowButton) = (Child<tk2dTextMesh>(w, "Header"), Child<tk2dTextMesh>(w, "Sub"), Child<tk2dUIItem>(w, "Arrow"));
		if (d is TutorialDialog2 t2)
			t2.text = Child<tk2dTextMesh>(w, "Text");
		if (d is NicknameDialog n)
			(n.button, n.nameinput) = (Child<tk2dUIItem>(w, "Ok"), Child<tk2dUITextInput>(w, "Name"));
		return d.gameObject;
	}

	/// <summary>
	/// The nickname dialog prefab goes through DialogLayer so the menu tutorial can open it when
	/// asked for a name.
	/// </summary>
	static void Dialogs()
	{
		Add<tk2dUIManager>("UIManager").gameObject.SetActive(true);
		DialogLayer(Prefab<NicknameDialog>()).gameObject.SetActive(true);
	}

	/// <summary>
	/// Each open dialog is reported in order, joined by " | ". A TutorialDialog shows as
	/// header/subheader codes, such as "H1_3/1_3", a TutorialDialog2 as its text code, and anything
	/// else as its object name; with no dialogs the result is "".
	/// </summary>
	static string Shown() => string.Join(" | ", DialogCamera.Instance.dialogs.Select(d => d.GetComponent<TutorialDialog>() is TutorialDialog t
		? Code(t.header.text) + "/" + Code(t.subheader.text) : Code(d.GetComponent<TutorialDialog2>()?.text.text ?? d.name)));

	// The newest dialog's arrow, touched in a frame (as tk2dUIManager does): a level load lands at the frame's end.
	static void Next()
	{
		// The newest dialog must be a TutorialDialog, or the arrow lookup fails; the Step runs the
		// frame in which the coroutine clicks.
		DialogCamera.Instance.StartCoroutine(Touch(DialogCamera.Instance.dialogs.Last().GetComponent<TutorialDialog>().arrowButton));
		Step();
	}

	static IEnumerator Touch(tk2dUIItem item)
	{
		yield return null;
		item.SimulateClick();
	}

	/// <summary>
	/// Stage numbers of the matching requests, comma-joined in the order they were sent; "" when
	/// there are none.
	/// </summary>
	static string Stages(string cmd) => string.Join(",", GameServer.Requests.Where(r => r.Cmd == cmd).Select(r => r.Params.GetInt("stage")));

	// The tutorial battle: eyes looking away from robot_1's head; the zoom and shot state it reads (not running); a Game to leave.
	static TutorialController BattleScene(int stage)
	{
		LogIn(stage);
		GameServer.Join("Map04_1", true);
		SniperArena.gametoload = SniperArena.GameNames.Map04;
		EnemyCharacter.enemy = new EnemyCharacter.BundleOptions();
		(Sounds.game.sounds, Sounds.weapon.sounds) = (new List<AudioClip>(), new List<AudioClip>());
		// The Game level is loaded before the scene objects are built, as in the battle.
		Application.LoadLevel("Game");
		Dialogs();
		GameEnemy enemy = Add<GameEnemy>("Enemy");
		enemy.gameObject.AddComponent<EnemyAnimationControl>();
		(enemy.nameEnemy, enemy.lookAt, enemy.lookAtDummy) = ("robot_1", "", Node(enemy.transform, "Dummy").transform);
		// The eyes start turned 90 degrees about y, so they face +x while the enemy stands on +z
		// at distance 10, out of sight.
		enemy.lookAtDummy.localPosition = new Vector3(0, 0, -1);
		Node(enemy.transform, "Head").AddComponent<BoxCollider>().tag = "EnemyHead";
		enemy.transform.position = new Vector3(0, 0, 10);
		enemy.gameObject.SetActive(true);
		TutorialController t = Add<TutorialController>("Tutorial");
		t.tutorialDialogPrefab = Prefab<TutorialDialog>();
		t.tutorialDialog2Prefab = Prefab<TutorialDialog2>();
		t.mainCamera = Child<Camera>(null, "Eyes");
		t.mainCamera.transform.rotation = Quaternion.Euler(0, 90, 0);
		t.gameShoot = Add<GameShoot>("Player");
		t.gameScopeControl = t.gameShoot.GetComponent<GameScopeControl>();
		t.gameScopeControl.zoomValueMesh = Child<tk2dTextMesh>(null, "Zoom");
		(t.scopeEnableGO, t.zoomButton) = (Node(null, "ScopeView", false), Child<tk2dUIItem>(null, "Zoom"));
		(t.ReplayMeshes, t.RespawnMeshes) = (Node(null, "Replay"), Node(null, "Respawn"));
		// Nine stages, each with a "Hide" node that starts active and a "Show" node that starts
		// inactive, so the tests can see which side a stage switched.
		t.stage = Enumerable.Range(0, 9).Select(i => new TutorialController.Stage { go = new[] { Node(null, "Hide" + i) }, show = new[] { Node(null, "Show" + i, false) } }).ToArray();
		Game game = Add<Game>("Game");
		(game.blackScreen = game.gameObject.AddComponent<BlackScreen>()).enabled = game.enabled = false;
		game.gameObject.SetActive(true);
		Add<GameSpawnPoints>("SpawnPoints").gameObject.SetActive(true);
		t.gameObject.SetActive(true);
		return t;
	}

	/// <summary>
	/// Waits 105 frames for the first lesson, clicks through H1_3 and H1_4, then gives 80 frames
	/// for the search hint that callers expect next.
	/// </summary>
	static void ToTheSearch()
	{
		Run(105);
		Assert.Equal("H1_3/1_3", Shown());
		Next();
		Assert.Equal("H1_4/1_4", Shown());
		Next();
		Run(80);
	}

	[Fact]
	public void BattleTutorialLeadsThroughLookZoomShotAndKillAndLeaves()
	{
		TutorialController t = BattleScene(101);
		GameEnemy enemy = UnityEngine.Object.FindObjectOfType<GameEnemy>();
		Step();
		Assert.True(t.stage[0].show[0].activeSelf && !t.stage[0].go[0].activeSelf && !t.ReplayMeshes.activeSelf && !t.RespawnMeshes.activeSelf);
		ToTheSearch();
		Assert.Equal("1_6 m", Shown());

		// The identity rotation faces +z, putting the enemy straight ahead, so the next hint
		// appears.
		t.mainCamera.transform.rotation = Quaternion.identity;
		Run(2);
		Assert.Equal("1_8 m", Shown());
		t.scopeEnableGO.SetActive(true);
		Run(2);
		Assert.Equal("1_9_1 m", Shown());
		t.zoomButton.SimulateClick();
		Assert.Equal("1_9_2 m", Shown());
		// "X04" is the zoom reading that lets the tutorial move past the zoom step.
		t.gameScopeControl.zoomValueMesh.text = "X04";
		Run(2);
		Assert.Equal("1_10 m", Shown());
		t.gameShoot.shootState = GameShoot.ShootStates.shooting;
		Run(2);
		Assert.Equal("1_11", Shown());
		Assert.True(t.stage[6].show[0].activeSelf && !t.stage[6].go[0].activeSelf);
		enemy.Die(UnityEngine.Object.FindObjectOfType<GameSpawnPoints>());
		Run(2);
		Assert.Equal("H1_12/1_12", Shown());

		Next();
		// After the last arrow, the controller leaves for Matchmaking within 400 frames and sends
		// forceleavegame for the game room.
		Assert.True(RunUntil(() => Application.loadedLevelName == "Matchmaking", 400));
		ToBattle();
		Assert.Contains(GameServer.Requests, r => r.Cmd == "forceleavegame" && r.Room.IsGame);
		// Reports run in order: 109 is sent twice, 107 is never sent, and 201 comes last.
		Assert.Equal("102,103,104,105,106,108,109,109,110,111,201", Stages("tutorial_stage_game"));
	}

	[Fact]
	public void BattleTutorialWaitsForAnEnemyInSightMarksEnemiesAfter10sSkipsFinishedPlayer()
	{
		TutorialController t = BattleScene(101);
		ToTheSearch();
		// At 10 degrees off the line to the enemy, it is not yet taken as a target.
		t.mainCamera.transform.rotation = Quaternion.Euler(0, 10, 0);
		Run(10);
		Assert.False(SAUser.GetBoosterState(SniperArena.BoosterTypes.location));
		// Moving find_timer back by 10001 makes the timed wait count as elapsed. The location
		// booster then switches on, while the hint stays until the enemy is in sight.
		t.find_timer -= 10001;
		Run(10);
		Assert.Null(t.target);
		Assert.Equal("1_6 m", Shown());
		Assert.True(SAUser.GetBoosterValue(SniperArena.BoosterTypes.location) > 1000);
		Assert.EndsWith(",106", Stages("tutorial_stage_game"));

		// A player already at stage 404 gets no dialog and no reports; Replay shows, and stage 0
		// keeps its Hide node.
		Scene.Reset();
		t = BattleScene(404);
		Run(150);
		Assert.True(Shown() == "" && t.ReplayMeshes.activeSelf && t.stage[0].go[0].activeSelf && Stages("tutorial_stage_game") == "");
	}

	// The Menu: the navigator on its first menu, buttons to the armory (the equip button on it) and the upgrades.
	static TutorialControllermenu MenuScene(int stage, string first = "MainMenu")
	{
		LogIn(stage);
		Dialogs();
		Transform menus = Node(null, "Menus").transform;
		MenuNavigator nav = Add<MenuNavigator>("MenuNavigator", menus);
		(nav.speed, nav.topMenu, nav.backgroundClassic) = (10, Node(null, "Top").transform, Node(null, "Bg").transform);
		(nav.mask, nav.backBtn) = (Child<tk2dUIMask>(null, "Mask"), Child<tk2dUIItem>(null, "Back"));
		// Only the first page starts with its background and panel active; it is the navigator's
		// current menu.
		nav.history = new List<MenuElements> { Page(menus, first, true) };
		TutorialControllermenu t = Add<TutorialControllermenu>("Tutorial");
		(t.nav, t.tutorialDialogPrefab, t.tutorialDialog2Prefab) = (nav, Prefab<TutorialDialog>(), Prefab<TutorialDialog2>());
		MenuElements armory = Page(menus, "ArmoryWeaponMenuTuror");
		(t.weaponMenu, t.upgradeBtn) = (Go(armory, nav), Go(Page(menus, "UpgradeMenu"), nav));
		(t.weaponEquip, t.resaultTableButton) = (Child<tk2dUIItem>(armory.elements[0], "Equip"), Child<tk2dUIItem>(null, "ResultsTable"));
		// Each named controller field gets an inactive node of the same name, so the tests can
		// switch it on or check it.
		foreach (string f in "crystalBtn installedBtn arrow arrow2 arrow3 tutor402Enable tutorial4StageGO selector updateCurentButton".Split(' '))
			Set(t, f, Node(null, f, false));
		t.nicknameDialog = Child<NicknameDialogControl>(null, "NicknameControl");
		nav.gameObject.SetActive(true);
		t.gameObject.SetActive(true);
		// One frame lets the controller open its first dialog before the test looks.
		Step();
		return t;
	}

	static MenuElements Page(Transform menus, string name, bool shown = false)
	{
		MenuElements m = Add<MenuElements>(name, menus);
		(m.background, m.elements) = (Node(null, name + "Bg", shown).transform, new[] { Node(null, name + "Panel", shown).transform });
		// The upgrade page also carries one 3D preview model for the navigator to handle.
		if (name == "UpgradeMenu")
			m.gameObject.AddComponent<MenuPreview3dObjects>().elements = new[] { new MenuPreview3dObjects.PreviewElement3D { obj = Node(null, "Model").transform } };
		m.gameObject.SetActive(true);
		return m;
	}

	static tk2dUIItem Go(MenuElements menu, MenuNavigator nav)
	{
		MenuNavigateRequest r = Add<MenuNavigateRequest>("To" + menu.name);
		(r.navigator, r.requestMenu) = (nav, menu);
		r.gameObject.SetActive(true);
		return r.gameObject.AddComponent<tk2dUIItem>();
	}

	static void ToBattle() => Assert.Equal(("Matchmaking", SniperArena.GameNames.Map04), (Application.loadedLevelName, SniperArena.gametoload));

	static bool Back(MenuNavigator nav)
	{
		// Waits up to 500 frames for the navigator to settle with no menu pending, then gives one
		// more frame before reading whether the back button is visible.
		Assert.True(RunUntil(() => nav.state == MenuNavigator.States.Idle && nav.nextMenu == null, 500));
		Step();
		return nav.backBtn.gameObject.activeSelf;
	}

	static bool Nickname(string nick)
	{
		// The dialog is taken before the frames run. Unity's == makes a destroyed object equal
		// null, so a false result means the dialog closed and the name was accepted.
		NicknameDialog d = DialogCamera.Instance.centerPosition.GetComponentInChildren<NicknameDialog>();
		Run(20);
		d.nameinput.Text = nick;
		d.button.SimulateClick();
		Run(20);
		return d != null;
	}

	[Fact]
	public void MenuTutorialAsksNicknameGivesMoneyLeadsToArmoryAndStartsBattle()
	{
		TutorialControllermenu t = MenuScene(202);
		int dollars = Money.Dollars, cry = Money.Cry;
		Assert.Equal("H3_1/3_1", Shown());
		Next();
		Step();
		Assert.Equal("PLAYER", DialogCamera.Instance.centerPosition.GetComponentInChildren<NicknameDialog>().nameinput.Text);
		// "hawk" is stored uppercase as "HAWK", sent to the server and rewarded with 15000 dollars
		// and 3 crystals.
		Assert.False(Nickname("hawk"));
		Assert.Equal("HAWK", SAUser.PLAYER_NAME);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "setupnicknameandflag" && r.Params.GetUtfString("nickname") == "HAWK");
		Assert.Equal((dollars + 15000, cry + 3), (Money.Dollars, Money.Cry));

		Run(100);
		Assert.Equal("H3_3/3_3", Shown());
		Next();
		// The back button stays hidden while the tutorial holds the player in the armory; it
		// appears only after the equip click.
		Assert.False(Back(t.nav));
		Assert.Equal("ArmoryWeaponMenuTuror", t.nav.GetCurrentMenu().name);
		t.weaponEquip.SimulateClick();
		Step();
		Assert.Equal("H3_5/3_5", Shown());
		Assert.True(Back(t.nav));
		Next();
		ToBattle();
		Assert.Equal("301,302,303,304,305", Stages("tutorial_stage"));
	}

	[Fact]
	public void MenuTutorialUpgradeLessonLeadsToInstalledAndStartsBattle()
	{
		TutorialControllermenu t = MenuScene(401);
		Assert.Equal("H4_1/4_1", Shown());
		Next();
		Assert.Equal("4_2", Shown());
		Assert.True(t.arrow.activeSelf && t.tutor402Enable.activeSelf);
		// The upgrade lesson moves its panel to z -350 and the selector to z -100.
		Assert.Equal((-350f, -100f), (t.tutorial4StageGO.transform.localPosition.z, t.selector.transform.localPosition.z));
		Assert.False(Back(t.nav));
		Assert.Equal("UpgradeMenu", t.nav.GetCurrentMenu().name);

		t.crystalBtn.SetActive(true);
		Run(2);
		Assert.Equal("4_3", Shown());
		Assert.True(!t.arrow.activeSelf && t.arrow2.activeSelf && t.arrow3.activeSelf);
		t.installedBtn.SetActive(true);
		Run(2);
		Assert.Equal("H4_4/4_4", Shown());
		Assert.True(!t.arrow2.activeSelf && Back(t.nav));
		Next();
		ToBattle();
		Assert.Equal("401,402,403,404", Stages("tutorial_stage"));
	}

	[Fact]
	public void MenuTutorialResumedAtTheCrystalOrInstalledStepGoesOn()
	{
		// Resuming at 402 skips the 4_2 hint and reports only the steps that follow.
		TutorialControllermenu t = MenuScene(402);
		t.crystalBtn.SetActive(true);
		Run(2);
		Assert.Equal("4_3", Shown());
		t.installedBtn.SetActive(true);
		Run(2);
		Assert.Equal(("H4_4/4_4", "403,404"), (Shown(), Stages("tutorial_stage")));

		Scene.Reset();
		t = MenuScene(403);
		t.installedBtn.SetActive(true);
		Run(2);
		Assert.Equal(("H4_4/4_4", "404"), (Shown(), Stages("tutorial_stage")));
	}

	[Fact]
	public void MenuTutorialRefusesBadNicknamesWaitsForResultsSkipsFinishedPlayer()
	{
		MenuScene(301);
		int dollars = Money.Dollars;
		Next();
		// The empty name, the twelve-letter name and the name with spaces each leave the dialog
		// open, with no money and no request.
		foreach (string bad in new[] { "", "ABCDEFGHIJKL", "A B C" })
			Assert.True(Nickname(bad));
		Assert.Equal(("PLAYER", dollars), (SAUser.PLAYER_NAME, Money.Dollars));
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "setupnicknameandflag");

		Scene.Reset();
		// At stage 305 on the results menu, nothing shows until the results table is clicked,
		// which opens the upgrade lesson.
		TutorialControllermenu t = MenuScene(305, "BattleResultsMenu");
		Assert.Equal("", Shown());
		t.resaultTableButton.SimulateClick();
		Assert.Equal("H4_1/4_1", Shown());

		Scene.Reset();
		t = MenuScene(404);
		Run(150);
		Assert.True(Shown() == "" && Back(t.nav) && Stages("tutorial_stage") == "");
	}
}
