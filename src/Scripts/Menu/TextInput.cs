/*
 * Wraps a tk2dUITextInput and exposes its text and its empty-field text. GetInput looks the
 * component up on this object whenever the input field is unassigned.
 */
using UnityEngine;

public class TextInput : MonoBehaviour
{
	public tk2dUITextInput input;

	public string Text
	{
		get { return GetInput().Text; }
		set { GetInput().Text = value; }
	}

	public string emptyText
	{
		get { return GetInput().emptyDisplayText; }
		set { GetInput().emptyDisplayText = value; }
	}

	tk2dUITextInput GetInput()
	{
		if (input == null)
			input = GetComponent<tk2dUITextInput>();
		return input;
	}
}
