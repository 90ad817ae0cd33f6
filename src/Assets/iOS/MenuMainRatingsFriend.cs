/*
 * Fills a list of preconfigured rows with last week's player ratings received from the socket
 * link, and spins a loading indicator every frame. Start subscribes to the ratings event and
 * OnDestroy unsubscribes. The handler hides the loading object, shows the content, then fills one
 * row per received entry. OnEnable translates the stored title of each filled row again, so titles
 * follow the current language without a new request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class MenuMainRatingsFriend : MonoBehaviour 
{	
	/// <summary>
	/// One displayed row; the optional rankicon and title may be left unassigned, and the code
	/// checks them for null.
	/// </summary>
	[Serializable]
	public class MenuMainRatingPosition
	{
		public long userdbid;
		public tk2dSprite rankicon;
		public tk2dSprite avataricon;
		public tk2dSprite flagicon;
		public tk2dTextMesh nickname;
		public tk2dTextMesh title;
		/// <summary>
		/// Cached rank points behind the title text; zero marks a row that was never filled, which
		/// OnEnable skips.
		/// </summary>
		public int rankpointsforimage;
		public GameObject rowgo;
	}
	
	[Serializable]
	public class MenuMainRating
	{
		/// <summary>
		/// Rotation speed of the spinner in degrees per second, applied around the z axis in
		/// Update.
		/// </summary>
		public float angle;
		public Transform spiner;
		public GameObject loadinggo;
		public GameObject contentgo;		
		public List<MenuMainRatingPosition> rating;	
	}
	
	public MenuMainRating prevweekrating;
	
	void Start()
	{
		SocketServerLink.Instance.OnGetPrevWeekRatings += OnGetPrevWeekRatings;	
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
	
	void OnGetPrevWeekRatings(ISFSArray ratingarray)
	{
		prevweekrating.loadinggo.SetActive(false);
		prevweekrating.contentgo.SetActive(true);
		
		for(int i = 0, c = prevweekrating.rating.Count; i < c; i++)
		{
			MenuMainRatingPosition position = prevweekrating.rating[i];		
			// Hides every row first so rows from an earlier, longer response do not stay visible.
			position.rowgo.SetActive(false);
		}		

		// Entry i goes into row i, so the response must not have more entries than configured
		// rows.
		for(int i = 0, c = ratingarray.Size(); i < c; i++)
		{
			MenuMainRatingPosition position = prevweekrating.rating[i];			
			position.rowgo.SetActive(true);	
			
			ISFSObject teambattleuser = ratingarray.GetSFSObject(i);
						
			position.userdbid = teambattleuser.GetLong("userdbid");
		
			if(position.rankicon != null)
			{
				position.rankicon.SetSprite(Title.GetImageName(teambattleuser.GetInt("rankpointsforimage")));
			}
			
			if(position.title != null)
			{
				position.title.text = Localization.GetTranslationForWord(Localization.GetWord(Title.GetName(teambattleuser.GetInt("rankpointsforimage")))).ToUpper(); 
				// Stored only when a title mesh exists, since OnEnable is the only reader and
				// needs that mesh.
				position.rankpointsforimage = teambattleuser.GetInt("rankpointsforimage");
			}	
		
			int avatarid = teambattleuser.GetInt("avatar_id");
			// The avatar and flag ids from the server are used as indexes into the shop avatar and
			// flag tables.
			position.avataricon.spriteId = position.avataricon.GetSpriteIdByName(Shop.avatars[avatarid].name);
			
			int flagid = teambattleuser.GetInt("flag");
			position.flagicon.SetSprite(ServerData.flagInfo[flagid].name);
			position.nickname.text = teambattleuser.GetUtfString("nickname").ToUpper();
			
			
		}
		
		// Runs after all rows are filled, so the sibling AlphaSaver works on the final content.
		transform.parent.GetComponent<AlphaSaver>().SaverPersonal();
	}
	
	void Update()
	{
		prevweekrating.spiner.Rotate(new Vector3(0F, 0F, prevweekrating.angle * Time.deltaTime));
	}
	
	void OnDestroy()
	{
		SocketServerLink.Instance.OnGetPrevWeekRatings -= OnGetPrevWeekRatings;
	}
}
