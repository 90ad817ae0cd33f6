/*
 * Holds one static ProfileMenuBase.Sections value, shared across the program with no per-instance
 * state.
 */
using UnityEngine;

public class ProfileTab: MonoBehaviour
{
	public static ProfileMenuBase.Sections tabWhenProfileOpen;

}
