/*
 * Lays out one row of a cup rating list, sizing its border and backgrounds from the GUI camera's
 * right extent. When the entry was not found on the server, Setup fills the row with the local
 * user's name, points and flag. The row subscribes to localization refreshes in Start and
 * unsubscribes only in OnDestroy, so the not-found label is translated again even while the row is
 * disabled.
 */
using UnityEngine;

public class RatingCupRow: MonoBehaviour
{
	public tk2dTextMesh posemesh;
	public tk2dSprite flagicon;
	public tk2dTextMesh flagname;
	public tk2dTextMesh rankpoints;
	public bool isFirstPlace;
	public Color goodcolor ;	
	public GameObject fill;
	public int user_id = 0;
	public GameObject cup1;
	public tk2dSprite cup1Icon;
	public tk2dTextMesh cup1Value;
	public GameObject cup2;
	public tk2dSprite cup2Icon;
	public tk2dTextMesh cup2Value;
	public tk2dSlicedSprite border;
	public float borderX;
	public Transform playerData;
	public GameObject BlackBG;
	public bool ismyself = false;
	tk2dCamera guicamera;
	public bool foundonserver = true;
	
	private void Start()
	{
		Localization.OnRefresh += OnRefreshLocalization;
	}
	
	public void Setup()
	{		
		guicamera = tk2dCamera.Instance;
		// borderX is xMax minus 272; for an xMax of 600 it is 328 and the border is 656 wide.
		borderX = guicamera.ScreenExtents.xMax-272;
		
		border.dimensions = new Vector2(borderX*2, border.dimensions.y);
		if(isFirstPlace)
		{
			flagname.color = goodcolor;
			rankpoints.color = goodcolor;
			posemesh.color = goodcolor;				
		}
		if(!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("RATING_NOTFOUND"));
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();
			// flagname holds the user's full name here rather than a country name.
			flagname.text = SAUser.GetFullName (string.Empty);
			rankpoints.text = Rankpoints.Value.ToString();
			flagicon.SetSprite(ServerData.flagInfo[SAUser.flag_id].name);
		}
		// Here ismyself only turns on the fill; the dark background is switched on in OnEnable.
		if(ismyself)
		{
			fill.SetActive(true);
		}
	}
	
	void OnEnable()
	{		
		guicamera = tk2dCamera.Instance;
		borderX = guicamera.ScreenExtents.xMax-272;
		rankpoints.transform.localPosition = new Vector3(borderX-65, rankpoints.transform.localPosition.y, rankpoints.transform.localPosition.z);
		playerData.localPosition = new Vector3(-borderX+65, playerData.localPosition.y, playerData.localPosition.z);

		border.dimensions = new Vector2(borderX*2, border.dimensions.y);
		
		if(ismyself || fill.activeInHierarchy)
		{
			BlackBG.SetActive(true);
			fill.SetActive(true);
		}
		// Both backgrounds are resized whether or not they are active, so they already have the
		// right width if they are shown later.
		BlackBG.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, BlackBG.GetComponent<tk2dSlicedSprite>().dimensions.y);
		fill.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, fill.GetComponent<tk2dSlicedSprite>().dimensions.y);
	}
	
	public void OnRefreshLocalization()
	{
		if(!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("RATING_NOTFOUND"));
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();
		}
	}
	
	private void OnDestroy()
	{
		Localization.OnRefresh -= OnRefreshLocalization;
	}
}
