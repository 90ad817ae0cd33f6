/*
 * Owns the armory's set of action buttons and animates the switch between them. ShowButton fills
 * in a price, deadline or requirement from the current weapon or helmet. It then moves every
 * button to an off-screen x and deactivates it, and either places the new button directly or
 * starts a two-phase slide run by Update. In that slide the current button moves out to the
 * off-screen x and is deactivated, then the new one moves in to the shared start position. The
 * buttons call back into ShowButton and CreateDialog as clicks and server replies arrive.
 */
using UnityEngine;

public class MenuArmoryButtons : MonoBehaviour {

	public GameObject messagedialogprefab;
	public MenuArmoryButton delivery;
	public MenuArmoryButton install;
	public MenuArmoryButton installed;
	public MenuArmoryButton upgrade;
	public MenuArmoryButton required;
	public MenuArmoryButton requiredCup;
	public MenuArmoryButton requiredCupRank;
	public MenuArmoryButton requiredMaxPart;

	/// <summary>
	/// idle means no slide is running. hiding means activeButton is leaving, and showing means
	/// btnForShow is arriving.
	/// </summary>
	private States state;

	private MenuArmoryButton activeButton;
	/// <summary>
	/// The button waiting to slide in. It is set only while a switch is under way and cleared when
	/// the button lands.
	/// </summary>
	private MenuArmoryButton btnForShow;

	private Vector3 buttonsStartPos;

	[HideInInspector]
	public MenuArmory menuArmory;

	public float speed = 3.0f;
	private float leftSpace = 2.0f;
	/// <summary>
	/// The off-screen x used throughout is buttonsStartPos.x + blockWidth + leftSpace +
	/// constOffset, which is 386 + 2 + 75 = 463 units right of the start slot.
	/// </summary>
	private float blockWidth = 386.0f;

	/// <summary>
	/// SmoothDamp velocities kept between frames: index 0 for the incoming button and index 1 for
	/// the outgoing one.
	/// </summary>
	private float[] velo = new float[2];

	private float constOffset = 75.0f;

	private enum States {
		idle,
		hiding,
		showing
	};

	/// <summary>
	/// Closes any open warning dialogs on the camera tagged DialogCamera. It then instantiates the
	/// prefab centred under the camera's centerPosition and fills in header and message. The caller
	/// must call Show.
	/// </summary>
	public MessageGirl01Dialog CreateDialog(string header, string message) {
		GameObject dcameraobject = GameObject.FindGameObjectWithTag("DialogCamera");
		DialogCamera dcamera = dcameraobject.GetComponent<DialogCamera>();
		dcamera.CloseAllWarningDialogs();

		GameObject obj = (GameObject) Instantiate(messagedialogprefab);

		obj.transform.parent = dcamera.centerPosition;
		obj.transform.localPosition = Vector3.zero;

		MessageGirl01Dialog messagedialog = obj.GetComponent<MessageGirl01Dialog>();
		messagedialog.SetHeader(header);
		messagedialog.SetMessage(message);

		return messagedialog;
	}

	private void Awake() {
		if(menuArmory == null) {
			menuArmory = transform.parent.GetComponent<MenuArmory>();
		}
	}

	/// <summary>
	/// Pins the panel to the right screen edge, less leftSpace. It takes the delivery button's
	/// local position as the one slot every button slides to, so slide targets depend on this
	/// having run.
	/// </summary>
	private void Start() {
		transform.localPosition = new Vector3(tk2dCamera.Instance.ScreenExtents.xMax - leftSpace, transform.localPosition.y, transform.localPosition.z);
		buttonsStartPos = delivery.transform.localPosition;
	}

	/// <summary>
	/// Smoothing time is speed * Time.deltaTime, about 3 * 0.016 ≈ 0.05 s at 60 frames per second,
	/// so each slide settles within a few frames. A button within 1 unit of its target is snapped
	/// onto it, which ends the phase.
	/// </summary>
	private void Update() {
		if(state == States.hiding) {
			// With nothing to hide, go straight to showing.
			if(activeButton == null) {
				state = States.showing;
			} else {
				activeButton.transform.localPosition = new Vector3(
					Mathf.SmoothDamp(activeButton.transform.localPosition.x, buttonsStartPos.x + (blockWidth + leftSpace + constOffset), ref velo[1], speed * Time.deltaTime),
					activeButton.transform.localPosition.y,
					activeButton.transform.localPosition.z
				);
				if(Mathf.Abs(activeButton.transform.localPosition.x - (buttonsStartPos.x + blockWidth + leftSpace + constOffset)) <= 1.0f) {
					activeButton.transform.localPosition = new Vector3(buttonsStartPos.x + (blockWidth + leftSpace + constOffset), activeButton.transform.localPosition.y, activeButton.transform.localPosition.z);
					activeButton.gameObject.SetActive(false);
					activeButton = null;
					state = States.showing;
				}
			}
		}

		if(state == States.showing) {
			btnForShow.transform.localPosition = new Vector3(
				Mathf.SmoothDamp(btnForShow.transform.localPosition.x, buttonsStartPos.x, ref velo[0], speed * Time.deltaTime),
				btnForShow.transform.localPosition.y,
				btnForShow.transform.localPosition.z
			);
			if(Mathf.Abs(btnForShow.transform.localPosition.x - buttonsStartPos.x) <= 1.0f) {
				btnForShow.transform.localPosition = new Vector3(buttonsStartPos.x, btnForShow.transform.localPosition.y, btnForShow.transform.localPosition.z);
				activeButton = btnForShow;
				btnForShow = null;
				state = States.idle;
			}
		}
	}

