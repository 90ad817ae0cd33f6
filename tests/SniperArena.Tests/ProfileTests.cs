/*
 * Exercises the profile page, achievements, the friend search and the nickname change. Each test
 * builds these objects by hand and runs them against the simulated server and engine loop. Fill
 * copies the editor's scene links: it gives every unset public or serialized GameObject, Transform
 * or listed UI field a child named after it. Prefab keeps templates under the inactive holder that
 * ToMenu creates. Profile assembles the page's tabs, sections and header, and OpenProfile queues
 * the server's answer before activating the page. ClickTab and Active switch sections and check
 * which are visible, while assertions compare texts and sprites with the Hunter record and the
 * commands sent back.
 */
using System;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;
using S = ProfileMenuBase.Sections;

// The player's profile (header, equipment, battles, statistics, squad counters), achievements, the friend search and the nickname change.
public class ProfileTests
{
	/// <summary>
	/// A full player record as the server sends it, in single-quoted JSON read by Json. Player 2002
	/// has two weapons, two helmets, three battles, three past squads and two invited members. Some
	/// tests use it as another player's profile; one replaces the id to make it the player's own.
	/// </summary>
	const string Hunter = "{'user_id':2002,'name':'HUNTER','avatar_id':2,'flag_id':4,'rankpoints':1250,'squad_id':7,'squad_name':'WOLVES','squad_emblem':2,'squad_status':2," +
		"'battles':40,'wins':12,'kills':85,'headkills':30,'shots':400,'hits':100,'achievements':1,'rating_pos':15,'best_rating_pos':3,'cup_1':1,'cup_2':4,'cup_3':2,'cup_3_counter':5,'cup_4':6,'profile_views':77," +
		"'weapons':[{'type':1,'parts':[1,1,1],'kills':20},{'type':2,'parts':[2,2,1,1,1],'active':true,'battles':30,'wins':9,'kills':1065,'shots':300,'hits':60,'headshots':25}]," +
		"'helmets':[{'type':0},{'type':1,'parts':[2,1],'active':true,'battles':20,'helmet_hits':14,'ir_time':90}]," +
		"'last_battles':[{},{},{}],'squad_history':[{'name':'A'},{'name':'B'},{'name':'WOLVES'}],'invited_members':[5,6],'squad_invites':[]}";

	/// <summary>
	/// Component types that Fill creates on a new child. Fields of any other type, apart from
	/// GameObject and Transform, are left unset.
	/// </summary>
	static readonly Type[] Plain = { typeof(tk2dTextMesh), typeof(tk2dSprite), typeof(tk2dSlicedSprite), typeof(tk2dUIItem), typeof(tk2dUITextInput), typeof(tk2dCameraAnchor),
		typeof(tk2dUIProgressBar), typeof(tk2dUIScrollableArea), typeof(tk2dUIMask), typeof(BoxCollider), typeof(LoadingBundle), typeof(Button) };
	/// <summary>
	/// Recreated by ToMenu in each test; Prefab parents its templates here.
	/// </summary>
	static GameObject prefabs;

	public ProfileTests()
	{
		Scene.Reset(true);
		// These profile statics outlive a test, so the cached player id is cleared and
		// need_refresh is set before each one.
		PlayerProfile.user_id = 0;
		PlayerProfile.need_refresh = true;
	}

	// Logged in, in the Menu level, with its dialog camera, GUI camera and UI manager; prefabs kept under an inactive holder.
	static void ToMenu()
	{
		LogIn();
		DialogCamera cam = DialogLayer();
		tk2dCamera gui = Add<tk2dCamera>("GuiCamera");
		gui.tag = "GuiCamera";
		Activate(cam, gui, Add<tk2dUIManager>("tk2dUIManager"));
		prefabs = Node(null, "Prefabs", false);
	}

