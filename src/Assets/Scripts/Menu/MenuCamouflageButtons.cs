/*
 * Drives a panel of six camouflage action buttons that shows one button at a time, at a resting x
 * shared by all of them. ShowButton fills the chosen button's text from the parent MenuCamouflages
 * and parks every button 463 units to the right, disabled. It then either places the new button at
 * once or starts a two-phase slide. Update runs that slide as a small state machine: hiding moves
 * the current button out, then showing moves the new one in and makes it the active one.
 * SetButtonText only refreshes text and enables a button, leaving positions and state alone.
 */
using UnityEngine;

public class MenuCamouflageButtons : MonoBehaviour
{
    [HideInInspector]
    public MenuCamouflages menuCamo;
    public MenuCamouflageButton installed;
    public MenuCamouflageButton upgrade;
    public MenuCamouflageButton required;
    public MenuCamouflageButton requiredMaxPart;
    public MenuCamouflageButton requiredTuning;
    public MenuCamouflageButton requiredVeteran;
    /// <summary>
    /// Multiplied by the frame time to give the SmoothDamp smooth time, so at 3 and a 0.016 s frame
    /// each step aims to arrive in about 0.048 s.
    /// </summary>
    public float speed = 3.0f;

    /// <summary>
    /// leftSpace, blockWidth and constOffset add up to 463, the distance right of the resting x
    /// where buttons wait off view; leftSpace also insets the panel from the screen's right edge.
    /// </summary>
    private float leftSpace = 2;
    private float blockWidth = 386;
    /// <summary>
    /// SmoothDamp velocities kept across frames: index 0 for the button sliding in, index 1 for the
    /// one sliding out.
    /// </summary>
    private float[] velo = new float[2];
    private float constOffset = 75;

    private enum States { idle, hiding, showing };
    private States state = States.idle;

    /// <summary>
    /// The button at rest on screen, or the one being slid out while hiding; null once it is gone.
    /// </summary>
    private MenuCamouflageButton activeButton;

    /// <summary>
    /// The button waiting to slide in; Update reads it only while showing, so it must be set before
    /// the state reaches showing.
    /// </summary>
    private MenuCamouflageButton btnForShow;

    /// <summary>
    /// Resting local position shared by every button, captured from upgrade in Start; before Start
    /// runs it is still the zero vector.
    /// </summary>
    private Vector3 buttonsStartPos;

    void Awake()
    {
        if (menuCamo == null)
        {
            menuCamo = transform.parent.GetComponent<MenuCamouflages>();
        }
    }

    void Start()
    {
        // Pins the panel's x to the camera's right screen extent minus leftSpace, keeping its y
        // and z.
        transform.localPosition = new Vector3(tk2dCamera.Instance.ScreenExtents.xMax - leftSpace, transform.localPosition.y, transform.localPosition.z);
        buttonsStartPos = upgrade.transform.localPosition;
    }

    void Update()
    {
        if (state == States.hiding)
        {
            if (activeButton == null)
            {
                state = States.showing;
            }
            else
            {
                // Eases the outgoing button toward the off-view x; with a resting x of 0 the
                // target is 463.
                activeButton.transform.localPosition = new Vector3
                    (
                        Mathf.SmoothDamp(activeButton.transform.localPosition.x, buttonsStartPos.x + (blockWidth + leftSpace + constOffset), ref velo[1], speed * Time.deltaTime),
                        activeButton.transform.localPosition.y,
                        activeButton.transform.localPosition.z
                    );
                // SmoothDamp can take many frames to close the last gap, so within 1 unit the
                // button is snapped, disabled and dropped, and showing begins in this same frame.
                if (Mathf.Abs(activeButton.transform.localPosition.x - (buttonsStartPos.x + (blockWidth + leftSpace + constOffset))) <= 1)
                {
                    activeButton.transform.localPosition = new Vector3
                    (
                        buttonsStartPos.x + (blockWidth + leftSpace + constOffset),
                        activeButton.transform.localPosition.y,
                        activeButton.transform.localPosition.z
                    );
                    activeButton.gameObject.SetActive(false);
                    activeButton = null;
                    state = States.showing;
                }
            }
        }

        // A separate if rather than an else, so a button that finished hiding above starts sliding
        // in without waiting a frame.
        if (state == States.showing)
        {
            btnForShow.transform.localPosition = new Vector3
                (
                    Mathf.SmoothDamp(btnForShow.transform.localPosition.x, buttonsStartPos.x, ref velo[0], speed * Time.deltaTime),
                    btnForShow.transform.localPosition.y,
                    btnForShow.transform.localPosition.z
                );
            // On arrival within 1 unit, snaps to the resting x and hands over: the shown button
            // becomes activeButton and the state returns to idle.
            if (Mathf.Abs(btnForShow.transform.localPosition.x - buttonsStartPos.x) <= 1)
            {
                btnForShow.transform.localPosition = new Vector3
                (
                    buttonsStartPos.x,
                    btnForShow.transform.localPosition.y,
                    btnForShow.transform.localPosition.z
                );
                activeButton = btnForShow;
                btnForShow = null;
                state = States.idle;
            }

        }
    }

