/*
 * Swaps the personal and squad rating panels every five seconds while enabled, and on the first
 * enable with a squad sends tournament and squad data requests.
 */
using UnityEngine;
using System.Collections;

public class MenuMainRatings : MonoBehaviour 
{
	public GameObject ratingPersonal;
	public GameObject ratingSquad;
	
	/// <summary>
	/// Static, so the requests go out at most once for all instances, and only for a player whose
	/// squad_id is nonzero.
	/// </summary>
	static bool isDone = false;
	
	void OnEnable()
	{
		if(!isDone)
			if(SAUser.squad_id != 0)
			{
				SocketServerLink.Instance.TournamentGetInfo();
				SocketServerLink.Instance.SquadGetData(SAUser.squad_id);	
				isDone = true;
			}
		
		StartCoroutine(СhangeRating());	
	}
	
	void OnDisable()
	{
		StopCoroutine("СhangeRating");
	}	
	
	IEnumerator СhangeRating()
	{
		// Toggles up to 1000 times, about 83 minutes of 5-second swaps, and then stops.
		for(int i = 0; i < 1000; i++)
		{
			yield return new WaitForSeconds(5F);
			
			ratingSquad.SetActive(ratingPersonal.activeSelf);
			ratingPersonal.SetActive(!ratingPersonal.activeSelf);
		}
	}
}
