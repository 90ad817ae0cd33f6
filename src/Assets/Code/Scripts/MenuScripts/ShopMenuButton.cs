/*
 * Sizes a shop menu button's sliced sprites and box collider to a third of the GUI camera's width
 * less fixed margins; with xMax 512 the width is (1024 − 96 − 108) / 3 ≈ 273.3.
 */
using UnityEngine;

public class ShopMenuButton : MonoBehaviour
{
	public tk2dSlicedSprite[] slicedSprites;

	private tk2dCamera guicamera;

	private void Start()
	{
		guicamera = tk2dCamera.Instance;
		float width = (guicamera.ScreenExtents.xMax * 2f - 96f - 108f) / 3f;
		foreach (tk2dSlicedSprite slicedSprite in slicedSprites)
		{
			slicedSprite.dimensions = new Vector2(width, slicedSprite.dimensions.y);
		}
		base.gameObject.GetComponent<BoxCollider>().size = new Vector3(width, base.gameObject.GetComponent<BoxCollider>().size.y, base.gameObject.GetComponent<BoxCollider>().size.z);
	}
}
