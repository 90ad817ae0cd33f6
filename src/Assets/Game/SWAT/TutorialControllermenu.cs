/*
 * Runs the menu-side tutorial steps through initStage; progress is gated on the user's stored
 * tutorial stage, with no local guard. Awake picks the entry point. Stages 202 and 301 start the
 * nickname step. Stages 305 and 401 wait for the results table button, or run its step at once
 * when the navigator's first history entry is MainMenu. Later steps follow from dialog arrow
 * callbacks, button events, an Invoke delay, and Update checking for a changed nickname and for
 * the crystal and installed buttons appearing. Two steps end by loading the Matchmaking scene with
 * Map04.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TutorialControllermenu : MonoBehaviour {
	/// <summary>
	/// Makes step 2 run only once after the player name stops being the "PLAYER" placeholder that
	/// step 0 sets.
	/// </summary>
	private bool nickChanged = false;
	
	public GameObject tutorialDialogPrefab;
	public GameObject tutorialDialog2Prefab;
	private TutorialDialog tutorialDialog1;
	private TutorialDialog tutorialDialog2;
	private TutorialDialog tutorialDialog3;
	private TutorialDialog tutorialDialog4;
	private TutorialDialog2 tutorialDialog5;
	
	public tk2dUIItem weaponMenu;
	public tk2dUIItem weaponEquip;
	public tk2dUIItem resaultTableButton;

	public GameObject tutorial4StageGO;
	public GameObject crystalBtn;
	public GameObject installedBtn;
	public tk2dUIItem upgradeBtn;
	
	public GameObject arrow;
	public GameObject arrow2;
	public GameObject arrow3;
	public GameObject selector;
	public GameObject updateCurentButton;
	
	public MenuNavigator nav;
	
	public GameObject tutor402Enable;
	
	public NicknameDialogControl nicknameDialog;

	void Awake(){
		if (SAUser.IsTutorial()){
			if (SAUser.GetTutorialStage()==305 || SAUser.GetTutorialStage()==401){
				resaultTableButton.OnUp += ResaultTableButtonClick;
				nickChanged = false;
				if (nav.history[0].name=="MainMenu"){
					ResaultTableButtonClick();
				}
			} else if (SAUser.GetTutorialStage()==202 || SAUser.GetTutorialStage()==301) {
				initStage(0);
			}
		}
	}
	
	/// <summary>
	/// One-shot handler: it unsubscribes itself after running step 6.
	/// </summary>
	void ResaultTableButtonClick(){
		initStage(6);
		resaultTableButton.OnUp -= ResaultTableButtonClick;
	}
	
	#region DIALOG_OPENED
	/// <summary>
	/// Has no guard against repeats, so each call performs its step again.
	/// </summary>
	void initStage (int currentStage){
		switch(currentStage)
		{
			// Sets the name placeholder that Update compares against to detect that the nickname
			// changed.
			case 0:
				SAUser.PLAYER_NAME = "PLAYER";
				tutorialDialog1= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG3_1_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG3_1_TEXT")));
				tutorialDialog1.arrowButton.OnClick += tutor0Click;
				tutorialDialog1.Show();
				break;	
			// Only reports 301. Update then waits for the name to change while the stage is
			// between 301 and 304.
			case 1:		
				SocketServerLink.Instance.SwitchTutorialStage(301);				
				break;
			// Adds 15000 Dollars and 3 Cry, then runs step 3 two seconds later through Wate.
			case 2:	
				Money.Dollars += 15000;
				Money.Cry += 3;
				SocketServerLink.Instance.SwitchTutorialStage(302);
				Invoke("Wate", 2);
				break;					
			case 3:			
				tutorialDialog1= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG3_3_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG3_3_TEXT")));
				tutorialDialog1.arrowButton.OnClick += tutor1Click;
				tutorialDialog1.Show();
				SocketServerLink.Instance.SwitchTutorialStage(303);
				break;
			// Opens the weapon menu with a simulated click. Releasing the equip button leads to
			// step 5.
			case 4:	
				weaponMenu.SimulateClick();
				weaponEquip.OnUp += WeaponEquipClick;
				SocketServerLink.Instance.SwitchTutorialStage(304);
				break;
			// The arrow button leads to tutor2Click, which starts matchmaking.
			case 5:					                    
				tutorialDialog2= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG3_5_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG3_5_TEXT")));
				tutorialDialog2.arrowButton.OnClick += tutor2Click;
				tutorialDialog2.Show();
				SocketServerLink.Instance.SwitchTutorialStage(305);
				break;
			case 6:			
				tutorialDialog3= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG4_1_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG4_1_TEXT")));
				tutorialDialog3.arrowButton.OnClick += tutor3Click;
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(401);
				break;	
			// Sets local z to -350 for the overlay, -100 for the selector and -98 for the upgrade
			// button. tutor4Click restores these to 0, -2 and 0.
			case 7:		
				upgradeBtn.SimulateClick();
				tutorialDialog5= CreateTutorialDialog2(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG4_2_TEXT")));
				tutorialDialog5.Show();
				arrow.SetActive(true);
				tutor402Enable.SetActive(true);
				tutorial4StageGO.transform.localPosition = new Vector3(tutorial4StageGO.transform.localPosition.x, tutorial4StageGO.transform.localPosition.y, -350);
				selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, selector.transform.localPosition.y, -100);
				updateCurentButton.transform.localPosition = new Vector3(updateCurentButton.transform.localPosition.x, updateCurentButton.transform.localPosition.y, -98);
				SocketServerLink.Instance.SwitchTutorialStage(402);
				break;
			// Reached from Update when the stage is 402 and crystalBtn is active in the hierarchy.
			case 8:
				arrow.SetActive(false);
				arrow2.SetActive(true);
				arrow3.SetActive(true);
				if (tutorialDialog5 != null)
					DialogCamera.Instance.CloseDialog(tutorialDialog5.gameObject);
				tutorialDialog5= CreateTutorialDialog2(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG4_3_TEXT")));
				tutorialDialog5.Show();
				tutorial4StageGO.transform.localPosition = new Vector3(tutorial4StageGO.transform.localPosition.x, tutorial4StageGO.transform.localPosition.y, -350);
				selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, selector.transform.localPosition.y, -100);
				updateCurentButton.transform.localPosition = new Vector3(updateCurentButton.transform.localPosition.x, updateCurentButton.transform.localPosition.y, -98);
				SocketServerLink.Instance.SwitchTutorialStage(403);
				break;
			// Reached from Update when the stage is 403 and installedBtn is active in the
			// hierarchy.
			case 9:
				arrow2.SetActive(false);
				arrow3.SetActive(false);
				if (tutorialDialog5 != null)
					DialogCamera.Instance.CloseDialog(tutorialDialog5.gameObject);
				tutorialDialog4= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG4_4_TEXT")), 
					                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG4_4_TEXT")));
				tutorialDialog4.arrowButton.OnClick += tutor4Click;
				tutorialDialog4.Show();
				SocketServerLink.Instance.SwitchTutorialStage(404);
				break;
		}
	}
	#endregion
	
	/// <summary>
	/// These checks run on every frame on which their condition holds, and initStage repeats its
	/// step each time.
	/// </summary>
	void Update(){
		// Applies only to stages strictly between 300 and 305.
		if (SAUser.PLAYER_NAME!="PLAYER" && !nickChanged && SAUser.GetTutorialStage()<305 && SAUser.GetTutorialStage()>300) {
			nickChanged = true;
			initStage(2);		
		}
		
		if (SAUser.GetTutorialStage()==402 && crystalBtn.activeInHierarchy){
			initStage(8);
		}
		
		if (SAUser.GetTutorialStage()==403 && installedBtn.activeInHierarchy){
			initStage(9);
		}
		
		// Hides the back button on ArmoryWeaponMenuTuror below stage 305 and on UpgradeMenu at
		// stages 402 and 403. Otherwise it is shown.
		if (nav.history[nav.pose].name=="ArmoryWeaponMenuTuror" && SAUser.GetTutorialStage()<305) {
			nav.backBtn.gameObject.SetActive(false);
		} else if (nav.history[nav.pose].name=="UpgradeMenu" && SAUser.GetTutorialStage()<404 && nav.history[nav.pose].name=="UpgradeMenu" && SAUser.GetTutorialStage()>401) {
			nav.backBtn.gameObject.SetActive(false);
		} else {
			nav.backBtn.gameObject.SetActive(true);
		}
	}
	
	void WeaponEquipClick(){
	    initStage(5);
		weaponEquip.OnUp -= WeaponEquipClick;
	}
	
	/// <summary>
	/// Called by name through Invoke from step 2.
	/// </summary>
	void Wate(){
		initStage(3);
	}
	
	/// <summary>
	/// Opens the nickname dialog and then reports stage 301 through step 1.
	/// </summary>
	void tutor0Click(){
		DialogCamera.Instance.CloseDialog(tutorialDialog1.gameObject);
		nicknameDialog.OnClick();
		initStage(1);
	}
	
	void tutor1Click(){
		initStage(4);
		DialogCamera.Instance.CloseDialog(tutorialDialog1.gameObject);
	}
	
	/// <summary>
	/// Turns UI input off and on, selects Map04, loads the Matchmaking scene, and only then closes
	/// the dialog.
	/// </summary>
	void tutor2Click(){
		Sounds.gameMenu.PlaySound("button_battle");
		tk2dUIManager.Instance.InputEnabled = false;
		tk2dUIManager.Instance.InputEnabled = true;
		SniperArena.gametoload = SniperArena.GameNames.Map04;
		Application.LoadLevel("Matchmaking");
		DialogCamera.Instance.CloseDialog(tutorialDialog2.gameObject);
	}
	
	void tutor3Click(){     
		initStage(7);
		DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
	}
	
	/// <summary>
	/// Undoes the depth changes from steps 7 and 8 before leaving for matchmaking.
	/// </summary>
	void tutor4Click(){	
		tutor402Enable.SetActive(false);
		tutorial4StageGO.transform.localPosition = new Vector3(tutorial4StageGO.transform.localPosition.x, tutorial4StageGO.transform.localPosition.y, 0);
		selector.transform.localPosition = new Vector3(selector.transform.localPosition.x, selector.transform.localPosition.y, -2);
		updateCurentButton.transform.localPosition = new Vector3(updateCurentButton.transform.localPosition.x, updateCurentButton.transform.localPosition.y, 0);	
		Sounds.gameMenu.PlaySound("button_battle");
		tk2dUIManager.Instance.InputEnabled = false;
		tk2dUIManager.Instance.InputEnabled = true;
		SniperArena.gametoload = SniperArena.GameNames.Map04;
		Application.LoadLevel("Matchmaking");
		DialogCamera.Instance.CloseDialog(tutorialDialog4.gameObject);
	}
	
	/// <summary>
	/// Instantiates the prefab under the DialogCamera's centerPosition at local zero and sets both
	/// texts. The caller hooks the arrow button and calls Show.
	/// </summary>
	private TutorialDialog CreateTutorialDialog(string header, string subheader)
	{
		var dialogObject = (GameObject)Instantiate(tutorialDialogPrefab);
		dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		dialogObject.transform.localPosition = Vector3.zero;
		
		var confirmDialog = dialogObject.GetComponent<TutorialDialog>();
		
		confirmDialog.SetHeader(header);
		confirmDialog.SetSubHeader(subheader);
		
		return confirmDialog;
	}
	
	private TutorialDialog2 CreateTutorialDialog2(string header)
	{
		var dialogObject = (GameObject)Instantiate(tutorialDialog2Prefab);
		dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		dialogObject.transform.localPosition = Vector3.zero;
		
		var confirmDialog = dialogObject.GetComponent<TutorialDialog2>();
		
		confirmDialog.SetText(header);
		
		return confirmDialog;
	}
}
