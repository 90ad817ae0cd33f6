/*
 * Dialog for entering a crystal bid. Awake wires the back button to hide the dialog. Start caps
 * the input length, records the dialog's rest position and anchors to the dialog camera. With
 * mobile input, the dialog moves by focusPosition while the field has focus. CheckEnteredNumber
 * validates the bid and shows a localized error or clears it.
 */
using UnityEngine;
using System;

public class TerritoryBidDialog : DialogBasic {

    [SerializeField] tk2dUIItem m_BackButton;
    [SerializeField] private tk2dCameraAnchor m_Anchor;

    public tk2dUIItem button;
    public tk2dUITextInput crystalsInput;
    public tk2dTextMesh crystalsText;
    public tk2dTextMesh crystalsMinText;
	public int crystalsMin;

	public tk2dTextMesh errormesh;
	
	public Vector3 focusPosition;
	private Vector3 startPosition;
	/// <summary>
	/// Caps the character count of the crystal field.
	/// </summary>
	public int maxNicknameLength = 10;
	
    public override void Update()
    {
        base.Update();

        if (SniperArena.inputType == SniperArena.InputType.mobile)
        {
            if (crystalsInput.IsFocus)
    		    this.dialog.transform.localPosition = startPosition + focusPosition;
    	    else
    		    this.dialog.transform.localPosition = startPosition;
        }
    }
	
	public override void Start ()
	{
		base.Start();

		crystalsInput.maxCharacterLength = maxNicknameLength;
		// Recorded after base.Start; Update returns the dialog here when focus leaves the field.
		startPosition = dialog.transform.localPosition;
        m_Anchor.AnchorCamera = dialogCamera.camera;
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

	/// <summary>
	/// Empty input becomes "0" first, so it reaches the minimum check instead of the number check.
	/// A non-integer, including a value beyond int range, gives the number error; more than
	/// Money.Cry gives error 1; less than crystalsMin gives error 2. Example: with 50 crystals held
	/// and a minimum of 10, "60" fails, "5" fails and "20" passes.
	/// </summary>
	public bool CheckEnteredNumber()
	{
		if (crystalsInput.Text.Length == 0)
		{
			crystalsInput.Text = "0";
		}
		
		int value;
		if (!int.TryParse(crystalsInput.Text, out value))
		{
			SetError("GIFT_ERROR_NOT_NUMBER");
			return false;
		}

		if (int.Parse(crystalsInput.Text) > Money.Cry)
		{
			SetError("TERRITORY_BID_ERROR_1");
			return false;
		}

		if (int.Parse(crystalsInput.Text) < crystalsMin)
		{
			SetError("TERRITORY_BID_ERROR_2");
			return false;
		}

		OffError();
		return true;
	}
}
