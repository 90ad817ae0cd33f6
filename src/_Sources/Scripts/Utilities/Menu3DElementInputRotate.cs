/*
 * Rotates and optionally scales a 3D element by dragging on the tk2dUIItem attached to the same
 * object. OnDown records the pressed finger and OnUp clears it. While a finger is down, Update
 * accumulates mouse or touch motion into deltaInput, with x as yaw and y as pitch or roll. Each
 * frame it builds toRotation from deltaInput and lerps the element toward it. After resetTime
 * seconds without input, y is zeroed once and the element spins on x by itself. Pinch or the
 * scroll wheel moves deltaScale within about 1 to 3, and the element's scale is smoothed toward
 * it.
 */
using UnityEngine;

public class Menu3DElementInputRotate : MonoBehaviour {
	/// <summary>
	/// Seconds without a drag before the idle spin starts.
	/// </summary>
	public float resetTime = 3.0f;
	/// <summary>
	/// Multiplies deltaTime for the rotation lerp and for the SmoothDamp smoothing time.
	/// </summary>
	public float speed = 3.0f;
	/// <summary>
	/// Degrees that deltaInput.y is clamped to on either side of zero.
	/// </summary>
	public float limitY = 45.0f;
	
	private const float ROTATION_SPEED = 20.0f;
	
	public Transform element;
	/// <summary>
	/// While this is active during a drag, deltaInput is zeroed every frame, which pulls the target
	/// back to the identity orientation.
	/// </summary>
	public GameObject loader;
	public bool allowScale;
	
	private tk2dUITouch touchTk;
	/// <summary>
	/// A value of -1 means no drag is in progress; it is set in Start and in OnUp.
	/// </summary>
	private int fingerId;
	private tk2dUIItem button;
	private tk2dCamera guicamera;
	
	private Vector2 deltaInput;
	[HideInInspector]
	public float deltaScale;
	
	// this is what we are aiming for
	public Quaternion toRotation;
	
	private float lastTouchTime;
	[HideInInspector]
	public Vector3 scaleVelo;
	private float oldScaleTouchDistance;
	/// <summary>
	/// True while input is recent; it lets the idle branch zero y exactly once before the spin
	/// begins.
	/// </summary>
	private bool m_DeltaReset;
	
	public bool forZAxis;
	public bool forHelmet;

	void Start () 
	{
		// Requires a tk2dUIItem on this object and an assigned element; both are used without null
		// checks.
		button = GetComponent<tk2dUIItem>();
		button.OnDownUIItem += OnDown;
		button.OnUpUIItem += OnUp;
		guicamera = tk2dCamera.Instance;
		fingerId = -1;		
		toRotation = element.rotation;
		deltaInput = Vector2.zero;	
		lastTouchTime = Time.time;
		deltaScale = 1.0f;
		oldScaleTouchDistance = 0.0f;
	}

	void OnDown(tk2dUIItem item)
	{
		touchTk = item.Touch;
		fingerId = touchTk.fingerId;
	}
	
	void OnUp(tk2dUIItem item)
	{
		fingerId = -1;
	}
	
	public void ResetDeltaInput()
	{
		deltaInput = Vector2.zero;
	}
	
