/*
 * Lays out one squad row in a rating list, sizing its border, collider and backgrounds from the
 * GUI camera's right extent. Setup colors first-place text and shows a translated not-in-squad
 * message when the squad was not found. OnEnable sizes the row again and pins squadData 65 units
 * inside the left edge. Pressing the row stores squad_id in MenuSquad.squadID and asks the
 * navigator for the squad menu, but only while MenuRating.canPress is true.
 */
using UnityEngine;

public class RatingSquadRow: MonoBehaviour
{
	public tk2dTextMesh squadName;
	public tk2dSprite squadIcon;
	public tk2dTextMesh squadStatus;
	public tk2dTextMesh wins;
	public tk2dTextMesh members;
	public tk2dSprite membersIcon;
	public tk2dTextMesh rank;
	public tk2dSprite rankIcon;
	public bool isFirstPlace;
	public Color goodcolor ;
	public tk2dTextMesh posemesh;
	
	public tk2dSlicedSprite border;
	public GameObject fill;
	public int squad_id = 0;
	public Button SquadButton;
	public Transform squadData;
	public float borderX;
	public BoxCollider buttonCol;
	public GameObject BlackBG;
	public GameObject cup;
	public tk2dSprite cupIcon;
	public tk2dTextMesh cupValue;
	public bool ismyself=false;
	tk2dCamera guicamera;
	public bool foundonserver=true;
	
	
	public void Setup()
	{
		guicamera = tk2dCamera.Instance;
		// xMax minus 272 gives the half-width, so an xMax of 400 gives a borderX of 128 and border
		// and collider widths of 256.
		borderX = guicamera.ScreenExtents.xMax-272;
		if(buttonCol!=null)
		{
			buttonCol.size = new Vector3(borderX*2, buttonCol.size.y, buttonCol.size.z);
		}
		border.dimensions = new Vector2(borderX*2, border.dimensions.y);
		if(isFirstPlace)
		{
			squadName.color = goodcolor;
			members.color = goodcolor;
			rank.color = goodcolor;
			posemesh.color = goodcolor;				
		}
		// A not-found squad row only replaces the label text; the name, members and rank fields
		// keep whatever they already held.
		if(!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("NOT_IN_SQUAD"));
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();

		}
		// The row gets the dark background when it is marked as the user's own, or when its fill
		// is already active in the hierarchy.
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
		Localization.OnRefresh += OnRefreshLocalization;
		if(SquadButton !=null)
		{
			SquadButton.OnPressed += OnSquadButton;
		}
		guicamera = tk2dCamera.Instance;
		borderX = guicamera.ScreenExtents.xMax-272;
		squadData.localPosition = new Vector3(-borderX+65, squadData.localPosition.y, squadData.localPosition.z);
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
	
	
	void OnSquadButton()
	{
		// This handler reads canPress but never clears it, and this row's OnEnable never resets
		// it, so its value is set elsewhere.
		if(MenuRating.canPress)
		{
			MenuSquad.squadID = squad_id;	        
	        MenuNavigator m_nav = (MenuNavigator)FindObjectOfType(typeof(MenuNavigator));
	        MenuElements squad_menu = GameObject.Find("SquadMenu").GetComponent<MenuElements>();
	        m_nav.SetNextmenu(squad_menu);
		}
	}
	
	public void OnRefreshLocalization()
	{
		// On a language change the not-found label is translated again, and maxChars is raised
		// again because the new text can be longer.
		if(!foundonserver)
		{
			posemesh.text = Localization.GetTranslationForWord(Localization.GetWord("NOT_IN_SQUAD"));
			posemesh.maxChars = posemesh.text.Length;
			posemesh.Commit();

		}
	}
	
	void OnDisable()
	{
		Localization.OnRefresh -= OnRefreshLocalization;
		if(SquadButton !=null)
		{
			SquadButton.OnPressed -= OnSquadButton;
		}
	}
	
	private void OnDestroy()
	{
		Localization.OnRefresh -= OnRefreshLocalization;
		if(SquadButton !=null)
		{
			SquadButton.OnPressed -= OnSquadButton;
		}
	}
}
