/*
 * Builds a scrolling list of rank rows, one per entry in rankItemsInfo, behind a loading spinner.
 * Each enable first clears old rows and shows the loading object, then starts GetRanks. GetRanks
 * waits 0.25 s and calls OnGetRanks, which creates and positions the rows, fills their icons,
 * scrolls to the end and swaps loading for content. The inprocess flag stops a second build from
 * starting while one is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuRanks : MonoBehaviour {

	public GameObject loadinggo;
	public GameObject contentgo;
	
	public tk2dUIScrollableArea scroll;
	
	public float angle;
	public Transform spiner;
	
	public GameObject rankrowprefab;
	
	private GameObject myrowinlistgo;
	
	private bool inprocess;
	
	public RankItem[] rankItemsInfo;

	public void Reset () {
		
		var list = new List<GameObject>();
		
		foreach (Transform child in scroll.contentContainer.transform)
		{
			list.Add(child.gameObject);
		}
		
		// Removes every row left from a previous build before a new one is made.
		list.ForEach(child => GameObject.Destroy(child));
		
		
		myrowinlistgo = null;
		
		loadinggo.SetActive(true);
		contentgo.SetActive(false);
		
		
		
	}
	
	private void OnGetRanks()
	{
		var k = 175f;
		// Example with 3 rows: con_height = 175*3 - 175 + 112.2 = 462.2, so the rows land at y =
		// -462.2, -287.2 and -112.2.
		var con_height = k * rankItemsInfo.Length - k + 112.2f;

		var titleNumber = 0;

		for(int i = 0, len = rankItemsInfo.Length; i< len; i++)
		{
			var prefab = Instantiate(rankrowprefab) as GameObject;
			prefab.transform.parent = scroll.contentContainer.transform;
			prefab.transform.localPosition = new Vector3(0, i * k - con_height, 0);

			var rrow = prefab.GetComponent<RankItemRow>();
			// Every row receives its 1-based index and the player's current title name.
			rrow.SetRankName(i+1, Title.GetName(Rankpoints.Value));


			// With default titles, icon names are taken from Title.images in order across all
			// rows, using the running titleNumber. Indices are clamped, so surplus columns repeat
			// the last image. A row's label is recoloured when any of its titles matches the
			// player's title.
			if(RankItem.USE_DEFAULT_TITLES){
					rankItemsInfo[i].textureNames = new string[3]; 
					for(int j=0; j<rankItemsInfo[i].columns; j++){
						var title_name = Title.titles[Mathf.Clamp(titleNumber,0,Title.titles.Length-1)].name;
						if (title_name.Equals(Title.GetName(Rankpoints.Value))){
							rrow.rankNameLabel.color = rrow.playerRankColor;
						}
						rankItemsInfo[i].textureNames[j] = Title.images[Mathf.Clamp(titleNumber,0,Title.images.Length-1)].name;
						titleNumber++;
					}
			}

			rrow.SetRankIcons(rankItemsInfo[i].textureNames);

			if (i==0){
				rrow.RemoveSeparator();
			}
		}

		// Subtracts the same 112.2 offset used in con_height. Value 1 puts the scroll at the end
		// of its range.
		scroll.ContentLength = scroll.MeasureContentLength() - 112.2f;
		scroll.Value = 1;
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		
		inprocess=false;
	}
	
	void OnEnable()
	{
		Reset();
		On();
	}
	
	
	
	public void On()
	{
		StartCoroutine(GetRanks());
	}
	
	void OnDisable()
	{
		StopCoroutine("GetRanks");
		inprocess=false;
	}
	
	
	
	IEnumerator GetRanks()
	{
		
		// Skips a build while one is pending; OnGetRanks and OnDisable clear the flag.
		if(!inprocess)
		{
			inprocess=true;
			
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			
			yield return new WaitForSeconds(0.25f);
			
			OnGetRanks();
		}
	}
	
	void Update()
	{
		GA.LogScreen("Ranks");
		
		spiner.Rotate(new Vector3(0,0,angle*Time.deltaTime));
	}

}
