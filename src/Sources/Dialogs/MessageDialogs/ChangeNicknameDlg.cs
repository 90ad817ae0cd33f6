/*
 * Nickname-change dialog that adds a crystal count, a back button and a confirm-button state to
 * NicknameDialog. The back button is hidden while the dialog opens, appears once it is shown, and
 * hides the dialog when clicked. While the dialog is shown, FixedUpdate enables confirm only when
 * the name or the flag differs from the saved one.
 */
using UnityEngine;

public class ChangeNicknameDialog : NicknameDialog {

	[SerializeField] tk2dTextMesh m_CrystallsCount;
    [SerializeField] tk2dUIItem m_BackButton;
    [SerializeField] private tk2dCameraAnchor m_Anchor;
    [SerializeField] private tk2dSlicedSprite m_buttonBack;
    
    void Awake()
    {
        m_BackButton.OnClick += () =>
        {
            Hide();
            m_BackButton.gameObject.SetActive(false);
        };
    }
    
	public override void Start ()
	{
		base.Start ();
        m_Anchor.AnchorCamera = dialogCamera.camera;
	}

	public void SetCrystallsCount(int count)
	{
		m_CrystallsCount.text = count.ToString();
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
		button.enabled = enabled;

		if (enabled)
		{
			m_buttonBack.SetSprite("BtnBlue");
		}
		else
		{
			m_buttonBack.SetSprite("BtnUnactive");
		}
    }
    
    void FixedUpdate()
    {
		if (state == DialogBasic.STATE_SHOWED)
        {
			// Compares against the upper-cased input, so typing "bob" with a saved "BOB" counts as
			// no change and keeps the button disabled.
			EnableButton(SAUser.PLAYER_NAME != nameinput.Text.ToUpper() || SAUser.flag_id != defflag);
        }
    }
}
