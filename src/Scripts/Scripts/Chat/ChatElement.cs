/*
 * One row in the chat list. It shows the sender's icons, name, text and time, and its profile
 * button opens the profile menu for user_id.
 */
using UnityEngine;

public class ChatElement : MonoBehaviour
{
	
	public tk2dSprite rankicon;
	public tk2dSprite flagicon;
	public tk2dSprite avatar;
	public tk2dTextMesh name;
	public tk2dTextMesh message;
	public tk2dTextMesh time_message;
	public Button ProfileButton;
	public int user_id;

	private void OnEnable()
	{
		ChatMenuElements.canPress = true;
		if (ProfileButton != null)
			ProfileButton.OnPressed += OnProfileButton;

	}
	
	private void OnProfileButton()
	{
		// The static flag is shared by all rows and set again on enable, so only the first press
		// opens the profile menu.
		if (ChatMenuElements.canPress)
		{
			ProfileMenuElement.player = user_id;
			MenuNavigator menu = (MenuNavigator)FindObjectOfType(typeof(MenuNavigator));
			MenuElements me = GameObject.Find("ProfileMenu").GetComponent<MenuElements>();
			menu.SetNextmenu(me);
			ChatMenuElements.canPress = false;
		}
	}
	
	private void OnDestroy()
	{
		if (ProfileButton != null)
			ProfileButton.OnPressed -= OnProfileButton;
	}


}
