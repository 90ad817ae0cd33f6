/*
 * Fills and lays out one squad row in the diplomacy list. Init copies a SquadAlliance's name,
 * emblem, member count, rank points, list number and alliance status into the text meshes. Setup
 * and OnEnable stretch the border, collider and highlight backgrounds to the GUI camera's width.
 * The invite and reject buttons answer the alliance through SocketServerLink and then make
 * MenuSquadDiplomacy reset its list, while the squad button opens the squad menu for this row's
 * squad_id.
 */
using UnityEngine;

public class SquadDiplomacyElement : MonoBehaviour
{
	public tk2dTextMesh squadName;

	public tk2dSprite squadIcon;

	public tk2dTextMesh members;

	public tk2dTextMesh rank;

	public tk2dTextMesh status;

	public tk2dTextMesh posemesh;

	public GameObject points;

	public GameObject squadControlButton;

	public tk2dUIItem squadInviteButton;

	public tk2dUIItem squadRejectButton;

	public tk2dSlicedSprite border;

	public GameObject fill;

	public int squad_id;

	public Button SquadButton;

	public Transform squadData;

	public float borderX;

	private tk2dCamera guicamera;

	public BoxCollider buttonCol;

	public GameObject BlackBG;

	public GameObject cup;

	public tk2dSprite cupIcon;

	public tk2dTextMesh cupValue;

	public bool ismyself;

	public GameObject LoadingGO;

	/// <summary>
	/// When false, the number text is replaced by a localized NOT_IN_SQUAD message in Setup and on
	/// each localization refresh.
	/// </summary>
	public bool foundonserver = true;

	private void Awake()
	{
		squadInviteButton.OnClick += OnInvite;
		squadRejectButton.OnClick += OnReject;
	}

