/*
 * On click, sends one squad-join message for the squad shown in MenuSquadPlayers, then hides the
 * button and shows the user's full name.
 */
using UnityEngine;

public class SquadJoinButton : MonoBehaviour {

    tk2dUIItem button;
	public tk2dTextMesh nickMesh; 


	// Use this for initialization
	void Start () {
	button=GetComponent<tk2dUIItem>();
	button.OnClick+=HandleOnClick;
	}

	void HandleOnClick ()
	{
		
		if (MenuSquadPlayers.squad == null) return;
		// Users already in a squad, or with a request pending for this squad, send nothing.
		if (SAUser.squad_id != 0) return;
		if(SAUser.HasRequest(MenuSquadPlayers.squad.id)) return;
		if(SAUser.HasInvite(MenuSquadPlayers.squad.id))
		{
			SocketServerLink.Instance.SquadAcceptInvite(MenuSquadPlayers.squad.id);
		}
		else if(MenuSquadPlayers.squad.status==1)
		{
			SocketServerLink.Instance.SquadJoinPublic(MenuSquadPlayers.squad.id);
		}
		else if(MenuSquadPlayers.squad.status==0)
		{
			SocketServerLink.Instance.SquadRequestJoin(MenuSquadPlayers.squad.id);
		}
		// The button is hidden even when a status other than 0 or 1 sent nothing.
		button.gameObject.SetActive(false);
		nickMesh.text=SAUser.GetFullName("");
	}

	// Update is called once per frame
	void Update () {
	
	}
}
