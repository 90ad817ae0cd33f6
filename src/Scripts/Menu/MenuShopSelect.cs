/*
 * Places six shop buttons in three columns and makes each click store which shop section to open
 * next.
 */
using UnityEngine;
#pragma warning disable 114,108

public class MenuShopSelect : MonoBehaviour {
	
	public ShopMenuButton[] buttons;
	public float space = 54f;
	private tk2dCamera guicamera;
	
	public GameObject cartButton;
	
	void OnEnable(){
		if(cartButton != null){
			cartButton.SetActive(false);
		}
	}
	
	void Start () {
		guicamera = tk2dCamera.Instance;
		
		for(int i = 0; i < buttons.Length; i++){
			float x = 0f;
			// Columns sit at -65.35%, 0 and +65.35% of the camera's right extent; with `xMax` 200
			// that gives -130.7, 0 and 130.7.
			if(i == 0 || i == 3){
				x = guicamera.ScreenExtents.xMax / 100 * 65.35f * -1f;
			}
			if(i == 1 || i == 4){
				x = 0f;
			}
			if(i == 2 || i == 5){
				x = guicamera.ScreenExtents.xMax / 100 * 65.35f;
			}
			buttons[i].transform.localPosition = new Vector3(x, buttons[i].transform.localPosition.y, buttons[i].transform.localPosition.z);
			// The index becomes the section, so button order must follow the `Sections` enum; the
			// per-iteration copy keeps each lambda's own value.
			MenuShopBase.Sections section = (MenuShopBase.Sections)i;
			buttons[i].GetComponent<tk2dUIItem>().OnClick += () => ShopTab.tabWhenShopOpen = section;
		}
	}
}
