/*
 * Shows one upgrade stat with three bars and a text of the installed value plus any pending
 * change. Assigning current previews a new value. Setting apply animates the installed value
 * (permanent) towards current, while ApplyChangesPermanent jumps there at once.
 */
using UnityEngine;

public class MenuUpgradeStat : MonoBehaviour
{
	public tk2dUIProgressBar bar;			// installed value
	public tk2dUIProgressBar changeBar;		// previewed value
	public tk2dUIProgressBar maxBar;		// value with every upgrade
	public tk2dTextMesh valueText;
	public tk2dTextMesh headshotText;
	public float maxValue = 100f;			// value of a full bar
	public float applySpeed = 1f;			// full bars per second

	public float current;
	public float max_current;
	public bool apply;
	public int headshot;

	private float permanent;

	public void ApplyChangesPermanent()
	{
		permanent = current;
		apply = false;
		Refresh();
	}

	void Update()
	{
		if (apply)
		{
			// The step is in stat units. With maxValue 100 and applySpeed 1 at 60 fps, it is about
			// 1.67 per frame. The final step snaps to current so the value never overshoots.
			float step = applySpeed * maxValue * Time.deltaTime;
			if (Mathf.Abs(current - permanent) <= step)
			{
				permanent = current;
				apply = false;
			}
			else
				permanent += current > permanent ? step : -step;
		}
		Refresh();
	}

	void Refresh()
	{
		if (bar != null)
			bar.Value = permanent / maxValue;
		if (changeBar != null)
			changeBar.Value = current / maxValue;
		if (maxBar != null)
			maxBar.Value = max_current / maxValue;
		if (valueText != null)
		{
			float change = current - permanent;
			string text = permanent.ToString("0.#");
			if (Mathf.Abs(change) >= 0.05f)
				text += (change < 0 ? " ^Cbc0b0bFF" : " ^C82bc0bFF+") + change.ToString("0.#");
			valueText.text = text;
		}
		if (headshotText != null)
		{
			headshotText.gameObject.SetActive(headshot != 0);
			// Positive values get a '+', and negative ones keep the '-' of the number. A value of
			// 0 hides the text.
			headshotText.text = (headshot > 0 ? "+" : string.Empty) + headshot + "%";
		}
	}
}
