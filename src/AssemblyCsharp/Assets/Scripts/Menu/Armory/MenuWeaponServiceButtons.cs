/*
 * Keeps four service buttons in one slot at the right screen edge and swaps them with a slide.
 * ShowButton configures the chosen button from the current handle of the parent MenuWeaponService.
 * It then either places that button straight away, when nothing is active or it is already active,
 * or starts a swap. In a swap Update slides the active button off to the right, then slides the
 * new one in: idle, then hiding, then showing, then idle again. activeButton is the one on screen
 * and btnForShow the one waiting. SetButtonText configures and activates a button without moving
 * it.
 */
using UnityEngine;

public class MenuWeaponServiceButtons : MonoBehaviour
{
    /// <summary>
    /// idle means nothing moves; hiding and showing are advanced by Update.
    /// </summary>
    private MenuWeaponServiceButtons.States state;

    private MenuWeaponServiceButton activeButton;

    /// <summary>
    /// Set only by ShowButton; Update's showing state expects it to be non-null.
    /// </summary>
    private MenuWeaponServiceButton btnForShow;

    /// <summary>
    /// Copied from the upgrade button in Start and shared by all four buttons as the on-screen
    /// slot.
    /// </summary>
    private Vector3 buttonsStartPos;

    [HideInInspector]
    public MenuWeaponService menu;

    public float speed = 3f;

    /// <summary>
    /// The hidden position is buttonsStartPos.x + leftSpace + blockWidth + constOffset, which is 2
    /// + 386 + 75 = 463 units right of the slot.
    /// </summary>
    private float leftSpace = 2f;

    private float blockWidth = 386f;

    /// <summary>
    /// SmoothDamp velocities: [0] for the incoming button and [1] for the outgoing one. They are
    /// not reset between swaps.
    /// </summary>
    private float[] velo = new float[2];

    private float constOffset = 75f;

    public MenuWeaponServiceButton installed;

    public MenuWeaponServiceButton upgrade;

    public MenuWeaponServiceButton required;

    public MenuWeaponServiceButton requiredTuning;

    private void Awake()
    {
        if (this.menu == null)
        {
            this.menu = base.transform.parent.GetComponent<MenuWeaponService>();
        }
    }

    private void Start()
    {
        // Anchors the panel to the right screen edge; for example, xMax 480 places it at x 478.
        base.transform.localPosition = new Vector3(tk2dCamera.Instance.ScreenExtents.xMax - leftSpace, base.transform.localPosition.y, base.transform.localPosition.z);
        this.buttonsStartPos = upgrade.transform.localPosition;
    }

