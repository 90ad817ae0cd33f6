/*
 * Runs a scripted in-match tutorial as a one-way chain of numbered steps. initStage performs each
 * step's actions: it shows and hides scene objects, opens localized dialogs and passes a stage
 * code to SocketServerLink.SwitchTutorialStage. Steps are reached in three ways: dialog
 * arrow-button callbacks, Invoke-delayed wait methods, and flags that Update checks every frame.
 * Those flags cover the center-screen ray landing on an enemy, the scope object becoming active,
 * the zoom text reading X04, a shot being fired and a named enemy dying. saveStage keeps the
 * highest step run so far, so a trigger that fires again or late does nothing. When the user's
 * tutorial stage reads 201, Update forces one leave from the match.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class TutorialController : MonoBehaviour {
	static public bool tutorEnable = false;
	/// <summary>
	/// Per-step object lists used by ShowHide: objects in show are activated and objects in go are
	/// deactivated.
	/// </summary>
	[Serializable]
	
	public class Stage {
		public GameObject[] go; 
		public GameObject[] show; 
	}

	public GameObject tutorialDialogPrefab;
	public GameObject tutorialDialog2Prefab;
	public GameObject tutorialDialog3Prefab;
	private TutorialDialog tutorialDialog1;
	private TutorialDialog tutorialDialog2;
	private TutorialDialog tutorialDialog4;
	private TutorialDialog tutorialDialog5;
	private TutorialDialog tutorialDialog6;
	private TutorialDialog tutorialDialog7;
	private TutorialDialog2 tutorialDialog3;


	public GameObject target;//Object the ray found
	/// <summary>
	/// Enemy whose body part the center ray currently hits; CheckForEnemyTarget sets it and resets
	/// it to null.
	/// </summary>
	public GameEnemy lookAtEnemy;
	public delegate void OnEnemyLookAtDgt(GameEnemy enemy);
	
	/// <summary>
	/// Raised when the looked-at enemy changes, and with null when the view leaves every enemy.
	/// </summary>
	public OnEnemyLookAtDgt OnEnemyLookAt = null;
	
	/// <summary>
	/// Armed by step 6; Update runs step 7 once scopeEnableGO is active in the hierarchy, then
	/// clears the flag.
	/// </summary>
	public bool scopeEnable = false;
	public GameObject scopeEnableGO;
	public tk2dUIItem zoomButton;
	/// <summary>
	/// Armed by step 8; Update runs step 9 when the scope's zoom text reads X04.
	/// </summary>
	public bool zoomX4;
	public GameScopeControl gameScopeControl;
	/// <summary>
	/// Armed by step 9; Update runs step 10 when gameShoot enters the shooting state.
	/// </summary>
	public bool firstShot;
	public GameShoot gameShoot;
	
	/// <summary>
	/// Armed by step 10. Together with enemyState and enemyId, which CheckForEnemyTarget fills, the
	/// death of robot_1 leads to step 11.
	/// </summary>
	public bool firstKill;	
	public EnemyAnimationControl enemyState;
	/// <summary>
	/// Armed by step 12; the death of robot_2 leads to step 13.
	/// </summary>
	public bool secondKill;
	public string enemyId;
	
	public tk2dUIItem specialButton;
	/// <summary>
	/// Armed by steps 14 and 15; the death of robot_3 leads to step 16.
	/// </summary>
	public bool thirdKill;
	
	/// <summary>
	/// Indexed 0 to 8 by the ShowHide calls in initStage.
	/// </summary>
	public Stage[] stage;
	public Stage[] stageActive;
	/// <summary>
	/// Set by step 5 together with find_timer, the Unix time in milliseconds at that moment. It is
	/// cleared once an enemy is found.
	/// </summary>
	public bool canfind=false;
	public long find_timer;
	
	/// <summary>
	/// Highest step number run so far. For example, after step 8 runs, a later initStage(8) from
	/// the other zoom handler is ignored because 8 is not above 8.
	/// </summary>
	int saveStage = 0;
	/// <summary>
	/// Lets NextStage act only once, even though stage 201 stays true on later frames.
	/// </summary>
	bool leaveNextStage = false;
	
	public Vector3 targetPoint;//Point the ray hit
	public Camera mainCamera;
	RaycastHit hit;
	Ray ray;
	
	float time = 0;
	
	/// <summary>
	/// Update deactivates both of these every frame while the user's tutorial stage is between 101
	/// and 403.
	/// </summary>
	public GameObject ReplayMeshes;
	public GameObject RespawnMeshes;
	
	/// <summary>
	/// Starts step 1 only for tutorial users whose stage is below 201.
	/// </summary>
	void Awake(){
		if (SAUser.IsTutorial() && SAUser.GetTutorialStage()<201){
			initStage(1);
		}
		
		saveStage = 0;
	}
	
	/// <summary>
	/// Called by name through Invoke from step 1 after 2 seconds, so the string and the method name
	/// must match.
	/// </summary>
	void tutorWait1(){
		initStage(2);
	}
	
	/// <summary>
	/// Called by name through Invoke from step 4 after 1.5 seconds.
	/// </summary>
	void tutorWait2(){
		initStage(5);
	}
	
	/// <summary>
	/// Activation comes before deactivation, so an object listed in both show and go ends up
	/// inactive.
	/// </summary>
	void ShowHide(int i){
		foreach (GameObject item in stage[i].show){
			item.SetActive(true);
		}
		
		foreach (GameObject item in stage[i].go){
			item.SetActive(false);
		}
	}
	
	/// <summary>
	/// When more than one dialog is open, each one is passed to CloseDialog. A single open dialog
	/// is left as it is.
	/// </summary>
	void initStage (int currentStage){
		if (GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs.Count > 1){
			foreach (GameObject item in GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs){
				DialogCamera.Instance.CloseDialog(item);
			}
		}
		
		if (saveStage < currentStage) {
			saveStage = currentStage;
			switch(currentStage)
			{
		    // Shows the stage 0 objects and schedules step 2 two seconds later through tutorWait1.
		    case 1:
				ShowHide(0);
	      		Invoke("tutorWait1", 2);
				SocketServerLink.Instance.SwitchTutorialStage(102);
				break;
			// The dialog's arrow button leads to tutor1Click, which runs step 3.
			case 2:	
				 tutorialDialog1= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_3_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_3_TEXT")));
				 tutorialDialog1.arrowButton.OnClick += tutor1Click;
				 tutorialDialog1.Show();
				SocketServerLink.Instance.SwitchTutorialStage(103);
				break;
			case 3:	
				tutorialDialog2= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_4_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_4_TEXT")));
				tutorialDialog2.arrowButton.OnClick += tutor2Click;
				tutorialDialog2.Show();
				SocketServerLink.Instance.SwitchTutorialStage(104);
				break;
			// Shows nothing and only waits 1.5 seconds before step 5.
			case 4:	
				Invoke("tutorWait2", 1.5f);
				SocketServerLink.Instance.SwitchTutorialStage(105);
				break;
			// The text depends on the input type. canfind starts the enemy search: Update runs
			// step 6 when the crosshair rests on an enemy, and after 10 s without one it turns the
			// booster on.
			case 5:
				ShowHide(1);
				if(SniperArena.inputType == SniperArena.InputType.mouse){
					tutorialDialog3 = CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_6_TEXT_MOUSE")));
				} else {
					tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_6_TEXT")));
				}
				tutorialDialog3.Show();
				canfind = true;
				find_timer = Util.GetUTCUnixTimeMSecs();
				SocketServerLink.Instance.SwitchTutorialStage(106);
				break;
		    // Steps 6 to 10 each close the previous single-text dialog before creating the next
		    // one, so tutorialDialog3 holds only the latest.
		    case 6:
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);	
				ShowHide(2);
				if(SniperArena.inputType == SniperArena.InputType.mouse){
					tutorialDialog3 = CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_8_TEXT_MOUSE")));
				} else {
					tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_8_TEXT")));
				}
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(108);
				scopeEnable = true;
				break;
		    // Both the zoom button press and the scroll wheel lead to step 8. Each handler
		    // unsubscribes only itself, and the saveStage guard makes the other one harmless.
		    case 7:
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				ShowHide(3);
				if(SniperArena.inputType == SniperArena.InputType.mouse){
					tutorialDialog3 = CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_9_1_TEXT_MOUSE")));
				} else {
					tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_9_1_TEXT")));
				}
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(109);
				zoomButton.OnDown += zoomButtonDown;
				tk2dUIManager.Instance.OnScrollWheelChange += OnScrollWheelChange;
				break;
		    case 8:
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				ShowHide(4);
				if(SniperArena.inputType == SniperArena.InputType.mouse){
					tutorialDialog3 = CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_9_2_TEXT_MOUSE")));
				} else {
					tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_9_2_TEXT")));
				}				
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(109);
				zoomX4 = true;
				break;
			// Update runs step 10 on the first shot.
			case 9:	
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				ShowHide(5);
				if(SniperArena.inputType == SniperArena.InputType.mouse){
					tutorialDialog3 = CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_10_TEXT_MOUSE")));
				} else {
					tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_10_TEXT")));
				}
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(110);
				firstShot = true;
				break;
			// Uses the same text for every input type.
			case 10:	
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
	    		ShowHide(6);
				tutorialDialog3 =  CreateTutorialDialog2 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_11_TEXT")));
				tutorialDialog3.Show();
				SocketServerLink.Instance.SwitchTutorialStage(111);
				firstKill = true;
				break;
			// Turns the scope off and unlocks the cursor. The arrow button leads to tutor4Click,
			// which reports 201.
			case 11:	
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				tutorialDialog4= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_12_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_12_TEXT")));
				tutorialDialog4.arrowButton.OnClick += tutor4Click;
				tutorialDialog4.Show();
				gameScopeControl.OffScope();
				Screen.lockCursor = false;
			break;	
			// Only arms secondKill; it opens no dialog and sends no stage report.
			case 12:	
				secondKill = true;
				break;
			// The arrow button leads to tutor5Click, which waits 3 seconds and then runs step 14.
			case 13:
				tutorialDialog5= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_13_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_13_TEXT")));
				tutorialDialog5.arrowButton.OnClick += tutor5Click;
				tutorialDialog5.Show();					      
				SocketServerLink.Instance.SwitchTutorialStage(113);
				break;
			// Uses the third prefab. Pressing the special button leads to step 15.
			case 14:
				ShowHide(7);
				tutorialDialog3 = CreateTutorialDialog3 (Localization.GetTranslationForWord (Localization.GetWord ("TUTORIAL_MSG1_14_TEXT")));
				specialButton.OnDown += specialButtonClick;
				tutorialDialog3.Show();
				thirdKill = true;
				SocketServerLink.Instance.SwitchTutorialStage(114);
				break;
			case 15:
				ShowHide(8);
				DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				thirdKill = true;
				break;
			// Closes tutorialDialog3 only when it has been set. The arrow button leads to step 17.
			case 16:
				if (tutorialDialog3!=null){
					DialogCamera.Instance.CloseDialog(tutorialDialog3.gameObject);
				}
				tutorialDialog6= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_15_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_15_TEXT")));
				tutorialDialog6.arrowButton.OnClick += tutor6Click;
				tutorialDialog6.Show();				
				SocketServerLink.Instance.SwitchTutorialStage(115);
				break;
			// The arrow button leads to tutor7Click, which reports 201.
			case 17:
				tutorialDialog7= CreateTutorialDialog(Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_HEADER_MSG1_16_TEXT")), 
				                              Localization.GetTranslationForWord(Localization.GetWord("TUTORIAL_MSG1_16_TEXT")));
				tutorialDialog7.arrowButton.OnClick += tutor7Click;
				tutorialDialog7.Show();
				SocketServerLink.Instance.SwitchTutorialStage(116);
				break;
			// Has no actions; calling it only raises saveStage to 18.
			case 18:
				break;
			}
		}
	}

	/// <summary>
	/// Called by name through Invoke from tutor5Click.
	/// </summary>
	void tutorWait3(){
		initStage(14);
	}

	/// <summary>
	/// One-shot handler: it unsubscribes itself after advancing.
	/// </summary>
	void specialButtonClick(){
		initStage(15);
		specialButton.OnDown -= specialButtonClick;
	}
	
	void OnScrollWheelChange(float mouseWheelChange){
		initStage(8);
		tk2dUIManager.Instance.OnScrollWheelChange -= OnScrollWheelChange;
	}
	
	void zoomButtonDown(){
		initStage(8);
		zoomButton.OnDown -= zoomButtonDown;
	}
	
	#region DIALOG_OPENED
	/// <summary>
	/// Instantiates the prefab, parents it under the DialogCamera's centerPosition at local zero,
	/// and sets both texts. The caller must hook the arrow button and call Show.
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
	
	/// <summary>
	/// Like CreateTutorialDialog, but it sets a single text on a TutorialDialog2 built from
	/// tutorialDialog2Prefab.
	/// </summary>
	private TutorialDialog2 CreateTutorialDialog2(string header)
	{
		var dialogObject = (GameObject)Instantiate(tutorialDialog2Prefab);
		dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		dialogObject.transform.localPosition = Vector3.zero;
		
		var confirmDialog = dialogObject.GetComponent<TutorialDialog2>();
		
		confirmDialog.SetText(header);
		
		return confirmDialog;
	}
	
	/// <summary>
	/// Same as CreateTutorialDialog2, but built from tutorialDialog3Prefab; it still returns that
	/// object's TutorialDialog2 component.
	/// </summary>
	private TutorialDialog2 CreateTutorialDialog3(string header)
	{
		var dialogObject = (GameObject)Instantiate(tutorialDialog3Prefab);
		dialogObject.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		dialogObject.transform.localPosition = Vector3.zero;
		
		var confirmDialog = dialogObject.GetComponent<TutorialDialog2>();
		
		confirmDialog.SetText(header);
		
		return confirmDialog;
	}
	
	#endregion
	
	
	void tutor1Click(){
		initStage(3);
		DialogCamera.Instance.CloseDialog(tutorialDialog1.gameObject);
	}
	
	void tutor2Click(){
		initStage(4);
		DialogCamera.Instance.CloseDialog(tutorialDialog2.gameObject);
	}
	
	/// <summary>
	/// Reports 201 without calling initStage. Update calls NextStage once the user's tutorial stage
	/// reads 201.
	/// </summary>
	void tutor4Click(){
		DialogCamera.Instance.CloseDialog(tutorialDialog4.gameObject);
		SocketServerLink.Instance.SwitchTutorialStage(201);
		if(FB.IsInitialized) FB.AppEvents.LogEvent ("fb_mobile_tutorial_completion");
	}
	
	/// <summary>
	/// Closes the dialog right away, while step 14 follows 3 seconds later.
	/// </summary>
	void tutor5Click(){	
		Invoke("tutorWait3", 3);
		DialogCamera.Instance.CloseDialog(tutorialDialog5.gameObject);
	}
	
	void tutor6Click(){
		initStage(17);
		DialogCamera.Instance.CloseDialog(tutorialDialog6.gameObject);
	}
	
	void tutor7Click(){
		SocketServerLink.Instance.SwitchTutorialStage(201);
		if(FB.IsInitialized) FB.AppEvents.LogEvent ("fb_mobile_tutorial_completion");
		DialogCamera.Instance.CloseDialog(tutorialDialog7.gameObject);
	}
	
	/// <summary>
	/// Marks the game as a tutorial, asks it to force a leave, and sets SAUser.tutorial_stage to 0.
	/// The flag stops later frames from repeating this.
	/// </summary>
	void NextStage(){
		if (!leaveNextStage) {
			Game game = FindObjectOfType (typeof(Game)) as Game;
			game.tutorial = true;
			game.OnForceLeaveRequest ();
			leaveNextStage = true;
			SAUser.tutorial_stage = 0;
		}
	}

	void Update(){
		// If the last dialog in the list is a WarningDialog clone and the first is not, the first
		// one is closed.
		if (GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs.Count > 0) {
				if (GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs [GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs.Count - 1].name == "WarningDialog(Clone)") {
					if (GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs [0].name != "WarningDialog(Clone)") {
						DialogCamera.Instance.CloseDialog (GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().dialogs [0]);
					}
				}
		}
		
		// Casts a ray through the screen center from the near clip plane, out to the far clip
		// distance.
		ray = mainCamera.ScreenPointToRay(new Vector3(mainCamera.pixelWidth/2,mainCamera.pixelHeight/2,mainCamera.nearClipPlane));
		if (Physics.Raycast(ray,out hit,mainCamera.farClipPlane))
		{
			target = hit.transform.gameObject;
			targetPoint = hit.point;
		}
		else
		{
			target = null;
		}
		
		// With no hit, the target point is set to the screen center at the far clip plane.
		if (target == null)
		{
			targetPoint = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth/2,mainCamera.pixelHeight/2,mainCamera.farClipPlane));
		}

		// Runs step 6 when an enemy part is centered while the search from step 5 is active.
		if (CheckForEnemyTarget() && canfind) {
			initStage(6);
			canfind = false;
		}
		
		// Fires once more than 10000 ms have passed since step 5. It then moves find_timer
		// 100000000 ms into the future, so on the next frame now minus find_timer is about
		// -100000000 and this branch does not repeat.
		if (canfind && Util.GetUTCUnixTimeMSecs () - find_timer > 10000) {
			find_timer = Util.GetUTCUnixTimeMSecs () + 100000000 ;
			SAUser.booster_location = Util.GetUTCUnixTimeMSecs() + 100000000;
			GameSpawnPoints gameSpawnPoints = FindObjectOfType (typeof(GameSpawnPoints)) as GameSpawnPoints;
			gameSpawnPoints.OnBoosterOn();
		}
		
		if (scopeEnable && scopeEnableGO.activeInHierarchy) {
			scopeEnable = false;
			initStage (7);
		}
		
		if (zoomX4 && gameScopeControl.zoomValueMesh.text == "X04") {
			initStage(9);
			zoomX4 = false;
		}
		
		if (firstShot && gameShoot.shootState == GameShoot.ShootStates.shooting) {
			initStage(10);
			firstShot = false;
		}
		
		// enemyState and enemyId belong to the last enemy looked at, so the kill only counts if
		// robot_1 was the last one targeted.
		if (firstKill && enemyState.anim == EnemyAnimationControl.Anim.DIE && enemyId == "robot_1") {	//DIE
			initStage(11);
			firstKill = false;
		}	
		
		if (secondKill && enemyState != null  && enemyState.anim == EnemyAnimationControl.Anim.DIE && enemyId == "robot_2") {	//DIE
			initStage(13);
			secondKill = false;
		}
		
		if (thirdKill && enemyState != null && enemyState.anim == EnemyAnimationControl.Anim.DIE && enemyId == "robot_3") {	//DIE
			initStage(16);
			thirdKill = false;
		}
		
		if (SAUser.GetTutorialStage() == 201){
			NextStage();
		}
		
		if (SAUser.GetTutorialStage() > 100 && SAUser.GetTutorialStage() < 404 ){
			ReplayMeshes.SetActive(false);
			RespawnMeshes.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Returns true when the target is tagged as an enemy head, body, arms or legs. When that
	/// target's root differs from the cached enemy, it fetches the GameEnemy from the root, then
	/// that enemy's animation control and name, and raises OnEnemyLookAt.
	/// </summary>
	private bool CheckForEnemyTarget(){
		if (target != null){	
			if (target.tag == "EnemyHead" ||
			    target.tag == "EnemyBody" ||
			    target.tag == "EnemyArms" ||
			    target.tag == "EnemyLegs"){
				if(lookAtEnemy == null || lookAtEnemy.transform.root != target.transform.root){
					lookAtEnemy = target.transform.root.GetComponent<GameEnemy>();
					enemyState = lookAtEnemy.GetComponent<EnemyAnimationControl>();
					enemyId = lookAtEnemy.nameEnemy;
					
					if (OnEnemyLookAt != null)
						OnEnemyLookAt(lookAtEnemy);
				}
				return true;
			}
		}
		
		// Looking away clears only lookAtEnemy and raises a single null notification. enemyState
		// and enemyId keep their last values.
		if (lookAtEnemy != null){
			lookAtEnemy = null;
			if (OnEnemyLookAt != null) OnEnemyLookAt(null);
		}
		
		
		return false;
	}
}
