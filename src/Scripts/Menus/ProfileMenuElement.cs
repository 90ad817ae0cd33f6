/*
 * Fills the header of a profile view for the player id held in the static field player and drives
 * its friend, gift and squad-invite buttons. Init switches the parent ProfileMenuBase between a
 * five-button and a six-button tab bar, depending on whether the profile is the user's own. It
 * then either reuses the cached PlayerProfile or asks the server for it. OnPlayerProfileReceived
 * draws that data, unsubscribes and shows the current section. Every frame, Update sets button
 * visibility from PlayerProfile and SAUser.
 */
using System;

using UnityEngine;


public class ProfileMenuElement : MonoBehaviour
{
    /// <summary>
    /// The integer squad_status is cast into this enum, and Update compares ranks by their numbers,
    /// so values from STATUS_OFFICER upward pass the invite check.
    /// </summary>
    public enum SquadPlayerStatus
    {
        STATUS_RECRUIT,
        STATUS_MEMBER,
        STATUS_OFFICER,
        STATUS_VICE_COMMANDER,
        STATUS_COMMANDER,
        STATUS_NEW
    };
    
    
    public GameObject loadinggo;
    public Transform spiner;
    public GameObject contentgo;
    
    /// <summary>
    /// Id of the profile to show, set before this object is enabled; zero makes OnEnable skip Init.
    /// </summary>
    public static long player;
    
    public tk2dSprite avatarIcon;
    public tk2dSprite flagIcon;
    
    
    public tk2dSprite rankIcon;
    public tk2dTextMesh name;
    
    public tk2dTextMesh rankName;
    public tk2dTextMesh rankValue;
    
    public tk2dTextMesh playerIdValue;
    
    public GameObject friendInviteButton;
    public GameObject friendDeleteButton;
    
    public GameObject squadInviteButton;
    
    [SerializeField]
    private tk2dSlicedSprite m_squadInviteButtonBack;
    
    public GameObject squadInviteButtonGlow;
    
    
    public GameObject clan;
    public tk2dSprite clanIcon;
    public tk2dTextMesh clanName;
    public tk2dTextMesh squadStatusTextMesh;
    
    
    public GameObject edit;
    public GameObject transferGift;
    public GameObject option;
    
    public GameObject userId;
    void Awake()
    {
        // The lambdas read player when clicked, so they act on whichever profile is shown, with
        // the long id narrowed to int.
        friendInviteButton.GetComponent<tk2dUIItem>().OnClick += () => SocketServerLink.Instance.FriendAdd((int)player);
        friendDeleteButton.GetComponent<tk2dUIItem>().OnClick += () => SocketServerLink.Instance.FriendRemove((int)player);
    }
    void OnEnable()
    {
        friendInviteButton.SetActive(false);
        friendDeleteButton.SetActive(false);
        squadInviteButton.SetActive(false);
        transferGift.SetActive(false);
        // The subscription is made before Init so the reply to a request sent by Init reaches
        // OnPlayerProfileReceived.
        SocketServerLink.Instance.OnPlayerProfileReceived += OnPlayerProfileReceived;
        if (player != 0) Init();
    }
       
    
    
