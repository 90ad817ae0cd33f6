/*
 * Lays out the child objects tagged BottomBtn as a horizontal row of equal sectors, sized so that
 * at most five fit the screen width. When useSelector is set, it turns that row into an endless
 * carousel driven by drags, taps or code. Init builds the layout once; with the selector on, it
 * surrounds the original buttons with two cloned copies, so the array holds three equal thirds
 * with the originals in the middle. Input handlers and the GoTo methods only set pose, state and
 * offset. Update then eases offset, wraps it back into the middle third, skips EmptyBtn entries,
 * raises OnPoseChange and shifts the transforms by each frame's change in offset.
 */
using System;
using UnityEngine;
using System.Collections;


public class BottomScroll : MonoBehaviour
{
	/// <summary>
	/// idle waits for a drag or tap, touching makes offset follow the pointer directly, and
	/// gotopose eases offset toward the sector of pose.
	/// </summary>
	private enum States
	{
		idle,
		touching,
		gotopose
	}
	
	public delegate void OnPoseChangeDelegate(Transform element);
	/// <summary>
	/// Raised from Update with the element now at pose, once per change of pose, and never for
	/// elements whose name contains EmptyBtn.
	/// </summary>
	public OnPoseChangeDelegate OnPoseChange;

	/// <summary>
	/// Scroll amount in world units; once settled it equals -(pose - 2) sectors, so pose 8 with
	/// sectorWidth 160 rests at -960.
	/// </summary>
	[HideInInspector]
	public float offset = 0f;
	
	public bool useSelector = false;
	public GameObject separator;
	public tk2dSlicedSprite border;
	public GameObject selector;
	public float switchSpeed;
	public string selectorSound;
	
	private tk2dCamera guicamera;
	private float sectorWidth;
	private GameObject[] separators;
	public Transform[] elements;
	/// <summary>
	/// -1 means no press is driving the scroll; OnSelectorDown sets it and OnSelectorUp clears it.
	/// </summary>
	private int scrollFingerId = -1;

	/// <summary>
	/// Offset at the end of the previous Update; only the difference from offset is applied to the
	/// transforms.
	/// </summary>
	private float oldoffset;
	private Animator selectorAnimator;
	private tk2dUITouch scrollTouch;
	private Touch scrollTouchUnity;

	/// <summary>
	/// Index in elements of the item under the third of the five visible slots, which is where the
	/// selector sits.
	/// </summary>
	private int pose;
	/// <summary>
	/// Reference pose in the middle third used to detect when pose has drifted a whole third away
	/// and must wrap.
	/// </summary>
	private int oldPose;

	private float[] velo = new float[10];
	private States state = States.idle;

	private int elemetnsLength = 0;

	private Vector3 clickPosition = new Vector3();
	/// <summary>
	/// Last pose handled by the change logic in Update; -99999 makes the next Update treat the
	/// current pose as new.
	/// </summary>
	private float changePose;
	/// <summary>
	/// True while a GoTo call or tap step is moving the row; drags and taps are ignored until
	/// gotopose settles.
	/// </summary>
	private bool goToElementFlag = false;
	private bool isInited = false;

	/// <summary>
	/// Screen sizes between which touch sensitivity is scaled down linearly; see
	/// SetAddSensetivityViaScreen.
	/// </summary>
	private Vector2 minScreenSize = new Vector2(800, 400);
	private Vector2 maxScreenSize = new Vector2(2560, 1600);

	private Vector2 positionTouchOnScreen = new Vector2();
	private Vector2 screenSize;

	public Vector2 sensitivity = Vector2.one;
	[HideInInspector]
	public Vector2 addSensitivityViaScreen;
	[HideInInspector]
	public Vector2 addSensitivity;
	private Vector2 addToAddSensitivityViaScreen;
	private Vector2 deltaPosition;

	[SerializeField] private bool m_SearchElementsInHierarchy = true;

	/// <summary>
	/// Disabling the selector's tk2dUIItem stops its down, up and click events, so no new drag or
	/// tap starts, while GoTo calls still move the row.
	/// </summary>
	public void LockScroll()
	{
		if (useSelector)
			selector.GetComponent<tk2dUIItem>().enabled = false;
	}

