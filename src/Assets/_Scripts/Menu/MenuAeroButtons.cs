/*
 * Slides one of six banner buttons horizontally in and out of view on a menu, with content taken
 * from the current item of a MenuHelmetAero. ShowButton fills the chosen banner. It either puts
 * the banner in place at once or starts a two-phase animation: Update slides the active banner off
 * to the right (hiding), then slides the new one to the start position (showing), then returns to
 * idle. ShowButton and Update share activeButton, btnForShow, state and velo. Positions rely on
 * buttonsStartPos, which Start copies from the upgrade banner.
 */
using UnityEngine;

public class MenuAeroButtons : MonoBehaviour
{
	public float speed = 3.0f;
	float leftSpace = 2;//ìèíèìàëüíîå ðàññòîÿíèå îò êðàÿ ýêðàíà
	float blockWidth = 386;//øèðèíà áàííåðîâ (ïëàøåê ñ ëåâîé ñòîðîíû)
	/// <summary>
	/// Index 0 holds the SmoothDamp velocity for the banner sliding in and index 1 for the one
	/// sliding out, so the two motions do not disturb each other.
	/// </summary>
	float[] velo = new float[2];
	float constOffset = 75;//ïðèáàâî÷íîå çíà÷åíèå, ÷òîáû ïîëíîñòüþ ñêðûòü ýëåìåíòû çà ýêðàíîì ïîñëå ðàñ÷åòîâ ñìåùåíèÿ
	
	public MenuAeroButton installed;
	public MenuAeroButton upgrade;
	public MenuAeroButton required;
	public MenuAeroButton requiredMaxPart;
	public MenuAeroButton requiredTuning;
	public MenuAeroButton inDevelop;
	
	enum States		{   
		idle,
		hiding,
		showing,
	}
	States state = States.idle;

	MenuAeroButton activeButton;
	MenuAeroButton btnForShow;//êíîïêà, êîòîðàÿ ñìåñòèòñÿ ïîñëå ïåðâîãî ñêðûâàíèÿ èëè æå äâóõ ñêðûâàíèé ó áàííåðîâ
	Vector3 buttonsStartPos;//ñòàðòîâàÿ ïîçèöèÿ áàííåðîâ (ïëàøåê)
	
	[HideInInspector]
	public MenuHelmetAero menuCamo;
	
	void Awake()
	{
		// Falls back to the parent's component when none is assigned. SetButtonText and ShowButton
		// repeat this check, so calls made before Awake still find it.
		if (menuCamo == null) 
		{
			menuCamo = transform.parent.GetComponent<MenuHelmetAero>();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Pins the panel to the right screen edge minus leftSpace. For example, xMax 512 gives x =
		// 510.
		transform.localPosition = new Vector3(tk2dCamera.Instance.ScreenExtents.xMax - leftSpace, transform.localPosition.y, transform.localPosition.z);
		buttonsStartPos = upgrade.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(state == States.hiding)
		{
			// With no banner to hide, it goes straight to showing.
			if (activeButton == null) 
			{
				state = States.showing;
			}
			else
			{
				// The off-screen target is start x + 386 + 2 + 75 = start x + 463. The smooth time
				// is speed times frame time, about 3.0 × 0.016 ≈ 0.048 s.
				activeButton.transform.localPosition = new Vector3(Mathf.SmoothDamp(activeButton.transform.localPosition.x, buttonsStartPos.x + blockWidth + leftSpace + constOffset, ref velo[1], speed * Time.deltaTime), activeButton.transform.localPosition.y, activeButton.transform.localPosition.z);
				// SmoothDamp only approaches its target, so the banner snaps once it is within 1
				// unit. It is then disabled and cleared, and the showing phase begins.
				if(Mathf.Abs(activeButton.transform.localPosition.x - (buttonsStartPos.x + blockWidth + leftSpace + constOffset)) <= 1)
				{
					activeButton.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, activeButton.transform.localPosition.y, activeButton.transform.localPosition.z);
					activeButton.gameObject.SetActive(false);
					activeButton = null;
					state = States.showing;
				}
			}
		}
		
		// This is not an else, so showing can begin in the same frame that hiding ends. It needs
		// btnForShow, which ShowButton sets.
		if(state == States.showing)
		{
			btnForShow.transform.localPosition = new Vector3(Mathf.SmoothDamp(btnForShow.transform.localPosition.x, buttonsStartPos.x, ref velo[0], speed * Time.deltaTime), btnForShow.transform.localPosition.y, btnForShow.transform.localPosition.z);
			if(Mathf.Abs(btnForShow.transform.localPosition.x - buttonsStartPos.x) <= 1)
			{
				btnForShow.transform.localPosition = new Vector3(buttonsStartPos.x, btnForShow.transform.localPosition.y, btnForShow.transform.localPosition.z);
				// The banner that has arrived becomes the active one, which is what the next
				// ShowButton call compares against.
				activeButton = btnForShow;
				btnForShow = null;
				state = States.idle;
			}
		}
	}

