/*
 * Tests of the Menu scene's reward and notification components, driven by a simulated server
 * (GameServer replies and pushes) and an engine loop stepped frame by frame. The constructor
 * starts each test from a reset scene with a logged-in player, and waits until the game has taken
 * the server's clock from a pong. Each test builds only the objects it needs through the helpers
 * below, pushes server messages, runs frames, and then inspects the dialogs open on the
 * DialogCamera by component type. The shared pong object is the registered ping reply, so
 * ServerTime can change what every later ping answers.
 */
using System;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Scene;

// Rewards and notifications of the Menu scene: the reward/league/maintenance/promotion dialogs that Menu opens from
// server pushes, the delivered dialog of DeliveryNotificator, the unlock dialogs of ItemOpenedNotificator, the
// delivery badges (Delivery*Label) and the BonusDialog.
public class MenuNotificationTests
{
	// The server's clock (unix secs): every ping is answered with it, so the game's time stands still unless a test moves it.
	const int Now = 1765400000;
	/// <summary>
	/// The object registered as the ping reply in the constructor; ServerTime edits it in place, so
	/// later pongs carry the new time.
	/// </summary>
	readonly ISFSObject pong = new SFSObject();

	/// <summary>
	/// Scene.Reset comes first so nothing from an earlier test survives. The chosen item starts as
	/// weapon because the delivery badges depend on it. Times go out in milliseconds; the L suffix
	/// keeps the product a long, since 1765400000 * 1000 would overflow an int. The final assert
	/// fails the test if no pong arrives within the bound of 200.
	/// </summary>
	public MenuNotificationTests()
	{
		Scene.Reset();
		SniperArena.currentItem = SniperArena.Items.weapon;
		pong.PutLong("clientTime", 1);
		pong.PutLong("serverTime", Now * 1000L);
		GameServer.Reply("ping", "pong", pong);
		LogIn();
		Assert.True(EngineLoop.RunUntil(() => SniperArena.servertime == Now * 1000L, 200));
	}

	// The server's clock moves on; the game learns it from the next pong.
	void ServerTime(int secs)
	{
		// PutLong overwrites the existing key, so the next ping's answer carries the new time, and
		// the wait confirms the game has taken it.
		pong.PutLong("serverTime", secs * 1000L);
		Assert.True(EngineLoop.RunUntil(() => SniperArena.servertime == secs * 1000L, 200));
	}

