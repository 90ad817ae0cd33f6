/*
 * Warning panel with a header, a message, one button and a spinner. Show and Hide toggle this
 * object, and the spinner turns at angle degrees per second only while it is active in the
 * hierarchy.
 */
using UnityEngine;

public class WarningDialog : MonoBehaviour
{
	public tk2dTextMesh header;
	public tk2dTextMesh message;
	public tk2dTextMesh buttonText;

	public tk2dUIItem button;

	public Transform spiner;
	public float angle;

	void Update()
	{
		if (spiner.gameObject.activeInHierarchy)
		{
			spiner.Rotate(new Vector3(0f, 0f, angle * Time.deltaTime));
		}
	}

	public void SetHeader(string text)
	{
		// maxChars is set to the text's length first, so the mesh's limit never cuts the text. The
		// other two setters do the same.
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

	public void SetButtonText(string text)
	{
		buttonText.maxChars = text.Length;
		buttonText.text = text;
		buttonText.Commit();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool isVisible()
	{
		return gameObject.activeSelf;
	}
}
