/*
 * A click on this object's tk2dUIItem is passed on as a simulated click to the assigned button.
 */
using UnityEngine;

public class GUIButtonSimulate : MonoBehaviour
{
	
	public tk2dUIItem button;
	
	// Use this for initialization
	void Start () {
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}
	
	void OnClick()
	{
		button.SimulateClick();
	}
}
