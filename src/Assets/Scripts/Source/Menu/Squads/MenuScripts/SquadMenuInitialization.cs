/*
 * Hooks this object's button on enable: it opens the player's own squad, or the create-squad
 * dialog when there is none, and, when linked to a ratings list, picks that list entry's squad for
 * MenuSquad.
 */
using UnityEngine;

public class SquadMenuInitialization : MonoBehaviour {
	
	public tk2dUIItem button;
	
	public bool MySquadInitialization=false;
	
	public MenuMainRatingsSquad menumainratings;
	public int menumainratingsElement;
	
	public bool cantClick=false;
	
	void OnEnable()
	{
		if (MySquadInitialization){
			button.OnDown+=MySquad;
		}
		
		if (menumainratings!=null)
		{
			 button.OnDown+=MenuMainRatingsProfile;
		}
	}
	
	void MenuMainRatingsProfile()
	{
		// The chosen entry's userdbid from last week's rating becomes the squad ID; cantClick
		// turns this off.
		if (!cantClick && menumainratings!=null) MenuSquad.squadID = (int)menumainratings.prevweekrating.rating[menumainratingsElement].userdbid;
	}
	
	void MySquad()
	{
		if(SAUser.squad_id==0)
		{
			MenuCreateSquad createSquad = DialogCamera.Instance.CreateDailog<MenuCreateSquad>();
			createSquad.Show();
		}
		else
		{
			MenuSquad.squadID=SAUser.squad_id;
			MenuNavigator navigator = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
	
			MenuElements nextmenu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
			
			navigator.SetNextmenu(nextmenu);
		}
	}
	
	void OnDisable(){
		if (MySquadInitialization)
		{
			button.OnDown-=MySquad;
		}
	}
}
