/*
 * Drives the post-battle results screen. Awake copies the finished battle's figures from
 * BattleResults, and OnEnable records the player's current money, experience and rankpoints as
 * baselines. While state is animation, Update scales each figure by its 0..1 offset field, updates
 * the on-screen counters and raises Money, Rankpoints and Experience toward baseline plus reward.
 * An animation event calls OnAnimationEnd, which removes the Animator, switches to idle,
 * re-enables the back button and works through the BattleResults popup queue, showing quest,
 * level-up, rank-up, rate-app or unlock dialogs and crediting their rewards. The exit and share
 * buttons play sounds, and the exit button may show an ad video.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuBattleResults : MonoBehaviour
{
    public delegate void OnEventDgt();

    /// <summary>
    /// Invoked from OnAnimationEnd, before rankpoints are recalculated and popups are shown.
    /// </summary>
    public OnEventDgt AnimationEnd;

    /// <summary>
    /// animation runs the per-frame count-up in Update; idle stops it. Only OnAnimationEnd sets
    /// idle.
    /// </summary>
    public enum States
    {
        animation,
        idle,
    }

    public States state = States.animation;

    public GameObject cartButton;

    public WinSettings winSettings;

    /// <summary>
    /// isWin is overwritten in Awake, and OnEnable picks the header text and color from it.
    /// </summary>
    [System.Serializable]
    public class WinSettings
    {
        public bool isWin;
        public Color winColor;
        public Color defeatColor;
        public tk2dTextMesh headerTextMesh;
        public tk2dSlicedSprite borderSprite;
    }

    /// <summary>
    /// value holds the full battle figure. Update sets animator.value to value times the matching
    /// offset, so with value 500 and an offset of 0.4 the counter shows 200.
    /// </summary>
    [System.Serializable]
    public class NumberAnimater
    {
        public float value;
        public GUINumberAnimator animator;
        public ParticleSystem particle;
    }

    public NumberAnimater dollars;

    /// <summary>
    /// Each offset is the fraction of its figure currently shown. The code only reads these fields,
    /// so whatever changes them drives the count-up.
    /// </summary>
    [Range(0f, 1f)]
    public float dollarsOffset;

    /// <summary>
    /// The particle flags are one-shot: when one turns true, Update emits 4 particles and clears
    /// the flag.
    /// </summary>
    public bool dollarsParticle = false;

    public NumberAnimater cry;

    [Range(0f, 1f)]
    public float cryOffset;

    public bool cryParticle = false;

    public NumberAnimater rankpoints;

    [Range(0f, 1f)]
    public float rankpointsOffset;

    public bool rankpointsParticle = false;

    public NumberAnimater xp;

    [Range(0f, 1f)]
    public float xpOffset;

    public bool xpParticle = false;

    public NumberAnimater stamina;

    [Range(0f, 1f)]
    public float staminaOffset;

    public bool staminaParticle = false;

    public NumberAnimater shoots;

    [Range(0f, 1f)]
    public float shootsOffset;

    public NumberAnimater kills;

    [Range(0f, 1f)]
    public float killsOffset;

    public NumberAnimater accuary;

    [Range(0f, 1f)]
    public float accuaryOffset;

    public NumberAnimater headshoots;

    [Range(0f, 1f)]
    public float headshotsOffset;

    public NumberAnimater deaths;

    [Range(0f, 1f)]
    public float deathsOffset;

    #region Rankpoints

    public tk2dUIProgressBar rankpointsBar;
    public tk2dTextMesh rankpointsTextOnBar;

    [System.Serializable]
    public class MenuTitle
    {
        public tk2dSprite titleIcon;
        public tk2dTextMesh titleText;
    }

    public MenuTitle leftTitle;
    public MenuTitle rightTitle;

    /// <summary>
    /// Separate from rankpointsOffset. This offset sets how much of the reward is added to
    /// Rankpoints.Value and to the progress bar, while rankpointsOffset drives only the number
    /// counter.
    /// </summary>
    [Range(0f, 1f)]
    public float rankpointsBottomOffset;

    int onEnableRankpointsValue;

    #endregion

    #region Money

    int onEnableDollarsValue;
    int onEnableCryValue;

    #endregion

    #region Achieves

    /// <summary>
    /// The achievement flags come from BattleResults in Awake. Update activates each matching
    /// SpritesAlphaControl once at alpha 0, then copies the matching alpha field into it every
    /// frame.
    /// </summary>
    public bool blitzkrieg;
    public SpritesAlphaControl blitzkriegOnState;
    [Range(0f, 1f)]
    public float blitzkriegAlpha;

    public bool coldblood;
    public SpritesAlphaControl coldbloodOnState;
    [Range(0f, 1f)]
    public float coldbloodAlpha;

    public bool best;
    public SpritesAlphaControl bestOnState;
    [Range(0f, 1f)]
    public float bestAlpha;

    #endregion

    public MenuStamina menuStamina;

    #region Experiance

    int onEnableExperianceValue = 0;

    #endregion

    /// <summary>
    /// Rankpoints value that picks the left (current) title. It starts at the OnEnable baseline and
    /// follows Rankpoints.Value only when the bar value drops.
    /// </summary>
    int leftIconRankpointsValue;

    float rankpointsBarValue;

    /// <summary>
    /// The previous frame's bar value, used to detect that drop.
    /// </summary>
    float oldrankpointsBarValue;

    public tk2dUIItem facebookButton;

    public tk2dUIItem menuButton;

    /// <summary>
    /// When the end-of-battle sounds last started. It starts at 0, so the first play waits until
    /// Time.time passes 5 s, and the sounds then repeat every 5 s while animating.
    /// </summary>
    float battle_end_SoundTime;
    MenuBackButton backbtn;
    /// <summary>
    /// Lets the exit handler run its ad logic only once; later exit clicks only play the click
    /// sound.
    /// </summary>
    bool adv_shown;

    /// <summary>
    /// Awake runs before OnEnable on the same object, so isWin is already set when OnEnable chooses
    /// the header. The accuracy cast truncates, so 73.9 becomes 73.
    /// </summary>
    void Awake()
    {
        winSettings.isWin = BattleResults.iswin;
        dollars.value = BattleResults.dollars;
        cry.value = BattleResults.crystals;
        rankpoints.value = BattleResults.rankpoints;
        xp.value = BattleResults.experience;
        stamina.value = BattleResults.stamina;
        shoots.value = BattleResults.shoots;
        kills.value = BattleResults.kills;
        accuary.value = (int)BattleResults.accuary;
        headshoots.value = BattleResults.headshoots;
        deaths.value = BattleResults.deaths;

        blitzkrieg = BattleResults.blitzkrieg;
        coldblood = BattleResults.coldblood;
        best = BattleResults.best;
    }

    void Start()
    {
        facebookButton.OnClick += OnFacebookClick;
        menuButton.OnClick += OnExitClick;
        // The back button stays unclickable through its collider until OnAnimationEnd re-enables
        // it.
        backbtn = FindObjectOfType(typeof(MenuBackButton)) as MenuBackButton;
        backbtn.collider.enabled = false;
        // applovin 0 means no ad. Any other value minus one is the ad index (1 gives 0, 2 gives
        // 1), and only platform ids of 2 or lower preload.
        if (BattleResults.applovin != 0 && NativePlugin.GetPlatformID() <= 2)
        {
            AdvPluginBase.Instance.Preload(BattleResults.applovin - 1);
        }
        adv_shown = false;
    }

    void OnFacebookClick()
    {
        // The share sound plays even without an authorized session; posting needs one.
        Sounds.gameMenu.PlaySound("share");
        if (!SAFacebook.Instance.IsAuth)
        {
            return;
        }
        SAFacebook.Instance.PostBattleScreenshot();
    }

    /// <summary>
    /// Handler for the bonus dialog's share button. It only plays the sound; the same button also
    /// gets a FacebookLevelUpShare component in OnAnimationEnd.
    /// </summary>
    void OnFacebookClick2(tk2dUIItem item)
    {
        Sounds.gameMenu.PlaySound("share");
    }

    void OnExitClick()
    {
        Sounds.gameMenu.PlaySound("click_button");
        if (adv_shown)
        {
            return;
        }
        adv_shown = true;
        // applovin 1 asks first through a yes/no dialog that calls OnVideo on yes. applovin 2
        // shows the video at once, but only in battle_mode 0 or 1.
        if (BattleResults.applovin == 1 && NativePlugin.GetPlatformID() <= 2) 
        {
            YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
            // The text is formatted with the number 2 filling its placeholder.
            dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("APPLOVIN_VIDEO_HEADER")), string.Format(Localization.GetTranslationForWord(Localization.GetWord("APPLOVIN_VIDEO_TEXT")), 2), OnVideo, null);
            dialog.Show();
        }
        else if (BattleResults.applovin == 2 && NativePlugin.GetPlatformID() <= 2)
        {
            if (SniperArena.battle_mode == 0 || SniperArena.battle_mode == 1)
            {
                OnVideo();
            }
        }
    }
    void OnVideo() 
    {
        AdvPluginBase.Instance.Show(BattleResults.applovin - 1);
    }
    /// <summary>
    /// Update adds the scaled rewards to the baselines captured here. If the component is enabled
    /// again, fresh baselines are read from the values already raised.
    /// </summary>
    void OnEnable()
    {
        onEnableDollarsValue = Money.Dollars;
        onEnableCryValue = Money.Cry;
        onEnableExperianceValue = Experience.Value;
        onEnableRankpointsValue = Rankpoints.Value;

        leftIconRankpointsValue = onEnableRankpointsValue;

        if (cartButton != null && cartButton.activeSelf)
        {
            cartButton.SetActive(false);
        }

        if (!winSettings.isWin)
        {
            winSettings.headerTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord("REWARD_HONOR_TEXT1"));
            winSettings.headerTextMesh.color = winSettings.defeatColor;
        }
        else
        {
            winSettings.headerTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord("REWARD_HONOR_TEXT4"));
            winSettings.headerTextMesh.color = winSettings.winColor;
        }
    }

    /// <summary>
    /// Stops the named clip after waitTime. With the 1.5 s start delay used in Update and a 6 s
    /// wait, a clip plays for at most 4.5 s.
    /// </summary>
    IEnumerator DestroySound(string clipName, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Sounds.gameMenu.StopSound(clipName);
    }

    void Update()
    {
        if (state == States.animation)
        {
            if (battle_end_SoundTime + 5f < Time.time)
            {
                Sounds.gameMenu.PlaySound("effect_start");
                string clipName;
                if (!winSettings.isWin)
                {
                    clipName = "battle_end_defeat";
                }
                else
                {
                    clipName = "battle_end_victory";
                }
                Sounds.gameMenu.PlaySoundDelayed(clipName, 1.5f);
                StartCoroutine(DestroySound(clipName, 6f));
                battle_end_SoundTime = Time.time;
            }

            // Each achievement sprite is activated at alpha 0 only once, so it appears from
            // invisible as its alpha field rises.
            if (blitzkrieg && !blitzkriegOnState.gameObject.activeSelf)
            {
                blitzkriegOnState.ApplyAlpha(0f);
                blitzkriegOnState.gameObject.SetActive(true);
            }

            if (best && !bestOnState.gameObject.activeSelf)
            {
                bestOnState.ApplyAlpha(0f);
                bestOnState.gameObject.SetActive(true);
            }

            if (coldblood && !coldbloodOnState.gameObject.activeSelf)
            {
                coldbloodOnState.ApplyAlpha(0f);
                coldbloodOnState.gameObject.SetActive(true);
            }

            blitzkriegOnState.alpha = blitzkriegAlpha;
            bestOnState.alpha = bestAlpha;
            coldbloodOnState.alpha = coldbloodAlpha;

            shoots.animator.value = shoots.value * shootsOffset;
            kills.animator.value = kills.value * killsOffset;
            accuary.animator.value = accuary.value * accuaryOffset;
            headshoots.animator.value = headshoots.value * headshotsOffset;
            deaths.animator.value = deaths.value * deathsOffset;

            // Money is only ever raised: it is lifted to baseline plus the shown part of the
            // reward and left alone if already higher. Baseline 1000, reward 300 and offset 0.5
            // give 1150.
            if (Money.Dollars < onEnableDollarsValue + (int)(dollars.value * dollarsOffset))
                Money.Dollars = onEnableDollarsValue + (int)(dollars.value * dollarsOffset);

            dollars.animator.value = dollars.value * dollarsOffset;

            if(dollarsParticle)
            {
                dollars.particle.Emit(4);
                dollarsParticle = false;
            }

            if (Money.Cry < onEnableCryValue + (int)(cry.value * cryOffset))
                Money.Cry = onEnableCryValue + (int)(cry.value * cryOffset);

            cry.animator.value = cry.value * cryOffset;

            if(cryParticle)
            {
                cry.particle.Emit(4);
                cryParticle = false;
            }

            // Unlike money, Rankpoints and Experience are assigned outright every frame, replacing
            // any other change made while the screen animates.
            Rankpoints.Value = onEnableRankpointsValue + (int)(rankpoints.value * rankpointsBottomOffset);

            int currentTitle = Title.GetImageIndex(Rankpoints.Value);
            // The following title, clamped to the last one at the top rank.
            int nextTitle = (currentTitle == Title.images.Length - 1) ? Title.images.Length - 1 : currentTitle + 1;
            int remainRankpoints;

            if (nextTitle != currentTitle)
            {
                // Points still needed for the next title. With thresholds 1000 and 2500 and a
                // value of 1800, this is 1500 - 800 = 700. At the top title the total is shown
                // instead.
                remainRankpoints = (Title.images[nextTitle].rankpoints - Title.images[currentTitle].rankpoints)
                                    - (Rankpoints.Value - Title.images[currentTitle].rankpoints);
            }
            else
            {
                remainRankpoints = Rankpoints.Value;
            }

            rankpointsTextOnBar.text = remainRankpoints.ToString("n", Util.GetNumberFormat());
            int nextTitleIndex = Title.GetImageIndex(Rankpoints.Value);

            // Clamping to Length - 2 keeps nextTitleIndex + 1 in range, so at the top title the
            // bar measures the last interval.
            if (nextTitleIndex + 1 >= Title.images.Length)
                nextTitleIndex = Title.images.Length - 2;

            // Fraction of the current interval already earned: 1 - (2500 - 1800) / (2500 - 1000) ≈
            // 0.53.
            rankpointsBarValue = 1f - ((float)(Title.images[nextTitleIndex + 1].rankpoints - Rankpoints.Value) / (float)(Title.images[nextTitleIndex + 1].rankpoints - Title.images[nextTitleIndex].rankpoints));

            // A falling bar value means the value crossed into a new title and the bar restarted,
            // so only then does the left icon move to the new current title.
            if (rankpointsBarValue < oldrankpointsBarValue)
                leftIconRankpointsValue = Rankpoints.Value;

            rankpointsBar.Value = rankpointsBarValue;

            // The sprite and localized name are reassigned only when the shown sprite id differs
            // from the wanted one.
            if (leftTitle.titleIcon.spriteId != leftTitle.titleIcon.GetSpriteIdByName(Title.GetImageName(leftIconRankpointsValue)))
            {
                leftTitle.titleIcon.SetSprite(Title.GetImageName(leftIconRankpointsValue));
                leftTitle.titleText.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(leftIconRankpointsValue))).ToUpper();
            }

            if (rightTitle.titleIcon.spriteId != rightTitle.titleIcon.GetSpriteIdByName(Title.images[nextTitleIndex + 1].name))
            {
                rightTitle.titleIcon.SetSprite(Title.images[nextTitleIndex + 1].name);
                rightTitle.titleText.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(Title.images[nextTitleIndex + 1].rankpoints))).ToUpper();
            }

            oldrankpointsBarValue = rankpointsBarValue;

            rankpoints.animator.value = rankpoints.value * rankpointsOffset;

            if(rankpointsParticle)
            {
                rankpoints.particle.Emit(4);
                rankpointsParticle = false;
            }

            Experience.Value = onEnableExperianceValue + (int)(xp.value * xpOffset);

            xp.animator.value = xp.value * xpOffset;

            if(xpParticle)
            {
                xp.particle.Emit(4);
                xpParticle = false;
            }

            stamina.animator.value = stamina.value * staminaOffset;

            if (staminaParticle)
            {
                stamina.particle.Emit(4);
                staminaParticle = false;
            }

        }
    }

    public void OnAnimationEnd(AnimationEvent animationState)
    {
        // Removing the Animator and switching to idle end the count-up. Listeners run before
        // rankpoints are recalculated and the popups appear.
        Destroy(GetComponent<Animator>());

        state = States.idle;

        if (AnimationEnd != null)
        {
            AnimationEnd();
        }
        MenuRankpoints menuRankpoints = FindObjectOfType(typeof(MenuRankpoints)) as MenuRankpoints;
        menuRankpoints.CalculateRankproints();
        backbtn.collider.enabled = true;
        // Works through the whole popup queue in one call, so every dialog is created in the same
        // frame and each reward is credited right away, not when its get button is pressed.
        // NextPopup advances the queue after each branch, and the loop ends when GetPopupData
        // returns null.
        while (BattleResults.GetPopupData() != null)
        {
            if (BattleResults.IsQuest())
            {
                int id = BattleResults.GetPopupQuestID();
                DailyQuest quest = ServerData.GetDailyQuestByID(id);
                BonusDialog bonusDialog = CreateBonusDialog(Localization.GetTranslationForWord(Localization.GetWord("QUEST_COMPLETE")), quest.name,
                                                            Localization.GetTranslationForWord(Localization.GetWord("GET_BTN")),
                                                            Localization.GetTranslationForWord(Localization.GetWord("FACEBOOK_SHARE")));
                bonusDialog.Show();
                // BonusClick finds the dialog through the button's parents and hides it.
                bonusDialog.getButton.OnClickUIItem += BonusClick;

                bonusDialog.facebookButton.gameObject.AddComponent<FacebookLevelUpShare>();
                bonusDialog.facebookButton.OnClickUIItem += OnFacebookClick2;

                // Any reward type other than these four shows the dialog with no value set and
                // credits nothing.
                switch (BattleResults.GetPopupRewardType())
                {
                    case "DOLLARS":
                        bonusDialog.SetBonusValue(BonusDialog.BonusValueType.Dollars, BattleResults.GetPopupRewardValue());
                        Money.Dollars += BattleResults.GetPopupRewardValue();
                        break;
                    case "CRYSTALS":
                        bonusDialog.SetBonusValue(BonusDialog.BonusValueType.Crystals, BattleResults.GetPopupRewardValue());
                        Money.Cry += BattleResults.GetPopupRewardValue();
                        break;
                    case "RANKPOINTS":
                        bonusDialog.SetBonusValue(BonusDialog.BonusValueType.Rankpoints, BattleResults.GetPopupRewardValue());
                        Rankpoints.Value += BattleResults.GetPopupRewardValue();
                        break;
                    case "EXPERIENCE":
                        bonusDialog.SetBonusValue(BonusDialog.BonusValueType.Experience, BattleResults.GetPopupRewardValue());
                        Experience.Value += BattleResults.GetPopupRewardValue();
                        break;
                }
            }
            else if (BattleResults.IsLevelUp())
            {
                MenuLevel menuLevel = FindObjectOfType(typeof(MenuLevel)) as MenuLevel;
                menuLevel.DoBonusDialog(BattleResults.GetPopupMoneyType(), BattleResults.GetPopupMoneyValue());
                if (BattleResults.GetPopupMoneyType() == Money.MoneyTypes.Dollars)
                    Money.Dollars += BattleResults.GetPopupMoneyValue();
                else
                    Money.Cry += BattleResults.GetPopupMoneyValue();

            }
            else if (BattleResults.IsRankUp())
            {
                // Reuses the MenuRankpoints instance found above the loop.
                menuRankpoints.DoBonusDialog(BattleResults.GetPopupMoneyType(), BattleResults.GetPopupMoneyValue());
                if (BattleResults.GetPopupMoneyType() == Money.MoneyTypes.Dollars)
                    Money.Dollars += BattleResults.GetPopupMoneyValue();
                else
                    Money.Cry += BattleResults.GetPopupMoneyValue();
            }
            else if (BattleResults.IsRateApp())
            {
                YesNoDialog dialog = DialogCamera.Instance.CreateDailog<YesNoDialog>();
                dialog.Init(Localization.GetTranslationForWord(Localization.GetWord("RATE_APP_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("RATE_APP_TEXT")), OnRateApp, null);
                dialog.Show();
            }
            else
            {
                // Any popup that is not a quest, level-up, rank-up or rate-app one is treated as
                // an unlock message.
                OnNewItemOpened(BattleResults.GetPopupData());
            }
            BattleResults.NextPopup();
        }
    }

    void OnRateApp()
    {
        Application.OpenURL(SniperArena.PLAYMARKETLINK);
        SocketServerLink.Instance.RatedApp();
        if(FB.IsInitialized)
        {
            FB.AppEvents.LogEvent(FBAppEventName.Rate);
        }
    }

    /// <summary>
    /// Expects the get button to sit two levels below the BonusDialog object. After hiding it, it
    /// asks the server to check money and plays the money sound.
    /// </summary>
    void BonusClick(tk2dUIItem item)
    {
        BonusDialog b = item.transform.parent.parent.GetComponent<BonusDialog>();
        b.Hide();
        SocketServerLink.Instance.CheckMoney();
        Sounds.menu.PlaySound("get_money");
    }

    /// <summary>
    /// Instantiates MenuLevel's bonus dialog prefab under the dialog camera's center point at zero
    /// local offset, then fills in the header, subheader and both button labels.
    /// </summary>
    BonusDialog CreateBonusDialog(string header, string subheader, string getbuttonText, string facebookButtonText)
    {
        MenuLevel menuLevel = FindObjectOfType(typeof(MenuLevel)) as MenuLevel;

        GameObject go = (GameObject)Instantiate(menuLevel.bonusDialogPrefab);
        go.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
        go.transform.localPosition = Vector3.zero;

        BonusDialog dialog = go.GetComponent<BonusDialog>();
        dialog.SetHeader(header);
        dialog.SetSubHeader(subheader);
        dialog.SetGetButtonText(getbuttonText);
        dialog.SetFacebookButtonText(facebookButtonText);

        return dialog;
    }

    /// <summary>
    /// Static, so it can be called without an instance. The response's type field selects the
    /// unlock text and the name lookup; any unlisted type shows nothing. Each dialog's OK button
    /// only hides it.
    /// </summary>
    public static void OnNewItemOpened(Sfs2X.Entities.Data.ISFSObject response)
    {
        string type = response.GetUtfString("type");

        if (type == "new_weapon")
        {
            int weapon = response.GetInt("item_type");

            MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
            dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")));
            dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_WEAPON_UNLOCKED")) + Weapons.GetWeaponViaType(weapon).DefaultName + ".");
            dialog.Show();
            dialog.okbutton.OnClick += () =>
            {
                dialog.Hide();
            };
        }
        else if (type == "new_helmet")
        {
            int helmet = response.GetInt("item_type");

            MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
            dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")));
            dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_HELMET_UNLOCKED")) + Helmets.GetHelmetViaType(helmet).DefaultName + ".");
            dialog.Show();
            dialog.okbutton.OnClick += () =>
            {
                dialog.Hide();
            };
        }
        else if (type == "new_tuning")
        {
            int tuning = response.GetInt("tuning_type");
            // The tuning group picks the localization key for the message prefix, and together
            // with tuning_type it picks the tuning whose name is appended.
            Tunings.TuningGroups tuningGroup = (Tunings.TuningGroups)response.GetInt("tuning_group");

            string reward = string.Empty;

            if (tuningGroup == Tunings.TuningGroups.WeaponCamo)
            {
                reward = "NEW_CAMO_UNLOCKED";
            }
            else if (tuningGroup == Tunings.TuningGroups.HelmetCamo)
            {
                reward = "NEW_CAMO_HELMET_UNLOCKED";
            }
            else if (tuningGroup == Tunings.TuningGroups.HelmetAero)
            {
                reward = "NEW_MASK_UNLOCKED";
            }
            else if (tuningGroup == Tunings.TuningGroups.WeaponHandling)
            {
                reward = "NEW_SERVICE_UNLOCKED";
            }

            MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
            dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")));
            dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord(reward)) + Tunings.GetTuning(tuningGroup, tuning).DefaultName + ".");
            dialog.Show();
            dialog.okbutton.OnClick += () =>
            {
                dialog.Hide();
            };
        }
        else if (type == "new_map")
        {
            // Server map ids are mapped to localization keys in a different order, for example
            // Map04 becomes MAP_01_NAME. Any id not listed is passed to the localizer unchanged.
            string mapName = response.GetUtfString("map_name");
            if (mapName == "Map04")
            {
                mapName = "MAP_01_NAME";
            }
            else if (mapName == "Map01")
            {
                mapName = "MAP_02_NAME";
            }
            else if (mapName == "Map03")
            {
                mapName = "MAP_03_NAME";
            }
            else if (mapName == "Map02")
            {
                mapName = "MAP_04_NAME";
            }
            else if (mapName == "Map05")
            {
                mapName = "MAP_05_NAME";
            }

            MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
            dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("TERRITORIES_REWARD_HEADER")));
            dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("NEW_MAP_UNLOCKED")) + Localization.GetTranslationForWord(Localization.GetWord(mapName)) + ".");
            dialog.Show();
            dialog.okbutton.OnClick += () =>
            {
                dialog.Hide();
            };
        }
    }
}
