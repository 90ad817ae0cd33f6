/*
 * Shows the player's squad-history and invited-member counts, refreshed on every enable. Start
 * places the two captions a quarter of the usable width (2·xMax − 96) either side of a point
 * shifted left by Multiplier times half that width; with xMax 512 and Multiplier 0.1 they land at
 * x −278.4 and 185.6.
 */
using UnityEngine;

public class SocialsStatiscticsMenu : MonoBehaviour
{
	public string[] friendsName;

	public string[] squadsName;

	public tk2dTextMesh scuads;

	public tk2dTextMesh recruits;

	public tk2dTextMesh scuadsText;

	public tk2dTextMesh recruitsText;

	public float Multiplier;

	private void Start()
	{
		tk2dCamera guiCamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<tk2dCamera>();
		float offset = (guiCamera.ScreenExtents.xMax * 2f - 96f) * Multiplier / 2f;
		scuadsText.transform.localPosition = new Vector3(0f - offset - (guiCamera.ScreenExtents.xMax * 2f - 96f) / 4f, scuadsText.transform.localPosition.y, scuadsText.transform.localPosition.z);
		recruitsText.transform.localPosition = new Vector3(0f - offset + (guiCamera.ScreenExtents.xMax * 2f - 96f) / 4f, recruitsText.transform.localPosition.y, recruitsText.transform.localPosition.z);
	}

	private void OnEnable()
	{
		scuads.text = PlayerProfile.squad_history.Count.ToString();
		recruits.text = PlayerProfile.invited_members.Count.ToString();
	}
}
