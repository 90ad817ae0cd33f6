/*
 * Opens a friend-search dialog when the attached button is clicked and sends the entered number to
 * the socket server. A positive reply stores the number as the profile to show and switches to the
 * profile menu. A negative reply shows a not-found error. The pending flag blocks both handlers
 * until the reply arrives.
 */
using UnityEngine;

public class SearchFriends : MonoBehaviour {

	tk2dUIItem button;
	public GameObject prefab;

	FriendsSearchDialog dialog;

	bool pending = false;

	// Use this for initialization
	void Start () {
		button = GetComponent<tk2dUIItem>();
		button.OnClick+=HandleOnClick;
	}
	
	void HandleOnClick () {
		if( pending == true ) return;
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = GameObject.FindGameObjectWithTag("DialogCamera").GetComponent<DialogCamera>().centerPosition;
		go.transform.localPosition = Vector3.zero;
		dialog = go.GetComponent<FriendsSearchDialog>();
		dialog.Show();
		
		dialog.button.OnClick += () => {
			if( pending == true ) return;
			if( dialog.CheckEnteredNumber() == false )
				return;
			pending = true;
			SocketServerLink.Instance.FriendSearch( int.Parse(dialog.UserInput.Text) );
			// Clearing the callback before subscribing leaves only this search's reply handler
			// attached.
			SocketServerLink.Instance.OnFriendSearchOk = null;
			SocketServerLink.Instance.OnFriendSearchOk+= (bool b) => {
				pending = false;
				if(b){
					dialog.Hide();
					ProfileMenuElement.player = long.Parse(dialog.UserInput.Text);
					MenuNavigator mn = FindObjectOfType(typeof(MenuNavigator)) as MenuNavigator;
					MenuElements me = GameObject.Find("ProfileMenu").GetComponent<MenuElements>();
					mn.SetNextmenu(me);
				}else{
					dialog.SetError("USER_ID_ERROR_NOT_FOUND");
				}
			};
		};
		
		
		// The input field is emptied each time the dialog opens.
		dialog.OnDialogOpened+=()=>{
			dialog.UserInput.Text = string.Empty;
		};
	}
}
