/*
 * Turns mouse movement or a touch drag into a clamped, smoothed local rotation of this transform,
 * with optional elliptical sway and a per-frame stun drift. Touch mode follows only the finger
 * that pressed the tk2d looking button, whose down and up events set and clear
 * lookingButtonFingerId. Each Update adds the input to tempRotation, clamps it, adds the noise
 * offset, eases rotation toward that target and applies yaw, pitch and roll on top of the starting
 * local rotation. The last frame's input sits in a static field read through GetAxis.
 */
using UnityEngine;

public class GameLooking : MonoBehaviour
{
    [System.Serializable]
    public class LimitAngles
    {
        /// <summary>
        /// Clamp range in degrees for the accumulated yaw (x), pitch (y) and roll (z).
        /// </summary>
        public Vector3 min;
        public Vector3 max;
    }
    [System.Serializable]
    public class NoiseParams
    {
        /// <summary>
        /// angle and rotateAngle are advanced by Update in degrees; speed and rotateSpeed are
        /// seconds per full turn, e.g. speed 2 advances angle by 180 degrees per second.
        /// </summary>
        [HideInInspector]
        public float angle;
        [HideInInspector]
        public float rotateAngle;
        /// <summary>
        /// Half-axes of the sway ellipse in degrees; zero gives no sway.
        /// </summary>
        public Vector2 radius = Vector2.zero;
        public float speed;
        public float rotateSpeed;
    }

	public tk2dUIItem GameLookingGUIButton;
	public bool allowLooking = true;
    public bool lockCursor;
	public Vector2 sensitivity;
    public LimitAngles limitAngles;
    public Vector3 smoothMoving;

	[HideInInspector]public tk2dCamera guicamera;

    int lookingButtonFingerId;
    /// <summary>
    /// Static, so GetAxis returns the input of whichever instance updated last.
    /// </summary>
    private static Vector2 axis;
    Touch lookingTouch;
    Vector2 deltaPosition;

    Quaternion defaultLocalRotation;
    Vector3 tempRotation;
    Vector2 tempRotationWithNoise;
    Vector3 rotation;
    float[] velo = new float[1];
    float stun = 0;
    bool noise = false;
 	NoiseParams noiseParams;
    Vector2 positionTouchOnScreen;

    Vector2 screenSize;
    /// <summary>
    /// Reference resolutions for SetAddSensetivityViaScreen: the smaller maps to factor 1, the
    /// larger to 0.
    /// </summary>
    Vector2 minScreenSize = new Vector2(800, 400);
    Vector2 maxScreenSize = new Vector2(2560, 1600);
    [HideInInspector]public Vector2 addSensitivityViaScreen;
    [HideInInspector]public Vector2 addSensitivity;
    Vector2 addToAddSensitivityViaScreen;
    [HideInInspector]public float addToAddSensitivityViaZoom;
    [HideInInspector]public float addSensitivityViaZoom;

	// Use this for initialization
	void Start()
    {
        addToAddSensitivityViaZoom = 0.07f;
        addSensitivity = new Vector2(0.2f, 0.2f);
        addToAddSensitivityViaScreen = new Vector2(0.39f, 0.39f);
        addSensitivityViaScreen = Vector2.one;
        addSensitivityViaZoom = 1.0f;
        axis = Vector2.zero;
        lookingButtonFingerId = -1;
		GameLookingGUIButton.OnDownUIItem += OnLookingButtonDown;
		GameLookingGUIButton.OnUp += OnLookingButtonUp;

		guicamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
        defaultLocalRotation = transform.localRotation;
        noise = false;
        noiseParams = new NoiseParams();
        tempRotation = Vector3.zero;
        rotation = Vector3.zero;
        tempRotationWithNoise = Vector2.zero;
        deltaPosition = Vector2.zero;
        positionTouchOnScreen = Vector2.zero;
        // The tk2d target resolution, not the device screen, drives the screen sensitivity factor.
        screenSize = tk2dCamera.Instance.TargetResolution;
    }
    public void ResetLook()
    {
        // Clears accumulated and smoothed angles so the next frame starts again from the default
        // rotation; stun, noise and roll velocity are left as they are.
        tempRotation = Vector3.zero;
        rotation = Vector3.zero;
        tempRotationWithNoise = Vector2.zero;
        axis = Vector2.zero;
    }