	/// <summary>
	/// The switch configures the panel's own field of the matching type, not btn itself, so btn is
	/// expected to be one of those fields. Any exception is logged instead of thrown, which leaves
	/// the buttons however far the call had got.
	/// </summary>
	public void ShowButton(MenuArmoryButton btn, int rankpoints_required = 0, int cup_required = 0) {
		try {
			if(menuArmory == null) {
				menuArmory = transform.parent.GetComponent<MenuArmory>();
			}

			switch(btn.buttonType) {
				case MenuArmoryButton.ButtonType.delivery:
					if(menuArmory.item == SniperArena.Items.weapon) {
						delivery.SetCost(menuArmory.GetCurrentWeapon().purchasingOptions.DeliveryCost);
						// A Unix timestamp: purchase time plus delivery duration, which Tick
						// compares against the current time.
						delivery.deliveryTime = menuArmory.GetCurrentWeapon().purchasingOptions.purchaseTimeUTC + menuArmory.GetCurrentWeapon().purchasingOptions.deliveryTime;
					}
					if(menuArmory.item == SniperArena.Items.helmet) {
						delivery.SetCost(menuArmory.GetCurrentHelmet().purchasingOptions.DeliveryCost);
						delivery.deliveryTime = menuArmory.GetCurrentHelmet().purchasingOptions.purchaseTimeUTC + menuArmory.GetCurrentHelmet().purchasingOptions.deliveryTime;
					}
					break;
				case MenuArmoryButton.ButtonType.upgrade:
					if(menuArmory.item == SniperArena.Items.weapon) {
						upgrade.SetCost(menuArmory.GetCurrentWeapon().purchasingOptions.cost);
					}
					if(menuArmory.item == SniperArena.Items.helmet) {
						upgrade.SetCost(menuArmory.GetCurrentHelmet().purchasingOptions.cost);
					}
					break;
				case MenuArmoryButton.ButtonType.required:
					required.SetRequiredIcon(rankpoints_required);
					break;
				case MenuArmoryButton.ButtonType.requiredCup:
					requiredCup.SetRequiredCupIcon(cup_required);
					break;
				case MenuArmoryButton.ButtonType.requiredCupRank:
					requiredCupRank.SetRequiredCupIcon(cup_required);
					requiredCupRank.SetRequiredIcon(rankpoints_required);
					break;
				case MenuArmoryButton.ButtonType.requiredMaxPart:
					requiredMaxPart.SetRequiredMaxPart(menuArmory.GetCurrentWeapon());
					break;
			}

			// For a different button: if one is already active, it is reactivated at the slot
			// after OffButtons, and the new one waits off screen while state is hiding. With no
			// active button, the new one appears at the slot at once.
			if(btn != activeButton) {
				btnForShow = btn;

				OffButtons();

				if(activeButton != null) {

					activeButton.gameObject.SetActive(true);
					activeButton.transform.localPosition = new Vector3(buttonsStartPos.x, activeButton.transform.localPosition.y, activeButton.transform.localPosition.z);

					btnForShow.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, buttonsStartPos.y, buttonsStartPos.z);
					btnForShow.gameObject.SetActive(true);
					state = States.hiding;
				} else {
					activeButton = btn;

					OffButtons();

					btn.gameObject.SetActive(true);
					btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);
					state = States.idle;
				}
			} else {
				// Showing the active button again resets it at the slot with no animation.
				OffButtons();
				btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);
				btn.gameObject.SetActive(true);
				state = States.idle;
			}
		} catch(System.Exception ex) {
			Debug.LogError("Error in ShowBtn: " + ex.ToString());
		}
	}

	/// <summary>
	/// Parks each of the eight buttons at the off-screen x, keeping its own y and z, and
	/// deactivates it.
	/// </summary>
	private void OffButtons() {
		delivery.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, delivery.transform.localPosition.y, delivery.transform.localPosition.z);
		delivery.gameObject.SetActive(false);

		install.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, install.transform.localPosition.y, install.transform.localPosition.z);
		install.gameObject.SetActive(false);

		installed.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, installed.transform.localPosition.y, installed.transform.localPosition.z);
		installed.gameObject.SetActive(false);

		upgrade.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, upgrade.transform.localPosition.y, upgrade.transform.localPosition.z);
		upgrade.gameObject.SetActive(false);

		required.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, required.transform.localPosition.y, required.transform.localPosition.z);
		required.gameObject.SetActive(false);

		requiredCup.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredCup.transform.localPosition.y, requiredCup.transform.localPosition.z);
		requiredCup.gameObject.SetActive(false);

		requiredCupRank.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredCupRank.transform.localPosition.y, requiredCupRank.transform.localPosition.z);
		requiredCupRank.gameObject.SetActive(false);

		requiredMaxPart.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredMaxPart.transform.localPosition.y, requiredMaxPart.transform.localPosition.z);
		requiredMaxPart.gameObject.SetActive(false);
	}
}
