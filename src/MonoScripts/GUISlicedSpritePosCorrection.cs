/*
 * Every frame, sets local x to the target sprite's world x plus its width, with offset added or,
 * when inverted, subtracted.
 */
using UnityEngine;

public class GUISlicedSpritePosCorrection : MonoBehaviour
{
	public tk2dSlicedSprite sprite;
	public float offset;
	public bool inverted;
	
	// Use this for initialization
	void Start()
	{
		RecalculatePosition();
	}
	
	// Update is called once per frame
	void Update()
	{
		RecalculatePosition();
	}
	
	private void RecalculatePosition()
	{
		// For example, a sprite at x 10 with width 200 and offset 5 gives 215, or 205 when
		// inverted.
		transform.localPosition = new Vector3(sprite.transform.position.x  + (!inverted ? sprite.dimensions.x + offset : sprite.dimensions.x - offset), transform.localPosition.y, transform.localPosition.z);
	}
}
