/*
 * Tests the battle's kill and bonus log, its scoreboard and end-of-round controls in the Game
 * scene, and the results screen in the Menu, against a scripted game server and an engine loop
 * that the tests step by hand. Start and Results log in, queue server pushes and replies, and
 * build the scene by hand. Parts then fills each component's unset public fields with child
 * objects, as a serialized prefab would have them. Each test pushes messages, steps the loop
 * through Arrive, RunUntil or Step, clicks buttons, and asserts on texts, active flags, money,
 * stamina and the requests sent. The constructor and Dispose both reset the shared static scene,
 * and Dispose also puts back the statics that the tests change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// The battle's log and scoreboard (vote for replay, energy, exit) and the battle results in the menu.
public class BattleResultsTests : IDisposable
{
	/// <summary>
	/// Read when each test's instance is built, before Start or Results can load a level, so that
	/// Dispose can write the scene name back afterwards.
	/// </summary>
	readonly SniperArena.SceneNames sceneName = SniperArena.currentSceneName;

	Game game;
	GameBattleLog log;
	GameStatisticBattle stats;
	SerialMessages serial;
	Transform dialogs;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test begins from a reset scene.
	/// </summary>
	public BattleResultsTests() => Scene.Reset();

	public void Dispose()
	{
		// A chained assignment, so both the battle mode and my team go back to 0.
		SniperArena.battle_mode = SAUser.my_team = 0;
		SAUser.user_loaded = false;
		SniperArena.currentSceneName = sceneName;
		// Results asserts that the server's results set this screen, so it is cleared here for the
		// next test.
		ForcedNavigator.showscreen = ForcedNavigator.ForcedScreens.None;
		Scene.Reset();
	}
	static string Me => SAUser.DEVICE_ID;
	// The socket processes the server's messages ten times a second.
	static void Arrive() => EngineLoop.Run(6);
	/// <summary>
	/// True if any recorded request has this command, whatever its payload or room; tests that care
	/// about the room check r.Room.IsGame themselves.
	/// </summary>
	static bool Sent(string cmd) => GameServer.Requests.Any(r => r.Cmd == cmd);

	/// <summary>
	/// The texts keep the order of the arguments, so assertions compare them position by position.
	/// </summary>
	static string[] Texts(params tk2dTextMesh[] meshes) => meshes.Select(m => m.text).ToArray();

	static Component Part(GameObject go, Type t)
	{
		// The type is known only at run time, so the generic AddComponent<T> is found and invoked
		// through reflection.
		Component c = (Component)typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethod).MakeGenericMethod(t).Invoke(go, null);
		// A clickable item gets a collider, and a number animator gets a text mesh, which Animated
		// later reads through animator.GetComponent.
		if (c is tk2dUIItem) go.AddComponent<BoxCollider>();
		if (c is GUINumberAnimator) go.AddComponent<tk2dTextMesh>();
		if (c is SpritesAlphaControl s)
			Parts(s, null, "externalGlow");
		return c;
	}

	// As the editor serializes a part: each unset object, component or nested settings its own child (a dialog's under "dialog"), arrays empty.
	static T Parts<T>(T owner, Transform parent = null, params string[] skip) where T : class
	{
		// A dialog whose dialog node is unset first gets a "dialog" child, and the next line makes
		// that child the parent of every other part.
		if (owner is DialogBasic d && d.dialog == null)
			d.dialog = Node(d.transform, "dialog");
		// Nested settings calls always pass a parent, so the cast through object runs only for
		// components.
		parent = parent ?? (owner is DialogBasic dialog ? dialog.dialog.transform : ((Component)(object)owner).transform);
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object v = f.GetValue(owner);
			// Skipped names and HideInInspector fields are left exactly as they are.
			if (skip.Contains(f.Name) || f.IsDefined(typeof(HideInInspector)))
				continue;
			// Only a null array is replaced, with an empty one; an array that is already set is
			// kept.
			if (t.IsArray && v == null)
				f.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsClass && t.IsSerializable && t.Namespace == null && !typeof(Delegate).IsAssignableFrom(t))
			{
				// Nested settings are serializable classes in the global namespace that are not
				// delegates. A string field is never filled, because string's namespace is System.
				// An existing instance is reused, or else one is built with its parameterless
				// constructor, and it is filled in turn under a child named after the field.
				f.SetValue(owner, v = v ?? Activator.CreateInstance(t));
				Parts(v, Node(parent, f.Name).transform);
			}
			else if (v == null && t == typeof(GameObject))
				f.SetValue(owner, Node(parent, f.Name));
			else if (v == null && t == typeof(Transform))
				f.SetValue(owner, Node(parent, f.Name).transform);
			else if (v == null && typeof(Component).IsAssignableFrom(t))
				f.SetValue(owner, Part(Node(parent, f.Name), t));
		}
		// Returns the owner, so a call can be chained, as in game.blackScreen = Parts(...).
		return owner;
	}

	// A prefab (an asset): its root active under the inactive asset holder.
	static GameObject Prefab<T>(Transform assets) where T : Component => Parts(Child<T>(assets, typeof(T).Name)).gameObject;

	/// <summary>
	/// Builds a tagged dialog camera holding the YesNo and MessageGirl02 prefabs. It returns the
	/// center position, under which the tests look for shown dialogs.
	/// </summary>
	static Transform DialogLayer(Transform root, Transform assets)
	{
		DialogCamera camera = Child<DialogCamera>(root, "DialogCamera");
		camera.tag = "DialogCamera";
		camera.centerPosition = Node(camera.transform, "CenterPosition").transform;
		camera.dialogPrefabs.Add(Prefab<YesNoDialog>(assets));
		camera.dialogPrefabs.Add(Prefab<MessageGirl02Dialog>(assets));
		return camera.centerPosition;
	}

	// The Game scene for Map01 in the server's game room: the Game and its timer, the black screen, the series words, the log, the
	// statistic and their prefabs (BS_* in Resources/Prefabs). The player's rifle, finder and shooting are other jobs: they stay off.
	void Start(int mode = 0)
	{
		LogIn();
		SniperArena.battle_mode = mode;
		SniperArena.gametoload = SniperArena.GameNames.Map01;
		Sounds.game.sounds = new List<AudioClip>();
		Sounds.weapon.sounds = new List<AudioClip>();
		// The client joins the room "Map01_1". The next push sets my team to the battle mode, so
		// team 0 is single mode and team 1 goes with team mode 1.
		GameServer.Join("Map01_1", true);
		GameServer.Push("user_team", Json("{'playername':'" + Me + "','team':" + mode + "}"));
		// When the client sends userloadgame, the server answers with userLoadGameResponse.
		GameServer.Reply("userloadgame", "userLoadGameResponse", Json("{'playername':'" + Me + "','adddata':{'seekpower':2.5}}"));
		Application.LoadLevel("Game");
		Transform assets = Node(null, "Assets", false).transform, root = Node(null, "Scene", false).transform;
		GameObject row = Prefab<BS_Row>(assets);
		// The row prefab's accept icon starts hidden, so the replay test sees it only after the
		// server's votedforreplay.
		row.GetComponent<BS_Row>().acceptIcon.SetActive(false);
		// Registered as "Prefabs/" + name, which is the type name that Prefab gives, as in
		// "Prefabs/BS_Row"; BS_Paints is a bare node.
		foreach (GameObject prefab in new[] { row, Prefab<BS_HeaderSingle>(assets), Prefab<BS_HeaderTeam>(assets), Node(assets, "BS_Paints") })
			Resources.prefabs["Prefabs/" + prefab.name] = prefab;
		Child<tk2dUIManager>(root, "UIManager");
		Child<SceneNameControl>(root, "SceneName").sceneName = SniperArena.SceneNames.Game;
		dialogs = DialogLayer(root, assets);
		GameObject player = Node(root, "Player", false);
		game = Child<Game>(root, "Game");
		game.gameObject.AddComponent<GameTimer>().timeMesh = Child<tk2dTextMesh>(root, "Time");
		game.weaponAnimationControl = player.AddComponent<WeaponAnimationControl>();
		game.enemyFinder = player.AddComponent<GameEnemyFinder>();
		game.gameShoot = player.AddComponent<GameShoot>();
		game.specialDevice = player.AddComponent<GameSpecialDevice>();
		game.spawnPoints = player.AddComponent<GameSpawnPoints>();
		game.blackScreen = Parts(Child<BlackScreen>(root, "BlackScreen"));
		game.serialMessages = serial = Parts(Child<SerialMessages>(root, "SerialMessages"));
		game.battleLog = log = Child<GameBattleLog>(root, "BattleLog");
		GameBattleLogKillElement kill = Child<GameBattleLogKillElement>(assets, "KillElement");
		kill.leftaddoncharacteroffset = 0;
		log.killElementPrefab = Parts(kill).gameObject;
		GamebattleLogBonusElement bonus = Child<GamebattleLogBonusElement>(assets, "BonusElement");
		// One icon for each bonus type 0 to 8, each named "Icon" plus the enum name. The log test
		// expects only the icon of the pushed bonustype to be active.
		bonus.bonusIcons = Enumerable.Range(0, 9).Select(i => Node(bonus.transform, "Icon" + (MapBonus.MapBonusType)i)).ToArray();
		log.bonusElementPrefab = Parts(bonus).gameObject;
		Parts(log);
		game.battleStatistic = stats = Child<GameStatisticBattle>(root, "Statistic");
		stats.scopecontrol = player.GetComponent<GameScopeControl>();
		stats.energyDialogPrefab = Prefab<EnergyDialog>(assets);
		stats.confirmDialogPrefab = Prefab<ConfirmDialog>(assets);
		stats.votetimer = ServerData.VOTE_TIME;
		Parts(stats);
		Part(stats.energyMeshes, typeof(SpritesAlphaControl));
		Part(stats.replayRotate.gameObject, typeof(SpritesAlphaControl));
		// These panels start hidden; the tests then check that they appear at the round's end or
		// toggle with showButton.
		foreach (GameObject hidden in new[] { stats.statisticMeshes, stats.replayMeshes, stats.energyMeshes, stats.respawnblock, stats.statisticmask.gameObject })
			hidden.SetActive(false);
		root.gameObject.SetActive(true);
		// Fails the test unless the game has started within 100 steps.
		Assert.True(EngineLoop.RunUntil(() => game.isStarted, 100));
	}

	static void Player(string name, string nick, int rp, int team = 0, string squad = "", int cup3 = 0)
	{
		// The flag is 1 for me and 4 for anyone else, which the tests expect to show as FLAG_RU
		// and FLAG_US.
		GameServer.Push("addstatisticplayer", Json($"{{'name':'{name}','nick':'{nick}','flag':{(name == Me ? 1 : 4)},'rankpointscurrent':{rp},"
			+ $"'weapontype':1,'team':{team},'avatar_id':-1,'squad_name':'{squad}','cup_3':{cup3}}}"));
	}

	/// <summary>
	/// The component in the log's front slot, or null while that slot is inactive; tests poll it
	/// with RunUntil.
	/// </summary>
	T Shown<T>() where T : Component => log.objectposes.front.activeSelf ? log.objectposes.front.GetComponentInChildren<T>() : null;

	/// <summary>
	/// Rows in hierarchy order. The single-mode board has 8 of them even with 2 players, so any
	/// rows past the players are empty.
	/// </summary>
	BS_Row[] Rows() => stats.statisticMeshes.GetComponentsInChildren<BS_Row>();

	void EndRound()
	{
		// A single-mode round with only me in it. The vote timer's tick of 9 shows as "09". The
		// wait then allows up to 300 steps for the replay panel and UI input, and the exit button
		// stays hidden meanwhile.
		Start();
		Player(Me, "Sniper", 20);
		GameServer.Push("gameplayend", new SFSObject());
		GameServer.Push("voteTimerTick", Json("{'timer':9}"));
		Arrive();
		Assert.Equal("09", stats.votetimerMesh.text);
		Assert.True(EngineLoop.RunUntil(() => stats.replayMeshes.activeSelf && tk2dUIManager.Instance.InputEnabled, 300));
		Assert.True(stats.statisticMeshes.activeSelf && !stats.exitButton.gameObject.activeSelf);
	}

	[Fact]
	public void KillsAndBonusesScrollThroughTheLogAndMySeriesShowTheirRankpoints()
	{
		Start();
		List<string> words = new List<string>();
		// Listens on every series mesh, inactive ones included, to record each word in the order
		// it is shown.
		foreach (tk2dTextMesh mesh in serial.GetComponentsInChildren<tk2dTextMesh>(true))
			mesh.OnTextChange += () => words.Add(mesh.text);
		Player(Me, "Sniper", 0);
		Player("Bot1", "Wolf", 0);
		GameServer.Push("kill", Json("{'shooter':'" + Me + "','target':'Bot1','rp':10,'shooter_kills':1}"));
		GameServer.Push("firstblood", Json("{'shooter':'" + Me + "','rp':10}"));
		GameServer.Push("headshoot", Json("{'shooter':'" + Me + "','rp':5}"));
		GameServer.Push("bonushit", Json("{'shooter':'Bot1','bonustype':3,'reward':2}"));
		GameBattleLogKillElement kill = null;
		Assert.True(EngineLoop.RunUntil(() => (kill = Shown<GameBattleLogKillElement>()) != null, 100));
		Assert.Equal(1, game.kills);
		Assert.Equal(new[] { "SNIPER", "WOLF" }, Texts(kill.shooterText, kill.targetText));
		Assert.Equal(new[] { "FLAG_RU", "FLAG_US" }, new[] { kill.shooterFlagSprt, kill.targetFlagSprt }.Select(s => s.CurrentSprite.name));
		// The element is centered when its left edge and the target text's right edge are mirror
		// images about 0, checked to 3 decimal places.
		float left = kill.transform.localPosition.x, width = kill.targetText.transform.localPosition.x + kill.targetText.GetEstimatedMeshBoundsForString("WOLF").size.x;
		Assert.Equal(-left, left + width, 3);

		GamebattleLogBonusElement bonus = null;
		Assert.True(EngineLoop.RunUntil(() => (bonus = Shown<GamebattleLogBonusElement>()) != null, 200));
		Assert.Equal(new[] { "WOLF", "2" }, Texts(bonus.shooterText, bonus.valueText));
		Assert.Equal(new[] { "IconCrystals" }, bonus.bonusIcons.Where(i => i.activeSelf).Select(i => i.name));
		// The log empties once both elements have scrolled through its front slot.
		Assert.True(EngineLoop.RunUntil(() => !log.objectposes.front.activeSelf, 300));
		Func<string, string> word = key => Localization.GetTranslationForWord(Localization.GetWord(key));
		// The kill itself adds no series word; only firstblood and headshoot do, each prefixed
		// with its rp, as in "+10 ".
		Assert.Equal(new[] { "+10 " + word("GAME_SERIES_FIRSTBLOOD"), "+5 " + word("GAME_SERIES_HEADSHOOT") }, words);
	}

	[Fact]
	public void ScoreboardShowsThePlayersByRankpointsWithTheirScoresSquadsAndCups()
	{
		Start();
		Player(Me, "Sniper", 20);
		Player("Bot1", "Wolf", 50, 0, "Pack", -1);
		GameServer.Push("statisticupdate", Json("{'playersstatistic':[{'playername':'" + Me + "','rankpointscurrent':60,'kills':3,'deaths':1}]}"));
		Arrive();
		stats.showButton.SimulateClick();
		BS_Row[] rows = Rows();
		Assert.Equal(8, rows.Length);
		Assert.Single(stats.statisticMeshes.GetComponentsInChildren<BS_HeaderSingle>());
		// Rankpoints are shown padded to three digits and kills and deaths to two, so 60 reads
		// "060" and 3 reads "03".
		Assert.Equal(new[] { "SNIPER", "060", "03", "01" }, Texts(rows[0].nicknameMesh, rows[0].rankpointsMesh, rows[0].killsMesh, rows[0].deathsMesh));
		Assert.Equal(new[] { "[PACK] WOLF", "050", "00" }, Texts(rows[1].nicknameMesh, rows[1].rankpointsMesh, rows[1].killsMesh));
		Assert.Equal(stats.myselftextcolor, rows[0].nicknameMesh.color);
		Assert.True(rows[0].transform.localPosition.y > rows[1].transform.localPosition.y);
		// A squad shows as "[PACK]" before the nick. A cup value of -1 shows the Cup_3 icon, while
		// my cup of 0 hides it.
		Assert.Equal(("FLAG_US", "Cup_3"), (rows[1].flagSprite.CurrentSprite.name, rows[1].cupIcon.CurrentSprite.name));
		Assert.True(rows[1].cupIcon.gameObject.activeSelf && !rows[0].cupIcon.gameObject.activeSelf);

		// A second click on the same button hides the board again.
		stats.showButton.SimulateClick();
		Assert.False(stats.statisticMeshes.activeSelf);
	}

	[Fact]
	public void TeamScoreboardPutsTheWinningTeamFirstAndSumsEachTeamsPoints()
	{
		Start(1);
		Player(Me, "Sniper", 20, 1);
		Player("Bot1", "Wolf", 50, 2);
		Player("Bot2", "Fox", 10, 2);
		Arrive();
		stats.showButton.SimulateClick();
		BS_Row[] rows = Rows();
		BS_HeaderTeam[] headers = stats.statisticMeshes.GetComponentsInChildren<BS_HeaderTeam>();
		// Team 2's 50 + 10 = 60 beats team 1's 20, so team 2's rows come first.
		Assert.Equal(new[] { "WOLF", "FOX", "SNIPER" }, Texts(rows[0].nicknameMesh, rows[1].nicknameMesh, rows[2].nicknameMesh));
		// The headers keep team order, 20 and then 60, while the rows put the winner first. This
		// is why rows[0] takes the second header's color.
		Assert.Equal(new[] { "20", "60" }, headers.Select(h => h.teamRankpoints.text));
		Assert.Equal(headers[1].background.color, rows[0].Bg.color);
		Assert.Equal(headers[0].background.color, rows[2].Bg.color);
	}

	[Fact]
	public void ReplayIsVotedForWithEnergyWhichTheEnergyDialogRefillsForCrystals()
	{
		EndRound();
		Stamina.Value = 2;
		Money.Cry = 5;
		stats.replayButton.SimulateClick();
		EnergyDialog dialog = dialogs.GetComponentInChildren<EnergyDialog>();
		// The refill costs 10 crystals. With only 5, the donate click changes nothing and sends
		// neither the donation nor the vote.
		Assert.Equal("10", dialog.donateValueText.text);
		Assert.True(Sent("checkstamina"));
		dialog.donateBtn.SimulateClick();
		Assert.Equal((5, 2f), (Money.Cry, Stamina.Value));
		Assert.False(Sent("staminadonate") || Sent("voteforreplay"));

		Money.Cry = 25;
		dialog.donateBtn.SimulateClick();
		// With 25 crystals, 10 are spent and the vote goes out to the game room at once. The
		// replay button's collider and the menu button are then turned off while the icon rotates.
		Assert.Equal((15, Stamina.maxValue - 3f), (Money.Cry, Stamina.Value));
		Assert.True(Sent("staminadonate"));
		Assert.Contains(GameServer.Requests, r => r.Cmd == "voteforreplay" && r.Room.IsGame);
		Assert.False(stats.replayButton.GetComponent<Collider>().enabled || stats.menuButton.gameObject.activeSelf);
		Assert.Equal(TransformTimerRotate.States.rotate, stats.replayRotate.state);
		Assert.True(EngineLoop.RunUntil(() => dialogs.GetComponentInChildren<EnergyDialog>() == null, 100));
		Assert.False(Rows()[0].acceptIcon.activeSelf);
		// My accept icon turns on only after the server confirms my vote.
		GameServer.Push("votedforreplay", Json("{'player':'" + Me + "'}"));
		Arrive();
		Assert.True(Rows()[0].acceptIcon.activeSelf);
	}

	[Fact]
	public void ExitAsksForConfirmationThenLeavesTheGameForTheMenu()
	{
		Start();
		// The server answers forceleavegame with successleavedgame, which lets the client go on to
		// load the Menu.
		GameServer.Reply("forceleavegame", "successleavedgame", new SFSObject());
		stats.exitButton.SimulateClick();
		EngineLoop.Step();
		// Saying no closes the dialog without sending anything; only the second attempt's yes
		// sends forceleavegame to the game room.
		dialogs.GetComponentInChildren<ConfirmDialog>().nobutton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => dialogs.GetComponentInChildren<ConfirmDialog>() == null, 100));
		Assert.False(Sent("forceleavegame"));

		stats.exitButton.SimulateClick();
		dialogs.GetComponentInChildren<ConfirmDialog>().yesbutton.SimulateClick();
		Assert.Contains(GameServer.Requests, r => r.Cmd == "forceleavegame" && r.Room.IsGame);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu", 100));
	}

	// The Menu after the server's results: level and rank displays with their bonus dialog, the back button, the dialog layer and
	// the results screen, shown as the navigator opens it; its clip starts with every offset and alpha at 0.
	MenuBattleResults Results(string results)
	{
		LogIn();
		GameServer.Push("gamebattleresults", Json(results));
		Arrive();
		// The results push alone makes the navigator ask for the results screen before the Menu
		// scene is built.
		Assert.Equal(ForcedNavigator.ForcedScreens.MenuBattleResults, ForcedNavigator.showscreen);
		Transform assets = Node(null, "Assets", false).transform, root = Node(null, "Menu", false).transform;
		dialogs = DialogLayer(root, assets);
		Child<tk2dUIItem>(root, "BackButton").gameObject.AddComponent<BoxCollider>().gameObject.AddComponent<MenuBackButton>();
		GameObject bonus = Prefab<BonusDialog>(assets);
		// The level display is filled without its stamina and bonus prefab fields, then given the
		// BonusDialog prefab shared with the rankpoints display.
		Parts(Child<MenuLevel>(root, "Level"), null, "menuStamina", "bonusDialogPrefab").bonusDialogPrefab = bonus;
		Parts(Child<MenuRankpoints>(root, "Rankpoints"), null, "bonusDialogPrefab").bonusDialogPrefab = bonus;
		MenuBattleResults menu = Parts(Child<MenuBattleResults>(root, "BattleResultsMenu"), null, "menuStamina");
		menu.winSettings.winColor = new Color(0, 1, 0, 1);
		menu.winSettings.defeatColor = new Color(1, 0, 0, 1);
		foreach (SpritesAlphaControl badge in new[] { menu.blitzkriegOnState, menu.coldbloodOnState, menu.bestOnState })
		{
			// Each badge gets one sprite, whose alpha the tests read, and starts inactive; the
			// results screen turns on only the badges that were earned.
			badge.sprites = new tk2dBaseSprite[] { Child<tk2dSprite>(badge.transform, "Badge") };
			badge.gameObject.SetActive(false);
		}
		root.gameObject.SetActive(true);
		EngineLoop.Run(2);
		return menu;
	}

	// The clip's end: every number counted up, the badges faded in.
	static void Animated(MenuBattleResults menu)
	{
		// Every public field ending in Offset or Alpha is set to 1; the loop steps after it let
		// the screen apply them.
		foreach (FieldInfo f in typeof(MenuBattleResults).GetFields().Where(f => f.Name.EndsWith("Offset") || f.Name.EndsWith("Alpha")))
			f.SetValue(menu, 1f);
		EngineLoop.Run(2);
	}

	[Fact]
	public void VictoryResultsCountTheRewardsInThenShowTheQuestLevelRankAndRatePopupsInOrder()
	{
		// Accuracy 75.0 shows as "75". The back button stays disabled until the clip ends and the
		// screen is idle.
		MenuBattleResults menu = Results("{'iswin':true,'dollars':350,'crystals':2,'rankpoints':40,'experience':120,'shoots':8,'kills':4,'accuary':75.0,"
			+ "'headshoots':1,'deaths':2,'blitzkrieg':true,'popups':[{'type':'quest','quest_id':1,'reward_type':'DOLLARS','reward_value':500},"
			+ "{'type':'level_up','moneytype':1,'value':5},{'type':'rank_up','moneytype':0,'value':100},{'type':'rate_app'}]}");
		int dollars = Money.Dollars, crystals = Money.Cry, experience = Experience.Value, rankpoints = Rankpoints.Value;
		Collider back = UnityEngine.Object.FindObjectOfType<MenuBackButton>().collider;
		Assert.Equal(menu.winSettings.winColor, menu.winSettings.headerTextMesh.color);
		Assert.True(menu.blitzkriegOnState.gameObject.activeSelf && !menu.coldbloodOnState.gameObject.activeSelf);
		Assert.Equal(0f, menu.blitzkriegOnState.sprites[0].color.a);
		Animated(menu);
		Assert.Equal(new[] { "350", "2", "40", "120", "8", "4", "75", "1", "2" }, new[] { menu.dollars, menu.cry, menu.rankpoints, menu.xp, menu.shoots,
			menu.kills, menu.accuary, menu.headshoots, menu.deaths }.Select(n => n.animator.GetComponent<tk2dTextMesh>().text));
		Assert.Equal((dollars + 350, crystals + 2, experience + 120, rankpoints + 40), (Money.Dollars, Money.Cry, Experience.Value, Rankpoints.Value));
		Assert.Equal(1f, menu.blitzkriegOnState.sprites[0].color.a);
		Assert.False(back.enabled);

		// The popups come as three bonus dialogs and a yes/no dialog: the quest's 500 dollars, the
		// level's 5 crystals and the rank's 100 dollars. That gives dollars +350+500+100 and
		// crystals +2+5.
		menu.OnAnimationEnd(null);
		EngineLoop.Step();
		DialogBasic[] shown = dialogs.GetComponentsInChildren<DialogBasic>();
		Assert.Equal(new[] { "BonusDialog", "BonusDialog", "BonusDialog", "YesNoDialog" }, shown.Select(d => d.GetType().Name));
		BonusDialog[] bonuses = shown.OfType<BonusDialog>().ToArray();
		Assert.Equal(ServerData.GetDailyQuestByID(1).name, bonuses[0].subheader.text);
		Assert.Equal(new[] { "dollars", "crystals", "dollars" }, bonuses.Select(d => new[] { d.dollars, d.crystals, d.rankPoints, d.experience }.Single(o => o.activeSelf).name));
		Assert.Equal((dollars + 350 + 500 + 100, crystals + 2 + 5), (Money.Dollars, Money.Cry));
		Assert.True(menu.state == MenuBattleResults.States.idle && back.enabled);

		// Taking a bonus sends checkmoney; the rate dialog's ok sends rated_app.
		bonuses[0].getButton.SimulateClick();
		Assert.True(Sent("checkmoney"));
		((YesNoDialog)shown[3]).okbutton.SimulateClick();
		Assert.True(Sent("rated_app"));
	}

	[Fact]
	public void DefeatShowsTheDefeatHeaderAddsNothingAndAnUnlockedWeaponComesAsAMessage()
	{
		// A defeat adds no money or rankpoints and shows no badge. Its new_weapon popup becomes
		// the only dialog, a message ending in the weapon's default name and a period.
		MenuBattleResults menu = Results("{'iswin':false,'kills':0,'popups':[{'type':'new_weapon','item_type':2}]}");
		int dollars = Money.Dollars, rankpoints = Rankpoints.Value;
		Assert.Equal(menu.winSettings.defeatColor, menu.winSettings.headerTextMesh.color);
		Animated(menu);
		Assert.Equal((dollars, rankpoints, "0"), (Money.Dollars, Rankpoints.Value, menu.kills.animator.GetComponent<tk2dTextMesh>().text));
		Assert.False(menu.blitzkriegOnState.gameObject.activeSelf || menu.bestOnState.gameObject.activeSelf);

		menu.OnAnimationEnd(null);
		MessageGirl02Dialog message = Assert.Single(dialogs.GetComponentsInChildren<MessageGirl02Dialog>());
		Assert.EndsWith(Weapons.GetWeaponViaType(2).DefaultName + ".", message.message.text);
		Assert.Single(dialogs.GetComponentsInChildren<DialogBasic>());
	}
}
