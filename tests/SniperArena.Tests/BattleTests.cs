/*
 * Tests of the battle scene from start to end. Each test logs in, scripts the game server's
 * replies and pushes, builds the scene by hand, then steps the engine loop frame by frame. It
 * checks the scene's state and the requests the client sent back. Start chains LogIn, joining the
 * game room, pushing the team, setting up the userloadgame answer and Build, in that order, then
 * waits for the Game to report it has started. The constructor and Dispose reset the shared Scene
 * and put back the static input type, team and sound lists, so no test sees another's leftovers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// The battle (Game scene): the start, the round timer, enemies spawned by the server, the end; aiming, zoom, shots and reloads.
public class BattleTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the input type from before
	/// the test switches it to mouse, and Dispose restores it.
	/// </summary>
	readonly SniperArena.InputType inputType = SniperArena.inputType;

	public BattleTests()
	{
		Scene.Reset();
		// Mouse input lets the tests aim through the Mouse X axis and shoot by clicking the
		// looking button.
		SniperArena.inputType = SniperArena.InputType.mouse;
	}

	public void Dispose()
	{
		SniperArena.inputType = inputType;
		SAUser.my_team = 0;
		// Downloads filled both sound lists, so they are cleared here.
		Sounds.game.sounds = Sounds.weapon.sounds = null;
		Scene.Reset();
	}

	/// <summary>
	/// Holds what Build wires up, so tests reach each component directly instead of searching the
	/// scene.
	/// </summary>
	class Battle
	{
		public Game game;
		public GameTimer timer;
		public GameSpawnPoints spawns;
		public GameScopeControl scope;
		public GameShoot shoot;
		public GameLooking looking;
		public GameLookingWeaponHands hands;
		public WeaponAnimationControl weapon;
		public tk2dUIItem lookingButton;
		public BlackScreen black;
		public GameObject map, hitMarker;
	}

	// A child of a GameObject or a component's object.
	static GameObject Node(string name, UnityEngine.Object parent = null, string tag = "Untagged")
	{
		GameObject go = new GameObject(name) { tag = tag };
		// A GameObject parent is used directly and a Component gives its own object's transform;
		// null, or any other Object, leaves the node at the root.
		go.transform.parent = parent is GameObject g ? g.transform : (parent as Component)?.transform;
		return go;
	}

	static T Add<T>(string name, UnityEngine.Object parent, string tag = "Untagged") where T : Component
	{
		return Node(name, parent, tag).AddComponent<T>();
	}

	/// <summary>
	/// Stands in for a prefab or downloaded asset: it is inactive, so its components don't run
	/// while it only waits to be cloned or reparented.
	/// </summary>
	static GameObject Inactive(string name, string tag = "Untagged")
	{
		GameObject go = Node(name, null, tag);
		go.SetActive(false);
		return go;
	}

	static void LogIn(SniperArena.InputType input = SniperArena.InputType.mouse)
	{
		Scene.LogIn();
		SniperArena.inputType = input;
	}

	// What the matchmaking downloaded for Map01: the map, the hands, the rifle's parts (skeleton with its containers and
	// case spawn point, the core and the scope), the enemy bodies (assets) and the sound lists.
	static void Downloads(GameObject assets)
	{
		SniperArena.gametoload = SniperArena.GameNames.Map01;
		GameEnvironment.environmentGame.mapPrefab = Inactive("Map01");
		Hands.hands.model = Inactive("Hands");
		Hands.hands.model.AddComponent<Animator>();
		GameObject skeleton = Inactive("Rifle_Skeleton", "WeaponSkeleton");
		skeleton.AddComponent<Animator>();
		skeleton.AddComponent<RifleAnimationCallbacks>();
		Add<WeaponCaseSpawnpoint>("CaseSpawn", skeleton);
		Add<WeaponContainer>("Core_Container", skeleton);
		Add<WeaponContainer>("Scope_Container", skeleton);
		// The skeleton must come first: the first test checks that gameModel[0] ends up under the
		// WeaponAnimationControl.
		Weapons.GetActiveWeapon().bundleOptions.gameModel = new List<GameObject> { skeleton, Inactive("AWM_Core", "WeaponPart"), Inactive("Scope_01", "WeaponPart") };
		EnemyCharacter.enemy.standPrefab = Node("Enemy_Stand", assets);
		EnemyCharacter.enemy.sitPrefab = Node("Enemy_Sit", assets);
		EnemyCharacter.enemy.lyingPrefab = Node("Enemy_Lying", assets);
		// Only the sitting body has an Animation, and every spawn point uses the SIT pose, so a
		// spawned enemy is expected to carry one.
		Add<Animation>("Body", EnemyCharacter.enemy.sitPrefab);
		Sounds.game.sounds = new List<AudioClip>();
		Sounds.weapon.sounds = new List<AudioClip>();
	}

	/// <summary>
	/// The collider's object is named and tagged with the same string, and y is its local height
	/// above the enemy's feet. With the sizes below, the body spans 0.2 to 1.4 and the head 1.4 to
	/// 1.8.
	/// </summary>
	static void Box(UnityEngine.Object parent, string tag, float y, Vector3 size)
	{
		BoxCollider box = Add<BoxCollider>(tag, parent, tag);
		box.size = size;
		box.transform.localPosition = new Vector3(0, y, 0);
	}

	// An enemy prefab: head and body hit boxes (tagged), the points it looks and shoots from.
	static GameObject EnemyPrefab(GameObject assets)
	{
		GameEnemy enemy = Add<GameEnemy>("Enemy", assets);
		enemy.gameObject.AddComponent<EnemyAnimationControl>();
		Box(enemy, "EnemyHead", 1.6f, new Vector3(0.4f, 0.4f, 0.4f));
		Box(enemy, "EnemyBody", 0.8f, new Vector3(0.6f, 1.2f, 0.4f));
		enemy.lookAtDummy = Node("LookAtDummy", enemy).transform;
		enemy.forwardTarget = Node("ForwardTarget", enemy).transform;
		enemy.hitTransform = Node("HitTransform", enemy).transform;
		Add<BulletSpawn>("BulletSpawn", enemy);
		enemy.bulletPrefab = Node("EnemyBullet", assets);
		return enemy.gameObject;
	}

	// The Game scene: the player (eyes, gun camera, hands and rifle), the GUI (scope, action and looking buttons, counters),
	// the black screen, the spawn points (one at 10 m ahead, x along the view's right, the next 0.3 m right of it), the ghost sniper; the Game object comes
	// first, so its first frame sees the weapon still loading (it starts the battle then).
	static Battle Build(float spawnX)
	{
		Application.LoadLevel("Game");
		// Bullets, blood, cases and enemy bodies hang under this inactive object and are only ever
		// cloned.
		GameObject assets = Inactive("Assets");
		Downloads(assets);
		Battle b = new Battle();
		b.map = GameEnvironment.environmentGame.mapPrefab;
		// The root stays inactive while every reference is wired, and activating it at the end
		// starts all components at once with their fields already set.
		GameObject root = Inactive("Scene");
		Add<tk2dUIManager>("UIManager", root);
		Transform gui = Add<tk2dCamera>("GUICamera", root, "GuiCamera").transform;
		gui.position = new Vector3(0, 0, -5000);

		b.game = Add<Game>("Game", root);
		GameObject player = Node("Player", root, "Player");
		player.AddComponent<WeaponsSetupForGame>();
		GameEnemyFinder finder = player.AddComponent<GameEnemyFinder>();
		b.hands = player.AddComponent<GameLookingWeaponHands>();
		GameSpecialDevice device = player.AddComponent<GameSpecialDevice>();
		// These four are fetched, not added, so they must already exist on the player through the
		// components added above.
		b.scope = player.GetComponent<GameScopeControl>();
		b.shoot = player.GetComponent<GameShoot>();
		b.looking = player.GetComponent<GameLooking>();
		GameDamage damage = player.GetComponent<GameDamage>();
		Camera eyes = Add<Camera>("PlayerEyes", player);
		// The eyes sit 1.6 above the player, the same height as an enemy's head box centre.
		// Looking straight along z therefore lines up with the head of an enemy standing 10 ahead,
		// which is why the shot test expects EnemyHead.
		eyes.transform.localPosition = new Vector3(0, 1.6f, 0);
		eyes.gameObject.AddComponent<Blur>();
		eyes.gameObject.AddComponent<Rigidbody>();
		Camera gun = Add<Camera>("GunCamera", eyes);
		gun.gameObject.AddComponent<Rigidbody>();
		Transform gunHands = Node("GunHands", gun).transform;
		b.weapon = Add<WeaponAnimationControl>("WeaponAnimationControl", gunHands);
		Storage storage = b.weapon.gameObject.AddComponent<Storage>();
		// A five-round magazine is what the bullet counter first shows as "05".
		storage.RiflesArray.Add(new Rifle { name = "AWM", type = Rifle.Type.bolt, ammoCount = 5, shootDelay = 1200, reloadDelay = 2500, zoomDelay = 400 });
		storage.CasePrefab = Add<CaseController>("Case", assets).gameObject;
		storage.CasePrefab.AddComponent<Rigidbody>();

		GameActionButtons buttons = Add<GameActionButtons>("ActionButtons", gui);
		buttons.shootButton = Add<tk2dUIItem>("ShootButton", buttons);
		buttons.scopeButton = Add<tk2dUIItem>("ScopeButton", buttons);
		buttons.hideButton = Add<tk2dUIItem>("SpecialButton", buttons);
		buttons.hideButton.gameObject.AddComponent<SpecialButton>().mask = Add<tk2dUIMask>("Mask", buttons.hideButton);
		b.lookingButton = Add<tk2dUIItem>("LookingButton", gui);
		b.lookingButton.gameObject.AddComponent<BoxCollider>();
		GameLookingGUIButton lookingGui = b.lookingButton.gameObject.AddComponent<GameLookingGUIButton>();
		lookingGui.shootButton = buttons.shootButton.gameObject;
		lookingGui.scopeButton = buttons.scopeButton.gameObject;
		GameScope scope = Add<GameScope>("Scope", gui);
		scope.view = Node("View", scope);
		scope.freeScope = Node("FreeScope", scope);
		scope.gameLooking = b.looking;
		scope.enemyInfo = Node("EnemyInfo", scope.view);
		scope.enemyHealthBar = Add<tk2dUIProgressBar>("Health", scope.enemyInfo);
		scope.nicknameMesh = Add<tk2dTextMesh>("Nickname", scope.enemyInfo);
		scope.squadnameMesh = Add<tk2dTextMesh>("Squad", scope.enemyInfo);
		scope.flag = Add<tk2dSprite>("Flag", scope.enemyInfo);
		scope.rankIcon = Add<tk2dSprite>("Rank", scope.enemyInfo);
		scope.revenge = Node("Revenge", scope.enemyInfo);
		scope.nextShootIndicator = Add<tk2dUIProgressBar>("NextShoot", scope.view);
		scope.reloadIndicator = Add<tk2dUIProgressBar>("Reload", gui);
		b.hitMarker = scope.hitMarker = Node("HitMarker", scope.view);
		// These stay hidden until zooming, shooting, a hit or a reload turns them on, and the
		// tests wait for exactly those changes.
		scope.view.SetActive(false);
		scope.reloadIndicator.gameObject.SetActive(false);
		scope.nextShootIndicator.gameObject.SetActive(false);
		b.hitMarker.SetActive(false);

		// the statistic table (hidden in play) and the player's health bar belong to other jobs: present, inactive
		GameStatisticBattle statistic = Add<GameStatisticBattle>("Statistic", gui);
		statistic.gameObject.SetActive(false);
		statistic.statisticMeshes = Node("Meshes", statistic);
		statistic.statisticMeshes.SetActive(false);
		b.black = Add<BlackScreen>("BlackScreen", gui);
		b.black.sprite = b.black.gameObject.AddComponent<tk2dSprite>();

		b.spawns = Add<GameSpawnPoints>("SpawnPoints", root);
		b.spawns.enemyPrefab = EnemyPrefab(assets);
		// Ids 1 and 2 match the spawnid sent in respawn pushes. With spawnX 1.5, Point1 is at
		// (1.5, 0, 10) and Point2 at (1.8, 0, 10).
		for (int id = 1; id <= 2; id++)
		{
			GameSpawnPoint point = Add<GameSpawnPoint>("Point" + id, b.spawns);
			point.id = id;
			point.pose = EnemyAnimationControl.Pose.SIT;
			point.transform.position = new Vector3(spawnX + 0.3f * (id - 1), 0, 10);
		}
		GhostSniper ghost = Add<GhostSniper>("GhostSniper", root, "GhostSniper");
		ghost.spawnPoints = b.spawns;
		ghost.bulletPrefab = Node("GhostBullet", assets);

		b.scope.mainCamera = finder.mainCamera = eyes;
		b.scope.gunCamera = gun;
		b.scope.actionButtons = device.actionButtons = buttons;
		b.scope.zoomValueMesh = Add<tk2dTextMesh>("Zoom", scope.view);
		b.scope.scope = scope;
		// One statistic object is shared by shooting, the enemy finder, damage and Game. Showing
		// its meshes is what blocks zooming in the free-shot test.
		b.shoot.battleStatistic = finder.battleStatistic = damage.battleStatistic = statistic;
		b.shoot.weaponAnimation = b.weapon;
		b.shoot.shootEffect = new GameScopeControl.ShootEffect();
		b.shoot.bulletPrefab = Add<GameBullet>("Bullet", assets).gameObject;
		b.shoot.bulletPrefab.GetComponent<GameBullet>().bloodPrefab = Node("Blood", assets);
		b.shoot.bulletSpawn = Node("BulletSpawn", gunHands).transform;
		b.shoot.bulletCountMesh = Add<tk2dTextMesh>("Bullets", gui);
		b.looking.GameLookingGUIButton = b.lookingButton;
		b.looking.sensitivity = Vector2.one;
		// A yaw limit of ±60 is the stop that the finger-drag test runs the view into.
		b.looking.limitAngles = new GameLooking.LimitAngles { min = new Vector3(-60, -30, -10), max = new Vector3(60, 30, 10) };
		b.looking.smoothMoving = new Vector3(2, 2, 2);
		b.hands.GunHandsParent = gunHands;
		// The hands may sway at most 5 either way and ease back at a rate of 2, which is why they
		// return to 0 once the drag stops.
		b.hands.limitAngles = new GameLookingWeaponHands.LimitAngles { min = new Vector2(-5, -5), max = new Vector2(5, 5) };
		b.hands.smoothMoving = new Vector2(2, 2);
		damage.heenComp = Add<GameHealthEnergy>("Health", gui);
		damage.heenComp.gameObject.SetActive(false);
		damage.playerEyes = eyes.gameObject;
		damage.gunCamera = gun.gameObject;
		damage.specialDevice = device;
		device.counterMesh = Add<tk2dTextMesh>("Counter", buttons.hideButton);

		b.timer = b.game.gameObject.AddComponent<GameTimer>();
		b.timer.timeMesh = Add<tk2dTextMesh>("Time", gui);
		b.shoot.game = b.game;
		b.game.spawnPoints = b.spawns;
		b.game.weaponAnimationControl = b.weapon;
		b.game.enemyFinder = finder;
		b.game.gameShoot = b.shoot;
		b.game.gameDamage = damage;
		b.game.battleStatistic = statistic;
		b.game.ghostSniper = ghost;
		b.game.scopeControl = b.scope;
		b.game.gameLooking = b.looking;
		b.game.blackScreen = b.black;
		b.game.specialDevice = device;
		// Activation happens last, so Game's first frames run with every link in place.
		root.SetActive(true);
		return b;
	}

	// Logged in, in the server's game room, the scene loaded and the server's answer to userloadgame: the battle is on.
	static Battle Start(float spawnX = 0, SniperArena.InputType input = SniperArena.InputType.mouse)
	{
		LogIn(input);
		GameServer.Join("Map01_1", true);
		// ME is put on team 0, so respawns on team 0 count as enemies until a test changes the
		// team.
		GameServer.Push("user_team", Json(Me("{'playername':'ME','team':0}")));
		// The answer is in place before Build, so the userloadgame the Game sends is answered and
		// the battle can start. The seekpower 2.5 shows up later on the active helmet.
		GameServer.Reply("userloadgame", "userLoadGameResponse", Json(Me("{'playername':'ME','spawnid':0,'adddata':{'seekpower':2.5}}")));
		Battle b = Build(spawnX);
		Assert.True(EngineLoop.RunUntil(() => b.game.isStarted, 100));
		return b;
	}

	[Fact]
	public void StartingABattleSetsUpTheWeaponStartsTheTimerSpawnsEnemiesAndEndsOnGameEnd()
	{
		// spawnX 0 puts Point1 at (0, 0, 10), straight ahead.
		Battle b = Start();
		Weapon weapon = Weapons.GetActiveWeapon();
		EngineLoop.Run(60);
		Assert.True(b.map.activeSelf);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "userloadgame" && r.Room.IsGame);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "ping" && r.Room != null);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "updategamestatistic");
		Assert.Equal(BlackScreen.States.hided, b.black.state);
		Assert.True(tk2dUIManager.Instance.InputEnabled);
		Assert.Equal(WeaponAnimationControl.State.ready, b.weapon.state);
		Assert.Equal(b.weapon.transform, weapon.bundleOptions.gameModel[0].transform.parent);
		Assert.Equal(b.weapon.transform, Hands.hands.model.transform.parent);
		// The counter is zero-padded to two digits.
		Assert.Equal("05", b.shoot.bulletCountMesh.text);
		Assert.Equal(2.5, Helmets.GetActiveHelmet().attributes.seekpowerTech);

		// 175 seconds is 2×60+55, so the timer shows "02:55", and it keeps counting down on its
		// own between server ticks.
		GameServer.Push("gameTimerTick", Json("{'timer':175}"));
		Assert.True(EngineLoop.RunUntil(() => b.timer.timeMesh.text == "02:55", 10));
		EngineLoop.Run(50);
		Assert.Equal("02:54", b.timer.timeMesh.text);

		Respawn("Bot1", 0);
		EngineLoop.Run(10);
		GameEnemy enemy = b.spawns.GetEnemyViaName("Bot1");
		Assert.NotNull(enemy);
		Assert.Equal(new Vector3(0, 0, 10), enemy.transform.position);
		Assert.NotNull(enemy.GetComponentInChildren<Animation>());

		// A camo with one use left is expected to be gone once the battle ends.
		weapon.camo_type = 1;
		weapon.camo_leftuses = 1;
		GameServer.Push("gameend", new SFSObject());
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu", 200));
		Assert.Equal(0, weapon.camo_type);
		// Leaving for the Menu releases the downloaded map and hands.
		Assert.Null(GameEnvironment.environmentGame.mapPrefab);
		Assert.Null(Hands.hands.model);
	}

	static string Me(string json)
	{
		// Swaps the ME placeholder for this device's id, so the payload names the local player.
		return json.Replace("ME", SAUser.DEVICE_ID);
	}

	static void Respawn(string name, int team, int point = 1)
	{
		// Point defaults to 1, the first spawn point.
		GameServer.Push("respawn", Json("{'playername':'" + name + "','spawnid':" + point + ",'adddata':{'team':" + team + ",'camouflage':0}}"));
	}

	// A player's statistic row (nick, flag, squad, rank), as the server adds it.
	static void Stats(string name, string nick)
	{
		// Flag 4 is what the scope later shows as FLAG_US, and 'WOLF' is shown as "[WOLF]".
		GameServer.Push("addstatisticplayer", Json("{'name':'" + name + "','nick':'" + nick + "','flag':4,'kills':0,'deaths':0,'rankpointscurrent':0,'rankpointsall':600,"
			+ "'weapontype':1,'helmettype':0,'weaponnamemod':'','helmetnamemod':'','team':0,'cup_1':0,'cup_2':0,'cup_3':0,'cup_4':0,'veteran':false,"
			+ "'squad_name':'WOLF','avatar_id':0,'weapon_camo':0,'weapon_handling':0,'helmet_camo':0,'helmet_aero':0}"));
	}

	// Bot1 (or another) on the spawn point with its statistic row, in view of the player.
	static void Enemy(Battle b, string name = "Bot1", string nick = "Hunter", int point = 1)
	{
		Respawn(name, 0, point);
		Stats(name, nick);
		// Waits up to 20 frames for the spawn, then 5 more so the new enemy settles before aiming.
		Assert.True(EngineLoop.RunUntil(() => b.spawns.GetEnemyViaName(name) != null, 20));
		EngineLoop.Run(5);
	}

	[Fact]
	public void AimingThroughTheScopeShowsTheTargetAndShotsHitItAndReload()
	{
		// With the enemy 1.5 to the right at 10 ahead, it sits atan(1.5/10) ≈ 8.53° off the view,
		// so no enemy info shows until the view turns.
		Battle b = Start(1.5f);
		Enemy(b);
		GameScope scope = b.scope.scope;
		b.scope.actionButtons.scopeButton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => scope.view.activeSelf, 500));
		Assert.Equal("X01", b.scope.zoomValueMesh.text);
		Camera eyes = b.scope.mainCamera;
		EngineLoop.Step();
		// At X01 the scope's field of view is 40°, down from the 60° restored after the reload.
		Assert.Equal(40f, eyes.fieldOfView);
		// One wheel notch steps the zoom from X01 to X02 and lowers the look sensitivity to 0.93.
		Raise(tk2dUIManager.Instance, "OnScrollWheelChange", 1f);
		Assert.Equal("X02", b.scope.zoomValueMesh.text);
		EngineLoop.Step();
		Assert.Equal(39.4f, eyes.fieldOfView, 3);
		Assert.Equal(0.93f, b.looking.addSensitivityViaZoom, 3);
		EngineLoop.Run(5);
		Assert.False(scope.enemyInfo.activeSelf);

		// One frame of Mouse X at 8.53 with sensitivity 1 turns the view onto the enemy's head.
		// The axis is zeroed right after so the turn isn't repeated.
		Input.SetAxis("Mouse X", 8.53f);
		EngineLoop.Step();
		Input.SetAxis("Mouse X", 0);
		EngineLoop.Run(60);
		Assert.True(scope.enemyInfo.activeSelf);
		Assert.Equal("Hunter", scope.nicknameMesh.text);
		Assert.Equal("[WOLF]", scope.squadnameMesh.text);
		Assert.Equal("FLAG_US", scope.flag.CurrentSprite.name);
		Assert.Equal(1f, scope.enemyHealth);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "lookatenemy" && r.Params.GetUtfString("playertarget") == "Bot1");

		// Set up before shooting: when the client sends checkhit for Bot1, the server answers 40
		// of 100 health left, which shows as enemyHealth 0.4.
		GameServer.Reply("checkhit", "takeDamage", Json(Me("{'shooter':'ME','target':'Bot1','health':40,'s_h':100}")));
		Assert.True(EngineLoop.RunUntil(() => b.shoot.shootState == GameShoot.ShootStates.idle, 200));
		// With mouse input, clicking the looking area fires, taking the counter from 05 to 04.
		b.lookingButton.SimulateClick();
		Assert.Equal("04", b.shoot.bulletCountMesh.text);
		EngineLoop.Step();
		// X02 of the rifle's 4.5 zoom: a 3.5th of the way from 40° to 10°, widened by the shot at 10°/s for a frame
		Assert.Equal(40 - 30 / 3.5f + 0.2f, eyes.fieldOfView, 3);
		// the ORSIS's kick on the view: up to 0.6 at 8 a second within 0.1 s, back to 0 at 2 a second by 0.4 s after the shot
		float peak = Enumerable.Range(0, 4).Max(_ => { EngineLoop.Step(); return b.looking.GetStun(); });
		// The aim is on the head box, so the fire request names EnemyHead as the part hit.
		Assert.Contains(GameServer.Requests, r => r.Cmd == "playerfire" && r.Params.GetUtfString("playertarget") == "Bot1" && r.Params.GetUtfString("playerpart") == "EnemyHead");
		Assert.True(EngineLoop.RunUntil(() => GameServer.Requests.Any(r => r.Cmd == "checkhit" && r.Params.GetUtfString("playertarget") == "Bot1"), 50));
		Assert.NotNull(GameObject.Find("Blood(Clone)"));
		EngineLoop.Run(10);
		Assert.Equal(0.4f, scope.enemyHealth, 3);
		Assert.True(b.hitMarker.activeSelf);
		EngineLoop.Run(5);
		Assert.Equal((0.6f, 0f), (peak, b.looking.GetStun()));
		// the bolt rifle's animation event (no animation runs here) drops the case
		Weapons.GetActiveWeapon().bundleOptions.gameModel[0].GetComponent<RifleAnimationCallbacks>().DropCase();
		Assert.NotNull(GameObject.Find("Case(Clone)"));

		// The four remaining rounds are fired one by one, each after the weapon is idle again, for
		// five playerfire requests in all.
		for (int shot = 4; shot > 0; shot--)
		{
			Assert.True(EngineLoop.RunUntil(() => b.shoot.shootState == GameShoot.ShootStates.idle, 200));
			b.lookingButton.SimulateClick();
		}
		Assert.Equal("00", b.shoot.bulletCountMesh.text);
		Assert.Equal(5, GameServer.Requests.Count(r => r.Cmd == "playerfire"));
		// An empty magazine starts the reload. The scope closes, the dropped case is removed,
		// checkreload is sent and the counter refills to "05", with zoom and sensitivity back to
		// 60° and 1.
		Assert.True(EngineLoop.RunUntil(() => scope.reloadIndicator.gameObject.activeSelf, 200));
		Assert.False(scope.view.activeSelf);
		Assert.Null(GameObject.Find("Case(Clone)"));
		Assert.True(EngineLoop.RunUntil(() => GameServer.Requests.Any(r => r.Cmd == "checkreload"), 300));
		Assert.Equal("05", b.shoot.bulletCountMesh.text);
		Assert.Equal((60f, 1f), (eyes.fieldOfView, b.looking.addSensitivityViaZoom));
	}

	[Fact]
	public void AimingStraightFromOneEnemyOntoTheNextShowsAndReportsTheNext()
	{
		Battle b = Start(1.5f);
		Enemy(b);
		// Bot2 is on Point2 at (1.8, 0, 10), atan(1.8/10) ≈ 10.20° off centre, so a further turn
		// of 1.7° after the 8.53° moves the aim from Hunter onto Fox.
		Enemy(b, "Bot2", "Fox", 2);
		b.scope.actionButtons.scopeButton.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => b.scope.scope.view.activeSelf, 500));
		foreach ((float turn, string nick) in new[] { (8.53f, "Hunter"), (1.7f, "Fox") })
		{
			Input.SetAxis("Mouse X", turn);
			EngineLoop.Step();
			Input.SetAxis("Mouse X", 0);
			EngineLoop.Run(60);
			Assert.Equal(nick, b.scope.scope.nicknameMesh.text);
		}
		// Moving the aim onto another enemy reports the new target to the server too.
		Assert.Contains(GameServer.Requests, r => r.Cmd == "lookatenemy" && r.Params.GetUtfString("playertarget") == "Bot2");
	}

	[Fact]
	public void AWaitingBattleStaysBehindTheBlackScreenAndLeavesAtOnceOnGameEnd()
	{
		LogIn();
		GameServer.Join("Map01_1", true);
		// No userloadgame answer is set up here, so the Game never starts.
		Battle b = Build(0);
		EngineLoop.Run(60);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "userloadgame");
		Assert.False(b.game.isStarted);
		Assert.Equal(BlackScreen.States.showed, b.black.state);
		Assert.False(tk2dUIManager.Instance.InputEnabled);

		GameServer.Push("gameend", new SFSObject());
		// Even unstarted, a gameend leaves for the Menu within a few frames.
		EngineLoop.Run(6);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void ALobbyRoomSendsTheBattleBackToTheMenuUnloaded()
	{
		LogIn();
		// A room joined with false is not a game room, so the battle returns to the Menu without
		// asking to load a game.
		GameServer.Join("default", false);
		Build(0);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu", 20));
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "userloadgame");
	}

	[Fact]
	public void OnlyEnemiesOnFreePointsSpawnLeaversGoAndTheTimerStopsAtZero()
	{
		Battle b = Start();
		// The player moves to team 1, so Mate, also on team 1, is a teammate and is never spawned.
		GameServer.Push("user_team", Json(Me("{'playername':'ME','team':1}")));
		Respawn("Mate", 1);
		Respawn("Bot1", 2);
		// Bot2 asks for Point1, which Bot1 already holds, so it is not placed.
		Respawn("Bot2", 2);
		// From 1 second the timer runs down and stops at "00:00" instead of going negative.
		GameServer.Push("gameTimerTick", Json("{'timer':1}"));
		EngineLoop.Run(10);
		Assert.Null(b.spawns.GetEnemyViaName("Mate"));
		Assert.Null(b.spawns.GetEnemyViaName("Bot2"));
		Assert.Equal(1, GameObject.FindObjectsOfType(typeof(GameEnemy)).Length);

		// Bot1 leaving frees Point1, so Bot2's repeated respawn now takes it.
		GameServer.Push("onplayerexit", Json("{'playername':'Bot1'}"));
		Respawn("Bot2", 2);
		EngineLoop.Run(100);
		Assert.Null(b.spawns.GetEnemyViaName("Bot1"));
		Assert.NotNull(b.spawns.GetEnemyViaName("Bot2"));
		Assert.Equal(1, GameObject.FindObjectsOfType(typeof(GameEnemy)).Length);
		Assert.Equal("00:00", b.timer.timeMesh.text);
	}

	[Fact]
	public void MapPlayersSpawnTheKnownEnemyPastAPlayerNotYetInTheStatistic()
	{
		Battle b = Start();
		Stats("Bot1", "Hunter");
		// Newcomer has no statistic row and is skipped. Bot1 has one and is placed with the health
		// the list gives.
		GameServer.Push("onmapplayers", Json("{'players':[{'name':'Newcomer','spawnid':2,'camouflage':0,'lookAt':'','health':100},"
			+ "{'name':'Bot1','spawnid':1,'camouflage':0,'lookAt':'','health':70}]}"));
		EngineLoop.Run(5);
		Assert.Equal(70, b.spawns.GetEnemyViaName("Bot1")?.health);
		Assert.Null(b.spawns.GetEnemyViaName("Newcomer"));
	}

	[Fact]
	public void AFreeShotHitsNobodyAndABusyWeaponOrTheStatisticTakesNoShotOrZoom()
	{
		Battle b = Start();
		// The second click lands while the first shot is still busy, so only one round is spent.
		b.lookingButton.SimulateClick();
		b.lookingButton.SimulateClick();
		Assert.Equal("04", b.shoot.bulletCountMesh.text);
		EngineLoop.Run(100);
		// A shot at empty space reports an empty target and never asks for a hit check.
		Assert.Equal("", GameServer.Requests.Single(r => r.Cmd == "playerfire").Params.GetUtfString("playertarget"));
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "checkhit");

		// With the statistic table showing, the scope button does nothing.
		b.game.battleStatistic.statisticMeshes.SetActive(true);
		b.scope.actionButtons.scopeButton.SimulateClick();
		EngineLoop.Run(300);
		Assert.False(b.scope.scope.view.activeSelf);

		// A reload error pushed by the server makes the client send checkreload again.
		GameServer.Push("onreloaderror", new SFSObject());
		EngineLoop.Run(10);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "checkreload");
	}

	static float Yaw(Transform t)
	{
		// The heading in degrees about the vertical axis, from the local forward vector: atan2(x,
		// z) gives 0 looking along z and positive values turning right.
		Vector3 f = t.localRotation * Vector3.forward;
		return (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
	}

	// The finger (held on the looking area) moved 20 px right each frame.
	static void Drag(int from, int to)
	{
		for (int i = from; i < to; i++)
		{
			// At step i the finger is at x = 640 + 20·i, so Drag(10, 60) carries it from 840 to
			// 1820.
			Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640 + 20 * i, 360), phase = TouchPhase.Moved } };
			EngineLoop.Step();
		}
	}

	[Fact]
	public void DraggingAFingerOnTheLookingAreaTurnsTheViewWithinItsLimitsAndSwaysTheHands()
	{
		Battle b = Start(0, SniperArena.InputType.mobile);
		Transform gunHands = b.hands.GunHandsParent;
		// The press is raised by hand with finger 0, the same id the simulated touches use.
		b.lookingButton.Touch = new tk2dUITouch { fingerId = 0 };
		Raise(b.lookingButton, "OnDownUIItem", b.lookingButton);
		Drag(0, 10);
		// After ten 20-pixel moves the view has turned right but not yet reached the 60° stop.
		Assert.InRange(Yaw(b.looking.transform), 5f, 59f);
		Assert.True(Yaw(gunHands) > 0.5f);
		Drag(10, 60);
		Raise(b.lookingButton, "OnUp");
		Input.touches = new Touch[0];
		EngineLoop.Run(100);
		// After the long drag the yaw is held at the 60° limit, and once released the hands ease
		// back to 0.
		Assert.Equal(60f, Yaw(b.looking.transform), 1);
		Assert.Equal(0f, Yaw(gunHands), 1);

		// On mobile, the shoot button fires instead of the looking area.
		b.scope.actionButtons.shootButton.SimulateClick();
		Assert.Equal("04", b.shoot.bulletCountMesh.text);
	}
}
