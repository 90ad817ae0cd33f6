/*
 * Shows the player's pending squad invites in a scrollable list. Enabling the object clears old
 * rows, shows the loading placeholder, and starts a coroutine that waits 0.25 seconds and then
 * builds one row per entry in SAUser.squad_invites. The inprocess flag keeps a second build from
 * starting while one is pending; it is cleared when the build ends or the object is disabled.
 * Refresh can poll once per second until updateTime and then repeat the clear-and-load cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SquadsInviteMenu : MonoBehaviour
{
	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject squadsInvitePrefab;
	public tk2dUIScrollableArea scroll;
	public tk2dSlicedSprite border;
	
	public GameObject baseSquadsInviteElement;
	
	private bool inprocess=false;
	
	private long	updateTime;
	
	/// <summary>
	/// Reset runs before On so the old rows are removed before new ones are added.
	/// </summary>
	void OnEnable ()
	{
		Reset();
		On(); 
    }
	
	public void On()
    {
        StartCoroutine(GetItems()); 
		// With updateTime at long.MaxValue, the check at the end of OnGetItems does not start
		// Refresh.
		updateTime=long.MaxValue;
	}
	
	public void Reset()
	{
		// Children are copied to a list first, so destroying them is kept apart from enumerating
		// the container's transform.
		List<GameObject> tmpBuffer = new List<GameObject>();
		foreach (Transform child in scroll.contentContainer.transform)
		{
		    tmpBuffer.Add(child.gameObject);
		}
		
		tmpBuffer.ForEach(child => Destroy(child));
		loadinggo.SetActive(true);
		contentgo.SetActive(false);
	}
	
	private void OnDisable()
	{
		StopCoroutine("GetItems");	
		inprocess=false;
	}

	
	private IEnumerator GetItems ()
    {
		// A call made while a build is pending does nothing.
		if(!inprocess)
		{
			inprocess=true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			OnGetItems();
		}
	}
	
	private void OnGetItems()
	{
		int i=0;
		List<SquadInvite> invites=SAUser.squad_invites;
		tk2dCamera componentID= GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
		float widthScale=(componentID.ScreenExtents.xMax*2.0f-96.0f)/1900.0f;
		
		for (int m=(int)invites.Count; i<m; i++) 
    	{
			GameObject tmpObj = Instantiate(squadsInvitePrefab) as GameObject;
			tmpObj.transform.parent = scroll.contentContainer.transform;       
            // Rows stack downward 113.4 units apart; for example the third row (i = 2) sits at y =
            // -226.8.
            tmpObj.transform.localPosition = new Vector3(0,  i * 113.4f*-1, 0);
			SquadInviteRow ratingRow=tmpObj.GetComponent<SquadInviteRow>();
			ratingRow.border=border;
			ratingRow.squad_id = invites[i].squad_id;
			ratingRow.squadEmblem.spriteId=ratingRow.squadEmblem.GetSpriteIdByName(Shop.emblems[invites[i].emblem_id].name);
			ratingRow.squadName.text=invites[i].squad_name;
			
			ratingRow.userBadge.spriteId=ratingRow.userBadge.GetSpriteIdByName(Title.GetImageName(invites[i].rankpoints));
			ratingRow.userFlag.spriteId=ratingRow.userFlag.GetSpriteIdByName(ServerData.flagInfo[invites[i].flag_id].name);
			// Only the avatar lookup is guarded; an id missing from Shop.avatars leaves the
			// prefab's avatar sprite as it was.
			if(Shop.avatars.ContainsKey(invites[i].avatar_id))
				ratingRow.userAvatar.spriteId=ratingRow.userAvatar.GetSpriteIdByName(Shop.avatars[invites[i].avatar_id].name);

			ratingRow.userName.text=invites[i].name;
		}  
		
		// This configures the prefab asset's own SquadInviteRow, not the rows already instantiated
		// above.
		SquadInviteRow squadsInviteElementTemplate=squadsInvitePrefab.GetComponent<SquadInviteRow>();
		squadsInviteElementTemplate.border=border;
		
		squadsInviteElementTemplate.Init(0);
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		// Scrolling is set only when at least one row exists. Content length becomes the measured
		// length plus 2.5 row heights (283.5 units), the value goes to 1, and the container
		// returns to z = 32.
		if(i>0)
		{
			scroll.ContentLength=scroll.MeasureContentLength()+113.4f*2.5f;
			scroll.Value=1;
			scroll.contentContainer.transform.localPosition=new Vector3(0,0, 32);
		}
		
		if(updateTime!=long.MaxValue)
		StartCoroutine("Refresh");
		
		inprocess=false;
	}
	
	void Update(){
	}
	
	
	/// <summary>
	/// Reschedules itself each second while the current UTC Unix time is below updateTime, then
	/// clears and reloads the list.
	/// </summary>
	IEnumerator Refresh(){
		yield return new WaitForSeconds(1.0f);
		
		if(Util.GetUTCUnixTimeSecsLikeInt()<updateTime)
			{
				StartCoroutine("Refresh");	
			}
			else
			{
				Reset();
				On();
			}

	}
}
