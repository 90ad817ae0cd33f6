/*
 * Shows one row of a squad's member or join-request list and handles its buttons. Init copies a
 * SquadMember or SquadRequest into the public fields and redraws the texts and sprites from them.
 * The profile button opens the ProfileMenu for this row's user, and the accept and reject buttons
 * answer the join request for the user's own squad.
 */
using UnityEngine;
using System;

public class SquadRequestElement : MonoBehaviour
{
    public int Number;
    public int FlagID;
    public int AvatarID;
    public string NickName;
    public int WeeklyPoints;
    public int Points;
    public int AllTimePoints;

    public GameObject Highlight;

    public tk2dSprite IconFlag;
    public tk2dSprite IconBadge;
    public tk2dSprite IconAvatar;
    public tk2dTextMesh NumberTextMesh;
    public tk2dTextMesh NameTextMesh;
    public tk2dTextMesh WeeklyPointsTextMesh;
    public tk2dTextMesh PointsTextMesh;

    public Button ProfileButton;
	public tk2dUIItem squadInviteButton;
	public tk2dUIItem squadRejectButton;
    public GameObject LoadingGO;

    private readonly Color newColor = new Color(81/255f, 116/255f, 53/255f, 0.5f);
    private readonly Color newArrowColor = new Color(81/255f, 149/255f, 53/255f, 0.5f);
    private readonly Color currentPlayerColor = new Color(1f, 180/255f, 0);

    private System.Action OnYesCommander;
    private System.Action OnNoCommander;

    /// <summary>
    /// Server user id of the row, used by the profile button and in the accept and reject messages.
    /// </summary>
    private int userID;
    private GameObject currentMenu;
    private bool currentPlayer;

    void Awake()
    {
        // Handlers added here are removed in OnDestroy, so a destroyed row leaves no subscription
        // behind.
        ProfileButton.OnPressed += OnProfileButton;
		squadInviteButton.OnClick += OnInvite;
		squadRejectButton.OnClick += OnReject;
    }

    void OnDestroy()
    {
        ProfileButton.OnPressed -= OnProfileButton;
		squadInviteButton.OnClick-= OnInvite;
		squadRejectButton.OnClick-= OnReject;
    }

    public void Init(SquadMember member, int playerStatus, int number)
    {
        userID = member.user_id;

        Number = number;
        FlagID = member.flag_id;
        AvatarID = member.avatar_id;
        NickName = member.name;
        WeeklyPoints = member.week_rankpoints_squad;
        Points = member.rankpoints_squad;
        AllTimePoints = member.rankpoints;

        UpdateVisuals();
    }

    /// <summary>
    /// A request carries only rankpoints, so weekly, squad and all-time points all show that one
    /// number.
    /// </summary>
    public void Init(SquadRequest member, int playerStatus, int number)
    {
        userID = member.user_id;

        Number = number;
        FlagID = member.flag_id;
        AvatarID = member.avatar_id;
        NickName = member.name;
        WeeklyPoints = member.rankpoints;
        Points = member.rankpoints;
        AllTimePoints = member.rankpoints;

        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        NumberTextMesh.text = Number.ToString();
        PointsTextMesh.text = Points.ToString();
        WeeklyPointsTextMesh.text = WeeklyPoints.ToString();
        
        // The badge follows all-time points, and the flag is looked up by FlagID in
        // ServerData.flagInfo.
        IconBadge.spriteId = IconBadge.GetSpriteIdByName(Title.GetImageName(AllTimePoints));
        IconFlag.spriteId = IconFlag.GetSpriteIdByName(ServerData.flagInfo[FlagID].name);
        // An unknown avatar ID leaves the avatar sprite as it was.
        if (Shop.avatars.ContainsKey(AvatarID))
        {
            IconAvatar.spriteId = IconAvatar.GetSpriteIdByName(Shop.avatars[AvatarID].name);
        }
        NameTextMesh.text = NickName;
        // Colours are only ever set here, never reset to a default.
        if (currentPlayer)
        {
            NumberTextMesh.color = currentPlayerColor;
            NameTextMesh.color = currentPlayerColor;

            WeeklyPointsTextMesh.color = currentPlayerColor;
            PointsTextMesh.color = currentPlayerColor;
        }
    }

    private void OnProfileButton()
    {
        // The static player id is set before the switch to ProfileMenu.
        ProfileMenuElement.player = userID;
        MenuNavigator navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
        MenuElements nextmenu = GameObject.Find("ProfileMenu").GetComponent<MenuElements>();
        navigator.SetNextmenu(nextmenu);
    }

    private void OnInvite()
    {
	SocketServerLink.Instance.SquadAcceptRequest(SAUser.squad_id, userID);
        // Both buttons are switched off once either answer is sent.
        squadInviteButton.enabled=false;
	squadRejectButton.enabled=false;
    }

    private void OnReject()
    {
	SocketServerLink.Instance.SquadRejectRequest(SAUser.squad_id, userID);
	squadInviteButton.enabled=false;
	squadRejectButton.enabled=false;
    }
}
