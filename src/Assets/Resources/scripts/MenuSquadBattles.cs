/*
 * Shows the player's squad battle page: a header with the squad's emblem, member count, war wins
 * and name, a current-war card, and a scrolling list of past wars. Enabling the panel shows the
 * loading view, clears old rows and starts GetSquadInfo, which waits a quarter second and then
 * calls OnGetSquadInfo to rebuild everything. The same path runs again whenever SocketServerLink
 * raises OnSquadDataOk. The inprocess flag lets only one rebuild wait at a time. The war entries
 * are filled with dates, names and numbers written in the code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


public class MenuSquadBattles : MonoBehaviour
{
	
	public tk2dSprite SquadEmblem;
	public tk2dTextMesh PlayersTextMesh;
	public tk2dTextMesh WinsTextMesh;
	public tk2dTextMesh SquadNameTextMesh;
	
	public SquadWarElement	CurrentWar;
	public Transform PreviousWarsAnchor;
	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject warPrefab;
	public GameObject seperatorPrefab;
	public tk2dUIScrollableArea scroll;
	/// <summary>
	/// Set while a GetSquadInfo run is waiting, so a second call in that time does nothing.
	/// OnGetSquadInfo and OnDisable clear it.
	/// </summary>
	private bool inprocess = false;
	
	public GameObject WarRulesGO;
	public GameObject FindEnemyBlock;
	public tk2dUIItem FindEnemyButton;
	public tk2dUIItem WarRulesButton;
	public tk2dUIItem WarRulesCloseButton;
	
	[HideInInspector]
	public int squadID;	
	
	/// <summary>
	/// Upper bound on past-war rows. OnGetSquadInfo clamps its row count to this, and zero or less
	/// builds neither rows nor the separator.
	/// </summary>
	public int MaxWars = 20;

	void Awake(){
		FindEnemyButton.OnDown += FindEnemy;
		WarRulesButton.OnDown += WarRules;
		WarRulesCloseButton.OnDown += WarRulesClose;
	}
	void OnEnable(){		
		loadinggo.SetActive(true);
		contentgo.SetActive(false);		
		On();
		// OnDisable removes this handler, so each enable and disable pair adds and drops one
		// subscription.
		SocketServerLink.Instance.OnSquadDataOk += On;
		WarRulesGO.SetActive(false);
	}
	public void On(Squad squad){
		Reset();
		StartCoroutine(GetSquadInfo(squad));
	}
	public void On(){
		Reset();
		StartCoroutine(GetSquadInfo());
	}
	/// <summary>
	/// Gathers every child of the scroll content into a list before destroying any, so the loop
	/// never walks a hierarchy it is removing from.
	/// </summary>
	public void Reset(){
		List<GameObject> allChildren = new List<GameObject>();
		
		foreach (Transform child in scroll.contentContainer.transform) {
			allChildren.Add(child.gameObject);
		}
		allChildren.ForEach(child =>
		{
			UnityEngine.Object.Destroy(child);
		});
	}
	
	void OnDisable(){
		StopCoroutine ("GetSquadInfo");
		// Clearing the flag lets the next OnEnable start a fresh load even if the delayed run
		// never reached OnGetSquadInfo.
		inprocess = false;
		if(SocketServerLink.Instance!=null){
			SocketServerLink.Instance.OnSquadDataOk -= On;
		}
	}
	
	IEnumerator GetSquadInfo(Squad otherSquad = null) {
		if(!inprocess){
			inprocess = true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			// The wait lets the loading view appear before all rows are built in one go.
			yield return new WaitForSeconds(0.25f);
			OnGetSquadInfo(otherSquad);	
		}
	}
	
	void OnGetSquadInfo(Squad otherSquad = null)
	{
		int i = 0;
		// The header is filled only when the player has a squad; otherwise the texts and emblem
		// keep what they showed before.
		if(SAUser.squad!=null){
			Squad squad = SAUser.squad;
			squadID = squad.id;
			SquadEmblem.gameObject.SetActive(true);
			SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[squad.emblem_id].name);
			PlayersTextMesh.text = squad.members.Count + " "+Localization.GetTranslationForWord(Localization.GetWord("TOTAL_SQUAD_PLAYERS"));
			WinsTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TOTAL_WAR_WINS"))+": "+squad.wins;
			SquadNameTextMesh.text = squad.name;
		}
		var isCurrentWar = true;
		if(isCurrentWar){
			CurrentWar.gameObject.SetActive(true);
			// With a current war, the past-war list starts at PreviousWarsAnchor below the card;
			// without one, it moves up into the card's place.
			scroll.transform.position = PreviousWarsAnchor.position;
			// Formats day, short month name and year in the culture named by the current language,
			// then upper-cases the result. CreateSpecificCulture throws if that name is not a
			// culture .NET knows.
			string dateString = string.Format(CultureInfo.CreateSpecificCulture(Localization.currentLanguage.ToString()), "{0:dd MMM yyyy}",
				new DateTime(2014, 5, 1)).ToUpper();
			CurrentWar.Init(dateString,"ULTRA SQUAD",100,1,1,100,2,true);
		}else{
			CurrentWar.gameObject.SetActive(false);
			scroll.transform.position = CurrentWar.transform.position;
		}
		
		// Clamped to MaxWars: with the default of 20, the 30 here becomes 20.
		int currentElements = 30;		
		if(currentElements>MaxWars){
			currentElements = MaxWars;
		}
		
		if(currentElements>0){
			GameObject playerGO = Instantiate(seperatorPrefab) as GameObject;
			playerGO.transform.parent = scroll.contentContainer.transform;
			playerGO.transform.localPosition = new Vector3(338, -17.74453f, 0);
		}
		
		for(int j = 0; j<currentElements; j++){
			GameObject playerGO = Instantiate(warPrefab) as GameObject;
			playerGO.transform.parent = scroll.contentContainer.transform;
			// Rows stack downward 99.9 units apart. The third row (i = 2) sits at y = -199.8.
			playerGO.transform.localPosition = new Vector3(0, i*99.9f*(-1), 0);	
			SquadWarElement war = playerGO.GetComponent<SquadWarElement>();
			i++;
			string startDate = string.Format(CultureInfo.CreateSpecificCulture(Localization.currentLanguage.ToString()), "{0:dd MMM yyyy}",
				new DateTime(2014, 4, 15)).ToUpper();
			string endDate = string.Format(CultureInfo.CreateSpecificCulture(Localization.currentLanguage.ToString()), "{0:dd MMM yyyy}",
				new DateTime(2014, 6, 30)).ToUpper();
			// Random.Range with integer bounds excludes the upper bound, so this last flag is true
			// about half the time.
			war.Init(startDate+" - "+endDate,"ENEMY SQUAD",22,100,300,124,3,UnityEngine.Random.Range(0,2)==0);
		}
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);		
		
		if(i>0){
			// Length is measured from the new rows, and one row height is taken off when there is
			// no current-war card. Setting Value to 1 and zeroing the container position then
			// resets the scroll.
			scroll.ContentLength = scroll.MeasureContentLength();
			if(!isCurrentWar){
				scroll.ContentLength = scroll.ContentLength-99.9f;
			}
			scroll.Value = 1;
			scroll.contentContainer.transform.localPosition = new Vector3(0,0,0);		
		}		
		inprocess = false;
	}
	
	void FindEnemy(){

	}

	void WarRules(){
		WarRulesGO.SetActive(true);
	}

	void WarRulesClose(){
		WarRulesGO.SetActive(false);
	}
}
