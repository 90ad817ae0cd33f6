/*
 * Drives a Unity menu screen that either creates a squad, when the user has none, or edits the
 * current squad's name, description, membership status, minimum status and emblem. On enable it
 * shows a loading view, waits briefly, then fills the controls from SAUser.squad, and it fills
 * them again when the socket server reports data for the same squad id. Every frame, Update
 * compares the pending new* values and text fields against the current* snapshot to choose among
 * the inactive, free-save and pay-and-save buttons. Saving sends a change-data or create request
 * through SocketServerLink, and one-shot handlers subscribe and unsubscribe themselves around the
 * server's reply events.
 */
using System.Collections;
using UnityEngine;
using System.Linq;

public class MenuSquadSettings : MonoBehaviour 
{
	public tk2dSprite SquadEmblem;

	public TextInput SquadName;
	public TextInput squadDescription;

	public tk2dTextMesh MembershipTextMesh;
	public GameObject MembershipBlock;
	public tk2dUIItem MembershipSelectButton;
	public GameObject MembershipSelectGO;
	public tk2dUIItem[] MembershipButtons;
	public tk2dTextMesh[] MembershipTextMeshes;
	/// <summary>
	/// Indexed by status value, both for the selected status and for every option listed, so it
	/// needs at least as many entries as MembershipTextMeshes.
	/// </summary>
	public string[] LocalizationMembershipSettings;

	public tk2dTextMesh TerMinStatusTextMesh;
	public GameObject TerMinStatusBlock;
	public tk2dUIItem TerMinStatusSelectButton;
	public GameObject TerMinStatusSelectGO;
	public tk2dUIItem[] TerMinStatusButtons;
	public tk2dTextMesh[] TerMinStatusTextMeshes;
	public string[] LocalizationTerMinStatusSettings;

	public GameObject EmblemsBlock;
	public Transform Emblems;
	public Transform SelectedEmblem;
	public tk2dUIItem BuyEmblems;

	public tk2dUIItem SaveButton;
	public tk2dUIItem LeaveSquadButton;
	public GameObject InactiveSaveButton;
	
	public tk2dTextMesh PayAndSaveTextMesh;
	public tk2dUIItem PayAndSaveButton;
	public LocalizationTextMesh PayAndSaveLabel;
	public tk2dTextMesh errormesh;
	public tk2dTextMesh statusDescription;

	public GameObject[] Inactives;

	public GameObject loadingGO;
	public GameObject contentGO;
	
	public tk2dTextMesh nickMesh;

	/// <summary>
	/// -1 means no squad captured yet; the first loaded squad's id is kept from then on, so On
	/// reloads only for events about that squad, and SquadChangeData targets it.
	/// </summary>
	private int squadID = -1;
	
	/// <summary>
	/// Guards GetSquadInfo against overlapping loads; OnGetSquadInfo and OnDisable clear it.
	/// </summary>
	private bool inprocess = false;

	/// <summary>
	/// current* fields hold the last loaded or saved values and new* fields hold the user's pending
	/// choice; SetSaveButton compares the two each frame.
	/// </summary>
	private string currentSquadDescription;
	private string currentSquadName;
	private int currentStatus;
	private int newStatus;

	private int currentTerMinStatus;
	private int newTerMinStatus;

	private int currentEmblem;
	private int newEmblem;

	private bool saveButtonInactive;

	/// <summary>
	/// The local user's member status in the squad; it keeps its previous value when the user is
	/// not found among the members.
	/// </summary>
	private int userStatus;

	void Awake()
	{
		SaveButton.OnClick += OnSave;
		LeaveSquadButton.OnClick += OnLeaveSquadButton;

		PayAndSaveButton.OnClick += PayAndSave;
		BuyEmblems.OnClick += OnBuyEmblems;

		MembershipSelectButton.OnDown += OnMembershipButton;
		foreach(tk2dUIItem item in MembershipButtons)
			item.OnDownUIItem += OnMembershipSelected;

		TerMinStatusSelectButton.OnDown += OnTerMinStatusButton;
		foreach(tk2dUIItem item in TerMinStatusButtons)
			item.OnDownUIItem += OnTerMinStatusSelected;

		// The emblem handler goes on the first tk2dUIItem under each slot, inactive ones included,
		// so each slot needs one.
		for (int i = 0; i < Emblems.childCount; i ++)
			Emblems.GetChild(i).GetComponentsInChildren<tk2dUIItem>(true)[0].OnDownUIItem += OnEmblemSelected;
	}

