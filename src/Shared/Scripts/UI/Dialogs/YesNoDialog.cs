/*
 * A two-button confirmation dialog: Init fills the header, shows either the plain message or the
 * resources message with the crystals display according to the resources flag, and stores the
 * callbacks. Each button hides the dialog first, then runs its callback if one was given.
 */
using UnityEngine;

public class YesNoDialog : DialogBasic
{
	public tk2dUIItem  okbutton;
	public tk2dUIItem  cancelbutton;
	public tk2dTextMesh header;
	public tk2dTextMesh message;
	public bool resources = false;
	public tk2dTextMesh messageResources;

	public GameObject crystals;
	public tk2dTextMesh crystalsValue;
	
	System.Action OnYes;
	System.Action OnCancel;
	
	/// <summary>
	/// Set resources before calling Init, because Init decides which text mesh receives
	/// messageText.
	/// </summary>
	public void Init(string headerText, string messageText, System.Action yesHandler, System.Action cancelAction)
	{
		message.gameObject.SetActive(!resources);
		messageResources.gameObject.SetActive(resources);
		crystals.SetActive(resources);
		if (resources) {
			messageResources.text = messageText;
		} else {
			message.text = messageText;
		}

		header.text = headerText;
		OnYes = yesHandler;
		OnCancel = cancelAction;
	}
	
	public override void Start()
	{
		base.Start();
		okbutton.OnClick += OnOkClick;
		cancelbutton.OnClick += OnCancelClick;
	}

	private void OnCancelClick()
	{
		Hide();
		if(OnCancel != null)
		{
			OnCancel();
		}
	}

	private void OnOkClick()
	{
		Hide();
		if(OnYes != null)
		{
			OnYes();
		}
	}

	public void SetHeader(string text)
	{
		header.maxChars = text.Length;
		header.text = text;
	}

	public void SetMessage(string text)
	{
		message.maxChars = text.Length;
		message.text = text;
	}
}
