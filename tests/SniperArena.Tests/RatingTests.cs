using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;
using A = MenuRatingPersonal.Areas;
using K = MenuRatingPersonal.Type;

// The ratings screen (pages, lists, rows), the main menu's rating widgets and the ranks list.
public class RatingTests
{
	static Transform prefabs;

	public RatingTests()
	{
		Scene.Reset();
		MenuRating.setSquad = false;
	}

	static void ToMenu()
	{
		LogIn();
		foreach (var v in new Dictionary<string, int> { ["CUP_1_COUNT"] = 3, ["CUP_2_COUNT"] = 2, ["LEAGUE_1_RANKPOINTS"] = 1000, ["RATING_RECALC_DAY"] = 1, ["RESTART_TIME_UTC"] = 0, ["SQUAD_LEAGUE_1_RANKPOINGS"] = 12000 })
			ServerData.vars[v.Key] = v.Value;
		ServerData.rating_rewards = new List<List<RatingReward>> { Rewards(1, 500, 10, 100) };
		ServerData.squad_rewards = new List<List<RatingReward>> { Rewards(1, 300), Rewards(1, 900) };
		ServerData.tournament_rewards = new List<List<RatingReward>> { Rewards(1, 700) };
		Add<tk2dUIManager>("UIManager").gameObject.SetActive(true);
		Add<tk2dCamera>("GUICamera").gameObject.SetActive(true);
		prefabs = Node(null, "Prefabs", false).transform;
	}

	static List<RatingReward> Rewards(params int[] pr) => Enumerable.Range(0, pr.Length / 2).Select(i => new RatingReward(Json($"{{'place':{pr[2 * i]},'reward':{pr[2 * i + 1]}}}"))).ToList();

	// Sets each unset field as the scene does: a child holding the part (GameObjects start hidden), rows wired in turn.
	static T Wire<T>(T o, Transform p = null)
	{
		p = p ?? (o as Component).transform;
		foreach (FieldInfo f in o.GetType().GetFields())
		{
			Type t = f.FieldType;
			object v = f.GetValue(o);
			if (v is UnityEngine.Object u ? u : v != null)
				continue;
			if (t == typeof(GameObject))
				v = Child<tk2dSlicedSprite>(p, f.Name, false).gameObject;
			else if (t == typeof(Transform))
				v = Node(p, f.Name).transform;
			else if (t == typeof(tk2dTextMesh[]))
				v = new[] { Child<tk2dTextMesh>(p, f.Name + 0), Child<tk2dTextMesh>(p, f.Name + 1) };
			else if (t == typeof(MenuRatingPersonal))
				v = Child<MenuRatingPersonal>(p, f.Name, false);
			else if (typeof(Component).IsAssignableFrom(t) && (t.Assembly != typeof(MenuRating).Assembly || t == typeof(Button) || t.Name.StartsWith("Rating")))
			{
				v = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(Node(p, f.Name), null);
				if (v is tk2dUIScrollableArea s)
					s.contentContainer = Node(s.transform, "Container");
				if (t.Name.StartsWith("Rating"))
					Wire(v);
			}
			f.SetValue(o, v);
		}
		return o;
	}

	// The ratings screen: the carousel of the Personal, Friends and Squad pages and its arrows.
	static MenuRating Ratings()
	{
		MenuRating r = Add<MenuRating>("Ratings");
		r.switchSpeed = 10;
		r.tests = new tk2dUIItem[0];
		r.allElements = new List<GameObject>
		{
			Page(r, "Personal", ("weekrating", K.personal, A.week, true), ("alltimerating", K.personal, A.alltime, false), ("flagrating", K.personal, A.flag, false)),
			Page(r, "Friends"),
			Page(r, "Squad", ("weekrating", K.squad, A.week, true), ("flagrating", K.squad, A.find, false)),
		};
		RatingsMenuSwitchControl s = r.switchBtns = Wire(Child<RatingsMenuSwitchControl>(r.transform, "SwitchBtns"));
		s.fadeTime = 0.3f;
		foreach (tk2dUIItem b in new[] { s.leftBtn, s.rightBtn })
		{
			b.gameObject.AddComponent<BoxCollider>();
			b.gameObject.AddComponent<tk2dSprite>();
		}
		r.gameObject.SetActive(true);
		return r;
	}