	/// <summary>
	/// Builds an SFSObject from alternating key/value arguments: strings become UTF strings, longs
	/// become longs, and anything else is cast to int. Data("league", 2) therefore stores an int,
	/// while 2000003L stores a long. That difference is what the booster test relies on.
	/// </summary>
	static ISFSObject Data(params object[] pairs)
	{
		ISFSObject data = new SFSObject();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			if (pairs[i + 1] is string s)
				data.PutUtfString((string)pairs[i], s);
			else if (pairs[i + 1] is long l)
				data.PutLong((string)pairs[i], l);
			else
				data.PutInt((string)pairs[i], (int)pairs[i + 1]);
		}
		return data;
	}

	// The dialog prefab the delivery, unlock, league and maintenance messages use (an inactive asset).
	static GameObject MessagePrefab()
	{
		// Wires the header, message and OK button under a "Dialog" child, the fields the message
		// dialog reads.
		MessageGirl02Dialog d = Add<MessageGirl02Dialog>("MessageGirl02Dialog");
		d.dialog = Node(d.transform, "Dialog");
		d.header = Child<tk2dTextMesh>(d.dialog.transform, "Header");
		d.message = Child<tk2dTextMesh>(d.dialog.transform, "Message");
		d.okbutton = Child<tk2dUIItem>(d.dialog.transform, "OkButton");
		return d.gameObject;
	}

	// The bonus dialog prefab: its buttons sit under the dialog's scaled child (Menu finds the dialog as the button's grandparent).
	static GameObject BonusPrefab()
	{
		// Each reward kind gets a node with a Value text, so a test can check both which node is
		// active and the text it shows.
		BonusDialog b = Add<BonusDialog>("BonusDialog");
		b.dialog = Node(b.transform, "Dialog");
		Transform t = b.dialog.transform;
		b.header = Child<tk2dTextMesh>(t, "Header");
		b.subheader = Child<tk2dTextMesh>(t, "SubHeader");
		b.dollars = Node(t, "Dollars");
		b.dollarsValue = Child<tk2dTextMesh>(b.dollars.transform, "Value");
		b.crystals = Node(t, "Crystals");
		b.crystalsValue = Child<tk2dTextMesh>(b.crystals.transform, "Value");
		b.rankPoints = Node(t, "Rankpoints");
		b.rankPointsValue = Child<tk2dTextMesh>(b.rankPoints.transform, "Value");
		b.experience = Node(t, "Experience");
		b.experienceValue = Child<tk2dTextMesh>(b.experience.transform, "Value");
		b.Boosters = Node(t, "Boosters");
		b.BoosterHealth = Child<tk2dTextMesh>(b.Boosters.transform, "Health");
		b.BoosterBullet = Child<tk2dTextMesh>(b.Boosters.transform, "Bullet");
		b.BoosterLocation = Child<tk2dTextMesh>(b.Boosters.transform, "Location");
		b.getButton = Child<tk2dUIItem>(t, "GetButton");
		b.getButtonLabel = Child<tk2dTextMesh>(b.getButton.transform, "Label");
		b.facebookButton = Child<tk2dUIItem>(t, "FacebookButton");
		b.facebookButtonLabel = Child<tk2dTextMesh>(b.facebookButton.transform, "Label");
		return b.gameObject;
	}

	// The Menu scene's dialog layer, money display and server link.
	static DialogCamera MenuScene()
	{
		// Returns the dialog camera because every test reads the open dialogs from its list.
		Add<SocketServerLink>("SocketServerLink").gameObject.SetActive(true);
		DialogCamera dialogCamera = DialogLayer(MessagePrefab());
		dialogCamera.gameObject.SetActive(true);
		Add<MenuMoney>("MenuMoney").gameObject.SetActive(true);
		return dialogCamera;
	}

	static Menu AddMenu()
	{
		// The bonus prefab is assigned before SetActive(true), so Menu already has it when its
		// activation code runs.
		Menu menu = Add<Menu>("Menu");
		menu.bonusDialogPrefab = BonusPrefab();
		menu.gameObject.SetActive(true);
		return menu;
	}

	static T[] Open<T>(DialogCamera camera) where T : Component
	{
		// Keeps the camera's order of opening and drops dialogs that lack T. Tests that index the
		// result, such as [1] or [4], rely on that order.
		return camera.dialogs.Select(d => d.GetComponent<T>()).Where(d => d != null).ToArray();
	}

	static T Badge<T>(Action<T> fields = null) where T : DeliveryLabel
	{
		// The private sprite, and any extra fields set through the callback, are filled in before
		// activation, so the label starts with them in place.
		T label = Add<T>(typeof(T).Name);
		Set(label, "m_Sprite", Child<tk2dSprite>(label.transform, "Icon"));
		fields?.Invoke(label);
		label.gameObject.SetActive(true);
		return label;
	}

	static bool Shown(DeliveryLabel label)
	{
		// Reads the label's private sprite through reflection. Only an alpha of exactly 1 counts
		// as shown.
		return ((tk2dSprite)typeof(DeliveryLabel).GetField("m_Sprite", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(label)).color.a == 1f;
	}

	// ORSIS's buttstock stage 2, bought by the player: `left` secs of its delivery remain on the server's clock.
	static WeaponPartStage BoughtButtstock(int left)
	{
		// stages[1] is the stage that BuyStage(2, ...) bought. Since purchase time + deliveryTime
		// = Now + left, the delivery ends `left` secs after the server's clock: 3 gives Now + 3,
		// and 0 means it is due right now.
		WeaponPart buttstock = Weapons.weapons[0].parts[0];
		Weapons.BuyStage(2, buttstock);
		WeaponPartStage stage = buttstock.stages[1];
		stage.purchasingOptions.purchaseTimeUTC = Now - stage.purchasingOptions.deliveryTime + left;
		return stage;
	}

	static void AddDeliveryScene()
	{
		Add<DeliveryNotificator>("DeliveryNotificator").gameObject.SetActive(true);
		Add<MainMenuElements>("MainMenuElements").gameObject.SetActive(true);
	}

	[Fact]
	public void ServerRewardShowsTheBonusDialogAndGetSendsCheckmoney()
	{
		// Both replies are registered before the Menu exists, so check_rewards is answered as soon
		// as Menu asks. checkmoney is asked for only when Get is clicked.
		DialogCamera camera = MenuScene();
		GameServer.Reply("check_rewards", "ratingreward", Data("moneytype", (int)Money.MoneyTypes.Dollars, "value", 500));
		GameServer.Reply("checkmoney", "dollarsupdate", Data("dollars", 15500));
		AddMenu();
		EngineLoop.Run(30);

		BonusDialog bonus = Assert.Single(Open<BonusDialog>(camera));
		Assert.True(bonus.dollars.activeSelf);
		Assert.False(bonus.crystals.activeSelf);
		Assert.Equal("500", bonus.dollarsValue.text);
		Assert.Equal(DialogBasic.STATE_SHOWED, bonus.state);
		Assert.DoesNotContain(GameServer.Requests, r => r.Cmd == "checkmoney");

		bonus.getButton.SimulateClick();
		EngineLoop.Run(30);
		Assert.Contains(GameServer.Requests, r => r.Cmd == "checkmoney");
		// The 15500 comes from the checkmoney reply, not from adding the reward's 500 on the
		// client.
		Assert.Equal(15500, Money.Dollars);
		Assert.Empty(Open<BonusDialog>(camera));
	}

	[Fact]
	public void LeagueMaintenanceAndPromotionPushesOpenMessages_MaintenanceRepeatsOnlyInItsLastFiveMinutes()
	{
		DialogCamera camera = MenuScene();
		AddMenu();
		EngineLoop.Run(10);
		GameServer.Push("change_league", Data("league", 2));
		GameServer.Push("squad_change_league", Data("league", 3));
		GameServer.Push("commander_promotion", new SFSObject());
		EngineLoop.Run(10);
		// Each of the three pushes opens its own message.
		Assert.Equal(3, Open<MessageGirl02Dialog>(camera).Length);

		GameServer.Push("server_restart", Data("t", 15, "type", 0));
		EngineLoop.Run(10);
		GameServer.Push("server_restart", Data("t", 10, "type", 0));
		EngineLoop.Run(10);
		MessageGirl02Dialog[] messages = Open<MessageGirl02Dialog>(camera);
		// The restart push with 15 opened a message and the one with 10 did not, so the count
		// grows by one, and the fourth message names 15.
		Assert.Equal(4, messages.Length);
		Assert.Contains(" 15 ", messages[3].message.text);

		GameServer.Push("server_restart", Data("t", 5, "type", 0));
		EngineLoop.Run(10);
		messages = Open<MessageGirl02Dialog>(camera);
		// The push with 5 falls in the last five minutes, so it opens another message.
		Assert.Equal(5, messages.Length);
		Assert.Contains(" 5 ", messages[4].message.text);
		EngineLoop.Run(20);
		// The earlier messages stay shown; a new one does not close the ones before it.
		Assert.All(messages, m => Assert.Equal(DialogBasic.STATE_SHOWED, m.state));
	}

	[Fact]
	public void GiftAndSpecialRewardsShowSenderAndBoosters_TheIntBoosterPushIsIgnored()
	{
		DialogCamera camera = MenuScene();
		AddMenu();
		EngineLoop.Run(10);
		GameServer.Push("gift_reward_crystals", Data("value", 40, "from", "Rival"));
		EngineLoop.Run(10);
		BonusDialog gift = Assert.Single(Open<BonusDialog>(camera));
		// The subheader ends with the push's "from" value.
		Assert.EndsWith("Rival", gift.subheader.text);
		Assert.True(gift.crystals.activeSelf);
		Assert.Equal("40", gift.crystalsValue.text);

		// boosters packed as health + bullet * 10^6 + location * 10^12: only the long push carries them
		GameServer.Push("specialreward", Data("moneytype", (int)Money.MoneyTypes.Boosters, "value", 3));
		// A plain int value is sent here, so only the gift dialog stays open.
		EngineLoop.Run(10);
		Assert.Single(Open<BonusDialog>(camera));
		// 2000003 splits into health 3, bullet 2 and location 0, and a zero location is hidden.
		GameServer.Push("specialreward1", Data("moneytype", (int)Money.MoneyTypes.Boosters, "value", 2000003L));
		EngineLoop.Run(10);
		// Index 1, because the gift dialog is still open ahead of it.
		BonusDialog boosters = Open<BonusDialog>(camera)[1];
		Assert.True(boosters.Boosters.activeSelf);
		Assert.False(boosters.dollars.activeSelf || boosters.crystals.activeSelf);
		Assert.Equal("3", boosters.BoosterHealth.text);
		Assert.Equal("2", boosters.BoosterBullet.text);
		Assert.False(boosters.BoosterLocation.gameObject.activeSelf);
	}

	[Fact]
	public void BonusDialogGrowsInWithTheGroupedValueAndShrinksAwayOnGet()
	{
		DialogCamera camera = MenuScene();
		AddMenu();
		EngineLoop.Run(10);
		GameServer.Push("war_bid_returned", Data("moneytype", (int)Money.MoneyTypes.Crystals, "value", 12500));
		// Waits for the dialog to open and then runs only 3 frames, catching it mid-animation:
		// state SHOWING with a scale strictly between 0 and 1.
		Assert.True(EngineLoop.RunUntil(() => camera.dialogs.Count == 1, 50));
		EngineLoop.Run(3);
		BonusDialog bonus = Assert.Single(Open<BonusDialog>(camera));
		Assert.Equal(DialogBasic.STATE_SHOWING, bonus.state);
		Assert.InRange(bonus.dialog.transform.localScale.x, 0.01f, 0.99f);
		Assert.True(bonus.crystals.activeSelf);
		Assert.False(bonus.dollars.activeSelf);
		// 12500 is shown with its thousands grouped by a space.
		Assert.Equal("12 500", bonus.crystalsValue.text);

		EngineLoop.Run(20);
		Assert.Equal(DialogBasic.STATE_SHOWED, bonus.state);
		Assert.Equal(1f, bonus.dialog.transform.localScale.x);

		bonus.getButton.SimulateClick();
		EngineLoop.Run(3);
		Assert.Equal(DialogBasic.STATE_HIDING, bonus.state);
		Assert.True(bonus.dialog.transform.localScale.x < 1f);
		EngineLoop.Run(20);
		// Unity's equality treats a destroyed component as null, so this checks that the dialog
		// was destroyed, not just hidden.
		Assert.True(bonus == null);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void DeliveryNotificatorCountsDownABoughtPartAndShowsTheDeliveredDialog()
	{
		DialogCamera camera = MenuScene();
		// The delivery ends 3 secs after the server's clock, which stands still here, so the
		// countdown runs in game frames.
		BoughtButtstock(3);
		AddDeliveryScene();
		EngineLoop.Run(150); // the main menu's check after 1 s, then 2 s of the delivery's 3
		Assert.Empty(Open<MessageGirl02Dialog>(camera));

		// These extra frames carry the countdown past its end.
		EngineLoop.Run(60);
		MessageGirl02Dialog message = Assert.Single(Open<MessageGirl02Dialog>(camera));
		Assert.Equal(Weapons.weapons[0].DeliveryMessage(WeaponPart.WeaponPartType.buttstock, 2), message.message.text);
		Assert.Contains(" 2 ", message.message.text); // the stage (the part's and weapon's names are words missing here)

		// Clicking OK closes the dialog and leaves no other dialog open.
		message.okbutton.SimulateClick();
		EngineLoop.Run(30);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void DeliverySpedUpOnTheServerShowsNoDeliveredDialog_NorDoesAPartBoughtBeforeThisSession()
	{
		DialogCamera camera = MenuScene();
		BoughtButtstock(3);
		WeaponPart sight = Weapons.weapons[0].parts[1];
		Weapons.BuyStage(2, sight);
		// 7200 secs ago is long enough that this part's delivery had already ended when the
		// notificator started.
		sight.stages[1].purchasingOptions.purchaseTimeUTC = Now - 7200; // its delivery was over before the menu opened
		AddDeliveryScene();
		EngineLoop.Run(60);

		// the armory marks the part delivered on the server's answer, then the notificator hears of it
		Weapons.DeliveryStage(2, Weapons.weapons[0].parts[0]);
		// The values name weapon 1, part type 0 (the buttstock) and stage 2, matching the part
		// that DeliveryStage just marked.
		GameServer.Push("weaponpartdelivered", Data("weapontype", 1, "weaponparttype", 0, "weaponpartstage", 2));
		// 250 frames runs well past the buttstock's 3-sec countdown, yet neither part produces a
		// dialog.
		EngineLoop.Run(250);
		Assert.Empty(camera.dialogs);
	}

	[Fact]
	public void RankpointsCrossingARequirementShowTheUnlockDialogs()
	{
		DialogCamera camera = MenuScene();
		Add<ItemOpenedNotificator>("ItemOpenedNotificator").gameObject.SetActive(true);
		EngineLoop.Run(10);
		// 350 is the starting total after logging in, and every push's value below is measured
		// from it.
		Assert.Equal(350, Rankpoints.Value);

		// after a battle: the new totals, then the rank-up event (DSR50 and its camo need 900)
		GameServer.Push("money_exp_update", Data("dollars", 15000, "crystals", 120, "experience", 0, "rankpoints", 950));
		// 600 = 950 - 350.
		GameServer.Push("rankpointsuped", Data("moneytype", (int)Money.MoneyTypes.Rankpoints, "value", 600));
		EngineLoop.Run(30);
		MessageGirl02Dialog[] unlocked = Open<MessageGirl02Dialog>(camera);
		Assert.Equal(2, unlocked.Length);
		Assert.All(unlocked, m => Assert.Equal(DialogBasic.STATE_SHOWED, m.state));
	}

	[Fact]
	public void RankpointsCrossingNothingOrAnAnnouncedItemShowNoUnlockDialog()
	{
		DialogCamera camera = MenuScene();
		Add<ItemOpenedNotificator>("ItemOpenedNotificator").gameObject.SetActive(true);
		EngineLoop.Run(10);
		GameServer.Push("money_exp_update", Data("dollars", 15000, "crystals", 120, "experience", 0, "rankpoints", 899));
		// 899 is one short of the 900 requirement (549 = 899 - 350), so nothing unlocks.
		GameServer.Push("rankpointsuped", Data("moneytype", (int)Money.MoneyTypes.Rankpoints, "value", 549));
		EngineLoop.Run(10);
		Assert.Empty(camera.dialogs);

		// Reaching exactly 900 is enough to unlock both items.
		GameServer.Push("money_exp_update", Data("dollars", 15000, "crystals", 120, "experience", 0, "rankpoints", 900));
		GameServer.Push("rankpointsuped", Data("moneytype", (int)Money.MoneyTypes.Rankpoints, "value", 1));
		EngineLoop.Run(10);
		Assert.Equal(2, camera.dialogs.Count);

		// rankpoints lost and won back: DSR50 and its camo were announced already
		GameServer.Push("money_exp_update", Data("dollars", 15000, "crystals", 120, "experience", 0, "rankpoints", 800));
		GameServer.Push("rankpointsuped", Data("moneytype", (int)Money.MoneyTypes.Rankpoints, "value", 0));
		EngineLoop.Run(10);
		GameServer.Push("money_exp_update", Data("dollars", 15000, "crystals", 120, "experience", 0, "rankpoints", 1000));
		GameServer.Push("rankpointsuped", Data("moneytype", (int)Money.MoneyTypes.Rankpoints, "value", 200));
		EngineLoop.Run(10);
		// Still two: the second rise over 900 announces nothing new.
		Assert.Equal(2, camera.dialogs.Count);
	}

	[Fact]
	public void MainMenuBadgeShowsWhenADeliveryEnds()
	{
		DialogCamera camera = MenuScene();
		BoughtButtstock(3);
		AddDeliveryScene();
		DeliveryMainMenuLabel badge = Badge<DeliveryMainMenuLabel>();
		// The delivery ends at Now + 3, and the server's clock stays at Now, so the badge must
		// stay hidden.
		EngineLoop.Run(100);
		Assert.False(Shown(badge));

		// Moving the clock exactly to the delivery's end is enough for both the dialog and the
		// badge.
		ServerTime(Now + 3);
		Assert.True(EngineLoop.RunUntil(() => camera.dialogs.Count == 1, 200));
		Assert.True(Shown(badge));

		// the helmets chosen in the menu: no helmet part waits
		SniperArena.currentItem = SniperArena.Items.helmet;
		// Checked without running any frames after changing the chosen item.
		Assert.False(Shown(badge));
	}

	[Fact]
	public void UpgradeBadgeGoesOnceThePartIsInstalled_ScrollBadgeFollowsTheChosenItem()
	{
		MenuScene();
		Add<DeliveryNotificator>("DeliveryNotificator").gameObject.SetActive(true);
		// A left of 0 makes the part due at once, so the badge shows as soon as it is activated.
		BoughtButtstock(0);
		DeliveryUpgradeLabel upgrade = Badge<DeliveryUpgradeLabel>();
		Assert.True(Shown(upgrade));

		// installed: the upgrade menu opened again shows no badge
		Weapons.InstallStage(2, Weapons.weapons[0].parts[0]);
		// Turning the label off and on again runs its activation check once more, now that the
		// stage is installed.
		upgrade.gameObject.SetActive(false);
		upgrade.gameObject.SetActive(true);
		Assert.False(Shown(upgrade));

		// the scroll's badge for the weapon view tells of a helmet part waiting
		Helmet recon = Helmets.helmets[1];
		recon.purchasingOptions.owned = true;
		recon.parts[0].stages[0].purchasingOptions.owned = true;
		recon.parts[0].stages[0].purchasingOptions.delivered = true;
		// The scroll badge is set to the weapon view; it shows while weapon is the chosen item and
		// goes when helmet is chosen.
		DeliveryOnScrollLabel scroll = Badge<DeliveryOnScrollLabel>(l => Set(l, "m_Item", SniperArena.Items.weapon));
		Assert.True(Shown(scroll));
		SniperArena.currentItem = SniperArena.Items.helmet;
		Assert.False(Shown(scroll));
	}
}
