/*
 * A click opens a MessageGirl02Dialog through DialogCamera. Its header and message are looked up
 * from the two inspector keys through Localization, and the dialog is then shown.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent (typeof (tk2dUIItem))]
public class MenuUpgradeStatsHelp : MonoBehaviour
{
	
	public string setHeaderKey;
	
	public string setMessageKey;
	
	private tk2dUIItem button;
	
	// Use this for initialization
	void Start ()
	{
		button = GetComponent<tk2dUIItem>();
		button.OnClick += OnClick;
	}
	
	
	private void OnClick()
	{
		DescriptionRequest();
	}
	
	private void DescriptionRequest()
	{
		MessageGirl02Dialog dialog = DialogCamera.Instance.CreateDailog<MessageGirl02Dialog>();
		
		// Each key goes through GetWord and then GetTranslationForWord.
		dialog.SetHeader(Localization.GetTranslationForWord(Localization.GetWord(setHeaderKey)));
		dialog.SetMessage(Localization.GetTranslationForWord(Localization.GetWord(setMessageKey)));
		dialog.Show();
	}
}