    /// <summary>
    /// Fills the text of the panel field matching btn's type and enables btn; the text goes to that
    /// field, not to btn, so btn is expected to be that same button. Upgrade here shows the plain
    /// price, unlike ShowButton.
    /// </summary>
    public void SetButtonText(MenuCamouflageButton btn, string requiredbtntext)
    {
        if (menuCamo == null)
        {
            menuCamo = transform.parent.GetComponent<MenuCamouflages>();
        }

        switch (btn.buttonType)
        {
            case MenuCamouflageButton.ButtonType.upgrade:
                upgrade.SetCost(menuCamo.GetCurrentCamo().price);
                break;
            case MenuCamouflageButton.ButtonType.required:
                required.SetRequired(menuCamo.GetCurrentCamo().rankpoints_required, requiredbtntext);
                break;
            case MenuCamouflageButton.ButtonType.requiredMaxPart:
				// Max-part text comes from the weapon or the helmet, according to the owner's
				// item; any other item sets no text.
				if (menuCamo.item == SniperArena.Items.weapon)
					requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentWeapon());
				else if (menuCamo.item == SniperArena.Items.helmet)
					requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentHelmet());
                break;
            case MenuCamouflageButton.ButtonType.requiredTuning:
                requiredTuning.SetRequiredTuning(menuCamo.GetCurrentCamo().tuning_required);
                break;
            case MenuCamouflageButton.ButtonType.requiredVeteran:
                break;
            case MenuCamouflageButton.ButtonType.installed:
                installed.SetRemains(requiredbtntext);
                break;
            default:
                break;
        }
        btn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same text filling as SetButtonText, then makes btn the visible button, animating when
    /// another button was already showing.
    /// </summary>
    public void ShowButton(MenuCamouflageButton btn, string requiredbtntext)
    {
        if (menuCamo == null)
        {
            menuCamo = transform.parent.GetComponent<MenuCamouflages>();
        }

        switch (btn.buttonType)
        {
            case MenuCamouflageButton.ButtonType.upgrade:
                Tunings.Tuning tune = menuCamo.GetCurrentCamo();
                // The cost shows 0 when the server reports a nonzero reward for this tuning group
                // and type, otherwise the camo's price.
                upgrade.SetCost(ServerData.GetTuningReward(tune.tuningGroup, tune.tuningType) != 0 ? 0 : tune.price);
                break;
            case MenuCamouflageButton.ButtonType.required:
                required.SetRequired(menuCamo.GetCurrentCamo().rankpoints_required, requiredbtntext);
                break;
            case MenuCamouflageButton.ButtonType.requiredMaxPart:
				if (menuCamo.item == SniperArena.Items.weapon)
					requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentWeapon());
				else if (menuCamo.item == SniperArena.Items.helmet)
					requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentHelmet());
                break;
            case MenuCamouflageButton.ButtonType.requiredTuning:
                requiredTuning.SetRequiredTuning(menuCamo.GetCurrentCamo().tuning_required);
                break;
            case MenuCamouflageButton.ButtonType.requiredVeteran:
                break;
            case MenuCamouflageButton.ButtonType.installed:
                installed.SetRemains(requiredbtntext);
                break;
            default:
                break;
        }

        // A different button was asked for: park every button off view before deciding whether to
        // animate.
        if (btn != activeButton)
        {
            btnForShow = btn;
            OffButtons();
            // Re-enables the old button at the resting x so it is seen sliding out, puts the new
            // one off view at the resting y and z, and lets Update run hiding and then showing.
            if (activeButton != null)
            {
                activeButton.gameObject.SetActive(true);
                activeButton.transform.localPosition = new Vector3
                (
                    buttonsStartPos.x,
                    activeButton.transform.localPosition.y,
                    activeButton.transform.localPosition.z
                );
                btnForShow.transform.localPosition = new Vector3
                (
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset),
                    buttonsStartPos.y,
                    buttonsStartPos.z
                );
                btnForShow.gameObject.SetActive(true);
                state = States.hiding;
            }
            else
            {
                // No button was on screen, so btn is placed at rest at once with no slide.
                activeButton = btn;
                OffButtons();
                btn.gameObject.SetActive(true);
                btn.transform.localPosition = new Vector3
                (
                    buttonsStartPos.x,
                    buttonsStartPos.y,
                    buttonsStartPos.z
                );
                state = States.idle;

            }
        }
        else
        {
            // The same button again: any running slide is cut short by parking the rest and
            // setting btn straight at rest.
            OffButtons();
            btn.transform.localPosition = new Vector3
                (
                    buttonsStartPos.x,
                    buttonsStartPos.y,
                    buttonsStartPos.z
                );
            btn.gameObject.SetActive(true);
            state = States.idle;
        }
    }

    /// <summary>
    /// Moves all six buttons to the off-view x, keeping each one's y and z, and disables them;
    /// ShowButton relies on this so that only the chosen button stays visible.
    /// </summary>
    void OffButtons()
    {
        installed.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), installed.transform.localPosition.y, installed.transform.localPosition.z);
        installed.gameObject.SetActive(false);

        upgrade.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), upgrade.transform.localPosition.y, upgrade.transform.localPosition.z);
        upgrade.gameObject.SetActive(false);

        required.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), required.transform.localPosition.y, required.transform.localPosition.z);
        required.gameObject.SetActive(false);

        requiredMaxPart.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), requiredMaxPart.transform.localPosition.y, requiredMaxPart.transform.localPosition.z);
        requiredMaxPart.gameObject.SetActive(false);

        requiredTuning.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), requiredTuning.transform.localPosition.y, requiredTuning.transform.localPosition.z);
        requiredTuning.gameObject.SetActive(false);

        requiredVeteran.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), requiredVeteran.transform.localPosition.y, requiredVeteran.transform.localPosition.z);
        requiredVeteran.gameObject.SetActive(false);
    }
}
