/*
 * Builds a battle scene by hand, feeds it server events and checks what the player sees and what
 * the client sends back. Battle logs in, joins a room and loads the Game level. It then creates
 * the objects the scene would hold, setting their references by reflection (Nodes, Parts, Wire)
 * while the roots stay inactive, switches them all on and waits for the battle to start. Each test
 * sends events with Push, which queues a server command and runs six frames, presses tk2d buttons
 * with Click, and reads the sent requests back with Requests. The game's state (money, boosters,
 * server data) sits in static fields, so every test starts from Scene.Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;
using static Scene;

// Battle jobs 3-4 in a minimal Game scene: damage, death and respawn; boosters, the IR device, map bonuses.
public class BattleDamageTests
{
	/// <summary>
	/// The respawn event for the local player at spawn point 1 on team 0; Spawn rewrites its name
	/// and point for other players.
	/// </summary>
	const string MeBack = "{'playername':'@me','spawnid':1,'adddata':{'team':0}}";
	Game game;
	GameDamage damage;
	GameHealthEnergy health;
	BloodSplatter blood;
	HitDirectionMarker marker;
	GameStatisticBattle stats;
	GameSpecialDevice device;
	Material ground;
	GameActionButtons buttons;
	GameSpawnPoints spawns;
	BlackScreen black;
	Transform panel;
	/// <summary>
	/// Every root made by Battle, kept inactive until all references are set. A test that builds a
	/// second scene clears this list first, so old roots are not switched on again.
	/// </summary>
	readonly List<GameObject> roots = new List<GameObject>();

	public BattleDamageTests()
	{
		// xUnit builds a new instance for every test, so the fields below are always set by this
		// test's own Battle.
		Scene.Reset();
	}

	Blur Eyes
	{
		// The blur on the player's eyes camera; the tests expect it on while dead and off again
		// after the respawn.
		get { return damage.playerEyes.GetComponent<Blur>(); }
	}

	static ISFSObject Json(string json)
	{
		// Events are written with single quotes and @me for the local player's device id, and both
		// are replaced before the JSON is parsed. Example: {'target':'@me'} becomes
		// {"target":"<device id>"}.
		return SFSObject.NewFromJsonData(json.Replace('\'', '"').Replace("@me", SAUser.DEVICE_ID));
	}

	// The client handles the server's events ten times a second.
	static void Push(string cmd, string json)
	{
		GameServer.Push(cmd, Json(json));
		// Six frames give the client time to take in the event before the test checks it.
		EngineLoop.Run(6);
	}

	static void Spawn(string name, int id)
	{
		// Spawn("Enemy", 2) gives {'playername':'Enemy','spawnid':2,'adddata':{'team':0}}, because
		// the only 1 in MeBack is the spawn id.
		Push("respawn", MeBack.Replace("@me", name).Replace("1", id.ToString()));
	}

	static void Kill(int deaths)
	{
		// The enemy kills the local player; a test that kills twice passes 1 and then 2.
		Push("kill", "{'shooter':'Enemy','target':'@me','target_deaths':" + deaths + "}");
	}

	static void Click(Component c)
	{
		// Clicks through the tk2dUIItem on the same object, so the component passed must sit on a
		// button; six frames then let the click's effects run.
		c.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(6);
	}

	static GameObject Node(string name, Transform parent, string tag = "Untagged")
	{
		GameObject go = new GameObject(name) { tag = tag };
		go.transform.parent = parent;
		return go;
	}

	static T Add<T>(string name, Transform parent, string tag = "Untagged") where T : Component
	{
		return Node(name, parent, tag).AddComponent<T>();
	}

	GameObject Root(string name, string tag = "Untagged")
	{
		// Roots start inactive so none of their components runs before Battle has set its
		// references; Battle switches them all on at its end.
		GameObject go = Node(name, null, tag);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	// The named GameObject/Transform fields get child objects; Parts: child objects with a T (buttons with a collider).
	static void Nodes(Component owner, params string[] fields)
	{
		foreach (string f in fields)
		{
			GameObject go = Node(f, owner.transform);
			// The field must be public, since GetField looks only at public instance fields. A
			// Transform field gets the child's transform, a GameObject field the child itself.
			Set(owner, f, owner.GetType().GetField(f).FieldType == typeof(Transform) ? go.transform : go);
		}
	}

	static void Parts<T>(Component owner, params string[] fields) where T : Component
	{
		foreach (string f in fields)
		{
			// Each part lives on its own child, named after the field.
			T part = Add<T>(f, owner.transform);
			if (part is tk2dUIItem)
				part.gameObject.AddComponent<BoxCollider>();
			Set(owner, f, part);
		}
	}

	// The references the scene sets: each public field takes the part of its type.
	static void Wire(Component target, params Component[] parts)
	{
		// Matches on the exact runtime type, so a field typed as a base class of a part stays
		// unset, and when two parts share a type the later one wins. Example: Wire(damage, health,
		// stats, device, blood) fills the GameHealthEnergy, GameStatisticBattle, GameSpecialDevice
		// and BloodSplatter fields of GameDamage.
		foreach (FieldInfo f in target.GetType().GetFields())
			foreach (Component p in parts)
				if (f.FieldType == p.GetType())
					f.SetValue(target, p);
	}

	// A booster button of the battle panel (named by its type) with its buy confirmation.
	void Booster(string name)
	{
		// The button is a child of the panel named after the booster type; Boosters looks it up
		// later by the same name.
		GameBoosters b = Add<GameBoosters>(name, panel);
		b.gameObject.AddComponent<BoxCollider>();
		b.gameObject.AddComponent<tk2dUIItem>();
		// Enum.Parse throws for a name that is not a SniperArena.BoosterTypes member, so only
		// those names work here.
		b.type = (SniperArena.BoosterTypes)Enum.Parse(typeof(SniperArena.BoosterTypes), name);
		Parts<tk2dUIMask>(b, "mask");
		b.mask.size = new Vector2(100, 100);
		Nodes(b, "confirm");
		Add<tk2dSlicedSprite>("Background", b.confirm.transform);
		b.buybutton = Add<tk2dUIItem>("Buy", b.confirm.transform);
		b.buybutton.gameObject.AddComponent<BoxCollider>();
		// The buy confirmation starts hidden; clicking the booster is what shows it in the buy
		// test.
		b.confirm.SetActive(false);
		GameBooster v = b.gameObject.AddComponent<GameBooster>();
		Nodes(v, "onState", "offState");
		Parts<tk2dTextMesh>(v, "costMesh", "valueMesh");
		Parts<tk2dSprite>(v, "scope");
		// Only the location booster has a timed state; the buy test expects it shown once that
		// booster is on.
		if (name == "location")
		{
			Nodes(v, "timeState");
			Parts<tk2dTextMesh>(v, "timeValueMesh");
			v.timeState.SetActive(false);
		}
	}

	GameBoosters Boosters(string name)
	{
		return panel.FindChild(name).GetComponent<GameBoosters>();
	}

	static MapBonus[] Bonuses()
	{
		// Used to count the bonuses on the map after spawns and hits.
		return (MapBonus[])UnityEngine.Object.FindObjectsOfType(typeof(MapBonus));
	}

	// Logged in, in the game room, the Game scene built (the helmet's IR battery given) and the battle on.
	void Battle(double battery = 0)
	{
		// The battery argument becomes the active helmet's IR battery; 0 leaves the IR button
		// hidden, as the last device test checks.
		LogIn();
		SniperArena.gametoload = SniperArena.GameNames.Map01;
		SniperArena.battle_mode = 0;
		// A respawn time and a paid respawn cost of 5: the tests expect the timer to read "05" and
		// the cost "5".
		ServerData.vars["RESPAWN_TIME"] = ServerData.vars["RESPAWN_COST_TYPE1"] = 5;
		// The battery bonus time; starting from a battery of 8, the bonus test expects the counter
		// to read 18 after a battery hit.
		ServerData.vars["BONUS_BATTERY_TIME"] = 10;
		Helmets.GetActiveHelmet().attributes.battery = battery;
		// ir_work_time goes at most every 3 s of the wall clock: this battle starts afresh
		typeof(GameSpecialDevice).GetField("last_sent_time", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0L);
		// Joins the room, puts the player on team 0 and prepares the answer for when the scene
		// sends userloadgame.
		GameServer.Join("Map01_1", true);
		Push("user_team", "{'playername':'@me','team':0}");
		GameServer.Reply("userloadgame", "userLoadGameResponse", Json("{'playername':'@me','adddata':{}}"));
		Application.LoadLevel("Game");
		Transform assets = Node("Assets", null).transform;
		// Prefabs and parts the tests do not run sit under this inactive object, so they never run
		// themselves; only objects made from them do.
		assets.gameObject.SetActive(false);
		EnemyCharacter.enemy.standPrefab = Node("EnemyStand", assets);
		(Sounds.game.sounds, Sounds.weapon.sounds) = (new List<AudioClip>(), new List<AudioClip>());

		Root("UIManager").AddComponent<tk2dUIManager>();
		Transform gui = Root("GuiCamera", "GuiCamera").AddComponent<tk2dCamera>().transform;
		GameObject player = Root("Player", "Player");
		damage = player.AddComponent<GameDamage>();
		device = player.AddComponent<GameSpecialDevice>();
		// These three are read from the player, not added: they are expected to come with the
		// components added just above.
		GameScopeControl scope = player.GetComponent<GameScopeControl>();
		GameShoot shoot = player.GetComponent<GameShoot>();
		GameLooking looking = player.GetComponent<GameLooking>();
		scope.mainCamera = Add<Camera>("Eyes", player.transform);
		scope.gunCamera = Add<Camera>("GunCamera", scope.mainCamera.transform);
		damage.playerEyes = scope.mainCamera.gameObject;
		damage.gunCamera = scope.gunCamera.gameObject;
		// The eyes' blur starts off; death is expected to turn it on.
		damage.playerEyes.AddComponent<Blur>().enabled = false;
		damage.playerEyes.AddComponent<FlareLayer>();
		damage.playerEyes.AddComponent<Rigidbody>();
		damage.gunCamera.AddComponent<Rigidbody>();
		buttons = Add<GameActionButtons>("ActionButtons", gui);
		Parts<tk2dUIItem>(buttons, "shootButton", "hideButton", "scopeButton");
		// The hide button doubles as the IR device button; its SpecialButton mask, up to 100 high,
		// is checked in the IR test.
		SpecialButton special = buttons.hideButton.gameObject.AddComponent<SpecialButton>();
		special.mask = Add<tk2dUIMask>("Mask", special.transform);
		special.maskmaxvalue = 100;
		GameScope view = Add<GameScope>("Scope", gui);
		Nodes(view, "view", "freeScope", "hitMarker");
		Parts<tk2dUIProgressBar>(view, "nextShootIndicator", "reloadIndicator");
		scope.zoomValueMesh = Add<tk2dTextMesh>("Zoom", gui);
		shoot.bulletCountMesh = Add<tk2dTextMesh>("Bullets", gui);
		looking.GameLookingGUIButton = Add<tk2dUIItem>("Looking", gui);
		looking.smoothMoving = Vector3.one;
		looking.limitAngles = new GameLooking.LimitAngles();

		health = Add<GameHealthEnergy>("Health", gui);
		// Health is a fraction with 1 as full: a takeDamage health of 60 is expected to read 0.6.
		health.health = 1;
		Nodes(health, "cornierMask", "glow");
		Parts<tk2dSlicedSprite>(health, "effectbg1", "effectbg2", "borderhealth");
		Parts<tk2dUIProgressBar>(health, "normalbar", "bonusbar");
		health.normalbar.slicedSpriteBar = Add<tk2dSlicedSprite>("Fill", health.normalbar.transform);
		blood = Add<BloodSplatter>("Blood", gui);
		Parts<tk2dSprite>(blood, "lowSplatter", "mediumSplatter", "highSplatter");
		// All splatters start transparent, so a hit shows as alpha rising above 0.8 and then
		// fading back to 0.
		blood.lowSplatter.color = blood.mediumSplatter.color = blood.highSplatter.color = new Color(1, 1, 1, 0);
		marker = Add<HitDirectionMarker>("HitDirection", gui);
		marker.player = player.transform;
		Nodes(marker, "marker");
		// The direction marker stays hidden until a hit from a shooter it can point at.
		marker.marker.SetActive(false);
		black = Add<BlackScreen>("BlackScreen", gui);
		black.sprite = black.gameObject.AddComponent<tk2dSprite>();
		stats = Add<GameStatisticBattle>("Statistic", gui);
		Nodes(stats, "statisticMeshes", "respawnblock");
		Parts<tk2dTextMesh>(stats, "respawntimerMesh", "respawnCostMesh", "respawnUnactiveCostMesh");
		Parts<tk2dUIItem>(stats, "forcerespawnbutton", "forcerespawnbuttonUnactive", "showButton", "exitButton", "replayButton", "facebookButton", "menuButton");
		stats.statisticMeshes.SetActive(false);
		stats.respawnblock.SetActive(false);
		stats.hideitems = new GameObject[0];
		panel = Node("Boosters", gui).transform;
		// The three booster buttons; each name is parsed as a booster type.
		Booster("health");
		Booster("bullet");
		Booster("location");

		// the map's ground, under the tag Matchmaking resets its shader by
		Root("Ground", "Ground").AddComponent<MeshRenderer>().material = ground = new Material();
		spawns = Root("SpawnPoints").AddComponent<GameSpawnPoints>();
		MapBonusSpawner bonuses = Root("Bonuses").AddComponent<MapBonusSpawner>();
		// Only battery and health prefabs exist; the bonus test sends four spawns and expects just
		// these two kinds on the map.
		Set(bonuses, "m_BonusPrefabs", new[] { MapBonus.MapBonusType.Battery, MapBonus.MapBonusType.Health }.Select(t =>
		{
			MapBonus b = Add<MapBonus>(t.ToString(), assets, "MapBonus");
			b.BonusType = t;
			return b;
		}).ToArray());
		GameEnemy enemy = Add<GameEnemy>("Enemy", assets);
		enemy.gameObject.AddComponent<EnemyAnimationControl>();
		Nodes(enemy, "hitTransform", "bulletSpawn", "forwardTarget", "lookAtDummy");
		// The enemy's hit point, one unit above its origin.
		enemy.hitTransform.localPosition = Vector3.up;
		enemy.bulletPrefab = Node("EnemyBullet", assets);
		spawns.enemyPrefab = enemy.gameObject;
		// Spawn points stand at x = 20 * i - 30, so point 1 is at -10 and point 2 at 10. Bonus
		// points get the same ids, 1 and 2.
		for (int i = 1; i <= 2; i++)
		{
			GameSpawnPoint point = Add<GameSpawnPoint>("Point" + i, spawns.transform);
			point.id = i;
			point.transform.position = new Vector3(20 * i - 30, 0, 0);
			Add<MapBonusSpawnPoint>("BonusPoint" + i, bonuses.transform).m_ID = i;
		}
		// Shots between other players come from the ghost sniper; one test fires from the enemy at
		// point 1 at a player at point 2 and expects the bullet to move towards +x.
		GhostSniper ghost = Root("GhostSniper", "GhostSniper").AddComponent<GhostSniper>();
		ghost.spawnPoints = spawns;
		ghost.bulletPrefab = Node("GhostBullet", assets);

		GameSpecialDeviceEffect noise = Add<GameSpecialDeviceEffect>("Noise", gui);
		Nodes(noise, "upperBgLine", "lowerBgLine", "background", "upperLine", "lowerLine", "lines");
		// The noise effect starts inactive; the IR test expects it on while the device runs.
		noise.gameObject.SetActive(false);
		device.gunLights = Node("GunLights", scope.gunCamera.transform);
		device.counterMesh = Add<tk2dTextMesh>("Counter", special.transform);
		device.freeScope = view.freeScope;
		device.specialColor = Color.yellow;
		// The only GUI hidden while dead; the tests read its return as the respawn.
		damage.guiToHide = new[] { buttons.gameObject };

		game = Root("Game").AddComponent<Game>();
		game.gameObject.AddComponent<GameTimer>().timeMesh = Add<tk2dTextMesh>("Time", gui);
		// parts these jobs don't run (the rifle model, aiming, chat, messages, the log's animation): inactive
		Transform notRun = Node("NotRun", assets).transform;
		WeaponAnimationControl weapon = Add<WeaponAnimationControl>("Weapon", notRun);
		GameBattleLog log = Add<GameBattleLog>("BattleLog", notRun);
		GamebattleLogBonusElement element = Add<GamebattleLogBonusElement>("BonusElement", assets);
		Parts<tk2dTextMesh>(element, "shooterText", "valueText");
		Parts<tk2dSprite>(element, "shooterFlagSprt");
		log.bonusElementPrefab = element.gameObject;
		// Wire matches by exact type, so each list names one part for each field type the
		// component needs.
		Wire(game, spawns, weapon, Add<GameEnemyFinder>("Finder", notRun), shoot, damage, stats, ghost, marker, scope, looking, black,
			Add<SerialMessages>("Messages", notRun), device, log, Add<Chat>("Chat", notRun));
		Wire(shoot, game, stats, weapon);
		Wire(damage, health, stats, device, blood);
		Wire(device, buttons, black, spawns, noise);
		Wire(scope, buttons, view);
		Wire(view, looking);
		Wire(stats, scope);
		// Switching the roots on last lets every component start with its references in place.
		foreach (GameObject root in roots)
			root.SetActive(true);
		// The battle counts as on once Game reports it started and the black screen has faded out,
		// within 100 frames.
		Assert.True(EngineLoop.RunUntil(() => game.isStarted && black.state == BlackScreen.States.hided, 100));
	}

	[Fact]
	public void HitsLowerHealthWithBloodAndAMarkerTowardsTheShooterAndDeathRespawnsAfterTheCheck()
	{
		Battle();
		Spawn("Enemy", 1);
		// The enemy at point 1 (x = -10) hits the player. The marker turns to 90 degrees about z
		// and the medium splatter shows; 75 frames later both are gone and the bar reads 0.6.
		Push("takeDamage", "{'shooter':'Enemy','target':'@me','health':60}");
		Assert.True(marker.marker.activeSelf && blood.mediumSplatter.color.a > 0.8f);
		Assert.Equal(90, marker.marker.transform.localRotation.eulerAngles.z, 1);
		EngineLoop.Run(75);
		Assert.False(marker.marker.activeSelf);
		Assert.Equal(0, blood.mediumSplatter.color.a);
		Assert.Equal(0.6f, health.normalbar.Value, 2);

		// The check's answer is ready before the kill. The test expects the client to send
		// checkrespawn only once the respawn time is up, exactly once, and then to respawn.
		GameServer.Reply("checkrespawn", "respawn", Json(MeBack));
		Kill(1);
		Assert.Equal("05", stats.respawntimerMesh.text);
		Assert.False(buttons.gameObject.activeSelf);
		Assert.True(Eyes.enabled && blood.highSplatter.color.a > 0.8f);
		// After 75 frames the statistics are shown, but the 5 s timer has not run out, so no check
		// has been sent yet.
		EngineLoop.Run(75);
		Assert.True(stats.statisticMeshes.activeSelf);
		Assert.Empty(Requests("checkrespawn"));
		Assert.True(EngineLoop.RunUntil(() => buttons.gameObject.activeSelf, 300));
		Assert.Single(Requests("checkrespawn"));
		Assert.False(stats.respawnblock.activeSelf || stats.statisticMeshes.activeSelf || Eyes.enabled);
		// Sixty frames after the respawn, health is full again.
		EngineLoop.Run(60);
		Assert.Equal(1f, health.normalbar.Value, 2);
	}

	[Fact]
	public void MyHitsMarkTheScopeDotHitsShowNoMarkerZeroHealthWaitsForTheKillAndShotsAtOthersFlyFromTheGhost()
	{
		Battle();
		Spawn("Enemy", 1);
		Spawn("Other", 2);
		// The player's own hit: the target's health becomes 40 and s_h, the shooter's health, 70,
		// which reads as 0.7. The player's own splatters stay clear.
		Push("takeDamage", "{'shooter':'@me','target':'Enemy','health':40,'s_h':70}");
		Assert.Equal(40, spawns.GetEnemyViaName("Enemy").health);
		Assert.True(game.scopeControl.scope.hitMarker.activeSelf);
		Assert.Equal(0.7f, health.health, 3);
		Assert.Equal(0, blood.lowSplatter.color.a + blood.mediumSplatter.color.a + blood.highSplatter.color.a);
		// A hit from ____DOT____ bleeds but shows no direction marker.
		Push("takeDamage", "{'shooter':'____DOT____','target':'@me','health':50}");
		Assert.True(blood.mediumSplatter.color.a > 0.8f);
		Assert.False(marker.marker.activeSelf);
		// Zero health alone does not start the respawn: the block waits for the kill event, and
		// the bar keeps 0.5 from the previous hit.
		Push("takeDamage", "{'shooter':'Enemy','target':'@me','health':0}");
		Assert.Equal(0.5f, health.health, 3);
		Assert.False(stats.respawnblock.activeSelf);

		// The enemy at point 1 (x = -10) fires at Other at point 2 (x = 10), so the ghost's bullet
		// moves towards +x and is gone within 30 more frames.
		Push("enemyFire", "{'playershooter':'Enemy','playertarget':'Other','bulletspeed':20}");
		Transform bullet = GameObject.Find("GhostBullet(Clone)").transform;
		float x = bullet.position.x;
		EngineLoop.Run(3);
		Assert.True(bullet.position.x > x);
		EngineLoop.Run(30);
		Assert.Null(GameObject.Find("GhostBullet(Clone)"));
	}

	[Fact]
	public void APaidRespawnTakesItsCrystalsAndAsksTheServerButNotWhenThePlayerIsTooPoor()
	{
		Battle();
		// Three crystals are fewer than the cost of 5, so only the inactive button is shown and
		// clicking it sends nothing.
		Money.Cry = 3;
		Kill(1);
		Assert.Equal("5", stats.respawnCostMesh.text);
		Assert.False(stats.forcerespawnbutton.gameObject.activeSelf);
		EngineLoop.Run(60);
		Click(stats.forcerespawnbuttonUnactive);
		Push("respawn", MeBack);
		Assert.Empty(Requests("forcerespawn"));
		Assert.Equal(3, Money.Cry);

		// With 20 crystals the paid respawn takes 5 and leaves 15. No checkrespawn follows in the
		// next 250 frames, since the player is already back.
		Money.Cry = 20;
		Kill(2);
		EngineLoop.Run(60);
		GameServer.Reply("forcerespawn", "respawn", Json(MeBack));
		Click(stats.forcerespawnbutton);
		Assert.Single(Requests("forcerespawn"));
		Assert.Equal(15, Money.Cry);
		Assert.True(buttons.gameObject.activeSelf);
		EngineLoop.Run(250);
		Assert.Empty(Requests("checkrespawn"));
	}

	[Fact]
	public void UsingABoosterSendsItsTypeAndTheServersAnswerTurnsItOnAndHeals()
	{
		Battle();
		// Damage comes first so the heal has something to restore; the health booster count starts
		// at 2.
		Push("takeDamage", "{'shooter':'____DOT____','target':'@me','health':40}");
		GameBooster heal = Boosters("health").GetComponent<GameBooster>();
		Assert.Equal("2", heal.valueMesh.text);
		Click(heal);
		ExtensionRequest use = Assert.Single(Requests("use_booster"));
		// Both fields must be 0: the health booster, not made permanent.
		Assert.Equal(0, use.Params.GetInt("type") + use.Params.GetInt("permanent"));
		// The server's answer carries the amount left, 1, and turns the booster on: full health
		// and a red border.
		Push("booster_on", "{'name':'@me','type':0,'amount':1}");
		Assert.Equal("1", heal.valueMesh.text);
		Assert.Equal(1f, health.health);
		Assert.Equal(Color.red, health.borderhealth.color);
	}

	[Fact]
	public void BoosterRequestsWaitForTheAnswerARejectionFreesThemAndAPermanentOneIsSwitchedOff()
	{
		Battle();
		// Three bullet boosters. The second click comes while the first request is unanswered and
		// sends nothing; the rejection frees the button, so the third click sends the second
		// request.
		SAUser.boosters[1] = 3;
		GameBooster bullet = Boosters("bullet").GetComponent<GameBooster>();
		Click(bullet);
		Click(bullet);
		Push("booster_rejected", "{'type':1,'amount':3}");
		Click(bullet);
		Assert.Equal(2, Requests("use_booster").Count);
		Push("booster_on", "{'name':'@me','type':1,'amount':2}");
		Assert.Equal(Color.red, bullet.scope.color);
		// A click while the booster is on asks for it to be permanent; a click while permanent
		// asks to switch it off.
		Click(bullet);
		Assert.Equal(1, Requests("use_booster").Last().Params.GetInt("permanent"));
		Push("booster_permanent", "{'type':1}");
		Assert.Equal(Color.red, bullet.valueMesh.color);
		Click(bullet);
		Assert.Equal(1, Assert.Single(Requests("off_booster")).Params.GetInt("type"));
		// The first off ends the permanent state and sets the value's color; the second ends the
		// booster and turns its scope white.
		Push("booster_off", "{'name':'@me','type':1,'permanent':1}");
		Assert.Equal(new Color(1, 0.7058824f, 0, 1), bullet.valueMesh.color);
		Push("booster_off", "{'name':'@me','type':1,'permanent':0}");
		Assert.Equal(Color.white, bullet.scope.color);
	}

	[Fact]
	public void BuyingABoosterInBattlePaysCrystalsTheServersAnswerAddsItAndTheBattleEndsCleanly()
	{
		Battle();
		List<string> errors = new List<string>();
		// Collects error logs so the end of the battle can be checked to log none.
		Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Error) errors.Add(text); });
		// No health boosters are left. Its confirmation shows an unactive buy button and buying
		// sends nothing; 40 frames on, clicking the booster again hides the confirmation.
		SAUser.boosters[0] = 0;
		GameBoosters heal = Boosters("health");
		tk2dSlicedSprite background = heal.confirm.transform.FindChild("Background").GetComponent<tk2dSlicedSprite>();
		Click(heal);
		Assert.Equal("BtnUnactive", background.CurrentSprite.name);
		Click(heal.buybutton);
		Assert.Empty(Requests("buy_booster_in_battle"));
		Assert.True(heal.confirm.activeSelf);
		EngineLoop.Run(40);
		Click(heal);
		Assert.False(heal.confirm.activeSelf);

		GameBoosters location = Boosters("location");
		// The location booster can be bought: id 7 is sent, 110 crystals remain and the
		// confirmation closes. Then shop_buy_ok for group 3, id 7 sets its count to 5.
		Click(location);
		Assert.Equal("BtnBlue", location.confirm.transform.FindChild("Background").GetComponent<tk2dSlicedSprite>().CurrentSprite.name);
		Click(location.buybutton);
		Assert.Equal(7, Assert.Single(Requests("buy_booster_in_battle")).Params.GetInt("id"));
		Assert.Equal(110, Money.Cry);
		Assert.False(location.confirm.activeSelf);
		Push("shop_buy_ok", "{'group':3,'id':7}");
		GameBooster used = location.GetComponent<GameBooster>();
		Assert.Equal("5", used.valueMesh.text);
		// Using it sends type 2; once on, it shows its time state and the amount 4 from the
		// answer.
		Click(location);
		Assert.Equal(2, Assert.Single(Requests("use_booster")).Params.GetInt("type"));
		Push("booster_on", "{'name':'@me','type':2,'amount':4}");
		Assert.True(used.timeState.activeSelf);
		Assert.Equal("4", used.valueMesh.text);

		// The gameend event must bring the Menu level within 200 frames without any logged error.
		GameServer.Push("gameend", new SFSObject());
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Menu", 200));
		Assert.Empty(errors);
	}

	[Fact]
	public void TheIrDeviceSwitchesOnBehindTheBlackScreenCountsDownReportsItsTimeAndRunsOut()
	{
		Battle(8);
		// Battle(8) gives the helmet 8 of IR battery, shown on the counter.
		Assert.Equal("8", device.counterMesh.text);
		Click(buttons.hideButton);
		// The press brings the black screen up first. Behind it the noise effect switches on, the
		// gun lights go off and the ambient light takes the device's yellow.
		EngineLoop.Run(20);
		Assert.Equal(BlackScreen.States.showing, black.state);
		Assert.True(EngineLoop.RunUntil(() => device.noiseEffect.gameObject.activeSelf, 50));
		Assert.False(device.gunLights.activeSelf);
		Assert.Equal(Color.yellow, RenderSettings.ambientLight);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.on, 60));
		// Once the device is on, the black screen is gone and the ground's _Light is 0.15.
		Assert.Equal((BlackScreen.States.hided, 0.15f), (black.state, ground.GetFloat("_Light")));
		// 175 frames later the first ir_work_time reports 1 and the counter reads 5. The device
		// then runs until the counter reaches 0 and _Light is back to 1.
		EngineLoop.Run(175);
		Assert.Equal(1, Requests("ir_work_time")[0].Params.GetInt("time"));
		Assert.Equal("5", device.counterMesh.text);
		Assert.True(buttons.hideButton.GetComponent<SpecialButton>().mask.size.y > 30);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.off, 500));
		Assert.Equal((0f, 1f), (float.Parse(device.counterMesh.text), ground.GetFloat("_Light")));
		Assert.False(device.noiseEffect.gameObject.activeSelf);
		Assert.True(device.gunLights.activeSelf);
	}

	[Fact]
	public void APressWhileSwitchingIsIgnoredAPressWhileOnOrDeathSwitchesTheIrDeviceOffAndNoBatteryHidesIt()
	{
		Battle(20);
		// The second click comes while the device is switching and is ignored, so the device ends
		// up on rather than back off.
		Click(buttons.hideButton);
		Click(buttons.hideButton);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.on, 150));
		Click(buttons.hideButton);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.off, 150));
		Assert.False(device.noiseEffect.gameObject.activeSelf);
		Click(buttons.hideButton);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.on, 150));
		// Death switches a running device off.
		Kill(1);
		Assert.True(EngineLoop.RunUntil(() => device.state == GameSpecialDevice.States.off, 150));

		// A second scene in the same test: the old roots are cleared so the new Battle does not
		// switch them on again. With no battery, the IR button is hidden.
		Scene.Reset();
		roots.Clear();
		Battle(0);
		Assert.False(buttons.hideButton.gameObject.activeSelf);
	}

	[Fact]
	public void ABonusSpawnsAtItsPointAHitAsksTheServerAndABatteryAddsIrTime()
	{
		Battle(8);
		// Both players are entered in the statistics before any bonus is hit.
		foreach (string player in new[] { "'@me','nick':'SNIPER'", "'Enemy','nick':'ENEMY'" })
			Push("addstatisticplayer", "{'name':" + player + ",'flag':1,'weapontype':" + Weapons.GetActiveWeapon().type + "}");
		Spawn("Enemy", 1);
		Push("takeDamage", "{'shooter':'@me','target':'Enemy','health':40,'s_h':100}");
		// Four spawns: type 5 at point 2, type 4 at point 1, type 3 at point 1 again, and type 5
		// at point 9, which does not exist. Only two bonuses are expected: the battery at point 2
		// and the health bonus at point 1.
		foreach (string bonus in new[] { "5,'spawnid':2", "4,'spawnid':1", "3,'spawnid':1", "5,'spawnid':9" })
			Push("bonusspawn", "{'bonustype':" + bonus + "}");
		MapBonus[] onMap = Bonuses();
		Assert.Equal(2, onMap.Length);
		MapBonus battery = onMap.Single(b => b.BonusType == MapBonus.MapBonusType.Battery);
		Assert.Equal("BonusPoint2", battery.transform.parent.name);
		Assert.Equal(MapBonus.MapBonusType.Health, onMap.Single(b => b.spawnid == 1).BonusType);

		// the player's bullet lands on the battery: GameShoot raises OnTargetHit with what it hit
		((Action<GameObject>)typeof(GameShoot).GetField("OnTargetHitHandler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))(battery.gameObject);
		EngineLoop.Run(2);
		// The hit only asks the server, with the bonus's spawn id 2, and removes the battery at
		// once, leaving the health bonus.
		Assert.Equal(2, Assert.Single(Requests("bonuscheckhit")).Params.GetInt("spawnid"));
		Assert.Single(Bonuses());
		// The server's answer credits the player: the counter goes from 8 to 18 and the battle log
		// shows the reward 10.
		Push("bonushit", "{'shooter':'@me','bonustype':5,'reward':10,'spawnid':2}");
		Assert.Equal("18", device.counterMesh.text);
		Assert.Equal("10", Assert.Single(game.battleLog.elements).GetComponent<GamebattleLogBonusElement>().valueText.text);
		// The enemy takes the health bonus: it leaves the map, and the enemy, at 40 before, is
		// back to 100.
		Push("bonushit", "{'shooter':'Enemy','bonustype':4,'spawnid':1}");
		Assert.Empty(Bonuses());
		Assert.Equal(100, spawns.GetEnemyViaName("Enemy").health);
	}
}
