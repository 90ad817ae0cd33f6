/*
 * Lays out a row of tab buttons across the GUI camera width, sizes their sprites and colliders,
 * places separator copies between them, and moves a selector sprite onto the chosen tab. Init must
 * run before any selection, and Start, SetTabPermament and SetIndex each call it if it has not run
 * yet. A click goes through OnClick to SetIndex, which fires OnSelect only while the mask is idle.
 * ShowMask starts a wipe that Update grows to full width, then fires OnMaskCover and shrinks it
 * back to idle.
 */
using UnityEngine;

public class MenuTabsControl : MonoBehaviour {

	/// <summary>
	/// OnSelect gets the new index after SetIndex moves the selector; OnMaskCover gets currentIndex
	/// once the mask covers the screen.
	/// </summary>
	public delegate void OnSelectDeligate(int index);
	public OnSelectDeligate OnSelect;
	public delegate void OnMaskCoverDeligate(int index);
	public OnMaskCoverDeligate OnMaskCover;

	public GUISsScreenOverride gUISsScreenOverride;
	public tk2dUIItem[] buttons;
	public tk2dSlicedSprite separator;
	public tk2dSlicedSprite border;
	public tk2dSlicedSprite selector;
	public tk2dUIMask mask;

	public float speed = 3.0f;

	public Color offColor = new Color(255.0f/255.0f, 188.0f/255.0f, 0.0f/255.0f, 1.0f);
	public Color onCollor = new Color(52.0f/255.0f, 34.0f/255.0f, 0.0f/255.0f, 1.0f);

	private tk2dCamera guicamera;

	[HideInInspector]
	public int currentIndex;

	public bool playSounds = true;
	public Color diableColor;

	private enum MaskStates {
		idle,
		showing,
		hiding
	}

	private MaskStates maskState;
	/// <summary>
	/// Velocity for SmoothDamp, kept in an array so it can be passed by ref and last across frames;
	/// the showing and hiding phases share it.
	/// </summary>
	private float[] velo = new float[1];

	private bool isInited = false;

	void Start () {
		if (!isInited) {
			Init ();
		}
	}