    void OnEnable()
	{
		// OnEnable loads at once and subscribes to squad-data events; OnDisable undoes the
		// subscription, so the pair stays balanced.
		On();
		SocketServerLink.Instance.OnSquadDataOk += On;
	}

	/// <summary>
	/// A null squad, as passed from OnEnable, always reloads; an event squad reloads only if its id
	/// matches squadID.
	/// </summary>
	public void On(Squad squad = null)
	{
		if (squad == null || squad.id == squadID)
		{
			StartCoroutine(GetSquadInfo());
		}
	}

	void OnDisable()
	{
		StopCoroutine("GetSquadInfo");
		// Clearing the flag lets the next enable start a load even if one was pending at disable
		// time.
		inprocess = false;
		SocketServerLink.Instance.OnSquadDataOk -= On;
	}

	/// <summary>
	/// Does nothing while a load is running; otherwise it shows the loading view for 0.25 s and
	/// then fills the UI. inprocess is cleared at the end of OnGetSquadInfo.
	/// </summary>
	IEnumerator GetSquadInfo()
	{
		if (!inprocess)
		{
			inprocess = true;
			loadingGO.SetActive(true);
			contentGO.SetActive(false);

			yield return new WaitForSeconds(0.25f);

			OnGetSquadInfo();
		
			loadingGO.SetActive(false);
			contentGO.SetActive(true);
		}
	}