	void Update()
	{
		// Input is read only while a press that began on this item is active.
		if(fingerId != -1)
		{
			Vector2 sensa = Vector2.zero;
			
			if(SniperArena.inputType == SniperArena.InputType.mouse)
			{
				// With a sensitivity of 25, one axis unit moves x by 25/8 = 3.125 degrees and y by
				// 25/16 = 1.5625 degrees.
				sensa.x = 25.0f;
				sensa.y = 25.0f;
				
				deltaInput.x -= Input.GetAxis("Mouse X") * (sensa.x / 8.0f);
				if(!forZAxis)
				{
					// This tests the quaternion's y component, not an angle. For a yaw-only
					// rotation, |y| ≥ 0.71 means a yaw between about 90 and 270 degrees, and in
					// that range the vertical sign is flipped.
					if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
						deltaInput.y -= Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
					else
						deltaInput.y += Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
				}
				else
				{
					if(forHelmet)
						deltaInput.y += Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
					else
					{
						// For z-axis roll, the sign also depends on which half of the screen the
						// pointer is in.
						if(Input.mousePosition.x <= Screen.width/2.0f)
						{
							if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
								deltaInput.y += Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
							else
								deltaInput.y -= Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
						}
						else
						{
							if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
								deltaInput.y -= Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
							else
								deltaInput.y += Input.GetAxis("Mouse Y") * (sensa.y / 16.0f);
						}
					}
				}
			}
			
			if(SniperArena.inputType == SniperArena.InputType.mobile)
			{
				// Only a single touch rotates, and only the touch whose finger matches the one
				// recorded in OnDown.
				if(Input.touchCount == 1) 
				{
					foreach( Touch t in Input.touches ) 
					{
						if(t.fingerId == fingerId)
						{
							Vector2 deltaPosition = new Vector2(0.0f, 0.0f);
							// Rescales the touch delta to this frame's duration. The raw delta is
							// used when the touch reports zero elapsed time, which avoids dividing
							// by zero.
							if (t.deltaTime != 0)
								deltaPosition = new Vector2((t.deltaPosition.x * (Time.deltaTime / t.deltaTime)), (t.deltaPosition.y * (Time.deltaTime / t.deltaTime)));
							else
								deltaPosition = t.deltaPosition;

							// The *100 and /100 cancel, so sensa.x = 2 - width/2048. At 1024 wide,
							// sensa.x is 1.5 and 0.5 is added to each delta: a 10-pixel drag gives
							// (10 + 0.5) * 1.5/8 ≈ 1.97 degrees.
							sensa.x = 1.0f + (1.0f - guicamera.TargetResolution.x*100/2048.0f/100);
							sensa.y = 1.0f + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100);
							
							deltaInput.x -= ((deltaPosition.x) + (1.0f - guicamera.TargetResolution.x*100/2048.0f/100)) * (sensa.x / 8.0f);
							if(!forZAxis)
							{
								if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
									deltaInput.y -= ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
								else
									deltaInput.y += ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
							}
							else
							{
								if(forHelmet)
									deltaInput.y += ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
								else
								{
									if(t.position.x <= Screen.width/2.0f)
									{
										if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
											deltaInput.y += ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
										else
											deltaInput.y -= ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
									}
									else
									{
										if((Mathf.Abs(toRotation.y)>=0.71f) && (Mathf.Abs(toRotation.y)<=1.0f))
											deltaInput.y -= ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
										else
											deltaInput.y += ((deltaPosition.y) + (1.0f - guicamera.TargetResolution.y*100/1536.0f/100)) * (sensa.y / 16.0f);
									}
								}
							}
						}
					}					
				}
				
				else if (Input.touchCount == 2 && allowScale)
				{
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne = Input.GetTouch(1);
					
					float currentTouchDistance = Vector2.Distance(touchZero.position, touchOne.position);
					
					// On the first pinch frame the stored distance is seeded with the current one,
					// so no step happens. After that, the scale moves 0.1 per frame in the pinch
					// direction while staying within 1 to 3.
					if(oldScaleTouchDistance == 0.0f)
						oldScaleTouchDistance = currentTouchDistance;
					
					if((oldScaleTouchDistance - currentTouchDistance > 0)
						&& (deltaScale - 0.1f >= 1.0f))
						deltaScale -= 0.1f;
					
					if((oldScaleTouchDistance - currentTouchDistance < 0)
						&& (deltaScale + 0.1f <= 3.0f))
						deltaScale += 0.1f;
					
					oldScaleTouchDistance = currentTouchDistance;
				}
			}
			// Refreshed every frame while pressed, so the idle timer counts from release.
			lastTouchTime = Time.time;
			if(loader.activeSelf)
				deltaInput = Vector2.zero;
			
		}
		
		// The range check uses the scroll value once, while the applied change is twice that
		// value.
		if(allowScale)
			if(SniperArena.inputType == SniperArena.InputType.mouse)
				if((deltaScale + Input.GetAxis("Mouse ScrollWheel") >= 1.0f)
				   && (deltaScale + Input.GetAxis("Mouse ScrollWheel") <= 3.0f))
					deltaScale +=  Input.GetAxis("Mouse ScrollWheel") * 2;

		// makes the object rotate slowly if user does not touch it
		if((Time.time - lastTouchTime) >= resetTime)
		{
			if(m_DeltaReset)
			{
				deltaInput.y = 0.0f;
				m_DeltaReset = false;
			}
			else
			{
				// At 20 degrees per second, idle yaw crosses 360 degrees in 18 seconds and then
				// wraps.
				deltaInput.x += (Time.deltaTime * ROTATION_SPEED);
			}
		}
		else
		{
				m_DeltaReset = true;
		}
		
		// The wrap jumps between +360 and -360, which are the same orientation, so the element
		// shows no visible snap.
		deltaInput.y = Mathf.Clamp(deltaInput.y, -limitY, limitY);
		if(deltaInput.x > 360)
		{
			deltaInput.x = -360;
		}
		if(deltaInput.x < -360)
		{
			deltaInput.x = 360;
		}
		
		// With forZAxis, deltaInput.y drives roll about z; otherwise it drives pitch about x.
		if(forZAxis)
			toRotation = Quaternion.Euler(0.0f, deltaInput.x, deltaInput.y);
		else
			toRotation = Quaternion.Euler(deltaInput.y, deltaInput.x, 0.0f);
		
		// At 30 fps with speed 3, each frame moves 10 percent of the remaining way toward the
		// target.
		element.localRotation = Quaternion.Lerp (element.localRotation, toRotation, Time.deltaTime * speed);
		
		// The smoothing time is speed * deltaTime, for example 3 / 30 = 0.1 s at 30 fps.
		if(allowScale)
			element.localScale = Vector3.SmoothDamp(element.localScale, new Vector3(deltaScale, deltaScale, deltaScale), ref scaleVelo, speed * Time.deltaTime);
	}
}
