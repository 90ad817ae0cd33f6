/*
 * Builds menu pages by hand and checks map choice, energy costs, matchmaking, and the squad war
 * and tournament screens against canned server answers. Fill stands in for the scene's serialized
 * references by recursively creating a child object for each unset GameObject, Transform or
 * tk2d/Loading component field. ToMenu, Scroll, Matchmaking and NodesPage build on it.
 * GameServer.Reply prepares the answer to a request before the click that sends it,
 * GameServer.Push sends an unasked event, and Sent and Last count and read the requests sent.
 * Times are set against the fixed server clock Now, so countdowns can be checked by their leading
 * digits.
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
using Mode = SniperArena.BattleMode;
using Maps = SniperArena.GameNames;

// Maps and matchmaking: map and mode choice, play (energy, Matchmaking), territory war, tournament.
public class MapTests
{
	const long Now = 1735725630000; // the server's clock: 10:00:30 UTC
	/// <summary>
	/// The DeathMatch map elements in the order Scroll creates them, one per index.
	/// </summary>
	static readonly string[] Order = { "Map04", "Map01", "Map05", "Map03", "Map02" };

	public MapTests()
	{
		// Statics the tests change are reset as well; the battle mode, tournament state and last
		// map played would otherwise carry into the next test.
		Scene.Reset(true);
		SniperArena.battle_mode = Tournament.registration = Tournament.instance_id = 0;
		Tournament.season_end = 0;
		MenuMapsScroll.lastplayedid = -1;
	}

	// Logs in (unless back from a battle); the Menu's UI manager, camera, dialogs, energy bar; the maps beyond the login's two.
	static MenuStamina ToMenu(bool login = true)
	{
		if (login)
			LogIn();
		var sn = MenuName();
		var dc = DialogLayer(Fill(Add<TerritoryBidDialog>("BidDialog")).gameObject);
		var st = Add<MenuStamina>("MenuStamina");
		(st.staminaBar, st.energydialogPrefab) = (Child<StaminaBar>(st.transform, "Bar"), Fill(Add<EnergyDialog>("EnergyDialog")).gameObject);
		Activate(Add<tk2dUIManager>("UI"), Add<tk2dCamera>("Camera"), dc, Fill(st), sn);
		// Map03 costs 6 energy and needs level 5, Map04 costs 2 and needs 1, Map05 4 and 2, Map08
		// 3 and 1. The tests read these back; for example, playing Map05 takes 8 energy down to 4.
		foreach (var (map, cost, level) in new[] { ("Map03", 6, 5), ("Map04", 2, 1), ("Map05", 4, 2), ("Map08", 3, 1) })
			ServerData.mapInfo[map] = Json($"{{'stamina_cost':{cost},'min_level':{level},'max_players':8}}");
		return st;
	}

	static bool On(Component c) => c.gameObject.activeSelf;

	/// <summary>
	/// Fails the test unless done turns true within the given frames.
	/// </summary>
	static void Until(Func<bool> done, int frames = 20) => Assert.True(EngineLoop.RunUntil(done, frames));

	/// <summary>
	/// True once the named level is loaded, waiting up to the given frames.
	/// </summary>
	static bool InLevel(string level, int frames = 100) => EngineLoop.RunUntil(() => Application.loadedLevelName == level, frames);

	// What the scene sets: a child for each empty serialized object or tk2d/loader reference; buttons clickable.
	static T Fill<T>(T c) where T : Component
	{
		// Walks from the component's own type up to MonoBehaviour, which is left out. DeclaredOnly
		// takes each level's fields once.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				// A part is a component type whose name starts with tk2d or Loading; other
				// component fields are left alone.
				bool part = typeof(Component).IsAssignableFrom(ft) && (ft.Name.StartsWith("tk2d") || ft.Name.StartsWith("Loading"));
				// Skips private fields without SerializeField, fields already set and any other
				// type, so references set by hand survive.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null || !(part || ft == typeof(GameObject) || ft == typeof(Transform)))
					continue;
				GameObject go = Node(c.transform, f.Name);
				// tk2dUIItem fields, and GameObject fields named like a button, get a BoxCollider
				// and a tk2dUIItem so they can be clicked. Example: the GameObject field
				// betMaxButton becomes a clickable child of that name.
				if (ft == typeof(tk2dUIItem) || ft == typeof(GameObject) && (f.Name.Contains("Button") || f.Name.Contains("Btn")))
					go.AddComponent<BoxCollider>().gameObject.AddComponent<tk2dUIItem>();
				// Text meshes get a renderer, which tests read, as with
				// errormesh.renderer.enabled.
				if (ft == typeof(tk2dTextMesh))
					go.AddComponent<MeshRenderer>();
				// A component already on the child, such as the tk2dUIItem just added, is reused;
				// otherwise AddComponent<T> is invoked through reflection. Either way the part is
				// filled in turn.
				f.SetValue(c, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform
					: Fill(go.GetComponent(ft) ?? (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(ft).Invoke(go, null)));
			}
		return c;
	}

	// A mode's map scroll, opened: its maps (a play button each), the quest's rewards.
	static MenuMapsScroll Scroll(Mode type, int count, MenuStamina st)
	{
		// Modes other than DeathMatch name their elements Map0, Map1, ... and play Map08 on each;
		// tournament elements are marked as tournament matches.
		var s = Fill(Add<MenuMapsScroll>("Maps"));
		(s.type, s.maps) = (type, new List<Transform>());
		s.gameObject.AddComponent<tk2dUIItem>();
		// Dollar and crystal reward pairs, each holding the other in otherRewardPairs.
		var rewards = new[] { "Dollars", "Crystals" }.Select(r => Child<RewardPair>(s.questRewardGroup, r)).ToArray();
		foreach (RewardPair r in rewards)
			(r.valueLbl, r.otherRewardPairs) = (Child<tk2dTextMesh>(r.transform, "Value"), rewards.Where(o => o != r).Select(o => o.gameObject).ToArray());
		for (int i = 0; i < count; i++)
		{
			string map = type == Mode.DeathMatch ? Order[i] : "Map08";
			var e = Fill(Child<MenuMapElement>(s.mapsParent, type == Mode.DeathMatch ? map : "Map" + i));
			(e.transform.localPosition, e.tournamentMatch) = (new Vector3(0, -200 * i, 0), type == Mode.SquadTournament);
			var b = e.playButton.gameObject.AddComponent<LoadGameButton>();
			(b.type, b.menuStamina, b.map) = (type, st, Enum.Parse<Maps>(map));
			s.maps.Add(e.transform);
		}
		// Opened only once it is built; 60 frames then run before the test reads it.
		s.gameObject.SetActive(true);
		EngineLoop.Run(60);
		return s;
	}

	static MenuMapElement Map(MenuMapsScroll s, string name) => s.mapsParent.FindChild(name).GetComponent<MenuMapElement>();

	// The Matchmaking scene: texts, progress bar, energy spent, the bundle loaders with their file-server actions.
	static Matchmaking Matchmaking()
	{
		var m = Fill(Add<Matchmaking>("Matchmaking"));
		// Each loader fetches from the file server action /index/get plus its name, for example
		// /index/getgameweapon; dontUseMessages is set on each.
		foreach (var (b, a) in new[] { (m.weaponsLoading, "gameweapon"), (m.handsLoading, "hands"), (m.caseLoading, "case"), (m.enemyLoading, "enemy"), (m.environmentLoading, "gameenvironment"), (m.gameSoundLoading, "sounds"), (m.weaponSoundLoading, "sounds") })
			(b.zendActionName, b.dontUseMessages) = ("/index/get" + a, true);
		m.gameSoundLoading.contenttype = m.weaponSoundLoading.contenttype = LoadingBundle.ContentTypes.AC;
		Child<StaminaValueToTextMesh>(m.transform, "Energy").gameObject.AddComponent<tk2dTextMesh>();
		// server data the login lacks: bundle versions, the weapon's default camo
		foreach (string b in new[] { "HANDS", "CASE", "ENEMY", "GAME_SOUNDS", "WEAPON_SOUNDS" })
			ServerData.vars[b + "_BUNDLE_VERSION"] = 1;
		Tunings.tuningsbundle.Add(new Tunings.TuningBundle { itemType = 1, bundleOptions = new Tunings.BundleOptions() });
		m.gameObject.SetActive(true);
		return m;
	}

	[Fact]
	public void MapsShowLevelEnergyAndTheMiddleMapsQuestTuningsShowUsesLeft()
	{
		MenuStamina st = ToMenu();
		ServerData.GetDailyQuestByID(1).map = "Map04";
		var s = Scroll(Mode.DeathMatch, 5, st);
		var panels = Fill(Add<MapsMenu>("Panels", s.transform));
		var tunings = Fill(Add<MenuMapSelectWeaponCamo>("Tunings"));
		// Map04's quest is daily quest 1; the maps menu and the tunings are shown with daily
		// quests on.
		tunings.gameObject.SetActive(panels.dailyQuestsActive = true);

		MenuMapElement map03 = Map(s, "Map03"), map01 = Map(s, "Map01");
		// Map03 (level 5) is locked and shows its level and cost 6; Map01 is open and shows only
		// its cost 3.
		Assert.Equal((false, true, "5", "6"), (On(map03.playButton), On(map03.lockButton), map03.levelValueMesh.text, map03.staminaValueMesh.text));
		Assert.Equal((true, false, false, "3"), (On(map01.playButton), On(map01.lockButton), On(map01.levelValueMesh), map01.staminaValueMesh.text));
		// the middle map's (Map04) quest, progress and reward
		Transform reward = s.questRewardGroup;
		Assert.Equal(ServerData.GetDailyQuestByID(1).name + "   3/10", s.questDescription.text);
		Assert.Equal((true, true, "500", false), (On(reward), On(reward.FindChild("Dollars")), reward.GetComponentInChildren<RewardPair>().valueLbl.text, On(reward.FindChild("Crystals"))));
		// the mode's panels: set from its third showing on
		for (int i = 0; i < 3; i++)
		{
			panels.gameObject.SetActive(false);
			panels.gameObject.SetActive(true);
		}
		Assert.Equal((true, false, false), (panels.dailyQuests.activeSelf, panels.warBid.activeSelf, panels.checkIn.activeSelf));
		Assert.Equal((true, "10", "cam01", false), (tunings.weaponCamo.activeSelf, tunings.weaponCamoValueMesh.text, tunings.weaponCamoIcon.CurrentSprite.name, tunings.helmetAero.activeSelf));
	}

	[Fact]
	public void AfterABattleTheMapsGlideBackToItsMapAndShowItsQuest()
	{
		var s = Scroll(Mode.DeathMatch, 5, ToMenu());
		(Stamina.Value, Stamina.lastusingtime) = (8, Util.GetUTCUnixTimeSecsLikeInt());
		Map(s, "Map01").playButton.SimulateClick();
		Assert.True(InLevel("Matchmaking"));
		// the battle's scene ends: back in the Menu
		Add<Game>("Game").gameObject.SetActive(true);
		Application.LoadLevel("Menu");
		s = Scroll(Mode.DeathMatch, 5, ToMenu(false));
		// it stays there: the quest of the map played
		Until(() => MenuMapsScroll.lastplayedid == -1, 100);
		// For ten frames after the glide ends, the description must stay on the played map's
		// quest.
		for (int i = 0; i < 10; i++, EngineLoop.Step())
			Assert.Equal(ServerData.GetDailyQuestByID(1).name + "   3/10", s.questDescription.text);
	}

	/// <summary>
	/// The arrow sprite's alpha, used to check that both arrows fade alike.
	/// </summary>
	static float Alpha(tk2dUIItem arrow) => arrow.GetComponentInChildren<tk2dSprite>().color.a;

	[Fact]
	public void ArrowsSwitchTheMode()
	{
		ToMenu();
		var m = Add<MapSelectMenu>("MapSelectMenu");
		(m.switchSpeed, m.allElements) = (5, new List<GameObject>());
		foreach (string mode in new[] { "DeathMatch", "TeamVsTeam", "SquadWar", "SquadTournament" })
		{
			m.allElements.Add(Node(m.transform, mode));
			Fill(Child<MapSelectMenuElement>(m.allElements.Last().transform, "Element")).HeaderName.AddComponent<tk2dTextMesh>();
		}
		var arrows = m.switchBtns = Fill(Child<MapSelectMenuSwitchControl>(m.transform, "Arrows"));
		arrows.fadeTime = 0.5f;
		foreach (tk2dUIItem b in new[] { arrows.leftBtn, arrows.rightBtn })
			Child<tk2dSprite>(b.transform, "Arrow").color = new Color(1, 1, 1, 0);
		m.gameObject.SetActive(true);
		Func<string> shown = () => m.allElements.Single(e => e.GetComponentInChildren<MapSelectMenuElement>().Content.activeSelf).name;
		// Both arrows start clear, and their colliders are off while the menu glides, so no second
		// press lands mid-switch.
		EngineLoop.Run(2);
		arrows.rightBtn.SimulateClick();
		Assert.Equal(("SquadWar", false, false), (shown(), arrows.leftBtn.collider.enabled, arrows.rightBtn.collider.enabled));
		Until(() => arrows.rightBtn.collider.enabled, 300);
		// One page step is twice the screen's right extent past 272, plus 30; after a right press
		// the menu sits at -step.
		float step = (tk2dCamera.Instance.ScreenExtents.xMax - 272f) * 2f + 30f;
		Assert.Equal(-step, m.transform.localPosition.x);
		// While fading back in, both arrows keep the same alpha, ending above 0.95.
		for (int i = 0; i < 30; i++, EngineLoop.Step())
			Assert.Equal(Alpha(arrows.leftBtn), Alpha(arrows.rightBtn), 3);
		Assert.True(Alpha(arrows.rightBtn) > 0.95f);

		arrows.leftBtn.SimulateClick();
		Until(() => arrows.leftBtn.collider.enabled, 300);
		Assert.Equal(("DeathMatch", 0f), (shown(), m.transform.localPosition.x));
	}

	[Fact]
	public void PlayTakesEnergyMatchmakingDownloadsFindsTheGameLoadsTheLevel()
	{
		var s = Scroll(Mode.DeathMatch, 5, ToMenu());
		// The findgame answer is ready before Matchmaking asks.
		GameServer.Reply("findgame", "findGameResponse", Json("{'success':true}"));
		(Stamina.Value, Stamina.lastusingtime) = (8, Util.GetUTCUnixTimeSecsLikeInt());
		Map(s, "Map05").playButton.SimulateClick();
		// Map05 costs 4 of the 8 energy, leaving 4, and input is blocked while the level changes.
		Assert.Equal((4f, false), (Stamina.Value, tk2dUIManager.Instance.InputEnabled));
		Assert.True(InLevel("Matchmaking"));
		Assert.Equal((Maps.Map05, 0), (SniperArena.gametoload, SniperArena.battle_mode));

		var m = Matchmaking();
		// Matchmaking downloads its bundles, then sends one findgame with map 4 and battle mode 0,
		// and shows the 4 energy left.
		Until(() => Sent("findgame") == 1, 500);
		Assert.Equal((4, 0, "4"), (Last("findgame").GetInt("map"), Last("findgame").GetInt("battle_mode"), m.GetComponentInChildren<StaminaValueToTextMesh>().GetComponent<tk2dTextMesh>().text));
		Assert.Equal(("Map05", "Military"), (GameEnvironment.environmentGame5.mapPrefab.name, Hands.hands.model.name));
		// The Game5 level loads only after the joinedtogame event, and no creategame is sent on
		// the way.
		Assert.False(InLevel("Game5", 20));
		GameServer.Push("joinedtogame", Json("{'success':true}"));
		Assert.True(InLevel("Game5", 20));
		Assert.Equal((1f, 0), (m.progressBar.Value, Sent("creategame")));
	}

	[Fact]
	public void NoEnergyOpensTheEnergyDialogGameNotFoundIsCreatedNotJoinedSoughtAgain()
	{
		var s = Scroll(Mode.DeathMatch, 5, ToMenu());
		(Stamina.Value, Stamina.lastusingtime) = (3, Util.GetUTCUnixTimeSecsLikeInt());
		// Three energy is below Map05's cost of 4: the energy dialog opens, the level stays and no
		// energy is spent.
		Map(s, "Map05").playButton.SimulateClick();
		Assert.NotNull(DialogCamera.Instance.centerPosition.GetComponentInChildren<EnergyDialog>());
		Assert.False(InLevel("Matchmaking", 50));
		Assert.Equal(3f, Stamina.Value);

		// A findgame answered false makes Matchmaking create a game instead; a failed join then
		// starts both the search and the creation over, still in Matchmaking.
		GameServer.Reply("findgame", "findGameResponse", Json("{'success':false}"));
		SniperArena.gametoload = Maps.Map05;
		Application.LoadLevel("Matchmaking");
		Matchmaking();
		Until(() => Sent("creategame") == 1, 500);
		Assert.Equal(4, Last("creategame").GetInt("map"));
		GameServer.Push("joinedtogame", Json("{'success':false}"));
		Until(() => Sent("findgame") == 2 && Sent("creategame") == 2);
		Assert.Equal("Matchmaking", Application.loadedLevelName);
	}

	// Twelve territories (squad 5's, prime time 12:00, bids from 20, a node on `map`); the player an officer of squad 9.
	static void War12(string map = "Map05")
	{
		// T1 to T12 earn 10 times their id, so T1's income is 10; each holds one node on the given
		// map.
		string ts = string.Join(",", Enumerable.Range(1, 12).Select(i => $"{{'id':{i},'name':'T{i}','income':{10 * i},'prime_time':1200,'min_bid':20,'owner_squad_id':5,'owner_squad_name':'Owners','nodes':[{{'id':1,'map':'{map}','owner':1}}],'connections':[]}}"));
		War.Setup(Json("{'territories':[" + ts + "]}"));
		SAUser.squad_id = 9;
		// A squad of one: the player, with status 2 and online.
		SAUser.squad = new Squad(Json($"{{'id':9,'members':[{{'user_id':{SAUser.USER_DB_ID},'status':2,'online':true}}]}}"));
	}

	// Territory 1's bid: the squad holding it, the squad attacking it once the battle began.
	static ISFSObject Bids(int squad, string name, int attacker = 0) => Json($"{{'server_time':{Now},'bids':[{{'territory_id':1,'squad_id':{squad},'squad_name':'{name}','bid_up':40,'attacker_id':{attacker},'attacker_name':'Raiders'}}]}}");

	static MenuMapsScroll WarMaps(MenuStamina st, ISFSObject bids)
	{
		War12();
		// war_get_bids is answered with the given bids when the war scroll asks; Scroll builds 7
		// war elements.
		GameServer.Reply("war_get_bids", "war_bids_update", bids);
		return Scroll(Mode.SquadWar, 7, st);
	}

	static TerritoryBidDialog BidDialog(MenuMapsScroll s)
	{
		// Opens the bid dialog through the max bet button and waits 20 frames for it to appear
		// under the dialog camera.
		s.betMaxButton.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(20);
		return DialogCamera.Instance.centerPosition.GetComponentInChildren<TerritoryBidDialog>();
	}

	[Fact]
	public void WarMapsShowTerritoryAndBidsTheDialogBidsUp()
	{
		var s = WarMaps(ToMenu(), Bids(7, "Wolves"));
		var t1 = Map(s, "Map0");
		// T1 shows income 10, owner Owners, minimum bid 20 and the bid of 40 by Wolves; only one
		// war_get_bids is sent.
		Assert.Equal(("10", "Owners", "20", "40", "Wolves", 1), (t1.income.text, t1.squadControl.text, s.warBet.text, s.warMaxBet.text, s.bid_squad.text, Sent("war_get_bids")));
		// Prime time 12:00 less the server's 10:00:30 leaves 1:59:30.
		Assert.StartsWith("1:59:", t1.timeText.text);
		// Before its battle the territory is locked and open for bids.
		Assert.Equal((false, true, true), (On(t1.playButton), On(t1.lockButton), s.betMaxButton.activeSelf));

		// The bid's answer puts squad 9, the player's, in the lead.
		GameServer.Reply("war_bid_up", "war_bid_ok", Bids(9, "Mine"));
		var d = BidDialog(s);
		// The dialog offers the minimum of 20 and proposes the current 40.
		Assert.Equal(("20 - ", "40 - ", "40"), (d.crystalsMinText.text.Substring(0, 5), d.crystalsText.text.Substring(0, 5), d.crystalsInput.Text));
		d.button.SimulateClick();
		Assert.Equal((1, 40), (Last("war_bid_up").GetInt("territory_id"), Last("war_bid_up").GetInt("value")));
		// the squad's bid leads: no more bidding; the dialog closes
		Until(() => !s.betMaxButton.activeSelf && d == null, 50);
	}

	[Fact]
	public void BidRulesRefuseAndServerBidNewsUpdateTheTerritory()
	{
		var s = WarMaps(ToMenu(), Bids(7, "Wolves"));
		var d = BidDialog(s);
		// Three refused entries: not a number, 121, and 19, below the minimum of 20. OffError
		// clears the error each time, so each entry is checked on its own.
		foreach (string value in new[] { "abc", "121", "19" })
		{
			d.OffError();
			d.crystalsInput.Text = value;
			d.button.SimulateClick();
			Assert.True(d.errormesh.renderer.enabled);
		}
		// No bid was sent and the dialog is still shown.
		Assert.Equal((0, DialogBasic.STATE_SHOWED), (Sent("war_bid_up"), d.state));

		// Bid news from the server: leading hides the bid button, and being outbid shows it again
		// with the new leader.
		GameServer.Push("war_bid_ok", Bids(9, "Mine"));
		Until(() => !s.betMaxButton.activeSelf);
		GameServer.Push("war_bid_outbid", Bids(7, "Wolves"));
		Until(() => s.betMaxButton.activeSelf && s.bid_squad.text == "Wolves");
		// the battle began: its attacker shown, play open
		var t1 = Map(s, "Map0");
		// An attacker id marks the battle as begun: the attacker's name replaces the bidder's,
		// play opens and bidding closes.
		GameServer.Push("war_bids_update", Bids(7, "Wolves", 7));
		Until(() => s.bid_squad.text == "Raiders" && On(t1.playButton) && !On(t1.lockButton), 60);
		Assert.False(s.betMaxButton.activeSelf);
	}

	// Territory 1's nodes (tournament: of instance 55): node 1 held by the defenders or the attackers, its battle since `battle`; squad 9 attacks.
	static ISFSObject NodesUpdate(int owner, long battle = 0, int instance = 0) => Json($"{{'territory_id':1,'instance_id':{instance},'attacker_squad_id':9,'nodes':[{{'id':1,'current_owner':{owner},'battle_start':{battle},'battle_timer':600}}]}}");

	// The nodes page (node 1, Map05) the map's play button opens through the navigator.
	static LoadGameNodeButton NodesPage(MenuStamina st, MenuMapsScroll s)
	{
		// A nodes page with one button for node 1 of Map05, behind the map select page in the
		// navigator's history.
		var nodes = Fill(Add<WarNodesMenu>("WarNodes"));
		var node = Fill(Child<LoadGameNodeButton>(nodes.transform, "Node1"));
		node.gameObject.AddComponent<tk2dUIItem>();
		(node.map, node.node_id, node.menuStamina, node.warNodesMenu) = (Maps.Map05, 1, st, nodes);
		var nav = Fill(Add<MenuNavigator>("MenuNavigator"));
		(nav.history, nav.speed, nav.mask.transform.localPosition) = (new List<MenuElements> { Page("MapSelectMenu", s.gameObject) }, 10, new Vector3(-1550, 0, 0));
		Page("WarNodesMenu", nodes.gameObject);
		nav.gameObject.SetActive(true);
		EngineLoop.Step();
		// The war map's play button should move the navigator to the nodes page within 500 frames;
		// the node is used once its cooldown icon is off.
		Map(s, "Map0").playButton.SimulateClick();
		Until(() => nav.GetCurrentMenu().name == "WarNodesMenu", 500);
		Until(() => !On(node.iconCooldown));
		return node;
	}

	[Fact]
	public void AttackedTerritoryLeadsToNodesNodeAttackLoadsTheBattle()
	{
		MenuStamina st = ToMenu();
		// The nodes answer has the defenders holding node 1, and the bids name squad 9, the
		// player's, as the attacker.
		GameServer.Reply("war_get_nodes", "war_nodes_update", NodesUpdate(WarTerritory.DEFENDER));
		var node = NodesPage(st, WarMaps(st, Bids(7, "Wolves", 9)));
		var click = node.GetComponent<tk2dUIItem>();
		Assert.Equal(("T1", 1, 0, true), (node.warNodesMenu.territory_name.text, Last("war_get_nodes").GetInt("territory_id"), Last("war_get_nodes").GetInt("instance_id"), On(node.iconLock)));
		// a locked node takes no click; taken by the attackers, its battle on, it opens; a refused attack lets the player try again
		click.SimulateClick();
		Assert.Equal(0, Sent("war_attack_node"));
		// A battle that started 15 s before Now, with a 600 s timer, leaves 585 s, 09:45, hence
		// the leading "09:".
		GameServer.Push("war_nodes_update", NodesUpdate(WarTerritory.ATTACKER, Now - 15000));
		Until(() => !On(node.iconLock));
		Assert.StartsWith("09:", node.timer.text);
		click.SimulateClick();
		// After war_attack_error the node takes clicks again; the second attack is sent, but the
		// Menu stays until war_attack_ok.
		GameServer.Push("war_attack_error", new SFSObject());
		EngineLoop.Run(10);
		click.SimulateClick();
		var attack = Last("war_attack_node");
		Assert.Equal((2, 1, 1, 0, "Menu"), (Sent("war_attack_node"), attack.GetInt("territory_id"), attack.GetInt("node_id"), attack.GetInt("instance_id"), Application.loadedLevelName));

		// war_attack_ok spends Map05's 4 energy and sets battle mode 2; the node battle loads
		// Game5 without findgame or creategame.
		float energy = Stamina.Value;
		GameServer.Push("war_attack_ok", new SFSObject());
		Assert.True(InLevel("Matchmaking", 20));
		Assert.Equal((energy - 4, Maps.Map05, 2), (Stamina.Value, SniperArena.gametoload, SniperArena.battle_mode));
		Matchmaking();
		Assert.True(InLevel("Game5", 500));
		Assert.Equal(0, Sent("findgame") + Sent("creategame"));
	}

	// The tournament's info; the season ends in `days` days (a past end when negative).
	static ISFSObject Info(int registration, int instance, long days = 3) => Json($"{{'server_time':{Now},'mmr':1500,'registration':{registration},'instance_id':{instance},'t_battles':4,'t_wins':3,'season_end':{Now + days * 86400000L}}}");

	[Fact]
	public void TournamentShowsInfoAndNextStartRegistersTheSquad()
	{
		MenuStamina st = ToMenu();
		War12("Map08");
		// Tournament starts at 9:00, 11:30 and 15:00; from 10:00:30 the next is 11:30, 1:29:30
		// away.
		ServerData.tournament_schedule = new List<int> { 900, 1130, 1500 };
		GameServer.Reply("tournament_get_info", "tournament_info_ok", Info(0, 0));
		GameServer.Reply("tournament_register", "tournament_info_ok", Info(1130, 0));
		var s = Scroll(Mode.SquadTournament, 3, st);
		var e = Map(s, "Map0");
		Assert.StartsWith("1:29:", e.toBattleTimer.text);
		// The info shows 3 wins in 4 battles, score 1500 and one member online; without a
		// registration, check-in is offered and play is closed.
		Assert.Equal((1, "3/4", "1500", "1", true), (Sent("tournament_get_info"), e.seasonBattlesValue.text, e.seasonScoreValue.text, e.membersOnlineValue.text, e.image_ok));
		Assert.Equal((true, false), (s.checkInButton.activeSelf, On(e.playButton)));

		// Check-in registers for 1130, the next start, and its answer hides the button.
		s.checkInButton.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.Equal(1130, Last("tournament_register").GetInt("prime_time"));
		Until(() => !s.checkInButton.activeSelf);
		// the squad's battle began: play opens
		GameServer.Push("tournament_info_ok", Info(1130, 55));
		Until(() => On(e.playButton) && !On(e.lockButton), 60);
		// on to the nodes of its battle's territory: a node attacked
		GameServer.Reply("war_get_nodes", "war_nodes_update", NodesUpdate(WarTerritory.ATTACKER, Now - 15000, 55));
		var node = NodesPage(st, s);
		// The nodes request carries instance 55 and the attackers' node is open; the attack is
		// sent with that instance.
		Assert.Equal((55, false), (Last("war_get_nodes").GetInt("instance_id"), On(node.iconLock)));
		node.GetComponent<tk2dUIItem>().SimulateClick();
		var attack = Last("war_attack_node");
		Assert.Equal((1, 1, 55), (attack.GetInt("territory_id"), attack.GetInt("node_id"), attack.GetInt("instance_id")));
		// the node's map has no environment bundle: its level loads
		GameServer.Push("war_attack_ok", new SFSObject());
		Assert.True(InLevel("Matchmaking", 20));
		Matchmaking();
		Assert.True(InLevel("Game8", 500));
	}

	[Fact]
	public void TournamentSeasonPastItsEndShowsNoTimeLeft()
	{
		MenuStamina st = ToMenu();
		War12();
		ServerData.tournament_schedule = new List<int> { 900, 1130, 1500 };
		// The season ended one day before Now; after 60 frames the countdown reads zero rather
		// than a negative time.
		GameServer.Reply("tournament_get_info", "tournament_info_ok", Info(0, 0, -1));
		var e = Map(Scroll(Mode.SquadTournament, 3, st), "Map0");
		EngineLoop.Run(60);
		Assert.Equal(" 0:00:00", e.endSeasonTime.text);
	}
}
