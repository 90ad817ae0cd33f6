/*
 * Picks the destination menu by the selected item: the first entry in requests matching
 * SniperArena.currentItem wins and later matches are ignored. The click sound and OnButtonClick
 * fire even when no entry matches.
 */
using UnityEngine;


public class MenuNavigateRequestWithItem : MonoBehaviour {
	[System.Serializable] public class ItemCondition
	{
		public SniperArena.Items 	item;
		public MenuElements			menu;
	}
	
	public MenuNavigator		navigator;
	public ItemCondition		[]requests;

	public System.Action		OnButtonClick;

	tk2dUIItem button;
	// Use this for initialization
	void Start () {
		button = GetComponent<tk2dUIItem>();
		button.OnClick += OnClick;
	}
	
	void OnClick () {
		foreach(var item in requests)
		{
			if(item.item == SniperArena.currentItem)
			{
				if(navigator.GetCurrentMenu() != item.menu)
					navigator.SetNextmenu(item.menu);
				break;
			}
		}

        Sounds.gameMenu.PlaySound("click_button");
		
		if(OnButtonClick != null) OnButtonClick();
	}
}