	void OnLookingButtonDown(tk2dUIItem item)
	{
		lookingButtonFingerId = item.Touch.fingerId;
	}
	
	void OnLookingButtonUp()
	{
		lookingButtonFingerId = -1;
	}

	// Update is called once per frame
	void Update()
    {
        // Cleared every frame so input counts only once and noise can advance on frames without
        // input.
        axis = Vector2.zero;
		if (allowLooking)
		{
			//Lock cursor
	        if (lockCursor)
	        {
	            Screen.lockCursor = lockCursor;
	        }

            if (SniperArena.inputType == SniperArena.InputType.mouse)
            {
                if (tk2dUIManager.Instance.InputEnabled)
                {
                    axis.x = Input.GetAxis("Mouse X") * sensitivity.x;
                    axis.y = Input.GetAxis("Mouse Y") * sensitivity.y;
                }
            } else
            if (SniperArena.inputType == SniperArena.InputType.mobile)
            {
                if (lookingButtonFingerId != -1)
                {
                    // If the tracked finger is absent this frame, lookingTouch keeps the touch
                    // found earlier.
                    foreach (var t in Input.touches)
                    {
                        if (lookingButtonFingerId == t.fingerId)
                        {
                            lookingTouch = t;
                            break;
                        }
                    }
                    SetAddSensetivityViaScreen();
                    // A zero stored position marks the first frame of a drag: only the position is
                    // recorded, so the view does not jump by the distance from the previous drag.
                    if (positionTouchOnScreen != Vector2.zero)
                    {
                        deltaPosition = positionTouchOnScreen - lookingTouch.position;
                        deltaPosition.x *= -1;
                        deltaPosition.y *= -1;
                        // Axis is the pixel delta times five factors, e.g. 10 px with sensitivity
                        // 1, addSensitivity 0.2, screen factor 1 and zoom 1 gives 2 degrees.
                        axis.x = deltaPosition.x * sensitivity.x * addSensitivity.x * addSensitivityViaScreen.x * addSensitivityViaZoom;
                        axis.y = deltaPosition.y * sensitivity.y * addSensitivity.y * addSensitivityViaScreen.y * addSensitivityViaZoom;
                    }
                    positionTouchOnScreen = lookingTouch.position;
                }
                else
                {
                    positionTouchOnScreen = Vector2.zero;
                    axis = Vector2.zero;
                }
            }
            tempRotation.x += axis.x;
            tempRotation.y += axis.y;
            // Yaw input also tilts roll against its direction, e.g. axis.x 2 with smoothMoving.z 5
            // gives -0.23 degrees; SmoothDamp below pulls it back to 0.
            tempRotation.z += axis.x * -1 / smoothMoving.z / 1.75f;
            if (tempRotation.x < limitAngles.min.x)
            {
                tempRotation.x = limitAngles.min.x;
            }
            if (tempRotation.x > limitAngles.max.x)
            {
                tempRotation.x = limitAngles.max.x;
            }
            if (tempRotation.y < limitAngles.min.y)
            {
                tempRotation.y = limitAngles.min.y;
            }
            if (tempRotation.y > limitAngles.max.y)
            {
                tempRotation.y = limitAngles.max.y;
            }
            if (tempRotation.z < limitAngles.min.z)
            {
                tempRotation.z = limitAngles.min.z;
            }
            if (tempRotation.z > limitAngles.max.z)
            {
                tempRotation.z = limitAngles.max.z;
            }
            float cosTheta = Mathf.Cos(noiseParams.rotateAngle * Mathf.PI / 180);
            float sinTheta = Mathf.Sin(noiseParams.rotateAngle * Mathf.PI / 180);

            // Point on an ellipse with half-axes radius at angle, turned by rotateAngle through a
            // 2D rotation matrix and added to the clamped aim; this offset itself is not clamped.
            tempRotationWithNoise.x = tempRotation.x + (noiseParams.radius.x * Mathf.Cos((Mathf.PI / 180) * noiseParams.angle) * cosTheta - noiseParams.radius.y * Mathf.Sin((Mathf.PI / 180) * noiseParams.angle) * sinTheta);
            tempRotationWithNoise.y = tempRotation.y + (noiseParams.radius.y * Mathf.Sin((Mathf.PI / 180) * noiseParams.angle) * cosTheta + noiseParams.radius.x * Mathf.Cos((Mathf.PI / 180) * noiseParams.angle) * sinTheta);

            // Sway advances only while noise is on and no input arrived this frame, so it holds
            // still during aiming.
            if (noise && axis.x == 0 && axis.y == 0)
            {
                noiseParams.angle += 360.0f / noiseParams.speed * Time.deltaTime;
                // Resetting to 0 at ten million degrees keeps the value bounded.
                if (noiseParams.angle >= 10000000)
                {
                    noiseParams.angle = 0;
                }
                noiseParams.rotateAngle += 360.0f / noiseParams.rotateSpeed * Time.deltaTime;
                if (noiseParams.rotateAngle >= 10000000)
                {
                    noiseParams.rotateAngle = 0;
                }
            }

            tempRotation.z = Mathf.SmoothDamp(tempRotation.z, 0, ref velo[0], smoothMoving.z * Time.deltaTime);

            // Moves 1/smoothMoving of the remaining gap per frame, e.g. smoothMoving.x 4 covers a
            // quarter; stun is added to pitch every frame and so accumulates.
            rotation.x += (tempRotationWithNoise.x - rotation.x) / smoothMoving.x;
            rotation.y += (tempRotationWithNoise.y - rotation.y) / smoothMoving.y + stun;
            rotation.z = tempRotation.z;

            // Yaw about up, pitch about left and roll about forward, composed after the starting
            // local rotation.
            transform.localRotation = defaultLocalRotation * Quaternion.AngleAxis(rotation.x, Vector3.up) * Quaternion.AngleAxis(rotation.y, Vector3.left) * Quaternion.AngleAxis(rotation.z, Vector3.forward);
		}
    }

