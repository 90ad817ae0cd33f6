/*
 * Drives the game's start-up through the test game server: a normal login that fills the static
 * data classes and reaches the Menu level; the warning dialogs for a server that is down, a login
 * that is refused and a dropped connection; and server messages that set the clock and the money.
 * The constructor runs Scene.Reset before each test. Each test then sets its GameServer switches
 * (Up, LoginError, LoginErrorCode, Reply) before Start or LogIn, so the first request already sees
 * them.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

public class StartTests
{
	public StartTests()
	{
		Scene.Reset();
	}

	static bool InMenu()
	{
		return Application.loadedLevelName == "Menu";
	}

	/// <summary>
	/// Passes a localization key through GetWord and then GetTranslationForWord, so the asserts
	/// compare against the current language's text rather than hard-coded strings.
	/// </summary>
	static string Word(string index)
	{
		return Localization.GetTranslationForWord(Localization.GetWord(index));
	}

	// What the Menu scene holds that these jobs use: its dialog layer and the money display.
	static void MenuScene()
	{
		DialogLayer().gameObject.SetActive(true);
		Add<MenuMoney>("MenuMoney").gameObject.SetActive(true);
	}

	static WarningDialog WaitForWarning()
	{
		// Runs up to 5000 engine steps until a warning is visible and fails the test if none
		// appears; the second call returns that dialog.
		Assert.True(EngineLoop.RunUntil(() => Program.VisibleWarning() != null, 5000));
		return Program.VisibleWarning();
	}

	[Fact]
	public void StartLogsInFillsTheDataClassesAndOpensTheMenu()
	{
		LogIn();
		Assert.Equal(15000, Money.Dollars);
		Assert.Equal(120, Money.Cry);
		Assert.Equal("Sniper", SAUser.PLAYER_NAME);
		Assert.Contains(Weapons.weapons, w => w.purchasingOptions.active);
		Assert.NotEmpty(Helmets.helmets);
		Assert.True(Stamina.Value > 0);
		Assert.Equal(360, ServerData.ENERGY_REFUEL_TIME);
		Assert.Equal("ru", Localization.GetCurrentLanguage());
		Assert.NotNull(GameObject.Find("SocketServer"));
		Assert.Null(GameObject.Find("Logo"));
	}

	[Fact]
	public void ServerDownShowsTheConnectionProblemAndItsButtonReconnects()
	{
		// With the server down, Start's connection attempt fails, and the connection-problem
		// warning must appear.
		GameServer.Up = false;
		Start();
		WarningDialog warning = WaitForWarning();
		Assert.Equal(Word("CONNECTION_PROBLEM_HEADER"), warning.header.text);
		Assert.Equal(Word("CONNECTION_PROBLEM_MESSAGE"), warning.message.text);
		Assert.NotEmpty(warning.buttonText.text);

		// The server comes back up before the click, so the reconnect the button starts can log in
		// and load the Menu level.
		GameServer.Up = true;
		warning.button.SimulateClick();
		Assert.True(EngineLoop.RunUntil(InMenu, 5000));
	}

	[Fact]
	public void LoginErrorsShowTheLoginOrTheUpdateDialog()
	{
		GameServer.LoginError = "refused";
		Start();
		WarningDialog warning = WaitForWarning();
		Assert.Equal(Word("LOGIN_PROBLEM_HEADER"), warning.header.text);
		// Guards against a header and translation that are both empty, where the Equal above would
		// pass on nothing.
		Assert.NotEmpty(warning.header.text);

		// The retry from the button now fails with code 10, which leads to the client-update
		// warning and never to the Menu level.
		GameServer.LoginErrorCode = 10;
		warning.button.SimulateClick();
		EngineLoop.Run(20);
		warning = WaitForWarning();
		Assert.Equal(Word("CONNECTION_CLIENT_UPDATE_HEADER"), warning.header.text);
		Assert.False(InMenu());
	}

	[Fact]
	public void PingAnsweredByPongSetsTheServerTime()
	{
		ISFSObject pong = new SFSObject();
		pong.PutLong("clientTime", 1);
		pong.PutLong("serverTime", 1765400000000);
		// Registered before LogIn, so the ping the client sends is answered by this pong; the test
		// then waits for the pong's serverTime in SniperArena.servertime.
		GameServer.Reply("ping", "pong", pong);
		LogIn();
		Assert.True(EngineLoop.RunUntil(() => SniperArena.servertime == 1765400000000, 200));
		Assert.Contains(GameServer.Requests, r => r.Cmd == "ping");
	}

	[Fact]
	public void MoneyPushesChangeTheMoney()
	{
		LogIn();
		MenuScene();
		ISFSObject dollars = new SFSObject();
		dollars.PutInt("dollars", 500);
		GameServer.Push("dollarsupdate", dollars);
		ISFSObject crystals = new SFSObject();
		crystals.PutInt("crystals", 7);
		GameServer.Push("crystalsupdate", crystals);
		EngineLoop.Run(10);
		Assert.Equal(500, Money.Dollars);
		Assert.Equal(7, Money.Cry);
	}

	[Fact]
	public void LostConnectionOpensTheConnectionLostDialog()
	{
		LogIn();
		MenuScene();
		// Dropping the server's connections after login must bring up the connection-lost warning
		// in the dialog layer that MenuScene built.
		GameServer.DropConnections();
		WarningDialog warning = WaitForWarning();
		Assert.Equal(Word("CONNECTION_LOST_HEADER"), warning.header.text);
		Assert.NotEmpty(warning.header.text);
	}
}
