/*
 * A dialog with header and message labels whose OK button hides it. SetHeader and SetMessage set
 * maxChars to the text length so the whole string shows; the text must be non-null.
 */
using System;

public class MessageDialog : DialogBasic
{
    public tk2dUIItem okbutton;

    public tk2dTextMesh header;

    public tk2dTextMesh message;

    public override void Start()
    {
        base.Start();
        this.okbutton.OnClick += new Action(this.OnOkClick);
    }

    private void OnOkClick()
    {
        this.Hide();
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
