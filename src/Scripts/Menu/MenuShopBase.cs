/*
 * Shows one content panel per shop section and hides the rest, matching the panel's `type` to
 * `currentSection`. On enable it hides the cart button, opens the tab stored in
 * `ShopTab.tabWhenShopOpen`, and asks the Android billing singleton for inventory when one exists.
 * A tab click only shows the tabs' mask. The panel swap waits for `OnMaskCover`, so the content
 * changes while it is covered.
 */
using UnityEngine;
#pragma warning disable 114,108

public class MenuShopBase : MonoBehaviour {
	public enum Sections : int {
		cash,
		diamons,
		boosters,
		avatars,
		flags,
		emblems
	}
	
	[System.Serializable()]
	public class Section{
		public Sections type;
		public GameObject obj;
	}
	public GameObject cartButton;
	public MenuTabsControl tabs;
	public Sections currentSection;
	public Section[] sections;
	
	public void SetTab(Sections section){
		// Pins the tab and switches the panel at once, without waiting for a mask cover.
		tabs.SetTabPermament((int)section);
		currentSection = section;
		ShowCurrentSection();
	}
	
	void OnEnable(){
		if(cartButton != null){
			if(cartButton.activeSelf){
				cartButton.SetActive(false);
			}
		}
		
		tabs.SetTabPermament((int)ShopTab.tabWhenShopOpen);
		currentSection = ShopTab.tabWhenShopOpen;
		ShowCurrentSection();
		
		if(SAAndroidBilling.Instance != null){
			SAAndroidBilling.Instance.RequestInventory();
		}		
	}
	void Start () {
		tabs.OnSelect += OnTabSelect;
		tabs.OnMaskCover += OnMaskCover;
	}
	
	void OnTabSelect(int index){
		ShowSection((Sections)index);
		
		Sections section = (Sections)index;
	}
	
	void ShowSection(Sections section){
		tabs.ShowMask();
		
		// On the first shop visit ever (key missing or 0) the flag is set to 1, and a Facebook app
		// event is logged once, only if the SDK is initialized.
		int shop_visited = PlayerPrefs.GetInt("shop_visited");
		if(shop_visited == 0){
			PlayerPrefs.SetInt("shop_visited", 1);
			
			if(FB.IsInitialized) {
				FB.AppEvents.LogEvent("fb_mobile_add_to_cart");
			}
		}
	}
	
	void OnMaskCover(int index){
		currentSection = (Sections)index;
		ShowCurrentSection();
	}
	
	void ShowCurrentSection(){
		// Enum values are used as tab indices, so each entry's type must match its tab's position.
		foreach(Section section in sections){
			if(section.type == currentSection){
				section.obj.gameObject.SetActive(true);
			}else{
				section.obj.gameObject.SetActive(false);
			}
		}
	}
	
	void HideAllSections(){
		foreach(Section section in sections){
			section.obj.gameObject.SetActive(false);
		}
	}
	
	void Update () {	
		// Runs every frame and logs the section name with its first letter capitalised, e.g.
		// `boosters` gives "Shop Boosters".
		GA.LogScreen ("Shop " + currentSection.ToString().Substring(0, 1).ToUpper() + currentSection.ToString().Substring(1));	
	}
}