	public void UnLockScroll()
	{
		if (useSelector)
			selector.GetComponent<tk2dUIItem>().enabled = true;
	}

	void Awake()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			sensitivity = new Vector2(30f, 30f);
		}

		selectorAnimator = selector.GetComponent<Animator>();
		selectorAnimator.StopPlayback();

		addSensitivity = new Vector2(2.2f, 2.2f);
		addToAddSensitivityViaScreen = new Vector2(0.39f, 0.39f);
		addSensitivityViaScreen = Vector2.one;

		// Uses the camera's target resolution, so the screen-based sensitivity factor stays the
		// same for a given camera setup.
		screenSize = tk2dCamera.Instance.TargetResolution;
	}

	/// <summary>
	/// Resetting positionTouchOnScreen to zero makes the first Update of this press only sample the
	/// touch position, so no jump is added.
	/// </summary>
	void OnSelectorDown(tk2dUIItem btn)
	{
		if (!goToElementFlag)
		{
			scrollTouch = btn.Touch;
			scrollFingerId = scrollTouch.fingerId;
			positionTouchOnScreen = Vector2.zero;
		}
	}

	/// <summary>
	/// A drag in progress becomes gotopose, so the row settles on the sector nearest the current
	/// pose.
	/// </summary>
	void OnSelectorUp(tk2dUIItem btn)
	{
		scrollFingerId = -1;
		if (state == States.touching)
			state = States.gotopose;

		if (!string.IsNullOrEmpty(selectorSound))
		{
			if (selectorSound == "click_button")
			{
				Sounds.gameMenu.PlaySound(selectorSound);
			}
			else
			{
				Sounds.menu.PlaySound(selectorSound);
			}
		}
	}

	/// <summary>
	/// Acts only from idle, i.e. on a press that never became a drag. With xMax 100, x from 20 to
	/// 60 steps one element forward and 60 to 100 two. The mirrored ranges on the left step back.
	/// The middle band steps nothing and just re-settles.
	/// </summary>
	void OnSelectorClick(tk2dUIItem btn)
	{
		if (state == States.idle && !goToElementFlag)
		{
			state = States.gotopose;

			if (SniperArena.inputType == SniperArena.InputType.mouse)
				clickPosition = Input.mousePosition;
			if (SniperArena.inputType == SniperArena.InputType.mobile)
				clickPosition = new Vector3(scrollTouch.position.x, scrollTouch.position.y, 0);

			clickPosition = guicamera.camera.ScreenToWorldPoint(clickPosition);

			if (clickPosition.x >= (guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 80f) / 100f)))
				if (clickPosition.x <= (guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 40f) / 100f)))
					StartCoroutine(ChangePose(1, true));

			if (clickPosition.x >= (guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 40f) / 100f)))
				if (clickPosition.x <= guicamera.ScreenExtents.xMax)
					StartCoroutine(ChangePose(2, true));

			if (clickPosition.x >= ((guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 40f) / 100f)) * -1f))
				if (clickPosition.x <= ((guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 80f) / 100f)) * -1f))
					StartCoroutine(ChangePose(1, false));

			if (clickPosition.x >= (guicamera.ScreenExtents.xMax * -1f))
				if (clickPosition.x <= ((guicamera.ScreenExtents.xMax - ((guicamera.ScreenExtents.xMax * 40f) / 100f)) * -1f))
					StartCoroutine(ChangePose(2, false));
		}
	}

	/// <summary>
	/// Moves pose one step per frame, value times, forward when mode is true; each step is skipped
	/// while goToElementFlag is set.
	/// </summary>
	IEnumerator ChangePose(int value, bool mode)
	{
		for (int i = 0; i < value; i++)
		{
			if (!goToElementFlag)
			{
				pose = pose + (mode == true ? 1 : -1);
			}
			yield return 0;
		}
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Runs its body once, guarded by isInited; GoTo methods call it so they work before Start.
	/// </summary>
	public void Init()
	{
		if (isInited)
			return;

		foreach (Transform element in transform)
		{
			if (element.tag == "BottomBtn")
				elemetnsLength++;
		}

		// This early return leaves isInited false, so the next call runs the body again.
		if (elemetnsLength < 2)
		{
			Debug.LogError("Bottom elements less than 2!");
			return;
		}

		if (m_SearchElementsInHierarchy)
		{
			elements = new Transform[elemetnsLength];
			int i = 0;
			foreach (Transform element in transform)
			{

				if (element.tag == "BottomBtn")
				{
					elements[i] = element;
					i++;
				}
			}
		}

		// With 6 originals the array becomes 18: indices 0-5 and 12-17 are clones parented beside
		// the originals, and 6-11 are the originals themselves.
		if (useSelector)
		{
			Transform[] originalElementsForTurnaround = (Transform[])elements.Clone();
			elements = new Transform[originalElementsForTurnaround.Length * 3];
			for (int x = 0; x < 3; x++)
			{
				int cloneI = 0;
				for (int i = originalElementsForTurnaround.Length * x; i < originalElementsForTurnaround.Length * (x + 1); i++)
				{
					if (x != 1)
					{
						elements[i] = (Transform)Instantiate(originalElementsForTurnaround[cloneI], originalElementsForTurnaround[cloneI].position,
						                                     originalElementsForTurnaround[cloneI].rotation);
						elements[i].parent = originalElementsForTurnaround[cloneI].parent;
					}
					else
					{
						elements[i] = originalElementsForTurnaround[cloneI];
					}
					cloneI++;
				}
			}
			elemetnsLength = elements.Length;
		}

		separators = new GameObject[elemetnsLength];
		
		guicamera = tk2dCamera.Instance;
		
		int showSizeElements = elemetnsLength;
		// Only five sectors are shown at once; for example, xMax 400 with 18 elements gives
		// sectorWidth 800 / 5 = 160.
		if (showSizeElements > 5)
			showSizeElements = 5;

		sectorWidth = ((guicamera.ScreenExtents.xMax * 2f) / showSizeElements);
		
		// Puts the row's origin at the screen's left edge, so element i starts i sectors from it.
		transform.position = new Vector3(guicamera.ScreenExtents.xMin, transform.position.y, transform.position.z);
		
		if (elemetnsLength <= 5)
			border.dimensions = new Vector2(elemetnsLength * sectorWidth, border.dimensions.y);
		else
			border.dimensions = new Vector2(5 * sectorWidth, border.dimensions.y);
		
		selector.transform.localPosition = new Vector3(sectorWidth * 2f - border.borderTop * 24f, selector.transform.localPosition.y, selector.transform.localPosition.z);

		foreach (Transform selectorElement in selector.transform)
		{
			if (selectorElement.name == "Pointer")
			{
				foreach (Transform pointerArrowAndBack in selectorElement)
				{
					if (pointerArrowAndBack.name == "Arrow")
						pointerArrowAndBack.localPosition = 
							new Vector3((sectorWidth + border.borderTop * 24f) / 2f, pointerArrowAndBack.localPosition.y, pointerArrowAndBack.localPosition.z);

					if (pointerArrowAndBack.name == "Line")
					{
						tk2dSlicedSprite selectorPointerLine = pointerArrowAndBack.GetComponent<tk2dSlicedSprite>();
						selectorPointerLine.dimensions = new Vector2(sectorWidth + border.borderTop * 24f, selectorPointerLine.dimensions.y);
					}
				}
			}

			if (selectorElement.name == "Background")
			{
				tk2dSlicedSprite selectorBackground = selectorElement.GetComponent<tk2dSlicedSprite>();
				selectorBackground.dimensions = new Vector2(sectorWidth + border.borderTop * 24f, selectorBackground.dimensions.y);
			}
		}

		// The selector collider spans the whole screen width, so a press anywhere on the row
		// starts a drag.
		BoxCollider selectorCollider = selector.GetComponent<BoxCollider>();
		selectorCollider.center = new Vector3((sectorWidth / 2f), selectorCollider.center.y, selectorCollider.center.z);
		selectorCollider.size = new Vector3((guicamera.ScreenExtents.xMax * 2f), selectorCollider.size.y, selectorCollider.size.z);

		for (int i = 0; i < elemetnsLength; i++)
		{
			elements[i].localPosition = new Vector3((sectorWidth * i), elements[i].transform.localPosition.y, elements[i].transform.localPosition.z);

			foreach (Transform bgAndSprite in elements[i])
			{
				if (bgAndSprite.name == "Fill")
				{
					tk2dSlicedSprite imageFill = bgAndSprite.GetComponent<tk2dSlicedSprite>();
					imageFill.transform.localPosition = new Vector3(imageFill.transform.localPosition.x - border.borderTop * 24f,
					                                                imageFill.transform.localPosition.y,
					                                                imageFill.transform.localPosition.z);

					imageFill.dimensions = new Vector2(sectorWidth + border.borderTop * 24f, imageFill.dimensions.y);
					
				}
				else
				{
					bgAndSprite.transform.localPosition = new Vector3((sectorWidth / 2f), 
					                                                  bgAndSprite.transform.localPosition.y,
					                                                  bgAndSprite.transform.localPosition.z);
				}
			}

			selectorCollider = elements[i].GetComponent<BoxCollider>();
			selectorCollider.center = new Vector3(sectorWidth / 2f, selectorCollider.center.y, selectorCollider.center.z);
			selectorCollider.size = new Vector3(sectorWidth, selectorCollider.size.y, selectorCollider.size.z);
			// Element colliders are removed in selector mode so the selector's collider receives
			// the input.
			if (useSelector)
				Destroy(selectorCollider);

			separators[i] = (GameObject)Instantiate(separator, separator.transform.position, separator.transform.rotation);
			separators[i].transform.parent = transform;
			separators[i].transform.localPosition = new Vector3(separators[i].transform.localPosition.x, 
			                                                    border.borderBottom * 24f,
			                                                    separators[i].transform.localPosition.z);

			// Each separator sits at the right edge of its element's sector and is then reparented
			// to that element, so it scrolls with it.
			separators[i].transform.localPosition = new Vector3(sectorWidth * (i + 1), 
			                                                    separators[i].transform.localPosition.y,
			                                                    separators[i].transform.localPosition.z);
			separators[i].transform.parent = elements[i];
		}
		// The separator template itself stays hidden; only its copies are shown.
		separator.SetActive(false);

		if (useSelector)
		{
			// Fewer than five originals would leave slots of the visible row without distinct
			// content.
			if (elemetnsLength / 3 < 5)
			{
				Debug.LogError("Useselector but elements less than 5");
				return;
			}
			// Starts with the middle third at the left edge. With 6 originals and sectorWidth 160,
			// offset is -960 and pose is 6 + 2 = 8, the first original in the selector slot.
			offset = ((elemetnsLength / 3) * sectorWidth) * -1f;
			pose = (Mathf.RoundToInt(offset / sectorWidth) * -1) + 2;
			oldPose = pose;
			changePose = -99999f;
			selector.GetComponent<tk2dUIItem>().OnDownUIItem += OnSelectorDown;
			selector.GetComponent<tk2dUIItem>().OnUpUIItem += OnSelectorUp;
			selector.GetComponent<tk2dUIItem>().OnClickUIItem += OnSelectorClick;
			selector.SetActive(false);
		}
		else
		{
			selector.SetActive(false);
		}

		isInited = true;
	}

	/// <summary>
	/// Each enable schedules the selector's show animation.
	/// </summary>
	void OnEnable()
	{
		if (useSelector)
		{
			StartCoroutine(StopAnimator());
		}
	}

	/// <summary>
	/// Resetting changePose makes OnPoseChange fire for the current pose after re-enabling.
	/// </summary>
	void OnDisable()
	{
		try
		{
			selectorAnimator.Play("Stop");
			StopCoroutine("StopAnimator");
			changePose = -99999f;
			selectorAnimator.enabled = false;
			selector.SetActive(false);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Waits 0.175 s, shows the selector and plays Show, then after 0.5 s plays Stop and turns the
	/// animator off.
	/// </summary>
	IEnumerator StopAnimator()
	{
		yield return new WaitForSeconds(0.175f);
		selector.SetActive(true);
		selectorAnimator.enabled = true;
		selectorAnimator.Play("Show");
		yield return new WaitForSeconds(0.5f);
		selectorAnimator.Play("Stop");
		selectorAnimator.enabled = false;
	}

	public Transform GetSelectedElement()
	{
		return elements[pose];
	}

	/// <summary>
	/// The index refers to the full, possibly tripled array.
	/// </summary>
	public void GoToElement(Transform ele)
	{
		Init();

		int index = Array.IndexOf(elements, ele);
		pose = index;
		state = States.gotopose;
		goToElementFlag = true;
	}

	/// <summary>
	/// Maps an index in the original list to its copy in the middle third; 18 elements and index 3
	/// give pose 9.
	/// </summary>
	public void GoToElement(int index)
	{
		pose = index + (elements.Length / 3);
		state = States.gotopose;
		goToElementFlag = true;
	}

	/// <summary>
	/// The first match in array order lies in the first third when tripled, and adding a third maps
	/// it to the middle copy. If there is no match, the first original is used.
	/// </summary>
	public void GoToWeaponElement(int weaponType)
	{
		Init();

		int index = 0;
		foreach (Transform ele in elements)
		{
			if (ele.GetComponent<MenuArmoryWeaponButton>().weaponType == weaponType)
			{
				index = Array.IndexOf(elements, ele);
				break;
			}
		}

		pose = index + (elements.Length / 3);
		state = States.gotopose;
		goToElementFlag = true;
	}

	public void GoToCamoElement(int weaponCamoType)
	{
		Init();
		
		int index = 0;
		foreach (Transform ele in elements)
		{
			if (ele.GetComponent<MenuWeaponCamoBtn>().camotype == weaponCamoType)
			{
				index = Array.IndexOf(elements, ele);
				break;
			}
		}
		
		pose = index + (elements.Length / 3);
		state = States.gotopose;
		goToElementFlag = true;
	}

	public void GoToHelmetElement(int helmetType)
	{
		Init();

		int index = 0;
		foreach (Transform ele in elements)
		{
			if (ele.GetComponent<MenuArmoryHelmetsButton>().helmetType == helmetType)
			{
				index = Array.IndexOf(elements, ele);
				break;
			}
		}

		pose = index + (elements.Length / 3);
		// Type 0 overrides the search result with pose 8.
		if (helmetType == 0)
		{
			if (SniperArena.APP_DEBUGMODE)
				Debug.LogWarning("Somthing in bottom scroll");
			pose = 8;
		}
		state = States.gotopose;
		goToElementFlag = true;
	}

	/// <summary>
	/// Scales from 1 at 800 to 0 at 2560, clamped to 0.39 to 1; a width of 1680 gives (1680 - 2560)
	/// / (800 - 2560) = 0.5.
	/// </summary>
	public void SetAddSensetivityViaScreen()
	{
		addSensitivityViaScreen.x = (screenSize.x - maxScreenSize.x) / (minScreenSize.x - maxScreenSize.x);
		addSensitivityViaScreen.y = (screenSize.y - maxScreenSize.y) / (minScreenSize.y - maxScreenSize.y);

		if(addSensitivityViaScreen.x > 1f)
			addSensitivityViaScreen.x = 1f;
		if(addSensitivityViaScreen.y > 1f)
			addSensitivityViaScreen.y = 1f;

		if (addSensitivityViaScreen.x < addToAddSensitivityViaScreen.x)
			addSensitivityViaScreen.x = addToAddSensitivityViaScreen.x;
		if (addSensitivityViaScreen.y < addToAddSensitivityViaScreen.y)
			addSensitivityViaScreen.y = addToAddSensitivityViaScreen.y;
	}

	void Update()
	{
		// Without the selector the row is static and Update does nothing.
		if (useSelector)
		{
			if (scrollFingerId != -1 && !goToElementFlag)
			{
				float inputMovementX = 0f;

				if (SniperArena.inputType == SniperArena.InputType.mouse)
				{
					if (tk2dUIManager.Instance.InputEnabled)
						inputMovementX = Input.GetAxis("Mouse X") * sensitivity.x;
				}
				else if (SniperArena.inputType == SniperArena.InputType.mobile)
				{
					if (scrollFingerId != -1)
					{
						foreach (Touch touch in Input.touches)
						{
							if (scrollFingerId == touch.fingerId)
							{
								scrollTouchUnity = touch;
								break;
							}
						}
						SetAddSensetivityViaScreen();

						// Skipped on the first frame of a press, when there is no previous
						// position yet.
						if(positionTouchOnScreen != Vector2.zero)
						{
							deltaPosition = positionTouchOnScreen - scrollTouchUnity.position;
							// After the sign flip deltaPosition is current minus previous, so
							// moving the finger right increases offset.
							deltaPosition.x *= -1f;
							deltaPosition.y *= -1f;

							inputMovementX = deltaPosition.x
								 * sensitivity.x
								 * addSensitivity.x
								 * addSensitivityViaScreen.x;
						}

						positionTouchOnScreen = scrollTouchUnity.position;
					}
					else
					{
						positionTouchOnScreen = Vector2.zero;
						inputMovementX = 0f;
					}
				}

				// A drag starts when the mouse moves more than 0.2 in one frame, or when the touch
				// reports Moved.
				if (state == States.idle)
				{
					if (SniperArena.inputType == SniperArena.InputType.mouse)
					{
						if (Mathf.Abs(inputMovementX) > 0.2f)
							state = States.touching;
					}
					if (SniperArena.inputType == SniperArena.InputType.mobile)
					{
						if (scrollTouchUnity.phase == TouchPhase.Moved)
							state = States.touching;
					}
				}

				if (state == States.touching)
				{
					offset += inputMovementX;
					// Nearest sector, shifted to the third slot: offset -1000 and sectorWidth 160
					// give round(-6.25) = -6, so pose is 8.
					pose = Mathf.RoundToInt(offset / sectorWidth) * -1 + 2;
				}
			}

			if (state == States.gotopose)
			{
				// Offset that puts element pose in the third slot.
				float newOffset = ((sectorWidth * ((pose - 2) * -1f)) * 1f);
				offset = Mathf.SmoothDamp(offset, newOffset, ref velo[1], switchSpeed * Time.deltaTime);

				// Snaps within one unit and ends any GoTo move, letting input resume.
				if (Mathf.Abs(Mathf.Abs(offset) - Mathf.Abs(newOffset)) <= 1f)
				{
					offset = newOffset;
					state = States.idle;
					goToElementFlag = false;
				}
			}

			// If pose drifts a whole third from oldPose, offset jumps by a third's width onto the
			// identical copy. With 6 originals, pose 14 at offset -1920 becomes pose 8 at -960.
			if (Mathf.Abs(pose - oldPose) >= (elemetnsLength / 3))
			{
				if (pose - oldPose < 0)
				{
					offset -= (elemetnsLength / 3) * sectorWidth;
					pose = oldPose;
				}
				if (pose - oldPose > 0)
				{
					offset += (elemetnsLength / 3) * sectorWidth;
					pose = oldPose;
				}
				oldPose = pose;
			}

			if (Mathf.Abs(pose - changePose) >= 1f)
			{
				if(!elements[pose].name.Contains("EmptyBtn") && OnPoseChange != null)
				{
					OnPoseChange(elements[pose]);
				}

				// Empty slots are not selectable; the row keeps stepping in the direction it was
				// moving until it reaches a real element.
				if(elements[pose].name.Contains("EmptyBtn"))
				{
					state = States.gotopose;
					StartCoroutine(ChangePose(1, (pose - changePose) > 0));
				}
				else
				{
					changePose = pose;
				}
			}

			// The row moves by the offset change, while border and selector move by the same
			// amount in the opposite direction.
			if (offset != oldoffset)
			{
				transform.localPosition = new Vector3(transform.localPosition.x + offset - oldoffset,
				                                      transform.localPosition.y,
				                                      transform.localPosition.z);

				border.transform.localPosition = new Vector3(border.transform.localPosition.x - offset + oldoffset,
				                                             border.transform.localPosition.y,
				                                             border.transform.localPosition.z);

				selector.transform.localPosition = new Vector3(selector.transform.localPosition.x - offset + oldoffset,
				                                               selector.transform.localPosition.y,
				                                               selector.transform.localPosition.z);
			}

			oldoffset = offset;
		}
	}
}
