/*
 * A Unity component that only stores a public integer weapon type.
 */
using UnityEngine;

public class MenuArmoryWeaponButton : MonoBehaviour {

    public int weaponType;

}
