/*
 * Shows the menu scene's server notifications as dialogs. Start subscribes a handler to each
 * server-pushed event on the SocketServerLink singleton, and OnDestroy removes them again. Reward
 * events build a BonusDialog through CreateBonusDialog, fill in localized text and the amount,
 * show it and wire its two buttons. League, maintenance and promotion events show a
 * MessageGirl02Dialog instead. Start also saves the current language, asks the server to check
 * rewards after subscribing, and starts a one-shot reconnect check; the navigation methods wait
 * briefly before switching menus.
 */
using System.Collections;
using UnityEngine;

public class Menu : MonoBehaviour {
	public GameObject bonusDialogPrefab;

	void Awake()
	{
		// Awake runs before any Start, so the 30 fps cap is already in place when the handlers
		// below are attached.
		Application.targetFrameRate = 30;
	}

	// Use this for initialization
	void Start () {
        // Every += here has a matching -= in OnDestroy. Adding an event without its counterpart
        // there leaves this destroyed object's handler attached to the singleton.
        SocketServerLink.Instance.OnRatingReward += OnRatingReward;
        SocketServerLink.Instance.OnSquadReward += OnSquadReward;
        SocketServerLink.Instance.OnTournamentReward += OnTournamentReward;
        SocketServerLink.Instance.OnTerritoriesReward += OnTerritoriesReward;
        SocketServerLink.Instance.OnSpecialReward += OnSpecialReward;
        SocketServerLink.Instance.OnWarBidReturned += OnWarBidReturned;
        SocketServerLink.Instance.OnServerRestart += OnServerRestart;
		SocketServerLink.Instance.OnChangeLeague += OnChangeLeague;
		SocketServerLink.Instance.OnSquadChangeLeague += OnSquadChangeLeague;
		SocketServerLink.Instance.OnGiftRewardDollars += OnGiftRewardDollars;
		SocketServerLink.Instance.OnGiftRewardCrystals += OnGiftRewardCrystals;
		SocketServerLink.Instance.OnCommanderPromotion += OnCommanderPromotion;

		// Runs once; the connection is checked a single time, ten seconds after the scene starts.
		StartCoroutine(CheckConnection());

		PlayerPrefs.SetString("language_str", Localization.GetCurrentLanguage());
		// Called only after all subscriptions above, so any reward events raised in response
		// already have handlers attached.
		SocketServerLink.Instance.CheckRewards();
	}

	private IEnumerator CheckConnection()
	{
		yield return new WaitForSeconds(10.0f);

		// Needs a ConnectionControl somewhere in the scene, since FindObjectOfType returns null
		// when none exists.
		if(!SocketServer.smartFox.IsConnected)
		{
			ConnectionControl cc = FindObjectOfType(typeof(ConnectionControl)) as ConnectionControl;
			cc.SocketConnect();
		}
	}
	
	/// <summary>
	/// Every currency reward handler follows this pattern: a header and text key of its own, the
	/// shared GET_BTN and FACEBOOK_SHARE labels, the amount passed to SetBonusValue, then Show and
	/// the two button hooks.
	/// </summary>
	private void OnRatingReward(Money.MoneyTypes moneytype, int value)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_TEXT")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(moneytype, value);
		bonus.Show();
		// BonusClick finds the dialog two transforms above the clicked button, so the button's
		// grandparent must carry the BonusDialog component.
		bonus.getButton.OnClickUIItem += BonusClick;
		// Each dialog is a fresh instance, so each one gets its own FacebookRankUpShare component
		// and its own pair of click handlers.
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	/// <summary>
	/// Same as OnRatingReward, with the SQUAD_REWARD keys.
	/// </summary>
	private void OnSquadReward(Money.MoneyTypes moneytype, int value)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REWARD_TEXT")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(moneytype, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	/// <summary>
	/// Same as OnRatingReward, with the TOURNAMENT_REWARD keys.
	/// </summary>
	private void OnTournamentReward(Money.MoneyTypes moneytype, int value)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_REWARD_TEXT")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(moneytype, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	/// <summary>
	/// Same as OnRatingReward, with the TERRITORIES_REWARD keys.
	/// </summary>
	private void OnTerritoriesReward(Money.MoneyTypes moneytype, int value)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_TEXT")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(moneytype, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}


