using System;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Squads: creating, editing and leaving one (MenuSquadSettings); finding one (the squad search, the invitations)
// and joining it from its page (MenuSquadPlayers and its SquadJoinButton).
public class SquadTests
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	const string Me = "{'user_id':1001,'status':4,'name':'Sniper','flag_id':1}", Ghost = "{'user_id':7,'status':4,'name':'Ghost','flag_id':1}";
	readonly Transform menus;
	readonly tk2dTextMesh nick;
	MenuNavigator nav;

	public SquadTests()
	{
		Scene.Reset();
		SAUser.squad = null;
		SAUser.my_requests.Clear();
		MenuSquad.squadID = 0;
		MenuSquadPlayers.squad = null;
		MenuRating.canPress = true;
		LogIn();
		ServerData.vars["CREATE_SQUAD_COST"] = 100;
		ServerData.vars["RENAME_SQUAD_COST"] = 50;
		tk2dCamera guiCamera = Add<tk2dCamera>("GUICamera");
		guiCamera.tag = "GuiCamera";
		DialogCamera dialogs = DialogLayer(Prefab<MessageGirl02Dialog>(), Prefab<YesNoDialog>());
		SceneNameControl sceneName = MenuName();
		nick = Add<tk2dTextMesh>("Nickname");
		nick.tag = "TopPlayerBlockNickname";
		Activate(sceneName, guiCamera, Add<tk2dUIManager>("UIManager"), dialogs, nick);
		menus = new GameObject("Menus").transform;
		foreach (string name in new[] { "MainMenu", "SquadMenu", "CreateSquadMenu", "RatingsMenu", "ShopBaseMenu", "WarNodesMenu" })
		{
			MenuElements menu = Add<MenuElements>(name, menus);
			menu.background = Node(menu.transform, "Background", false).transform;
			menu.elements = new[] { Node(menu.transform, name + "Panel", false).transform };
			if (name == "WarNodesMenu")
				menu.elements[0].gameObject.AddComponent<WarNodesMenu>().territory_name = Child<tk2dTextMesh>(menu.transform, "Territory");
			menu.gameObject.SetActive(true);
		}
	}

	static T[] Children<T>(Transform parent, string name) where T : Component => Enumerable.Range(0, 3).Select(i => Child<T>(parent, name + i)).ToArray();

	// Gives each empty scene field (public or [SerializeField]) of an object or engine/tk2d type its own child object.
	static T Fill<T>(T c) where T : Component
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields))
			{
				Type ft = f.FieldType;
				bool ours = ft.Assembly == typeof(Squad).Assembly && ft != typeof(TextInput) && ft != typeof(LocalizationTextMesh);
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || (f.GetValue(c) as UnityEngine.Object) != null
					|| !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) || ours)
					continue;
				GameObject go = Node(c.transform, f.Name);
				if (ft == typeof(GameObject) || ft == typeof(Transform))
					f.SetValue(c, ft == typeof(Transform) ? go.transform : go);
				else
				{
					if (ft == typeof(TextInput)) go.AddComponent<tk2dUITextInput>();
					if (ft == typeof(tk2dTextMesh)) go.AddComponent<MeshRenderer>();
					object part = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(ft).Invoke(go, null);
					if (part is tk2dUIScrollableArea scroll) scroll.contentContainer = Node(go.transform, "Content");
					f.SetValue(c, part);
				}
			}
		return c;
	}

	static GameObject Prefab<T>() where T : DialogBasic => Fill(Add<T>(typeof(T).Name)).gameObject;

	static string Sq(int id, string name, int status, int max, string members, string more = "", int emblem = 1) => $"{{'id':{id},'name':'{name}','status':{status},'max_members':{max},'emblem_id':{emblem},'rankpoints':900{more}" + (members == null ? "}" : $",'members':[{members}]}}");

	Transform Panel(string menu) => menus.FindChild(menu).GetComponent<MenuElements>().elements[0];

	// The navigator with its history, the last menu shown.
	void Nav(params string[] history)
	{
		nav = Add<MenuNavigator>("MenuNavigator", menus);
		nav.history = history.Select(m => menus.FindChild(m).GetComponent<MenuElements>()).ToList();
		nav.pose = history.Length - 1;
		nav.history[nav.pose].elements[0].gameObject.SetActive(true);
		nav.history[nav.pose].background.gameObject.SetActive(true);
		nav.speed = 10;
		nav.topMenu = Node(nav.transform, "TopMenu").transform;
		nav.mask = Child<tk2dUIMask>(nav.transform, "Mask");
		nav.mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.backgroundClassic = Node(nav.transform, "Background").transform;
		nav.backBtn = Child<tk2dUIItem>(nav.transform, "BackBtn");
		nav.gameObject.SetActive(true);
		EngineLoop.Run(30);
	}

	bool On(string menu) => EngineLoop.RunUntil(() => nav.state == MenuNavigator.States.Idle && nav.GetCurrentMenu().name == menu, 500);

	MenuSquadSettings Settings(string menu)
	{
		MenuSquadSettings s = Add<MenuSquadSettings>("SquadSettings", Panel(menu));
		s.Emblems = Node(s.transform, "Emblems").transform;
		foreach (string id in new[] { "1", "2" })
		{
			GameObject emblem = Node(s.Emblems, id);
			emblem.AddComponent<MeshRenderer>();
			emblem.AddComponent<tk2dSprite>();
			Child<tk2dSprite>(emblem.transform, "Icon").gameObject.AddComponent<tk2dUIItem>();
		}
		s.MembershipButtons = Children<tk2dUIItem>(s.transform, "Membership");
		s.MembershipTextMeshes = Children<tk2dTextMesh>(s.transform, "MembershipText");
		s.LocalizationMembershipSettings = new[] { "STATUS_MODERATED", "STATUS_OPEN", "STATUS_CLOSED" };
		s.TerMinStatusButtons = Children<tk2dUIItem>(s.transform, "TerMin");
		s.TerMinStatusTextMeshes = Children<tk2dTextMesh>(s.transform, "TerMinText");
		s.LocalizationTerMinStatusSettings = new[] { "STATUS_RECRUIT", "STATUS_MEMBER", "STATUS_OFFICER" };
		s.Inactives = new[] { Node(s.transform, "OfficersOnly") };
		s.nickMesh = nick;
		Fill(s).gameObject.SetActive(true);
		return s;
	}

	// The squad page: its members list (rows from a prefab) and the join button.
	MenuSquadPlayers Players()
	{
		MenuSquadPlayers p = Add<MenuSquadPlayers>("SquadPlayers", Panel("SquadMenu"));
		SquadPlayerElement member = Add<SquadPlayerElement>("PlayerRow");
		member.ProfileButton = Child<Button>(member.transform, "Profile");
		member.PromoteButtons = member.DemoteButton = member.MenuCloseButtons = new tk2dUIItem[0];
		p.playerPrefab = Fill(member).gameObject;
		member.gameObject.SetActive(true);
		p.squadJoinButton = Node(p.transform, "JoinButton");
		Child<tk2dTextMesh>(p.squadJoinButton.transform, "Label");
		p.squadJoinButton.AddComponent<tk2dUIItem>();
		p.squadJoinButton.AddComponent<SquadJoinButton>().nickMesh = nick;
		Fill(p).gameObject.SetActive(true);
		return p;
	}

	// The join button as seen: shown, its back sprite, clickable.
	static (bool, string, bool) Join(MenuSquadPlayers p)
	{
		tk2dSlicedSprite back = (tk2dSlicedSprite)typeof(MenuSquadPlayers).GetField("m_squadJoinButtonBack", Fields).GetValue(p);
		return (p.squadJoinButton.activeSelf, back.CurrentSprite.name, p.squadJoinButton.GetComponent<tk2dUIItem>().enabled);
	}

	static RatingSquadRow Row(Transform parent)
	{
		RatingSquadRow row = Add<RatingSquadRow>("SquadRow", parent);
		row.SquadButton = Child<Button>(row.transform, "SquadButton");
		Fill(row).fill.SetActive(false);
		row.gameObject.SetActive(true);
		return row;
	}

	MenuRatingPersonal Search(string text)
	{
		MenuRatingPersonal r = Add<MenuRatingPersonal>("FindSquad", Panel("RatingsMenu"));
		r.type = MenuRatingPersonal.Type.squad;
		r.area = MenuRatingPersonal.Areas.find;
		r.squadratingrowprefab = Row(null).gameObject;
		r.myratingsquad = Row(r.transform);
		Fill(r).searchtext.Text = text;
		r.gameObject.SetActive(true);
		return r;
	}

	static T[] Rows<T>(tk2dUIScrollableArea scroll) where T : Component => scroll.contentContainer.GetComponentsInChildren<T>();

	[Fact]
	public void CreatingASquadSendsSquadCreateAndTheServersSquadBecomesThePlayers()
	{
		MenuSquadSettings s = Settings("SquadMenu"); // with no squad, the squad menu shows its settings as the creation screen
		Nav("MainMenu", "SquadMenu");
		Assert.True(s.contentGO.activeSelf && s.PayAndSaveButton.gameObject.activeSelf && !s.EmblemsBlock.activeSelf);
		Assert.Equal("100", s.PayAndSaveTextMesh.text);

		s.SquadName.Text = "Wolfs";
		s.PayAndSaveButton.SimulateClick();
		GameServer.Push("squad_duplicate_name", new SFSObject());
		EngineLoop.Run(5);
		s.SquadName.Text = "Wolves";
		s.MembershipSelectButton.SimulateClick();
		s.MembershipButtons[1].SimulateClick();
		EngineLoop.Step();
		GameServer.Reply("squad_create", "squad_create_ok", new SFSObject());
		s.PayAndSaveButton.SimulateClick();
		Assert.Equal(("WOLVES", Squad.STATUS_OPEN), (Last("squad_create").GetUtfString("name"), Last("squad_create").GetInt("status")));
		Assert.Equal("[Wolves] Sniper", nick.text);

		Assert.True(On("MainMenu"));
		Assert.Single(DialogCamera.Instance.centerPosition.GetComponentsInChildren<MessageGirl02Dialog>());
		GameServer.Push("squad_data_ok", Json(Sq(21, "WOLVES", 1, 20, Me)));
		EngineLoop.Run(5);
		Assert.Equal((21, "WOLVES"), (SAUser.squad_id, SAUser.squad.name));
		MenuNavigateRequest.ShowMenu("SquadMenu"); // as the dialog's OK does (Menu.GoToSquadMenu)
		Assert.True(On("SquadMenu"));
		EngineLoop.Run(30);
		Assert.True(s.LeaveSquadButton.gameObject.activeSelf);
	}

	[Fact]
	public void EditingTheSquadSendsSquadChangeDataAndLeavingItSendsSquadLeave()
	{
		GameServer.Push("squad_data_ok", Json(Sq(21, "WOLVES", 0, 20, Me, ",'description':'OLD','emblems':[1,2]")));
		EngineLoop.Run(5);
		MenuSquadSettings s = Settings("SquadMenu");
		Nav("MainMenu", "SquadMenu");
		Assert.Equal(("WOLVES", "50", "1"), (s.SquadName.Text, s.PayAndSaveTextMesh.text, s.SelectedEmblem.parent.name));
		Assert.True(s.InactiveSaveButton.activeSelf && !s.SaveButton.gameObject.activeSelf && !s.PayAndSaveButton.gameObject.activeSelf);

		s.squadDescription.Text = "best snipers";
		s.Emblems.FindChild("2").GetComponentInChildren<tk2dUIItem>().SimulateClick();
		EngineLoop.Step();
		Assert.Equal("2", s.SelectedEmblem.parent.name);
		GameServer.Reply("squad_change_data", "squad_data_ok", Json(Sq(21, "WOLVES", 0, 20, Me, ",'description':'BEST SNIPERS','emblems':[1,2]", 2)));
		s.SaveButton.SimulateClick();
		ISFSObject sent = Last("squad_change_data");
		Assert.Equal((21, "WOLVES", "BEST SNIPERS", 0, 2, 0), (sent.GetInt("squad_id"), sent.GetUtfString("name"), sent.GetUtfString("desc"), sent.GetInt("status"), sent.GetInt("emblem_id"), sent.GetInt("t_min_status")));
		EngineLoop.Run(30);
		Assert.Equal("BEST SNIPERS", SAUser.squad.description);
		Assert.True(s.InactiveSaveButton.activeSelf && !s.SaveButton.gameObject.activeSelf);

		GameServer.Reply("squad_leave", "squad_leave_ok", new SFSObject());
		s.LeaveSquadButton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Equal(0, Sent("squad_leave"));
		DialogCamera.Instance.centerPosition.GetComponentInChildren<YesNoDialog>().okbutton.SimulateClick();
		Assert.Equal(21, Last("squad_leave").GetInt("squad_id"));
		Assert.True(On("MainMenu"));
		Assert.Equal(((Squad)null, 0, "Sniper"), (SAUser.squad, SAUser.squad_id, nick.text));
		Assert.Null(SocketServerLink.Instance.OnSquadLeaveOk);
	}

	[Fact]
	public void ABadNameADuplicateNameOrTooFewCrystalsCreateNoSquad()
	{
		MenuSquadSettings s = Settings("CreateSquadMenu");
		Nav("SquadMenu", "CreateSquadMenu");
		foreach (string bad in new[] { "", "TWELVELETTER", "A B C" })
		{
			s.OffError();
			s.SquadName.Text = bad;
			s.PayAndSaveButton.SimulateClick();
			Assert.True(s.errormesh.renderer.enabled, bad);
		}
		Assert.Equal(0, Sent("squad_create"));

		GameServer.Reply("squad_create", "squad_duplicate_name", new SFSObject());
		s.SquadName.Text = "Wolves";
		s.PayAndSaveButton.SimulateClick();
		Assert.False(s.errormesh.renderer.enabled);
		EngineLoop.Run(5);
		Assert.True(s.errormesh.renderer.enabled);
		Assert.False(s.loadingGO.activeSelf);
		Assert.Null(SAUser.squad);

		Money.Cry = 99;
		s.SquadName.Text = "Lions";
		EngineLoop.Step();
		s.PayAndSaveButton.SimulateClick();
		Assert.True(On("ShopBaseMenu"));
		Assert.Equal(MenuShopBase.Sections.diamons, ShopTab.tabWhenShopOpen);
		Assert.Equal((1, 99), (Sent("squad_create"), Money.Cry));
	}

	[Fact]
	public void SearchListsTheSquadsFoundAndJoiningAnOpenOneSendsSquadJoinPublic()
	{
		GameServer.Reply("squad_search", "squad_search_ok", Json($"{{'ratings':[{Sq(31, "WOLF PACK", 1, 20, null, ",'member_count':12")},{Sq(32, "WOLVES", 0, 20, null, ",'member_count':5")}]}}"));
		GameServer.Reply("squad_get_data", "squad_other_data_ok", Json(Sq(31, "WOLF PACK", 1, 20, Ghost)));
		MenuSquadPlayers page = Players();
		MenuRatingPersonal search = Search("wolf");
		Nav("MainMenu", "RatingsMenu");
		Assert.True(EngineLoop.RunUntil(() => Rows<RatingSquadRow>(search.scroll).Length == 2, 100));
		Assert.Equal(("wolf", true), (Last("squad_search").GetUtfString("name"), Last("squad_search").GetBool("can_join")));
		RatingSquadRow[] rows = Rows<RatingSquadRow>(search.scroll);
		Assert.Equal(new[] { ("WOLF PACK", "12/20", true), ("WOLVES", "5/20", false) }, rows.Select(r => (r.squadName.text, r.members.text, r.squadStatus.gameObject.activeSelf)));

		rows[0].SquadButton.OnPressed();
		Assert.True(On("SquadMenu"));
		EngineLoop.Run(30);
		Assert.Equal((31, "WOLF PACK"), (Last("squad_get_data").GetInt("squad_id"), page.SquadNameTextMesh.text));
		Assert.Equal(new[] { "Ghost" }, Rows<SquadPlayerElement>(page.scroll).Select(m => m.NameTextMesh.text));
		Assert.Equal((true, "BtnOrange", true), Join(page));

		GameServer.Reply("squad_join_public", "squad_data_ok", Json(Sq(31, "WOLF PACK", 1, 20, Ghost + "," + Me)));
		page.squadJoinButton.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.Equal(31, Last("squad_join_public").GetInt("squad_id"));
		EngineLoop.Run(5);
		Assert.Equal(31, SAUser.squad_id);
		Assert.True(page.squadInfoButton.activeSelf && !page.squadJoinButton.activeSelf);
	}

	[Fact]
	public void InvitationsAreListedAndTheInvitedSquadsJoinButtonAcceptsTheInvitation()
	{
		GameServer.Push("squad_invites_ok", Json("{'squad_invites':[{'user_id':7,'squad_id':41,'flag_id':1,'avatar_id':1,'emblem_id':2,'name':'Ghost','squad_name':'HAWKS'},"
			+ "{'user_id':8,'squad_id':42,'flag_id':4,'avatar_id':2,'emblem_id':1,'name':'Viper','squad_name':'COBRAS'}]}"));
		EngineLoop.Run(5);
		GameServer.Reply("squad_get_data", "squad_other_data_ok", Json(Sq(41, "HAWKS", Squad.STATUS_CLOSED, 20, Ghost)));
		MenuSquadPlayers page = Players();
		SquadsInviteMenu invites = Add<SquadsInviteMenu>("SquadsInvite", Panel("MainMenu"));
		SquadInviteRow prefab = Add<SquadInviteRow>("InviteRow");
		prefab.ProfileButton = Child<Button>(prefab.transform, "Profile");
		invites.squadsInvitePrefab = Fill(prefab).gameObject;
		prefab.gameObject.SetActive(true);
		Fill(invites).gameObject.SetActive(true);
		Nav("MainMenu");
		SquadInviteRow[] rows = Rows<SquadInviteRow>(invites.scroll);
		Assert.Equal(new[] { ("HAWKS", "Ghost", 41), ("COBRAS", "Viper", 42) }, rows.Select(r => (r.squadName.text, r.userName.text, r.squad_id)));

		rows[0].ProfileButton.OnPressed();
		Assert.True(On("SquadMenu"));
		EngineLoop.Run(30);
		Assert.Equal("HAWKS", page.SquadNameTextMesh.text);
		Assert.Equal((true, "BtnOrange", true), Join(page));
		GameServer.Reply("squad_accept_invite", "squad_data_ok", Json(Sq(41, "HAWKS", 2, 20, Ghost + "," + Me)));
		page.squadJoinButton.GetComponent<tk2dUIItem>().SimulateClick();
		Assert.Equal(41, Last("squad_accept_invite").GetInt("squad_id"));
		Assert.Empty(SAUser.squad_invites);
		EngineLoop.Run(5);
		Assert.Equal(("HAWKS", false), (SAUser.squad.name, page.squadJoinButton.activeSelf));

		// a new invitation from a player whose avatar is not in the shop: listed all the same
		GameServer.Push("squad_invites_ok", Json("{'squad_invites':[{'user_id':9,'squad_id':43,'flag_id':1,'avatar_id':0,'emblem_id':1,'name':'Rook','squad_name':'BEARS'}]}"));
		nav.OnBackBtn();
		Assert.True(On("MainMenu"));
		EngineLoop.Run(30);
		Assert.Equal(("Rook", true), (Assert.Single(Rows<SquadInviteRow>(invites.scroll)).userName.text, invites.contentgo.activeSelf));
	}

	[Fact]
	public void AModeratedSquadTakesOneRequestAClosedFullOrOwnSquadNoneAndAnEmptySearchListsNothing()
	{
		GameServer.Reply("squad_search", "squad_search_ok", Json("{'ratings':[]}"));
		MenuSquadPlayers page = Players();
		MenuRatingPersonal search = Search("nobody");
		Panel("RatingsMenu").gameObject.SetActive(true);
		Nav("MainMenu", "SquadMenu");
		Assert.True(EngineLoop.RunUntil(() => search.contentgo.activeSelf, 100));
		Assert.Equal((1, 0), (Sent("squad_search"), Rows<RatingSquadRow>(search.scroll).Length));
		tk2dUIItem join = page.squadJoinButton.GetComponent<tk2dUIItem>();
		void Show(string squad)
		{
			GameServer.Push("squad_other_data_ok", Json(squad));
			EngineLoop.Run(30);
		}

		MenuSquad.squadID = 51;
		page.gameObject.SetActive(false);
		page.gameObject.SetActive(true);
		Show(Sq(51, "OWLS", Squad.STATUS_MODERATED, 20, Ghost));
		Assert.Equal((true, "BtnOrange", true), Join(page));
		join.SimulateClick();
		Assert.Equal(51, Last("squad_request_join").GetInt("squad_id"));
		EngineLoop.Step();
		Assert.Equal((true, "BtnUnactive", false), Join(page));
		join.SimulateClick();

		foreach (string squad in new[] { Sq(51, "OWLS", Squad.STATUS_CLOSED, 20, Ghost), Sq(51, "OWLS", Squad.STATUS_OPEN, 1, Ghost) })
		{
			Show(squad);
			Assert.Equal((true, "BtnUnactive", false), Join(page));
			join.SimulateClick();
		}
		SAUser.squad_id = 21;
		Show(Sq(51, "OWLS", Squad.STATUS_OPEN, 20, Ghost));
		Assert.False(page.squadJoinButton.activeSelf);
		Assert.Equal((1, 0, 0), (Sent("squad_request_join"), Sent("squad_join_public"), Sent("squad_accept_invite")));
	}
}
