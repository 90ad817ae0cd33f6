/*
 * Lays out and fills one player row in a rating list, stretching its border, collider and
 * backgrounds to the GUI camera's width. Setup colors first-place text and, when the player was
 * not found on the server, fills the row from the local user's name, points, flag and rank.
 * OnEnable repeats the width sizing, pins the points text and player data to opposite edges, and
 * resets the static MenuRating.canPress gate that a press clears.
 */
using UnityEngine;

public class RatingPlayerRow: MonoBehaviour
{
	public tk2dTextMesh posemesh;
	public tk2dSprite rankicon;
	public tk2dSprite flagicon;
	public tk2dSprite avatar;
	public tk2dTextMesh nickname;
	public tk2dTextMesh clanname;
	public tk2dTextMesh rankpoints;
	public bool isFirstPlace;
	public Color goodcolor ;
	
	public tk2dSlicedSprite border;
	public GameObject fill;
	public int user_id = 0;
	public Button ProfileButton;
	public Transform playerData;
	public float borderX;
	public BoxCollider buttonCol;
	public GameObject BlackBG;
	public GameObject cup;
	public GameObject veteran;
	public tk2dSprite cupIcon;
	public tk2dTextMesh cupValue;
	public bool ismyself=false;
	tk2dCamera guicamera;
	public bool foundonserver=true;
	private void Start()
	{
	
	}
	
	public void Setup()
	{
		guicamera = tk2dCamera.Instance;
		// This is the row's half-width: 272 units in from the right screen extent, doubled for
		// every width below; for example, an xMax of 512 gives a borderX of 240 and a width of
		// 480.
		borderX = guicamera.ScreenExtents.xMax-272;
		if(buttonCol!=null)
		{
			buttonCol.size = new Vector3(borderX*2, buttonCol.size.y, buttonCol.size.z);
		}
		border.dimensions = new Vector2(borderX*2, border.dimensions.y);	
		if(isFirstPlace)
		{
			nickname.color = goodcolor;
			rankpoints.color = goodcolor;
			posemesh.color = goodcolor;				
		}
		// A not-found row stands in for the local user, so its name, points, flag and rank icon
		// come from SAUser and Rankpoints rather than from a server entry.
		if(!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("RATING_NOTFOUND"));
			// Raising maxChars to the text length keeps the mesh from cutting off a translation
			// that is longer than the old limit before Commit rebuilds it.
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();
			nickname.text = SAUser.GetFullName (string.Empty);
			rankpoints.text = Rankpoints.Value.ToString();
			flagicon.SetSprite(ServerData.flagInfo[SAUser.flag_id].name);
			rankicon.SetSprite(Title.GetImageName(Rankpoints.Value));
		}
		// activeInHierarchy is true only when fill and all its parents are active, so a fill that
		// is already showing also gets the dark background and the current width.
		if(ismyself || fill.activeInHierarchy)
		{
			BlackBG.SetActive(true);
			BlackBG.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, BlackBG.GetComponent<tk2dSlicedSprite>().dimensions.y);
			fill.SetActive(true);
			fill.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, fill.GetComponent<tk2dSlicedSprite>().dimensions.y);
		}
	}
	
	void OnEnable()
	{
		MenuRating.canPress = true;
		Localization.OnRefresh += OnRefreshLocalization;
		if(ProfileButton !=null)
		{
			ProfileButton.OnPressed +=  OnProfileButton;
		}
		guicamera = tk2dCamera.Instance;
		borderX = guicamera.ScreenExtents.xMax-272;
		// The points text sits 65 units in from the right edge and the player data 65 units in
		// from the left, for example at x 175 and -175 when borderX is 240.
		rankpoints.transform.localPosition = new Vector3(borderX-65, rankpoints.transform.localPosition.y, rankpoints.transform.localPosition.z);
		playerData.localPosition = new Vector3(-borderX+65, playerData.localPosition.y, playerData.localPosition.z);
		if(buttonCol!=null)
		{
			buttonCol.size = new Vector3(borderX*2, buttonCol.size.y, buttonCol.size.z);
		}
		border.dimensions = new Vector2(borderX*2, border.dimensions.y);
		if(ismyself || fill.activeInHierarchy)
		{
			BlackBG.SetActive(true);
			BlackBG.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, BlackBG.GetComponent<tk2dSlicedSprite>().dimensions.y);
			fill.SetActive(true);
			fill.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(borderX*2, fill.GetComponent<tk2dSlicedSprite>().dimensions.y);
		}
	}
	
	void OnProfileButton()
	{
		if(MenuRating.canPress)
		{
			ProfileMenuElement.player = user_id;
			MenuNavigator m_nav = (MenuNavigator)FindObjectOfType(typeof(MenuNavigator));
			MenuElements profile_menu = GameObject.Find("ProfileMenu").GetComponent<MenuElements>();
			m_nav.SetNextmenu(profile_menu);
			// The flag is cleared so that later row presses do nothing until some row's OnEnable
			// sets it back to true.
			MenuRating.canPress = false;
			
		}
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
	
	void OnDisable()
	{
		Localization.OnRefresh -= OnRefreshLocalization;
		if(ProfileButton !=null)
		{
			ProfileButton.OnPressed -=  OnProfileButton;
		}
	}
	
	private void OnDestroy()
	{
		// This repeats the OnDisable unsubscribe; removing a handler that is not attached leaves
		// the event unchanged.
		Localization.OnRefresh -= OnRefreshLocalization;
		if(ProfileButton !=null)
		{
			ProfileButton.OnPressed -=  OnProfileButton;
		}
	}
}
