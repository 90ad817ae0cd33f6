/*
 * Shows a scrollable list of achievements for either the local user or another player's profile,
 * with a loading spinner and a completed/total counter. Enabling the menu clears old rows, chooses
 * whose achievements to show and starts loading. Local data is sorted and shown at once, while
 * another player's data is requested from the socket server and shown when the callback arrives. A
 * coroutine then waits briefly and builds one row per sorted stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuAchivements : MonoBehaviour 
{
	public GameObject loadinggo;
	public GameObject contentgo;
	
	public tk2dUIScrollableArea scroll;
	public float angle = 0;
	public Transform spiner;
	
	public tk2dTextMesh outOfLabel;
	
	public GameObject achivementrowprefab;
	
	public int maxCharValue;
	
	private GameObject myrowinlistgo;
	
	private bool inprocess = false;
	
	private Achievements achievements;
	
	public static long id = 0;

	public static AchievementStages NavigateTo = null;

	public MenuNavigator menuNavigator;
	
	public BoxCollider boxColliderFix;

    public tk2dSlicedSprite BG;

    public static MenuAchivements Instance;

    private void Awake()
    {
        Instance = this;
    }

	/// <summary>
	/// Destroys every row under the scroll container and switches back to the loading view, so a
	/// re-enabled menu starts empty.
	/// </summary>
	public void Reset()
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in scroll.contentContainer.transform)
			children.Add(child.gameObject);
			
		children.ForEach(child => { Destroy(child); });
		
		myrowinlistgo = null;
		loadinggo.SetActive(true);
		contentgo.SetActive(false);
	}
	
	/// <summary>
	/// Lays out rows top-down in local space. Short rows step down 194 and taller rows 252.2. For
	/// example, if the first row is short, it is placed at 100 - 194 = -94.
	/// </summary>
	public void OnGetAchivements()
	{
		float h = 0.0f;
		int counter = 0;
		float offsetY = -1;

		// These two steps give h a starting value of 100.
		h -= 100;
		h *= -1;
		
		foreach(AchievementStages stage in achievements.sorted_achievements)
		{
			GameObject go = Instantiate(achivementrowprefab) as GameObject;
			go.transform.parent = scroll.contentContainer.transform;
			AchivementItemRow air = go.GetComponent<AchivementItemRow>();
			
			string t = Localization.GetTranslationForWord(Localization.GetWord(stage.Current.name + "_NAME")) + " / " + Localization.GetTranslationForWord(Localization.GetWord(stage.Current.name + "_DESC"));
			air.achivName.text = t;
			air.achivName.Commit();

			// A text height under 60 picks the short row spacing.
			float ch = air.achivName.GetEstimatedMeshBoundsForString(t).size.y;

			if (ch < 60)
			{
				h -= 194.0f;
			}
			else
			{
				h -= 252.2f;
			}
			go.transform.localPosition = new Vector3(0, h, 0);
			// for NavigateTo
			if(NavigateTo != null)
				if(NavigateTo == stage)
				{
					offsetY = go.transform.localPosition.y;
					NavigateTo = null;
				}

			// The separator is dropped on the row whose index equals
			// achievements.achievements.Count - 1.
			if(counter == achievements.achievements.Count - 1)
				air.RemoveSeparator();
			air.Init(stage);

			counter++;
		}
		UpdateCounter();
		// Adds 2.2 to the measured length before setting it on the scroll area.
		scroll.ContentLength = scroll.MeasureContentLength() + 2.2f;
		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		inprocess = false;
	}
	
	private void OnPlayerProfileAchievements(Achievements a)
	{
		achievements = a;
		On();
	}
	
	private void UpdateCounter()
	{
		// The total always comes from the local user's stage count. The completed count comes from
		// the local user or from the viewed profile.
		int it_completed;
		int total = SAUser.achievements.GetTotalNumberOfStages();
		if(SAUser.USER_DB_ID == id)
		{
			it_completed = SAUser.achievements.GetCompletedStages();
		}
		else
		{
			it_completed = PlayerProfile.achievements;
		}
		outOfLabel.text = string.Format(Localization.GetTranslationForWord(Localization.GetWord("ACHIVEMENT_COUNTER")), it_completed, total);
	}
	
	private void OnEnable()
	{
		Reset();
		// Opening from "ProfileMenu" shows the viewed player. Opening from anywhere else shows the
		// local user.
		if(menuNavigator.history[menuNavigator.history.Count-1].name == "ProfileMenu")
		{
			id = PlayerProfile.user_id;
		}
		else
		{
			id = SAUser.USER_DB_ID;
		}
		if(id == SAUser.USER_DB_ID)
		{
			SAUser.achievements.SortAchievements();
			achievements = SAUser.achievements;
		}
		else
		{
			SocketServerLink.Instance.OnPlayerProfileAchievements += OnPlayerProfileAchievements;
			SocketServerLink.Instance.GetPlayerProfileAchievements((int)id);
		}
		
		if(id == SAUser.USER_DB_ID)
			On();

		// The collider width is matched to the background after one second.
		Invoke("FixCollider", 1f);
	}

	void FixCollider()
	{
		boxColliderFix.size = new Vector3(BG.dimensions.x, boxColliderFix.size.y, boxColliderFix.size.z);
	}
	
	public void On()
	{
		StartCoroutine(GetAchivements());
	}
	
	private void OnDisable()
	{
		SocketServerLink.Instance.OnPlayerProfileAchievements -= OnPlayerProfileAchievements;
		
		StopCoroutine("GetAchivements");
		// Clearing the flag lets the next enable start loading again.
		inprocess = false;
	}
	
	IEnumerator GetAchivements () 
	{
		// This guard ignores repeat calls until the rows are built.
		if(!inprocess)
		{
			inprocess = true;
			
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			
			yield return new WaitForSeconds(0.25f);
			OnGetAchivements();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{		
		GA.LogScreen("Achievements");

		UpdateCounter();

		// Turns the spinner by angle degrees per second around z.
		spiner.Rotate(new Vector3(0,0,angle * Time.deltaTime));
	}
}