    public void SetAddSensetivityViaScreen()
    {
        // Linear map from resolution to factor, capped at 1 and raised to at least 0.39: width
        // 1280 gives (1280-2560)/(800-2560) = 0.727, and width 1920 gives 0.364, which is raised
        // to 0.39.
        addSensitivityViaScreen.x = (screenSize.x - maxScreenSize.x ) / (minScreenSize.x - maxScreenSize.x);
        addSensitivityViaScreen.y = (screenSize.y - maxScreenSize.y ) / (minScreenSize.y - maxScreenSize.y);
        if (addSensitivityViaScreen.x > 1)
        {
            addSensitivityViaScreen.x = 1;
        }
        if (addSensitivityViaScreen.y > 1)
        {
            addSensitivityViaScreen.y = 1;
        }
        if (addSensitivityViaScreen.x < addToAddSensitivityViaScreen.x)
        {
            addSensitivityViaScreen.x = addToAddSensitivityViaScreen.x;
        }
        if (addSensitivityViaScreen.y < addToAddSensitivityViaScreen.y)
        {
            addSensitivityViaScreen.y = addToAddSensitivityViaScreen.y;
        }
    }

    public static Vector2 GetAxis()
    {
        return axis;
    }

    public void SetStun(float value)
    {
        stun = value;
    }
    public float GetStun()
    {
        return stun;
    }
    public void SetNoise(bool flag)
    {
        noise = flag;
        // Without parameters the existing noiseParams stay in use.
        if (flag)
        {
            Debug.LogWarning("Need setup params for noise");
        }
    }
    public void SetNoise(bool flag, NoiseParams nParams)
    {
        noise = flag;
        // Keeps a reference, so Update advances the caller's angle fields in place.
        noiseParams = nParams;
    }
}
