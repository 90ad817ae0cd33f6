/*
 * Extends MenuUpgradeBaseButton with a field naming its weapon part type.
 */
using UnityEngine;

public class MenuUpdWeaponButton : MenuUpgradeBaseButton {
	public WeaponPart.WeaponPartType weaponPart;
}
