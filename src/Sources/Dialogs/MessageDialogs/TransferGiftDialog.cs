/*
 * Dialog for giving dollars and crystals. Start caps both fields, records the rest position and
 * anchors to the dialog camera. It also labels each currency with the smaller of the player's
 * balance and the SAUser gift limit. The back button and the mobile focus shift work as in the
 * other message dialogs. CheckEnteredNumber validates both amounts.
 */
using UnityEngine;
using System;
using System.Linq;

public class TransferGiftDialog : DialogBasic {

    [SerializeField] tk2dUIItem m_BackButton;
    [SerializeField] private tk2dCameraAnchor m_Anchor;

    public tk2dUIItem button;
    public tk2dUITextInput dollarsInput;
    public tk2dUITextInput crystalsInput;
    public tk2dTextMesh dollarsText;
    public tk2dTextMesh crystalsText;

	public tk2dTextMesh errormesh;
	
	public Vector3 focusPosition;
	private Vector3 startPosition;
	/// <summary>
	/// Caps the character count of both amount fields.
	/// </summary>
	public int maxNicknameLength = 10;
	
    public override void Update()
    {
        base.Update();

        if (SniperArena.inputType == SniperArena.InputType.mobile)
        {
    	    if (dollarsInput.IsFocus || crystalsInput.IsFocus)
    		    this.dialog.transform.localPosition = startPosition + focusPosition;
    	    else
    		    this.dialog.transform.localPosition = startPosition;
        }
    }
	
	public override void Start ()
	{
		base.Start();

		dollarsInput.maxCharacterLength = maxNicknameLength;
		crystalsInput.maxCharacterLength = maxNicknameLength;
		startPosition = dialog.transform.localPosition;
        m_Anchor.AnchorCamera = dialogCamera.camera;

		dollarsText.text = Localization.GetTranslationForWord(Localization.GetWord("DOLLARS"))
			+ ": " + Math.Min(Money.Dollars, SAUser.gift_dollars);
		dollarsText.Commit();

		crystalsText.text = Localization.GetTranslationForWord(Localization.GetWord("CRYSTALS"))
			+ ": " + Math.Min(Money.Cry, SAUser.gift_crystals);
		crystalsText.Commit();
	}

	public void SetError(string textkey)
	{
		// The renderer is enabled and Commit rebuilds the mesh with the new text.
		errormesh.renderer.enabled = true;
		errormesh.text = Localization.GetTranslationForWord(Localization.GetWord(textkey));
		errormesh.Commit();
	}

	public void OffError()
	{
		errormesh.renderer.enabled = false;
		errormesh.text = String.Empty;
		errormesh.Commit();
	}
    
    void Awake()
    {
		m_BackButton.gameObject.SetActive(true);
        m_BackButton.OnClick += () =>
        {    
            Hide();
            m_BackButton.gameObject.SetActive(false);
		};
    }

    public override void Show()
    {
        base.Show();
    }
    
    public override void SetShowed()
    {
        m_BackButton.gameObject.SetActive(true);
        base.SetShowed();
    }
    
    private void EnableButton(bool enabled)
    {
    }
    
    void FixedUpdate()
    {
        if (state == DialogBasic.STATE_SHOWED)
        {
			int value;
			EnableButton(dollarsInput.Text.Length > 0 && int.TryParse(dollarsInput.Text, out value));
			EnableButton(crystalsInput.Text.Length > 0 && int.TryParse(crystalsInput.Text, out value));
        }
    }

	/// <summary>
	/// Empty fields become "0", so a gift of only one currency can pass. Each field must parse as
	/// an int. Any amount above its gift limit or the player's balance then gives GIFT_ERROR.
	/// Example: limits of 200 and 20 with balances of 500 and 10; sending 150 dollars and 15
	/// crystals fails, because 15 is more than the 10 crystals held.
	/// </summary>
	public bool CheckEnteredNumber()
	{
		if (dollarsInput.Text.Length == 0)
		{
			dollarsInput.Text = "0";
		}

		if (crystalsInput.Text.Length == 0)
		{
			crystalsInput.Text = "0";
		}
		
		int value;
		if (!int.TryParse(dollarsInput.Text, out value))
		{
			SetError("GIFT_ERROR_NOT_NUMBER");
			return false;
		}
		if (!int.TryParse(crystalsInput.Text, out value))
		{
			SetError("GIFT_ERROR_NOT_NUMBER");
			return false;
		}
		if (((int.Parse(dollarsInput.Text) > SAUser.gift_dollars) ||
			(int.Parse(crystalsInput.Text) > SAUser.gift_crystals)
			|| (int.Parse(dollarsInput.Text) > Money.Dollars) ||
			(int.Parse(crystalsInput.Text) > Money.Cry))
			)
		{
			SetError("GIFT_ERROR");
			return false;
		}

		OffError();
		return true;
	}
}