	public void Init () {
		// With fewer than two buttons nothing is laid out and isInited stays false, so later calls
		// try again.
		if(buttons.Length < 2){
			Debug.LogError("Tab elements less than 2");
			return;
		}
		separator.gameObject.SetActive(false);
		// Hides active child sprites whose name contains Separator, so copies from an earlier Init
		// can be hidden before new ones are placed.
		tk2dSlicedSprite [] separatorsClone = GetComponentsInChildren<tk2dSlicedSprite>();
		foreach(tk2dSlicedSprite sep in separatorsClone){
			if(sep.name.Contains("Separator")){
				sep.gameObject.SetActive(false);
			}
		}
		guicamera = tk2dCamera.Instance;
		float btnWidth = 0.0f;
		if(gUISsScreenOverride == null){
			// Example: border 600 wide with 3 buttons gives (600 - 6) / 3 = 198 per button,
			// leaving a 2-unit gap per button. The override branch makes the border 4 narrower but
			// adds the 4 back, so the buttons keep the same width.
			border.dimensions = new Vector2(guicamera.ScreenExtents.xMax*2 - 96, border.dimensions.y);
			btnWidth = (border.dimensions.x - buttons.Length*2)/buttons.Length;
		} else {
			border.dimensions = new Vector2(guicamera.ScreenExtents.xMax*2 - 96 - 4, border.dimensions.y);
			btnWidth = (border.dimensions.x + 4 - buttons.Length*2)/buttons.Length;
		}
		for (int i=0;i<buttons.Length;i++){
			Vector3 btnPosition = new Vector3(0f,0f,0f);
			if(gUISsScreenOverride == null){
				// Center of button i is the left edge, plus (i+1) widths and gaps, minus half a
				// width, minus 0.5. With 600 and 198, i = 0 gives -300 - 99 + 198 + 2 - 0.5 =
				// -199.5.
				btnPosition = new Vector3((border.dimensions.x/2f)*-1f - btnWidth/2f + ((btnWidth*(i+1f)) + (2f*(i+1f)) - 0.5f), buttons[i].transform.localPosition.y, buttons[i].transform.localPosition.z);
			} else{
				btnPosition = new Vector3((border.dimensions.x + 4)/2f*-1f - btnWidth/2f + ((btnWidth*(i+1f)) + (2f*(i+1f)) - 0.5f), buttons[i].transform.localPosition.y, buttons[i].transform.localPosition.z);
			}
			buttons[i].transform.localPosition = btnPosition;
			tk2dSlicedSprite sprt = buttons[i].GetComponentInChildren<tk2dSlicedSprite>();
			sprt.dimensions = new Vector2(btnWidth, sprt.dimensions.y);
			BoxCollider colider = buttons[i].GetComponent<BoxCollider>();
			colider.size = new Vector3(btnWidth, colider.size.y, colider.size.z);
			// Only enabled buttons get the click handler and offColor. Disabled ones get
			// diableColor and cannot be picked by clicking.
			if(buttons[i].enabled){
				buttons[i].GetComponentInChildren<tk2dTextMesh>().color = offColor;
				buttons[i].OnClickUIItem += this.OnClick;
			}else{
				buttons[i].GetComponentInChildren<tk2dTextMesh>().color = diableColor;
			}
		}
		selector.dimensions = new Vector2(btnWidth + 2, selector.dimensions.y);
		selector.transform.localPosition = new Vector3(buttons[0].transform.localPosition.x, buttons[0].transform.localPosition.y, buttons[0].transform.localPosition.z);
		buttons[0].GetComponentInChildren<tk2dTextMesh>().color = onCollor;

		currentIndex = 0;
		// Runs only on the first Init, so the upward shift is not applied again. Each override
		// whose resolution GetConsent accepts resizes the separator from borderTop and adds
		// another shift.
		if(gUISsScreenOverride != null && !isInited){
			foreach(GUISsScreenOverride.SsOption opt in gUISsScreenOverride.overrides){
				if(MobileScreens.GetConsent(opt.resolution)){
					float sepHeight = opt.borderTop;
					separator.dimensions = new Vector2(sepHeight, 100 - (sepHeight*2));
					separator.transform.localPosition = new Vector3(separator.transform.localPosition.x, separator.transform.localPosition.y + sepHeight, separator.transform.localPosition.z);
				}
			}

		}
		// One separator per gap between buttons. With 600 and 198, the first one sits at -300 +
		// 198 + 2 = -100.
		for (int i=0;i<buttons.Length-1;i++){
			GameObject sep = (GameObject)Instantiate(separator.gameObject, separator.transform.position, separator.transform.rotation);
			sep.SetActive(true);
			sep.transform.parent = transform;
			if(gUISsScreenOverride == null){
				sep.transform.localPosition = new Vector3((border.dimensions.x/2f)*-1f + (btnWidth*(i+1f)) + (2f*(i+1f)), sep.transform.localPosition.y, sep.transform.localPosition.z);
			} else{
				sep.transform.localPosition = new Vector3((border.dimensions.x+4)/2f*-1f + (btnWidth*(i+1f)) + (2f*(i+1f)), sep.transform.localPosition.y, sep.transform.localPosition.z);
			}
		}
		isInited = true;
	}

	/// <summary>
	/// Cancels any wipe by resetting the mask to zero width and idle, then moves the selector
	/// without firing OnSelect. An index out of range is caught and logged.
	/// </summary>
	public void SetTabPermament(int index) {
		if (!isInited) {
			Init ();
		} 
		mask.size.x = 0;
		mask.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		mask.transform.localPosition = new Vector3(guicamera.ScreenExtents.xMin, mask.transform.localPosition.y, mask.transform.localPosition.z);
		maskState = MaskStates.idle;
		try {
			selector.transform.localPosition = buttons[index].transform.localPosition;
			currentIndex = index;
			ChengeTextColor(currentIndex);
		} catch {
			Debug.LogError("Set index fail. Element with Index" + index + " not found");
		}
	}

