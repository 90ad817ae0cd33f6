/*
 * Opens a nickname dialog from the button. On the dialog's OK it checks the name, charges the fee
 * for a change, sends the name and flag to the server, and hides the dialog.
 */
using UnityEngine;

public class NicknameDialogControl : MonoBehaviour
{
	public tk2dUIItem button;

	private NicknameDialog dialog;

	void Awake()
	{
		if(button != null)
			button.OnClick += OnClick;
	}

	void OnDestroy()
	{
		if(button != null)
			button.OnClick -= OnClick;
	}

	public void OnClick()
	{
		// A click while a dialog is already tracked opens nothing new.
		if(dialog != null)
			return;
		// the first nickname (tutorial) can't be dismissed and is free; later changes cost crystals
		if(SAUser.IsTutorial())
			dialog = DialogCamera.Instance.CreateDailog<NicknameDialog>();
		else
		{
			ChangeNicknameDialog change = DialogCamera.Instance.CreateDailog<ChangeNicknameDialog>();
			change.SetCrystallsCount(ServerData.CHANGE_NAME_FLAG_COST);
			dialog = change;
		}
		dialog.button.OnClick += OnNicknameOk;
		dialog.Show();
	}

	void OnNicknameOk()
	{
		string nick = dialog.nameinput.Text.ToUpper();
		// The rules apply after upper-casing: 1 to 11 characters and at most one space. Equal
		// first and last space indexes mean zero or one space, so "AB CD EF" fails.
		if(nick.Length == 0 || nick.Length > 11 || nick.IndexOf(' ') != nick.LastIndexOf(' '))
			return;
		bool change = dialog is ChangeNicknameDialog;
		// If there aren't enough crystals for a change, nothing happens and the dialog stays open.
		if(change && Money.Cry < ServerData.CHANGE_NAME_FLAG_COST)
			return;
		// The handler is unsubscribed before anything is sent, so a second OK press can't send
		// again.
		dialog.button.OnClick -= OnNicknameOk;
		if(change)
			Money.Cry -= ServerData.CHANGE_NAME_FLAG_COST;
		// The last argument is true only for the plain NicknameDialog, which is the free first
		// nickname.
		SocketServerLink.Instance.SetupNicknameAndFlag(nick, SAUser.flag_id, !change);
		SAUser.PLAYER_NAME = nick;
		dialog.Hide();
	}

	// the open dialog takes the player's current nickname and flag as its defaults
	public void SetupNickData()
	{
		if(dialog == null)
			return;
		dialog.nameinput.Text = SAUser.PLAYER_NAME;
		dialog.defflag = SAUser.flag_id;
	}
}
