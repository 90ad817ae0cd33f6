/*
 * Runs a horizontal carousel of three rating panels, kept in elements as left, centre and right.
 * The component's own transform slides by stepOffset per pose. Start sizes the panels from the
 * camera's screen extents and places them one step apart. It also lays out the side headers and
 * the switch buttons. Move rotates the list, changes pose and requests a slide. Update turns that
 * request into motion, and MoveElements eases toward the target. On arrival it snaps into place,
 * re-enables the buttons and raises OnSwitch with the new centre panel. With fewer than three
 * configured panels, the third is a clone, and each Move swaps the wrapping panel for a fresh
 * clone.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuRating : MonoBehaviour {
	
	/// <summary>
	/// Seconds to wait before DeliveryNotificator.Check runs after a re-enable.
	/// </summary>
	const float DELIVEY_CHECK_DELAY = 1f;
	
	#region Types
	public delegate void OnSwitchDgt(GameObject obj);
	/// <summary>
	/// moveLeft and moveRight last one frame, set by Move; Update turns them into movingLeft and
	/// movingRight.
	/// </summary>
	private enum States
	{
		idle,
		moveLeft,
		movingLeft,
		moveRight,
		movingRight
	}
	#endregion
	
	public OnSwitchDgt OnSwitch;
	public OnSwitchDgt OnSwitchInstant;
	
	public float switchSpeed;
	public GameObject elementConners;
	public GameObject elementMiddle;
	public List<GameObject> allElements;
	public RatingsMenuSwitchControl switchBtns;
	
	public tk2dUIItem[] tests;
	
	// FSM state
	private States m_State;
	/// <summary>
	/// Gap between panels; stepOffset is blockSize.x plus this gap.
	/// </summary>
	private float btwoffset=30f;
	// Temp
	private GameObject tempContainer;
	// Temp
	private GameObject destroyContainer;
	// Active elements
	private List<GameObject> elements;
	
	// Fixed Update values
	private float offset;
	/// <summary>
	/// Net count of moves: +1 for each Move(true) and -1 for each Move(false). Update turns it into
	/// the target x, stepOffset*pose.
	/// </summary>
	private int pose;
	private float stepOffset;
	private tk2dCamera guicamera;
	private Vector2 blockSize;
	
	// Moving
	private float oldoffset;
	
	// Position
	private Vector3 oldLocalPos;
	
	// Corrects when moving is greather than screen size in one frame
	private bool elementCorrected;
	
	// Speed correct
	private float[] velo = new float[16];
	
	public static bool setSquad;
	/// <summary>
	/// Set false while any item in tests is held down and true when it is released, through the
	/// handlers attached in OnEnable.
	/// </summary>
	public static bool canPress=false;
	
	private Vector2 headerDisablePos;
	private bool isFirstInit=true;
	private bool isFirstInitSquad=true;
	private bool isFirstChange=true;
	
	private GameObject container;
	
	public void StartTest(){
		canPress=false;
	}
	
	public void EnsTest(){
		canPress=true;
	}

	#region FSM
	/// <summary>
	/// The setter acts only on a real change of state.
	/// </summary>
	private States state
	{
		get
		{
			return m_State;
		}
		set
		{
			if (m_State != value)
			{
				
				m_State = value;
				
				UpdateDescriptions();
			}
		}
	}
	#endregion
	
	void OnDisable()
	{
		foreach (tk2dUIItem test in tests) {
			test.OnDown-=StartTest;
			test.OnUp-=EnsTest;
		}
	}

	void OnEnable() {
		foreach (tk2dUIItem test in tests) {
			test.OnDown+=StartTest;
			test.OnUp+=EnsTest;
		}

		// The first OnEnable, which runs before Start, only clears the flag. Later enables notify
		// OnSwitch with allElements[0], schedule the delivery check 1 s later and apply any
		// pending squad request.
		if(!isFirstInit){
			OnChangeFocus(allElements[0]);
			
			if(OnSwitch != null)
				OnSwitch(this.allElements[0]);

			MonoBehaviourTimer.StartTimer(this, DELIVEY_CHECK_DELAY,()=>{
				DeliveryNotificator.Instance.Check();
			} ,1);
			
			
			SetSquad();
		}else{
			isFirstInit=false;
		}
		
		UpdateDescriptions();
	}
	
	void OnChangeFocus(GameObject focusedobj){

	}

	/// <summary>
	/// Runs only when the static setSquad request is set. The first request, or one where
	/// elementConners is named Squad, calls Move(false). Otherwise Move(true) runs if elementMiddle
	/// is named Squad. The request is cleared either way, even if Move ignores the call because a
	/// slide is running.
	/// </summary>
	public void SetSquad(){
		if(setSquad){
			
			if(elementConners.name=="Squad" || elementMiddle.name=="Squad"){
				isFirstInitSquad=false;
			}
			
			if((isFirstInitSquad || elementConners.name=="Squad")){
				Move(false);
			} else if(isFirstInitSquad || elementMiddle.name=="Squad"){
				Move(true);
			}
			
			setSquad=false;
			isFirstInitSquad=false;
		}
	}
	
	void Start() {

		guicamera = tk2dCamera.Instance;
		//Ñêîðîñòü ðåàêöèè êàìåðû
		blockSize.x = (guicamera.ScreenExtents.xMax-144f-128f)*2f;
		blockSize.y = (guicamera.ScreenExtents.yMax-140f-128f)*2f;
		
		var childs = GetComponentsInChildren<MenuRatingPersonalControl>();
		foreach(var child in childs)
		{
			child.borderX = blockSize.x;	
		}
		
		// data setup
		elementConners = allElements[1];
		elementMiddle = allElements[0];
		// a10
		if(allElements.Count<3){
			tempContainer = (GameObject)Instantiate(elementConners,elementConners.transform.position,elementConners.transform.rotation);
		}else{
			tempContainer = allElements[2];
		}
		tempContainer.transform.parent = elementConners.transform.parent;
		tempContainer.name = tempContainer.name.Replace("(Clone)",string.Empty);

		pose = 0;
		
		stepOffset = blockSize.x+btwoffset;
		oldLocalPos = Vector3.zero;
		
		// sideElements
		elements = new List<GameObject>();
		elements.Add(elementConners);
		elements.Add(elementMiddle);
		elements.Add(tempContainer);
		// Only the centre panel shows its Content.
		elements[0].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
		elements[1].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(true);
		elements[2].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
		
		//blockPositions
		headerDisablePos = new Vector2((blockSize.x/2-122),(blockSize.y/2-22));
		
		// Side headers start at y 562: the left one at headerDisablePos.x and the right one at its
		// negative. headerDisablePos is (blockSize.x/2 - 122, blockSize.y/2 - 22). The centre
		// header is left where it is.
		for(int i=0;i<=2;i++)
		{
			if(i!=1)
			{
				GameObject go = elements[i].transform.GetComponentInChildren<MenuRatingPersonalControl>().HeaderName;
				// a10 + ru/en  header/footer
				go.transform.localPosition = new Vector3(i==2?headerDisablePos.x*-1:headerDisablePos.x, 562, go.transform.localPosition.z);
			}
		}
		// a10 - next/prev
		elementMiddle.transform.localPosition = new Vector3(0.0f,elementMiddle.transform.localPosition.y,0f);
		foreach(Transform child in elementMiddle.transform)
		{
			SetBlockBordersPosition(child);
			SetBlockFillPosition(child);
		}
		//Corners
		elementConners.transform.localPosition = new Vector3((blockSize.x+btwoffset)*-1,elementConners.transform.localPosition.y,elementConners.transform.localPosition.z);
		foreach(Transform child in elementConners.transform)
		{
			SetBlockBordersPosition(child);
			SetBlockFillPosition(child);
		}
		//Temporary
		tempContainer.transform.localPosition = new Vector3((blockSize.x+btwoffset),tempContainer.transform.localPosition.y,tempContainer.transform.localPosition.z);
		foreach(Transform child in tempContainer.transform)
		{
			SetBlockBordersPosition(child);
			SetBlockFillPosition(child);
		}
		
		// BUTTONS TRASFORM
		
		foreach(Transform child in switchBtns.transform)
		{
			float multip=0.0f;
			if(child.name == "LeftBtn") { multip=-1f; }
			if(child.name == "RightBtn") { multip=1f; }
			
			// LeftBtn and RightBtn go 120 units inside the screen edges; any other child gets x 0.
			child.localPosition = new Vector3((guicamera.ScreenExtents.xMax-120f)*multip, child.localPosition.y,child.localPosition.z);
		}
		
		// A squad request made before Start is applied once the layout exists.
		SetSquad();
	}
	
	private void SetBlockFillPosition(Transform obj)
	{
		if(obj.name == "Fill" )
		{
			tk2dSlicedSprite hspr = obj.GetComponent<tk2dSlicedSprite>();
			hspr.dimensions= new Vector2(blockSize.x,hspr.dimensions.y);
		}
	}
	
	private void SetBlockBordersPosition(Transform obj)
	{
		if(obj.name == "BorderX" || obj.name == "BgX")
		{
			tk2dSlicedSprite hspr = obj.GetComponent<tk2dSlicedSprite>();
			hspr.dimensions= new Vector2(blockSize.x,hspr.dimensions.y);
			
			// The box collider is resized only when the sprite has one.
			if(hspr.collider)
			{
				BoxCollider col = hspr.GetComponent<BoxCollider>();
				col.size = new Vector3(blockSize.x,col.size.y,col.size.z);
			}
		}
	}
	
	void Update() {
		// Ôèêñèðóåì ñîñòîÿíèÿ, çíà÷èò ãîòîâû äâèãàòüñÿ âïðàâî èëè âëåâî
		if (state == States.moveRight) { state = States.movingRight; }
		if (state == States.moveLeft) { state = States.movingLeft; }
		
		// Recomputed every frame from pose, so MoveElements always eases toward the latest target.
		offset = stepOffset*pose;
		
		if (state == States.movingLeft || state == States.movingRight) { MoveElements(); }
		
		// a15
		if(!elementCorrected)
		{
			
			if(Mathf.Abs(transform.localPosition.x-oldLocalPos.x)>=272f){
				if(state == States.movingLeft) 
				{
					elements[2].transform.localPosition = new Vector3 (((blockSize.x+btwoffset)*pose*-1)+(blockSize.x+btwoffset),elements[2].transform.localPosition.y,elements[2].transform.localPosition.z);
				}
				if(state == States.movingRight) 
				{
					elements[0].transform.localPosition = new Vector3 (((blockSize.x+btwoffset)*pose*-1)-(blockSize.x+btwoffset),elements[2].transform.localPosition.y,elements[2].transform.localPosition.z);
				}

				elementCorrected = true;
			}
		}
		//----------
	}
	
	private void TextUpdate()
	{

		GameObject txt = elements[1].transform.GetComponentInChildren<MenuRatingPersonalControl>().HeaderName;
		// The centre header eases to (0, 545), scale 1.45 and alpha 1, with wide wrapping and
		// formatting off. The side headers ease back to ±headerDisablePos.x, y 562, scale 1 and
		// alpha 0.5, with a 200 wrap width. Each value has its own velo slot.
		txt.transform.localPosition = new Vector3(Mathf.SmoothDamp(txt.transform.localPosition.x,0f,ref velo[1],switchSpeed*Time.deltaTime),
		                                                         Mathf.SmoothDamp(txt.transform.localPosition.y,545f,ref velo[2],switchSpeed*Time.deltaTime),
		                                                		 txt.transform.localPosition.z);
		var txtm = txt.GetComponent<tk2dTextMesh>();
		txtm.wordWrapWidth = 3000;
		txtm.formatting = false;
		txtm.scale = new Vector3(Mathf.SmoothDamp(txtm.scale.x,1.45f,ref velo[3],switchSpeed*Time.deltaTime),
		                         Mathf.SmoothDamp(txtm.scale.y,1.45f,ref velo[4],switchSpeed*Time.deltaTime),
		                         txtm.scale.z);
		txtm.color = new Color(txtm.color.r,txtm.color.g,txtm.color.b,Mathf.SmoothDamp(txtm.color.a,1f,ref velo[13],switchSpeed*Time.deltaTime));
		
		txt = elements[0].transform.GetComponentInChildren<MenuRatingPersonalControl>().HeaderName;
		txt.transform.localPosition = new Vector3(Mathf.SmoothDamp(txt.transform.localPosition.x,headerDisablePos.x,ref velo[5],switchSpeed*Time.deltaTime),
		                                                         Mathf.SmoothDamp(txt.transform.localPosition.y,562f,ref velo[6],switchSpeed*Time.deltaTime),
		                                                         txt.transform.localPosition.z);
		txtm = txt.GetComponent<tk2dTextMesh>();
		txtm.wordWrapWidth = 200;
		txtm.formatting = true;
		txtm.scale = new Vector3(
				Mathf.SmoothDamp(txtm.scale.x,1f,ref velo[7],switchSpeed*Time.deltaTime),
		 		Mathf.SmoothDamp(txtm.scale.y,1f,ref velo[8],switchSpeed*Time.deltaTime),
		                         txtm.scale.z);
		txtm.color = new Color(txtm.color.r,txtm.color.g,txtm.color.b,Mathf.SmoothDamp(txtm.color.a,.5f,ref velo[14],switchSpeed*Time.deltaTime));
		
		txt = elements[2].transform.GetComponentInChildren<MenuRatingPersonalControl>().HeaderName;
		txt.transform.localPosition = new Vector3(Mathf.SmoothDamp(txt.transform.localPosition.x,headerDisablePos.x*-1,ref velo[9],switchSpeed*Time.deltaTime),
		                                                         Mathf.SmoothDamp(txt.transform.localPosition.y,562,ref velo[10],switchSpeed*Time.deltaTime),
		                                                         txt.transform.localPosition.z);
		txtm = txt.GetComponent<tk2dTextMesh>();
		txtm.wordWrapWidth = 200;
		txtm.formatting = true;
		txtm.scale = new Vector3(Mathf.SmoothDamp(txtm.scale.x,1f,ref velo[11],switchSpeed*Time.deltaTime),
		                         Mathf.SmoothDamp(txtm.scale.y,1f,ref velo[12],switchSpeed*Time.deltaTime),
		                         txtm.scale.z);
		txtm.color = new Color(txtm.color.r,txtm.color.g,txtm.color.b,Mathf.SmoothDamp(txtm.color.a,.5f,ref velo[15],switchSpeed*Time.deltaTime));
	}
	
	private void MoveElements() {
		// Ïåðåìåùåíèå ñëîÿ
		transform.localPosition = new Vector3(Mathf.SmoothDamp(transform.localPosition.x,offset,ref velo[0],switchSpeed*Time.deltaTime),transform.localPosition.y,transform.localPosition.z);

		TextUpdate();
		
		// On arrival, any panel replaced by a clone in Move is destroyed. The layer snaps to the
		// exact offset, the rest position is recorded for the 272-unit check, and the correction
		// is re-armed.
		if (CheckDestination()) {
			
			Destroy(destroyContainer);
			
			transform.localPosition = new Vector3(offset,transform.localPosition.y,transform.localPosition.z);
			oldLocalPos = transform.localPosition;
			elementCorrected = false;

			switchBtns.On();
			
			state = States.idle;
			OnChangeFocus(elements[1]);
		
			if(OnSwitch != null)
				OnSwitch(this.elements[1]);

		}

		// a15
		switchBtns.transform.localPosition = new Vector3(transform.localPosition.x*-1,switchBtns.transform.localPosition.y,switchBtns.transform.localPosition.z);
	}
	
	private bool CheckDestination()
	{
		// The target counts as reached within 1 unit in the direction of travel; a slide left
		// toward -446 ends at x <= -445.
		if (state == States.movingLeft) {
			if (transform.localPosition.x <= offset+1f) { return true; }
		}
		if (state == States.movingRight) {
			if (transform.localPosition.x >= offset-1f) { return true; }
		}
		return false;
	}
	
	public void Move(bool direction)
	{
		// Calls made during a slide are dropped, not queued.
		if(state == MenuRating.States.idle )
		{
			switchBtns.Off ();
			
			
			if (direction)
			{
				elements[0].GetComponentInChildren<PreviewMenuFill>().renderer.enabled = false;
				
				
				// A move right wraps the right panel to the left slot: the old left becomes the
				// centre and the old centre becomes the right. That panel is not moved here; the
				// 272-unit correction in Update moves it later.
				pose++;
				
				container = elements[2];
				elements[2] = elements[1];
				elements[1] = elements[0];
				elements[0] = container;
				
				
				TransformData t = TransformUtils.Clone (elements[0].transform);
				
				// a10
				if(allElements.Count<3){
					destroyContainer = elements[0];
					elements[0] = (GameObject)(Instantiate(elements[2],t.position,t.rotation));
				}
				// After the rotation, elementMiddle points at the left slot and elementConners at
				// the right slot; SetSquad compares these names.
				elementMiddle = elements[0];
				elementConners = elements[2];
				//---
				
				
				elements[0].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
				elements[1].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(true);
				elements[2].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
				elements[0].name = elements[0].name.Replace("(Clone)",string.Empty);
				elements[0].transform.parent=t.parent;
				
				state = States.moveRight;
			}
			else
			{
				(elements[2].GetComponentInChildren<PreviewMenuFill>()).renderer.enabled = false;

				// Mirror of the move right: the left panel wraps to the right slot, and the old
				// right becomes the centre.
				pose--;
				
				container = elements[0];
				elements[0] = elements[1];
				elements[1] = elements[2];
				elements[2] = container;
				
				
				
				TransformData t = TransformUtils.Clone (elements[2].transform);
				
				// a10
				if(allElements.Count<3){
					destroyContainer = elements[2];
					elements[2] = (GameObject)(Instantiate(elements[0],t.position,t.rotation));
				}
				elementMiddle = elements[0];
				elementConners = elements[2];
				//---
				
				
				elements[0].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
				elements[1].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(true);
				elements[2].GetComponentInChildren<MenuRatingPersonalControl>().Content.SetActive(false);
				elements[2].name = elements[2].name.Replace("(Clone)",string.Empty);
				elements[2].transform.parent=t.parent;
				
				state = States.moveLeft;
			}

			// a15
			if(OnSwitchInstant != null)
				OnSwitchInstant(this.elements[1]);
			
			// All SmoothDamp velocities are cleared, so each slide and header fade starts from
			// rest.
			for(int i=0; i < velo.Length; i++)
				velo[i]=0;
			
		}
	}
	
	/// <summary>
	/// Returns the live list in left, centre, right order; later Moves reorder it for any caller
	/// holding it.
	/// </summary>
	public List<GameObject>GetElements()
	{
		return this.elements;
	}

	private void UpdateDescriptions()
	{
		
	}
	
	
}
