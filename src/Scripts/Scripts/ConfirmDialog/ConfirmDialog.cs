using UnityEngine;

/// <summary>
/// A yes/no dialog placed on the dialog camera. Only the no button is wired here, and it plays a
/// click sound and hides the dialog.
/// </summary>
public class ConfirmDialog : DialogBasic {

	public tk2dUIItem yesbutton;
	public tk2dUIItem nobutton;
	
	public tk2dTextMesh header;
	public tk2dTextMesh message;

	// Use this for initialization
	public override void Start () {
		base.Start ();
		
		// On iPhone the yes and no buttons swap places. The no button's position is copied first
		// so it is not lost.
		if (SniperArena.currentPlatform == SniperArena.Platforms.iphone) {
			TransformData tdata = TransformUtils.Clone (nobutton.transform);
			nobutton.transform.localPosition = yesbutton.transform.localPosition;
			yesbutton.transform.localPosition = tdata.localPosition;
		}
		nobutton.OnClick += OnNoClick;
	}

	private void OnNoClick()
	{
		Sounds.gameMenu.PlaySound("click_button");
		Hide ();
	}

	public void SetHeader(string text) {
		// maxChars is raised to the text length so the whole string is shown.
		header.maxChars = text.Length;
		header.text = text;
	}

	public void SetMessage(string text) {
		message.maxChars = text.Length;
		message.text = text;
	}

	public static ConfirmDialog CreateConfirmDialog(string header, string message, GameObject confirmDialogPrefab){


		// Needs an object tagged DialogCamera. Open warning dialogs are closed before the new
		// dialog is created at its center point.
		GameObject camObject = GameObject.FindGameObjectWithTag("DialogCamera");	
		DialogCamera dialogCamera = camObject.GetComponent<DialogCamera>();
		dialogCamera.CloseAllWarningDialogs ();
		GameObject dialogGO = (GameObject) Instantiate(confirmDialogPrefab);
		dialogGO.transform.parent  = dialogCamera.centerPosition;
		dialogGO.transform.localPosition = Vector3.zero;

		ConfirmDialog dialog = dialogGO.GetComponent<ConfirmDialog>();
		dialog.SetHeader (header);
		dialog.SetMessage (message);

		return dialog;

	}
}