	public void Setup()
	{
		guicamera = tk2dCamera.Instance;
		// Row width is twice borderX; with xMax 640, borderX is 368 and the border, collider and
		// fills are 736 wide.
		borderX = guicamera.ScreenExtents.xMax - 272f;
		if (buttonCol != null)
		{
			buttonCol.size = new Vector3(borderX * 2f, buttonCol.size.y, buttonCol.size.z);
		}
		border.dimensions = new Vector2(borderX * 2f, border.dimensions.y);
		if (!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("NOT_IN_SQUAD"));
			// maxChars is raised to the message length so the text mesh can hold the whole
			// translated string.
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();
		}
		// The highlight shows for the player's own row or when fill was already active, and both
		// backgrounds are widened to match the border.
		if (ismyself || fill.activeInHierarchy)
		{
			BlackBG.SetActive(true);
			BlackBG.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX * 2f, BlackBG.GetComponent<tk2dSlicedSprite>().dimensions.y);
			fill.SetActive(true);
			fill.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX * 2f, fill.GetComponent<tk2dSlicedSprite>().dimensions.y);
		}
	}

	public void Init(SquadAlliance squadAlliance, int number, bool squadControlButtonActive)
	{
		squad_id = squadAlliance.squad_id;
		squadName.text = squadAlliance.squad_name;
		// emblem_id indexes Shop.emblems directly, so it must be a valid index; the emblem's name
		// picks the sprite.
		squadIcon.spriteId = squadIcon.GetSpriteIdByName(Shop.emblems[squadAlliance.emblem_id].name);
		members.text = squadAlliance.member_count + "/" + squadAlliance.max_members;
		rank.text = squadAlliance.rankpoints.ToString();
		posemesh.text = number.ToString();
		// Status 2 hides the status text; 0 shows an invite text that differs for leaders, 1 means
		// accepted, 3 leaving, and any other value clears it.
		status.gameObject.SetActive(squadAlliance.status != 2);
		if (squadAlliance.status == 0 && !squadAlliance.is_leader)
		{
			status.text = Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_STATUS_INVITES"));
		}
		else if (squadAlliance.status == 0 && squadAlliance.is_leader)
		{
			status.text = Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_STATUS_INVITED"));
		}
		else if (squadAlliance.status == 1)
		{
			status.text = Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_STATUS_ACCEPTED"));
		}
		else if (squadAlliance.status == 3)
		{
			status.text = Localization.GetTranslationForWord(Localization.GetWord("ALLIANCE_STATUS_LEAVING"));
		}
		else
		{
			status.text = string.Empty;
		}
		// An accepted alliance never shows the control button; points and the control button are
		// always shown one at a time.
		if (squadAlliance.status == 1)
		{
			squadControlButtonActive = false;
		}
		points.gameObject.SetActive(!squadControlButtonActive);
		squadControlButton.gameObject.SetActive(squadControlButtonActive);
	}

	private void OnInvite()
	{
		SocketServerLink.Instance.SquadAllianceAccept(squad_id);
		// Both buttons are disabled after one answer so the row cannot send a second one.
		squadInviteButton.enabled = false;
		squadRejectButton.enabled = false;
		// Needs a MenuSquadDiplomacy in the scene; FindObjectOfType returns null otherwise and the
		// next call throws.
		MenuSquadDiplomacy menuSquadDiplomacy = Object.FindObjectOfType(typeof(MenuSquadDiplomacy)) as MenuSquadDiplomacy;
		menuSquadDiplomacy.ResetDiplomacy();
	}

	private void OnReject()
	{
		SocketServerLink.Instance.SquadAllianceReject(squad_id);
		squadInviteButton.enabled = false;
		squadRejectButton.enabled = false;
		MenuSquadDiplomacy menuSquadDiplomacy = Object.FindObjectOfType(typeof(MenuSquadDiplomacy)) as MenuSquadDiplomacy;
		menuSquadDiplomacy.ResetDiplomacy();
	}

	private void OnEnable()
	{
		Localization.OnRefresh += OnRefreshLocalization;
		if (SquadButton != null)
		{
			SquadButton.OnPressed += OnSquadButton;
		}
		guicamera = tk2dCamera.Instance;
		borderX = guicamera.ScreenExtents.xMax - 272f;
		// Also places squadData 65 units in from the row's left edge; with borderX 368 it sits at
		// x −303.
		squadData.localPosition = new Vector3(0f - borderX + 65f, squadData.localPosition.y, squadData.localPosition.z);
		if (buttonCol != null)
		{
			buttonCol.size = new Vector3(borderX * 2f, buttonCol.size.y, buttonCol.size.z);
		}
		border.dimensions = new Vector2(borderX * 2f, border.dimensions.y);
		if (ismyself || fill.activeInHierarchy)
		{
			BlackBG.SetActive(true);
			BlackBG.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX * 2f, BlackBG.GetComponent<tk2dSlicedSprite>().dimensions.y);
			fill.SetActive(true);
			fill.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX * 2f, fill.GetComponent<tk2dSlicedSprite>().dimensions.y);
		}
	}

	private void OnDisable()
	{
		Localization.OnRefresh -= OnRefreshLocalization;
		if (SquadButton != null)
		{
			SquadButton.OnPressed -= OnSquadButton;
		}
	}

	private void OnSquadButton()
	{
		// prev_squadID is recorded only while unset (0), so after several jumps it still holds the
		// squad shown before the first one.
		if (MenuSquad.prev_squadID == 0)
		{
			MenuSquad.prev_squadID = MenuSquad.squadID;
		}
		MenuSquad.squadID = squad_id;
		MenuNavigator menuNavigator = Object.FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		// Requires an active object named SquadMenu, since GameObject.Find skips inactive objects.
		MenuElements squadMenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
		menuNavigator.SetNextmenu(squadMenu);
	}

	public void OnRefreshLocalization()
	{
		if (!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("NOT_IN_SQUAD"));
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();
		}
	}

	private void OnDestroy()
	{
		// Removing these handlers again is harmless if OnDisable already did so; this also drops
		// the button subscriptions made in Awake.
		Localization.OnRefresh -= OnRefreshLocalization;
		if (SquadButton != null)
		{
			SquadButton.OnPressed -= OnSquadButton;
		}
		squadInviteButton.OnClick -= OnInvite;
		squadRejectButton.OnClick -= OnReject;
	}
}
