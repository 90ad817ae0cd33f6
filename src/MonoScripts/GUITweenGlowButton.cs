/*
 * Moves this object by tween while its UI item is pressed and moves it back by the same amount on
 * release.
 */
using UnityEngine;

public class GUITweenGlowButton : MonoBehaviour
{

	public Vector3 tween;
	
	private tk2dUIItem button;
	
	// Use this for initialization
	void Start()
	{
		button = GetComponent<tk2dUIItem>();
		
		button.OnDown += OnDown;
		button.OnUp += OnUp;
	}
	
	void OnDown()
	{
		transform.localPosition += tween;
	}
	
	void OnUp()
	{
		transform.localPosition -= tween;
	}
	
}
