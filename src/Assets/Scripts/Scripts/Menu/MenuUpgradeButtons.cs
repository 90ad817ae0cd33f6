/*
 * Runs the purchase buttons of an upgrade menu, showing one of four buttons at a time and sliding
 * it horizontally into place. ShowButton first prices the delivery or upgrade button from the
 * current weapon or helmet stage. It then parks every button off to the right with OffButtons and
 * either snaps the chosen one in or starts a two-step animation. In that animation, Update first
 * slides the previous button out (hiding) and then slides the new one in (showing). Start must run
 * before ShowButton, since it records buttonsStartPos and finds the MenuUpgrade on the parent.
 */
using UnityEngine;

public class MenuUpgradeButtons : MonoBehaviour
{
    /// <summary>
    /// idle means no animation; hiding moves activeButton out to the right; showing moves
    /// btnForShow to buttonsStartPos.x.
    /// </summary>
    private enum States
    {
        idle,
        hiding,
        showing,
    }

    public GameObject messagedialogprefab;

    public MenuUpgradeButton delivery;
    public MenuUpgradeButton install;
    public MenuUpgradeButton installed;
    public MenuUpgradeButton upgrade;
    /// <summary>
    /// Used as SmoothDamp's smoothTime after multiplying by Time.deltaTime, so at 60 fps it is
    /// about 3 * 0.0167 = 0.05 seconds.
    /// </summary>
    public float speed = 3;
    
    private States state = States.idle;
    /// <summary>
    /// Together with blockWidth and constOffset this gives the hidden offset, 2 + 386 + 75 = 463
    /// units to the right of buttonsStartPos.x.
    /// </summary>
    float leftSpace = 2;
    float blockWidth = 386;
    /// <summary>
    /// SmoothDamp velocity carried between frames: index 0 for the showing slide, index 1 for the
    /// hiding slide.
    /// </summary>
    float[] velo = new float[2];
    float constOffset = 75;
    /// <summary>
    /// The button currently on screen, or null before the first ShowButton call and briefly after a
    /// hide completes.
    /// </summary>
    private MenuUpgradeButton activeButton;
    /// <summary>
    /// Target of the showing slide; it must be set before state becomes showing, because Update
    /// dereferences it there.
    /// </summary>
    private MenuUpgradeButton btnForShow;
    private Vector3 buttonsStartPos;

    [HideInInspector]
    public MenuUpgrade menuUpgrade;

    /// <summary>
    /// Closes any open warning dialogs first, then parents a new dialog instance to the dialog
    /// camera's center point with zero local offset. It relies on an object tagged DialogCamera
    /// existing.
    /// </summary>
    public MessageGirl01Dialog CreateDialog(string header, string message)
    {
        GameObject dialogcamera = GameObject.FindGameObjectWithTag("DialogCamera");
        DialogCamera cameraComponent = dialogcamera.GetComponent<DialogCamera>();
        cameraComponent.CloseAllWarningDialogs();

        GameObject dialog = (GameObject)Instantiate(messagedialogprefab);
        dialog.transform.parent = cameraComponent.centerPosition;
        dialog.transform.localPosition = Vector3.zero;

        MessageGirl01Dialog messageDialog = dialog.GetComponent<MessageGirl01Dialog>();
        messageDialog.SetHeader(header);
        messageDialog.SetMessage(message);
        return messageDialog;
    }

    void Start()
    {
        // Pins the panel to the right edge of the tk2d camera view, inset by leftSpace.
        this.transform.localPosition = new Vector3(
            tk2dCamera.Instance.ScreenExtents.xMax - leftSpace, this.transform.localPosition.y, this.transform.localPosition.z);

        // The delivery button's local position serves as the shared resting position for all four
        // buttons.
        buttonsStartPos = this.delivery.transform.localPosition;
        menuUpgrade = this.transform.parent.GetComponent<MenuUpgrade>();
    }

