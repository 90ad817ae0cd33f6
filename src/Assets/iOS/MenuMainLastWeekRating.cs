/*
 * Shows a loading state and asks the server for last week's personal or squad rating, retrying
 * until the socket is logged in.
 */
using UnityEngine;
using System.Collections;

public class MenuMainLastWeekRating : MonoBehaviour 
{
	public enum RatingType
	{
		personal,
		squad
	}
	
	public GameObject loadinggo;
	public GameObject contentgo;
	public RatingType ratingType;
	
	void OnEnable()
	{
		// The request starts only while loadinggo is active, so once content has been shown,
		// enabling again does not fetch again.
		if(loadinggo.activeSelf)
		{
			if(ratingType == RatingType.squad)
				StartCoroutine(SquadGetRatings());
			else
				StartCoroutine(GetRating());
		}
	}
	
	void OnDisable()
	{
		if(ratingType == RatingType.squad)
			StopCoroutine("SquadGetRatings");
		else
			StopCoroutine("GetRating");
	}
	
	IEnumerator GetRating()
	{
		loadinggo.SetActive(true);
		contentgo.SetActive(false);		
		
		// Waits half a second before checking the login; when not logged in it waits 1.5 seconds
		// more and starts itself again, so checks come about every 2 seconds.
		yield return new WaitForSeconds(.5F);
		
		if(SocketServer.Logged)
		{
			SocketServerLink.Instance.GetRatings(1);
		}
		else
		{
			yield return new WaitForSeconds(1.5F);
			StartCoroutine(GetRating());
		}			
	}
	
	IEnumerator SquadGetRatings()
	{
		loadinggo.SetActive(true);
		contentgo.SetActive(false);		
		
		yield return new WaitForSeconds(.5F);
		
		if(SocketServer.Logged)
		{
			SocketServerLink.Instance.SquadGetRatings(1);
		}
		else
		{
			yield return new WaitForSeconds(1.5F);
			StartCoroutine(SquadGetRatings());
		}			
	}
	
}