	// Every unset GameObject, Transform or plain UI field gets a child named after it, as the editor links the scene.
	static T Fill<T>(T c) where T : Component
	{
		// Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly makes
		// each class contribute only its own fields, private ones of base classes included.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				// A field is skipped when it already holds a live Unity object; the cast uses
				// Unity's bool, so a destroyed object counts as empty. It is also skipped when it
				// is private without [SerializeField], or when its type is not GameObject,
				// Transform or one in Plain. Fields the caller set beforehand are therefore kept.
				if ((UnityEngine.Object)(f.GetValue(c) as UnityEngine.Object) || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || ft != typeof(GameObject) && ft != typeof(Transform) && !Plain.Contains(ft))
					continue;
				GameObject go = Node(c.transform, f.Name);
				// GameObject and Transform fields get the child itself. Component fields get
				// AddComponent<T> for the field's type, called by reflection.
				f.SetValue(c, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(ft).Invoke(go, null));
				// Text meshes get a MeshRenderer so tests can read renderer.enabled. Scroll areas
				// get a Content child so Rows has a container to list.
				if (ft == typeof(tk2dTextMesh))
					go.AddComponent<MeshRenderer>();
				if (ft == typeof(tk2dUIScrollableArea))
					go.GetComponent<tk2dUIScrollableArea>().contentContainer = Node(go.transform, "Content");
			}
		return c;
	}

	static T Prefab<T>(string name) where T : Component
	{
		// A filled template under the inactive holder, so it stays dormant until the code under
		// test copies it.
		return Fill(Child<T>(prefabs.transform, name));
	}

	static T[] Rows<T>(tk2dUIScrollableArea scroll)
	{
		// Lists the content container's direct children in order, one entry each, with null where
		// a child lacks T.
		return scroll.contentContainer.transform.Cast<Transform>().Select(t => t.GetComponent<T>()).ToArray();
	}

	static string Shown(Transform place)
	{
		// Returns the name of the one active child, or null when none is active. More than one
		// active child throws, so the check is strict.
		return place.Cast<Transform>().SingleOrDefault(t => t.gameObject.activeSelf)?.name;
	}

	static MenuNavigator Navigator(MenuElements current)
	{
		MenuNavigator nav = Add<MenuNavigator>("MenuNavigator");
		// The history holds only the given page, so GetCurrentMenu starts on it.
		nav.history = new[] { current }.ToList();
		nav.speed = 10;
		Fill(nav).mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.gameObject.SetActive(true);
		return nav;
	}

	static ProfileEquipmentsMenu Equipment(Transform parent, MenuPreview3dObjects preview, ProfileEquipmentsMenu.Equipment kind)
	{
		// The kind, preview and row template are set before Fill, which leaves already-set fields
		// alone.
		ProfileEquipmentsMenu m = Child<ProfileEquipmentsMenu>(parent, kind.ToString());
		(m.activeEquipment, m.control3Dobjects, m.textprefab) = (kind, preview, Prefab<ProfileEquipmentElement>("EquipmentRow").gameObject);
		Fill(m);
		// The weapon gets a model loader wired to the menu's bundle, loader and model block. The
		// helmet branch adds a HelmetController instead, and the helmet test expects the model to
		// appear under it.
		if (kind == ProfileEquipmentsMenu.Equipment.Weapon)
		{
			MenuWeaponLoaded w = m.menuWeaponLoaded = Child<MenuWeaponLoaded>(m.modelblock.transform, "Weapon");
			(w.loadingBundle, w.loader, w.modelBlock) = (m.loadingbundle, m.loader, m.modelblock);
			return m;
		}
		MenuHelmetsLoaded h = m.menuHelmetLoaded = Child<MenuHelmetsLoaded>(m.modelblock.transform, "Helmet");
		(h.loadingBundle, h.loader, h.helmetcontroller) = (m.loadingbundle, m.loader, Child<HelmetController>(h.transform, "Controller"));
		return m;
	}

	static GameObject BattleRow(Transform parent)
	{
		BattleHistoryElement row = Child<BattleHistoryElement>(parent, "BattleRow");
		// Three column nodes per row; the battles test reads the x position of the first and the
		// third.
		row.element = Enumerable.Range(0, 3).Select(i => Node(row.transform, "Column" + i)).ToArray();
		return row.gameObject;
	}

	// The profile page (ProfileMenu) and its element, inactive until the page opens: the base with its tabs (5, or 6 on
	// the own profile) and sections (hidden), and the header.
	static ProfileMenuBase Profile()
	{
		ProfileMenuBase b = Add<ProfileMenuBase>("ProfileMenuBase");
		Transform t = b.transform;
		MenuPreview3dObjects preview = Page("ProfileMenu", b.gameObject).gameObject.AddComponent<MenuPreview3dObjects>();
		// The preview gets one element for the weapon model and one for the helmet model.
		preview.elements = new[] { new MenuPreview3dObjects.PreviewElement3D { obj = Node(t, "W").transform }, new MenuPreview3dObjects.PreviewElement3D { obj = Node(t, "H").transform } };
		b.tabs = Fill(Child<MenuTabsControl>(t, "Tabs"));
		b.tabs.playSounds = false;
		// Six tabs are made: buttons2 holds all of them and buttons1 the first five. The tab
		// control starts with five, and the own-profile test expects six.
		b.buttons2 = Enumerable.Range(0, 6).Select(i => Tab(b.tabs.transform, "Tab" + i)).ToArray();
		b.tabs.buttons = b.buttons1 = b.buttons2.Take(5).ToArray();
		ProfileBattleMenu battles = Fill(Child<ProfileBattleMenu>(t, "Battles"));
		(battles.battleprefab, battles.baseBattleElement) = (BattleRow(prefabs.transform), BattleRow(battles.transform));
		battles.border.dimensions = new Vector2(1000, 100);
		// The order must follow the Sections enum, because each entry's type is its index cast to
		// S. The order is rifles, helmets, statistics, battles, socials, then the squad invite.
		Component[] sections = { Equipment(t, preview, ProfileEquipmentsMenu.Equipment.Weapon), Equipment(t, preview, ProfileEquipmentsMenu.Equipment.Helmet),
			Fill(Child<ProfileStatisticMenu>(t, "Statistics")), battles, Fill(Child<SocialsStatiscticsMenu>(t, "Socials")), Node(t, "SquadInvite").transform };
		b.sections = sections.Select((s, i) => new ProfileMenuBase.Section { type = (S)i, obj = s.gameObject }).ToArray();
		// All sections start hidden, so only what the page itself opens shows up in the Active
		// checks.
		foreach (Component s in sections)
			s.gameObject.SetActive(false);
		// The squad invite button starts hidden; only the own-profile test expects it shown.
		Fill(b).squadInviteBtn.SetActive(false);
		ProfileMenuElement h = Fill(Child<ProfileMenuElement>(t, "Header"));
		// The friend buttons are plain GameObject fields, so they get a tk2dUIItem here to be
		// clickable.
		h.friendInviteButton.AddComponent<tk2dUIItem>();
		h.friendDeleteButton.AddComponent<tk2dUIItem>();
		return b;
	}

	static ProfileMenuBase OpenProfile(long player, string profile)
	{
		// A null profile queues no reply, which leaves the request unanswered.
		if (profile != null)
			GameServer.Reply("get_player_profile", "player_profile", Json(profile));
		// The player to show is a static that is set before the page is built and activated.
		ProfileMenuElement.player = player;
		ProfileMenuBase b = Profile();
		b.gameObject.SetActive(true);
		EngineLoop.Run(10);
		// The request must carry the same id the page was opened for.
		Assert.Equal((int)player, Last("get_player_profile").GetInt("user_id"));
		return b;
	}

	static T Section<T>(ProfileMenuBase b, S s)
	{
		return b.sections[(int)s].obj.GetComponent<T>();
	}

	static void ClickTab(ProfileMenuBase b, S s)
	{
		// After the click it waits up to 200 frames for the section to appear, then 30 more so its
		// content can fill in.
		b.tabs.buttons[(int)s].SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => b.sections[(int)s].obj.activeSelf, 200));
		EngineLoop.Run(30);
	}

	static void Active(ProfileMenuBase b, params S[] shown)
	{
		// Compares the sections one by one in order, so exactly the listed ones must be visible.
		// With nothing listed, every section must be hidden.
		Assert.Equal(b.sections.Select(s => shown.Contains(s.type)), b.sections.Select(s => s.obj.activeSelf));
	}

	[Fact]
	public void AnotherPlayersProfileShowsHisHeaderStatisticsAndSquadCounters()
	{
		ToMenu();
		ProfileMenuBase b = OpenProfile(2002, Hunter);
		ProfileMenuElement h = b.GetComponentInChildren<ProfileMenuElement>();
		// The header texts come from name, squad_name and rankpoints. The sprite names come from
		// avatar_id, flag_id and squad_emblem.
		Assert.Equal(("HUNTER", "WOLVES", "1 250"), (h.name.text, h.clanName.text, h.rankValue.text));
		Assert.Equal(("AVATAR_2", "FLAG_US", "EMBLEM_2"), (h.avatarIcon.CurrentSprite.name, h.flagIcon.CurrentSprite.name, h.clanIcon.CurrentSprite.name));
		// The id text must end with the user id; any prefix is not checked.
		Assert.EndsWith("2002", h.playerIdValue.text);
		// On another player's profile, friend invite and gift transfer are offered, while editing,
		// friend deletion and squad invite are not.
		Assert.True(h.contentgo.activeSelf && h.clan.activeSelf && h.friendInviteButton.activeSelf && h.transferGift.activeSelf);
		Assert.False(h.loadinggo.activeSelf || h.edit.activeSelf || h.friendDeleteButton.activeSelf || b.squadInviteBtn.activeSelf);
		Assert.Equal(5, b.tabs.buttons.Length);

		// another player's profile opens on his statistics
		Active(b, S.statistics);
		ProfileStatisticMenu st = Section<ProfileStatisticMenu>(b, S.statistics);
		// The texts follow the record: kills with headkills, shots with hits, and the champions
		// cup as cup_3 over cup_3_counter. 100 hits out of 400 shots give the first 25%.
		Assert.Equal(new[] { "40", "12", "85 / 30", "400 / 100", "25% / 21%", "15", "3", "1", "4", "2/5", "6", "77" },
			new[] { st.battles, st.wins, st.kills, st.shots, st.accuracy, st.current_place, st.best_place, st.world_cup, st.squad_cup, st.champions_cup, st.tournament_cup, st.profile_views }.Select(t => t.text));

		ClickTab(b, S.socials);
		SocialsStatiscticsMenu so = Section<SocialsStatiscticsMenu>(b, S.socials);
		// Three squad_history entries give 3 squads, and two invited_members give 2 recruits.
		Assert.Equal(("3", "2"), (so.scuads.text, so.recruits.text));
		Active(b, S.socials);
		// Switching tabs reuses the loaded profile without asking the server again.
		Assert.Single(GameServer.Requests, r => r.Cmd == "get_player_profile");
	}

	[Fact]
	public void OwnProfileShowsTheEquippedWeaponAndHelmetWithTheirPartsAndListsTheOwnedOnes()
	{
		ToMenu();
		// The same record with id 1001 is read as the player's own profile. It shows edit and
		// squad invite, hides friend invite, has six tabs and opens on rifles.
		ProfileMenuBase b = OpenProfile(1001, Hunter.Replace("2002", "1001"));
		ProfileMenuElement h = b.GetComponentInChildren<ProfileMenuElement>();
		Assert.True(h.edit.activeSelf && b.squadInviteBtn.activeSelf && !h.friendInviteButton.activeSelf);
		Assert.Equal(6, b.tabs.buttons.Length);
		Active(b, S.rifles);
		ProfileEquipmentsMenu w = Section<ProfileEquipmentsMenu>(b, S.rifles);
		// part stages summed: SR25's 7 make Mk.2 Mod.2
		string orsis = Weapons.GetWeaponViaType(1).DefaultName + " Mk.1 Mod.3", sr25 = Weapons.GetWeaponViaType(2).DefaultName + " Mk.2 Mod.2";
		Assert.StartsWith(sr25, w.elementName.text);
		// 25 is the active weapon's headshots, set off by spaces in the stats text.
		Assert.Contains(" 25 ", w.elementStats.text);
		Assert.True(EngineLoop.RunUntil(() => Shown(w.menuWeaponLoaded.transform) == "SR25", 300));

		// The button opens the owned list: one row per weapon in record order. The SR25 row shows
		// its 1065 kills as 1 065.
		w.button.SimulateClick();
		EngineLoop.Run(30);
		Assert.True(w.ownedGO.activeSelf && w.contentgo.activeSelf);
		ProfileEquipmentElement[] rows = Rows<ProfileEquipmentElement>(w.scroll);
		Assert.Equal(new[] { orsis, sr25 }, rows.Select(r => r.textMesh1.text));
		Assert.Contains("1 065", rows[1].textMesh2.text);
		// Pressing the ORSIS row puts it in the header and shows the equip marker in place of the
		// owned one. It also switches the loaded model.
		rows[0].button.OnPressed();
		Assert.Equal(orsis, w.elementName.text);
		Assert.True(w.equipGO.activeSelf && !w.ownedGO.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => Shown(w.menuWeaponLoaded.transform) == "ORSIS", 300));

		ClickTab(b, S.helmets);
		ProfileEquipmentsMenu hm = Section<ProfileEquipmentsMenu>(b, S.helmets);
		Assert.StartsWith(Helmets.GetHelmetViaType(1).DefaultName + " Mk.1 Mod.3", hm.elementName.text);
		Assert.Contains(" 14 ", hm.elementStats.text);
		// The helmet model is an instantiated copy, hence the (Clone) suffix under the controller.
		Assert.True(EngineLoop.RunUntil(() => Shown(hm.menuHelmetLoaded.helmetcontroller.transform) == "RECON(Clone)", 300));
		Assert.Single(GameServer.Requests, r => r.Cmd == "get_player_profile");
	}

	[Fact]
	public void TheBattlesTabListsALineABattleSpreadOverTheBorderAndNoneWithoutBattles()
	{
		ToMenu();
		ProfileMenuBase b = OpenProfile(2002, Hunter);
		ClickTab(b, S.battles);
		ProfileBattleMenu m = Section<ProfileBattleMenu>(b, S.battles);
		BattleHistoryElement[] rows = Rows<BattleHistoryElement>(m.scroll);
		// Three empty battle entries give three rows 113.4 apart, the first at 0.
		Assert.Equal(new[] { 0f, -113.4f, -226.8f }, rows.Select(r => (float)Math.Round(r.transform.localPosition.y, 1)));
		// The columns are spread symmetrically, from the first column at -920/3 to the last at
		// +920/3.
		Assert.Equal(-920 / 3f, rows[2].element[0].transform.localPosition.x, 2);
		Assert.True(m.contentgo.activeSelf);

		// Clearing the cached battles and coming back to the tab rebuilds an empty list. The base
		// row keeps its layout and the content stays shown.
		PlayerProfile.last_battles.Clear();
		ClickTab(b, S.socials);
		ClickTab(b, S.battles);
		Assert.Empty(Rows<BattleHistoryElement>(m.scroll));
		Assert.Equal(920 / 3f, m.baseBattleElement.GetComponent<BattleHistoryElement>().element[2].transform.localPosition.x, 2);
		Assert.True(m.contentgo.activeSelf);
	}

	[Fact]
	public void AnUnansweredProfileKeepsTheLoaderALateAnswerShowsItAndReopeningAsksNoMore()
	{
		ToMenu();
		// No reply is queued, so after the request the header keeps its loader and no section
		// opens.
		ProfileMenuBase b = OpenProfile(2002, null);
		EngineLoop.Run(30);
		ProfileMenuElement h = b.GetComponentInChildren<ProfileMenuElement>();
		Assert.True(h.loadinggo.activeSelf && !h.contentgo.activeSelf);
		Active(b);

		// An answer pushed later fills the header and opens the statistics section.
		GameServer.Push("player_profile", Json(Hunter));
		EngineLoop.Run(10);
		Assert.Equal("HUNTER", h.name.text);
		// Deactivating and reactivating the page keeps the content and sends no second request.
		b.gameObject.SetActive(false);
		b.gameObject.SetActive(true);
		Assert.True(h.contentgo.activeSelf);
		Active(b, S.statistics);
		Assert.Single(GameServer.Requests, r => r.Cmd == "get_player_profile");
	}

	// The achievements page opened from the page given (the navigator's current one); late: the other player's achievements the server sends after the page's loading delay.
	static AchivementItemRow Achievements(string from, ISFSObject late = null)
	{
		MenuAchivements m = Add<MenuAchivements>("Achivements");
		// The page named by from becomes the navigator's current page. The tests pass MainMenu for
		// the player's own achievements and ProfileMenu for another player's.
		m.menuNavigator = Navigator(Page(from, Node(null, from)));
		m.achivementrowprefab = Prefab<AchivementItemRow>("AchivementRow").gameObject;
		Fill(m).gameObject.SetActive(true);
		EngineLoop.Run(30);
		// The late answer is pushed only after the page's first 30 frames, so it arrives after the
		// page has already asked.
		if (late != null)
		{
			GameServer.Push("player_profile_achievements", late);
			EngineLoop.Run(30);
		}
		// Exactly one row must be listed, so an answer that produced duplicate rows would fail
		// here.
		return Assert.Single(Rows<AchivementItemRow>(m.scroll));
	}

	[Fact]
	public void OwnAchievementsShowTheStageProgressAndCollectingTheRewardPaysIt()
	{
		ToMenu();
		// Progress 10 completes the first stage, whose row shows a target of 10 and a reward of
		// 500.
		SAUser.achievements.achievements[1].progress = 10;
		GameServer.Reply("get_achievement_reward", "achievementreward", Json("{'id':1}"));
		AchivementItemRow row = Achievements("MainMenu");
		Assert.Equal(("10/10", "500", "ACHIEVEMENT_1", 1f), (row.progressText.text, row.rewardText.text, row.icon.CurrentSprite.name, row.progressBar.Value));
		Assert.True(row.getButton.gameObject.activeSelf);

		row.getButton.SimulateClick();
		// Collecting sends the achievement id. The queued answer pays 500 dollars on top of the
		// login's 15 000.
		Assert.Equal(1, Last("get_achievement_reward").GetInt("id"));
		EngineLoop.Run(10);
		Assert.Equal(15000 + 500, Money.Dollars);
		row = Assert.Single(Rows<AchivementItemRow>(MenuAchivements.Instance.scroll));
		// The row moves on to the next stage: 10 of 100, so the bar is at 0.1, the reward is 10
		// and there is no collect button.
		Assert.Equal(("10/100", "10", 0.1f), (row.progressText.text, row.rewardText.text, row.progressBar.Value));
		Assert.False(row.getButton.gameObject.activeSelf);
	}

	[Fact]
	public void AchievementsOpenedFromAnotherPlayersProfileShowHisStagesWithoutRewards()
	{
		ToMenu();
		GameServer.Push("player_profile", Json(Hunter));
		// The pushed profile makes 2002 the other player. The queued answer has stage 2 with
		// progress 150, above that stage's target of 100, so it shows as 100/100.
		GameServer.Reply("get_player_profile_achievements", "player_profile_achievements", Json("{'achievementprogress':[{'id':1,'stage':2,'rewarded_stage':1,'progress':150}]}"));
		EngineLoop.Run(10);
		AchivementItemRow row = Achievements("ProfileMenu");
		Assert.Equal(2002, Last("get_player_profile_achievements").GetInt("user_id"));
		Assert.Equal(("100/100", "10"), (row.progressText.text, row.rewardText.text));
		Assert.False(row.getButton.gameObject.activeSelf);
		// The player's own achievement keeps its login progress of 4.
		Assert.Equal(4, SAUser.achievements.achievements[1].progress);
	}

	[Fact]
	public void AnotherPlayersAchievementsAnsweredAfterTheLoadingDelayAreListedOnce()
	{
		ToMenu();
		GameServer.Push("player_profile", Json(Hunter));
		EngineLoop.Run(10);
		// No reply is queued here. The answer is pushed after the page's loading delay and must
		// still yield a single row.
		AchivementItemRow row = Achievements("ProfileMenu", Json("{'achievementprogress':[{'id':1,'stage':2,'rewarded_stage':1,'progress':150}]}"));
		Assert.Equal(("100/100", "10"), (row.progressText.text, row.rewardText.text));
	}

	// The friends page's search button clicked: the search dialog open over it.
	static FriendsSearchDialog Search(out MenuNavigator nav)
	{
		// The navigator starts on FriendsMenu, the page the search is opened from.
		nav = Navigator(Page("FriendsMenu", Node(null, "Friends")));
		SearchFriends search = Add<SearchFriends>("SearchButton");
		search.prefab = Prefab<FriendsSearchDialog>("FriendsSearchDialog").gameObject;
		search.gameObject.AddComponent<tk2dUIItem>();
		search.gameObject.SetActive(true);
		// One frame lets the search button start before it is clicked.
		EngineLoop.Step();
		search.GetComponent<tk2dUIItem>().SimulateClick();
		// The click must have opened exactly one dialog, which is then waited on until it is
		// shown.
		FriendsSearchDialog d = DialogCamera.Instance.dialogs.Single().GetComponent<FriendsSearchDialog>();
		Assert.True(EngineLoop.RunUntil(() => d.state == DialogBasic.STATE_SHOWED, 50));
		return d;
	}

	[Fact]
	public void AFoundPlayerIdOpensHisProfileWhereHeIsAddedAndRemovedAsAFriend()
	{
		ToMenu();
		GameServer.Reply("friend_search", "friend_search_ok", Json("{'found':true}"));
		GameServer.Reply("get_player_profile", "player_profile", Json(Hunter));
		// The profile page is built before the search so the navigator has a ProfileMenu page to
		// move to.
		ProfileMenuBase b = Profile();
		FriendsSearchDialog d = Search(out MenuNavigator nav);
		d.UserInput.Text = "2002";
		d.button.SimulateClick();
		// The typed text is sent as an integer id.
		Assert.Equal(2002, Last("friend_search").GetInt("id"));
		// A found id makes the navigator move to ProfileMenu and close the dialog, and the profile
		// is then fetched for 2002.
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ProfileMenu" && nav.state == MenuNavigator.States.Idle, 500));
		Assert.Empty(DialogCamera.Instance.dialogs);
		ProfileMenuElement h = b.GetComponentInChildren<ProfileMenuElement>();
		Assert.Equal((2002, "HUNTER"), (Last("get_player_profile").GetInt("user_id"), h.name.text));

		// Both answers are queued up front. Adding switches the header to the delete button and
		// removing switches it back to invite, each sending the same id.
		GameServer.Reply("friend_add", "friend_add_ok", Json("{'friends':[2002]}"));
		GameServer.Reply("friend_remove", "friend_remove_ok", Json("{'friends':[]}"));
		h.friendInviteButton.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(10);
		Assert.Equal(2002, Last("friend_add").GetInt("id"));
		Assert.True(h.friendDeleteButton.activeSelf && !h.friendInviteButton.activeSelf);
		h.friendDeleteButton.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(10);
		Assert.Equal(2002, Last("friend_remove").GetInt("id"));
		Assert.True(h.friendInviteButton.activeSelf && !h.friendDeleteButton.activeSelf);
	}

	[Fact]
	public void ASearchWithoutANumberSendsNothingAndAnUnknownIdShowsTheErrorInTheOpenDialog()
	{
		ToMenu();
		GameServer.Reply("friend_search", "friend_search_ok", Json("{'found':false}"));
		FriendsSearchDialog d = Search(out MenuNavigator nav);
		foreach (string typed in new[] { "", "abc", "999" })
		{
			// The error mesh is hidden before each attempt, so every attempt has to show it again.
			d.errormesh.renderer.enabled = false;
			d.UserInput.Text = typed;
			d.button.SimulateClick();
			EngineLoop.Run(30);
			Assert.True(d.errormesh.renderer.enabled && d.state == DialogBasic.STATE_SHOWED);
			// Empty and non-numeric input send nothing, so Last stays null. 999 is sent and
			// answered as not found, and every time the dialog stays open.
			Assert.Equal(typed == "999" ? 999 : (int?)null, Last("friend_search")?.GetInt("id"));
		}
		// The navigator never left the friends page.
		Assert.Equal(("FriendsMenu", MenuNavigator.States.Idle), (nav.GetCurrentMenu().name, nav.state));
	}

	// The profile's edit button (NicknameDialogControl) clicked: the change dialog opens (the cost is not in the login data).
	static ChangeNicknameDialog Nickname()
	{
		// The cost is set here so the dialog can show and charge it.
		ServerData.vars["CHANGE_NAME_FLAG_COST"] = 30;
		// The dialog prefab is added to the dialog camera's prefabs before the click, so the click
		// can open the dialog from them.
		DialogCamera.Instance.dialogPrefabs.Add(Prefab<ChangeNicknameDialog>("ChangeNicknameDialog").gameObject);
		NicknameDialogControl c = Fill(Add<NicknameDialogControl>("EditNickname"));
		c.gameObject.SetActive(true);
		c.button.SimulateClick();
		ChangeNicknameDialog d = DialogCamera.Instance.dialogs.Single().GetComponent<ChangeNicknameDialog>();
		Assert.True(EngineLoop.RunUntil(() => d.state == DialogBasic.STATE_SHOWED, 50));
		return d;
	}

	[Fact]
	public void ChangingTheNicknamePaysItsCrystalsAndSendsTheNewNameWithTheFlag()
	{
		ToMenu();
		ChangeNicknameDialog d = Nickname();
		// The dialog must show the 30-crystal cost and prefill the current name.
		Assert.Equal(("30", "Sniper"), (d.transform.FindChild("m_CrystallsCount").GetComponent<tk2dTextMesh>().text, d.nameinput.Text));
		d.nameinput.Text = "Hunter";
		EngineLoop.Step();
		d.button.SimulateClick();
		ISFSObject sent = Last("setupnicknameandflag");
		// The name goes out upper-cased, with flag 1 and startGame 0. The crystals are taken at
		// once: 120 - 30 = 90.
		Assert.Equal(("HUNTER", 1, 0), (sent.GetUtfString("nickname"), sent.GetInt("flag"), sent.GetInt("startGame")));
		Assert.Equal((120 - 30, "HUNTER"), (Money.Cry, SAUser.PLAYER_NAME));
		Assert.True(EngineLoop.RunUntil(() => DialogCamera.Instance.dialogs.Count == 0, 50));
	}

	[Fact]
	public void AnUnchangedOrBadNameOrTooFewCrystalsChangeNothing()
	{
		ToMenu();
		// With the stored name set to SNIPER, the unchanged input must leave the button disabled.
		SAUser.PLAYER_NAME = "SNIPER";
		ChangeNicknameDialog d = Nickname();
		EngineLoop.Step();
		Assert.False(d.button.enabled);
		// An empty name, one with spaces and a twelve-letter one are tried in turn, and none of
		// them sends anything.
		foreach (string name in new[] { "", "A B C", "TWELVELETTER" })
		{
			d.nameinput.Text = name;
			EngineLoop.Step();
			d.button.SimulateClick();
		}
		// 29 crystals is one short of the 30 cost. The button is enabled for the valid new name,
		// yet the click sends nothing and leaves money, name and dialog as they were.
		Money.Cry = 29;
		d.nameinput.Text = "HUNTER";
		EngineLoop.Step();
		Assert.True(d.button.enabled);
		d.button.SimulateClick();
		Assert.Null(Last("setupnicknameandflag"));
		Assert.Equal((29, "SNIPER", DialogBasic.STATE_SHOWED), (Money.Cry, SAUser.PLAYER_NAME, d.state));
	}
}
