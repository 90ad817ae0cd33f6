/*
 * Shows the player's rank points as a formatted number, a localized uppercase title and a badge
 * sprite. Update refreshes the display whenever Rankpoints.Value differs from the last value it
 * saw. Start subscribes to the server link's rank-points-up event and OnDestroy unsubscribes from
 * it. When that event fires, a bonus dialog is shown at once, unless the navigator's current
 * history entry is the battle results menu. In that case a coroutine waits until that menu is
 * inactive or idle before showing the dialog.
 */
using UnityEngine;
using System.Collections;

public class MenuRankpoints : MonoBehaviour {

	public tk2dTextMesh numbersMesh;
	public tk2dTextMesh titleMesh;
	public tk2dSprite badje;
	
	/// <summary>
	/// Last value Update saw. It starts at 0, so a nonzero balance is redrawn once more on the
	/// first Update even though Start already drew it.
	/// </summary>
	private int oldrankpoints;
	
	public GameObject bonusDialogPrefab;
	
	void Start()
	{
		CalculateRankproints();
		SocketServerLink.Instance.OnRankpointsUp += OnRankpointsUp;
	}
	
	void Update()
	{
		if(Rankpoints.Value!=oldrankpoints)
		{
			CalculateRankproints();
			oldrankpoints=Rankpoints.Value;
		}
	}
	
	private void OnRankpointsUp(Money.MoneyTypes moneytype,int value)
	{
		// Found by a scene search on each event. If no navigator exists, the reward dialog is not
		// shown at all.
		var navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;

		if(navigator == null)
		{
			if(SniperArena.APP_DEBUGMODE)
				Debug.LogWarning("Cant find navigator");
			
			return;
		}
			
		// ïðîâåðêà íà ïîðÿäîê ïîêàçà îêîí - áàëû ðàíêà ìîãóò ïðèéòè âîâðåìÿ áîåâ, â òàêîì ñëó÷àå íàäî æäàòü, ïîêà ðåçóëüòàòû áîÿ 
		// íå çàêðîåòñÿ. Íå ïðîíèêàòü æå òóäà.
		bool waitforreslult = navigator.history[navigator.pose].name == "BattleResultsMenu";

		// Only the entry at navigator.pose is checked; any other menu shows the dialog
		// immediately.
		if(waitforreslult)
		{
			StartCoroutine(WaitForBattleResults(moneytype,value));
		}
		else
		{
			DoBonusDialog(moneytype,value);
		}
	}
	
	IEnumerator WaitForBattleResults(Money.MoneyTypes moneytype,int value)
	{
		// Looked up once, before the loop. The loop ends when that object is inactive or its state
		// is idle. Because the check runs before each end-of-frame yield, the dialog appears one
		// frame after the condition is met.
		var battleResults = FindObjectOfType(typeof(MenuBattleResults)) as MenuBattleResults;
		//Òîëüêî âî âðåìÿ îòîáðàæåíèÿ ðåçóëüòàòînâ íóæíî îæèäàòü
		bool continueloop=true;
		
		while(continueloop)
		{
			if(!battleResults.gameObject.activeSelf)
			{
				continueloop=false;
			}
			else
			{
				continueloop = battleResults.state == MenuBattleResults.States.idle ? false : true;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		DoBonusDialog(moneytype,value);
	}
	
	public void DoBonusDialog(Money.MoneyTypes moneytype,int value)
	{
		// Each of the four strings is first resolved through GetWord and then translated.
		var bonusDialog = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("REWARD_HEADER_RANKPOINTSUP")),Localization.GetTranslationForWord(Localization.GetWord("REWARD_TEXT_RANKPOINTSUP")),Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
		bonusDialog.SetBonusValue(moneytype,value);
		bonusDialog.Show();
		
		// Handlers are attached to each new dialog instance. BonusClick finds its dialog from the
		// clicked item, so one handler serves every dialog.
		bonusDialog.getButton.OnClickUIItem += BonusClick;
		
		// The share behaviour lives in the added FacebookRankUpShare component; OnFacebookClick
		// only plays a sound.
		bonusDialog.facebookButton.gameObject.AddComponent<FacebookRankUpShare>();
		bonusDialog.facebookButton.OnClickUIItem += OnFacebookClick;
	}
	
	private void BonusClick(tk2dUIItem item)
	{
		// Relies on the get button sitting exactly two levels below the BonusDialog object.
		var bonusDialog = item.transform.parent.parent.GetComponent<BonusDialog>();
		bonusDialog.Hide();
		//Ïðîâåðÿåì çàçíà÷åíèÿ âàëþò
		SocketServerLink.Instance.CheckMoney();
		Sounds.menu.PlaySound("get_gems");
	}
	
	public void CalculateRankproints()
	{
		UpdateNumbers(Rankpoints.Value);
		UpdateTitle(Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(Rankpoints.Value))).ToUpper());
		badje.SetSprite(Title.GetImageName(Rankpoints.Value));
	}
	
	private void UpdateNumbers(int value)
	{
		// The "n" format with Util's number format adds group separators and decimals as that
		// format defines.
		numbersMesh.text = value.ToString("n",Util.GetNumberFormat());
		numbersMesh.Commit();
	}
	
	private void UpdateTitle(string title)
	{
		titleMesh.text = title;
		titleMesh.Commit();
	}
	
	private BonusDialog CreateBonusDialog(string header, string subheader, string getbuttonText, string facebookButtonText)
	{
		var go = (GameObject)Instantiate(bonusDialogPrefab);
		// Parented to the DialogCamera's centerPosition, found by tag, and zeroed locally so the
		// dialog is centred there.
		go.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		go.transform.localPosition = Vector3.zero;
		
		var bonusDialog = go.GetComponent<BonusDialog>();
		bonusDialog.SetHeader(header);
		bonusDialog.SetSubHeader(subheader);
		bonusDialog.SetGetButtonText(getbuttonText);
		bonusDialog.SetFacebookButtonText(facebookButtonText);
		
		return bonusDialog;
	}
	
	void OnDestroy()
	{
		// Removes the handler so the singleton does not call into a destroyed component.
		SocketServerLink.Instance.OnRankpointsUp -= OnRankpointsUp;
	}

	private void OnFacebookClick(tk2dUIItem item)
	{
		Sounds.gameMenu.PlaySound("share");
	}
}