	/// <summary>
	/// Reuses the rating header key and appends the sender's name directly after the translated
	/// gift text, with no separator. The currency is fixed to Dollars whatever moneytype holds.
	/// </summary>
	private void OnGiftRewardDollars(int moneytype, int value, string from)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GIFT_REWARD_TEXT")) + from,
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(Money.MoneyTypes.Dollars, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	/// <summary>
	/// Identical to OnGiftRewardDollars except that the currency is fixed to Crystals.
	/// </summary>
	private void OnGiftRewardCrystals(int moneytype, int value, string from)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("RATING_REWARD_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GIFT_REWARD_TEXT")) + from,
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(Money.MoneyTypes.Crystals, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	

	/// <summary>
	/// The league number is appended to the text key, so league 3 reads
	/// "CHANGE_LEAGUE_DIALOG_TEXT_3"; the header key is fixed.
	/// </summary>
	private void OnChangeLeague(int league)
	{
		MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_LEAGUE_DIALOG_HEADER")));
		message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_LEAGUE_DIALOG_TEXT_" + league)));
		message.Show();
	}
	
	
	/// <summary>
	/// Unlike OnChangeLeague, both the header and the text keys carry the league suffix.
	/// </summary>
	private void OnSquadChangeLeague(int league)
	{
		MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_SQUAD_LEAGUE_DIALOG_HEADER_" + league)));
		message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("CHANGE_SQUAD_LEAGUE_DIALOG_TEXT_" + league)));
		message.Show();
	}
	
	private void OnServerRestart(int t, int type)
	{
		MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_HEADER")));
		// With t = 15 the message reads the translated "starts in" fragment, then " 15 ", then the
		// translated minutes word.
		message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_STARTS_IN")) + " " + t + " " + Localization.GetTranslationForWord(Localization.GetWord("SERVER_MAINTENANCE_MINUTES")));
		message.Show();
	}

    private void OnSpecialReward(Money.MoneyTypes moneytype, long value)
    {
        string special_reward_text;
        // Picks a store-specific text key, checking Amazon, then Google, then iOS, and falls back
        // to the generic key.
        if (NativePlugin.IsAmazon())
            special_reward_text = "SPECIAL_REWARD_TEXT_AMAZON";
        else if (NativePlugin.IsGoogle())
            special_reward_text = "SPECIAL_REWARD_TEXT_GOOGLE_PLAY";
        else if (NativePlugin.IsIOS())
            special_reward_text = "SPECIAL_REWARD_TEXT_APP_STORE";
        else
            special_reward_text = "SPECIAL_REWARD_TEXT";
        
        BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("SPECIAL_REWARD_HEADER")),
        		                              Localization.GetTranslationForWord(Localization.GetWord(special_reward_text)),
        		                              Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
        		                              Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));

		// For boosters, value packs three counts in base-1,000,000 digits. For example,
		// 2000003000001 gives 1 from the low six digits, 3 from the next six, and 2 from
		// everything above 10^12. Other currencies are simply cast to int.
		if (moneytype == Money.MoneyTypes.Boosters) {
			bonus.SetBoosterValue ((int)(value % 1000000), (int)(value / 1000000 % 1000000), (int)(value / 1000000000000));
		} 
		else
        	bonus.SetBonusValue(moneytype, (int)value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
        bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
        bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	/// <summary>
	/// Same pattern as OnRatingReward, with the WAR_BID_RETURNED keys.
	/// </summary>
	private void OnWarBidReturned(Money.MoneyTypes moneytype, int value)
	{
		BonusDialog bonus = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("WAR_BID_RETURNED_HEADER")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("WAR_BID_RETURNED_TEXT")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
		                                      Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		
		bonus.SetBonusValue(moneytype, value);
		bonus.Show();
		bonus.getButton.OnClickUIItem += BonusClick;
		bonus.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonus.facebookButton.OnClickUIItem += OnFacebookClick;
	}

	/// <summary>
	/// Takes no arguments, so the header and text always come from the same two fixed keys.
	/// </summary>
	private void OnCommanderPromotion()
	{
		MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("COMMANDER_PROMOTION_HEADER")));
		message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("COMMANDER_PROMOTION_TEXT")));
		message.Show();
	}
	
	/// <summary>
	/// Hides the dialog, then asks the server to recheck money before playing the collect sound.
	/// </summary>
	private void BonusClick(tk2dUIItem item)
	{
		BonusDialog b = item.transform.parent.parent.GetComponent<BonusDialog>();
		b.Hide();
		SocketServerLink.Instance.CheckMoney();
		Sounds.menu.PlaySound("get_gems");
	}
	
	/// <summary>
	/// Only plays the share sound; the FacebookRankUpShare component added in each handler sits on
	/// this same button object.
	/// </summary>
	private void OnFacebookClick(tk2dUIItem item)
	{
		Sounds.gameMenu.PlaySound("share");
	}

	/// <summary>
	/// Requires an object tagged "DialogCamera" that carries a DialogCamera component. The dialog
	/// is parented under its centerPosition, and the zero local position places the dialog exactly
	/// at that anchor.
	/// </summary>
	private BonusDialog CreateBonusDialog(string header, string subheader, string getbuttonText, string facebookButtonText)
	{
		GameObject go = (GameObject)Instantiate(bonusDialogPrefab);
		go.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		go.transform.localPosition = Vector3.zero;
		BonusDialog bonus = go.GetComponent<BonusDialog>();
		bonus.SetHeader(header);
		bonus.SetSubHeader(subheader);
		bonus.SetGetButtonText(getbuttonText);
		bonus.SetFacebookButtonText(facebookButtonText);
		return bonus;
	}
	
	/// <summary>
	/// Mirrors the subscriptions in Start one for one.
	/// </summary>
	private void OnDestroy()
	{
		SocketServerLink.Instance.OnSquadReward -= OnSquadReward;
		SocketServerLink.Instance.OnTournamentReward -= OnTournamentReward;
		SocketServerLink.Instance.OnRatingReward -= OnRatingReward;
		SocketServerLink.Instance.OnTerritoriesReward -= OnTerritoriesReward;
        SocketServerLink.Instance.OnSpecialReward -= OnSpecialReward;
		SocketServerLink.Instance.OnWarBidReturned -= OnWarBidReturned;
		SocketServerLink.Instance.OnChangeLeague -= OnChangeLeague;
		SocketServerLink.Instance.OnSquadChangeLeague -= OnSquadChangeLeague;
		SocketServerLink.Instance.OnGiftRewardDollars -= OnGiftRewardDollars;
		SocketServerLink.Instance.OnGiftRewardCrystals -= OnGiftRewardCrystals;
        SocketServerLink.Instance.OnServerRestart -= OnServerRestart;
		SocketServerLink.Instance.OnCommanderPromotion -= OnCommanderPromotion;
        
        StopCoroutine("CheckConnection");
	}

	/// <summary>
	/// Started by name, so StopCoroutine("GoToSquadMenuC") can cancel it during the 0.1 s wait.
	/// </summary>
	public void GoToSquadMenu()
	{
		StartCoroutine("GoToSquadMenuC");
	}

	IEnumerator GoToSquadMenuC()
	{
		yield return new WaitForSeconds (0.1f);
		// These static MenuSquad fields are set before ShowMenu is called, so they are already in
		// place when the squad menu is requested.
		MenuSquad.squadID = SAUser.squad_id;
		MenuSquad.currentSection = MenuSquad.Sections.squad;
		MenuNavigateRequest.ShowMenu("SquadMenu");
	}

    /// <summary>
    /// Waits 0.5 s, longer than the squad menu's 0.1 s, before opening the map select menu.
    /// </summary>
    public void GoToMapMenu()
    {
        StartCoroutine("GoToMapMenuC");
    }

    IEnumerator GoToMapMenuC()
    {
        yield return new WaitForSeconds(0.5f);
        MenuNavigateRequest.ShowMenu("MapSelectMenu");
    }
}