	/// <summary>
	/// Fills the banner and enables it without moving it or changing state. Unlike ShowButton, the
	/// upgrade cost here is always the item's price.
	/// </summary>
	public void SetButtonText(MenuAeroButton btn, string requiredbtntext)
	{
		if (menuCamo == null) 
		{
			menuCamo = transform.parent.GetComponent<MenuHelmetAero>();
		}
		
		switch (btn.buttonType) 
		{
		case MenuAeroButton.ButtonType.upgrade:
			upgrade.SetCost(menuCamo.GetCurrentCamo().price);
			break;
		case MenuAeroButton.ButtonType.required:
			required.SetRequired(menuCamo.GetCurrentCamo().rankpoints_required, requiredbtntext);
			break;
		case MenuAeroButton.ButtonType.requiredMaxPart:
			// The max-part banner is only filled for helmets. For other items it is enabled with
			// its old content.
			if(menuCamo.item == SniperArena.Items.helmet)
			{
				requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentHelmet());
			}
			break;
		case MenuAeroButton.ButtonType.requiredTuning:					
			requiredTuning.SetRequiredTuning(menuCamo.GetCurrentCamo().tuning_required);
			break;
		case MenuAeroButton.ButtonType.installed:
			installed.SetRemains(requiredbtntext);
			break;        
		}
		
		btn.gameObject.SetActive(true);
	}

	public void ShowButton(MenuAeroButton btn, string requiredbtntext)
	{
		if (menuCamo == null) 
		{
			menuCamo = transform.parent.GetComponent<MenuHelmetAero>();
		}
		
		switch (btn.buttonType) 
		{
		case MenuAeroButton.ButtonType.upgrade:
			Tunings.Tuning curCamo = menuCamo.GetCurrentCamo();
			// The price is shown only when the reward lookup returns 0; otherwise the cost is 0.
			upgrade.SetCost((ServerData.GetTuningReward(curCamo.tuningGroup, curCamo.tuningType) == 0) ? curCamo.price : 0);
			break;
		case MenuAeroButton.ButtonType.required:
			required.SetRequired(menuCamo.GetCurrentCamo().rankpoints_required, requiredbtntext);
			break;
		case MenuAeroButton.ButtonType.requiredMaxPart:
			if(menuCamo.item == SniperArena.Items.helmet)
			{
				requiredMaxPart.SetRequiredMaxPart(menuCamo.GetCurrentHelmet());
			}
			break;
		case MenuAeroButton.ButtonType.requiredTuning:					
			requiredTuning.SetRequiredTuning(menuCamo.GetCurrentCamo().tuning_required);
			break;
		case MenuAeroButton.ButtonType.installed:
			installed.SetRemains(requiredbtntext);
			break;        
		}

		// A different banner was requested, so it must replace whatever is showing.
		if (btn != activeButton)
		{
			btnForShow = btn;
			// This also hides the current banner. It is switched back on at start x just below so
			// it can be animated away.
			OffButtons();
			if (activeButton != null)
			{
				activeButton.gameObject.SetActive(true);
				activeButton.transform.localPosition = new Vector3(buttonsStartPos.x, activeButton.transform.localPosition.y, activeButton.transform.localPosition.z);
				// The new banner waits at the off-screen x, using the start y and z, until the
				// hiding phase ends.
				btnForShow.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, buttonsStartPos.y, buttonsStartPos.z);
				btnForShow.gameObject.SetActive(true);

				state = States.hiding;
			}
			else
			{
				// With nothing on screen there is nothing to slide out, so the banner appears in
				// place at once.
				activeButton = btn;
				OffButtons();
				btn.gameObject.SetActive(true);
				btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);
				state = States.idle;
			}
		}
		else
		{            
			// The same banner was requested again. It is refilled and snapped into place, and any
			// running animation is cancelled by going idle.
			OffButtons();
			btn.transform.localPosition = new Vector3(buttonsStartPos.x, buttonsStartPos.y, buttonsStartPos.z);
			btn.gameObject.SetActive(true);
			state = States.idle;
		}
	}

	/// <summary>
	/// Parks banners at the off-screen x (start x + 463) and disables them.
	/// </summary>
	void OffButtons()
	{
		installed.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, installed.transform.localPosition.y, installed.transform.localPosition.z);
		installed.gameObject.SetActive(false);

		upgrade.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, upgrade.transform.localPosition.y, upgrade.transform.localPosition.z);
		upgrade.gameObject.SetActive(false);

		required.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, required.transform.localPosition.y, required.transform.localPosition.z);
		required.gameObject.SetActive(false);

		requiredMaxPart.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredMaxPart.transform.localPosition.y, requiredMaxPart.transform.localPosition.z);
		requiredMaxPart.gameObject.SetActive(false);

		requiredTuning.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredTuning.transform.localPosition.y, requiredTuning.transform.localPosition.z);
		requiredTuning.gameObject.SetActive(false);

		inDevelop.transform.localPosition = new Vector3(buttonsStartPos.x + blockWidth + leftSpace + constOffset, requiredTuning.transform.localPosition.y, requiredTuning.transform.localPosition.z);
		inDevelop.gameObject.SetActive(false);
	}
}
