/*
 * Keeps a profile menu's tab bar in step with a set of section objects. On enable it picks a
 * starting section and marks that tab. Picking a tab asks the tab control to show its mask. Once
 * the mask covers, the chosen index becomes the current section and only that section's object
 * stays active. Enum values are used directly as tab indices, so the order of Sections must match
 * the order of the tab buttons.
 */
using System;

using UnityEngine;

public class ProfileMenuBase : MonoBehaviour {

    public GameObject cartButton;
    public enum Sections { rifles, helmets, statistics, battles, socials, squadInvite, def };
    public Sections currentSection = Sections.def;
    public MenuTabsControl tabs;

    [Serializable]
    public class Section
    {
        public Sections type;
        public GameObject obj;
    }
    public Section[] sections;
    public GameObject squadInviteBtn; 
    public tk2dUIItem[] buttons1;
    public tk2dUIItem[] buttons2;
    void OnEnable()
    {
        MenuBackButton.OnClick += OnBackButton;
        if(cartButton != null)
        {
	        if (cartButton.activeSelf)
	        {
		        cartButton.SetActive(false);
    	    }
        }

        // def means no section has been chosen yet: another player's profile opens on statistics,
        // and the user's own profile opens on ProfileTab.tabWhenProfileOpen.
        if (currentSection == Sections.def)
        {
            if(ProfileMenuElement.player != SAUser.USER_DB_ID)
            {
                currentSection = Sections.statistics;
            }
            else
            {
                currentSection = ProfileTab.tabWhenProfileOpen;
            }
        }
	    tabs.SetTabPermament((int)currentSection);
        
        if (SAAndroidBilling.Instance != null)
        {
            SAAndroidBilling.Instance.RequestInventory();
        }
    }

    void OnBackButton()
    {
        
    }

    void OnDisable()
    {
        MenuBackButton.OnClick -= OnBackButton;
        // Resetting to def makes the next OnEnable choose the starting section again instead of
        // reopening the last one.
        currentSection = Sections.def;
    }

    void Start()
    {
        tabs.OnSelect += OnTabSelect;
        tabs.OnMaskCover += OnMaskCover;
    }

    void OnTabSelect(int index)
    {
        ShowSection((Sections)index);
    }

    void ShowSection(Sections section)
    {
	    tabs.ShowMask();
    }

    /// <summary>
    /// Runs when the tabs raise OnMaskCover after ShowMask. The index is cast straight to Sections,
    /// so tab 2 becomes statistics.
    /// </summary>
    void OnMaskCover(int index)
    {
        currentSection = (Sections)index;
        ShowCurrentSection();
    }

    public void ShowCurrentSection()
    {
        if (currentSection == Sections.def)
        {
            currentSection = ProfileTab.tabWhenProfileOpen;
        }
        // Entries whose type matches are activated and every other entry is deactivated, so
        // several entries that share a type all show together.
        foreach (Section s in sections)
        {
            if (s.type == currentSection)
            {
                s.obj.gameObject.SetActive(true);
            }
            else
            {
                s.obj.gameObject.SetActive(false);
            }
        }
    }

    public void HideAllSections()
    {
        foreach (Section s in sections)
        {
                s.obj.gameObject.SetActive(false);
        }
    }
}
