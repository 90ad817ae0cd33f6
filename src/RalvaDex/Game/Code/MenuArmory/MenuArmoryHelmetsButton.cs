/*
 * Holds a helmet type number as a public field on a scene object.
 */
using UnityEngine;

public class MenuArmoryHelmetsButton : MonoBehaviour {

	public int helmetType;
}