    private void Update()
    {
        if (this.state == MenuWeaponServiceButtons.States.hiding)
        {
            // With no button to hide, the swap goes straight to showing.
            if (this.activeButton == null)
            {
                this.state = MenuWeaponServiceButtons.States.showing;
            }
            else
            {
                // The smooth time is speed times the frame time; with speed 3 at 60 fps that is
                // 0.05 s.
                this.activeButton.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.activeButton.transform.localPosition.x, this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), ref this.velo[1], this.speed * Time.deltaTime), this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);
                // Within 1 unit the button snaps to the hidden x and is deactivated. The showing
                // block below then starts in the same frame.
                if (Mathf.Abs(this.activeButton.transform.localPosition.x - (this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset))) <= 1f)
                {
                    this.activeButton.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);
                    this.activeButton.gameObject.SetActive(false);
                    this.activeButton = null;
                    this.state = MenuWeaponServiceButtons.States.showing;
                }
            }
        }
        if (this.state == MenuWeaponServiceButtons.States.showing)
        {
            this.btnForShow.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.btnForShow.transform.localPosition.x, this.buttonsStartPos.x, ref this.velo[0], this.speed * Time.deltaTime), this.btnForShow.transform.localPosition.y, this.btnForShow.transform.localPosition.z);
            if (Mathf.Abs(this.btnForShow.transform.localPosition.x - this.buttonsStartPos.x) <= 1f)
            {
                this.btnForShow.transform.localPosition = new Vector3(this.buttonsStartPos.x, this.btnForShow.transform.localPosition.y, this.btnForShow.transform.localPosition.z);
                // The arrived button becomes the active one, so a later ShowButton slides it out.
                this.activeButton = this.btnForShow;
                this.btnForShow = null;
                this.state = MenuWeaponServiceButtons.States.idle;
            }
        }
    }

    /// <summary>
    /// Configures the matching field (upgrade, required and so on) by btn's type, so btn should be
    /// one of the four buttons.
    /// </summary>
    public void SetButtonText(MenuWeaponServiceButton btn, string requiredbtntext)
    {
        if (this.menu == null)
        {
            this.menu = base.transform.parent.GetComponent<MenuWeaponService>();
        }
        switch (btn.buttonType)
        {
            case MenuWeaponServiceButton.ButtonType.upgrade:
                if (this.menu.item == SniperArena.Items.weapon)
                {
                    // Cost is 0 when the server reports a nonzero reward for the handle's group
                    // and type; for example, reward 3 shows 0. Otherwise the handle's price is
                    // shown.
                    this.upgrade.SetCost(ServerData.GetTuningReward(this.menu.GetCurrentHandle().tuningGroup, this.menu.GetCurrentHandle().tuningType) != 0 ? 0 : this.menu.GetCurrentHandle().price);
                }
                break;
            case MenuWeaponServiceButton.ButtonType.required:
                if (this.menu.item == SniperArena.Items.weapon)
                {

                    this.required.SetRequired(this.menu.GetCurrentHandle().rankpoints_required, requiredbtntext);
                }
                break;
            case MenuWeaponServiceButton.ButtonType.requiredTuning:
                // Unlike the other cases, this one has no weapon-menu check.
                this.requiredTuning.SetRequiredTuning(this.menu.GetCurrentHandle().tuning_required);
                break;
            case MenuWeaponServiceButton.ButtonType.installed:
                if (this.menu.item == SniperArena.Items.weapon)
                {
                    this.installed.SetRemains(requiredbtntext);
                }
                break;

        }
        btn.gameObject.SetActive(true);
    }

    public void ShowButton(MenuWeaponServiceButton btn, string requiredbtntext)
    {
        if (this.menu == null)
        {
            this.menu = base.transform.parent.GetComponent<MenuWeaponService>();
        }
        switch (btn.buttonType)
        {
            case MenuWeaponServiceButton.ButtonType.upgrade:
                if (this.menu.item == SniperArena.Items.weapon)
                {
                    this.upgrade.SetCost(ServerData.GetTuningReward(this.menu.GetCurrentHandle().tuningGroup, this.menu.GetCurrentHandle().tuningType) != 0 ? 0 : this.menu.GetCurrentHandle().price);
                }
                break;
            case MenuWeaponServiceButton.ButtonType.required:
                if (this.menu.item == SniperArena.Items.weapon)
                {
                    this.required.SetRequired(this.menu.GetCurrentHandle().rankpoints_required, requiredbtntext);
                }
                break;
            case MenuWeaponServiceButton.ButtonType.requiredTuning:
                this.requiredTuning.SetRequiredTuning(this.menu.GetCurrentHandle().tuning_required);
                break;
            case MenuWeaponServiceButton.ButtonType.installed:
                if (this.menu.item == SniperArena.Items.weapon)
                {
                    this.installed.SetRemains(requiredbtntext);
                }
                break;

        }
        // A different button starts a swap; the same button is only reset in place.
        if (btn != this.activeButton)
        {
            this.btnForShow = btn;
            // OffButtons hides all four, including both swap partners, so they are reactivated
            // right after.
            this.OffButtons();
            if (this.activeButton != null)
            {
                // The outgoing button is put back at the slot and the incoming one is parked 463
                // units to the right.
                this.activeButton.gameObject.SetActive(true);
                this.activeButton.transform.localPosition = new Vector3(this.buttonsStartPos.x, this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);
                this.btnForShow.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.buttonsStartPos.y, this.buttonsStartPos.z);
                this.btnForShow.gameObject.SetActive(true);
                this.state = MenuWeaponServiceButtons.States.hiding;
            }
            else
            {
                // With nothing on screen, the button appears at the slot without animation.
                this.activeButton = btn;
                this.OffButtons();
                btn.gameObject.SetActive(true);
                btn.transform.localPosition = new Vector3(this.buttonsStartPos.x, this.buttonsStartPos.y, this.buttonsStartPos.z);
                this.state = MenuWeaponServiceButtons.States.idle;
            }
        }
        else
        {
            // Re-showing the active button cancels any running slide by forcing idle.
            this.OffButtons();
            btn.transform.localPosition = new Vector3(this.buttonsStartPos.x, this.buttonsStartPos.y, this.buttonsStartPos.z);
            btn.gameObject.SetActive(true);
            this.state = MenuWeaponServiceButtons.States.idle;

        }

    }

    /// <summary>
    /// Parks each button at the hidden x, keeping its own y and z, and deactivates it.
    /// </summary>
    private void OffButtons()
    {
        this.installed.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.installed.transform.localPosition.y, this.installed.transform.localPosition.z);
        this.installed.gameObject.SetActive(false);
        this.upgrade.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.upgrade.transform.localPosition.y, this.upgrade.transform.localPosition.z);
        this.upgrade.gameObject.SetActive(false);
        this.required.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.required.transform.localPosition.y, this.required.transform.localPosition.z);
        this.required.gameObject.SetActive(false);
        this.requiredTuning.transform.localPosition = new Vector3(this.buttonsStartPos.x + (this.blockWidth + this.leftSpace + this.constOffset), this.requiredTuning.transform.localPosition.y, this.requiredTuning.transform.localPosition.z);
        this.requiredTuning.gameObject.SetActive(false);
    }

    private enum States
    {
        idle,
        hiding,
        showing
    }
}