    void Update()
    {
        if (state == States.hiding)
        {
            // With nothing to hide, go straight to sliding the new button in.
            if (activeButton == null)
            {
                state = States.showing;
            }
            else
            {
                this.activeButton.transform.localPosition = new Vector3(Mathf.SmoothDamp(activeButton.transform.localPosition.x, 
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset), ref velo[1], speed * Time.deltaTime), 
                    this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);

                // Within 1 unit the button snaps exactly to the hidden position, is disabled, and
                // hands over to the showing phase.
                if (Mathf.Abs(this.activeButton.transform.localPosition.x - (buttonsStartPos.x + (blockWidth + leftSpace + constOffset))) <= 1)
                {
                    this.activeButton.transform.localPosition = new Vector3(
                        buttonsStartPos.x + (blockWidth + leftSpace + constOffset), this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);

                    this.activeButton.gameObject.SetActive(false);
                    this.activeButton = null;
                    state = States.showing;
                }
            }
        }
        // This is a separate if, not an else, so a hide that finishes this frame starts the
        // slide-in on the same frame.
        if (state == States.showing)
        {
            this.btnForShow.transform.localPosition = new Vector3(Mathf.SmoothDamp(btnForShow.transform.localPosition.x,
                buttonsStartPos.x, ref velo[0], speed * Time.deltaTime),
                this.btnForShow.transform.localPosition.y, this.btnForShow.transform.localPosition.z);

            if (Mathf.Abs(this.btnForShow.transform.localPosition.x - buttonsStartPos.x) <= 1)
            {
                this.btnForShow.transform.localPosition = new Vector3(buttonsStartPos.x,
                    this.btnForShow.transform.localPosition.y, this.btnForShow.transform.localPosition.z);

                // The shown button becomes activeButton, so the next ShowButton call with a
                // different button will animate it out.
                this.activeButton = this.btnForShow;
                this.btnForShow = null;
                state = States.idle;
            }
        }
    }

    public void TryAutomaticSwitchStage()
    {
        try
        {
            // The coroutine is started by name; a failure is only logged.
            StartCoroutine("NextStageClick");
        }
        catch
        {
            Debug.Log("Cant start NextStageClick");
        }
    }

    /// <summary>
    /// After one second, this presses the stage-right button, but only if that button is active and
    /// the next purchasable stage directly follows the current one. For example, current stage 2
    /// with next new stage 3 clicks, but next new stage 4 does not. Exceptions, such as having no
    /// next stage, are caught and logged.
    /// </summary>
    System.Collections.IEnumerator NextStageClick()
    {
        yield return new WaitForSeconds(1);
        if (menuUpgrade.stages.rightBtn.gameObject.activeSelf)
        {
            try
            {
                if (menuUpgrade.item == SniperArena.Items.weapon)
                {
                    WeaponPart p = menuUpgrade.GetPart();
                    WeaponPartStage nextNewStage = Weapons.GetNewStageForPurchase(p);
                    if (menuUpgrade.GetCurrentStage().stage + 1 == nextNewStage.stage)
                    {
                        menuUpgrade.stages.rightBtn.SimulateClick();
                    }
                }

                if (menuUpgrade.item == SniperArena.Items.helmet)
                {
                    HelmetPart p = menuUpgrade.GetPartForHelmet();
                    HelmetPartStage nextNewStage = Helmets.GetNewStageForPurchase(p);
                    if (menuUpgrade.GetCurrentStageForHelmet().stage + 1 == nextNewStage.stage)
                    {
                        menuUpgrade.stages.rightBtn.SimulateClick();
                    }
                }
            }
            catch
            {
                Debug.Log("Next stage not found. Its okey");
            }
        }
    }

    public void ShowButton(MenuUpgradeButton btn)
    {
        // Only delivery and upgrade buttons carry prices. The delivery time is purchaseTimeUTC
        // plus deliveryTime from the current stage.
        switch (btn.buttonType)
        {
            case MenuUpgradeButton.ButtonType.delivery:
                if (menuUpgrade.item == SniperArena.Items.weapon)
                {
                    this.delivery.SetCost(menuUpgrade.GetCurrentStage().purchasingOptions.DeliveryCost);
                    this.delivery.deliveryTime = menuUpgrade.GetCurrentStage().purchasingOptions.purchaseTimeUTC + menuUpgrade.GetCurrentStage().purchasingOptions.deliveryTime;
                }

                if (menuUpgrade.item == SniperArena.Items.helmet)
                {
                    this.delivery.SetCost(menuUpgrade.GetCurrentStageForHelmet().purchasingOptions.DeliveryCost);
                    this.delivery.deliveryTime = menuUpgrade.GetCurrentStageForHelmet().purchasingOptions.purchaseTimeUTC + menuUpgrade.GetCurrentStageForHelmet().purchasingOptions.deliveryTime;
                }
                break;
            case MenuUpgradeButton.ButtonType.upgrade:
                if (menuUpgrade.item == SniperArena.Items.weapon)
                    this.upgrade.SetCost(menuUpgrade.GetCurrentStage().purchasingOptions.cost);

                if (menuUpgrade.item == SniperArena.Items.helmet)
                    this.upgrade.SetCost(menuUpgrade.GetCurrentStageForHelmet().purchasingOptions.cost);
                break;
            default:
                break;
        }

        // Switching to a different button: parked positions are reset first, then either animated
        // or snapped in.
        if (btn != this.activeButton)
        {
            btnForShow = btn;
            OffButtons();

            // OffButtons also disabled the old button, so it is re-enabled at the resting spot
            // while the new one waits off-screen to slide in after it.
            if (this.activeButton != null)
            {
                this.activeButton.gameObject.SetActive(true);
                this.activeButton.transform.localPosition = new Vector3(
                    this.buttonsStartPos.x, this.activeButton.transform.localPosition.y, this.activeButton.transform.localPosition.z);

                this.btnForShow.transform.localPosition = new Vector3(
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset), buttonsStartPos.y, buttonsStartPos.z);
                this.btnForShow.gameObject.SetActive(true);

                state = States.hiding;
            }
            else
            {
                // First button ever shown: it is placed directly with no animation.
                activeButton = btn;
                
                OffButtons();
                btn.gameObject.SetActive(true);
                btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);

                state = States.idle;
            }

        }
        else
        {
            // Same button again: it is re-placed and re-enabled, and any running animation is
            // dropped by returning to idle.
            OffButtons();
            btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);

            btn.gameObject.SetActive(true);
            state = States.idle;
        }
    }   

    /// <summary>
    /// Moves all four buttons to the hidden x offset, keeping their y and z, and disables them.
    /// </summary>
    void OffButtons()
    {
        delivery.transform.localPosition = new Vector3(
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset), delivery.transform.localPosition.y, delivery.transform.localPosition.z);

        delivery.gameObject.SetActive(false);

        install.transform.localPosition = new Vector3(
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset), install.transform.localPosition.y, install.transform.localPosition.z);

        install.gameObject.SetActive(false);

        installed.transform.localPosition = new Vector3(
                    buttonsStartPos.x + (blockWidth + leftSpace + constOffset), installed.transform.localPosition.y, installed.transform.localPosition.z);

        installed.gameObject.SetActive(false);

        upgrade.transform.localPosition = new Vector3(
         buttonsStartPos.x + (blockWidth + leftSpace + constOffset), upgrade.transform.localPosition.y, upgrade.transform.localPosition.z);

        upgrade.gameObject.SetActive(false);
    }
}
