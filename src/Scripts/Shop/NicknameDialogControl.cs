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
		if(dialog != null)
			return;
		// the first nickname (tutorial) can't be dismissed; later changes can
		if(SAUser.IsTutorial())
			dialog = DialogCamera.Instance.CreateDailog<NicknameDialog>();
		else
			dialog = DialogCamera.Instance.CreateDailog<ChangeNicknameDialog>();
		dialog.button.OnClick += OnNicknameOk;
		dialog.Show();
	}

	void OnNicknameOk()
	{
		string nick = dialog.nameinput.Text.ToUpper();
		if(nick.Length == 0 || nick.Length > 11 || nick.IndexOf(' ') != nick.LastIndexOf(' '))
			return;
		dialog.button.OnClick -= OnNicknameOk;
		SocketServerLink.Instance.ChangeProfileData(nick, SAUser.flag_id, SAUser.avatar_id);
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
