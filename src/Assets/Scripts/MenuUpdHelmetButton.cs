/*
 * Extends MenuUpgradeBaseButton with a field naming its helmet part type.
 */
using UnityEngine;

public class MenuUpdHelmetButton : MenuUpgradeBaseButton {
	public HelmetPart.HelmetPartType helmetPart;
}
