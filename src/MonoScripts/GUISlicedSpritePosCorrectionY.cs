using UnityEngine;

public class GUISlicedSpritePosCorrectionY : MonoBehaviour
{
	public tk2dSlicedSprite sprite;
	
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
		transform.localPosition = new Vector3(sprite.transform.position.x, sprite.transform.localPosition.y, transform.localPosition.z);
	}
}
