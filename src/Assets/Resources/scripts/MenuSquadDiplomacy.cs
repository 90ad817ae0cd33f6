/*
 * Shows a squad's alliance standing and the squads listed in its alliance. It offers buttons to
 * invite a squad, dismiss a member or leave, and to open the squad whose ID is the alliance ID. On
 * enable, ResetDiplomacy takes the squad stored by MenuSquadPlayers and asks SocketServerLink for
 * diplomacy data; it also sets the first visibility of the invite and dismiss buttons. When
 * OnSquadDiplomacyOk fires, On clears the rows, and GetSquadInfo, after a short delay, calls
 * OnGetSquadInfo. That method reads SAUser.diplomacy, builds one row per entry and fills the
 * status texts. Invite and break results return through OnSquadAllianceOk, which runs
 * ResetDiplomacy again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuSquadDiplomacy : MonoBehaviour {

	public tk2dSprite SquadEmblem;
	public tk2dTextMesh allianceStatusTextMesh;
	public tk2dTextMesh allianceNameTextMesh;
	public tk2dUIItem allianceLeaderButton;
	public tk2dUIItem allianceInviteButton;
	public tk2dUIItem allianceDismissButton;
	public tk2dTextMesh allianceDismissText;
	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject playerPrefab;
	public GameObject seperatorPrefab;
	public tk2dUIScrollableArea scroll;
	private bool inprocess = false;	
	/// <summary>
	/// The player's status in their own squad. Only 4 unlocks the invite and dismiss actions. It
	/// keeps its old value when the player has no squad.
	/// </summary>
	private int userStatus;
	
	[HideInInspector]
	public int squadID = -1;		
	/// <summary>
	/// Shared by every instance and reassigned from MenuSquadPlayers.squad in ResetDiplomacy, so it
	/// holds the squad the players page last loaded.
	/// </summary>
	public static Squad squad;
	/// <summary>
	/// Cleared once an entry for a third squad has status 1. Rows built after that lose their
	/// invite option, while rows built before keep theirs.
	/// </summary>
	private bool noInviteAccepted = true;

	void Awake()
	{
		allianceLeaderButton.OnClick += AllianceLeaderOnClick;
		allianceInviteButton.OnClick += AllianceInviteOnClick;
		allianceDismissButton.OnClick += AllianceDismissOnClick;
	}

	void OnDestroy()
	{
		allianceLeaderButton.OnClick -= AllianceLeaderOnClick;
		allianceInviteButton.OnClick -= AllianceInviteOnClick;
		allianceDismissButton.OnClick -= AllianceDismissOnClick;
	}
	void AllianceInviteOnClick()
	{
		if (userStatus == 4)
		{
			SocketServerLink.Instance.SquadAllianceInvite(squadID);
			// Handlers are attached after the request is sent. Each is removed first, so repeated
			// clicks leave one subscription per event.
			SocketServerLink.Instance.OnSquadAllianceOk -= OnSquadAllianceOk;
			SocketServerLink.Instance.OnSquadAllianceOk += OnSquadAllianceOk;
			SocketServerLink.Instance.OnSquadAllianceError -= OnSquadAllianceError;
			SocketServerLink.Instance.OnSquadAllianceError += OnSquadAllianceError;
		}
		else
		{
			MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
			dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")));
			dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_INVITE_MESSAGE_NOT_COMMANDER")));
			dialog.Show();
		}
	}

	void AllianceDismissOnClick()
	{
		if (userStatus == 4)
		{
			// When the player's squad and the viewed squad share an alliance, the dialog asks
			// about leaving; otherwise it names the viewed squad. Yes leads to AllianceDismiss in
			// both cases, and the second callback is null.
			if (SAUser.squad.alliance_id > 0 && SAUser.squad.alliance_id == squad.alliance_id)
			{
				YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
				dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("LEAVE_ALLIANCE_DIALOG")), () =>
				{
					AllianceDismiss();
				}, null);
				dialog.Show();
			}
			else
			{
				YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
				dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_DISMISS_MESSAGE_1")) + " " + squad.name + " " + Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_DISMISS_MESSAGE_2")), () =>
				{
					AllianceDismiss();
				}, null);
				dialog.Show();
			}
		}
		else
		{
			MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
			dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")));
			dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_DISMISS_MESSAGE_NOT_COMMANDER")));
			dialog.Show();
		}
	}

	void AllianceDismiss()
	{
		// Chooses the squad to break off. If the player's squad ID equals the viewed squad's
		// alliance ID, the viewed squad is named; otherwise its alliance ID is. Example: player
		// squad 7 viewing squad 12 with alliance 7 sends 12; viewing a squad whose alliance is 9
		// sends 9.
		if (SAUser.squad_id == squad.alliance_id)
		{
			SocketServerLink.Instance.SquadAllianceBreak(squadID);
		}
		else
		{
			SocketServerLink.Instance.SquadAllianceBreak(squad.alliance_id);
		}
		SocketServerLink.Instance.OnSquadAllianceOk -= OnSquadAllianceOk;
		SocketServerLink.Instance.OnSquadAllianceOk += OnSquadAllianceOk;
		SocketServerLink.Instance.OnSquadAllianceError -= OnSquadAllianceError;
		SocketServerLink.Instance.OnSquadAllianceError += OnSquadAllianceError;
	}

	void AllianceLeaderOnClick()
	{
		// Reads the squad loaded by the players page, so that page must have loaded one first.
		if (MenuSquadPlayers.squad.alliance_id > 0)
		{
			// prev_squadID is set only while it is still 0, so a chain of jumps keeps the first
			// squad the player came from.
			if (MenuSquad.prev_squadID == 0)
			{
				MenuSquad.prev_squadID = MenuSquad.squadID;
			}
			MenuSquad.squadID = MenuSquadPlayers.squad.alliance_id;
			MenuNavigator menu = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			// Requires a GameObject named SquadMenu carrying MenuElements in the scene.
			MenuElements me = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
			menu.SetNextmenu(me);
		}
	}

	void OnSquadAllianceOk()
	{
		// Reloads the page after a successful invite or break.
		ResetDiplomacy();
	}

	void OnSquadAllianceError()
	{
	}
	public void ResetDiplomacy()
	{
		// Relies on MenuSquadPlayers.squad having been loaded, since its fields are read below.
		squad = MenuSquadPlayers.squad;
		loadinggo.SetActive(true);
		contentgo.SetActive(false);
		if (MenuSquad.squadID > 0)
		{
			squadID = MenuSquad.squadID;
			// The request key depends on standing. An alliance member asks by alliance_id, a squad
			// with a pending alliance asks by pending_alliance_id, and any other squad asks by its
			// own ID.
			if (squad.IsAllianceMember())
			{
				SocketServerLink.Instance.SquadGetDiplomacy(squad.alliance_id);
			}
			else if (squad.pending_alliance_id > 0)
			{
				SocketServerLink.Instance.SquadGetDiplomacy(squad.pending_alliance_id);
			}
			else
			{
				SocketServerLink.Instance.SquadGetDiplomacy(squadID);
			}
		}
		// Removing before adding leaves exactly one On subscription however often this runs.
		// OnDisable removes it.
		SocketServerLink.Instance.OnSquadDiplomacyOk -= On;
		SocketServerLink.Instance.OnSquadDiplomacyOk += On;

		// Invite shows only when the player's squad may lead an alliance and is either a leader or
		// free, and the viewed squad is free and is not the player's own. OnGetSquadInfo only ever
		// hides these two buttons, so this sets their upper limit.
		allianceInviteButton.gameObject.SetActive(SAUser.squad != null && (SAUser.squad.IsAllianceLeader() || SAUser.squad.IsFreeFromAlliance()) &&
			(squad.IsFreeFromAlliance() && SAUser.squad != squad) && SAUser.squad.CanBeLeaderOfAlliance());

		// Dismiss shows when the player's squad leads the viewed squad's alliance, or when the
		// player is in an alliance and is viewing their own squad.
		allianceDismissButton.gameObject.SetActive(SAUser.squad != null && ((SAUser.squad.IsAllianceLeader() && SAUser.squad_id == squad.alliance_id) || (SAUser.squad.alliance_id > 0 && SAUser.squad == squad)));
		if (SAUser.squad != null && SAUser.squad.alliance_id > 0 && SAUser.squad.alliance_id == squad.alliance_id)
		{
			allianceDismissText.text = Localization.GetTranslationForWord(Localization.GetWord("LEAVE_SQUAD"));
		}
		else
		{
			allianceDismissText.text = Localization.GetTranslationForWord(Localization.GetWord("DISMISS_MEMBER"));
		}

		
	}
	void OnEnable(){	
		ResetDiplomacy();
	}
	public void On(){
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
		SocketServerLink.Instance.OnSquadDiplomacyOk -= On;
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
	
	void OnGetSquadInfo(Squad otherSquad = null)
	{
		noInviteAccepted = true;
		int i = 0;
		// Picks the squad to draw: the player's own when no squad ID was set, or the passed squad
		// when its ID matches. Any other case returns early and clears inprocess so a later
		// response can rebuild.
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
		if (SAUser.squad != null)
		{
			userStatus = SAUser.squad.FindMember((int)SAUser.USER_DB_ID).status;
		}
		// A player whose status is not 4, or a viewed squad with a pending alliance, gets neither
		// button.
		if (userStatus != 4 || squad.pending_alliance_id > 0)
		{
			allianceInviteButton.gameObject.SetActive(false);
			allianceDismissButton.gameObject.SetActive(false);
		}
		
		GameObject playerGO2 = Instantiate(seperatorPrefab) as GameObject;
		playerGO2.SetActive(true);
		playerGO2.transform.parent = scroll.contentContainer.transform;
		playerGO2.transform.localPosition = new Vector3(0, -17.74453f, -1f);
		
		// For each entry, the player's own squad hides dismiss with status 3 and hides invite with
		// any other status. The viewed squad hides dismiss with status 3. Any other squad with
		// status 1 hides invite and clears noInviteAccepted.
		foreach (SquadAlliance ally in SAUser.diplomacy.alliances)
		{
			if (ally.squad_id == SAUser.squad_id)
			{
				if (ally.status == 3)
				{
					allianceDismissButton.gameObject.SetActive(false);
				}
				else
				{
					allianceInviteButton.gameObject.SetActive(false);
				}
			}
			else
			{
				if (ally.squad_id == squad.id)
				{
					if (ally.status == 3)
					{
						allianceDismissButton.gameObject.SetActive(false);
					}
				}
				else
				{
					if (ally.status == 1)
					{
						noInviteAccepted = false;
						allianceInviteButton.gameObject.SetActive(false);
					}
				}
			}
			GameObject playerGO = Instantiate(playerPrefab) as GameObject;
			playerGO.transform.parent = scroll.contentContainer.transform;
			// Rows stack 99.9 units apart from y = 0. i is raised before Init, so rows are
			// numbered from 1.
			playerGO.transform.localPosition = new Vector3(0, i * 99.9f * (-1), 0);
			SquadDiplomacyElement element = playerGO.GetComponent<SquadDiplomacyElement>();
			i++;
			// The row's invite option needs all of these: status 4, the viewed squad being the
			// player's own, free and with no pending alliance, no earlier status-1 entry from
			// another squad, and an entry that is not the leader.
			element.Init(ally, i, noInviteAccepted && userStatus == 4 && squad.IsFreeFromAlliance() && SAUser.squad_id == MenuSquad.squadID && squad.pending_alliance_id == 0 && !ally.is_leader);
		}
		
		// The emblem and alliance name appear only for a squad in an alliance or with one pending.
		SquadEmblem.gameObject.SetActive(!squad.IsFreeFromAlliance() || squad.pending_alliance_id > 0);
		allianceNameTextMesh.gameObject.SetActive(!squad.IsFreeFromAlliance() || squad.pending_alliance_id > 0);
		if (!squad.IsFreeFromAlliance() && squad.pending_alliance_id == 0) // squad's alliance is ok
		{
			// The ^C sequences are inline color codes for the tk2d text mesh, so the squad name
			// stands in its own color.
			allianceStatusTextMesh.text = "^C666666FF" + Localization.GetTranslationForWord(Localization.GetWord("MENU_MAIN_SQUAD")) + " ^Cbbc5c8FF" + squad.name + "^C666666FF " 
				+ Localization.GetTranslationForWord(Localization.GetWord("IN_ALLIANCE"));
			SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[squad.alliance_emblem_id].name);
			allianceNameTextMesh.text = squad.alliance_name;
		}
		else if (squad.pending_alliance_id > 0)
		{
			allianceStatusTextMesh.text = "^C666666FF" + Localization.GetTranslationForWord(Localization.GetWord("MENU_MAIN_SQUAD")) + " ^Cbbc5c8FF" + squad.name + "^C666666FF " 
				+ Localization.GetTranslationForWord(Localization.GetWord("PENDING_ALLIANCE"));
			// A pending alliance takes its emblem and name from SAUser.diplomacy rather than from
			// the squad.
			SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[SAUser.diplomacy.alliance_emblem_id].name);
			allianceNameTextMesh.text = SAUser.diplomacy.alliance_name;
		}
		else // squad is free from alliance
		{
			allianceStatusTextMesh.text = "^C666666FF" + Localization.GetTranslationForWord(Localization.GetWord("MENU_MAIN_SQUAD")) + " ^Cbbc5c8FF" + squad.name + "^C666666FF " 
				+ Localization.GetTranslationForWord(Localization.GetWord("NOT_IN_ALLIANCE"));
		}
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);		
		
		// The scroll is reset only when at least one row was built.
		if(i>0){
			scroll.ContentLength = scroll.MeasureContentLength();
			scroll.Value = 1;
			scroll.contentContainer.transform.localPosition = new Vector3(0,0,0);		
		}		
		inprocess = false;
	}
}
