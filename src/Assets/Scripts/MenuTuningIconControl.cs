/*
 * Keeps an icon and its label in step with SniperArena.currentItem. Start draws it once, and
 * Update then polls each frame and redraws only when the item changes. Weapon and helmet each get
 * a sprite and localized text; any other item leaves the last display in place.
 */
using UnityEngine;

public class MenuTuningIconControl : MonoBehaviour {
	public tk2dTextMesh label;
	private tk2dSprite sprt;

	private SniperArena.Items oldItem;

	void Start () {
		sprt = GetComponent<tk2dSprite>();
		oldItem = SniperArena.currentItem;
		UpdateIcon();
	}

	void Update () {
		if(SniperArena.currentItem!=oldItem){
			UpdateIcon();
			oldItem = SniperArena.currentItem;
		}
	}

	void UpdateIcon(){
		switch(SniperArena.currentItem){
		case SniperArena.Items.weapon:
			sprt.SetSprite("HandlingIcon");
			label.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_TUNING_BTN"));
			break;
		case SniperArena.Items.helmet:
			sprt.SetSprite("DazzleIcon");
			label.text = Localization.GetTranslationForWord(Localization.GetWord("MENU_TUNING_HELMET_BTN"));
			break;
		default:
			break;
		}
	}
}
