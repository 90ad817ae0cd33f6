/*
 * Keeps the menu's level number and experience bar in step with the player's experience, and shows
 * a level-up reward dialog when the socket link raises its level-up event. Start draws the level
 * and subscribes; Update redraws only when the experience value differs from the cached
 * oldexperience. A level-up that arrives while the battle results menu is on top waits in a
 * coroutine until that menu is hidden or idle, and then builds the dialog. The dialog's get button
 * refreshes money and stamina, and OnDestroy removes the event handler that Start added.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Entities.Data;
using System.Collections;

public class MenuLevel : MonoBehaviour 
{
	public tk2dTextMesh       	levelMesh;
	public tk2dUIProgressBar 	levelBar;
	/// <summary>
	/// Experience value used for the last redraw; Update compares against it so the bar is
	/// recomputed only after a change.
	/// </summary>
	public int					oldexperience;
	public GameObject 			bonusDialogPrefab;
	public MenuStamina			menuStamina;
		
	void Start()
	{ 
		Calculatelevel();	
		SocketServerLink.Instance.OnLevelUp += OnLevelUp;
	}
	
	void Update()
	{
		if(Experience.Value != oldexperience)
		{
			Calculatelevel();
		}
	}
	
	/// <summary>
	/// Reads the navigator's current history entry to decide whether to show the reward now or wait
	/// for the battle results screen.
	/// </summary>
	void OnLevelUp(Money.MoneyTypes moneytype, int value)
	{	
		MenuNavigator nav = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		
		if(nav == null &&  SniperArena.APP_DEBUGMODE)
		{
			Debug.LogWarning("Cant find navigator");
			return;
		}
	
		if(nav.history[nav.pose].name == "BattleResultsMenu")
		{
			StartCoroutine(WaitForBattleResults(moneytype, value));
		}
		else
		{
			DoBonusDialog(moneytype, value);
		}			
	}

	/// <summary>
	/// Polls once per frame until the results menu object is inactive or its state is idle, so the
	/// dialog does not open over the results animation.
	/// </summary>
	IEnumerator WaitForBattleResults(Money.MoneyTypes moneytype, int value)
	{
		MenuBattleResults battleResults = FindObjectOfType(typeof(MenuBattleResults)) as MenuBattleResults;
		bool continueloop = true;
		while(continueloop)
		{
			if(!battleResults.gameObject.activeSelf)
			{
				continueloop = false;			
			}
			else
			{
				continueloop = battleResults.state == MenuBattleResults.States.idle ? false : true;
			}
			yield return new WaitForEndOfFrame();		
		}			
		
		DoBonusDialog(moneytype, value);
	}

	public void DoBonusDialog(Money.MoneyTypes moneytype, int value)
	{		
		BonusDialog dialog = CreateBonusDialog
		(
			Localization.GetTranslationForWord(Localization.GetWord("REWARD_HEADER_LEVELUP")), 
			Localization.GetTranslationForWord(Localization.GetWord("REWARD_TEXT_LEVELUP")), 
			Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")), 
			Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE"))
		);
		dialog.SetBonusValue(moneytype, value);
		dialog.Show();
		// Subscribing here means each dialog instance gets its own click handler; BonusClick finds
		// the dialog again from the clicked button.
		dialog.getButton.OnClickUIItem += BonusClick;

		
		
		dialog.facebookButton.gameObject.AddComponent<FacebookLevelUpShare>();
		dialog.facebookButton.OnClickUIItem += OnFacebookClick;
		if (FB.IsInitialized) {
            // Reports the level computed from the current experience, so it is the new level once
            // experience has already been updated.
            FB.AppEvents.LogEvent("fb_mobile_level_achieved", Experience.GetLevel(Experience.Value));
        }

	}
	
	void BonusClick(tk2dUIItem item)
	{
		// The clicked button sits two levels below the object that holds BonusDialog, so this path
		// depends on the prefab's hierarchy.
		BonusDialog dialog = item.transform.parent.parent.GetComponent<BonusDialog>();
		dialog.Hide();
		
		// After the reward is taken, money and stamina are re-requested and the stamina widget is
		// redrawn with the current stored values.
		SocketServerLink.Instance.CheckMoney();
		menuStamina.OnStaminaUpdate(Stamina.maxValue, Stamina.lastusingtime, Stamina.facebooktime);
		SocketServerLink.Instance.StaminaChecker();	
		
		Sounds.menu.PlaySound("get_money");
	}
	
	void Calculatelevel()
	{	
		int level = Experience.GetLevel(Experience.Value);
			
		// Clamps to the last threshold so a player past the final level still indexes inside
		// Experience.levels.
		int		nextlevel = level;
		if(nextlevel >= Experience.levels.Length)
			nextlevel = Experience.levels.Length - 1;
		// Fraction of the way from the previous threshold to the next one; for example thresholds
		// 600 and 1000 with experience 800 give 1 - 200/400 = 0.5.
		float	barvalue = 1F - (float)(Experience.levels[nextlevel] - Experience.Value) / (float)(Experience.levels[nextlevel] - Experience.levels[nextlevel - 1]);
	
		UpdateLevel(level);
		
		levelBar.Value = barvalue;
		
		oldexperience = Experience.Value;	
		
			
	}
	
	void UpdateLevel(int value)
	{
		levelMesh.text = value.ToString();
		levelMesh.Commit();
	}
	
	BonusDialog CreateBonusDialog(string header, string subheader, string getbuttonText, string facebookButtonText)
	{		
		GameObject go = (GameObject)Instantiate(bonusDialogPrefab);
		// Parents the dialog to the dialog camera's center point and zeroes its local position so
		// it appears centered.
		go.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		go.transform.localPosition = Vector3.zero;	
		
		BonusDialog dialog = go.GetComponent<BonusDialog>();
		dialog.SetHeader(header);		
		dialog.SetSubHeader(subheader);
		dialog.SetGetButtonText(getbuttonText);
		dialog.SetFacebookButtonText(facebookButtonText);		
		return dialog;
	}
	
	void OnDestroy()
	{
		SocketServerLink.Instance.OnLevelUp -= OnLevelUp;
	}

	private void OnFacebookClick(tk2dUIItem item)
	{
		Sounds.gameMenu.PlaySound("share");
	}	
}
