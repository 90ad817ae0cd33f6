/*
 * Marks a bottom-navigator element with the handling tuning type it selects.
 */
using UnityEngine;

public class MenuWeaponServiceBtn : MonoBehaviour {

    public int             handletype;
}
