/*
 * Dialog with header and message text and a spinner transform that turns around Z by angle degrees
 * per second.
 */
using UnityEngine;

public class SpinerDialog : DialogBasic
{
	public tk2dTextMesh header;

	public tk2dTextMesh message;

	public Transform spiner;

	public float angle;

	public void SetHeader(string text)
	{
		// maxChars is set to the text length so the whole string fits.
		header.maxChars = text.Length;
		header.text = text;
		header.Commit();
	}

	public void SetMessage(string text)
	{
		message.maxChars = text.Length;
		message.text = text;
		message.Commit();
	}

	public override void Update()
	{
		base.Update();
		spiner.transform.Rotate(new Vector3(0f, 0f, angle * Time.deltaTime));
	}
}
