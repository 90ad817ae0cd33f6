/*
 * One row of the squad roster, used either for an existing member (first Init) or for a join
 * request (second Init). Init compares the viewer's rank with the row's rank to pick which popup
 * menu the row's menu button opens, or hides the button. It then copies the member data into
 * public fields, and UpdateVisuals draws them. Button handlers are attached in Awake and detached
 * in OnDestroy. Each action closes the open menu, may ask for confirmation, shows LoadingGO and
 * sends a squad request through SocketServerLink.Instance. Of these requests, only leaving
 * subscribes to a reply here.
 */
using UnityEngine;
using System;

public class SquadPlayerElement : MonoBehaviour
{
    /// <summary>
    /// Half-transparent greens tint join-request rows; the orange-yellow marks the viewer's own
    /// row.
    /// </summary>
    private readonly Color newColor = new Color(81/255f, 116/255f, 53/255f, 0.5f);
    private readonly Color newArrowColor = new Color(81/255f, 149/255f, 53/255f, 0.5f);
    private readonly Color currentPlayerColor = new Color(1f, 180/255f, 0);

    /// <summary>
    /// Ranks are compared as integers, so the order matters: recruit 0, member 1, officer 2, vice
    /// commander 3, commander 4. STATUS_NEW (5) is the status given to join-request rows.
    /// </summary>
    public enum PlayerStatus { STATUS_RECRUIT, STATUS_MEMBER, STATUS_OFFICER, STATUS_VICE_COMMANDER, STATUS_COMMANDER, STATUS_NEW };

    public int Number;
    public PlayerStatus Status;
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
    public GameObject IsOnline;
    public LocalizationTextMesh StatusTextMesh;
    public tk2dTextMesh NameTextMesh;
    public tk2dTextMesh WeeklyPointsTextMesh;
    public tk2dTextMesh PointsTextMesh;

    public tk2dUIItem MenuButton;
    public GameObject MenuLeave;
    public GameObject MenuPromoteDemote;
    public GameObject MenuPromoteDismiss;
    public GameObject MenuDemote;
    public GameObject MenuNew;
    public tk2dUIItem LeaveSquadButton;
    public tk2dUIItem DismissButton;
    public tk2dUIItem InviteButton;
    public tk2dUIItem RejectButton;

    public Button ProfileButton;
    public tk2dUIItem[] PromoteButtons;
    public tk2dUIItem[] DemoteButton;
    public tk2dUIItem[] MenuCloseButtons;

    public GameObject LoadingGO;

    private System.Action OnYesCommander;
    private System.Action OnNoCommander;

    private int userID;
    private GameObject currentMenu;
    private bool currentPlayer;

    /// <summary>
    /// Handlers are attached here so they exist before Init runs; OnDestroy detaches the same set
    /// one for one.
    /// </summary>
    void Awake()
    {
        MenuButton.OnDown += OnMenuButton;
        RejectButton.OnDown += OnRejectButton;
        LeaveSquadButton.OnDown += OnLeaveSquadButton;
        foreach (tk2dUIItem button in PromoteButtons)
            button.OnDown += OnPromoteButton;
        foreach (tk2dUIItem button in DemoteButton)
            button.OnDown += OnDemoteButton;
        DismissButton.OnDown += OnDismissButton;
        InviteButton.OnDown += OnInviteButton;
        ProfileButton.OnPressed += OnProfileButton;
        foreach (tk2dUIItem button in MenuCloseButtons)
            button.OnDown += OnMenuCloseButton;
    }

    void OnDestroy()
    {
        MenuButton.OnDown -= OnMenuButton;
        RejectButton.OnDown -= OnRejectButton;
        LeaveSquadButton.OnDown -= OnLeaveSquadButton;
        foreach (tk2dUIItem button in PromoteButtons)
            button.OnDown -= OnPromoteButton;
        foreach (tk2dUIItem button in DemoteButton)
            button.OnDown -= OnDemoteButton;
        DismissButton.OnDown -= OnDismissButton;
        InviteButton.OnDown -= OnInviteButton;
        ProfileButton.OnPressed -= OnProfileButton;
        foreach (tk2dUIItem button in MenuCloseButtons)
            button.OnDown -= OnMenuCloseButton;
    }

