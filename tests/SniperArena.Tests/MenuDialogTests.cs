/*
 * Tests the dialog prefabs shown by the dialog camera, the cache and progress reset buttons and
 * the typed cheat codes. Each test builds its objects through the Scene helpers: prefabs are
 * registered in the camera's dialogPrefabs, instances come from CreateDailog, and Show or a button
 * click starts an animation. EngineLoop.Run then advances frames so the animation finishes before
 * any assert. A dialog counts as closed once the camera's dialogs list no longer holds it. Static
 * input, server and money state is shared between tests, which is why the constructor resets it.
 */
using System;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

public class MenuDialogTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one. Clearing
	/// inputString keeps keys typed in one test from reaching CheatCodes in the next.
	/// </summary>
	public MenuDialogTests()
	{
		Scene.Reset();
		Input.inputString = "";
		SocketServer.IsResetProgress = false;
	}

	// A dialog prefab as an asset: inactive, outliving the level, its window with the header, the message and the buttons named.
	static T Prefab<T>(params string[] buttons) where T : DialogBasic
	{
		T dialog = Add<T>(typeof(T).Name);
		UnityEngine.Object.DontDestroyOnLoad(dialog.gameObject);
		dialog.dialog = Node(dialog.transform, "Window");
		Set(dialog, "header", Child<tk2dTextMesh>(dialog.dialog.transform, "Header"));
		Set(dialog, "message", Child<tk2dTextMesh>(dialog.dialog.transform, "Message"));
		// Set assigns the dialog field named by each string, so button names must match field
		// names such as okbutton or yesbutton. Buttons sit 100 apart at y -80: for ("yesbutton",
		// "nobutton") yes is at (0,-80,0) and no at (100,-80,0), which the iPhone test checks.
		for (int i = 0; i < buttons.Length; i++)
		{
			tk2dUIItem button = Child<tk2dUIItem>(dialog.dialog.transform, buttons[i]);
			button.transform.localPosition = new Vector3(100 * i, -80, 0);
			Set(dialog, buttons[i], button);
		}
		return dialog;
	}

	// The Menu scene's dialog camera with its dialog prefabs (Girl02, a Girl01 too, listed before Girl01).
	static DialogCamera DialogLayer(bool yesNoForResources = false)
	{
		DialogCamera camera = Scene.DialogLayer(Prefab<MessageDialog>("okbutton").gameObject, Prefab<MessageGirl02Dialog>("okbutton").gameObject,
			Prefab<MessageGirl01Dialog>("okbutton").gameObject);
		YesNoDialog yesNo = Prefab<YesNoDialog>("okbutton", "cancelbutton");
		// When true, the resource layout is used: the resource message and crystals show and the
		// plain message hides. When false, crystals stay hidden, as the first yes/no test checks.
		yesNo.resources = yesNoForResources;
		yesNo.messageResources = Child<tk2dTextMesh>(yesNo.dialog.transform, "MessageResources");
		yesNo.crystals = Node(yesNo.dialog.transform, "Crystals");
		yesNo.crystalsValue = Child<tk2dTextMesh>(yesNo.crystals.transform, "CrystalsValue");
		camera.dialogPrefabs.Add(yesNo.gameObject);
		camera.dialogPrefabs.Add(Prefab<ConfirmDialog>("yesbutton", "nobutton").gameObject);
		SpinerDialog spiner = Prefab<SpinerDialog>();
		spiner.spiner = Node(spiner.dialog.transform, "Spiner").transform;
		// The spinner test reads the z rotation, runs ten frames and expects a different value.
		spiner.angle = -180;
		camera.dialogPrefabs.Add(spiner.gameObject);
		// Activated only after every prefab is added, so the camera's own start-up code sees the
		// full list.
		camera.gameObject.SetActive(true);
		return camera;
	}

	static bool Open(DialogBasic dialog)
	{
		// Destroyed Unity objects compare equal to null, so a closed dialog fails the first check.
		// A window x scale of exactly 1 means the show animation has ended, so callers run frames
		// before asking.
		return dialog != null && dialog.gameObject.activeInHierarchy && dialog.dialog.transform.localScale.x == 1f;
	}

	[Fact]
	public void MessageDialogsOpenFromTheirPrefabsShowTheirTextsAndCloseOnOk()
	{
		DialogCamera camera = DialogLayer();
		MessageDialog message = camera.CreateDailog<MessageDialog>();
		message.SetHeader("Saved");
		message.SetMessage("Your settings are saved");
		message.Show();
		MessageGirl01Dialog girl01 = camera.CreateDailog<MessageGirl01Dialog>();
		girl01.SetMessage("Welcome, sniper");
		girl01.Show();
		MessageGirl02Dialog girl02 = camera.CreateDailog<MessageGirl02Dialog>();
		girl02.SetHeader("New league");
		girl02.Show();
		EngineLoop.Run(20);

		Assert.Equal(3, camera.dialogs.Count);
		Assert.True(Open(message) && Open(girl01) && Open(girl02));
		// The Girl02 prefab is listed earlier and is also a Girl01, so this shows that
		// CreateDailog matched the exact type.
		Assert.Equal(typeof(MessageGirl01Dialog), girl01.GetType());
		Assert.Equal("Saved", message.header.text);
		Assert.Equal("Your settings are saved", message.message.text);
		Assert.Equal("Welcome, sniper", girl01.message.text);
		Assert.Equal("New league", girl02.header.text);

		message.okbutton.SimulateClick();
		girl01.okbutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Equal(new[] { girl02.gameObject }, camera.dialogs);
		// Unity's overloaded == reports destroyed objects as null, so this proves that OK
		// destroyed both dialogs.
		Assert.True(message == null && girl01 == null);
		girl02.okbutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void YesNoDialogCallsTheHandlerOfTheButtonClickedAndCloses()
	{
		DialogCamera camera = DialogLayer();
		int yes = 0, no = 0;
		YesNoDialog first = camera.CreateDailog<YesNoDialog>();
		// Init takes the header, the message, then the handler for OK and the handler for cancel.
		first.Init("Kick player", "Kick Sniper from the squad?", () => yes++, () => no++);
		first.Show();
		YesNoDialog second = camera.CreateDailog<YesNoDialog>();
		second.Init("Leave squad", "Leave the squad?", () => yes++, () => no++);
		second.Show();
		EngineLoop.Run(20);
		Assert.True(Open(first) && Open(second));
		Assert.Equal("Kick player", first.header.text);
		Assert.Equal("Kick Sniper from the squad?", first.message.text);
		Assert.False(first.crystals.activeSelf);

		first.okbutton.SimulateClick();
		// The handler runs on the click itself, before any frame is advanced.
		Assert.Equal((1, 0), (yes, no));
		second.cancelbutton.SimulateClick();
		Assert.Equal((1, 1), (yes, no));
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void ConfirmDialogShowsItsTextsLeavesYesToTheCallerAndClosesOnNo()
	{
		DialogCamera camera = DialogLayer();
		int confirmed = 0;
		ConfirmDialog confirm = camera.CreateDailog<ConfirmDialog>();
		confirm.SetHeader("Exit battle");
		confirm.SetMessage("Leave the battle now?");
		confirm.yesbutton.OnClick += () => confirmed++;
		confirm.Show();
		EngineLoop.Run(20);
		Assert.True(Open(confirm));
		Assert.Equal("Exit battle", confirm.header.text);
		Assert.Equal("Leave the battle now?", confirm.message.text);

		// Yes fires only the caller's subscription and leaves the dialog open. Only No closes it,
		// and it does not count as a yes.
		confirm.yesbutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Equal(1, confirmed);
		Assert.True(Open(confirm));
		confirm.nobutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
		Assert.Equal(1, confirmed);
	}

	[Fact]
	public void SpinerDialogShowsItsTextsTurnsItsSpinerAndClosesWhenHidden()
	{
		DialogCamera camera = DialogLayer();
		SpinerDialog spiner = camera.CreateDailog<SpinerDialog>();
		spiner.SetHeader("Purchase");
		spiner.SetMessage("Waiting for the store");
		spiner.Show();
		EngineLoop.Run(20);
		Assert.True(Open(spiner));
		Assert.Equal("Purchase", spiner.header.text);
		Assert.Equal("Waiting for the store", spiner.message.text);
		float turned = spiner.spiner.localRotation.eulerAngles.z;
		EngineLoop.Run(10);
		Assert.NotEqual(turned, spiner.spiner.localRotation.eulerAngles.z);

		// Prefabs are inactive and FindObjectOfType skips inactive objects, so this returns the
		// shown instance.
		UnityEngine.Object.FindObjectOfType<SpinerDialog>().Hide();
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void CreateDailogOpensNothingForAMissingPrefabAndAResourceYesNoShowsItsResourceLine()
	{
		DialogCamera camera = DialogLayer(yesNoForResources: true);
		// No WarningDialog prefab is registered, so nothing is created and nothing is tracked.
		Assert.Null(camera.CreateDailog<WarningDialog>());
		Assert.Empty(camera.dialogs);

		YesNoDialog buy = camera.CreateDailog<YesNoDialog>();
		// With null handlers, OK still closes the dialog.
		buy.Init("Repair", "Repair for 5 crystals?", null, null);
		buy.Show();
		EngineLoop.Run(20);
		Assert.Equal("Repair for 5 crystals?", buy.messageResources.text);
		Assert.True(buy.messageResources.gameObject.activeSelf && buy.crystals.activeSelf);
		Assert.False(buy.message.gameObject.activeSelf);
		buy.okbutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void ConfirmDialogOnIphoneSwapsYesAndNo()
	{
		DialogCamera camera = DialogLayer();
		// currentPlatform is static and shared, so it is restored in finally even when an assert
		// fails.
		SniperArena.Platforms platform = SniperArena.currentPlatform;
		SniperArena.currentPlatform = SniperArena.Platforms.iphone;
		try
		{
			ConfirmDialog confirm = camera.CreateDailog<ConfirmDialog>();
			confirm.Show();
			EngineLoop.Run(2);
			// Prefab placed yes at x 0 and no at x 100. On iPhone, Show swaps them.
			Assert.Equal(new Vector3(100, -80, 0), confirm.yesbutton.transform.localPosition);
			Assert.Equal(new Vector3(0, -80, 0), confirm.nobutton.transform.localPosition);
		}
		finally
		{
			SniperArena.currentPlatform = platform;
		}
	}

	[Fact]
	public void ResetCacheButtonCleansTheCacheFromTheSixthClick()
	{
		int cleaned = 0;
		// Counts only log lines that are exactly "Cleaning cache".
		Application.RegisterLogCallback((text, trace, type) => cleaned += text == "Cleaning cache" ? 1 : 0);
		ResetCacheButton reset = Add<ResetCacheButton>("ResetCacheButton");
		tk2dUIItem button = reset.gameObject.AddComponent<tk2dUIItem>();
		reset.gameObject.SetActive(true);
		// One frame lets the button's start-up code run before the clicks.
		EngineLoop.Step();
		for (int i = 0; i < 5; i++)
			button.SimulateClick();
		Assert.Equal(0, cleaned);
		button.SimulateClick();
		Assert.Equal(1, cleaned);
	}

	static tk2dUIItem ResetProgressButton(DialogCamera camera)
	{
		ResetProgressButton reset = Add<ResetProgressButton>("ResetProgressButton");
		tk2dUIItem button = reset.gameObject.AddComponent<tk2dUIItem>();
		// Reuses the camera's ConfirmDialog prefab, found by its component.
		reset.confirmDialogPrefab = camera.dialogPrefabs.Find(p => p.GetComponent<ConfirmDialog>() != null);
		reset.gameObject.SetActive(true);
		EngineLoop.Step();
		return button;
	}

	[Fact]
	public void ResetProgressAsksSendsResetProgressAndAfterTheLogoutGoesToSetplatform()
	{
		// Stubs the server so that a reset_progress request is answered with reset_progress_ok.
		GameServer.Reply("reset_progress", "reset_progress_ok", new SFSObject());
		LogIn();
		DialogCamera camera = DialogLayer();
		ResetProgressButton(camera).SimulateClick();
		EngineLoop.Run(20);
		ConfirmDialog confirm = UnityEngine.Object.FindObjectOfType<ConfirmDialog>();
		Assert.True(Open(confirm));
		Assert.Equal(new[] { confirm.gameObject }, camera.dialogs);
		// The first click only opens the confirmation. The request is sent only after yes.
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "reset_progress");

		confirm.yesbutton.SimulateClick();
		// After the reply the player is logged out and Setplatform is loaded within 100 frames.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Setplatform", 100));
		Assert.Single(GameServer.Requests, r => r.Cmd == "reset_progress");
		Assert.False(SocketServer.Logged);
	}

	[Fact]
	public void ResetProgressDeclinedSendsNothingAndUnansweredKeepsThePlayerInTheMenu()
	{
		// No reply is stubbed here, so the request sent after yes stays unanswered. The player
		// stays in Menu and logged in.
		LogIn();
		DialogCamera camera = DialogLayer();
		tk2dUIItem button = ResetProgressButton(camera);
		button.SimulateClick();
		EngineLoop.Run(20);
		UnityEngine.Object.FindObjectOfType<ConfirmDialog>().nobutton.SimulateClick();
		EngineLoop.Run(20);
		Assert.Empty(camera.dialogs);
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "reset_progress");

		button.SimulateClick();
		EngineLoop.Run(20);
		UnityEngine.Object.FindObjectOfType<ConfirmDialog>().yesbutton.SimulateClick();
		EngineLoop.Run(50);
		Assert.Single(GameServer.Requests, r => r.Cmd == "reset_progress");
		Assert.Empty(camera.dialogs);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(SocketServer.Logged);
	}

	[Fact]
	public void CheatCodesTypedInTheMenuGiveMoneyAndTalkToTheChat()
	{
		LogIn();
		Add<CheatCodes>("CheatCodes").gameObject.SetActive(true);
		EngineLoop.Step();
		Keys("givemedollars\n");
		// The logged-in balance of 15000 gains 1000000. A code is applied only when the newline is
		// typed.
		Assert.Equal(15000 + 1000000, Money.Dollars);

		Keys("!\n");
		Keys("#hello squad\n");
		// "!" enters the clan chat room, "#" followed by text sends that text, and "@" leaves,
		// which resets the current room to -1.
		Keys("@\n");
		Assert.Equal(new[] { "chat_enter", "chat_send_msg", "chat_leave" }, GameServer.Requests.ConvertAll(r => r.Cmd).FindAll(c => c.StartsWith("chat_")));
		Assert.Equal((int)GameChat.RoomTypes.CLAN, GameServer.Requests.Find(r => r.Cmd == "chat_enter").Params.GetInt("room_type"));
		Assert.Equal("hello squad", GameServer.Requests.Find(r => r.Cmd == "chat_send_msg").Params.GetUtfString("message"));
		Assert.Equal(-1, ChatRoom.GetCurrentRoom());
	}

	[Fact]
	public void CheatCodesAreTypedOverFramesWithBackspaceAndUnknownCodesChangeNothing()
	{
		Money.Dollars = 100;
		Money.Cry = 5;
		CheatCodes cheats = Add<CheatCodes>("CheatCodes");
		cheats.gameObject.SetActive(true);
		EngineLoop.Step();
		Keys("givemedollarx");
		// The backspace removes the x and the s completes "givemedollars". Nothing applies until a
		// line end arrives.
		Keys("\bs");
		Assert.Equal(100, Money.Dollars);
		// "\r" submits the same way "\n" does: 100 becomes 1000100.
		Keys("\r");
		Assert.Equal(1000100, Money.Dollars);

		Keys("givemegold\n");
		Assert.Equal(1000100, Money.Dollars);
		Assert.Equal(5, Money.Cry);

		Keys("emptymoney\n");
		Assert.Equal(0, Money.Dollars);
		Assert.Equal(0, Money.Cry);
	}
}
