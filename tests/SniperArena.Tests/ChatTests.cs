using System;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;
using S = ChatMenuElements.Sections;

// The chat: the menu's rooms (entering, messages, sending free or paid, ban, profiles), the keyboard chat and the battle's quick chat.
public class ChatTests
{
	/// <summary>
	/// A room message. user_id is the profile a click opens, and time is in Unix seconds shown as
	/// local HH:mm. flag_id 4 and avatar_id 2 show as FLAG_US and AVATAR_2.
	/// </summary>
	const string Hunter = "{'user_id':2002,'name':'HUNTER','squad_name':'WOLVES','text':'HI ALL','flag_id':4,'avatar_id':2,'time':1765400000}";
	/// <summary>
	/// The field types that Fill gives a child for.
	/// </summary>
	static readonly Type[] Plain = { typeof(tk2dTextMesh), typeof(tk2dSprite), typeof(tk2dSlicedSprite), typeof(tk2dUIItem), typeof(tk2dUIScrollableArea), typeof(tk2dUIMask),
		typeof(BoxCollider), typeof(Button), typeof(TextInput), typeof(Transform), typeof(GameObject) };
	static GameObject prefabs;

	public ChatTests()
	{
		Scene.Reset();
		// No room is entered (-1). The static chat counters, squad and button lock are put back,
		// since the tests share them.
		ChatRoom.SwitchRoom(-1);
		(SAUser.chat_messages, SAUser.squad, ChatMenuElements.canPress) = (0, null, true);
	}

	static void ToMenu()
	{
		LogIn();
		Activate(MenuName(), Add<tk2dCamera>("GuiCamera"), Add<tk2dUIManager>("tk2dUIManager"));
		// Parent for the row, word and message prototypes, and for parts the tests keep out of
		// play.
		prefabs = Node(null, "Prefabs", false);
	}

	static void Push(string cmd, string json)
	{
		GameServer.Push(cmd, Json(json));
		// Six frames let the handler run and the UI update.
		EngineLoop.Run(6);
	}

	// Every unset GameObject, Transform or plain UI field gets a child named after it, as the editor links the scene.
	static T Fill<T>(T c) where T : Component
	{
		// The cast uses UnityEngine.Object's own null test, so a destroyed object also counts as
		// unset.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => Plain.Contains(f.FieldType) && !(UnityEngine.Object)(f.GetValue(c) as UnityEngine.Object)))
		{
			Type ft = f.FieldType;
			GameObject go = Node(c.transform, f.Name);
			// Components are added through reflection because the field's type is only known at
			// run time.
			f.SetValue(c, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(ft).Invoke(go, null));
			if (ft == typeof(TextInput))
				go.AddComponent<tk2dUITextInput>();
			if (ft == typeof(tk2dUIScrollableArea))
				go.GetComponent<tk2dUIScrollableArea>().contentContainer = Node(go.transform, "Content");
		}
		return c;
	}

	static MenuElements Page(string name, Transform element = null)
	{
		MenuElements page = Add<MenuElements>(name);
		(page.background, page.elements) = (Node(page.transform, "Background").transform, new[] { element ?? Node(null, name + "Element").transform });
		page.gameObject.SetActive(true);
		return page;
	}

	// The chat page (the navigator's current one; the profile and shop pages beside it): three tabs, a room (ChatElements) a tab.
	static ChatMenuElements ChatMenu(out MenuNavigator nav)
	{
		ChatMenuElements m = Add<ChatMenuElements>("ChatMenuElements");
		m.tabs = Fill(Child<MenuTabsControl>(m.transform, "Tabs"));
		(m.tabs.playSounds, m.tabs.buttons) = (false, new tk2dUIItem[3]);
		GameObject row = Fill(Child<ChatElement>(prefabs.transform, "ChatRow")).gameObject;
		// One room per tab, named after its section and inactive until its tab opens.
		m.sections = Enumerable.Range(0, 3).Select(i =>
		{
			m.tabs.buttons[i] = Tab(m.tabs.transform, "Tab" + i);
			ChatElements room = Child<ChatElements>(m.transform, ((S)i).ToString());
			(room.currentSection, room.chatprefab) = ((S)i, row);
			Fill(room).free_message.gameObject.AddComponent<GUIAnchorAlignPoint>().enabled = false;
			room.gameObject.SetActive(false);
			return new ChatMenuElements.Section { type = (S)i, obj = room.gameObject };
		}).ToArray();
		// The navigator's history starts with the chat page, making it the current menu.
		nav = Fill(Add<MenuNavigator>("MenuNavigator"));
		(nav.history, nav.speed) = (new[] { Page("ChatMenu", m.transform) }.ToList(), 10);
		Page("ProfileMenu").gameObject.AddComponent<MenuPreview3dObjects>().elements = new MenuPreview3dObjects.PreviewElement3D[0];
		Page("ShopBaseMenu");
		nav.mask.transform.localPosition = new Vector3(-1550, 0, 0);
		nav.gameObject.SetActive(true);
		return m;
	}

