/*
 * Runs a full-screen overlay effect. Each frame, a background scrolls down and back up between
 * local y 0 and -450. On request, two lines sweep past each other across the screen. Start caches
 * the tk2dCamera on the root of the parent hierarchy, and all positioning reads its ScreenExtents,
 * so Start must run before AnimateLines or Off. Off stops the sweep, parks the lines at the screen
 * edges and deactivates the object; On reactivates it.
 */
using UnityEngine;

public class GameSpecialDeviceEffect : MonoBehaviour
{
	public Transform upperBgLine;

	public Transform lowerBgLine;

	public Transform background;

	public Transform upperLine;

	public Transform lowerLine;

	public GameObject lines;

	public float backgroundspeed = 5f;

	public float speedtime = 1f;

	private tk2dCamera guicamera;

	private bool isDownMove = true;

	private void Start()
	{
		guicamera = base.transform.parent.root.GetComponent<tk2dCamera>();
		SetupBgLines();
	}

	public void On()
	{
		base.gameObject.SetActive(true);
	}

	public void AnimateLines()
	{
		// Started by name so that Off can stop it with the matching string overload.
		StartCoroutine("LinesAnimation");
	}

	private System.Collections.IEnumerator LinesAnimation()
	{
		lines.SetActive(true);
		upperLine.localPosition = new Vector3(upperLine.localPosition.x, guicamera.ScreenExtents.yMax + 50f, upperLine.localPosition.z);
		lowerLine.localPosition = new Vector3(lowerLine.localPosition.x, guicamera.ScreenExtents.yMin - 50f, lowerLine.localPosition.z);
		// t grows by frame time, so the sweep lasts about speedtime seconds. If speedtime is zero
		// or less, the loop is skipped and the lines are hidden at once.
		for (float t = 0f; t < speedtime; t += Time.deltaTime)
		{
			upperLine.localPosition = new Vector3(upperLine.localPosition.x, Mathf.Lerp(guicamera.ScreenExtents.yMax + 50f, guicamera.ScreenExtents.yMin - 50f, t / speedtime), upperLine.localPosition.z);
			lowerLine.localPosition = new Vector3(lowerLine.localPosition.x, Mathf.Lerp(guicamera.ScreenExtents.yMin - 50f, guicamera.ScreenExtents.yMax + 50f, t / speedtime), lowerLine.localPosition.z);
			yield return 0;
		}
		lines.SetActive(false);
	}

	public void Off()
	{
		try
		{
			StopCoroutine("LinesAnimation");
			upperLine.localPosition = new Vector3(upperLine.localPosition.x, guicamera.ScreenExtents.yMax + 5f, upperLine.localPosition.z);
			lowerLine.localPosition = new Vector3(lowerLine.localPosition.x, guicamera.ScreenExtents.yMin - 5f, lowerLine.localPosition.z);
			base.gameObject.SetActive(false);
		}
		catch (System.Exception)
		{
			// Exceptions are logged rather than rethrown, so the object may remain active.
			LogCallback.Instance.Trace("NoiseEffect.Off", string.Empty);
		}
	}

	private void SetupBgLines()
	{
		upperBgLine.localPosition = new Vector3(upperBgLine.localPosition.x, guicamera.ScreenExtents.yMax + 5f, upperBgLine.localPosition.z);
		lowerBgLine.localPosition = new Vector3(lowerBgLine.localPosition.x, guicamera.ScreenExtents.yMin - 5f, lowerBgLine.localPosition.z);
	}

	private void Update()
	{
		// Moves backgroundspeed units per frame, downward while isDownMove is set.
		background.localPosition = new Vector3(background.localPosition.x, background.localPosition.y - ((!isDownMove) ? (0f - backgroundspeed) : backgroundspeed), background.localPosition.z);
		// Direction flips at -450 going down and at 0 going up; at speed 5, each leg takes 90
		// frames.
		if (isDownMove && background.localPosition.y <= -450f)
		{
			isDownMove = false;
		}
		if (!isDownMove && background.localPosition.y >= 0f)
		{
			isDownMove = true;
		}
	}
}
