/*
 * Exposes the mouse scroll wheel axis as Value, read from Input on every access.
 */
using UnityEngine;

public class MouseWheel : MonoBehaviour
{
	public float Value
	{
		get
		{
			return Input.GetAxis("Mouse ScrollWheel");
		}
	}
}
