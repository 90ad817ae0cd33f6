/*
 * Shows one squad's roster page: header stats, description, one row per member, and a join button
 * whose label and state follow the player's relation to that squad. On enable it asks
 * SocketServerLink for the squad named by MenuSquad.squadID. OnSquadDataOk then runs On, which
 * clears the rows; after a short delay OnGetSquadInfo stores the squad in the static squad field,
 * which the diplomacy page reads, and builds the page. Update sets the join, info and buy-slots
 * buttons again each frame from that stored squad and SAUser. Buying slots charges crystals, sends
 * the expand request and reloads through OnEnable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuSquadPlayers : MonoBehaviour {
	
	/// <summary>
	/// Chooses tournament or weekly points for the header and tells each member row whether
	/// tournament mode is on.
	/// </summary>
	public MenuSquad.Sections section;
	public tk2dSprite SquadEmblem;
	public tk2dTextMesh PlayerCountTextMesh;
	public tk2dTextMesh OnlineCountTextMesh;
	public tk2dTextMesh SquadNameTextMesh;
	public tk2dTextMesh SquadMembershipTextMesh;
	public tk2dTextMesh SquadWeeklyPointsTextMesh;
	public tk2dTextMesh SquadPointsTextMesh;
	public GameObject squadJoinButton;
	public tk2dUIItem buySlotsButton;
	public tk2dTextMesh squadDesc;
	[SerializeField]
	tk2dSlicedSprite m_squadJoinButtonBack;
	public GameObject squadJoinButtonGlow;
	public GameObject squadInfoButton;
	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject playerPrefab;
	public GameObject seperatorPrefab;
	public tk2dUIScrollableArea scroll;
	private bool inprocess = false;

	public tk2dTextMesh squadJoinText;

	[HideInInspector]
	public int squadID = -1;
	/// <summary>
	/// The player's status within the displayed squad, read from its member list. It keeps the
	/// value from the last load if the player is not a member.
	/// </summary>
	private int userStatus;
	/// <summary>
	/// Static, so it outlives this panel and holds the last loaded squad for other menus. Update
	/// reads it even before a new visit's first load.
	/// </summary>
	public static Squad squad;

	void Awake(){
		// Replaces any inspector value with the first text mesh found under the join button.
		squadJoinText = squadJoinButton.GetComponentInChildren<tk2dTextMesh>();
		buySlotsButton.OnClick += BuySlots;
	}
	void BuySlots()
	{
		YesNoDialog dialog = DialogCamera.Instance.CreateDailog <YesNoDialog> ();
		dialog.resources = true;
		// The price shown is ServerData.EXPAND_SQUAD_COST, and the message pairs a literal 5 with
		// the slots word.
		dialog.crystalsValue.text = ServerData.EXPAND_SQUAD_COST.ToString ();
		dialog.Init (Localization.GetTranslationForWord (Localization.GetWord ("SQUAD_SLOTS_BUY")), "5 "+Localization.GetTranslationForWord(Localization.GetWord("SQUAD_SLOTS")), () => {
			SquadExpand();
		}, null);
		dialog.Show ();
	}
	void SquadExpand()
	{
		// Only when Money.Pay succeeds is the expand request sent and the page reloaded through
		// OnEnable, whose remove-then-add subscriptions keep one handler per event. A failed
		// payment opens the not-enough-crystals screen.
		if (Money.Pay(ServerData.EXPAND_SQUAD_COST, Money.MoneyTypes.Crystals))
		{
			SocketServerLink.Instance.SquadExpand(squadID);
			OnEnable();
		}
		else
		{
			MenuNotEnoughMoney.Instance.NotEnoughCrystals();
		}
	}
	void OnEnable(){				
		loadinggo.SetActive(true);
		contentgo.SetActive(false);		
		// Only a positive MenuSquad.squadID sends a request. Otherwise squadID keeps its value and
		// no load starts here.
		if(MenuSquad.squadID>0){
			squadID = MenuSquad.squadID;
			SocketServerLink.Instance.SquadGetData(squadID);
		}
		SocketServerLink.Instance.OnSquadDataOk -= On;
		SocketServerLink.Instance.OnSquadDataOk += On;
		SocketServerLink.Instance.OnSquadError -= OnError;
		SocketServerLink.Instance.OnSquadError += OnError;
	}
	public void On(Squad squad){
		Reset();
		StartCoroutine(GetSquadInfo(squad));
	}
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
		inprocess = false;
		SocketServerLink.Instance.OnSquadDataOk -= On;
		SocketServerLink.Instance.OnSquadError -= OnError;
	}
	
	IEnumerator GetSquadInfo(Squad otherSquad = null) {
		if(!inprocess){
			inprocess = true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			OnGetSquadInfo(otherSquad);	
		}
	}
	
	void OnGetSquadInfo(Squad  otherSquad = null)
	{

		int i = 0;
		// Uses the player's own squad when no ID was set, or the arriving squad when its ID
		// matches. Otherwise it returns early and clears inprocess so the next response can
		// rebuild.
		if (squadID == -1 && SAUser.squad != null)
		{
			squad = SAUser.squad;
		}
		else if (otherSquad != null && squadID == otherSquad.id)
		{
			squad = otherSquad;
		}
		else
		{
			inprocess = false;
			return;
		}
		// Stops at the player's own entry. If none matches, userStatus is left unchanged.
		foreach (SquadMember member in squad.members)
		{
			if (member.user_id == SAUser.USER_DB_ID)
			{
				userStatus = member.status;
				break;
			}
		}
		
		GameObject playerGO2 = Instantiate(seperatorPrefab) as GameObject;
		playerGO2.SetActive(true);
		playerGO2.transform.parent = scroll.contentContainer.transform;
		playerGO2.transform.localPosition = new Vector3(0, -17.74453f, -1f);
		
		foreach(SquadMember member in squad.members){
			GameObject playerGO = Instantiate(playerPrefab) as GameObject;
			playerGO.transform.parent = scroll.contentContainer.transform;
			playerGO.transform.localPosition = new Vector3(0, i*99.9f*(-1), 0);			
			SquadPlayerElement element = playerGO.GetComponent<SquadPlayerElement>();
			i++;
			element.LoadingGO = loadinggo;
			// Each row gets the member, the player's status, its 1-based number and the tournament
			// flag, and shares this panel's loading object.
			element.Init(member, userStatus, i,section == MenuSquad.Sections.tournament);
		}
		
		SquadEmblem.gameObject.SetActive(true);
		SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[squad.emblem_id].name);
		// Reads as the players word, then the member count, then the counter format filled with an
		// empty first argument and max_members.
		PlayerCountTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TOTAL_SQUAD_PLAYERS")) + " "+ squad.members.Count +" "+String.Format(Localization.GetTranslationForWord(Localization.GetWord("ACHIVEMENT_COUNTER")),string.Empty, squad.max_members);
		OnlineCountTextMesh.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("ONLINE")), squad.GetOnlineMembersCount());
		SquadNameTextMesh.text = squad.name;
		SquadMembershipTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord(squad.GetStatusText()));
		// Tournament mode shows t_rankpoints; every other section shows week_rankpoints.
		if (section == MenuSquad.Sections.tournament)
		{
		SquadWeeklyPointsTextMesh.text = squad.t_rankpoints.ToString();
		}
		else
		{
			SquadWeeklyPointsTextMesh.text = squad.week_rankpoints.ToString();
		}
		SquadPointsTextMesh.text = squad.rankpoints.ToString();
		squadDesc.text = squad.description;
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);		
		
		if(i>0){
			scroll.ContentLength = scroll.MeasureContentLength();
			scroll.Value = 1;
			scroll.contentContainer.transform.localPosition = new Vector3(0,0,0);		
		}
		
		inprocess = false;
	}
	void Update () {
		// Reads the join button's state before this frame's changes below, so the info button
		// follows one frame behind.
		squadInfoButton.SetActive(!squadJoinButton.activeSelf);
		buySlotsButton.gameObject.SetActive(false);
		// Buy slots appears only on the player's own squad while max_members is under 50.
		if (squad != null && SAUser.squad_id == squad.id)
		{
			buySlotsButton.gameObject.SetActive(squad.max_members < 50);
		}
		// The join button is hidden when no squad is loaded or when the player is already in one
		// (squad_id not 0).
		if(squad==null || SAUser.squad_id!=0){
			squadJoinButton.SetActive(false);
		}else{
			squadJoinButton.SetActive(true);
			squadJoinButtonGlow.SetActive(true);
			var button = squadJoinButton.GetComponent<tk2dUIItem>();
            button.enabled = true;
			// Checks run in order, so a full squad shows as full even with a pending invite.
			// Statuses 1 and 0 differ only in the label for a new request, and any other status
			// reads as closed. Each disabled state uses the inactive sprite, drops the glow and
			// turns off the tk2dUIItem.
			if(squad.members.Count == squad.max_members){
                m_squadJoinButtonBack.SetSprite("BtnUnactive");
				squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_IS_FULL"));
				squadJoinButtonGlow.SetActive(false);
				button.enabled = false;
			} else if(SAUser.HasInvite(squad.id)){
                m_squadJoinButtonBack.SetSprite("BtnOrange");
				squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_ACCEPT_INVITE"));
			}else if(squad.status==1){
				if(SAUser.HasRequest(squad.id)){
                    m_squadJoinButtonBack.SetSprite("BtnUnactive");
					squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REQUEST_SENT"));
					squadJoinButtonGlow.SetActive(false);
					button.enabled = false;
				}else{
                    m_squadJoinButtonBack.SetSprite("BtnOrange");
					squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_JOIN_PUBLIC"));
				}
			}else if(squad.status==0){
				if(SAUser.HasRequest(squad.id)){
                    m_squadJoinButtonBack.SetSprite("BtnUnactive");
					squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_REQUEST_SENT"));
					squadJoinButtonGlow.SetActive(false);
					button.enabled = false;
				}else{
                    m_squadJoinButtonBack.SetSprite("BtnOrange");
					squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_SEND_REQUEST"));
				}
			}else{
                m_squadJoinButtonBack.SetSprite("BtnUnactive");
				squadJoinText.text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_IS_CLOSED"));
				squadJoinButtonGlow.SetActive(false);
				button.enabled = false;
			}
		}
	}
	/// <summary>
	/// Runs for any OnSquadError raised while the panel is enabled.
	/// </summary>
	void OnError(){
		MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog <MessageGirl02Dialog>();
		dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_JOIN_ERROR_HEADER")));
		dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_JOIN_ERROR_TEXT")));
		dialog.Show();
	}
}
