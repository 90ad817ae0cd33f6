/*
 * After the base Start runs, its own Start fills the input with the current player name and sets
 * defflag to the current flag id.
 */
using UnityEngine;

public class NicknameDialog : DialogBasic
{
	public tk2dUIItem button;
	public tk2dUITextInput nameinput;
	public int defflag;

	public override void Start()
	{
		base.Start();
		nameinput.Text = SAUser.PLAYER_NAME;
		defflag = SAUser.flag_id;
	}
}