	static GameObject Page(MenuRating r, string name, params (string field, K type, A area, bool on)[] lists)
	{
		MenuRatingPersonalControl c = Child<MenuRatingPersonalControl>(r.transform, name);
		c.Content = Node(c.transform, "Content");
		c.HeaderName = Child<tk2dTextMesh>(c.transform, "Header").gameObject;
		Child<tk2dSlicedSprite>(c.transform, "Fill").gameObject.AddComponent<PreviewMenuFill>().gameObject.AddComponent<MeshRenderer>();
		foreach (var d in lists)
		{
			MenuRatingPersonal l = Child<MenuRatingPersonal>(c.Content.transform, d.field, d.on);
			l.type = d.type;
			l.area = d.area;
			l.ratingrowprefab = Wire(Child<RatingPlayerRow>(prefabs, "PlayerRow")).gameObject;
			l.cupratingrowprefab = Wire(Child<RatingCupRow>(prefabs, "CupRow")).gameObject;
			l.squadratingrowprefab = Wire(Child<RatingSquadRow>(prefabs, "SquadRow")).gameObject;
			typeof(MenuRatingPersonalControl).GetField(d.field).SetValue(c, Wire(l));
		}
		return Wire(c).gameObject;
	}

	static MenuRatingPersonalControl Page(MenuRating r, int i) => r.allElements[i].GetComponent<MenuRatingPersonalControl>();

	static T[] Rows<T>(MenuRatingPersonal l) => l.scroll.contentContainer.GetComponentsInChildren<T>();

	static string Texts(IEnumerable<tk2dTextMesh> texts) => string.Join(" ", texts.Select(x => x.text));

	// The params of the n-th request `cmd` (waiting for it).
	static ISFSObject Sent(string cmd, int n = 1)
	{
		Assert.True(EngineLoop.RunUntil(() => GameServer.Requests.Count(q => q.Cmd == cmd) >= n, 100), cmd);
		return GameServer.Requests.Where(q => q.Cmd == cmd).ElementAt(n - 1).Params;
	}

	// Answers (the client takes server events every 0.1 s) and lets the rows settle.
	static void Answer(string cmd, string json)
	{
		GameServer.Push(cmd, Json(json));
		EngineLoop.Run(8);
	}

	static string Player(int pos, long id, string nick, string squad = "", int cup1 = 0) =>
		$"{{'position':{pos},'userdbid':{id},'nickname':'{nick}','squad_name':'{squad}','flag':1,'avatar_id':1,'rankpointsforimage':250,'rankpoints':{3000 - pos * 100},'cup_1':{cup1},'cup_3':0}}";

	static string Squad(int id, string name, int cup2 = 0, int status = 1) =>
		$"{{'id':{id},'name':'{name}','emblem_id':1,'wins':{id * 2},'rankpoints':{id * 100},'cup_2':{cup2},'cup_4':0,'status':{status},'max_members':20,'member_count':3}}";

	static MenuNavigator Navigator()
	{
		MenuNavigator nav = Wire(Add<MenuNavigator>("MenuNavigator"));
		nav.history = new[] { "MainMenu", "ProfileMenu", "SquadMenu" }.Select(n =>
		{
			MenuElements m = Add<MenuElements>(n);
			m.background = Node(m.transform, "Bg").transform;
			m.elements = new Transform[0];
			m.gameObject.AddComponent<MenuPreview3dObjects>().elements = new MenuPreview3dObjects.PreviewElement3D[0];
			m.gameObject.SetActive(true);
			return m;
		}).ToArray().Take(1).ToList();
		nav.speed = 10;
		nav.mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.gameObject.SetActive(true);
		return nav;
	}

