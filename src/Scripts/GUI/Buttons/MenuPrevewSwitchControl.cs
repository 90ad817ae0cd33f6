/*
 * Keeps SniperArena.currentItem in sync with the preview carousel: each instant switch reads the
 * item from the ItemTypes component on the newly shown object.
 */
using UnityEngine;

public class MenuPrevewSwitchControl : MonoBehaviour {
	PreviewMenuElements menu;

	// Use this for initialization
	void Start () {
		menu = GetComponent<PreviewMenuElements>();
		menu.OnSwitchInstant += OnSwitchInstant;
	}
	
	void OnSwitchInstant (GameObject obj)
	{
		SniperArena.currentItem = obj.GetComponent<ItemTypes>().item;

        if (SniperArena.APP_DEBUGMODE)
            Debug.Log(SniperArena.currentItem);
	}
}
