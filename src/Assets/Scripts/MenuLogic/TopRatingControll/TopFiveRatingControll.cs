/*
 * Drives a nine-slot carousel. scrollGO turns about Y at scrollSpeed, and the slot index is the
 * integer Y angle divided by 40, so slots 0 to 8 each cover 40 degrees. When the index reaches
 * nextElement (turning forward) or prevElement (turning backward), Update stops the spin,
 * recomputes both neighbours with wraparound, switches a nearby slot between squadList and
 * personalList, and sets alphas. StopRotate, scheduled after scrollWaitTime, restarts the spin. A
 * press through tk2dUIItem lets a drag choose the direction, and element scales toward 0 or 1
 * following menuNavigator.state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopFiveRatingControll : MonoBehaviour
{
	private const float ROTATION_SPEED = 20f;

	public float scrollSpeed;
    public float scrollWaitTime;
	public GameObject scrollGO;
	public bool scrollRotate;
	public int nextElement;
	public int prevElement;
	public float resetTime = 3f;
	public float speed = 3f;
	public float limitY = 45f;

	public Camera cam;

	public GameObject[] squadList;
	public GameObject[] personalList;
	
	/// <summary>
	/// SmoothDamp velocities for the scale. Hiding uses slots 4 to 6 and showing uses 7 to 9, so
	/// the two animations never share momentum.
	/// </summary>
	private float[] velo = new float[11];

	public Transform element;
	public bool allowScale;
	
	private tk2dUITouch touchTk;
	private int fingerId;
	
	private tk2dUIItem button;
	
	private tk2dCamera guicamera; 

	private Vector2 deltaInput;
	[HideInInspector]public float deltaScale;
	public Quaternion toRotation;
	private float lastTouchTime;
	[HideInInspector]public Vector3 scaleVelo;
	private float oldScaleTouchDistance;

	public bool forZAxis;
	public bool forHelmet;

	bool m_DeltaReset;

	public bool oneRotate;

	public List<AlphaSaver> alphaSaver;

	public MenuNavigator menuNavigator;

	/// <summary>
	/// Each enable starts at slot 0 with neighbours 8 and 1 dimmed. The spin stays paused until
	/// StopRotate fires after scrollWaitTime, and the camera stays off for half a second.
	/// </summary>
	void OnEnable()
	{

		scrollGO.transform.eulerAngles = new Vector3(0f,0f,0f);
		nextElement = 1;
		prevElement = 8;
		scrollRotate = false;
		Invoke("StopRotate", scrollWaitTime);

		alphaSaver[prevElement].ChangeAlpha(0.5f);
		alphaSaver[(int)scrollGO.transform.eulerAngles.y/40].ChangeAlpha(1f);
		alphaSaver[nextElement].ChangeAlpha(0.5f);

		cam.enabled = false;
		Invoke ("CamOn", 0.5f);


	}

	void CamOn(){
		cam.enabled = true;
	}

	void Start ()
	{
		button = GetComponent<tk2dUIItem>();
		button.OnDownUIItem += OnDown;
		button.OnUpUIItem += OnUp;	

		guicamera = tk2dCamera.Instance;

		fingerId = -1;
		toRotation = element.rotation;
		deltaInput = Vector2.zero;
		lastTouchTime = Time.time;
		deltaScale = 1;
		oldScaleTouchDistance = 0f;
	}

	void OnDown(tk2dUIItem item)
	{
		touchTk = item.Touch;
		fingerId = touchTk.fingerId;
		// Cancelling the pending StopRotate keeps the carousel from restarting while the finger is
		// down. Clearing deltaInput.x makes the drag count from this press.
		CancelInvoke("StopRotate");
		oneRotate = true;
		deltaInput.x = 0f;
	}
	
	void OnUp(tk2dUIItem item)
	{
		fingerId = -1;
		CancelInvoke("StopRotate");
	}
	
	void Update()
	{
			if(menuNavigator.state == MenuNavigator.States.Hiding){
				element.localScale = new Vector3(Mathf.SmoothDamp(element.localScale.x, 0, ref velo[4], speed*Time.deltaTime*0.5f), Mathf.SmoothDamp(element.localScale.y, 0, ref velo[5], speed*Time.deltaTime*0.5f), Mathf.SmoothDamp(element.localScale.z, 0, ref velo[6], speed*Time.deltaTime*0.5f));
			}

			else if(menuNavigator.state == MenuNavigator.States.Showing){
				element.localScale = new Vector3(Mathf.SmoothDamp(element.localScale.x, 1, ref velo[7], speed*Time.deltaTime*0.5f), Mathf.SmoothDamp(element.localScale.y, 1, ref velo[8], speed*Time.deltaTime*0.5f), Mathf.SmoothDamp(element.localScale.z, 1, ref velo[9], speed*Time.deltaTime*0.5f));
			}
			else if(menuNavigator.state == MenuNavigator.States.Reset){
					element.localScale = new Vector3(1, 1, 1);
				}

			if(fingerId != -1)
			{
				Vector2 fingerDelta = Vector2.zero;

				if(SniperArena.inputType == SniperArena.InputType.mouse){
					fingerDelta.x = 25f;
					fingerDelta.y = 25f;
					// Mouse X is scaled by 25/8. Moving right lowers deltaInput.x, which leads to
					// a negative scrollSpeed.
					deltaInput.x -= (Input.GetAxis("Mouse X"))*(fingerDelta.x/8);
				}
				
				
				if(SniperArena.inputType == SniperArena.InputType.mobile){
						if(Input.touchCount == 1){
						foreach(Touch touch in Input.touches)
						{
							if(touch.fingerId == fingerId)
							{
								Vector2 deltaTouch = Vector2.zero;
								
									if(touch.deltaTime != 0f){
									// Scaling by Time.deltaTime/touch.deltaTime fits the touch
									// delta to this frame's length. A zero touch deltaTime keeps
									// the raw delta.
									deltaTouch = new Vector2(touch.deltaPosition.x * (Time.deltaTime/touch.deltaTime), touch.deltaPosition.y * (Time.deltaTime/touch.deltaTime));
									} else{
									deltaTouch = touch.deltaPosition;
									}

								// With a target width of 2048 the correction term is 0 and
								// fingerDelta.x is 1, so the drag counts at 1/8. At 1024 the term
								// is 0.5: it is added to the delta, and the factor becomes 1.5/8.
								fingerDelta.x = 1f + ( 1f - guicamera.TargetResolution.x*100/2048/100);
								fingerDelta.y = 1f + ( 1f - guicamera.TargetResolution.y*100/1536/100);
								
								deltaInput.x -= ((deltaTouch.x + ( 1f - guicamera.TargetResolution.x*100/2048/100)))*(fingerDelta.x/8);
							}
						}
					}
			}
		}


		deltaInput.y = Mathf.Clamp(deltaInput.y, -limitY, limitY);

		if(deltaInput.x > 360)
		{
			deltaInput.x = -360;
		}
		
		if(deltaInput.x < -360)
		{
			deltaInput.x = 360;
		}

		// After a press, deltaInput.x of 5 or more makes scrollSpeed positive and -5 or less makes
		// it negative, and either starts the spin. Resetting to 0 makes every further 5 units
		// trigger again.
		if(oneRotate)
		{
			if(deltaInput.x >= 5f)
			{
				if(scrollSpeed < 0f)
					scrollSpeed = -scrollSpeed;
				deltaInput.x = 0f;
				scrollRotate = true;
			}
			if(deltaInput.x <= -5f)
			{
				if(scrollSpeed > 0f)
					scrollSpeed = -scrollSpeed;
				scrollRotate = true;
				deltaInput.x = 0f;
			}
		}

		if(scrollRotate){
		scrollGO.transform.Rotate(Vector3.up*Time.deltaTime*scrollSpeed);
        }

		// Example: with positive speed from Y 0, once Y reaches 40 the index 1 equals nextElement.
		// The spin stops, prevElement becomes 0, nextElement becomes 2, and StopRotate is
		// scheduled.
		if((nextElement == (int)scrollGO.transform.eulerAngles.y/40) && scrollSpeed > 0f)
		{
			scrollRotate = false;
			Invoke("StopRotate", scrollWaitTime);
			prevElement = (int)scrollGO.transform.eulerAngles.y/40;
			if(prevElement == 0){
				prevElement = 8;
			} else{
				prevElement = prevElement - 1;
			}
			nextElement = (int)scrollGO.transform.eulerAngles.y/40;
			if(nextElement == 8){
				nextElement = 0;
			} else{
				nextElement = nextElement + 1;
			}

			if(scrollSpeed < 0f)
				scrollSpeed = -scrollSpeed;

			// The slot two ahead of the current one is set to the same list as the current slot.
			if(squadList[(int)scrollGO.transform.eulerAngles.y/40].activeInHierarchy){
				boola = false;
				int zz = nextElement;
			if(nextElement == 8){
				zz = 0;
			} else{
				zz = zz + 1;
			}
				
				CheckNextElement(zz);
			}
			if(personalList[(int)scrollGO.transform.eulerAngles.y/40].activeInHierarchy){
				boola = true;
				int yy = nextElement;
				if(nextElement == 8){
					yy = 0;
				} else{
					yy = yy + 1;
				}
				CheckNextElement(yy);
			}

			alphaSaver[prevElement].ChangeAlpha(0.5f);
			alphaSaver[(int)scrollGO.transform.eulerAngles.y/40].ChangeAlpha(1f);
			alphaSaver[nextElement].ChangeAlpha(0.5f);
		}

		// Turning backward, the index drops to prevElement as soon as Y passes below a multiple of
		// 40. The neighbours are then recomputed around it, and scrollSpeed turns positive, so the
		// restarted spin goes forward.
		if((prevElement == (int)scrollGO.transform.eulerAngles.y/40) && scrollSpeed < 0f)
		{
			scrollRotate = false;
			Invoke("StopRotate", scrollWaitTime);
			prevElement = (int)scrollGO.transform.eulerAngles.y/40;

			if(prevElement == 0){
				prevElement = 8;
			} else{
				prevElement = prevElement - 1;
			}
			nextElement = (int)scrollGO.transform.eulerAngles.y/40;
			if(nextElement == 8){
				nextElement = 0;
			} else{
				nextElement = nextElement + 1;
			}

			if(scrollSpeed < 0f)
				scrollSpeed = -scrollSpeed;

			// Here the slot behind takes the other list: a squad slot makes it personal, and a
			// personal slot makes it squad.
			if(squadList[(int)scrollGO.transform.eulerAngles.y/40].activeInHierarchy){
				boola = true;
				CheckNextElement(prevElement);
			}
			if(personalList[(int)scrollGO.transform.eulerAngles.y/40].activeInHierarchy){
				boola = false;
				CheckNextElement(prevElement);
			}

			// Full alpha goes to nextElement, one past the index. The index itself and the slot
			// after nextElement are dimmed.
			alphaSaver[(int)scrollGO.transform.eulerAngles.y/40].ChangeAlpha(0.5f);
			alphaSaver[nextElement].ChangeAlpha(1f);
			if(nextElement == 8)
				alphaSaver[0].ChangeAlpha(0.5f);
			else
				alphaSaver[nextElement+1].ChangeAlpha(0.5f);
		}

	}

	/// <summary>
	/// Setting scrollRotate restarts the spin after the wait.
	/// </summary>
	void StopRotate(){
		scrollRotate = true;

    }

	private bool boola;

	/// <summary>
	/// boola true shows personalList[i], and false shows squadList[i]; the other one is hidden.
	/// </summary>
	void CheckNextElement(int i){
		if(boola){
			squadList[i].SetActive(false);
			personalList[i].SetActive(true);

		} else{
			squadList[i].SetActive(true);
			personalList[i].SetActive(false);
		}
	}
}