	/// <summary>
	/// Starts at zero width, anchored at the left screen edge, so Update grows it rightward.
	/// </summary>
	public void ShowMask (){
		mask.size.x = 0;
		mask.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
		mask.transform.localPosition = new Vector3(guicamera.ScreenExtents.xMin, mask.transform.localPosition.y, mask.transform.localPosition.z);
		maskState = MaskStates.showing;
	}
	/// <summary>
	/// Snaps the mask to full width, anchored at the right edge, without changing maskState.
	/// </summary>
	public void HideMask (){
		mask.size.x = guicamera.ScreenExtents.xMax*2;
		mask.anchor = tk2dBaseSprite.Anchor.MiddleRight;
		mask.transform.localPosition = new Vector3(guicamera.ScreenExtents.xMax, mask.transform.localPosition.y, mask.transform.localPosition.z);
	}

	void Update () {
		if (maskState == MaskStates.showing){
			// SmoothDamp only nears its target, so the mask snaps once it is within 50 units.
			// Re-anchoring it to the right edge makes the following shrink uncover the screen from
			// left to right.
			mask.size.x = Mathf.SmoothDamp(mask.size.x, guicamera.ScreenExtents.xMax*2, ref velo[0], speed*Time.deltaTime);
			if (mask.size.x >= guicamera.ScreenExtents.xMax*2-50){
				mask.size.x = guicamera.ScreenExtents.xMax*2;
				mask.anchor = tk2dBaseSprite.Anchor.MiddleRight;
				mask.transform.localPosition = new Vector3(guicamera.ScreenExtents.xMax, mask.transform.localPosition.y, mask.transform.localPosition.z);
				if(OnMaskCover != null){
					OnMaskCover(currentIndex);
				}
				// The hiding branch below runs in this same frame.
				maskState = MaskStates.hiding;
			}
		}
		if (maskState == MaskStates.hiding){
			mask.size.x = Mathf.SmoothDamp(mask.size.x, 0, ref velo[0], speed*Time.deltaTime);
			
			// Near zero the mask snaps shut and returns to idle, so SetIndex accepts selections
			// again.
			if(mask.size.x <= 50){
				mask.size.x = 0;
				maskState = MaskStates.idle;
			}
		}
	}

	void OnClick (tk2dUIItem item) {
		// IndexOf returns -1 for an item not in buttons, and SetIndex then logs the failure.
		// Clicking the tab that is already current skips SetIndex but still plays a sound.
		int index = System.Array.IndexOf(buttons, item);
		if(currentIndex != index)
			SetIndex(index);
		if (playSounds){
			MenuNavigator menuNav = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
			MenuElements ShopMenu = GameObject.Find("ShopBaseMenu").GetComponent<MenuElements>();
			// In the shop menu, tabs 0 and 1 play their own sounds. The object named ShopBaseMenu
			// has to exist for this lookup.
			if (menuNav.GetCurrentMenu() == ShopMenu){
				if (index == 0)
					Sounds.menu.PlaySound("get_money");
				else if (index == 1)
					Sounds.menu.PlaySound("get_gems");
				else 
					Sounds.gameMenu.PlaySound("click_button");
			} else{
				Sounds.gameMenu.PlaySound("click_button");
			}
		}
	}

	public void SetIndex(int index){
		if (!isInited) {
			Init ();
		}
		// Selection requests are ignored while the mask is animating.
		if (maskState == MaskStates.idle){
			try {
				selector.transform.localPosition = buttons[index].transform.localPosition;
				currentIndex = index;
				ChengeTextColor(currentIndex);
				if(OnSelect != null){
					OnSelect(currentIndex);
				}
			} catch {
				Debug.LogError("Set index fail. Element with Index" + index + " not found");
			}
		}
	}
	/// <summary>
	/// Gives the selected tab onCollor and every other tab offColor or diableColor, depending on
	/// whether it is enabled.
	/// </summary>
	private void ChengeTextColor(int index){
		buttons[index].GetComponentInChildren<tk2dTextMesh>().color = onCollor;
		for (int i=0;i<buttons.Length;i++){
			if (i != index) {
				if(buttons[i].enabled){
					buttons[i].GetComponentInChildren<tk2dTextMesh>().color = offColor;
				}else{
					buttons[i].GetComponentInChildren<tk2dTextMesh>().color = diableColor;
				}
			}
		}
	}
}
