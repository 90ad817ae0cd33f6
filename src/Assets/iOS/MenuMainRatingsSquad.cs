/*
 * Fills preconfigured rows with last week's squad ratings that the socket link delivers as a list
 * of Squad objects. It keeps the same lifecycle as the friend rating panel: it subscribes in
 * Start, unsubscribes in OnDestroy, spins the loader in Update and translates cached titles again
 * in OnEnable. The handler hides all rows, then shows and fills one row per squad in list order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class MenuMainRatingsSquad : MonoBehaviour 
{	
	[Serializable]
	public class MenuMainRatingPosition
	{
		/// <summary>
		/// Holds the squad's id here, not a user's id.
		/// </summary>
		public long userdbid;
		public tk2dSprite rankicon;
		public tk2dSprite flagicon;
		public tk2dTextMesh nickname;
		public tk2dTextMesh title;
		/// <summary>
		/// Never set by the squad handler, so it stays at its serialized value and OnEnable changes
		/// only titles whose value is nonzero.
		/// </summary>
		public int rankpointsforimage;
		public GameObject rowgo;
	}
	
	[Serializable]
	public class MenuMainRating
	{
		public float angle;
		public Transform spiner;
		public GameObject loadinggo;
		public GameObject contentgo;		
		public List<MenuMainRatingPosition> rating;	
	}
	
	public MenuMainRating prevweekrating;
	
	void Start()
	{
		SocketServerLink.Instance.OnSquadRatingsPrevWeek += OnSquadRatingsPrevWeek;	
	}
	
	void OnEnable()
	{
		for(int i = 0, c = prevweekrating.rating.Count; i < c; i++)
		{
			MenuMainRatingPosition position = prevweekrating.rating[i];
		
			if(position.title != null)
			{
				if(position.rankpointsforimage != 0)
				{
					position.title.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(position.rankpointsforimage))).ToUpper();
				}
			}
		}
	}
	
	void OnSquadRatingsPrevWeek(List<Squad> squad_list)
	{
		prevweekrating.loadinggo.SetActive(false);
		prevweekrating.contentgo.SetActive(true);
		
		for(int i = 0, c = prevweekrating.rating.Count; i < c; i++)
		{
			MenuMainRatingPosition position = prevweekrating.rating[i];		
			position.rowgo.SetActive(false);
		}		

		// Squad i fills row i, so the list must fit within the configured rows.
		for(int i = 0, c = squad_list.Count; i < c; i++)
		{
			MenuMainRatingPosition position = prevweekrating.rating[i];			
			position.rowgo.SetActive(true);	
			
			Squad squad = squad_list[i];	
			
			position.userdbid = squad.id;
		
			// Shows the squad emblem through the flagicon sprite, looked up by emblem_id in the
			// shop emblem table.
			position.flagicon.spriteId = position.flagicon.GetSpriteIdByName(Shop.emblems[squad.emblem_id].name);
			position.nickname.text = squad.name.ToUpper();
		}
		
		// Calls the squad variant of the sibling AlphaSaver after the rows are filled.
		transform.parent.GetComponent<AlphaSaver>().SaverSquad();
	}
	
	void Update()
	{
		prevweekrating.spiner.Rotate(new Vector3(0F, 0F, prevweekrating.angle * Time.deltaTime));
	}
	
	void OnDestroy()
	{
		SocketServerLink.Instance.OnSquadRatingsPrevWeek -= OnSquadRatingsPrevWeek;
	}
}