	[Fact]
	public void ArrowsTurnTheCarouselToTheNextPageWhoseListLoads()
	{
		ToMenu();
		MenuRating r = Ratings();
		RatingsMenuSwitchControl s = r.switchBtns;
		Assert.Equal(2, Sent("getratings").GetInt("area"));
		s.rightBtn.SimulateClick();
		s.rightBtn.SimulateClick();
		Assert.Equal(new[] { false, false, true }, r.allElements.Select(e => e.GetComponent<MenuRatingPersonalControl>().Content.activeSelf));
		Assert.True(EngineLoop.RunUntil(() => s.rightBtn.collider.enabled, 300));
		Assert.Equal(0f, r.allElements[2].transform.position.x, 0);
		Assert.Equal(2, Sent("squad_get_rating").GetInt("area"));
		tk2dSprite left = s.leftBtn.GetComponent<tk2dSprite>(), right = s.rightBtn.GetComponent<tk2dSprite>();
		for (int i = 0; i < 20; i++, EngineLoop.Step())
			Assert.Equal(left.color.a, right.color.a, 3);
		Assert.True(right.color.a > 0.9f);

		s.leftBtn.SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => s.leftBtn.collider.enabled && Page(r, 0).Content.activeSelf, 300));
		Assert.Equal(0f, r.allElements[0].transform.position.x, 0);
	}

	[Fact]
	public void PlayerRatingShowsTheRowsOwnPlaceAndRewardsAndARowOpensTheProfile()
	{
		ToMenu();
		MenuNavigator nav = Navigator();
		MenuRatingPersonalControl c = Page(Ratings(), 0);
		MenuRatingPersonal week = c.weekrating;
		Sent("getratings");
		// the server appends the player's own entry to the list
		Answer("weekratings", $"{{'ratings':[{Player(1, 7, "alpha", "wolf", 2)},{Player(2, 1001, "Sniper")},{Player(3, 9, "bravo")},{Player(2, 1001, "Sniper")}]}}");
		RatingPlayerRow[] rows = Rows<RatingPlayerRow>(week);
		Assert.Equal("[WOLF] ALPHA SNIPER BRAVO", Texts(rows.Select(x => x.nickname)));
		Assert.Equal("1 2 3 2900 x2", Texts(rows.Select(x => x.posemesh).Append(rows[0].rankpoints).Append(rows[0].cupValue)));
		Assert.Equal(new[] { true, false, false }, rows.Select(x => x.cup.activeSelf));
		Assert.Equal(new[] { false, true, false }, rows.Select(x => x.fill.activeSelf));
		Assert.Equal("apprentice", rows[0].rankicon.CurrentSprite.name);
		Assert.False(week.myrating.gameObject.activeSelf);
		Assert.Equal("2 3 1 10 500 100", Texts(new[] { week.myrating.posemesh, week.cupOneText }.Concat(c.ratingPosition).Concat(c.ratingReward)));

		rows[0].ProfileButton.OnPressed();
		Assert.Equal(7, ProfileMenuElement.player);
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ProfileMenu", 500));

		c.alltimebtn.SimulateClick();
		Assert.False(week.gameObject.activeSelf);
		Assert.True(c.alltimerating.gameObject.activeSelf);
		Assert.Equal(3, Sent("getratings", 2).GetInt("area"));
	}

	[Fact]
	public void PlayerOutsideTheRatingKeepsEveryRowAndShowsNotFoundUnlessACupWinner()
	{
		ToMenu();
		MenuRatingPersonal week = Page(Ratings(), 0).weekrating;
		Sent("getratings");
		Answer("weekratings", $"{{'ratings':[{Player(1, 7, "alpha")},{Player(2, 9, "bravo")}]}}");
		Assert.Equal("ALPHA BRAVO", Texts(Rows<RatingPlayerRow>(week).Select(x => x.nickname)));
		Assert.True(week.myrating.gameObject.activeSelf);
		Assert.Equal("0 Sniper 0", Texts(new[] { week.myrating.posemesh, week.myrating.nickname, week.myrating.rankpoints }));

		SAUser.cups[0] = 1;
		Answer("weekratings", "{'ratings':[]}");
		Assert.False(week.myrating.gameObject.activeSelf);
		SAUser.cups[0] = 0;
	}

	[Fact]
	public void TournamentTimerShowsNoTimeLeftOnceTheSeasonHasEnded()
	{
		ToMenu();
		MenuRatingPersonalControl c = Page(Ratings(), 0);
		long now = Util.GetUTCUnixTimeMSecs();
		// the season ended an hour ago; the server's info still names its end
		GameServer.Push("tournament_info_ok", Json($"{{'server_time':{now},'mmr':1500,'registration':0,'instance_id':0,'t_battles':4,'t_wins':3,'season_end':{now - 3600000}}}"));
		EngineLoop.Run(60);
		Assert.Equal(string.Format(Localization.GetTranslationForWord(Localization.GetWord("DAY_HOURS")), 0, 0), c.TournamentTimer.text);
	}

	[Fact]
	public void CupRatingListsTheFlagsWithTheirCupsAndThePlayersFlag()
	{
		ToMenu();
		MenuRatingPersonalControl c = Page(Ratings(), 0);
		EngineLoop.Step();
		c.flagbtn.SimulateClick();
		Sent("get_cup_rating");
		Answer("cup_rating", "{'rating':[{'flag_id':4,'cups':[2,1],'rankpoints':900},{'flag_id':1,'cups':[3],'rankpoints':500},{'flag_id':50,'cups':[],'rankpoints':10}]}");
		RatingCupRow[] rows = Rows<RatingCupRow>(c.flagrating);
		Assert.Equal(new[] { "FLAG_US", "FLAG_RU", "FLAG_PIRATE" }, rows.Select(x => x.flagicon.CurrentSprite.name));
		Assert.Equal("900 500 10", Texts(rows.Select(x => x.rankpoints)));
		Assert.Equal(new[] { true, true, false, true, false, false }, rows.Select(x => x.cup1.activeSelf).Concat(rows.Select(x => x.cup2.activeSelf)));
		Assert.Equal("x2 x1 x3", Texts(new[] { rows[0].cup1Value, rows[0].cup2Value, rows[1].cup1Value }));
		Assert.True(rows[1].fill.activeSelf);
		Assert.Equal("2 x3", Texts(new[] { c.flagrating.myratingcup.posemesh, c.flagrating.myratingcup.cup1Value }));
	}

	[Fact]
	public void SquadRatingShowsTheSquadsAndTheOwnSquadAndARowOpensTheSquad()
	{
		ToMenu();
		MenuNavigator nav = Navigator();
		SAUser.squad = new Squad(Json(Squad(5, "Hawks")));
		MenuRating r = Ratings();
		EngineLoop.Step();
		r.switchBtns.rightBtn.SimulateClick();
		MenuRatingPersonalControl c = Page(r, 2);
		Sent("squad_get_rating");
		Answer("squad_week_ratings", $"{{'ratings':[{Squad(3, "Wolves", 1)},{Squad(5, "Hawks")},{Squad(5, "Hawks")}]}}");
		RatingSquadRow[] rows = Rows<RatingSquadRow>(c.weekrating);
		Assert.Equal("Wolves Hawks", Texts(rows.Select(x => x.squadName)));
		Assert.Equal("6 3/20 300 x1", Texts(new[] { rows[0].wins, rows[0].members, rows[0].rank, rows[0].cupValue }));
		Assert.True(rows[1].fill.activeSelf);
		Assert.Equal("2 2", Texts(new[] { c.weekrating.myratingsquad.posemesh, c.weekrating.cupTwoText }));
		Assert.Equal("1 300 900 700", Texts(new[] { c.ratingPosition[0], c.ratingReward[0], c.ratingRewardRoyal[0], c.ratingRewardTournament[0] }));

		rows[0].SquadButton.OnPressed();
		Assert.Equal(3, MenuSquad.squadID);
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "SquadMenu", 500));
	}

	[Fact]
	public void SquadSearchOpensOnTheSquadPageAndListsTheSquadsFoundByName()
	{
		ToMenu();
		MenuRating.setSquad = true;
		MenuRatingPersonalControl c = Page(Ratings(), 2);
		MenuRatingPersonal find = c.flagrating;
		Assert.False(c.weekrating.gameObject.activeSelf);
		Assert.Equal("", Sent("squad_search").GetUtfString("name"));
		Answer("squad_search_ok", "{'ratings':[]}");
		Assert.True(find.contentgo.activeSelf);
		Assert.Empty(Rows<RatingSquadRow>(find));

		find.searchtext.Text = "wo";
		find.searchbtn.SimulateClick();
		Assert.Equal("wo", Sent("squad_search", 2).GetUtfString("name"));
		Answer("squad_search_ok", $"{{'ratings':[{Squad(3, "Wolves")},{Squad(4, "Wombats", 0, 2)}]}}");
		RatingSquadRow[] rows = Rows<RatingSquadRow>(find);
		Assert.Equal("Wolves Wombats", Texts(rows.Select(x => x.squadName)));
		Assert.Equal(new[] { true, false }, rows.Select(x => x.squadStatus.gameObject.activeSelf));
		Assert.False(find.myratingsquad.gameObject.activeSelf);
	}

	// A main-menu card: last week's top players, then every 5 s its top squads (with the squad-league threshold).
	[Fact]
	public void MainMenuCardShowsLastWeeksTopPlayersAndSquadsInTurn()
	{
		ToMenu();
		SAUser.squad_id = 5;
		AlphaSaver card = Add<AlphaSaver>("Card");
		MenuMainRatings turn = card.gameObject.AddComponent<MenuMainRatings>();
		turn.ratingPersonal = card.personal = Node(card.transform, "Personal");
		turn.ratingSquad = card.squad = Node(card.transform, "Squad", false);
		var players = Wire(new MenuMainRatingsFriend.MenuMainRating { rating = Positions<MenuMainRatingsFriend.MenuMainRatingPosition>(card.personal) }, card.personal.transform);
		var squads = Wire(new MenuMainRatingsSquad.MenuMainRating { rating = Positions<MenuMainRatingsSquad.MenuMainRatingPosition>(card.squad) }, card.squad.transform);
		card.personal.AddComponent<MenuMainRatingsFriend>().prevweekrating = players;
		card.squad.AddComponent<MenuMainRatingsSquad>().prevweekrating = squads;
		foreach (var (part, loading, content, type) in new[] { (card.personal, players.loadinggo, players.contentgo, 0), (card.squad, squads.loadinggo, squads.contentgo, 1) })
		{
			loading.SetActive(true);
			MenuMainLastWeekRating last = part.AddComponent<MenuMainLastWeekRating>();
			(last.loadinggo, last.contentgo, last.ratingType) = (loading, content, (MenuMainLastWeekRating.RatingType)type);
		}
		tk2dTextMesh royal = Child<tk2dTextMesh>(card.squad.transform, "Royal");
		royal.gameObject.AddComponent<SquadRoyalText>();
		card.gameObject.SetActive(true);
		Assert.Equal(5, Sent("squad_get_data").GetInt("squad_id"));
		Sent("tournament_get_info");
		Assert.Equal(1, Sent("getratings").GetInt("area"));
		Answer("prevweekratings", $"{{'ratings':[{Player(1, 7, "alpha")},{Player(2, 9, "bravo")}]}}");
		Assert.Equal(new[] { false, true }, new[] { players.loadinggo.activeSelf, players.contentgo.activeSelf });
		Assert.Equal("ALPHA BRAVO ", Texts(players.rating.Select(x => x.nickname)));
		Assert.Equal(new[] { true, true, false }, players.rating.Select(x => x.rowgo.activeSelf));

		Assert.True(EngineLoop.RunUntil(() => card.squad.activeSelf && !card.personal.activeSelf, 300));
		Assert.Equal(1, Sent("squad_get_rating").GetInt("area"));
		Answer("squad_prev_week_ratings", $"{{'ratings':[{Squad(3, "Wolves")}]}}");
		Assert.Equal("WOLVES  ", Texts(squads.rating.Select(x => x.nickname)));
		Assert.Equal("EMBLEM_1", squads.rating[0].flagicon.CurrentSprite.name);
		Assert.EndsWith(" 12 000", royal.text);
		Assert.True(EngineLoop.RunUntil(() => card.personal.activeSelf && !card.squad.activeSelf, 300));
	}

	static List<P> Positions<P>(GameObject part) where P : new() => Enumerable.Range(0, 3).Select(i =>
	{
		P p = new P();
		GameObject row = Node(part.transform, "Row" + i);
		typeof(P).GetField("rowgo").SetValue(p, row);
		return Wire(p, row.transform);
	}).ToList();

	// The main menu's carousel of nine cards: it turns to the next card, which comes up full, its neighbours half faded.
	[Fact]
	public void TopFiveCarouselTurnsToTheNextCardAndFadesItsNeighbours()
	{
		ToMenu();
		TopFiveRatingControll t = Add<TopFiveRatingControll>("TopFive");
		t.gameObject.AddComponent<tk2dUIItem>();
		t.scrollGO = Node(t.transform, "Scroll");
		t.menuNavigator = Child<MenuNavigator>(t.transform, "Navigator", false);
		(t.scrollSpeed, t.scrollWaitTime, t.squadList, t.personalList) = (100, 1, new GameObject[9], new GameObject[9]);
		t.alphaSaver = Enumerable.Range(0, 9).Select(i =>
		{
			AlphaSaver card = Child<AlphaSaver>(t.scrollGO.transform, "Card" + i);
			t.personalList[i] = card.personal = Child<tk2dTextMesh>(card.transform, "Personal", i != 1).gameObject;
			t.squadList[i] = card.squad = Child<tk2dTextMesh>(card.transform, "Squad", i == 1).gameObject;
			return card;
		}).ToList();
		Wire(t).gameObject.SetActive(true);
		Func<float[]> alphas = () => t.personalList.Select(p => p.GetComponent<tk2dTextMesh>().color.a).ToArray();
		Assert.Equal(new[] { 1, .5f, 1, 1, 1, 1, 1, 1, .5f }, alphas());
		Assert.True(EngineLoop.RunUntil(() => t.nextElement == 2, 100));
		Assert.Equal(40f, t.scrollGO.transform.eulerAngles.y, 0);
		Assert.Equal(new[] { .5f, 1, .5f, 1, 1, 1, 1, 1, .5f }, alphas());
		Assert.Equal(new[] { true, false }, new[] { t.squadList[3].activeSelf, t.personalList[3].activeSelf });

		// shown again and pressed at once: its camera still comes on after the half second
		t.gameObject.SetActive(false);
		t.gameObject.SetActive(true);
		Assert.False(t.cam.enabled);
		t.GetComponent<tk2dUIItem>().SimulateClick();
		EngineLoop.Run(30);
		Assert.True(t.cam.enabled);
	}

	[Fact]
	public void RanksListTheTitlesByRankpointsAndMarkThePlayersRank()
	{
		ToMenu();
		MenuRanks m = Add<MenuRanks>("Ranks");
		m.rankItemsInfo = new[] { new RankItem(), new RankItem { columns = 1 } };
		RankItemRow row = Child<RankItemRow>(prefabs, "RankRow");
		row.rankIcons = Enumerable.Range(0, 3).Select(i => Child<tk2dSprite>(row.transform, "Icon" + i)).ToArray();
		foreach (tk2dSprite icon in row.rankIcons)
			icon.gameObject.AddComponent<MeshRenderer>().enabled = false;
		row.rankNameLabel = Child<tk2dTextMesh>(row.transform, "Name");
		Node(row.transform, "Separator");
		m.rankrowprefab = row.gameObject;
		Wire(m);
		foreach (int rankpoints in new[] { 350, 950 })
		{
			Rankpoints.Value = rankpoints;
			m.gameObject.SetActive(true);
			Assert.True(EngineLoop.RunUntil(() => m.contentgo.activeSelf, 30));
			EngineLoop.Step();
			RankItemRow[] rows = m.scroll.contentContainer.GetComponentsInChildren<RankItemRow>();
			Assert.Equal(new[] { "recruit", "apprentice", "cadet", "trainee", null, null }, rows.SelectMany(r => r.rankIcons.Select(x => x.renderer.enabled ? x.CurrentSprite.name : null)));
			Assert.Equal(new[] { rankpoints < 900, rankpoints >= 900 }, rows.Select(r => r.rankNameLabel.color == Color.yellow));
			Assert.Equal(new[] { false, true }, rows.Select(r => r.transform.FindChild("Separator") != null));
			m.gameObject.SetActive(false);
		}
	}
}
