/*
 * Only holds one camo number on a menu object; no logic.
 */
using UnityEngine;

public class MenuWeaponCamoBtn : MonoBehaviour {

    public int             camotype;
}
