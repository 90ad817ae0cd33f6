/*
 * Lists the join requests for the player's squad, but only to members whose own status is 2 or
 * higher. Enabling the panel asks the socket server for the requests and subscribes On to
 * OnSquadRequestsOk. That callback clears the scroll list and starts a delayed coroutine, which
 * builds one row per request, fills the header and swaps the loading object for the content. The
 * inprocess flag stops overlapping builds.
 */
using System.Collections;
using UnityEngine;

public class MenuSquadRequest : MonoBehaviour 
{
	public tk2dSprite SquadEmblem;
	public tk2dTextMesh PlayerCountTextMesh;
	public tk2dTextMesh SquadNameTextMesh;

	public GameObject loadinggo;
	public GameObject contentgo;

	public GameObject NoInviteText;

	public GameObject playerPrefab;
	public GameObject seperatorPrefab;

	public tk2dUIScrollableArea scroll;

	/// <summary>
	/// Set from the start of a build until it finishes; the early returns in OnGetSquadInfo leave
	/// it set until OnDisable clears it.
	/// </summary>
	private bool inprocess = false;

	void OnEnable()
	{
		contentgo.SetActive(false);
		NoInviteText.SetActive(false);
		if (SAUser.squad != null)
		{
			int status = SAUser.squad.FindMember((int)SAUser.USER_DB_ID).status;
			// Below status 2 only the no-invite text shows; no request is sent and no listener is
			// added.
			if (status < 2)
			{
				NoInviteText.SetActive(true);
			}
			else
			{
				loadinggo.SetActive(true);
				if (SAUser.squad_id > 0)
				{
					SocketServerLink.Instance.SquadGetRequests(SAUser.squad_id);
				}
				// OnDisable removes this subscription, so each enable adds one handler.
				SocketServerLink.Instance.OnSquadRequestsOk += On;
			}
		}

	}

	public void On ()
	{
		Reset();
		StartCoroutine(GetSquadInfo());
	}

	public void Reset()
	{
		var children = new System.Collections.Generic.List<GameObject>();
		// Children are copied into a list first, then each is destroyed.
		foreach (Transform child in scroll.contentContainer.transform) children.Add(child.gameObject);
		children.ForEach(child => Destroy(child));
	}

	void OnDisable()
	{
		// Also cleared here, so a build left pending by disabling does not block the next one.
		StopCoroutine("GetSquadInfo");
		inprocess = false;
		SocketServerLink.Instance.OnSquadRequestsOk -= On;
	}

	IEnumerator GetSquadInfo()
	{
		if (!inprocess)
		{
			inprocess = true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			yield return new WaitForSeconds(0.25f);

			OnGetSquadInfo();
		}
	}

	void OnGetSquadInfo()
	{
		Squad squad = SAUser.squad;
		if (squad == null || SAUser.squad_requests == null)
		{
			return;
		}
		int inactiveElements = 0;

		int status = squad.FindMember((int)SAUser.USER_DB_ID).status;
		if (status < 2)
		{
			return;
		}

		GameObject obj = Instantiate(seperatorPrefab) as GameObject;
		obj.SetActive(true);
		obj.transform.parent = scroll.contentContainer.transform;	
		// The separator sits at a fixed offset and is not counted among the rows.
		obj.transform.localPosition = new Vector3(0,-17.74453f,-1);
		
		if (status >= 2)
		{
			foreach(SquadRequest request in SAUser.squad_requests)
			{
				GameObject userObj = Instantiate(playerPrefab) as GameObject;
				userObj.transform.parent = scroll.contentContainer.transform;
				// Rows step down 99.9 units each; with three requests they sit at y = 0, -99.9 and
				// -199.8.
				userObj.transform.localPosition = new Vector3(0,inactiveElements*99.9f*-1, 0);

				SquadRequestElement player = userObj.GetComponent<SquadRequestElement>();
				inactiveElements++;
				player.LoadingGO = loadinggo;
				// The counter is incremented first, so Init receives 1-based positions (1, 2, 3).
				player.Init(request, status, inactiveElements);
			}
		}

		SquadEmblem.gameObject.SetActive(true);
		SquadEmblem.spriteId = SquadEmblem.GetSpriteIdByName(Shop.emblems[squad.emblem_id].name);
		
		PlayerCountTextMesh.text = Localization.GetTranslationForWord(Localization.GetWord("TOTAL_SQUAD_REQUESTS")) + " " + SAUser.squad_requests.Count;
		SquadNameTextMesh.text = squad.name;
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		// The scroll length and position are recomputed only when at least one row was added.
		if (inactiveElements > 0)
		{
			scroll.ContentLength = scroll.MeasureContentLength();
			scroll.Value = 1f;
			scroll.contentContainer.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		inprocess = false;
	}

	void Update() 
	{
	}
}