	/// <summary>
	/// The first branch is edit mode for an existing squad; the else branch is create mode with the
	/// emblem and description controls hidden.
	/// </summary>
	void OnGetSquadInfo()
	{
		if (SAUser.squad != null)
		{
			Squad squad = SAUser.squad;

			if(squadID == -1)
			{
				squadID = squad.id;
			}

			currentSquadDescription = squad.description;
			currentSquadName = squad.name;
			SquadName.Text = currentSquadName;
			SquadName.emptyText = string.Empty;
			squadDescription.Text = currentSquadDescription;
			
			InactiveSaveButton.SetActive(true);
			SaveButton.gameObject.SetActive(false);
			saveButtonInactive = true;

			PayAndSaveButton.gameObject.SetActive(false);
			LeaveSquadButton.gameObject.SetActive(true);

			// Setting current and new together leaves nothing counted as changed, so SetSaveButton
			// shows the inactive button.
			currentStatus = newStatus = squad.status;
			currentTerMinStatus = newTerMinStatus = squad.t_min_status;
			SetMembershipText();
			SetTerMinStatusText();
			
			foreach(SquadMember member in squad.members)
			{
				if (member.user_id == SAUser.USER_DB_ID)
				{
					userStatus = member.status;
					break;
				}
			}

			foreach(GameObject inactive in Inactives)
			{
				// Objects in Inactives are active only when the user's status is below 3.
				inactive.SetActive(userStatus < 3);
			}

			EmblemsBlock.SetActive(true);
			squadDescription.gameObject.SetActive(true);
			
			squadDescription.emptyText = Localization.GetTranslationForWord(Localization.GetWord("TEXTINPUT_EMPTY_SQUAD_DESCRIPTION"));
			
			// The highlight is parked under contentGO and hidden before being reattached below, so
			// no stale highlight stays on an old slot.
			SelectedEmblem.parent = contentGO.transform;
			SelectedEmblem.gameObject.SetActive(false);

			// Every slot starts with its MeshRenderer on and its button disabled; only owned
			// emblems are switched the other way below.
			for (int i = Emblems.childCount - 1; i >= 0; i --)
			{
				Emblems.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
				Emblems.GetChild(i).GetComponentsInChildren<tk2dUIItem>(true)[0].enabled = false;
			}

			currentEmblem = newEmblem = squad.emblem_id;
			SquadEmblem.gameObject.SetActive(true);
			// Shop.emblems is indexed by emblem id.
			SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[currentEmblem].name);

			int count = Emblems.childCount;
			Transform[] trans = new Transform[count];
			for (int i = 0; i < count; i++)
				trans[i] = Emblems.GetChild(i);
			trans = trans.OrderBy(t => int.Parse(t.name)).ToArray();

			foreach(int emblemid in squad.emblems)
			{
				// The bound lets an id through up to count + 1. With 10 slots, id 11 passes (11 -
				// 1 = 10, not > 10) and id 12 is skipped.
				if(emblemid < 1 || emblemid - 1 > count)
					continue;
				
				// Slots are matched by child name, so each slot object must be named with its
				// emblem id; the null check drops an id with no slot.
				Transform child = Emblems.FindChild(emblemid.ToString());
				if(child)
				{
					child.GetComponent<MeshRenderer>().enabled = false;

					// Index 1 relies on the slot's child order to reach the sprite that shows the
					// emblem.
					child.GetComponentsInChildren<tk2dSprite>(true)[1].SetSprite(Shop.emblems[emblemid].name);
					
					child.GetComponentsInChildren<tk2dUIItem>(true)[0].enabled = true;
					
					if (emblemid == currentEmblem)
					{
						SelectedEmblem.parent = child;
						SelectedEmblem.transform.localPosition = Vector3.zero;
						SelectedEmblem.gameObject.SetActive(true);
					}
				}
			}

			// In edit mode the paid button is priced at the rename cost and labelled as a save.
			PayAndSaveTextMesh.text = ServerData.RENAME_SQUAD_COST.ToString();
			PayAndSaveLabel.wordIndex = "SAVE_BTN";
			PayAndSaveLabel.OnRefresh();
		}
		else
		{
			SaveButton.gameObject.SetActive(false);
			LeaveSquadButton.gameObject.SetActive(false);
			PayAndSaveButton.gameObject.SetActive(true);

			InactiveSaveButton.SetActive(false);
			
			PayAndSaveTextMesh.text = ServerData.CREATE_SQUAD_COST.ToString();
			PayAndSaveLabel.wordIndex = "CREATE";
			PayAndSaveLabel.OnRefresh();
			
			SelectedEmblem.parent = contentGO.transform;
			SelectedEmblem.gameObject.SetActive(false);
			
			EmblemsBlock.SetActive(false);
			squadDescription.gameObject.SetActive(false);

			foreach(GameObject inactive in Inactives)
			{
				inactive.SetActive(false);
			}

			currentStatus = 0;
			currentTerMinStatus = 0;

			SetMembershipText();
			SetTerMinStatusText();

			SquadEmblem.gameObject.SetActive(true);

			SquadName.Text = string.Empty;
			SquadName.emptyText = Localization.GetTranslationForWord(Localization.GetWord("TEXTINPUT_EMPTY_NICKNAME"));
		}
		// Releases the guard set in GetSquadInfo.
		inprocess = false;
	}

	/// <summary>
	/// Entry 0 shows the selected status; the other entries list the remaining statuses in
	/// ascending order, skipping the selected one. Each mesh's name stores its status for
	/// OnMembershipSelected. With newStatus 1 and three meshes the names become "1", "0", "2".
	/// </summary>
	void SetMembershipText()
	{
		MembershipTextMesh.text = 
			Localization.GetTranslationForWord(Localization.GetWord(LocalizationMembershipSettings[newStatus]));
		MembershipTextMeshes[0].text = MembershipTextMesh.text;
		MembershipTextMeshes[0].name = newStatus.ToString();

		int status = 0;
		for (int i = 1; i < MembershipTextMeshes.Length; i++)
		{
			if (newStatus == status)
				status++;
			MembershipTextMeshes[i].text = Localization.GetTranslationForWord(Localization.GetWord(LocalizationMembershipSettings[status]));
			MembershipTextMeshes[i].name = status.ToString();
			status++;
		}
	}

	/// <summary>
	/// Same layout as SetMembershipText: the selected value first, then the rest in ascending
	/// order, each value stored in the mesh name.
	/// </summary>
	void SetTerMinStatusText()
	{
		TerMinStatusTextMesh.text = 
				Localization.GetTranslationForWord(Localization.GetWord(LocalizationTerMinStatusSettings[newTerMinStatus]));
		TerMinStatusTextMeshes[0].text = TerMinStatusTextMesh.text;
		TerMinStatusTextMeshes[0].name = newTerMinStatus.ToString();
		
		int status = 0;
		for (int i = 1; i < TerMinStatusTextMeshes.Length; i++)
		{
			if (newTerMinStatus == status)
				status++;
			TerMinStatusTextMeshes[i].text = Localization.GetTranslationForWord(Localization.GetWord(LocalizationTerMinStatusSettings[status]));
			TerMinStatusTextMeshes[i].name = status.ToString();
			status++;
		}
	}

	/// <summary>
	/// A name must be non-empty, at most 11 characters and contain at most one space. Equal first
	/// and last space indexes mean zero or one space: "A B C" gives 1 and 3 and fails.
	/// </summary>
	public bool CheckEnteredName()
	{
		if (SquadName.Text.Length == 0)
		{
			SetError("NICKNAME_ERROR_EMPTY");
			return false;
		}

		if (SquadName.Text.Length > 11)
		{
			SetError("NICKNAME_ERROR_MAX");
			return false;
		}
		
		int tmp = SquadName.Text.IndexOf(' ');
		int index = SquadName.Text.LastIndexOf(' ');
		if (tmp != index)
		{
			SetError("NICKNAME_ERROR_SPACE");
			return false;
		}

		OffError();
		return true;
	}

	public void SetError(string textkey)
	{
		errormesh.renderer.enabled = true;
		errormesh.text = Localization.GetTranslationForWord(Localization.GetWord(textkey));
		// Commit rebuilds the text mesh so that the new text and visibility show.
		errormesh.Commit();
	}

	public void OffError()
	{
		errormesh.renderer.enabled = false;
		errormesh.text = string.Empty;
		errormesh.Commit();
	}

	void Update () 
	{
		// Button choice is recalculated each frame from the text fields, so typing switches
		// buttons with no input events.
		SetSaveButton();
	}

	void OnLeaveSquadButton()
	{
		// A member with status 4 gets an information dialog only while other members remain;
		// anyone else gets a yes/no confirmation.
		if (userStatus == 4 && SAUser.squad.members.Count > 1)
		{
			MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
			dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")));
			dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("LEAVE_SQUAD_DIALOG_COMMANDER")));
			dialog.Show();
		}
		else
		{
			YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
			dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
			            Localization.GetTranslationForWord(Localization.GetWord("LEAVE_SQUAD_DIALOG")), 
			            () => LeaveSquad(),
			            null);
			dialog.Show();
		}
	}

	void LeaveSquad()
	{
		loadingGO.SetActive(true);

		SocketServerLink.Instance.SquadLeave(SAUser.squad_id);

		// Removing before adding keeps a single subscription if leave is confirmed more than once.
		SocketServerLink.Instance.OnSquadLeaveOk -= OnLeaveOk;
		SocketServerLink.Instance.OnSquadLeaveOk += OnLeaveOk;
	}

	private void OnLeaveOk()
	{
		// One-shot handler: it unsubscribes itself, goes back, queues SquadMenu and resets the
		// top-bar nickname to the plain player name.
		SocketServerLink.Instance.OnSquadLeaveOk -= OnLeaveOk;
		MenuNavigator nav = GameObject.FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		nav.OnBackBtn();
		
		MenuElements prevMenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
		nav.SetNextmenu(prevMenu);
		
		tk2dTextMesh myNickMesh = GameObject.FindGameObjectWithTag("TopPlayerBlockNickname").GetComponent<tk2dTextMesh>();
		myNickMesh.text = SAUser.PLAYER_NAME;
	}

	void OnSave()
	{
		PlayerProfile.need_refresh = true;
        // Copying pending values into the snapshot before the request makes SetSaveButton hide the
        // save button at once.
        currentStatus = newStatus;
		currentTerMinStatus = newTerMinStatus;
		currentEmblem = newEmblem;
		loadingGO.SetActive(true);

		SocketServerLink.Instance.OnSquadDuplicateName += OnDuplicateName;

		OffError();

		if (SAUser.squad != null)
		{
			// A plain Save sends currentSquadName as last loaded; an edited name reaches it only
			// through PayAndSave. Name and description are sent upper-cased.
			SocketServerLink.Instance.SquadChangeData(squadID, 
				                                      currentSquadName.ToUpper(), 
				                                      squadDescription.Text.ToUpper(), 
				                                      currentStatus,
				                                      currentEmblem,
				                                      currentTerMinStatus);
		}
		else
		{
			SocketServerLink.Instance.SquadCreate(currentSquadName.ToUpper(), newStatus);

			// During creation the squad-data reload is detached, and the create reply is handled
			// by OnCreateOk.
			SocketServerLink.Instance.OnSquadDataOk -= On;
			SocketServerLink.Instance.OnSquadCreateOk += OnCreateOk;
		}
	}

	/// <summary>
	/// Shows the error, hides the loading view and drops both one-shot listeners, so a retry
	/// subscribes them again.
	/// </summary>
	void OnDuplicateName()
	{
		SetError("SQUAD_ERROR_DUPLICATE_NAME");
		loadingGO.SetActive(false);
		SocketServerLink.Instance.OnSquadDuplicateName -= OnDuplicateName;
		SocketServerLink.Instance.OnSquadCreateOk -= OnCreateOk;
	}
	
	/// <summary>
	/// Drops both listeners, goes back and shows a confirmation whose OK button opens the squad
	/// menu.
	/// </summary>
	void OnCreateOk()
	{
		SocketServerLink.Instance.OnSquadDuplicateName -= OnDuplicateName;
		SocketServerLink.Instance.OnSquadCreateOk -= OnCreateOk;
		MenuNavigator nav = GameObject.FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		nav.OnBackBtn();

		MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_CREATED_HEADER")));
		dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("SQUAD_CREATED_TEXT")));
		dialog.Show();

		dialog.okbutton.OnClick += () =>
		{
			Menu menulobby = GameObject.FindObjectOfType(typeof(Menu)) as Menu;
			menulobby.GoToSquadMenu();
		};
	}

	void PayAndSave()
	{
		if (!CheckEnteredName())
		{
			return;
		}
		// The cost depends on mode: creating when there is no squad, renaming otherwise.
		int cost = SAUser.squad == null ? ServerData.CREATE_SQUAD_COST : ServerData.RENAME_SQUAD_COST;
		if (Money.Cry >= cost)
		{
			currentSquadName = SquadName.Text;
            // The nickname label is updated before the server replies.
            nickMesh.text = SAUser.GetFullName(currentSquadName);
			OnSave();
			return;
		}
		MenuNotEnoughMoney.Instance.NotEnoughCrystals();
	}

	void OnBuyEmblems()
	{
		MenuNavigator nav = GameObject.FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		MenuElements shopMenu = GameObject.Find("ShopBaseMenu").GetComponent<MenuElements>();

		// The shop opens on its emblems tab when it is shown next.
		ShopTab.tabWhenShopOpen = MenuShopBase.Sections.emblems;

		nav.SetNextmenu(shopMenu);
	}

	/// <summary>
	/// Swaps the collapsed block for the option list; OnMembershipSelected swaps them back.
	/// </summary>
	void OnMembershipButton()
	{
		MembershipSelectGO.SetActive(true);
		MembershipBlock.SetActive(false);
	}

	void OnTerMinStatusButton()
	{
		TerMinStatusSelectGO.SetActive(true);
		TerMinStatusBlock.SetActive(false);
	}

	void OnMembershipSelected(tk2dUIItem source)
	{
		for (int i = 0; i < MembershipButtons.Length; i ++)
		{
			if (source == MembershipButtons[i])
			{
				// Buttons and text meshes are parallel arrays: the pressed button's index picks
				// the mesh whose name holds the status. An unknown source leaves newStatus
				// unchanged.
				newStatus = int.Parse(MembershipTextMeshes[i].name);
				break;
			}
		}
		SetMembershipText();
		MembershipSelectGO.SetActive(false);
		MembershipBlock.SetActive(true);
		statusDescription.gameObject.SetActive(true);
		// Statuses 1, 0 and 2 each have a description text; any other value leaves the previous
		// text.
		if (newStatus == 1)
		{
			statusDescription.text = Localization.GetTranslationForWord(Localization.GetWord("STATUS_OPEN_DESCRIPTION"));
		}
		else if (newStatus == 0)
		{
			statusDescription.text = Localization.GetTranslationForWord(Localization.GetWord("STATUS_MODERATED_DESCRIPTION"));
		}
		else if (newStatus == 2)
		{
			statusDescription.text = Localization.GetTranslationForWord(Localization.GetWord("STATUS_CLOSED_DESCRIPTION"));
		}
	}

	void OnTerMinStatusSelected(tk2dUIItem source)
	{
		for (int i = 0; i < TerMinStatusButtons.Length; i ++)
		{
			if (source == TerMinStatusButtons[i])
			{
				newTerMinStatus = int.Parse(TerMinStatusTextMeshes[i].name);
				break;
			}
		}
		SetTerMinStatusText();
		TerMinStatusSelectGO.SetActive(false);
		TerMinStatusBlock.SetActive(true);
		statusDescription.gameObject.SetActive(true);

		// The description is built from two fixed phrases around the chosen minimum-status label.
		statusDescription.text = Localization.GetTranslationForWord(Localization.GetWord("TER_MIN_STATUS_DESCRIPTION_1")) + " " +
				Localization.GetTranslationForWord(Localization.GetWord(LocalizationTerMinStatusSettings[newTerMinStatus])) + " " + 
						Localization.GetTranslationForWord(Localization.GetWord("TER_MIN_STATUS_DESCRIPTION_2"));
	}
	
	void SetSaveButton()
	{
		// A name change takes priority and shows the paid button; any other change shows the free
		// Save; with no change only the inactive button is shown.
		bool statusChanged = !(newStatus == currentStatus);
		bool terMinStatusChanged = !(newTerMinStatus == currentTerMinStatus);
		bool emblemChanged = !(newEmblem == currentEmblem);
		bool nameChanged = SquadName.Text != currentSquadName;
		bool descriptionChanged = squadDescription.Text != currentSquadDescription;

		if (nameChanged)
		{
			InactiveSaveButton.SetActive(false);
			SaveButton.gameObject.SetActive(false);
			PayAndSaveButton.gameObject.SetActive(true);
			return;
		}
		if (descriptionChanged || statusChanged || emblemChanged || terMinStatusChanged)
		{
			InactiveSaveButton.SetActive(false);
			SaveButton.gameObject.SetActive(true);
			PayAndSaveButton.gameObject.SetActive(false);
			return;
		}
		InactiveSaveButton.SetActive(true);
		SaveButton.gameObject.SetActive(false);
		PayAndSaveButton.gameObject.SetActive(false);
	}

	void OnEmblemSelected(tk2dUIItem source)
	{
		// The emblem id comes from the slot's name. On a parse failure TryParse sets newEmblem to
		// 0 and nothing else changes.
		string id = source.transform.parent.name;
		if(int.TryParse(id, out newEmblem))
		{
			SquadEmblem.gameObject.SetActive(true);
			SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[newEmblem].name);

			SelectedEmblem.parent = source.transform.parent;
			SelectedEmblem.transform.localPosition = Vector3.zero;
			SelectedEmblem.gameObject.SetActive(true);
		}
	}
}
