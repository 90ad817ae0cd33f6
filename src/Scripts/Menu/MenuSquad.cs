/*
 * Shows a squad screen's panels and picks its tab buttons from whose squad is viewed. Static
 * `squadID` names the squad to show. With no own squad and `squadID` 0, the tabs are hidden and
 * the settings panel opens. Viewing one's own squad installs `buttons2` and shows the request and
 * settings buttons; any other squad installs `buttons1` and hides them. As in the shop, a tab
 * click shows the mask and the panel changes on mask cover.
 */
using UnityEngine;
#pragma warning disable 114,108

public class MenuSquad : MonoBehaviour {
	
	public enum Sections : int {
		squad,
		tournament,
		diplomacy,
		joinsquad,
		settings,
		battles
	}
	
	[System.Serializable()]
	public class Section{
		public Sections type;
		public GameObject obj;
	}
	
	public MenuTabsControl tabs;
	public GameObject squadRequestBtn;
	public GameObject settingsBtn;
	public tk2dUIItem[] buttons1;
	public tk2dUIItem[] buttons2;
	public Section[] sections;
	/// <summary>
	/// Static, so the requested squad persists between enables; 0 means no squad requested.
	/// </summary>
	public static int squadID = 0;
	public static int prev_squadID = 0;
	
	public static Sections currentSection = Sections.squad;
	
	void OnEnable () {
		if(SAUser.squad == null){
			if(squadID > 0){
				currentSection = Sections.squad;
			}else{
				currentSection = Sections.settings;
			}
		}else{
			if(SAUser.squad_id != squadID){
				currentSection = Sections.squad;
			}else{
				currentSection = Sections.squad;
			}
		}
		
		ShowCurrentSection();
		
		if(squadID > 0){
			// Takes the first such child, inactive ones included, so both components must exist
			// under this object.
			GetComponentsInChildren<MenuSquadPlayers>(true)[0].squadID = squadID;
			GetComponentsInChildren<MenuSquadBattles>(true)[0].squadID = squadID;
		}
		
		if(SAUser.squad != null || squadID != 0){
			// The tab is only pinned when there is a squad to show.
			tabs.SetTabPermament((int)currentSection);
		}
	}
	
	void Start () {
		tabs.OnSelect += OnTabSelect;
		tabs.OnMaskCover += OnMaskCover;
	}
	
	void OnTabSelect(int index){
		tabs.ShowMask();
	}
	
	void OnMaskCover(int index){
		currentSection = (Sections)index;
		ShowCurrentSection();
	}
	
	public void ShowCurrentSection(){
		foreach(Section section in sections){
			section.obj.gameObject.SetActive(false);
		}
		
		// Tabs are switched back on each time, so an earlier hide does not linger.
		tabs.gameObject.SetActive(true);
		
		if(SAUser.squad == null && squadID == 0){
			tabs.gameObject.SetActive(false);
		}else if(SAUser.squad_id == squadID && SAUser.squad_id > 0){
			// The button count decides whether a swap is needed: only a 3-button bar is replaced
			// here and only a 5-button bar below, so `Init` reruns only on an actual change.
			if(tabs.buttons.Length == 3){
				tabs.buttons = buttons2;
				squadRequestBtn.SetActive(true);
				settingsBtn.SetActive(true);
				tabs.Init();
			}
		}else{
			if(tabs.buttons.Length == 5){
				tabs.buttons = buttons1;
				squadRequestBtn.SetActive(false);
				settingsBtn.SetActive(false);
				tabs.Init();
			}
		}
		
		foreach(Section section in sections){
			if(section.type == currentSection){
				section.obj.gameObject.SetActive(true);
			}else{
				section.obj.gameObject.SetActive(false);
			}
		}
	}
}
