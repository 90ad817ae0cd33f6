/*
 * With mouse input, a Backspace press clicks the tk2dUIItem on this object, but only while that
 * object is active.
 */
using UnityEngine;

public class GUIButtonByBackspace : MonoBehaviour
{
	private tk2dUIItem btn;
	
	void Start ()
	{
		btn = GetComponent<tk2dUIItem>();
	}

	void Update ()
	{
		if (SniperArena.inputType == SniperArena.InputType.mouse && Input.GetKeyDown(KeyCode.Backspace) && btn.gameObject.activeSelf)
		{
			btn.SimulateClick();
		}
	}
}