    public void Init()
    {
        loadinggo.SetActive(true);
        contentgo.SetActive(false);

        // The parent transform must carry a ProfileMenuBase. Its sections stay hidden until the
        // profile has been drawn.
        ProfileMenuBase pmu = transform.parent.GetComponent<ProfileMenuBase>();
        pmu.HideAllSections();
        if (player == SAUser.USER_DB_ID)
        {
            edit.SetActive(true);
            option.SetActive(true);
            userId.SetActive(true);
            // The button count shows which bar is installed. The user's own profile swaps a
            // five-button bar for buttons2, shows the squad invite tab and re-initialises the
            // tabs, and other profiles do the reverse with buttons1.
            if (pmu.tabs.buttons.Length == 5)
            {
                pmu.tabs.buttons = pmu.buttons2;
                pmu.squadInviteBtn.SetActive(true);
                pmu.tabs.Init();
            }
        }
        else
        {
            edit.SetActive(false);
            option.SetActive(false);
            userId.SetActive(false);
            if (pmu.tabs.buttons.Length == 6)
            {
                pmu.tabs.buttons = pmu.buttons1;
                pmu.squadInviteBtn.SetActive(false);
                pmu.tabs.Init();
            }
        }

        // A cached profile for the same id that is not flagged for refresh is drawn at once.
        // Otherwise GetPlayerProfile is sent and drawing waits for the event.
        if (player == PlayerProfile.user_id && !PlayerProfile.need_refresh)
        {
            OnPlayerProfileReceived();
        }
        else 
        {
            SocketServerLink.Instance.GetPlayerProfile((int)player);
        }
    }

