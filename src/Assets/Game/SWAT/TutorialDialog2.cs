/*
 * Dialog showing one text; SetText makes maxChars fit the whole string before Commit.
 */
using UnityEngine;

public class TutorialDialog2 : DialogBasic
{
	public tk2dTextMesh text;

	public void SetText(string value)
	{
		text.maxChars = value.Length;
		text.text = value;
		text.Commit();
	}
}
