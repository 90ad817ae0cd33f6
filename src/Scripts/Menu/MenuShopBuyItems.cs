/*
 * Fills a scroll list with one prefab per shop item of the configured group that is either
 * permanent (`limited_end` 0) or still before its end time. Enabling destroys the old rows, shows
 * the loading object, and builds the list after a quarter second. `inprocess` stops a second build
 * from starting while one is pending. The earliest limited end time is kept in `updateTime`, and
 * `Refresh` polls each second until it passes, then rebuilds so expired offers drop out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#pragma warning disable 114,108

public class MenuShopBuyItems : MonoBehaviour {
	public GameObject loadinggo;
	public GameObject contentgo;
	public GameObject shopprefab;
	public Shop.Groups group;
	public tk2dUIScrollableArea scroll;
	bool inprocess;
	
	long updateTime;
	
	public BoxCollider boxColliderFix;
	
	public tk2dSlicedSprite LineTop;
	public tk2dSlicedSprite LineBottom;
	
	void OnEnable(){
		Reset();
		On();
		// One second after enabling, the collider takes the top line's width and the vertical gap
		// between the two lines as its size.
		Invoke("FixCollider", 1.0f);
	}
	
	void FixCollider(){
		boxColliderFix.size = new Vector3(LineTop.dimensions.x, LineTop.transform.localPosition.y - LineBottom.transform.localPosition.y, boxColliderFix.size.z);
	}
	
	public void On(){
		StartCoroutine(GetItems());
		// Reset to `MaxValue` so `OnGetItems` can lower it to the earliest limited end; it stays
		// `MaxValue` when no listed item is limited.
		updateTime = long.MaxValue;
	}
	
	public void Reset(){
		// Children are gathered into a list first and destroyed afterwards, not while the
		// transform is being enumerated.
		List<GameObject> items = new List<GameObject>();
		foreach (Transform child in scroll.contentContainer.transform) {
			items.Add(child.gameObject);
		}
		
		items.ForEach(child => Destroy(child));
		loadinggo.SetActive(true);
		contentgo.SetActive(false);
	}
	
	void OnDisable(){
		StopCoroutine("GetItems");
		// Clearing the flag lets the next enable start a fresh build.
		inprocess = false;
	}
	
	IEnumerator GetItems(){
		if(!inprocess){
			inprocess = true;
			loadinggo.SetActive(true);
			contentgo.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			OnGetItems();
		}		
	}
	
	void OnGetItems(){
		int count = 0;
		
		foreach(Dictionary<int, ShopItem> shopGroup in Shop.items){
			foreach(KeyValuePair<int, ShopItem> record in shopGroup){
				// With now = 1000, `limited_end` 1500 passes (500 > 0), 900 fails, and 0 passes as
				// a permanent item.
				if(record.Value.group == group && (record.Value.limited_end - Util.GetUTCUnixTimeSecsLikeInt() > 0 || (record.Value.limited_end == 0 && record.Value.group == group))){
					if(record.Value.limited_end < updateTime && record.Value.limited_end != 0){
						updateTime = record.Value.limited_end;
					}
					GameObject mob = Instantiate(shopprefab) as GameObject;
					mob.transform.parent = scroll.contentContainer.transform;
					// Rows stack downward 185 units apart: the third item (count 2) sits at y =
					// -370.
					mob.transform.localPosition = new Vector3(0, (count * 185) * -1, 0);
					
					ShopBuyElement shop = mob.GetComponent<ShopBuyElement>();
					shop.Init(record.Value);
					
					count++;
				}
			}
		}
		
		loadinggo.SetActive(false);
		contentgo.SetActive(true);
		// Length and scroll position are only reset when at least one row was built.
		if(count > 0){
			scroll.ContentLength = scroll.MeasureContentLength() - 70f;
			
			scroll.Value = 1.0f;
			scroll.contentContainer.transform.localPosition = new Vector3(0, 0, 0);
		}
		
		if(updateTime != long.MaxValue){
			StartCoroutine("Refresh");
		}
		inprocess = false;
	}
	
	void Update () {	
		
	}
	
	IEnumerator Refresh(){
		yield return new WaitForSeconds(1);
		// Reschedules itself every second while now is before `updateTime`; once reached, the list
		// is cleared and rebuilt.
		if(Util.GetUTCUnixTimeSecsLikeInt() < updateTime){
			StartCoroutine("Refresh");
		}else{
			Reset();
			On();
		}
	}
}
