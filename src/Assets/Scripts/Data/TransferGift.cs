/*
 * Turns a tk2d button into a gift-transfer launcher: with no gift dollars or crystals it shows a
 * message leading to the not-enough-crystals menu, otherwise it opens a transfer dialog that sends
 * the entered amounts to the server.
 */
using UnityEngine;

public class TransferGift : MonoBehaviour
{
	private tk2dUIItem button;
	public GameObject prefab;
	private TransferGiftDialog dialog;
	
	private void Start ()
	{
		button = GetComponent<tk2dUIItem>();
		button.OnClick += HandleOnClick;
	}

	private void HandleOnClick()
	{
		if(SAUser.gift_dollars == 0 && SAUser.gift_crystals == 0){
			MessageGirl02Dialog dlg = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
			dlg.SetHeader(Localization.GetTranslationForWord(Localization.GetWord("GIFT_MESSAGE_HEADER")));
			dlg.SetMessage(Localization.GetTranslationForWord(Localization.GetWord("GIFT_MESSAGE")));
			dlg.Show();

			dlg.okbutton.OnClick += () =>{
				MenuNotEnoughMoney.Instance.NotEnoughCrystals();
			};
			

		} else {

		GameObject prefabDialogg = (GameObject)Instantiate(prefab);
		// Parenting under the DialogCamera's center and zeroing the local position centers the
		// dialog.
		prefabDialogg.transform.parent = (GameObject.FindGameObjectWithTag("DialogCamera")).GetComponent<DialogCamera>().centerPosition;
		prefabDialogg.transform.localPosition = Vector3.zero;

		dialog = prefabDialogg.GetComponent<TransferGiftDialog>();
		dialog.Show();
		dialog.button.OnClick += () =>{
			// Nothing is sent or hidden until the dialog's number check passes, so the parses
			// below only run after it.
			if(!dialog.CheckEnteredNumber()) return;

			ProfileMenuElement userinfo = GameObject.Find("ProfileMenuElement").GetComponent<ProfileMenuElement>();
			// The recipient is the name shown on ProfileMenuElement.
			SocketServerLink.Instance.TransferGift((int)ProfileMenuElement.player, userinfo.name.text, int.Parse(dialog.dollarsInput.Text), int.Parse(dialog.crystalsInput.Text));
				
			dialog.Hide();
		};

		dialog.OnDialogOpened += () =>{
		};

		}
	}
}
