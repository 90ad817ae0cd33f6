using UnityEngine;

// The anchor's pixel offset that moves its GUI off screen at the end of a battle.
public class OffPositionCameraAnchor : MonoBehaviour
{
	public Vector2 offset;
}
