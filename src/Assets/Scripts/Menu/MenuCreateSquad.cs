/*
 * Dialog offering three squad actions, each of which hides the dialog and asks the scene's
 * MenuNavigator to open a menu found by object name. The back button stays hidden while the dialog
 * is being shown and appears once SetShowed runs.
 */
using UnityEngine;

public class MenuCreateSquad : DialogBasic
{
	public tk2dUIItem CreateSquadButton;
	
	public tk2dUIItem FindSquadButton;
	
    public tk2dUIItem infoSquadButton;
	
	[SerializeField]
	private tk2dUIItem m_BackButton;	
	
	[SerializeField]
	private tk2dCameraAnchor m_Anchor;
	
	void Awake ()
	{
	}
	
	public override void Start ()
	{
		base.Start ();

        // Ties the anchor to dialogCamera's camera, so the dialog's layout follows that camera.
        m_Anchor.AnchorCamera = dialogCamera.camera;

		// Create and find react on press through OnDown, while info reacts on click.
		CreateSquadButton.OnDown += CreateSquad;
		FindSquadButton.OnDown += FindSquad;
		infoSquadButton.OnClick += ShowInfoSquad;
		
		m_BackButton.OnClick += delegate {
			
			Hide();
			
			m_BackButton.gameObject.SetActive(false);
		};		
	}
	
	override public void Show () 
	{
		m_BackButton.gameObject.SetActive(false);
		base.Show ();
	}

	override public void SetShowed ()
	{
		m_BackButton.gameObject.SetActive(true);
		base.SetShowed ();
	}
	
	void OnEnable () 
	{

	}
	
	public void Init()
	{
	  
	}

	private void CreateSquad()
	{
		Hide();
		// Resets the static squad id to 0 before the squad menu opens.
		MenuSquad.squadID = 0;
		MenuNavigator MN = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		MenuElements newMenu = UnityEngine.GameObject.Find("SquadMenu").GetComponent<MenuElements>();		
		MN.SetNextmenu(newMenu);	
	}

    private void ShowInfoSquad()
    {
        Hide();
        MenuNavigator MN = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
        MenuElements newMenu = UnityEngine.GameObject.Find("SquadInfoMenu").GetComponent<MenuElements>();
        MN.SetNextmenu(newMenu);
    }
	
	private void FindSquad()
	{
		Hide();
		MenuNavigator MN = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
		MenuElements newMenu = UnityEngine.GameObject.Find("RatingsMenu").GetComponent<MenuElements>();
		MN.SetNextmenu(newMenu);
		// Sets the static flag only after SetNextmenu has been called.
		MenuRating.setSquad = true;
	}
	
}
