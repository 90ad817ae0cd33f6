/*
 * On click, it accepts the squad request for PlayerProfile.user_id if SAUser has one and otherwise
 * sends an invite. In both cases it then adds the squad id to the player's invite list.
 */
using UnityEngine;

public class SquadInviteButton : MonoBehaviour
{
	private tk2dUIItem button;

	private void Start()
	{
		button = GetComponent<tk2dUIItem>();
		button.OnClick += HandleOnClick;
	}

	private void HandleOnClick()
	{
		if (SAUser.HasSquadRequest(PlayerProfile.user_id))
		{
			SocketServerLink.Instance.SquadAcceptRequest(SAUser.squad_id, PlayerProfile.user_id);
		}
		else
		{
			SocketServerLink.Instance.SquadInvite(SAUser.squad_id, PlayerProfile.user_id);
		}
		PlayerProfile.squad_invites.Add(SAUser.squad_id);
	}

	private void Update()
	{
	}
}
