/*
 * At startup, sets the attached sliced sprite's width to Multiplier times the GUI camera's screen
 * width minus 96, then moves it a quarter of that reduced width to the left or right.
 */
using UnityEngine;

public class GUILineCorection : MonoBehaviour
{
	public bool invert;
	public float Multiplier;

	// Use this for initialization
	void Start()
	{
		var cam = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
		
		var m = GetComponent<tk2dSlicedSprite>();
		
		m.dimensions = new Vector2((cam.ScreenExtents.xMax * 2 - 96) * Multiplier, m.dimensions.y);

		if (invert)
		{
			// With invert set, the sprite sits right of center. For example, xMax 500 gives (1000
			// - 96) / 4 = 226.
			transform.localPosition =  new Vector3((cam.ScreenExtents.xMax * 2 - 96) / 4, transform.localPosition.y,transform.localPosition.z);
		}
		else
		{
		transform.localPosition =  new Vector3(-(cam.ScreenExtents.xMax * 2 - 96) / 4, transform.localPosition.y,transform.localPosition.z);
		}
		
	}
}
