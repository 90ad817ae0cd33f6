/*
 * Shows a one-time "new item unlocked" dialog for each weapon, helmet and tuning whose rank point
 * requirement is crossed by a rank point increase reported by the server. Each check compares
 * against the total recorded before the increase, and a PlayerPrefs flag per item keeps the dialog
 * from repeating.
 */
using UnityEngine;

public class ItemOpenedNotificator : MonoBehaviour
{
	private const string ITEM_OPEN_KEY = "ITEM_OPEN_";
	private const int ITEM_OPEN_SHOWED = 1;
	/// <summary>
	/// Rank point total after the last handled increase; an item counts as newly unlocked when its
	/// requirement lies above this value and at or below the current total.
	/// </summary>
	private int m_oldRankPointValue;
	void Start () 
	{
		m_oldRankPointValue = Rankpoints.Value;
		SocketServerLink.GetServer().OnRankpointsUp += OnRankpointsUp;
	}

	private void OnDestroy()
	{
		SocketServerLink.GetServer().OnRankpointsUp -= OnRankpointsUp;
		m_oldRankPointValue = Rankpoints.Value;
	}
	
	private void OnRankpointsUp(Money.MoneyTypes moneytype, int value)
	{
		CheckWeapons();
		CheckHelmets();
		CheckCamo();
		// Updated only after all three checks, so they all compare against the same old total.
		m_oldRankPointValue = Rankpoints.Value;
	}

	private void CheckWeapons()
	{
		foreach(Weapon w in Weapons.weapons)
		{
			// Example: the old total is 100 and the new one is 250; a requirement of 200
			// qualifies, 100 was already reached and 300 is not reached yet.
			if(w != null && w.rankpoints_required <= Rankpoints.Value && w.rankpoints_required > m_oldRankPointValue)
			{
				string key = ITEM_OPEN_KEY + w.DefaultName;
				// The key is the prefix plus the item name; the default of 0 means no dialog has
				// been shown yet, and setting 1 marks it as shown for good.
				if(PlayerPrefs.GetInt(key, 0) == 0)
				{
					PlayerPrefs.SetInt(key, ITEM_OPEN_SHOWED);
					MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
					message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("NEW_ITEM_UNLOCKED_HEADER")));
					message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_WEAPON_UNLOCKED")));
					message.Show();
				}
			}
		}
	}
	private void CheckHelmets()
	{
		foreach(Helmet h in Helmets.helmets)
		{
			if(h != null && h.rankpoints_required <= Rankpoints.Value && h.rankpoints_required > m_oldRankPointValue)
			{
				string key = ITEM_OPEN_KEY + h.DefaultName;
				if(PlayerPrefs.GetInt(key, 0) == 0)
				{
					PlayerPrefs.SetInt(key, ITEM_OPEN_SHOWED);
					MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
					message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("NEW_ITEM_UNLOCKED_HEADER")));
					message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_HELMET_UNLOCKED")));
					message.Show();
				}
			}
		}
	}
	private void CheckCamo()
	{
		foreach(Tunings.Tuning t in Tunings.tunings)
		{
			if(t != null && t.rankpoints_required <= Rankpoints.Value && t.rankpoints_required > m_oldRankPointValue)
			{
				// Tunings are keyed by their tuning type rather than by a name.
				string key = ITEM_OPEN_KEY + t.tuningType;
				if(PlayerPrefs.GetInt(key, 0) == 0)
				{
					PlayerPrefs.SetInt(key, ITEM_OPEN_SHOWED);
					MessageGirl02Dialog message = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
					message.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("NEW_ITEM_UNLOCKED_HEADER")));
					message.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_HELMET_UNLOCKED")));
					message.Show();
				}
			}
		}
	}
}
