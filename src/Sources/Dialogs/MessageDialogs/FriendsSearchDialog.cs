/*
 * Runs a dialog where the user types an integer ID. Start records the dialog's resting position
 * and limits input length. On mobile, Update moves the dialog by focusPosition while the input has
 * focus. The back button is hidden during Show and enabled in SetShowed, and clicking it hides the
 * dialog. CheckEnteredNumber validates the text and shows or clears a localized error through
 * SetError and OffError.
 */
using UnityEngine;
using System;

public class FriendsSearchDialog : DialogBasic {

    [SerializeField] tk2dUIItem m_BackButton;
    [SerializeField] private tk2dCameraAnchor m_Anchor;

    public tk2dUIItem button;
    public tk2dUITextInput UserInput;

	public tk2dTextMesh errormesh;
	
	public Vector3 focusPosition;
	private Vector3 startPosition;
	public int maxNicknameLength = 10;
	
    public override void Update()
    {
        base.Update();

        if (SniperArena.inputType == SniperArena.InputType.mobile)
        {
    	    if (UserInput.IsFocus)
    		    this.dialog.transform.localPosition = startPosition + focusPosition;
    	    else
    		    this.dialog.transform.localPosition = startPosition;
        }
    }
	
	public override void Start ()
	{
		base.Start();

		UserInput.maxCharacterLength = maxNicknameLength;
		// Update sets the position from this fixed base each frame, so focusPosition is never
		// accumulated.
		startPosition = dialog.transform.localPosition;
        m_Anchor.AnchorCamera = dialogCamera.camera;
	}

	public void SetError(string textkey)
	{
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
        m_BackButton.OnClick += () =>
        {
            Hide();
            m_BackButton.gameObject.SetActive(false);
        };
    }

    public override void Show()
    {
        m_BackButton.gameObject.SetActive(false);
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
			EnableButton(UserInput.Text.Length > 0 && int.TryParse(UserInput.Text, out value));
        }
    }

	public bool CheckEnteredNumber()
	{
		if (UserInput.Text.Length == 0)
		{
			SetError("USER_ID_ERROR_EMPTY");
			return false;
		}

		int value;
		// int.TryParse rejects values outside the Int32 range, so 99999999999 counts as not a
		// number. A leading sign is accepted, so -5 passes.
		if (!int.TryParse(UserInput.Text, out value))
		{
			SetError("USER_ID_ERROR_NOT_NUMBER");
			return false;
		}

		OffError();
		return true;
	}
}
