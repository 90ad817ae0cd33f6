using UnityEngine;

/// <summary>
/// Switches between the chat channel views (region, squad, alliance) and shows only the object for
/// the current one. A tab click does not switch at once: OnTabSelect shows the tab mask, and the
/// section changes in OnMaskCover. SetTab switches right away. The static fields share the previous
/// section and the profile-press flag with other scripts.
/// </summary>
public class ChatMenuElements : MonoBehaviour
{
    [System.Serializable]
    public class Section
    {
        public Sections type;
        public GameObject obj;
    }
    public enum Sections
    {
        region,
        squad,
        alliance,
    };
    public GameObject cartButton;
	public Section[] sections;
	public MenuTabsControl tabs;
	public Sections currentSection = Sections.region;

	/// <summary>
	/// Set true by each ChatElement when it is enabled and set false after one profile navigation.
	/// </summary>
	public static bool canPress;
	public static Sections oldSection = Sections.region;

	public void SetTab(Sections section)
	{
		tabs.SetTabPermament((int)section);
		oldSection = currentSection;
		currentSection = section;
		ShowCurrentSection();
	}
	
	private void OnEnable()
	{
		if (cartButton != null && cartButton.activeSelf)
		{
			cartButton.SetActive(false);
		}
		ShowCurrentSection();
		if (SAAndroidBilling.Instance != null)
		{
			SAAndroidBilling.Instance.RequestInventory();
		}
        
	}

	private void Start()
	{
		tabs.OnSelect += OnTabSelect;
        tabs.OnMaskCover += OnMaskCover;
	}
	
	private void OnTabSelect(int index)
	{
		ShowSection((Sections)index);
	}
    
    private void ShowSection(Sections section)
    {
        tabs.ShowMask();
    }
    private void OnMaskCover(int index)
    {
        // oldSection records the section being left before the switch.
        oldSection = currentSection;
        currentSection = (Sections)index;
        ShowCurrentSection();
    }
    
	private void ShowCurrentSection()
	{
		foreach (var s in sections)
		{
            if (s.type == currentSection)
			{
				s.obj.SetActive(true);
			}
			else
			{
                s.obj.SetActive(false);
			}
		}
    }
    
	private void HideAllSections()
	{
		foreach (var s in sections)
		{
			s.obj.SetActive(false);
		}
	}
	private void Update()
	{
		// Logs the screen name every frame with the section capitalized, for example "Chat
		// Region".
		GA.LogScreen ("Chat "+currentSection.ToString().Substring(0,1).ToUpper() + currentSection.ToString().Substring(1));
	}
}
