using UnityEngine;

public class EnergyDialog : DialogBasic
{
	public tk2dUIItem waitBtn;
	public tk2dUIItem closeBtn;
	public tk2dUIItem donateBtn;
	public tk2dUIItem facebookBtn;

	public tk2dTextMesh donateValueText;

	// the energy is full again: nothing left to offer while the dialog closes
	public void SuccessRestored()
	{
		waitBtn.gameObject.SetActive(false);
		donateBtn.gameObject.SetActive(false);
		facebookBtn.gameObject.SetActive(false);
	}
}
