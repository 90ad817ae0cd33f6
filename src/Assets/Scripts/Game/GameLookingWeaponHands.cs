/*
 * Sways the gun-hands parent with look input. Each frame it adds the scaled look axes to a stored
 * offset, clamps that offset to the configured angle limits, damps it back toward zero, and
 * applies it as yaw around up and pitch around left on top of the rotation captured in Start.
 */
using UnityEngine;

[RequireComponent(typeof(GameLooking))]
public class GameLookingWeaponHands : MonoBehaviour
{
    [System.Serializable]
    public class LimitAngles
    {
        public Vector2 min;
        public Vector2 max;
    }

    public Transform GunHandsParent;
    public LimitAngles limitAngles;
    public Vector2 smoothMoving;

    Quaternion defaultGunHandsParentRotation;
    Vector2 rotation;
    float[] velo = new float[2];
	// Use this for initialization
	void Start()
    {
        defaultGunHandsParentRotation = GunHandsParent.localRotation;
	}
    // Update is called once per frame
    void Update()
    {
        // Input is divided by the smoothing value and by 2; an axis of 4 with smoothMoving.x of 2
        // adds 1 degree.
        rotation.x += GameLooking.GetAxis().x / smoothMoving.x / 2;
        rotation.y += GameLooking.GetAxis().y / smoothMoving.y / 2;

        if (rotation.x < limitAngles.min.x)
        {
            rotation.x = limitAngles.min.x;
        }
        if (rotation.x > limitAngles.max.x)
        {
            rotation.x = limitAngles.max.x;
        }
        if (rotation.y < limitAngles.min.y)
        {
            rotation.y = limitAngles.min.y;
        }
        if (rotation.y > limitAngles.max.y)
        {
            rotation.y = limitAngles.max.y;
        }

        // Damping toward zero makes the hands drift back to rest once input stops.
        rotation.x = Mathf.SmoothDamp(rotation.x, 0, ref velo[0], smoothMoving.x * Time.deltaTime);
        rotation.y = Mathf.SmoothDamp(rotation.y, 0, ref velo[1], smoothMoving.y * Time.deltaTime);

        GunHandsParent.transform.localRotation = defaultGunHandsParentRotation * Quaternion.AngleAxis(rotation.x, Vector3.up) * Quaternion.AngleAxis(rotation.y, Vector3.left);
    }
}