    /// <summary>
    /// playerStatus is the viewer's own rank as an int. number is the position shown in the row.
    /// tournament selects t_rankpoints instead of week_rankpoints_squad for the weekly column.
    /// </summary>
    public void Init(SquadMember member, int playerStatus, int number, bool tournament = false)
    {
        userID = member.user_id;

        if (member.user_id != SAUser.USER_DB_ID)
        {
            // For another member's row, the menu is shown only to an officer or above who is
            // viewing their own squad. Where the button is hidden, currentMenu stays unset, so the
            // button must stay inactive.
            if (playerStatus < (byte)PlayerStatus.STATUS_OFFICER || SAUser.squad_id != MenuSquad.squadID)
            {
                MenuButton.gameObject.SetActive(false);
            }
            else
            {
                // A non-commander gets no menu on members of equal or higher rank. For example, an
                // officer (2) viewing another officer (2) gets none. A commander (4) passes this
                // check for any member.
                if (playerStatus != (byte)PlayerStatus.STATUS_COMMANDER && playerStatus <= member.status)
                {
                    MenuButton.gameObject.SetActive(false);
                }
                else
                {
                    // Recruits get promote/dismiss. A member exactly one rank below a
                    // non-commander viewer gets demote only; everyone else gets promote/demote.
                    // Examples: a vice commander (3) viewing an officer (2) gets MenuDemote, and a
                    // commander (4) viewing a vice commander (3) gets MenuPromoteDemote.
                    if (member.status == (byte)PlayerStatus.STATUS_RECRUIT)
                        currentMenu = MenuPromoteDismiss;
                    else if (playerStatus == member.status + 1 && playerStatus != (byte)PlayerStatus.STATUS_COMMANDER)
                        currentMenu = MenuDemote;
                    else
                        currentMenu = MenuPromoteDemote;
                }
            }
        }
        else
        {
            // The viewer's own row always opens the leave menu and is coloured as the current
            // player in UpdateVisuals.
            currentMenu = MenuLeave;
            currentPlayer = true;
        }

        Number = number;
        Status = (PlayerStatus)member.status;
        FlagID = member.flag_id;
        AvatarID = member.avatar_id;
        NickName = member.name;
        if (tournament)
        {
            WeeklyPoints = member.t_rankpoints;
        }
        else
        {
            WeeklyPoints = member.week_rankpoints_squad;
        }
        Points = member.rankpoints_squad;
        AllTimePoints = member.rankpoints;
        IsOnline.gameObject.SetActive(member.is_online);

        UpdateVisuals();
    }

    /// <summary>
    /// For a join request, officers and above get the accept/reject menu. Number and both point
    /// fields are not set here; UpdateVisuals blanks their texts for STATUS_NEW.
    /// </summary>
    public void Init(SquadRequest member, int playerStatus)
    {
        userID = member.user_id;

        if (playerStatus < (byte)PlayerStatus.STATUS_OFFICER)
        {
            MenuButton.gameObject.SetActive(false);
        }
        else
        {
            currentMenu = MenuNew;
        }

        Status = PlayerStatus.STATUS_NEW;
        FlagID = member.flag_id;
        AvatarID = member.avatar_id;
        NickName = member.name;
        AllTimePoints = member.rankpoints;

        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        if (Status == PlayerStatus.STATUS_NEW)
        {
            NumberTextMesh.text = string.Empty;
            PointsTextMesh.text = string.Empty;
            WeeklyPointsTextMesh.text = string.Empty;
            StatusTextMesh.GetComponent<tk2dTextMesh>().color = newColor;
            NameTextMesh.color = newColor;
            MenuButton.GetComponent<tk2dSprite>().color = newArrowColor;
        }
        else
        {
            NumberTextMesh.text = Number.ToString();
            PointsTextMesh.text = Points.ToString();
            WeeklyPointsTextMesh.text = WeeklyPoints.ToString();
        }
        // The enum name, for example "STATUS_OFFICER", is passed as the word key, then OnRefresh
        // redraws the status text.
        StatusTextMesh.wordIndex = Status.ToString();
        StatusTextMesh.OnRefresh();
        // The badge comes from all-time rank points through Title.GetImageName. The avatar sprite
        // changes only when AvatarID exists in Shop.avatars.
        IconBadge.spriteId = IconBadge.GetSpriteIdByName(Title.GetImageName(AllTimePoints));
        IconFlag.spriteId = IconFlag.GetSpriteIdByName(ServerData.flagInfo[FlagID].name);
        if (Shop.avatars.ContainsKey(AvatarID))
        {
            IconAvatar.spriteId = IconAvatar.GetSpriteIdByName(Shop.avatars[AvatarID].name);
        }
        NameTextMesh.text = NickName;
        // Request rows never get this tint, because the second Init leaves currentPlayer false.
        if (currentPlayer)
        {
            NumberTextMesh.color = currentPlayerColor;
            StatusTextMesh.GetComponent<tk2dTextMesh>().color = currentPlayerColor;
            NameTextMesh.color = currentPlayerColor;

            WeeklyPointsTextMesh.color = currentPlayerColor;
            PointsTextMesh.color = currentPlayerColor;
        }
    }