    void OnPlayerProfileReceived()
    {
        /******************avatar icon*************/
        avatarIcon.SetSprite(Shop.avatars[PlayerProfile.avatar_id].name);
        
        /******************flag icon***************/
        string flagName;
        // The flag name comes from Shop.flags first and then from ServerData.flagInfo. If neither
        // has the id, the previous sprite stays.
        if (Shop.flags.TryGetValue(PlayerProfile.flag_id, out flagName))
        {
            flagIcon.spriteId = flagIcon.GetSpriteIdByName(flagName);
        }
        else
        {
            Flag od;
            if (ServerData.flagInfo.TryGetValue(PlayerProfile.flag_id, out od))
            {
                flagIcon.spriteId = flagIcon.GetSpriteIdByName(od.name);
            }
        }
        /***************name*************/
        name.text = PlayerProfile.name;
        
        /***************rank*************/
        rankIcon.SetSprite(Title.GetImageName(PlayerProfile.rankpoints));
        rankName.text = (Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(PlayerProfile.rankpoints)))).ToUpper();
        rankName.Commit();
        // The "n" specifier with the format from Util.GetNumberFormat adds group separators to the
        // rank points.
        rankValue.text = PlayerProfile.rankpoints.ToString("n", Util.GetNumberFormat());
        rankValue.Commit();
        
        // The ^C tokens switch the text colour between the translated label and the id number.
        playerIdValue.text = string.Empty + "^C67696cFF" + Localization.GetTranslationForWord(Localization.GetWord("PLAYER_ID"))	 + ": " + "^CffffffFF" + player.ToString();
        /**************clan avatar************/
        if (PlayerProfile.squad_id == 0)
        {
            // A squad id of zero means no squad, so the whole clan block is hidden.
            clan.SetActive(false);
        }
        else
        {
            clan.SetActive(true);
            // The emblem's sprite id is looked up in avatarIcon's sprite collection, so emblem
            // sprites must live in that collection.
            clanIcon.spriteId = avatarIcon.GetSpriteIdByName(Shop.emblems[PlayerProfile.squad_emblem].name);
            clanName.text = PlayerProfile.squad_name;
            // The enum name, for example STATUS_OFFICER, serves as the localization key for the
            // rank text.
            SquadPlayerStatus status = (SquadPlayerStatus)PlayerProfile.squad_status;
            squadStatusTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord(status.ToString())) + " " + Localization.GetTranslationForWord(Localization.GetWord("PROFILE_IN_SQUAD"));
        }
        
        // Unsubscribing after one draw means the view redraws once per enable. Removing a handler
        // that was never added, as on the cached path, does nothing.
        SocketServerLink.Instance.OnPlayerProfileReceived -= OnPlayerProfileReceived;
        
        loadinggo.SetActive(false);
        contentgo.SetActive(true);
        
        ProfileMenuBase pmu = transform.parent.GetComponent<ProfileMenuBase>();
        pmu.ShowCurrentSection();
    }
    
    void OnDisable()
    {
        SocketServerLink.Instance.OnPlayerProfileReceived -= OnPlayerProfileReceived;
    }
    
    void Update()
    {
        {
            spiner.Rotate(new Vector3(0, 0, 75 * Time.deltaTime));
        }
        // This compares PlayerProfile.user_id, the loaded profile, with the signed-in user, so it
        // follows the data that has arrived rather than player.
        bool me = SAUser.USER_DB_ID == PlayerProfile.user_id;
        if (me)
        {
            friendInviteButton.SetActive(false);
            friendDeleteButton.SetActive(false);
            squadInviteButton.SetActive(false);
            transferGift.SetActive(false);
        }
        else
        {
            bool friend = SAUser.HasFriend(PlayerProfile.user_id);
            if (friend)
            {
                if (friendInviteButton.activeSelf)
                {
                    friendInviteButton.SetActive(false);
                }
                if (!friendDeleteButton.activeSelf)
                {
                    friendDeleteButton.SetActive(true);
                }
            }
            else
            {
                // Friends are capped at 99. The invite button shows below that count and is hidden
                // once the list reaches it, so at 99 friends a non-friend's profile shows no
                // invite.
                if (!friendInviteButton.activeSelf && SAUser.friends.Count < 99)
                {
                    friendInviteButton.SetActive(true);
                }
                if (friendInviteButton.activeSelf && SAUser.friends.Count >= 99)
                {
                    friendInviteButton.SetActive(false);
                }
                if (friendDeleteButton.activeSelf)
                {
                    friendDeleteButton.SetActive(false);
                }
            }
            transferGift.SetActive(true);
            // Squad invites are offered only when the viewed player has no squad and the user has
            // one.
            if (PlayerProfile.squad_id != 0 || SAUser.squad_id == 0)
            {
                squadInviteButton.SetActive(false);
            }
            else
            {
                // The user's own member entry grants the right to invite: status must be at least
                // STATUS_OFFICER and the squad must be below max_members. A missing entry hides
                // the button.
                SquadMember member = SAUser.squad.FindMember((int)SAUser.USER_DB_ID);
                
                // The glow is switched on first, and only the already-invited case turns it off
                // again.
                squadInviteButtonGlow.gameObject.SetActive(true);
                if (member != null && member.status >= (int)SquadPlayerStatus.STATUS_OFFICER && SAUser.squad.members.Count < SAUser.squad.max_members)
                {
                    squadInviteButton.SetActive(true);
                    // A pending request from this player makes the button an accept action.
                    // Otherwise an existing invite greys it out with its collider disabled so it
                    // can't be clicked, and the fallback is a plain invite.
                    if (SAUser.HasSquadRequest(PlayerProfile.user_id))
                    {
                        m_squadInviteButtonBack.SetSprite("BtnOrange");
                        squadInviteButton.GetComponent<tk2dUIItem>().collider.enabled = true;
                        squadInviteButton.GetComponentInChildren<tk2dTextMesh>().text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_ACCEPT_REQUEST"));
                    }
                    else
                    {
                        if (PlayerProfile.IsInvitedToSquad(SAUser.squad_id))
                        {
                            m_squadInviteButtonBack.SetSprite("BtnUnactive");
                            squadInviteButton.GetComponent<tk2dUIItem>().collider.enabled = false;
                            squadInviteButton.GetComponentInChildren<tk2dTextMesh>().text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_ALREADY_INVITED"));
                            squadInviteButtonGlow.gameObject.SetActive(false);
                            
                        }
                        else
                        {
                            m_squadInviteButtonBack.SetSprite("BtnOrange");
                            squadInviteButton.GetComponent<tk2dUIItem>().collider.enabled = true;
                            squadInviteButton.GetComponentInChildren<tk2dTextMesh>().text = Localization.GetTranslationForWord(Localization.GetWord("SQUAD_INVITE"));
                        }
                    }
                }
                else
                {
                    squadInviteButton.SetActive(false);
                }
            }
        }
    }
}
