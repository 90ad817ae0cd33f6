/*
 * At startup, sets the attached sliced sprite's width to Multiplier times the GUI camera's width
 * minus 96. It can also shift the sprite, and it resizes any box collider to match.
 */
using UnityEngine;

public class GUISlicedSpriteScale : MonoBehaviour
{

	public bool RecenterCollider;
	public float delta;
	public bool deltaBool;
	public float Multiplier = 1f;


	// Use this for initialization
	void Start()
	{
		var cam = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();

		var m = GetComponent<tk2dSlicedSprite>();

		Vector2 tmp = m.dimensions;

		m.dimensions = new Vector2((cam.ScreenExtents.xMax * 2 - 96) * Multiplier, m.dimensions.y);

		if (deltaBool)
		{
			// delta is scaled by the current reduced width over 1900.
			transform.localPosition = new Vector3(delta * (cam.ScreenExtents.xMax * 2 - 96) / 1900, transform.localPosition.y, transform.localPosition.z);
		}


		BoxCollider coll = GetComponent<BoxCollider>();

		if (coll)
		{
			coll.size = m.dimensions;

			if (RecenterCollider)
			{
				// Moves the collider center by half the size change. For example, a width going
				// from 100 to 300 shifts x by 100.
				coll.center += (Vector3)(m.dimensions - tmp) / 2f;
			}
		}
	}
}
