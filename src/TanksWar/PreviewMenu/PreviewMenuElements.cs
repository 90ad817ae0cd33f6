/*
 * Runs a three-slot horizontal carousel of preview blocks (helmet, weapon and a helmet copy) that
 * slides its own transform one block per switch. Start sizes and places the blocks from the GUI
 * camera's screen extents. Move rotates the elements list, clones a new edge block and sets a move
 * request. Update and MoveElements then ease the container and headers with SmoothDamp until
 * CheckDestination reports arrival, and the centre block is refocused. Focusing loads the active
 * weapon or helmet into the centre block, and weapon camo textures arrive through the camo bundle
 * events. pmwl and pmhl are shared by most methods and are reassigned from the centre block.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreviewMenuElements : MonoBehaviour {
	/// <summary>
	/// Seconds to wait after a re-enable before DeliveryNotificator.Instance.Check runs.
	/// </summary>
	private const float DELIVEY_CHECK_DELAY = 1f;
	/// <summary>
	/// Handler signature for both switch notifications; it receives the block now in the centre
	/// slot.
	/// </summary>
	public delegate void OnSwitchDgt(GameObject obj);

	/// <summary>
	/// Raised when a slide completes and on each re-enable, after the centre block's model has been
	/// switched.
	/// </summary>
	public OnSwitchDgt OnSwitch;
	/// <summary>
	/// Raised as soon as Move starts, before any animation, with the new centre block.
	/// </summary>
	public OnSwitchDgt OnSwitchInstant;

	/// <summary>
	/// MoveElements passes switchSpeed * Time.deltaTime to SmoothDamp as the smooth time, so a
	/// larger value gives a slower slide.
	/// </summary>
	public float switchSpeed;
	public GameObject helmet, weapon;
	public PreviewMenuSwitch switchBtns;
	public PreviewMenuWeaponLinks pmwl;
	public PreviewMenuHelmetLinks pmhl;
	public MenuPreview3dObjects control3Dobjects;

	public LoadingBundle loadingweaponbundle;
	public LoadingBundle loadingweaponcamobundle;
	public LoadingBundle loadinghelmetbundle;
	
	/// <summary>
	/// moveLeft and moveRight are one-frame requests set by Move. Update stops downloads and turns
	/// them into movingLeft or movingRight, which MoveElements animates until it sets idle.
	/// </summary>
	enum States {
		idle,
		moveLeft,
		movingLeft,
		moveRight,
		movingRight
	}
	private States m_State;
	/// <summary>
	/// The setter refreshes descriptions only on a real change, so assigning the same state again
	/// does nothing.
	/// </summary>
	private States state {
		set {
			if (m_State != value) {
				m_State = value;
				UpdateDescriptions();
			}
		}
		get {
			return m_State;
		}
	}

	/// <summary>
	/// tempContainer is the third block, cloned from helmet in Start. destroyContainer holds the
	/// block pushed out by Move until the slide finishes.
	/// </summary>
	private GameObject tempContainer, destroyContainer;
	/// <summary>
	/// Once Start has run this holds three blocks: index 0 is left, 1 is the focused centre, 2 is
	/// right.
	/// </summary>
	private List <GameObject> elements;
	/// <summary>
	/// btwoffset is the gap between blocks. stepOffset (block width + gap) is one slide. offset is
	/// the container's target x, stepOffset * pose.
	/// </summary>
	private float btwoffset = 30, offset, stepOffset;
	/// <summary>
	/// Net switch count: Move adds one for direction true and subtracts one otherwise.
	/// </summary>
	private int	pose = 0;
	/// <summary>
	/// SmoothDamp velocities, one per animated channel in MoveElements (indices 0–15).
	/// </summary>
	private float[] velo = new float[16];
	private tk2dCamera guicamera;
	/// <summary>
	/// Block width and height in GUI units, computed in Start.
	/// </summary>
	private Vector2 blockSize;
	private float oldoffset;
	private Vector3 oldLocalPos;
	/// <summary>
	/// Set once the new edge block has been snapped into place during a slide, so that happens once
	/// per slide.
	/// </summary>
	private bool elementCorrected = false;
	private bool isFirstInit = true;
	private bool isFirstChange = true;
	
	/// <summary>
	/// Local header position for a side block; the right block uses the negated x.
	/// </summary>
	private Vector2 headerDisablePos;
	private GameObject container;


	/// <summary>
	/// Detaches the centre block's bundle delegates and stops running model and camo downloads.
	/// elements is still null if Start never ran.
	/// </summary>
	private void OnDisable() {
		if( elements != null ){
			// Falls back to the helmet links when the centre block has no weapon links.
			pmwl = (PreviewMenuWeaponLinks)elements[1].GetComponent <PreviewMenuWeaponLinks>();
			
			if (pmwl != null ){
				pmwl.weaponLoaded.RemoveBundleDelegates();			
				if( pmwl.weaponsLoading.isLoading() ){
					pmwl.weaponsLoading.StopDownload();
				}
			} else {
				pmhl = (PreviewMenuHelmetLinks)elements[1].GetComponent <PreviewMenuHelmetLinks>();
				if( pmhl != null && pmhl.helmetsLoading.isLoading()){
					pmhl.helmetsLoading.StopDownload();
				}
			}
		}

		if (loadingweaponcamobundle.isLoading()) {
			loadingweaponcamobundle.StopDownload();
		}
		
		// OnEnable subscribes the camo handlers only under this same test, so they are removed
		// under it too.
		if (Weapons.GetActiveWeapon().camo_type != 0) {
			
			loadingweaponcamobundle.OnDownloadedTex2D -= OnDownloadedCamo;
			loadingweaponcamobundle.OnStartDownload -= OnStartCamoDownload;
		}
	}

	private void OnEnable() {
		if ( Weapons.GetActiveWeapon().camo_type != 0) {
			loadingweaponcamobundle.OnDownloadedTex2D += OnDownloadedCamo;
			loadingweaponcamobundle.OnStartDownload += OnStartCamoDownload;
		}
		
		// Unity runs the first OnEnable before Start, when elements does not exist yet, so focus
		// and OnSwitch run only on later enables.
		if (!isFirstInit) {
			OnChangeFocus(elements[1]);
			if (OnSwitch != null) {
				OnSwitch(elements[1]);
			}
			// Schedules the delivery check DELIVEY_CHECK_DELAY seconds later rather than now.
			MonoBehaviourTimer.StartTimer(this, PreviewMenuElements.DELIVEY_CHECK_DELAY, delegate() {
				DeliveryNotificator.Instance.Check();
			}, 1u);
		}
		else {
			isFirstInit = false;
		}

		if (pmwl != null) {
			pmwl.weaponLoaded.AddBundleDelegates();
		}		
		UpdateDescriptions();
	}

	/// <summary>
	/// While camo textures download, the camo placeholder replaces the model block.
	/// </summary>
	private void OnStartCamoDownload() {
		pmwl.modelblock.SetActive(false);
		pmwl.camoblock.SetActive(true);
	}

	/// <summary>
	/// Stores the downloaded textures in the weapon-camo tuning bundle, where SetupWeaponCamo looks
	/// for them. It then applies them to the loaded child whose name matches the active weapon.
	/// </summary>
	private void OnDownloadedCamo(List<Texture2D> objects) {
		pmwl.camoblock.SetActive(false);
		pmwl.modelblock.SetActive(true);
		
		Weapon W = Weapons.GetActiveWeapon();
		Tunings.BundleOptions bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, W.type);
		bundle.tex2D = objects;
		
		foreach(Transform child in pmwl.weaponLoaded.transform) {
			if( child.name == W.name ){
				SetupWeaponCamo( child.gameObject );
				pmwl.lights.SetLightsOne();
				break;
			}
		}
	}

	/// <summary>
	/// Uses the first bundle texture whose name contains the camouflage name as _MainTex on every
	/// child renderer. If no texture matches, the empty Texture created first is used.
	/// </summary>
	private void SetupWeaponCamo(GameObject weapon){

		Texture weaponCamoTex = new Texture();

		Weapon W = Weapons.GetActiveWeapon();
		Tunings.BundleOptions bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, W.type);
		// Resolves the active camo_type to its tuning type, then looks up the camouflage by that
		// type.
		Tunings.Tuning camouflage = Tunings.GetCamouflage(W.type, Tunings.GetCamouflage(W.type, W.camo_type).tuningType);

		foreach(Texture2D tex in bundle.tex2D) {
			if (tex.name.Contains(camouflage.name)) {
				weaponCamoTex = tex;
				break;
			}
		}

		foreach (Transform child in weapon.transform) {
			if (child.renderer.material != null) {
				child.renderer.material.SetTexture("_MainTex", weaponCamoTex);
			}
		}

	}

	/// <summary>
	/// On a model download error the cache is cleared and the enable path reruns, which refocuses
	/// the centre block.
	/// </summary>
	private void OnDownloadError() {
		Caching.CleanCache();
		OnEnable();
	}

	/// <summary>
	/// Called when a weapon model finishes loading. It applies camo and lights or per-weapon
	/// lights, corrects pose and scale, and shows the model only after that.
	/// </summary>
	public void OnLoadedWeapon(int weaponType, GameObject weapon){
		pmwl = elements[1].GetComponent <PreviewMenuWeaponLinks>();

		Weapon W = Weapons.GetActiveWeapon();

		if (W.camo_type != 0) {
			Tunings.BundleOptions bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, W.type);
			// If no camo textures are stored yet, camo and lights are left for OnDownloadedCamo to
			// set when the bundle arrives.
			if (bundle.tex2D.Count > 0) {
				SetupWeaponCamo(weapon);
				pmwl.lights.SetLightsOne();
			}
		} else {
			pmwl.lights.SetLightsForWeapon(weaponType);
		}

		pmwl.posCorrection.CorrectPose(weaponType);
		pmwl.posScale.CorrectScale(weaponType);

		weapon.SetActive (true);
	}

	/// <summary>
	/// Reapplies the active helmet's type, upgrade level, aero and camo to the centre block's
	/// helmet controller.
	/// </summary>
	public void OnLoadedHelmet(int helmetType, GameObject helmet){
		pmhl = (PreviewMenuHelmetLinks)elements[1].GetComponent <PreviewMenuHelmetLinks>();
		Helmet H = Helmets.GetActiveHelmet();
		pmhl.helmetsLoaded.helmetcontroller.SwitchHelmet ( H.type, Helmets.GetUpgradeLevel (H), H.aero_type, H.camo_type );
	}

	private void SetHelmetToScreen(Helmet helmet){
	}

	/// <summary>
	/// Points the 3D-object control at the focused block's model and switches it to the active item
	/// of the kind in SniperArena.currentItem. A block of the other kind has no matching links
	/// component and is left alone.
	/// </summary>
	private void OnChangeFocus(GameObject focusedobj) {
		if (SniperArena.currentItem == SniperArena.Items.weapon) {
			pmwl = (PreviewMenuWeaponLinks)focusedobj.GetComponent <PreviewMenuWeaponLinks>();
			if( pmwl != null){
				control3Dobjects.elements[0].obj = pmwl.weaponLoaded.transform;
				Weapon W = Weapons.GetActiveWeapon();
				pmwl.weaponLoaded.SwitchWeapon( W.type, W.camo_type );
				pmwl.posCorrection.CorrectPose(W.type);
				pmwl.posScale.CorrectScale(W.type);
			}
		}
		
		if (SniperArena.currentItem == SniperArena.Items.helmet) {
			pmhl = (PreviewMenuHelmetLinks)focusedobj.GetComponent <PreviewMenuHelmetLinks>();
			if( pmhl != null){
				control3Dobjects.elements[0].obj = pmhl.helmetsLoaded.transform;
				Helmet H = Helmets.GetActiveHelmet();
				pmhl.helmetsLoaded.helmetcontroller.SwitchHelmet( H.type, Helmets.GetUpgradeLevel (H), H.aero_type, H.camo_type );
			} 
		}
		
		if (isFirstChange) {
			isFirstChange = false;
		}
	}

	/// <summary>
	/// Events are wired to the links set in the inspector; later code reassigns pmwl and pmhl from
	/// the centre block.
	/// </summary>
	private void Start() {
		pmwl.weaponsLoading.OnDownloadError += OnDownloadError;
		pmhl.helmetsLoading.OnDownloadError += OnDownloadError;

		pmwl.weaponLoaded.OnLoaded += OnLoadedWeapon;
		pmhl.helmetsLoaded.OnLoaded += OnLoadedHelmet;
		
		guicamera = tk2dCamera.Instance;

		// Width is twice (xMax − 272) and height twice (yMax − 268). For example, xMax 512 gives
		// width 480, so the slide step is 510 with the 30 gap.
		blockSize.x = (guicamera.ScreenExtents.xMax - 272) * 2;
		blockSize.y = (guicamera.ScreenExtents.yMax - 268) * 2;

		// The third block copies the helmet block, so the row starts as helmet (left), weapon
		// (centre), helmet copy (right).
		tempContainer = (GameObject)Instantiate(helmet, helmet.transform.position, helmet.transform.rotation);
		tempContainer.transform.parent = helmet.transform.parent;
		tempContainer.name = tempContainer.name.Replace("(Clone)", string.Empty);
		pose = 0;
		stepOffset = blockSize.x + btwoffset;
		
		oldLocalPos = this.transform.localPosition;
		
		elements = new List<GameObject>();
		elements.Add(helmet);
		elements.Add(weapon);
		elements.Add(tempContainer);
		
		// A side header sits 122 in from the block's half-width and 22 below its half-height. For
		// example, width 480 gives x 118.
		headerDisablePos = new Vector2(blockSize.x / 2 - 122, blockSize.y / 2 - 22);
		
		// Only the two side headers are placed here; MoveElements moves the centre header.
		for (int i = 0; i <= 2; i++) {
			if (i != 1) {
				PreviewMenuHeader oh = (PreviewMenuHeader)elements[i].transform.GetComponentInChildren<PreviewMenuHeader>();
				oh.transform.localPosition = new Vector3( i == 2 ? headerDisablePos.x * -1 : headerDisablePos.x, headerDisablePos.y, oh.transform.localPosition.z);
			}
		}
		weapon.transform.localPosition = Vector3.zero;
		foreach (Transform child1 in weapon.transform) {
			SetBlockBordersPosition(child1);
			SetBlockFSBtnPosition(child1);
			SetBlockFillPosition(child1);
		}
		
		// Blocks sit one step apart: the left at −(width + gap), the centre at 0, the right at
		// +(width + gap).
		helmet.transform.localPosition = new Vector3((blockSize.x + btwoffset)*-1, helmet.transform.localPosition.y, helmet.transform.localPosition.z);
		foreach (Transform child2 in helmet.transform) {
			SetBlockBordersPosition(child2);
			SetBlockFSBtnPosition(child2);
			SetBlockFillPosition(child2);
		}
		
		tempContainer.transform.localPosition = new Vector3((blockSize.x + btwoffset), tempContainer.transform.localPosition.y, tempContainer.transform.localPosition.z);
		foreach (Transform child3 in tempContainer.transform) {
			SetBlockBordersPosition(child3);
			SetBlockFSBtnPosition(child3);
			SetBlockFillPosition(child3);
		}
		
		((PreviewMenuFullscreen)elements[0].transform.GetComponentInChildren<PreviewMenuFullscreen>()).Off();
		((PreviewMenuFullscreen)elements[2].transform.GetComponentInChildren<PreviewMenuFullscreen>()).Off();
		
		// Switch buttons go 120 units in from each screen edge. Children with other names keep k =
		// 0 and move to x = 0.
		foreach (Transform child in switchBtns.transform) {
			float k = 0;
			
			if (child.name == "LeftBtn") {
				k = -1;
			}
			if (child.name == "RightBtn") {
				k = 1;
			}
			
			child.localPosition = new Vector3( (guicamera.ScreenExtents.xMax - 120)*k, child.localPosition.y, child.localPosition.z);
		}
	}
	
	/// <summary>
	/// Stretches a Fill sliced sprite to the block width and keeps its height.
	/// </summary>
	private void SetBlockFillPosition(Transform obj){
		if ( obj.name == "Fill"){
			tk2dSlicedSprite newSprite = obj.GetComponent <tk2dSlicedSprite> ();
			newSprite.dimensions = new Vector2( blockSize.x, newSprite.dimensions.y );
		}	
	}

	/// <summary>
	/// Puts the full-screen button at the block's bottom-right corner, inset by 50 + (Border's left
	/// border × 24 − 2) on both axes. With no Border child the inset is 48, and z becomes 0.
	/// </summary>
	private void SetBlockFSBtnPosition(Transform obj){
		if ( obj.name == "FullScreenBtn"){
			float borderLeft = 0;
			
			foreach ( Transform child in obj){
				if ( child.name == "Border"){
					borderLeft = child.GetComponent <tk2dSlicedSprite> ().borderLeft*24;
				}
			}
			
			obj.localPosition = new Vector3(blockSize.x/2 - 50 - ( borderLeft - 2 ), ( blockSize.y/2 - 50 - ( borderLeft - 2 ) ) * -1 );
		}		
	}

	/// <summary>
	/// Widens a Border sprite to the block width, and its BoxCollider's x size too when it has a
	/// collider.
	/// </summary>
	private void SetBlockBordersPosition(Transform obj){
		if ( obj.name == "Border"){
			tk2dSlicedSprite newSprite = obj.GetComponent <tk2dSlicedSprite> ();
			newSprite.dimensions = new Vector2( blockSize.x, newSprite.dimensions.y );
			
			if( newSprite.collider ){
				BoxCollider coll = newSprite.GetComponent <BoxCollider>();
				coll.size = new Vector3(blockSize.x, coll.size.y, coll.size.z);
			}
		}		
	}
	
	/// <summary>
	/// Each frame it flags the profile for refresh and logs the screen. It shows the weapon model
	/// block on even hundredths of Time.time, then advances and animates any slide.
	/// </summary>
	private void Update() {
		PlayerProfile.need_refresh = true;
		
		GA.LogScreen("Preview");
		
		if (SniperArena.currentItem == SniperArena.Items.weapon && System.Math.Floor(Time.time * 100) % 2 == 0 && pmwl != null) {
			Weapon W = Weapons.GetActiveWeapon();
			if (W.bundleOptions.model != null) {
				pmwl.modelblock.SetActive(true);
			}
		};
		
		// A move request stops running helmet and weapon bundle downloads and becomes the moving
		// state in the same frame, so this runs once per slide.
		if (state == States.moveRight) {
			if (loadinghelmetbundle.isLoading()) {
				loadinghelmetbundle.StopDownload();
			}
			if (loadingweaponbundle.isLoading()) {
				loadingweaponbundle.StopDownload(); 
			}
			state = States.movingRight;
		}
		
		if (state == States.moveLeft) {
			if (loadinghelmetbundle.isLoading()) {
				loadinghelmetbundle.StopDownload();
			}
			if (loadingweaponbundle.isLoading()) {
				loadingweaponbundle.StopDownload(); 
			}
			state = States.movingLeft;
		}
		
		// For example, with step 510, pose 1 gives target 510 and pose −1 gives −510.
		offset = stepOffset * pose;
		
		if (state == States.movingLeft || state == States.movingRight) {
			MoveElements();
		}
		
		// After the container has moved 272 units from the slide's start, the new edge block snaps
		// to −pose·step + step (right slot) or −pose·step − step (left slot). For example, pose −1
		// and step 510 give 1020.
		if (!elementCorrected) {
			if (Mathf.Abs(this.transform.localPosition.x - oldLocalPos.x) >= 272) {
				if (state == States.movingLeft) {
					elements[2].transform.localPosition = new Vector3((blockSize.x + btwoffset) * pose * (-1) + (blockSize.x + btwoffset), elements[2].transform.localPosition.y, elements[2].transform.localPosition.z);
				}
				if (state == States.movingRight) {
					elements[0].transform.localPosition = new Vector3((blockSize.x + btwoffset) * pose * (-1) - (blockSize.x + btwoffset), elements[2].transform.localPosition.y, elements[2].transform.localPosition.z);
				}

				elementCorrected = true;
			}
		}
	}

	/// <summary>
	/// Eases the container x toward offset. The centre header eases to (0, 465), scale 1.65 and
	/// alpha 1; side headers ease to their corner spots, scale 1 and alpha 0.5, each channel with
	/// its own velo slot.
	/// </summary>
	private void MoveElements() {

		this.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.transform.localPosition.x, offset, ref velo[0], switchSpeed * Time.deltaTime), this.transform.localPosition.y, this.transform.localPosition.z);

		PreviewMenuHeader H = (PreviewMenuHeader)elements[1].transform.GetComponentInChildren<PreviewMenuHeader>();
		H.transform.localPosition = new Vector3( Mathf.SmoothDamp(H.transform.localPosition.x, 0, ref velo[1], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(H.transform.localPosition.y, 465, ref velo[2], switchSpeed * Time.deltaTime) , H.transform.localPosition.z );
		tk2dTextMesh tm = H.GetComponent <tk2dTextMesh>();
		tm.scale = new Vector3( Mathf.SmoothDamp(tm.scale.x, 1.65f, ref velo[3], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(tm.scale.y, 1.65f, ref velo[4], switchSpeed * Time.deltaTime) , tm.scale.z );
		tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, Mathf.SmoothDamp(tm.color.a, 1f, ref velo[13], switchSpeed * Time.deltaTime));

		H = (PreviewMenuHeader)elements[0].transform.GetComponentInChildren<PreviewMenuHeader>();
		H.transform.localPosition = new Vector3(Mathf.SmoothDamp(H.transform.localPosition.x, headerDisablePos.x, ref velo[5], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(H.transform.localPosition.y, headerDisablePos.y, ref velo[6], switchSpeed * Time.deltaTime) , H.transform.localPosition.z );
		tm = H.GetComponent <tk2dTextMesh>();
		tm.scale = new Vector3( Mathf.SmoothDamp(tm.scale.x, 1f, ref velo[7], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(tm.scale.y, 1f, ref velo[8], switchSpeed * Time.deltaTime) , tm.scale.z );
		tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, Mathf.SmoothDamp(tm.color.a, 0.5f, ref velo[14], switchSpeed * Time.deltaTime));

		H = (PreviewMenuHeader)elements[2].transform.GetComponentInChildren<PreviewMenuHeader>();
		H.transform.localPosition = new Vector3( Mathf.SmoothDamp(H.transform.localPosition.x, headerDisablePos.x * -1, ref velo[9], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(H.transform.localPosition.y, headerDisablePos.y, ref velo[10], switchSpeed * Time.deltaTime) , H.transform.localPosition.z );
		tm = H.GetComponent <tk2dTextMesh>();
		tm.scale = new Vector3( Mathf.SmoothDamp(tm.scale.x, 1f, ref velo[11], switchSpeed * Time.deltaTime),  Mathf.SmoothDamp(tm.scale.y, 1f, ref velo[12], switchSpeed * Time.deltaTime) , tm.scale.z );
		tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, Mathf.SmoothDamp(tm.color.a, 0.5f, ref velo[15], switchSpeed * Time.deltaTime));
		
		// On arrival it destroys the pushed-out block and snaps x exactly to offset as the next
		// slide's origin. It then re-enables the controls, goes idle, refocuses and raises
		// OnSwitch.
		if (CheckDestination()) {

			Destroy(destroyContainer); // destroy container with prev or next weapon

			this.transform.localPosition = new Vector3(offset, this.transform.localPosition.y, this.transform.localPosition.z);
			oldLocalPos = this.transform.localPosition;
			elementCorrected = false;

			switchBtns.On();
			((PreviewMenuFullscreen)elements[1].transform.GetComponentInChildren<PreviewMenuFullscreen>()).On();
			
			state = States.idle;
			
			OnChangeFocus(elements[1]);
			
			if (OnSwitch != null) {
				OnSwitch(elements[1]);
			}
		}
		
		// Shifts the switch buttons by the negated container x, so they stay put on screen while
		// the container slides.
		switchBtns.transform.localPosition = new Vector3(this.transform.localPosition.x * (-1), switchBtns.transform.localPosition.y, switchBtns.transform.localPosition.z);
	}
	
	/// <summary>
	/// Arrival is within 1 unit of offset on the side being travelled toward; overshooting also
	/// counts. Any non-moving state returns false.
	/// </summary>
	private bool CheckDestination() {
		if (state == States.movingLeft) {
			if ( transform.localPosition.x <= offset + 1 ) {
				return true;
			}
		}
		if (state == States.movingRight) {
			if ( transform.localPosition.x >= offset - 1 ) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Acts only when idle, so calls during a slide are dropped. For true the old left block
	/// becomes the centre and pose rises; for false the old right block does and pose falls.
	/// </summary>
	public void Move(bool direction) {
		if (state == States.idle) {
			
			switchBtns.Off();
			((PreviewMenuFullscreen)elements[1].GetComponentInChildren<PreviewMenuFullscreen>()).Off();
			
			if (direction) {
				((PreviewMenuFill)elements[0].GetComponentInChildren<PreviewMenuFill>()).renderer.enabled = false;
				
				pose++;

				// After the rotation, slot 0 holds the old right block only until it is replaced
				// below.
				container = elements[2];
				elements[2] = elements[1];
				elements[1] = elements[0];
				elements[0] = container;
				
				// The replacement clones the old centre (now slot 2) at the pushed-out block's
				// transform. Update later snaps it to the left side, and the pushed-out block is
				// destroyed on arrival.
				TransformData temp = TransformUtils.Clone( elements[0].transform );
				
				destroyContainer = elements[0]; // destroy container with prev or next weapon
				
				elements[0] = (GameObject)Instantiate(elements[2], temp.position, temp.rotation);
				// The weapon and helmet fields follow the newest clone of their kind, chosen by
				// its ItemTypes item.
				if ( elements[0].GetComponent <ItemTypes> ().item == SniperArena.Items.weapon ){
					weapon = elements[0];
				}
				if ( elements[0].GetComponent <ItemTypes> ().item == SniperArena.Items.helmet ){
					helmet = elements[0];
				}
				// Strips the "(Clone)" suffix that Instantiate adds.
				elements[0].name = elements[0].name.Replace("(Clone)", string.Empty);
				elements[0].transform.parent = temp.parent;
				
				state = States.moveRight;

			} else {
				((PreviewMenuFill)elements[2].GetComponentInChildren<PreviewMenuFill>()).renderer.enabled = false;

				pose--;

				container = elements[0];
				elements[0] = elements[1];
				elements[1] = elements[2];
				elements[2] = container;
				
				TransformData temp = TransformUtils.Clone( elements[2].transform );
				
				destroyContainer = elements[2]; // destroy container with prev or next weapon
				
				elements[2] = (GameObject)Instantiate(elements[0], temp.position, temp.rotation);
				if ( elements[2].GetComponent <ItemTypes> ().item == SniperArena.Items.weapon ){
					weapon = elements[2];
				}
				if ( elements[2].GetComponent <ItemTypes> ().item == SniperArena.Items.helmet ){
					helmet = elements[2];
				}
				elements[2].name = elements[2].name.Replace("(Clone)", string.Empty);
				elements[2].transform.parent = temp.parent;
				
				state = States.moveLeft;

			}
			if (OnSwitchInstant != null) {
				OnSwitchInstant(elements[1]);
			}
			// Zeroes all SmoothDamp velocities so the new slide starts from rest.
			for(int i = 0; i < velo.Length; i++) {
				velo[i] = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns the live list, so callers see the slot rotations Move makes.
	/// </summary>
	public List<GameObject> GetElements() {
		return elements;
	}

	/// <summary>
	/// Refreshes the helmet and weapon descriptions with localized names, and the weapon's
	/// rank-points bonus. Each part is skipped when its item or links reference is null.
	/// </summary>
	private void UpdateDescriptions() {

		Helmet activeHelmet = Helmets.GetActiveHelmet();
		if( activeHelmet != null && pmhl != null) {
			pmhl.UpdateDesc(activeHelmet.GetLocalizedName());
		}
	
		Weapon activeWeapon = Weapons.GetActiveWeapon();
		if( activeWeapon != null ) {
			if (pmwl != null) {
				pmwl.UpdateDesc(activeWeapon.GetLocalizedName(), activeWeapon.rankpointsBonus());
			}
		}
	}
}