    /// <summary>
    /// Sets which profile to show. If the profile menu is already the previous history entry, the
    /// navigator steps back to it instead of pushing it again.
    /// </summary>
    private void OnProfileButton()
    {
        ProfileMenuElement.player = userID;
        MenuNavigator navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
        MenuElements nextmenu = GameObject.Find("ProfileMenu").GetComponent<MenuElements>();
        if (navigator.pose - 1 >= 0 && navigator.history[navigator.pose - 1] == nextmenu)
        {
            navigator.OnBackBtn();
        }
        else
        {
            navigator.SetNextmenu(nextmenu);
        }
    }

    private void OnMenuButton()
    {
        currentMenu.SetActive(true);
        Highlight.SetActive(true);
    }

    private void OnMenuCloseButton()
    {
        currentMenu.SetActive(false);
        Highlight.SetActive(false);
    }

    private void OnLeaveSquadButton()
    {
        OnMenuCloseButton();
        // A non-commander, or a commander alone in the squad (member count 1 or less), gets a
        // confirmation before leaving. A commander with other members only sees a message, and no
        // request is sent.
        if (Status != PlayerStatus.STATUS_COMMANDER || SAUser.squad.members.Count <= 1)
        {
            YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
            dialog.Init(
                Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
                Localization.GetTranslationForWord(Localization.GetWord("LEAVE_SQUAD_DIALOG")),
                delegate { LeaveSquad(); }, null);
            dialog.Show();
        }
        else
        {
            MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
            dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")));
            dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("LEAVE_SQUAD_DIALOG_COMMANDER")));
            dialog.Show();
        }
    }

    private void LeaveSquad()
    {
        LoadingGO.SetActive(true);
        SocketServerLink.Instance.SquadLeave(SAUser.squad_id);
        // Removing before adding keeps a single subscription if leave is pressed more than once;
        // OnLeaveOk removes it again when the reply arrives.
        SocketServerLink.Instance.OnSquadLeaveOk -= OnLeaveOk;
        SocketServerLink.Instance.OnSquadLeaveOk += OnLeaveOk;
    }

    private void OnLeaveOk()
    {
        SocketServerLink.Instance.OnSquadLeaveOk -= OnLeaveOk;
        MenuNavigator navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
        // Goes back one menu, then opens the squad menu, and resets the top bar nickname to
        // SAUser.PLAYER_NAME.
        navigator.OnBackBtn();
        MenuElements nextmenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
        navigator.SetNextmenu(nextmenu);

        tk2dTextMesh MenuRightPlayerBlockNickname = GameObject.FindGameObjectWithTag("TopPlayerBlockNickname").GetComponent<tk2dTextMesh>();
        MenuRightPlayerBlockNickname.text = SAUser.PLAYER_NAME;
    }

    private void OnPromoteButton()
    {
        OnMenuCloseButton();
        // Promoting a vice commander (3) would reach commander (4), so that step is confirmed
        // first; other promotions are sent at once.
        if (Status == PlayerStatus.STATUS_VICE_COMMANDER)
        {
            YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
            dialog.Init(
                Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
                Localization.GetTranslationForWord(Localization.GetWord("PROMOTE_COMMANDER_SQUAD_DIALOG")),
                delegate { Promote(); }, null);
            dialog.Show();
        }
        else
        {
            Promote();
        }
    }

    private void Promote()
    {
        LoadingGO.SetActive(true);
        // The last argument is the rank change: +1 here, -1 in OnDemoteButton.
        SocketServerLink.Instance.SquadChangeMemberStatus(SAUser.squad_id, userID, 1);
    }

    private void OnDemoteButton()
    {
        OnMenuCloseButton();
        LoadingGO.SetActive(true);
        SocketServerLink.Instance.SquadChangeMemberStatus(SAUser.squad_id, userID, -1);
    }

    private void OnDismissButton()
    {
        OnMenuCloseButton();

        // Dismissing always asks for confirmation; the request is sent only from the yes callback.
        YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
        dialog.Init(
            Localization.GetTranslationForWord(Localization.GetWord("OTHER_CAMO_HEADER")),
            Localization.GetTranslationForWord(Localization.GetWord("DISMISS_MEMBER_DIALOG")),
            delegate
            {
                Dismiss();
            }, null);
        dialog.Show();
    }

    private void Dismiss()
    {
        LoadingGO.SetActive(true);
        SocketServerLink.Instance.SquadDismissMember(SAUser.squad_id, userID);
    }

    private void OnInviteButton()
    {
        OnMenuCloseButton();
        LoadingGO.SetActive(true);
        // Accepts this row's pending join request; OnRejectButton declines it the same way.
        SocketServerLink.Instance.SquadAcceptRequest(SAUser.squad_id, userID);
    }

    private void OnRejectButton()
    {
        OnMenuCloseButton();
        LoadingGO.SetActive(true);
        SocketServerLink.Instance.SquadRejectRequest(SAUser.squad_id, userID);
    }
}
