/*
 * Shows the fill object's renderer while the button is pressed and hides it on release, through
 * the tk2dUIItem down and up events.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class GUIUpDownFillButton : MonoBehaviour
{
	public GameObject fill;
	
	private tk2dUIItem btn;
	
	// Use this for initialization
	void Start()
	{
		btn = GetComponent<tk2dUIItem>();
		btn.OnUp += OnUp;
		btn.OnDown += OnDown;
	}

	void OnUp()
	{
		fill.renderer.enabled = false;
	}
	void OnDown()
	{
		fill.renderer.enabled = true;
	}
}
