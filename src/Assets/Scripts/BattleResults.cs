/*
 * Static holder of the last battle's results, plus a cursor over the server's popup list. Setting
 * popups rewinds the cursor. GetPopupData returns the current popup, or null past the end, and
 * NextPopup advances. The Is checks compare the current popup's type and give false when none is
 * left, while the GetPopup readers need a current popup.
 */
using Sfs2X.Entities.Data;

public static class BattleResults
{
	public static bool iswin;
	public static int dollars;
	public static int crystals;
	public static int rankpoints;
	public static int experience;
	public static int stamina;
	public static int shoots;
	public static int kills;
	public static double accuary;
	public static int headshoots;
	public static int deaths;
	public static bool blitzkrieg;
	public static bool coldblood;
	public static bool best;
	public static int applovin;

	private static ISFSArray popups_;
	private static int popup_index = 0;

	public static ISFSArray popups
	{
		get { return popups_; }
		set
		{
			popups_ = value;
			popup_index = 0;
		}
	}

	public static ISFSObject GetPopupData()
	{
		// E.g. with 2 popups and index 2 this returns null.
		if (popups_ == null || popup_index >= popups_.Size())
			return null;
		return popups_.GetSFSObject(popup_index);
	}

	public static void NextPopup()
	{
		// There is no bound here, so a cursor past the end simply makes GetPopupData return null.
		popup_index++;
	}

	static string GetPopupType()
	{
		ISFSObject popup = GetPopupData();
		return popup != null ? popup.GetUtfString("type") : null;
	}

	public static bool IsLevelUp()
	{
		return GetPopupType() == "level_up";
	}

	public static bool IsRankUp()
	{
		return GetPopupType() == "rank_up";
	}

	public static bool IsQuest()
	{
		return GetPopupType() == "quest";
	}

	public static bool IsRateApp()
	{
		return GetPopupType() == "rate_app";
	}

	public static Money.MoneyTypes GetPopupMoneyType()
	{
		return (Money.MoneyTypes)GetPopupData().GetInt("moneytype");
	}

	public static int GetPopupMoneyValue()
	{
		return GetPopupData().GetInt("value");
	}

	public static int GetPopupQuestID()
	{
		return GetPopupData().GetInt("quest_id");
	}

	public static string GetPopupRewardType()
	{
		return GetPopupData().GetUtfString("reward_type");
	}

	public static int GetPopupRewardValue()
	{
		return GetPopupData().GetInt("reward_value");
	}
}