	static ChatElements Room(ChatMenuElements m, S s) => m.sections[(int)s].obj.GetComponent<ChatElements>();

	/// <summary>
	/// Rows are ordered top to bottom by height, with the newest message on top.
	/// </summary>
	static ChatElement[] Rows(ChatElements room) =>
		room.scroll.contentContainer.transform.Cast<Transform>().OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<ChatElement>()).ToArray();

	// The chat page opened on the region room, the server answering the enter with the messages given.
	static ChatElements Open(ChatMenuElements m, string messages = "")
	{
		m.gameObject.SetActive(true);
		EngineLoop.Run(3);
		// Loading shows until the enter answer arrives; region is room_type 0.
		Assert.True(Room(m, S.region).loadinggo.activeSelf);
		Assert.Equal(0, Last("chat_enter").GetInt("room_type"));
		Push("chat_enter_ok", "{'messages':[" + messages + "]}");
		return Room(m, S.region);
	}

	[Fact]
	public void EnteringShowsTheRoomsMessagesAndAnotherTabLeavesItForItsRoom()
	{
		ToMenu();
		SAUser.squad = new Squad(Json("{'id':7,'name':'WOLVES'}"));
		ChatMenuElements m = ChatMenu(out _);
		// The later of the two messages ends up on top.
		ChatElements region = Open(m, Hunter + "," + Hunter.Replace("HI ALL", "GG"));
		Assert.True(region.contentgo.activeSelf && !region.loadinggo.activeSelf);
		ChatElement[] rows = Rows(region);
		Assert.Equal(new[] { "GG", "HI ALL" }, rows.Select(r => r.message.text));
		string time = DateTimeOffset.FromUnixTimeSeconds(1765400000).ToLocalTime().ToString("HH:mm");
		// In the region room the squad goes in brackets before the name.
		Assert.Equal(("[WOLVES] HUNTER: ", time, "FLAG_US", "AVATAR_2"), (rows[1].name.text, rows[1].time_message.text, rows[1].flagicon.CurrentSprite.name, rows[1].avatar.CurrentSprite.name));

		m.tabs.buttons[1].SimulateClick();
		Assert.True(EngineLoop.RunUntil(() => Last("chat_leave") != null, 200));
		// The room is left first; the squad room (1) is entered only after chat_leave_ok.
		Assert.Equal((0, 1), (Last("chat_leave").GetInt("room_type"), GameServer.Requests.Count(r => r.Cmd == "chat_enter")));
		Push("chat_leave_ok", "{}");
		Assert.Equal(1, Last("chat_enter").GetInt("room_type"));
		Push("chat_enter_ok", "{'messages':[" + Hunter + "]}");
		Assert.Equal(new[] { "squad" }, m.sections.Where(s => s.obj.activeSelf).Select(s => s.obj.name));
		// In the squad room the name has no squad prefix.
		Assert.Equal("HUNTER: ", Rows(Room(m, S.squad)).Single().name.text);
	}

	[Fact]
	public void SendingSendsTheTextTheNewMessageComesOnTopAndOtherRoomsCountUnread()
	{
		ToMenu();
		// These are the answers to the send: the new message and the server's message count.
		GameServer.Reply("chat_send_msg", "chat_new_msg", Json(Hunter.Replace("HUNTER", "Sniper")));
		GameServer.Reply("chat_send_msg", "chat_message_count", Json("{'message_count':1}"));
		ChatElements room = Open(ChatMenu(out _), Hunter);
		// Five free messages remain before sending, and four after.
		Assert.StartsWith("(5)", room.free_message.text);
		room.textMessage.Text = "hello";
		room.sendButton.SimulateClick();
		ISFSObject sent = Last("chat_send_msg");
		// The text goes out in capitals and the box is cleared.
		Assert.Equal(("HELLO", 0, ""), (sent.GetUtfString("message"), sent.GetInt("room_type"), room.textMessage.Text));
		EngineLoop.Run(6);
		Assert.Equal(new[] { "[WOLVES] Sniper: ", "[WOLVES] HUNTER: " }, Rows(room).Select(r => r.name.text));
		Assert.StartsWith("(4)", room.free_message.text);

		Push("chat_message_plus", "{'room':2}");
		// Only the other room's counter moves; a message in the current room (0) isn't counted.
		Push("chat_message_plus", "{'room':0}");
		Assert.Equal(new[] { 0, 0, 4 }, ChatRoom.new_message_count);
	}

	[Fact]
	public void AWritersNameOpensHisProfile()
	{
		ToMenu();
		ChatElements room = Open(ChatMenu(out MenuNavigator nav), Hunter);
		Rows(room).Single().ProfileButton.OnPressed();
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ProfileMenu" && nav.state == MenuNavigator.States.Idle, 500));
		Assert.Equal(2002, ProfileMenuElement.player);
	}

	[Fact]
	public void FreeMessagesUsedUpThePaidButtonPaysOrOpensTheShop()
	{
		ToMenu();
		// With five used there's no free message left, so the paid button replaces the free one.
		SAUser.chat_messages = 5;
		ChatElements room = Open(ChatMenu(out MenuNavigator nav));
		Assert.True(room.sendCashButton.gameObject.activeSelf && !room.sendButton.gameObject.activeSelf);
		Assert.Equal("1", room.cost_message.text);
		room.textMessage.Text = "hi";
		room.sendCashButton.SimulateClick();
		// A paid message costs one dollar, taken from the starting 15000.
		Assert.Equal(("HI", 14999), (Last("chat_send_msg").GetUtfString("message"), Money.Dollars));

		Money.Dollars = 0;
		room.textMessage.Text = "again";
		room.sendCashButton.SimulateClick();
		// Without money nothing is sent, and the shop opens.
		Assert.Equal(("HI", 0), (Last("chat_send_msg").GetUtfString("message"), Money.Dollars));
		Assert.True(EngineLoop.RunUntil(() => nav.GetCurrentMenu().name == "ShopBaseMenu", 500));
	}

	[Fact]
	public void ABannedPlayerHasNoSendButtons()
	{
		ToMenu();
		// A ban hides both buttons, and the free-message line shows the ban value of 3.
		SAUser.chat_ban = 3;
		ChatElements room = Open(ChatMenu(out _));
		Assert.False(room.sendButton.gameObject.activeSelf || room.sendCashButton.gameObject.activeSelf);
		Assert.Contains(" 3 ", room.free_message.text);
		room.textMessage.Text = "hi";
		room.sendButton.SimulateClick();
		room.sendCashButton.SimulateClick();
		Assert.Equal((null, 15000), (Last("chat_send_msg"), Money.Dollars));
	}

	[Fact]
	public void TheKeyboardEntersTheRoomSendsTheTypedLineAndLeaves()
	{
		ToMenu();
		Add<CheatCodes>("CheatCodes").gameObject.SetActive(true);
		// ~ followed by Enter enters the region room.
		Keys("~\n");
		Assert.Equal(0, Last("chat_enter").GetInt("room_type"));
		// \b erases the x. The line is "hi", sent only on Enter and not capitalized.
		Keys("#hx\bi");
		Assert.Null(Last("chat_send_msg"));
		Keys("\n");
		Assert.Equal("hi", Last("chat_send_msg").GetUtfString("message"));
		// After leaving, there's no current room (-1).
		Keys("@\r");
		Assert.Equal((0, -1), (Last("chat_leave").GetInt("room_type"), ChatRoom.GetCurrentRoom()));
	}

	// The battle's quick chat (words behind its button) held by the Game, in the server's game room.
	static Chat QuickChat()
	{
		// A game room, with this player on team 0.
		GameServer.Join("Map01_1", true);
		Push("user_team", "{'playername':'" + SAUser.DEVICE_ID + "','team':0}");
		SniperArena.gametoload = SniperArena.GameNames.Map01;
		Game game = Add<Game>("Game");
		game.gameObject.AddComponent<GameTimer>().timeMesh = Child<tk2dTextMesh>(game.transform, "Time");
		Transform off = prefabs.transform; // battle parts the chat doesn't run
		(game.weaponAnimationControl, game.enemyFinder, game.gameShoot, game.battleStatistic) = (Child<WeaponAnimationControl>(off, "Weapon"),
			Child<GameEnemyFinder>(off, "Finder"), Child<GameShoot>(off, "Shoot"), Child<GameStatisticBattle>(off, "Statistic"));
		Chat chat = game.chat = Child<Chat>(game.transform, "Chat");
		Transform t = chat.transform;
		chat.controls = new Chat.Controls { sh_btn = Child<tk2dUIItem>(t, "Show"), sh_btnbg = Child<tk2dSlicedSprite>(t, "ShowBack"), chatlog = Node(t, "Log"),
			chatwords = Node(t, "Words"), bgfill = Child<tk2dSlicedSprite>(t, "Fill"), bgborder = Child<tk2dSlicedSprite>(t, "Border") };
		// The words stay hidden until the show button is pressed.
		chat.controls.chatwords.SetActive(false);
		chat.wordobj = Fill(Child<ChatWord>(off, "Word")).gameObject;
		chat.wordobj.AddComponent<tk2dUIItem>();
		chat.messageobj = Fill(Child<ChatMessage>(off, "Message")).gameObject;
		game.gameObject.SetActive(true);
		EngineLoop.Run(5);
		tk2dUIManager.Instance.InputEnabled = true; // as the battle's start does
		return chat;
	}

	static ChatMessage[] Log(Chat chat) => chat.controls.chatlog.GetComponentsInChildren<ChatMessage>();

	[Fact]
	public void AQuickChatWordIsSentToTheGameRoomAndWordsReceivedShowInTheLog()
	{
		ToMenu();
		// The server echoes word 2 from Hunter.
		GameServer.Reply("gamechat", "gamechat", Json("{'id':2,'playername':'Hunter'}"));
		Chat chat = QuickChat();
		chat.controls.sh_btn.SimulateClick();
		Assert.True(chat.controls.chatwords.activeSelf && !chat.controls.chatlog.activeSelf);
		ChatWord[] words = chat.controls.chatwords.GetComponentsInChildren<ChatWord>();
		Assert.Equal(new[] { "ПРИВЕТ!", "ОТЛИЧНЫЙ ВЫСТРЕЛ!" }, words.Select(w => w.mesh.text));
		EngineLoop.Step();
		// The second word has id 2. It goes to the game room, and the echo comes back into the
		// log.
		words[1].GetComponent<tk2dUIItem>().SimulateClick();
		Assert.Equal(2, Last("gamechat").GetInt("wordid"));
		Assert.True(GameServer.Requests.Last().Room.IsGame);
		Assert.True(chat.controls.chatlog.activeSelf && !chat.controls.chatwords.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => Log(chat).Length > 0, 50));
		ChatMessage shown = Assert.Single(Log(chat));
		Assert.Equal(("HUNTER:", "Отличный выстрел!"), (shown.namemesh.text, shown.messagemesh.text));
	}

	[Fact]
	public void AnotherBoosterWithinTheCooldownIsNotToldAndMessagesFadeAway()
	{
		ToMenu();
		Chat chat = QuickChat();
		Push("addstatisticplayer", "{'name':'Bot1','nick':'Hunter','weapontype':1}");
		// The same booster twice in a row: the second falls inside the cooldown and isn't told.
		Push("booster_on", "{'type':1,'name':'Bot1','amount':0}");
		Push("booster_on", "{'type':1,'name':'Bot1','amount':0}");
		ChatMessage shown = Assert.Single(Log(chat));
		Assert.Equal(("HUNTER:", "Особые патроны!", 1f), (shown.namemesh.text, shown.messagemesh.text, shown.alpha));
		// The message fades: partly transparent after 300 frames, and gone 50 frames later.
		EngineLoop.Run(300);
		Assert.InRange(shown.alpha, 0.1f, 0.9f);
		EngineLoop.Run(50);
		Assert.Empty(Log(chat));
	}
}
