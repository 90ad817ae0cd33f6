/*
 * Runs menu transitions as a per-frame state machine and keeps a stack of visited menus, with
 * history[pose] as the visible one. SetNextmenu, accepted only while Idle, disables input, copies
 * the target's background sprites and enters Change. Update then moves through Hiding (the mask
 * widens and the menus swap which elements are active), Showing (the mask slides across) and Reset
 * (history is pushed or popped, input returns and OnMenuShowed fires). isBack decides whether
 * Reset pops or pushes. The velo array holds SmoothDamp velocities, and SetNextmenu zeroes them at
 * the start of every transition.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuNavigator : MonoBehaviour {
	/// <summary>
	/// OnMenuShow and OnMenuHide receive nextMenu, and OnMenuShowed receives the new current menu
	/// after Reset.
	/// </summary>
	public delegate void OnMenuDgt(MenuElements element);
	public OnMenuDgt	OnMenuShowed	= null;
	public OnMenuDgt	OnMenuHide		= null;
	public OnMenuDgt	OnMenuShow		= null;

	public Transform topMenu;
	/// <summary>
	/// Index of the current menu in history; since it starts at 0, history must hold the starting
	/// menu at index 0 before Start runs.
	/// </summary>
	public int pose = 0;


	public enum States
	{
		Idle,
		Change,
		Hiding,
		Showing,
		Reset
	}


	public List<MenuElements> history;

	public GameObject cartButton;
	/// <summary>
	/// Set by SetNextmenu and cleared in Reset; every non-Idle branch of Update dereferences it.
	/// </summary>
	[HideInInspector] public MenuElements nextMenu = null;

	public float	speed;
	private	States _state = States.Idle;
	/// <summary>
	/// SmoothDamp velocities: 0 is mask width, 1 is mask x, 2 and 3 are bottom menu hide and show,
	/// 4 to 6 are preview hide scale, 7 to 9 are preview show scale, and 10 is the top menu.
	/// </summary>
	float	[]		velo = new float[11];

	public tk2dUIMask mask;

	public Transform backgroundClassic;

	public tk2dUIItem backBtn;

	/// <summary>
	/// Events fire only on an actual change: entering Showing raises OnMenuShow and entering Hiding
	/// raises OnMenuHide, both with nextMenu.
	/// </summary>
	public States state
	{
		get
		{
			return _state;
		}
		set
		{
			if(_state != value)
			{
				_state = value;
				if(_state == States.Showing)
				{
					if(OnMenuShow != null) OnMenuShow(nextMenu);
				}
				else
				{
					if(_state == States.Hiding)
					{
						if(OnMenuHide != null) OnMenuHide(nextMenu);
					}
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		backBtn.OnClick += OnBackBtn;
		CheckCartButtonVisibility();
	}

	/// <summary>
	/// Only ever turns the cart button on, never off. It is skipped on the shop and battle result
	/// menus or when the button is already active. On iOS or Android it waits for the billing
	/// instance to exist and report isInited; because Update calls this on every Idle frame, the
	/// button appears once that happens.
	/// </summary>
	void CheckCartButtonVisibility()
	{
		if(cartButton != null)
		{
			if(history[pose].name != "ShopMenu" && history[pose].name != "ShopBaseMenu" && history[pose].name != "BattleResultsMenu" && !cartButton.activeSelf)
			{
				if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
					cartButton.SetActive(true);
				} else if(NativePlugin.IsIOS() || NativePlugin.IsAndroid()) {
					if(SAAndroidBilling.Instance == null) {
						return;
					}
					if(SAAndroidBilling.Instance.isInited) {
						cartButton.SetActive(true);
					}
				} else {
					cartButton.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored during a transition. With a previous entry it starts a transition back to
	/// history[pose-1]; at the bottom of the stack it offers to quit, except on iOS and web.
	/// </summary>
	public void OnBackBtn()
	{
		if(state != States.Idle) return;
			
		if(pose-1 >= 0)
		{
			SetNextmenu(history[pose-1]);
			// Set after SetNextmenu so that Reset removes the current entry instead of pushing the
			// target.
			isBack = true;
            Sounds.menu.PlaySound("click_back");

            // проверка на очистку сквадида для стека
            MenuElements squadMenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
            // This applies only when both the current and the previous entries are the squad menu
            // and a previous squad id was stored; the stored id then becomes current again and is
            // cleared.
            if (history[pose - 1] == squadMenu && history[pose] == squadMenu && MenuSquad.prev_squadID != 0)
            {
                MenuSquad.squadID = MenuSquad.prev_squadID;
                MenuSquad.prev_squadID = 0;
            }

            // восстановление режима турнира при возврате на карту
            MenuElements menu = GameObject.Find("WarNodesMenu").GetComponent<MenuElements>();
            var effectsB = menu.elements[0].GetComponent<WarNodesMenu>();
            string strTournament = Localization.GetTranslationForWord(Localization.GetWord("TOURNAMENT_SLIDER"));
            // Tournament mode is re-enabled only when going back to the war nodes menu while its
            // territory label shows the translated tournament text.
            if (history[pose - 1] == menu && effectsB.territory_name.text == strTournament)
            {
                effectsB.is_tournament = true;
            }
        }
		else
		{
			if(SniperArena.APP_DEBUGMODE) Debug.LogWarning("Pose equal -1 Oops");

            if (NativePlugin.IsIOS() || NativePlugin.IsWeb())
                return;

            var menu = CreateConfirmDialog(
                Localization.GetTranslationForWord(Localization.GetWord("CONFIRM_DIALOG_HEADER")),
                Localization.GetTranslationForWord(Localization.GetWord("EXIT_GAME_MESSAGE"))
            );
            // Yes disconnects from the game and the socket before quitting.
            menu.yesbutton.OnClick += delegate
            {
                SocketServerLink.Instance.DisconnectGame();
                SocketServerLink.Instance.Disconnect();
                Application.Quit();
            };
            menu.Show();
		}
	}

	public MenuElements GetCurrentMenu()
	{
		return history[pose];
	}

	/// <summary>
	/// Each call advances one SmoothDamp step, using speed times deltaTime as smooth time. Hiding
	/// aims at y -275, then snaps there and deactivates the object once y reaches -250 or lower.
	/// Showing activates the object, aims at 0 and snaps to 0 once y is -25 or higher.
	/// </summary>
	void SwitchBottomMenu(Transform trs, bool toOff)
	{
		if(toOff)
		{	
			trs.localPosition = new Vector3(trs.localPosition.x, Mathf.SmoothDamp(trs.localPosition.y, -275, ref velo[2], speed * Time.deltaTime), trs.localPosition.z);
			if(-250 >= trs.localPosition.y)
			{
				trs.localPosition = new Vector3(trs.localPosition.x, -275, trs.localPosition.z);
				trs.gameObject.SetActive(false);
			}
		}
		else
		{
			if(!trs.gameObject.activeSelf) trs.gameObject.SetActive(true);
			trs.localPosition = new Vector3(trs.localPosition.x, Mathf.SmoothDamp(trs.localPosition.y, 0, ref velo[3], speed * Time.deltaTime), trs.localPosition.z);
			if(trs.localPosition.y >= -25)
			{
				trs.localPosition = new Vector3(trs.localPosition.x, 0, trs.localPosition.z);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if(state != States.Idle)
		{
			if(state == States.Change)
			{
				// костыль на обновлении данных с сервера
				if(nextMenu.name == "CreateSquadMenu" && SAUser.squad != null) {
					string menuName;

					// Если отмена - открывает Главное меню; Если нет - открывает Отряд
					if(isBack) 
						menuName = "MainMenu";
					else
						menuName = "SquadMenu"; 

					// Looked up among the siblings of this object; if the child is missing,
					// nextMenu stays as it was.
					var menu = base.transform.parent.FindChild(menuName);
					if(menu != null && menu.GetComponent<MenuElements>() != null)
					{
						nextMenu = menu.GetComponent<MenuElements>();
					}
				}


				// Change lasts a single frame: the following checks are separate ifs, so Hiding
				// runs in this same Update.
				state = States.Hiding;
			}
			
			if(state == States.Hiding)
			{
				// The width eases toward 3100 and snaps once it reaches 3050. At that moment the
				// current menu's elements and background turn off and the next menu's turn on, so
				// the swap happens while the mask spans its full width.
				mask.size.x = Mathf.SmoothDamp(mask.size.x, 3100, ref velo[0], speed * Time.deltaTime);
				if(mask.size.x >= 3050)
				{
					mask.size.x = 3100;
					foreach(Transform trs1 in history[pose].elements)
					{			
						trs1.gameObject.SetActive(false);
					}
					history[pose].background.gameObject.SetActive(false);
					foreach(Transform trs1 in nextMenu.elements)
					{			
						trs1.gameObject.SetActive(true);
					}
					nextMenu.background.gameObject.SetActive(true);

					// Preview objects of the menu being left are snapped to hideScale at the swap.
					if(history[pose].name == "PreviewMenu" || history[pose].name == "ArmoryWeaponMenu" ||
					history[pose].name == "ArmoryHelmetsMenu" || history[pose].name == "ProfileMenu" ||
					history[pose].name == "UpgradeMenu" || history[pose].name == "UpgradeHelmetsMenu" || history[pose].name == "CamouflagesWeaponMenu") {
						var objs = history[pose].GetComponent<MenuPreview3dObjects>();
						foreach(var el in objs.elements)	{
							el.obj.localScale = new Vector3(el.hideScale.x, el.hideScale.y, el.hideScale.z);
						}
					}
					state = States.Showing;
				}
				mask.Build();

				// While hiding, the preview objects shrink toward hideScale at half the smooth
				// time. All elements share velo[4..6].
				if(history[pose].name == "PreviewMenu" || history[pose].name == "ArmoryWeaponMenu" ||
					history[pose].name == "ArmoryHelmetsMenu" || history[pose].name == "ProfileMenu" ||
					history[pose].name == "UpgradeMenu" || history[pose].name == "UpgradeHelmetsMenu" || history[pose].name == "CamouflagesWeaponMenu") {
					var objs = history[pose].GetComponent<MenuPreview3dObjects>();
					foreach(var el in objs.elements)	{
						el.obj.localScale = new Vector3(
							Mathf.SmoothDamp(el.obj.localScale.x, el.hideScale.x, ref velo[4], speed * Time.deltaTime * 0.5f),
							Mathf.SmoothDamp(el.obj.localScale.y, el.hideScale.y, ref velo[5], speed * Time.deltaTime * 0.5f),
							Mathf.SmoothDamp(el.obj.localScale.z, el.hideScale.z, ref velo[6], speed * Time.deltaTime * 0.5f)
						);
					}
				}

				// The top menu eases to y 190 when the target's name is empty and back to 0 when
				// the current menu's name is empty. Both cases use velo[10].
				if(nextMenu.name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, Mathf.SmoothDamp(topMenu.localPosition.y, 190, ref velo[10], speed * Time.deltaTime), topMenu.localPosition.z);
				}
				if(history[pose].name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, Mathf.SmoothDamp(topMenu.localPosition.y, 0, ref velo[10], speed * Time.deltaTime), topMenu.localPosition.z);
				}

				// Both branches hide the current bottom menu whenever it has one; the next menu's
				// bottom menu is only shown during Showing.
				if(nextMenu.bottomMenu != null && history[pose].bottomMenu != null)
				{
					SwitchBottomMenu(history[pose].bottomMenu, true);
				}
				else
				{
					if(history[pose].bottomMenu != null)
					{
						SwitchBottomMenu(history[pose].bottomMenu, true);
					}
				}
			}
			
			if(state == States.Showing)
			{
				// The mask x eases toward 1550. At 1500 or more it jumps back to -1550 and the
				// state moves to Reset.
				mask.transform.localPosition = new Vector3(Mathf.SmoothDamp(mask.transform.localPosition.x, 1550, ref velo[1], speed * Time.deltaTime), mask.transform.localPosition.y, mask.transform.localPosition.z);
				if(mask.transform.localPosition.x >= 1500 )
				{
					mask.transform.localPosition = new Vector3(-1550, mask.transform.localPosition.y, mask.transform.localPosition.z);
					state = States.Reset;
				}
				mask.Build();

				if(nextMenu.name == "PreviewMenu" || nextMenu.name == "ArmoryWeaponMenu" ||
					nextMenu.name == "ArmoryHelmetsMenu" || nextMenu.name == "ProfileMenu" ||
					nextMenu.name == "UpgradeMenu" || nextMenu.name == "UpgradeHelmetsMenu" || nextMenu.name == "CamouflagesWeaponMenu") {
					var objs = nextMenu.GetComponent<MenuPreview3dObjects>();
					foreach(var el in objs.elements)	{
						el.obj.localScale = new Vector3(
							Mathf.SmoothDamp(el.obj.localScale.x, el.showScale.x, ref velo[7], speed * Time.deltaTime * 0.5f),
							Mathf.SmoothDamp(el.obj.localScale.y, el.showScale.y, ref velo[8], speed * Time.deltaTime * 0.5f),
							Mathf.SmoothDamp(el.obj.localScale.z, el.showScale.z, ref velo[9], speed * Time.deltaTime * 0.5f)
						);
					}
				}

				if(nextMenu.name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, Mathf.SmoothDamp(topMenu.localPosition.y, 190, ref velo[10], speed * Time.deltaTime), topMenu.localPosition.z);
				}
				if(history[pose].name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, Mathf.SmoothDamp(topMenu.localPosition.y, 0, ref velo[10], speed * Time.deltaTime), topMenu.localPosition.z);
				}

				if(nextMenu.bottomMenu != null)
				{
					SwitchBottomMenu(nextMenu.bottomMenu, false);
				}
			}
			
			// Reset snaps every animated value to its final target. It then leaves the mask at
			// width 0 and x -1550, ready for the next transition.
			if(state == States.Reset)
			{
				if(nextMenu.name == "PreviewMenu" || nextMenu.name == "ArmoryWeaponMenu" ||
					nextMenu.name == "ArmoryHelmetsMenu" || nextMenu.name == "ProfileMenu" ||
					nextMenu.name == "UpgradeMenu" || nextMenu.name == "UpgradeHelmetsMenu" || nextMenu.name == "CamouflagesWeaponMenu") {
					var objs = nextMenu.GetComponent<MenuPreview3dObjects>();
					foreach(var el in objs.elements)	{
						el.obj.localScale = new Vector3(el.showScale.x, el.showScale.y, el.showScale.z);
					}
				}

				if(nextMenu.name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, 190, topMenu.localPosition.z);
				}
				if(history[pose].name == "")
				{
					topMenu.localPosition = new Vector3(topMenu.localPosition.x, 0, topMenu.localPosition.z);
				}

				mask.size.x = 0;
				mask.transform.localPosition = new Vector3(-1550, mask.transform.localPosition.y, mask.transform.localPosition.z);
				mask.Build();

				if(isBack)
				{
					// Going back drops the current entry, which is the last one, and steps pose
					// down. Going forward appends nextMenu and steps pose up.
					history.RemoveAt(pose);
					pose--;
				}
				else
				{
					history.Add(nextMenu);
					pose++;
				}
				nextMenu = null;
				isBack = false;

				// OnMenuShowed runs after the state is Idle and input is enabled, so a handler can
				// call SetNextmenu and start another transition.
				tk2dUIManager.Instance.InputEnabled = true;
				state = States.Idle;

				if(OnMenuShowed != null) OnMenuShowed(history[pose]);

				CheckCartButtonVisibility();
			}
		}
		else
		{
			CheckCartButtonVisibility();
		}
	}

	/// <summary>
	/// Does nothing unless Idle. For a menu whose name is empty, on iOS or Android, it also refuses
	/// until billing reports isInited.
	/// </summary>
	public void SetNextmenu(MenuElements menu)
	{
		if(state != States.Idle)
		{
			return;
		}

		if(menu.name == "")
		{
			if(NativePlugin.IsIOS() || NativePlugin.IsAndroid())
			{
				if(!SAAndroidBilling.Instance.isInited)
				{
					return;
				}
			}
		}

		tk2dUIManager.Instance.InputEnabled = false;

		nextMenu = menu;
		// Each child of backgroundClassic takes the sprite collection and id of the same-named
		// child under the target's background. Children with no match keep their current sprite.
		foreach(Transform trs in backgroundClassic)
		{
			var orig = trs.GetComponent<tk2dSprite>();
			foreach(Transform trs1 in nextMenu.background)
			{
				if(trs.name == trs1.name)
				{
					orig.SetSprite(trs1.GetComponent<tk2dSprite>().Collection, trs1.GetComponent<tk2dSprite>().spriteId);
					break;
				}
			}
		}
		backgroundClassic.localScale = nextMenu.background.localScale;

		state = States.Change;


		// Zeroing the velocities makes each animation start at rest instead of carrying momentum
		// from the previous transition.
		for(int i=0; i<velo.Length; i++)
		{
			velo[i] = 0;
		}
	}

	bool isBack = false;

	/// <summary>
	/// Inserts a menu just below the current one, so that Back leads to it. For example, history
	/// [A, B] with pose 1 becomes [A, menu, B] with pose 2.
	/// </summary>
	public void AddBeforeLastmenu(MenuElements menu)
	{
		var curMenu = history[pose];
		history.Remove(curMenu);
		history.Add(menu);
		history.Add(curMenu);
		pose++;
		CheckCartButtonVisibility();
	}

	public GameObject confirmDialogPrefab;

	/// <summary>
	/// Closes any open warning dialogs, then instantiates the prefab at the dialog camera's center
	/// with the given texts. The caller wires the buttons and calls Show.
	/// </summary>
	private ConfirmDialog CreateConfirmDialog(string header, string message) {
		var cam = GameObject.FindGameObjectWithTag("DialogCamera");
		var dialogCamera = cam.GetComponent<DialogCamera>();
		dialogCamera.CloseAllWarningDialogs();
		
		var gameObject = (GameObject)(GameObject)Instantiate(confirmDialogPrefab);
		gameObject.transform.parent = dialogCamera.centerPosition;
		gameObject.transform.localPosition = Vector3.zero;
		
		var dialog = gameObject.GetComponent<ConfirmDialog>();
		dialog.SetHeader(header);
		dialog.SetMessage(message);
		return dialog;
	}
}
