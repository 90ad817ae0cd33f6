using UnityEngine;

public class ShopMenuButton : MonoBehaviour
{
	public tk2dSlicedSprite[] slicedSprites;

	private tk2dCamera guicamera;

	private void Start()
	{
		guicamera = tk2dCamera.Instance;
		float num = (guicamera.ScreenExtents.xMax * 2f - 96f - 108f) / 3f;
		tk2dSlicedSprite[] array = slicedSprites;
		foreach (tk2dSlicedSprite tk2dSlicedSprite in array)
		{
			tk2dSlicedSprite.dimensions = new Vector2(num, tk2dSlicedSprite.dimensions.y);
		}
		base.gameObject.GetComponent<BoxCollider>().size = new Vector3(num, base.gameObject.GetComponent<BoxCollider>().size.y, base.gameObject.GetComponent<BoxCollider>().size.z);
	}
}
