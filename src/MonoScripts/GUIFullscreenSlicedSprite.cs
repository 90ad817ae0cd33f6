/*
 * Sizes the attached sliced sprite once at startup so it covers the root camera's screen, using
 * twice each positive extent.
 */
using UnityEngine;

public class GUIFullscreenSlicedSprite : MonoBehaviour
{

	// Use this for initialization
	void Start() {
	
		
		var sprite = GetComponent<tk2dSlicedSprite>();
		
		var cam = transform.parent.root.GetComponent<tk2dCamera>();
		sprite.dimensions = new Vector2(cam.ScreenExtents.xMax * 2, cam.ScreenExtents.yMax * 2);
	
		
	}
	
}
