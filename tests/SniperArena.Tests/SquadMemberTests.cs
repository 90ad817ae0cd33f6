/*
 * Exercises the Menu scene's squad menu against scripted server replies: member lists and rank
 * menus, leaving, buying slots, join requests, diplomacy, alliances and the battles list. The
 * constructor logs in and builds a dialog camera with yes/no and girl prefabs, and the squad menu
 * with five buttons, of which the first three are tabs. It also builds four sections and a
 * navigator whose main menu holds the "my squad" button. Show gives the player a squad, queues its
 * data and opens the menu; tests then click rows, push server messages and read requests back
 * through Last and Sent. Squad and money statics are cleared first because they outlive each test.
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

// Squads: members (MenuSquad, MenuSquadPlayers, SquadPlayerElement, SquadInviteButton), join requests (MenuSquadRequest,
// SquadRequestElement), diplomacy (MenuSquadDiplomacy, SquadDiplomacyElement), wars (MenuSquadBattles, SquadWarElement).
public class SquadMemberTests
{
	/// <summary>
	/// Me is the player's own member id in the squad data the tests build; Id is the id of the
	/// squad Give hands the player.
	/// </summary>
	const int Me = 1001, Id = 7;
	MenuNavigator nav;
	MenuSquad menu;
	MenuSquadPlayers players;
	MenuSquadRequest requests;
	MenuSquadDiplomacy diplomacy;
	MenuSquadBattles battles;
	tk2dUIItem mySquad;
	tk2dTextMesh nickname;

	// Logged in; the Menu scene's dialogs and navigator on the main menu ("my squad" button) beside the squad, profile, shop and map menus.
	public SquadMemberTests()
	{
		Scene.Reset();
		// Crystal change listeners left by earlier tests are dropped.
		Money.OnCryChange = null;
		MenuSquad.squadID = MenuSquad.prev_squadID = 0;
		MenuSquadPlayers.squad = MenuSquadDiplomacy.squad = null;
		LogIn();
		SniperArena.currentSceneName = SniperArena.SceneNames.Menu; // as the scene's SceneNameControl sets it
		DialogCamera camera = Add<DialogCamera>("DialogCamera");
		camera.centerPosition = Node(camera.transform, "Center").transform;
		camera.dialogPrefabs.Add(Fill(Add<YesNoDialog>("YesNo")).gameObject);
		camera.dialogPrefabs.Add(Fill(Add<MessageGirl02Dialog>("Girl02")).gameObject);
		(nickname = Add<tk2dTextMesh>("Nickname")).tag = "TopPlayerBlockNickname";
		Activate(camera, nickname, Add<tk2dUIManager>("UI"), Add<tk2dCamera>("GUICamera"));

		Transform t = (menu = Add<MenuSquad>("MenuSquad")).transform;
		MenuTabsControl tabs = menu.tabs = Child<MenuTabsControl>(t, "Tabs");
		tabs.separator = Child<tk2dSlicedSprite>(tabs.transform, "Separator");
		tabs.border = Child<tk2dSlicedSprite>(tabs.transform, "Border");
		tabs.selector = Child<tk2dSlicedSprite>(tabs.transform, "Selector");
		tabs.mask = Child<tk2dUIMask>(tabs.transform, "Mask");
		// Five buttons: the tab control starts on buttons1, the first three, while buttons2 holds
		// all five; the fourth is the requests button and the fifth the settings button, both
		// hidden at first.
		menu.buttons2 = Enumerable.Range(0, 5).Select(i => Child<tk2dUIItem>(tabs.transform, "Tab" + i)).ToArray();
		foreach (tk2dUIItem b in menu.buttons2)
		{
			b.gameObject.AddComponent<BoxCollider>();
			Child<tk2dSlicedSprite>(b.transform, "Back");
			Child<tk2dTextMesh>(b.transform, "Label");
		}
		tabs.buttons = menu.buttons1 = menu.buttons2.Take(3).ToArray();
		(menu.squadRequestBtn = menu.buttons2[3].gameObject).SetActive(false);
		(menu.settingsBtn = menu.buttons2[4].gameObject).SetActive(false);
		players = Add<MenuSquadPlayers>("Players", t);
		players.playerPrefab = Prefab<SquadPlayerElement>(MemberMenus);
		players.squadJoinButton = Child<tk2dUIItem>(players.transform, "Join").gameObject;
		Child<tk2dTextMesh>(players.squadJoinButton.transform, "Text");
		requests = Add<MenuSquadRequest>("Requests", t);
		requests.playerPrefab = Prefab<SquadRequestElement>();
		diplomacy = Add<MenuSquadDiplomacy>("Diplomacy", t);
		diplomacy.playerPrefab = Prefab<SquadDiplomacyElement>(d =>
		{
			d.squadControlButton = Node(d.transform, "Control");
			d.squadInviteButton = Child<tk2dUIItem>(d.squadControlButton.transform, "Accept");
			d.squadRejectButton = Child<tk2dUIItem>(d.squadControlButton.transform, "Reject");
			(d.fill = Node(d.transform, "Fill")).SetActive(false);
		});
		battles = Add<MenuSquadBattles>("Battles", t);
		battles.CurrentWar = Fill(Child<SquadWarElement>(battles.transform, "CurrentWar"));
		battles.warPrefab = Prefab<SquadWarElement>();
		// Sections by index: players 0, tournament 1, diplomacy 2, requests 3, settings 4, battles
		// 5; t marks slots that get a placeholder "Other" node, one per slot.
		Component[] sections = { Fill(players), t, Fill(diplomacy), Fill(requests), t, Fill(battles) }; // tournament and settings are other jobs
		// Each array index is cast to the Sections enum, so the array order must follow the enum.
		menu.sections = sections.Select((c, i) => new MenuSquad.Section { type = (MenuSquad.Sections)i, obj = c == t ? Node(t, "Other") : c.gameObject }).ToArray();

		Transform menus = new GameObject("Menus").transform;
		SquadMenuInitialization init = Add<SquadMenuInitialization>("MySquad");
		mySquad = init.button = init.gameObject.AddComponent<tk2dUIItem>();
		init.MySquadInitialization = true;
		init.gameObject.SetActive(true);
		WarNodesMenu war = Add<WarNodesMenu>("WarNodes");
		war.territory_name = Child<tk2dTextMesh>(war.transform, "Territory");
		nav = Add<MenuNavigator>("MenuNavigator", menus);
		// The history starts on the main menu holding the "my squad" button; the other pages exist
		// so navigation to them can complete.
		nav.history = new List<MenuElements> { Page(menus, "MainMenu", init.gameObject) };
		Page(menus, "SquadMenu", menu.gameObject);
		Page(menus, "ProfileMenu", new GameObject());
		Page(menus, "ShopBaseMenu", new GameObject());
		Page(menus, "WarNodesMenu", war.gameObject);
		nav.speed = 10;
		nav.topMenu = Node(nav.transform, "Top").transform;
		nav.backBtn = Child<tk2dUIItem>(nav.transform, "Back");
		nav.backgroundClassic = Node(nav.transform, "Bg").transform;
		(nav.mask = Child<tk2dUIMask>(nav.transform, "Mask")).transform.localPosition = new Vector3(-1550, 0, 0);
		nav.gameObject.SetActive(true);
	}

	static MenuElements Page(Transform menus, string name, GameObject element)
	{
		MenuElements page = Add<MenuElements>(name, menus);
		page.background = Node(page.transform, "Background").transform;
		page.elements = new[] { element.transform };
		page.gameObject.SetActive(true);
		return page;
	}

	// A member row's closed pop-up menus and their buttons.
	static void MemberMenus(SquadPlayerElement e)
	{
		// A member row's five pop-up menus, each stored by Set into the row's field of the same
		// name.
		GameObject[] m = new[] { "MenuLeave", "MenuPromoteDemote", "MenuPromoteDismiss", "MenuDemote", "MenuNew" }.Select(n => Node(e.transform, n)).ToArray();
		foreach (GameObject g in m)
		{
			g.SetActive(false);
			Set(e, g.name, g);
		}
		e.LeaveSquadButton = Child<tk2dUIItem>(m[0].transform, "Leave");
		e.DismissButton = Child<tk2dUIItem>(m[2].transform, "Dismiss");
		e.InviteButton = Child<tk2dUIItem>(m[4].transform, "Invite");
		e.RejectButton = Child<tk2dUIItem>(m[4].transform, "Reject");
		// Promote sits in MenuPromoteDemote and MenuPromoteDismiss, and Demote in
		// MenuPromoteDemote and MenuDemote, so index 0 of each array is the button in
		// MenuPromoteDemote.
		e.PromoteButtons = new[] { m[1], m[2] }.Select(g => Child<tk2dUIItem>(g.transform, "Promote")).ToArray();
		e.DemoteButton = new[] { m[1], m[3] }.Select(g => Child<tk2dUIItem>(g.transform, "Demote")).ToArray();
		// Every pop-up gets its own close button.
		e.MenuCloseButtons = m.Select(g => Child<tk2dUIItem>(g.transform, "Close")).ToArray();
	}

	// A prefab: an asset under an inactive holder (active itself, as a prefab is), its fields set, the rest filled.
	static GameObject Prefab<T>(Action<T> set = null) where T : Component
	{
		GameObject assets = Node(null, "Assets", false);
		T c = Child<T>(assets.transform, typeof(T).Name);
		set?.Invoke(c);
		return Fill(c).gameObject;
	}

	/// <summary>
	/// The generic AddComponent method, looked up once and closed over each field type in Fill.
	/// </summary>
	static readonly MethodInfo AddComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

	// Each serialized field still unset points at a child named after it, holding the field's component.
	static T Fill<T>(T c) where T : Component
	{
		// Takes the concrete type's fields only, with no walk up the hierarchy, and accepts a
		// component of any assembly; unlike the shop tests' Fill, it adds no renderer.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			Type ft = f.FieldType;
			if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || (f.GetValue(c) as UnityEngine.Object) != null
				|| !(ft == typeof(GameObject) || ft.IsSubclassOf(typeof(Component))))
				continue;
			GameObject go = Node(c.transform, f.Name);
			object v = ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : AddComponent.MakeGenericMethod(ft).Invoke(go, null);
			if (v is tk2dUIScrollableArea scroll)
				scroll.contentContainer = Node(go.transform, "Content");
			f.SetValue(c, v);
		}
		return c;
	}

	/// <summary>
	/// The squad's JSON: id 7, Wolves, emblem 2, 4 wins, max_members as given; extra is pasted
	/// before members and must end with a comma.
	/// </summary>
	static ISFSObject SquadData(int max, string extra, params string[] members) => Json($"{{'id':{Id},'name':'Wolves','description':'Howl',"
		+ $"'emblem_id':2,'wins':4,'status':1,'cup_2':1,'max_members':{max},{extra}'members':[{string.Join(",", members)}]}}");

	/// <summary>
	/// A member row's JSON; rankpoints are the user id mod 1000, so 3001 has 1 point.
	/// </summary>
	static string M(int user, int status) => $"{{'user_id':{user},'status':{status},'name':'P{user}','flag_id':1,'rankpoints':{user % 1000}}}";

	static ISFSObject List(string key, params string[] items) => Json($"{{'{key}':[{string.Join(",", items)}]}}");

	/// <summary>
	/// An alliance row; member_count 3 of max 20 shows as "3/20".
	/// </summary>
	static string Ally(int id, int status, bool leader = false) =>
		$"{{'squad_id':{id},'squad_name':'Ally{id}','emblem_id':1,'member_count':3,'max_members':20,'status':{status},'is_leader':{(leader ? "true" : "false")}}}";

	static void Give(ISFSObject data)
	{
		SAUser.squad = new Squad(data);
		SAUser.squad_id = Id;
	}

	/// <summary>
	/// The player's own squad is set, and the same data is queued as the answer to squad_get_data
	/// before the menu opens.
	/// </summary>
	void Show(ISFSObject data)
	{
		Give(data);
		GameServer.Reply("squad_get_data", "squad_data_ok", data);
		Open();
	}

	// The squad menu opened by the "my squad" button, or for another squad (as a squad's row does); its data loaded.
	void Open(int other = 0)
	{
		// Zero opens the player's own squad through the button; any other id is set as the squad
		// to show, then the navigator goes to the squad menu directly.
		if (other == 0)
			mySquad.SimulateClick();
		else
		{
			MenuSquad.squadID = other;
			nav.SetNextmenu(GameObject.Find("SquadMenu").GetComponent<MenuElements>());
		}
		Settle();
		EngineLoop.Run(20);
	}

	void Settle()
	{
		EngineLoop.Run(2);
		// Waits until the navigator is idle with no menu still queued.
		Assert.True(EngineLoop.RunUntil(() => nav.state == MenuNavigator.States.Idle && nav.nextMenu == null, 500));
	}

	void Tab(int i)
	{
		menu.tabs.buttons[i].SimulateClick();
		// Waits for the section to show, then gives its data twenty frames to load.
		Assert.True(EngineLoop.RunUntil(() => menu.sections[i].obj.activeInHierarchy, 300));
		EngineLoop.Run(20);
	}

	static void Click(params tk2dUIItem[] items) => Array.ForEach(items, i => i.SimulateClick());

	static T[] Rows<T>(Component list) where T : Component => list.GetComponentsInChildren<T>();

	SquadPlayerElement[] Rows() => Rows<SquadPlayerElement>(players);

	/// <summary>
	/// Only dialogs the camera currently holds are searched.
	/// </summary>
	static T[] Dialogs<T>() where T : Component => DialogCamera.Instance.dialogs.Select(d => d.GetComponent<T>()).Where(d => d != null).ToArray();

	static YesNoDialog Ask()
	{
		EngineLoop.Run(20);
		// Twenty frames let the dialog open; Single fails unless exactly one yes/no dialog is
		// shown.
		return Dialogs<YesNoDialog>().Single();
	}

	/// <summary>
	/// Reads an int from the last request sent with cmd; Enumerable.Last throws if no such request
	/// was sent.
	/// </summary>
	static int Last(string cmd, string key = "squad_id") => GameServer.Requests.Last(r => r.Cmd == cmd).Params.GetInt(key);

	[Fact]
	public void MySquadListsTheMembers_TheCommanderDismissesARecruitAndBuysSlotsAfterAsking()
	{
		// Statuses as these tests use them: 4 commander, 3 vice commander, 2 officer, 1 member, 0
		// recruit.
		Show(SquadData(20, "", M(Me, 4), M(2001, 1), M(2002, 0)));
		Assert.Equal(Id, Last("squad_get_data"));
		Assert.Equal(new[] { "P1001", "P2001", "P2002" }, Rows().Select(r => r.NameTextMesh.text));
		Assert.Equal(("Wolves", "EMBLEM_2"), (players.SquadNameTextMesh.text, players.SquadEmblem.CurrentSprite.name));
		Assert.True(menu.squadRequestBtn.activeSelf && players.contentgo.activeSelf);

		SquadPlayerElement recruit = Rows()[2];
		Click(recruit.MenuButton, recruit.DismissButton);
		// The pop-up closes on the click, but nothing is sent until the dialog is confirmed.
		Assert.False(recruit.MenuPromoteDismiss.activeSelf);
		YesNoDialog ask = Ask();
		Assert.Equal(0, Sent("squad_dismiss_member"));
		ask.okbutton.SimulateClick();
		Assert.Equal(2002, Last("squad_dismiss_member", "user_id"));

		players.buySlotsButton.SimulateClick();
		ask = Ask();
		Assert.Equal("50", ask.crystalsValue.text);
		ask.okbutton.SimulateClick();
		// Slots cost 50 crystals: 120 held leaves 70.
		Assert.Equal((70, Id), (Money.Cry, Last("squad_expand")));
	}

	[Fact]
	public void MemberMenusFollowTheRanks_OnlyPromotingTheViceCommanderAsksFirst()
	{
		Show(SquadData(20, "", M(Me, 4), M(2001, 3), M(2002, 1)));
		SquadPlayerElement vice = Rows()[1], member = Rows()[2];
		Click(vice.MenuButton, vice.PromoteButtons[0]);
		Assert.Equal(0, Sent("squad_change_member_status"));
		Ask().okbutton.SimulateClick();
		// The status sent is a direction: promoting sends 1 and demoting sends -1.
		Assert.Equal((2001, 1), (Last("squad_change_member_status", "user_id"), Last("squad_change_member_status", "status")));
		Click(member.MenuButton, member.DemoteButton[0]);
		Assert.Equal((2002, -1), (Last("squad_change_member_status", "user_id"), Last("squad_change_member_status", "status")));
		EngineLoop.Run(20);
		Assert.Empty(Dialogs<YesNoDialog>());

		// an officer: a recruit may be promoted or dismissed, a member only demoted, another officer not at all
		GameServer.Push("squad_data_ok", SquadData(20, "", M(Me, 2), M(2001, 2), M(2002, 1), M(2003, 0)));
		EngineLoop.Run(20);
		Click(Rows()[2].MenuButton, Rows()[3].MenuButton);
		Assert.False(Rows()[1].MenuButton.gameObject.activeSelf);
		Assert.True(Rows()[2].MenuDemote.activeSelf && Rows()[3].MenuPromoteDismiss.activeSelf);
	}

	[Fact]
	public void LeavingAsksFirstAndLeavesTheMenu_ACommanderWithMembersIsOnlyTold()
	{
		Show(SquadData(20, "", M(Me, 4), M(2001, 1)));
		Click(Rows()[0].MenuButton, Rows()[0].LeaveSquadButton);
		EngineLoop.Run(20);
		// A commander whose squad still has members is only told, and no yes/no dialog appears.
		Assert.Single(Dialogs<MessageGirl02Dialog>());
		Assert.Empty(Dialogs<YesNoDialog>());

		GameServer.Push("squad_data_ok", SquadData(20, "", M(2001, 4), M(Me, 1)));
		GameServer.Reply("squad_leave", "squad_leave_ok", new SFSObject());
		EngineLoop.Run(20);
		Click(Rows()[1].MenuButton, Rows()[1].LeaveSquadButton);
		YesNoDialog ask = Ask();
		Assert.Equal(0, Sent("squad_leave"));
		ask.okbutton.SimulateClick();
		Settle();
		// Leaving returns to the main menu and resets the top nickname.
		Assert.Equal((Id, "MainMenu", "Sniper"), (Last("squad_leave"), nav.GetCurrentMenu().name, nickname.text));
		Assert.Null(SAUser.squad);
		// The leave handler is removed once the leave is done.
		Assert.Null(SocketServerLink.Instance.OnSquadLeaveOk);
	}

	[Fact]
	public void BuyingSlotsNeedsRoomAndCrystals_CancelBuysNothing()
	{
		Show(SquadData(50, "", M(Me, 4)));
		// At max_members 50 the buy slots button is hidden; at 20 it shows.
		Assert.False(players.buySlotsButton.gameObject.activeSelf);
		GameServer.Push("squad_data_ok", SquadData(20, "", M(Me, 4)));
		EngineLoop.Run(20);
		players.buySlotsButton.SimulateClick();
		Ask().cancelbutton.SimulateClick();
		EngineLoop.Run(20);
		Money.Cry = 49;
		players.buySlotsButton.SimulateClick();
		Ask().okbutton.SimulateClick();
		Settle();
		// 49 crystals is one short of 50, so confirming sends nothing and opens the shop on the
		// diamonds tab.
		Assert.Equal((49, 0, "ShopBaseMenu"), (Money.Cry, Sent("squad_expand"), nav.GetCurrentMenu().name));
		Assert.Equal(MenuShopBase.Sections.diamons, ShopTab.tabWhenShopOpen);
	}

	[Fact]
	public void AnotherSquadHasNoMemberMenusNorSlots_ASquadErrorIsTold_ItsDiplomacyOffersTheAlliance_AMemberTapOpensHisProfile()
	{
		Give(SquadData(20, "", M(Me, 4)));
		ISFSObject bears = Json("{'id':9,'name':'Bears','emblem_id':1,'max_members':20,'members':[" + M(3001, 4) + "," + M(3002, 0) + "]}");
		GameServer.Reply("squad_get_data", "squad_other_data_ok", bears);
		GameServer.Reply("squad_get_diplomacy", "squad_diplomacy_ok", List("alliances", Ally(12, 0)));
		GameServer.Reply("squad_alliance_invite", "squad_alliance_ok", List("alliances", Ally(9, 0)));
		// The other squad is Bears, with id 9.
		Open(9);
		Assert.Equal((9, "Bears", 2), (Last("squad_get_data"), players.SquadNameTextMesh.text, Rows().Length));
		Assert.All(Rows(), r => Assert.False(r.MenuButton.gameObject.activeSelf));
		// Another squad's rows have no member menus, and neither the slots nor the requests button
		// shows.
		Assert.False(players.buySlotsButton.gameObject.activeSelf || menu.squadRequestBtn.activeSelf);
		GameServer.Push("squad_data_ok", SquadData(20, "", M(Me, 4))); // the player's own squad, while Bears are shown
		EngineLoop.Run(20);
		GameServer.Push("squad_other_data_ok", bears);
		EngineLoop.Run(20);
		// Pushing the player's own squad data does not replace the Bears list.
		Assert.True(players.contentgo.activeSelf && Rows().Length == 2);
		GameServer.Push("squad_error", new SFSObject());
		EngineLoop.Run(20);
		// A squad error is told in a girl dialog.
		Assert.Single(Dialogs<MessageGirl02Dialog>());

		Tab(2);
		Assert.Equal(9, Last("squad_get_diplomacy"));
		Assert.True(diplomacy.allianceInviteButton.gameObject.activeSelf && !diplomacy.allianceDismissButton.gameObject.activeSelf);
		// Rows in another squad's diplomacy have no accept or reject controls.
		Assert.False(Rows<SquadDiplomacyElement>(diplomacy)[0].squadControlButton.activeSelf);
		int asked = Sent("squad_get_diplomacy");
		diplomacy.allianceInviteButton.SimulateClick();
		EngineLoop.Run(5);
		Assert.Equal(9, Last("squad_alliance_invite"));
		// An alliance invite is followed by a fresh diplomacy request.
		Assert.True(Sent("squad_get_diplomacy") > asked);

		Tab(0);
		Rows()[1].ProfileButton.OnPressed(); // the PC Button's tap: its own raycast needs physics the stand-in lacks
		// Tapping a member's profile button selects that player and queues the profile page.
		Assert.Equal((3002, "ProfileMenu"), (ProfileMenuElement.player, nav.nextMenu.name));
	}

	[Fact]
	public void ProfileSquadButtonInvitesThePlayerOrAcceptsHisRequest()
	{
		Give(SquadData(20, "", M(Me, 4)));
		SAUser.squad_requests = new List<SquadRequest> { new SquadRequest(3002, Id) };
		PlayerProfile.squad_invites.Clear();
		tk2dUIItem button = Add<tk2dUIItem>("SquadInviteButton");
		button.gameObject.AddComponent<SquadInviteButton>();
		button.gameObject.SetActive(true);
		// One frame lets the new button start before it is clicked.
		EngineLoop.Step();
		PlayerProfile.user_id = 3001;
		button.SimulateClick();
		PlayerProfile.user_id = 3002;
		button.SimulateClick();
		// Player 3001 has no request, so he is invited once; player 3002 asked to join, so his
		// request is accepted.
		Assert.Equal((Id, 3001, 1), (Last("squad_invite"), Last("squad_invite", "user_id"), Sent("squad_invite")));
		Assert.Equal((Id, 3002), (Last("squad_accept_request"), Last("squad_accept_request", "user_id")));
		Assert.False(SAUser.HasSquadRequest(3002));
		// Each button press records the squad id among the profile's squad invites.
		Assert.Equal(new[] { Id, Id }, PlayerProfile.squad_invites);
	}

	[Fact]
	public void RequestsTabListsTheJoinRequests_AcceptingOrRejectingAnswersEachOnce()
	{
		Show(SquadData(20, "", M(Me, 3)));
		GameServer.Reply("squad_get_requests", "squad_requests_ok", List("requests", M(3001, 0), M(3002, 0)));
		Tab(3);
		Assert.False(players.gameObject.activeInHierarchy);
		Assert.Equal(Id, Last("squad_get_requests"));
		SquadRequestElement[] rows = Rows<SquadRequestElement>(requests);
		Assert.Equal(new[] { "P3001", "P3002" }, rows.Select(r => r.NameTextMesh.text));
		// Points come from rankpoints (3001 mod 1000 = 1); the second row's number is its place,
		// 2.
		Assert.Equal(("1", "2"), (rows[0].PointsTextMesh.text, rows[1].NumberTextMesh.text));
		Assert.EndsWith(" 2", requests.PlayerCountTextMesh.text);
		// Each row answers once: the second click on a row sends nothing, so only the accept for
		// 3001 and the reject for 3002 go out.
		Click(rows[0].squadInviteButton, rows[0].squadRejectButton, rows[1].squadRejectButton, rows[1].squadInviteButton);
		Assert.Equal((3001, 3002), (Last("squad_accept_request", "user_id"), Last("squad_reject_request", "user_id")));
		Assert.Equal((1, 1), (Sent("squad_accept_request"), Sent("squad_reject_request")));
		Assert.False(SAUser.HasSquadRequest(3001));
	}

	[Fact]
	public void AMemberSeesNoRequests_AnOfficerWithNoneSeesAnEmptyList()
	{
		Show(SquadData(20, "", M(Me, 1)));
		Tab(3);
		// A member gets the no-requests text, and no request is sent.
		Assert.True(requests.NoInviteText.activeSelf && !requests.contentgo.activeSelf);
		Assert.Equal(0, Sent("squad_get_requests"));

		GameServer.Push("squad_data_ok", SquadData(20, "", M(Me, 2)));
		GameServer.Reply("squad_get_requests", "squad_requests_ok", List("requests"));
		// Leaving the requests tab and coming back makes it load again under the officer status
		// just pushed.
		Tab(2);
		Tab(3);
		Assert.True(requests.contentgo.activeSelf && !requests.NoInviteText.activeSelf);
		Assert.Empty(Rows<SquadRequestElement>(requests));
		Assert.EndsWith(" 0", requests.PlayerCountTextMesh.text);
	}

	[Fact]
	public void DiplomacyTabListsTheAlliances_TheCommanderAcceptsOrRejectsAnInvite()
	{
		Show(SquadData(20, "", M(Me, 4)));
		GameServer.Reply("squad_get_diplomacy", "squad_diplomacy_ok", List("alliances", Ally(11, 0), Ally(12, 0)));
		Tab(2);
		Assert.Equal(Id, Last("squad_get_diplomacy"));
		SquadDiplomacyElement[] rows = Rows<SquadDiplomacyElement>(diplomacy);
		Assert.Equal(new[] { "Ally11", "Ally12" }, rows.Select(r => r.squadName.text));
		Assert.Equal("3/20", rows[0].members.text);
		Assert.All(rows, r => Assert.True(r.squadControlButton.activeSelf));
		int asked = Sent("squad_get_diplomacy");
		// Row 11 is accepted and row 12 rejected; row 11's later reject sends nothing.
		Click(rows[0].squadInviteButton, rows[0].squadRejectButton, rows[1].squadRejectButton);
		Assert.Equal((11, 12, 1), (Last("squad_alliance_accept"), Last("squad_alliance_reject"), Sent("squad_alliance_reject")));
		Assert.True(Sent("squad_get_diplomacy") > asked);
	}

	[Fact]
	public void BreakingTheAllianceAsksFirst()
	{
		// The extra fields put the squad in alliance 20, named Pack.
		Show(SquadData(20, "'alliance_id':20,'alliance_name':'Pack','alliance_emblem_id':1,", M(Me, 4)));
		GameServer.Reply("squad_get_diplomacy", "squad_diplomacy_ok", List("alliances", Ally(20, 2, true), Ally(Id, 2)));
		Tab(2);
		Assert.Equal((20, "Pack"), (Last("squad_get_diplomacy"), diplomacy.allianceNameTextMesh.text));
		// In an alliance, only the dismiss button shows.
		Assert.True(diplomacy.allianceDismissButton.gameObject.activeSelf && !diplomacy.allianceInviteButton.gameObject.activeSelf);
		diplomacy.allianceDismissButton.SimulateClick();
		YesNoDialog ask = Ask();
		Assert.Equal(0, Sent("squad_alliance_break"));
		ask.okbutton.SimulateClick();
		Assert.Equal(20, Last("squad_alliance_break"));
	}

	[Fact]
	public void BattlesShowTheFirstCommitsMockWars_WarRulesOpenAndClose()
	{
		Show(SquadData(20, "", M(Me, 4), M(2001, 1)));
		// Battles are shown by setting the section directly and asking the menu to show it.
		MenuSquad.currentSection = MenuSquad.Sections.battles;
		menu.ShowCurrentSection();
		EngineLoop.Run(20);
		SquadWarElement[] wars = Rows<SquadWarElement>(battles.scroll);
		// Twenty mock wars are listed, whatever the squad data, beside a current war and the
		// squad's own name.
		Assert.Equal((20, "ULTRA SQUAD", "Wolves"), (wars.Length, battles.CurrentWar.SquadName.text, battles.SquadNameTextMesh.text));
		Assert.All(wars, w => Assert.Equal(("ENEMY SQUAD", "EMBLEM_3"), (w.SquadName.text, w.Emblem.CurrentSprite.name)));
		Assert.EndsWith(": 4", battles.WinsTextMesh.text);
		battles.WarRulesButton.SimulateClick();
		Assert.True(battles.WarRulesGO.activeSelf);
		battles.WarRulesCloseButton.SimulateClick();
		Assert.False(battles.WarRulesGO.activeSelf);
	}
}
