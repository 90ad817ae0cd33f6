/*
 * A click builds a localized confirmation dialog from the prefab, subscribes to its yes button and
 * shows it. Confirming hides the dialog and asks SocketServerLink to reset progress.
 */
using UnityEngine;

public class ResetProgressButton : MonoBehaviour {
    public GameObject confirmDialogPrefab;
    private ConfirmDialog confirmDialog;

    void Start () {
        this.GetComponent<tk2dUIItem>().OnClick += this.OnClick;
    }

    void OnClick () {
        this.confirmDialog = ConfirmDialog.CreateConfirmDialog(Localization.GetTranslationForWord(Localization.GetWord("CONFIRM_DIALOG_HEADER")), Localization.GetTranslationForWord(Localization.GetWord("CONFIRM_RESET_PROGRESS")), confirmDialogPrefab);
        this.confirmDialog.yesbutton.OnClick += this.OnConfirmDialog;
        this.confirmDialog.Show();
    }

    void OnConfirmDialog () {
        if (this.confirmDialog != null) {
            this.confirmDialog.Hide();
        }
        // The reset request is sent even when no dialog reference is held.
        SocketServerLink.Instance.ResetProgress();
    }
}
